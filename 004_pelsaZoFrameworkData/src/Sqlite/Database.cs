using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace pelsaZo.Framework.Data.Sqlite
{
    /// <summary>
    /// A SQLite Database implementation of <see cref="IDatabase" />
    /// </summary>
    public class Database : IDatabase, IDisposable
    {
        private IConnectionManager _manager;

        public string ConnectionString
        {
            get {
                // With no manager, callers get an empty string here instead of a null reference.
                if (_manager == null) {
                    return string.Empty;
                }

                return _manager.ConnectionString;
            }
        }

        public Database(IConnectionManager manager)
        {
            _manager = manager;
        }

        public bool Exists()
        {
            // The data source is read from the connection string and no connection is opened, so
            // checking does not create the file.
            var dataSource = new SQLiteConnectionStringBuilder(ConnectionString).DataSource;
            return File.Exists(dataSource);
        }

        public void Create()
        {
            SQLiteConnection.CreateFile(new SQLiteConnectionStringBuilder(ConnectionString).DataSource);
        }

        public bool Drop()
        {
            // The path is read before the manager's connection is closed below.
            var dataSource = new SQLiteConnectionStringBuilder(ConnectionString).DataSource;

            // close the connection and set the manager connection to null
            // to remove the file lock
            _manager.CloseConnection();

            // delete
            try {
                // A file that is already absent counts as dropped, so Drop returns true.
                if (File.Exists(dataSource)) {
                    File.Delete(dataSource);
                }
            }
            catch (IOException) {
                // Only an IOException, such as the file still being locked, is reported as false;
                // other exceptions like UnauthorizedAccessException propagate.
                return false;
            }

            return true;
        }

        public void Shrink()
        {
        }

        public ICommand CreateCommand(string commandText)
        {
            return new Command(commandText, _manager.GetOpenConnection());
        }

        /// <summary>
        /// Closes database connection
        /// </summary>
        public void CloseConnection()
        {
            // close connection
            if (_manager != null && _manager.IsConnectionOpen) {
                // The guard makes repeated closes, or a close with no manager, do nothing.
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

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The manager is disposed only on an explicit Dispose call, not on the finalizer path.
            if (disposing && _manager != null) {
                _manager.Dispose();
            }
        }

        public IDbConnection Connection()
        {
            return _manager.GetOpenConnection();
        }
    }
}
