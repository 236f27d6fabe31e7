using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Followup Comment window; its callers use only the IView members.
    /// </summary>
    public interface IFollowupCommentView : IView
    {
    }
}
