using System.Windows.Controls;
using System.Text;
using System.Text.RegularExpressions;

namespace pelsaZo.Application.Views.ValidationRules
{
    public static class EmailValidationRule
    {
        /// <summary>
        /// Validate Validate Email based on WAMP Server Email Validation Logic.
        /// WAMP Email validation : ^[_a-z0-9-]+(\.[_a-z0-9-]+)*@[a-z0-9-]+(\.[a-z0-9-]+)*(\.[a-z]{2,4})$
        /// C# Email Validation : ^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        /// <remarks>USE this rule to any binding, if xaml does not work properly</remarks>
        public static bool ValidateKey( TextBox  sender, object value, int maxLength)
        {
            StringBuilder fullText = new StringBuilder();
            // With a selection, only the typed value is checked. Otherwise the value is inserted
            // at the caret.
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
            // On each keystroke only the length and the characters an address may contain are
            // checked, so a partial entry such as "a" passes; the full pattern is in ValidateText.
            return data.Length <= maxLength
                && Regex.IsMatch(data, @"^[\w\-\.@\[\]]*$");
        }
        /// <summary>
        /// Validate Validate Email based on WAMP Server Email Validation Logic.
        /// WAMP Email validation : ^[_a-z0-9-]+(\.[_a-z0-9-]+)*@[a-z0-9-]+(\.[a-z0-9-]+)*(\.[a-z]{2,4})$
        /// C# Email Validation : ^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$
        /// </summary>
        /// <param name="senderText"></param>
        /// <returns></returns>
        public static bool ValidateText(string senderText)
        {
            // Null or empty passes. There is no length limit, because no maxLength is taken.
            return (string.IsNullOrEmpty(senderText) || Regex.IsMatch(senderText, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$")) ;
        }

        /// <summary>
        /// Validate Validate Email based on WAMP Server Email Validation Logic.
        /// WAMP Email validation : ^[_a-z0-9-]+(\.[_a-z0-9-]+)*@[a-z0-9-]+(\.[a-z0-9-]+)*(\.[a-z]{2,4})$
        /// C# Email Validation : ^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$
        /// </summary>
        /// <param name="value"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static bool Validate(string value, int maxLength)
        {
            // maxLength is taken but not used by the check. Only the pattern, or an empty value,
            // decides the result.
            return (string.IsNullOrEmpty(value) || Regex.IsMatch(value, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$")) ;
        }
    }
}
