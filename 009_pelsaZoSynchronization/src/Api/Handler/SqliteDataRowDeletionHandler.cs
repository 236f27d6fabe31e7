/*
 * Applies queued deletes to a local SQLite table. DeleteRows reads the pending rows for a table
 * name from the repository and maps that name through a small alias dictionary to find the target
 * table. It then hands the rows to RemoveRows, which runs one parameterized delete per row inside
 * a single transaction. The queue is cleared only when RemoveRows did not roll back. That outcome
 * is passed back through a shared instance flag, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Synchronization.Api.Sqlite;
using log4net;

namespace pelsaZo.Synchronization.Api.Handler
{
    public class SqliteDataRowDeletionHandler : IDataRowDeleteHandler
    { 
        public static readonly ILog _log = LogManager.GetLogger("ApplicationLogger");

        private IDeleteDataRepository _deleteDataRepository;
        /// <summary>
        /// Written by RemoveRows, reset to false at its start and set on rollback, then read by
        /// DeleteRows right after the call returns.
        /// </summary>
        private bool _removeRowsRolledBack;
        /// <summary>
        /// Maps a queued-delete table name to the local table the rows are deleted from. For
        /// example, deletes queued under SERVICE_USER are applied to USERS, while the queue is
        /// still read and cleared under SERVICE_USER.
        /// </summary>
        private Dictionary<string, string> _deleteValuePairs = new Dictionary<string, string>()
        {
            { "SERVICE_USER", "USERS"}
        };

        public SqliteDataRowDeletionHandler(IDeleteDataRepository deleteDataRepository)
        {
            _deleteDataRepository = deleteDataRepository;
        }

        public int DeleteRows(string tableName)
        {
            var rowsDeleted = 0;

            var tableNameToUse = tableName;
            if (_deleteValuePairs.ContainsKey(tableName))
            {
                tableNameToUse = _deleteValuePairs[tableName];
            }

            try
            {
                // The queue is read and later cleared under the caller's name, not the mapped one.
                var deletesToApply = _deleteDataRepository.GetRowsFromCodeTableDeletes(tableName);
                if (deletesToApply.Any())
                {
                    // Only the table metadata lookup uses the mapped name.
                    var sqliteTable = _deleteDataRepository.GetSqliteTable(tableNameToUse);
                    rowsDeleted += this.RemoveRows(sqliteTable, deletesToApply);
                    // Pending deletes are kept when RemoveRows rolled back, so they are applied on a
                    // later pass; RemoveRows logs its own failures instead of throwing.
                    if (!_removeRowsRolledBack)
                    {
                        _deleteDataRepository.DeleteRowsFromCodeTableDeletes(tableName);
                    }
                }
            }
            catch (Exception ex)
            {
                 // Failures in reading or clearing the queue are logged and swallowed. The
                 // returned count is then 0 unless RemoveRows had already finished.
                 _log.Error("Error deleting rows for table " + tableName + ".", ex);
            }
            return rowsDeleted;
        }

        /// <summary>
        /// Returns the sum of ExecuteNonQuery results, so three queued rows each matching one
        /// record give 3. The early returns below give 0 and leave the rolled-back flag false, so
        /// DeleteRows still clears the queue afterwards.
        /// </summary>
        public int RemoveRows(SqliteTable sqliteTable, IEnumerable<object> rowsToDelete)
        {
            var rowsDeleted = 0;
            _removeRowsRolledBack = false;

            if (_deleteDataRepository == null)
            {
                _log.Error("DeleteDataRepository is not correct for the SqliteDataRowDeletionHandler, no records will be processed.");
                return rowsDeleted;
            }

            var sqliteCommand = _deleteDataRepository.CreateDelete(sqliteTable);
            if (sqliteCommand == null)
            {
                _log.Error("A delete command could not be created for " + sqliteTable.TableName + ".");
                return rowsDeleted;
            }
            using (var transaction = _deleteDataRepository.Connection.BeginTransaction())
            {
                try
                {
                    // One command is reused for every row, and SetParameters rebinds its values
                    // from each dynamic row before it runs.
                    foreach (dynamic row in rowsToDelete)
                    {
                        _deleteDataRepository.SetParameters(sqliteCommand, sqliteTable, row);
                        rowsDeleted += sqliteCommand.ExecuteNonQuery();
                    }
                    // Commits only after every row's delete has succeeded.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Any failure undoes all deletes of this call. The count of deletes executed
                    // before the failure is still returned.
                    _log.Error("Error deleting rows for table " + sqliteTable.TableName + ".", ex);
                    _removeRowsRolledBack = true;
                    transaction.Rollback();
                }
            }
            return rowsDeleted;
        }

    }
}
