using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace pelsaZo.Application.Views.ValidationRules
{
    /// <summary>
    /// Class to handle Numeric value.
    /// </summary>
    public static class NumericValidationRule
    {
        /// <summary>
        /// Performs a Key-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="value">Preview key</param>
        /// <param name="minValue">min value</param>
        /// <param name="maxValue">max value</param>
        /// <returns>Returns true if the value of the control is valid for the current key pressed, returns false if value is not valid. KeyDown events should be halted if value is false.</returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength, long minValue = long.MinValue, long maxValue = long.MaxValue)
        {

            // Digits only, from 1 to maxLength of them, with no sign or decimal point. With
            // maxLength 3, "999" passes and "1000" fails.
            string pattern = @"^(\d{1," + maxLength + "})$"; 
            StringBuilder sbNewText = new StringBuilder();

            // With any selection, the key is checked as if it replaced the whole text.
            if (!string.IsNullOrEmpty(sender.SelectedText))
            {
                sbNewText.Clear();
                sbNewText.Append(value);
            }
            else
            {
                sbNewText.Append(sender.Text);
                sbNewText.Insert(sender.CaretIndex, value.ToString());
            }

            string data = sbNewText.ToString();

            // The range is checked on the text that would result, not on the key alone.
            return (Regex.IsMatch(data, pattern) && IsWithinRange(data, System.Math.Min(minValue, 0), maxValue));
        }

        /// <summary>
        /// Performs a Text-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="e">TextBox Event</param>
        /// <param name="minValue">min value</param>
        /// <param name="maxValue">max value</param>
        /// <returns>Returns true if the value of the control is valid for the pasting/dropping text</returns>
        public static bool ValidateText(TextBox sender, int maxLength, long minValue = long.MinValue, long maxValue = long.MaxValue)
        {
            string pattern = @"^(\d{1," + maxLength + "})$";
            string data = sender.Text.ToString();

            // Runs on the whole text after a paste or drop.
            if(Regex.IsMatch(data, pattern))
            {
                return IsWithinRange(data, minValue, maxValue);
            }
            return false;

        }

        /// <summary>
        /// Performs a Value-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <param name="minValue">Minimum Valid value</param>
        /// <param name="maxValue">Maximum Valid value</param>
        /// <returns>Returns true if the value of the control is valid, returns false if value is not valid.</returns>
        public static bool Validate(string value, int maxLength, long minValue = long.MinValue, long maxValue = long.MaxValue)
        {
            string pattern = @"^(\d{1," + maxLength + "})$"; 

            // Empty or null counts as valid, so the field may be left blank.
            return string.IsNullOrEmpty(value) || (Regex.IsMatch(value, pattern) &&
                IsWithinRange(value, minValue, maxValue) == true);
        }

        /// <summary>
        /// Compares the parsed value with the inclusive bounds minValue..maxValue.
        /// </summary>
        private static bool IsWithinRange(string data, long minValue, long maxValue)
        {
            long value;
            // Text that does not parse, such as more digits than a long can hold, leaves value at
            // 0 and is compared as 0.
            long.TryParse(data, out value);

            // Bounds of 0 and 0 turn the range check off.
            if (minValue == 0 && maxValue == 0)
            {
                return true;
            }

            if (value < minValue || value > maxValue)
            {
                return false;
            }

            return true;
        }
    }
}
