using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;
using System;

namespace pelsaZo.Application.Views.ValidationRules
{
    public static class FixedColonValidationRule
    {
        /// <summary>
        /// Validate Validate Fixed Colon value for the given Max Length.
        /// 
        /// METHOD SUPPORTS 
        ///  Postive Values only (Nullable), Min & Max JSON range can be specified using xaml.
        ///    else default min & Max values would apply,
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateKey(TextBox sender, object value, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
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
            
            bool isValid = false;
            if (data.Length <= maxLength)
            {
                // The colon is optional, and at least one digit must come before it. With
                // maxLength 5, "12:30" matches.
                if (Regex.IsMatch(data, "^(\\d{1," + (maxLength - 1).ToString() + "})\\:?(\\d{0," + (maxLength - 2).ToString() + "})$"))
                {
                    // The colon is dropped before the range check, so "12:30" is compared
                    // the same as "1230".
                    isValid = IsWithinRange(data, Math.Min(minValue, decimal.Zero), maxValue);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Called on text change of Text Box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool ValidateText(TextBox sender, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            string valueSender = sender.Text;
            return (Regex.IsMatch(valueSender, "^(\\d{1," + (maxLength - 1).ToString() + "})\\:?(\\d{0," + (maxLength - 2).ToString() + "})$") && IsWithinRange(valueSender, minValue, maxValue));
        }

        /// <summary>
        /// Perform Validation.
        /// Supports nullable and compound - Min Max.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool Validate(string value, int maxLength, decimal minValue = decimal.MinValue, decimal maxValue = decimal.MaxValue)
        {
            // Null or empty passes.
            if (!string.IsNullOrEmpty(value))
            {
                return ((Regex.IsMatch(value, "^(\\d{1," + (maxLength - 1).ToString() + "})\\:?(\\d{0," + (maxLength - 2).ToString() + "})$") && IsWithinRange(value, minValue, maxValue)));
            }
            return true;
        }

        private static bool IsWithinRange(string data, decimal minValue, decimal maxValue)
        {
            decimal number;
            decimal.TryParse(data.Replace(":", string.Empty), out number);
            // A min and max of both 0 turn off the range check.
            if (((minValue == decimal.Zero) && (maxValue == decimal.Zero)) || ((number >= minValue) && (number <= maxValue)))
            {
                return true;
            }
            return false;
        }
    }
}
