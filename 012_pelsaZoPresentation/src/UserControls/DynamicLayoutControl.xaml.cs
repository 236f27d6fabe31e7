/*
 * Builds a grid at run time from the ILayout set as the control's DataContext, and supplies a
 * converter that joins several integer bindings into one string. Each time a new ILayout arrives,
 * LayoutChanged clears the Layout grid and then rebuilds its rows, columns and one ContentControl
 * for each section.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Presentation.Generic;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Multi-binding converter that shows the largest of its integer inputs as text; for example,
    /// values 3, 7 and 5 produce "7".
    /// </summary>
    public class IntToStringMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the first value is checked for UnsetValue; when the array is null or that value
            // is unset, the result is "0". Cast<int> unboxes every value, so each one must be a
            // boxed int.
            if (values != null && values[0] != DependencyProperty.UnsetValue)
            {
                return values.Cast<int>().Max().ToSafeString();
            }
            return "0";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Works one way only: pushing a value back to the sources throws.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Interaction logic for DynamicLayoutControl.xaml
    /// </summary>
    public partial class DynamicLayoutControl : UserControl
    {
        /// <summary>
        /// The ILayout the grid was last built from; it is kept until a DataContext that is an
        /// ILayout replaces it.
        /// </summary>
        private ILayout layout = null;

        public DynamicLayoutControl()
        {
            InitializeComponent();
            // Subscribed once here, so the grid is rebuilt on every later DataContext change.
            this.DataContextChanged += DynamicLayoutControl_DataContextChanged; ;
        }

        void DynamicLayoutControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var layout = this.DataContext as ILayout;
            // A DataContext that is not an ILayout is ignored, which leaves the previous layout
            // and grid in place.
            if (layout != null) 
            {
                this.layout = layout;
                LayoutChanged();
            }
        }

        private void LayoutChanged()
        {
 
            // The grid is cleared before the null checks, so each rebuild starts empty and a
            // layout without LayoutData leaves an empty grid.
            this.Layout.Children.Clear();
            this.Layout.RowDefinitions.Clear();
            this.Layout.ColumnDefinitions.Clear();

            if (this.layout == null)  return;
            var layoutData = this.layout.LayoutData;
            if (layoutData == null) return;

            // Rows and columns are added in list order, so the Row and Column indexes on each
            // section refer to positions in these lists.
            layoutData.Rows.ForEach(r => Layout.RowDefinitions.Add(new RowDefinition { Height = r.Height }));
            layoutData.Columns.ForEach(c => Layout.ColumnDefinitions.Add(new ColumnDefinition {Width = c.Width}));
            layoutData.SectionsData.ForEach(s =>
                {
                    var contentControl = new ContentControl();
                    contentControl.Focusable = false;
                    Grid.SetColumn(contentControl, s.Column);
                    Grid.SetColumnSpan(contentControl, s.ColumnSpan);
                    Grid.SetRow(contentControl, s.Row);
                    Grid.SetRowSpan(contentControl, s.RowSpan);
                    // The section's Visibility is bound to a property path on its DataSource
                    // through BoolToVisibilityConverter with parameter 1.
                    if (!string.IsNullOrEmpty(s.SectionVisibleCollapsedPath))
                    {
                        contentControl.SetBinding(ContentControl.VisibilityProperty, new Binding(s.SectionVisibleCollapsedPath)
                        {
                            Source=s.DataSource,Mode=BindingMode.TwoWay, UpdateSourceTrigger=UpdateSourceTrigger.PropertyChanged, 
                            Converter= new BoolToVisibilityConverter(), ConverterParameter=1
                        });
                    }
                    // This binding also targets VisibilityProperty, so when both paths are set,
                    // this one replaces the binding made above.
                    if (!string.IsNullOrEmpty(s.SectionIsPertinentNegative))
                    {
                        contentControl.SetBinding(ContentControl.VisibilityProperty, new Binding(s.SectionIsPertinentNegative)
                        {
                            Source = s.DataSource,
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                            Converter = new BoolToVisibilityConverter(),
                            ConverterParameter = 1
                        });
                    }
                    Layout.Children.Add(contentControl);
                    // When Sections is null, the ContentControl is placed but left without
                    // content. A view registered in Sections under the section's id takes
                    // precedence over the section's own SectionView.
                    if (this.layout.Sections != null)
                    {
                        if(this.layout.Sections.Keys.Contains(s.SectionId))
                        {
                            contentControl.Content = this.layout.Sections[s.SectionId];
                        }
                        else
                        {
                            contentControl.Content = s.SectionView;
                        }
                    }
                });
        }
    }//end class
}//end namespace
