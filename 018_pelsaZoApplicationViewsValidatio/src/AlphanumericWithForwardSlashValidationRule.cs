using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;

namespace pelsaZo.Application.Views.ValidationRules
{
    public static class AlphanumericWithForwardSlashValidationRule
    {
        /// <summary>
        /// Validate Alphanumeric Letters For given max length.
        /// as we process with key press,
        ///     we additionally validate for other conditions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength)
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
                // Without a selection, the value is inserted at the caret.
                fullText.Insert(sender.CaretIndex, value.ToString());
            }

            string data = fullText.ToString();
            // Allows digits, letters, dot, forward slash and space, up to maxLength characters.
            return data.Length <= maxLength
                && Regex.IsMatch(data, "^([0-9a-zA-Z\\./ ]{1," + maxLength.ToString() + "})$");
        }

        /// <summary>
        /// Called on text change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateText(TextBox sender, int maxLength)
        {
            // An empty box fails here; Validate accepts it.
            return Regex.IsMatch(sender.Text, "^([0-9a-zA-Z\\./ ]{1," + maxLength.ToString() + "})$");
        }

        /// <summary>
        /// Perform Validation.
        /// Supports nullable.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool Validate(string value, int maxLength)
        {
            // Null or empty passes.
            return (string.IsNullOrEmpty(value) || Regex.IsMatch(value, "^([0-9a-zA-Z\\./ ]{1," + maxLength.ToString() + "})$"));
        }
    }
}
