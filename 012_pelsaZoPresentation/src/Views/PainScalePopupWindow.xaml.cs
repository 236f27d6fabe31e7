/*
 * Popup behind IPainScaleView, opened large: almost three quarters of the primary screen each way.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PainScalePopupWindow.xaml
    /// </summary>
    public partial class PainScalePopupWindow : WindowBase, IPainScaleView
    {
        public PainScalePopupWindow()
        {
            InitializeComponent();
            // These come after InitializeComponent and replace any XAML size; a 1920x1080 screen
            // gives 777.6 by 1420.8.
            Height = SystemParameters.PrimaryScreenHeight * 0.72;
            Width = SystemParameters.PrimaryScreenWidth * 0.74;
        }
    }
}
