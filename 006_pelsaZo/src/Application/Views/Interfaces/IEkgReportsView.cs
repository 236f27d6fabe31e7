using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Ekg Reports window; its callers use only the IView members.
    /// </summary>
    public interface IEkgReportsView : IView
    {
    }
}
