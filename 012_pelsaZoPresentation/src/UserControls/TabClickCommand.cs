using System.Windows;
using System.Windows.Input;
namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Tab Leftclick event
    /// </summary>
    public static class TabClickCommand
    {
        /// <summary>
        /// Identifies the TabClickCommand.TabClickCommandProperty attached property.
        /// </summary>
        public static readonly DependencyProperty TabClickCommandProperty =
            DependencyProperty.RegisterAttached("TabClickCommand", typeof(ICommand), typeof(TabClickCommand), new FrameworkPropertyMetadata((ICommand)null, OnHandleTabClickCommandChanged));

        /// <summary>
        /// Gets the value of the TabClickCommand.TabClickCommandProperty.
        /// </summary>
        /// <param name="obj"> dependency object </param>
        /// <returns>dependency object</returns>
        public static ICommand GetTabClickCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(TabClickCommandProperty);
        }

        /// <summary>
        /// Sets the value of the TabClickCommand.TabClickCommandProperty.
        /// </summary>
        /// <param name="obj">dependency object</param>
        /// <param name="value">dependency object value</param>
        public static void SetTabClickCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(TabClickCommandProperty, value);
        }

        /// <summary>
        /// Event handler
        /// </summary>
        /// <param name="d"> dependency object</param>
        /// <param name="e">dependency property changed Eventargs</param>
        private static void OnHandleTabClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This attaches to any FrameworkElement, not only tabs. Removing the handler before
            // adding it stops it being attached twice.
            FrameworkElement button = d as FrameworkElement;

            if (button != null)
            {
                button.MouseLeftButtonUp -= OnMouseButtonClick;

                if (e.NewValue != null)
                {
                    // The handler is on button release (MouseLeftButtonUp), so the command fires
                    // once the mouse is let go.
                    button.MouseLeftButtonUp += OnMouseButtonClick;
                }
            }
        }

        /// <summary>
        /// Mouse button click
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private static void OnMouseButtonClick(object sender, MouseButtonEventArgs e)
        {
            // There is no ClickCount check, so each release fires the command, including both
            // clicks of a double-click.
            FrameworkElement senderElement = sender as FrameworkElement;
            DependencyObject originalSource = e.OriginalSource as DependencyObject;

            if (senderElement == null || originalSource == null)
            {
                return;
            }

            ICommand tabClickCommand = (ICommand)(sender as DependencyObject).GetValue(TabClickCommand.TabClickCommandProperty);

            if (tabClickCommand != null && tabClickCommand.CanExecute(null))
            {
                // CanExecute gets null, but Execute gets the clicked element's DataContext, which
                // is normally the tab's item.
                tabClickCommand.Execute(senderElement.DataContext);
            }
        }
    }
}
