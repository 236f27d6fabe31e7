namespace pelsaZo.Presentation.Services
{
    /// <summary>
    /// The values of the KeyboardBehavior setting (OptiMobileContext.KeyboardBehavior, an int).
    /// Behavior1 (1.0): a keyboard that was open when another window had the focus does not come
    /// back with the activated window. Behavior2 (2.0): it does.
    /// </summary>
    public static class ENMobileKeyboardBehavior
    {
        public const int Behavior1 = 1;
        public const int Behavior2 = 2;
    }
}
