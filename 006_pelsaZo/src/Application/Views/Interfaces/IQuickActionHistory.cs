using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Quick Action History window; its callers use only the IView members.
    /// </summary>
    public interface IQuickActionHistory : IView
    {
    }
}
