/*
 * Holds static lookup tables for monitor data: display names for vitals, events and alarm limits,
 * plus a code string for each vital. VitalName, VitalLoincCode and LanguageNeutralVitalName line
 * up by position (43 entries, 0 to 42), and LimitName lines up with LanguageNeutralLimitName (17
 * entries, 0 to 16). EventLabel is offset by one from LanguageNeutralEventLabel, whose values
 * start at 1, and a few event values fall outside that array. Adding, removing or reordering an
 * entry in one table without the matching change in its partners shifts every later pairing.
 */
using System;

namespace lorvaNix
{
    public class PhilipsStruct
    {

        /// <summary>
        /// Public, static and not readonly, so any code in the process can replace it and every
        /// later reader sees the new value.
        /// </summary>
        public static string url = "https://IntelliSpaceConnect.com";

        /// <summary>
        /// Index i names the vital whose code is VitalLoincCode[i] and whose
        /// LanguageNeutralVitalName value is i; for example index 15 is "NBP diastolic", matching
        /// NBPbpD = 15. The array elements are writable, so a change made through this field is
        /// seen by every user of the table.
        /// </summary>
        public static String[] VitalName = {
            "HR",
            "Pulse rate",
            "EtCO2",
            "SpO2",
            "AwRR",
            "Temperature",
            "ABP Diastolic",
            "ABP Systolic",
            "ABP Mean",
            "BP Diastolic",
            "BP Systolic",
            "BP Mean",
            "PAP Diastolic",
            "PAP Systolic",
            "PAP Mean",
            "NBP diastolic",
            "NBP Systolic",
            "NBP mean",
            "P1 diastolic",
            "P1 Systolic",
            "P1 Mean",
            "P2 diastolic",
            "P2 Systolic",
            "P2 Mean",
            "Ao diastolic",
            "Ao Systolic",
            "Ao Mean",
            "ART diastolic",
            "ART Systolic",
            "ART Mean",
            "RAP diastolic",
            "RAP Systolic",
            "RAP Mean",
            "CVP diastolic",
            "CVP Systolic",
            "CVP Mean",
            "LAP diastolic",
            "LAP Systolic",
            "LAP Mean",
            "ICP diastolic",
            "ICP Systolic",
            "ICP Mean",
            "CPP"
        };

        /// <summary>
        /// Same order and length as VitalName. The codes are not unique: one diastolic, systolic
        /// and mean triple appears for ABP, BP, P1, P2 and ART (indexes 6–8, 9–11, 18–20, 21–23 and
        /// 27–29), so a code alone cannot tell those rows apart.
        /// </summary>
        public static String[] VitalLoincCode = {
            "8867-4",
            "8889-8",
            "19891-1",
            "59408-5",
            "76171-8",
            "8310-5",
            "76213-8",
            "76215-3",
            "76214-6",
            "76213-8",
            "76215-3",
            "76214-6",
            "8385-7",
            "8440-0",
            "8414-5",
            "76535-4",
            "76534-7",
            "76536-2",
            "76213-8",
            "76215-3",
            "76214-6",
            "76213-8",
            "76215-3",
            "76214-6",
            "60982-6",
            "60984-2",
            "60983-4",
            "76213-8",
            "76215-3",
            "76214-6",
            "60997-4",
            "60998-2",
            "8400-4",
            "60986-7",
            "60987-5",
            "8591-0",
            "75933-2",
            "60989-1",
            "8399-8",
            "60957-8",
            "60959-4",
            "60958-6",
            "61017-0"
        };

   /// <summary>
   /// Forty labels; entry i belongs to LanguageNeutralEventLabel value i + 1, since that enum
   /// starts at 1. Example: alarmDesat = 9 lines up with EventLabel[8], "Desat alarm", and
   /// pacerChangeRate = 40 with the last entry, EventLabel[39].
   /// </summary>
   public static String[] EventLabel = {
            "End of PCDT",
            "Start of PCDT",
            "Apnea alarm",
            "Asystole alarm",
            "AwRR high alarm",
            "AwRR low alarm",
            "CPP high alarm",
            "CPP low alarm",
            "Desat alarm",
            "EtCO2 high alarm",
            "EtCO2 low alarm",
            "Extreme Brady alarm",
            "Extreme Tachy alarm",
            "Heart rate high alarm",
            "Heart rate low alarm",
            "IBP x high alarm",
            "IBP x low alarm",
            "NBP high alarm",
            "NBP low alarm",
            "Pacer not captured alarm",
            "Pacer not pacing alarm",
            "Pacer output low alarm",
            "Pulse high alarm",
            "Pulse low alarm",
            "PVC alarm",
            "Temperature high alarm",
            "Temperature low alarm",
            "VFIB/VTACH alarm",
            "VTACH PVCs alarm",
            "SpO2 high alarm",
            "SpO2 low alarm",
            "Learning rhythm",
            "Mark",
            "Print strip",
            "Shock ‘n’ delivered",
            "Pacer start",
            "Pacer stop",
            "Pacer mode",
            "Pacer change output",
            "Pacer change rate"
        };

        /// <summary>
        /// Holds a label for an event value beyond EventLabel's range; its single entry lines up
        /// with TwelveLead = 10001, as 10001 minus 10001 gives index 0.
        /// </summary>
        public static String[] EventLabelExtension ={
            "Twelve Lead"
         };

        /// <summary>
        /// Entry i is the label for LanguageNeutralLimitName value i, 17 entries for values 0
        /// through 16; for example hrHiLimit = 8 gives "HR high limit".
        /// </summary>
        public static String[] LimitName = {
        "SpO2 high limit" ,
        "SpO2 low limit" ,
        "Pulse rate high limit" ,
        "Pulse rate low limit" ,
        "NBP high limit" ,
        "NBP low limit" ,
        "IBP high limit" ,
        "IBP low limit" ,
        "HR high limit" ,
        "HR low limit" ,
        "EtCO2 high limit" ,
        "EtCO2 HR low limit" ,
        "AwRR high limit" ,
        "AwRR low limit", "CPP high limit" ,
        "CPP low limit" ,
        "Apnea limit" };

        /// <summary>
        /// Gives events fixed numeric identifiers that do not depend on display text; values 1 to
        /// 40 follow EventLabel's order shifted by one.
        /// </summary>
        public enum LanguageNeutralEventLabel
        {
            /// <summary>
            /// Negative, so it can never be an array position; it has no label in either event
            /// label array.
            /// </summary>
            PreselectBPVitalsforImport = -1,
            endofPCDT = 1,
            startofPCDT = 2,
            alarmApnea = 3,
            alarmAsystole = 4,
            alarmAwRRHi = 5,
            alarmAwRRLo = 6,
            alarmCppHi = 7,
            alarmCppLow = 8,
            alarmDesat = 9,
            alarmEtCO2Hi = 10,
            alarmEtCO2Lo = 11,
            alarmExtremeBrady = 12,
            alarmExtremeTachy = 13,
            alarmHRHi = 14,
            alarmHRLo = 15,
            alarmIbpHi = 16,
            alarmIbpLo = 17,
            alarmNBPHi = 18,
            alarmNBPLo = 19,
            alarmPacerNotCaptured = 20,
            alarmPacerNotPacing = 21,
            alarmPacerOutputLow = 22,
            alarmPulseHi = 23,
            alarmPulseLo = 24,
            alarmPVC = 25,
            alarmTempHi = 26,
            alarmTempLow = 27,
            alarmVfibvTach = 28,
            alarmVTACHPVCs = 29,
            alarmSpO2Hi = 30,
            alarmSpO2Lo = 31,
            learningRhythm = 32,
            mark = 33,
            printStrip = 34,
            shockDelivered = 35,
            pacerStart = 36,
            pacerStop = 37,
            modeSwitchPacer = 38,
            pacerChangeOutput = 39,
            pacerChangeRate = 40,
            /// <summary>
            /// Has no label in EventLabel or EventLabelExtension.
            /// </summary>
            annotation = 5001,
            /// <summary>
            /// The only member with a label in EventLabelExtension.
            /// </summary>
            TwelveLead = 10001
        }

        /// <summary>
        /// Values equal positions in LimitName, starting at 0 with no gaps.
        /// </summary>
        public enum LanguageNeutralLimitName
        {
            spo2HiLimit = 0,
            spo2LowLimit = 1,
            pulseRateHiLimit = 2,
            pulseRateLowLimit = 3,
            nbpHiLimit = 4,
            nbpLowLimit = 5,
            ibpHiLimit = 6,
            ibpLowLimit = 7,
            hrHiLimit = 8,
            hrLowLimit = 9,
            etco2HiLimit = 10,
            etco2LowLimit = 11,
            awrrHiLimit = 12,
            awrrLowLimit = 13,
            cppHiLimit = 14,
            cppLowLimit = 15,
            apneaLimit = 16,
        }

        /// <summary>
        /// Values 0 to 42 equal positions in VitalName and VitalLoincCode; Cpp = 42 is the last
        /// index of both arrays.
        /// </summary>
        public enum LanguageNeutralVitalName
        {
            Hr = 0,
            pulseRate = 1,
            etco2 = 2,
            SpO2 = 3,
            respRate = 4,
            Temp = 5,
            /// <summary>
            /// The diastolic members of ABP, BP, P1, P2 and ART (6, 9, 18, 21 and 27) all map to
            /// the same code string.
            /// </summary>
            ABPbpD = 6,
            ABPbpS = 7,
            ABbpM = 8,
            BPbpD = 9,
            BPbpS = 10,
            BPbpM = 11,
            PAPbpD = 12,
            PAPbpS = 13,
            PAPbpM = 14,
            NBPbpD = 15,
            NBPbpS = 16,
            NBPbpM = 17,
            P1bpD = 18,
            P1bpS = 19,
            P1bpM = 20,
            P2bpD = 21,
            P2bpS = 22,
            P2bpM = 23,
            AobpD = 24,
            AobpS = 25,
            AobpM = 26,
            ARTbpD = 27,
            ARTbpS = 28,
            ARTbpM = 29,
            RAPbpD = 30,
            RAPbpS = 31,
            RAPbpM = 32,
            CVPbpD = 33,
            CVPbpS = 34,
            CVPbpM = 35,
            LAPbpD = 36,
            LAPbpS = 37,
            LAPbpM = 38,
            ICPbpD = 39,
            ICPbpS = 40,
            ICPbpM = 41,
            Cpp = 42
        }
    }
}
