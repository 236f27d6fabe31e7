using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Nemsis Export Settings window; its callers use only the IView members.
    /// </summary>
    public interface INemsisExportSettingsView : IView
    {
    }
}
