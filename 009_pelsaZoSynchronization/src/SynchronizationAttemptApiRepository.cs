/*
 * Stores and reads sync bookkeeping in a SQLite database through Dapper: attempts, per-table
 * manifests tied to an attempt, and table records. The Create and Missing methods run prebuilt SQL
 * from SynchronizationApiSql to set up the bookkeeping tables and to detect whether they exist.
 * Each insert method pairs its write with a last_insert_rowid read under one lock. The read
 * methods feed sync decisions: the latest since per table, row counts of critical tables, and
 * which tables need syncing because their latest manifest is incomplete or, when configured, too
 * old. The caller supplies the connection, and Close drops it without closing it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Data.SQLite;
using Dapper;
using pelsaZo.Synchronization.ApiEntities;
using pelsaZo.Synchronization.Exceptions;
using pelsaZo.Synchronization.Resources;
using log4net;
namespace pelsaZo.Synchronization
{
    public class SynchronizationAttemptApiRepository : ISynchronizationAttemptApiRepository, IDisposable
    {
        /// <summary>
        /// Rejects a null connection. The config setting is read once, and any nonzero integer is
        /// stored as a negative day count: "7" and "-7" both become -7, ready for SQLite's
        /// datetime('now', '-7 days'). Zero, a missing value or a non-numeric value leaves the
        /// field null, which turns off the age test in GetTablesWithIncompleteManifests.
        /// </summary>
        public SynchronizationAttemptApiRepository(IDbConnection connection)
        {
            Connection = connection ?? throw new ArgumentNullException("connection");
            
            int daysOfInactivityBeforeForcingTableSynch;
            if (Int32.TryParse(ConfigurationManager.AppSettings["DaysOfInactivityBeforeForcingTableSynch"], out daysOfInactivityBeforeForcingTableSynch)
                && Math.Abs(daysOfInactivityBeforeForcingTableSynch) > 0)
            {
                _daysOfInactivityBeforeForcingTableSynch = Math.Abs(daysOfInactivityBeforeForcingTableSynch) * -1;
            }
        }

        #region Private Members

        /// <summary>
        /// Holds a negative number of days, or null when age-based forcing is off. It is set only
        /// in the constructor.
        /// </summary>
        private int? _daysOfInactivityBeforeForcingTableSynch;
        private IDbConnection Connection { get; set; }
        /// <summary>
        /// A per-instance lock that pairs each write with its following rowid read. It does not
        /// cover writes made through other instances or other code sharing the connection.
        /// </summary>
        private readonly object _lockDBChange = new object();
        #endregion

        #region Local DB table Create/Exists methods

        /// <summary>
        /// Runs the setup SQL for the attempt table and returns Dapper's affected-row count. Any
        /// failure is rethrown as ApiRepositoryException with the original exception as the inner
        /// one.
        /// </summary>
        public int CreateSynchronizationAttempt()
        {
            try
            {
                return Connection.Execute(SynchronizationApiSql.CreateUpdateSynchronizationAttempt);
            }
            catch (Exception ex)
            {
                throw new ApiRepositoryException("CreateSynchronizationAttempt encountered an unexpected exception", ex);
            }
        }

        /// <summary>
        /// Same pattern as CreateSynchronizationAttempt, for the manifest table; the next method
        /// does the same for the table-list table.
        /// </summary>
        public int CreateSynchronizationManifest()
        {
            try
            {
                return Connection.Execute(SynchronizationApiSql.CreateUpdateSynchronizationManifest);
            }
            catch (Exception ex)
            {
                throw new ApiRepositoryException("CreateSynchronizationManifest encountered an unexpected exception", ex);
            }
        }

        public int CreateSynchronizationTable()
        {
            try
            {
                return Connection.Execute(SynchronizationApiSql.CreateUpdateSynchronizationTable);
            }
            catch (Exception ex)
            {
                throw new ApiRepositoryException("CreateSynchronizationTable encountered an unexpected exception", ex);
            }
        }


        /// <summary>
        /// True when the scalar from HasSynchronizationAttempt is 0. Unlike in the Create methods,
        /// exceptions here pass through unwrapped.
        /// </summary>
        public bool MissingSynchronizationAttempt()
        {
            return Connection.ExecuteScalar<int>(SynchronizationApiSql.HasSynchronizationAttempt) == 0;
        }

        /// <summary>
        /// Same zero test as MissingSynchronizationAttempt, for the manifest table here and for the
        /// table-list table in the next method.
        /// </summary>
        public bool MissingSynchronizationManifest()
        {
            return Connection.ExecuteScalar<int>(SynchronizationApiSql.HasSynchronizationManifest) == 0;
        }
        public bool MissingSynchronizationTable()
        {
            return Connection.ExecuteScalar<int>(SynchronizationApiSql.HasSynchronizationTable) == 0;
        }
        #endregion

        #region IDisposable Implementation


        /// <summary>
        /// Only drops the reference. The connection itself is neither closed nor disposed, so its
        /// owner still has to do that, and any later call on this instance fails because Connection
        /// is null.
        /// </summary>
        public void Close()
        {
            Connection = null;

        }

        public void Dispose()
        {
            Close();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        #endregion IDisposable Implementation

        #region SynchronizationTable
        /// <summary>
        /// Returns null when no row has this id.
        /// </summary>
        public SynchronizationTable SelectTable(int synchronizationTableId)
        {
            string sql = "select * from SynchronizationTable where SynchronizationTableId = @SynchronizationTableId";
            var selectTableParameters = new { SynchronizationTableId = synchronizationTableId };
            return Connection.Query<SynchronizationTable>(sql, selectTableParameters).FirstOrDefault();
        }

        /// <summary>
        /// Inserts the caller's id, name and flags, then returns last_insert_rowid read inside the
        /// same lock.
        /// </summary>
        public int InsertTable(SynchronizationTable synchronizationTable)
        {
            var insertTableParameters = new 
            {
                synchronizationTable.CreatedDateTime,
                synchronizationTable.IsDeleted,
                synchronizationTable.IsEnabled,
                synchronizationTable.ModifiedDateTime,
                synchronizationTable.Name,
                synchronizationTable.SynchronizationTableId
            };

            string sql = "insert into SynchronizationTable (SynchronizationTableId, Name, IsEnabled, IsDeleted)" +
                "values (@SynchronizationTableId, @Name, @IsEnabled, @IsDeleted)";
            // The lock keeps another write through this instance from landing between the insert
            // and the rowid read, which would otherwise return the other row's id.
            lock (_lockDBChange)
            {
                Connection.ExecuteScalar<int>(sql, insertTableParameters);
                return GetLastIdEntered();
            }
        }

        /// <summary>
        /// Sets ModifiedDateTime to the current UTC time whatever the entity holds, and finds the
        /// row by SynchronizationTableId.
        /// </summary>
        public int UpdateTable(SynchronizationTable synchronizationTable)
        {
            var updateTableParameters = new 
            {
                synchronizationTable.CreatedDateTime,
                synchronizationTable.IsDeleted,
                synchronizationTable.IsEnabled,
                ModifiedDateTime = DateTime.UtcNow,
                synchronizationTable.Name,
                synchronizationTable.SynchronizationTableId
            };

            string sql = "update SynchronizationTable set ModifiedDateTime = @ModifiedDateTime, " +
                         "IsDeleted = @IsDeleted, IsEnabled = @IsEnabled, Name = @Name where SynchronizationTableId = @SynchronizationTableId ";
            lock (_lockDBChange)
            {
                Connection.ExecuteScalar<int>(sql, updateTableParameters);
                return GetLastIdEntered();
            }
        }
        #endregion
        #region SynchronizationManifest
        public SynchronizationManifest SelectManifest(int synchronizationManifestId)
        {
            string sql = "select * from SynchronizationManifest where SynchronizationManifestId = @SynchronizationManifestId";
            var selectManifestParameters = new { SynchronizationManifestId = synchronizationManifestId };
            return Connection.Query<SynchronizationManifest>(sql, selectManifestParameters).FirstOrDefault();
        }

        /// <summary>
        /// Inserts a manifest that links an attempt and a table under a name, with its since time
        /// and completion flag, and returns the rowid read under the lock.
        /// </summary>
        public int InsertManifest(SynchronizationManifest synchronizationManifest)
        {
            var insertManifestParameters = new 
            {
                synchronizationManifest.CreatedDateTime,
                synchronizationManifest.IsDeleted,
                synchronizationManifest.IsEnabled,
                synchronizationManifest.ModifiedDateTime,
                synchronizationManifest.SynchronizationTableId,
                synchronizationManifest.SynchronizationManifestId,
                synchronizationManifest.SynchronizationAttemptId,
                synchronizationManifest.Name,
                synchronizationManifest.Since,
                synchronizationManifest.IsComplete
            };
            string sql = "insert into SynchronizationManifest (SynchronizationManifestId, SynchronizationAttemptId, SynchronizationTableId, Name, Since, IsComplete, IsEnabled, IsDeleted)" +
                "values (@SynchronizationManifestId, @SynchronizationAttemptId, @SynchronizationTableId, @Name, @Since, @IsComplete, @IsEnabled, @IsDeleted)";
            lock (_lockDBChange)
            {
                Connection.ExecuteScalar<int>(sql, insertManifestParameters);
                return GetLastIdEntered();
            }
        }

        /// <summary>
        /// Unlike UpdateTable, this takes ModifiedDateTime from the entity rather than setting it.
        /// Every listed column is overwritten on the row with the matching
        /// SynchronizationManifestId.
        /// </summary>
        public int UpdateManifest(SynchronizationManifest synchronizationManifest)
        {
            var updateManifestParameters = new
            {
                synchronizationManifest.CreatedDateTime,
                synchronizationManifest.IsDeleted,
                synchronizationManifest.IsEnabled,
                synchronizationManifest.Name,
                synchronizationManifest.ModifiedDateTime,
                synchronizationManifest.SynchronizationTableId,
                synchronizationManifest.SynchronizationManifestId,
                synchronizationManifest.SynchronizationAttemptId,
                synchronizationManifest.Since,
                synchronizationManifest.IsComplete
            };

            string sql = "update SynchronizationManifest set Name = @Name, " +
                         "SynchronizationAttemptId = @SynchronizationAttemptId, SynchronizationTableId = @SynchronizationTableId, " +
                         "Since = @Since, ModifiedDateTime = @ModifiedDateTime, IsComplete = @IsComplete, IsDeleted = @IsDeleted, " +
                         "IsEnabled = @IsEnabled where SynchronizationManifestId = @SynchronizationManifestId";

            lock (_lockDBChange)
            {
                Connection.ExecuteScalar<int>(sql, updateManifestParameters);
                return GetLastIdEntered();
            }
        }

        #endregion
        #region SynchronizationAttempt
        /// <summary>
        /// Returns null when no attempt has this id.
        /// </summary>
        public SynchronizationAttempt SelectAttempt(int synchronizationAttemptId)
        {
            string sql = "select * from SynchronizationAttempt where SynchronizationAttemptId = @SynchronizationAttemptId";
            var selectAttemptParameters = new { SynchronizationAttemptId = synchronizationAttemptId };
            return Connection.Query<SynchronizationAttempt>(sql, selectAttemptParameters).FirstOrDefault();
        }

        /// <summary>
        /// Inserts the attempt's since time, completion flag and enabled and deleted flags, then
        /// returns the rowid read under the lock.
        /// </summary>
        public int InsertAttempt(SynchronizationAttempt synchronizationAttempt)
        {
            var insertAttemptParameters = new
            {
                synchronizationAttempt.CreatedDateTime,
                synchronizationAttempt.IsDeleted,
                synchronizationAttempt.IsEnabled,
                synchronizationAttempt.ModifiedDateTime,
                synchronizationAttempt.SynchronizationAttemptId,
                synchronizationAttempt.Since,
                synchronizationAttempt.IsComplete
            };
            string sql = "insert into SynchronizationAttempt (SynchronizationAttemptId, Since, IsComplete, IsEnabled, IsDeleted)" +
                 "values (@SynchronizationAttemptId, @Since, @IsComplete, @IsEnabled, @IsDeleted)";
            lock (_lockDBChange)
            {
                Connection.ExecuteScalar<int>(sql, insertAttemptParameters);
                return GetLastIdEntered();
            }
        }

        /// <summary>
        /// Overwrites the listed columns, with ModifiedDateTime taken from the entity, on the row
        /// matched by SynchronizationAttemptId.
        /// </summary>
        public int UpdateAttempt(SynchronizationAttempt synchronizationAttempt)
        {
            var updateAttemptParameters = new
            {
                synchronizationAttempt.CreatedDateTime,
                synchronizationAttempt.IsDeleted,
                synchronizationAttempt.IsEnabled,
                synchronizationAttempt.ModifiedDateTime,
                synchronizationAttempt.SynchronizationAttemptId,
                synchronizationAttempt.Since,
                synchronizationAttempt.IsComplete
            };

            string sql = "update SynchronizationAttempt set " +
                "SynchronizationAttemptId = @SynchronizationAttemptId, Since = @Since, " +
                "ModifiedDateTime = @ModifiedDateTime, IsComplete = @IsComplete, IsDeleted = @IsDeleted, " +
                "IsEnabled = @IsEnabled " +
                "where SynchronizationAttemptId = @SynchronizationAttemptId";
            lock (_lockDBChange)
            {
                Connection.ExecuteScalar<int>(sql, updateAttemptParameters);
                return GetLastIdEntered();
            }
        }
        #endregion

        /// <summary>
        /// In SQLite, last_insert_rowid is kept per connection. This returns the rowid of the
        /// latest successful insert on this connection, or 0 if there has been none.
        /// </summary>
        public int GetLastIdEntered()
        {
            string sql = "SELECT last_insert_rowid()";
            return Connection.ExecuteScalar<int>(sql);
        }

        /// <summary>
        /// Creates an open attempt (IsComplete 0, enabled, not deleted) from the given since, which
        /// may be null. It then reads the row back by the returned id, so the caller holds the
        /// stored row with its assigned id.
        /// </summary>
        public SynchronizationAttempt AddNewAttempt(DateTime? dateTime)
        {
            SynchronizationAttempt newAttempt = new SynchronizationAttempt()
            {
                Since = dateTime,
                IsComplete = 0,
                IsEnabled = 1,
                IsDeleted = 0
            };

            int syncAttemptId = InsertAttempt(newAttempt);
            return SelectAttempt(syncAttemptId);
        }

        /// <summary>
        /// A null id throws instead of querying, and an attempt with no manifests gives an empty
        /// list.
        /// </summary>
        public List<SynchronizationManifest> GetAllAttemptManifests(int? synchronizationAttemptId)
        {
            if (synchronizationAttemptId == null)
            {
                throw new ArgumentNullException(nameof(synchronizationAttemptId));
            }

            var selectManifestParameters = new { SynchronizationAttemptId = synchronizationAttemptId };
            string sql = "select * from SynchronizationManifest where SynchronizationAttemptId = @SynchronizationAttemptId";
            return Connection.Query<SynchronizationManifest>(sql, selectManifestParameters).ToList();
        }

        /// <summary>
        /// Picks the attempt with the latest Since. SQLite sorts NULLs last when descending, so an
        /// attempt without a since is chosen only when no attempt has one. An empty table gives
        /// null.
        /// </summary>
        public SynchronizationAttempt GetLastAttempt()
        {
            string sql = "select * from SynchronizationAttempt ORDER BY Since Desc";
            return Connection.QueryFirstOrDefault<SynchronizationAttempt>(sql);
        }

        public List<SynchronizationTableSince> GetCurrentTableLastTimeSince()
        {
            // Only manifests whose name matches a tb_tb abbr, ignoring case, are returned; with
            // group by name each table gets its latest since.
            string sql = "select sm.name, max(sm.since) as since, tt.export_type as exportType " +
                "from SynchronizationManifest sm " +
                " inner join tb_tb tt on upper(tt.abbr) = upper(sm.name) " +
                "where sm.since is not null " +
                " group by sm.name";
            // Any query failure, such as tb_tb not existing yet, gives an empty list instead of an
            // exception.
            try
            {
                return Connection.Query<SynchronizationTableSince>(sql).ToList();
            }
            catch (Exception)
            {
                return new List<SynchronizationTableSince>();
            }
        }

        /// <summary>
        /// Returns one row per critical table. The TableName literals differ, so UNION's duplicate
        /// removal never merges two rows. If any of the three tables is missing, the query throws.
        /// </summary>
        public List<CriticalTableDataValuation> GetCriticalTableValuation()
        {
            string sql = "SELECT COUNT(*) AS RowCount, 'TB_TB' AS TableName FROM TB_TB " +
                "UNION SELECT COUNT(*), 'SERVICES' FROM SERVICES " +
                "UNION SELECT COUNT(*), 'CMDFAC' FROM CMDFAC ";
            return Connection.Query<CriticalTableDataValuation>(sql).ToList();
        }

        public List<string> GetTablesWithIncompleteManifests()
        {
            // relevantDays is used only when the field has a value, so the 0 fallback never
            // reaches the SQL.
            int relevantDays = _daysOfInactivityBeforeForcingTableSynch.HasValue ? _daysOfInactivityBeforeForcingTableSynch.Value : 0;
            // For each manifest name, the subquery picks the row with the highest
            // SynchronizationManifestId. That row is kept when IsComplete is 0.
            string sql = "SELECT sm.Name " +
            "FROM SynchronizationManifest sm " +
            "WHERE sm.SynchronizationManifestId = (" +
                                                   "SELECT MAX(sm2.SynchronizationManifestId) " +
                                                   "FROM SynchronizationManifest sm2 " +
                                                   "WHERE sm2.name = sm.name" +
                                                   ") " +
            "AND (sm.IsComplete = 0 ";

            // With the setting at 7 days, this adds OR datetime(sm.Since) < datetime('now', '-7
            // days') and the same test on CreatedDateTime, so a complete but stale manifest also
            // forces its table. A null Since or CreatedDateTime makes its test NULL, which does
            // not select the row.
            if (_daysOfInactivityBeforeForcingTableSynch.HasValue)
            {
                sql += string.Format("OR datetime(sm.Since) < datetime('now', '{0} days') ", relevantDays) +
                         string.Format("OR datetime(sm.CreatedDateTime) < datetime('now', '{0} days') ", relevantDays);
            }
            // Closes the parenthesis opened after AND. This keeps the OR terms grouped, so the
            // highest-id condition still applies to each of them.
            sql += ") ";
            return Connection.Query<string>(sql).ToList();
        }

        /// <summary>
        /// Returns the first mobiledb_info row as a dynamic object, or null when the table is empty
        /// or the query fails for any reason.
        /// </summary>
        public dynamic GetMobileDbInfo()
        {
            try
            {
                string sql = "select * from mobiledb_info";
                return Connection.Query(sql).FirstOrDefault();
            }
            catch { return null; }
        }


    }
}
