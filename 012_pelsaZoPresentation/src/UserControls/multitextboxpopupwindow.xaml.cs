/*
 * Modal window for editing a list of text values in a list view. The constructor sizes it to 41%
 * of the primary screen's height and 48% of its width. Add Row puts a blank row on top, Clear
 * empties the list, and OK drops blank rows, sorts the rest by value and leaves them as the list
 * view's ItemsSource for the opener to read once the dialog returns true. The Escape key and the
 * cancel and close handlers close it without a result. When IsNumeric is set, PreviewText refuses
 * non-digit input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelsaZo.Domain;
using pelsaZo.UserControlModel;
using pelsaZo.Wrappers;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for MultiTextboxPopupWindow.xaml
    /// </summary>
    public partial class MultiTextBoxPopupWindow : Presentation.Views.WindowBase
    {
        #region Fields

        #region Public



        #endregion

        #region Private
        /// <summary>
        /// Matches any character other than a digit, dot or minus sign: IsTextAllowed("-1.5") is
        /// true and IsTextAllowed("1a") is false.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
        private int formMinHeight = 317;
        private int formMinWidth = 492;

        public bool IsNumeric { get; set; }
        #endregion


        #region Helper

        /// <summary>
        /// StartWithNo check the string value is starting with "no" text or not
        /// </summary>
        /// <param name="notValue"></param>
        /// <returns></returns>
        private bool StartWithNo(string notValue)
        {
            bool booReturn = false;
            // Splits on single spaces and compares case-sensitively: "no value" gives true, "no"
            // alone gives false because there is only one token, and "No value" gives false.
            if (notValue.Split(new char[] { ' ' }).Count() > 1 && notValue.Split(new char[] { ' ' })[0].Equals("no"))
            {
                booReturn = true;
            }
            return booReturn;
        }

        private void MultiTextBoxPopupWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void MultiTextBoxPopupWindow_Activated(object sender, EventArgs e)
        {
            if (listView.Items.Count > 0)
            {
                // Selects the data context's Values in the list only when the list already has
                // items; each value is cast to LookupValue.
                IEnumerable values = (this.DataContext as UserControlModel.MultipleSelectPopupDataContext).Values as IEnumerable;

                if (values != null)
                    values.Cast<LookupValue>().ForEach(i =>
                    {
                        listView.SelectedItems.Add(i);
                    });
            }
            if (listView.SelectedItem != null)
            {
                listView.ScrollIntoView(listView.SelectedItem);
                listView.Focus();
            }
        }

        private void MultiTextboxPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (listView.Items.Count > 0)
            {
                // The null-conditional gives null when the data context is not a
                // MultipleSelectPopupDataContext, and nothing is then preselected.
                IEnumerable values = (this.DataContext as UserControlModel.MultipleSelectPopupDataContext)?.Values as IEnumerable;

                if (values != null)
                    values.Cast<LookupValue>().ForEach(i =>
                    {
                        listView.SelectedItems.Add(i);
                    });
            }
            if (listView.SelectedItem != null)
            {
                listView.ScrollIntoView(listView.SelectedItem);
                listView.Focus();
            }
        }

        /// <summary>
        /// Button_Click  :  Event handler for OK button clicked
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            listView.Focus();
            // Setting DialogResult to true closes the window, but the rest of this handler still
            // runs before ShowDialog returns, so the caller sees the filtered, sorted list.
            this.DialogResult = true;
            var listObject = new List<StringObject>();

            foreach (StringObject item in listView.Items)
            {
                // Rows whose Value is null, empty or only spaces are dropped; rows " ", "b" and
                // "a" end up as "a", "b".
                if (!string.IsNullOrEmpty(item.Value?.Trim()))
                {
                    listObject.Add(item);
                }
            }
            listView.ItemsSource = listObject.OrderBy(i => i.Value).ToList();

        }

        private List<StringObject> AllCurrentItems(ListView parent)
        {
            var data = new List<StringObject>();
            foreach (StringObject item in Enumerable.Cast<StringObject>(parent.Items))
            {
                data.Add(item);
            }
            return data;
        }


        /// <summary>
        /// CloseButton_Click  :  Event handler for close button clicked
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Commands
        #endregion

        #endregion

        #region Constructors and Destructor
        /// <summary>
        ///  MultiTextBoxPopupWindow  : default constructor to initialize the instance.
        /// </summary>
        public MultiTextBoxPopupWindow()
        {
            InitializeComponent();
            // On a 1920 by 1080 primary screen this gives a window about 922 wide and 443 high.
            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight * 0.41;
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth * 0.48;
            this.Loaded += new RoutedEventHandler(this.MultiTextboxPopupWindow_Loaded);
            this.KeyDown += new KeyEventHandler(this.MultiTextBoxPopupWindow_KeyDown);
        }
        #endregion


        #region Methods

        #region Public

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // An empty list is swapped in rather than the old one being cleared, so the previous
            // collection is left as it was.
            listView.ItemsSource = new List<string>();
            listView.Items.Refresh();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void AddRow_Click(object sender, RoutedEventArgs e)
        {
            var addItem = new List<StringObject>();
            addItem.Add(new StringObject() { Value = "" });
            var oldItems = AllCurrentItems(listView);
            // When the top row is already blank (null, empty or spaces), no second blank row is
            // added.
            if (oldItems.FirstOrDefault() != null &&
                string.IsNullOrEmpty(oldItems.FirstOrDefault().Value?.Trim()))
            {
                return;
            }
            // The blank row goes first, ahead of the existing rows, and the new list replaces the
            // source.
            addItem.AddRange(oldItems);
            listView.ItemsSource = addItem;
            listView.Items.Refresh();
        }
        private void WindowBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only one dimension is corrected per event, height first: a window sized 400 by 300
            // has its height raised to 317, and its width is checked only on a later size change.
            if (e.NewSize.Height < formMinHeight)
            {
                Height = formMinHeight;
            }
            else if (e.NewSize.Width < formMinWidth)
            {
                Width = formMinWidth;
            }
        }
        #endregion



        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        private void PreviewText(object sender, TextCompositionEventArgs e)
        {
            if (IsNumeric)
            {
                // Stricter than _regex: dots and minus signs are refused as well. Setting Handled
                // to true keeps the typed text out of the box.
                Regex regex = new Regex("[^0-9]+");
                e.Handled = regex.IsMatch(e.Text);
            }
        }

        #region Private Event Handler
        #endregion

        #endregion
    }
}
