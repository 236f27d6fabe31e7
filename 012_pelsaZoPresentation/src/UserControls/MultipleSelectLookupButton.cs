/*
 * Attached properties turn a Button into a multi-select lookup. Setting ItemsSource hooks the
 * Click handler. A click opens the diagnosis search window when DisplayType is "ICD9", or
 * otherwise a multi-select popup over ItemsSource. A confirmed choice is written back to
 * ModelProperty. A "; "-joined text of the choice goes into the button's Tag and, on the popup
 * path, into TextDisplayProperty. Every change of ModelProperty runs OnItemChanged, which rebuilds
 * Tag from the items' Display texts, so the selected items must be LookupValue objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Presentation.Services;
using pelsaZo.Presentation.Views;
using pelsaZo.UserControlModel;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Being static, the class can also hold the ToObservableCollection extension method at the
    /// end.
    /// </summary>
    public static class MultipleSelectLookupButton
    {
        /// <summary>
        /// The list offered in the popup. Setting it is what attaches the Click handler, so a
        /// button whose ItemsSource is never set does nothing when clicked.
        /// </summary>
        public static readonly DependencyProperty ItemsSource =
            DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable), typeof(MultipleSelectLookupButton), new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// The selected LookupValue items. Any change, from a binding or from this class, rebuilds
        /// Tag through OnItemChanged.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("ModelProperty", typeof(object), typeof(MultipleSelectLookupButton), new PropertyMetadata(OnItemChanged));

        public static readonly DependencyProperty DisplayMember =
            DependencyProperty.RegisterAttached("DisplayMember", typeof(string), typeof(MultipleSelectLookupButton));

        public static readonly DependencyProperty ValueMember =
            DependencyProperty.RegisterAttached("ValueMember", typeof(string), typeof(MultipleSelectLookupButton));

        /// <summary>
        /// "ICD9", in any letter case, selects the diagnosis search window. Any other value is
        /// passed to GetValueDisplay, where "Display" joins Display texts and anything else joins
        /// Value texts.
        /// </summary>
        public static readonly DependencyProperty DisplayType =
            DependencyProperty.RegisterAttached("DisplayType", typeof(string), typeof(MultipleSelectLookupButton));

        /// <summary>
        /// Written only after a confirmed popup choice. The ICD9 path leaves it unchanged.
        /// </summary>
        public static readonly DependencyProperty TextDisplayProperty =
            DependencyProperty.RegisterAttached("TextDisplayProperty", typeof(string), typeof(MultipleSelectLookupButton));

        /// <summary>
        /// Defaults to false. It only changes the order of the two setter calls after the popup
        /// closes, and that order decides which text TextDisplayProperty receives.
        /// </summary>
        public static readonly DependencyProperty IsUserEntryAllowedProperty =
            DependencyProperty.RegisterAttached("IsUserEntryAllowed", typeof(bool), typeof(MultipleSelectLookupButton), new UIPropertyMetadata(false));

        public static bool GetIsUserEntryAllowed(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUserEntryAllowedProperty);
        }

        public static void SetIsUserEntryAllowed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUserEntryAllowedProperty, value);
        }

        /// <summary>
        /// Always joins Display texts, whatever DisplayType is, so setting ModelProperty replaces
        /// any Value-based text left in Tag.
        /// </summary>
        private static void OnItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Button lstBox = d as Button;

            if (lstBox == null) return;
            {
                lstBox.Tag = GetValueDisplay((GetModelProperty(lstBox) as IEnumerable), "Display");
                return;
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Button button = d as Button;

            if (button == null) return;

            {
                // Removing the handler before adding it keeps exactly one Click handler on the
                // button, even when ItemsSource is set several times.
                button.Click -= button_Click;
                button.Click += button_Click;
            }
        }

        private static void button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            if (button == null) return;
            // Focus is given back at the end of a confirmed popup choice.
            button.Focusable = false;
            if (GetDisplayType(button).Equals("ICD9", System.StringComparison.InvariantCultureIgnoreCase))
            {
                OpenPMHXWindow(button);
            }
            else
            {
                MultiSelectPopupWindow dialog = new MultiSelectPopupWindow();
                var activeWindow = OptiMobileContext.Current.ActiveWindow;
                // The popup gets an owner only while the app's active window really is active;
                // otherwise it opens without one.
                dialog.Owner = (activeWindow != null && activeWindow.IsActive ? activeWindow : null);

                dialog.DataContext = new MultipleSelectPopupDataContext
                {
                    List = GetItemsSource(button),
                    DisplayMember = GetDisplayMember(button),
                    ValueMember = GetValueMember(button),
                    Values = GetModelProperty(button),
                    SelectionType = SelectionMode.Multiple,
                    Title = button.Content
                };

                // True only when the popup was confirmed.
                if ((bool)dialog.ShowDialog())
                {
                    // The popup list box's SelectedItems collection itself becomes the model
                    // value; it is not copied.
                    var ItemSource = dialog.lstBox.SelectedItems;

                    // Example: items with Display "A" and "B" and Value 1 and 2. DisplayType
                    // "Display" gives "A; B"; any other type gives "1; 2".
                    button.Tag = GetValueDisplay(ItemSource, GetDisplayType(button));

                    // Setting ModelProperty rebuilds Tag with Display texts. If user entry is
                    // allowed, TextDisplayProperty is set first and keeps the DisplayType-based
                    // text (e.g. "1; 2"). Otherwise the model is set first, Tag becomes "A; B",
                    // and TextDisplayProperty receives that.
                    if (GetIsUserEntryAllowed(button))
                    {
                        SetTextDisplayProperty(button, button.Tag);
                        SetModelProperty(button, ItemSource);
                    }

                    else
                    {
                        SetModelProperty(button, ItemSource);
                        SetTextDisplayProperty(button, button.Tag);
                    }
                    button.Focusable = true;
                    button.Focus();
                }
            }
        }

        private static void OpenPMHXWindow(Button button)
        {
            // The full searchable list, treated as PMHX records.
            var lookupForSearch = OptiMobileContext.Current.PMHXSearchDetails;
            var selectedLookups = GetModelProperty(button) as IEnumerable;

            // The current selection is turned back into PMHX records: for each LookupValue, the
            // first record whose Id compares equal to its Value is taken.
            var lookupToSave = new ObservableCollection<object>();
            if(selectedLookups != null)
            selectedLookups.Cast<LookupValue>().ForEach(s =>
            {
                lookupToSave.Add(lookupForSearch.Cast<PMHX>().FirstOrDefault(p => p.Id.Compare(s.Value)));
            });

            var pMHXMedsAllergySearchViewObj = new PMHXMedsAllergySearchViewWindow();
            var messageBoxServiceObj = (IMessageBoxService)new MessageBoxService(new MessageBoxServiceView());
            var pMHXMedsAllergySearchViewModelObj = new PMHXMedsAllergySearchViewModel(pMHXMedsAllergySearchViewObj);
            // The controller receives both the full list and lookupToSave. After confirmation the
            // contents of lookupToSave are read back as the new selection.
            var pMHXSearchControllerObj = new PMHXMedsAllergySearchController(
                pMHXMedsAllergySearchViewModelObj,
                 lookupForSearch,
                lookupToSave,
                messageBoxServiceObj);

            var activeWindow = OptiMobileContext.Current.ActiveWindow;
            var owner = (activeWindow != null && activeWindow.IsActive) ?
                activeWindow as IView :
                null;

            var modalResult = pMHXSearchControllerObj.ShowWindow(owner, "Diagnosis - Search", true, true, null, false, false);

            // Only an explicit true result counts. A false or null result leaves ModelProperty
            // unchanged.
            if (modalResult.HasValue && modalResult.Value)
            {
                IList values = new ObservableCollection<LookupValue>();

                lookupToSave.Cast<PMHX>().ForEach(s =>
                {
                    // Display joins code and name with a space; for example, Scode "A12" and Name
                    // "Fever" give "A12 Fever".
                    values.Add(new LookupValue
                    {
                        Value = s.Id,
                        Display = s.Scode + " " + s.Name
                    });
                });

                // Setting the model fires OnItemChanged, which refreshes Tag. TextDisplayProperty
                // is not set on this path.
                SetModelProperty(button, values);
            }
        }

        /// <summary>
        /// Each item gets a "; " suffix, and the last two characters are then removed. For example,
        /// "A; B; " becomes "A; B". A null Value adds an empty entry.
        /// </summary>
        private static string GetValueDisplay(IEnumerable values, string type)
        {
            string result = string.Empty;

            if (values != null)
                foreach (LookupValue item in values)
                {
                    if (type == "Display")
                        result = result + item.Display + "; ";
                    else
                        result = result + ((((LookupValue)item).Value)?.ToString() ?? string.Empty) + "; ";
                }
            // A null or empty list gives "". So does a single item with empty text, because "; "
            // is only 2 characters long.
            if (string.IsNullOrEmpty(result) || result.Length <= 2)
            {
                return string.Empty;
            }
            return result.Substring(0, result.Length - 2);
        }

        public static IEnumerable GetItemsSource(DependencyObject dp)
        {
            return (IEnumerable)dp.GetValue(ItemsSource);
        }

        public static string GetDisplayMember(DependencyObject dp)
        {
            return (string)dp.GetValue(DisplayMember);
        }

        public static string GetValueMember(DependencyObject dp)
        {
            return (string)dp.GetValue(ValueMember);
        }

        public static string GetDisplayType(DependencyObject dp)
        {
            return (string)dp.GetValue(DisplayType);
        }

        public static object GetModelProperty(DependencyObject dp)
        {
            return dp.GetValue(ModelProperty);
        }

        public static string GetTextDisplayProperty(DependencyObject dp)
        {
            return (string)dp.GetValue(TextDisplayProperty);
        }

        public static void SetItemsSource(DependencyObject dp, ObservableCollection<LookupValue> value)
        {
            dp.SetValue(ItemsSource, value);
        }

        public static void SetDisplayMember(DependencyObject dp, string value)
        {
            dp.SetValue(DisplayMember, value);
        }

        public static void SetValueMember(DependencyObject dp, string value)
        {
            dp.SetValue(ValueMember, value);
        }

        public static void SetDisplayType(DependencyObject dp, string value)
        {
            dp.SetValue(DisplayType, value);
        }

        public static void SetModelProperty(DependencyObject dp, object value)
        {
            dp.SetValue(ModelProperty, value);
        }

        public static void SetTextDisplayProperty(DependencyObject dp, object value)
        {
            dp.SetValue(TextDisplayProperty, value);
        }

        /// <summary>
        /// Makes a new collection holding the same items in order, and returns null for null input.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerableList)
        {
            if (enumerableList != null)
            {
                var collection = new ObservableCollection<T>();

                foreach (var obj in enumerableList)
                {
                    collection.Add(obj);
                }

                return collection;
            }

            return null;
        }
    }
}
