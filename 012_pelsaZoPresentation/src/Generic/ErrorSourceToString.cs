/*
 * Maps an ErrorSourceType to display text for WPF binding. Command, NEMSIS, System, Service and
 * Region show their names. None, unnamed values, other types and null show an empty string.
 */
using System;
using pelsaZo.Application.ViewModels;
using System.Windows.Data;
using System.Globalization;

namespace pelsaZo.Presentation.Generic
{
    public class ErrorSourceToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The type check is exact, so a boxed int with a matching number fails it and
                // returns empty.
                if (value.GetType() != typeof(ErrorSourceType))
                    return string.Empty;
                switch ((ErrorSourceType)value)
                {
                    case ErrorSourceType.None:
                        return string.Empty;
                    case ErrorSourceType.Command:
                        return "Command";
                    case ErrorSourceType.NEMSIS:
                        return "NEMSIS";
                    case ErrorSourceType.System:
                        return "System";
                    case ErrorSourceType.Service:
                        return "Service";
                    case ErrorSourceType.Region:
                        return "Region";
                    // Catches numbers cast to ErrorSourceType that no case above names.
                    default:
                        return string.Empty;
                }
            }
            catch
            {
                // A null value makes GetType() throw, and the binding gets an empty string
                // instead.
                return string.Empty;
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
