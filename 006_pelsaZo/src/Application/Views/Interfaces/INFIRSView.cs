namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// Marks the NFIRS section control. It is a user control, not a window, so it does not extend
    /// IView; nothing calls members on it.
    /// </summary>
    public interface INFIRSView
    {
    }
}
