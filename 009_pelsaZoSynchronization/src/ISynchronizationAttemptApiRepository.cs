/*
 * Storage-level operations behind the attempt API. They create the attempt, manifest and table
 * stores, check whether each is missing, and select, insert or update each record type by int id.
 * They also add an attempt for an optional time and read the last attempt, per-table Since times,
 * critical-table valuations and tables with incomplete manifests.
 */
using System.Collections.Generic;
using pelsaZo.Synchronization.ApiEntities;

namespace pelsaZo.Synchronization
{
    public interface ISynchronizationAttemptApiRepository
    {
        int CreateSynchronizationAttempt();

        int CreateSynchronizationManifest();

        int CreateSynchronizationTable();

        bool MissingSynchronizationAttempt();

        bool MissingSynchronizationManifest();

        bool MissingSynchronizationTable();

        SynchronizationTable SelectTable(int synchronizationTableId);

        int InsertTable(SynchronizationTable synchronizationTable);

        int UpdateTable(SynchronizationTable synchronizationTable);

        SynchronizationManifest SelectManifest(int synchronizationManifestId);

        int InsertManifest(SynchronizationManifest synchronizationManifest);

        int UpdateManifest(SynchronizationManifest synchronizationManifest); 

        SynchronizationAttempt SelectAttempt(int synchronizationAttemptId);

        int InsertAttempt(SynchronizationAttempt synchronizationAttempt);

        int UpdateAttempt(SynchronizationAttempt synchronizationAttempt);

        int GetLastIdEntered();

        SynchronizationAttempt AddNewAttempt(System.DateTime? dateTime);

        /// <summary>
        /// Takes a nullable attempt id, matching the attempt API method of the same name.
        /// </summary>
        List<SynchronizationManifest> GetAllAttemptManifests(int? synchronizationAttemptId);

        SynchronizationAttempt GetLastAttempt();

        List<SynchronizationTableSince> GetCurrentTableLastTimeSince();

        List<CriticalTableDataValuation> GetCriticalTableValuation();

        List<string> GetTablesWithIncompleteManifests();

        /// <summary>
        /// Returned as a plain object, so callers must know its shape themselves.
        /// </summary>
        object GetMobileDbInfo();
    }
}
