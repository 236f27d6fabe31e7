/*
 * Code-behind of a user control that only loads its XAML; everything it shows is defined there.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientChartArterialBloodViewSimpleViewControl.xaml
    /// </summary>
    public partial class PatientChartArterialBloodViewSimpleViewControl : UserControl
    {
        public PatientChartArterialBloodViewSimpleViewControl()
        {
            // Builds the element tree from the XAML; skipping it would leave the control empty.
            InitializeComponent();
        }
    }
}
