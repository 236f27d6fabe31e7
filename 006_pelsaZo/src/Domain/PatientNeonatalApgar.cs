using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// One APGAR score of a neonatal patient.
    /// </summary>
    public class PatientNeonatalApgar
    {
        public int NeonatalApgarRowId { get; set; }
        public string Apgar { get; set; }
        public decimal? ApgarTotal { get; set; }
        public decimal Interval { get; set; }
        public decimal PatientId { get; set; }
    }
}
