using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Times window; its callers use only the IView members.
    /// </summary>
    public interface ITimesView : IView
    {
    }
}
