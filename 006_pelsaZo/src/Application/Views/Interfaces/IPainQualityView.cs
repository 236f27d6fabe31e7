using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Pain Quality window; its callers use only the IView members.
    /// </summary>
    public interface IPainQualityView : IView
    {
    }
}
