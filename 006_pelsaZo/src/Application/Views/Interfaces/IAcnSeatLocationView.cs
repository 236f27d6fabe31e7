using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Acn Seat Location window; its callers use only the IView members.
    /// </summary>
    public interface IAcnSeatLocationView : IView
    {
    }
}
