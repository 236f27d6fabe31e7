/*
 * Enumerates the states a block can take, from processed and unprocessed to recurring, skipped or
 * later.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum BlockState
    {
        Processed,
        Unprocessed,
        RecurringExpected1,
        RecurringExpected2,
        ExpiredRecurring,
        Skip,
        Later,
    }
}
