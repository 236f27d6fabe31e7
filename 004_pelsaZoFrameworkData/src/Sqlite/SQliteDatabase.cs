/*
 * Manages a SQLite database file through an IConnectionManager: checking for, creating, deleting
 * and compacting the file, and handing out commands on the manager's connection. Exists and Drop
 * read the file path from the connection string's Data Source without opening anything, while
 * Create and Shrink open their own short-lived connections instead of the manager's.
 */
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace pelsaZo.Framework.Data.Sqlite
{
    /// <summary>
    /// A SQLite Database implementation of <see cref="IDatabase" />
    /// </summary>
    public class SQLiteDatabase : IDatabase
    {
        private IConnectionManager _manager;

        public string ConnectionString
        {
            get
            {
                // With no manager, the connection string is empty, so the data source parsed from
                // it holds no file path.
                if (_manager == null) {
                    return string.Empty;
                }

                return _manager.ConnectionString;
            }
        }

        public SQLiteDatabase(IConnectionManager manager)
        {
            _manager = manager;
        }

        public bool Exists()
        {
            return File.Exists(GetDataSource());
        }

        private string GetDataSource()
        {
            return new SQLiteConnectionStringBuilder(ConnectionString).DataSource;
        }

        public void Create()
        {
            // Opening the connection creates the missing file under the provider's default
            // settings; disposing closes it at once.
            using (var connection = new SQLiteConnection(ConnectionString)) {
                connection.Open();
            }
        }

        public bool Drop()
        {
            // The fallback makes a connection string without a data source skip the delete and
            // report success.
            var dataSource = GetDataSource() ?? "";

            // close the connection and set the manager connection to null
            // to remove the file lock
            _manager.CloseConnection();

            // delete
            try {
                if (File.Exists(dataSource)) {
                    File.Delete(dataSource);
                }
            } catch (IOException) {
                // Only IOException, such as a file still in use, becomes false; other failures
                // propagate.
                return false;
            }
            return true;
        }

        public void Shrink()
        {
            using (var connection = new SQLiteConnection(ConnectionString))
                using (var cmd = connection.CreateCommand()) {
                    connection.Open();
                    // VACUUM rebuilds the file to reclaim unused space.
                    cmd.CommandText = "vacuum";
                    cmd.ExecuteNonQuery();
                }
        }

        public ICommand CreateCommand(string commandText)
        {
            // Commands run on the manager's connection, unlike Create and Shrink.
            return new Command(commandText, _manager.GetOpenConnection());
        }

        /// <summary>
        /// Closes database connection
        /// </summary>
        public void CloseConnection()
        {
            // close connection
            if (_manager != null && _manager.IsConnectionOpen) {
                _manager.CloseConnection();
            }
        }

        /// <summary>
        /// open database connection
        /// </summary>
        public void OpenConnection()
        {
            // open connection
            if (_manager != null && !_manager.IsConnectionOpen) {
                _manager.OpenConnection();
            }
        }

        public IDbConnection Connection()
        {
            return _manager.GetOpenConnection();
        }
    }
}
