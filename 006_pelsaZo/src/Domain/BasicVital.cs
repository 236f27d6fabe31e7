/*
 * Carries one set of basic vital signs for an entry as plain properties with no change
 * notification; readings such as heart rate and the pressures are text, kept as given.
 */
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// The basic vital signs of one activity-log entry.
    /// </summary>
    public class BasicVital
    {
        public long VitalsId { get; set; }
        public decimal PRId { get; set; }
        public decimal EventId { get; set; }
        public string DisplayTime { get; set; }
        public string HeartRate { get; set; }
        public string BloodPressureSystolic { get; set; }
        public string BloodPressureDiastolic { get; set; }
        public string SAO2 { get; set; }
        public string Respiration { get; set; }
        public string EffortString { get; set; }
        /// <summary>
        /// GCS parts and Qualifier read 0 when unset, while Pain, Score and MAP stay null. The
        /// GCS*Display strings sit beside the numbers, and nothing here keeps the two in step.
        /// </summary>
        public decimal GCSM { get; set; }
        public decimal GCSV { get; set; }
        public decimal GCSE { get; set; }
        public decimal? Pain { get; set; }
        public decimal? Score { get; set; }
        public decimal? MAP { get; set; }
        public string ECGMethodString { get; set; }
        public string QualifierString { get; set; }
        public string Comments { get; set; }
        public decimal Qualifier { get; set; }
        public string GCSEDisplay { get; set; }
        public string GCSMDisplay { get; set; }
        public string GCSVDisplay { get; set; }
    }
}
