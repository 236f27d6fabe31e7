using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// The chart's prior-to-arrival page (9.1): the medications, IVs and blood products lists of
    /// PatientChartMedsIVViewModel, which ChartController shows as the chart's current view.
    /// </summary>
    public partial class PatientChartMedsIVViewControl : UserControl
    {
        public PatientChartMedsIVViewControl()
        {
            InitializeComponent();
        }
    }
}
