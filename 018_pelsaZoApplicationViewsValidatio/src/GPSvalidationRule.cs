/*
 * Validates signed decimal input in a text box. ValidateKey rebuilds the text the box would hold
 * after a keystroke and limits the integer digits, not counting a leading minus. It then matches a
 * pattern and checks the range with the minimum lowered to at most zero, so partial entries pass.
 * ValidateText and Validate apply a stricter pattern and the full range; Validate also accepts
 * null or empty.
 */
using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace pelsaZo.Application.Views.ValidationRules
{
    public static class GPSValidationRule
    {
        /// <summary>
        /// Validate Validate Formatted Decimal for the given Max Length numeric (max length should be at least three characters).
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
            if (!string.IsNullOrEmpty(sender.SelectedText))
            {
                fullText.Clear();
                fullText.Append(value);
            }
            else
            {
                fullText.Append(sender.Text);
                // When the caret reports a position past the end of the text, a point is refused
                // and any other character is appended after an added point.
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

            // A leading minus adds one to the allowed length. Without a point the whole text is
            // limited; with one, only the integer part, to maxLength - 1 digits. For maxLength 3,
            // "-123" passes (4 <= 3 + 1) but "123.4" fails (3 > 2).
            int isAdditionalChar = ((data.StartsWith("-") == true) ? 1 : 0);
            if (((validFields.Length == 1) ? data.Length <= (maxLength + isAdditionalChar) : validFields[0].Length <= (maxLength - 1 + isAdditionalChar)))
            {
                // A lone "-" as the first key uses the pattern that allows no digits. Otherwise at
                // least one integer digit is needed, so ".5" is refused.
                if (((value.ToString().Equals("-") && data.Length == 1) ? Regex.IsMatch(data, "^\\-?(\\d{0," + maxLength.ToString() + "})\\.?(\\d{0," + maxLength.ToString() + "})$") : Regex.IsMatch(data, "^\\-?(\\d{1," + maxLength.ToString() + "})\\.?(\\d{0," + maxLength.ToString() + "})$")))
                {
                    return IsWithinRange(data, Math.Min(minValue, decimal.Zero), maxValue);
                }
            }
            return false;
        }
        public static bool ValidateText(TextBox sender, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            string valueSender = sender.Text;
            // Here at least one integer digit is required, so a lone "-" fails; "12." still
            // passes.
            return (Regex.IsMatch(valueSender.ToString(), "^\\-?(\\d{1," + maxLength.ToString() + "})(\\.\\d{0," + maxLength.ToString() + "})?$") && IsWithinRange(valueSender, minValue, maxValue));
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
            return (string.IsNullOrEmpty(value) || (Regex.IsMatch(value, "^\\-?(\\d{1," + maxLength.ToString() + "})(\\.\\d{0," + maxLength.ToString() + "})?$") && IsWithinRange(value, minValue, maxValue)));
        }

        private static bool IsWithinRange(string data, decimal minValue, decimal maxValue)
        {
            decimal number;
            // A failed parse, as for "-", leaves number at 0. A minimum and maximum both of zero
            // skip the range test.
            decimal.TryParse(data, out number);
            if (((minValue == decimal.Zero) && (maxValue == decimal.Zero)) || ((number >= minValue) && (number <= maxValue)))
            {
                return true;
            }
            return false;
        }
    }
}
