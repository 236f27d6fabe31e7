using System;
using System.Data.SQLite;

namespace pelsaZo.Framework.Data.Sqlite
{
    /// <summary>
    /// CHARINDEX(find, search) as the chart-list queries use it: the 1-based position of find in
    /// search, 0 when it is absent, NULL when either argument is NULL.
    /// </summary>
    [SQLiteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class CharIndexFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[0] is DBNull || args[1] == null || args[1] is DBNull)
            {
                return DBNull.Value;
            }
            return (long)(Convert.ToString(args[1]).IndexOf(Convert.ToString(args[0]), StringComparison.OrdinalIgnoreCase) + 1);
        }
    }
}
