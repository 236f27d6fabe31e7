/*
 * Popup window that implements IPatientChartIVView, sized at a little under half the primary
 * screen in each direction.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientChartInitiatedPriorAssessmentPopupWindow.xaml
    /// </summary>
    public partial class PatientChartInitiatedPriorAssessmentPopupWindow : WindowBase, IPatientChartIVView
    {
        public PatientChartInitiatedPriorAssessmentPopupWindow()
        {
            InitializeComponent();
            // These come after InitializeComponent and override XAML sizes; a 1920x1080 screen
            // gives 486 by 864.
            Height = SystemParameters.PrimaryScreenHeight * 0.45;
            Width = SystemParameters.PrimaryScreenWidth * 0.45;
        }
    }
}
