/*
 * Code-behind for a protocol view driven by the ProtocolModel of a ChartViewModel data context: a
 * flow chart (FlowChartProtocol) inside a border (brdProtocol), a breadcrumb list of procedures,
 * and a column of recurring-protocol buttons. Data-context changes on the control, the chart and
 * the button panel rebuild the breadcrumb, the buttons and the chart layout. The chart is sized to
 * 81% of the control's actual width, and the border is widened when the chart's MinLeftWidth is
 * negative. On resize the layout is not redone here; a callback is stored in the view model's
 * UpdateProtocolLayoutOnResize to be run from there.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using pelsaZo.Application.ViewModels;
using pelsaZo.UserControlModel;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for ProtocolControl.xaml
    /// </summary>
    public partial class ProtocolControl : UserControl
    {
        /// <summary>
        /// Starts with an empty handler so Invoke in Button_Click works with no subscribers.
        /// </summary>
        public event EventHandler<RoutedEventArgs> HandleButtonClick = (s, e) => {};

        public ProtocolControl()
        {
            InitializeComponent();
            RecurringButtonCollection.DataContextChanged += RecurringButtonCollection_DataContextChanged;
            FlowChartProtocol.SizeChanged += FlowChartProtocol_SizeChanged;
            FlowChartProtocol.DataContextChanged += FlowChartProtocol_DataContextChanged;
            DataContextChanged += ProtocolControl_DataContextChanged;
        }

        /// <summary>
        /// Inside the chart window the data context is the chart from the start, and its
        /// ProtocolModel is set later (ShowProtocol), so the chart, breadcrumb and recurring
        /// buttons are built again when it arrives.
        /// </summary>
        private void ProtocolControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var chartModel = e.NewValue as ChartViewModel;
            if (chartModel == null) return;
            // The handler is never unsubscribed, so each ChartViewModel set as data context keeps
            // one. The DataContext check makes handlers from earlier models do nothing.
            chartModel.PropertyChanged += (s, args) =>
            {
                if (args.PropertyName == "ProtocolModel" && DataContext == chartModel)
                {
                    ResetLayout();
                    GenerateBreadCrumb();
                    // Calls the panel's handler directly to rebuild the recurring buttons for the
                    // new ProtocolModel.
                    RecurringButtonCollection_DataContextChanged(RecurringButtonCollection, new DependencyPropertyChangedEventArgs());
                }
            };
        }

        private void FlowChartProtocol_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            GenerateBreadCrumb();

            // Sizes only after the chart has been laid out. For example, a control 1000 wide gives
            // a chart 810 wide, and a MinLeftWidth of -20 makes the border 810 + 40 + 10 = 860.
            if(FlowChartProtocol.ActualWidth > 0){
                FlowChartProtocol.Width = this.ActualWidth * 0.81;
                brdProtocol.Width = FlowChartProtocol.Width;
                if(FlowChartProtocol.MinLeftWidth < 0)
                    brdProtocol.Width += (FlowChartProtocol.MinLeftWidth * -2) + 10;
                brdProtocol.Height = FlowChartProtocol.Height;
            }
        }

        /// <summary>
        /// Requires a ChartViewModel data context. Each size change replaces the stored callback
        /// instead of adding one.
        /// </summary>
        private void FlowChartProtocol_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            (DataContext as ChartViewModel).UpdateProtocolLayoutOnResize = () =>
            {
                if(FlowChartProtocol.ActualWidth > 0){
                    FlowChartProtocol.Width = this.ActualWidth * 0.81;
                    // Height is zeroed before ResetLayout redraws the canvas; the border height
                    // then takes ActualHeight, or Height when nothing has been measured yet.
                    FlowChartProtocol.Height = 0;
                }
                    
                ResetLayout();
                brdProtocol.Width = FlowChartProtocol.Width;
                if (FlowChartProtocol.MinLeftWidth < 0)
                    brdProtocol.Width += (FlowChartProtocol.MinLeftWidth * -2) + 10;
                brdProtocol.Height = FlowChartProtocol.ActualHeight == 0 ? FlowChartProtocol.Height : FlowChartProtocol.ActualHeight;
            };
        }

        private void RecurringButtonCollection_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Cleared first so each rebuild does not add duplicate buttons. The data context must
            // be a ChartViewModel, though ProtocolModel may be null.
            RecurringButtonCollection.Children.Clear();
            var chartmodel = DataContext as ChartViewModel;
            ObservableCollection<RecurringProtocolCommandViewModel> recurringCommands = chartmodel.ProtocolModel?.DisplayRecurringCommands;
            if (recurringCommands != null)
            {
                RecurringButtonCollection.Margin = new Thickness(0);
                // Shows only enabled commands whose chart is not the selected protocol, each
                // rotated 90 degrees to suit the vertical column.
                recurringCommands.ForEach(r =>
                {
                    if (r.IsEnabled)
                    {
                        if (chartmodel.ProtocolModel.SelectedProtocol == null || !chartmodel.ProtocolModel.SelectedProtocol.GuidNo.Equals(r.Chart.GuidNo))
                        {

                            ContentControl contentControl = new ContentControl();
                            contentControl.Content = r;
                            contentControl.LayoutTransform = new RotateTransform(90);
                            RecurringButtonCollection.Children.Add(contentControl);
                        }
                    }

                });
            }


            if(FlowChartProtocol.ActualWidth>0)
                FlowChartProtocol.Width = this.ActualWidth * 0.81;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            HandleButtonClick.Invoke(sender, e);
            GenerateBreadCrumb();
        }

        /// <summary>
        /// Builds one row per procedure, numbered from 1, such as "1.) Category : A &gt; B". The
        /// category text comes from the row's first protocol, followed by one link button per
        /// protocol.
        /// </summary>
        private void GenerateBreadCrumb()
        {
            BreadCrumbListBox.Items.Clear();
            var protocolModel = (DataContext as ChartViewModel).ProtocolModel;
            if (protocolModel == null) return;


            var procedures = protocolModel.Procedures;
            if (procedures != null)
            {
                int index = 1;
                procedures.ForEach(r =>
                {
                    var listItem = new ListBoxItem();
                    WrapPanel panel = new WrapPanel();
                    panel.Orientation = Orientation.Horizontal;
                r.Protocols.ForEach(p => {
                    if(panel.Children.Count==0){
                        panel.Children.Add(new TextBlock()
                        {
                            Style = TryFindResource("EMSTextBlock12") as System.Windows.Style
                            ,Text = string.Format("{0}.) {1} : ",index,p.Category.Name)
                        });
                    }
                    // A separator is added only after the header and the first button exist, so
                    // none comes before the first link.
                    if(panel.Children.Count>1){
                        panel.Children.Add(new TextBlock()
                        { 
                            Text=" > " 
                            ,Margin=new System.Windows.Thickness(5)
                            , Style = TryFindResource("EMSTextBlock12") as System.Windows.Style
                        });

                    }
                    // Clicking a link runs OnChangeProtocolOld with the protocol; Tag keeps the
                    // owning procedure.
                    var button = new Button()
                    {
                        Content = p.Name
                        , CommandParameter = p
                        , Command = (DataContext as ChartViewModel).ProtocolModel.OnChangeProtocolOld
                        , Tag = r
                        , Style = TryFindResource("ProtocolLinkButtonstyle") as System.Windows.Style
                        ,Margin=new System.Windows.Thickness(5)
                    };
                    if(protocolModel.SelectedProtocol !=null)
                    {
                        // A protocol counts as selected only when both GuidNo and ProcessId match.
                        // Its button gets the selected style, its row is selected, and
                        // SelectedProtocolPerCategory is set from ProtocolsPerCategory by Id.
                        if (protocolModel.SelectedProtocol.GuidNo.Compare(p.GuidNo) && protocolModel.SelectedProtocol.ProcessId.Compare(p.ProcessId))
                        {
                            button.Style = TryFindResource("ProtocolSelectedButtonstyle") as System.Windows.Style;
                            button.Margin = new System.Windows.Thickness(5);
                            listItem.IsSelected= true;
                            protocolModel.SelectedProtocolPerCategory = protocolModel.ProtocolsPerCategory.FirstOrDefault(pr=>pr.Id==protocolModel.SelectedProtocol.Id);
                        }
                    }
                    panel.Children.Add(button);
                });
                // Incremented per procedure, not per protocol, so the numbering counts rows.
                index++;
                 listItem.Content = panel;
                BreadCrumbListBox.Items.Add(listItem);
                // If several rows match, each is selected in turn and the last one ends up
                // selected and scrolled into view.
                if(listItem.IsSelected){
                    BreadCrumbListBox.SelectedItem = listItem;
                    BreadCrumbListBox.ScrollIntoView(BreadCrumbListBox.SelectedItem);
                }

                });
            }
        
            
        }

        /// <summary>
        /// Calls the canvas's data-context handler directly with a null sender and empty arguments
        /// to force the chart to be laid out again.
        /// </summary>
        public void ResetLayout()
        {
            FlowChartProtocol.FlowChartCanvasDataContextChanged(null, new DependencyPropertyChangedEventArgs());
        }
    }
}
