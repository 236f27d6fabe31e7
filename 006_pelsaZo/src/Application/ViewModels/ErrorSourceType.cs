/*
 * Error source categories; Command and NEMSIS are aliases sharing the CommandRules and
 * NemsisExport values.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum ErrorSourceType
    {
        None,
        System,
        NemsisExport,
        CommandRules,
        Service,
        Region,
        Command = CommandRules,
        NEMSIS = NemsisExport,
    }
}
