using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace ValidationRules
{
    public static class AlphanumericWithAtAndUnderscoreValidationRule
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
            // When text is selected, the candidate is only the typed value, not the text with the
            // selection replaced, so typing over a selection is checked as if the box held just
            // that input.
            if (!string.IsNullOrEmpty(sender.SelectedText))
            {
                fullText.Clear();
                fullText.Append(value);
            }
            else
            {
                // With no selection the typed value is inserted at the caret, giving the text as
                // it would read after the keystroke.
                fullText.Append(sender.Text);
                fullText.Insert(sender.CaretIndex, value.ToString());
            }

            string data = fullText.ToString();
            // The length check runs before the pattern, so an over-long candidate fails without
            // running the regex. The pattern needs at least one character.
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
            // The pattern's {1,n} quantifier means an empty box fails here, unlike Validate, which
            // accepts null or empty.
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
            // The doubled braces are literal braces in string.Format. With maxLength 20 this gives
            // ^([0-9a-zA-Z\.@_ ]{1,20})$, allowing letters, digits, dot, at sign, underscore and
            // space.
            return string.Format("^([0-9a-zA-Z\\.@_ ]{{1,{0}}})$", maxLength);
        }
    }
}
