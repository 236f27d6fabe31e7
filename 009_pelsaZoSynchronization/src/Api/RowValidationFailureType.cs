/*
 * Validation failure kinds; NoValidationFailure is an alias of None, both 0.
 */
namespace pelsaZo.Synchronization.Api
{
    public enum RowValidationFailureType
    {
        None,
        FailureToRetrieveCriticalRows,
        OneOrMoreTablesFailedToSynch,
        NoValidationFailure = None
    }
}
