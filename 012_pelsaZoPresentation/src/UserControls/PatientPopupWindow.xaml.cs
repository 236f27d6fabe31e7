/*
 * A window sized from the primary screen that lays out relationship choices as radio buttons in a
 * two-column grid. Every check is passed to the PatientRelationshipViewModel held in DataContext.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Presentation.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for PatientDetailPopupWindow.xaml
    /// </summary>
    public partial class PatientDetailPopupWindow : WindowBase, IPatientRelationshipView
    {
        public PatientDetailPopupWindow()
        {
            InitializeComponent();
            // 42% of screen height and 37% of width; for example, a 1080-pixel-high screen gives a
            // height of 453.6.
            Height = SystemParameters.PrimaryScreenHeight * 0.42;
            Width = SystemParameters.PrimaryScreenWidth * 0.37;
        }

        /// <summary>
        /// The sender is passed on, so the view model works out from the RadioButton which choice
        /// was made.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            (DataContext as PatientRelationshipViewModel).OnRadioButtonSelection(sender, null);
        }

        public void AttachRadioButton(IEnumerable<object> collection)
        {
            if (collection != null)
            {
                // Items with empty Display text get no button. Every item must be a LookupValue.
                collection = collection.Where(l => !string.IsNullOrEmpty((l as LookupValue).Display));

                // Rows are count/2 rounded up; for example, 5 items give 3 rows, and the last row
                // has one button.
                int row = (collection.Count() % 2 == 0) ? (collection.Count() / 2) : ((collection.Count() / 2) + 1);
                for (int i = 0; i < row; i++)
                {
                    grdRelationship.RowDefinitions.Add(new RowDefinition());
                    for (int j = 0; j < 2; j++)
                    {
                        // The grid's child count doubles as the index of the next item, which
                        // assumes the grid starts with no children. The loop stops once every item
                        // has a button.
                        if (this.grdRelationship.Children.Count == collection.Count())
                            return;
                        var radioButton = new RadioButton();
                        radioButton.Style = this.TryFindResource("EMSRadioButtonStyle") as Style;
                        radioButton.Content = (collection.ElementAt(grdRelationship.Children.Count) as LookupValue).Display;
                        radioButton.Checked += RadioButton_Checked;
                        radioButton.SetValue(Grid.RowProperty, i);
                        radioButton.SetValue(Grid.RowSpanProperty, 1);
                        // Buttons go into grid columns 1 and 3.
                        radioButton.SetValue(Grid.ColumnProperty, (j == 0) ? 1 : 3);
                        radioButton.SetValue(Grid.ColumnSpanProperty, 1);
                        this.grdRelationship.Children.Add(radioButton);
                    }
                }
            }
        }

        public bool IsWithinCurrentProcess { get; set; }
    }
}
