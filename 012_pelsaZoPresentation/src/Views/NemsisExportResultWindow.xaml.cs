/*
 * Window for NEMSIS export results, sized to a quarter of the primary screen and hidden instead of
 * closed.
 */
using pelsaZo.Application.Views.Interfaces;
using System.ComponentModel;
using System.Windows;

namespace pelsaZo.Presentation.Views
{
    public partial class NemsisExportResultWindow : WindowBase, INemsisExportResultView
    {
        public NemsisExportResultWindow()
        {
            InitializeComponent();
            // On a 1920-pixel-wide screen the window is 480 wide and each of the three borders is
            // 430, leaving 50 for margins.
            this.Width = SystemParameters.PrimaryScreenWidth * 0.25;
            this.ErrorBorder.Width = this.Width - 50;
            this.WarningBorder.Width = this.Width - 50;
            this.PassBorder.Width = this.Width - 50;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling the close and hiding the window keeps this instance alive so it can be
            // shown again.
            e.Cancel = true;
            this.Hide();
        }
    }
}
