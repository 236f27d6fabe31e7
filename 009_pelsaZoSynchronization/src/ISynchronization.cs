/*
 * Contract for the engine that synchronizes a service's tables. It lists a service's tables in
 * pages, 1000 by default, and synchronizes given both the full table list and the subset to
 * import. It reports progress through the UpdateStarted and UpdateFinished events and problems
 * through ValidationFailure, alongside matching Has flags. Its On methods are public, so callers
 * can raise those events, and it can check critical tables and add tables whose manifests are
 * incomplete.
 */
using System.Collections.Generic;
using pelsaZo.Synchronization.Api;

namespace pelsaZo.Synchronization
{
    public interface ISynchronization
    {
        bool BootstrapDatabase();

        bool HasUpdateStarted { get; }
        bool HasUpdateFinished { get; }
        bool HasValidationFailure { get; }

        IEnumerable<string> GetAllServiceTables(int serviceId, int pageSize = 1000);

        void Synchronize(int serviceId,List<string> allTables, List<string> listOfTablesToImport);

        void OnBeginTableSynchronization(SynchronizeEventArgs synchronizeEventArgs);

        void OnEndTableSynchronization(SynchronizeEventArgs synchronizeEventArgs);

        void OnValidationFailure(RowValidationFailureType rowValidationFailureType);

        event SynchronizeHandler UpdateStarted;

        event SynchronizeHandler UpdateFinished;

        event SynchronizeValidationFailureHandler ValidationFailure;

        bool TestCriticalTablesHaveValues();

        void AddTablesWithIncompleteManifests(List<string> listOfTables);
    }
}
