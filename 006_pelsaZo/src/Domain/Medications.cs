/*
 * Holds one given medication as plain auto-properties with no change notification. Record carries
 * the System.Data row state beside the values.
 */
using System.Data;

namespace pelsaZo.Domain
{
    /// <summary>
    /// A medication given on the chart, as the vitals list and the medication procedure show it.
    /// </summary>
    public class Medications
    {
        public string Medication { get; set; }
        public string MedicationValue { get; set; }
        public string Dose { get; set; }
        public string Unit { get; set; }
        public string Route { get; set; }
        /// <summary>
        /// Sequence, Response, Authorization and RolePerformed can hold null, unlike CrewId, which
        /// reads 0 until set.
        /// </summary>
        public decimal? Sequence { get; set; }
        public string Lot { get; set; }
        public string Witness1 { get; set; }
        public string Witness2 { get; set; }
        public string Comments { get; set; }
        public decimal? Response { get; set; }
        public string MedField { get; set; }
        public string Wasted { get; set; }
        public decimal? Authorization { get; set; }
        public int Id { get; set; }
        public decimal CrewId { get; set; }
        public string Concentration { get; set; }
        public decimal? RolePerformed { get; set; }
        public string SelectedComplications { get; set; }
        /// <summary>
        /// Only this property needs the System.Data import.
        /// </summary>
        public DataRowState Record { get; set; }
    }
}
