/*
 * Keeps a local SQLite script-tracker table in step with a schema list fetched through a
 * synchronization gateway. CreateScriptTrackerTable runs first so that the table and the version
 * column exist. GetSchemaList then asks the gateway for the rows for a version, inserts each
 * script id not yet tracked, and stores the lowest sub id seen as the next script. Version values
 * come from the executable's file version and are written into SQL text with string.Format.
 */
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.emsWebApi.gateway;
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using pelsaZo.RESTService.ResponseObjects;
using System.Collections.Generic;

namespace pelsaZo.Synchronization.Schema
{


    public interface ISchemaRepository
    {
        void CreateScriptTrackerTable();
        string GetCurrentVersionFromEXE();
        string GetCurrentMobileDbVersion();
        void UpdateMobileDB(string dbVersion);
        void GetSchemaList(string version);
        int NextScriptFromMobileDB();
        void UpdateNextScriptColumn(int nextScript);
    }

    public class SchemaRepository : ISchemaRepository
    {
        private IConnectionManager _connection;
        /// <summary>
        /// Resolved once per process from the application base directory; GetCurrentVersionFromEXE
        /// reads its file version.
        /// </summary>
        private static string _executablePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pelsaZo.exe");
        /// <summary>
        /// Static, so each new repository replaces the gateway shared by all instances, built from
        /// the BaseSynchronizationUrl app setting.
        /// </summary>
        private static ISynchronizationGateway _synchronizationGateway;
        private string _baseSynchronizationUrl;
        public SchemaRepository(IConnectionManager connectionManager)
        {
            _baseSynchronizationUrl = ConfigurationManager.AppSettings["BaseSynchronizationUrl"];

            _connection = connectionManager ?? throw new ArgumentNullException("connectionManager");

            _synchronizationGateway = new SynchronizationGateway(new GatewayConfiguration(),_baseSynchronizationUrl);
        }

        public void CreateScriptTrackerTable()
        {
            using (var cmd = _connection.GetOpenConnection().CreateCommand())
            {

                cmd.CommandText = SynchronizationSchemaSql.CREATECLIENTSCRIPTTRACKER;
                cmd.ExecuteNonQuery();

                DataTable dtDBVersion = new DataTable();
                string strgetMobileDbVersion = SynchronizationSchemaSql.GetMobileDbVersion;
                DataAccessHelper.Fill(_connection, strgetMobileDbVersion, dtDBVersion);

                // The column-adding statement runs only when the version query returns no rows,
                // and it reuses the same command object.
                if (dtDBVersion.Rows.Count == 0)
                {
                    cmd.CommandText = SynchronizationSchemaSql.ADDMOBILEDBVERSIONCOLUMN;
                    cmd.ExecuteNonQuery();
                }

            }
        }

        public string GetCurrentVersionFromEXE()
        {
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(_executablePath);
            if (fileVersionInfo != null)
            {
                if (!string.IsNullOrWhiteSpace(fileVersionInfo.FileVersion))
                {
                    return fileVersionInfo.FileVersion;
                }
            }

            // Empty when the file has no version text, so callers get an empty string rather than
            // null.
            return string.Empty;
        }
        
        public string GetCurrentMobileDbVersion()
        {
            return Convert.ToString(DataAccessHelper.ExecuteScalar(_connection, SynchronizationSchemaSql.GetCurrentMobileDbVersion));
        }

        public void UpdateMobileDB(string dbVersion)
        {
            string strUpdateMobileDbVersion = string.Format(SynchronizationSchemaSql.UpdateMobileDB, dbVersion);
            DataAccessHelper.ExecuteScalar(_connection, strUpdateMobileDbVersion);
        }

        public void UpdateNextScriptColumn(int nextScript)
        {
            string strUpdateNextScriptColumn = string.Format(SynchronizationSchemaSql.UpdateNextScriptColumn, nextScript);
            DataAccessHelper.ExecuteScalar(_connection, strUpdateNextScriptColumn);
        }

        public int NextScriptFromMobileDB()
        {
            // Convert.ToInt32 yields 0 for a null result, so a missing value reads as script 0.
            return Convert.ToInt32(DataAccessHelper.ExecuteScalar(_connection, SynchronizationSchemaSql.GetNextScriptFromMobileDB));
        }
        
        public void GetSchemaList(string version)
        {
                List<SchemaRow> scriptTrackerList = _synchronizationGateway.GetSchemaList(version);

                // Starts from the stored next-script value and only ever lowers it. For example, a
                // stored 12 with incoming sub ids 15, 9 and 11 leaves 9, which is written back.
                int subId = NextScriptFromMobileDB();

                foreach (SchemaRow scriptTrackerRow in scriptTrackerList)
                {
                    if (scriptTrackerRow.SubId < subId)
                    {
                        subId = Convert.ToInt32(scriptTrackerRow.SubId);
                    }
                    // Every row is passed on, including those above the stored value, and
                    // InsertClientScriptTracker skips ids that are already present.
                    InsertClientScriptTracker(scriptTrackerRow.ScriptId.ToString(), scriptTrackerRow.SubId.ToString(), scriptTrackerRow.Version);
                }

            UpdateNextScriptColumn(subId);

        }

        public void InsertClientScriptTracker(string scriptID, string subID, string version)
        {
            DataTable dtScriptTracker = new DataTable();
            string getScriptTrackerUsingScriptId = string.Format(SynchronizationSchemaSql.GetScriptTrackerUsingScriptId, scriptID);
            DataAccessHelper.Fill(_connection, getScriptTrackerUsingScriptId, dtScriptTracker);

            // Taken once per call and formatted into the insert as the current culture's default
            // DateTime text.
            DateTime runOn = DateTime.Now;
            // Only a script id with no tracker row is inserted, and an existing row keeps its sub
            // id, version and run time.
            if (dtScriptTracker.Rows.Count == 0)
            {
                string insertRecord = string.Format(SynchronizationSchemaSql.InsertRecordClientScriptTracker, scriptID, subID, version, runOn);
                DataAccessHelper.ExecuteScalar(_connection, insertRecord);
            }

        }

    }
}
