using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Search window; its callers use only the IView members.
    /// </summary>
    public interface ISearchView : IView
    {
    }
}
