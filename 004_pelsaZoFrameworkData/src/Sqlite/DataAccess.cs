using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;

namespace pelsaZo.Framework.Data.Sqlite
{
    public static class DataAccess
    {
        /// <summary>
        /// Table names, as GetTableName returns them, with an ExecuteNonQuery in progress; read and
        /// changed only while lockObject is held.
        /// </summary>
        private static List<string> tables = new List<string>();
        /// <summary>
        /// Static monitor, so at most one ExecuteNonQuery runs at a time across all threads and
        /// connections.
        /// </summary>
        private static object lockObject = new object();

        public static int ExecuteNonQuery(DbConnection connection, string commandText,
                                          params DbParameter[] parameters)
        {
            int rowsEffected = 0;

            lock (lockObject)
            {
                String tableName = "";

                try
                {
                    // The table name is the upper-cased third or second whitespace-separated word
                    // of the text, or empty when the text has fewer words.
                    tableName = GetTableName(commandText);

                    while (tables.Exists(s => s.Equals(tableName)))
                    {
                        System.Threading.Thread.Sleep(10);
                    }

                    // Added before the command runs and removed in finally, so a failed command
                    // does not leave its name in the list.
                    tables.Add(tableName);

                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.Connection = connection;

                        parameters.ForEach(p => command.Parameters.Add(p));

                        rowsEffected = command.ExecuteNonQuery();
                    }
                }
                catch (AccessViolationException)
                {
                }
                finally
                {
                    if (tables != null && tables.Contains(tableName))
                    {
                        tables.Remove(tableName);
                    }
                }
            }

            return rowsEffected;
        }

        public static T ExecuteScalar<T>(DbConnection connection, string commandText, params DbParameter[] parameters)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                command.Connection = connection;

                parameters.ForEach(p => command.Parameters.Add(p));

                var result = command.ExecuteScalar();
                try
                {
                    // A failed conversion, such as an unboxing mismatch or an overflow, is
                    // rethrown as InvalidCastException carrying only the original message; errors
                    // from ExecuteScalar itself propagate unchanged.
                    return GetValue<T>(result);
                }
                catch (Exception ex)
                {
                    throw new InvalidCastException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Unboxing needs the exact boxed type, so a boxed int cannot be cast straight to long;
        /// each branch first converts to the type T unboxes. Example: T = long and data = boxed 5
        /// (int) becomes boxed 5L, and the final cast succeeds. Values matching no branch are cast
        /// as they are.
        /// </summary>
        public static T GetValue<T>(object data)
        {
            if (typeof(T) == typeof(long) && data is int)
            {
                data = Convert.ToInt64(data);
            }
            else if (typeof(T) == typeof(int) && data is long)
            {
                data = Convert.ToInt32(data);
            }
            else if (typeof(T) == typeof(long?) && data is int)
            {
                data = Convert.ToInt64(data);
            }
            else if (typeof(T) == typeof(int?) && data is long)
            {
                data = Convert.ToInt32(data);
            }
            else if (typeof(T) == typeof(int?) && data is int)
            {
                data = Convert.ToInt32(data);
            }
            else if (typeof(T) == typeof(decimal) && data is long)
            {
                data = Convert.ToDecimal(data);
            }
            else if (typeof(T) == typeof(decimal?) && data is long)
            {
                data = Convert.ToDecimal(data);
            }
            else if (data == null || data is DBNull)
            {
                // Null or DBNull becomes default(T): 0 for int, null for int? or a reference type.
                data = default(T);
            }
            return (T)data;
        }

        /// <summary>
        /// The command is disposed on return; the reader goes to the caller, who must close it.
        /// </summary>
        public static IDataReader ExecuteReader(DbConnection connection, string commandText, params DbParameter[] parameters)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                command.Connection = connection;

                parameters.ForEach(p => command.Parameters.Add(p));

                return command.ExecuteReader();
            }
        }

        public static DataTable ExecuteDataTable(DbConnection connection, string commandText, params DbParameter[] parameters)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                command.Connection = connection;

                parameters.ForEach(p => command.Parameters.Add(p));

                var adapter = DbProviderFactories.GetFactory(connection).CreateDataAdapter();
                adapter.SelectCommand = command;

                var table = new DataTable();
                adapter.Fill(table);

                return table;
            }
        }

        /// <summary>
        /// Keywords are matched anywhere in the upper-cased text, not only at its start. Example:
        /// "UPDATE items SET a = 1" gives word 1, ITEMS; "DELETE FROM items" gives word 2, ITEMS.
        /// </summary>
        private static string GetTableName(string commandText)
        {
            var tableName = string.Empty;

            if (commandText.ToUpper().Contains("INSERT"))
            {
                // For "INSERT INTO T ...", word 2 is T. Words are separated by any whitespace.
                tableName = GetWord(commandText, 2);
            }
            else if (commandText.ToUpper().Contains("UPDATE"))
            {
                tableName = GetWord(commandText, 1);
            }
            else
            {
                tableName = GetWord(commandText, 2);
            }

            return tableName;

        }

        private static string GetWord(string text, int index)
        {
            var words = text.ToUpper().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return index < words.Length ? words[index] : string.Empty;
        }

        public static string GetColumnDetailsQuery(string commandText)
        {
            var tableName = GetTableName(commandText).Split('(')[0];
            return $"PRAGMA table_info({tableName});";
        }

    }
}
