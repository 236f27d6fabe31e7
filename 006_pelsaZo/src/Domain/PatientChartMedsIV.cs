/*
 * Plain record of one chart row: the chart id, Seq and MedSeq, a time, and medication, IV and
 * blood-product fields side by side, all as text.
 */
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// A prior-to-arrival medication, IV or blood product row of the chart.
    /// </summary>
    public class PatientChartMedsIV
    {
        public decimal Prid { get; set; }
        public decimal Seq { get; set; }
        public decimal MedSeq { get; set; }
        public DateTime DateTime { get; set; }
        /// <summary>
        /// DateTimeDisplay is a separate string, not computed from DateTime, so both must be set
        /// for the two to agree.
        /// </summary>
        public string DateTimeDisplay { get; set; }
        public string Medication { get; set; }
        public string Dose { get; set; }
        public string Concentration { get; set; }
        public string Drip { get; set; }
        public string Rate { get; set; }
        public string Solution { get; set; }
        public string Gauge { get; set; }
        public string Site { get; set; }
        public string IVOtherRoute { get; set; }
        public string Outcome { get; set; }
        public string PerformedBy { get; set; }
        public string Witness1 { get; set; }
        public string Witness2 { get; set; }
        /// <summary>
        /// Ptverified, CrossMatched, TransConsent and UnitCompleted are strings, not bools.
        /// </summary>
        public string Ptverified { get; set; }
        public string BloodProduct { get; set; }
        public string CrossMatched { get; set; }
        public string TransConsent { get; set; }
        public string UnitCompleted { get; set; }
    }
}
