/*
 * Saves one edited chart table row to the database and keeps the chart's procedure list in step
 * with the user's selection. SaveTableRowThread takes a TableRow and sends it down a per-table
 * path. Most tables are saved as they are. Assessment selections, crew levels and roles, prior
 * medications, payments and address rows each get extra lookups or field stamping first. CheckPTID
 * is applied before any of these paths, so patient-scoped rows carry the current patient id. The
 * procedure methods diff the stored type "E" procedures against a delimiter-separated selection,
 * insert or delete rows through the shared PR_HOSP_UPDATE_PROCEDURES row, and then write the
 * refreshed ID list back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Database;
using pelsaZo.Domain;
using pelsaZo.Framework;

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        #region Insert,update and delete methods for table rows

        /// <summary>
        /// Takes an object so it can be used as a thread or work-item callback; the argument is
        /// cast to TableRow. The threadCount counter acts as a gate. Only the call that raises it
        /// from 0 to 1 does any work. A call made while another save is still running skips its
        /// save entirely rather than waiting, and nothing is queued. The finally block always
        /// decrements, so the gate reopens even when a save throws.
        /// </summary>
        private void SaveTableRowThread(Object row)
        {
            try
            {
            // Interlocked.Increment returns the new count. A result of 1 means no other save is in
            // progress at this moment.
            if (Interlocked.Increment(ref threadCount) == 1)
            {
                // Nothing is written while the whole chart is being uploaded. The row is dropped
                // in that case.
                if (!OptiMobileContext.Current.IsChartUploading)
                {
                    var tableRow = row as TableRow;
                    // The alias name, not the table name, decides whether PTID is stamped. The
                    // same row instance is returned after being changed in place.
                    tableRow = CheckPTID(tableRow.TableAliasName, tableRow);

                    string tableName = tableRow.TableName;
                    string identity = tableRow.IdentityColumn;

                    // For PR_NABC rows, semicolons in CV_ART are turned into commas before saving.
                    // For example, "a;b" becomes "a,b".
                    if (tableName.Equals(TableStringDeclarations.PR_NABC))
                    {
                        tableRow["CV_ART"] = tableRow["CV_ART"].ToSafeString().Replace(";", ",");
                    }

                    // On page group "11", assessment selections are always saved for both types.
                    // Other page groups use the narrower branch below.
                    if (tableRow.TableName.ToSafeString() == TableStringDeclarations.PR_ASSESS_SELECT
                            && this.pageGroups == "11")
                    {
                        // The stored selections are loaded only once, while allPrAssessSelectData
                        // is still null. After that the cached table is reused and the OLDVALUE
                        // columns are not recomputed.
                        if (this.Tables.ContainsKey(TableStringDeclarations.PR_ASSESS_SELECT) &&
                            this.allPrAssessSelectData == null)
                        {
                            var column = new Dictionary<string, object>();
                            column.Add(ColumnStringDeclarations.PRID, this.ChartDetails.PRID);
                            this.allPrAssessSelectData = this.ChartService.GetDataTable(
                                TableStringDeclarations.PR_ASSESS_SELECT, column);
                            string mental = string.Empty;
                            string neurological = string.Empty;
                            // Builds one semicolon-terminated string per type from the stored
                            // rows. For example, rows (MENTAL,"A"), (MENTAL,"B") and (NEURO,"C")
                            // give mental "A;B;" and neurological "C;". The TYPE value is
                            // upper-cased before comparison, so its case does not matter.
                            this.allPrAssessSelectData.Rows.Cast<DataRow>().ToList().ForEach(r =>
                            {
                                if (r["TYPE"].ToSafeString().ToUpper() == StringDeclarations.MENTAL)
                                {
                                    mental = mental + r["VALUE"].ToSafeString() + ";";
                                }

                                if (r["TYPE"].ToSafeString().ToUpper() == StringDeclarations.NEURO)
                                {
                                    neurological = neurological + r["VALUE"].ToSafeString() + ";";
                                }
                            });

                            // The previously stored values are kept in OLDVALUE columns on the
                            // in-memory PR_ASSESS_SELECT row, next to the current VALUE columns.
                            this.Tables[TableStringDeclarations.PR_ASSESS_SELECT][
                                    ColumnStringDeclarations.OLDVALUEMENTAL] =
                                mental;
                            this.Tables[TableStringDeclarations.PR_ASSESS_SELECT][
                                    ColumnStringDeclarations.OLDVALUENEUROLOGICAL] =
                                neurological;
                        }

                        var tableNeuro =
                            this.Tables[TableStringDeclarations.PR_ASSESS_SELECT][
                                    ColumnStringDeclarations.VALUENEUROLOGICAL]
                                .ToSafeString();
                        var tableMental =
                            this.Tables[TableStringDeclarations.PR_ASSESS_SELECT][
                                    ColumnStringDeclarations.VALUEMENTAL]
                                .ToSafeString();
                        // On this page group both types are saved even when their current value is
                        // blank.
                        this.SavePRAssess(tableNeuro, StringDeclarations.NEURO);
                        this.SavePRAssess(tableMental, StringDeclarations.MENTAL);
                    }
                    else if (tableRow.TableName.ToSafeString() == TableStringDeclarations.PR_ASSESS_SELECT)
                    {
                        // On other page groups, assessment selections are written only when the
                        // chart is not a full chart. Blank values are skipped, so an empty field
                        // leaves the stored selections for that type untouched.
                        if (!this.ViewModel.IsFullChart)
                        {
                            var column = new Dictionary<string, object>();
                            column.Add(ColumnStringDeclarations.PRID, this.ChartDetails.PRID);
                            this.allPrAssessSelectData = this.ChartService.GetDataTable(
                                TableStringDeclarations.PR_ASSESS_SELECT, column);
                            var tableNeuro =
                                this.Tables[TableStringDeclarations.PR_ASSESS_SELECT][
                                        ColumnStringDeclarations.VALUENEUROLOGICAL]
                                    .ToSafeString();
                            if (!string.IsNullOrWhiteSpace(tableNeuro))
                            {
                                this.SavePRAssess(tableNeuro, StringDeclarations.NEURO);
                            }

                            var tableMental =
                                this.Tables[TableStringDeclarations.PR_ASSESS_SELECT][
                                        ColumnStringDeclarations.VALUEMENTAL]
                                    .ToSafeString();
                            if (!string.IsNullOrWhiteSpace(tableMental))
                            {
                                this.SavePRAssess(tableMental, StringDeclarations.MENTAL);
                            }

                        }

                    }
                    else if (tableRow.TableName.ToSafeString() == TableStringDeclarations.PR_ASSESS)
                    {
                        // PR_ASSESS takes the generic save. It has its own branch only so that it
                        // is not matched by the later tests.
                        ChartService.SaveTableRow(this.Tables[tableName], tableName, identity);
                    }
                    else if (tableRow.TableName.ToSafeString() == TableStringDeclarations.PR_PAYMENT)
                    {
                        // The payment row is stamped with the chart's PRID before saving. The
                        // identity column name is passed twice to this SaveTableRow overload.
                        this.Tables[tableName][ColumnStringDeclarations.PRID] = this.ChartDetails.PRID;
                        ChartService.SaveTableRow(this.Tables[tableName], tableName, identity, identity);
                    }
                    else if (tableRow.TableName.ToSafeString() == TableStringDeclarations.PR_CREW &&
                             this.pageGroups == "11")
                    {
                        // Crew changes are computed against a fresh copy of the stored crew list,
                        // which GetCrew is expected to place in _chartCrewList.
                        this.GetCrew();
                        // Stored level flags per crew slot 1–4, all starting false. A PS of "P"
                        // marks preceptor and "S" marks student, compared case-insensitively after
                        // upper-casing. Any other PS leaves both flags false. If the list holds
                        // several entries with the same Id, the last one processed decides the
                        // flags.
                        bool crew1Preceptor = false, crew2Preceptor = false, crew1Student = false,
                            crew2Student = false, crew3Preceptor = false, crew4Preceptor = false,
                            crew3Student = false, crew4Student = false;
                        if (this._chartCrewList.Count > 0)
                        {
                            foreach (var crews in this._chartCrewList)
                            {
                                if (crews.Id == 1)
                                {
                                    if (crews.PS.ToSafeString().ToUpper() == "P")
                                    {
                                        crew1Preceptor = true;
                                        crew1Student = false;
                                    }
                                    else if (crews.PS.ToSafeString().ToUpper() == "S")
                                    {
                                        crew1Student = true;
                                        crew1Preceptor = false;
                                    }
                                }
                                else if (crews.Id == 2)
                                {
                                    if (crews.PS.ToSafeString().ToUpper() == "P")
                                    {
                                        crew2Preceptor = true;
                                        crew2Student = false;
                                    }
                                    else if (crews.PS.ToSafeString().ToUpper() == "S")
                                    {
                                        crew2Student = true;
                                        crew2Preceptor = false;
                                    }
                                }
                                else if (crews.Id == 3)
                                {
                                    if (crews.PS.ToSafeString().ToUpper() == "P")
                                    {
                                        crew3Preceptor = true;
                                        crew3Student = false;
                                    }
                                    else if (crews.PS.ToSafeString().ToUpper() == "S")
                                    {
                                        crew3Student = true;
                                        crew3Preceptor = false;
                                    }
                                }
                                else if (crews.Id == 4)
                                {
                                    if (crews.PS.ToSafeString().ToUpper() == "P")
                                    {
                                        crew4Preceptor = true;
                                        crew4Student = false;
                                    }
                                    else if (crews.PS.ToSafeString().ToUpper() == "S")
                                    {
                                        crew4Student = true;
                                        crew4Preceptor = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                          
                            // With no stored crew, every stored flag stays false. Any checked box
                            // on the form will therefore count as a change below.
                            crew1Preceptor = false;
                            crew2Preceptor = false;
                            crew1Student = false;
                            crew2Student = false;
                            crew3Preceptor = false;
                            crew4Preceptor = false;
                            crew3Student = false;
                            crew4Student = false;
                        }
                       
                        // Checkbox states come from the saved row itself. Convert.ToBoolean
                        // returns false for a null value and throws FormatException for a string
                        // that is not "True" or "False".
                        var crew1PreceptorChecked =
                            Convert.ToBoolean(tableRow.Value("ISCHECKEDCREW1PRECEPTOR"));
                        var crew2PreceptorChecked =
                            Convert.ToBoolean(tableRow.Value("ISCHECKEDCREW2PRECEPTOR"));
                        var crew1StudentChecked =
                            Convert.ToBoolean(tableRow.Value("ISCHECKEDCREW1STUDENT"));
                        var crew2StudentChecked =
                            Convert.ToBoolean(tableRow.Value("ISCHECKEDCREW2STUDENT"));
                        var crew3PreceptorChecked =
                            Convert.ToBoolean(tableRow.Value("ISCHECKEDCREW3PRECEPTOR"));
                        var crew4PreceptorChecked =
                            Convert.ToBoolean(tableRow.Value("ISCHECKEDCREW4PRECEPTOR"));
                        var crew3StudentChecked =
                            Convert.ToBoolean(tableRow.Value("ISCHECKEDCREW3STUDENT"));
                        var crew4StudentChecked =
                            Convert.ToBoolean(tableRow.Value("ISCHECKEDCREW4STUDENT"));

                        // Each slot and level is written only when the stored flag and the
                        // checkbox differ. A crew entry that already exists for that slot is
                        // updated; otherwise one is created. For example, stored PS "P" on slot 1
                        // with the preceptor box unchecked gives true != false, so
                        // UpdateCrewLevel("P", 1, PRID) runs. If both the preceptor and student
                        // flags differ, both calls are made, and the student call comes second.
                        if (crew1Preceptor != crew1PreceptorChecked)
                        {
                            if (_chartCrewList.Where(c => c.Id == 1).Count() > 0)
                            {
                                _crewService.UpdateCrewLevel("P", 1, this.ChartDetails.PRID);
                            }
                            else
                            {
                                _crewService.InsertCrewLevel("P", 1, this.ChartDetails.PRID);
                            }
                        }

                        if (crew1Student != crew1StudentChecked)
                        {
                            if (_chartCrewList.Where(c => c.Id == 1).Count() > 0)
                            {
                                _crewService.UpdateCrewLevel("S", 1, this.ChartDetails.PRID);
                            }
                            else
                            {
                                _crewService.InsertCrewLevel("S", 1, this.ChartDetails.PRID);
                            }
                        }

                        if (crew2Preceptor != crew2PreceptorChecked)
                        {
                            if (_chartCrewList.Where(c => c.Id == 2).Count() > 0)
                            {
                                _crewService.UpdateCrewLevel("P", 2, this.ChartDetails.PRID);
                            }
                            else
                            {
                                _crewService.InsertCrewLevel("P", 2, this.ChartDetails.PRID);
                            }
                        }

                        if (crew2Student != crew2StudentChecked)
                        {
                            if (_chartCrewList.Where(c => c.Id == 2).Count() > 0)
                            {
                                _crewService.UpdateCrewLevel("S", 2, this.ChartDetails.PRID);
                            }
                            else
                            {
                                _crewService.InsertCrewLevel("S", 2, this.ChartDetails.PRID);
                            }
                        }

                        if (crew3Preceptor != crew3PreceptorChecked)
                        {
                            if (_chartCrewList.Where(c => c.Id == 3).Count() > 0)
                            {
                                _crewService.UpdateCrewLevel("P", 3, this.ChartDetails.PRID);
                            }
                            else
                            {
                                _crewService.InsertCrewLevel("P", 3, this.ChartDetails.PRID);
                            }
                        }

                        if (crew3Student != crew3StudentChecked)
                        {
                            if (_chartCrewList.Where(c => c.Id == 3).Count() > 0)
                            {
                                _crewService.UpdateCrewLevel("S", 3, this.ChartDetails.PRID);
                            }
                            else
                            {
                                _crewService.InsertCrewLevel("S", 3, this.ChartDetails.PRID);
                            }
                        }

                        if (crew4Preceptor != crew4PreceptorChecked)
                        {
                            if (_chartCrewList.Where(c => c.Id == 4).Count() > 0)
                            {
                                _crewService.UpdateCrewLevel("P", 4, this.ChartDetails.PRID);
                            }
                            else
                            {
                                _crewService.InsertCrewLevel("P", 4, this.ChartDetails.PRID);
                            }
                        }

                        if (crew4Student != crew4StudentChecked)
                        {
                            if (_chartCrewList.Where(c => c.Id == 4).Count() > 0)
                            {
                                _crewService.UpdateCrewLevel("S", 4, this.ChartDetails.PRID);
                            }
                            else
                            {
                                _crewService.InsertCrewLevel("S", 4, this.ChartDetails.PRID);
                            }
                        }

                        // The role picked on the form for each slot. An empty selection is treated
                        // as "0", so it is still compared and can be parsed as a number below.
                        var chart_crew1_primary =
                            !string.IsNullOrEmpty(
                                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW1ROLE].ToSafeString())
                                ? this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW1ROLE].ToSafeString()
                                : "0";
                        var chart_crew2_primary =
                            !string.IsNullOrEmpty(
                                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW2ROLE].ToSafeString())
                                ? this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW2ROLE].ToSafeString()
                                : "0";
                        var chart_crew3_primary =
                            !string.IsNullOrEmpty(
                                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW3ROLE].ToSafeString())
                                ? this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW3ROLE].ToSafeString()
                                : "0";
                        var chart_crew4_primary =
                            !string.IsNullOrEmpty(
                                this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW4ROLE].ToSafeString())
                                ? this.Tables[TableStringDeclarations.PR_CREW][ColumnStringDeclarations.SELECTEDCREW4ROLE].ToSafeString()
                                : "0";
                        // Each slot's stored role is read as text from the first matching crew
                        // entry, so that it can be compared with the form selection as a string.
                        var crew1_primary =
                            this._chartCrewList.Where(c => c.Id == 1).Select(c => c.Role).FirstOrDefault()
                                .ToSafeString();
                        var crew2_primary =
                            this._chartCrewList.Where(c => c.Id == 2).Select(c => c.Role).FirstOrDefault()
                                .ToSafeString();
                        var crew3_primary =
                            this._chartCrewList.Where(c => c.Id == 3).Select(c => c.Role).FirstOrDefault()
                                .ToSafeString();
                        var crew4_primary =
                            this._chartCrewList.Where(c => c.Id == 4).Select(c => c.Role).FirstOrDefault()
                                .ToSafeString();
                        // Shared out variable for the four role parses. Each TryParse overwrites
                        // it before it is used.
                        decimal primary;

                        // A role is written only when the text differs and the selection parses as
                        // a decimal. For example, stored "2" and selected "5" give
                        // UpdateCrewRole(5, 1, PRID). A non-numeric selection writes nothing. A
                        // slot with no crew entry gets InsertCrewRole instead of an update.
                        if (crew1_primary != chart_crew1_primary)
                        {
                            if (decimal.TryParse(chart_crew1_primary, out primary))
                            {
                                if (this._chartCrewList.Where(c => c.Id == 1).Count() == 0)
                                {
                                    this._crewService.InsertCrewRole(primary, 1, this.ChartDetails.PRID);
                                }
                                else
                                {
                                    this._crewService.UpdateCrewRole(primary, 1, this.ChartDetails.PRID);
                                }
                            }
                        }

                        if (crew2_primary != chart_crew2_primary)
                        {
                            if (decimal.TryParse(chart_crew2_primary, out primary))
                            {
                                if (this._chartCrewList.Where(c => c.Id == 2).Count() == 0)
                                {
                                    this._crewService.InsertCrewRole(primary, 2, this.ChartDetails.PRID);
                                }
                                else
                                {
                                    this._crewService.UpdateCrewRole(primary, 2, this.ChartDetails.PRID);
                                }
                            }
                        }

                        if (crew3_primary != chart_crew3_primary)
                        {
                            if (decimal.TryParse(chart_crew3_primary, out primary))
                            {
                                if (this._chartCrewList.Where(c => c.Id == 3).Count() == 0)
                                {
                                    this._crewService.InsertCrewRole(primary, 3, this.ChartDetails.PRID);
                                }
                                else
                                {
                                    this._crewService.UpdateCrewRole(primary, 3, this.ChartDetails.PRID);
                                }
                            }
                        }

                        if (crew4_primary != chart_crew4_primary)
                        {
                            if (decimal.TryParse(chart_crew4_primary, out primary))
                            {
                                if (this._chartCrewList.Where(c => c.Id == 4).Count() == 0)
                                {
                                    this._crewService.InsertCrewRole(primary, 4, this.ChartDetails.PRID);
                                }
                                else
                                {
                                    this._crewService.UpdateCrewRole(primary, 4, this.ChartDetails.PRID);
                                }
                            }
                        }

                    }
                    else if (tableName.ToUpper() == "PR_PRIOR_MEDS")
                    {
                        // The original and current PRID are read here, but the lookup below keys
                        // on the chart's PRID.
                        var orgPRID = tableRow.GetOriginalValue("PRID").ToSafeString();
                        var newPRID = tableRow.Value("PRID").ToSafeString();

                        {

                            // Looks for a stored prior-medication row with the chart's PRID and
                            // the row's MEDSEQ, to decide which database row the save should
                            // target.
                            var column = new Dictionary<string, object>();
                            column.Add(ColumnStringDeclarations.PRID, ChartDetails.PRID);
                            column.Add(ColumnStringDeclarations.MEDSEQ, tableRow.Value("MEDSEQ"));
                            _chkPRIDInPR_PRIOR_MEDS = ChartService.GetDataTable(TableStringDeclarations.PR_PRIOR_MEDS, column);
                            // When no match is found, the SQL id is cleared so the saved row is
                            // not tied to an existing record. When matches are found, each one
                            // overwrites the id, so the last matching row's SQL_PR_PRIOR_MEDS_ID
                            // is the one used.
                            if (_chkPRIDInPR_PRIOR_MEDS != null && _chkPRIDInPR_PRIOR_MEDS.Rows.Count == 0)
                            {
                                this.Tables[TableStringDeclarations.PR_PRIOR_MEDS][ColumnStringDeclarations.SQL_PR_PRIOR_MEDS_ID] = null;
                            }
                            else
                            {
                                _chkPRIDInPR_PRIOR_MEDS.Rows.Cast<DataRow>().ToList().ForEach(r =>
                                {
                                    this.Tables[TableStringDeclarations.PR_PRIOR_MEDS][ColumnStringDeclarations.SQL_PR_PRIOR_MEDS_ID] =
                                        r["SQL_PR_PRIOR_MEDS_ID"].ToSafeString();
                                });
                            }

                            ChartService.SaveTableRow(this.Tables[tableName], tableName, identity);
                        }
                    }
                    else if (tableRow.TableAliasName == "PR_ADDRESSREC" || tableRow.TableAliasName == "PR_ADDRESSREF")
                    {
                        ChartService.SaveTableRow(this.Tables[tableRow.TableAliasName], tableName, identity);
                    }
                    else
                    {
                        // Default path: the in-memory row registered under the table name is saved
                        // using its identity column.
                        ChartService.SaveTableRow(this.Tables[tableName], tableName, identity);
                    }

                }
            }
            }
            finally
            {
                Interlocked.Decrement(ref threadCount);
            }
        }

        /// <summary>
        /// Stamps the chart's current PTID onto rows whose table alias is one of the listed
        /// patient-scoped tables. Rows for any other name are returned unchanged. The row is
        /// modified in place, and the same instance is returned so callers can chain on it.
        /// </summary>
        public TableRow CheckPTID(string TableName, TableRow row)
        {
            switch (TableName)
            {
                case "PT_IMMUNE":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PT_BILLING":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PT_NPP":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PR_PT_EMPLOYER":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PT_MEDS":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PT_MEDDETAILS":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PT_RELATIVES":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PT_MAIN":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PR_DNR":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PR_PTRACE":
                    row["PTID"] = ChartDetails.PTID;
                    break;
                case "PR_PT_PMHX_OBTAINED_FROM":
                    row["PTID"] = ChartDetails.PTID;
                    break;
           }
            return row;
        }

        #region Procedure

        /// <summary>
        /// Returns the IDs of every stored type "E" procedure for the chart. Each ID is followed by
        /// StringDelimiter, including the last one. For example, IDs 3 and 7 give "3", delimiter,
        /// "7", delimiter. No rows give an empty string. SaveProcedures uses this to refresh the ID
        /// column after a save.
        /// </summary>
        private string GetAllProcedures()
        {
            using (new Tracer("FollowupController-GetAllProcedures"))
            {
                StringBuilder strBuilder = new StringBuilder();
                foreach (DataRow row in this.GetProcedures(this.ChartDetails.PRID, "E").Rows)
                {
                    strBuilder.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                    strBuilder.Append(StringDeclarations.StringDelimiter);
                }

                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// Works the same as GetAllProcedures but for type "H" procedures, in the same
        /// trailing-delimiter format.
        /// </summary>
        private string GetAllHospitalProcedures()
        {
            using (new Tracer("FollowupController-GetAllHospitalProcedures"))
            {
                StringBuilder strBuilder = new StringBuilder();
                foreach (DataRow row in this.GetProcedures(this.ChartDetails.PRID, "H").Rows)
                {
                    strBuilder.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                    strBuilder.Append(StringDeclarations.StringDelimiter);
                }

                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// Inserts the given row into PR_HOSP_UPDATE_PROCEDURES. Returns true when at least one row
        /// was affected.
        /// </summary>
        public bool InsertProcedure(TableRow row)
        {
            return DataContext.Current.Query(
                           TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES)
                       .Insert(row)
                       .AsNonQuery()
                   > 0;
        }

        /// <summary>
        /// Deletes the given row from PR_HOSP_UPDATE_PROCEDURES. Returns true when at least one row
        /// was affected.
        /// </summary>
        public bool DeleteProcedure(TableRow row)
        {
            return DataContext.Current.Query(
                           TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES)
                       .Delete(row)
                       .AsNonQuery()
                   > 0;
        }

        /// <summary>
        /// Reads every column of the procedure rows matching this PRID and TYPE. The prid must have
        /// a value, because Nullable.Value throws InvalidOperationException when it is null.
        /// </summary>
        public DataTable GetProcedures(decimal? prid, string type)
        {
            return DataContext.Current.Query(
                       TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES)
                   .SelectAllColumns()
                   .Where(new { PRID = prid.Value, TYPE = type })
                   .AsTable();
        }

        /// <summary>
        /// Brings the stored type "E" procedures into line with the selection held in
        /// SELECTED_HOSP_PROCEDURE_VALUE. For example, stored IDs {1, 2} with selection "2",
        /// delimiter, "3" deletes 1, inserts 3 and leaves 2 alone. Change notifications on the
        /// shared row are switched off for the whole run, because its fields are rewritten over and
        /// over as a scratch record for each insert and delete.
        /// </summary>
        private void SaveProcedures()
        {
            this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES].IsStopRaiseChange = true;
            // The stored rows are read before any change, so both diff passes compare against the
            // state that existed at the start.
            var allProcedures = this.GetProcedures(this.ChartDetails.PRID, "E");
            // The selection is split on StringDelimiter with empty entries removed, so the
            // trailing delimiter produced by GetAllProcedures does not yield a blank ID.
            var procedures = this
                    .Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES]
                    [PropertyStringDeclarations.SELECTED_HOSP_PROCEDURE_VALUE]
                .ToSafeString().Split(new[] {StringDeclarations.StringDelimiter},
                    StringSplitOptions.RemoveEmptyEntries);
            // Stamped once on the shared row so that every insert and delete below carries the
            // chart's PRID.
            this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES][ColumnStringDeclarations.PRID] =
                this.ChartDetails.PRID;
            allProcedures.Rows.Cast<DataRow>().ToList().ForEach(r =>
            {
                // Stored procedures that are no longer selected are deleted. The shared row first
                // takes that record's SQL id and ID so the delete targets it.
                if (procedures.Where(n => n == r[ColumnStringDeclarations.ID].ToSafeString()).Count() == 0)
                {
                    if (r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_PROCEDURES_ID] != null)
                    {
                        this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES][
                                ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_PROCEDURES_ID] =
                            r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_PROCEDURES_ID];
                        this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES][
                                ColumnStringDeclarations.ID] =
                            r[ColumnStringDeclarations.ID];
                        this.DeleteProcedure(this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES]);
                    }
                }
            });

            procedures.ForEach(v =>
            {
                // Selected IDs that have no stored row are inserted as type "E". The SQL id is
                // cleared first so an id left over from an earlier delete is not carried into the
                // new row.
                if (allProcedures.Rows.Cast<DataRow>()
                        .Where(r => r[ColumnStringDeclarations.ID].ToSafeString() == v)
                        .Count() == 0)
                {
                    this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES][
                        ColumnStringDeclarations.ID] = v;
                    this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES][
                        ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_PROCEDURES_ID] = null;
                    this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES][
                            ColumnStringDeclarations.TYPE] =
                        "E";
                    this.InsertProcedure(this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES]);
                }
            });

            allProcedures = this.GetProcedures(this.ChartDetails.PRID, "E");
            // The ID column is overwritten with the delimiter-terminated list of all stored type
            // "E" procedures, read fresh from the database after the changes.
            this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES][ColumnStringDeclarations.ID] =
                this.GetAllProcedures();

            // Notifications are turned back on only after the final ID list has been written. A
            // bound view therefore sees the finished state rather than each intermediate scratch
            // value.
            this.Tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES].IsStopRaiseChange = false;
        }

        #endregion

        #endregion
    }
}
