// Stand-in for the Philips HeartStart DataSDK event and trend types, read from the stand-in case file (see Api.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Philips.HeartStart.DataSDK.Data;

namespace Philips.HeartStart.DataSDK
{
    /// <summary>An event of a case; LanguageNeutralLabel is the device's label number, 0 for a reading.</summary>
    public interface IMonitorEvent
    {
        DateTime Timestamp { get; }
        int LanguageNeutralLabel { get; }
    }

    internal class MonitorEvent : IMonitorEvent
    {
        public DateTime Timestamp { get; set; }
        public int LanguageNeutralLabel { get; set; }

        internal static IMonitorEvent From(JObject e, DateTime epoch)
        {
            MonitorEvent m;
            switch ((string)e["Kind"])
            {
                case "Vital":
                    m = new VitalEvent { TypeOfEvent = Parse<MonitorEventType>(e["Type"]), Value = (decimal?)e["Value"] ?? 0m, Unit = Parse<MeasurementUnit>(e["Unit"]) };
                    break;
                case "MultiVital":
                    m = new MultiVitalEvent
                    {
                        Measurements = (e["Measurements"] as JArray ?? new JArray())
                            .Select(x => (IMeasurement)new Measurement { TypeOfMeasurement = Parse<MeasurementType>(x["Type"]), Value = (decimal)x["Value"] }).ToList()
                    };
                    break;
                case "BP":
                    m = new BPEvent { Source = Parse<BPSource>(e["Source"]), Systolic = Value(e["Systolic"]), Diastolic = Value(e["Diastolic"]), Mean = Value(e["Mean"]) };
                    break;
                case "Shock": m = new ShockEvent(); break;
                case "Alarm": m = new AlarmEvent(); break;
                case "Pacer": m = new PacerEvent(); break;
                case "Mark": m = new MarkEvent(); break;
                default: m = new MonitorEvent(); break;
            }
            m.Timestamp = epoch.AddSeconds((double)e["Second"]);
            m.LanguageNeutralLabel = (int?)e["Label"] ?? 0;
            return m;
        }

        internal static T Parse<T>(JToken t)
        {
            return t == null ? default(T) : (T)Enum.Parse(typeof(T), (string)t, true);
        }

        private static IMeasuredValue Value(JToken t)
        {
            return new MeasuredValue { DecimalValue = (decimal?)t ?? 0m };
        }
    }
}

namespace Philips.HeartStart.DataSDK.Data
{
    public interface IVitalEvent : IMonitorEvent { MonitorEventType TypeOfEvent { get; } object Value { get; } MeasurementUnit Unit { get; } }
    public interface IMeasurement { MeasurementType TypeOfMeasurement { get; } object Value { get; } }
    public interface IMultiVitalEvent : IVitalEvent { IEnumerable<IMeasurement> Measurements { get; } }
    public interface IMeasuredValue { decimal DecimalValue { get; } }
    public interface IBP3Event : IMonitorEvent { BPSource Source { get; } IMeasuredValue Systolic { get; } IMeasuredValue Diastolic { get; } IMeasuredValue Mean { get; } }
    public interface INBP3Event : IMonitorEvent { }
    public interface IShockEvent : IMonitorEvent { }
    public interface IAlarmEvent : IMonitorEvent { }
    public interface IPacerEvent : IMonitorEvent { }
    public interface IMarkEvent : IMonitorEvent { }
    public interface IVitalTrending { }

    internal class VitalEvent : MonitorEvent, IVitalEvent
    {
        public MonitorEventType TypeOfEvent { get; set; }
        public object Value { get; set; }
        public MeasurementUnit Unit { get; set; }
    }

    internal class Measurement : IMeasurement
    {
        public MeasurementType TypeOfMeasurement { get; set; }
        public object Value { get; set; }
    }

    internal class MultiVitalEvent : VitalEvent, IMultiVitalEvent
    {
        public IEnumerable<IMeasurement> Measurements { get; set; }
    }

    internal class MeasuredValue : IMeasuredValue
    {
        public decimal DecimalValue { get; set; }
    }

    internal class BPEvent : MonitorEvent, IBP3Event, INBP3Event
    {
        public BPSource Source { get; set; }
        public IMeasuredValue Systolic { get; set; }
        public IMeasuredValue Diastolic { get; set; }
        public IMeasuredValue Mean { get; set; }
    }

    internal class ShockEvent : MonitorEvent, IShockEvent { }
    internal class AlarmEvent : MonitorEvent, IAlarmEvent { }
    internal class PacerEvent : MonitorEvent, IPacerEvent { }
    internal class MarkEvent : MonitorEvent, IMarkEvent { }

    internal class VitalTrend : IVitalTrending
    {
        internal VitalTrend(JObject t)
        {
            Data = t;
        }

        internal JObject Data { get; }
    }

    /// <summary>The case's periodic trend, one row a sample; a value the sample lacks reads NotAvailable.</summary>
    public class PeriodicVitalWithNbpDataTable : IEnumerable<PeriodicVitalWithNbpDataTable.Row>
    {
        private readonly List<Row> _rows;
        private readonly MeasurementUnit _tempUnit;

        private PeriodicVitalWithNbpDataTable(List<Row> rows, MeasurementUnit tempUnit)
        {
            _rows = rows;
            _tempUnit = tempUnit;
        }

        public static PeriodicVitalWithNbpDataTable Create(IIncidentCase incidentCase, bool withNbp)
        {
            var c = (IncidentCase)incidentCase;
            var rows = c.VitalDataSegments.Cast<VitalTrend>().Select(t => new Row(t.Data, withNbp)).ToList();
            return new PeriodicVitalWithNbpDataTable(rows, MonitorEvent.Parse<MeasurementUnit>(c.Data["TempUnit"]));
        }

        public MeasurementUnit DataUnit(string column)
        {
            return column == "Temp" ? _tempUnit : MeasurementUnit.None;
        }

        public IEnumerator<Row> GetEnumerator() { return _rows.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public class Row
        {
            private readonly JObject _trend;
            private readonly bool _withNbp;

            internal Row(JObject trend, bool withNbp)
            {
                _trend = trend;
                _withNbp = withNbp;
            }

            public double ElapsedTime => (double)_trend["Second"];
            public object Hr => _trend["Hr"]?.ToObject<object>();
            public object Pulse => _trend["Pulse"]?.ToObject<object>();
            public object EtCO2 => _trend["EtCO2"]?.ToObject<object>();
            public object AwRR => _trend["AwRR"]?.ToObject<object>();
            public object Temp => _trend["Temp"]?.ToObject<object>();
            public object SpO2 => _trend["SpO2"]?.ToObject<object>();
            public object Nbps => _trend["Nbps"]?.ToObject<object>();
            public object Nbpd => _trend["Nbpd"]?.ToObject<object>();
            public object Nbpm => _trend["Nbpm"]?.ToObject<object>();
            public VitalSampleStatus HrStatus => Status("Hr");
            public VitalSampleStatus PulseStatus => Status("Pulse");
            public VitalSampleStatus EtCO2Status => Status("EtCO2");
            public VitalSampleStatus AwRRStatus => Status("AwRR");
            public VitalSampleStatus TempStatus => Status("Temp");
            public VitalSampleStatus SpO2Status => Status("SpO2");
            public VitalSampleStatus NbpsStatus => _withNbp ? Status("Nbps") : VitalSampleStatus.NotAvailable;
            public VitalSampleStatus NbpdStatus => _withNbp ? Status("Nbpd") : VitalSampleStatus.NotAvailable;
            public VitalSampleStatus NbpmStatus => _withNbp ? Status("Nbpm") : VitalSampleStatus.NotAvailable;

            private VitalSampleStatus Status(string name)
            {
                if (_trend[name] == null || _trend[name].Type == JTokenType.Null) return VitalSampleStatus.NotAvailable;
                JToken s = _trend["Status"]?[name];
                return s == null ? VitalSampleStatus.Valid : MonitorEvent.Parse<VitalSampleStatus>(s);
            }
        }
    }
}

namespace Philips.HeartStart.DataSDK.Data.Collections
{
    public class MonitorEventCollection : IEnumerable<IMonitorEvent>
    {
        private readonly List<IMonitorEvent> _events;

        public MonitorEventCollection(IEnumerable<IMonitorEvent> events)
        {
            _events = events.ToList();
        }

        public MonitorEventCollection Select(Predicate<IMonitorEvent> match)
        {
            return new MonitorEventCollection(_events.Where(e => match(e)));
        }

        public IEnumerator<IMonitorEvent> GetEnumerator() { return _events.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
