/*
 * Plain record of one immunization: patient and chart ids, a year, a status text and another name,
 * with SqlPTImmuneId as its row id.
 */
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// A patient's immunization.
    /// </summary>
    public class OtherPatientInfoImmunization
    {
        public int SqlPTImmuneId { get; set; }
        public decimal Ptid { get; set; }
        public decimal Year { get; set; }
        public string Status { get; set; }
        public string OtherName { get; set; }
        public decimal PrId { get; set; }
    }
}
