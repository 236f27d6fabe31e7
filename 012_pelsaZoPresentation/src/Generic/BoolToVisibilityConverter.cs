using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace pelsaZo.Presentation.Generic
{
    /// <summary>
    /// Shows an element for true. For false (or no value) it is hidden, or collapsed when the
    /// converter parameter is 1, so that it leaves no room in the layout.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return Visibility.Visible;
            }

            return Equals(parameter, 1) || Equals(parameter, "1") ? Visibility.Collapsed : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }
}
