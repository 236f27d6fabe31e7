namespace pelsaZo.Framework.Services.Interfaces {
    /// <summary>
    /// Icons shown in custom dialogs.
    /// </summary>
    public enum CustomDialogIcon {
        None,
        Information,
        Question,
        Exclamation,
        Stop,
        Warning,
        // Added because we didnt need a yellow exclamation mark
        // which looks like a warning NOT a service down error.
        ServiceDown
    }
}
