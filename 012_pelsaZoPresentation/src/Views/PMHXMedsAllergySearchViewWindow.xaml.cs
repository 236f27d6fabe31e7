/*
 * Window behind IPMHXMedsAllergySearchView, tall relative to the primary screen and six tenths of
 * its width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PMHXMedsAllergySearchViewWindow.xaml
    /// </summary>
    public partial class PMHXMedsAllergySearchViewWindow : WindowBase, IPMHXMedsAllergySearchView
    {
        public PMHXMedsAllergySearchViewWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent and override the markup; a 1920x1080 screen gives
            // 777.6 by 1152.
            Height = SystemParameters.PrimaryScreenHeight * 0.72;
            Width = SystemParameters.PrimaryScreenWidth * 0.6;
        }
    }
}
