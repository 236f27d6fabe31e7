/*
 * Window for NEMSIS export settings with no logic beyond loading its layout.
 */
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    public partial class NemsisExportSettingsView : WindowBase, INemsisExportSettingsView
    {
        public NemsisExportSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
