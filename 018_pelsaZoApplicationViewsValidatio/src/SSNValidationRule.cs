using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace pelsaZo.Application.Views.ValidationRules
{

    /// <summary>
    /// Class to handle SSN value.
    /// </summary>
    public static class SSNValidationRule
    {

        /// <summary>
        /// Keyed by the number of dashes typed so far. Each entry accepts a partly filled last
        /// group, so "123-4" is checked with key 1.
        /// </summary>
        static Dictionary<int, string> regExp = new Dictionary<int, string>
        {
            { 0, @"^(\d{0,3})$" },
            { 1, @"^(\d{3})\-(\d{0,2})$" },
            { 2, @"^(\d{3})\-(\d{2})\-(\d{0,4})$" }
        };

        /// <summary>
        /// Keyed by the number of dash-separated parts. With four parts, meaning three dashes, only
        /// digit keys are allowed.
        /// </summary>
        static Dictionary<int, string> allowedChar = new Dictionary<int, string>
        {
            { 0, @"^[\d\-]*$" },
            { 1, @"^[\d\-]*$" },
            { 2, @"^[\d\-]*$" },
            { 3, @"^[\d\-]*$" },
            { 4, @"^[\d]*$" }
        };

        /// <summary>
        /// Performs a Key-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="value">Preview key</param>
        /// <returns>Returns true if the value of the control is valid for the current key pressed, returns false if value is not valid. KeyDown events should be halted if value is false.</returns>
        public static bool ValidateKey(TextBox sender, object value)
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
                sbNewText.Insert(sender.CaretIndex, value.ToString());
            }

            string newValue = sbNewText.ToString();

            // The number of parts is the number of dashes plus one. It picks the entries from both
            // dictionaries.
            string[] newValueArr = newValue.Split('-');

            return (Regex.IsMatch(value.ToString(), allowedChar[newValueArr.Length])) && (Regex.IsMatch(newValue, regExp[newValueArr.Length - 1])) == true;
        }

        /// <summary>
        /// Performs a Text-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="e">TextBox Event</param>
        /// <returns>Returns true if the value of the control is valid for the pasting/dropping text</returns>
        public static bool ValidateText(TextBox sender, TextChangedEventArgs e)
        {
            string text = sender.Text;
            string areaNumberPattern = @"^(\d{3})$";
            string areaAndGroupPattern = @"^(\d{3})\-(\d{2})$";

            TextChange change = e.Changes.ElementAtOrDefault(0);

            if (change.AddedLength > 0)
            {
                // After "123" or "123-45", a dash is added automatically and the caret is put
                // after it.
                if (Regex.IsMatch(text, areaNumberPattern) || Regex.IsMatch(text, areaAndGroupPattern))
                {
                    sender.Text = sender.Text + "-";
                    sender.CaretIndex = sender.Text.Length;
                }

            }

            // The result is based on the text from before the automatic dash, so any partial entry
            // returns false.
            return Regex.IsMatch(text.ToString(), @"^(\d{3})\-(\d{2})\-(\d{4})$");
        }

        /// <summary>
        /// Performs a Value-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <returns>Returns true if the value of the control is valid, returns false if value is not valid.</returns>
        public static bool Validate(string value)
        {
            // Empty or null counts as valid, so the field may be left blank.
            return string.IsNullOrEmpty(value) || Regex.IsMatch(value, @"^(\d{3})\-(\d{2})\-(\d{4})$");
        }
    }
}
