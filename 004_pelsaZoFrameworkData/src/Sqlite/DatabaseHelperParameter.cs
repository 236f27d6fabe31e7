/*
 * Pairs a parameter name with the value to bind to it; the constructor sets both and they stay
 * mutable.
 */
namespace pelsaZo.Framework.Data.Sqlite
{
    public class DatabaseHelperParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
        public DatabaseHelperParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }
    }
}
