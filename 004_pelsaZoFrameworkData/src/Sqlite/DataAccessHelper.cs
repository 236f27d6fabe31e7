/*
 * Extension methods on IConnectionManager that take a connection or data adapter from the manager,
 * run one SQL text and return a row count, a scalar or the number of rows filled into a DataTable
 * or DataSet; the class also offers factories for SQLiteParameter objects. Each execution method
 * checks its arguments first and throws before any connection or adapter is requested. Commands
 * and adapters are created, used and disposed within one call, while the connection is never
 * closed or disposed here. Failures during execution are logged and rethrown as a general
 * Exception that names the SQL text and keeps the original as its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using pelsaZo.Framework.Data;
using log4net;

namespace pelsaZo.Framework.Data.Sqlite
{
    public static class DataAccessHelper
    {
        /// <summary>
        /// log4net logger named after this class, shared by every method that reports a failed
        /// execution.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(DataAccessHelper));

        #region BuildSqliteParameter
        /// <summary>
        /// The overloads differ only in which of IsNullable, Size and Value they set; any property
        /// not passed keeps the SQLiteParameter default.
        /// </summary>
        public static SQLiteParameter BuildSqliteParameter(string parameterName, DbType dbType)
        {
            return new SQLiteParameter(parameterName, dbType);
        }

        public static SQLiteParameter BuildSqliteParameter(string parameterName, DbType dbType, Boolean isNullable, object value)
        {
            return new SQLiteParameter(parameterName, dbType) { IsNullable = isNullable, Value = value };
        }

        public static SQLiteParameter BuildSqliteParameter(string parameterName, DbType dbType, Int32 size, Boolean isNullable, object value)
        {
            return new SQLiteParameter(parameterName, dbType) { IsNullable = isNullable, Size = size, Value = value };
        }

        public static SQLiteParameter BuildSqliteParameter(string parameterName, DbType dbType, Int32 size, Boolean isNullable)
        {
            return new SQLiteParameter(parameterName, dbType) { IsNullable = isNullable, Size = size };
        }

        public static SQLiteParameter BuildSqliteParameter(string parameterName, DbType dbType, object value)
        {
            return new SQLiteParameter(parameterName, dbType) { Value = value };
        }
        #endregion

        #region ExecuteNonQuery
        public static int ExecuteNonQuery(this IConnectionManager connectionManager, string commandText)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager", "connectionManager cannot be null");
            }
            if (string.IsNullOrWhiteSpace(commandText))
            {
                throw new ArgumentNullException("commandText", "commandText cannot be null or whitespace");
            }

            // This overload has no parameters and creates the command from the connection
            // directly, not through the manager's CreateCommand.
            var con = connectionManager.GetOpenConnection();
            try
            {
                // Only the command is disposed; the connection from GetOpenConnection is left as
                // it is after the call.
                using (DbCommand command = con.CreateCommand())
                {
                    command.CommandText = commandText;
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _log.Error("ExecuteNonQuery failed to execute " + commandText, ex);
                // The message includes the SQL text and InnerException holds the original error,
                // so callers lose the specific exception type but keep its details.
                throw new Exception("ExecuteNonQuery failed to execute " + commandText, ex);
            }
        }

        public static int ExecuteNonQuery(this IConnectionManager connectionManager, string commandText, List<DatabaseHelperParameter> parameters)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager", "connectionManager cannot be null");
            }
            if (string.IsNullOrWhiteSpace(commandText))
            {
                throw new ArgumentNullException("commandText", "commandText cannot be null or whitespace");
            }
            // An empty list is accepted and runs the text with no parameters; only null is
            // rejected.
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "parameters cannot be null");
            }

            var connection = connectionManager.GetOpenConnection();

            try
            {
                // Command creation and binding both go through the manager: its AddParameter
                // receives only each entry's name and value.
                using (DbCommand command = connectionManager.CreateCommand(connection))
                {
                    command.CommandText = commandText;

                    foreach (var param in parameters)
                    {
                        connectionManager.AddParameter(command, param.ParameterName, param.Value);
                    }

                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _log.Error("ExecuteNonQuery failed to execute " + commandText, ex);
                throw new Exception("ExecuteNonQuery failed to execute " + commandText, ex);
            }
        }
        #endregion

        #region ExecuteScalar
        public static object ExecuteScalar(this IConnectionManager connectionManager, string commandText)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager", "connectionManager cannot be null");
            }
            if (string.IsNullOrWhiteSpace(commandText))
            {
                throw new ArgumentNullException("commandText", "commandText cannot be null or whitespace");
            }

            var connection = connectionManager.GetOpenConnection();

            try
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = commandText;
                    // Returns the first column of the first row, null when there are no rows, or
                    // DBNull.Value for a SQL NULL; no type conversion happens here, unlike
                    // DataAccess.ExecuteScalar<T>.
                    return command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                _log.Error("ExecuteNonQuery failed to execute " + commandText, ex);
                throw new Exception("ExecuteScalar failed to execute " + commandText, ex);
            }
        }


        public static object ExecuteScalar(this IConnectionManager connectionManager, string commandText, List<DatabaseHelperParameter> parameters)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager", "connectionManager cannot be null");
            }
            if (string.IsNullOrWhiteSpace(commandText))
            {
                throw new ArgumentNullException("commandText", "commandText cannot be null or whitespace");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "parameters cannot be null");
            }

            var connection = connectionManager.GetOpenConnection();

            try
            {
                using (DbCommand command = connectionManager.CreateCommand(connection))
                {
                    command.CommandText = commandText;

                    foreach (var param in parameters)
                    {
                        connectionManager.AddParameter(command, param.ParameterName, param.Value);
                    }

                    return command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                _log.Error("ExecuteNonQuery failed to execute " + commandText, ex);
                throw new Exception("ExecuteScalar failed to execute " + commandText, ex);
            }

        }
        #endregion

        #region Fill
        public static int Fill(this IConnectionManager connectionManager, string commandText, DataTable table)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager", "connectionManager cannot be null");
            }
            if (string.IsNullOrWhiteSpace(commandText))
            {
                throw new ArgumentNullException("commandText", "commandText cannot be null or whitespace");
            }
            if (table == null)
            {
                throw new ArgumentNullException("table", "table cannot be null");
            }

            // Returned only after a successful Fill; any failure throws instead.
            var count = 0;

            try
            {
                // The manager builds the adapter from the SQL text and from itself. Its creation
                // sits inside the try, so an error while creating it is also logged and wrapped.
                using (DbDataAdapter adapter = connectionManager.CreateDataAdapter(commandText, connectionManager))
                {
                    // Counts the rows added or refreshed; incoming rows refresh existing ones only
                    // when the table has a primary key that they match.
                    count = adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Fill failed to execute " + commandText, ex);
                throw new Exception("Fill failed to execute " + commandText, ex);
            }

            return count;
        }

        public static int Fill(this IConnectionManager connectionManager, string commandText, DataSet dataSet)
        {
            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager", "connectionManager cannot be null");
            }
            if (string.IsNullOrWhiteSpace(commandText))
            {
                throw new ArgumentNullException("commandText", "commandText cannot be null or whitespace");
            }
            if (dataSet == null)
            {
                throw new ArgumentNullException("dataSet", "dataSet cannot be null");
            }

            var count = 0;

            // Unlike the DataTable overload, the adapter is created outside the try, so an
            // exception from CreateDataAdapter propagates without being logged or wrapped.
            using (DbDataAdapter adapter = connectionManager.CreateDataAdapter(commandText, connectionManager))
            {
                try
                {
                    // Result sets are added to the DataSet under the adapter's default names
                    // (Table, Table1 and so on) unless table mappings say otherwise.
                    count = adapter.Fill(dataSet);

                }
                catch (Exception ex)
                {
                    _log.Error("Fill failed to execute " + commandText, ex);
                    throw new Exception("Fill failed to execute " + commandText, ex);
                }
            }

            return count;
        }

        /// <summary>Adds or refreshes rows in the <see cref="DataSet"/> to match those in the data source using the <see cref="DataSet"/> and <see cref="DataTable"/> names.</summary>
        /// <param name="commandText">A <see cref="String"/> that contains SQL that retrieves records from the data source</param>
        /// <param name="dataSet">A <see cref="DataSet"/> to fill with the records</param>
        /// <param name="tableName">The name of the <see cref="DataTable"/> to use for table mapping.</param>
        /// <returns>The number of rows successfully added or refreshed in the <see cref="DataSet"/>.</returns>
        public static int Fill(this IConnectionManager connectionManager, string commandText, DataSet dataSet, string tableName)
        {

            if (connectionManager == null)
            {
                throw new ArgumentNullException("connectionManager", "connectionManager cannot be null");
            }
            if (string.IsNullOrWhiteSpace(commandText))
            {
                throw new ArgumentNullException("commandText", "commandText cannot be null or whitespace");
            }
            if (dataSet == null)
            {
                throw new ArgumentNullException("dataSet", "dataSet cannot be null");
            }
            // Whitespace-only names are rejected along with null and empty ones, all with
            // ArgumentException rather than ArgumentNullException.
            if (string.IsNullOrWhiteSpace(tableName))
            {
                throw new ArgumentException("tableName cannot be null", "tableName");
            }

            using (DbDataAdapter adapter = connectionManager.CreateDataAdapter(commandText, connectionManager))
            {
                try
                {
                    // The first result set goes into the DataTable named tableName, which Fill
                    // creates if the DataSet has no table by that name.
                    return adapter.Fill(dataSet, tableName);
                }
                catch (Exception ex)
                {
                    _log.Error("Fill failed to execute " + commandText, ex);
                    throw new Exception("Fill failed to execute " + commandText, ex);
                }
            }
        }
        #endregion
    }
}
