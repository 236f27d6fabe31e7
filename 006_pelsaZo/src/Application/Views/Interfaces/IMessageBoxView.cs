using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Message Box window; its callers use only the IView members.
    /// </summary>
    public interface IMessageBoxView : IView
    {
    }
}
