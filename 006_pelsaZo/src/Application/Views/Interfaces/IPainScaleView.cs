using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Pain Scale window; its callers use only the IView members.
    /// </summary>
    public interface IPainScaleView : IView
    {
    }
}
