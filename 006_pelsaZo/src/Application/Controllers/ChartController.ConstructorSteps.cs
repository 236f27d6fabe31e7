/*
 * Helpers the chart controller uses to set up and run a chart: reading the AutoCAD refresh
 * interval from app settings, opening another chart on a background worker, filling default values
 * in PR_MAIN and PR_ASSESS, building the window title, and storing CAD dispatch details. Most
 * methods read and write the shared Tables dictionary, keyed by table name, and then save rows
 * through SaveTableRowThread or ChartService.SaveTableRow. NewChart_DoWork and OnComplete_NewChart
 * are a BackgroundWorker pair. The first disables the New Chart command and waits for the other
 * chart to load, and the second turns the command back on. Two message handlers act only on one
 * matching string each: one switches to the activity log, the other refreshes the list of open
 * charts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.BillingCmsLevel;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Wrappers;
using Newtonsoft.Json;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.RESTService;

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, Views.Interfaces.IChartView>
    {
        /// <summary>
        /// Reads the setting as whole seconds and stores it in milliseconds, so "30" gives 30000.
        /// If the key is absent, empty or not an integer, _autoCADUpdaterTimerInterval keeps its
        /// current value.
        /// </summary>
        private void SetAutoCADInterval()
        {
            try
            {
                if (ConfigurationManager.AppSettings.AllKeys.Contains("AutoCADChartUpdaterRefreshInterval"))
                {
                    string configSetting = ConfigurationManager.AppSettings["AutoCADChartUpdaterRefreshInterval"];
                    int interval;
                    if (!string.IsNullOrEmpty(configSetting) && int.TryParse(configSetting, out interval))
                    {
                        _autoCADUpdaterTimerInterval = interval * 1000; //we have to make into miliseconds
                    }
                }                
            }
            catch
            { LogManager.GetLogger(LogType.General).Warn(string.Format("unable to read and set AutoCADChartUpdaterRefreshInterval from configuration setting, Setting default value {0} mili seconds!", _autoCADUpdaterTimerInterval)); }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread. It turns IsNewChartEnabled off here, and
        /// OnComplete_NewChart turns it back on once this method has finished.
        /// </summary>
        private  void NewChart_DoWork(object sender, DoWorkEventArgs e)
        {
            ViewModel.IsNewChartEnabled = false;
            ChartController newChartController = _lazyLoadChartControllerForNewChart();
            int chartId = newChartController.GetChartId;

            // InProgressChartList guards against opening the same chart id twice. If the id is
            // already registered, the user is told to wait and the method returns early, so
            // e.Result stays unset.
            if (!OptiMobileContext.Current.InProgressChartList.TryAdd(chartId, ChartStatusType.Opening))
            {
                _messageBoxService.ShowOk(StringDeclarations.ChartOpenConfirmation, string.Format("Chart #{0} is still loading. Please wait...", chartId), Framework.Services.Interfaces.CustomDialogIcon.Information);
                return;
            } 
            newChartController.Show(false);
            e.Result = newChartController.ViewModel;
            // Polls every 500 ms and gives up after 30 tries, about 15 seconds, whether or not the
            // chart has loaded. The worker stays busy for that time, so New Chart stays disabled
            // until loading ends or the wait times out.
            int loop = 0;
            while (!newChartController.GetChartLoadedStatus())
            {
                System.Threading.Thread.Sleep(500);
                loop++;
                if (loop >= 30) break;
            }
        }

        private  void OnComplete_NewChart(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted fires after DoWork has ended, whether by an early return, the end
            // of the polling, or an exception. So this branch restores the command in every one of
            // those cases.
            if (!ViewModel.IsNewChartEnabled)
            {
                ViewModel.IsNewChartEnabled = true;
            }
        }

        private bool GetAvailableCustomElementsDatasets()
        {
            // Gets the controller from the _lazyCustomElementsController factory delegate and
            // reports whether it has any custom elements.
            return _lazyCustomElementsController().HasCustomElements();
        }

        private void UpdateExamConfig()
        {
            // EXAM_CONFIG is filled only when the column exists and is still null, so a value that
            // was already stored is never overwritten.
            if (Tables[TableStringDeclarations.PR_ASSESS].HasColumn(ColumnStringDeclarations.EXAM_CONFIG))
            {
                if (Tables[TableStringDeclarations.PR_ASSESS][ColumnStringDeclarations.EXAM_CONFIG] == null)
                {
                    string examconfig = "2";
                    // An empty or non-numeric value is read as 0. AddDefaultTable creates blank
                    // rows for TB_DATAPOINTS and SERVICES when they are absent.
                    int dbDataPoints;
                    int.TryParse((Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_ASSESS_EXT]).ToSafeString(), out dbDataPoints);
                    int dbServices;
                    int.TryParse(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_ASSESS_EXT].ToSafeString(), out dbServices);
                    // Maps data-point and service counts to a level, defaulting to "2". With 2
                    // data points, services of 3 or 4 give "3", 5 or more give "5", and 2 or fewer
                    // keep "2". Without 2 data points, 3 or 4 data points give "3" and 5 or more
                    // give "5", whatever the service count. Counts of 0 or 1 keep "2".
                    if (dbDataPoints == 2)
                    {
                        if (dbServices == 3 || dbServices == 4)
                        {
                            examconfig = "3";
                        }
                        else if (dbServices >= 5)
                        {
                            examconfig = "5";
                        }
                    }
                    else if (dbDataPoints == 3 || dbDataPoints == 4)
                    {
                        examconfig = "3";
                    }
                    else if (dbDataPoints >= 5)
                    {
                        examconfig = "5";
                    }
                    Tables[TableStringDeclarations.PR_ASSESS][ColumnStringDeclarations.EXAM_CONFIG] = examconfig;
                    // PRID is written with the level so that the saved assessment row belongs to
                    // this chart.
                    Tables[TableStringDeclarations.PR_ASSESS][ColumnStringDeclarations.PRID] = ChartDetails.PRID;
                    SaveTableRowThread(Tables[TableStringDeclarations.PR_ASSESS]);
                }
            }
            else
            {
                // A missing column is only logged and nothing is saved.
                LogManager.GetLogger(LogType.General).Warn(ColumnStringDeclarations.EXAM_CONFIG + " column is missing in " + TableStringDeclarations.PR_ASSESS + "!");
            }
        }
        private void UpdateMainVersion()
        {
            if (Tables[TableStringDeclarations.PR_MAIN].HasColumn("SOURCE_VERSION"))
            {
                // Stores the entry assembly's version object in SOURCE_VERSION and saves the row.
                // Nothing is written if the column is missing.
                Tables[TableStringDeclarations.PR_MAIN]["SOURCE_VERSION"] = Assembly.GetEntryAssembly().GetName().Version;
                SaveTableRowThread(Tables[TableStringDeclarations.PR_MAIN]);
            }
        }
        private void UpdateMainSource()
        {
            if (Tables[TableStringDeclarations.PR_MAIN].HasColumn("SOURCE"))
            {
                // Writes the fixed value 3 into SOURCE, but only when PR_MAIN has that column.
                Tables[TableStringDeclarations.PR_MAIN]["SOURCE"] = 3;
                SaveTableRowThread(Tables[TableStringDeclarations.PR_MAIN]);
            }
        }
        private string GetPRMainColumn(string columnName)
        {
            // Returns null for a column that PR_MAIN lacks. Otherwise it returns the value as
            // text, so a missing column can be told apart from one that is present.
            if (Tables[TableStringDeclarations.PR_MAIN].HasColumn(columnName))
            {
                return Tables[TableStringDeclarations.PR_MAIN][columnName].ToSafeString();
            }
            return null;
        }
        private void AddDefaultTable()
        {
            // Makes sure these four tables have a row in Tables. Missing ones get a blank row from
            // ChartService built with an empty key dictionary. Tables that are already present are
            // left alone.
            new[] { "SERVICES_EXPORT", "SERVICES_BILLING", "SERVICES", "TB_DATAPOINTS" }.ForEach(t =>
            {
                if (!Tables.ContainsKey(t))
                    Tables[t] = ChartService.GetTableRow(t, new Dictionary<string, object>());
            });
        }

        private void networkStatusService_InternetConnectionStatusEvent(object sender, bool isConnectionAlive)
        {
            // The isConnectionAlive flag is not used. The status is re-evaluated from
            // _networkStatusService through MonitorConnectivityStatus.
            MonitorConnectivityStatus();
        }

        private void MonitorConnectivityStatus()
        {
            ChartViewModel.MonitorConnectivityStatus(_networkStatusService, _communication, ViewModel);
        }

        //This method is to dynamically switch the pages when POP Ups are opened.
        private void SwitchToActivityLog(object obj)
        {
            // The message is compared case-insensitively, and every other message is ignored.
            if (obj.ToSafeString().Equals(StringDeclarations.SwitchToActivityLog, StringComparison.InvariantCultureIgnoreCase))
            {
                if (ViewModel != null)
                {
                    ViewModel.IsActivityChecked = true;
                    // The page group and display name are set before the command runs so that the
                    // activity log page is the one shown.
                    currentPageGroup = "8";
                    strPagedisplayname = "Activity Log";
                    ShowActivityLogViewCommandExecute(this);
                }
            }
        }

        private void GetAllOpenChartDetails(object obj)
        {
            // Acts only on the UpdateChartWindowCollection message, and only when a view model
            // exists.
            if (obj.ToSafeString().Equals(StringDeclarations.UpdateChartWindowCollection, StringComparison.InvariantCultureIgnoreCase))
            {
                if (ViewModel != null)
                {
                    // IsStopListener is raised while the chart list is rebuilt. BeginInvoke only
                    // queues the update and returns, so the flag is cleared again without waiting
                    // for the queued work to run.
                    ViewModel.IsStopListener = true;
                    if (OptiMobileContext.Current.ChartViewModels != null && OptiMobileContext.Current.ChartViewModels.Keys.Count > 0)
                    {
                        (ViewModel.View as System.Windows.Window).Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                        {
                            // Keeps only the charts whose ChartId is among the values of
                            // ChartViewModels, which are the charts open now.
                            var openCharts = new ObservableCollection<Chart>(ChartService.GetCharts.Where(c => OptiMobileContext.Current.ChartViewModels.Values.Contains(c.ChartId)));
                            // This chart's own entry is found with Compare and becomes the
                            // selected item after the collection is replaced.
                            ViewModel.OwnChartItem = openCharts.FirstOrDefault(c => c.ChartId.Compare(ChartDetails.ChartId));
                            ViewModel.ChartsCollections = openCharts;
                            ViewModel.SelectedChart = ViewModel.OwnChartItem;
                        }));
                    }
                    ViewModel.IsStopListener = false;
                }
            }
        }

        private void SetUnitShiftBaseUnitType()
        {
            // Each configured id is parsed as a nullable decimal, passed through GetValidValue and
            // written into PR_MAIN. That covers base, shift, unit, unit staffing and four crew
            // slots.
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.BASE_ID] = GetValidValue(_configurationService.GetSetting(StringDeclarations.BaseId).GetNullableDecimal());
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SHIFT_ID] = GetValidValue(_configurationService.GetSetting(StringDeclarations.ShiftId).GetNullableDecimal());
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_ID] = GetValidValue(_configurationService.GetSetting(StringDeclarations.UnitId).GetNullableDecimal());
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_STAFF] = GetValidValue(_configurationService.GetSetting(StringDeclarations.UnitTypeId).GetNullableDecimal());
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW1] = GetValidValue(_configurationService.GetSetting(StringDeclarations.Crew1UserId).GetNullableDecimal());
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW2] = GetValidValue(_configurationService.GetSetting(StringDeclarations.Crew2UserId).GetNullableDecimal());
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW3] = GetValidValue(_configurationService.GetSetting(StringDeclarations.Crew3UserId).GetNullableDecimal());
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW4] = GetValidValue(_configurationService.GetSetting(StringDeclarations.Crew4UserId).GetNullableDecimal());
        }

        private void SetCrewCertification()
        {
            // Reads the CREW1 to CREW4 values, which SetUnitShiftBaseUnitType fills from settings,
            // and passes the slot positions 1 to 4 as the sequence.
            UpdateCrewCertificate(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW1].GetDecimal(), 1);
            UpdateCrewCertificate(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW2].GetDecimal(), 2);
            UpdateCrewCertificate(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW3].GetDecimal(), 3);
            UpdateCrewCertificate(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW4].GetDecimal(), 4);
        }

        private void UpdateCrewCertificate(decimal crewId, decimal sequence)
        {
            // A certification state row is inserted only when the crew service returns a
            // certificate for the id. A null result is skipped silently.
            var crew = _crewService.GetCrewCertificate(crewId);
            if (crew != null)
            {
                _crewService.InsertCrewLevelState(crew.CertificateId, sequence, crew.CertificateState, ChartDetails.PRID);
            }
        }

        //This method builds the chart title.
        string GetChartTitle(TableRow ptmain)
        {
            // The title starts with the chart number and a trailing space, so a chart with nothing
            // else to show is titled "Chart #12 ".
            string chartName = "Chart #" + ChartDetails.ChartId.ToString() + " ";

            // The name is built as "Last, First". When the last name is empty it is just the first
            // name, and when both are empty it is empty.
            string patientLname = ptmain[ColumnStringDeclarations.LNAME].ToSafeString();
            if (!string.IsNullOrEmpty(patientLname))
            {
                patientLname = patientLname + ", " + ptmain[ColumnStringDeclarations.FNAME].ToSafeString();
            }
            else
            {
                patientLname = patientLname + ptmain[ColumnStringDeclarations.FNAME].ToSafeString();
            }

            // The room suffix needs a value from GetAssignRoomChartTitle with at least two '|'
            // separators, because fields 1 and 2 are read as room and hospital and fewer fields
            // make the index throw. Each call queries ChartService again. Example: chart 12, "Doe,
            // Jane", location "ER" and value "A|101|General" give "Chart #12 (Doe, Jane - ER) Room
            // No: 101 Hospital: General".
            if (!string.IsNullOrEmpty(patientLname) && !string.IsNullOrEmpty(ChartDetails.Location) && !string.IsNullOrEmpty(GetAssignRoomChartTitle()))
            {
                chartName = chartName + "(" + patientLname + " - " + ChartDetails.Location + ") Room No: " + GetAssignRoomChartTitle().Split('|')[1] + " Hospital: " + GetAssignRoomChartTitle().Split('|')[2];
            }
            else if (!string.IsNullOrEmpty(patientLname) && !string.IsNullOrEmpty(GetAssignRoomChartTitle()))
            {
                chartName = chartName + "(" + patientLname + ") Room No: " + GetAssignRoomChartTitle().Split('|')[1] + " Hospital: " + GetAssignRoomChartTitle().Split('|')[2];
            }
            else if (!string.IsNullOrEmpty(ChartDetails.Location) && !string.IsNullOrEmpty(GetAssignRoomChartTitle()))
            {
                chartName = chartName + "(" + ChartDetails.Location + ") Room No: " + GetAssignRoomChartTitle().Split('|')[1] + " Hospital: " + GetAssignRoomChartTitle().Split('|')[2];
            }
            else if (!string.IsNullOrEmpty(GetAssignRoomChartTitle()))
            {
                chartName = chartName + "Room No: " + GetAssignRoomChartTitle().Split('|')[1] + " Hospital: " + GetAssignRoomChartTitle().Split('|')[2];
            }
            else if (!string.IsNullOrEmpty(patientLname) && !string.IsNullOrEmpty(ChartDetails.Location))
            {
                chartName = chartName + "(" + patientLname + " - " + ChartDetails.Location + ")";
            }
            else if (!string.IsNullOrEmpty(patientLname))
            {
                chartName = chartName + "(" + patientLname + ")";
            }
            else if (!string.IsNullOrEmpty(ChartDetails.Location))
            {
                chartName = chartName + "(" + ChartDetails.Location + ")";
            }

            return (chartName);
        }

        //This method is to set assignment number and room number and hospital for display
        public string GetAssignRoomChartTitle()
        {
            // Returns the first column of the first row as text, or an empty string when the query
            // returns no rows. GetChartTitle uses the empty string to leave out the room part.
            DataTable dt = ChartService.GetAssignRoomForChartTitle(ChartDetails.ChartId);

            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToSafeString();
            }
            else
            {
                return string.Empty;
            }
        }

        public void InsertCADDetails(DispatchCallDetails CADDetails)
        {
            // TryEnter does not wait. If another thread holds insertCADLock, this call returns at
            // once and writes nothing.
            bool lockTaken = false;
            Monitor.TryEnter(insertCADLock, ref lockTaken);
            if (lockTaken)
            {
                try
                {
                    TableRow table = GetTableRow(TableStringDeclarations.CAD_STOR_MAIN);
                    // The finally block still releases the lock on this early return.
                    if (table == null) return;

                    table["PRID"] = ChartDetails.PRID;
                    table["DISP_ID"] = CADDetails.DispatchId;
                    table["BASE_NAME"] = CADDetails.BaseName;
                    table["BASE_ID"] = CADDetails.BaseId;
                    table["UNIT_NAME"] = CADDetails.UnitName;
                    table["UNIT_ID"] = CADDetails.UnitId;
                    // The staffing-level and medical-category fields are cleared to null and are
                    // not taken from the dispatch details.
                    table["STAFFING_LEVEL"] = null;
                    table["STAFFING_LEVEL_NAME"] = null;
                    table["RESPONSE_CODE_ID"] = CADDetails.ResponseCodeId;
                    table["RESPONSE_CODE_NAME"] = CADDetails.ResponseCodename;
                    table["MEDICAL_CATEGORY_ID"] = null;
                    table["MEDICAL_CATEGORY_NAME"] = null;
                    table["OUTCOME_ID"] = CADDetails.OutcomeId;
                    table["OUTCOME_NAME"] = CADDetails.OutcomeName;
                    table["DT_ATREC"] = CADDetails.AtReceiving;
                    table["DT_ATREF"] = CADDetails.AtReferring;
                    table["DT_AVAILABLE"] = CADDetails.Available;
                    table["DT_CANCELLED"] = CADDetails.Canceled;
                    table["DT_DISPATCH"] = CADDetails.Dispatched;
                    table["DT_ENROUTE"] = CADDetails.Enroute;
                    table["DT_LVREF"] = CADDetails.LeaveReferring;
                    table["DT_RECEIVED"] = CADDetails.Received;
                    table["REF_NAME"] = CADDetails.ReferringName;
                    table["PT_STATE"] = CADDetails.PatientState;
                    table["PT_ZIP"] = CADDetails.PatientZip;
                    table["REF_TYPE"] = CADDetails.ReferenceType;
                    table["REC_TYPE"] = CADDetails.ReceivedType;
                    table["REF_ID"] = CADDetails.ReferenceId;
                    table["REC_ID"] = CADDetails.ReceivedId;
                    table["REC_MODE"] = CADDetails.ReceivedMode;
                    table["REF_MODE"] = CADDetails.ReferenceMode;
                    table["PT_AGE"] = CADDetails.PatientAge;
                    table["PT_AGE_TYPE"] = CADDetails.PatientAgeType;
                    table["PT_DOB"] = CADDetails.PatientDob;
                    table["PT_SSN"] = CADDetails.PatientSSN;
                    table["DT_CUSTOM1"] = CADDetails.DtCustom1;
                    table["DT_CUSTOM2"] = CADDetails.DtCustom2;
                    table["DT_CUSTOM3"] = CADDetails.DtCustom3;
                    table["DT_CUSTOM4"] = CADDetails.DtCustom4;
                    table["DT_FIRSTRESP"] = CADDetails.DtFirstResp;
                    table["DT_INJURY"] = CADDetails.DtInjury;
                    table["DT_INQUARTERS"] = CADDetails.DtInquarters;
                    table["DT_LVBED"] = CADDetails.DtLvbed;
                    table["DT_NOTIFIED"] = CADDetails.DtNotified;
                    table["DT_STANDBY"] = CADDetails.DtStandby;
                    table["DT_TXCARE"] = CADDetails.DtTxCare;
                    table["EMD_CODE"] = CADDetails.EmdCard;
                    table["GPS_LAT"] = CADDetails.Gps_lat;
                    table["GPS_LON"] = CADDetails.Gps_lon;
                    table["IFR"] = CADDetails.Ifr;
                    table["LPM"] = CADDetails.Lpm;
                    table["MILES_END"] = CADDetails.Lpm_end;
                    table["MILES_REC"] = CADDetails.Lpm_atrec;
                    table["MILES_REF"] = CADDetails.Lpm_atref;
                    table["MILES_START"] = CADDetails.Lpm_start;
                    table["SECONDARY_RECORD_ID"] = CADDetails.Local_id;
                    table["TOT_MILES"] = CADDetails.Lpm_tot;
                    table["UNIT_REGISTRATION"] = CADDetails.Tail_number;
                    table["REF_COUNTRY"] = CADDetails.ReferringCountry;
                    table["REF_ADDR"] = CADDetails.ReferringAddress;
                    table["REF_CITY"] = CADDetails.ReferringCity;
                    table["REF_STATE"] = CADDetails.ReferringState;
                    table["REF_ZIP"] = CADDetails.ReferringZip;
                    table["REF_COUNTY"] = CADDetails.ReferringCounty;
                    table["REC_COUNTRY"] = CADDetails.ReceivingCountry;
                    table["REC_ADDR"] = CADDetails.ReceivingAddress;
                    table["REC_CITY"] = CADDetails.ReceivingCity;
                    table["REC_STATE"] = CADDetails.ReceivingState;
                    table["REC_ZIP"] = CADDetails.ReceivingZip;
                    // TS_MODIFIED uses local time.
                    table["TS_MODIFIED"] = DateTime.Now;

                    // The row is saved to CAD_STOR_MAIN, and the same id column is passed for both
                    // key arguments.
                    ChartService.SaveTableRow(table, TableStringDeclarations.CAD_STOR_MAIN, ColumnStringDeclarations.SQL_CAD_STOR_MAIN_ID, ColumnStringDeclarations.SQL_CAD_STOR_MAIN_ID);

                    // After saving, the cached entry in Tables is replaced so that later reads in
                    // this controller see the row just written.
                    Tables[TableStringDeclarations.CAD_STOR_MAIN] = table;
                }
                finally
                {
                    Monitor.Exit(insertCADLock);
                }
            }
        }
    }
}
