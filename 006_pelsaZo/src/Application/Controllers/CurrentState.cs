namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The state the rule processing is currently in.
    /// </summary>
    public enum CurrentState
    {
        /// <summary>
        /// Zero is the default an enum field takes when nothing is assigned, so an unset state
        /// reads as None.
        /// </summary>
        None = 0,
        Action = 1,
        Validation = 2
    }
}
