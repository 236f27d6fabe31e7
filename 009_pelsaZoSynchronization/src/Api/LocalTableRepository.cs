/*
 * Lists the names of all tables in a SQLite database by querying sqlite_master, upper-casing each
 * name. Any failure is rethrown as LocalTableException with the original as inner exception.
 */
using pelsaZo.Synchronization.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;


namespace pelsaZo.Synchronization.Api
{
    public class LocalTableRepository : ILocalTableRepository
    {
        private IDbConnection _connection;
        public LocalTableRepository(IDbConnection connection)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        public IEnumerable<string> GetTables()
        {
            try
            {
                var query = "SELECT upper(tbl_name) FROM sqlite_master where type='table'";

                return _connection.Query<string>(query);
            }
            catch(Exception ex)
            {
                throw new LocalTableException("A list of tables could not be retrieved.", ex);
            }
        }
        public void Close()
        {
            // Only the reference is dropped; the connection itself is not closed or disposed. A
            // later GetTables call then fails inside the try and surfaces as LocalTableException.
            if(_connection != null) _connection = null;
        }
    }
}
