/*
 * Popup behind IPhysicianView, opened at about a third of the primary screen's size.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PhysicianPopupWindow.xaml
    /// </summary>
    public partial class PhysicianPopupWindow : WindowBase, IPhysicianView
    {
        public PhysicianPopupWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent, so they override the markup; a 1920x1080 screen
            // gives 345.6 by 748.8.
            Height = SystemParameters.PrimaryScreenHeight * 0.32;
            Width = SystemParameters.PrimaryScreenWidth * 0.39;
        }
    }
}
