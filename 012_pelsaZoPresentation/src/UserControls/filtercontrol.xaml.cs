/*
 * Provides a text box that narrows a bound list as the user types. Items is bound to the data
 * context's Items view source; once text is entered, FilterText is attached to it, and every text
 * change refreshes the view so the filter runs on each item again. A lookup value is kept when its
 * display text contains the typed text or when it is already selected, a multi-selection table is
 * kept when its name matches, and any other item is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using pelsaZo.Domain;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for FilterControl.xaml
    /// </summary>
    public partial class FilterControl : UserControl
    {
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(CollectionViewSource),
          typeof(FilterControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Provides binding for populate Listbox
        /// </summary>
        public CollectionViewSource Items
        {
            get { return (CollectionViewSource)GetValue(ItemsProperty); }
            set
            {
                SetValue(ItemsProperty, value);
            }
        }

        public static readonly DependencyProperty SelectedItemsProperty
          = DependencyProperty.Register("SelectedItems", typeof(Object),
          typeof(FilterControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        ///  Provides binding for selected items
        /// </summary>
        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            // The focus call runs only through this CLR setter, as in the constructor; WPF
            // bindings write the dependency property without passing through the wrapper.
            set { SetValue(SelectedItemsProperty, value); txtFilter.Focus(); }
        }

        /// <summary>
        /// Constructor method
        /// </summary>
        public FilterControl()
        {
            InitializeComponent();
            // An empty list lets FilterText call Contains before anything is bound; this runs
            // after InitializeComponent because the setter focuses txtFilter.
            this.SelectedItems = new List<object>();
            // The hosting popup's data context (PopupDataContext, MultipleSelectPopupDataContext)
            // holds the list's view source as Items.
            SetBinding(ItemsProperty, new Binding("Items"));
        }

        private void AddFilter()
        {
            // Removing before adding keeps exactly one FilterText subscription however many times
            // text is typed.
            Items.Filter -= FilterText;
            Items.Filter += FilterText;
        }

        /// <summary>
        /// Event handler to filter the list
        /// </summary>
        private void FilterText(object sender, FilterEventArgs e)
        {
            var item = e.Item;
            LookupValue lookup = item as LookupValue;
            MultiSelectionTable table = item as MultiSelectionTable;
            if (lookup != null)
            {
                // Regex.Escape turns the typed text into a literal, case-insensitive substring
                // test: "ab" matches "Cabin", and "a.b" matches only a real dot. Empty text
                // matches every item, and a selected lookup stays visible even when it does not
                // match.
                e.Accepted = Regex.IsMatch(lookup.Display, Regex.Escape(txtFilter.Text), RegexOptions.IgnoreCase)
                             || (SelectedItems != null && SelectedItems.Contains(lookup));
                return;

            }
            else if (table != null)
            {
                e.Accepted = Regex.IsMatch(table.Name, Regex.Escape(txtFilter.Text), RegexOptions.IgnoreCase);
                return;
            }
            else
            {
                e.Accepted = false;
            }

        }


        /// <summary>
        /// Event hanlder for textbox bechanged
        /// </summary>
        private void TxtFilter_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Blank text does not detach the filter; once attached, clearing the box shows every
            // item because an empty pattern matches everything. The refresh runs in both cases.
            if (!string.IsNullOrWhiteSpace(txtFilter.Text))
            {
                AddFilter();
            }
            Items.View.Refresh();
        }

        private void FilterControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            txtFilter.Focus();
        }

        private void FilterControl_OnGotFocus(object sender, RoutedEventArgs e)
        {
            txtFilter.Focus();
        }


    }
}
