using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace pelsaZo.Application.Views.ValidationRules
{
    public static class AnyPositionDecimalValidationRule
    {
        /// <summary>
        /// Validate Validate Any Position Decimal for the given Max Length.
        /// METHOD SUPPORTS 
        ///  Postive Values only (Nullable), 
        ///    Min & Max JSON range can be specified using xaml.
        ///    else default min & Max values would apply,
        ///    if -ve range needed use a separate method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        /// 
        public static bool ValidateKey(TextBox sender, object value, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            StringBuilder fullText = new StringBuilder();
            // With a selection, only the typed value is checked, not the existing text.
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

            bool isValid = false;
            if (data.Length <= maxLength)
            {
                // Both digit groups may be empty here, so a lone "." or an empty candidate passes
                // while typing. With maxLength 5 each side allows 0 to 4 digits, and the length
                // check keeps the total at 5 or less.
                if (Regex.IsMatch(data, "^(\\d{0," + (maxLength - 1).ToString() + "})\\.?(\\d{0," + (maxLength - 1).ToString() + "})$"))
                {
                    isValid = IsWithinRange(data, Math.Min(minValue, decimal.Zero), maxValue);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Called on text change of Text Box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateText(TextBox sender, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            string valueSender = sender.Text;
            // The text-change pattern needs at least one integer digit, so ".5" passes while
            // typing but fails here. With maxLength 5, "1234.5" matches the pattern (4 integer
            // digits, 1 decimal digit).
            return (Regex.IsMatch(valueSender, "^(\\d{1," + (maxLength - 1).ToString() + "})\\.?(\\d{0," + (maxLength - 2).ToString() + "})$") && IsWithinRange(valueSender, minValue, maxValue));
        }

        /// <summary>
        /// Perform Validation.
        /// Supports nullable and compound - Min Max.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool Validate(string value, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return ((Regex.IsMatch(value, "^(\\d{1," + (maxLength - 1).ToString() + "})\\.?(\\d{0," + (maxLength - 2).ToString() + "})$") && IsWithinRange(value, minValue, maxValue)));
            }
            // Null or empty counts as valid.
            return true;
        }

        private static bool IsWithinRange(string data, decimal minValue, decimal maxValue)
        {
            decimal number;
            // The TryParse result is ignored, so unparsable text such as "." leaves number at 0
            // and is compared as zero.
            decimal.TryParse(data, out number);
            // A min and max of both 0 means "no range", so any number passes.
            if (((minValue == decimal.Zero) && (maxValue == decimal.Zero)) || ((number >= minValue) && (number <= maxValue)))
            {
                return true;
            }
            return false;
        }
    }
}
