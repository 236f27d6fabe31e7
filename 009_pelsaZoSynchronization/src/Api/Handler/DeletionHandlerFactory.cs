/*
 * Builds a delete handler for the requested kind, wiring it to a repository over the connection
 * given at construction.
 */
using System.Data;

namespace pelsaZo.Synchronization.Api.Handler
{
    public class DeletionHandlerFactory
    {
        private IDbConnection _sqliteConnection;

        public DeletionHandlerFactory(IDbConnection connection)
        {
            _sqliteConnection =
                connection;
        }

        public IDataRowDeleteHandler Create(DeletionHandlerType type)
        {
            IDataRowDeleteHandler deletionHandler = null;

            switch (type)
            {
                case DeletionHandlerType.SqliteDeletion:
                    deletionHandler = new SqliteDataRowDeletionHandler(new DeleteDataRepository(_sqliteConnection));
                    break; 
            }

            // This is null for any type other than SqliteDeletion, so an unmatched type produces
            // no handler rather than an exception.
            return deletionHandler;
        }
    }
}
