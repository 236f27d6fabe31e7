/*
 * A toolbar that lists charts in ChartCombobox grouped by dispatch ID and keeps the combo showing
 * the view model's own chart. The combo's DataContext supplies an ObservableCollection of Chart.
 * The control's own DataContext is a ChartViewModel, which supplies OwnChartItem and receives
 * SelectedChart. Each change of the combo's DataContext rebuilds the items. Picking another chart
 * passes it to the view model and then turns the selection back. The CAD button's visibility
 * decides whether column col5 takes up space.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;

namespace pelsaZo.Presentation.UserControls
{
    public partial class ChartHeaderToolbarControl : UserControl
    {        
        public ChartHeaderToolbarControl()
        {
            this.InitializeComponent();
            this.ChartCombobox.DataContextChanged += ChartCombobox_DataContextChanged;
            this.buttonCAD.IsVisibleChanged += ButtonCAD_VisibilityChanged;
        }

        private void ButtonCAD_VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if((sender as Button).Visibility == Visibility.Visible)
            {
                // Copies col0's width, so a visible CAD button gets a column of the same size;
                // width 0 collapses the column whenever the button is not Visible.
                this.col5.Width = this.col0.Width;
            }
            else
            {
                this.col5.Width = new GridLength(0);
            }
        }

        private void ChartCombobox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            var src = combo.DataContext as ObservableCollection<Chart>;

            // Items are cleared and rebuilt only when the new context is a chart collection;
            // otherwise the old items stay and only the selection below is refreshed.
            if(src != null)
            {
                ChartCombobox.Items.Clear();
                // GroupBy keeps first-appearance order. Each dispatch ID gets a disabled header
                // item tagged with the ID, followed by its charts. Header tags are strings, so the
                // chart lookups skip them.
                src.GroupBy(g => g.DispatchId).ForEach(
                    c =>
                        {
                            var CHART_BINDING = new ComboBoxItem();
                            CHART_BINDING.IsEnabled = false;
                            CHART_BINDING.Content = String.Format("Dispatch ID : {0}", c.Key);
                            CHART_BINDING.Tag = c.Key;
                            if (!this.ChartCombobox.Items.Contains(CHART_BINDING))
                            {
                                this.ChartCombobox.Items.Add(CHART_BINDING);
                            }


                            // Unknown / physician dispatched charts (+  (master) charts)
                            src.Where(g => String.IsNullOrEmpty(g.DispatchId) && g.DispatchId == c.Key).ForEach(item =>
                            {
                                // Only charts whose DispatchId is null or empty pass, and only in
                                // the group whose key equals that value, so they are listed under
                                // their own null or empty header.
                                var CHART_CONTENT = new ComboBoxItem();
                                CHART_CONTENT.Content = String.Format("{0}", item.PatientName);
                                CHART_CONTENT.Tag = item;
                                if (this.ChartCombobox.Items.Cast<ComboBoxItem>().Where(c1 => c1.Tag is Chart && (c1.Tag as Chart).ChartId == item.ChartId).Count() == 0)
                                {
                                    this.ChartCombobox.Items.Add(CHART_CONTENT);
                                }
                            });


                            // Child charts
                            src.Where(g => g.DispatchId != null && g.DispatchId.Equals(c.Key, StringComparison.InvariantCultureIgnoreCase)).ForEach(item =>
                                {
                                    var CHARTCONTENT = new ComboBoxItem();
                                    CHARTCONTENT.Content = String.Format("{0}", item.PatientName);
                                    CHARTCONTENT.Tag = item;
                                    // The ChartId check lists each chart once. A chart with an
                                    // empty DispatchId matches both queries in the empty-key
                                    // group. A chart with "d1" matches its own group and, ignoring
                                    // case, group "D1", so it appears under whichever group comes
                                    // first.
                                    if (this.ChartCombobox.Items.Cast<ComboBoxItem>().Where(c1 => c1.Tag is Chart && (c1.Tag as Chart).ChartId == item.ChartId).Count() == 0)
                                    {
                                        this.ChartCombobox.Items.Add(CHARTCONTENT);
                                    }
                                });
                        });
            }

            // Selects the item whose chart has the same ChartId as OwnChartItem, or nothing when
            // there is no own chart or no match.
            this.ChartCombobox.SelectedItem = this.ChartCombobox.Items.Cast<ComboBoxItem>().FirstOrDefault(c => c.Tag is Chart && (this.DataContext as ChartViewModel).OwnChartItem != null && (c.Tag as Chart).ChartId == (this.DataContext as ChartViewModel).OwnChartItem.ChartId);

        }

        private void ChartCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            var combo = sender as ComboBox;
            var viewModel = this.DataContext as ChartViewModel;
            var item = combo.SelectedItem as ComboBoxItem;
            var itemindex = combo.SelectedIndex;

            // A cleared selection is normalised to index -1, and nothing is passed to the view
            // model.
            if (combo.SelectedItem == null)
            {
                combo.SelectedIndex = -1;
                return;
            }

            // Tags are compared with OwnChartItem by reference. Choosing another chart sets
            // SelectedChart, then the selection moves back to the own chart, so the combo keeps
            // showing it while the view model receives the pick.
            if (item.Tag is Chart && item.Tag != viewModel.OwnChartItem)
            {
                viewModel.SelectedChart = (item.Tag as Chart);
                                
                this.ChartCombobox.SelectedItem = this.ChartCombobox.Items.Cast<ComboBoxItem>().FirstOrDefault(c => c.Tag is Chart && (this.DataContext as ChartViewModel).OwnChartItem != null && (c.Tag as Chart).ChartId == (this.DataContext as ChartViewModel).OwnChartItem.ChartId);
            }
        }

        private void ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
