using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Home window; its callers use only the IView members.
    /// </summary>
    public interface IHomeView : IView
    {
    }
}
