/*
 * Code-behind for the immobilization procedure view: it builds its markup layout, and whenever a
 * multiple-selection list box loads, it makes the box's visible selection match that box's
 * MultipleSelectItems list.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Presentation.UserControls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureImmobilizationViewControl.xaml
    /// </summary>
    public partial class ProcedureImmobilizationViewControl : UserControl
    {
        public ProcedureImmobilizationViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every load, so the shown selection is rebuilt from MultipleSelectItems each time
        /// rather than kept from an earlier load.
        /// </summary>
        private void MultipleSelectionListBoxNormal_Loaded(object sender, RoutedEventArgs e)
        {
            MultipleSelectionListBoxNormal lb = sender as MultipleSelectionListBoxNormal;

            if (lb.MultipleSelectItems.Count == 0)
            {
                // With no stored items, selecting index 0 and then -1 leaves the box with no item
                // selected.
                lb.SelectedIndex = 0;
                lb.SelectedIndex = -1;
            }
            else
            {
                IList selected = lb.MultipleSelectItems;
                // Clearing first makes SelectedItems match MultipleSelectItems exactly, and
                // inserting at position i keeps that list's order: stored items A, B end up as A,
                // B.
                lb.SelectedItems.Clear();
                for (int i = 0; i < selected.Count; i++)
                {
                    lb.SelectedItems.Insert(i, selected[i]);
                }
            }
        }
    }
}
