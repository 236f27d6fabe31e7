/*
 * Keeps the bookkeeping for synchronization runs: tables, attempts and the per-table manifests of
 * each attempt, all persisted through the injected repository. BootstrapDatabase creates whatever
 * storage is missing. CreateNextAttempt opens a new attempt with one fresh manifest per requested
 * table. Each manifest carries over the Since value of the matching manifest from the previous
 * attempt. The Upsert methods insert or update and always return the row as reread from the
 * repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Synchronization.ApiEntities;
using pelsaZo.Synchronization.Exceptions;

namespace pelsaZo.Synchronization
{
    public class SynchronizationAttemptApi : ISynchronizationAttemptApi
    {
        private ISynchronizationAttemptApiRepository ApiRepository { get; set; }

        public SynchronizationAttemptApi(ISynchronizationAttemptApiRepository apiRepository)
        {
            ApiRepository = apiRepository ?? throw new ArgumentNullException(nameof(apiRepository));
        }

        /// <summary>
        /// Only ApiRepositoryException turns into false; any other exception propagates. The
        /// storage is checked and created in order: table, then manifest, then attempt.
        /// </summary>
        public bool BootstrapDatabase()
        {
            try
            {
                if (ApiRepository.MissingSynchronizationTable()) { ApiRepository.CreateSynchronizationTable(); }
                if (ApiRepository.MissingSynchronizationManifest()) { ApiRepository.CreateSynchronizationManifest(); }
                if (ApiRepository.MissingSynchronizationAttempt()) { ApiRepository.CreateSynchronizationAttempt(); }
                return true;
            }
            catch (ApiRepositoryException) { return false; };
        }

        public SynchronizationTable UpsertTable(SynchronizationTable synchronizationTable)
        {
            int synchronizationTableId;
            // A missing or non-positive id means a new row. For example, id 0 inserts and rereads
            // by the returned id, while id 5 updates and rereads id 5.
            if (!synchronizationTable.SynchronizationTableId.HasValue || synchronizationTable.SynchronizationTableId <= 0) { synchronizationTableId = ApiRepository.InsertTable(synchronizationTable); }
            else
            {
                synchronizationTableId = synchronizationTable.SynchronizationTableId.Value;
                ApiRepository.UpdateTable(synchronizationTable);
            }
            return ApiRepository.SelectTable(synchronizationTableId);
        }

        public SynchronizationManifest UpsertManifest(SynchronizationManifest synchronizationManifest)
        {
            int synchronizationManifestId;
            if (!synchronizationManifest.SynchronizationManifestId.HasValue || synchronizationManifest.SynchronizationManifestId <= 0) { synchronizationManifestId = ApiRepository.InsertManifest(synchronizationManifest); }
            else
            {
                synchronizationManifestId = synchronizationManifest.SynchronizationManifestId.Value;
                ApiRepository.UpdateManifest(synchronizationManifest);
            }
            return ApiRepository.SelectManifest(synchronizationManifestId);
        }

        public SynchronizationAttempt UpsertAttempt(SynchronizationAttempt synchronizationAttempt)
        {
            int synchronizationAttemptId;
            if (!synchronizationAttempt.SynchronizationAttemptId.HasValue || synchronizationAttempt.SynchronizationAttemptId <= 0) { synchronizationAttemptId = ApiRepository.InsertAttempt(synchronizationAttempt); }
            else
            {
                synchronizationAttemptId = synchronizationAttempt.SynchronizationAttemptId.Value;
                ApiRepository.UpdateAttempt(synchronizationAttempt);
            }
            return ApiRepository.SelectAttempt(synchronizationAttemptId);
        }

        public SynchronizationAttempt CreateNextAttempt(List<string> allTables)
        {
            var manifests = new List<SynchronizationManifest>();
            var attempt = ApiRepository.GetLastAttempt();
            // A previous attempt counts only if it has a CreatedDateTime. Its manifests supply the
            // Since values, and its timestamp is passed to the new attempt. Otherwise the new
            // attempt gets null.
            if (attempt != null && attempt.CreatedDateTime.HasValue)
            {
                manifests = ApiRepository.GetAllAttemptManifests(attempt.SynchronizationAttemptId);
                attempt = ApiRepository.AddNewAttempt(attempt.CreatedDateTime);
            }
            else
            {
                attempt = ApiRepository.AddNewAttempt(null);
            }
            // Each name in allTables gets one manifest, so duplicate names give duplicate
            // manifests. Tables from the previous attempt that are absent from allTables get none.
            foreach (var tableName in allTables)
            {
                AddNewManifestToAttempt(attempt.SynchronizationAttemptId.Value, tableName, manifests);
            }
            // The manifests are reread from the repository so the returned attempt carries them as
            // stored, with their assigned ids.
            attempt.Manifests = GetAllAttemptManifests(attempt.SynchronizationAttemptId);
            return attempt;
        }

        public List<SynchronizationManifest> GetAllAttemptManifests(int? synchronizationAttemptId)
        {
            return ApiRepository.GetAllAttemptManifests(synchronizationAttemptId);
        }

        public void AddNewManifestToAttempt(int synchronizationAttemptId, string tableName, List<SynchronizationManifest> allCurrentManifests)
        {
            // The name match is ordinal and case-sensitive, and the first match wins.
            var table = allCurrentManifests.FirstOrDefault(x => x.Name.Equals(tableName));
            var manifest = new SynchronizationManifest
            {
                Name = tableName,
                Since = table?.Since,
                SynchronizationAttemptId = synchronizationAttemptId,
                IsComplete = 0,
                IsEnabled = 1,
                IsDeleted = 0
            };
            // With no earlier manifest, Since stays null. A new table row is inserted, because its
            // id is unset, and the manifest is linked to that row.
            if (table == null)
            {
                var synchronizationTable = UpsertTable(new SynchronizationTable
                {
                    Name = manifest.Name,
                    IsDeleted = 0,
                    IsEnabled = 1
                });
                manifest.SynchronizationTableId = synchronizationTable.SynchronizationTableId;
            }
            else
            {
                manifest.SynchronizationTableId = table.SynchronizationTableId;
            }
            ApiRepository.InsertManifest(manifest);
        }

        public List<SynchronizationTableSince> GetCurrentTableLastTimeSince()
        {
            // Since values are converted to UTC. A value whose DateTimeKind is Unspecified is
            // treated as local time by ToUniversalTime.
            return ApiRepository.GetCurrentTableLastTimeSince().Select(x => new SynchronizationTableSince { ExportType = x.ExportType, Name = x.Name, Since = x.Since.ToUniversalTime() }).ToList();
        }

        public List<CriticalTableDataValuation> GetCriticalTableValuation()
        {
            return ApiRepository.GetCriticalTableValuation();
        }

        /// <summary>
        /// Valid only if a row exists, all six keys are present, and DatabaseCreated and LastUpdate
        /// are non-null; the other four may be null. The row must be castable to a string-keyed
        /// dictionary, as Dapper rows are.
        /// </summary>
        public bool CheckMobileDbInfoValid()
        {
            dynamic mobileDbInfo = ApiRepository.GetMobileDbInfo();
            if (mobileDbInfo == null) return false;
            var syncDetails = (IDictionary<string, object>)mobileDbInfo;
            var syncColumns = new[] { "DatabaseCreated", "LastUpdate", "NextScript", "NextTable", "PercentComplete", "DeviceID" };

            foreach (var column in syncColumns)
            {
                if (syncDetails.ContainsKey(column))
                {
                    if ((column == "DatabaseCreated" || column == "LastUpdate") && syncDetails[column] == null) return false;
                    continue;
                }
                return false;
            }

            return true;
        }

        public List<string> GetTablesWithIncompleteManifests()
        {
            return ApiRepository.GetTablesWithIncompleteManifests();
        }
    }
}
