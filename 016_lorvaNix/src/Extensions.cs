using System;
using System.Data;
using System.Text.RegularExpressions;

namespace evteZa.Windows.Common
{
    /// <summary>
    /// Reads typed values from data rows and splits camel-case names into words.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Returns the column's value as a number; a missing column, a null value or text that is no whole number gives
        /// defaultValue.
        /// </summary>
        public static int intValue(this DataRow row, string column, int defaultValue = 0)
        {
            int value;
            string text = strValue(row, column, null);
            return int.TryParse(text, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Returns the column's value as text; a missing column or a null value gives defaultValue.
        /// </summary>
        public static string strValue(this DataRow row, string column, string defaultValue = "")
        {
            if (row == null || !row.Table.Columns.Contains(column) || row.IsNull(column))
            {
                return defaultValue;
            }
            return Convert.ToString(row[column]);
        }

        /// <summary>
        /// Puts a space before each word of a camel-case name: "AlarmEnabled" gives "Alarm Enabled", "ECGAnalysis" gives
        /// "ECG Analysis".
        /// </summary>
        public static string SplitCamelCase(this string text)
        {
            return text == null ? null : Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }
    }
}
