using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SQLite;
using Dapper;

namespace pelsaZo.Synchronization.Api.Sqlite
{
    public class SqliteColumn
    {
        public int cid { get; set; }

        public string name { get; set; }

        public string type { get; set; }

        public bool notnull { get; set; }

        public string dflt_value { get; set; }

        public bool pk { get; set; }
    }

    public class SqliteTable
    {
        public string TableName { get; set; }

        public bool HasPK { get; set; }
        
        public SqliteColumn PrimaryKey { get; set; }

        public List<SqliteColumn> Columns { get; set; }

        public static SqliteTable GetTable(IDbConnection connection, string tableName)
        {
            // The table name is bound as a parameter of the table-valued function, not spliced
            // into the SQL text.
            IEnumerable<SqliteColumn> allColumns = 
                connection.Query<SqliteColumn>("select * from pragma_table_info(@tableName)", new { tableName });

            // Only the first key column is kept, so the others of a composite key appear only in
            // Columns. An unknown table returns no rows, which gives HasPK false and an empty
            // Columns.
            var primaryKeyColumn = allColumns.FirstOrDefault(pk => pk.pk);

            return new SqliteTable()
            {
                TableName = tableName,
                HasPK = primaryKeyColumn != null,                 
                PrimaryKey = primaryKeyColumn,
                Columns = allColumns.ToList()
            };


        }
    }
}
