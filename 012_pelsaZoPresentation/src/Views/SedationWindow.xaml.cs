/*
 * Builds a sedation scoring form at run time from the view model's scale entries and keeps a total
 * of the chosen scores for each scale. On load, the entries are grouped by scale id. Each group
 * becomes a vertical panel with the scale name, one combo box per distinct field name listing that
 * field's options, and a total line. Every selection change recomputes all totals from zero across
 * all combo boxes and writes the current selections back into the view model. Saved entries are
 * reselected on load with the handler detached, and the totals are then computed once.
 */
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using System.Windows;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SedationWindow.xaml
    /// </summary>
    public partial class SedationWindow : WindowBase, ISedationView
    {
        #region "Variable"

        /// <summary>
        /// Taken from DataContext in Window_Loaded; the control builders read it, so they can only
        /// run after that assignment.
        /// </summary>
        SedationViewModel model;

        /// <summary>
        /// Maps a scale id to the text block that shows that scale's total; it is filled by
        /// CreateDynamicTextblockTextblockControl.
        /// </summary>
        Dictionary<int, TextBlock> TotalTexbox;

        /// <summary>
        /// Maps a scale id to the sum of the selected options' numeric scores for that scale;
        /// Window_Loaded seeds each key with zero before that scale's controls are built.
        /// </summary>
        Dictionary<int, decimal> TotalCal;

        /// <summary>
        /// Holds every combo box created, in creation order. The selection handler walks this list
        /// to rebuild both the totals and model.SelectedItems, and load-time restoration searches
        /// it.
        /// </summary>
        List<ComboBox> allCombobox;

        /// <summary>
        /// Both fields hold only the most recently created control; each is replaced on the next
        /// build call.
        /// </summary>
        ComboBox combobox;
        TextBlock labelSum;

        #endregion "Variable"

        #region "Constructor"

        /// <summary>
        /// Initializes a new instance of the <see cref="SedationWindow" /> class.
        /// </summary>
        public SedationWindow()
        {
            InitializeComponent();
            // Sizes the window to 52% of the primary screen's height and 39% of its width; for
            // example, a screen 1080 px high gives a window about 561.6 px high.
            Height = SystemParameters.PrimaryScreenHeight * .52;
            Width = SystemParameters.PrimaryScreenWidth * .39;

            // This list is created in the constructor, while the two dictionaries are created in
            // Window_Loaded.
            allCombobox = new List<ComboBox>();
        }

        #endregion "Constructor"

        #region " Private methods"

        /// <summary>
        /// Creates the dynamic button control.
        /// </summary>
        /// <param name="key">The key.</param>
        private void CreateDynamicButtonControl(int key, IEnumerable<Sedation> SedationScaleCollection)
        {
            // strFieldName and intScaleID remove duplicates, giving one heading per scale id and
            // one combo box row per field name, even though the collection holds one entry per
            // option.
            List<string> strFieldName = new List<string>();
            List<int> intScaleID = new List<int>();
            StackPanel vpStackPanel = new StackPanel();
            vpStackPanel.Orientation = Orientation.Vertical;

            // For a group with entries (field A, option x), (A, y) and (B, z), this adds one
            // heading and rows for A and B; the total row is appended last.
            SedationScaleCollection.ForEach(s =>
            {
                if (!intScaleID.Contains(s.ScaleId))
                {
                    vpStackPanel.Children.Add(CreateDynamicLabelControl(s));
                    intScaleID.Add(s.ScaleId);
                }

                if (!strFieldName.Contains(s.FieldName))
                {
                    // The int scale id is passed as a decimal, which picks the row-building
                    // overload; the value ends up in the combo box Tag.
                    vpStackPanel.Children.Add(CreateDynamicButtonControl((decimal)key, s));
                    strFieldName.Add(s.FieldName);
                }
            });
            vpStackPanel.Children.Add(CreateDynamicTextblockTextblockControl(key));
            Layout.Children.Add(vpStackPanel);
        }

        /// <summary>
        /// Creates the dynamic button control.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="item">The item.</param>
        private StackPanel CreateDynamicButtonControl(decimal key, Sedation item)
        {
            TextBlock lblButtonDescription = new TextBlock();
            lblButtonDescription.Width = 150;
            lblButtonDescription.Text = item.FieldName + ":";
            lblButtonDescription.Style = this.TryFindResource("EMSTextBlock13") as Style;
            lblButtonDescription.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            lblButtonDescription.TextAlignment = TextAlignment.Right;
            combobox = new ComboBox();
            combobox.SelectionChanged += new SelectionChangedEventHandler(combobox_SelectionChanged);
            combobox.Width = 150;
            // The options are the entries that share both this scale id and this field name,
            // projected to Value = entry Id, Display = FieldValue, and the FieldNumeric score that
            // the selection handler adds up.
            combobox.SetBinding(ComboBox.ItemsSourceProperty, new Binding
            {
                Source = (from b in model.SedationScaleCollection
                          where b.ScaleId == item.ScaleId
                                && b.FieldName == item.FieldName
                          select new LookupValueSedation
                          { Value = b.Id, FieldNumeric = b.FieldNumeric, Display = b.FieldValue }).ToList(),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            combobox.DisplayMemberPath = "Display";
            combobox.SelectedValuePath = "Value";

            // This runs only when there are no saved entries. It reuses an item already in
            // model.SelectedItems whose Value matches this entry's Id, or adds a blank LookupValue
            // with a null Value to SelectedItems.
            if (model.PrSedationScaleCollection.Count() == 0)
            {
                var selectedItemNew = (from l in model.SelectedItems
                                       where l.Value.Compare(item.Id)
                                       select l).FirstOrDefault();
                if (selectedItemNew == null)
                {
                    selectedItemNew = new LookupValue() { Value = null, Display = String.Empty };
                    model.SelectedItems.Add(selectedItemNew);
                }
                combobox.SelectedItem = selectedItemNew;
            }
            // The scale id is kept in Tag so the selection handler knows which total this box adds
            // to.
            combobox.Tag = key;
            StackPanel vpStackPanel = new StackPanel();
            vpStackPanel.Orientation = Orientation.Horizontal;
            vpStackPanel.Children.Add(lblButtonDescription);
            vpStackPanel.Children.Add(combobox);

            allCombobox.Add(combobox);
            return vpStackPanel;
        }

        /// <summary>
        /// The handler ignores sender and e, which is why Window_Loaded can call it with nulls.
        /// Every total is reset to zero and rebuilt from all combo boxes, so the result does not
        /// depend on which box changed. Example: scale 3 with two boxes whose selected scores are 2
        /// and 1 gives TotalCal[3] = 3; a box with nothing selected adds nothing.
        /// </summary>
        public void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lock (TotalCal)
            {
                for (int i = 0; i < TotalCal.Keys.Count; i++)
                {
                    TotalCal[TotalCal.Keys.ElementAt(i)] = Decimal.Zero;
                }
                decimal intTotal = 0;
                // model.SelectedItems is replaced by the selections of all boxes in creation
                // order, with null for each box that has no selection.
                model.SelectedItems = allCombobox.Select(c =>
                {
                    if (c.SelectedItem != null)
                    {
                        // Tag holds a decimal, so it is converted back to int to index TotalCal;
                        // the score is also converted to int before it is added.
                        var r = Convert.ToInt32(c.Tag);
                        intTotal = TotalCal[r];
                        intTotal += Convert.ToInt32(((LookupValueSedation)c.SelectedItem).FieldNumeric);
                        TotalCal[r] = intTotal;
                    }
                    return c.SelectedItem as LookupValue;
                }).ToList();
                // The total text of every scale is rewritten, including scales whose sum is zero.
                TotalTexbox.Keys.ForEach((k) =>
                {
                    TotalTexbox[k].Text = TotalCal[k].ToSafeString();
                });
            }
        }

        /// <summary>
        /// Creates the dynamic label control.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private TextBlock CreateDynamicLabelControl(Sedation item)
        {
            return new TextBlock()
            {
                Text = item.Name,
                Style = this.TryFindResource("EMSTextBlock13Bold") as Style,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            };
        }

        private StackPanel CreateDynamicTextblockTextblockControl(int key)
        {
            TextBlock lblButtonDescription = new TextBlock();
            lblButtonDescription.Text = "Total:";
            lblButtonDescription.Style = this.TryFindResource("EMSTextBlock13Bold") as Style;
            lblButtonDescription.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            lblButtonDescription.TextAlignment = TextAlignment.Right;

            labelSum = new TextBlock();
            labelSum.Style = this.TryFindResource("EMSTextBlock13") as Style;
            labelSum.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            // Registers this total text block under the scale id. TotalTexbox must already exist,
            // so this can only run after Window_Loaded has created it.
            TotalTexbox[key] = labelSum;

            var vpStackPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Children = { lblButtonDescription, labelSum }
            };

            return vpStackPanel;
        }

        #endregion "Private methods"

        #region "Events"

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TotalTexbox = new Dictionary<int, TextBlock>();
            TotalCal = new Dictionary<int, decimal>();
            // DataContext must be a SedationViewModel before load, because model is dereferenced
            // right away.
            model = this.DataContext as SedationViewModel;
            // Gives the view model a callback that clears the text of every combo box.
            model.UpdateButton = (blnValueSave, blnValueDelete) => UpdateButtonControl(blnValueSave, blnValueDelete);
            // Builds one panel per distinct scale id, in group order; each scale's total key is
            // created before its row builder runs.
            model.SedationScaleCollection.GroupBy(s => s.ScaleId).ForEach(sg =>
            {
                TotalCal[sg.Key] = Decimal.Zero;
                CreateDynamicButtonControl(sg.Key, model.SedationScaleCollection.Where(s1 => s1.ScaleId.Equals(sg.Key)));
            });
            // For each saved entry, the first option across all boxes whose Value equals the
            // entry's Id is selected, and the search stops at that match. The handler is detached
            // around the assignment so the totals are not recomputed for every restored entry.
            foreach (var t in model.PrSedationScaleCollection)
            {
                bool found = false;
                foreach (var c in allCombobox)
                {
                    for (int i = 0; i <= c.Items.Count - 1; i++)
                    {
                        if ((c.Items[i] as LookupValue).Value.Equals(t.Id))
                        {
                            c.SelectionChanged -= new SelectionChangedEventHandler(combobox_SelectionChanged);
                            c.SelectedIndex = i;
                            c.SelectionChanged += new SelectionChangedEventHandler(combobox_SelectionChanged);
                            found = true;
                            break;
                        }
                    }
                    if (found) break;
                }


            }

            // After saved entries are restored, one explicit call computes all totals and
            // SelectedItems.
            if (model.PrSedationScaleCollection.Count() != 0)
            {
                combobox_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Updates the button control.
        /// </summary>
        /// <param name="blnValueSave">if set to <c>true</c> [BLN value save].</param>
        /// <param name="blnValueDelete">if set to <c>true</c> [BLN value delete].</param>
        private void UpdateButtonControl(bool blnValueSave, bool blnValueDelete)
        {
            // Clears the displayed text of every combo box.
            foreach (var c in allCombobox)
            {
                c.Text = null;

            }

        }
        #endregion "Events"
    }
}
