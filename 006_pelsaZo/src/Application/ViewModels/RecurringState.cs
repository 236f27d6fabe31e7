/*
 * Processing and alert states for recurring items, with Unprocessed as the default.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum RecurringState
    {
        Unprocessed,
        Processed,
        Inform,
        Warning,
    }
}
