/*
 * Message kinds a generation logger entry can carry, including uploads.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum GenerationLoggerMessageType
    {
        Pass,
        Error,
        Warning,
        Upload,
    }
}
