/*
 * Window behind IMedicationSearchView, opened at six tenths of the primary screen in both
 * directions.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for MedicationSearchWindow.xaml
    /// </summary>
    public partial class MedicationSearchWindow : WindowBase, IMedicationSearchView
    {
        public MedicationSearchWindow()
        {
            InitializeComponent();
            // These come after InitializeComponent and override the XAML; on a 1920x1080 screen
            // the window is 648 by 1152.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.6;
        }
    }
}
