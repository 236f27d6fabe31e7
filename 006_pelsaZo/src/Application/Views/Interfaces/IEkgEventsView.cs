using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Ekg Events window; its callers use only the IView members.
    /// </summary>
    public interface IEkgEventsView : IView
    {
    }
}
