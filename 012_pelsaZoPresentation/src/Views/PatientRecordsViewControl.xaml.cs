/*
 * Lets a click on a patient records row flip that Chart's IsChecked flag, so rows are ticked by
 * clicking anywhere on them.
 */
using pelsaZo.Domain;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientRecordsViewControl.xaml
    /// </summary>
    public partial class PatientRecordsViewControl : UserControl
    {
        public PatientRecordsViewControl()
        {
            InitializeComponent();
        }

        private void patientrecordgrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = (sender as DataGrid);
            var chart = dataGrid.CurrentItem as Chart;
            if (chart != null)
            {
                // The flag is flipped only when the current item is a Chart; other items are
                // ignored.
                chart.IsChecked = !chart.IsChecked;
                // Clearing CurrentItem means a later release that lands on no row finds nothing
                // and toggles nothing.
                dataGrid.CurrentItem = null;
            }

        }
    }
}
