/*
 * Popup behind IIabpMaintenanceView, kept small relative to the primary screen when it is
 * constructed.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for IabpMaintenancePopupWindow.xaml
    /// </summary>
    public partial class IabpMaintenancePopupWindow : WindowBase, IIabpMaintenanceView
    {
        public IabpMaintenancePopupWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent and override XAML sizes; fractional results stay as
            // they are: 1080 gives 345.6, 1920 gives 748.8.
            Height = SystemParameters.PrimaryScreenHeight * 0.32;
            Width = SystemParameters.PrimaryScreenWidth * 0.39;
        }
    }
}
