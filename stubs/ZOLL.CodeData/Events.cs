// Stand-in for the event interfaces of the ZOLL CodeData SDK parser; DefibEvent reads each event's fields from a stand-in case file.
using System;
using Newtonsoft.Json.Linq;

namespace ZOLL.CodeData.Parser
{
    public interface IEvent { EventType Type { get; } int Second { get; } }
    public interface IEventAlarmEnable : IEvent { AlarmType Alarm { get; } bool Enabled { get; } }
    public interface IEventAlarmSettings : IEvent { AlarmType Alarm { get; } bool Enable { get; } int Low { get; } int High { get; } }
    public interface IEventAudioPrompt : IEvent { AudioPrompt Prompt { get; } }
    public interface IEventAsyncPace : IEvent { bool Enabled { get; } }
    public interface IEventCard : IEvent { int CardNumber { get; } }
    public interface IEventCodemarker : IEvent { string Description { get; } }
    public interface IEventDefibState : IEvent { DefibState State { get; } }
    public interface IEventEcgCableId : IEvent { EcgCableId EcgCableId { get; } }
    public interface IEventElectrode : IEvent { ElectrodeType Electrode { get; } bool Fault { get; } int Impedance { get; } }
    public interface IEventEtco2Compensation : IEvent { string Compensation { get; } }
    public interface IEventGain : IEvent { double Gain { get; } }
    public interface IEventIbpAlarmEnable : IEvent { int Channel { get; } bool Enabled { get; } }
    public interface IEventIbpPulseAlarm : IEvent { int Channel { get; } string Status { get; } }
    public interface IEventIbpZero : IEvent { int Channel { get; } string Status { get; } }
    public interface IEventLead : IEvent { string Lead { get; } }
    public interface IEventNibpMode : IEvent { NibpMode Mode { get; } }
    public interface IEventPaceCurrent : IEvent { int Current { get; } }
    public interface IEventPaceRate : IEvent { int Rate { get; } }
    public interface IEventPace : IEvent { string State { get; } }
    public interface IEventPaddle : IEvent { string Paddle { get; } }
    public interface IEventPatientCurrent : IEvent { double Amps { get; } }
    public interface IEventPatientImpedance : IEvent { int Ohms { get; } }
    public interface IEventPowerOn : IEvent { string PowerUpType { get; } }
    public interface IEventPowerStatus : IEvent { string AcStatus { get; } string BatteryStatus { get; } }
    public interface IEventRecorderMode : IEvent { RecorderMode Mode { get; } }
    public interface IEventSaInterval : IEvent { bool Segment1 { get; } bool Segment2 { get; } bool Segment3 { get; } }
    public interface IEventSaNoise : IEvent { int NoisySegments { get; } }
    public interface IEventSettingsSpo2 : IEvent { string Sensitivity { get; } int AverageTimeInSeconds { get; } }
    public interface IEventShock : IEvent { int Count { get; } int Joules { get; } }
    public interface IEventShockDelivered : IEvent { int Joules { get; } }
    public interface IEventSyncMode : IEvent { string SyncState { get; } bool Enabled { get; } }
    public interface IEventSystemMode : IEvent { string Mode { get; } }
    public interface IEventTwelveLeadAcquisition : IEvent { string Action { get; } }
    public interface IEventTwelveLeadAnalysis : IEvent { string Action { get; } }
    public interface IEventXmit : IEvent { string Method { get; } string Number { get; } }
    public interface IEventPatientMode : IEvent { string PatientMode { get; } }
    public interface IEventComponentStatus : IEvent { string Component { get; } string ComponentStatus { get; } }

    /// <summary>
    /// One event of a case file, e.g. {"Type":"Shock","Second":95,"Joules":200,"Count":1}; each typed view reads the fields of
    /// that name, a missing field gives the type's default.
    /// </summary>
    internal class DefibEvent : IEventAlarmEnable, IEventAlarmSettings, IEventAudioPrompt, IEventAsyncPace, IEventCard, IEventCodemarker,
        IEventDefibState, IEventEcgCableId, IEventElectrode, IEventEtco2Compensation, IEventGain, IEventIbpAlarmEnable, IEventIbpPulseAlarm,
        IEventIbpZero, IEventLead, IEventNibpMode, IEventPaceCurrent, IEventPaceRate, IEventPace, IEventPaddle, IEventPatientCurrent,
        IEventPatientImpedance, IEventPowerOn, IEventPowerStatus, IEventRecorderMode, IEventSaInterval, IEventSaNoise, IEventSettingsSpo2,
        IEventShock, IEventShockDelivered, IEventSyncMode, IEventSystemMode, IEventTwelveLeadAcquisition, IEventTwelveLeadAnalysis,
        IEventXmit, IEventPatientMode, IEventComponentStatus
    {
        private readonly JObject _data;

        internal DefibEvent(JObject data)
        {
            _data = data;
            Type = Get<EventType>("Type");
            Second = Get<int>("Second");
        }

        public EventType Type { get; }
        public int Second { get; }

        private T Get<T>(string name)
        {
            JToken t = _data[name];
            if (t == null || t.Type == JTokenType.Null) return default(T);
            if (typeof(T).IsEnum) return (T)Enum.Parse(typeof(T), t.ToString(), true);
            return t.ToObject<T>();
        }

        public override string ToString() { return Type.ToString(); }

        AlarmType IEventAlarmEnable.Alarm => Get<AlarmType>("Alarm");
        bool IEventAlarmEnable.Enabled => Get<bool>("Enabled");
        AlarmType IEventAlarmSettings.Alarm => Get<AlarmType>("Alarm");
        bool IEventAlarmSettings.Enable => Get<bool>("Enable");
        int IEventAlarmSettings.Low => Get<int>("Low");
        int IEventAlarmSettings.High => Get<int>("High");
        AudioPrompt IEventAudioPrompt.Prompt => Get<AudioPrompt>("Prompt");
        bool IEventAsyncPace.Enabled => Get<bool>("Enabled");
        int IEventCard.CardNumber => Get<int>("CardNumber");
        string IEventCodemarker.Description => Get<string>("Description");
        DefibState IEventDefibState.State => Get<DefibState>("State");
        EcgCableId IEventEcgCableId.EcgCableId => Get<EcgCableId>("EcgCableId");
        ElectrodeType IEventElectrode.Electrode => Get<ElectrodeType>("Electrode");
        bool IEventElectrode.Fault => Get<bool>("Fault");
        int IEventElectrode.Impedance => Get<int>("Impedance");
        string IEventEtco2Compensation.Compensation => Get<string>("Compensation");
        double IEventGain.Gain => Get<double>("Gain");
        int IEventIbpAlarmEnable.Channel => Get<int>("Channel");
        bool IEventIbpAlarmEnable.Enabled => Get<bool>("Enabled");
        int IEventIbpPulseAlarm.Channel => Get<int>("Channel");
        string IEventIbpPulseAlarm.Status => Get<string>("Status");
        int IEventIbpZero.Channel => Get<int>("Channel");
        string IEventIbpZero.Status => Get<string>("Status");
        string IEventLead.Lead => Get<string>("Lead");
        NibpMode IEventNibpMode.Mode => Get<NibpMode>("Mode");
        int IEventPaceCurrent.Current => Get<int>("Current");
        int IEventPaceRate.Rate => Get<int>("Rate");
        string IEventPace.State => Get<string>("State");
        string IEventPaddle.Paddle => Get<string>("Paddle");
        double IEventPatientCurrent.Amps => Get<double>("Amps");
        int IEventPatientImpedance.Ohms => Get<int>("Ohms");
        string IEventPowerOn.PowerUpType => Get<string>("PowerUpType");
        string IEventPowerStatus.AcStatus => Get<string>("AcStatus");
        string IEventPowerStatus.BatteryStatus => Get<string>("BatteryStatus");
        RecorderMode IEventRecorderMode.Mode => Get<RecorderMode>("Mode");
        bool IEventSaInterval.Segment1 => Get<bool>("Segment1");
        bool IEventSaInterval.Segment2 => Get<bool>("Segment2");
        bool IEventSaInterval.Segment3 => Get<bool>("Segment3");
        int IEventSaNoise.NoisySegments => Get<int>("NoisySegments");
        string IEventSettingsSpo2.Sensitivity => Get<string>("Sensitivity");
        int IEventSettingsSpo2.AverageTimeInSeconds => Get<int>("AverageTimeInSeconds");
        int IEventShock.Count => Get<int>("Count");
        int IEventShock.Joules => Get<int>("Joules");
        int IEventShockDelivered.Joules => Get<int>("Joules");
        string IEventSyncMode.SyncState => Get<string>("SyncState");
        bool IEventSyncMode.Enabled => Get<bool>("Enabled");
        string IEventSystemMode.Mode => Get<string>("Mode");
        string IEventTwelveLeadAcquisition.Action => Get<string>("Action");
        string IEventTwelveLeadAnalysis.Action => Get<string>("Action");
        string IEventXmit.Method => Get<string>("Method");
        string IEventXmit.Number => Get<string>("Number");
        string IEventPatientMode.PatientMode => Get<string>("PatientMode");
        string IEventComponentStatus.Component => Get<string>("Component");
        string IEventComponentStatus.ComponentStatus => Get<string>("ComponentStatus");
    }
}
