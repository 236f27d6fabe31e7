using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;

namespace pelsaZo.Application.Views.ValidationRules
{
    /// <summary>
    /// Static class.
    /// Suppors key press based alphanumeric validations.
    /// </summary>
    public static class AlphanumericWithSpecialCharacterValidationRule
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
            // With a selection, only the typed value is checked, not the text with the selection
            // replaced.
            if (!string.IsNullOrEmpty(sender.SelectedText))
            {
                fullText.Clear();
                fullText.Append(value);
            }
            else
            {
                fullText.Append(sender.Text);
                // Without a selection, the value is inserted at the caret to form the resulting
                // text.
                fullText.Insert(sender.CaretIndex, value.ToString());
            }

            string data = fullText.ToString();
            // The backslashes are doubled twice: \\\\ in the C# string becomes \\ in the regex,
            // which is one literal backslash. \\- is a literal hyphen.
            return data.Length <= maxLength
                && Regex.IsMatch(data, "^([0-9a-zA-Z\\.!@#%$&*\\-/;:'\\\\+_ ]{1," + maxLength.ToString() + "})$");
        }

        /// <summary>
        /// Called on text change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateText(TextBox sender, int maxLength)
        {
            // An empty box fails, because the pattern needs at least one character.
            return Regex.IsMatch(sender.Text, "^([0-9a-zA-Z\\.!@#%$&*\\-/;:'\\\\+_ ]{1," + maxLength.ToString() + "})$");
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
            return (string.IsNullOrEmpty(value) || Regex.IsMatch(value, "^([0-9a-zA-Z\\.!@#%$&*\\-/;:'\\\\+_ ]{1," + maxLength.ToString() + "})$"));
        }
    }
}
