using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Protocol window; its callers use only the IView members.
    /// </summary>
    public interface IProtocolView : IView
    {
    }
}
