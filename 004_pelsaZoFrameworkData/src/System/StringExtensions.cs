using System.Text.RegularExpressions;

namespace System
{
    /// <summary>
    /// Checks on text that the screens and validators use.
    /// </summary>
    public static class StringExtensions
    {
        public static bool Equal(this string value, string other, StringComparison comparisonType)
        {
            return string.Equals(value, other, comparisonType);
        }

        /// <summary>
        /// True when the whole text is a number ("12", "-3.5"); empty text is not.
        /// </summary>
        /// <summary>
        /// The string as an int, or defaultValue when it is not one.
        /// </summary>
        public static int ToInt32(this string value, int defaultValue)
        {
            int result;
            return int.TryParse(value, out result) ? result : defaultValue;
        }

        public static bool IsNumeric(this string value)
        {
            return decimal.TryParse(value, out var number);
        }

        /// <summary>
        /// The text as a T?, or null when it is empty or does not convert.
        /// </summary>
        public static T? GetValueOrNull<T>(this string value) where T : struct
        {
            return value.SafeConvert<T?>();
        }

        public static bool IsValidEmailId(this string value)
        {
            return value != null && Regex.IsMatch(value.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// True when the text holds only letters and digits (an empty text passes, null does not).
        /// </summary>
        public static bool IsAlphanumeric(this string value)
        {
            return value != null && Regex.IsMatch(value, "^[a-zA-Z0-9]*$");
        }

        /// <summary>
        /// Nine digits, written 123456789 or 123-45-6789.
        /// </summary>
        public static bool IsValidSSN(this string value)
        {
            return value != null && Regex.IsMatch(value.Trim(), @"^\d{3}-?\d{2}-?\d{4}$");
        }
    }
}
