/*
 * Code-behind for the secondary survey assessment: list selections and annotation clicks are
 * passed to the SecondarySurveyAssessmentViewModel. The Present and NotPresent checkboxes keep
 * CurrentAssessment.Assessment in step, matching body parts on LookupValue.Value. Checking either
 * box sets the other flag to 0. A part with both flags 0 is removed; otherwise it is added if not
 * already there. Whether list selection is forwarded at all depends on the view model's
 * IsPRNEGATIVEApplied, checked on Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Domain;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for SecondarySurveyAssessment.xaml
    /// </summary>
    public partial class SecondarySurveyAssessment : UserControl
    {
        public SecondarySurveyAssessment()
        {
            InitializeComponent();
        }

        private void lstBodyAssessments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            FilteredLookupValue selectedLookup = lstBodyAssessments.SelectedItem as FilteredLookupValue;
            // When the selection is cleared but the list still has items, the item just deselected
            // is passed instead, so the view model still gets the last body part.
            if (selectedLookup == null && lstBodyAssessments.Items.Count > 0 && e.RemovedItems.Count > 0)
                selectedLookup = e.RemovedItems[0] as FilteredLookupValue;
            if (DataContext is SecondarySurveyAssessmentViewModel dataContext)
                dataContext.OnBodyAssessmentSelection(selectedLookup);
         }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is SecondarySurveyAssessmentViewModel dataContext)
            {
                // When IsPRNEGATIVEApplied is set, list selections are not forwarded. Otherwise
                // removing before adding keeps one subscription across repeated Loaded events.
                if (dataContext.IsPRNEGATIVEApplied)
                {
                    lstBodyAssessments.SelectionChanged -= lstBodyAssessments_SelectionChanged;
                }
                else
                {
                    lstBodyAssessments.SelectionChanged -= lstBodyAssessments_SelectionChanged;
                    lstBodyAssessments.SelectionChanged += lstBodyAssessments_SelectionChanged;
                }
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (DataContext as SecondarySurveyAssessmentViewModel).OnBodyPartAnnotationSelection((sender as TextBlock).Tag as IAdorner);
        }

        private void NotPresent_Checked(object sender, RoutedEventArgs e)
        {
            var bodyPart = (sender as FrameworkElement).DataContext as FilteredLookupValue;
            if(bodyPart!=null)
            {
                // An unset IsChecked counts as false; then Present is left alone but the
                // assessment list is still updated.
                if ((sender as CheckBox).IsChecked.GetValueOrDefault())
                {
                    bodyPart.Present = 0;
                }
                ChangeBodyPart(bodyPart);
            }
        }
        private void ChangeBodyPart(FilteredLookupValue item)
        {
            var dataContext = this.DataContext as SecondarySurveyAssessmentViewModel;
            if(dataContext!=null)
            {
                var itemExists = false;
                // Both flags at 0 means the part is neither present nor absent, so its first
                // entry, matched on LookupValue.Value, is removed.
                if (item.Present==0 && item.NotPresent==0)
                {
                    int index = 0;
                    int innderIndex = 0;
                    // Only the position is recorded inside the loop; removing while the foreach is
                    // still enumerating the collection would throw.
                    foreach (var annotatedBodyPart in dataContext.CurrentAssessment.Assessment)
                    {
                        if (((LookupValue)(annotatedBodyPart as FilteredLookupValue)).Value == ((LookupValue)item).Value)
                        {
                            itemExists = true;
                            index = innderIndex;
                            break;
                        }
                        innderIndex++;
                    }
                    if (itemExists)
                        dataContext.CurrentAssessment.Assessment.RemoveAt(index);
                }
                else
                {
                    foreach (var annotatedBodyPart in dataContext.CurrentAssessment.Assessment)
                    {
                        if (((LookupValue)(annotatedBodyPart as FilteredLookupValue)).Value == ((LookupValue)item).Value)
                        {
                            itemExists = true;
                            break;
                        }
                    }
                    // Adds the part only when no entry with the same Value exists, so it is never
                    // listed twice.
                    if (!itemExists)
                        dataContext.CurrentAssessment.Assessment.Add(item);
                }
                // The view model is told about the part whether it was added, removed or left
                // unchanged.
                dataContext.OnBodyAssessmentSelection(item);
            }
        }
        private void Present_Checked(object sender, RoutedEventArgs e)
        {
            var bodyPart = (sender as FrameworkElement).DataContext as FilteredLookupValue;
            if (bodyPart != null)
            {
                if ((sender as CheckBox).IsChecked.GetValueOrDefault())
                {
                    bodyPart.NotPresent = 0;
                }
                ChangeBodyPart(bodyPart);
            }
        }

    }
}
