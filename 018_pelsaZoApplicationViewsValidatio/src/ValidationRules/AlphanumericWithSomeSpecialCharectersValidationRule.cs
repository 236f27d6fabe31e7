using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace ValidationRules
{
    public static class AlphanumericWithSomeSpecialCharectersValidationRule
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
            // A selection makes the candidate just the typed value, so the existing text is not
            // part of the check while typing over it.
            if (!string.IsNullOrEmpty(sender.SelectedText))
            {
                fullText.Clear();
                fullText.Append(value);
            }
            else
            {
                fullText.Append(sender.Text);
                // With no selection the value is inserted at the caret, giving the text as it
                // would be after the keystroke.
                fullText.Insert(sender.CaretIndex, value.ToString());
            }

            string data = fullText.ToString();
            return data.Length <= maxLength
                && Regex.IsMatch(data, GetExpression(maxLength));
        }

        /// <summary>
        /// Called on text change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateText(TextBox sender, int maxLength)
        {
            // An empty box fails here because the pattern requires at least one character;
            // Validate accepts null or empty.
            return Regex.IsMatch(sender.Text, GetExpression(maxLength));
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
            return string.IsNullOrEmpty(value) || Regex.IsMatch(value, GetExpression(maxLength));
        }

        /// <summary>
        /// Return the given Expression.
        /// </summary>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        private static string GetExpression(int maxLength)
        {
            // The doubled braces produce literal { and } inside the character class. The trailing
            // hyphen is literal because it is last in the class. Space is not in this set.
            return string.Format("^([0-9a-zA-Z\\.@_'!#$%^+&/{{}}=~\\|-]{{1,{0}}})$", maxLength);
        }
    }
}
