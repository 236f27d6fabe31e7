using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for InjuryAssessmentViewControl.xaml: the chart's injury/assessment page
    /// (InjuryAssessmentViewModel), the list of body survey assessments and their commands.
    /// </summary>
    public partial class InjuryAssessmentViewControl : UserControl
    {
        public InjuryAssessmentViewControl()
        {
            InitializeComponent();
        }
    }
}
