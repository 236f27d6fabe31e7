using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Alternate Login window; its callers use only the IView members.
    /// </summary>
    public interface IAlternateLoginView : IView
    {
    }
}
