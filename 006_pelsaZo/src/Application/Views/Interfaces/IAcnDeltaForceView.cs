using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Acn Delta Force window; its callers use only the IView members.
    /// </summary>
    public interface IAcnDeltaForceView : IView
    {
    }
}
