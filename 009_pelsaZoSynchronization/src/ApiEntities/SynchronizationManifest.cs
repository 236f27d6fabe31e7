/*
 * Records one table's progress within an attempt, linked to both through SynchronizationAttemptId
 * and SynchronizationTableId. Its IsComplete, IsEnabled and IsDeleted flags are nullable ints like
 * the attempt's.
 */
using System;

namespace pelsaZo.Synchronization.ApiEntities
{
    public class SynchronizationManifest
    {
        public int? SynchronizationManifestId { get; set; }
        public int? SynchronizationAttemptId { get; set; }
        public int? SynchronizationTableId { get; set; }
        public string Name { get; set; }
        public DateTime? Since { get; set; }
        public int? IsComplete { get; set; }
        public int? IsEnabled { get; set; }
        public int? IsDeleted { get; set; }
        public DateTime? CreatedDateTime { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
    }
}
