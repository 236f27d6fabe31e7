/*
 * Keeps each row's present and not-present checkboxes in the extremities assessment exclusive, and
 * stores the rows ticked in each column. Each Checked handler clears the row's opposite flag. Once
 * the control is loaded, it filters PERTINENTEXTREMITIESASSESSMENT on its own flag and writes the
 * array into a named model column.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SecondarySurveyExtremitiesViewControl.xaml
    /// </summary>
    public partial class SecondarySurveyExtremitiesViewControl : UserControl
    {
        public SecondarySurveyExtremitiesViewControl()
        {
            InitializeComponent();
        }
        private void NotPresentExtremities_Checked(object sender, System.Windows.RoutedEventArgs e)
        {

            // The row comes from the checkbox's data context, and a checkbox bound to anything
            // other than a FilteredLookupValue is ignored.
            var Items = (sender as FrameworkElement).DataContext as FilteredLookupValue;
            if (Items != null)
            {
                // Clearing Present keeps the two flags exclusive: a row with Present 1 that is
                // ticked not present ends with Present 0.
                if ((sender as CheckBox).IsChecked == true)
                {
                    Items.Present = 0;
                }


                if (this.IsLoaded)
                {
                    // The whole negative list is rebuilt rather than one row being added: with
                    // rows A, B and C, where A and C have NotPresent above 0, the stored array is
                    // [A, C].
                    var filteredData = ((DataContext as ExtremitiesViewModel).PERTINENTEXTREMITIESASSESSMENT).Where(l => (l as FilteredLookupValue).NotPresent > 0).ToArray();



                    (((DataContext as ExtremitiesViewModel).Tables).GetValue<DynamicModel>("PR_EXAM_NEGATIVE_EXTREMITIES")).SetValue<System.Collections.IEnumerable>("EXAM_VALUE_NEG_IDVALUE", filteredData);
                }


            }
        }
        private void PresentExtremities_Checked(object sender, System.Windows.RoutedEventArgs e)
        {

            var Items = (sender as FrameworkElement).DataContext as FilteredLookupValue;
            if (Items != null)
            {
                if ((sender as CheckBox).IsChecked == true)
                {
                    Items.NotPresent = 0;
                }


                if (this.IsLoaded)
                {
                    // This mirrors the negative handler: rows with Present above 0 go into
                    // EXAM_VALUE_IDVALUE of PR_EXAM_EXTREMITIES.
                    var filteredData = ((DataContext as ExtremitiesViewModel).PERTINENTEXTREMITIESASSESSMENT).Where(l => (l as FilteredLookupValue).Present > 0).ToArray();



                    (((DataContext as ExtremitiesViewModel).Tables).GetValue<DynamicModel>("PR_EXAM_EXTREMITIES")).SetValue<System.Collections.IEnumerable>("EXAM_VALUE_IDVALUE", filteredData);
                }


            }
        }
    }

}
