/*
 * Popup behind IPhoneInformationView, kept small relative to the primary screen.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PhoneInformationPopupWindow.xaml
    /// </summary>
    public partial class PhoneInformationPopupWindow : WindowBase, IPhoneInformationView
    {
        public PhoneInformationPopupWindow()
        {
            InitializeComponent();
            // These come after InitializeComponent and replace any XAML size; a 1920x1080 screen
            // gives 345.6 by 748.8.
            Height = SystemParameters.PrimaryScreenHeight * 0.32;
            Width = SystemParameters.PrimaryScreenWidth * 0.39;
        }
    }
}
