// Stand-in for the Philips HeartStart DataSDK store API. The device's card is a folder of stand-in case files, each a JSON file
// {"HeartStart":{"IncidentCaseId","InternalId","Model","Epoch","LastName","FirstName","SampleRate","Ecg":[...],
//   "Events":[{"Kind":"Vital|MultiVital|BP|Shock|Alarm|Pacer|Mark|Event","Second",...}],"TempUnit","Trend":[{"Second","Hr",...,"Status":{"Hr":"Valid"}}],
//   "TwelveLeads":[{"Second","Leads":{"I":[...]}}]}}; a loaded case is kept in an in-memory local store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Philips.HeartStart.DataSDK.Data;
using Philips.HeartStart.DataSDK.Data.Collections;
using Philips.HeartStart.DataSDK.TwelveLead;

namespace Philips.HeartStart.DataSDK
{
    public enum MonitorEventType
    {
        Other, CapnoEventEtCO2, EcgNumericEvent, Mp1EtCo2NumericEvent, RectalTemperatureValue, RespirationRateNumericEvent,
        SkinTemperatureValue, Spo2NumericEvent, Spo2PulseRateNumericEvent, TempNumericEvent, TempNumeric2Event, TempNumeric3Event,
        TempNumeric4Event, TempNumeric5Event, TempNumeric6Event, TempNumeric7Event
    }

    public enum MeasurementType { Hr, Rr, Spo2, Etco2, PulseRate }

    public enum MeasurementUnit { None, TempCelsius, TempFahrenheit }

    public enum BPSource { None, Legacy, Nibp, Ibp1, Ibp2, Ibp3Or4, BloodPressureMonitorPpg, ExertusSpO2Or12LeadEcgOrExertus80SpO2 }

    public enum VitalSampleStatus { Valid, Invalid, Doubtful, NotAvailable }

    public class AlreadyExistException : Exception
    {
        public AlreadyExistException(string message) : base(message) { }
    }

    public interface IDeviceInfo { string Model { get; } }

    public interface IPatientInfo { string FirstName { get; } string LastName { get; } }

    public interface IIncidentCase
    {
        DateTime Epoch { get; }
        IDeviceInfo DeviceInfo { get; }
        IPatientInfo PatientInfo { get; }
        string Filename { get; }
        string IncidentCaseId { get; }
        string InternalId { get; }
        MonitorEventCollection Events { get; }
        IList<IVitalTrending> VitalDataSegments { get; }
        IList<ITwelveLeadECG> TwelveLeadECGs { get; }
    }

    public interface ICaseCandidate
    {
        string IncidentCaseId { get; }
        bool Load();
    }

    public interface IDataStore
    {
        IList<IIncidentCase> IncidentCases { get; }
        IIncidentCase GetCase(string incidentCaseId);
        void DeleteCase(string incidentCaseId);
        void DeleteCases(Predicate<IIncidentCase> match);
        void Refresh();
    }

    public static class Api
    {
        private static readonly LocalStore _store = new LocalStore();

        public static void Init()
        {
        }

        public static IDataStore LocalDataStore => _store;

        /// <summary>Lists the case files found in path and its subfolders down to depth levels.</summary>
        public static IEnumerable<ICaseCandidate> FerretExternalDataStore(string path, int depth)
        {
            if (!Directory.Exists(path)) throw new DirectoryNotFoundException("No card at " + path);
            var files = new List<string>();
            Collect(path, depth, files);
            return files.OrderBy(f => f).Select(f => (ICaseCandidate)new CaseCandidate(f, _store)).ToList();
        }

        private static void Collect(string dir, int depth, List<string> files)
        {
            files.AddRange(Directory.GetFiles(dir, "*.json"));
            if (depth > 0)
                foreach (string sub in Directory.GetDirectories(dir)) Collect(sub, depth - 1, files);
        }
    }

    internal class LocalStore : IDataStore
    {
        private readonly List<IIncidentCase> _cases = new List<IIncidentCase>();

        public IList<IIncidentCase> IncidentCases { get { lock (_cases) return _cases.ToList(); } }

        public IIncidentCase GetCase(string incidentCaseId)
        {
            lock (_cases) return _cases.FirstOrDefault(c => c.IncidentCaseId == incidentCaseId);
        }

        public void DeleteCase(string incidentCaseId)
        {
            lock (_cases) _cases.RemoveAll(c => c.IncidentCaseId == incidentCaseId);
        }

        public void DeleteCases(Predicate<IIncidentCase> match)
        {
            lock (_cases) _cases.RemoveAll(match);
        }

        public void Refresh()
        {
        }

        internal void Add(IIncidentCase c)
        {
            lock (_cases)
            {
                if (_cases.Any(x => x.IncidentCaseId == c.IncidentCaseId)) throw new AlreadyExistException(c.IncidentCaseId);
                _cases.Add(c);
            }
        }
    }

    internal class CaseCandidate : ICaseCandidate
    {
        private readonly string _file;
        private readonly LocalStore _store;
        private readonly JObject _case;

        internal CaseCandidate(string file, LocalStore store)
        {
            _file = file;
            _store = store;
            try { _case = JObject.Parse(File.ReadAllText(file))["HeartStart"] as JObject; }
            catch (Exception) { _case = null; }
            IncidentCaseId = (string)_case?["IncidentCaseId"] ?? Path.GetFileName(file);
        }

        public string IncidentCaseId { get; }

        /// <summary>False for a file that holds no case; throws AlreadyExistException when the store holds the case already.</summary>
        public bool Load()
        {
            if (_case == null) return false;
            _store.Add(new IncidentCase(_file, _case));
            return true;
        }
    }

    internal class IncidentCase : IIncidentCase, IDeviceInfo, IPatientInfo
    {
        internal IncidentCase(string file, JObject c)
        {
            Filename = file;
            Data = c;
            Epoch = (DateTime)c["Epoch"];
            IncidentCaseId = (string)c["IncidentCaseId"];
            InternalId = (string)c["InternalId"];
            Model = (string)c["Model"];
            FirstName = (string)c["FirstName"];
            LastName = (string)c["LastName"];
            SampleRate = (int?)c["SampleRate"] ?? 250;
            Events = new MonitorEventCollection(List("Events").Select(e => MonitorEvent.From((JObject)e, Epoch)));
            VitalDataSegments = List("Trend").Select(t => (IVitalTrending)new VitalTrend((JObject)t)).ToList();
            TwelveLeadECGs = List("TwelveLeads").Select(t => (ITwelveLeadECG)new TwelveLeadECG((JObject)t, this)).ToList();
        }

        internal JObject Data { get; }
        internal int SampleRate { get; }

        public DateTime Epoch { get; }
        public IDeviceInfo DeviceInfo => this;
        public IPatientInfo PatientInfo => this;
        public string Model { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string Filename { get; }
        public string IncidentCaseId { get; }
        public string InternalId { get; }
        public MonitorEventCollection Events { get; }
        public IList<IVitalTrending> VitalDataSegments { get; }
        public IList<ITwelveLeadECG> TwelveLeadECGs { get; }

        internal JArray List(string name)
        {
            return Data[name] as JArray ?? new JArray();
        }

        internal List<int> Ecg => List("Ecg").Select(v => (int)v).ToList();
    }
}
