/*
 * Attempt bookkeeping above the repository. It provides upserts for tables, manifests and
 * attempts, and creates the next attempt from the full list of table names. It also reads an
 * attempt's manifests, each table's last Since time, critical-table row counts and tables left
 * with incomplete manifests. It can check the mobile database info and bootstrap the database.
 */
using System.Collections.Generic;
using pelsaZo.Synchronization.ApiEntities;

namespace pelsaZo.Synchronization
{
    public interface ISynchronizationAttemptApi
    {
        bool BootstrapDatabase();

        SynchronizationTable UpsertTable(SynchronizationTable synchronizationTable);

        SynchronizationManifest UpsertManifest(SynchronizationManifest synchronizationManifest);

        SynchronizationAttempt UpsertAttempt(SynchronizationAttempt synchronizationAttempt);

        SynchronizationAttempt CreateNextAttempt(List<string> allTables);

        List<SynchronizationManifest> GetAllAttemptManifests(int? synchronizationAttemptId);

        List<SynchronizationTableSince> GetCurrentTableLastTimeSince();

        List<CriticalTableDataValuation> GetCriticalTableValuation();

        bool CheckMobileDbInfoValid();

        List<string> GetTablesWithIncompleteManifests();

    }
}
