using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// The advanced vital signs of one activity-log entry.
    /// </summary>
    public class AdvancedVital
    {
        public int VitalsId { get; set; }
        public decimal PRId { get; set; }
        public decimal EventId { get; set; }
        public string CO2ET { get; set; }
    }
}
