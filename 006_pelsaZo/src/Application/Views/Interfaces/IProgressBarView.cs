using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Progress Bar window; its callers use only the IView members.
    /// </summary>
    public interface IProgressBarView : IView
    {
    }
}
