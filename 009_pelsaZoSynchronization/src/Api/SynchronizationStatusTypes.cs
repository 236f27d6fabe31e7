/*
 * Table synchronization statuses numbered from 1, so Started is 1 and CheckingForChanges is 8; the
 * default value 0 names no member.
 */
namespace pelsaZo.Synchronization.Api
{
    public enum SynchronizationStatusTypes
    {
        Started = 1,
        SkippedPersistanceHandlersNotDefined,
        Skipped_Not_Schema,
        Skipped_Excluded,
        Skipped_No_Table,
        Error,
        Complete,
        CheckingForChanges
    }
}
