/*
 * Plain record of one phone number with its type as text and as a nullable coded value, optional
 * chart and patient ids, and a sequence.
 */
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// A patient's phone number.
    /// </summary>
    public class PhoneDetails
    {
        public int PhoneDetailsId { get; set; }
        public decimal? Prid { get; set; }
        public decimal? Ptid { get; set; }
        public string PhoneNumberType { get; set; }
        public string PhoneNumber { get; set; }
        public decimal? PhoneTypeValue { get; set; }
        public int PhoneDetailsSeq { get; set; }
    }
}
