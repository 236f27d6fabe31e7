/*
 * Popup behind IImmunizationView, sized as a small share of the primary screen each time it is
 * created.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ImmunizationPopupWindow.xaml
    /// </summary>
    public partial class ImmunizationPopupWindow : WindowBase, IImmunizationView
    {
        public ImmunizationPopupWindow()
        {
            InitializeComponent();
            // Set after InitializeComponent so they replace any markup size; a 1920x1080 screen
            // gives 345.6 by 748.8.
            Height = SystemParameters.PrimaryScreenHeight * 0.32;
            Width = SystemParameters.PrimaryScreenWidth * 0.39;
        }
    }
}
