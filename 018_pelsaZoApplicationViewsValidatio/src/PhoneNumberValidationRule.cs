using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace pelsaZo.Application.Views.ValidationRules
{

    /// <summary>
    /// Class to handle phone number value.
    /// </summary>
    public static class PhoneNumberValidationRule
    {

        /// <summary>
        /// Performs a Callback Key-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="value">Preview key</param>
        /// <returns>Returns true if the value of the control is valid for the current key pressed, returns false if value is not valid. KeyDown events should be halted if value is false.</returns>
        public static bool ValidateCallBackKey(TextBox sender, object value)
        {

            // Only a single digit key is accepted. This follows the ten-digit layout of callbackPattern.
            bool valid = false;

            if (Regex.IsMatch(value.ToString(), @"^[0-9]$"))
            {
                valid = true;

                StringBuilder sbNewText = new StringBuilder();

                sbNewText.Append(sender.Text);
                sbNewText.Insert(sender.CaretIndex, value.ToString());

                int currentIdx = sender.CaretIndex;
                // Caret 0 and caret 3 are where the first digit of each group of three goes. Both
                // must be 2-9, as callbackPattern requires.
                if (currentIdx == 0 || currentIdx == 3)
                {
                    if (!Regex.IsMatch(value.ToString(), @"^[2-9]$"))
                    {
                        valid = false;
                    }
                }
                return valid;
            }
            return valid;

        }

        /// <summary>
        /// Performs a Key-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="value">Preview key</param>
        /// <returns>Returns true if the value of the control is valid for the current key pressed, returns false if value is not valid. KeyDown events should be halted if value is false.</returns>
        public static bool ValidateKey(TextBox sender, object value)
        {

            bool valid = false;

            // The pattern is anchored only at the start, so only the first character of the key is
            // checked.
            if(Regex.IsMatch(value.ToString(), @"^[0-9\-()xX ]"))
            {
                valid = true;

                StringBuilder sbNewText = new StringBuilder();

                sbNewText.Append(sender.Text);
                sbNewText.Insert(sender.CaretIndex, value.ToString());

                // The caret index is taken before the key is inserted. The positions follow the
                // formatted layout "(123) 456-7890 x12": a parenthesis or digit at 0, a space or
                // digit at 5, the dash at 9 and the x at 15.
                switch (sender.CaretIndex)
                {
                    case 0:
                        if (!Regex.IsMatch(value.ToString(), @"^[0-9\(]"))
                        {
                            valid = false;
                        }
                        break;
                    case 5:
                        if (!Regex.IsMatch(value.ToString(), @"^[0-9\ ]"))
                        {
                            valid = false;
                        }
                        break;
                    case 9:
                        if (!value.Equals("-"))
                        {
                            valid = false;
                        }
                        break;
                    case 15:
                        if (!(value.Equals("x") || value.Equals("X")))
                        {
                            valid = false;
                        }
                        break;
                }

                // Past index 15 the extension is digits, so another x is refused.
                if (sender.CaretIndex > 15)
                {
                    if (value.Equals("x") || value.Equals("X"))
                    {
                        valid = false;
                    }
                }

                return valid;
            }
            return valid;
        }

        /// <summary>
        /// Performs a Callback Text-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="e">TextBox Event</param>
        /// <returns>Returns true if the value of the control is valid for the pasting/dropping text</returns>
        public static bool ValidateCallbackText(TextBox sender, TextChangedEventArgs e)
        {
            // The callback form is ten bare digits with no punctuation.
            return Regex.IsMatch(sender.Text, callbackPattern);
        }

        /// <summary>
        /// Performs a Text-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="e">TextBox Event</param>
        /// <returns>Returns true if the value of the control is valid for the pasting/dropping text</returns>
        public static bool ValidateText(TextBox sender, TextChangedEventArgs e)
        {
            // Setting Text moves the caret back to the start. The index is saved here so it can be
            // put back after a deletion.
            int idx = sender.CaretIndex;
            TextChange change = e.Changes.ElementAtOrDefault(0);

            if (change.AddedLength > 0)
            {
                // Three bare digits are wrapped as an area code: "123" becomes "(123) ". This is
                // skipped when the text already has both parentheses and a dash.
                if (sender.Text.Length == 3)
                {
                    if (sender.Text[0] != '(')
                    {
                        if (!(sender.Text.Contains('(') && sender.Text.Contains(')') && sender.Text.Contains('-')))
                        {
                            sender.Text = "(" + sender.Text + ") ";
                        }
                    }
                }

                // "(123" becomes "(123) ".
                if (sender.Text.Length == 4)
                {
                    if (sender.Text[0] == '(')
                    {
                        sender.Text = sender.Text + ") ";
                    }
                }

                // "(123)4" becomes "(123) 4".
                if (sender.Text.Length == 6)
                {
                    if (sender.Text[5] != ' ')
                    {
                        sender.Text = sender.Text.Insert(5, " ");
                    }
                }

                // "(123) 456" becomes "(123) 456-".
                if (sender.Text.Length == 9)
                {
                    sender.Text += "-";
                }

                // A fifteenth character starts the extension: "(123) 456-78901" becomes "(123)
                // 456-7890 x1".
                if (sender.Text.Length == 15)
                {
                    sender.Text = sender.Text.Insert(14, " x");

                    // If the typed character was a space, the insert leaves "(123) 456-7890 x ".
                    // Cutting at 16 drops that trailing space.
                    if (sender.Text.EndsWith(" "))
                    {
                        sender.Text = sender.Text.Remove(16);
                    }
                }

                // A caret at 0 means a Text assignment above reset it. It is moved to the end so
                // typing continues after the added punctuation.
                if (sender.CaretIndex == 0)
                {
                    int caretIdx = sender.Text.Length;
                    if (sender.Text.EndsWith(" "))
                    {
                        caretIdx++;
                    }

                    sender.CaretIndex = caretIdx;
                }

            }
            else if (change.RemovedLength > 0)
            {
                // Deletions do not reformat; only the caret is restored.
                sender.CaretIndex = idx;
            }

            string data = sender.Text;

            // The text passes if it matches any one of the four layouts: dashed or parenthesized, each with or without an extension.
            return (Regex.IsMatch(data, dashedPattern) || Regex.IsMatch(data, parenthesizedPattern) || Regex.IsMatch(data, dashedWithExtensionPattern) || Regex.IsMatch(data, parenthesizedWithExtensionPattern));
        }

        /// <summary>
        /// Performs a Value-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <returns>Returns true if the value of the control is valid, returns false if value is not valid.</returns>
        public static bool Validate(string value)
        {
            // Empty or null counts as valid, so the field may be left blank.
            return (string.IsNullOrEmpty(value) || Regex.IsMatch(value, dashedPattern) || Regex.IsMatch(value, parenthesizedPattern) || Regex.IsMatch(value, dashedWithExtensionPattern) || Regex.IsMatch(value, parenthesizedWithExtensionPattern));
        }

        /// <summary>
        /// Performs a Callback-Value-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="value">Value to validate</param>
        /// <returns>Returns true if the value of the control is valid, returns false if value is not valid.</returns>
        public static bool ValidateCallBackPhoneNumber(string value)
        {
            return (string.IsNullOrEmpty(value) || Regex.IsMatch(value, callbackPattern));
        }

        /// <summary>
        /// Performs a Value-Validation on controls that uses this validation rule.
        /// </summary>
        /// <param name="value">Value to format/validate</param>
        /// <returns>Returns formatted string of the phone number upon valid number, else returns empty string. </returns>
        public static string ReFormatPhoneNumber(string value)
        {
            // Returns an empty string when the input has fewer than ten characters left after
            // stripping.
            string phone = string.Empty;

            // Both lowercase x and uppercase X are stripped.
            string digits = value.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty).Replace("x", string.Empty).Replace("X", string.Empty);

            // Example: "123-456-7890x55" strips to "123456789055" and comes out as "(123) 456-7890
            // x55".
            if(digits.Length >= 10)
            {
                for (int i = 0; i < digits.Length; i++)
                {
                    if (i == 2)
                    {
                        phone = "(" + digits.Substring(0, 3) + ") ";
                    }
                    if(i == 5)
                    {
                        phone = phone + digits.Substring(3, 3) + "-";
                    }
                    if(i == 9)
                    {
                        phone = phone + digits.Substring(6, 4);
                    }
                    // Everything from the eleventh character on is added once, as the extension,
                    // on the last pass through the loop.
                    if(i == (digits.Length - 1) && digits.Length > 10)
                    {
                        phone = phone + " x" + digits.Substring(10);
                    }
                }
            }

            return phone;
        }

        /// <summary>
        /// Dashed form, for example "123-456-7890".
        /// </summary>
        private static string dashedPattern = @"^(\d{3})\-(\d{3})\-(\d{4})$";
        /// <summary>
        /// Area code in parentheses with an optional space, for example "(123) 456-7890".
        /// </summary>
        private static string parenthesizedPattern = @"^\((\d{3})\)([ ]?)(\d{3})\-(\d{4})$";
        /// <summary>
        /// Dashed form with an extension of exactly four digits.
        /// </summary>
        private static string dashedWithExtensionPattern = @"^(\d{3})\-(\d{3})\-(\d{4})([ ]?)([x|X])(\d{4})$";
        /// <summary>
        /// Parenthesized form with an extension of 1 to 9 digits.
        /// </summary>
        private static string parenthesizedWithExtensionPattern = @"^\((\d{3})\)([ ]?)(\d{3})\-(\d{4})([ ]?)([x|X])(\d{1,9})$";
        /// <summary>
        /// Ten digits. The first digit of the area code and the first digit of the exchange must be
        /// 2-9.
        /// </summary>
        private static string callbackPattern = @"^[2-9][0-9][0-9][2-9][0-9][0-9][0-9][0-9][0-9][0-9]$";
    }
}
