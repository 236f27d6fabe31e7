using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace pelsaZo.Application.Views.ValidationRules
{
    /// <summary>
    /// Enumeration for supporting ZipCode for different regions.
    /// </summary>
    public enum ZipCodeType
    {
        None = 0,
        Usa = 1,
        Canada = 2,
        /// <summary>
        /// Accepts a US ZIP code or a Canadian postal code.
        /// </summary>
        All = 3,
        US = Usa,
    }

    /// <summary>
    /// Class to handle ZipCode value.
    /// </summary>
    public static class ZipCodeValidationRule
    {
        /// <summary>
        /// Performs a Key-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="value">Preview key</param>
        /// <param name="maxLength">Maximum lenght of string</param>
        /// <returns>Returns true if the value of the control is valid for the current key pressed, returns false if value is not valid. KeyDown events should be halted if value is false.</returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength)
        {
            // Only the length is limited while typing. The characters are checked by ValidateText.
            StringBuilder sbNewText = new StringBuilder();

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

            // With maxLength 10, "12345-6789" fits.
            return sbNewText.ToString().Length <= maxLength;
        }

        /// <summary>
        /// Performs a Value-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <param name="type">ZipCode type</param>
        /// <returns>Returns true if the value of the control is valid, returns false if value is not valid.</returns>
        public static bool ValidateText(string value, ZipCodeType type = ZipCodeType.Usa)
        {
            // Empty or null counts as valid. With no type given, the US format is used.
            return (string.IsNullOrEmpty(value)
                    || IsValidZipCode(value, type));
        }

        private static bool IsValidZipCode(string value, ZipCodeType type)
        {
            string pattern = string.Empty;
            switch (type)
            {
                case ZipCodeType.Usa:
                    // Five digits, with an optional dash and four more: "12345" or "12345-6789".
                    pattern = @"^\d{5}(\-\d{4})?$";
                    break;
                case ZipCodeType.Canada:
                    // Uppercase only, with exactly one space, as in "A1B 2C3". The first letter
                    // must come from the listed set.
                    pattern = @"^[ABCEGHJKLMNPRSTVXY]\d[A-Z] \d[A-Z]\d$";
                    break;
                case ZipCodeType.All:
                    return IsValidZipCode(value, ZipCodeType.Usa) || IsValidZipCode(value, ZipCodeType.Canada);
            }
            
            return Regex.IsMatch(value, pattern);
        }
    }
}
