using log4net;
using Newtonsoft.Json.Linq;
using pelsaZo.Synchronization.Api.Sqlite;
using pelsaZo.Synchronization.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace pelsaZo.Synchronization.Api.Handler
{
    /// <summary>
    /// This class contains the logic to process a received batch of new rows from the server to add to the database. A batch
    /// of rows are sent from the server API to the client when a pull is initiated. Includes logic to see if there are updates
    /// to a row, if so it will update the row. If it does not exist then it will insert it.
    /// </summary>
    public class SqliteDataRowPersistanceHandler : IDataRowPersistenceHandler
    {
        public static readonly ILog _log = LogManager.GetLogger("ApplicationLogger");

        private IPersistDataRepository _persistDataRepository;

        /// <summary>
        /// Constructor expecting the SQLite persistence repository. 
        /// </summary>
        /// <param name="persistDataRepository">IPersistDataRepository - the repository object that will handle the persistance action.</param>
        public SqliteDataRowPersistanceHandler(IPersistDataRepository persistDataRepository)
        {
            _persistDataRepository = persistDataRepository;
        }

        /// <summary>
        /// This method will configure the handler at point of runtime with the PersistanceConfiguration. This will 
        /// allow the handler to process differently for specific scenerios. Primarly for the agency filter.
        /// </summary>
        /// <param name="persistanceConfiguration">PersistanceConfiguration object to tell how to handle. Only AgencyFilter as of 09/20/2018.</param>
        public void Configure(PersistanceConfiguration persistanceConfiguration)
        {
            // For any other repository type, the configuration is ignored.
            if (_persistDataRepository is ServiceMdtFilterAgencyPersistenceRepository)
            {
                var serviceMdtFilterPersistRepository = (ServiceMdtFilterAgencyPersistenceRepository)_persistDataRepository;
                serviceMdtFilterPersistRepository.PersistanceConfiguration = persistanceConfiguration;
            }
        }

        /// <summary>
        /// This method will persist all of the rows provided by the api for the table name provided. Determines if it should be an insert/update.
        /// </summary>
        /// <param name="allRows">List of JObjects containing rows of data to persist.</param>
        /// <param name="tableName">String table name that the data is being persisited to.</param>
        public int PersistRows(List<JObject> allRows, string tableName)
        {
            int processCount = 0;
            // Only a PersistDataRepository, or a type derived from it, can be used here. Any other
            // repository logs an error and returns 0.
            var repository = _persistDataRepository as PersistDataRepository;

            if (repository == null)
            {
                _log.Error("PersistDataRepository is not correct for the SqliteDataRowPersistanceHandler, no records will be processed.");
                return processCount;
            }

            SqliteTable table = repository.GetSqliteTable(tableName);
            // Without a primary key, updates cannot match existing rows, so the table is skipped
            // and 0 is returned without throwing.
            if (!table.HasPK)
            {
                _log.Error(tableName + " does not have a primary key, no records will be processed.");
                return processCount;
            }

            SQLiteCommand insertCommand = repository.CreateInsert(table);
            SQLiteCommand updateCommand = repository.CreateUpdate(table);

            // All rows share one transaction, so a batch is kept whole or not at all. An empty
            // list commits nothing and returns 0.
            using (SQLiteTransaction transaction = repository.Connection.BeginTransaction())
            {
                try
                {
                    foreach (var row in allRows)
                    {
                        // pre-save processing
                        repository.PreSaveProcessing(tableName, row);

                        // make sure the JSON data corresponds with our DataColumn format
                        repository.CorrectRowFormat(tableName, row);

                        int result = 0;
                        // Run an update if the update command exists
                        if (updateCommand != null)
                        {
                            repository.SetParameters(updateCommand, table, row);
                            result = updateCommand.ExecuteNonQuery();
                        }

                        // Run an insert if the update returns 0 results
                        if (result == 0) {
                            repository.SetParameters(insertCommand, table, row);
                            try
                            {
                                insertCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                // A UNIQUE constraint failure on insert only skips that row with a
                                // warning, and the row is still counted. Any other insert error is
                                // rethrown, which rolls back the whole batch.
                                if (ex.Message.StartsWith("constraint failed") && ex.Message.Contains("UNIQUE constraint failed:"))
                                {
                                    _log.Warn(string.Format("Skipping row for {0} insert because it contains a possible duplicate key for {1}", tableName, row), ex);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                        
                        // This counts every row that was handled, including duplicates that were
                        // skipped, so it is not a count of rows written.
                        processCount++;
                    }

                    transaction.Commit();
                }
                catch (PreSaveProcessingException ex)
                {
                    transaction.Rollback();
                    _log.Error("PreSaveProcessing Method encountered an error with " + tableName + ",", ex);
                    throw;
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    _log.Error("Rows for table could not be inserted or updated for " + tableName + ",", ex);
                    throw;
                }
                finally
                {
                    // The commands are disposed on both the commit and the failure paths, before
                    // the transaction itself is disposed.
                    if (insertCommand != null)
                        insertCommand.Dispose();

                    if (updateCommand != null)
                        updateCommand.Dispose();
                }
            }

            return processCount;
        }
    }
}
