using System.Data;

namespace System
{
    /// <summary>
    /// Typed reads of a column by position; DBNull gives default(T).
    /// </summary>
    public static class DataReaderExtensions
    {
        public static T GetValue<T>(this IDataReader reader, int index)
        {
            return reader.GetValue(index).SafeConvert<T>();
        }

        public static int? GetValueNullableInt(this IDataReader reader, int index)
        {
            return reader.GetValue(index).SafeConvert<int?>();
        }
    }
}
