/*
 * Attached properties that make a WPF Button open a multi-select grid popup and keep a text
 * summary of what was picked. Setting ItemsSource hooks the Click handler, and setting
 * ModelProperty rebuilds the button's Tag from the saved rows. On click, the ItemsSource rows are
 * reset from the model and shown in a MultiSelectGridWindow, whose columns are chosen by TABLENAME
 * and IsPertinentNegative. If the dialog returns true, a copy of the rows becomes the new
 * ModelProperty, and the summary goes to Tag and TextDisplayProperty. ItemsSource and
 * ModelProperty must hold MultiSelectionTable sequences, because the getters cast to that type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Domain;
using pelsaZo.UserControlModel;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Declared static so that it can hold the ToObservableCollection extension method next to the
    /// attached-property accessors.
    /// </summary>
    public static class MultiSelectGridButton
    {
        //Using a DependencyProperty as the backing store for ItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsSource = DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable), typeof(MultiSelectGridButton), new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// Typed as object, but GetModelProperty casts it to
        /// IEnumerable&lt;MultiSelectionTable&gt;. Each change runs OnItemChanged, and the click
        /// handler always stores a new list, so an accepted dialog always raises the callback.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached("ModelProperty", typeof(object), typeof(MultiSelectGridButton), new PropertyMetadata(OnItemChanged));

        /// <summary>
        /// DisplayMember and ValueMember are only passed through to the popup's data context.
        /// </summary>
        public static readonly DependencyProperty DisplayMember = DependencyProperty.RegisterAttached("DisplayMember", typeof(string), typeof(MultiSelectGridButton));

        public static readonly DependencyProperty ValueMember = DependencyProperty.RegisterAttached("ValueMember", typeof(string), typeof(MultiSelectGridButton));

        /// <summary>
        /// Read on click and handed to GetValueDisplay as its type argument.
        /// </summary>
        public static readonly DependencyProperty DisplayType = DependencyProperty.RegisterAttached("DisplayType", typeof(string), typeof(MultiSelectGridButton));

        /// <summary>
        /// Receives the Tag summary after an accepted dialog, so bindings can read the selected
        /// names as text.
        /// </summary>
        public static readonly DependencyProperty TextDisplayProperty = DependencyProperty.RegisterAttached("TextDisplayProperty", typeof(string), typeof(MultiSelectGridButton));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsUserEntryAllowedProperty = DependencyProperty.RegisterAttached("IsUserEntryAllowed", typeof(bool), typeof(MultiSelectGridButton), new UIPropertyMetadata(false));
        public static bool GetIsUserEntryAllowed(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUserEntryAllowedProperty);
        }
        public static void SetIsUserEntryAllowed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUserEntryAllowedProperty, value);
        }

        /// <summary>
        /// Registered under the name TABLENAME. The click handler compares it with exact,
        /// case-sensitive table names to decide which popup columns are visible.
        /// </summary>
        public static readonly DependencyProperty TableName = DependencyProperty.RegisterAttached("TABLENAME", typeof(string), typeof(MultiSelectGridButton), new PropertyMetadata(OnTableNameChanged));

        /// <summary>
        /// Kept as a string with an empty default; only the exact text "True" counts as set when
        /// the click handler checks it.
        /// </summary>
        public static readonly DependencyProperty IsPertinentNegative = DependencyProperty.RegisterAttached("IsPertinentNegative", typeof(string), typeof(MultiSelectGridButton), new UIPropertyMetadata(string.Empty, OnValueChanged));
        public static string GetIsPertinentNegative(DependencyObject obj)
        {
            return (string)obj.GetValue(IsPertinentNegative);
        }
        public static void SetIsPertinentNegative(DependencyObject obj, string value)
        {
            obj.SetValue(IsPertinentNegative, value);
        }

        private static void OnValueChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs e)
        {
            var item = dependency as Button;
            if (item == null)
                return;

            var isPertinentNegative = GetIsPertinentNegative(dependency);
            var value = (string)e.NewValue;
        }

        /// <summary>
        /// Runs whenever ModelProperty changes, including the set done after an accepted dialog, so
        /// Tag always tracks the model. It has no effect on elements that are not Buttons.
        /// </summary>
        private static void OnItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as Button;
            if (item == null) return;

            // Passing null, for example when the model is cleared, gives an empty string, so Tag
            // becomes empty rather than null.
            var visualValues = GetValueDisplay(MultiSelectGridButton.GetModelProperty(item), "Display");

            item.Tag = visualValues;
        }

        /// <summary>
        /// The handler is removed before it is added, so setting ItemsSource several times leaves
        /// exactly one Click subscription per button.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as Button;
            if (item == null) return;

            item.Click -= button_Click;
            item.Click += button_Click;
        }

        private static void OnTableNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        private static void OnDefaultValueAssigned(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        private static void button_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as Button;
            if (item == null) return;

            // Turned off while the popup is open; it is turned back on and focus returned only on
            // the accepted path further down.
            item.Focusable = false;

            MultiSelectGridWindow multiSelectWindow = new MultiSelectGridWindow();
            var window = Application.OptiMobileContext.Current.ActiveWindow;
            // The popup is owned by the context's active window only when that window exists and
            // is active; otherwise it has no owner.
            multiSelectWindow.Owner = window != null && window.IsActive ? window : null;

            var source = GetItemsSource(item);
            // A missing model becomes an empty sequence, so no row finds a match and every flag is
            // reset to 0 below.
            var model = GetModelProperty(item) ?? Enumerable.Empty<MultiSelectionTable>();
            var isPertinentNegative = GetIsPertinentNegative(item);

            //INIT the checkbox using model object
            source.ForEach(v =>
            {
                // Rows are matched by Id, and the first match wins if the model holds duplicate
                // Ids.
                var m = model.Where(o => o.Id == v.Id).FirstOrDefault();

                // The source rows are changed in place, so this reset also removes marks left by
                // an earlier popup that was cancelled.
                if (m != null)
                {
                    v.Primary = m.Primary;
                    v.Secondary = m.Secondary;
                    v.Other = m.Other;
                    v.NotPresent = m.NotPresent;
                }
                else
                {
                    v.Primary = 0;
                    v.Secondary = 0;
                    v.Other = 0;
                    v.NotPresent = 0;
                }
            });

            // Defaults: Primary and the not-present flag are visible, Secondary and Other are
            // hidden, unless a table-name rule below changes them.
            var otherVis = Visibility.Hidden;
            var secondaryVis = Visibility.Hidden;
            var primaryVis = Visibility.Visible;
            var isNotPresent = Visibility.Visible;

            var tableName = GetTableName(item);
            // For example, TABLENAME "PR_IMPRESSION" makes the Secondary column visible; any other
            // name leaves it hidden.
            if (tableName == "PR_IMPRESSION")
            {
                secondaryVis = Visibility.Visible;
            }

            // This needs both the PR_INJURY_SYMPTOMS table and IsPertinentNegative exactly "True";
            // "true" or "Yes" leaves otherVis hidden.
            if(tableName == "PR_INJURY_SYMPTOMS" && !string.IsNullOrWhiteSpace(isPertinentNegative) && isPertinentNegative == "True")
            {
                otherVis = Visibility.Visible;
            }

            // Values gets the raw ModelProperty, which can be null, unlike the local model above.
            // Table is the same collection object as ItemsSource.
            var itemsSource = new MultipleSelectPopupDataContext
            {
                Table = source,
                DisplayMember = GetDisplayMember(item),
                ValueMember = GetValueMember(item),
                Values = MultiSelectGridButton.GetModelProperty(item),
                SelectionType = SelectionMode.Multiple,
                Title = item.Content, IsOtherVisible = isNotPresent, IsPrimaryVisible = primaryVis, IsSecondaryVisible = secondaryVis, IsNotPresentVisible = otherVis
            };

            multiSelectWindow.DataContext = itemsSource;
            // ShowDialog returns true only when the window sets DialogResult to true. A window
            // closed by Close or Escape returns false, and nothing is saved.
            if (multiSelectWindow.ShowDialog().Value)
            {
                // This is the source collection, so ModelProperty gets a copy of its rows: a later
                // popup that is cancelled leaves its marks on the source rows only, and the next
                // click resets them from the model. OnItemChanged raises and rebuilds Tag.
                var dataItems = (multiSelectWindow.DataContext as MultipleSelectPopupDataContext).Table;
                item.Tag = GetValueDisplay(dataItems, GetDisplayType(item));
                MultiSelectGridButton.SetModelProperty(item, dataItems.Select(v => new MultiSelectionTable { Primary = v.Primary, Secondary = v.Secondary, Other = v.Other, Present = v.Present, NotPresent = v.NotPresent, AlternateValue = v.AlternateValue, Id = v.Id, Name = v.Name }).ToList());
                MultiSelectGridButton.SetTextDisplayProperty(item, item.Tag);

                // Focus goes back to the button only after an accepted dialog.
                item.Focusable = true;
                item.Focus();
            }
        }

        /// <summary>
        /// Joins, with "; ", the Name of each row that has Primary, Secondary, Other or NotPresent
        /// equal to 1. For rows A (Primary 1), B (all flags 0) and C (NotPresent 1) the result is
        /// "A; C". A null sequence, or one with no flagged row, gives string.Empty.
        /// </summary>
        public static string GetValueDisplay(IEnumerable<MultiSelectionTable> values, string type)
        {
            string returnValue = string.Empty;
            string itemValue = string.Empty;
            if (values != null)
            {
                values.ForEach(v =>
                {
                    // Only the value 1 counts; any other number is treated as unselected.
                    if (v.Primary == 1 || v.Secondary == 1 || v.Other == 1 || v.NotPresent == 1)
                    {
                        // The separator is added only when text already exists, so a single name
                        // never gets a leading "; ".
                        itemValue += (!string.IsNullOrEmpty(itemValue) ? "; " : string.Empty) + v.Name;
                    }
                });
            }

            if (string.IsNullOrEmpty(itemValue)) return string.Empty;

            returnValue = itemValue;
            return returnValue;
        }

        /// <summary>
        /// Gets the ItemsSource for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static IEnumerable<MultiSelectionTable> GetItemsSource(DependencyObject dp)
        {
            return (IEnumerable<MultiSelectionTable>)dp.GetValue(ItemsSource);
        }

        /// <summary>
        /// Same stored value as GetItemsSource, but this cast succeeds only when ItemsSource holds
        /// an ObservableCollection&lt;MultiSelectionTable&gt;.
        /// </summary>
        public static ObservableCollection<MultiSelectionTable> GetTableSource(DependencyObject dp)
        {
            return (ObservableCollection<MultiSelectionTable>)dp.GetValue(ItemsSource);
        }

        /// <summary>
        /// Gets the DisplayMember for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static string GetDisplayMember(DependencyObject dp)
        {
            return (string)dp.GetValue(DisplayMember);
        }

        /// <summary>
        /// Gets the TableName for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static string GetTableName(DependencyObject dp)
        {
            return (string)dp.GetValue(TableName);
        }

        /// <summary>
        /// Gets the ValueMember for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static string GetValueMember(DependencyObject dp)
        {
            return (string)dp.GetValue(ValueMember);
        }

        /// <summary>
        /// Gets the DisplayType for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static string GetDisplayType(DependencyObject dp)
        {
            return (string)dp.GetValue(DisplayType);
        }

        /// <summary>
        /// Gets the Model for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static IEnumerable<MultiSelectionTable> GetModelProperty(DependencyObject dp)
        {
            return (IEnumerable<MultiSelectionTable>)dp.GetValue(ModelProperty);
        }

        public static string GetTextDisplayProperty(DependencyObject dp)
        {
            return (string)dp.GetValue(TextDisplayProperty);
        }

        /// <summary>
        /// Sets the ItemsSource for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static void SetItemsSource(DependencyObject dp, ObservableCollection<LookupValue> value)
        {
            dp.SetValue(ItemsSource, value);
        }

        /// <summary>
        /// Sets the DisplayMember for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static void SetDisplayMember(DependencyObject dp, string value)
        {
            dp.SetValue(DisplayMember, value);
        }

        /// <summary>
        /// Sets the ValueMember for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static void SetValueMember(DependencyObject dp, string value)
        {
            dp.SetValue(ValueMember, value);
        }

        /// <summary>
        /// Sets the DisplayType for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static void SetDisplayType(DependencyObject dp, string value)
        {
            dp.SetValue(DisplayType, value);
        }

        /// <summary>
        /// Sets the ModelProperty for the supplied dependency property 
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static void SetModelProperty(DependencyObject dp, object value)
        {
            // Accepts any object; a value that is not an IEnumerable<MultiSelectionTable> makes
            // the cast in GetModelProperty throw when OnItemChanged runs.
            dp.SetValue(ModelProperty, value);
        }

        /// <summary>
        /// The value is stored in a string-typed property, so it must be a string or null; the
        /// click handler passes the Tag string.
        /// </summary>
        public static void SetTextDisplayProperty(DependencyObject dp, object value)
        {
            dp.SetValue(TextDisplayProperty, value);
        }

        /// <summary>
        /// Returns null for null input. Otherwise it copies the item references, in enumeration
        /// order, into a new ObservableCollection.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerableList)
        {
            if (enumerableList == null)
            {
                return null;
            }
            else
            {
                var observabaleCollection = new ObservableCollection<T>();
                foreach (var item in enumerableList)
                {
                    observabaleCollection.Add(item);
                }
                return observabaleCollection;
            }
        }
    }
}
