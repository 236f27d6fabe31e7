using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Stroke Scale Scores popup window; its callers use only the IView members.
    /// </summary>
    public interface IStrokeScaleScoresPopupWindowView : IView
    {
    }
}
