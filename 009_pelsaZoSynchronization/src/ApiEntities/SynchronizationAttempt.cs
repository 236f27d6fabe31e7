/*
 * Holds one synchronization attempt with its manifests. Every scalar is nullable and the flags are
 * ints rather than bools, so unset differs from 0. Manifests stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace pelsaZo.Synchronization.ApiEntities
{
    public class SynchronizationAttempt
    {
        public int? SynchronizationAttemptId { get; set; }
        public DateTime? Since { get; set; }
        public int? IsComplete { get; set; }
        public int? IsEnabled { get; set; }
        public int? IsDeleted { get; set; }
        public DateTime? CreatedDateTime { get; set; }
        public DateTime? ModifiedDateTime { get; set; }

        public List<SynchronizationManifest> Manifests { get; set; }
    }
}
