/*
 * Window behind IPatientChartLabView, opened at 45 percent of the primary screen's height and
 * width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientChartLabViewWindow.xaml
    /// </summary>
    public partial class PatientChartLabViewWindow : WindowBase, IPatientChartLabView
    {
        public PatientChartLabViewWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent, so they replace any markup size; a 1920x1080
            // screen gives 486 by 864.
            Height = SystemParameters.PrimaryScreenHeight * 0.45;
            Width = SystemParameters.PrimaryScreenWidth * 0.45;
        }
    }
}
