/*
 * Shows a chart's page groups as expanders and tells the chart view model when one is opened. When
 * an expander expands, its PageGroup is passed to ChartViewModel.OnPageGroupSelection unless
 * either model flag holds the call back, and the expander is then scrolled into view. The helpers
 * choose the main or second items control from the model's IsFullChart flag and walk each item's
 * visual tree to find the Border of the page group whose display name matches a header.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework.Dynamic.Views;
using Application = System.Windows.Application;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for ChartLeftPanelControl.xaml
    /// </summary>
    public partial class ChartLeftPanelControl : UserControl
    {
        #region Fields

        #region Public

        #endregion

        #region Private

        private string strlastseletedheader = string.Empty;
        private string strpreviousseletedheader = string.Empty;


        #endregion

        #endregion

        #region Constructors and Destructor

        public ChartLeftPanelControl()
        {
            InitializeComponent();
        }

        #endregion


        #region Methods

        #region Public

        #endregion

        #region Private Event Handler
        private void myExpander_Expanded(object sender, RoutedEventArgs e)
        {
            {
                // The control's data context is expected to be a ChartViewModel, and each
                // expander's own data context is its PageGroup.
                var model = this.DataContext as ChartViewModel;
                // Either flag being set skips the selection call; scrolling into view happens in
                // both cases.
                if (!model.IsStopRaiseExpanderEvent && !model.IsPageGroupChanged)
                {
                    model.OnPageGroupSelection((sender as Expander).DataContext as PageGroup);
                }
                ((Expander)sender).BringIntoView();
            }
        }
        #endregion


        #region Helper

        private void ChangeLeftPanelSelectedColor(string selectedHeader, string brush)
        {
            // IsFullChart picks which of the two items controls is searched; items are matched to
            // containers by index.
            ItemsControl itemsControl = (this.DataContext as ChartViewModel).IsFullChart ? itmControlMain : itmControlSecond;
            for (int i = 0; i < itemsControl.Items.Count; i++)
            {
                ContentPresenter contentPresenter = (ContentPresenter)itemsControl.ItemContainerGenerator.ContainerFromIndex(i);
                DependencyObject obj = GetChildDependencyObjectFromVisualTree(contentPresenter, typeof(Border));
                if (obj != null && (((PageGroup)(itemsControl.Items[i])).DisplayName).ToSafeString() == selectedHeader)
                {
                    Border border = (Border)obj;
                }
            }
        }

        private DependencyObject GetChildDependencyObjectFromVisualTree(DependencyObject startObject, Type type)
        {
            // Depth-first search: each child is tested in order, and a child that does not match
            // is searched completely before its next sibling, so the first match in tree order is
            // returned. Returns null when no descendant has the requested type.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(startObject); i++)
            {
                if (type.IsInstanceOfType(VisualTreeHelper.GetChild(startObject, i)))
                {
                    return VisualTreeHelper.GetChild(startObject, i);
                }
                else
                {
                    DependencyObject child = GetChildDependencyObjectFromVisualTree(VisualTreeHelper.GetChild(startObject, i), type);
                    if (type.IsInstanceOfType(child))
                    {
                        return child;
                    }
                }
            }
            return null;
        }
        #endregion

        #endregion
    }
}
