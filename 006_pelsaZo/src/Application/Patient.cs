/*
 * Holds one patient row for display, and its System.ComponentModel attributes decide the column
 * captions and visibility. DisplayName sets the caption a bound view shows. Browsable(false) hides
 * a property from views that honor it, so raw dates, name parts and counts stay on the object but
 * out of the grid. Readable strings such as DtArrived_Converted and PatientName are shown.
 */
using System;
using System.ComponentModel;

namespace pelsaZo.Application
{
    public class Patient
    {
        /// <summary>
        /// A caption of a single space makes the checkbox column header look blank.
        /// </summary>
        [DisplayName(" ")]
        public bool IsChecked { get; set; }
        [Browsable(false)]
        public DateTimeOffset? DtExpected { get; set; }
        /// <summary>
        /// Both attributes apply here, so the caption is set but the column is still hidden.
        /// </summary>
        [DisplayName("Date & ETA")]
        [Browsable(false)]
        public string DtExpected_Converted { get; set; }
        [Browsable(false)]
        public string ETE { get; set; }
        [Browsable(false)]
        public DateTimeOffset? DtArrived { get; set; }
        [DisplayName("Date & Time Arrived")]
        public string DtArrived_Converted { get; set; }
        [DisplayName("Ambulance Service")]
        public string ServiceName { get; set; }
        [DisplayName("Unit Name")]
        public string UnitName { get; set; }
        [DisplayName("Last Name")]
        [Browsable(false)]
        public string LastName { get; set; }
        [DisplayName("First Name")]
        [Browsable(false)]
        public string FirstName { get; set; }
        /// <summary>
        /// PatientName is shown in place of the hidden LastName and FirstName parts.
        /// </summary>
        [DisplayName("Patient Name")]
        public string PatientName { get; set; }
        [DisplayName("EMS Patient ID")]
        public long ID { get; set; }
        [Browsable(false)]
        public DateTimeOffset? DtErAck { get; set; }
        [DisplayName("Hospital Account Number")]
        public string HospAccountNumber { get; set; }
        /// <summary>
        /// Hidden numeric age; the visible column captioned Age is AgeWithType below.
        /// </summary>
        [DisplayName("OnlyAge")]
        [Browsable(false)]
        public int? Age { get; set; }
        /// <summary>
        /// With no attributes, AgeType is shown and captioned by its own property name; Room
        /// behaves the same way.
        /// </summary>
        public string AgeType { get; set; }
        [DisplayName("Age")]
        public string AgeWithType { get; set; }
        [DisplayName("Sex")]
        public string Gender { get; set; }
        [DisplayName("Medical Category")]
        public string MedCategoryName { get; set; }
        public string Room { get; set; }
        [DisplayName("Notifications")]
        [Browsable(false)]
        public int? Notifications { get; set; }
        [DisplayName("UnreadMessageCount")]
        [Browsable(false)]
        public int? UnreadMessageCount { get; set; }
        [DisplayName("UnreadMobileMessageCount")]
        [Browsable(false)]
        public int? UnreadMobileMessageCount { get; set; }
        [DisplayName("MessageCount")]
        [Browsable(false)]
        public int? MessageCount { get; set; }
        [DisplayName("NoteCount")]
        [Browsable(false)]
        public int? NoteCount { get; set; }
        [DisplayName("ActivityCount")]
        [Browsable(false)]
        public int? ActivityCount { get; set; }
        [Browsable(false)]
        public string Source { get; set; }
        [Browsable(false)]
        public DateTimeOffset? DtDispatch { get; set; }

        [Browsable(false)]
        public DateTimeOffset? DtExpArrDisp { get; set; }
        [Browsable(false)]
        public int ExpArrDispPriority { get; set; }
    }
}
