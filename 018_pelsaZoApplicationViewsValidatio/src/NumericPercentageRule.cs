using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace pelsaZo.Application.Views.ValidationRules
{
    /// <summary>
    /// Class to handle Numeric value with Percentage.
    /// </summary>
    public static class NumericPercentageRule
    {
        /// <summary>
        /// Performs a Key-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="value">Preview key</param>
        /// <param name="minValue">min value</param>
        /// <param name="maxValue">max value</param>
        /// <returns>Returns true if the value of the control is valid for the current key pressed, returns false if value is not valid. KeyDown events should be halted if value is false.</returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength, int minValue = int.MinValue, int maxValue = int.MaxValue)
        {
            // Builds the text the box would hold if the key were accepted, so the check runs on
            // the result rather than on the key alone.
            StringBuilder sbNewText = new StringBuilder();

            // With any selection, the key is checked as if it replaced the whole text, not only
            // the selected part.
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
            // maxLength counts the percent sign, so at most maxLength - 1 digits are allowed, and
            // the sign is optional while typing. With maxLength 4 the pattern is ^(\d{1,3})%?$:
            // "100%" and "12" pass, "1000" fails.
            string allowedText = @"^(\d{1," + (maxLength - 1) + "})%?$";

            return Regex.IsMatch(data, allowedText);
        }

        /// <summary>
        /// Performs a Text-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="e">TextBox Event</param>
        /// <param name="minValue">min value</param>
        /// <param name="maxValue">max value</param>
        /// <returns>Returns true if the value of the control is valid for the pasting/dropping text</returns>
        public static bool ValidateText(TextBox sender, TextChangedEventArgs e, int maxLength, int minValue = int.MinValue, int maxValue = int.MaxValue)
        {
            TextChange change = e.Changes.ElementAtOrDefault(0);

            // Any change that adds text, or starts past the first character, gets a trailing
            // percent sign. The caret is then put before the sign so further digits go in front of
            // it.
            if (sender.Text.Contains("%") == false)
            {
                if (change.AddedLength > 0 || change.Offset > 0)
                {
                    sender.Text += "%";
                    sender.CaretIndex = sender.Text.Length - 1;
                }
            }
            else if (change.AddedLength == 0 && change.RemovedLength > 0 && sender.Text.Length == 1)
            {
                // Only the percent sign is left after a deletion, so the box is cleared and the
                // field can be emptied.
                sender.Text = "";
            }

            // Unlike the key check, the percent sign is required here.
            string allowedText = @"^(\d{1," + (maxLength - 1) + "})%$";

            return Regex.IsMatch(sender.Text, allowedText);
        }

        /// <summary>
        /// Performs a Value-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <param name="minValue">Minimum Valid value</param>
        /// <param name="maxValue">Maximum Valid value</param>
        /// <returns>Returns true if the value of the control is valid, returns false if value is not valid.</returns>
        public static bool Validate(string value, int maxLength, int minValue = int.MinValue, int maxValue = int.MaxValue)
        {
            string allowedText = @"^(\d{1," + (maxLength - 1) + "})%$";

            // Empty or null counts as valid, so the field may be left blank.
            return (string.IsNullOrEmpty(value) || Regex.IsMatch(value, allowedText));
        }
    }
}
