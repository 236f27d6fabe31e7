using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Ekg Cases window; its callers use only the IView members.
    /// </summary>
    public interface IEkgCasesView : IView
    {
    }
}
