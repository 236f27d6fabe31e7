using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;

namespace pelsaZo.Application.Views.ValidationRules
{
    public static class DateValidationRule
    {
        /// <summary>
        /// Validate given date string to validate key press on the text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ValidateKey(TextBox sender, object value)
        {
            StringBuilder fullText = new StringBuilder();
            // ValidCharacter truncates the text and calls ValidateKey again, so this condition
            // runs the recursive check before the selection is removed.
            if (!string.IsNullOrEmpty(sender.SelectedText) && ValidCharacter(sender, value) == true)
            {
                // The selection is removed from the box itself, changing the text, not a copy.
                sender.Text = sender.Text.Remove(sender.SelectionStart, sender.SelectionLength);
            }

            // A slash typed after a single month digit pads the month, so "5" followed by "/"
            // becomes "05".
            if (sender.Text.Length == 1 && value.Equals("/") == true)
            {
                if (sender.Text != "0")
                {
                    sender.Text = "0" + sender.Text;
                    sender.CaretIndex = sender.Text.Length;
                }
            }
            fullText.Append(sender.Text);
            fullText.Insert(sender.CaretIndex, value.ToString());
            string data = fullText.ToString();

            // The number of slash-separated fields chooses which pattern in regExp and allowedChar
            // applies.
            string[] validFields = data.Split('/');

            if (value.Equals("/") == true)
            {
                // A slash at index 2 ends the month, which must be 1 to 12. Convert.ToInt32 throws
                // on a non-numeric field.
                if (sender.CaretIndex == 2)
                {
                    if (sender.Text.Length == 2)
                    {
                        if ((Convert.ToInt32(validFields[0]) > 0 && Convert.ToInt32(validFields[0]) < 13) == true)
                        {
                            return true;
                        }
                    }
                    else if (sender.Text[2].Equals('/') == false && (Convert.ToInt32(validFields[0]) > 0 && Convert.ToInt32(validFields[0]) < 13) == true)
                    {
                        return true;
                    }
                }
                else if (sender.CaretIndex == 5)
                {

                    if (sender.Text.Length == 5)
                    {
                        if ((Convert.ToInt32(validFields[1]) > 0 && Convert.ToInt32(validFields[1]) < 32) == true)
                        {
                            return true;
                        }
                    }
                    else if (sender.Text[5].Equals('/') == false && (Convert.ToInt32(validFields[1]) > 0 && Convert.ToInt32(validFields[1]) < 32) == true)
                    {
                        return true;
                    }
                }
            }
            else if (sender.CaretIndex == 9)
            {
                // At caret 9 the typed key completes the year. It must be a digit from 1900 up to
                // the current year.
                if (char.IsNumber(validFields[2], index: 3) == true)
                {
                    if (Convert.ToInt32(validFields[2]) < 1900 || Convert.ToInt32(validFields[2]) > DateTime.Now.Year)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            //Fill Zero if second field length is 1.
            if (value.Equals("/") == true && validFields[1] != null && validFields[1].Length == 1 && validFields[1] != "0")
            {
                sender.Text = sender.Text.Insert(3, "0") + "/";
                sender.CaretIndex = sender.Text.Length;

            }

            // allowedChar is indexed by field count and regExp by field count minus one. A fourth
            // slash gives 4 fields, so regExp has no key 3 and the lookup throws.
            return Regex.IsMatch(value.ToString(), allowedChar[validFields.Length])
                && Regex.IsMatch(data, regExp[validFields.Length - 1]);
        }

        private static bool ValidCharacter(TextBox sender, object value)
        {
            TextBox textBox = sender;
            int textIndex = sender.SelectionStart;
            // Without a slash in the selection, everything from the selection start is dropped and
            // the caret moves to the end. This changes the box text.
            if (sender.SelectedText.Contains('/') == false)
            {
                textBox.Text = sender.Text.Remove(textIndex);
                textBox.CaretIndex = textBox.Text.Length;
            }
            else
            {
                // With a slash in it, the selection is dropped and the key is checked at its start.
                textBox.Select(textIndex, 0);
            }

            // This re-enters ValidateKey on the truncated text.
            return ValidateKey(textBox, value);
        }

        /// <summary>
        /// Validate given text is valid date string with format MM/DD/YYYY.
        /// Validates Month and Date, with advanced regular expression, hence the string to be checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        public static bool ValidateText(TextBox sender, TextChangedEventArgs e)
        {
            string data = sender.Text;

            //default entered pattern is correct.
            //MM/
            //MM/DD/
            //MM/DD/YYYY
            //follow the pattern if something is miss.
            string ddRegExp = "^(\\d{2})$";
            string mmRegExp = "^(\\d{2})\\/(\\d{2})$";
            // Only the first change in the event is looked at.
            var change = e.Changes.ElementAtOrDefault<TextChange>(0);
            if (change.AddedLength > 0)
            {
                string[] datVal = sender.Text.Split('/');
                // Two digits typed complete the month. A month from 1 to 12 gets a slash appended;
                // any other month fails.
                if (Regex.IsMatch(data, ddRegExp) == true)
                {
                    //Validate month value.
                    if ((Convert.ToInt32(datVal[0]) > 0 && Convert.ToInt32(datVal[0]) < 13) == true)
                    {
                        sender.Text = datVal[0] + "/";
                        sender.CaretIndex = sender.Text.Length;
                    }
                    else
                    {
                        return false;
                    }

                    //Day val detected, validate Day.
                    if (datVal.Length == 2)
                    {
                        if ((Convert.ToInt32(datVal[1]) > 0 && Convert.ToInt32(datVal[1]) < 32) == true)
                        {
                            sender.Text = sender.Text + "/";
                            sender.CaretIndex = sender.Text.Length;
                        }
                        else
                        {
                            return false;
                        }
                    }

                }
                else if (Regex.IsMatch(data, mmRegExp) == true)
                {
                    //Day val detected, validate Day.
                    if (datVal.Length == 2)
                    {
                        if ((Convert.ToInt32(datVal[1]) > 0 && Convert.ToInt32(datVal[1]) < 32) == true)
                        {
                            sender.Text = sender.Text + "/";
                            sender.CaretIndex = sender.Text.Length;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // Any other partial text fails during typing.
                    return false;
                }

            }

            if (change.RemovedLength > 0)
            {
                // A deletion within the month clears the whole box. Deleting in the day or year
                // cuts the text back to "MM/" or "MM/DD/".
                if (sender.CaretIndex <= 2)
                {
                    sender.Text = "";
                }

                if (sender.CaretIndex >= 2 && sender.CaretIndex <= 6 && sender.Text.Length > 3)
                {
                    sender.Text = sender.Text.Remove(3);
                    sender.CaretIndex = sender.Text.Length;
                }

                if (sender.CaretIndex >= 6 && sender.Text.Length > 6)
                {
                    sender.Text = sender.Text.Remove(6);
                    sender.CaretIndex = sender.Text.Length;
                }
            }
            var fullRegExp = "^(\\d{2})\\/(\\d{2})\\/(\\d{4})$";
            // data was read before the auto-inserted slashes, so only a complete MM/DD/YYYY
            // returns true.
            return Regex.IsMatch(data.ToString(), fullRegExp);
        }

        /// <summary>
        /// Validate given date string with format MM/DD/YYYY.
        /// Advanced validation on MM and DD part, will not happen.
        /// Validated just with regular expression.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool Validate(string value)
        {
            // Null or empty passes. Only the shape is checked here, not the month or day ranges.
            return (string.IsNullOrEmpty(value) || Regex.IsMatch(value, "^(\\d{2})\\/(\\d{2})\\/(\\d{4})$"));
        }

        /// <summary>
        /// Regular Expressions to be checked for each combination.
        /// </summary>
        static Dictionary<int, string> regExp = new Dictionary<int, string>
        {
            //First Key will be 0, for each possible split.

            //MM
            {0, "^(\\d{0,2})$"},

            //MM/DD
            {1, "^(\\d{2})\\/(\\d{0,2})$"},

            //MM/DD/YYYY
            {2, "^(\\d{2})\\/(\\d{2})\\/(\\d{0,4})$"},
        };

        /// <summary>
        /// Allowed Character Collection based on index.,
        /// </summary>
        static Dictionary<int, string> allowedChar = new Dictionary<int, string>
        {
            //First Key will be 0, for each possible split.

            //digits and hyphen allowed.
            {0, "^[\\d\\-]*$"},
            {1, "^[\\d\\-]*$"},
            {2, "^[\\d\\-]*$"},
            {3, "^[\\d\\-]*$"},

            //digits only.
            {4, "^[\\d]*$"},
        };
    }
}
