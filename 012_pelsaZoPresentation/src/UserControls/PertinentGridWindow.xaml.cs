/*
 * Code-behind for the popup that PertinentGridButton opens. The OK button sets DialogResult to
 * true, which closes the window and makes ShowDialog return true; Cancel, the close button and
 * Escape just close it, so the caller sees false. Clear and the Checked handlers change the bound
 * MultiSelectionTable rows directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelsaZo.Domain;
using pelsaZo.Presentation.Views;
using pelsaZo.UserControlModel;


namespace pelsaZo.Presentation.UserControls
{
    public partial class PertinentGridWindow : WindowBase
    {
        public PertinentGridWindow()
        {
            InitializeComponent();
        }

        private void lstBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void MultiSelectPopupWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Sets Present and NotPresent to 0 on every row bound to gridBox.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            (gridBox.ItemsSource as IEnumerable<MultiSelectionTable>).ForEach(v =>
            {
                v.Present = 0;
                v.NotPresent = 0;
            });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void NotPresent_Checked(object sender, RoutedEventArgs e)
        {
            // Works on gridBox.CurrentItem, not on the row the checkbox is bound to.
            var currentItem = gridBox.CurrentItem as MultiSelectionTable;
            var checkBox = sender as CheckBox;

            if (currentItem == null || checkBox == null) return;

            // Checking NotPresent clears Present on the current row, so both flags are never 1
            // through these checkboxes.
            if (checkBox.IsChecked ?? false)
            {
                currentItem.Present = 0;
            }
        }

        private void Present_Checked(object sender, RoutedEventArgs e)
        {
            var currentItem = gridBox.CurrentItem as MultiSelectionTable;
            var checkBox = sender as CheckBox;

            if (currentItem == null || checkBox == null) return;

            if (checkBox.IsChecked ?? false)
            {
                currentItem.NotPresent = 0;
            }
        }
    }
}
