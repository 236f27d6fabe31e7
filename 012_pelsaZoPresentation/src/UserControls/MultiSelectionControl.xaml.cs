/*
 * A popup window lists MultiSelectionTable rows in gridBox, where each row has four choices:
 * Primary, Secondary, Other and NotPresent. Checking any choice on the grid's current row sets the
 * other three to 0, and Clear sets all four to 0 on every row. When the grid loads, the visibility
 * of the four columns is taken from the MultipleSelectPopupDataContext. Button_Click sets
 * DialogResult to true, while Escape, Close and Cancel close the window without setting it.
 */
#region Namespace Declarations
using pelsaZo.Application;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common;
using pelsaZo.Domain;
using pelsaZo.Presentation.UserControls;
using pelsaZo.Presentation.Views;
using pelsaZo.UserControlModel;
using Funq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#endregion Namespace Declarations
namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for MultiSelectGridWindow.xaml
    /// </summary>
    public partial class MultiSelectGridWindow : WindowBase
    {
        #region Constructor
        /// <summary>
        /// The window's size is set after InitializeComponent, so the screen-based size replaces
        /// any size from markup.
        /// </summary>
        public MultiSelectGridWindow()
        {
            InitializeComponent();
            // The window is sized as a share of the primary screen. For example, a 1080 by 1920
            // screen gives 1080 * 39 / 100 = 421.2 high and 1920 * 43 / 100 = 825.6 wide.
            Height = SystemParameters.PrimaryScreenHeight * 39 / 100;
            Width = SystemParameters.PrimaryScreenWidth * 43 / 100;
        }
        #endregion
        #region Event Declarations

        #region Private Event Declarations

        private void lstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void MultiSelectPopupWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        private void MultiSelectPopupWindow_Activated(object sender, EventArgs e)
        {
        }

        private void MultiSelectPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Setting DialogResult to true is what tells the caller that the selection was accepted.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        internal void SelectMultipleItems()
        {
        }

        /// <summary>
        /// Click event for close button.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event data</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Every item in ItemsSource is reset, not only the visible rows.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            (gridBox.ItemsSource as IEnumerable<MultiSelectionTable>).ForEach(v => { v.Primary = 0; v.Secondary = 0; v.Other = 0; v.NotPresent = 0; });
        }

        /// <summary>
        /// Click event for cancel button.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event data</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion Private Event Declarations
        #endregion
        private void gridBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// The handler acts on gridBox.CurrentItem, the grid's current row. A null IsChecked counts
        /// as unchecked, and only a check (not an uncheck) clears the other three choices.
        /// </summary>
        private void Primary_Checked(object sender, RoutedEventArgs e)
        {
            var item = gridBox.CurrentItem as MultiSelectionTable;
            if (item != null)
            {
                if ((sender as RadioButton).IsChecked ?? false)
                {
                    item.Secondary = 0;
                    item.Other = 0;
                    item.NotPresent = 0;
                }
            }
        }
        private void Secondary_Checked(object sender, RoutedEventArgs e)
        {
            var item = gridBox.CurrentItem as MultiSelectionTable;
            if (item != null)
            {
                if ((sender as RadioButton).IsChecked ?? false)
                {
                    item.Primary = 0;
                    item.Other = 0;
                    item.NotPresent = 0;
                }
            }
        }
        /// <summary>
        /// Other and NotPresent are check boxes, but they follow the same rule as the radio
        /// buttons: checking one clears the other three choices on the current row.
        /// </summary>
        private void Other_Checked(object sender, RoutedEventArgs e)
        {
            var item = gridBox.CurrentItem as MultiSelectionTable;
            if (item != null)
            {
                if ((sender as CheckBox).IsChecked ?? false)
                {
                    item.Primary = 0;
                    item.Secondary = 0;
                    item.NotPresent = 0;
                }
            }
        }
        private void NotPresent_Checked(object sender, RoutedEventArgs e)
        {
            var item = gridBox.CurrentItem as MultiSelectionTable;
            if (item != null)
            {
                if ((sender as CheckBox).IsChecked ?? false)
                {
                    item.Primary = 0;
                    item.Secondary = 0;
                    item.Other = 0;
                }
            }
        }

        /// <summary>
        /// Columns are addressed by index, so the markup order must be Primary, Secondary, Other
        /// and then NotPresent for each visibility to reach the right column.
        /// </summary>
        private void gridBox_Loaded(object sender, RoutedEventArgs e)
        {
            MultipleSelectPopupDataContext viewmodel = this.DataContext as MultipleSelectPopupDataContext;
            if (DataContext != null)
            {
                gridBox.Columns[0].Visibility = viewmodel.IsPrimaryVisible;
                gridBox.Columns[1].Visibility = viewmodel.IsSecondaryVisible;
                gridBox.Columns[2].Visibility = viewmodel.IsOtherVisible;
                gridBox.Columns[3].Visibility = viewmodel.IsNotPresentVisible;
            }
        }
    }
}
