/*
 * Builds the ACN phone callback popup from its XAML and sizes it from the primary screen.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for AcnPhoneCallBackPopupWindow.xaml
    /// </summary>
    public partial class AcnPhoneCallBackPopupWindow : WindowBase, IAcnPhoneCallbackView
    {
        public AcnPhoneCallBackPopupWindow()
        {
            InitializeComponent();
            // A 1920×1080 primary screen gives 345.6 by 748.8 (height by width).
            Height = SystemParameters.PrimaryScreenHeight * 0.32;
            Width = SystemParameters.PrimaryScreenWidth * 0.39;
        }
    }
}
