/*
 * A labelled button whose string properties are binding paths, not values. Setting one binds the
 * inner Button's PertinentSingleSelect attached properties, or its Visibility, to that path on the
 * current DataContext. The getters return the path text that was set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using pelsaZo.Presentation.Generic;

namespace pelsaZo.Presentation.UserControls
{
    public partial class PertinentNegativeButton : UserControl
    {
        private string _modelProperty;
        private string _itemsSource;

        public string ModelProperty
        {
            get
            {
                return _modelProperty;
            }
            set
            {
                // The binding is two-way and updates on every change, so a selection stored in the
                // attached property reaches the source at once.
                Button.SetBinding(PertinentSingleSelect.ModelProperty,
                    new Binding { Path = new PropertyPath(value), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                _modelProperty = value;
            }
        }

        public string ItemsSource
        {
            get
            {
                return _itemsSource;
            }
            set
            {
                Button.SetBinding(PertinentSingleSelect.ItemsSource,
                    new Binding { Path = new PropertyPath(value), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                _itemsSource = value;
            }
        }

        /// <summary>
        /// Write-only. The bound value goes through BoolToVisibilityConverter.
        /// </summary>
        public string Visible
        {
            set
            {
                Button.SetBinding(Button.VisibilityProperty,
                    new Binding { Path = new PropertyPath(value), Converter = new BoolToVisibilityConverter(), Mode = BindingMode.Default, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            }
        }

        public string LabelText
        {
            get
            {
                return Label.Text;
            }
            set
            {
                // The label is set directly; this property does not create a binding.
                Label.Text = value;
            }
        }

        public PertinentNegativeButton()
        {
            InitializeComponent();
        }

        private static void ChangeVisibility(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var user = (PertinentNegativeButton)d;
            user.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
