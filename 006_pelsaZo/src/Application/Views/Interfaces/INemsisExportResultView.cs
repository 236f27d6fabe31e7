using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Nemsis Export Result window; its callers use only the IView members.
    /// </summary>
    public interface INemsisExportResultView : IView
    {
    }
}
