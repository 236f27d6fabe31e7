/*
 * Attached properties that turn a button into a multiple-selection lookup. Setting ItemsSource on
 * a Button hooks its Click; a click opens MultiSelectPopupWindow as a modal dialog. Its data
 * context carries the list, the display and value member names, the current selection from
 * ModelProperty, and the button's content as the title. When the dialog is accepted, the list
 * box's selected items are copied into a new list and stored back in ModelProperty. DisplayType
 * and TextDisplayProperty are stored and read through their accessors.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Wrappers;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Attached properties that open a multiple selection lookup popup from a button
    /// </summary>
    public class MultipleSelectLookupButtonCustomElements
    {
        #region ItemsSource

        /// <summary>
        /// A change of this value on a Button is what attaches the click handler, so the source
        /// must be set before a click can open the popup.
        /// </summary>
        public static readonly DependencyProperty ItemsSource =
        DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable),
        typeof(MultipleSelectLookupButtonCustomElements), new PropertyMetadata(OnItemsSourceChanged));

        #endregion

        #region IsUserEntryAllowed

        /// <summary>
        /// Defaults to false when not set.
        /// </summary>
        public static readonly DependencyProperty IsUserEntryAllowedProperty =
         DependencyProperty.RegisterAttached("IsUserEntryAllowed", typeof(bool), typeof(MultipleSelectLookupButtonCustomElements),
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
        #region ModelProperty

        /// <summary>
        /// ModelProperty  : DependencyProperty for Model property name
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "System.Windows.DependencyObject@")]
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached("ModelProperty", typeof(IEnumerable),
         typeof(MultipleSelectLookupButtonCustomElements));

        #endregion

        #region DisplayMember

        /// <summary>
        /// DisplayMember  : DependencyProperty for display member name
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "System.Windows.DependencyObject@")]
        public static readonly DependencyProperty DisplayMember = DependencyProperty.RegisterAttached("DisplayMember", typeof(string),
         typeof(MultipleSelectLookupButtonCustomElements));

        #endregion

        #region ValueMember

        /// <summary>
        /// ValueMember  : DependencyProperty for value member name
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "System.Windows.DependencyObject@")]
        public static readonly DependencyProperty ValueMember = DependencyProperty.RegisterAttached("ValueMember", typeof(string),
         typeof(MultipleSelectLookupButtonCustomElements));


        #endregion

        #region DisplayType

        /// <summary>
        /// DisplayType  : DependencyProperty for type of displaying the values in the controleither name or value
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "System.Windows.DependencyObject@")]
        public static readonly DependencyProperty DisplayType = DependencyProperty.RegisterAttached("DisplayType", typeof(string),
         typeof(MultipleSelectLookupButtonCustomElements));

        #endregion 

        #region TextDisplayProperty

        /// <summary>
        /// TextDisplayProperty  : DependencyProperty for model
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "System.Windows.DependencyObject@")]
        public static readonly DependencyProperty TextDisplayProperty = DependencyProperty.RegisterAttached("TextDisplayProperty", typeof(string),
         typeof(MultipleSelectLookupButtonCustomElements));

        #endregion

        #region Methods

        /// <summary>
        ///  OnItemsSourceChanged: event called on bound variable changed
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only buttons get the click handler; on other elements the value is just stored.
            Button control = d as Button;
            if (control == null)
                return;

            // Removing first keeps a single subscription when ItemsSource is changed more than
            // once.
            control.Click -= new RoutedEventHandler(button_Click);
            control.Click += new RoutedEventHandler(button_Click);

        }

        /// <summary>
        /// button_Click: event called on button click
        /// </summary>
        static void button_Click(object sender, RoutedEventArgs e)
        {
            Button control = sender as Button;
            if (control == null)
                return;

            // Focus is taken off the button while the dialog is open and given back only after an
            // accepted dialog.
            control.Focusable = false;
            var window = new MultiSelectPopupWindow();
            // To fix a issue where kiosk window is loading after showing this modal popup
            window.Owner = OptiMobileContext.Current.ActiveWindow != null && (OptiMobileContext.Current.ActiveWindow.IsActive) ? OptiMobileContext.Current.ActiveWindow : null;
            // Values carries the current ModelProperty so the popup can start from the existing
            // selection, and Title takes the button's Content, whatever object that is.
            // SelectionMode.Multiple lets the list box hold several selected items.
            window.DataContext = new UserControlModel.MultipleSelectPopupDataContext()
            {
                List = GetItemsSource(control),
                DisplayMember = GetDisplayMember(control),
                ValueMember = GetValueMember(control),
                Values = GetModelProperty(control),
                SelectionType = SelectionMode.Multiple,
                Title = control.Content
            };
            // A dialog closed without DialogResult being set returns false here, leaving
            // ModelProperty as it was.
            if (window.ShowDialog().Value)
            {
                // The selection is copied into a new list, so the stored value is a separate
                // collection from the popup's SelectedItems. An item that is not a
                // LookupValueCustomElements is added as null by the as cast.
                List<LookupValueCustomElements> LookupValues = new List<LookupValueCustomElements>();
                foreach (var item in window.lstBox.SelectedItems)
                {
                    LookupValues.Add(item as LookupValueCustomElements);
                }
                // Setting ModelProperty does not run OnItemsSourceChanged, which is registered on
                // ItemsSource alone.
                SetModelProperty(control, LookupValues);
                control.Focusable = true;
                control.Focus();
            }
        }

        private static string GetValueDisplay(IEnumerable values, string type)
        {
            string sbuild = string.Empty;
            if (values != null)
            {
                // The foreach casts each element to LookupValue, so a collection holding other
                // types throws InvalidCastException.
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
            // With values 3 and 7 and a type other than "Display", the loop builds "3; 7; " and
            // the method returns "3; 7". A single item with empty text builds "; ", which the
            // length check turns into an empty string.
            return string.IsNullOrEmpty(sbuild) || sbuild.Length <= 2 ? string.Empty : sbuild.Substring(0, sbuild.Length - 2);
        }
        /// <summary>
        /// Gets BindingList.
        /// </summary>
        public static IEnumerable GetItemsSource(DependencyObject dp)
        {
            // Returns null when no source has been set.
            return (IEnumerable)dp.GetValue(ItemsSource);
        }

        /// <summary>
        /// Gets DisplayMember.
        /// </summary>
        public static string GetDisplayMember(DependencyObject dp)
        {
            return (string)dp.GetValue(DisplayMember);
        }

        /// <summary>
        /// Gets ValueMember.
        /// </summary>
        public static string GetValueMember(DependencyObject dp)
        {
            return (string)dp.GetValue(ValueMember);
        }

        /// <summary>
        /// Gets DisplayType.
        /// </summary>
        public static string GetDisplayType(DependencyObject dp)
        {
            return (string)dp.GetValue(DisplayType);
        }

        /// <summary>
        /// Gets ModelProperty.
        /// </summary>
        public static object GetModelProperty(DependencyObject dp)
        {
            // Although declared as returning object, the getter casts to
            // IEnumerable<LookupValueCustomElements>, so a stored collection with another element
            // type throws InvalidCastException; null passes through.
            return (IEnumerable<LookupValueCustomElements>)dp.GetValue(ModelProperty);
        }

        /// <summary>
        /// Gets TextDisplayProperty.
        /// </summary>
        public static string GetTextDisplayProperty(DependencyObject dp)
        {
            return (string)dp.GetValue(TextDisplayProperty);
        }

        /// <summary>
        /// Sets BindingList.
        /// </summary>
        public static void SetItemsSource(DependencyObject dp, ObservableCollection<LookupValue> value)
        {
            dp.SetValue(ItemsSource, value);
        }

        /// <summary>
        /// Sets DisplayMember.
        /// </summary>
        public static void SetDisplayMember(DependencyObject dp, string value)
        {
            dp.SetValue(DisplayMember, value);
        }

        /// <summary>
        /// Sets ValueMember.
        /// </summary>
        public static void SetValueMember(DependencyObject dp, string value)
        {
            dp.SetValue(ValueMember, value);
        }

        /// <summary>
        /// Sets DisplayType.
        /// </summary>
        public static void SetDisplayType(DependencyObject dp, string value)
        {
            dp.SetValue(DisplayType, value);
        }

        /// <summary>
        /// Sets ModelProperty.
        /// </summary>
        public static void SetModelProperty(DependencyObject dp, IEnumerable<LookupValueCustomElements> value)
        {
            // The collection is stored as given; button_Click passes a freshly built List.
            dp.SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Sets TextDisplayProperty.
        /// </summary>
        public static void SetTextDisplayProperty(DependencyObject dp, object value)
        {
            // The property is registered as string, so SetValue throws ArgumentException for a
            // non-string value; null is accepted.
            dp.SetValue(TextDisplayProperty, value);
        }

        #endregion
    }
}
