/*
 * Describes a synchronized table by id and name, with nullable int enabled and deleted flags plus
 * creation and modification timestamps.
 */
using System;

namespace pelsaZo.Synchronization.ApiEntities
{
    public class SynchronizationTable
    {
        public int? SynchronizationTableId { get; set; }
        public string Name { get; set; }
        public int? IsEnabled { get; set; }
        public int? IsDeleted { get; set; }
        public DateTime? CreatedDateTime { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
    }
}
