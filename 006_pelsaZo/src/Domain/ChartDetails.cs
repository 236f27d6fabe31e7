/*
 * Holds the current chart's identifiers and shared screen state. Only PRID raises PropertyChanged,
 * so the other properties can be set without a bound view hearing of it.
 */
using System;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// The chart a screen works on (ids, title, location) and what the open screens share about it.
    /// PRID notifies its change (PatientInformationController follows it).
    /// </summary>
    public class ChartDetails : Model
    {
        private decimal prid;
        public decimal PRID
        {
            get { return prid; }
            set
            {
                // Assigning the PRID it already holds returns early and raises nothing, so
                // listeners run only on a real change; setting 12 twice raises once.
                if (prid == value) return;
                prid = value;
                RaisePropertyChanged("PRID");
            }
        }
        /// <summary>
        /// PTID and the related-patient ids are independent of PRID; changing PRID leaves them as
        /// they were.
        /// </summary>
        public decimal PTID { get; set; }
        public int ChartId { get; set; }
        public string ChartTitle { get; set; }
        public string Location { get; set; }
        public bool IsNewChart { get; set; }
        public bool IsOpenedFromCad { get; set; }
        public string DispatchId { get; set; }
        public decimal RecHospId { get; set; }
        public decimal RelatedPatientPRID { get; set; }
        public decimal RelatedPatientPTID { get; set; }
        public decimal RelationshipId { get; set; }
        public decimal SelectedEventId { get; set; }
        public string SelectedProcedure { get; set; }
        public decimal Seq { get; set; }
        public bool isSignaturePending { get; set; }
        public string Dose { get; set; }
        public string Gender { get; set; }
        public int CitizenOf { get; set; }
        public string HeadFindings { get; set; }
        public string NeckFindings { get; set; }
        public string ChestFindings { get; set; }
        public string SkinFindings { get; set; }
    }
}
