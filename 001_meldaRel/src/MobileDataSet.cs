/*
 * Loads one chart's rows from a SQLite mobile database into an in-memory DataSet and serves them
 * to reporting code. The constructor reads every PR and PT table's column names into schemaData,
 * then LoadPCR fills the ds field with each table carrying a PRID or PTID column, first by chart
 * ID and then by the chart's patient, and adjusts PR_MAIN. The getters, view loading, validation
 * and attribute pass all read PR_MAIN row 0 of ds, so they need a successful LoadPCR first.
 * InitializeReporting must run before AddAttributes, which turns report column rows into
 * code-table lookups and writes the resulting names as NAME attributes into a caller's
 * XmlDocument.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security;
using System.ServiceModel;
using System.Xml;
using System.Xml.Linq;
using pelsaZo.Database;
using System.Xml.XPath;
using System.Windows;
using System.Text.RegularExpressions;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Data;

namespace meldaRel
{
    /// <summary>
    /// Handles data set for the PCR including multiple requests to load more data on demand
    /// </summary>
    public class MobileDataSet : IDisposable
    {

        /// <summary>
        /// Chart data, rebuilt from scratch by every LoadPCR call. Its name comes from DatasetName,
        /// the same root name AddAttributes uses in its "/" + DatasetName + "/" + table XPath.
        /// </summary>
        private DataSet ds;
        private readonly IConnectionManager _connectionManager;
        /// <summary>
        /// One row per table and column pair, both uppercased by the constructor's query. It is
        /// filled once and then only read, by loopPCRTables, to pick the tables that carry PRID or
        /// PTID.
        /// </summary>
        private readonly DataTable schemaData = new DataTable("sqlite_master");
        /// <summary>
        /// Report column definitions filled by InitializeReporting. Until that call it has no rows,
        /// so AddAttributes finds nothing to look up and changes nothing.
        /// </summary>
        private readonly DataTable reportData = new DataTable("tb_rpt_columns");
        /// <summary>
        /// Cache for GetViewData. It is filled on the first call and returned unchanged on every
        /// later call.
        /// </summary>
        private readonly DataSet viewData = new DataSet("VIEWS");
        /// <summary>
        /// Set by StripAttributesFromNode alongside currentOuterXML. NodeMatchesCondition only
        /// reads both when it logs a missing column.
        /// </summary>
        private XmlNode currentNode;
        private string currentOuterXML = "";
        private readonly string DatasetName = "PCR";
        /// <summary>
        /// Holds one entry per schemaData row, so each table name appears once for every column
        /// that table has.
        /// </summary>
        public List<string> tableNameList;
        /// <summary>
        /// Returned by GetImageTables. LoadTableData also switches these same seven names to
        /// size-only SELECTs when asked for metadata.
        /// </summary>
        private readonly string[] PRimageTables = new string[] { "PR_BLOB", "PR_BURNS_ANNOTATION", "PR_EXAM_DRAWING", "PR_FORMS_CUSTOM_PDF", "PR_FORMS_SIGNATURE", "PR_INKNOTES", "PR_FORM_STANDARD_SIG" };
        /// <summary>
        /// Views GetViewData loads, in this order. Each one goes through AddViewResults, which
        /// filters it by the chart's PRID unless the view has its own case.
        /// </summary>
        readonly List<string> _allViews = new List<string>() { "V_LOCATION_REF", "V_PT_RELATIVES", "V_PT_AGE", "V_OTHER_EMS",
        "V_PRMAIN_CONFIG","V_PR_FORMSSIG_FORMONLY","V_PR_FORMSSIG_SIGS","V_RPT_PT_PMHX_OLD","V_RPT_PT_PMHX_ICD9",
                                                    "V_PRMAIN_GRID","V_PRSPEC_EQUIP","V_RPT_PT_PMHX","V_RPT_PT_MEDS","V_RPT_PT_ALLERGIES",
        "V_PREXAM_VALUES","V_PREXAM_LOCATION","V_LOCATION_REC","V_PR_CREW","V_PT_BILLING",
                                                    "V_PRCARDIAC_WHOWITN","V_PR_VENT_MODE","V_PRNABC_CVART","V_PRMVI_VEHICLEIMPACT",
                                                    "V_PRMVI_PTLOC","V_PRCARDIAC_CPR_BY","V_PR_FLUIDS_V2","V_PR_RECOMMENDED_FACILITY",
                                                    "V_PR_FORMS_CUSTOM_OR_ATTACH","V_PR_BARRIERS" };

        /// <summary>
        /// Constroctor must have a valid PrId
        /// </summary>
        /// <param name="prid">integer</param>
        /// <param name="connectionManager">Connection to the mobile database</param>
        public MobileDataSet(ulong prid, IConnectionManager connectionManager)
        {
            _connectionManager = connectionManager;
            string sql = @"select upper(m.name) table_name, upper(p.name) column_name 
                           from   sqlite_master AS m 
                           JOIN 
                                  pragma_table_info(m.name) as p 
                           where (m.name like 'PR_%' or m.name like 'PT%_') and m.name not in ('PT_PROTOCOL_ACTION')
                            Order by m.name,p.name";

            // Loop through all PR and PT tables loading TABLENAME and COLUMN NAME
            // Such that we can determine which columns exist before attempting load the data avoiding
            // SQL errors
            DataAccessHelper.Fill(_connectionManager, sql, schemaData);

            // Reads the table names straight from schemaData before any chart data is loaded.
            tableNameList = DistinctValues(schemaData, "table_name");

            // Must come after the schema fill, because loopPCRTables selects from schemaData. A
            // chart ID with no PR_MAIN row throws here, so the constructor fails.
            LoadPCR(prid);
        }

        public DataSet GetDataSet()
        {
            return ds;
        }

        public DataTable GetPRMain()
        {
            // Returns a copy, so changes the caller makes never reach ds.
            return ds.Tables["PR_MAIN"].Copy();
        }

        public UInt64 GetParentPRID()
        {
            // Goes through ToString, so a DBNull parent becomes "" and Convert.ToUInt64 throws a
            // FormatException.
            return Convert.ToUInt64(ds.Tables["PR_MAIN"].Rows[0]["PARENT_PRID"].ToString());
        }

        public void Dispose()
        {
            // Only the schema and report tables are disposed here; ds and viewData are left as
            // they are.
            schemaData?.Dispose();
            reportData?.Dispose();
        }

        public void InitializeReporting()
        {
            // Uppercases the names so they compare equal to the uppercased schema names and to the
            // element names matched in AddAttributes. Only rows with print_flag = 1 for PR, PT or
            // V_ tables are kept, sorted by table and then column.
            string sql = "select id, upper(table_name) table_name, upper(column_name) column_name, upper(data_type) data_type, code_table, ";
            sql += " upper(custom_where) custom_where, data_in_parent, code_table_driver ";
            sql += " from tb_rpt_columns ";
            sql += " where (table_name like 'PR_%' or table_name like 'PT%_' or table_name like 'V_%') ";
            sql += " and print_flag= 1 ";
            sql += " order by table_name, column_name";
            DataAccessHelper.Fill(_connectionManager, sql, reportData);
        }

        public string[] GetImageTables()
        {
            return this.PRimageTables;
        }

        public string GetUTCOffset()
        {
            string offset = "";
            // Reads the string that LoadPCR stored in the UTCOffSet column it adds to PR_MAIN. A
            // missing or empty PR_MAIN throws instead of returning an empty offset.
            if (ds.Tables.Contains("PR_MAIN") && ds.Tables["PR_MAIN"].Rows.Count > 0)
            {
                // PCR is loaded yet
                offset = ds.Tables["PR_MAIN"].Rows[0]["UTCOffSet"].ToString();
            }
            else
            {
                throw new ComConfigurationException("Cannot obtain offset before loading PCR");
            }

            return offset;
        }

        public DataTable GetVitalsFirst()
        {

            DataTable vitalsFirst;
            // Clone copies only the schema of PR_VITALS, so the result has the same columns and
            // starts with no rows. If PR_VITALS has no rows, the single added row keeps the column
            // defaults, which are DBNull unless a default is set.
            vitalsFirst = ds.Tables["PR_VITALS"].Clone();
            vitalsFirst.TableName = "V_PR_VITALS_FIRST";
            DataRow tempRow = vitalsFirst.NewRow();
            foreach (DataRow Row in ds.Tables["PR_VITALS"].Rows)
            {
                foreach (DataColumn Column in vitalsFirst.Columns)
                {
                    // A column is written only while the result still holds DBNull, so the
                    // earliest non-null value in row order wins for each column. Example: rows (BP
                    // null, HR 80) then (BP 120, HR 90) give BP 120 and HR 80.
                    if (Convert.IsDBNull(tempRow[Column.ColumnName]) && Row[Column.ColumnName] != null && !Convert.IsDBNull(Row[Column.ColumnName]))
                    {
                        tempRow[Column.ColumnName] = Row[Column.ColumnName];
                    }
                }
            }
            vitalsFirst.Rows.Add(tempRow);

            return vitalsFirst;

        }

        public DataTable GetVitalsLast()
        {

            DataTable vitalsLast;
            vitalsLast = ds.Tables["PR_VITALS"].Clone();
            vitalsLast.TableName = "V_PR_VITALS_LAST";
            DataRow tempRow = vitalsLast.NewRow();

            foreach (DataRow Row in ds.Tables["PR_VITALS"].Rows)
            {
                foreach (DataColumn Column in vitalsLast.Columns)
                {
                    // Each later non-null value overwrites the earlier one, so every column ends
                    // up with its last non-null value. Example: rows (BP null, HR 80) then (BP
                    // 120, HR 90) give BP 120 and HR 90.
                    if (Row[Column.ColumnName] != null && !Convert.IsDBNull(Row[Column.ColumnName]))
                    {
                        tempRow[Column.ColumnName] = Row[Column.ColumnName];
                    }
                }
            }

            vitalsLast.Rows.Add(tempRow);

            return vitalsLast;
        }

        public DataSet GetViewData()
        {
            // Once filled, the cache is returned as is. A later LoadPCR on this instance does not
            // refresh the views.
            if (viewData.Tables.Count > 0)
            {
                return viewData;
            }
            foreach (string view in _allViews)
            {
                // DataSet.Tables.Add throws on a duplicate table name. This loop runs only while
                // viewData is empty, and each view name appears once in _allViews.
                viewData.Tables.Add(AddViewResults(view));
            }
            return viewData;
        }

        private DataTable AddViewResults(string tableName)
        {
            string whereClause = string.Empty;

            switch (tableName)
            {
                case "8":
                    whereClause = " z.PRID = " + ds.Tables["PR_MAIN"].Rows[0]["PRID"].ToString();
                    break;

                case "V_PT_RELATIVES":
                    // This view is filtered by patient. Its clause includes the "where" keyword
                    // that the SQL builder below does not add.
                    // A chart without a patient matches no relatives.
                    whereClause = string.Format("where z.PTID = {0}", Convert.IsDBNull(ds.Tables["PR_MAIN"].Rows[0]["PTID"]) ? "NULL" : ds.Tables["PR_MAIN"].Rows[0]["PTID"]);
                    break;

                case "1":
                    whereClause = " z.SERVICE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["SERVICE_ID"].ToString();
                    break;

                case "2":
                    whereClause = " z.CMDFAC_ID = " + ds.Tables["PR_MAIN"].Rows[0]["CMDFAC_ID"].ToString();
                    break;

                case "3":
                    whereClause = " z.REGION_ID = " + ds.Tables["PR_MAIN"].Rows[0]["REGION_ID"].ToString();
                    break;

                case "4":
                    whereClause = " (z.DEFINE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["SERVICE_ID"].ToString() + "z.DEFINE_LEVEL = 'S') OR (z.DEFINE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["CMDFAC_ID"].ToString() + "z.DEFINE_LEVEL = 'C') OR (z.DEFINE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["REGION_ID"].ToString() + "z.DEFINE_LEVEL = 'R')";
                    break;

                case "5":
                    whereClause = " (z.DEFINE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["SERVICE_ID"].ToString() + "z.DEFINE_TYPE = 'S') OR (z.DEFINE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["CMDFAC_ID"].ToString() + "z.DEFINE_TYPE = 'C') OR (z.DEFINE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["REGION_ID"].ToString() + "z.DEFINE_TYPE = 'R')";
                    break;

                case "6":
                    whereClause = " (z.SERVICE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["SERVICE_ID"].ToString() + "z.SERVICE_TYPE = 'S') OR (z.SERVICE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["CMDFAC_ID"].ToString() + "z.SERVICE_TYPE = 'C') OR (z.SERVICE_ID = " + ds.Tables["PR_MAIN"].Rows[0]["REGION_ID"].ToString() + "z.SERVICE_TYPE = 'R')";
                    break;


                default:
                    whereClause = string.Format(" where z.PRID = {0}", ds.Tables["PR_MAIN"].Rows[0]["PRID"]);
                    break;
            }

            // The default clause carries its own leading "where". Example: V_PR_CREW with PRID 42
            // gives "SELECT * FROM V_PR_CREW z  where z.PRID = 42", where z is the alias that
            // every clause refers to.
            var sql = "SELECT * FROM " + tableName + " z " + whereClause;

            var newDs = new DataTable(tableName);
            Communications.LogPrint("VIEW SQL: " + sql);

            DataAccessHelper.Fill(_connectionManager, sql, newDs);
            Communications.LogPrint(String.Format("TOTAL ROWS: {0} {1}", newDs.TableName, newDs.Rows.Count));
            // Flags the signature view through an extended property that readers of the table can
            // check. No other view gets this flag.
            if (tableName.Equals("V_PR_FORMSSIG_SIGS"))
            {
                newDs.ExtendedProperties.Add("WRITEIMAGEDATA", "1");
            }
            return newDs;
        }

        public void AddAttributes(XmlDocument xmlDoc)
        {
            // Records the last stage reached, so the wrapping exception at the end says where
            // processing stopped.
            string step = "";
            try
            {
                // Get Report Columns to Add LKUP_ to Attribute.  Need to Check Where Clause
                DataRow[] tbInfo = GetReportColumnCodeTableRows();
                string tableName;
                foreach (DataRow row in tbInfo)
                {
                    tableName = row["table_name"].ToString();
                    step = tableName;

                    foreach (XmlNode node in xmlDoc.SelectNodes("/" + DatasetName + "/" + tableName))
                    {
                        XmlAttribute lkup;
                        step = "Getting Node";

                        // Need to Convert Node to Dataset to be able to do Where Clause Checking
                        DataSet nodeDS = ConvertNodeToDataSet(node);

                        step = "Converting Node to Dataset " + nodeDS.Tables[0].TableName + " Report ID:" + row["id"].ToString();
                        // Need to Do a CT Lookup of the Value
                        var lookupValue = LookupCodeTableValue(nodeDS.Tables[0], row);
                        Communications.LogPrint("Attribute Value: " + lookupValue);
                        step = "LookupCodetableValue";

                        if (!String.IsNullOrEmpty(lookupValue))
                        {
                            // XPath 1.0 has no upper-case function, so translate maps each
                            // lowercase ASCII letter to uppercase. This finds the child whose name
                            // matches the uppercased report column whatever its case.
                            XmlNode childNode = node.SelectSingleNode("*[translate(name(),'abcdefghijklmnopqrstuvwxyz','ABCDEFGHIJKLMNOPQRSTUVWXYZ') = '" + row["column_name"].ToString().ToUpper() + "']");
                            step = "Select Single Node";

                            // SetNamedItem replaces an existing NAME attribute. If two report rows
                            // resolve a name for the same column, the later one wins.
                            lkup = xmlDoc.CreateAttribute("NAME");
                            step = "Create Node";
                            lkup.Value = lookupValue;
                            step = "Set Attribute Value";
                            childNode.Attributes.SetNamedItem(lkup);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a lookup error, is rethrown as one configuration
                // exception carrying the step text and the full inner exception text.
                throw new ComConfigurationException("Problem accessing chart data at " + step + Environment.NewLine + ex.ToString());
            }
        }

        public void LoadPCR(UInt64 localprid)
        {
            // Stays 0 when the chart has no patient. That skips the whole patient pass and the
            // patient detail reloads below.
            UInt64 ptid = 0;

            // A fresh DataSet per call, so no tables or added columns carry over from an earlier
            // load.
            ds = new DataSet(DatasetName);

            // // Need to Loop Through PT and PR Tables Where PTID or PRID is included in Schema
            loopPCRTables("R", localprid);
            if (ds.Tables["PR_MAIN"].Rows.Count < 1)
            {
                throw new ComConfigurationException("Patient Record #: " + localprid.ToString() + " does not exist");
            }

            // When configuration disables NFIRS support, TryAllowNFIRSUploadSupport has already
            // dropped PR_NFIRS and returns false. Otherwise the table is still dropped for a
            // partial chart.
            if (TryAllowNFIRSUploadSupport(ds))
            {
                RemoveNFIRSSupportDuringPartialUpload(ds);
            }

            if (!Convert.IsDBNull(ds.Tables["PR_MAIN"].Rows[0]["PTID"]))
            {
                ptid = Convert.ToUInt64(ds.Tables["PR_MAIN"].Rows[0]["PTID"]);
            }

            if (ptid > 0)
            {
                //Load data into data set
                loopPCRTables("T", ptid);
                Communications.LogPrint("Relatives");
                getPTRelative(ptid);
            }

            if (ds.Tables.Contains("PT_BILLING"))
            {
                // PT_BILLING is reloaded by PRID below, need to remove what was downloaded.
                ds.Tables.Remove("PT_BILLING");
            }

            // Dropped without being reloaded, so the rest of the code never sees this table.
            if (ds.Tables.Contains("PR_MAIN_CLOSE_CHART_MESSAGE"))
            {
                ds.Tables.Remove("PR_MAIN_CLOSE_CHART_MESSAGE");
            }

            Communications.LogPrint("Billing");
            // Loads PT_BILLING by the chart's PRID into a new table, replacing the copy the
            // patient pass removed just above.
            getPTBilling(localprid);

            // PT_MEDDETAILS was first loaded by PTID alone. When that load found rows, it is
            // replaced by rows matching both this patient and this chart.
            if (ptid > 0 && ds.Tables.Contains("PT_MEDDETAILS"))
            {
                string tableName = string.Empty;
                DataTable dt;
                dt = ds.Tables["PT_MEDDETAILS"];
                if (dt != null && dt.Rows.Count > 0)
                {
                    tableName = dt.TableName.ToString();
                    ds.Tables.Remove("PT_MEDDETAILS");
                    Communications.LogPrint("MedDetails");
                    getOtherPatientDetails(tableName, localprid, ptid);
                }
            }

            // Same replacement for PT_IMMUNE: rows are kept only if they match both this patient
            // and this chart.
            if (ptid > 0 && ds.Tables.Contains("PT_IMMUNE"))
            {
                DataTable dt;
                dt = ds.Tables["PT_IMMUNE"];
                string tableName = string.Empty;
                if (dt != null && dt.Rows.Count > 0)
                {
                    tableName = dt.TableName.ToString();
                    ds.Tables.Remove("PT_IMMUNE");
                    Communications.LogPrint("ImmuneDetails");
                    getOtherPatientDetails(tableName, localprid, ptid);

                }
            }
            DataColumn utcCol = new DataColumn("UTCOffSet");
            utcCol.DataType = Type.GetType("System.String");
            // The column is new on every load because ds is rebuilt each time, so adding it cannot
            // collide with an earlier call.
            ds.Tables["PR_MAIN"].Columns.Add(utcCol);
            ds.Tables["PR_MAIN"].Rows[0]["UTCOffSet"] = TimeZoneTools.UtcOffsetTicks.ToString();

            //  Need to force PT_NAME Date to match the specific PT LName and FName - for Has been Updated Determination against Backup
            if (ds.Tables.Contains("PT_NAME"))
            {
                DataRow[] nameRows;
                foreach (DataRow ptRow in ds.Tables["PT_MAIN"].Rows)
                {
                    // Builds a filter such as "PTID = 12". Relative rows appended to PT_MAIN are
                    // visited too, and they overwrite any PT_NAME rows that carry their PTID.
                    nameRows = ds.Tables["PT_NAME"].Select("PTID = " + ptRow["PTID"]?.ToString());

                    foreach (DataRow nameRow in nameRows)
                    {
                        Communications.LogPrint("Process PT Name " + ptRow["PTID"].ToString());
                        if (nameRow != null)
                        {
                            nameRow["LNAME"] = ptRow["LNAME"];
                            nameRow["FNAME"] = ptRow["FNAME"];
                            // DT is set to the local time of this load, not a value from the
                            // database.
                            nameRow["DT"] = DateTime.Now;
                        }
                    }
                }
            }
            // Runs last, because it reads PR_MAIN values that the steps above have completed, such
            // as PARTIAL_CHART.
            CorrectMobileDBProblems();
        }

        public static void RemoveNFIRSSupportDuringPartialUpload(DataSet dataSet)
        {
            DataTable mainTable = dataSet.Tables["PR_MAIN"];

            if (!mainTable.Columns.Contains("PARTIAL_CHART"))
            {
                return;
            }
            // Reads the raw database value. LoadPCR calls this before CorrectMobileDBProblems
            // shifts PARTIAL_CHART, so "1" here means the stored value 1.
            bool isPartial = mainTable.Rows[0]["PARTIAL_CHART"].ToString() == "1" ? true : false;

            if (!dataSet.Tables.Contains("PR_NFIRS") || !isPartial)
            {
                return;
            }

            DataTable nfirs = dataSet.Tables["PR_NFIRS"];
            dataSet.Tables.Remove(nfirs);

        }

        public static bool TryAllowNFIRSUploadSupport(DataSet dataSet)
        {
            // Only the exact setting "false", in any case, disables support. A missing key or any
            // other value returns true and leaves PR_NFIRS in place.
            if (ConfigurationManager.AppSettings.AllKeys.Contains("AllowNFIRSSupport") && ConfigurationManager.AppSettings["AllowNFIRSSupport"].ToString().ToUpper() == "FALSE")
            {
                if (dataSet.Tables.Contains("PR_NFIRS"))
                {
                    DataTable nfirs = dataSet.Tables["PR_NFIRS"];
                    dataSet.Tables.Remove(nfirs);
                }
                return false;
            }
            return true;
        }

        public void ValidateChart()
        {

            // Collects every failed rule and then throws a single exception listing them all, one
            // per line. pr_main resolves to PR_MAIN because DataSet table lookup falls back to a
            // case-insensitive match.
            string mes = "";
            if (ds.Tables["pr_main"].Rows[0]["base_id"].ToString() == "" || Convert.ToUInt64(ds.Tables["pr_main"].Rows[0]["base_id"].ToString()) <= 0)
            {
                mes = mes + "Base must be selected for patient record processing. " + Environment.NewLine;
            }
            if (ds.Tables["pr_main"].Rows[0]["unit_id"].ToString() == "" || Convert.ToUInt64(ds.Tables["pr_main"].Rows[0]["unit_id"].ToString()) <= 0)
            {
                mes = mes + "Unit must be selected for patient record processing. " + Environment.NewLine;
            }
            // The crew message is added only when all four crew fields are empty or zero. Example:
            // crew1 empty and crew2 "7" passes. A non-numeric value in any checked field throws a
            // FormatException rather than adding a message.
            if (ds.Tables["pr_main"].Rows[0]["crew1"].ToString() == "" || Convert.ToUInt64(ds.Tables["pr_main"].Rows[0]["crew1"].ToString()) <= 0)
            {
                if (ds.Tables["pr_main"].Rows[0]["crew2"].ToString() == "" || Convert.ToUInt64(ds.Tables["pr_main"].Rows[0]["crew2"].ToString()) <= 0)
                {
                    if (ds.Tables["pr_main"].Rows[0]["crew3"].ToString() == "" || Convert.ToUInt64(ds.Tables["pr_main"].Rows[0]["crew3"].ToString()) <= 0)
                    {
                        if (ds.Tables["pr_main"].Rows[0]["crew4"].ToString() == "" || Convert.ToUInt64(ds.Tables["pr_main"].Rows[0]["crew4"].ToString()) <= 0)
                        {
                            mes = mes + "At least one crew must be selected for patient record processing. " + Environment.NewLine;
                        }
                    }
                }
            }
            if (ds.Tables["pr_main"].Rows[0]["dt_disp"].ToString() == "")
            {
                mes = mes + "Dispatch Date must be completed before processing. Please open Times to verify and save." + Environment.NewLine;
            }

            if (!string.IsNullOrWhiteSpace(mes))
            {
                throw new ComConfigurationException(mes);
            }
        }

        public DataTable LoadTableData(string tableName, UInt64 id, string tType, string removeCols = "", bool metaonly = false)
        {
            string sql = "";
            // "p" + tType + "id" gives prid for "R" and ptid for "T". Example: PR_VITALS, 42, "R"
            // gives "FROM PR_VITALS WHERE pRid=42", which matches because SQLite column names
            // ignore case.
            string condition = "FROM " + tableName + " WHERE p" + tType + "id=" + id.ToString();

            DataTable dt;
            dt = new DataTable(tableName);
            try
            {
                // These five patient tables are filtered by the chart's prid from ds rather than
                // by the id passed in. That needs PR_MAIN loaded first, which holds for the PT
                // pass.
                if (tableName == "PT_ALLERGIES" || tableName == "PT_MEDS" || tableName == "PT_PMHX" || tableName == "PT_NPP" || tableName == "PT_PMHX_ICD9")
                {
                    sql = "SELECT * FROM " + tableName + " WHERE prid=" + ds.Tables["pr_main"].Rows[0]["prid"].ToString();
                }
                else
                {
                    sql = "SELECT * " + condition;
                }

                // Only the seven image tables have a size-only query here. Other tables keep the
                // full SELECT even when metaonly is true. The length() columns report blob sizes
                // instead of loading the blob contents.
                if (metaonly)
                {
                    // For files where are not GCed , make query to return some meta data instead of full blown contents

                    switch (tableName)
                    {
                        case "PR_BLOB":
                            sql = "SELECT file_size,define_level,deleted,cat_id,id,uploaded_by,name,length(contents) contents_size, uploaded_dt, isekgimport, prid, deleted_dt ,deleted_by " + condition;
                            break;
                        case "PR_BURNS_ANNOTATION":
                            sql = "SELECT length(contents) contents_size,length(imagedata) imagedata_size,type,prid " + condition;
                            break;
                        case "PR_EXAM_DRAWING":
                            sql = "SELECT length(drawing) drawing_size, length(imagedata_backrightangle) backright_size,length(imagedata_top) top_size,length(imagedata_bottom) bottom_size,  length(imagedata_front) front_size,length(imagedata_back) back_size,length(imagedata_leftside) leftside_size,  length(imagedata_rightside) rightside_size,length(imagedata_frontleftangle) frontleft_size, length(imagedata_frontrightangle) frontright_size,  length(imagedata_backleftangle) backleft_size,prid " + condition;
                            break;
                        case "PR_FORMS_CUSTOM_PDF":
                            sql = "SELECT form_id,lockform,dt,seq,prid,length(image) image_size,length(imagedata) imagedata_size " + condition;
                            break;
                        case "PR_FORMS_SIGNATURE":
                            sql = "SELECT prid,lockform,seq,length(signature) signature_size,form_id,signature_id,dt,length(imagedata) imagedata_size,signing_reason,signatory_name,signatory_relation,signatory_phone " + condition;
                            break;
                        case "PR_INKNOTES":
                            sql = "SELECT length(inknotes) inknotes_size,length(imagedata) imagedata_size,prid " + condition;
                            break;
                        case "PR_FORM_STANDARD_SIG":
                            sql = "SELECT title,address,name,dt,id,prid,length(signature) signature_size,type,mark,phone,crew,lockform " + condition;
                            break;
                    }
                }

                DataAccessHelper.Fill(_connectionManager, sql, dt);

                if (!string.IsNullOrEmpty(removeCols))
                {
                    // Names are split on bare commas with no trimming. DataColumnCollection.Remove
                    // throws for an unknown name, and the catch below rewraps that.
                    foreach (string Col in removeCols.Split(','))
                    {
                        dt.Columns.Remove(Col);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is rethrown as a communications exception carrying the table, the
                // id and the SQL that was tried.
                throw new ComCommunicationsException(ex.Message + " Table: " + tableName + ". ID: " + id.ToString() + " SQL: " + sql);
            }

            return dt;
        }


        private void CorrectMobileDBProblems()
        {

            if (ds.Tables.Contains("PR_AIR_MODIFIER"))
            {
                // Copies each row's ID into a new PR_CMS_CODING row as MODIFIER under the same
                // PRID. When ds lacks that table, the first copy creates it from the database
                // schema, and later copies take the first branch.
                foreach (DataRow O2Row in ds.Tables["PR_AIR_MODIFIER"].Rows)
                {
                    if (ds.Tables.Contains("PR_CMS_CODING"))
                    {
                        DataRow tempRow = ds.Tables["PR_CMS_CODING"].NewRow();
                        tempRow["PRID"] = O2Row["PRID"];
                        tempRow["MODIFIER"] = O2Row["ID"];
                        ds.Tables["PR_CMS_CODING"].Rows.Add(tempRow);
                    }
                    else
                    {
                        DataTable tbl = GetTableClone("PR_CMS_CODING");
                        DataRow tempRow = tbl.NewRow();

                        tempRow["PRID"] = O2Row["PRID"];
                        tempRow["MODIFIER"] = O2Row["ID"];
                        tbl.Rows.Add(tempRow);
                        ds.Tables.Add(tbl);
                    }
                }
            }

            //Convert 1,3 and 4 for Sec Times in SecDurUnits 
            if (ds.Tables["PR_MAIN"].Columns.Contains("SECDURUNITS"))
            {
                // Maps the stored value in two steps: its NAME in TB_NHTSA_CCDURUNITS by ID, then
                // the ID in TB_NHTSA_SECDURUNITS with that NAME. If either lookup comes back
                // empty, the stored value is kept.
                string secUnitValue = ds.Tables["PR_MAIN"].Rows[0]["SECDURUNITS"].ToString();
                if (!string.IsNullOrEmpty(secUnitValue))
                {

                    string[] ccLookup = { "TB_NHTSA_CCDURUNITS", "ID", "NAME" };
                    var ccValue = DoCTLookupQuery(secUnitValue, ccLookup);
                    if (!string.IsNullOrWhiteSpace(ccValue))
                    {
                        string[] secLookup = { "TB_NHTSA_SECDURUNITS", "NAME", "ID" };
                        // Off the CTLookup Change
                        var secValue = DoCTLookupQuery(ccValue, secLookup);

                        if (!string.IsNullOrWhiteSpace(secValue))
                        {
                            ds.Tables["PR_MAIN"].Rows[0]["SECDURUNITS"] = Convert.ToUInt64(secValue);
                        }
                    }
                }

            }

            // Add Partial Chart Flag which is older version enhancement not available in Corp DB for transfers from server
            if (!(ds.Tables["PR_MAIN"].Columns.Contains("PARTIAL_CHART")))
            {
                DataColumn partialCol = new DataColumn("PARTIAL_CHART");
                partialCol.DataType = Type.GetType("System.Int32");
                ds.Tables["PR_MAIN"].Columns.Add(partialCol);
                // Only the single PR_MAIN row is set, since every caller works with Rows[0].
                ds.Tables["PR_MAIN"].Rows[0]["PARTIAL_CHART"] = 0;
            }

            // Subtract one from -2 to make 1,-1,-2
            if (ds.Tables["PR_MAIN"].Rows[0]["PARTIAL_CHART"].ToString() == "")
            {
                ds.Tables["PR_MAIN"].Rows[0]["PARTIAL_CHART"] = -2;
            }
            else
            {
                ds.Tables["PR_MAIN"].Rows[0]["PARTIAL_CHART"] = Convert.ToInt32(ds.Tables["PR_MAIN"].Rows[0]["PARTIAL_CHART"].ToString()) - 2;
            }
        }
        #region Load Tables


        private void loopPCRTables(string tType, UInt64 id)
        {
            string tableName = "";
            int iRun = 0;

            try
            {
                // DataTable.Select LIKE treats only % and * as wildcards, so 'PR_%' here means
                // names that literally start with PR_. A table with both PRID and PTID yields two
                // rows.
                DataRow[] tbNames = schemaData.Select("(column_name='PRID' OR column_name='PTID') AND table_name like 'P" + tType + "_%'");
                iRun = 0;
                while (iRun <= tbNames.Length - 1)
                {
                    tableName = tbNames[iRun]["table_name"].ToString();
                    // Skips tables already present. This covers the second schema row for a table
                    // and tables loaded by an earlier pass, since Tables.Add would throw
                    // DuplicateNameException.
                    if (!ds.Tables.Contains(tableName))
                    {
                        ds.Tables.Add(LoadTableData(tableName, id, tType, "", true));
                    }
                    iRun++;
                }
            }
            catch (Exception ex)
            {
                // Rethrows as a configuration exception naming the table being loaded when the
                // failure happened.
                throw new ComConfigurationException(ex.Message + " Tablename: " + tableName);
            }
        }

        private DataTable GetTableClone(string tableName)
        {
            DataTable table = new DataTable(tableName);
            // The query is used only to obtain the table's columns. Clone then copies the schema
            // without any rows, so an empty table comes back either way.
            DataAccessHelper.Fill(_connectionManager, "SELECT * FROM " + tableName + " WHERE PRID = 0", table);
            return table.Clone();
        }

        private void getPTBilling(UInt64 prid)
        {
            string sql;
            sql = "SELECT * FROM PT_BILLING WHERE PRID = " + prid.ToString();

            using (DbDataAdapter da = _connectionManager.CreateDataAdapter(sql, _connectionManager))
            {
                // Fill with a table name creates PT_BILLING inside ds. LoadPCR removes the earlier
                // PT_BILLING first, so the rows do not merge into the patient-pass copy.
                da.Fill(ds, "PT_BILLING");
            }
        }

        /// <summary>
        /// Begin on Get PT Details
        /// </summary>
        /// <param name="tableName">PT_MEDDETAILS or PT_IMMUNE</param>
        /// <param name="localprid">The Prid of the current chart</param>
        /// <param name="ptid">The ptid of the chart being run, must match for the table rows</param>
        private void getOtherPatientDetails(string tableName, UInt64 localprid, UInt64 ptid)
        {

            // Example: PT_IMMUNE, ptid 12, prid 42 gives "SELECT * FROM PT_IMMUNE WHERE PTID = 12
            // AND PRID = 42".
            string sql = string.Format("SELECT * FROM {0} WHERE PTID = {1} AND PRID = {2}", tableName, ptid, localprid.ToString());


            using (DbDataAdapter da = _connectionManager.CreateDataAdapter(sql, _connectionManager))
            {
                da.Fill(ds, tableName);
            }
        }

        /// <summary>
        /// Begin Loading PT_RELATIVES Service
        /// </summary>
        /// <param name="ptid"></param>
        private void getPTRelative(UInt64 ptid)
        {
            DataRow relativeRow = null;
            DataTable patientRows = null;
            DataSet relativeDs = null;
            if (ds.Tables["PT_MAIN"] != null)
            {
                // The union finds relatives in both directions: patients this patient lists, and
                // patients who list this one. UNION also drops duplicate rows.
                string sql = "SELECT a.* from PT_MAIN a, PT_RELATIVES b WHERE a.ptid = b.related_ptid AND b.ptid = " + ptid.ToString() + " union select a.* from PT_MAIN a, PT_RELATIVES b  WHERE a.ptid = b.ptid AND b.related_ptid = " + ptid.ToString();

                relativeDs = new DataSet();
                DataAccessHelper.Fill(_connectionManager, sql, relativeDs);

                // The fill places the union result in the first table of the new DataSet.
                patientRows = relativeDs.Tables[0];

                foreach (DataRow row in patientRows.Rows)
                {
                    relativeRow = (row);
                    // Identify Column Difference and Add Where Necessary
                    DataRow ptMainRow = ds.Tables["PT_MAIN"].NewRow();
                    foreach (DataColumn col in patientRows.Columns)
                    {
                        // Add Table and Column First if does not exist, skip if SQL_PT_MAIN_ID

                        if (ds.Tables["PT_MAIN"].Columns[col.ColumnName] == null)
                        {
                            DataColumn copyColumn = new DataColumn();

                            copyColumn.ColumnName = col.ColumnName;
                            copyColumn.DataType = col.DataType;
                            // Columns the relative query returns but PT_MAIN lacks are added with
                            // the same name and type. This lets the value copy below index them
                            // without throwing.
                            ds.Tables["PT_MAIN"].Columns.Add(copyColumn);
                        }
                        // SQL_PT_MAIN_ID is still added as a column above, but its value is not
                        // copied, so the new row keeps that column's default.
                        if (col.ColumnName != "SQL_PT_MAIN_ID")
                        {
                            ptMainRow[col.ColumnName] = relativeRow[col.ColumnName];
                        }
                    }
                    ds.Tables["PT_MAIN"].Rows.Add(ptMainRow);
                }
            }
        }

        #endregion Load Tables


        #region utilities

        private List<string> DistinctValues(DataTable dt, string columnName)
        {
            // Returns every row's value in row order and keeps duplicates.
            return dt.Select().Select(row => row[columnName].ToString()).ToList();
        }


        private DataRow[] GetReportColumnCodeTableRows()
        {
            // Get Report Columns to Add LKUP_ to Attribute.  Need to Check Where Clause
            return reportData.Select("data_type in ('C','S')");
        }

        private string CorrectSearchCodeTable(string codetable)
        {
            // Need Names of Columns, cannot trust CTLOOKUP to work with overrides due to Legacy SPID
            DataTable dt = new DataTable();
            // Reads the key and name fields registered for the abbreviation. Rows[0] requires a
            // tb_tb row, so an unknown abbreviation throws and AddAttributes rewraps it.
            string sql = "select pk_field, name_field from tb_tb where upper(abbr) = '" + codetable.ToUpper().Replace("'", "''") + "'";
            DataAccessHelper.Fill(_connectionManager, sql, dt);
            if (!string.IsNullOrEmpty(dt.Rows[0]["pk_field"].ToString()))
            {
                // Builds "table.key.name", using ID and NAME where tb_tb leaves a field empty.
                // Example: abbreviation tb_x with empty pk_field and name_field DESCR gives
                // "tb_x.ID.DESCR".
                codetable = codetable + "." + dt.Rows[0]["pk_field"].ToString();
            }
            else
            {
                codetable = codetable + ".ID";
            }

            if (!string.IsNullOrEmpty(dt.Rows[0]["name_field"].ToString()))
            {
                codetable = codetable + "." + dt.Rows[0]["name_field"].ToString();
            }
            else
            {
                codetable = codetable + ".NAME";
            }

            return codetable;
        }

        private DataSet ConvertNodeToDataSet(XmlNode node)
        {
            // Create a new Dataset to Read XML being passed Node
            DataSet sdsNode = new DataSet(DatasetName);
            // Turns off case sensitivity for string comparisons made within this data set.
            sdsNode.CaseSensitive = false;

            // Read Node into DS
            MemoryStream stream = ConvertStringToStream(StripAttributesFromNode(node));
            sdsNode.ReadXml(stream);
            stream.Dispose();

            return sdsNode;
        }

        private string StripAttributesFromNode(XmlNode node)
        {
            // Strip Attributes from Node
            XmlNode tempNode = node.CloneNode(true);
            tempNode.Attributes.RemoveAll();

            foreach (XmlNode childNode in tempNode.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element && childNode.Attributes.Count > 0)
                {
                    childNode.Attributes.RemoveAll();
                }
            }
            // For Error Handling
            currentOuterXML = tempNode.OuterXml;
            currentNode = node;

            return tempNode.OuterXml;
        }


        private MemoryStream ConvertStringToStream(string text)
        {
            // Instead of reading in an XML File,  create a MemoryStream so no file is needed
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(text);
            writer.Flush();
            // Rewinds the stream so ReadXml starts at the first byte. The writer is not disposed,
            // because disposing it would also close the stream before it is read.
            stream.Position = 0;
            return stream;
        }

        private string LookupCodeTableValue(DataTable singleRowDt, DataRow tbReportInfo)
        {
            bool validNode = false;
            string lookupValue = "";
            // No Custom Where, or if There is one, does the Node Match it
            if (!String.IsNullOrEmpty(tbReportInfo["custom_where"].ToString()))
            {
                // With a custom where, the node is used only when the database confirms the
                // condition for its row. With none, every node qualifies.
                if (NodeMatchesCondition(singleRowDt, tbReportInfo["custom_where"].ToString()))
                {
                    validNode = true;
                }
            }
            else
            {
                validNode = true;
            }

            if (validNode)
            {
                var codeTable = tbReportInfo["code_table"].ToString();
                var columnName = tbReportInfo["column_name"].ToString();
                Communications.LogPrint("Lookup Column Name: " + columnName);
                //  Chart Element View
                if (codeTable.ToUpper().StartsWith("V_"))
                {
                    // Code tables named after a V_ view are replaced by the driver table from the
                    // same report row.
                    codeTable = tbReportInfo["code_table_driver"].ToString();
                }

                if (singleRowDt.Columns.Contains(columnName))
                {
                    var lookupLegacyID = singleRowDt.Rows[0][columnName].ToString();
                    if (tbReportInfo["data_type"].ToString().Equals("S") && !codeTable.Contains("."))
                    {
                        // A search column given without a dot is expanded through tb_tb to
                        // "table.key.name" form. Code columns are used as written.
                        codeTable = CorrectSearchCodeTable(codeTable);
                    }

                    if (!String.IsNullOrEmpty(lookupLegacyID) && !String.IsNullOrEmpty(codeTable))
                    {
                        // The dotted name splits into table, key field and name field. Example:
                        // "TB_A.CODE.DESCR" looks up DESCR in TB_A where CODE matches. An empty
                        // value or code table leaves the result "".
                        lookupValue = DoCTLookupQuery(lookupLegacyID, codeTable.Split('.'));
                    }
                }
            }

            return lookupValue;
        }

        private string DoCTLookupQuery(string searchID, string[] CTParams)
        {
            // Extract CTParams
            string createTable = CTParams[0];
            string pkField = "ID";
            string nameField = "NAME";
            string result = "";
            // Missing parts fall back to ID as the key and NAME as the name field. Example:
            // {"TB_X"} with searchID "5" gives "select NAME FROM TB_X WHERE ID = '5'".
            if (CTParams.Length > 1)
            {
                pkField = CTParams[1];
            }
            if (CTParams.Length > 2)
            {
                nameField = CTParams[2];
            }

            // Special case handling (Some code belongs outside the DAL level are consider at the very least a hack on an exposed method)
            if (searchID.Contains(";") && createTable.ToLower().Equals("tb_nhtsa_ecglead"))
            {
                // When ";" is found in a codetable value, change it to "," for code table lookups
                searchID = searchID.Replace(";", ",");
            }

            try
            {
                string sqlString;

                if (searchID.Contains(","))
                {
                    // Lookup is for multiple rows, must create quoted string of comma delimited search values
                    // Example  searchID = '345,102'
                    string[] searchValues = searchID.Split(',');
                    // Each value is quoted with single quotes doubled. Example: "345,102" gives
                    // "'345','102'" inside IN (...).
                    string sqlValue = "'" + String.Join("','", searchValues.Select(value => value.Replace("'", "''"))) + "'";
                    sqlString = String.Format("select {0} FROM {1} WHERE {2} in ({3})", nameField, createTable, pkField, sqlValue);
                }
                else
                {
                    // Standard lookup for a single value
                    sqlString = String.Format("select {0} FROM {1} WHERE {2} = '{3}'", nameField, createTable, pkField, searchID.Replace("'", "''"));
                }

                // Special case handling (Some code belongs outside the DAL level and are consider at the very least a hack on an exposed method)
                sqlString = sqlString.Replace(nameField, nameField.Replace("+", "||"));
                object name = DataAccessHelper.ExecuteScalar(_connectionManager, sqlString);

                // A null scalar leaves the result "", the same as a value that was not found.
                if (name != null)
                {
                    result = name.ToString();
                }
            }
            catch (Exception ex)
            {
                // If an exception happens when doing a code table lookup, give back empty string
                if (ex.ToString().Contains("table does not exist"))
                {
                    Communications.LogPrint("CODETABLE DOES NOT EXIST " + createTable);
                }
                else
                {
                    throw new ComConfigurationException("Problem doing code table lookup on " + createTable + " via " + searchID + "." + ex.ToString());
                }
            }

            return result;
        }


        private bool NodeMatchesCondition(DataTable table, string customWhere)
        {
            bool nodeOk = false;

            // Ensure Node Check is Unchanged
            try
            {
                // Example: "$TABLE$.TYPE = 2" becomes "TYPE = 2". If the node's first column is ID
                // with value 17 in PR_X, the check runs "select 1 from PR_X where ID = 17 and TYPE
                // = 2".
                customWhere = customWhere.Replace("$TABLE$.", "");
                Communications.LogPrint("New Custom Where: " + customWhere);
                string sqlColumnName = table.Columns[0].ColumnName;
                // The key is the first column of the node table, which comes from the first child
                // element in the XML. Its value must convert to decimal, or the general catch
                // rewraps the error.
                nodeOk = CheckIfNodeExists(sqlColumnName, table.TableName, Convert.ToDecimal(table.Rows[0][sqlColumnName]), customWhere);
            }
            catch (EvaluateException eex)
            {
                // Not catastrophic, can be cause if chart contains invalid fields per tb_rpt_columns versus schema via custom_where
                // XmlSchema attribute validation also weeds out chart oddities more than likely.
                // Database Locks and Timeouts would cause the example.
                if (eex.Message.Contains("Cannot find column"))
                {
                    // A missing column is logged and the node is treated as not matching. Other
                    // evaluation errors are rethrown as communications exceptions.
                    Communications.LogPrint("Not Found: " + table.TableName + " " + customWhere + " " + currentOuterXML + currentNode.Name);
                }
                else
                {
                    throw new ComCommunicationsException(eex.ToString());
                }
            }
            catch (Exception ex)
            {
                throw new ComConfigurationException("Problem with Custom Where. Table: " + table.TableName + " Where: " + customWhere + Environment.NewLine + ex.ToString());
            }

            return nodeOk;
        }

        private bool CheckIfNodeExists(string sqlKey, string tableName, decimal value, string customWhere)
        {
            string sql = String.Format("select 1 from {1} where {0} = {2} and {3}", sqlKey, tableName, value, customWhere);

            // The condition counts as met when the query returns a non-null scalar, meaning at
            // least one row matched.
            return DataAccessHelper.ExecuteScalar(_connectionManager, sql) != null ? true : false;
        }

        #endregion
    }
}
