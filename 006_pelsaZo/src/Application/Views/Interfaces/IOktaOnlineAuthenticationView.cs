using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Okta Online Authentication window; its callers use only the IView members.
    /// </summary>
    public interface IOktaOnlineAuthenticationView : IView
    {
    }
}
