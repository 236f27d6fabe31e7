using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Login window; its callers use only the IView members.
    /// </summary>
    public interface ILoginView : IView
    {
    }
}
