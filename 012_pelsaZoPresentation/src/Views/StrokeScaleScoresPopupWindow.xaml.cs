/*
 * On load, builds a two-column grid from the view model's StrokeScaleScores table: one label and
 * one combo box per scale name, then a Total row. Existing choices are restored from the
 * StrokeScales table, whose rows hold the ID of a chosen score row. Each later combo change
 * adjusts the running total and adds, removes or retargets the matching StrokeScales row, so that
 * table keeps mirroring the selections. Clearing deselects every combo and resets the total.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using pelsaZo.Application;
using pelsaZo.Application.Views.Interfaces;
using System.Windows.Controls.Primitives;
using pelsaZo.Application.ViewModels;
using Funq;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for StrokeScaleScoresPopupWindow.xaml
    /// </summary>
    public partial class StrokeScaleScoresPopupWindow : WindowBase, IStrokeScaleScoresPopupWindowView
    {
        private StrokeScaleScoresViewModel _model;
        private DataTable _strokeScales;
        /// <summary>
        /// Maps each scale name to its combo box. It is filled once on load and is used to find the
        /// combo for a saved choice and to clear all combos.
        /// </summary>
        private Dictionary<string, ComboBox> _strokeControls = new Dictionary<string, ComboBox>();
        /// <summary>
        /// Created on load; the selection and clear handlers write to it, so they rely on load
        /// having run first.
        /// </summary>
        private TextBlock _totalControl = null;

        public StrokeScaleScoresPopupWindow()
        {
            InitializeComponent();
            // Caps the window at 72% of the primary screen's height and 74% of its width; on a
            // 1080-pixel-high screen the height cap is 777.6.
            this.MaxHeight = (SystemParameters.PrimaryScreenHeight * 0.72);
            this.MaxWidth = (SystemParameters.PrimaryScreenWidth * 0.74);
        }

        private void StrokeScaleScoresPopupWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // With a null DataContext nothing is built and the grid stays empty.
            if (DataContext != null)
                _model = DataContext as StrokeScaleScoresViewModel;
            else
                return;

            _strokeScales = _model.StrokeScaleScores;
            string currentName = string.Empty;
            ComboBox currentCombobox = null;

            // A new grid row starts only when the name differs from the previous row's, so rows
            // with one name must be adjacent; a name seen again later would be a duplicate key at
            // the dictionary Add. For rows named A, A, B, two combo rows are created.
            foreach (DataRow row in _strokeScales.Rows)
            {
                if (currentName != row[ColumnStringDeclarations.NAME].ToSafeString())
                {
                    currentName = row[ColumnStringDeclarations.NAME].ToSafeString();
                    TextBlock labelControl = CreateLabelTextBlock(row[ColumnStringDeclarations.NAME].ToSafeString());
                    currentCombobox = CreateComboBoxControl(currentName);

                    Grid.SetColumn(labelControl, 0);
                    Grid.SetColumn(currentCombobox, 1);

                    //Row and column definitions 

                    StrokeGrid.RowDefinitions.Add(CreateRowDefinition());

                    Grid.SetRow(labelControl, StrokeGrid.RowDefinitions.Count - 1);
                    Grid.SetRow(currentCombobox, StrokeGrid.RowDefinitions.Count - 1);

                    StrokeGrid.Children.Add(labelControl);
                    StrokeGrid.Children.Add(currentCombobox);
                    _strokeControls.Add(currentName, currentCombobox);
                }
            }

            // Each saved StrokeScales row is matched to the score row with the same ID. That score
            // row's name picks the combo, and its numeric value is added to Total.
            foreach (DataRow strokeScale in _model.StrokeScales.Rows)
            {
                //select first or default for current scale	

                var selectedScaleScore = _model.StrokeScaleScores.Rows.Cast<DataRow>().FirstOrDefault(x => (strokeScale[ColumnStringDeclarations.STROKE_SCALE_ID].ToSafeString()
                                                         == x[ColumnStringDeclarations.ID].ToSafeString()));

                if (selectedScaleScore != null)
                {
                    ComboBox comboBox = _strokeControls[selectedScaleScore[ColumnStringDeclarations.NAME].ToSafeString()];
                    // The handler is detached while the value is set, so restoring a choice
                    // neither adds a StrokeScales row nor counts the value a second time alongside
                    // the Total update below.
                    comboBox.SelectionChanged -= ComboboxOnSelectionChanged;
                    comboBox.SelectedValue = strokeScale[ColumnStringDeclarations.STROKE_SCALE_ID];
                    comboBox.SelectionChanged += ComboboxOnSelectionChanged;
                    _model.Total += Convert.ToInt32(selectedScaleScore[ColumnStringDeclarations.FIELDNUMERIC]);
                }
            }

            TextBlock totalLabel = CreateLabelTextBlock("Total");
            _totalControl = CreateLabelTextBlock(_model.Total.ToSafeString());
            _totalControl.Name = "TotalControl";

            Binding totalBinding = new Binding("Text") { Source = _model.Total };
            _totalControl.SetBinding(TextBox.TextProperty, totalBinding);
            Grid.SetColumn(totalLabel, 0);
            Grid.SetColumn(_totalControl, 1);
            StrokeGrid.RowDefinitions.Add(CreateRowDefinition());

            Grid.SetRow(totalLabel, StrokeGrid.RowDefinitions.Count - 1);
            Grid.SetRow(_totalControl, StrokeGrid.RowDefinitions.Count - 1);

            StrokeGrid.Children.Add(totalLabel);
            StrokeGrid.Children.Add(_totalControl);
            // Sizing to content after all rows are added lets the window grow to fit them, within
            // the maximums set in the constructor.
            this.SizeToContent = SizeToContent.WidthAndHeight;
        }

        private RowDefinition CreateRowDefinition()
        {
            return new RowDefinition { Height = GridLength.Auto };
        }

        private TextBlock CreateLabelTextBlock(string text)
        {
            // If the style resource is not found, TryFindResource returns null and the text block
            // keeps its default styling.
            Style s = this.TryFindResource("EMSTextBlock13Wrap") as Style;

            return new TextBlock { Text = text, Style = s, VerticalAlignment = VerticalAlignment.Center };
        }

        private ComboBox CreateComboBoxControl(string binding)
        {
            ComboBox cb = new ComboBox();

            // Each combo lists a DataView over the whole score table, filtered to one name. Single
            // quotes are doubled so that a name containing an apostrophe stays a valid RowFilter
            // literal. The combo shows FIELDVALUE and its selected value is the row ID.
            Binding dataBinding = new Binding() { Source = new DataView(_strokeScales) { RowFilter = ColumnStringDeclarations.NAME + " = '" + binding?.Replace("'", "''") + "'" }, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            cb.SetBinding(ItemsControl.ItemsSourceProperty, dataBinding);
            cb.DisplayMemberPath = ColumnStringDeclarations.FIELDVALUE;
            cb.SelectedValuePath = ColumnStringDeclarations.ID;

            cb.Width = 150;

            cb.SelectionChanged += ComboboxOnSelectionChanged;
            return cb;
        }

        private void ComboboxOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The removed and added items are DataRowViews from the filtered view. Either one may
            // be absent; for example, setting SelectedIndex to -1 gives only a removed item.
            DataRow removed = e.RemovedItems.Count > 0 ? (e.RemovedItems[0] as DataRowView).Row : null;
            DataRow added = e.AddedItems.Count > 0 ? (e.AddedItems[0] as DataRowView).Row : null;

            // The numeric column is cast to decimal, so it must hold decimal values. Switching
            // from a score of 3 to 5 with Total 10 gives 10 - 3 + 5 = 12, truncated to an int.
            decimal removedValue = removed != null ? (decimal)removed[ColumnStringDeclarations.FIELDNUMERIC] : 0;
            decimal addedValue = added != null ? (decimal)added[ColumnStringDeclarations.FIELDNUMERIC] : 0;

            _model.Total = (int)(_model.Total - removedValue + addedValue);

            _totalControl.Text = _model.Total.ToSafeString();

            //old added but no removed
            if (removed == null && added != null)
            {
                // A first choice for this scale appends a StrokeScales row that points at the
                // chosen score ID.
                DataRow newScaleRow = _model.StrokeScales.NewRow();
                newScaleRow[ColumnStringDeclarations.STROKE_SCALE_ID] = added[ColumnStringDeclarations.ID];
                _model.StrokeScales.Rows.Add(newScaleRow);
            }
            //old removed but no added
            else if (removed != null && added == null)
            {
                // Deselecting removes the StrokeScales row that referenced the old score ID, if
                // there is one.
                DataRow toDelete = _model.StrokeScales.Rows.Cast<DataRow>().FirstOrDefault(x =>
                  x[ColumnStringDeclarations.STROKE_SCALE_ID].ToSafeString() == removed[ColumnStringDeclarations.ID].ToSafeString());

                if (toDelete != null)
                {
                    _model.StrokeScales.Rows.Remove(toDelete);
                }
            }
            else if (removed != null && added != null)// removed and added (different values)
            {
                // Switching between two options retargets the existing row to the new score ID
                // instead of adding a second row.
                DataRow updateScale = _model.StrokeScales.Rows.Cast<DataRow>().FirstOrDefault(x =>
                 x[ColumnStringDeclarations.STROKE_SCALE_ID].ToSafeString() == removed[ColumnStringDeclarations.ID].ToSafeString());

                updateScale[ColumnStringDeclarations.STROKE_SCALE_ID] = added[ColumnStringDeclarations.ID];
            }
        }

        private void ClearStrokeScales(object sender, RoutedEventArgs e)
        {
            // Setting SelectedIndex to -1 fires each selected combo's handler with only a removed
            // item, which deletes its StrokeScales row and subtracts its value. The total is then
            // set to 0 regardless.
            _strokeControls.Values.ForEach(x => x.SelectedIndex = -1);
            _model.Total = 0;
            _totalControl.Text = "0";
        }
    }
}
