/*
 * Checks a key press for a text box: the text the box would hold must fit the maximum length, and
 * the typed value goes through IsValidChar, which allows code points up to 127, the top of the
 * 7-bit ASCII range.
 */
using System.Windows.Controls;
using System.Text;
using System;

namespace pelsaZo.Application.Views.ValidationRules
{
    public static class AsciiValidationRule
    {
        /// <summary>
        /// Validate ASCII characters for the given Max Length.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>

        public static bool ValidateKey(TextBox sender, object value, int maxLength)
        {
            StringBuilder fullText = new StringBuilder();
            // With a selection, only the typed value is measured, not the text outside the
            // selection.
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

            return (data.Length <= maxLength) && IsValidChar(value.ToString());
        }

        /// <summary>
        /// An empty value returns false, since the loop never sets the flag.
        /// </summary>
        private static bool IsValidChar(string value)
        {
            bool isValid = false;
            foreach (char s in value.ToCharArray())
            {
                isValid = Convert.ToInt32(s) <= 127;
            }
            return isValid;
        }
    }
}
