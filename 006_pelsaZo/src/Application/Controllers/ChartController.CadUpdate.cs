/*
 * Merges a dispatch (CAD) record into the open chart. UpdateCADChart first copies scalar fields
 * into the in-memory PR_MAIN table through the UpdateTableColumn overloads, which keep existing
 * chart data unless a column is blank, a numeric zero, or overwrite is true. It then writes the
 * referring and receiving locations, either to a PR_ADDRESS row or to a hospital record depending
 * on the location type. After that it updates the patient's PT_MAIN row, refreshes the checked
 * page and reports the outcome in a message box. The remaining members read column values, parse
 * date strings, reload the chart title after a patient change, and save two-way relative links.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Views;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.RESTService;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        /// <summary>
        /// Returns -1 at once when row is null. Returns -1 after processing when the
        /// referring-location block or the view refresh threw, since both are caught and logged.
        /// Otherwise it returns 0. Any other exception is logged and rethrown, which skips the view
        /// refresh and the message box.
        /// </summary>
        public int UpdateCADChart(DispatchCallDetails row)
        {

            // REFERRING and RECEIVING are the REFREC values that select the two PR_ADDRESS rows of
            // a chart. ADDRESS and HOSPITAL are compared with the incoming location types.
            // REFERRING and ADDRESS share the value 1.
            const int REFERRING = 1;
            const int RECEIVING = 2;
            const int ADDRESS = 1;
            const int HOSPITAL = 2;

            int retVal = 0;
            if (row == null)
            {
                return -1;
            }
            try
            {
                //save here so if the ADD Properties and Set Radio Buttons flags get set, then address and other variables used on that screen are updated in database
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.BASE_ID, row.BaseId, false);
                // The trailing false means the column is filled only when its current chart value
                // is empty or, for a numeric column, "0". Chart data that already exists is not
                // replaced.
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.UNIT_ID, row.UnitId, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.RESPONSE_CODE, row.ResponseCodeId, false);

                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DISPCOMP, row.CategoryId, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.OUTCOME, row.OutcomeId, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REC_MODE, row.ReceivedMode, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REF_MODE, row.ReferenceMode, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SCENEGRID, row.ReferringGrid, false);

                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.HPI, row.Comments, false);

                // The DateTime? overload has no overwrite flag. It fills a column only when the
                // column is empty and the incoming value has a year above 1900, so a
                // DateTime.MinValue (year 1) is ignored.
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_ARVREC, row.AtReceiving);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_ARRIVE, row.AtReferring);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_AVAILABLE, row.Available);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_CANCEL, row.Canceled);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_DISP, row.Dispatched);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_ENROUTE, row.Enroute);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_LVREF, row.LeaveReferring);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_REC, row.Received);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_CUSTOM_TIME1, row.DtCustom1);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_CUSTOM_TIME2, row.DtCustom2);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_CUSTOM_TIME3, row.DtCustom3);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_CUSTOM_TIME4, row.DtCustom4);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_FRESP, row.DtFirstResp);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_INJURY, row.DtInjury);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_INQTRS, row.DtInquarters);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_LVPT, row.DtLvbed);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_NOTIFY, row.DtNotified);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_STANDBY, row.DtStandby);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DT_TXCARE, row.DtTxCare);

                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.EMD_CARD, row.EmdCard, false);
                // Null latitude and longitude concatenate as empty strings, so this value is at
                // least "," and is never empty.
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.VEHCGPS, row.Gps_lat + "," + row.Gps_lon, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.IFR, row.Ifr, false);

                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.LPM_PT, row.Lpm, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.LPM_END, row.Lpm_end, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.LPM_START, row.Lpm_start, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.LPM_ATREC, row.Lpm_atrec, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.LPM_ATREF, row.Lpm_atref, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.LPM_TOT, row.Lpm_tot, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.TRIAGE_COLOR, row.Triage, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.LOCALID, row.Local_id, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SCHED, row.Sched, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.IH, row.Ih, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REF_MD, row.RefMD, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.TAIL_NUMBER, row.Tail_number, false);

                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REF_COUNTY, row.ReferringCounty, false);
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REF_ZIP, row.ReferringZip, false);
                // overwrite is true, so the last-update stamp is set to local time on every CAD
                // update, whatever the column held before.
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.LAST_CAD_UPDATE, DateTime.Now, true);

                try
                {
                    // The referring location is written when the incoming type equals the stored
                    // REF_TYPE, or when the chart's stored location for that type counts as empty.
                    // Any exception in this block is caught below, so the receiving location and
                    // the rest of the update still run.
                    if (row.ReferenceType == ObjectExtensions.GetNullableDecimal(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE]) || IsAddressEmpty(REFERRING, System.Convert.ToInt32(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE])))
                    {
                        //if the same address type then only overwrite if current chart is empty
                        UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REF_TYPE, row.ReferenceType, true);
                        // REF_TYPE is forced, but REF_ID keeps an existing chart value. Only an
                        // empty or zero id takes the dispatch id.
                        UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REF_ID, row.ReferenceId, false);
                        // A type of 0 is treated like a plain address and goes to PR_ADDRESS.
                        if (row.ReferenceType == 0 || row.ReferenceType == ADDRESS)
                        {
                            // Loads the chart's PR_ADDRESS row whose REFREC is 1, the referring
                            // slot.
                            var dr = ChartService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID }, { ColumnStringDeclarations.REFREC, ADDRESS } });
                            // Renaming the row makes the TableRow overload of UpdateTableColumn
                            // compare against the chart's in-memory PR_ADDRESSREF values. The row
                            // is still saved to PR_ADDRESS below.
                            dr.TableName = TableStringDeclarations.PR_ADDRESSREF;
                            // Each call writes either the dispatch value or the chart's current
                            // trimmed value into dr, so every listed column of the saved row is
                            // set from one of the two.
                            UpdateTableColumn(dr, ColumnStringDeclarations.NAME, row.ReferringName, false);
                            UpdateTableColumn(dr, ColumnStringDeclarations.ADDR1, row.ReferringAddress, false);
                            UpdateTableColumn(dr, ColumnStringDeclarations.CITY, row.ReferringCity, false);
                            UpdateTableColumn(dr, ColumnStringDeclarations.STATE, row.ReferringState, false);
                            UpdateTableColumn(dr, ColumnStringDeclarations.ZIP, row.ReferringZip, false);
                            UpdateTableColumn(dr, ColumnStringDeclarations.COUNTY, row.ReferringCounty, false);
                            UpdateTableColumn(dr, ColumnStringDeclarations.COUNTRY, row.ReferringCountry, false);
                            // Persists the merged referring address row to PR_ADDRESS.
                            ChartService.SaveTableRow(dr, TableStringDeclarations.PR_ADDRESS, ColumnStringDeclarations.SQL_PR_ADDRESS_ID, ColumnStringDeclarations.SQL_PR_ADDRESS_ID);
                        }

                        else if (row.ReferenceType == HOSPITAL)
                        {
                            // Unlike the address branch, the hospital row is built fresh and
                            // filled straight from the dispatch record, with no check against
                            // existing chart values, then handed to SaveHospital.
                            var dr = ChartService.GetBlankTableRow(TableStringDeclarations.HOSPITAL);
                            dr[ColumnStringDeclarations.HOSP_ID] = row.ReferenceId;
                            dr[ColumnStringDeclarations.NAME] = row.ReferringName;
                            dr[ColumnStringDeclarations.ADDR1] = row.ReferringAddress;
                            dr[ColumnStringDeclarations.CITY] = row.ReferringCity;
                            dr[ColumnStringDeclarations.STATE] = row.ReferringState;
                            dr[ColumnStringDeclarations.ZIP] = row.ReferringZip;
                            ChartService.SaveHospital(dr);
                        }

                    }
                }

                catch (Exception ex)
                {
                    // Marks the update as partly failed but continues, so the final message
                    // becomes the warning variant.
                    LogManager.GetLogger(LogType.ERROR).Error("UpdateCADChart", ex);
                    retVal = -1;
                }
                // Converts a "lat/lon" string to "lat,lon". When the dispatch has no coordinates,
                // the null-conditional passes null, which only fills an empty column.
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SCENEGPS, row.ReferringLatitudeLongitude?.Replace("/", ","), false);
                // Same rule as for the referring location, using RECEIVING (2). This block has no
                // inner try, so an exception here reaches the outer catch and is rethrown.
                if (row.ReceivedType == ObjectExtensions.GetNullableDecimal(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE]) || IsAddressEmpty(RECEIVING, System.Convert.ToInt32(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE])))
                {
                    //if the same address type then only overwrite if current chart is empty
                    UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REC_TYPE, row.ReceivedType, true);
                    // REC_ID, like REF_ID, is replaced only when the chart holds no id or a zero
                    // id.
                    UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.REC_ID, row.ReceivedId, false);

                    if (row.ReceivedType == 0 || row.ReceivedType == ADDRESS)
                    {
                        // Loads the chart's PR_ADDRESS row in the receiving slot (REFREC 2). It is
                        // renamed to PR_ADDRESSREC so chart values are compared against that
                        // in-memory table.
                        var dr = ChartService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID }, { ColumnStringDeclarations.REFREC, RECEIVING } });
                        dr.TableName = TableStringDeclarations.PR_ADDRESSREC;
                        UpdateTableColumn(dr, ColumnStringDeclarations.NAME, row.ReceivingName, false);
                        UpdateTableColumn(dr, ColumnStringDeclarations.ADDR1, row.ReceivingAddress, false);
                        UpdateTableColumn(dr, ColumnStringDeclarations.CITY, row.ReceivingCity, false);
                        UpdateTableColumn(dr, ColumnStringDeclarations.STATE, row.ReceivingState, false);
                        UpdateTableColumn(dr, ColumnStringDeclarations.ZIP, row.ReceivingZip, false);
                        // The receiving address copies no county, unlike the referring address.
                        UpdateTableColumn(dr, ColumnStringDeclarations.COUNTRY, row.ReceivingCountry, false);
                        // Persists the merged receiving address row to PR_ADDRESS.
                        ChartService.SaveTableRow(dr, TableStringDeclarations.PR_ADDRESS, ColumnStringDeclarations.SQL_PR_ADDRESS_ID, ColumnStringDeclarations.SQL_PR_ADDRESS_ID);
                    }
                    else if (row.ReceivedType == HOSPITAL)
                    {
                        // Receiving hospital details are written unconditionally from the dispatch
                        // record, the same way as the referring hospital.
                        var dr = ChartService.GetBlankTableRow(TableStringDeclarations.HOSPITAL);
                        dr[ColumnStringDeclarations.HOSP_ID] = row.ReceivedId;
                        dr[ColumnStringDeclarations.NAME] = row.ReceivingName;
                        dr[ColumnStringDeclarations.ADDR1] = row.ReceivingAddress;
                        dr[ColumnStringDeclarations.CITY] = row.ReceivingCity;
                        dr[ColumnStringDeclarations.STATE] = row.ReceivingState;
                        dr[ColumnStringDeclarations.ZIP] = row.ReceivingZip;
                        ChartService.SaveHospital(dr);
                    }
                }
                // Same slash-to-comma conversion as the scene coordinates, applied to the
                // destination.
                UpdateTableColumn(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.DESTGPS, row.ReceivingLatitudeLongitude?.Replace("/", ","), false);

                // Demographics are merged only when the chart already has a patient. No patient
                // record is created here.
                if (ChartDetails.PTID > 0)
                {
                    // The patient row is looked up by the PTID stored in the in-memory PR_MAIN
                    // table.
                    var dr = ChartService.GetTableRow(TableStringDeclarations.PT_MAIN, new Dictionary<string, object>() { { ColumnStringDeclarations.PTID, Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] } });
                    UpdateTableColumn(dr, ColumnStringDeclarations.FNAME, row.PatientFirstName, false);
                    UpdateTableColumn(dr, ColumnStringDeclarations.LNAME, row.PatientLastName, false);
                    UpdateTableColumn(dr, ColumnStringDeclarations.ADDR1, row.PatientAddress, false);
                    UpdateTableColumn(dr, ColumnStringDeclarations.CITY, row.PatientCity, false);
                    UpdateTableColumn(dr, ColumnStringDeclarations.STATE, row.PatientState, false);
                    UpdateTableColumn(dr, ColumnStringDeclarations.ZIP, row.PatientZip, false);
                    // Each field fills only blanks or numeric zeros. Values the chart holds are
                    // copied back into dr as trimmed strings.
                    UpdateTableColumn(dr, ColumnStringDeclarations.AGE, row.PatientAge, false);
                    UpdateTableColumn(dr, ColumnStringDeclarations.AGE_TYPE, row.PatientAgeType, false);
                    UpdateTableColumn(dr, ColumnStringDeclarations.DOB, row.PatientDob, false);
                    UpdateTableColumn(dr, ColumnStringDeclarations.SSN, row.PatientSSN, false);
                    // Saves the merged patient row to PT_MAIN.
                    ChartService.SaveTableRow(dr, TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID, ColumnStringDeclarations.PTID);
                }

                try
                {
                    // Picks the first checked page across all page groups. When none is checked,
                    // null is passed to UpdateCurrentView.
                    var page = ViewModel.PageGroups.SelectMany(pg => pg.Pages).Where(p => p.IsChecked).FirstOrDefault();
                    UpdateCurrentView(page);
                }
                catch (Exception e)
                {
                    // A refresh failure is logged and downgrades the result to -1 without stopping
                    // the confirmation message.
                    LogManager.GetLogger(LogType.ERROR).Error("UpdateCADChart: UpdateCurrentView failed", e);
                    retVal = -1;
                }

                // Any logged partial failure (retVal -1) produces the warning text. A fully
                // successful run produces the information text.
                if (retVal < 0)
                {
                    _messageBoxService.ShowOk("Update Complete", "There may have been some errors during the update, please check the Application Errors log file", CustomDialogIcon.Warning);
                }
                else
                {
                    _messageBoxService.ShowOk("Update Complete", "CAD Update Completed", CustomDialogIcon.Information);
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.ERROR).Error("UpdateCADChart", ex);
                // Errors from outside the two inner try blocks are logged and then passed to the
                // caller. No message box is shown in that case.
                throw ex;
            }
            return retVal;
        }

        /// <summary>
        /// For type 2 it checks only whether PR_MAIN holds a REF_ID (refrec 1) or REC_ID (any other
        /// refrec), and counts a null id as empty. For other types it loads the PR_ADDRESS row for
        /// refrec and returns true only when all eight listed fields are null. An empty string
        /// counts as filled.
        /// </summary>
        private bool IsAddressEmpty(int refrec, int type)
        {
            if (type == 2)
            {
                if (!Tables[TableStringDeclarations.PR_MAIN][refrec == 1 ? ColumnStringDeclarations.REF_ID : ColumnStringDeclarations.REC_ID].GetNullableDecimal().HasValue)
                {
                    return true;
                }
                return false;
            }

            var dr = ChartService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, ChartDetails.PRID }, { ColumnStringDeclarations.REFREC, refrec } });
            if (dr[ColumnStringDeclarations.ADDR1] != null
                || dr[ColumnStringDeclarations.ADDR2] != null
                || dr[ColumnStringDeclarations.ZIP] != null
                || dr[ColumnStringDeclarations.CITY] != null
                || dr[ColumnStringDeclarations.STATE] != null
                || dr[ColumnStringDeclarations.PHONE] != null
                || dr[ColumnStringDeclarations.COUNTY] != null
                || dr[ColumnStringDeclarations.NAME] != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matches the exact runtime type only, so nullable wrappers and types outside these eleven
        /// are not numeric. The set is rebuilt on every call.
        /// </summary>
        private bool IsNumericType(Type t)
        {
            var hashSet = new HashSet<Type>
            {
                typeof(byte),
                typeof(sbyte),
                typeof(short),
                typeof(ushort),
                typeof(int),
                typeof(uint),
                typeof(long),
                typeof(ulong),
                typeof(float),
                typeof(double),
                typeof(decimal)
            };
            return hashSet.Contains(t);
        }

        //overload to over ride if CAD only wants to over write if chart doesnt have info
        private void UpdateTableColumn(string tableName, string tableColumnName, object value, bool overwrite = false)
        {
            // Errors while reading or writing the in-memory table are logged and swallowed, so the
            // caller continues as if the column had been processed.
            try
            {
                // The "blank" marker is "" by default. It becomes "0" when the current value is
                // numeric, so a stored int 0 counts as empty and may be replaced, while a stored 5
                // is kept unless overwrite is true.
                string stringDefaultValue = "";
                if (Tables[tableName][tableColumnName] != null)
                {
                    var type = Tables[tableName][tableColumnName].GetType();
                    if (IsNumericType(type))
                    {
                        stringDefaultValue = "0";
                    }
                }

                // The current value is compared after conversion to string and trimming, so a
                // whitespace-only string also counts as empty.
                var tempValue = Tables[tableName][tableColumnName].ToSafeString().Trim();

                if (overwrite || string.IsNullOrEmpty(tempValue) || tempValue.Equals(stringDefaultValue))
                {
                    // Writes into the in-memory chart table. This overload does not save to the
                    // database itself.
                    Tables[tableName][tableColumnName] = value;
                }
            }

            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.ERROR).Error("UpdateTableColumn", ex);
            }
        }

        /// <summary>
        /// Reads the current value from the in-memory table named by row.TableName, not from row
        /// itself, and writes the outcome into row. It has no try, so exceptions go to the caller's
        /// handler.
        /// </summary>
        private void UpdateTableColumn(TableRow row, string tableColumnName, object value, bool overwrite = false)
        {
            string stringDefaultValue = "";
            if (Tables[row.TableName][tableColumnName] != null)
            {
                var type = Tables[row.TableName][tableColumnName].GetType();
                if (IsNumericType(type))
                {
                    stringDefaultValue = "0";
                }
            }

            var tempValue = Tables[row.TableName][tableColumnName].ToSafeString().Trim();

            if (overwrite || string.IsNullOrEmpty(tempValue) || tempValue.Equals(stringDefaultValue))
            {
                // Blank, zero or overwrite: the incoming value replaces the row's column.
                row[tableColumnName] = value;
            }
            else
            {
                // Otherwise the chart's value is copied into the row, as a trimmed string rather
                // than its original object, so the saved row keeps what the chart showed.
                row[tableColumnName] = tempValue;
            }
        }

        /// <summary>
        /// Sets a date column only when it is empty and the incoming date exists with a year after
        /// 1900; a value of 1900-01-01 is skipped. It has no try, so table errors reach the caller.
        /// </summary>
        private void UpdateTableColumn(string tableName, string columnName, DateTime? datetime)
        {
            if (string.IsNullOrEmpty(Tables[tableName][columnName].ToSafeString()) && datetime.HasValue)
            {
                if (datetime.Value.Year > 1900)
                {
                    Tables[tableName][columnName] = datetime;
                }
            }
        }

        /// <summary>
        /// Unlike the non-date TableRow overload, this one checks the row's own current value
        /// rather than the in-memory table, and it logs and swallows errors.
        /// </summary>
        private void UpdateTableColumn(TableRow row, string tableColumnName, DateTime? datetime)
        {
            try
            {
                if (string.IsNullOrEmpty(row[tableColumnName].ToSafeString()) && datetime.HasValue)
                {
                    if (datetime.Value.Year > 1900)
                    {
                        row[tableColumnName] = datetime;
                    }
                }

            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.ERROR).Error("UpdateTableColumn", ex);
            }
        }

        /// <summary>
        /// Returns the column as a string, or an empty string when the column is missing or reading
        /// it throws.
        /// </summary>
        public string GetColumnValue(DataRow dr, string columnName)
        {
            try
            {
                if (dr.Table.Columns.Contains(columnName))
                {
                    return dr[columnName].ToSafeString();
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.ERROR).Error("GetColumnValue", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Same contract as the DataRow version, using TableRow.HasColumn for the existence check.
        /// </summary>
        public string GetColumnValue(TableRow tr, string columnName)
        {
            try
            {
                if (tr.HasColumn(columnName))
                {
                    return tr[columnName].ToSafeString();
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.ERROR).Error("GetColumnValue", ex);
                return string.Empty;
            }
        }

        //converts string to DateTime?, it removes millisecond from string before trying to convert string to DateTime
        private DateTime? ValidateDataTime(string inputDateTime)
        {
            // Any input longer than 19 characters loses its last 6 characters before parsing. For
            // example, a 25-character input keeps its first 19.
            if (!string.IsNullOrEmpty(inputDateTime) && inputDateTime.Length > 19) // 19 is just the number of charaters of DateTime string when no millisecond
            {
                // A 21-character input keeps only 15 characters, so inputs between 20 and 25
                // characters can lose part of the time and may then fail to parse.
                inputDateTime = inputDateTime.Remove(inputDateTime.Length - 6);
            }

            // Parsing uses DateTime.TryParse with default settings. Null, empty or unparseable
            // input yields null instead of an exception.
            if (DateTime.TryParse(inputDateTime, out var validDateTime))
            {
                return validDateTime;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the column is missing. PT_DOB is returned as a DateTime when its text
        /// parses and as the raw value otherwise. Every other column is returned unchanged.
        /// </summary>
        private object GetColumnValueAsObject(DataRow dr, string columnName)
        {
            if (dr.Table.Columns.Contains(columnName))
            {
                if (columnName.Equals("PT_DOB", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (DateTime.TryParse(dr[columnName].ToSafeString(), out var validDob))
                    {
                        return validDob;
                    }
                    return dr[columnName];
                }
                return dr[columnName];
            }

            return null;
        }

        private void UpdateChartTitle(object obj)
        {
            // Acts only when a view model exists and the message matches the update-chart-title
            // token, ignoring case. Any other message is ignored.
            if (ViewModel != null && obj.ToSafeString().Equals(StringDeclarations.UpdateChartTitle, StringComparison.InvariantCultureIgnoreCase))
            {

                // The patient id is reloaded from the database PR_MAIN row, since the in-memory
                // table may still hold the previous patient.
                var prRow = ChartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>
                {
                    {ColumnStringDeclarations.PRID, ChartDetails.PRID}
                });

                ChartDetails.PTID = prRow[ColumnStringDeclarations.PTID].GetDecimal();
                // Change notification is suppressed for this single assignment and switched back
                // on right after it. The flag must be reset, or later edits to PR_MAIN would not
                // raise changes.
                Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] = prRow[ColumnStringDeclarations.PTID];
                Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                var ptRow = ChartService.GetEditablePatientDetails(ChartDetails.PTID);
                // The title is built from the freshly loaded patient and then pushed to the view
                // model.
                ChartDetails.ChartTitle = GetChartTitle(ptRow);
                ViewModel.DisplayTitle = ChartDetails.ChartTitle;

                // After the title changes, open-chart details are refreshed for the window
                // collection, the patient data is copied into the in-memory PT_MAIN table, and
                // page visibility is recomputed.
                GetAllOpenChartDetails(StringDeclarations.UpdateChartWindowCollection);
                ChartControllerHelper.UpdateTableRow(ptRow, Tables[TableStringDeclarations.PT_MAIN]);
                SetPageVisibility();
            }
        }

        private void FillRelativeInformation()
        {
            // Runs only when a relationship was chosen (id above 0). It saves two PT_RELATIVES
            // rows, one in each direction.
            if (ChartDetails.RelationshipId > 0)
            {
                // Looks up the relationship type by ID to get its REVERSED value, which is used
                // for the current patient's side of the link.
                var reverseTypeDr = ChartService.GetTableRow(TableStringDeclarations.TB_PT_RELATIVES, new Dictionary<string, object>
                {
                    {"ID", ChartDetails.RelationshipId}
                });
                var ptRelativesDr = ChartService.GetBlankTableRow(TableStringDeclarations.PT_RELATIVES);
                ptRelativesDr[ColumnStringDeclarations.PTID] = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID];
                ptRelativesDr[ColumnStringDeclarations.RELATED_PTID] = ChartDetails.RelatedPatientPTID;
                // First record: this chart's patient points to the related patient with the
                // reversed relationship type.
                ptRelativesDr[ColumnStringDeclarations.RELATED_TYPE] = reverseTypeDr[ColumnStringDeclarations.REVERSED];
                ChartService.SaveTableRow(ptRelativesDr, TableStringDeclarations.PT_RELATIVES, ColumnStringDeclarations.SQL_PT_RELATIVES_ID, ColumnStringDeclarations.SQL_PT_RELATIVES_ID);
                // Clears the id column before reusing the same row object, so the mirrored record
                // does not carry the first record's id into its save.
                ptRelativesDr[ColumnStringDeclarations.SQL_PT_RELATIVES_ID] = null;
                ptRelativesDr[ColumnStringDeclarations.PTID] = ChartDetails.RelatedPatientPTID;
                ptRelativesDr[ColumnStringDeclarations.RELATED_PTID] = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID];
                // Second record: the related patient points back to this chart's patient with the
                // original relationship id as its type.
                ptRelativesDr[ColumnStringDeclarations.RELATED_TYPE] = ChartDetails.RelationshipId;
                ChartService.SaveTableRow(ptRelativesDr, TableStringDeclarations.PT_RELATIVES, ColumnStringDeclarations.SQL_PT_RELATIVES_ID, ColumnStringDeclarations.SQL_PT_RELATIVES_ID);
            }
        }
    }
}
