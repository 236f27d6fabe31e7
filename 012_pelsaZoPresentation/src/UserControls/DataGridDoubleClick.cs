using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Double click event of DataGrid control.
    /// </summary>
    public static class DataGridDoubleClick
    {
        /// <summary>
        /// Identifies the DataGridDoubleClick.DoubleClickCommand attached property.
        /// </summary>
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.RegisterAttached("DoubleClickCommand", typeof(ICommand), typeof(DataGridDoubleClick), new FrameworkPropertyMetadata((ICommand)null, OnHandleDoubleClickCommandChanged));

        /// <summary>
        /// Invoked when the value of this property has changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">Provides information about the updated property value.</param>
        private static void OnHandleDoubleClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement frameworkElement = d as FrameworkElement;

            if (frameworkElement != null)
            {
                // Removing the handler before adding it means setting the property again never
                // attaches it twice. A null value leaves it detached.
                frameworkElement.MouseLeftButtonDown -= OnMouseDoubleClick;

                if (e.NewValue != null)
                {
                    frameworkElement.MouseLeftButtonDown += OnMouseDoubleClick;
                }
            }
        }

        /// <summary>
        /// Gets the value of the DataGridDoubleClick.DoubleClickCommandProperty.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <returns>The dependency object.</returns>
        public static ICommand GetDoubleClickCommand(DependencyObject dependencyObject)
        {
            return dependencyObject.GetValue(DoubleClickCommandProperty) as ICommand;
        }

        /// <summary>
        /// Sets the value of the DataGridDoubleClick.DoubleClickCommandProperty.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <param name="value">The dependency object value.</param>
        public static void SetDoubleClickCommand(DependencyObject dependencyObject, ICommand value)
        {
            dependencyObject.SetValue(DoubleClickCommandProperty, value);
        }

        /// <summary>
        /// The mouse double click event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The handler is on MouseLeftButtonDown, which fires for every press. Only the second
            // press of a pair (ClickCount 2) goes on, and the first press is ignored.
            if (e.ClickCount != 2)
            {
                return;
            }
            var dataGrid = sender as DataGrid;
            // An empty grid never runs the command. Senders that are not a DataGrid skip this
            // check.
            if (dataGrid != null && dataGrid.Items.Count == 0)
            {
                return;
            }
            FrameworkElement senderElement = sender as FrameworkElement;
            DependencyObject originalSource = e.OriginalSource as DependencyObject;

            if (senderElement == null || originalSource == null)
            {
                return;
            }

            // The command is read from the element that raised the event. Both CanExecute and
            // Execute are passed null, so the command cannot tell which row was clicked.
            ICommand doubleClickCommand = (ICommand)(sender as DependencyObject).GetValue(DataGridDoubleClick.DoubleClickCommandProperty);

            if (doubleClickCommand != null && doubleClickCommand.CanExecute(null))
            {
                doubleClickCommand.Execute(null);
            }
        }
    }
}
