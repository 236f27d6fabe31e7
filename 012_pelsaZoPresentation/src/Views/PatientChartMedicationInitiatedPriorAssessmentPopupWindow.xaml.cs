/*
 * Popup window that implements IPatientChartMedsView, sized from the primary screen: six tenths
 * high, half as wide.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientChartMedicationInitiatedPriorAssessmentPopupWindow.xaml
    /// </summary>
    public partial class PatientChartMedicationInitiatedPriorAssessmentPopupWindow : WindowBase, IPatientChartMedsView
    {
        public PatientChartMedicationInitiatedPriorAssessmentPopupWindow()
        {
            InitializeComponent();
            // These come after InitializeComponent and override the XAML; a 1920x1080 screen gives
            // 648 by 960.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.5;
        }
    }
}
