/*
 * Deletes rows from a local database table using pending delete records kept in
 * TB_TB_CODETABLE_DELETES for that table. GetSqliteTable reads the target table's column layout.
 * CreateDelete builds a prepared DELETE keyed on its primary-key columns. SetParameters then fills
 * those key parameters from one delete record. SetParameters looks up parameters by the names
 * CreateDelete added, so it needs a command built from the same SqliteTable.
 * DeleteRowsFromCodeTableDeletes clears the delete records for a table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Routing;
using Dapper;
using pelsaZo.Synchronization.Api.Sqlite;

namespace pelsaZo.Synchronization.Api
{
        public class DeleteDataRepository : IDeleteDataRepository
        {
            private readonly IDbConnection _connection;
            public IDbConnection Connection { get { return _connection; } }

            public DeleteDataRepository(IDbConnection connection)
            {
                _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            }


            public IEnumerable<dynamic> GetRowsFromCodeTableDeletes(string tableName)
            {
                var parameters = new { tableName };
                var sql = "SELECT * FROM TB_TB_CODETABLE_DELETES WHERE TABLE_NAME = @tableName";
                return _connection.Query(sql, parameters);
                
            }

            public int DeleteRowsFromCodeTableDeletes(string tableName)
            {
                var parameters = new { tableName };
                var sql = "DELETE FROM TB_TB_CODETABLE_DELETES WHERE TABLE_NAME = @tableName";
                return _connection.Execute(sql, parameters);
                
            }

        public SqliteTable GetSqliteTable(string tableName) { 
            return pelsaZo.Synchronization.Api.Sqlite.SqliteTable.GetTable(_connection,tableName);
        }

        public IDbCommand CreateDelete(SqliteTable sqliteTable)
        {
            var command = _connection.CreateCommand();

            var columns = sqliteTable.Columns.Where(w => w.pk).Select(s => "[" + s.name + "] = @" + s.name);
            // A table without primary-key columns yields null rather than a command, so callers
            // must check for null before using the result.
            if (!columns.Any()) { return null; }

            command.CommandText = $"DELETE FROM {sqliteTable.TableName} WHERE {string.Join(" AND ", columns)} ";

            // A parameter is added for every column, not only key columns. Each starts as DBNull,
            // and SetParameters overwrites only the key ones.
            foreach (var column in sqliteTable.Columns)
            {
                var param = command.CreateParameter();
                param.ParameterName = "@" + column.name;
                param.Value = DBNull.Value;
                command.Parameters.Add(param);
            }

            command.Prepare();
            return command;
        }

        public void SetParameters(IDbCommand command, SqliteTable sqliteTable, dynamic row)
        {
            var columns = sqliteTable.Columns.Where(w => w.pk);

            // The delete record's values are looked up by column name, so each key column is
            // mapped below to the record's column that holds its value.
            var rowValues = new RouteValueDictionary(row);
            foreach (var col in columns)
            {
                string columnName = string.Empty;
                // The key is "table.column". For example, "TB_ZONES_MILEAGE.SERVICE_ID" reads
                // DEFINE_ID and "TB_ZONES_MILEAGE.ZONE_ID" reads TABLE_ID2. Any pair not listed,
                // such as the sole key of a single-key table, reads TABLE_ID.
                switch (sqliteTable.TableName + "." + col.name)
                {
                    case "TB_ZONES_MILEAGE.SERVICE_ID":
                        columnName = "DEFINE_ID";
                        break;

                    case "SERVICE_MDT_EKGIMPORT_REPORTS.REPORT_TYPE":
                    case "SERVICE_MDT_EKGIMPORT_EVENTS.EVENT_TYPE":
                    case "TB_ZONES_MILEAGE.ZONE_ID":
                    case "SEC_ROLE_USER.USER_ID":
                    case "SEC_ROLE_PRIV.PRIV_ID":
                    case "TB_PRHOSPITALS.REFREC":
                    case "TB_PREMS.REFREC":
                        columnName = "TABLE_ID2";
                        break;

                    default:
                        columnName = "TABLE_ID";
                        break;
                }
                (command.Parameters["@" + col.name] as IDbDataParameter).Value = rowValues[columnName];
            }

        }


    }
}
