/*
 * Builds the per-fluid rows of the intake and output grids once, from the FluidsViewModel found in
 * DataContext when the control first loads. Rows are added to both grids first, then each fluid
 * gets a name label, two amount text boxes and two unit cells. The text boxes bind two-way to
 * AMOUNT on numbered entries of the model's Tables. Each unit cell is either fixed text or a combo
 * box whose selection writes UNITS back into the same entry.
 */
namespace pelsaZo.Presentation.Views
{
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Domain;
    using pelsaZo.Framework.Dynamic.Models;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Interaction logic for FluidsIntakeOutputViewControl.xaml
    /// </summary>
    public partial class FluidsIntakeOutputViewControl : UserControl
    {
        /// <summary>
        /// Set in CreateDynamicIntake. It is the binding source for the text boxes and is read by
        /// the selection handler, so it stays null until the first Loaded.
        /// </summary>
        private FluidsViewModel model;

        /// <summary>
        /// WPF can raise Loaded again, for example when the control is re-added to the visual tree.
        /// This flag stops a second set of rows and controls from being appended.
        /// </summary>
        private bool isDynamicIntakeCreated;

        public FluidsIntakeOutputViewControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.isDynamicIntakeCreated)
            {
                return;
            }

            this.CreateDynamicIntake();
            this.isDynamicIntakeCreated = true;
        }

        private void CreateDynamicIntake()
        {
            // DataContext must already be a FluidsViewModel when Loaded fires; otherwise model is
            // null and the Count call below throws.
            this.model = this.DataContext as FluidsViewModel;

            int intakeCount = this.model.FluidsIntake.Count();
            int outPutCount = this.model.FluidsOutPut.Count();

            // Both grids get the same number of rows. For example, 3 intake and 5 output fluids
            // add 5 rows to each.
            int maxRowCounts = (intakeCount > outPutCount) ? intakeCount : outPutCount;
            this.ExtendGridRowDefinition(maxRowCounts);

            // Dynamic rows start at row 5 when feedings are visible and at row 4 otherwise. With 3
            // intake fluids and feedings visible they fill rows 5, 6 and 7.
            int rowNumber = this.model.IsVisibleFeedings ? 5 : 4;
           
            // Column 0 is never used here. Each fluid fills columns 1 to 5: name, before amount,
            // before unit, during amount, during unit.
            int colNumber = 1;

            int i = 0;

            // i is the fluid's position and becomes the table key suffix. The first intake fluid
            // uses PR_FLUIDS_V2_INBEFORE_0 and PR_FLUIDS_V2_INDURING_0, so Tables must hold a key
            // for every index.
            this.model.FluidsIntake.ForEach(s =>
            {
                this.CreateDynamicTextBlock(this.IntakeGrid, rowNumber, colNumber, s);
                this.CreateDynamicTextBox(this.IntakeGrid, rowNumber, colNumber + 1, s, "Tables.PR_FLUIDS_V2_INBEFORE_" + i + ".AMOUNT");
                this.CreateDynamicComboBox(this.IntakeGrid, rowNumber, colNumber + 2, s, "PR_FLUIDS_V2_INBEFORE_" + i);
                this.CreateDynamicTextBox(this.IntakeGrid, rowNumber, colNumber + 3, s, "Tables.PR_FLUIDS_V2_INDURING_" + i + ".AMOUNT");
                this.CreateDynamicComboBox(this.IntakeGrid, rowNumber, colNumber + 4, s, "PR_FLUIDS_V2_INDURING_" + i);
                rowNumber++;
                i++;                               
            });

            // Reset so output rows start on the same row as intake rows and line up beside them.
            rowNumber = this.model.IsVisibleFeedings ? 5 : 4;

            i = 0;

            this.model.FluidsOutPut.ForEach(s =>
            {
                this.CreateDynamicTextBlock(this.OutPutGrid, rowNumber, colNumber, s);
                this.CreateDynamicTextBox(this.OutPutGrid, rowNumber, colNumber + 1, s, "Tables.PR_FLUIDS_V2_OUTBEFORE_" + i + ".AMOUNT");
                this.CreateDynamicComboBox(this.OutPutGrid, rowNumber, colNumber + 2, s, "PR_FLUIDS_V2_OUTBEFORE_" + i);
                this.CreateDynamicTextBox(this.OutPutGrid, rowNumber, colNumber + 3, s, "Tables.PR_FLUIDS_V2_OUTDURING_" + i + ".AMOUNT");
                this.CreateDynamicComboBox(this.OutPutGrid, rowNumber, colNumber + 4, s, "PR_FLUIDS_V2_OUTDURING_" + i);
                rowNumber++;
                i++;
            });           
        }

        /// <summary>
        /// The edit reaches the model only when the box loses focus, and entry is capped at 25
        /// characters. If the style resource is missing, TryFindResource yields null and the
        /// default style applies.
        /// </summary>
        private void CreateDynamicTextBox(Grid grid, int row, int column, Fluid fluid, string propertyPath)
        {
            var textBox = new TextBox();
            textBox.Style = this.TryFindResource("EMSTextBoxStyle") as Style;
            textBox.MaxLength = 25;

            Grid.SetRow(textBox, row);
            Grid.SetColumn(textBox, column);
            grid.Children.Add(textBox);

            textBox.SetBinding(TextBox.TextProperty, new Binding(propertyPath)
            {
                Source = this.model,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });
        }

        private void CreateDynamicTextBlock(Grid grid, int row, int column, Fluid fluid)
        {
            var textBlock = new TextBlock();
            textBlock.Text = fluid.Name;            
            textBlock.Style = this.TryFindResource("EMSTextBlock13Wrap") as Style;
            textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            Grid.SetRow(textBlock, row);
            Grid.SetColumn(textBlock, column);
            grid.Children.Add(textBlock);         
        }

        private void CreateDynamicComboBox(Grid grid, int row, int column, Fluid fluid, string tableString)
        {
            // tableString is the bare key, without the "Tables." prefix or ".AMOUNT" suffix used
            // by the text box paths.
            var dynamicModel = this.model.Tables[tableString] as DynamicModel;
            // Unit text comes from fluid.Unit first, then from the entry's UNITS value, else it is
            // empty. Only the empty case gets an editable combo box.
            var text = string.IsNullOrEmpty(fluid.Unit) ? (string.IsNullOrEmpty(dynamicModel["UNITS"].ToSafeString()) ? string.Empty : dynamicModel["UNITS"].ToSafeString()) : fluid.Unit;
            
            if (string.IsNullOrEmpty(text))
            {
                var comboBox = new ComboBox();
                comboBox.SelectionChanged += new SelectionChangedEventHandler(this.combobox_SelectionChanged);
                // Choices come from the FLUIDUNIT lookup list. Each item shows its Display member
                // and supplies its Value member as the selected value.
                comboBox.SetBinding(ComboBox.ItemsSourceProperty, new Binding("FLUIDUNIT")
                {
                    Source = this.model.Lookups,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

                comboBox.DisplayMemberPath = "Display";
                comboBox.SelectedValuePath = "Value";
                // The shared selection handler reads the table key from Tag to know which entry to
                // update.
                comboBox.Tag = tableString;
                Grid.SetRow(comboBox, row);
                Grid.SetColumn(comboBox, column);
                grid.Children.Add(comboBox);
            }
            else
            {
                var textBlock = new TextBlock();                
                textBlock.Text = text;
                textBlock.Style = this.TryFindResource("EMSTextBlock12") as Style;
                textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                Grid.SetRow(textBlock, row);
                Grid.SetColumn(textBlock, column);
                grid.Children.Add(textBlock);
            }
        }

        /// <summary>
        /// Writes the selected Value, converted to a string, into UNITS of the Tables entry named
        /// by the combo box's Tag.
        /// </summary>
        public void combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            var tableString = comboBox.Tag as string;
            (this.model.Tables[tableString] as DynamicModel).SetValue<string>("UNITS", comboBox.SelectedValue.ToSafeString());
        }

        /// <summary>
        /// Adds one row to each grid per iteration, so both grids always grow by rowCount.
        /// </summary>
        private void ExtendGridRowDefinition(int rowCount)
        {
            for (int i = 0; i < rowCount; i++)
            {
                var rowDifinitionIntake = new RowDefinition();
                this.IntakeGrid.RowDefinitions.Add(rowDifinitionIntake);

                var rowDifinitionOutPut = new RowDefinition();
                this.OutPutGrid.RowDefinitions.Add(rowDifinitionOutPut);
            }
        }
    }
}
