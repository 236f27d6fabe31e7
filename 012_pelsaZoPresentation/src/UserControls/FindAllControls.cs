/*
 * When AllControls is set to true on an element, the element's Loaded event walks its visual tree
 * and gives every bound ComboBox, ListBox, AutoComplete, MultipleSelectionListBox, TextBox,
 * CheckBox, RadioButton and UCDateTimePicker a Tag binding. The path of each control's value
 * binding is turned into a table and column name, either from the path's own segments or from
 * UserDefinedBindingToTableColumnNameMapping. That name is matched against
 * ValidationController.ValidationFields on OptiMobileContext.Current. The matching field path is
 * then bound two-way through a MultiBinding to the element's DataContext.
 */
using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Attached property. This will be used to bind the Tag of all child controls to their validation properties.
    /// </summary>
    public static class FindAllControls
    {
        #region Methods

        /// <summary>
        /// The change callback runs whenever AllControls itself changes value, not when the
        /// DataContext changes. It only hooks Loaded, so the tree is walked after the element has
        /// been loaded.
        /// </summary>
        public static readonly DependencyProperty AllControlsProperty =

            DependencyProperty.RegisterAttached("AllControls", typeof(bool), typeof(FindAllControls), new FrameworkPropertyMetadata((bool)false, OnDataContextChanged));

        public static bool GetAllControls(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllControlsProperty);
        }

        public static void SetAllControls(DependencyObject obj, bool value)
        {
            obj.SetValue(AllControlsProperty, value);
        }

        /// <summary>
        /// Loaded is removed before being added, so setting the property to true more than once
        /// still leaves a single handler. A false value adds nothing.
        /// </summary>
        private static void OnDataContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (Convert.ToBoolean(sender.GetValue(AllControlsProperty)))
            {
                (sender as FrameworkElement).Loaded -= FindAllControls_Loaded;
                (sender as FrameworkElement).Loaded += FindAllControls_Loaded;
            }
        }

        private static void FindAllControls_Loaded(object sender, RoutedEventArgs e)
        {
            FindAllControlsDataContextChanged(sender, default(DependencyPropertyChangedEventArgs));
        }

        /// <summary>
        /// The event-args parameter is never read; the Loaded handler passes a default value. With
        /// no DataContext nothing is bound. Types are compared with GetType().Equals, so only these
        /// exact classes are matched and a subclass of TextBox, for example, is skipped.
        /// </summary>
        public static void FindAllControlsDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement frameworkSenderControl = sender as FrameworkElement;
            if (frameworkSenderControl.DataContext == null)
            {
                return;
            }
            foreach (Control control in FindVisualChildren<Control>(frameworkSenderControl))
            {
                if (control.GetType().Equals(typeof(ComboBox)))
                {
                    SetBindingInSelectorControl(frameworkSenderControl, control, Selector.SelectedItemProperty, FrameworkElement.TagProperty);
                }
                else if (control.GetType().Equals(typeof(ListBox)))
                {
                    SetBindingInSelectorControl(frameworkSenderControl, control, Selector.SelectedItemProperty, FrameworkElement.TagProperty);
                }
                else if (control.GetType().Equals(typeof(AutoComplete)))
                {
                    SetBindingInSelectorControl(frameworkSenderControl, control, Selector.SelectedItemProperty, FrameworkElement.TagProperty);
                }
                else if (control.GetType().Equals(typeof(MultipleSelectionListBox)))
                {
                    SetBindingInSelectorControl(frameworkSenderControl, control, MultipleSelectionListBox.MultipleSelectItemsProperty, FrameworkElement.TagProperty);
                }
                else if (control.GetType().Equals(typeof(TextBox)))
                {
                    SetBindingInSelectorControl(frameworkSenderControl, control, TextBox.TextProperty, FrameworkElement.TagProperty);
                }
                else if (control.GetType().Equals(typeof(CheckBox)))
                {
                    SetBindingInSelectorControl(frameworkSenderControl, control, CheckBox.IsCheckedProperty, FrameworkElement.TagProperty);
                }
                else if (control.GetType().Equals(typeof(RadioButton)))
                {
                    SetBindingInSelectorControl(frameworkSenderControl, control, RadioButton.IsCheckedProperty, FrameworkElement.TagProperty);
                }
                else if (control.GetType().Equals(typeof(UCDateTimePicker)))
                {
                    SetBindingInSelectorControl(frameworkSenderControl, control, UCDateTimePicker.SelectedDateTimeProperty, FrameworkElement.TagProperty);
                }
            }
        }

        /// <summary>
        /// The selectedItem parameter is whichever value property the caller chose, such as Text or
        /// IsChecked. A Tag binding is added only when that property already has a Binding and its
        /// path resolves to a non-empty name.
        /// </summary>
        private static void SetBindingInSelectorControl(
            FrameworkElement senderControl,
            Control control,
            DependencyProperty selectedItem, DependencyProperty tagProperty)
        {
            BindingExpression selectedItemBinding = control.GetBindingExpression(selectedItem);
            if (selectedItemBinding != null && selectedItemBinding.ParentBinding != null)
            {
                string tagBindingValue = GetPropertyName(selectedItemBinding.ParentBinding.Path.Path);
                if (!string.IsNullOrEmpty(tagBindingValue))
                {
                    control.SetBinding(tagProperty, GetMultiBinding(tagBindingValue, senderControl.DataContext));
                }
            }
        }

        /// <summary>
        /// With three or more dot segments, the second segment is the table and the third, with
        /// every "VALUE" removed, is the column. For example, "Model.PATIENT.AGEVALUE" gives table
        /// "PATIENT" and column "AGE". Segments after the third are ignored. If the upper-cased
        /// path is a key in the user-defined mapping, and its value has exactly three segments,
        /// that value's table and column replace the first result. The result is empty when neither
        /// case applies, and null when a lookup finds no field.
        /// </summary>
        public static string GetPropertyName(string path)
        {
            string tagBindingValue = string.Empty;
            if (path.Split('.').Count() > 2)
            {
                string tableName = path.Split('.')[1];
                string columnName = path.Split('.')[2].Replace("VALUE", "");

                tagBindingValue = GetPropertyNameByTableAndColumn(tableName, columnName);
            }
            if (OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping.ContainsKey(path.ToSafeString().ToUpper()))
            {
                string tablecolumnName = OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping[path.ToSafeString().ToUpper()];
                if (tablecolumnName != null && tablecolumnName.Split('.').Count() == 3)
                {
                    tagBindingValue = GetPropertyNameByTableAndColumn(tablecolumnName.Split('.')[1].ToSafeString().ToUpper(), tablecolumnName.Split('.')[2].ToSafeString().ToUpper());
                }
            }
            return tagBindingValue;
        }

        /// <summary>
        /// The first validation field whose TableName and ColumnName match, ignoring case, supplies
        /// the Path. The result is null when none match.
        /// </summary>
        private static string GetPropertyNameByTableAndColumn(string tableName, string columnName)
        {
            var propertyName = OptiMobileContext.Current.ValidationController.ValidationFields.Values.FirstOrDefault(r => r.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase) && r.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))?.Path;
            return propertyName;
        }

        /// <summary>
        /// The walk is lazy and depth first, and each matching child comes before its own
        /// descendants. When a descendant is a UserControl, its descendants are produced again just
        /// before it, so a control can be returned more than once.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(dependencyObject, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        if (childOfChild is UserControl)
                        {
                            foreach (T child1 in FindVisualChildren<T>(childOfChild as DependencyObject))
                            {
                                yield return child1;
                            }
                        }
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// The paths are split on commas, and each one becomes a two-way binding on
        /// "ChartModel.Properties." plus that name, which updates as the property changes. For
        /// example, "Age,Weight" gives bindings to ChartModel.Properties.Age and
        /// ChartModel.Properties.Weight.
        /// </summary>
        private static MultiBinding GetMultiBinding(string paths, object source)
        {
            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Converter = new IntToStringMultiValueConverter();
            paths.Split(",".ToCharArray()).ForEach(b =>
            {
                multiBinding.Bindings.Add(new Binding("ChartModel.Properties." + b)
                {
                    Source = source,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
            });
            return multiBinding;
        }

        #endregion Methods
    }
}
