using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Pediatric Trauma Score window; its callers use only the IView members.
    /// </summary>
    public interface IPediatricTraumaScoreView : IView
    {
    }
}
