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
    /// Attached properties that turn a Button into a pertinent findings picker. Setting ItemsSource
    /// wires the click that opens PertinentGridWindow. The choices come back through ModelProperty,
    /// Tag and TextDisplayProperty.
    /// </summary>
    public static class PertinentGridButton
    {
        //Using a DependencyProperty as the backing store for ItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsSource = DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable), typeof(PertinentGridButton), new PropertyMetadata(OnItemsSourceChanged));

        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached("ModelProperty", typeof(object), typeof(PertinentGridButton), new PropertyMetadata(OnItemChanged));

        public static readonly DependencyProperty DisplayMember = DependencyProperty.RegisterAttached("DisplayMember", typeof(string), typeof(PertinentGridButton));

        public static readonly DependencyProperty ValueMember = DependencyProperty.RegisterAttached("ValueMember", typeof(string), typeof(PertinentGridButton));

        public static readonly DependencyProperty DisplayType = DependencyProperty.RegisterAttached("DisplayType", typeof(string), typeof(PertinentGridButton));

        public static readonly DependencyProperty TextDisplayProperty = DependencyProperty.RegisterAttached("TextDisplayProperty", typeof(string), typeof(PertinentGridButton));

        public static readonly DependencyProperty IsUserEntryAllowedProperty = DependencyProperty.RegisterAttached("IsUserEntryAllowed", typeof(bool), typeof(PertinentGridButton), new UIPropertyMetadata(false));
        public static bool GetIsUserEntryAllowed(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsUserEntryAllowedProperty);
        }
        public static void SetIsUserEntryAllowed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsUserEntryAllowedProperty, value);
        }

        public static readonly DependencyProperty TableName = DependencyProperty.RegisterAttached("TABLENAME", typeof(string), typeof(PertinentGridButton), new PropertyMetadata(OnTableNameChanged));

        /// <summary>
        /// Refreshes Tag from the new model so the button text follows ModelProperty. The "Display"
        /// argument is not read by GetValueDisplay.
        /// </summary>
        private static void OnItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as Button;
            if (item == null) return;

            var visualValues = GetValueDisplay(PertinentGridButton.GetModelProperty(item), "Display");

            item.Tag = visualValues;
        }

        /// <summary>
        /// Removing before adding keeps exactly one click handler however often ItemsSource is set,
        /// so one click opens one popup.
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

        private static void button_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as Button;
            if (item == null) return;

            // Focusable is restored only in the OK branch. After Cancel or Escape the button stays
            // non-focusable.
            item.Focusable = false;

            PertinentGridWindow pertinentWindow = new PertinentGridWindow();
            var window = Application.OptiMobileContext.Current.ActiveWindow;
            // With no owner, the popup is not centered on or tied to another window.
            pertinentWindow.Owner = window != null && window.IsActive ? window : null;

            // Source rows are re-marked from the model by Id on every click. Rows absent from the
            // model are zeroed, so marks left by a cancelled popup do not carry over.
            var source = GetItemsSource(item);
            var model = GetModelProperty(item);

            //INIT the checkbox using model object
            source.ForEach(v =>
            {
                // If the model holds the same Id twice, the first row wins.
                var m = model == null ? null : model.Where(o => o.Id == v.Id).FirstOrDefault();

                if (m != null)
                {
                    v.Present = m.Present;
                    v.NotPresent = m.NotPresent;
                }
                else
                {
                    v.Present = 0;
                    v.NotPresent = 0;
                }
            });

            // Table is the source collection itself, so the grid edits these row objects in place.
            // Values is only handed along.
            var itemsSource = new MultipleSelectPopupDataContext
            {
                Table = source,
                DisplayMember = GetDisplayMember(item),
                ValueMember = GetValueMember(item),
                Values = PertinentGridButton.GetModelProperty(item),
                SelectionType = SelectionMode.Multiple,
                Title = item.Content
            };

            pertinentWindow.DataContext = itemsSource;
            // ShowDialog returns false for Cancel, Escape or the close box, so nothing is stored
            // then.
            if (pertinentWindow.ShowDialog().Value)
            {
                // Table is the ItemsSource collection, so ModelProperty gets a copy of its rows: a
                // later popup that is cancelled leaves its marks on the source rows only, and the
                // next click resets them from the model. OnItemChanged computes the same Tag again.
                var dataItems = (pertinentWindow.DataContext as MultipleSelectPopupDataContext).Table;
                item.Tag = GetValueDisplay(dataItems, GetDisplayType(item));
                PertinentGridButton.SetModelProperty(item, dataItems.Select(v => new MultiSelectionTable { Primary = v.Primary, Secondary = v.Secondary, Other = v.Other, Present = v.Present, NotPresent = v.NotPresent, AlternateValue = v.AlternateValue, Id = v.Id, Name = v.Name }).ToList());
                PertinentGridButton.SetTextDisplayProperty(item, item.Tag);

                item.Focusable = true;
                item.Focus();
            }
        }

        /// <summary>
        /// Joins the names of rows whose Present is 1 with ";" and no space; Not Present rows are
        /// not shown. For example, A (Present 1), B (NotPresent 1) and C (Present 1) give "A;C". A
        /// null list or no Present rows gives "". The type argument is not used.
        /// </summary>
        private static string GetValueDisplay(IEnumerable<MultiSelectionTable> values, string type)
        {
            string returnValue = string.Empty;
            string itemValue = string.Empty;
            if (values != null)
            {
                values.ForEach(v =>
                {
                    if (v.Present == 1)
                    {
                        itemValue += (!string.IsNullOrEmpty(itemValue) ? ";" : string.Empty) + v.Name;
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
        /// The direct cast throws InvalidCastException unless ItemsSource is an
        /// ObservableCollection&lt;MultiSelectionTable&gt;.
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
            dp.SetValue(ModelProperty, value);
        }

        public static void SetTextDisplayProperty(DependencyObject dp, object value)
        {
            dp.SetValue(TextDisplayProperty, value);
        }

        /// <summary>
        /// Returns null for null input, not an empty collection. The collection is new, but the
        /// items are the same objects.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerableList)
        {
            if (enumerableList == null)
            {
                return null;
            }
            var observabaleCollection = new ObservableCollection<T>();
            foreach (var item in enumerableList)
            {
                observabaleCollection.Add(item);
            }
            return observabaleCollection;
        }
    }
}
