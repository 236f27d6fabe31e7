using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using pelsaZo.Framework.Dynamic.Views;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Draws the controls of a page section (the SectionControl that DynamicLayoutControl puts in
    /// its cell) of the four types PageMetadata.xml uses: each control's label beside an input
    /// bound two-way to its DataSource (the chart view model) at its DataSourcePath. A combo box
    /// and a list box list the view model's Lookups entry that the control names.
    /// </summary>
    public partial class DynamicSectionControl : UserControl
    {
        public DynamicSectionControl()
        {
            InitializeComponent();
            this.DataContextChanged += DynamicSectionControl_DataContextChanged;
        }

        void DynamicSectionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.Inputs.Children.Clear();
            var section = this.DataContext as SectionControl;
            if (section == null) return;

            foreach (DynamicControlData c in section.Controls)
            {
                FrameworkElement input;
                DependencyProperty property;
                switch (c.DynamicControlDataType)
                {
                    case ControlType.TextBox:
                        input = new TextBox();
                        property = TextBox.TextProperty;
                        break;
                    case ControlType.ComboBox:
                        input = new ComboBox { DisplayMemberPath = "Display" };
                        property = Selector.SelectedItemProperty;
                        break;
                    case ControlType.ListBox:
                        input = new MultipleSelectionListBoxNormal { DisplayMemberPath = "Display", SelectionMode = SelectionMode.Multiple, MaxHeight = 120 };
                        property = MultipleSelectionListBoxNormal.MultipleSelectItemsProperty;
                        break;
                    case ControlType.DateTime:
                        input = new UCDateTimePicker();
                        property = UCDateTimePicker.SelectedDateTimeProperty;
                        break;
                    default:
                        continue;
                }
                // The items are bound before the value, so a stored pick finds its item.
                if (input is ItemsControl)
                {
                    input.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Lookups." + c.Lookup) { Source = c.DataSource });
                }
                input.SetBinding(property, new Binding(c.DataSourcePath) { Source = c.DataSource, Mode = BindingMode.TwoWay });

                // A date and time control has no Label; its ButtonContent names it.
                var row = new DockPanel { Margin = new Thickness(4) };
                row.Children.Add(new TextBlock { Text = c.Label ?? c.ButtonContent, Width = 160 });
                row.Children.Add(input);
                this.Inputs.Children.Add(row);
            }
        }
    }
}
