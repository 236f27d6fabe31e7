/*
 * Drives the skin assessment view. Its load and unload handlers report the control's visibility to
 * the view model, and its Checked handlers keep each row's present and not-present flags
 * exclusive. After clearing the opposite flag, a handler filters PERTINENTSKINASSESSMENT on its
 * own flag and stores the array in the negative or positive skins model, whose table and column
 * names come from shared constants.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SecondarySurveySkinsViewControl.xaml
    /// </summary>
    public partial class SecondarySurveySkinsViewControl : UserControl
    {
        public SecondarySurveySkinsViewControl()
        {
            InitializeComponent();
        }
        
        private void SecondarySurveySkinsViewControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // This passes true only when the sender is a UserControl whose Visibility is Visible;
            // if the data context is not a SkinViewModel, nothing runs.
            var view = sender as UserControl;
            (this.DataContext as SkinViewModel)?.SkinAssessmentViewChangedCommand.Execute(view?.Visibility == Visibility.Visible);
            
        }

        /// <summary>
        /// This runs the same command as on load, so the view model receives the visibility value
        /// current at unload time.
        /// </summary>
        private void SecondarySurveySkinsViewControl_OnUnloaded(object sender, RoutedEventArgs e)
        {
            var view = sender as UserControl;
            (this.DataContext as SkinViewModel)?.SkinAssessmentViewChangedCommand.Execute(view?.Visibility == Visibility.Visible);
        }

        private void NotPresent_Checked(object sender, System.Windows.RoutedEventArgs e)
        {

            // A checkbox whose data context is not a FilteredLookupValue leaves both the row flags
            // and the stored lists unchanged.
            var Items = (sender as FrameworkElement).DataContext as FilteredLookupValue;
            if (Items != null )
            {
                if ((sender as CheckBox).IsChecked == true)
                {
                    // Ticking not present zeroes Present, so a row never carries both flags from
                    // this handler.
                    Items.Present = 0;
                }


                // Checked can fire while bindings fill the checkboxes during loading; the guard
                // keeps those first values from overwriting the stored selection.
                if (this.IsLoaded)
                {
                    // With rows A, B and C where only B has NotPresent 1, the negative skins
                    // column receives [B].
                    var filteredData = ((DataContext as SkinViewModel).PERTINENTSKINASSESSMENT).Where(l =>l.NotPresent > 0 ).ToArray();


                    
                    (((DataContext as SkinViewModel).Tables).GetValue<Framework.Dynamic.Models.DynamicModel>(ModelAssociatedNames.PR_EXAM_NEGATIVE_SKINS)).SetValue<System.Collections.IEnumerable>(ColumnNames.EXAM_VALUE_NEG_IDVALUE, filteredData);
                }


            }          
        }
        private void Present_Checked(object sender, System.Windows.RoutedEventArgs e)
        {

            var Items = (sender as FrameworkElement).DataContext as FilteredLookupValue;
            if (Items != null)
            {
                if ((sender as CheckBox).IsChecked == true)
                {
                    // This is the reverse of the negative handler: ticking present zeroes
                    // NotPresent for the same row.
                    Items.NotPresent= 0;
                }


                if (this.IsLoaded)
                {
                    var filteredData = ((DataContext as SkinViewModel).PERTINENTSKINASSESSMENT).Where(l => l.Present > 0).ToArray();



                    (((DataContext as SkinViewModel).Tables).GetValue<Framework.Dynamic.Models.DynamicModel>(ModelAssociatedNames.PR_EXAM_SKINS)).SetValue<System.Collections.IEnumerable>(ColumnNames.EXAM_VALUE_IDVALUE, filteredData);
                }


            }
        }


    }    
}
