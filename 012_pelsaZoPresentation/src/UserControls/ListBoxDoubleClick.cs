using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Double click event of ListBox control.
    /// </summary>
    public static class ListBoxDoubleClick
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the ListBoxDoubleClick.ListBoxDoubleClickCommand attached property.
        /// </summary>
        public static readonly DependencyProperty ListBoxDoubleClickCommandProperty =
            DependencyProperty.RegisterAttached("ListBoxDoubleClickCommand", typeof(ICommand), typeof(ListBoxDoubleClick), new FrameworkPropertyMetadata((ICommand)null, OnHandleDoubleClickCommandChanged));

        #endregion Dependency Properties

        #region Methods
        /// <summary>
        /// Gets the value of the ListBoxDoubleClick.ListBoxDoubleClickCommandProperty.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <returns>The dependency object.</returns>
        public static ICommand GetListBoxDoubleClickCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ListBoxDoubleClickCommandProperty);
        }

        /// <summary>
        /// Sets the value of the ListBoxDoubleClick.ListBoxDoubleClickCommandProperty.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <param name="value">The dependency object value.</param>
        public static void SetListBoxDoubleClickCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ListBoxDoubleClickCommandProperty, value);
        }

        /// <summary>
        /// Invoked when the value of this property has changed.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">Provides information about the updated property value.</param>
        private static void OnHandleDoubleClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a ListBox is hooked; setting the property on any other element has no effect.
            ListBox listbox = d as ListBox;

            if (listbox != null)
            {
                // Control.MouseDoubleClick fires only on a double-click, so no ClickCount check is
                // needed.
                listbox.MouseDoubleClick -= OnMouseDoubleClick;

                if (e.NewValue != null)
                {
                    listbox.MouseDoubleClick += OnMouseDoubleClick;
                }
            }
        }

        /// <summary>
        /// The mouse double click event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var listBox = sender as ListBox;
            // An empty list never runs the command.
            if (listBox != null && listBox.Items.Count == 0)
            {
                return;
            }
            FrameworkElement senderElement = sender as FrameworkElement;
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            var textBlock = originalSource as TextBlock;
            // A double-click on a TextBlock that has a Tag is ignored. Setting a Tag on a text
            // element makes it opt out of the command.
            if (senderElement == null || originalSource == null || (textBlock != null && textBlock.Tag != null))
            {
                return;
            }

            ICommand doubleClickCommand = (ICommand)(sender as DependencyObject).GetValue(ListBoxDoubleClick.ListBoxDoubleClickCommandProperty);

            // CanExecute and Execute are both passed null. The command reads the selected item
            // from its own view model.
            if (doubleClickCommand != null && doubleClickCommand.CanExecute(null))
            {
                doubleClickCommand.Execute(null);
            }
        }

        #endregion Methods
    }
}
