using Dapper;
using pelsaZo.Synchronization.Api.Sqlite;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Timers;

namespace pelsaZo.Synchronization.Api
{
    public class PersistDataRepository : IPersistDataRepository
    {
        public static readonly ILog _log = LogManager.GetLogger("ApplicationLogger");
        private readonly SQLiteConnection _connection;
        private SQLiteDataAdapter _dataAdapter;
        /// <summary>
        /// Server dates are read as this zone. The system must know this zone id, or construction
        /// throws.
        /// </summary>
        private TimeZoneInfo _serverTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
        public DataTable DataTable;
        public List<string> _ignoreLocalTimeConversion = new List<string>()
        {
            "TB_NEMSIS3_META.MININCLUSIVE",
            "TB_NEMSIS3_META.MININCLUSIVE"
        };

        /// <summary>
        /// Some fields from cloud were renamed in the SQL database by mapping a new column that is described as [DEFAULT NAME]
        /// Some tables contain a key that is mapped to a column on another table that is different than the original column anme that is found in the SQLite database.
        /// For example: tbFips.ZIP_CODE is actually stored as ZIPCODE on the cloud. local sqlite database uses 'ZIP_CODE'
        /// </summary>
        public Dictionary<string, string> _rowColumnOverrides = new Dictionary<string, string>()
        {
            {"TB_FIPS.ZIP_CODE", "ZIPCODE" }
        };

        public PersistDataRepository(IDbConnection connection)
        {
            // Passing a connection that is not a SQLiteConnection throws InvalidCastException
            // here.
            _connection = (SQLiteConnection)connection ?? throw new ArgumentNullException(nameof(connection));
        }

        public SQLiteConnection Connection
        {
            get
            {
                return _connection;
            }
        }

        public SqliteTable GetSqliteTable(string tableName)
        {
            return SqliteTable.GetTable(_connection, tableName);
        }

        /// <summary>
        /// Builds a prepared UPDATE that sets every non-key column and matches on all key columns.
        /// A table with no non-key columns returns null, so callers must check before use.
        /// </summary>
        public SQLiteCommand CreateUpdate(SqliteTable tableSchema)
        {
            var command = new SQLiteCommand(_connection);

            var columnNames = tableSchema.Columns
                 .Where(w => !w.pk)
                 .Select(s => $"[{s.name}] = @{s.name}");

            if (!columnNames.Any())
            {
                return null;
            }

            command.CommandText = $"UPDATE {tableSchema.TableName} SET {string.Join(",", columnNames)} WHERE {string.Join(" AND ", GetPrimaryKeys(tableSchema))}";

            // Key columns get parameters too, because the WHERE clause uses them.
            foreach (var column in tableSchema.Columns)
            {
                command.Parameters.AddWithValue(@"@" + column.name, null);
            }

            command.Prepare();

            return command;
        }

        public List<string> GetPrimaryKeys(SqliteTable tableSchema)
        {
            return tableSchema.Columns
                .Where(w => w.pk)
                .Select(s => $"[{s.name}] = @{s.name}")
                .ToList();
        }

        /// <summary>
        /// Builds a prepared INSERT over every column, with one parameter per column that
        /// SetParameters fills in per row.
        /// </summary>
        public SQLiteCommand CreateInsert(SqliteTable sqliteTable)
        {
            var command = new SQLiteCommand(_connection);

            var columnNames = string.Join(",", sqliteTable.Columns.Select(s => $"[{s.name}]"));

            var columnNameAggregate = string.Join(",", sqliteTable.Columns.Select(s => $"@{s.name}"));

            command.CommandText = $"INSERT INTO {sqliteTable.TableName} ({columnNames}) VALUES ({columnNameAggregate})";

            foreach (var column in sqliteTable.Columns)
            {
                command.Parameters.AddWithValue(@"@" + column.name, null);
            }

            command.Prepare();

            return command;
        }

        public virtual void SetParameters(SQLiteCommand command, SqliteTable sqliteTable, JObject row)
        {
            foreach (var column in sqliteTable.Columns)
            {
                // Columns listed here keep the server value untouched instead of being shifted to
                // local time.
                var ignoreLocalTimeConversion = _ignoreLocalTimeConversion.Contains($"{sqliteTable.TableName}.{column.name}");

                // A row field with the column's own name wins; the override map is consulted only
                // when the row lacks that name, and a column found in neither is set to NULL.
                if (row.ContainsKey(column.name))
                {
                    SetParameter(command, column.name, column.name, row, ignoreLocalTimeConversion, column.type, sqliteTable.TableName);
                    continue;
                }

                var tableKey = $"{sqliteTable.TableName}.{column.name}";
                if (_rowColumnOverrides.ContainsKey(tableKey))
                {
                    SetParameter(command, column.name, _rowColumnOverrides[tableKey], row, ignoreLocalTimeConversion, column.type, sqliteTable.TableName);
                }
                else
                {
                    command.Parameters[@"@" + column.name].Value = DBNull.Value;
                }
            }
        }

        public virtual void CorrectRowFormat(string tableName, JObject row)
        {
            // Override in classes if additional logic required
        }

        public virtual void PreSaveProcessing(string tableName, JObject row)
        {
            // Override in classes if additional logic required
        }

        /// <summary>
        /// Records the initial row count of the table. Implemented by repositories that support clean up.
        /// </summary>
        /// <param name="sqliteTable"></param>
        public virtual void SetInitialTableRecordCount(SqliteTable sqliteTable)
        {
            // Implemented in subclasses
        }

        /// <summary>
        /// Remove Rows from SQLite that do not have a matching PK in the provided rows.
        /// </summary>
        /// <param name="allRows"></param>
        /// <param name="sqliteTable"></param>
        public virtual void TryCleanUp(List<JObject> allRows, SqliteTable sqliteTable)
        {
            // Implemented in subclasses.
        }

        public void SetParameter(
            SQLiteCommand command,
            string parameterColumnName,
            string rowColumnName,
            JObject row,
            bool ignoreLocalTimeConversion,
            string columnType,
            string tableName)
        {
            object value = null;

            // The type check runs before the null check, so a column missing from the row fails
            // here; a JSON null arrives as a Null token and is handled in the next branch.
            if (row[rowColumnName].Type == JTokenType.Date)
            {
                if (row[rowColumnName] == null)
                {
                    value = DBNull.Value;
                }
                else if (ignoreLocalTimeConversion)
                {
                    value = row[rowColumnName];
                }
                else
                {
                    // Dates are parsed from their string form and read as the server's zone, then
                    // shifted to the machine's local zone. For example 2021-03-01T12:00:00 Eastern
                    // becomes 09:00:00 on a Pacific machine.
                    var date = DateTime.Parse(row[rowColumnName].ToString());

                    // The six-digit fraction keeps microseconds in the stored text, so 09:00:00 is
                    // written as 2021-03-01T09:00:00.000000.
                    value = TimeZoneInfo.ConvertTime(date, _serverTimeZoneInfo, TimeZoneInfo.Local).ToString("yyyy-MM-ddTHH:mm:ss.ffffff");
                }

            }
            else if (row[rowColumnName].Type == JTokenType.Null)
            {
                value = DBNull.Value;
            }
            else
            {
                // Only BLOB columns of this table get base64 decoding into bytes; the table name
                // is compared in upper case, the column type exactly as given.
                if (tableName.ToUpper() == "TB_PRFORM_CUSTOM_PDF" && columnType == "BLOB")
                {
                    value = Convert.FromBase64String(row[rowColumnName].ToString());
                }
                else
                {
                    value = row[rowColumnName];
                }
            }

            command.Parameters[@"@" + parameterColumnName].Value = value;
        }

        /// <summary>
        /// Drops the table reference and disposes the adapter when one exists; the connection is
        /// left open for its owner.
        /// </summary>
        public void Close()
        {
            if (DataTable != null)
            {
                DataTable = null;
            }

            if (_dataAdapter == null)
            {
                return;
            }

            _dataAdapter.Dispose();
        }
    }
}
