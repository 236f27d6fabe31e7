using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Acn Phone Callback window; its callers use only the IView members.
    /// </summary>
    public interface IAcnPhoneCallbackView : IView
    {
    }
}
