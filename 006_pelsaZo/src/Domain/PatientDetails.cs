/*
 * Plain record of a patient or a relative as the search and relative lists show it: ids, name,
 * birth date, contact and address, identity and body details, and relationship fields.
 */
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// A patient or a patient's relative as the patient search and relative lists show them.
    /// </summary>
    public class PatientDetails
    {
        /// <summary>
        /// PTID is nullable while PRID is not, so a row can carry a PRID with no PTID.
        /// </summary>
        public decimal? PTID { get; set; }
        public decimal PRID { get; set; }
        public string ServicePatientId { get; set; }
        public string PatientRunId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Suffix { get; set; }
        /// <summary>
        /// DOB is not nullable, so an unset birth date reads as DateTime.MinValue.
        /// </summary>
        public DateTime DOB { get; set; }
        public string Sex { get; set; }
        public string SSN { get; set; }
        public string Phone { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// Weight is text, not a number.
        /// </summary>
        public string Weight { get; set; }
        public string BloodType { get; set; }
        public string Race { get; set; }
        public string DriversLicense { get; set; }
        public string DNR { get; set; }
        public decimal? Age { get; set; }
        public string AgeType { get; set; }
        /// <summary>
        /// The unknown marks are decimals, not bools.
        /// </summary>
        public decimal NameUnknown { get; set; }
        public decimal AddressUnknown { get; set; }
        public decimal InternationalAddressUnknown { get; set; }
        /// <summary>
        /// Relationship is text, while RelatedPTID, ReversedRelationship and Relatednok are
        /// decimals that read 0 until set.
        /// </summary>
        public string Relationship { get; set; }
        public decimal RelatedPTID { get; set; }
        public decimal ReversedRelationship { get; set; }
        public decimal Relatednok { get; set; }
        public int RelativeId { get; set; }
        public bool IsPatient { get; set; }
        public decimal? ParentPtid { get; set; }
    }
}
