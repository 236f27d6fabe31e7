/*
 * Popup behind IPediatricTraumaScoreView, sized as a share of the primary screen each time it is
 * created.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PediatricTraumaScorePopupWindow.xaml
    /// </summary>
    public partial class PediatricTraumaScorePopupWindow : WindowBase, IPediatricTraumaScoreView
    {
        public PediatricTraumaScorePopupWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent and override the markup; a 1920x1080 screen gives
            // 432 by 864.
            Height = SystemParameters.PrimaryScreenHeight * 0.4;
            Width = SystemParameters.PrimaryScreenWidth * 0.45;
        }
    }
}
