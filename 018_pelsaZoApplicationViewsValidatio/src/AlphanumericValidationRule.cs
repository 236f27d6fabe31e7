using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;

namespace pelsaZo.Application.Views.ValidationRules
{
    /// <summary>
    /// Static class.
    /// Suppors key press based alphanumeric validations.
    /// </summary>
    public static class AlphanumericValidationRule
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
            // With a selection, only the typed value is checked, not the full text with the
            // selection replaced.
            if (!string.IsNullOrEmpty(sender.SelectedText))
            {
                fullText.Clear();
                fullText.Append(value);
            }
            else
            {
                fullText.Append(sender.Text);
                // Without a selection, the value goes in at the caret so the check sees the
                // resulting text.
                fullText.Insert(sender.CaretIndex, value.ToString());
            }

            string data = fullText.ToString();
            // Allows digits, letters, dot and space. The explicit length check and the {1,n} bound
            // both cap the length at maxLength.
            return data.Length <= maxLength
                && Regex.IsMatch(data, "^([0-9a-zA-Z\\. ]{1," + maxLength.ToString() + "})$");
        }

        /// <summary>
        /// Called on text change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateText(TextBox sender, int maxLength)
        {
            // An empty box fails this pattern, because at least one character is required.
            return Regex.IsMatch(sender.Text, "^([0-9a-zA-Z\\. ]{1," + maxLength.ToString() + "})$");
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
            // Null or empty counts as valid, so the field is optional at this level.
            return (string.IsNullOrEmpty(value) || Regex.IsMatch(value, "^([0-9a-zA-Z\\. ]{1," + maxLength.ToString() + "})$"));
        }
    }
}
