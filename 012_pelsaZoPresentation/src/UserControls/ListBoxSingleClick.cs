using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelsaZo.Presentation.Views;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Single click event of ListBox control
    /// </summary>
    public static class ListBoxSingleClick
    {
        /// <summary>
        /// Identifies the ListBoxSingleClick.SingleClickCommand attached property.
        /// </summary>
        public static readonly DependencyProperty SingleClickCommandProperty =
            DependencyProperty.RegisterAttached("SingleClickCommand", typeof(ICommand), typeof(ListBoxSingleClick), new FrameworkPropertyMetadata((ICommand)null, OnHandleSingleClickCommandChanged));

        /// <summary>
        /// Invoked when the value of this property has changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">Provides information about the updated property value.</param>
        private static void OnHandleSingleClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement frameworkElement = d as FrameworkElement;

            if (frameworkElement != null)
            {
                // The handler is on MouseLeftButtonDown, so it runs on press, before the ListBox
                // changes its selection.
                frameworkElement.MouseLeftButtonDown -= OnMouseSingleClick;

                if (e.NewValue != null)
                {
                    frameworkElement.MouseLeftButtonDown += OnMouseSingleClick;
                }
            }
        }

        /// <summary>
        /// Gets the value of the ListBoxSingleClick.SingleClickCommandProperty.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <returns>The dependency object.</returns>
        public static ICommand GetSingleClickCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(SingleClickCommandProperty);
        }

        /// <summary>
        /// Sets the value of the ListBoxSingleClick.SingleClickCommandProperty.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <param name="value">The dependency object value.</param>
        public static void SetSingleClickCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(SingleClickCommandProperty, value);
        }

        /// <summary>
        /// The mouse single click event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnMouseSingleClick(object sender, MouseButtonEventArgs e)
        {
            var listBox = sender as ListBox;
            // An empty list is ignored. Senders that are not a ListBox pass this check.
            if (listBox != null && listBox.Items.Count == 0)
            {
                return;
            }

            // Only the first press counts. The second press of a double-click has ClickCount 2 and
            // does nothing.
            if (e.ClickCount == 1)
            {
                FrameworkElement senderElement = sender as FrameworkElement;
                DependencyObject originalSource = e.OriginalSource as DependencyObject;
                if (senderElement == null || originalSource == null)
                {
                    return;
                }

                // The attached command is never executed. Having one set only allows clearing the
                // selection below.
                ICommand singleClickCommand =
                    (ICommand)(sender as DependencyObject).GetValue(SingleClickCommandProperty);
                BroselowToolViewModel broselowToolViewModel = senderElement.DataContext as BroselowToolViewModel;
                // Only a BroselowToolViewModel data context is affected; with any other data
                // context the click does nothing.
                if (singleClickCommand != null && broselowToolViewModel != null)
                {
                    broselowToolViewModel.SelectedItem = null;
                }
            }
        }
    }
}
