/*
 * Holds a table name, a column name and an integer key flag as plain settable properties.
 */
using System;

namespace pelsaZo.Synchronization.Api
{
    public class ColumnRow
    {
        public string TableName { get; set; }

        public string ColumnName { get; set; }
        public Int32 IsSqlKeyValue { get; set; }
    }
}
