/*
 * Popup behind IOtherEmsView, opened at half the primary screen's height and width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for OtherEmsPopupWindow.xaml
    /// </summary>
    public partial class OtherEmsPopupWindow : WindowBase, IOtherEmsView
    {
        public OtherEmsPopupWindow()
        {
            InitializeComponent();
            // These are set after InitializeComponent, so they override the markup; a 1920x1080
            // screen gives 540 by 960.
            Height = SystemParameters.PrimaryScreenHeight * 0.5;
            Width = SystemParameters.PrimaryScreenWidth * 0.5;
        }
    }
}
