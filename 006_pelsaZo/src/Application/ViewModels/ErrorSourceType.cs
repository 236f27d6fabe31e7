namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Where a validation error came from.
    /// </summary>
    public enum ErrorSourceType
    {
        None,
        System,
        NemsisExport,
        CommandRules,
        Service,
        Region,
    }
}
