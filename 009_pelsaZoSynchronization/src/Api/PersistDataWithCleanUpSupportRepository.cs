/*
 * Adds a clean-up step to the base persistence repository: local SQLite rows whose primary key is
 * missing from a supplied row set are deleted. SetInitialTableRecordCount must run before
 * TryCleanUp, because the count it stores in the shared field decides whether clean-up runs at
 * all. Both methods read the whole table through Dapper on the base connection, and both log
 * failures instead of throwing.
 */
using Dapper;
using pelsaZo.Synchronization.Api.Sqlite;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace pelsaZo.Synchronization.Api
{
    public class PersistDataWithCleanUpSupportRepository : PersistDataRepository, IPersistDataRepository
    {
        /// <summary>
        /// This count stays zero until a count succeeds. If counting throws, the field keeps its
        /// earlier value.
        /// </summary>
        private int _initialRowsCount;

        public PersistDataWithCleanUpSupportRepository(IDbConnection connection) : base(connection)
        {
        }

        public override void SetInitialTableRecordCount(SqliteTable sqliteTable)
        {
            if (sqliteTable == null)
            {
                _log.Warn("A SqliteTable is required. Clean up was not done.");
                return;
            }

            try
            {
                _initialRowsCount = GetAllRows(sqliteTable).Count();
            }
            catch (Exception ex)
            {
                _log.Error($"Exception encountered processing row count for table:{sqliteTable.TableName}.", ex);
            }
        }

        /// <summary>
        /// Remove Rows from SQLite that do not have a matching PK in the provided rows.
        /// </summary>
        /// <param name="allRows"></param>
        /// <param name="sqliteTable"></param>
        public override void TryCleanUp(List<JObject> allRows, SqliteTable sqliteTable)
        {
            // A table that was empty at the start has nothing stale to remove. This check also
            // stops clean-up when no count was ever taken, since the field defaults to zero.
            if (_initialRowsCount == 0)
            {
                _log.Info("Skipping the cleanup, initial rows found are zero. Skipping the cleanup.");
                return;
            }

            if (sqliteTable == null)
            {
                _log.Warn("A SqliteTable is required. Clean up was not done.");
                return;
            }

            if (allRows == null)
            {
                _log.Warn($"Invalid rows provided. Table:{sqliteTable.TableName} cannot be deleted.");
                return;
            }

            try
            {
                _log.Info($"Starting cleanup for TABLE:{sqliteTable.TableName}");

                var currentRows = GetAllRows(sqliteTable);

                var missingKeys = GetMissingKeys(sqliteTable, allRows, currentRows);

                if (missingKeys.Any())
                {
                    _log.Debug($"Removing keys from table:{sqliteTable.TableName} keys: {string.Join(",", missingKeys)}");

                    DeleteRows(sqliteTable, missingKeys);
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Clean up for Table:{sqliteTable.TableName} failed.", ex);
            }
        }
        private List<string> GetMissingKeys(SqliteTable sqliteTable, List<JObject> allRows, List<dynamic> currentRows)
        {
            // Only the table's single PrimaryKey column is matched, so the key is not treated as a
            // composite.
            var key = sqliteTable.PrimaryKey.name;

            // A supplied row that has no such field yields a null key.
            var allCloudKeys = allRows.Select(row => row[key]?.ToString());

            var localKeys = currentRows.Select<dynamic, string>(row =>
            {
                var expandoObject = (IDictionary<string, dynamic>)row;

                return expandoObject[key]?.ToString();
            });

            // Except is a set difference that also drops duplicates. For example, local keys
            // "1","2","3" against supplied keys "2","3" give "1". Keys are compared as strings, so
            // both sides must render the same value identically.
            var missingKeys = localKeys.Except(allCloudKeys);

            return missingKeys.ToList();
        }

        private List<dynamic> GetAllRows(SqliteTable sqliteTable)
        {
            var query = $"select * from {sqliteTable.TableName}";

            return Connection.Query<dynamic>(query).ToList();
        }

        private void DeleteRows(SqliteTable sqliteTable, List<string> keysToRemove)
        {
            // Dapper expands the list into an IN clause with one parameter per key.
            var query = $"delete from {sqliteTable.TableName} where {sqliteTable.PrimaryKey.name} in @keys";

            Connection.Execute(query, new { keys = keysToRemove });
        }
    }
}
