/*
 * Code-behind for the activity log grid: releasing the left mouse button on the grid toggles
 * IsChecked on the grid's current Activity row.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using pelsaZo.Domain;
using pelsaZo.Library;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ActivityLogViewControl.xaml
    /// </summary>
    public partial class ActivityLogViewControl : UserControl
    {
        public ActivityLogViewControl()
        {
            InitializeComponent();
        }

        private void activityloggrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // If the current item is not an Activity, or there is none, the cast yields null and
            // nothing is toggled.
            var activity = (sender as DataGrid).CurrentItem as Activity;
            if (activity != null)
                activity.IsChecked = !activity.IsChecked;
        }
    }
}
