/*
 * Carries one dispatch's identifiers, places, times and patient details as plain properties filled
 * by a caller. Though it derives from Model, SelectedTab is the only property that raises
 * PropertyChanged. Setting any other property updates nothing bound to it until the view reads it
 * again.
 */
using System;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// One CAD dispatch as the dispatch list and a chart made from it read it.
    /// </summary>
    public class DispatchCallDetails : Model
    {
        public string DispatchId { get; set; }
        /// <summary>
        /// BaseDetail, BaseId and BaseName are stored separately; setting one leaves the other two
        /// as they were, and the same holds for the unit fields.
        /// </summary>
        public Base BaseDetail { get; set; }
        public decimal BaseId { get; set; }
        public string BaseName { get; set; }
        public Unit UnitDetail { get; set; }
        public string UnitName { get; set; }
        public decimal UnitId { get; set; }
        public string ResponseCodename { get; set; }
        /// <summary>
        /// Plain decimal ids read 0 when unset, so an unset id cannot be told from a real zero. The
        /// decimal? fields, such as ReferringCountry and ReceivedType, can be null instead.
        /// </summary>
        public decimal ResponseCodeId { get; set; }
        public string CategoryName { get; set; }
        public decimal CategoryId { get; set; }
        public string OutcomeName { get; set; }
        public decimal OutcomeId { get; set; }
        /// <summary>
        /// Each status time is nullable, so a time never set reads as null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? AtReceiving { get; set; }
        public DateTime? AtReferring { get; set; }
        public DateTime? Available { get; set; }
        public DateTime? Canceled { get; set; }
        public DateTime? Dispatched { get; set; }
        public DateTime? Enroute { get; set; }
        public DateTime? LeaveReferring { get; set; }
        public DateTime? Received { get; set; }
        public string ReferringName { get; set; }
        public string ReferringAddress { get; set; }
        public string ReferringCity { get; set; }
        public decimal ReferringCounty { get; set; }
        public decimal? ReferringCountry { get; set; }
        public string ReferringState { get; set; }
        public string Location { get; set; }
        public string ReferringZip { get; set; }
        public string ReferringLatitude { get; set; }
        public string ReferringLongitude { get; set; }
        /// <summary>
        /// The combined latitude-longitude text is a separate property; setting latitude or
        /// longitude does not rebuild it, and the receiving side works the same way.
        /// </summary>
        public string ReferringLatitudeLongitude { get; set; }
        public decimal? ReferenceType { get; set; }
        public decimal ReferenceId { get; set; }
        public decimal ReferenceMode { get; set; }
        public decimal ReceivedId { get; set; }
        public string ReceivingName { get; set; }
        public string ReceivingAddress { get; set; }
        public string ReceivingCity { get; set; }
        public decimal? ReceivingCountry { get; set; }
        public string ReceivingState { get; set; }
        public string ReceivingZip { get; set; }
        public string ReceivingLatitude { get; set; }
        public string ReceivingLongitude { get; set; }
        public string ReceivingLatitudeLongitude { get; set; }
        public decimal ReceivedMode { get; set; }
        public string ReferringGrid { get; set; }
        public decimal? ReceivedType { get; set; }
        /// <summary>
        /// Patient name, address and age are typed object, so they can hold any value, null or
        /// DBNull included; callers must convert them before using them as text or numbers.
        /// </summary>
        public object PatientFirstName { get; set; }
        public object PatientLastName { get; set; }
        public object PatientAddress { get; set; }
        public object PatientCity { get; set; }
        public object PatientState { get; set; }
        public object PatientZip { get; set; }
        public object PatientAge { get; set; }
        public string PatientAgeType { get; set; }
        /// <summary>
        /// PatientAgeWithType is its own property; it is not computed from PatientAge and
        /// PatientAgeType.
        /// </summary>
        public string PatientAgeWithType { get; set; }
        public DateTime? PatientDob { get; set; }
        public string PatientSSN { get; set; }
        public string Comments { get; set; }
        public DateTime? DtCustom1 { get; set; }
        public DateTime? DtCustom2 { get; set; }
        public DateTime? DtCustom3 { get; set; }
        public DateTime? DtCustom4 { get; set; }
        public DateTime? DtFirstResp { get; set; }
        public DateTime? DtInjury { get; set; }
        public DateTime? DtInquarters { get; set; }
        public DateTime? DtLvbed { get; set; }
        public DateTime? DtNotified { get; set; }
        public DateTime? DtStandby { get; set; }
        public DateTime? DtTxCare { get; set; }
        public string EmdCard { get; set; }
        public decimal Ifr { get; set; }
        public decimal? Gps_lat { get; set; }
        public decimal? Gps_lon { get; set; }
        public decimal? Lpm { get; set; }
        public decimal? Lpm_atrec { get; set; }
        public decimal? Lpm_atref { get; set; }
        public decimal? Lpm_end { get; set; }
        public decimal? Lpm_start { get; set; }
        public decimal? Lpm_tot { get; set; }
        public string Refmd_name { get; set; }
        public string Local_id { get; set; }
        public decimal Ih { get; set; }
        public decimal Sched { get; set; }
        public string RefMD { get; set; }
        public string Tail_number { get; set; }
        /// <summary>
        /// DispatchTime is text, unlike the DateTime? fields; nothing here derives it from
        /// Dispatched.
        /// </summary>
        public string DispatchTime { get; set; }
        public string Complaint { get; set; }
        public string Status { get; set; }
        public decimal? Triage { get; set; }

        /// <summary>
        /// The detail tab the user has open on this call; the dispatch screen audits changes.
        /// </summary>
        public string SelectedTab
        {
            get { return selectedTab; }
            set
            {
                // The setter raises on every assignment, an equal tab too, so a listener sees a
                // repeat of the same selection.
                selectedTab = value;
                RaisePropertyChanged("SelectedTab");
            }
        }

        /// <summary>
        /// Backing field for SelectedTab; it stays null until a tab is assigned.
        /// </summary>
        private string selectedTab;
    }
}
