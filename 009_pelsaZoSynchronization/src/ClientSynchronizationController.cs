/*
 * Runs a client-side sync. It validates the service id, reports progress through the
 * synchronization object's begin-table event and works out which tables to pull. It then passes
 * both table lists to ISynchronization.Synchronize and checks afterwards that critical tables have
 * data. A fixed set of critical tables is merged into both the full and the requested lists, so
 * those tables are synced even when the caller asks for fewer. The controller keeps no state
 * beyond the injected synchronization object and a logger shared by all instances.
 */
using pelsaZo.Synchronization.Api;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Synchronization
{
    public class ClientSynchronizationController : IClientSynchronizationController
    {
        public ClientSynchronizationController(ISynchronization synchronization)
        {
            _synchronization = synchronization ?? throw new ArgumentNullException(nameof(synchronization));
        }

        #region IClientSynchronizationController Implementation
        public bool BootstrapDatabase()
        {
            _log.Debug($"Bootstrap has been called.");
            return _synchronization.BootstrapDatabase();
        }

        /// <summary>
        /// A null list means every table the service returns. A list from the caller is changed in
        /// place, because the critical table names are appended to it.
        /// </summary>
        public void Synchronize(int serviceId, List<string> tablesToSynchronize = null)
        {
            if (serviceId <= 0)
            {
                throw new ArgumentException("The serviceId must be a value greater than zero.");
            }

            _log.Debug($"Synchronize has been called for all importable tables.");
            _synchronization.OnBeginTableSynchronization(new SynchronizeEventArgs()
            {
                Status = SynchronizationStatusTypes.CheckingForChanges,
                Message = "Checking for changes"
            });

            //get all the tables from the database
            var allTables = _synchronization.GetAllServiceTables(serviceId, 1000).ToList();

            // The copy keeps tablesToSynchronize and allTables as separate lists, so later
            // additions to one do not show up in the other.
            if (tablesToSynchronize == null)
            {
                tablesToSynchronize = allTables.ToList();
            }

            // Message and TotalTables are worked out here, before the critical tables are merged
            // in, so the reported count covers only the requested or found tables.
            _synchronization.OnBeginTableSynchronization(new SynchronizeEventArgs()
            {
                Status = SynchronizationStatusTypes.CheckingForChanges,
                Message = tablesToSynchronize.Any() ? "Database changes have been found." : "The database is fully up to date.",
                TotalTables = tablesToSynchronize.Count
            });

            // This list goes to AddTablesWithIncompleteManifests first, and the loop then merges
            // whatever it holds into both lists without adding duplicates.
            var criticalTables = new List<string>() { "TB_TB", "TB_TB_CODETABLE_DELETES", "SERVICE_MDT_FILTER_AGENCY", "SERVICES", "CMDFAC" };
            _synchronization.AddTablesWithIncompleteManifests(criticalTables);
            foreach (string table in criticalTables)
            {
                if (!allTables.Contains(table))
                {
                    allTables.Add(table);
                }
                if (!tablesToSynchronize.Contains(table))
                {
                    tablesToSynchronize.Add(table);
                }
            }

            _synchronization.Synchronize(serviceId, allTables, tablesToSynchronize);
            _synchronization.TestCriticalTablesHaveValues();
        }

        /// <summary>
        /// Starts from an empty list that AddTablesWithIncompleteManifests fills. The same list is
        /// then used both as the full table set and as the set to sync, and serviceId is passed on
        /// unchecked.
        /// </summary>
        public void RunResynchronize(int serviceId)
        {
            List<string> tablesToSynchronize = new List<string>();
            _synchronization.AddTablesWithIncompleteManifests(tablesToSynchronize);
            _synchronization.Synchronize(serviceId, tablesToSynchronize, tablesToSynchronize);
            _synchronization.TestCriticalTablesHaveValues();
        }



        #endregion IClientSynchronizationController Implementation

        #region Private Members
        private ISynchronization _synchronization;
        /// <summary>
        /// Static, so every instance writes to the same named logger.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger("RollingFileAppender");
        #endregion Private Members
    }
}
