using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace pelsaZo.Application.Views.ValidationRules
{

    /// <summary>
    /// Class to handle Troponin value.
    /// </summary>
    public static class TroponinValidationRule
    {
        /// <summary>
        /// Performs a Text-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="e">TextBox Event</param>
        /// <param name="maxLength">Maximum lenght of string</param>
        /// <param name="minValue">min value</param>
        /// <param name="maxValue">max value</param>
        /// <returns>Returns true if the value of the control is valid for the pasting/dropping text</returns>
        public static bool ValidateText(TextBox sender, int maxLength,
            decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            string newValue = sender.Text;
            string oldValue = sender.Text;

            // True when the text has no '<' or only one. A single '<' is read as the digit 1 for
            // the pattern check only, so "<0.01" is matched as "10.01".
            if (newValue.IndexOf("<") == newValue.LastIndexOf("<"))
            {
                newValue = newValue.Replace("<", "1");
            }

            // Up to maxLength integer digits, an optional point, then up to three decimals. The
            // range check uses the unreplaced text, and text with '<' does not parse, so it is
            // compared as 0.
            return (Regex.IsMatch(newValue.ToString(), 
                @"^(\d{1," + maxLength + @"})(\.\d{0,3})?$")
                && IsWithinRange(oldValue, minValue, maxValue));

        }

        /// <summary>
        /// Performs a Key-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="value">Preview key</param>
        /// <param name="maxLength">Maximum lenght of string</param>
        /// <param name="minValue">min value</param>
        /// <param name="maxValue">max value</param>
        /// <returns>Returns true if the value of the control is valid for the current key pressed, returns false if value is not valid. KeyDown events should be halted if value is false.</returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength, 
            decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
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

            string newValue = sbNewText.ToString();
            string oldValue = sbNewText.ToString();
            string[] valueArr = oldValue.Split('.');

            // Typing a point while the integer part still has room sets a limited box's MaxLength
            // to the given maxLength plus 3 so that decimals fit.
            if (value.ToString() == "." && valueArr[0].Length <= maxLength - 1 && sender.MaxLength > 0)
            {
                sender.MaxLength = maxLength + 3;
            }

            if (newValue.IndexOf("<") == newValue.LastIndexOf("<"))
            {
                newValue = newValue.Replace("<", "1");
            }

            // Without a point, the whole text may be up to maxLength long. With a point, the
            // integer part may be up to maxLength - 1. With maxLength 3, "123" and "12.5" pass and
            // "123.5" fails.
            return ((valueArr.Length == 1 ? newValue.Length <= maxLength : valueArr[0].Length <= maxLength - 1)
                && Regex.IsMatch(newValue.ToString(), @"^(\d{1," + maxLength + @"})\.?(\d{0,3})$")
                && IsWithinRange(oldValue, System.Math.Min(minValue, 0), maxValue));
        }


        /// <summary>
        /// Bounds of 0 and 0 turn the range check off. Text that does not parse is compared as 0.
        /// </summary>
        private static bool IsWithinRange(string data, decimal minValue, decimal maxValue)
        {
            decimal value;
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
