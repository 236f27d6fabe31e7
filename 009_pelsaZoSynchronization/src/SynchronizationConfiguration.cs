/*
 * Holds what a synchronization run needs: gateway, attempt API, database connection, local table,
 * logger and deletion switch. It also holds lookup tables that map table names to handler types
 * and handler types to handler instances. Two properties read application settings again on every
 * access.
 */
using pelsaZo.Synchronization.Api;
using pelsaZo.Synchronization.Api.Handler;
using log4net;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace pelsaZo.Synchronization
{
    public class SynchronizationConfiguration
    {
        public ISynchronizationGateway SynchronizationGateway { get; set; }

        public ISynchronizationAttemptApi SynchronizationApi { get; set; }

        public IDbConnection Connection { get; set; }

        public ILocalTable LocalTable { get; set; }

        public bool SkipDeletion { get; set; }

        public ILog Logger { get; set; }

        public RowValidationFailureType FakeConfigurationFailure
        {
            get
            {
                // Only the values 1 and 2 are cast to RowValidationFailureType. For example, "2"
                // gives (RowValidationFailureType)2, while "3", a non-numeric value or a missing
                // setting gives None.
                if (int.TryParse(ConfigurationManager.AppSettings["FakeSynchronizationError"], out int val))
                {
                    if (1 <= val && val <= 2)
                    {
                        return (RowValidationFailureType)val;
                    }
                }
                return RowValidationFailureType.None;
            }
        }

        public bool SyncAllTables
        {
            get
            {
                // True only when the setting parses as a boolean true, such as "true" or "True"; a
                // missing or unparsable value gives false.
                return bool.TryParse(ConfigurationManager.AppSettings["SyncAllTables"], out bool val) && val == true;
            }
        }


        /// <summary>
        /// Table name to persistence handler type, used together with PersistenceHandlers. Both
        /// start empty and use the default case-sensitive string comparer.
        /// </summary>
        public Dictionary<string, PersistenceHandlerType> TableImportOverrideHandlers { get; set; } = new Dictionary<string, PersistenceHandlerType>();

        public Dictionary<PersistenceHandlerType, IDataRowPersistenceHandler> PersistenceHandlers { get; set; } = new Dictionary<PersistenceHandlerType, IDataRowPersistenceHandler>();

        /// <summary>
        /// Table name to deletion handler type, resolved to an instance through DeletionHandlers;
        /// both start empty.
        /// </summary>
        public Dictionary<string, DeletionHandlerType> TableDeleteOverrideHandlers { get; set; } = new Dictionary<string, DeletionHandlerType>();

        public Dictionary<DeletionHandlerType, IDataRowDeleteHandler> DeletionHandlers { get; set; } = new Dictionary<DeletionHandlerType, IDataRowDeleteHandler>();
    }
}
