using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;

namespace pelsaZo.Application.Views.ValidationRules
{
    public static class BloodPressureValidationRule
    {
        /// <summary>
        /// Validate Validate Blood Pressure for the given Max Length.
        /// METHOD SUPPORTS Positive and 0 , Negative Not supportedd.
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
                fullText.Insert(sender.CaretIndex, value.ToString());
            }

            string data = fullText.ToString();
            // Allows only digits and the letter p in either case, up to maxLength characters.
            return data.Length <= maxLength
                && Regex.IsMatch(data, "^([0-9pP]{1," + maxLength.ToString() + "})$");
        }
        /// <summary>
        /// Called on text change of Text Box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateText(TextBox sender, int maxLength)
        {
            // An empty box fails here because at least one character is required.
            return Regex.IsMatch(sender.Text, "^([0-9pP]{1," + maxLength.ToString() + "})$");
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
            return (string.IsNullOrEmpty(value) || Regex.IsMatch(value, "^([0-9pP]{1," + maxLength.ToString() + "})$"));
        }
    }
}
