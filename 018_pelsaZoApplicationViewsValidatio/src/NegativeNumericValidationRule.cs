using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace pelsaZo.Application.Views.ValidationRules
{
    public static class NegativeNumericValidationRule
    {
        /// <summary>
        /// Validate Validate Only Numeric Values including negative values for the given Max Length
        /// METHOD SUPPORTS 
        ///  Postive and -Ve Values both (Nullable), 
        ///    Min & Max JSON range can be specified using xaml.
        ///    else default min & Max values would apply,
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength, long minValue, long maxValue)
        {
            StringBuilder fullText = new StringBuilder();
            // With a selection, only the typed value is checked.
            if (!string.IsNullOrEmpty(sender.SelectedText))
            {
                fullText.Clear();
                fullText.Append(value);
            }
            else
            {
                fullText.Append(sender.Text);
                fullText.Insert(sender.CaretIndex, value.ToString());
            }

            string data = fullText.ToString();
            
            // There is no separate length check here. The minus sign is not counted, so with
            // maxLength 3, "-123" passes. A lone "-" also passes, because it parses as 0.
            return (Regex.IsMatch(data, "^\\-?(\\d{0," + maxLength.ToString() + "})$") && IsWithinRange(data, Math.Min(minValue, 0), maxValue));
        }
        public static bool ValidateText(TextBox sender, TextChangedEventArgs e, int maxLength, long minValue, long maxValue)
        {
            var valueSender = sender.Text.ToString();            
            // e is not used. At least one digit is required, so an empty box or a lone "-" fails.
            return (Regex.IsMatch(valueSender, "^\\-?(\\d{1," + maxLength.ToString() + "})$") && IsWithinRange(valueSender, minValue, maxValue));
        }

        /// <summary>
        /// Perform Validation.
        /// Supports nullable and compound - Min Max.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool Validate(string value, int maxLength, long minValue, long maxValue)
        {
            // Null or empty passes.
            return (string.IsNullOrEmpty(value) || (Regex.IsMatch(value, "^\\-?(\\d{1," + maxLength.ToString() + "})$") && IsWithinRange(value, minValue, maxValue)));
        }

        private static bool IsWithinRange(string data, long minValue, long maxValue)
        {
            long number;
            // long.TryParse fails on overflow, leaving 0, so very long digit strings are compared
            // as 0.
            long.TryParse(data, out number);
            // A min and max of both 0 mean no range limit.
            if ((minValue == 0 && maxValue == 0) || (number >= minValue && number <= maxValue))
            {
                return true;
            }
            return false;
        }
    }
}
