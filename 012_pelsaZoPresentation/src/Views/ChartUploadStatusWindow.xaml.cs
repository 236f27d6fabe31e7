/*
 * Builds the chart upload status window from its XAML and sizes it from the primary screen.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ChartUploadStatusWindow.xaml
    /// </summary>
    public partial class ChartUploadStatusWindow : WindowBase, IChartUploadStatusView
    {
        public ChartUploadStatusWindow()
        {
            InitializeComponent();
            // 270 high by 672 wide on a 1920×1080 primary screen.
            Height = SystemParameters.PrimaryScreenHeight * 0.25;
            Width = SystemParameters.PrimaryScreenWidth * 0.35;
        }
    }
}
