/*
 * Builds a procedure checklist at load time from the rows of the view model's PertinentTable.
 * Adjacent rows with the same CATEGORY go into one Expander, which holds a two-column grid with a
 * name label and a combo box per row. Each combo box lists the Lookups.PERTINENTPROCEDURE items
 * and binds its selected item two-way to an entry under Tables keyed by the row's ID. Only one
 * category stays open at a time: the Expanded handler collapses the one opened before.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedurePertinentViewControl.xaml
    /// </summary>
    public partial class ProcedurePertinent
    {
        #region fields

        /// <summary>
        /// View model cached from DataContext on load. It is the binding source for every generated
        /// combo box.
        /// </summary>
        private ProcedurePertinentViewModel _model;
        /// <summary>
        /// Expander opened most recently, which is the one to collapse when another category opens.
        /// </summary>
        private Expander _currentCategory;

        #endregion

        #region ctor

        public ProcedurePertinent()
        {
            InitializeComponent();
        }

        #endregion

        #region event handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A null DataContext keeps any earlier _model. A DataContext of another type gives
            // null, and then nothing is built.
            if (DataContext != null)
                _model = DataContext as ProcedurePertinentViewModel;
            if (_model == null)
                return;
            // Clearing first lets a repeated Loaded event rebuild the list instead of appending
            // duplicate expanders.
            grdPertinent.Children.Clear();
            // Reset because the expanders it could point to were just removed.
            _currentCategory = null;
            var tblModel = _model.PertinentTable;
            var contentGridLocal = new Grid();
            var bFirstCategory = true;
            var currCategory = string.Empty;
            foreach (DataRow row in tblModel.Rows)
            {
                // The category is compared only with the previous row's, so a category must be
                // contiguous in the table to share one expander. A value that comes back later
                // gets a second expander.
                if (currCategory != row["CATEGORY"].ToSafeString())
                {
                    currCategory = row["CATEGORY"].ToSafeString();
                    //create new expander and Grid
                    var categoryExpander = CreateExpander(currCategory);
                    // From here on, rows of this category are appended to the new grid held in
                    // contentGridLocal.
                    contentGridLocal = CreateCategoryGrid();
                    categoryExpander.Content = contentGridLocal;
            // Only the first category starts open.
            if (bFirstCategory)
                    {
                        categoryExpander.IsExpanded = true;
                        bFirstCategory = false;
                    }
                    grdPertinent.Children.Add(categoryExpander);
                }
                // The row ID keys the combo box's selection binding, and NAME becomes its label
                // text.
                var comboBox = GetComboBoxControl(row["ID"].ToSafeString());
                var label = GetLabelTextBlock(row["NAME"].ToSafeString());
                Grid.SetColumn(label, 0);
                Grid.SetColumn(comboBox, 1);
                // Each checklist row adds one auto-height grid row, and Count - 1 is its index.
                // For example, the third item of a category lands in grid row 2.
                var rowDef1 = new RowDefinition { Height = GridLength.Auto };
                contentGridLocal.RowDefinitions.Add(rowDef1);
                Grid.SetRow(label, contentGridLocal.RowDefinitions.Count - 1);
                Grid.SetRow(comboBox, contentGridLocal.RowDefinitions.Count - 1);
                contentGridLocal.Children.Add(label);
                contentGridLocal.Children.Add(comboBox);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// TryFindResource returns null when the key is missing, so the label then falls back to
        /// the default TextBlock style.
        /// </summary>
        private TextBlock GetLabelTextBlock(string text)
        {
            return new TextBlock
                {
                    Text = text,
                    Style = TryFindResource("EMSTextBlock13Wrap") as Style,
                    VerticalAlignment = VerticalAlignment.Center
                };
        }

        /// <summary>
        /// Star widths 4 and 2 give the label two thirds of the category width and the combo box
        /// one third.
        /// </summary>
        private Grid CreateCategoryGrid()
        {
            return new Grid
                {
                    Margin = new Thickness(5, 0, 5, 0),
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(4.0, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(2.0, GridUnitType.Star) }
                        }
                };
        }

        /// <summary>
        /// Every expander reports to Expander_OnExpanded, which is what keeps a single category
        /// open.
        /// </summary>
        private Expander CreateExpander(string headerText)
        {
            var expander = new Expander
                               {
                                   Header = headerText,
                                   Style = TryFindResource("EMS12Bold") as Style
                               };
            expander.Expanded += Expander_OnExpanded;
            return expander;
        }

        private ComboBox GetComboBoxControl(string tableId)
        {
            var comboBox = new ComboBox();
            // The source is _model, so this must run only after the null check in
            // UserControl_Loaded.
            comboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Lookups.PERTINENTPROCEDURE")
                                                                      {
                                                                          Source = _model,
                                                                          Mode = BindingMode.TwoWay,
                                                                          UpdateSourceTrigger =
                                                                              UpdateSourceTrigger.PropertyChanged
                                                                      });

            comboBox.DisplayMemberPath = "Display";
            comboBox.SelectedValuePath = "Value";
            // Example: tableId "7" gives the key "PR_NEGATIVE_7" and the path
            // "Tables.PR_NEGATIVE_7.PR_NEGATIVE_7VALUE".
            var dictKey = "PR_NEGATIVE_" + tableId;
            // The binding is on SelectedItem, not SelectedValue, so the source gets the whole
            // lookup item. SelectedValuePath only shapes SelectedValue.
            comboBox.SetBinding(Selector.SelectedItemProperty, new Binding("Tables." + dictKey + "." + dictKey + "VALUE")
                                                                   {
                                                                       Source = _model,
                                                                       Mode = BindingMode.TwoWay,
                                                                       UpdateSourceTrigger =
                                                                           UpdateSourceTrigger.PropertyChanged
                                                                   });
            return comboBox;
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Event Handler for Category Expanding
        /// </summary>
        private void Expander_OnExpanded(object sender, RoutedEventArgs e)
        {
            var currentSelectedCategory = sender as Expander;
            // Collapses the category opened before, unless it is the one now expanding. Setting
            // IsExpanded to false raises Collapsed, not Expanded, so this handler does not
            // re-enter.
            if (_currentCategory != null && _currentCategory != currentSelectedCategory)
            {
                _currentCategory.IsExpanded = false;
            }
            _currentCategory = currentSelectedCategory;
        }

        #endregion
    }
}
