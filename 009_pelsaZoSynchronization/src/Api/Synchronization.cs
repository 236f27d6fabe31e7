/*
 * Runs one synchronization attempt. Tables are ordered with priority names first, then a
 * server-side attempt with one manifest per table is created. Each table is pulled in pages from
 * the gateway, persisted through a handler picked per table, then pruned through a delete handler.
 * A SynchronizationStatusTracker carries state between steps: the CurrentStatus left by AddRecords
 * decides whether RemoveRecords runs and how the manifest is saved. Begin and end events report
 * progress, and the attempt record is saved in a finally block on every outcome. Separate helpers
 * check critical tables and incomplete manifests and raise ValidationFailure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;

using pelsaZo.Synchronization.ApiEntities;  

namespace pelsaZo.Synchronization.Api
{
    public class Synchronization : ISynchronization
    {
        /// <summary>
        /// The number of page URLs requested concurrently in each block of ProcessManifest.
        /// </summary>
        private const int _maxBlockSize = 10;
        /// <summary>
        /// The page size asked of the gateway when listing a table's pages.
        /// </summary>
        private const int _maxPageSize = 10000;
        private SynchronizationConfiguration _configuration;  

	 public event SynchronizeHandler UpdateStarted;
	 public event SynchronizeHandler UpdateFinished;
       public event SynchronizeValidationFailureHandler ValidationFailure;

       /// <summary>
       /// These Has* properties only report whether any subscriber is attached. Raising an event
       /// with none is a no-op through ?.Invoke.
       /// </summary>
       public bool HasUpdateStarted
        {
            get
            {
                return UpdateStarted != null;
            }
        }

        public bool HasUpdateFinished
        {
            get
            {
                return UpdateFinished != null;
            }
        }

       public bool HasValidationFailure
       {
           get
           {
               return ValidationFailure != null;
           }
       }
       
       public Synchronization(SynchronizationConfiguration configuration)
       {
           _configuration = configuration ?? throw new ArgumentNullException("configuration"); 
       }

       public void OnBeginTableSynchronization(SynchronizeEventArgs synchronizeEventArgs)
       {
	    UpdateStarted?.Invoke(synchronizeEventArgs);
       }

	 public void OnEndTableSynchronization(SynchronizeEventArgs synchronizeEventArgs)
	 {
	    UpdateFinished?.Invoke(synchronizeEventArgs);
       }

       public void OnValidationFailure(RowValidationFailureType rowValidationFailureType)
       {
		    ValidationFailure?.Invoke(rowValidationFailureType);
       }

       /// <summary>
       /// allTables is the full set used to create the attempt, and listOfTablesToImport decides
       /// which of them are actually pulled, compared case-insensitively. A table with no manifest
       /// in the attempt leaves manifest null, and the resulting exception ends the whole attempt
       /// in the general catch.
       /// </summary>
       public void Synchronize(int serviceId, List<string> allTables, List<string> listOfTablesToImport)
       {
           SynchronizationStatusTracker tracker = new SynchronizationStatusTracker(); 

           List<string> priorityItems = new List<string>() { "TB_TB", "TB_TB_CODETABLE_DELETES", "SERVICE_MDT_FILTER_AGENCY", "SERVICES", "CMDFAC" };
           // The sort key is false for priority names, and false orders before true, so those
           // tables come first. OrderBy is stable, so each group keeps its input order. For
           // example, [USERS, SERVICES, ABC, TB_TB] becomes [SERVICES, TB_TB, USERS, ABC]. ThenBy
           // uses the same key and so leaves the order unchanged.
           allTables = allTables.OrderBy(x => priorityItems.Contains(x) == false).ThenBy(x => priorityItems.Contains(x)).ToList();

           SynchronizationAttempt syncAttempt =
               _configuration.SynchronizationApi.CreateNextAttempt(allTables);

           // Captured before any table runs; the finally block saves it as the attempt's Since.
           var isCompleteStartedAt = DateTime.UtcNow;
           bool successfulAttempt = false;
           try
           {
			// Loaded before any table so that HasTable can answer. A LocalTableException here is
			// handled by its own catch below.
			_configuration.LocalTable.LoadSchema();
               
               // The first-run TB_TB_CODETABLE_DELETES skip continues before AdvanceTable, so
               // fewer tables can be advanced than this total.
               tracker.TotalTables =
                   syncAttempt.Manifests.Count();

               foreach (var config in _configuration.PersistenceHandlers)
               {
                   // Every registered persistence handler gets the service id and attempt before
                   // any rows are written; null entries are skipped.
                   config.Value?.Configure(new PersistanceConfiguration { ServiceId = serviceId, SynchronizationAttempt = syncAttempt });
               }

               // Use the allTables list to iterate through each table.
               foreach (string tableName in allTables)
               {
                   var manifest =
                       syncAttempt.Manifests.FirstOrDefault(w => w.Name.Equals(tableName));

                   // On its first run (no Since), this table is not pulled at all. Its manifest is
                   // stamped with the current time and saved as complete, so the next attempt
                   // passes that time as since.
                   if(manifest.Name == "TB_TB_CODETABLE_DELETES")
                   {
                       if (!manifest.Since.HasValue)
                       {
                           manifest.Since = DateTime.UtcNow;
                           _configuration.Logger?.Info($"Table {manifest.Name} is skipped the first time since all records are not in the initial download.");
                           _configuration.Logger?.Info("Setting the manifest.Since time to now.");
                           SaveManifest(manifest, true, manifest.Since);
                           continue;
                       }
                   }
                   

                // Runs for every table that gets this far, including the excluded ones handled
                // just below.
                tracker.AdvanceTable();
                tracker.CurrentTableName = manifest.Name;
                tracker.CurrentStatus = SynchronizationStatusTypes.Started;
                tracker.CurrentMessage = manifest.Name;


                   //If the configuration has set items to import, for example certain Emsstate = x
                   //This is what skips those that were not selected by the user.
                   if (!listOfTablesToImport.Contains(manifest.Name, StringComparer.OrdinalIgnoreCase))
                   {
                       _configuration.Logger?.Debug($"The table {manifest.Name} is being SKIPPED because it has been excluded");

                       tracker.CurrentStatus = SynchronizationStatusTypes.Skipped_Excluded;
                       tracker.CurrentMessage = manifest.Name;

                       // Excluded tables raise only an end event, never a begin event. Their
                       // manifest keeps its old Since and is marked complete.
                       OnEndTableSynchronization(tracker.GetEndEventArgs()); 

                       SaveManifest(manifest, true, manifest.Since);
                       continue;
                   }



                   OnBeginTableSynchronization(tracker.GetBeginEventArgs());    

                   // Taken before the pages are requested, so rows that change while the fetch is
                   // running fall after the Since saved for a successful table.
                   var start =
                       DateTime.UtcNow;

                   // Add the records.
                   AddRecords(serviceId, manifest, tracker);

                   // Remove the records.
                   RemoveRecords(manifest, tracker);

                   // Error saves the manifest incomplete with its old Since, so the same window is
                   // requested again. A table missing from the local schema gets Since null, so a
                   // later run fetches it in full. Started or Skipped_No_Table falls to default
                   // and saves start as the new Since.
                   switch (tracker.CurrentStatus)
                   {
                       case SynchronizationStatusTypes.SkippedPersistanceHandlersNotDefined:
                       case SynchronizationStatusTypes.Skipped_Excluded:
                       case SynchronizationStatusTypes.Error:
                           SaveManifest(manifest, tracker.CurrentStatus != SynchronizationStatusTypes.Error, manifest.Since);
                           break;

                       case SynchronizationStatusTypes.Skipped_Not_Schema:
                           SaveManifest(manifest, tracker.CurrentStatus != SynchronizationStatusTypes.Error, null);
                           break;
                       default:
                           SaveManifest(manifest, tracker.CurrentStatus != SynchronizationStatusTypes.Error, start);
                           break;
                   }

                   // The status is overwritten only after the manifest is saved, so every end
                   // event from here reports Complete, even for a table that ended in Error.
                   tracker.CurrentMessage = "Synchronization trigger completed....";
                   tracker.CurrentStatus = SynchronizationStatusTypes.Complete;

                   OnEndTableSynchronization(tracker.GetEndEventArgs());
               }

               // Reached only if no exception escapes the loop. Per-table errors caught inside
               // AddRecords do not stop this from being set.
               successfulAttempt = true;
           }
           catch (AggregateException e)
           {
               _configuration.Logger?.Error($"Unexpected error occurred processing attempt {syncAttempt.SynchronizationAttemptId}");
               // i keeps counting after the loop, so the number in the tracker message is one past
               // the last inner exception logged.
               int i = 0;
               foreach (Exception ex in e.InnerExceptions)
               {
                   _configuration.Logger?.Error($"{++i}: Aggregate Exception error, see inner exception for more details", ex);
               }

               tracker.CurrentMessage = $"{++i}: Aggregate Exception error, see inner exception for more details" + e.InnerException + tracker.CurrentTable;
               tracker.CurrentStatus = SynchronizationStatusTypes.Error;

               OnEndTableSynchronization(
                    tracker.GetEndEventArgs());
           }
           catch(Exceptions.LocalTableException ex)
           {
               // Handles the case where the local schema or a table lookup throws its own
               // exception type; the attempt is then saved incomplete in finally.
               _configuration.Logger?.Error($"Schema could not be loaded", ex);

               tracker.CurrentMessage = "Schema could not be loaded " + ex + tracker.CurrentTable;
               tracker.CurrentStatus = SynchronizationStatusTypes.Error;

               OnEndTableSynchronization(
                   tracker.GetEndEventArgs());
           }
           catch (Exception e)
           {
               _configuration.Logger?.Error($"Unexpected error occurred processing attempt {syncAttempt.SynchronizationAttemptId}", e);

               tracker.CurrentMessage = $"Unexpected error occurred processing attempt {syncAttempt.SynchronizationAttemptId}" + e + tracker.CurrentTable;
               tracker.CurrentStatus = SynchronizationStatusTypes.Error;

               OnEndTableSynchronization(
                   tracker.GetEndEventArgs());

           }
           finally
           {
               // Runs on success and on failure. The attempt counts as complete only if
               // successfulAttempt was set, and its Since is the time captured before the loop.
               SaveAttempt(syncAttempt, successfulAttempt, isCompleteStartedAt);
           }
       }

       /// <summary>
       /// Reports its outcome only through tracker status and never throws for page processing
       /// errors. Schema and no-page cases return early with a skip status. A failure while
       /// processing pages sets Error, so the caller moves on to the next table. Otherwise the
       /// status stays Started and Rows holds the persisted count.
       /// </summary>
       public void AddRecords(int serviceId, SynchronizationManifest manifest, SynchronizationStatusTracker tracker)
       {
                   if (!_configuration.LocalTable.HasTable(manifest.Name))
                   {
                       _configuration.Logger?.Debug($"The table {manifest.Name} is being SKIPPED because it is not in the schema.");

                       tracker.CurrentStatus = SynchronizationStatusTypes.Skipped_Not_Schema;
                       tracker.CurrentMessage = manifest.Name; 

                       return;
                   }

                   // This overwrites manifest.Since itself. For USERS, the null therefore also
                   // reaches SaveManifest on the Error path, not just the request.
                   manifest.Since = TryResetSinceTimeForTableException(manifest.Name, manifest.Since);


                   List<string> allTablePages =
                       _configuration.SynchronizationGateway.GetTablePages(serviceId, manifest.Name, _maxPageSize, manifest.Since);

                   // GetTablePages returns null for a non-OK or "No records found" response, and
                   // both are treated here as no table.
                   if (allTablePages == null || !allTablePages.Any())
                   {
                       _configuration.Logger?.Debug($"The table {manifest.Name} is being SKIPPED because no table pages have been found");

                       tracker.CurrentStatus = SynchronizationStatusTypes.Skipped_No_Table;
                       tracker.CurrentMessage = manifest.Name;

                       return;
                   }

                   try
                   {
                       tracker.Rows = 
                           ProcessManifest(
                               manifest.Name,
                               manifest.Since,
                               allTablePages);
                   }
                   catch
                   {
                     // Any exception from the blocks ends up here. Pages already persisted by
                     // earlier blocks stay written.
                     tracker.CurrentStatus = SynchronizationStatusTypes.Error;
                     tracker.CurrentMessage = manifest.Name;  
                   }
       }

       /// <summary>
       /// USERS always drops its stored Since and is fetched in full on each run; every other table
       /// keeps its own.
       /// </summary>
       private DateTime? TryResetSinceTimeForTableException(string tableName, DateTime? sinceDate)
        {
           if(tableName.Equals("USERS"))
           {
               _configuration.Logger?.Info($"{tableName} since time is being set to NULL to retrieve all records.");
               sinceDate = null; 
           }

           return sinceDate;
        }

       public void RemoveRecords(SynchronizationManifest manifest, SynchronizationStatusTracker tracker)
       {
           // Only tables left in Started or Skipped_No_Table are pruned. Errors and schema skips
           // leave local rows untouched.
           if(tracker.CurrentStatus != SynchronizationStatusTypes.Started && tracker.CurrentStatus != SynchronizationStatusTypes.Skipped_No_Table)
           {
               return;
           }

           IDataRowDeleteHandler deletionHandler = null;

           if (_configuration.TableDeleteOverrideHandlers.ContainsKey(manifest.Name))
           {
               var theHandlerType = _configuration.TableDeleteOverrideHandlers[manifest.Name];

               if (_configuration.DeletionHandlers.ContainsKey(theHandlerType))
                   deletionHandler = _configuration.DeletionHandlers[theHandlerType];
           }
           else
           {
               deletionHandler = _configuration.DeletionHandlers[Handler.DeletionHandlerType.SqliteDeletion];
           }

           // Deleted rows are subtracted, so Rows is a net count: 120 persisted and 20 deleted
           // gives 100.
           tracker.Rows -= deletionHandler.DeleteRows(manifest.Name);
       } 

       /// <summary>
       /// Changes the caller's manifest object before the upsert, with IsComplete stored as 1 or 0.
       /// </summary>
       public void SaveManifest(SynchronizationManifest manifest, bool isComplete, DateTime? since)
       {
           manifest.Since = since;
           manifest.IsComplete = isComplete ? 1 : 0;

           _configuration.SynchronizationApi.UpsertManifest(manifest);
       }

       public void SaveAttempt(SynchronizationAttempt attempt, bool isComplete, DateTime? since)
       {
           attempt.Since = since;
           attempt.IsComplete = isComplete ? 1 : 0;

           _configuration.SynchronizationApi.UpsertAttempt(attempt);
       }

       /// <summary>
       /// Sums the rows of each block in order. An exception in any block propagates and stops the
       /// remaining blocks.
       /// </summary>
       public int ProcessManifest(string tableName, DateTime? since, List<string> allTablePages)
       {
           // This is a ceiling division. For example, 23 pages gives 23 / 10 = 2 with remainder 3,
           // so there are three blocks of 10, 10 and 3.
           int totalPages = allTablePages.Count / _maxBlockSize;

           //We are trying to see how big the last block is going to be since we will need another 
           //call due to the remainder if the last block is going to be less than 10 (_maxBlockSize)
           if (allTablePages.Count % _maxBlockSize > 0)
           {
               totalPages++;
           }

           int totalRows = 0; 
           // 1. Get the JObject rows.
           for (int i = 0; i < totalPages; i++)
           {
               _configuration.Logger?.Debug($"Attempting to process table {tableName} block {i + 1} of {totalPages}");

               // Block i covers pages i*10 up to i*10+9, in list order.
               List<string> pagesToProcessASync =
                   allTablePages
                       .Skip(i * _maxBlockSize)
                       .Take(_maxBlockSize)
                       .ToList();
               
               if (pagesToProcessASync.Any())
               {
                   totalRows += ProcessBlockOfRecords(tableName, pagesToProcessASync); 
               }
           }

           return totalRows;
       }

       /// <summary>
       /// Sends every page request in the block at once and waits for them together. It then parses
       /// all the bodies and persists the rows with one handler chosen by table name.
       /// </summary>
       public int ProcessBlockOfRecords(string tableName, List<string> relativeUrls)
       {
           int rowCount = 0;

           try
           {
               // Create the ASync calls.
               
               var responses =
                   new List<System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage>>();
               foreach (string relativeUrl in relativeUrls)
               {
                   responses.Add(_configuration.SynchronizationGateway.GetAsync(relativeUrl));
               }

               // That is 600 seconds as 600000 milliseconds, since WaitAll takes an int timeout.
               double timeoutAfter = TimeSpan.FromSeconds(600).TotalMilliseconds;

               // A timeout only makes WaitAll return without throwing, and reading Result later
               // blocks on any request still pending. A faulted request makes WaitAll throw
               // AggregateException, which is logged and rethrown below.
               System.Threading.Tasks.Task.WaitAll(responses.ToArray(), Convert.ToInt32(timeoutAfter));

               var serverRows =
                   ResolvePageRowResults(responses);

               // Returns 0 without touching any handler when the block yields no bodies.
               if (!serverRows.Any())
               {
                   _configuration.Logger?.Debug($"{tableName} has no internal strings, job done.");
                   return 0;
               }

               var jRows =
                   ConvertPageRows(serverRows);

               if (jRows == null || !jRows.Any())
               {
                   return 0;
               }

               _configuration.Logger?.Debug($"{tableName} total row count {jRows?.Count}");

               IDataRowPersistenceHandler persistenceHandler = null;

               // An override names a handler type per table. If that type is not registered, the
               // handler stays null and the check below throws. Tables without an override use
               // SqlitePersistence.
               if (_configuration.TableImportOverrideHandlers.ContainsKey(tableName))
               {
                   var theHandlerType = _configuration.TableImportOverrideHandlers[tableName];

                   if (_configuration.PersistenceHandlers.ContainsKey(theHandlerType))
                       persistenceHandler = _configuration.PersistenceHandlers[theHandlerType];
               }
               else
               {
                   persistenceHandler = _configuration.PersistenceHandlers[Handler.PersistenceHandlerType.SqlitePersistence];
               }

               if (persistenceHandler == null)
               {
                    throw new Exception("Handler is not defined.");
               }

               rowCount = 
                    persistenceHandler.PersistRows(jRows, tableName);

           }
           catch (Exception ex)
           {
               _configuration.Logger?.Error($"Unexpected error occurred processing attempt table " + tableName, ex);
               // Rethrown after logging the table name, so AddRecords can mark the table Error.
               throw;
           }

           return rowCount;
       } 

       /// <summary>
       /// A page with a non-success status throws, so the block fails and the table is saved
       /// incomplete. Reading Result blocks until each request completes.
       /// </summary>
       public List<string> ResolvePageRowResults(List<System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage>> responses)
       {
           var rowTasks =
               new List<System.Threading.Tasks.Task<string>>();
           foreach (var response in responses)
           {
               if (!response.Result.IsSuccessStatusCode)
               {
                   // The page result is not successful, fail the block.
                   throw new Exception($"Page request failed, a status code of {response.Result.StatusCode} was encountered.");
               }

               // All body reads start before any is awaited, so they run concurrently.
               rowTasks.Add(response.Result.Content.ReadAsStringAsync());
           }

           System.Threading.Tasks.Task.WaitAll(rowTasks.ToArray());

           var allRows = 
               rowTasks?.Select(s => s.Result);

           if (allRows == null)
           {
               return null;
           }

           return allRows?.ToList();
       }

       /// <summary>
       /// Merges the Rows of every page body into one list. A body that fails to deserialize is
       /// logged and skipped, so one bad page drops only its own rows. A body of JSON null
       /// deserializes to null and is skipped without logging.
       /// </summary>
       public List<Newtonsoft.Json.Linq.JObject> ConvertPageRows(List<string> allRowResults)
       {
           List<Newtonsoft.Json.Linq.JObject> jRows = 
               new List<Newtonsoft.Json.Linq.JObject>();

           foreach (string rowResult in allRowResults)
           {
               try
               {
                   Response convertedResult =
                       Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(rowResult);

                   if (convertedResult == null)
                   {
                       continue;
                   }

                   // If Rows is null, AddRange throws and the catch logs this page as not
                   // deserializable.
                   jRows.AddRange(convertedResult.Rows);
               }
               catch (Exception e)
               {
                   _configuration.Logger?.Error("Skipping row, Row result could not be deserialized.", e);
                   _configuration.Logger?.Debug($"This does not appear to be an expected result: {rowResult}");

               }
           }

           return jRows; 
       }

       /// <summary>
       /// An iterator, so nothing runs until it is enumerated, and each enumeration repeats the
       /// gateway call. When SyncAllTables is set, the stored per-table Since times go in the
       /// request body; otherwise an empty list is sent.
       /// </summary>
       public IEnumerable<string> GetAllServiceTables(int serviceId, int pageSize = 1000)
       {
           List<SynchronizationTableSince> listOfSinceTimes = new List<SynchronizationTableSince>();

           if (_configuration.SyncAllTables)
           {
               listOfSinceTimes = _configuration.SynchronizationApi.GetCurrentTableLastTimeSince();
           }

           List<string> allServiceTables =
               _configuration.SynchronizationGateway.GetAllServiceTables(serviceId, listOfSinceTimes, pageSize, null);

           if (allServiceTables.Any())
           {
               foreach (string table in allServiceTables)
               {
                   // Strips the route prefix and pageSize query from each returned URL, then
                   // uppercases it. For example, api/v1/db_sync/7/users?pageSize=1000 becomes
                   // USERS.
                   yield return table.Replace($"api/v1/db_sync/{serviceId}/", "").Replace($"?pageSize={pageSize}", "").ToUpper();
               }
           }
       }

       /// <summary>
       /// Checks in order and stops at the first failure, raising exactly one ValidationFailure.
       /// The checks are a configured fake failure, then any critical table with zero rows, then
       /// any incomplete manifest.
       /// </summary>
       public bool TestCriticalTablesHaveValues()
       {
           if (_configuration.FakeConfigurationFailure != RowValidationFailureType.NoValidationFailure)
           {
               OnValidationFailure(_configuration.FakeConfigurationFailure); 
               return false; 
           }

           var badRows =
               _configuration.SynchronizationApi.GetCriticalTableValuation().Any(table => table.RowCount == 0);

           if (badRows)
           {
               OnValidationFailure(RowValidationFailureType.FailureToRetrieveCriticalRows);
               return false;
           }

           var listOfTablesWithIncompleteSinceValues =
               _configuration.SynchronizationApi.GetTablesWithIncompleteManifests();

           if (listOfTablesWithIncompleteSinceValues.Any())
           {
               OnValidationFailure(RowValidationFailureType.OneOrMoreTablesFailedToSynch);
               return false;
           }

           return true; 
       }

       public bool BootstrapDatabase()
       {
           return _configuration.SynchronizationApi.BootstrapDatabase(); 
       }

       /// <summary>
       /// Adds tables with incomplete manifests to the caller's list in place. Names already
       /// present are skipped using case-sensitive matching.
       /// </summary>
       public void AddTablesWithIncompleteManifests(List<string> listOfTables)
       {
           var listOfTablesWithIncompleteSinceValues =
               _configuration.SynchronizationApi.GetTablesWithIncompleteManifests();


           foreach (var table in listOfTablesWithIncompleteSinceValues)
           {
               if (!listOfTables.Contains(table))
               {
                   listOfTables.Add(table); 
               }

           }
       }

    }
}
