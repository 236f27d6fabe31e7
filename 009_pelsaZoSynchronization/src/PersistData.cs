/*
 * Upserts a batch of JSON rows into a local SQLite table through an IPersistDataRepository, all
 * inside one transaction. For each row it runs the update command and inserts only when no record
 * was affected. Tables without a primary key are skipped and report zero rows.
 */
using Dapper;
using pelsaZo.Synchronization.Api;
using pelsaZo.Synchronization.Errors;
using pelsaZo.Synchronization.Exceptions;
using pelsaZo.Synchronization.Extensions;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using pelsaZo.Synchronization.Api.Sqlite;

namespace pelsaZo.Synchronization
{
    public class PersistData : IDisposable
    {
        public DataTable _dataTable;
        const string _sqlKeyPrefix = "SQL_";
        private readonly IPersistDataRepository _persistDataRepository = null;
        public static readonly ILog _log = LogManager.GetLogger("ApplicationLogger");

        public PersistData(IPersistDataRepository persistDataRepository)
        {
            // A null repository fails at construction rather than at the first ProcessRows call.
            _persistDataRepository = persistDataRepository ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Saves the rows.
        /// </summary>
        /// <param name="allRows">rows</param>
        /// <returns>number of rows</returns>
        public int ProcessRows(List<JObject> allRows, string tableName)
        {
            SqliteTable sqliteTable = _persistDataRepository.GetSqliteTable(tableName);

            // Without a primary key nothing is written and 0 is returned.
            if (!sqliteTable.HasPK)
                return 0;

            int iCount = 0;
            // The transaction is begun on the repository's Connection, so that connection must
            // already be open.
            using (var dbTransaction = _persistDataRepository.Connection.BeginTransaction())
            {

                using (SQLiteCommand insertCommand = _persistDataRepository.CreateInsert(sqliteTable))
                {
                    using (SQLiteCommand updateCommand = _persistDataRepository.CreateUpdate(sqliteTable))
                    {
                        try
                        {
                            foreach (var rowToPersist in allRows)
                            {
                                // attempt to find a record in db
                                int update = 0;
                                // When CreateUpdate returns null, update stays 0 and every row
                                // goes straight to the insert command.
                                if (updateCommand != null)
                                {
                                    _persistDataRepository.SetParameters(updateCommand, sqliteTable, rowToPersist);
                                    update = updateCommand.ExecuteNonQuery();
                                }

                                // The affected-row count decides the path. A row whose key already
                                // exists updates 1 record and skips the insert, while a new key
                                // updates 0 records and is inserted.
                                if (update == 0)
                                {
                                    _persistDataRepository.SetParameters(insertCommand, sqliteTable, rowToPersist);
                                    insertCommand.ExecuteNonQuery();
                                }

                                // Counts every row processed, whether it was updated or inserted.
                                iCount++;
                            }
                            dbTransaction.Commit();
                        }
                        catch
                        {
                            // Handle errors
                            dbTransaction.Rollback();
                            // Any exception rolls back the whole batch before being rethrown, so
                            // no part of it is committed.
                            throw;
                        }
                    }
                }
            }

            return iCount;
        }



        public void Close()
        {
            if (_dataTable != null)
            {
                _dataTable = null;
            }
        }

        public void Dispose()
        {
            Close();
            // Blocks until pending finalizers have run, then forces a full collection.
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
