using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace pelsaZo.Application.Views.ValidationRules
{

    /// <summary>
    /// Class to handle Numeric value.
    /// </summary>
    public static class VariableDecimalValidationRule
    {
        /// <summary>
        /// Performs a Key-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="value">Preview key</param>
        /// <param name="maxLength">Maximum lenght of string</param>
        /// <param name="minValue">min value</param>
        /// <param name="maxValue">max value</param>
        /// <returns>Returns true if the value of the control is valid for the current key pressed, returns false if value is not valid. KeyDown events should be halted if value is false.</returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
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
                // With the caret past the end of the text, a point is put in before the key, and a
                // '.' key is refused there.
                if (sender.CaretIndex > sender.Text.Length)
                {
                    if (value.ToString().Equals("."))
                    {
                        return false;
                    }
                    sbNewText.Append("." + value.ToString());
                }
                else
                {
                    sbNewText.Insert(sender.CaretIndex, value.ToString());
                }

            }

            string data = sbNewText.ToString();
            string[] valueArr = data.Split('.');

            // Typing a point while the integer part still has room sets a limited box's MaxLength
            // to the given maxLength plus 3 so that decimals fit.
            if (value.ToString() == "." && valueArr[0].Length <= maxLength - 1 && sender.MaxLength > 0)
            {
                sender.MaxLength = maxLength + 3;
            }

            // The control named "txtTemp" allows one decimal place, and all others allow three.
            // With maxLength 3, "98.6" passes there and "98.65" fails.
            if (sender.Name == "txtTemp")
            {
                return (valueArr.Length == 1 ? data.Length <= maxLength : valueArr[0].Length <= maxLength - 1)
                                && Regex.IsMatch(data, @"^(\d{1," + maxLength + @"})\.?(\d{0,1})$")
                                && IsWithinRange(data, System.Math.Min(minValue, 0), maxValue);
            }

            // Without a point, the whole text may be up to maxLength long. With a point, the
            // integer part may be up to maxLength - 1.
            return (valueArr.Length == 1 ? data.Length <= maxLength : valueArr[0].Length <= maxLength - 1) 
                && Regex.IsMatch(data, @"^(\d{1," + maxLength + @"})\.?(\d{0,3})$")
                && IsWithinRange(data, System.Math.Min(minValue, 0), maxValue);
        }

        /// <summary>
        /// Performs a Text-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="e">TextBox Event</param>
        /// <param name="maxLength">Maximum lenght of string</param>
        /// <param name="minValue">min value</param>
        /// <param name="maxValue">max value</param>
        /// <returns>Returns true if the value of the control is valid for the pasting/dropping text</returns>
        public static bool ValidateText(TextBox sender, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            // Pasted or dropped text is checked against the three-decimal pattern for every
            // control.
            string data = sender.Text;

            return (Regex.IsMatch(data.ToString(), @"^(\d{1," + maxLength + @"})(\.\d{0,3})?$") && IsWithinRange(data, minValue, maxValue));
        }

        /// <summary>
        /// Performs a Value-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <param name="minValue">Minimum Valid value</param>
        /// <param name="maxValue">Maximum Valid value</param>
        /// <returns>Returns true if the value of the control is valid, returns false if value is not valid.</returns>
        public static bool Validate(string value, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            return string.IsNullOrEmpty(value) || (Regex.IsMatch(value, @"^(\d{1," + maxLength + @"})(\.\d{0,3})?$") && IsWithinRange(value, minValue, maxValue));
        }

        /// <summary>
        /// Bounds of 0 and 0 turn the range check off.
        /// </summary>
        private static bool IsWithinRange(string data, decimal minValue, decimal maxValue)
        {
            decimal value;
            // Text that does not parse leaves value at 0 and is compared as 0.
            decimal.TryParse(data, out value);

            if (minValue == 0 && maxValue == 0)
            {
                return true;
            }

            if (value >= minValue && value <= maxValue)
            {
                return true;
            }

            return false;
        }
    }

}
