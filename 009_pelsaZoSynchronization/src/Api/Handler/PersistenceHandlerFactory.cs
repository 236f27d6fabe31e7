/*
 * Turns a persistence kind into a SqliteDataRowPersistenceHandler wrapped around a repository
 * chosen for that kind. Every case uses the same handler class, so only the repository decides how
 * rows are written. All repositories share the one connection held since construction. The logger
 * is passed in on each call, and a kind with no case returns null.
 */
using System.Data;

namespace pelsaZo.Synchronization.Api.Handler
{
    using log4net;

    public class PersistenceHandlerFactory
    {
        /// <summary>
        /// Shared by every repository this factory creates; nothing here opens, closes or disposes
        /// it.
        /// </summary>
        private IDbConnection _sqliteConnection;

        public PersistenceHandlerFactory(IDbConnection connection)
        {
            _sqliteConnection =
                connection;
        }

        /// <summary>
        /// The log goes straight into the handler and is not stored here, so each Create call can
        /// pass a different logger.
        /// </summary>
        public IDataRowPersistenceHandler Create(PersistenceHandlerType type, ILog log)
        {
            IDataRowPersistenceHandler persistanceHandler = null;

            switch(type)
            {
                case PersistenceHandlerType.PhysicalFilePersistance:
                    persistanceHandler = new SqliteDataRowPersistenceHandler(new PhysicalFilePersistanceRepository(_sqliteConnection), log);
                    break;
                 case PersistenceHandlerType.SqlitePersistence:
                    persistanceHandler = new SqliteDataRowPersistenceHandler(new PersistDataRepository(_sqliteConnection), log);
                    break;
                case PersistenceHandlerType.SqlitePersistenceWithCleanup:
                    persistanceHandler = new SqliteDataRowPersistenceHandler(new PersistDataWithCleanUpSupportRepository(_sqliteConnection), log);
                    break;
                case PersistenceHandlerType.TbRequiredCriteriaSqlitePersistence:
                    persistanceHandler = new SqliteDataRowPersistenceHandler(new TbRequiredCriteriaPersistanceRepository(_sqliteConnection), log);
                    break;
                case PersistenceHandlerType.TbRequiredFieldsSqlitePersistence:
                    persistanceHandler = new SqliteDataRowPersistenceHandler(new TbRequiredFieldsPersistanceRepository(_sqliteConnection), log);
                    break;
                case PersistenceHandlerType.TbRptColumnsSqlitePersistence:
                    persistanceHandler = new SqliteDataRowPersistenceHandler(new TbRptColumnsPersistanceRepository(_sqliteConnection), log);
                    break;
                case PersistenceHandlerType.ServiceMdtFilterAgencyPersistence:
                    persistanceHandler = new SqliteDataRowPersistenceHandler(new ServiceMdtFilterAgencyPersistenceRepository(_sqliteConnection), log);
                    break;
            }

            // This is null when the type matches none of the seven cases above.
            return persistanceHandler; 
        }
    }
}
