/*
 * Connects a dispatch screen to a CAD feed and turns a selected dispatch call into a saved and
 * opened patient chart. The constructor subscribes to the communication object's online, offline
 * and data events. AttachModel wires the commands, lookup rows and unit and base filters, then
 * asks for a first refresh. Incoming CAD tables rebuild the call list on the home window's
 * dispatcher. CreateChart checks crew membership and, where the service allows one chart per
 * dispatch, existing charts; SaveChart maps the selected call onto main, address, hospital and
 * patient rows, and OpenChart shows the result.
 */
#region Using Directives

using meldaRel;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
using Communications = pelsaZo.Wrappers.Communications;
using ConfigurationStrings = pelsaZo.StringDeclarations.ConfigurationStrings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.emsWebApi.gateway;

#endregion

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Holds the view model and the table rows that SaveChart fills, so the state set up in
    /// AttachModel is shared by every later refresh and save.
    /// </summary>
    public class DispatchController : Controller
    {
        #region Private Fields

        /// <summary>
        /// Set in AttachModel; the online and offline handlers do nothing while it is still null.
        /// </summary>
        private DispatchViewModel dispatchViewModel;
        private readonly IChartService chartService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IDispatchService dispatchService;
        /// <summary>
        /// Main chart row, filled field by field in SaveChart and read back by OpenChart for PRID
        /// and PTID; CreateChart does nothing while it is null.
        /// </summary>
        private TableRow prMain;
        /// <summary>
        /// Referring and receiving address rows both come from the same address table; SaveChart
        /// tells them apart by setting REFREC to 1 or 2.
        /// </summary>
        private TableRow prAddressRef;
        private TableRow prAddressRec;
        /// <summary>
        /// Patient row, filled from the call's patient fields in SaveChart.
        /// </summary>
        private TableRow ptMain;
        /// <summary>
        /// CMDFAC and REGION lookup rows are read once in AttachModel; SaveChart copies only their
        /// id columns into the main row.
        /// </summary>
        private TableRow cmdfac;
        private TableRow region;
        /// <summary>
        /// Hospital row used when a referring or receiving type is 2; SaveChart fetches a separate
        /// one for the receiving side.
        /// </summary>
        private TableRow hospital;
        private TableRow prRecommendedFacility;
        /// <summary>
        /// Service settings row whose SERVICE_ID, PR_DISPATCH_ID_UNIQUE, PR_PTCAT_DISP_MAP, type
        /// defaults and LPM/odometer columns steer call parsing and chart building.
        /// </summary>
        private TableRow service;
        /// <summary>
        /// Factory that builds a chart controller from chart details; OpenChart invokes it and
        /// shows the controller.
        /// </summary>
        private Func<ChartDetails, ChartController> lazyLoadChartControllerUsingChartDetails;
        /// <summary>
        /// Source of the three CAD events handled below; RefreshCAD on it requests fresh data,
        /// which arrives through UpdatedCadData rather than as a return value.
        /// </summary>
        private readonly Communications communication;
        private readonly IUnitSettingService unitSettingService;
        private readonly IConfigurationService configurationService;
        /// <summary>
        /// Its View is cast to a Window so CAD updates can be posted to that window's dispatcher.
        /// </summary>
        private HomeViewModel homeViewModel;
        /// <summary>
        /// Default collection view over DispatchCalls; its filter hides calls that do not match the
        /// selected unit or base.
        /// </summary>
        private ICollectionView filterLookupValueForSearch;
        private readonly IMessenger messenger;
        /// <summary>
        /// Supplies the crew member list that CreateChart checks the current user against.
        /// </summary>
        private UnitSettingsController unitSettingController;
        /// <summary>
        /// Result of the last SaveChart; CreateChart opens the chart only when it is true.
        /// </summary>
        private bool chartSaved;

        /// <summary>
        /// Passed to every RefreshCAD call together with the gateway controller.
        /// </summary>
        private readonly IConnectionManager _connectionManager;

        private readonly IGatewayController _gatewayController;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for Dispatch Controller
        /// </summary>
        public DispatchController(IDispatchService dispatchService, IMessageBoxService messageBoxService, IChartService chartService, Func<ChartDetails, ChartController> lazyLoadChartControllerUsingChartDetails, IUnitSettingService unitSettingService, IConfigurationService configurationService, UnitSettingsController unitSettingController, IMessenger messenger, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            this.messenger = messenger;
            this.unitSettingController = unitSettingController;
            this.dispatchService = dispatchService;
            this.messageBoxService = messageBoxService;
            this.chartService = chartService;
            this.unitSettingService = unitSettingService;
            this.configurationService = configurationService;
            this.lazyLoadChartControllerUsingChartDetails = lazyLoadChartControllerUsingChartDetails;

            // The gateway controller is stored before the call below because that call takes it;
            // the connection manager is only read later, by refresh calls.
            _gatewayController = gatewayController;
            // Dispatch Communcation
            communication = Communications.GetInstanceOfEmsCommunication(connectionManager, _gatewayController);
            // Subscriptions are made while the view models are still null; each handler checks for
            // that before touching the view.
            communication.CommunicationCADOpen += communication_CommunicationCADOpen;
            communication.CommunicationCADLost += communication_CommunicationCADLost;
            communication.UpdatedCadData += communication_UpdatedCADData;
            _connectionManager = connectionManager;
        }
        #region Dispatch Communication_Event
        /// <summary>
        /// Marks the CAD link "Offline" on the attached view model and logs the message when the
        /// argument is a CadEventArgs; without a view model nothing happens, including no logging.
        /// </summary>
        void communication_CommunicationCADLost(EventArgs e)
        {
            if (dispatchViewModel != null)
            {
                dispatchViewModel.CADStatus = "Offline";
                
                var cadEvent = e as CadEventArgs;
                if (cadEvent != null)
                {
                    LogManager.GetLogger(LogType.Error).Error("communication_CommunicationCADLost event message: " + cadEvent.Message.ToSafeString());
                }
            }
        }

        /// <summary>
        /// Mirrors the offline handler with "Online"; the message is written through the error
        /// logger here as well.
        /// </summary>
        void communication_CommunicationCADOpen(object sender, EventArgs e)
        {
            if (dispatchViewModel != null)
            {
                dispatchViewModel.CADStatus = "Online";
                var cadEvent = e as CadEventArgs;
                if (cadEvent != null)
                {
                    LogManager.GetLogger(LogType.Error).Error("communication_CommunicationCADOpen event message: " + cadEvent.Message.ToSafeString());
                }
            }

        }

        /// <summary>
        /// Update Dispatch Call Details.
        /// </summary>
        /// <param name="CADData">CADData Table</param>
        void communication_UpdatedCADData(DataTable CADData)
        {
            // Data arriving before AttachModel sets homeViewModel is dropped, not queued.
            if (homeViewModel == null)
                return;

            (homeViewModel.View as Window).Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
            {
                // Inside the dispatcher callback, the selection is captured before Clear and
                // written back after the rows are added; a null or empty table leaves the list
                // empty.
                DispatchCallDetails selectedItem = dispatchViewModel.SelectedDispatchCallDetail;
                dispatchViewModel.DispatchCalls.Clear();

                if (CADData != null)
                {
                    if (CADData.Rows.Count > 0)
                    {
                        for (int i = 0; i < CADData.Rows.Count; i++)
                        {
                            DataRow dr = CADData.Rows[i];

                            // Each row is converted on its own: a row that throws is logged to
                            // file and skipped so the remaining rows still load, and a null result
                            // is skipped too.
                            try
                            {
                                DispatchCallDetails dispatchCallDetails = this.GetDispatchDetails(dr);

                                if (dispatchCallDetails != null)
                                    dispatchViewModel.DispatchCalls.Add(dispatchCallDetails);
                            }
                            catch (Exception ex)
                            {
                                LogManager.GetLogger(LogType.FileOnly).Error("communication_UpdatedCADData", ex);
                            }
                        }
                    }
                }

                dispatchViewModel.SelectedDispatchCallDetail = selectedItem;
            }));
        }

        /// <summary>
        /// Converts one CAD row through the dispatch service, passing the service id; service must
        /// already be set, which AttachModel does before its first refresh.
        /// </summary>
        public DispatchCallDetails GetDispatchDetails(DataRow dr)
        {
            return dispatchService.GetDispatchCallDetails(dr, service["SERVICE_ID"].ToSafeString());
        }
        #endregion

        #endregion
        /// <summary>
        /// Attach model.
        /// </summary>
        /// <param name="dispatchViewModel">DispatchViewModel</param>
        /// <param name="homeiewModel">HomeViewModel</param>
        public void AttachModel(DispatchViewModel dispatchViewModel, HomeViewModel homeiewModel)
        {
            // Order matters here: homeViewModel and service are assigned before RefreshCAD so
            // incoming data is neither dropped nor parsed without a service id, and the filtered
            // view exists before SelectedUnit and SelectedBase are set at the end, because
            // OnUnitChanged refreshes that view.
            using (new Tracer("DispatchChartController-AttachModel"))
            {
                //set view Model
                this.dispatchViewModel = dispatchViewModel;

                // Refresh has no CanExecute and is always available; Create Chart is gated by
                // CanCreateChart.
                this.dispatchViewModel.RefreshCommand = new RelayCommand<DispatchViewModel>(this.RefreshDispatchDetails);
                this.dispatchViewModel.CreateChartCommand = new RelayCommand<DispatchViewModel>(this.CreateChart, this.CanCreateChart);
                this.homeViewModel = homeiewModel;
                // lookup values tables
                prMain = dispatchService.PRMainDetails;
                // Lookup rows are read here; SaveChart fetches the main, address and patient rows
                // again before each save.
                prAddressRef = dispatchService.GetTableRow(TableStringDeclarations.PR_ADDRESS);
                prAddressRec = dispatchService.GetTableRow(TableStringDeclarations.PR_ADDRESS);
                ptMain = dispatchService.GetTableRow("PT_MAIN");
                cmdfac = chartService.GetTableRow(TableStringDeclarations.CMDFAC, new Dictionary<string, object>());
                region = chartService.GetTableRow("REGION", new Dictionary<string, object>());
                service = dispatchService.Services;

                // Fresh the dispatch calls
                communication.RefreshCAD(_connectionManager, _gatewayController);

                this.dispatchViewModel.Units = new ObservableCollection<LookupValue>(unitSettingService.GetAllUnits());
                // A blank entry with a null Value heads each list; choosing it leaves the id empty
                // in the filter, which then shows all calls.
                this.dispatchViewModel.Units.Insert(0, new LookupValue { Display = string.Empty, Value = null });

                this.dispatchViewModel.Bases = new ObservableCollection<LookupValue>(unitSettingService.GetAllBases());
                this.dispatchViewModel.Bases.Insert(0, new LookupValue { Display = string.Empty, Value = null });

                // SelectedUnit and SelectedBase share one handler that only re-runs the filter.
                AddWeakEventListener(this.dispatchViewModel, OnUnitChanged, "SelectedUnit");
                AddWeakEventListener(this.dispatchViewModel, OnUnitChanged, "SelectedBase");

                // Changing the selected call writes an audit entry and starts listening to that
                // call's own property changes.
                AddWeakEventListener(this.dispatchViewModel, OnSelectedDispatchCallDetailChanged, "SelectedDispatchCallDetail");

                // DispatchCalls is the same collection communication_UpdatedCADData rebuilds, so
                // the filter also applies to every newly loaded call.
                this.filterLookupValueForSearch = CollectionViewSource.GetDefaultView(this.dispatchViewModel.DispatchCalls);

                // A call passes when every active filter matches; for example, a SelectedUnit
                // Value of 1758 with a blank base keeps only calls whose UnitDetail.UnitId gives
                // "1758", whatever their base.
                this.filterLookupValueForSearch.Filter = o =>
                {
                    string unitId = string.Empty;
                    string unitBaseId = string.Empty;
                    DispatchCallDetails f = o as DispatchCallDetails;

                    if (this.dispatchViewModel.SelectedUnit != null && this.dispatchViewModel.SelectedUnit.Value != null)
                    {
                        unitId = this.dispatchViewModel.SelectedUnit.Value.ToSafeString();
                    }

                    if (this.dispatchViewModel.SelectedBase != null && this.dispatchViewModel.SelectedBase.Value != null)
                    {
                        unitBaseId = this.dispatchViewModel.SelectedBase.Value.ToSafeString();
                    }

                    // UnitDetail and BaseDetail are dereferenced only when the matching filter is
                    // active. A call without those details is shown when unfiltered and hidden
                    // by an active filter.
                    return (string.IsNullOrEmpty(unitId) || (f.UnitDetail != null && f.UnitDetail.UnitId.ToSafeString().Equals(unitId))) && (string.IsNullOrEmpty(unitBaseId) || (f.BaseDetail != null && f.BaseDetail.BaseId.ToSafeString().Equals(unitBaseId)));
                };

                // Preselects the configured unit and base by string comparison; if no entry
                // matches, FirstOrDefault yields null and that filter stays off.
                this.dispatchViewModel.SelectedUnit = this.dispatchViewModel.Units.FirstOrDefault(u => u.Value.ToSafeString().Equals(configurationService.GetSetting(ConfigurationStrings.UnitId)));
                this.dispatchViewModel.SelectedBase = this.dispatchViewModel.Bases.FirstOrDefault(u => u.Value.ToSafeString().Equals(configurationService.GetSetting(ConfigurationStrings.BaseId)));
            }
        }

        /// <summary>
        /// Re-runs the filter over all calls in the view.
        /// </summary>
        private void OnUnitChanged(object source, PropertyChangedEventArgs args)
        {
            this.filterLookupValueForSearch.Refresh();
        }

        /// <summary>
        /// Audits text such as "Dispatch #123" for each new selection and listens to the call
        /// itself so tab changes can be audited; clearing the selection does neither.
        /// </summary>
        private void OnSelectedDispatchCallDetailChanged(object source, PropertyChangedEventArgs args)
        {
            if (this.dispatchViewModel.SelectedDispatchCallDetail != null)
            {
                this.SaveAuditCADDescription(string.Format("Dispatch #{0}", this.dispatchViewModel.SelectedDispatchCallDetail.DispatchId));
                this.AddWeakEventListener(this.dispatchViewModel.SelectedDispatchCallDetail, OnTabChanged);
            }
        }

        /// <summary>
        /// Fires on any property change of the selected call, not only SelectedTab; it reads the
        /// current selection rather than source and audits "Dispatch #&lt;id&gt; &lt;tab&gt;" only
        /// when a tab name is set.
        /// </summary>
        private void OnTabChanged(object source, PropertyChangedEventArgs args)
        {
            if (this.dispatchViewModel.SelectedDispatchCallDetail != null)
            {
                string selectedTab = this.dispatchViewModel.SelectedDispatchCallDetail.SelectedTab;

                if (!string.IsNullOrEmpty(selectedTab))
                {
                    this.SaveAuditCADDescription(string.Format("Dispatch #{0} {1}", this.dispatchViewModel.SelectedDispatchCallDetail.DispatchId, selectedTab));
                }
            }
        }

        /// <summary>
        /// Single path by which audit text reaches the dispatch service.
        /// </summary>
        private void SaveAuditCADDescription(string description)
        {
            this.dispatchService.SaveAuditCAD(description);
        }

        /// <summary>
        /// Trims only nodeText and matches case-sensitively; for example, "  Unit A " contains
        /// "Unit" but not "unit".
        /// </summary>
        public static bool MatchFound(String nodeText, String searchText)
        {
            return nodeText.Trim().Contains(searchText);
        }

        /// <summary>
        /// The call list changes only when the communication object later raises UpdatedCadData.
        /// </summary>
        public void RefreshCAD()
        {
            communication.RefreshCAD(_connectionManager, _gatewayController);
        }

        /// <summary>
        /// Target of RefreshCommand; the model argument is not used.
        /// </summary>
        private void RefreshDispatchDetails(DispatchViewModel model)
        {
            communication.RefreshCAD(_connectionManager, _gatewayController);
        }

        /// <summary>
        /// Create chart.
        /// </summary>
        /// <param name="model">DispatchViewModel</param>
        private void CreateChart(DispatchViewModel model)
        {
            // The crew check runs first: a user who is not a crew member gets no chart, and
            // HomeController is sent "ClosedNotCrewUser".
            var isCurrentUserBelongToCrew = this.unitSettingController.GetAllCrewMembers().Contains(OptiMobileContext.Current.CurrentUser.UserId);

            if (isCurrentUserBelongToCrew == false)
            {
                messenger.Send<object, HomeController>("ClosedNotCrewUser");
                return;
            }

            // Without a model, a selected call or the main row loaded in AttachModel, nothing
            // happens.
            if (model != null && model.SelectedDispatchCallDetail != null && prMain != null)
            {
                // When PR_DISPATCH_ID_UNIQUE reads "1", a dispatch may have only one chart, so an
                // existing chart for this dispatch id stops with an information message; otherwise
                // both paths save, then open only on success.
                if (service != null && service[ColumnStringDeclarations.PR_DISPATCH_ID_UNIQUE].ToString() == "1")
                {
                    var isChartExists = this.dispatchService.GetDispatchDetailsFromPRMain(model.SelectedDispatchCallDetail.DispatchId);
                    if (isChartExists)
                    {
                        messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.CreateChart, CustomDialogIcon.Information);
                        return;
                    }
                    else
                    {
                        this.SaveChart(model);
                        if (this.chartSaved)
                            this.OpenChart();
                        return;
                    }
                }
                this.SaveChart(model);
                if (this.chartSaved)
                    this.OpenChart();
            }
        }

        /// <summary>
        /// Looks up facility rows whose facility_id equals the grid text from index 10 on; for
        /// example, "ABCDEFGHIJ123" gives "123" and a 10-character grid gives "". Callers must pass
        /// at least 10 characters, since Substring throws on shorter text.
        /// </summary>
        private DataTable GetRecommendedFacilities(string sceneGrid)
        {
            return DataContext.Current.Query(TableStringDeclarations.TB_RECOMMENDED_FACILITY).SelectAllColumns().Where(new { facility_id = sceneGrid.Substring(10) }).AsTable();
        }

        private void SaveChart(DispatchViewModel model)
        {
            // Fresh rows from the dispatch service replace those read in AttachModel, and are then
            // filled from the selected call.
            var recommendedFacilities = new DataTable();
            var saveChart = true;
            prMain = dispatchService.PRMainDetails;
            prAddressRef = dispatchService.GetTableRow(TableStringDeclarations.PR_ADDRESS);
            prAddressRec = dispatchService.GetTableRow(TableStringDeclarations.PR_ADDRESS);
            prRecommendedFacility = dispatchService.GetTableRow(TableStringDeclarations.PR_RECOMMENDED_FACILITY);
            ptMain = dispatchService.GetTableRow("PT_MAIN");
            hospital = dispatchService.GetTableRow(TableStringDeclarations.HOSPITAL);
            prMain[ColumnStringDeclarations.DISPID] = model.SelectedDispatchCallDetail.DispatchId;
            // Unit and base come from the call when its id is positive, otherwise from
            // configuration, where "0" becomes null; for example, with no BaseDetail and a
            // configured BaseId of "12", the string "12" is stored.
            if (model.SelectedDispatchCallDetail.BaseDetail != null && model.SelectedDispatchCallDetail.BaseDetail.BaseId > 0)
            {
                prMain[ColumnStringDeclarations.BASE_ID] = model.SelectedDispatchCallDetail.BaseDetail.BaseId;
            }
            else
            {
                prMain[ColumnStringDeclarations.BASE_ID] = (configurationService.GetSetting(StringDeclarations.ConfigurationStrings.BaseId).Equals("0") ? null : configurationService.GetSetting(StringDeclarations.ConfigurationStrings.BaseId));
            }
            if (model.SelectedDispatchCallDetail.UnitDetail != null && model.SelectedDispatchCallDetail.UnitDetail.UnitId > 0)
            {
                prMain[ColumnStringDeclarations.UNIT_ID] = model.SelectedDispatchCallDetail.UnitDetail.UnitId;
            }
            else
            {
                prMain[ColumnStringDeclarations.UNIT_ID] = (configurationService.GetSetting(StringDeclarations.ConfigurationStrings.UnitId).Equals("0") ? null : configurationService.GetSetting(StringDeclarations.ConfigurationStrings.UnitId));
            }
            prMain[ColumnStringDeclarations.RESPONSE_CODE] = model.SelectedDispatchCallDetail.ResponseCodeId;
            prMain[ColumnStringDeclarations.DISPCOMP] = model.SelectedDispatchCallDetail.CategoryId;
            // The category column is copied from the call only when the service row has
            // PR_PTCAT_DISP_MAP and its value is above zero.
            if (service != null)
            {
                if (this.service.PropertyNames.Contains("PR_PTCAT_DISP_MAP"))
                {
                    if (service["PR_PTCAT_DISP_MAP"].GetDecimal() > 0)
                    {
                        prMain[ColumnStringDeclarations.CATEGORY] = model.SelectedDispatchCallDetail.CategoryId;
                    }
                }
            }

            prMain[ColumnStringDeclarations.OUTCOME] = model.SelectedDispatchCallDetail.OutcomeId;
            // Each time column is written only for a non-null date after 1900 (see
            // SetValuePrMain); LAST_CAD_UPDATE always gets the current time.
            this.SetValuePrMain(ColumnStringDeclarations.DT_ARVREC, model.SelectedDispatchCallDetail.AtReceiving);
            this.SetValuePrMain(ColumnStringDeclarations.DT_ARRIVE, model.SelectedDispatchCallDetail.AtReferring);
            this.SetValuePrMain(ColumnStringDeclarations.DT_AVAILABLE, model.SelectedDispatchCallDetail.Available);
            this.SetValuePrMain(ColumnStringDeclarations.DT_CANCEL, model.SelectedDispatchCallDetail.Canceled);
            this.SetValuePrMain(ColumnStringDeclarations.DT_DISP, model.SelectedDispatchCallDetail.Dispatched);
            this.SetValuePrMain(ColumnStringDeclarations.DT_ENROUTE, model.SelectedDispatchCallDetail.Enroute);
            this.SetValuePrMain(ColumnStringDeclarations.DT_LVREF, model.SelectedDispatchCallDetail.LeaveReferring);
            this.SetValuePrMain(ColumnStringDeclarations.DT_REC, model.SelectedDispatchCallDetail.Received);
            this.SetValuePrMain(ColumnStringDeclarations.DT_CUSTOM_TIME1, model.SelectedDispatchCallDetail.DtCustom1);
            this.SetValuePrMain(ColumnStringDeclarations.DT_CUSTOM_TIME2, model.SelectedDispatchCallDetail.DtCustom2);
            this.SetValuePrMain(ColumnStringDeclarations.DT_CUSTOM_TIME3, model.SelectedDispatchCallDetail.DtCustom3);
            this.SetValuePrMain(ColumnStringDeclarations.DT_CUSTOM_TIME4, model.SelectedDispatchCallDetail.DtCustom4);
            this.SetValuePrMain(ColumnStringDeclarations.DT_FRESP, model.SelectedDispatchCallDetail.DtFirstResp);
            this.SetValuePrMain(ColumnStringDeclarations.DT_INJURY, model.SelectedDispatchCallDetail.DtInjury);
            this.SetValuePrMain(ColumnStringDeclarations.DT_INQTRS, model.SelectedDispatchCallDetail.DtInquarters);
            this.SetValuePrMain(ColumnStringDeclarations.DT_LVPT, model.SelectedDispatchCallDetail.DtLvbed);
            this.SetValuePrMain(ColumnStringDeclarations.DT_NOTIFY, model.SelectedDispatchCallDetail.DtNotified);
            this.SetValuePrMain(ColumnStringDeclarations.DT_STANDBY, model.SelectedDispatchCallDetail.DtStandby);
            this.SetValuePrMain(ColumnStringDeclarations.DT_TXCARE, model.SelectedDispatchCallDetail.DtTxCare);
            this.SetValuePrMain(ColumnStringDeclarations.LAST_CAD_UPDATE, DateTime.Now);
            prMain[ColumnStringDeclarations.IH] = model.SelectedDispatchCallDetail.Ih;
            prMain[ColumnStringDeclarations.SCHED] = model.SelectedDispatchCallDetail.Sched;
            prMain[ColumnStringDeclarations.EMD_CARD] = model.SelectedDispatchCallDetail.EmdCard;
            prMain[ColumnStringDeclarations.IFR] = model.SelectedDispatchCallDetail.Ifr;
            prMain[ColumnStringDeclarations.LPM_PT] = model.SelectedDispatchCallDetail.Lpm;
            prMain[ColumnStringDeclarations.LPM_END] = model.SelectedDispatchCallDetail.Lpm_end;
            prMain[ColumnStringDeclarations.LPM_ATREC] = model.SelectedDispatchCallDetail.Lpm_atrec;
            prMain[ColumnStringDeclarations.LPM_ATREF] = model.SelectedDispatchCallDetail.Lpm_atref;
            prMain[ColumnStringDeclarations.LPM_START] = model.SelectedDispatchCallDetail.Lpm_start;
            prMain[ColumnStringDeclarations.LPM_TOT] = model.SelectedDispatchCallDetail.Lpm_tot;
            prMain[ColumnStringDeclarations.TRIAGE_COLOR] = model.SelectedDispatchCallDetail.Triage;
            prMain[ColumnStringDeclarations.LOCALID] = model.SelectedDispatchCallDetail.Local_id;
            prMain[ColumnStringDeclarations.REC_ID] = model.SelectedDispatchCallDetail.ReceivedId;
            prMain[ColumnStringDeclarations.REF_ID] = model.SelectedDispatchCallDetail.ReferenceId;
            // Missing receiving and referring types fall back to the service's RECTYPE_DEFAULT and
            // REFTYPE_DEFAULT, and these resolved values choose the branches below.
            prMain[ColumnStringDeclarations.REC_TYPE] = model.SelectedDispatchCallDetail.ReceivedType ?? this.service["RECTYPE_DEFAULT"].GetDecimal();
            prMain[ColumnStringDeclarations.REF_TYPE] = model.SelectedDispatchCallDetail.ReferenceType ?? this.service["REFTYPE_DEFAULT"].GetDecimal();
            prMain[ColumnStringDeclarations.TAIL_NUMBER] = model.SelectedDispatchCallDetail.Tail_number;
            // REF_MD is copied only when the resolved referring type is 0.
            if (prMain[ColumnStringDeclarations.REF_TYPE].GetDecimal() == 0)
            {
                prMain[ColumnStringDeclarations.REF_MD] = model.SelectedDispatchCallDetail.RefMD;
            }
            prMain[ColumnStringDeclarations.REC_MODE] = model.SelectedDispatchCallDetail.ReceivedMode;
            prMain[ColumnStringDeclarations.SCENEGRID] = model.SelectedDispatchCallDetail.ReferringGrid;
            prMain[ColumnStringDeclarations.REF_MODE] = model.SelectedDispatchCallDetail.ReferenceMode;
            prMain[ColumnStringDeclarations.HPI] = model.SelectedDispatchCallDetail.Comments;
            // Creation time, the current user and ids from the service, CMDFAC and REGION rows are
            // stamped on every new chart.
            prMain["CREATED_WHEN"] = DateTime.Now;
            prMain["CREATED_BY"] = OptiMobileContext.Current.CurrentUser.UserId;
            prMain["SERVICE_ID"] = service["SERVICE_ID"];
            prMain["CMDFAC_ID"] = cmdfac["CMDFAC_ID"];
            prMain["REGION_ID"] = region["REGION_ID"];
            prMain["LPM_LPM"] = service["PR_LPM"];
            prMain["LPM_ODOM"] = service["PR_ODOM"];
            prMain[ColumnStringDeclarations.REF_ZIP] = model.SelectedDispatchCallDetail.ReferringZip;
            prMain[ColumnStringDeclarations.REF_COUNTY] = model.SelectedDispatchCallDetail.ReferringCounty;
            // Referring type 2 writes the referring place into a hospital row that is saved at
            // once; any other type fills the referring address row, with the state passed through
            // GetStateAbbr and the country defaulting to 1.
            if (prMain[ColumnStringDeclarations.REF_TYPE].GetDecimal() == 2)
            {
                hospital[ColumnStringDeclarations.HOSP_ID] = model.SelectedDispatchCallDetail.ReferenceId;
                hospital[ColumnStringDeclarations.NAME] = model.SelectedDispatchCallDetail.ReferringName;
                hospital[ColumnStringDeclarations.ADDR1] = model.SelectedDispatchCallDetail.ReferringAddress;
                hospital[ColumnStringDeclarations.CITY] = model.SelectedDispatchCallDetail.ReferringCity;
                hospital[ColumnStringDeclarations.STATE] = model.SelectedDispatchCallDetail.ReferringState;
                hospital[ColumnStringDeclarations.ZIP] = model.SelectedDispatchCallDetail.ReferringZip;
                hospital[ColumnStringDeclarations.COUNTY] = model.SelectedDispatchCallDetail.ReferringCounty;
                this.dispatchService.SaveHospital(hospital);
            }
            else
            {
                prAddressRef[ColumnStringDeclarations.NAME] = model.SelectedDispatchCallDetail.ReferringName;
                prAddressRef[ColumnStringDeclarations.REFREC] = 1;
                prAddressRef[ColumnStringDeclarations.ADDR1] = model.SelectedDispatchCallDetail.ReferringAddress;
                prAddressRef[ColumnStringDeclarations.CITY] = model.SelectedDispatchCallDetail.ReferringCity;
                prAddressRef[ColumnStringDeclarations.STATE] = this.GetStateAbbr(model.SelectedDispatchCallDetail.ReferringState);
                prAddressRef[ColumnStringDeclarations.ZIP] = model.SelectedDispatchCallDetail.ReferringZip;
                prAddressRef[ColumnStringDeclarations.COUNTY] = model.SelectedDispatchCallDetail.ReferringCounty;
                prAddressRef[ColumnStringDeclarations.COUNTRY] = model.SelectedDispatchCallDetail.ReferringCountry ?? 1;
            }
            // GPS columns are "lat,lon" strings; for example, 30 and 40 give "30,40", and two null
            // values give ",".
            prMain[ColumnStringDeclarations.VEHCGPS] = model.SelectedDispatchCallDetail.Gps_lat + "," + model.SelectedDispatchCallDetail.Gps_lon;
            prMain[ColumnStringDeclarations.SCENEGPS] = model.SelectedDispatchCallDetail.ReferringLatitude + "," + model.SelectedDispatchCallDetail.ReferringLongitude;
            // Receiving type 2 uses a newly fetched hospital row rather than the referring one;
            // otherwise the receiving address row is filled, with REFREC 2.
            if (prMain[ColumnStringDeclarations.REC_TYPE].GetDecimal() == 2)
            {
                hospital = this.dispatchService.GetTableRow(TableStringDeclarations.HOSPITAL);
                hospital[ColumnStringDeclarations.HOSP_ID] = model.SelectedDispatchCallDetail.ReceivedId;
                hospital[ColumnStringDeclarations.NAME] = model.SelectedDispatchCallDetail.ReceivingName;
                hospital[ColumnStringDeclarations.ADDR1] = model.SelectedDispatchCallDetail.ReceivingAddress;
                hospital[ColumnStringDeclarations.CITY] = model.SelectedDispatchCallDetail.ReceivingCity;
                hospital[ColumnStringDeclarations.STATE] = model.SelectedDispatchCallDetail.ReceivingState;
                hospital[ColumnStringDeclarations.ZIP] = model.SelectedDispatchCallDetail.ReceivingZip;
                this.dispatchService.SaveHospital(hospital);
            }
            else
            {
                prAddressRec[ColumnStringDeclarations.NAME] = model.SelectedDispatchCallDetail.ReceivingName;
                prAddressRec[ColumnStringDeclarations.REFREC] = 2;
                prAddressRec[ColumnStringDeclarations.ADDR1] = model.SelectedDispatchCallDetail.ReceivingAddress;
                prAddressRec[ColumnStringDeclarations.CITY] = model.SelectedDispatchCallDetail.ReceivingCity;
                prAddressRec[ColumnStringDeclarations.STATE] = this.GetStateAbbr(model.SelectedDispatchCallDetail.ReceivingState);
                prAddressRec[ColumnStringDeclarations.ZIP] = model.SelectedDispatchCallDetail.ReceivingZip;
                prAddressRec[ColumnStringDeclarations.COUNTRY] = model.SelectedDispatchCallDetail.ReceivingCountry ?? 1;
            }
            prMain[ColumnStringDeclarations.DESTGPS] = model.SelectedDispatchCallDetail.ReceivingLatitude + "," + model.SelectedDispatchCallDetail.ReceivingLongitude;
            ptMain[ColumnStringDeclarations.FNAME] = model.SelectedDispatchCallDetail.PatientFirstName;
            ptMain[ColumnStringDeclarations.LNAME] = model.SelectedDispatchCallDetail.PatientLastName;
            ptMain[ColumnStringDeclarations.ADDR1] = model.SelectedDispatchCallDetail.PatientAddress;
            ptMain[ColumnStringDeclarations.CITY] = model.SelectedDispatchCallDetail.PatientCity;
            ptMain[ColumnStringDeclarations.STATE] = model.SelectedDispatchCallDetail.PatientState;
            ptMain[ColumnStringDeclarations.ZIP] = model.SelectedDispatchCallDetail.PatientZip;
            ptMain[ColumnStringDeclarations.AGE] = model.SelectedDispatchCallDetail.PatientAge;
            // Age type is lowercased, so "Y" becomes "y"; a null age type stays null.
            ptMain[ColumnStringDeclarations.AGE_TYPE] = model.SelectedDispatchCallDetail.PatientAgeType != null ? model.SelectedDispatchCallDetail.PatientAgeType.ToSafeString().ToLower() : null;
            ptMain[ColumnStringDeclarations.DOB] = model.SelectedDispatchCallDetail.PatientDob;
            ptMain[ColumnStringDeclarations.SSN] = GetValidSsn(model.SelectedDispatchCallDetail.PatientSSN.ToSafeString().Trim());
            // Main, both address rows and patient row are saved in one call; the result goes to
            // chartSaved for CreateChart, and a failure shows a message.
            saveChart = this.dispatchService.SaveChart(prMain, prAddressRef, prAddressRec, ptMain);
            this.chartSaved = saveChart;
            if (!saveChart)
            {
                messageBoxService.ShowOk(StringDeclarations.Information, "The chart could not be saved.", CustomDialogIcon.Information);
            }
            // Recommended facilities need a grid of at least 10 characters, matching the cut in
            // GetRecommendedFacilities; the query runs even after a failed save, but rows are
            // stored only when the chart was saved and matches were found.
            if (!string.IsNullOrEmpty(model.SelectedDispatchCallDetail.ReferringGrid) && model.SelectedDispatchCallDetail.ReferringGrid.Length >= 10)
            {
                recommendedFacilities = this.GetRecommendedFacilities(model.SelectedDispatchCallDetail.ReferringGrid);
                if (saveChart && recommendedFacilities.Rows.Count > 0)
                {
                    dispatchService.SaveRecommendedFacilities(prMain, recommendedFacilities);
                }
            }
        }

        /// <summary>
        /// State text is passed to the dispatch service, which returns the abbreviation stored in
        /// address rows.
        /// </summary>
        private string GetStateAbbr(string state)
        {
            return dispatchService.GetStateAbbr(state);
        }

        /// <summary>
        /// Dashes are inserted only into text of at least 9 characters that has none: "123456789"
        /// becomes "123-45-6789", and longer input keeps only its first nine characters. Text with
        /// a dash, shorter text, null and empty are returned unchanged.
        /// </summary>
        private string GetValidSsn(string ssn)
        {
            if (!string.IsNullOrEmpty(ssn))
            {
                if (ssn.Length >= 9 && !ssn.Contains("-"))
                    return string.Format("{0}-{1}-{2}", ssn.Substring(0, 3), ssn.Substring(3, 2), ssn.Substring(5, 4));
            }
            return ssn;
        }

        /// <summary>
        /// Is Default Unit Filter Enabled or not
        /// </summary>
        /// <returns>Return True if enabled else false</returns>
        public bool IsDefaultUnitFilterEnabled()
        {
            return this.dispatchService.IsDefaultUnitFilterEnabled();
        }

        /// <summary>
        /// Is Default Base Filter Enabled or not
        /// </summary>
        /// <returns>Return True if enabled else false</returns>
        public bool IsDefaultBaseFilterEnabled()
        {
            return this.dispatchService.IsDefaultBaseFilterEnabled();
        }

        /// <summary>
        /// Null dates and dates in year 1900 or earlier are skipped, leaving whatever the freshly
        /// fetched row already held in that column.
        /// </summary>
        private void SetValuePrMain(string columnName, DateTime? datetime)
        {
            if (datetime != null)
            {
                if (datetime.Value.Year > 1900)
                {
                    prMain[columnName] = datetime;
                }
            }
        }

        /// <summary>
        /// Open Chart.
        /// </summary>
        private void OpenChart()
        {
            // The chart id is read from PRID on the main row after the save; if PRID is empty, the
            // id stays 0.
            ChartDetails chartDetails = null;
            decimal chartId = default(decimal);

            if (prMain[ColumnStringDeclarations.PRID].ToSafeString().Length > 0)
            {
                chartId = Convert.ToDecimal(prMain[ColumnStringDeclarations.PRID].ToString());
            }

            // A chart already held in ChartViewModels is not opened twice; the user may bring its
            // window forward, and the method returns either way.
            if (OptiMobileContext.Current.ChartViewModels.Values.Contains(chartId))
            {
                if (messageBoxService.ShowOkCancel(StringDeclarations.ChartOpenConfirmation, MessageDeclarations.ChartReopen, CustomDialogIcon.Information) == CustomDialogResult.Ok)
                {
                    (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(chartId)).FirstOrDefault().Key as ChartViewModel).ActivateWindow();
                }

                return;
            }

            // A chart still loading is refused with a message; otherwise it is marked Opening
            // before its details load, so a second press meanwhile hits this check.
            if (OptiMobileContext.Current.InProgressChartList.ContainsKey(chartId))
            {
                messageBoxService.ShowOk(StringDeclarations.ChartOpenConfirmation, string.Format("Chart #{0} is still loading. Please wait...", chartId), CustomDialogIcon.Information);
                return;
            }

            OptiMobileContext.Current.InProgressChartList.TryAdd(chartId, ChartStatusType.Opening);
            chartDetails = chartService.GetChartDetails(chartId);
            // PTID is taken from the main row, and IsOpenedFromCad marks the chart as created from
            // a dispatch call.
            chartDetails.PTID = prMain[ColumnStringDeclarations.PTID].GetDecimal();
            chartDetails.Location = this.dispatchViewModel.SelectedDispatchCallDetail != null ? this.dispatchViewModel.SelectedDispatchCallDetail.Location : string.Empty;
            chartDetails.IsOpenedFromCad = true;
            SaveAuditCADDescription(string.Format("Dispatch #{0} and Create Chart was pressed.", dispatchViewModel.SelectedDispatchCallDetail.DispatchId));

            // The factory builds the chart controller, which is then shown with false.
            lazyLoadChartControllerUsingChartDetails.Invoke(chartDetails).Show(false);
        }

        /// <summary>
        /// Can Execute Create Chart.
        /// </summary>
        /// <param name="model">DispatchViewModel</param>
        /// <returns>true if View Model valid to load form else returns false</returns>
        private bool CanCreateChart(DispatchViewModel model)
        {
            // Enabled only while a call is selected; crew and duplicate checks happen only when
            // the command runs.
            bool canClickOnCreateChart = false;

            if (model != null && model.SelectedDispatchCallDetail != null)
            {
                canClickOnCreateChart = true;
            }

            return canClickOnCreateChart;
        }

        #region Dummy Data

        /// <summary>
        /// Builds an in-memory table named CADData with three fixed sample rows; the first fills
        /// most columns, the other two only ids, times, addresses and coordinates, so their
        /// remaining columns stay DBNull.
        /// </summary>
        private static DataTable GetCADData()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;

            var dataTable = new DataTable("CADData")
            {
                Columns = { "DISP_ID", "BASE_NAME", "BASE_ID", "UNIT_NAME", "UNIT_ID", "RESPONSE_CODE_NAME", 
                            "RESPONSE_CODE_ID", "MEDICAL_CATEGORY_NAME", "MEDICAL_CATEGORY_ID", "OUTCOME_NAME", "OUTCOME_ID",
                            "DT_ATREC", "DT_ATREF", "DT_AVAILABLE", "DT_CANCELLED", "DT_DISPATCH", "DT_ENROUTE", "DT_LVREF",
                            "DT_RECEIVED", "REF_NAME", "REF_ADDR", "REF_CITY", "REF_STATE", "REF_ZIP", "REF_LAT", "REF_LON", 
                            "REC_NAME", "REC_ADDR", "REC_CITY", "REC_STATE", "REC_ZIP", "REC_LAT", "REC_LON", "PT_FNAME", "PT_LNAME",
                            "PT_ADDR", "PT_CITY", "PT_STATE", "PT_ZIP", "COMMENTS", "REF_TYPE", "REC_TYPE", "REF_ID", "REC_ID", 
                            "REF_MODE", "REC_MODE", "PT_AGE", "PT_AGE_TYPE", "PT_DOB", "PT_SSN", "REF_GRID"}
            };

            // A row built by NewRow joins the table only at Rows.Add, so each row is filled
            // completely before being added.
            DataRow dataRow = dataTable.NewRow();

            dataRow["DISP_ID"] = "46787";
            dataRow["DT_DISPATCH"] = DateTime.Now.ToString("HH:mm:ss", culture);
            // REF_Name and REC_Name reach the REF_NAME and REC_NAME columns because DataTable
            // column lookup falls back to a case-insensitive match.
            dataRow["REF_Name"] = "John";
            dataRow["REF_ADDR"] = "100 Sample Blvd Springfield";
            dataRow["REF_CITY"] = "Las Vegas";
            dataRow["REF_STATE"] = "CF";
            dataRow["REF_ZIP"] = "1";
            dataRow["REC_Name"] = "Miller";
            dataRow["REC_ADDR"] = "B-12 Example Tower";
            dataRow["REC_CITY"] = "Mumbai";
            dataRow["REC_STATE"] = "MH";
            dataRow["REC_ZIP"] = "400 093";
            dataRow["UNIT_NAME"] = "Unit A";
            dataRow["UNIT_ID"] = "1758";
            dataRow["OUTCOME_NAME"] = "Enroute";
            dataRow["RESPONSE_CODE_ID"] = "1000";
            dataRow["MEDICAL_CATEGORY_ID"] = "10";
            dataRow["RESPONSE_CODE_NAME"] = "RESPONSE_CODE_NAME";
            dataRow["MEDICAL_CATEGORY_NAME"] = "MEDICAL_CATEGORY_NAME";
            dataRow["DT_RECEIVED"] = DateTime.Now;
            // DT_DISPATCH is assigned twice in each row; this later short-time value is the one
            // kept.
            dataRow["DT_DISPATCH"] = DateTime.Now.ToShortTimeString();
            dataRow["DT_ENROUTE"] = DateTime.Now;
            dataRow["DT_ATREC"] = DateTime.Now;
            dataRow["DT_ATREF"] = DateTime.Now;
            dataRow["DT_AVAILABLE"] = DateTime.Now;
            dataRow["BASE_ID"] = "188";
            dataRow["BASE_NAME"] = "Base1";
            dataRow["DT_CANCELLED"] = DateTime.Now;
            dataRow["COMMENTS"] = "COMMENTS";
            dataRow["DT_LVREF"] = DateTime.Now;
            dataRow["OUTCOME_ID"] = "100";
            dataRow["PT_ADDR"] = "100 Sample Blvd Springfield drfgd rd ert ert ert ret ert ert";
            dataRow["PT_CITY"] = "London";
            dataRow["PT_STATE"] = "AZ";
            dataRow["PT_ZIP"] = "2";
            dataRow["PT_FNAME"] = "Alex";
            dataRow["PT_LNAME"] = "Sample";
            dataRow["REC_ID"] = "1";
            dataRow["REF_ID"] = "2";
            dataRow["REC_TYPE"] = "0";
            dataRow["REF_TYPE"] = "1";
            dataRow["REC_MODE"] = "111";
            dataRow["REF_MODE"] = "222";
            dataRow["REC_LAT"] = "10";
            dataRow["REC_LON"] = "20";
            dataRow["REF_LAT"] = "30";
            dataRow["REF_LON"] = "40";
            dataRow["PT_AGE"] = "10";
            dataRow["PT_AGE_TYPE"] = "y";
            dataRow["PT_DOB"] = DateTime.Now;
            dataRow["PT_SSN"] = "123-456-789";
            dataTable.Rows.Add(dataRow);
            dataRow = dataTable.NewRow();
            dataRow["DISP_ID"] = "50098";
            dataRow["DT_DISPATCH"] = DateTime.Now.ToString("HH:mm:ss", culture);
            dataRow["REF_ADDR"] = "B-12 Example Tower";
            dataRow["REF_CITY"] = "Mumbai";
            dataRow["REF_STATE"] = "Maharashtra";
            dataRow["UNIT_NAME"] = "Unit B";
            dataRow["UNIT_ID"] = "1758";
            dataRow["RESPONSE_CODE_ID"] = "2";
            dataRow["MEDICAL_CATEGORY_ID"] = "11";
            dataRow["DT_RECEIVED"] = DateTime.Now;
            dataRow["DT_DISPATCH"] = DateTime.Now.ToShortTimeString();
            dataRow["DT_ENROUTE"] = DateTime.Now;
            dataRow["BASE_NAME"] = "Base2";
            dataRow["REC_LAT"] = "50";
            dataRow["REC_LON"] = "60";
            dataRow["REF_LAT"] = "70";
            dataRow["REF_LON"] = "80";
            dataRow["BASE_ID"] = "1055";
            dataTable.Rows.Add(dataRow);
            dataRow = dataTable.NewRow();
            dataRow["DISP_ID"] = "51043";
            dataRow["DT_DISPATCH"] = DateTime.Now.ToString("HH:mm:ss", culture);
            dataRow["REF_ADDR"] = "HWY 17 Cottonwood AZ";
            dataRow["REF_CITY"] = "Bangalore";
            dataRow["REF_STATE"] = "Karnataka";
            dataRow["UNIT_NAME"] = "Unit C";
            dataRow["UNIT_ID"] = "0";
            dataRow["RESPONSE_CODE_ID"] = "3";
            dataRow["MEDICAL_CATEGORY_ID"] = "12";
            dataRow["DT_RECEIVED"] = DateTime.Now;
            dataRow["DT_DISPATCH"] = DateTime.Now.ToShortTimeString();
            dataRow["DT_ENROUTE"] = DateTime.Now;
            dataRow["BASE_NAME"] = "Base3";
            dataRow["REF_LAT"] = "90";
            dataRow["REF_LON"] = "100";
            dataTable.Rows.Add(dataRow);
            return dataTable;
        }

        #endregion     
    }
}
