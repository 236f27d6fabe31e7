/*
 * Pairs a service id with the synchronization attempt being persisted.
 */
using pelsaZo.Synchronization.ApiEntities;

namespace pelsaZo.Synchronization.Api
{
    public class PersistanceConfiguration
    {
        public int ServiceId { get; set; }

        public SynchronizationAttempt SynchronizationAttempt { get; set; }
    }
}
