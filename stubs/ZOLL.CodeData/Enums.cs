// Stand-in for the enums of the ZOLL CodeData SDK parser: the members its callers name, in the stand-in's own order.
namespace ZOLL.CodeData.Parser
{
    public enum EventType
    {
        Unknown, AdaptiveFilterState, AlarmButtonStatus, AlarmEnabled, AlarmSettingChanged, AnalysisAttachPads, AnalysisCheckPads,
        AnalysisCheckPatient, AnalysisECGTooLarge, AnalysisECGTooSmall, AnalysisHalted, AnalysisIfNoPulsePerformCPR,
        AnalysisNoShockAdvised, AnalysisNoisyECG, AnalysisPadsOff, AnalysisPadsShort, AnalysisPerformCPR, AnalysisSegment,
        AnalysisShockAdvised, AnalysisStarted, AnalysisStatus, AnalysisStopCPR, AnalysisUsePads, AsyncPaced, AudioPrompt, AutoPulse,
        Card, CaseEnd, CodeLog, CodeLogEntry, Codemarker, ComponentStatus, DefibState, ECGAnalysisSegment, EcgCableId, Electrode,
        Etco2Alarm, Etco2Compensation, FiCO2Alarm, Gain, HeartRateAlarm, ImpedanceFault, InvasiveBPAlarm, InvasiveBPAlarmEnabled,
        InvasiveBPPulsatileAlarm, InvasiveBPZero, Lead, NonInvasiveBPAlarm, NonInvasiveBPMeasure, NonInvasiveBPMode, PacerCurrent,
        PacerRateChange, PacerState, Paddle, PatientCurrent, PatientImpedance, PatientMode, PowerOn, PowerStatus, PulseRateAlarm,
        Recorder, RecorderStatus, RespirationAlarms, RhythmAnalysisHalted, RhythmAnalysisNoShockAdvised, RhythmAnalysisNoisyECG,
        RhythmAnalysisShockAdvised, RhythmAnalysisStarted, SANoise, SPO2Alarms, Shock, ShockDelivered, SpCOAlarm, SpMetAlarm,
        SyncMode, SystemMode, TemperatureAlarm, Transmit, TwelveLeadAcquisition, TwelveLeadAnalysis, Twelvelead, spO2Settings
    }

    public enum AudioPrompt
    {
        None, AEDAttachPads, AdultShockDeliveredCharge, AnalysisAttachMiniPadz3Pediatric, AnalysisIfNoPulsePerformCPR,
        AnalysisPressShockButton, AnalysisPressTreatmentButton, AnalysisReplaceBattery, AnalysisStopCPR, AnalysisUsePads,
        AnalyzingMaybeProceedSync, AttachMonitoringCable, AttachPads, CPRTone, ChangeBattery, ChargingNoTouch, CheckElectrode,
        ContinueCPR, DeviceMaintenanceReqd, Disarmed, DoNoTouchPatient, DoNotTouchPatientNoTouch, DoNotTouchWhileCharging,
        DownloadingData, EcgCable, EcgMonitoringCable, IfNewBatteries, IfNoCirculation, IfNoCirculationContinueCPR, IfNoPulse,
        IfNoPulseContinueCPR, IfNoPulsePerformCPR, MoveClear, NoData, PlaceRecoveryPosition, PressFlashTreatmentButton,
        PressFlashingShockButton, PushFaster, PushHarder, ReleaseShockButton, ReleaseTreatmentButton, ReplaceElectrode,
        SemiAutomaticMode, SendFailed, SendingData, ShockDelivered, Sprintf, StartCPR, StopCPR, UnitOK, UsbConnected, UsbNotRecognized
    }

    public enum DefibState
    {
        Idle, AedPaused, ChargeLeadFailure, Charged, Charging, CpSelfTestFailure, DisarmDueToENChange, EcgSelfTestFailed, FirePress,
        Hold, IncompatibleCpVersion, IncompatiblePdVersion, KeypadSelfTestFailed, KeypadSelfTestFailure, MonitorLeadII,
        PacerSelfTestFailed, PacerUsingDefCalibration, PdReset, PrinterOffline, PrinterSelfTestFailed, PrinterSelfTestFailure,
        RtcSetFailure, ShutDownWarning
    }

    public enum EcgCableId
    {
        Unsupported, CprRAdapted, CprStatDPadz, DualPuckCpr, FiveWireAami, FiveWireZoll, FourWireZoll, FullFeaturedExternalPaddles,
        InternalPaddles, InternalPaddlesWithFireButton, MultiLeadECGPreamp, Mwp, OneStepCpr, OneStepEverything, OneStepPace,
        OspSingleLead, SingleLeadECGPreamp, StatIIOrPediIIPadz, StatIIRAdapted, ThreeWireAami
    }

    public enum AlarmType { Unknown, Etco2, HeartRate, InvasiveBloodPressure, NonInvasiveBloodPressure, PulseRate, RespirationRate, Spo2, Temperature }

    public enum ElectrodeType { ExternalPads, ExternalPadsNoDischarge, InternalPaddle, InternalPaddles, InternalPaddlesAttached }

    public enum NibpMode { Manual, Auto, Fail }

    public enum RecorderMode { Idle, Printing }

    /// <summary>Kind of a trend reading; <see cref="IVital"/> carries one reading of one kind.</summary>
    public enum VitalType { HeartRate, NibpSystolic, NibpDiastolic, NibpMean, IbpSystolic, IbpDiastolic, IbpMean, Respiration, Etco2, Spo2, SpCo, SpMet, Temperature }
}
