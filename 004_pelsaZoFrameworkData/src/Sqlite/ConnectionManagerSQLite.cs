using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using pelsaZo.Database;
using pelsaZo.Common.Logger;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;

namespace pelsaZo.Framework.Data.Sqlite
{
    public class ConnectionManagerSQLite : IConnectionManager, IDisposable
    {
        /// <summary>
        /// Guards OpenConnection so two threads cannot both find a stale connection and each
        /// replace it.
        /// </summary>
        private readonly object _openConnectionLock = new object();
        /// <summary>
        /// The single connection shared by all callers. OpenConnection replaces it, CloseConnection
        /// sets it to null, and Dispose disposes it but leaves the field set.
        /// </summary>
        private SQLiteConnection _connection;
        private ConnectionManagerConfiguration _connectionManagerConfiguration;
        /// <summary>
        /// Cache for GetDeviceKey. Only a non-blank value is reused, so an empty result makes the
        /// next call read the registry again.
        /// </summary>
        private string _deviceKey;

        /// <summary>
        /// Registers the SQL functions the program's queries use that SQLite lacks (CHARINDEX)
        /// before the first connection is opened.
        /// </summary>
        static ConnectionManagerSQLite()
        {
            SQLiteFunction.RegisterFunction(typeof(CharIndexFunction));
        }

        public ConnectionManagerSQLite(ConnectionManagerConfiguration configuration)
        {
            _connectionManagerConfiguration = configuration;
            DatabaseFilePath = configuration.DatabaseName;
            ConnectionString = configuration.ConnectionString;
            Password = configuration.Password;
        }

        public string DatabaseFilePath { get; set; }

        public bool IsConnectionOpen
        {
            get
            {
                try
                {
                    if (IsDisposed)
                        return true;

                    if (_connection == null) return false;
                    return (_connection.State == ConnectionState.Open || _connection.State == ConnectionState.Executing) ;
                }
                catch (ObjectDisposedException)
                {
                    //If you get this exception, then the connection was NOT open
                    return false;
                }
            }
        }

        public string Password { get; private set; }

        public string ConnectionString { get; private set; }

        public void ReKeyConnection()
        {
            // Only the Closed state triggers a reopen; in any other state the rekey runs on
            // whatever _connection already holds.
            if (_connection.State == ConnectionState.Closed)
            {
                OpenConnection();
            }

            // Doubling each single quote keeps the key inside the SQL string literal, so a key a'b
            // is sent as 'a''b'.
            using (var command = new SQLiteCommand("PRAGMA Rekey='" + GetDeviceKey().Replace("'", "''") + "'", _connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds the key from two registry values. DeviceKey is Base64 text that is decrypted with
        /// DPAPI at machine scope and read as ASCII, and dbEncryption is prefixed to it with a
        /// colon. For dbEncryption "X" and decrypted text "abc" the result is "X:abc". If DeviceKey
        /// is blank or decrypts to blank text, the result is empty and OpenConnection falls back to
        /// Password.
        /// </summary>
        private string GetDeviceKey()
        {
            if (!string.IsNullOrWhiteSpace(_deviceKey))
            {
                return _deviceKey;
            }

            // Machine scope lets any account on this computer unprotect the value, provided the
            // same purpose strings are passed as when it was protected.
            var protector = new DpapiDataProtector("EvteZa", "SQLite Password", "Reasons")
            {
                Scope = DataProtectionScope.LocalMachine
            };



            var systemKey = Registry.LocalMachine;
            // Opened read-only, so no write access to the key is needed. If the key is
            // missing, softwareKey is null and the next line throws.
            var softwareKey = systemKey.OpenSubKey(@"SOFTWARE\evteZa\pelsaZo\4.0", false);
            var value = softwareKey.GetValue("DeviceKey").ToSafeString();
            var dbEncryption = softwareKey.GetValue("dbEncryption").ToSafeString();
            
            var pass = string.Empty;

            if (!string.IsNullOrWhiteSpace(value))
            {
                // ASCII decoding turns every byte above 127 into '?', so only plain ASCII keys
                // come through unchanged.
                pass = Encoding.ASCII.GetString(protector.Unprotect(Convert.FromBase64String(value)));
            }



            systemKey.Close();
            systemKey.Dispose();

            _deviceKey = string.IsNullOrWhiteSpace(pass) ? string.Empty : dbEncryption + ":" + pass;
            return _deviceKey;
        }

        /// <summary>
        /// Returns the shared connection if its state is Open. Otherwise it disposes that
        /// connection and builds, configures and stores a new one, all under the lock.
        /// </summary>
        public DbConnection OpenConnection()
        {
            lock (_openConnectionLock)
            {
                try
                {
                    //background thread connections were read as open, but threw an error on access attempt. updated here to eliminate impossible access of closed connections.
                    if (_connection != null)
                    {
                        if (_connection.State == ConnectionState.Open)
                        {
                            return _connection;
                        }

                        _connection.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // If reading the old connection's state or disposing it throws, the reference
                    // is dropped and the error is logged at debug level. A fresh connection is
                    // still built below.
                    _connection = null;
                    LogManager.GetLogger(LogType.Error).Debug("Connection wasn't open. Opening a new one.", ex);
                }

                SQLiteConnection refreshConnection = new SQLiteConnection(ConnectionString);
                refreshConnection.Open();
                using (var command = new SQLiteCommand("PRAGMA activate_extensions='see-SEE_ACTIVATION_KEY_PLACEHOLDER'", refreshConnection))
                {
                    command.ExecuteNonQuery();
                }

                string devicePass = null;
                // AppSettings returns null for a missing entry, and Convert.ToBoolean of a null
                // string is false, so the registry key is used unless the setting is "true". A
                // value that is not a boolean string throws FormatException.
                if (!Convert.ToBoolean(ConfigurationManager.AppSettings["IgnoreNewDbEncryption"]))
                    devicePass = GetDeviceKey();
                // The registry-derived key takes priority over the configured Password. Password
                // is applied only when the device key is blank or skipped.
                if (!string.IsNullOrWhiteSpace(devicePass))
                {
                    using (var command = new SQLiteCommand("PRAGMA key='" + devicePass.Replace("'", "''") + "'", refreshConnection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                else if (!string.IsNullOrWhiteSpace(Password))
                {
                    using (var command = new SQLiteCommand("PRAGMA key='" + Password.Replace("'", "''") + "'", refreshConnection))
                    {
                        command.ExecuteNonQuery();
                    }
                }

                using (var command = new SQLiteCommand("PRAGMA cache_size=2048000", refreshConnection))
                {
                    command.ExecuteNonQuery();
                }
                using (var command = new SQLiteCommand("PRAGMA page_size=65536", refreshConnection))
                {
                    command.ExecuteNonQuery();
                }
                using (var command = new SQLiteCommand("PRAGMA journal_mode='OFF'", refreshConnection))
                {
                    command.ExecuteNonQuery();
                }
                using (var command = new SQLiteCommand("PRAGMA synchronous='Normal'", refreshConnection))
                {
                    command.ExecuteNonQuery();
                }

                _connection = refreshConnection;

                return _connection;
            }
        }
        private void _connection_Disposed(object sender, EventArgs e)
        {

            IsDisposed = true;
        }

        private bool IsDisposed { get; set; }

        /// <summary>
        /// Only an Open connection is closed and forgotten. In any other state the reference is
        /// kept, and a later OpenConnection disposes and replaces it.
        /// </summary>
        public void CloseConnection()
        {
            if (_connection == null)
                return;
            if (_connection.State != ConnectionState.Open)
                return;
            _connection.Close();
            _connection = null;
        }

        public DbConnection GetOpenConnection()
        {
            return OpenConnection();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_connection != null)
                {
                    _connection.Dispose();

                }
            }
        }
        /// <summary>
        /// Create a SQLiteCommand using the specified DbConnection as the execution connection.
        /// </summary>
        /// <param name="connection">Should be SQLiteConnection type</param>
        public DbCommand CreateCommand(DbConnection connection)
        {
            // A cast with as yields null for any other provider's connection, which is turned into
            // an ArgumentException instead of a failure later on.
            SQLiteConnection c = connection as SQLiteConnection;
            if (c == null)
            {
                throw new ArgumentException("The connection provided is not a SQLiteConnection.");
            }
            return c.CreateCommand();
        }

        /// <summary>
        /// Create a SQLiteCommandBuilder using the specified DbConnection as the execution connection.
        /// </summary>
        /// <param name="dataAdapter">Should be SQLiteDataAdapter type</param>
        public SQLiteCommandBuilder CreateCommandBuilder(DbDataAdapter dataAdapter)
        {
            SQLiteDataAdapter da = dataAdapter as SQLiteDataAdapter;
            if (da == null)
            {
                throw new ArgumentException("The dataAdapter provided is not a SQLiteDataAdapter.");
            }
            return new SQLiteCommandBuilder(da);
        }

        /// <summary>
        /// Create a SQLiteCommandBuilder using the specified DbConnection and commandText as the execution connection.
        /// </summary>
        /// <param name="commandText">Sql command</param>
        /// <param name="connectionManager">Connection Manager</param>
        public DbDataAdapter CreateDataAdapter(string commandText, IConnectionManager connectionManager)
        {
            if (connectionManager == null)
                throw new ArgumentNullException("connectionManager", "connectionManager cannot be null or empty");
            // The adapter is bound to the manager's shared connection, and getting it may open a
            // new one. A connection from another provider fails at the cast below with
            // InvalidCastException.
            DbConnection connection = connectionManager.GetOpenConnection();

            if (connection == null)
            {
                throw new ArgumentException("The connection provided is not a SQLiteConnection.");
            }
            if (string.IsNullOrEmpty(commandText))
            {
                throw new ArgumentNullException("The connection provided is not a SQLiteConnection.");
            }
            return new SQLiteDataAdapter(commandText, (SQLiteConnection)connection);
        }

        /// <summary>
        /// Adds parameter to the specified DbCommand (SQLiteCommand).
        /// </summary>
        public void AddParameter(DbCommand command, string parameterName, object value)
        {
            if (command == null)
                throw new ArgumentNullException("command", "The command cannot be null.");
            if (string.IsNullOrWhiteSpace(parameterName))
                throw new ArgumentNullException("parameterName", "The parameterName cannot be null or whitespace.");

            SQLiteCommand sqlCommand = command as SQLiteCommand;

            if (sqlCommand == null)
            {
                throw new ArgumentException("The command provided is not a SQLiteCommand.");
            }
            // AddWithValue infers the parameter's type from the runtime type of value.
            sqlCommand.Parameters.AddWithValue(parameterName, value);
        }

        public DataTable GetTable(string tableName, string query, List<DataColumn> allTableColumns)
        {
            if (string.IsNullOrEmpty(query))
                throw new ArgumentNullException("query");
            if (allTableColumns == null)
                throw new ArgumentNullException("allTableColumns");

            using (DbDataAdapter adapter = CreateDataAdapter(query, this))
            {
                DataTable result = new DataTable(tableName);
                // Columns are added before Fill so the table keeps the caller's schema, and Fill
                // matches result columns to them by name. A DataColumn that already belongs to
                // another table makes Add throw ArgumentException.
                foreach (DataColumn column in allTableColumns)
                {
                    result.Columns.Add(column);
                }
                adapter.Fill(result);
                return result;
            }
        }
    }
}
