/*
 * Attached properties that turn a button into an editor for a list of text values. Setting
 * ItemsSource on a Button hooks its Click; a click opens MultiTextBoxPopupWindow as a modal dialog
 * with that list and the IsNumeric flag, and when the dialog is accepted the window's edited list
 * is written back into ItemsSource. The dialog's owner is the application's active window, but
 * only while that window is active.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Wrappers;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Attached properties that open a popup for entering multiple text values from a button
    /// </summary>
    public class MultiInputTextboxCustomElements
    {
        #region IsUserEntryAllowed

        public static readonly DependencyProperty IsUserEntryAllowedProperty =
         DependencyProperty.RegisterAttached("IsUserEntryAllowed", typeof(bool), typeof(MultiInputTextboxCustomElements),
         new UIPropertyMetadata(false));
        public static bool GetIsUserEntryAllowed(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUserEntryAllowedProperty);
        }

        public static void SetIsUserEntryAllowed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUserEntryAllowedProperty, value);
        }

        #endregion

        #region IsNumeric

        /// <summary>
        /// No metadata is given, so the value defaults to false; it is handed to the popup, whose
        /// PreviewText handler then refuses non-digit text.
        /// </summary>
        public static readonly DependencyProperty IsNumeric =
        DependencyProperty.RegisterAttached("IsNumeric", typeof(bool), typeof(MultiInputTextboxCustomElements));
        public static bool GetIsNumeric(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNumeric);
        }

        public static void SetIsNumeric(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNumeric, value);
        }

        #endregion

        #region ItemsSource

        public static readonly DependencyProperty ItemsSource =
        DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable<StringObject>),
        typeof(MultiInputTextboxCustomElements), new PropertyMetadata(OnItemsSourceChanged));

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only buttons are wired; on any other element the value is stored and nothing reacts
            // to it.
            Button control = d as Button;
            if (control == null)
                return;

            // Detaching before attaching keeps a single handler, since the value changes again
            // each time a dialog is accepted.
            control.Click -= new RoutedEventHandler(button_Click);
            control.Click += new RoutedEventHandler(button_Click);
        }

        private static void button_Click(object sender, RoutedEventArgs e)
        {
            Button control = sender as Button;
            if (control == null)
                return;

            // The button stays non-focusable while the dialog is open and is made focusable again
            // inside the accepted branch.
            control.Focusable = false;
            var window = new MultiTextBoxPopupWindow();
            // To fix a issue where kiosk window is loading after showing this modal popup
            window.IsNumeric = GetIsNumeric(control);
            window.Owner = OptiMobileContext.Current.ActiveWindow != null && (OptiMobileContext.Current.ActiveWindow.IsActive) ? OptiMobileContext.Current.ActiveWindow : null;
            window.DataContext = new UserControlModel.MulitpleTextBoxPopupDataContext()
            {
                List = GetItemsSource(control)
            };
            // ShowDialog returns false when the window closes without DialogResult being set, as
            // the Escape, cancel and close handlers do, and the list is then left unchanged.
            if (window.ShowDialog().Value)
            {
                // The popup's OK handler leaves a sorted List<StringObject> as the list view's
                // source, which fits this property's IEnumerable<StringObject> type; a value of
                // another type would make SetValue throw.
                SetItemsSource(control, window.listView.ItemsSource);
                control.Focusable = true;
                control.Focus();
            }
        }

        private static string GetValueDisplay(IEnumerable values, string type)
        {
            string sbuild = string.Empty;
            if (values != null)
            {
                foreach (LookupValue item in values)
                {
                    if (type == "Display")
                    {
                        sbuild += item.Display + "; ";
                    }
                    else
                    {
                        sbuild += item.Value?.ToString() + "; ";
                    }

                }
            }
            // Joins the items with "; " and strips the final separator: Display values "A" and "B"
            // give "A; B". A type of "Display" selects Display and any other text selects Value;
            // null input gives an empty string.
            return string.IsNullOrEmpty(sbuild) || sbuild.Length <= 2 ? string.Empty : sbuild.Substring(0, sbuild.Length - 2);
        }
        public static IEnumerable<StringObject> GetItemsSource(DependencyObject dp)
        {
            return (IEnumerable<StringObject>)dp.GetValue(ItemsSource);
        }

        public static void SetItemsSource(DependencyObject dp, IEnumerable value)
        {
            dp.SetValue(ItemsSource, value);
        }

        #endregion
    }
}
