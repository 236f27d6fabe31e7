using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Regular Popup window; its callers use only the IView members.
    /// </summary>
    public interface IRegularPopupView : IView
    {
    }
}
