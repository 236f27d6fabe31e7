using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The ER mobile chat window; its callers use only the IView members.
    /// </summary>
    public interface IERMobileChatView : IView
    {
    }
}
