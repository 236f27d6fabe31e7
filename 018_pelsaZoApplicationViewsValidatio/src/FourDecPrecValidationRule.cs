/*
 * Validates positive decimal input in a text box, with a range check. ValidateKey runs on each
 * keystroke against the text the box would hold. ValidateText and Validate check finished text
 * against a pattern sized from maxLength. All three call IsWithinRange, but the keystroke path
 * lowers the minimum to at most zero so partial entries pass: with min 5, typing "1" is accepted
 * by ValidateKey and refused by ValidateText.
 */
using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace pelsaZo.Application.Views.ValidationRules
{
    /// <summary>
    /// Fixed 4 decimal Precission.
    /// METHOD SUPPORTS 
    ///  Postive Values only (Nullable), Min & Max JSON range can be specified using xaml.
    ///    else default min & Max values would apply,
    /// </summary>
    public static class FourDecPrecValidationRule
    {
        /// <summary>
        /// Validate Validate four decimal precision value for the given Max Length.
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        /// 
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
                fullText.Insert(sender.CaretIndex, value.ToString());
            }

            string data = fullText.ToString();
                       
            bool isWithInRange = IsWithinRange(data, Math.Min(minValue, decimal.Zero), maxValue);
            var conditionLength = (data.Length <= maxLength);
            // This pattern ignores maxLength. It allows at most three integer digits and four
            // after the point, and it also accepts "" and "12." as partial input.
            var regex = Regex.IsMatch(data, "^(\\d{0,3})(\\.\\d{0,4})?$");
            return (conditionLength && regex) && isWithInRange;
        }

        public static bool ValidateText(TextBox sender, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            string valueSender = sender.Text;
            // For maxLength 6, this allows 1 to 5 integer digits and an optional point with up to
            // 4 digits after it, so "7." passes.
            return (Regex.IsMatch(valueSender, "^(\\d{1," + (maxLength - 1).ToString() + "})(\\.\\d{0," + (maxLength - 2).ToString() + "})?$") && IsWithinRange(valueSender, minValue, maxValue));
        }

        public static bool Validate(string value, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            // Null or empty text counts as valid.
            if (!string.IsNullOrEmpty(value))
            {
                return ((Regex.IsMatch(value, "^(\\d{1," + (maxLength - 1).ToString() + "})(\\.\\d{0," + (maxLength - 2).ToString() + "})?$") && IsWithinRange(value, minValue, maxValue)));
            }
            return true;
        }

        private static bool IsWithinRange(string data, decimal minValue, decimal maxValue)
        {
            decimal number;
            decimal.TryParse(data, out number);
            // A failed parse leaves number at 0. A minimum and maximum both of zero turn the range
            // check off.
            if (((minValue == decimal.Zero) && (maxValue == decimal.Zero)) || ((number >= minValue) && (number <= maxValue)))
            {
                return true;
            }
            return false;
        }
    }
}
