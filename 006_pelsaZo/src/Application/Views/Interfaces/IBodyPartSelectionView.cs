using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Body Part Selection window; its callers use only the IView members.
    /// </summary>
    public interface IBodyPartSelectionView : IView
    {
    }
}
