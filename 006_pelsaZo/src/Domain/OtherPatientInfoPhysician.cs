/*
 * Plain record of one physician of a patient: first, middle and last names, another name, an order
 * Seq, and the patient and chart ids.
 */
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// A patient's physician.
    /// </summary>
    public class OtherPatientInfoPhysician
    {
        public int SqlPTMedDetailsId { get; set; }
        public string DRFirstName { get; set; }
        public string DRLastName { get; set; }
        public string DRMiddleName { get; set; }
        public string OtherName { get; set; }
        public decimal Seq { get; set; }
        public decimal Ptid { get; set; }
        public decimal PrId { get; set; }
    }
}
