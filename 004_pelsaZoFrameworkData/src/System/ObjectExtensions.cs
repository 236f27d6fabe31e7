using System.Globalization;

namespace System
{
    /// <summary>
    /// Null-safe conversions of loosely typed values (DataRow cells, reader values, settings).
    /// Null and DBNull count as "no value".
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Null or DBNull gives an empty string, anything else its ToString().
        /// </summary>
        public static string ToSafeString(this object value)
        {
            if (value == null || value is DBNull)
                return string.Empty;
            return value.ToString();
        }

        /// <summary>
        /// Converts to T (or the type under T?). Null, DBNull, an empty string or a value that does
        /// not convert gives default(T).
        /// </summary>
        public static T SafeConvert<T>(this object value)
        {
            if (value == null || value is DBNull)
                return default(T);
            if (value is T)
                return (T)value;

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (type == typeof(string))
                    return (T)(object)value.ToString();
                if (value is string && string.IsNullOrWhiteSpace((string)value))
                    return default(T);
                if (type.IsEnum)
                    return (T)(value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value));
                if (type == typeof(bool) && value is string && decimal.TryParse((string)value, out var number))
                    return (T)(object)(number != 0);
                return (T)Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static decimal GetDecimal(this object value)
        {
            return value.SafeConvert<decimal>();
        }

        public static int GetInt(this object value)
        {
            return value.SafeConvert<int>();
        }

        public static long GetLong(this object value)
        {
            return value.SafeConvert<long>();
        }

        public static double GetDouble(this object value)
        {
            return value.SafeConvert<double>();
        }

        /// <summary>
        /// Null when the value is missing or is not a number.
        /// </summary>
        public static decimal? GetNullableDecimal(this object value)
        {
            return value.SafeConvert<decimal?>();
        }

        /// <summary>
        /// Null when the value is missing or is not a date.
        /// </summary>
        public static DateTime? GetSafeDateTime(this object value)
        {
            return value.SafeConvert<DateTime?>();
        }

        /// <summary>
        /// True when both values are missing, or both hold the same value: numbers are compared by
        /// value whatever their type (5, 5L, 5.0m and "5" match), other values by their text,
        /// ignoring case.
        /// </summary>
        public static bool Compare(this object value, object other)
        {
            var left = value.ToSafeString();
            var right = other.ToSafeString();
            if (left.Length == 0 || right.Length == 0)
                return left.Length == right.Length;
            if (value.Equals(other))
                return true;
            if (decimal.TryParse(left, NumberStyles.Any, CultureInfo.CurrentCulture, out var l)
                && decimal.TryParse(right, NumberStyles.Any, CultureInfo.CurrentCulture, out var r))
                return l == r;
            return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A zip code as five characters: a shorter number is padded with leading zeros ("2134"
        /// gives "02134"), a longer zip (zip+4) is cut to its first five. Missing gives "".
        /// </summary>
        public static string ToFiveCharZip(this object value)
        {
            var zip = value.ToSafeString().Trim();
            if (zip.Length == 0)
                return zip;
            if (decimal.TryParse(zip, NumberStyles.Number, CultureInfo.InvariantCulture, out var number))
                zip = decimal.Truncate(number).ToString(CultureInfo.InvariantCulture);
            return zip.Length < 5 ? zip.PadLeft(5, '0') : zip.Substring(0, 5);
        }
    }
}
