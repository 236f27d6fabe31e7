/*
 * Window behind IHospitalSearchView, sized from the primary screen: six tenths of its height, half
 * of its width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for HospitalSearchWindow.xaml
    /// </summary>
    public partial class HospitalSearchWindow : WindowBase, IHospitalSearchView
    {
        public HospitalSearchWindow()
        {
            InitializeComponent();
            // These come after InitializeComponent, so any XAML size is replaced; a 1920x1080
            // screen gives 648 by 960.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.5;
        }
    }
}
