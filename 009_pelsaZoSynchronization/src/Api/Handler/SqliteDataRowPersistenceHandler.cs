using System;
using System.Collections.Generic;
using System.Data.SQLite;
using pelsaZo.Common;
using pelsaZo.Synchronization.Api.Sqlite;
using Newtonsoft.Json.Linq;
using pelsaZo.Synchronization;
using log4net;
using System.Linq;
using pelsaZo.Synchronization.Exceptions;

namespace pelsaZo.Synchronization.Api.Handler
{
    /// <summary>
    /// Upserts server rows into a local SQLite table, trying an update first and falling back to an
    /// insert.
    /// </summary>
    public class SqliteDataRowPersistenceHandler : IDataRowPersistenceHandler
    {
        public readonly ILog _log;
        private IPersistDataRepository _persistDataRepository;

        public SqliteDataRowPersistenceHandler(IPersistDataRepository persistDataRepository, ILog log)
        {
            _persistDataRepository = persistDataRepository;
            _log = log;
        }

        /// <summary>
        /// Only the agency filter repository takes a configuration; for any other repository this
        /// does nothing.
        /// </summary>
        public void Configure(PersistanceConfiguration persistanceConfiguration)
        {
            if(_persistDataRepository is ServiceMdtFilterAgencyPersistenceRepository serviceMdtFilterAgencyPersistenceRepository)
            {
                serviceMdtFilterAgencyPersistenceRepository.PersistanceConfiguration = persistanceConfiguration;
            }
        }

        public int PersistRows(List<JObject> allRows, string tableName)
        {
            int rowsAffected = 0;

            // Only the concrete PersistDataRepository is supported, because the SQL helpers used
            // below exist only on it.
            var repository = _persistDataRepository as PersistDataRepository;
            if (repository == null)
            {
                _log.Error("PersistDataRepository is not correct for the SqliteDataRowPersistenceHandler, no records will be processed.");
                return rowsAffected;
            }

            var sqliteTable = repository.GetSqliteTable(tableName);
            // Without a primary key the update cannot match a row, so the table is skipped
            // entirely.
            if (!sqliteTable.HasPK)
            {
                _log.Error(tableName + " does not have a primary key, no records will be processed.");
                return rowsAffected;
            }
            SQLiteCommand insertCommand = repository.CreateInsert(sqliteTable);
            SQLiteCommand updateCommand = repository.CreateUpdate(sqliteTable);

            using (SQLiteTransaction transaction = repository.Connection.BeginTransaction())
            {
                try
                {
                    // Records the row count before the batch, for later use by the repository.
                    repository.SetInitialTableRecordCount(sqliteTable);
                    foreach (var row in allRows)
                    {
                        // A PreSaveProcessingException thrown here aborts the whole batch and is
                        // rethrown after the rollback.
                        repository.PreSaveProcessing(tableName, row);
                        repository.CorrectRowFormat(tableName, row);
                        var result = 0;
                        try
                        {
                            // With no update command, every row goes straight to an insert.
                            if (updateCommand != null)
                            {
                                repository.SetParameters(updateCommand, sqliteTable, row);
                                result = updateCommand.ExecuteNonQuery();
                            }

                            // Zero rows updated means the key is new, so the row is inserted.
                            if (result == 0)
                            {
                                repository.SetParameters(insertCommand, sqliteTable, row);
                                insertCommand.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Duplicate-key and invalid-DateTime failures are logged and the row
                            // is skipped. Any other per-row error fails the batch.
                            if (ex.Message.StartsWith("constraint failed") && ex.Message.Contains("UNIQUE constraint failed:"))
                            {
                                //do not rethrow
                                _log.Warn(string.Format("Skipping row for {0} insert/update because it contains a possible duplicate key for {1}", tableName, row), ex);
                            }
                            else if (ex.Message.StartsWith("The supplied DateTime represents an invalid time."))
                            {
                                //Temporary logging and dropping of row with invalid date time
                                _log.Warn(string.Format("Skipping row for {0} insert/update because the supplied DateTime represents an invalid time for {1}", tableName, row), ex);
                            }
                            else
                            {
                                throw;
                            }
                        }

                        // Incremented for every row processed, including skipped ones, so this is
                        // not a count of rows written.
                        rowsAffected++;
                    }
                    transaction.Commit();
                    // Cleanup runs only after a successful commit.
                    repository.TryCleanUp(allRows, sqliteTable);
                }
                catch (PreSaveProcessingException)
                {
                    transaction.Rollback();
                    _log.Error("PreSaveProcessing Method encountered an error with " + tableName + ",");
                    throw;
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    _log.Error("Rows for table could not be inserted or updated for " + tableName + ",");
                    // Rethrows after the rollback so the caller can mark the table as failed.
                    throw;
                }
                finally
                {
                    insertCommand?.Dispose();
                    updateCommand?.Dispose();

                }
            }

            return rowsAffected;
        }
    }
}
