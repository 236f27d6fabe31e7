using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Splash window; its callers use only the IView members.
    /// </summary>
    public interface ISplashView : IView
    {
    }
}
