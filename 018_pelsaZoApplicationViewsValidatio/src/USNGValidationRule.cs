using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace pelsaZo.Application.Views.ValidationRules
{

    /// <summary>
    /// Class to handle USNG value.
    /// </summary>
    public static class USNGValidationRule
    {
        /// <summary>
        /// A zone of one or two digits, then three letters (band, 100k column, 100k row), then an
        /// even number of digits from 2 to 20, split equally between easting and northing. Example:
        /// "4QFJ12345678".
        /// </summary>
        private static string validaUSNGPattern = @"^[0-9]{1,2}[A-Za-z]{3}(\d{2}|\d{4}|\d{6}|\d{8}|\d{10}|\d{12}|\d{14}|\d{16}|\d{18}|\d{20})$";

        /// <summary>
        /// Performs a Key-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="value">Preview key</param>
        /// <param name="maxLength">Maximum Lenght of String</param>
        /// <returns>Returns true if the value of the control is valid for the current key pressed, returns false if value is not valid. KeyDown events should be halted if value is false.</returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength)
        {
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

            string newValue = sbNewText.ToString();

            // Only the length and the letters or digits are checked while typing. The grid
            // structure is checked by Validate.
            return ((newValue.Length <= maxLength) && (Regex.IsMatch(newValue.ToString(), @"^([0-9a-zA-Z]{1," + maxLength + "})$")));
        }

        /// <summary>
        /// Performs a Value-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <param name="message">message</param>
        /// <returns>Returns true if the value of the control is valid, returns false if value is not valid.</returns>
        public static bool Validate(string value, out string message)
        {
            message = string.Empty;

            // An empty value is valid and leaves message empty.
            return ((string.IsNullOrEmpty(value)) || (IsValidUsng(value, out message)));
        }

        private static bool IsValidUsng(string val, out string message)
        {
            // The pattern guarantees at least four leading characters, so the Substring calls
            // below stay within the string.
            if(!Regex.IsMatch(val, validaUSNGPattern))
            {
                message = "Not a valid USNG coordinate.";
                return false;
            }
            int start = 0;
            int length = 0;
            int part1start = 0; // number of charactes in part1

            // parse the Zone number
            // check for a one character or two chracter zone number
            if (Regex.IsMatch(val.Substring(1, 1), "[A-Za-z]"))
            {
                // A letter in the second position means the zone is one digit.
                part1start = 1;
            }
            else
            {
                part1start = 2;
            }

            // The pattern guarantees the zone characters are digits, so int.Parse cannot fail
            // here.
            start = 0;
            length = part1start;
            int Zone = int.Parse(val.Substring(start, length));

            // The UTM zone for the grid reference must be from 1 to 60 inclusive.
            if (Zone < 1 || Zone > 60)
            {
                message = "Number must be between 1 and 60, inclusive.";
                return false;
            }

            // IsValidGZDLetter
            start = start + length;
            length = 1;
            string LetterZone = val.Substring(start, length);
            if(!Regex.IsMatch(LetterZone, "[C-Xc-x]") || Regex.IsMatch(LetterZone, "(I|O|i|o)"))
            {
                message = "Letter must be between C and X, excluding I and O";
                return false;
            }

            // 100k Column ID
            start = start + length;
            length = 1;
            string ColumnLetter = val.Substring(start, length);
            if (!Regex.IsMatch(ColumnLetter, "[A-Za-z]") || Regex.IsMatch(ColumnLetter, "(I|O|i|o)"))
            {
                message = "Letter must be between A and Z, excluding I and O";
                return false;
            }
            // 100k Row
            start = start + length;
            length = 1;
            string RowLetter = val.Substring(start, length);
            if (!Regex.IsMatch(RowLetter, "[A-Va-v]") || Regex.IsMatch(RowLetter, "(I|O|i|o)"))
            {
                message = "Letter must be between A and V, excluding I and O";
                return false;
            }

            message = string.Empty;
            return true;
        }
    }

}
