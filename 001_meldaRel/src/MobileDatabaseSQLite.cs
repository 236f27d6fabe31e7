using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;
using pelsaZo.Common.Logger;
using pelsaZo.Database;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;

namespace meldaRel
{
    /// <summary>
    /// Database class that functions the same way as Database class except the file is a SQLite db and doesn't have 
    /// access to SQL Server.
    /// </summary>
    public class MobileDatabaseSQLite: IMobileDatabase
    {
        #region Private Members
        private readonly IConnectionManager _connectionManager;
        /// <summary>
        /// This one table instance is filled and returned by GetServiceSettings, so every caller
        /// gets the same object back.
        /// </summary>
        readonly DataTable serviceSettings = new DataTable("SERVICES");
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionManager">Connection manager for the database file.</param>
        public MobileDatabaseSQLite(IConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Grants modify rights on the database file to everyone.
        /// </summary>
        private void setPermissions()
        {
            // Windows ACLs only; elsewhere (Mono on Linux) the file keeps its own permissions.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            // WorldSid is the Everyone group. A well-known SID like this needs no domain, so null
            // is accepted.
            SecurityIdentifier world = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            FileSecurity securitySettings = File.GetAccessControl(_connectionManager.DatabaseFilePath);

            // The rule is added to the rules the file already has. Modify includes read, write and
            // delete.
            securitySettings.AddAccessRule(new FileSystemAccessRule(world, FileSystemRights.Modify, AccessControlType.Allow));

            // Rule changes only take effect once the security object is written back to the file.
            File.SetAccessControl(_connectionManager.DatabaseFilePath, securitySettings);
        }
        #endregion

        #region IDatabase Members

        /// <summary>
        /// Deletes the database.
        /// </summary>
        public void Delete()
        {
            // The open and pooled connections to the file are let go first, so the file can be
            // deleted and the next connection opens the new one.
            _connectionManager.CloseConnection();
            SQLiteConnection.ClearAllPools();
            File.Delete(_connectionManager.DatabaseFilePath);
        }

        /// <summary>
        /// Creates a new SQLite database.  Will not recreate existing database.
        /// </summary>
        public void Create()
        {
            Create(false);
        }

        /// <summary>
        /// Creates a new SQLite database with the seed tables/setup.
        /// Allows overwrite if desired.
        /// </summary>
        /// <param name="allowOverwrite">allow for overwrite of existing SQLite database</param>
        public void Create(bool allowOverwrite)
        {
            // Deleting first means that, with overwrite, an existing file never reaches the exists
            // check below.
            if (allowOverwrite)
                Delete();

            // Without overwrite, an existing file is an error rather than something to skip.
            if (DatabaseExists())
            {
                throw new ComConfigurationException($"pelsaZo Database {_connectionManager?.DatabaseFilePath} already exists");
            }

            // The file must exist before setPermissions can read its ACL, so that call stays after
            // this block.
            using (var command = _connectionManager.GetOpenConnection().CreateCommand())
            {
                //create management tables.
                command.CommandText = "CREATE TABLE [MOBILEDB_INFO] ([DatabaseCreated] int NULL, [LastUpdate] nvarchar(50) NULL, [NextScript] int NULL, [NextTable] nvarchar(100) NULL, [PercentComplete] int NULL, [DeviceID] int NULL)";
                command.ExecuteNonQuery();

                // DatabaseCreated and NextScript start at -1, and DeviceID stays NULL. LastUpdate
                // holds local time as text in month.day.year form with a two-digit UTC offset.
                command.CommandText = string.Format("insert into mobiledb_info (DatabaseCreated, LastUpdate, NextScript, NextTable, PercentComplete) values (-1,'{0:MM.dd.yyyy HH:mm:ss zz}',-1,NULL,NULL)", System.DateTime.Now);
                command.ExecuteNonQuery();

                command.CommandText = "PRAGMA synchronous = OFF;";
                command.ExecuteNonQuery();
                command.CommandText = "PRAGMA journal_mode = MEMORY;";
                command.ExecuteNonQuery();
            }
            setPermissions();
        }

        /// <summary>
        /// Does file exists based on filepath.
        /// </summary>
        /// <returns>True if file exists.</returns>
        public bool DatabaseExists()
        {
            return File.Exists(_connectionManager.DatabaseFilePath);
        }

        public string GetConnectionString()
        {
            return _connectionManager.ConnectionString;
        }

        /// <summary>
        /// Get the name.
        /// </summary>
        /// <returns>Name of the database.</returns>
        public string GetName()
        {
            // Every ".DB" anywhere in the upper-cased path is removed, and directories are kept.
            // For example, "c:\data\mobile.db" becomes "C:\DATA\MOBILE".
            return _connectionManager.DatabaseFilePath.ToUpper().Replace(".DB", "");
        }

        /// <summary>
        /// Throws an exception is the database file does not exist..
        /// </summary>
        public void ThrowIfNotExists()
        {
            if (!DatabaseExists())
            {
                throw new ComConfigurationException($"Database: {_connectionManager.DatabaseFilePath} does not exist.");
            }
        }

        public DataTable GetServiceSettings()
        {
            // The shared serviceSettings instance is refilled here and returned, not a copy.
            DataAccessHelper.Fill(_connectionManager, "select * from services", serviceSettings);
            return serviceSettings;
        }

        public int GetCommandID()
        {
            // Only the first services row is read. Convert.ToInt32 turns a null result into 0.
            return Convert.ToInt32(DataAccessHelper.ExecuteScalar(_connectionManager, "select cmdfac_id from services"));
        }

        public int GetRegionID()
        {
            return Convert.ToInt32(DataAccessHelper.ExecuteScalar(_connectionManager, "select region_id from services"));
        }

        public string GetLogoutTime(int userId)
        {
            // Convert.ToString turns a null result into an empty string.
            return Convert.ToString(DataAccessHelper.ExecuteScalar(_connectionManager, $"select logout_date from users where user_id = {userId}"));
        }

        public string GetLoginTime(int userId)
        {
            return Convert.ToString(DataAccessHelper.ExecuteScalar(_connectionManager, $"select login_date from users where user_id = {userId}"));
        }

        public int GetServiceID()
        {
            return Convert.ToInt32(DataAccessHelper.ExecuteScalar(_connectionManager, "select service_id from services"));
        }


        public int GetLastUser()
        {
            int selectedUser = 0;
            // This takes the user from the most recent audit row by dt. With no result the method
            // returns 0.
            object scalar = DataAccessHelper.ExecuteScalar(_connectionManager, "select user_id from audit_all_mobile group by dt order by dt desc limit 1;");
            if (scalar != null)
                selectedUser = Convert.ToInt32(scalar.ToString());
            return selectedUser;
        }

        /// <summary>
        /// Gets the primary key column name for a given table. 
        /// </summary>
        /// <param name="tablename">Name of the table.</param>
        /// <returns>Primary key column for the table if found else 'ID'.</returns>
        public string GetIdColumn(string tablename)
        {
            // Establish default.
            string id = "ID";
            // Single quotes are doubled so a name holding an apostrophe stays one literal. Both
            // sides are upper-cased, so the match ignores case.
            string sql = "select pk_field from tb_tb where upper(abbr) = '" + tablename.ToUpper().Replace("'", "''") + "'";

            // See if default matches the table structure.
            object scalar = DataAccessHelper.ExecuteScalar(_connectionManager, sql);

            // A null or blank pk_field keeps the "ID" default.
            if (!string.IsNullOrWhiteSpace(scalar?.ToString()))
            {
                id = scalar.ToString();
            }
            return id;
        }

        /// <summary>
        /// Tests if this PRID number exists in the current database.
        /// </summary>
        /// <param name="localprid">PRID of the chart to test, the localprid, the matching prid will not be in the device database</param>
        /// <returns>Returns true if this prid exists in the database.</returns>
        public bool ChartExists(ulong localprid)
        {
            bool exists = false;
            // A ulong formats as plain digits, so the value needs no quoting.
            var sql = string.Format("select prid from PR_MAIN where prid={0}",localprid);
            object scalar = DataAccessHelper.ExecuteScalar(_connectionManager, sql);
            if (!string.IsNullOrWhiteSpace(scalar?.ToString()))
            {
                exists = true;
            }
            return exists;
        }

        /// <summary>
        /// Sets the machine id for the comm database file.
        /// </summary>
        /// <param name="machineId">The machine id.</param>
        public void SetMachineId(string machineId)
        {
            // A null machineId writes an empty string, not NULL. The update touches every row of
            // mobiledb_info.
            string sql = "update mobiledb_info set machineid = '" + machineId?.Replace("'", "''") + "'";
            DataAccessHelper.ExecuteScalar(_connectionManager, sql);
        }

        /// <summary>
        /// Gets the machine id of the database.
        /// </summary>
        /// <returns>Machine Id of the comm database file.</returns>
        public string GetMachineId()
        {
            string sql = "select machineid from mobiledb_info";
            return DataAccessHelper.ExecuteScalar(_connectionManager, sql).ToString();
        }

        /// <summary>
        /// Returns the rows of the given table, optionally filtered by a where clause.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public DataRow[] Lookup(string tableName, string where = "")
        {
            // The where text is put into the SQL as given. An empty or blank value means no
            // filter.
            DataTable lookup = new DataTable(tableName);
            string whereString = string.Empty;
            if (!string.IsNullOrWhiteSpace(where))
            {
                whereString = "where " + where;
            }
            DataAccessHelper.Fill(_connectionManager, "select * from " + tableName + " " + whereString, lookup);
            return lookup.Select();
        }

        public int GetChartCount()
        {
            int count = 0;
            string sql = "select count(prid) from pr_main";
            object scalar = DataAccessHelper.ExecuteScalar(_connectionManager, sql);
            if (scalar != null)
            {
                count = Convert.ToInt32(scalar);
            }
            return count;
        }

        public bool CheckPermission(int privID, int userID)
        {
            bool permitted = false;
            // Any positive count grants the privilege, so one role carrying it is enough.
            // Duplicate role links do no harm.
            string sql = string.Format("select count(r.role_id) from sec_role_user sru, sec_role r, sec_role_priv srp where sru.user_id={0} and sru.role_id = r.role_id and r.role_id = srp.role_id and srp.priv_id = {1}", userID.ToString(), privID);
            object scalar = DataAccessHelper.ExecuteScalar(_connectionManager, sql);
            if (scalar != null)
            {
                if (Convert.ToInt32(scalar) > 0)
                {
                    permitted = true;
                }
            }
            return permitted;
        }

        /// <summary>
        /// Log DB messages to a DBLog file.
        /// </summary>
        public void LogDB(string message)
        {
            string logMessage = "";
            logMessage = DateTime.Now.ToString() + ": " + message + Environment.NewLine;


            // The relative path resolves against the current working directory. The file is opened
            // for append and closed on every call, so it stays unlocked between messages.
            TextWriter tw = TextWriter.Synchronized(new StreamWriter("DBLog.txt", true));
            tw.Write(logMessage);
            tw.Close();
            tw.Dispose();
        }
        #endregion

        #region Table/Column column managment

        /// <summary>
        /// Returns a matching <see cref="DataTable"/> direct from the database based on the tableName provided.  
        /// Returns all columns.
        /// </summary>
        /// <param name="tableName">Table to return</param>
        /// <returns>Matching <see cref="DataTable"/></returns>
        public DataTable GetDataTable(string tableName)
        {
            return GetDataTable(tableName, null);
        }

        /// <summary>
        /// Returns a matching <see cref="DataTable"/> direct from the database based on the tableName provided.  
        /// All columns are returned.
        /// </summary>
        /// <param name="tableName">Table to return</param>
        /// <returns>Matching <see cref="DataTable"/></returns>
        public DataTable GetDataTable(string tableName, string[] columnNames)
        {
            // An empty name is rejected too, even though the exception type is
            // ArgumentNullException.
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName", "tableName cannot be null.");
            }

            DataTable localTable = new DataTable(tableName);
            string selectText = "select * from  " + tableName;
            DataAccessHelper.Fill(_connectionManager, selectText, localTable);

            return localTable;
        }

        /// <summary>
        /// Tests for the existence of a column in a table of the current database.
        /// </summary>
        /// <param name="tablename">Name of table to test.</param>
        /// <param name="columnname">Name of column to test.</param>
        /// <returns>True if the column exists.</returns>
        public bool ColumnExists(string tablename, string columnname)
        {
            bool exists = false;
            var table = new DataTable();
            // Any returned row means the column exists, and both names are compared
            // case-insensitively. The type text before any "(" is lowercased; for example,
            // "NVARCHAR(50)" gives "nvarchar".
            string sql = "select m.name table_name, p.name column_name, lower(case when instr(p.type,'(') >0 then substr(p.type,1, instr(p.type,'(')-1) else p.type end) as Datatype FROM sqlite_master AS m JOIN pragma_table_info(m.name) p where upper(m.name) = '" + tablename.ToUpper().Replace("'", "''") + "' and upper(p.name)= '" + columnname.ToUpper().Replace("'", "''") + "'";
            DataAccessHelper.Fill(_connectionManager, sql, table);
            if (table.Rows.Count > 0)
            {
                exists = true;
            }

            return exists;
        }

        public void CreateColumn(string tablename, string columnname, string datatype)
        {
            // Added columns are always nullable, so existing rows simply get NULL.
            string sql = "alter table " + tablename.ToUpper() + " add " + columnname + " " + datatype + " null;";
            DataAccessHelper.ExecuteNonQuery(_connectionManager, sql);
        }
        #endregion

        #region NEMSIS Export Calls

        public void UpdateMobileExportStatus(DateTime timestamp, int success, Version version)
        {
            // The table keeps at most one row: the previous status is removed before inserting. If
            // the insert then fails, the table is left empty.
            DataAccessHelper.ExecuteNonQuery(_connectionManager, "delete from MOBILEDB_EXPORT_INFO");

            var insert = "insert into MOBILEDB_EXPORT_INFO(LAST_UPDATED, STATUS, VERSION) values(@LAST_UPDATED, @STATUS, @VERSION)";
            // The version is stored as text. GetLastNEMSISSuccessfulUpdate compares against the
            // same ToString form.
            var para = new List<DatabaseHelperParameter>() { new DatabaseHelperParameter("@LAST_UPDATED", timestamp), new DatabaseHelperParameter("@STATUS", success), new DatabaseHelperParameter("@VERSION", version.ToString()) };

            DataAccessHelper.ExecuteNonQuery(_connectionManager, insert, para);
        }

        /// <summary>
        /// Retypes local columns that SQLite declares as blob or varbinary to byte arrays, so
        /// binary data loads as bytes.
        /// </summary>
        public void SpecialCaseCorrectTable(DataSet localTables)
        {
            DataTable columnTypesSpecial = new DataTable();


            //Handle Columns that are blobs and varbinarys
            string sqlSpecial = "SELECT m.name as table_name, \r\n" +
                                          "p.name as column_name,\r\n" +
                                          "case \r\n" +
                                          "\twhen instr(p.type,'(') >0 then \r\n" +
                                          "\t\tsubstr(p.type,1, instr(p.type,'(')-1)\r\n" +
                                          "\telse p.type \r\n" +
                                          "end as Data_type" +
                                          "\r\n" +
                                        "FROM \r\n" +
                                          "sqlite_master AS m\r\n" +
                                        "JOIN \r\n" +
                                          "pragma_table_info(m.name) AS p\r\n" +
                                        "Where lower(p.type) = 'blob' or lower(p.type) = 'varbinary';";

            DataAccessHelper.Fill(_connectionManager, sqlSpecial, columnTypesSpecial);

            for (int i = 0; i < localTables.Tables.Count; i++)
            {
                DataTable localTable = localTables.Tables[i];
                // DataTable.Select and column lookups ignore case by default. That lets the
                // upper-cased name and "TABLE_NAME" match the query's lowercase alias.
                DataRow[] columnList = columnTypesSpecial.Select("TABLE_NAME = '" + localTable.TableName.ToUpper() + "'");
                if (columnList.Length > 0)
                {
                    foreach (DataRow row in columnList)
                    {
                        if (row["DATA_TYPE"].ToString().ToLower().Equals("blob") && localTable.Columns.Contains(row["COLUMN_NAME"].ToString()))
                        {
                            // ADO.NET refuses to change DataType on a column that already holds
                            // data, so this must run before rows are loaded.
                            localTable.Columns[row["COLUMN_NAME"].ToString()].DataType = Type.GetType("System.Byte[]");
                        }
                        if (row["DATA_TYPE"].ToString().ToLower().Equals("varbinary") && localTable.Columns.Contains(row["COLUMN_NAME"].ToString()))
                        {
                            localTable.Columns[row["COLUMN_NAME"].ToString()].DataType = Type.GetType("System.Byte[]");
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Imports Central Data.  Validates against local columns no longer used.
        /// </summary>
        /// <param name="fillTable"></param>
        /// <returns></returns>
        public int ImportLocalDataFromTable(DataTable fillTable)
        {
            int retValue = 0;

            // An empty central table leaves local rows untouched and returns 0.
            if (fillTable.Rows.Count > 0)
            {
                LogManager.GetLogger(LogType.MOBILE_UPDATE_PROCESSOR).Info("Table " + fillTable.TableName + " is importing " + fillTable.Rows.Count + " rows.");
                // This runs before the delete, so a failure reading the local columns leaves the
                // local rows in place.
                string validationString = GetColumnsInLocalTable(fillTable).SelectNodes("/RESULTS/COLUMNS")[0].InnerXml;
                DbConnection con = _connectionManager.GetOpenConnection();
                string tableName = fillTable.TableName;
                string sql = string.Empty;
                try
                {
                    using (DbCommand command = con.CreateCommand())
                    {
                        //Clear local table for import.
                        sql = "DELETE FROM [" + tableName + "];";
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }

                }
                catch (Exception e)
                {
                    LogManager.GetLogger(LogType.MOBILE_UPDATE_PROCESSOR).Warn("Deleting all data from " + fillTable.TableName + " has failed.", e);

                    //At this point something has gone seriously wrong and the database isn't trustworthy.
                    //This should reset the update attempt
                    throw new ComConfigurationException("Preparing for update to " + tableName + ". " + e.Message + " SQL: " + sql + " DS: " + fillTable.DataSet.GetXml());
                }

                try
                {
                    // The select only gives the command builder the local schema it needs to
                    // generate the INSERT.
                    using (DbDataAdapter adapter = _connectionManager.CreateDataAdapter("SELECT * FROM [" + tableName + "]", _connectionManager))
                    {
                        DbCommandBuilder builder = _connectionManager.CreateCommandBuilder(adapter);

                        //first get the missing columns
                        DbCommand com = builder.GetInsertCommand();
                        // The generated insert has one parameter per local column. Local columns
                        // missing from the central table are added so every parameter has a
                        // source; they hold DBNull in the existing rows.
                        foreach (DbParameter para in com.Parameters)
                        {
                            bool contains = false;
                            foreach (DataColumn col in fillTable.Columns)
                            {
                                // Matching ignores case, so "Prid" and "PRID" count as the same
                                // column.
                                if (col.ColumnName.Equals(para.SourceColumn, StringComparison.OrdinalIgnoreCase))
                                {
                                    contains = true;
                                    break;
                                }
                            }
                            if (contains == false)
                            {
                                // GetDbType throws for unmapped types such as Currency or
                                // DateTimeOffset. The catch below then aborts the import.
                                fillTable.Columns.Add(new DataColumn(para.SourceColumn, GetDbType(para.DbType)));
                            }
                        }
                        // Update inserts only rows in the Added state. Rows already accepted as
                        // Unchanged are not written.
                        adapter.Update(fillTable);
                        retValue = 1;
                    }
                }
                catch (Exception e)
                {
                    LogManager.GetLogger(LogType.MOBILE_UPDATE_PROCESSOR).Error("Attempt to import data into " + fillTable.TableName + " has failed.", e);
                    // sql still holds the DELETE statement at this point.
                    LogManager.GetLogger(LogType.MOBILE_UPDATE_PROCESSOR).Info(sql ?? "");

                    //At this point something has gone seriously wrong and the database isn't trustworthy.
                    //This should reset the update attempt
                    throw new ComConfigurationException("Updating table " + tableName + " failed. " + e.Message + " SQL: " + sql + " DS: " + fillTable.DataSet.GetXml());
                }
                finally
                {
                    con.Close();
                }
            }
            else
            {
                LogManager.GetLogger(LogType.MOBILE_UPDATE_PROCESSOR).Info("Table " + fillTable.TableName + " skipped no data found to import.");
            }
            return retValue;
        }

        /// <summary>
        /// Maps a provider DbType to the CLR type used for added DataColumns. Any type not listed
        /// throws.
        /// </summary>
        public static Type GetDbType(DbType type)
        {
            switch (type)
            {
                case DbType.AnsiString:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                    return typeof(string);
                case DbType.Boolean:
                    return typeof(bool);
                case DbType.Byte:
                    return typeof(byte);
                case DbType.Date:
                case DbType.DateTime:
                case DbType.Time:
                    return typeof(DateTime);
                case DbType.Decimal:
                case DbType.VarNumeric:
                    return typeof(decimal);
                case DbType.Double:
                    return typeof(double);
                case DbType.Guid:
                    return typeof(Guid);
                case DbType.Int16:
                    return typeof(short);
                case DbType.Int32:
                    return typeof(int);
                case DbType.Int64:
                    return typeof(long);
                case DbType.Object:
                    return typeof(object);
                case DbType.SByte:
                    return typeof(byte);
                case DbType.Single:
                    return typeof(float);
                case DbType.Binary:
                    return typeof(Byte[]);
                default:
                    throw new Exception("Type " + type.ToString() + " is not matched.");
            }
        }

        public DataColumnCollection GetColumnsFromLocalTable(string tableName)
        {
            DataTable table = new DataTable();

            try
            {
                // Only the schema is needed, so one row is enough. If the table is missing, an
                // empty collection is returned and every central column is then reported as
                // missing.
                string selectText = "select * from " + tableName.ToUpper() + " LIMIT 1";

                DataAccessHelper.Fill(_connectionManager, selectText, table);
            }
            catch (SQLiteException e)
            {
                if (!e.Message.Contains("specified table does not exist"))
                {
                    // utilized to check the create tables 
                    throw new ComCommunicationsException(e.Message);
                }
            }
            return table.Columns;
        }

        /// <summary>
        /// Returns the table columns.  Overwrites old method has additional logic for missing columns not in DB.
        /// </summary>
        /// <param name="fillTable">Central table.</param>
        /// <returns>Local intersecting table columns.</returns>
        public XmlDocument GetColumnsInLocalTable(DataTable fillTable)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement resultsNode = doc.CreateElement("RESULTS");
            doc.AppendChild(resultsNode);
            int index = 0;
            string returnColumnList = "";

            DataColumnCollection centerColumns = fillTable.Columns;
            DataColumnCollection localColumns = GetColumnsFromLocalTable(fillTable.TableName);

            try
            {


                for (; index < centerColumns.Count; index++)
                {
                    //Instead of throwing error, notify update processor to skip
                    if (localColumns.Contains(centerColumns[index].ColumnName))
                    {
                        // Columns A and B produce ",[A] ,[B] ", which becomes "[A] ,[B] " after
                        // the leading comma is trimmed below.
                        returnColumnList += "," + "[" + centerColumns[index].ColumnName.ToString() + "] ";
                    }
                    else
                    {
                        // Each missing column adds a MISSINGCOLUMN element with TABLE and COLUMN
                        // children, both upper-cased.
                        XmlElement missingColumnNode = doc.CreateElement("MISSINGCOLUMN");
                        doc.DocumentElement.AppendChild(missingColumnNode);
                        XmlElement missingTableNode = doc.CreateElement("TABLE");
                        XmlElement missingColumnListNode = doc.CreateElement("COLUMN");
                        XmlText missingTable = doc.CreateTextNode(fillTable.TableName.ToUpper());
                        XmlText missingColumn = doc.CreateTextNode(centerColumns[index].ColumnName.ToUpper().ToString());
                        missingColumnNode.AppendChild(missingTableNode);
                        missingColumnNode.AppendChild(missingColumnListNode);
                        missingTableNode.AppendChild(missingTable);
                        missingColumnListNode.AppendChild(missingColumn);
                    }
                }
                if (returnColumnList.Length > 0)
                {
                    returnColumnList = returnColumnList.Substring(1);
                }
            }
            catch (Exception e)
            {
                throw new ComConfigurationException(e.Message + ". localColumnns: " + localColumns.Count.ToString() + "Columns: " + returnColumnList + " Table: " + fillTable.TableName + "Dataset: " + fillTable.DataSet.GetXml());
            }
            // COLUMNS is always appended, even when empty, because ImportLocalDataFromTable reads
            // SelectNodes("/RESULTS/COLUMNS")[0].
            XmlElement columnNode = doc.CreateElement("COLUMNS");
            XmlText columnListNode = doc.CreateTextNode(returnColumnList);
            doc.DocumentElement.AppendChild(columnNode);
            columnNode.AppendChild(columnListNode);


            return doc;
        }
        #endregion

        /// <summary>
        /// Returns the last successful update from the local service database using the provided version, if no version is supplied then all versions are used
        /// </summary>
        /// <returns>DateTime of last NEMSIS export, null if export has not been performed</returns>
        public DateTime? GetLastNEMSISSuccessfulUpdate(Version version = null)
        {
            DataTable syncInfo = new DataTable("MOBILEDB_EXPORT_INFO");
            
            //Filter results to only include successful updates (STATUS == 1)
            string sql = "select LAST_UPDATED, STATUS from MOBILEDB_EXPORT_INFO where STATUS = '1'";
            
            if (version != null)
            {
                //Filter results to only include updates with this version and successful updates (STATUS == 1)
                sql = $"select LAST_UPDATED, STATUS from MOBILEDB_EXPORT_INFO where STATUS = '1' and VERSION = '{version}'";
            }
            
            DataAccessHelper.Fill(_connectionManager, sql, syncInfo);
            
            //filter this datatable only for "successful" updates (STATUS == 1)
            var successfulRows = syncInfo.AsEnumerable().Where(r => r["STATUS"].ToString().Equals("1"));

            DateTime? lastUpdated = null;
            // The first row is taken with no ordering; the table normally holds one row because
            // UpdateMobileExportStatus clears it first. A missing or unparsable value gives null,
            // and parsing uses the current culture.
            if (DateTime.TryParse(successfulRows.FirstOrDefault()?["LAST_UPDATED"]?.ToString(), out var lastUpdatedValid))
            {
                lastUpdated = lastUpdatedValid;
            }

            return lastUpdated;
        }

        public string GetUsername(decimal userId)
        {
            try
            {
                // USER_ID is matched by its string form. 5m gives "5", but 5.0m gives "5.0" and
                // won't match. An unknown user gives an empty string.
                var foundStations = GetDataTable("USERS",new string[]{"USERNAME"}).Rows.Cast<System.Data.DataRow>().Where(r => r["USER_ID"].ToString().Equals(userId.ToString()));
                var usernameRow = foundStations.FirstOrDefault();
                if (usernameRow != null)
                    return usernameRow["USERNAME"]?.ToString();
                return string.Empty;
            }
            catch (Exception e)
            {
                // Any failure, including a missing USER_ID column, surfaces as
                // ComConfigurationException. Only the original message is kept.
                throw new ComConfigurationException("Cannot retrieve user name: " + e.Message);
            }
        }

        public string GetSecurePassword(decimal userId)
        {
            try
            {
                // Matching follows GetUsername: USER_ID is compared as text, and an unknown user
                // gives an empty string.
                var foundStations = GetDataTable("USERS", new string[] { "PASSWORD" }).Rows.Cast<System.Data.DataRow>().Where(r => r["USER_ID"].ToString().Equals(userId.ToString()));
                var usernameRow = foundStations.FirstOrDefault();
                if (usernameRow != null)
                    return usernameRow["PASSWORD"]?.ToString();
                return string.Empty;
            }
            catch (Exception e)
            {
                throw new ComConfigurationException("Cannot retrieve secure password: " + e.Message);
            }
        }
    }
}
