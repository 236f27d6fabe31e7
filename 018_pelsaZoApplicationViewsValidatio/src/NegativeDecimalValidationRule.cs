using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace pelsaZo.Application.Views.ValidationRules
{
    /// <summary>
    /// Static class.
    /// Suppors key press based decimal validations.
    /// </summary>
    public static class NegativeDecimalValidationRule
    {
        /// <summary>
        /// Validate Validate Fixed Decimal for the given Max Length.
        /// METHOD SUPPORTS 
        ///  Postive and -Ve Values both (Nullable), Min & Max JSON range can be specified using xaml.
        ///    else default min & Max values would apply,
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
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
                // A caret past the end adds a decimal point before the typed value. A "." typed
                // there is rejected.
                if (sender.CaretIndex > sender.Text.Length)
                {
                    if (value.ToString().Equals("."))
                    {
                        return false;
                    }
                    fullText.Append("." + value.ToString());
                }
                else
                {
                    fullText.Insert(sender.CaretIndex, value.ToString());
                }
            }

            string data = fullText.ToString();
            string[] validFields = data.Split('.');
            // Typing the point sets a limited box's MaxLength to the given maxLength plus 4.
            if (value.ToString() == "." && validFields.Length == 2 && sender.MaxLength > 0)
            {
                //fixing input max length for key board based on first value
                sender.MaxLength = maxLength + 4;
                maxLength = sender.MaxLength;
            }

            // A leading minus sign does not count toward the length limit.
            int isAdditionalChar = ((data.StartsWith("-") == true) ? 1 : 0);
            if (((validFields.Length == 1) ? data.Length <= (maxLength + isAdditionalChar) : validFields[0].Length <= (maxLength - 1 + isAdditionalChar)))
            {
                // The decimal part is always limited to 3 digits. A lone "-" is allowed in an
                // empty box.
                if (((value.ToString().Equals("-") && data.Length == 1) ? Regex.IsMatch(data, "^\\-?(\\d{0," + maxLength.ToString() + "})\\.?(\\d{0,3})$") : Regex.IsMatch(data, "^\\-?(\\d{1," + maxLength.ToString() + "})\\.?(\\d{0,3})$")))
                {
                    return IsWithinRange(data, Math.Min(minValue, decimal.Zero), maxValue);
                }
            }
            return false;
        }

        public static bool ValidateText(TextBox sender, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            string valueSender = sender.Text;
            // At least one integer digit is required, and at most 3 decimal digits.
            return (Regex.IsMatch(valueSender.ToString(), "^\\-?(\\d{1," + maxLength.ToString() + "})(\\.\\d{0,3})?$") && IsWithinRange(valueSender, minValue, maxValue));
        }

        public static bool Validate(string value, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            // Null or empty passes.
            return (string.IsNullOrEmpty(value) || (Regex.IsMatch(value, "^\\-?(\\d{1," + maxLength.ToString() + "})(\\.\\d{0,3})?$") && IsWithinRange(value, minValue, maxValue)));
        }

        private static bool IsWithinRange(string data, decimal minValue, decimal maxValue)
        {
            decimal number;
            // The parse result is ignored. Unparsable text such as "-" counts as 0.
            decimal.TryParse(data, out number);
            if (((minValue == decimal.Zero) && (maxValue == decimal.Zero)) || ((number >= minValue) && (number <= maxValue)))
            {
                return true;
            }
            return false;
        }
    }
}
