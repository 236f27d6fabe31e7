/*
 * Builds the working state for one chart when the controller is constructed. It first stores the
 * injected services and controller factories, invoking a few factories right away. It then
 * subscribes to messenger, network and EMS communication events, and loads a dictionary of table
 * and view rows keyed by name for the chart's PRID or PTID. When PRID is 0 it treats the chart as
 * new: it fills PR_MAIN from SERVICES, CMDFAC, REGION and PR_DEFAULTS, saves PT_MAIN and PR_MAIN
 * to obtain real IDs, and updates ChartDetails. Charts opened from CAD also get dispatch time,
 * exam findings and crew from settings. Finally PR_MAIN is saved, and a CAD status checker starts
 * when LAST_CAD_UPDATE is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Web;
using System.Windows;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
using pelsaZo.emsWebApi.gateway;
using ObjectModel = System.Collections.ObjectModel;
using pelsaZo.Library;
using SQLiteConnection = System.Data.SQLite.SQLiteConnection;
using System.Net.NetworkInformation;
using ValidationRules;

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        /// <summary>
        /// Default period in milliseconds (60000 is one minute) for the automatic CAD status
        /// checker. SetAutoCADInterval runs as the first statement of the constructor, after field
        /// initializers, so any value it sets replaces this default before the value reaches
        /// StartTimer at the end of the constructor.
        /// </summary>
        private int _autoCADUpdaterTimerInterval = 60000; //in Mil sec
        /// <summary>
        /// Dispatch fields of PR_MAIN
        /// </summary>
        Queue<string> _dispatchRelatedColumns = new Queue<string>();
        private string pageGroups = string.Empty;
        /// <summary>
        /// Maps a zero decimal to null and returns any other value boxed, so an unset crew setting
        /// is stored as a database null rather than 0. Examples: 0 gives null, 12 gives 12, and
        /// null stays null because null == 0 is false.
        /// </summary>
        private readonly Func<decimal?, object> GetValidValue = decimalValue => decimalValue == 0 ? null : decimalValue;
        /// <summary>
        /// Background worker for new-chart work. The constructor only attaches its DoWork and
        /// RunWorkerCompleted handlers and does not start it.
        /// </summary>
        private readonly BackgroundWorker _newChartworker = new BackgroundWorker();
        private readonly object insertCADLock = new object();
        private readonly string dbName = string.Empty;
        private string currentPageGroup = string.Empty;
        private readonly Dictionary<string, DataTable> multiSelectedValues = new Dictionary<string, DataTable>();
        private readonly object updateCADLock = new object();

        #region Initialization

        /// <summary>
        /// ChartController is the primary controller for Chart. 
        /// It handles everything from creating a valid mobile environment such as allocating base view
        /// and adding chart pages to loading the entirety of a chart.
        /// </summary>
        /// <param name="connectionManager">The database connection manager</param>
        /// <param name="details">Details of chart such as PRID, PTID, and which controller to load</param>
        /// <param name="loadChartViewModel">Function to spawn a chart view model</param>
        /// <param name="lazyActivityLogController">Function to spawn a chart logging controller</param>
        /// <param name="lazyLoadVitalController">Function to spawn a vital controller</param>
        /// <param name="lazyInjuryAssessmentController">Function to spawn a injury assessment controller</param>
        /// <param name="lazyOtherPatientInfoController">Function to spawn a other patient info controller</param>
        /// <param name="lazyPatientChartLabsController">Function to spawn a patient lab controller</param>
        /// <param name="lazyPMHXMedsAllergyController">Function to spawn a PMHX/Meds/Allergy controller</param>
        /// <param name="lazyPatientInformationController">Function to spawn a patient information controller</param>
        /// <param name="lazyDrainsTubesController">Function to spawn a Drains/Tubes controller</param>
        /// <param name="lazyObstetricsController">Function to spawn a Obstetrics controller</param>
        /// <param name="lazyEkgImportAttachmentController">Function to spawn a ekg, attachment controller</param>
        /// <param name="lazySkinController">Function to spawn Skin controller.</param>
        /// <param name="lazyExtremitiesController">Function to spawn Extremities Controller</param>
        /// <param name="lazyNotepadController">Function to spawn Notepad Controller</param>
        /// <param name="lazyNeuroController">Neuro</param>
        /// <param name="lazyComplaintHistoryController">Function to spawn Complaint History Controller</param>
        /// <param name="lazyReferringReceivingController">Referring Receiving</param>
        /// <param name="lazyDispatchChartController">Dispatch Chart</param>
        /// <param name="lazyAssociatedPatientController">Associated Patient</param>
        /// <param name="lazyCrewController">Crew</param>
        /// <param name="lazyFluidsController">Fluids</param>
        /// <param name="lazyBillingInformationController">BillingInformation Controller.</param>
        /// <param name="lazyToolboxController">Toolbox Controller</param>
        /// <param name="lazyLoadQuickActionController">QuickActions</param>
        /// <param name="lazyLoadProtocolController">Protocols controller</param>
        /// <param name="lazyLoadCBDefaultController">CBDefaults controller</param>
        /// <param name="lazyLoadDataValidationSummaryController">Load DataValidation controller</param>
        /// <param name="lazyLoadPatientChartMedsIVController">Patient Chart Meds IV controller</param>
        /// <param name="lazyLoadTimesController">Load Chart Time view</param>
        /// <param name="loadChartControllerForNewChart">Function to spawn a chart controller.</param>
        /// <param name="lazyChartControllerChartDetails">Function to spawn a chart controller.</param>
        /// <param name="audit">Chart Audit</param>
        /// <param name="configurationService">The configuration service</param>
        /// <param name="messageBoxService">The message box service.</param>
        /// <param name="chartService">The chart service</param>
        /// <param name="activityLogService">The activity log service.</param>
        /// <param name="quickActionService">The Quick Action service</param>
        /// <param name="networkStatusService">The network status service.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="metadataProvider">The meta data provider</param>
        /// <param name="lookupService">The lookup service</param>
        /// <param name="crewService">The crew service</param>
        /// <param name="unitSettingController">Unit Setting Controller</param>
        /// <param name="patientInformationService">patientinformation service</param>
        /// <param name="lazyLoadERMobileChatController">ERMobile chat controller</param>
        /// <param name="lazyAutomatedCollisionController">Automated Collision Controller</param>
        /// <param name="narrativeController">Narrative controller to spawn narrative controller.</param>
        /// <param name="dispatchService">The Dispatch Service</param>
        /// <param name="customElementsController">Function to custom elements controller.</param>
        /// <param name="lazyAcnUsedController">Function to spawn Acn Used controller.</param>
        /// <param name="lazyCloseChartController">Function to spawn Close chart controller.</param>
        /// <param name="lazyNFIRSController">NFIRS controller</param>
        private ChartController(IConnectionManager connectionManager,
            ChartDetails details,
            Func<ChartViewModel> loadChartViewModel,
            Func<ChartDetails, IView, ActivityLogController> lazyActivityLogController,
            Func<ChartDetails, VitalController> lazyLoadVitalController,
            Func<ChartDetails, IView, PatientInformationController> lazyPatientInformationController,
            Func<ChartDetails, IView, OtherPatientInfoController> lazyOtherPatientInfoController,
            Func<ChartDetails, IView, PatientChartLabsController> lazyPatientChartLabsController,
            Func<ChartDetails, IView, PmhxMedsAllergyController> lazyPMHXMedsAllergyController,
            Func<ChartDetails, IView, InjuryAssessmentController> lazyInjuryAssessmentController,
            Func<ChartDetails, DrainsTubesController> lazyDrainsTubesController,
            Func<ChartDetails, ObstetricsController> lazyObstetricsController,
            Func<ChartDetails, SkinController> lazySkinController,
            Func<ChartDetails, ExtremitiesController> lazyExtremitiesController,
            Func<ChartDetails, NotepadController> lazyNotepadController,
            Func<IView, NeuroController> lazyNeuroController,
            Func<ComplaintHistoryController> lazyComplaintHistoryController,
            Func<DispatchChartController> lazyDispatchChartController,
            Func<AssociatedPatientsController> lazyAssociatedPatientController,
            Func<ChartDetails, IView, ReferringReceivingController> lazyReferringReceivingController,
            Func<ChartDetails, CrewController> lazyCrewController,
            Func<ChartDetails, FluidsController> lazyFluidsController,
            Func<IView, BillingInformationController> lazyBillingInformationController,
            Func<ChartDetails, ToolboxController> lazyToolboxController,
            Func<ChartDetails, QuickActionController> lazyLoadQuickActionController,
            Func<ChartDetails, IView, ProtocolController> lazyLoadProtocolController,
            Func<ChartDetails, string, CBDefaultController> lazyLoadCBDefaultController,
            Func<ChartDetails, EkgImportAttachmentController> lazyEkgImportAttachmentController,
            Func<ChartDetails, SignatureController> lazySignatureController,
            Func<ChartController> loadChartControllerForNewChart,
            Func<ChartDetails, ChartController> lazyChartControllerChartDetails,
            Func<ChartDetails, IView, Dictionary<string, TableRow>, PatientChartMedsIVController> lazyLoadPatientChartMedsIVController,
            Func<ChartDetails, TableRow, TimesController> lazyLoadTimesController,
            Func<DocumentViewController> lazyLoadDocumentViewController,
            Func<PrintPreviewController> lazyLoadPrintPreviewController,
            Func<ChartUploadStatusController> lazyLoadChartUploadStatusController,
            Func<DataValidationSummaryController> lazyLoadDataValidationSummaryController,
            Func<ChartDetails, EKGImportController> lazyLoadEKGController,
            Func<IView, AutomatedCollisionController> lazyAutomatedCollisionController,
            Func<IView, AcnUsedController> lazyAcnUsedController,
            Func<IView, CCSCHPIController> lazyCCSCHPIController,
            Func<IView, SceneController> lazySceneController,
            Func<IView, FollowupController> lazyFollowupController,
            AuditController audit,
            IConfigurationService configurationService,
            IMessageBoxService messageBoxService,
            IChartService chartService,
            IActivityLogService activityLogService,
            IQuickActionService quickActionService,
            INetworkStatusService networkStatusService,
            IMessenger messenger,
            IMetadataProvider metadataProvider,
            ILookupService lookupService,
            ICrewService crewService,
            UnitSettingsController unitSettingController,
            IPatientInformationService patientInformationService,
            Func<ERMobileChatController> lazyLoadERMobileChatController,
            Func<NarrativeController> narrativeController,
            IDispatchService dispatchService,
            Func<CustomElementsController> customElementsController,
            Func<ChartDetails, CloseChartController> lazyCloseChartController,
            Func<NFIRSController> lazyNFIRSController,
            IGatewayController gatewayController,
            INemsisExportService nemsisExportService,
            INemsisService nemsisService
            )
        {

            // Runs before any injected dependency has been stored by this constructor, so it
            // cannot use the services and controllers assigned below.
            SetAutoCADInterval();
            _connectionManager = connectionManager;
            _unitSettingController = unitSettingController;
            // ChartDetails must be assigned before the skin and extremities factories are invoked
            // a few lines down, because they receive it as their argument.
            ChartDetails = details;
            _lazyLoadEKGController = lazyLoadEKGController;
            _lazyLoadChartViewModel = loadChartViewModel;
            _lazyActivityLogController = lazyActivityLogController;
            _lazyLoadVitalController = lazyLoadVitalController;
            _lazyPMHXMedsAllergyController = lazyPMHXMedsAllergyController;
            _lazyOtherPatientInfoController = lazyOtherPatientInfoController;
            _lazyPatientChartLabsController = lazyPatientChartLabsController;
            _lazyPatientInformationController = lazyPatientInformationController;
            _lazyInjuryAssessmentController = lazyInjuryAssessmentController;
            _lazyDrainsTubesController = lazyDrainsTubesController;
            _lazyObstetricsController = lazyObstetricsController;
            _lazyBillingInformationController = lazyBillingInformationController;
            _lazyAutomatedCollisionController = lazyAutomatedCollisionController;
            _lazyAcnUsedController = lazyAcnUsedController;
            _lazyCCSCHPIController = lazyCCSCHPIController;
            _lazySceneController = lazySceneController;
            _lazyFollowupController = lazyFollowupController;
            // Unlike most factories, which are only stored for later use, the skin, extremities,
            // complaint history and dispatch chart controllers are created immediately, while the
            // controller is being built.
            _skinController = lazySkinController.Invoke(ChartDetails);
            _extremitiesController = lazyExtremitiesController.Invoke(ChartDetails);
            _lazyLoadNotepadController = lazyNotepadController;
            _lazyNeuroController = lazyNeuroController;
            _complaintHistoryController = lazyComplaintHistoryController.Invoke();
            _dispatchChartController = lazyDispatchChartController.Invoke();
            _lazyReferringReceivingController = lazyReferringReceivingController;
            _lazyCrewController = lazyCrewController;
            _lazyToolboxController = lazyToolboxController;
            _lazyFluidsController = lazyFluidsController;
            _lazyLoadQuickActionController = lazyLoadQuickActionController;
            _lazyLoadProtocolController = lazyLoadProtocolController;
            _lazyLoadCBDefaultController = lazyLoadCBDefaultController;
            _lazyEkgImportAttachmentController = lazyEkgImportAttachmentController;
            _lazyLoadDataValidationSummaryController = lazyLoadDataValidationSummaryController;
            _lazyLoadChartControllerForNewChart = loadChartControllerForNewChart;
            _lazyLoadPatientChartMedsIVController = lazyLoadPatientChartMedsIVController;
            _lazyLoadTimesController = lazyLoadTimesController;
            _lazyLoadDocumentViewController = lazyLoadDocumentViewController;
            _lazyLoadPrintPreviewController = lazyLoadPrintPreviewController;
            _lazyLoadChartUploadStatusController = lazyLoadChartUploadStatusController;
            _configurationService = configurationService;
            _messageBoxService = messageBoxService;
            // The same crew service instance is stored twice, in the CrewService property and in
            // the _crewService field.
            ChartService = chartService;
            CrewService = crewService;
            ActivityLogService = activityLogService;
            QuickActionService = quickActionService;
            _patientInformationService = patientInformationService;
            _lazyLoadERMobileChatController = lazyLoadERMobileChatController;
            _lookupService = lookupService;
            _messenger = messenger;
            _crewService = crewService;
            _nemsisExportService = nemsisExportService;
            _nemsisService = nemsisService;
            _lazyAssociatedPatientController = lazyAssociatedPatientController;
            _lazySignatureController = lazySignatureController;
            _lazyNarrativeController = narrativeController;
            _lazyCustomElementsController = customElementsController;
            _dispatchService = dispatchService;
            _lazyCloseChartController = lazyCloseChartController;
            _lazyNFIRSController = lazyNFIRSController;
            // The gateway controller must be stored before the EMS communication instance is
            // obtained below, because it is passed into that call.
            _gatewayController = gatewayController;

            // Only the handlers are attached here. The worker runs only when something calls
            // RunWorkerAsync on it.
            _newChartworker.DoWork += new DoWorkEventHandler(NewChart_DoWork);
            _newChartworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnComplete_NewChart);
            // Tables is created before any row is loaded. Each later load writes into it by table
            // or view name, and the new-chart branch reads SERVICES, CMDFAC, REGION and
            // PR_DEFAULTS back out of it.
            Tables = new Dictionary<string, TableRow>();
            // Four handlers are registered with this controller as the recipient, each for
            // messages typed as Object.
            _messenger.Register<Object>(this, UpdateChartTitle);
            _messenger.Register<Object>(this, GetAllOpenChartDetails);
            _messenger.Register<Object>(this, SetPageVisibility);
            _messenger.Register<Object>(this, SwitchToActivityLog);

            _networkStatusService = networkStatusService;

            _networkStatusService.InternetConnectionStatusEvent += networkStatusService_InternetConnectionStatusEvent;

            _audit = audit;
            // The communication object comes from a static factory that takes the connection
            // manager and gateway. Its connection-opened, connection-lost and upload-status events
            // are then routed to this controller.
            _communication = Wrappers.Communications.GetInstanceOfEmsCommunication(_connectionManager, _gatewayController);
            _communication.EmsConnectionOpened += communicationEmsConnectionOpened;
            _communication.EmsConnectionLost += communicationEmsConnectionLost;
            _communication.ChartUploadStatusEvent += communicationChartUploadStatusEvent;
            // Replaces the queue created by the field initializer with a new empty one.
            _dispatchRelatedColumns = new Queue<string>();
            // The original PRID is kept in this local on purpose. The new-chart branch later
            // overwrites ChartDetails.PRID with the saved ID, but the checks for prid == 0 and
            // IsNewChart must still see the value the controller was created with.
            decimal prid = this.ChartDetails.PRID;
            // PT_MAIN is loaded through GetEditablePatientDetails using the PTID. All other rows
            // are loaded through GetTableRow with a column-to-value filter.
            Tables[TableStringDeclarations.PT_MAIN] = ChartService.GetEditablePatientDetails(ChartDetails.PTID);
            // PR_MAIN is filtered by PRID. For a new chart that PRID is 0, and the row is filled
            // and saved in the new-chart branch below.
            Tables[TableStringDeclarations.PR_MAIN] = ChartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            // An empty filter dictionary is passed for service-wide tables, so a single row is
            // fetched without any PRID or PTID condition.
            Tables[TableStringDeclarations.SERVICES] = ChartService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, dynamic> { });
            Tables[TableStringDeclarations.PR_DEFAULTS] = ChartService.GetTableRow(TableStringDeclarations.PR_DEFAULTS, new Dictionary<string, dynamic> { });
            Tables[TableStringDeclarations.TB_DATAPOINTS] = ChartService.GetTableRow(TableStringDeclarations.TB_DATAPOINTS, new Dictionary<string, dynamic> { });
            Tables[TableStringDeclarations.CMDFAC] = ChartService.GetTableRow(TableStringDeclarations.CMDFAC, new Dictionary<string, dynamic> { });
            Tables[TableStringDeclarations.REGION] = ChartService.GetTableRow(TableStringDeclarations.REGION, new Dictionary<string, dynamic> { });
            Tables[TableStringDeclarations.PR_TEMPLATE_APPLIED] = ChartService.GetTableRow(TableStringDeclarations.PR_TEMPLATE_APPLIED, new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables[TableStringDeclarations.PR_ASSESS] = ChartService.GetTableRow(TableStringDeclarations.PR_ASSESS, new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });

            //added for Need Met Assessment
            Tables[TableStringDeclarations.SERVICE_MDT_CONFIG] = ChartService.GetTableRow(TableStringDeclarations.SERVICE_MDT_CONFIG, new Dictionary<string, dynamic> { });
            // The outcome row is looked up by the ID stored in SERVICES.OUTCOME_DEFAULT, so
            // SERVICES must be loaded before this line.
            Tables[TableStringDeclarations.TB_PROUTCOME] = ChartService.GetTableRow(TableStringDeclarations.TB_PROUTCOME, new Dictionary<string, dynamic> { { ColumnStringDeclarations.ID, Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.OUTCOME_DEFAULT] } });
            //end Need Met Assessment

            //refresh views(to refresh time field in view)
            Tables["V_LOCATION_REF"] = ChartService.GetTableRow("V_LOCATION_REF", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            // These views are reloaded for the current PRID each time a controller is built, so
            // they reflect the chart's current data, including time fields.
            Tables["V_RPT_PT_MEDS"] = ChartService.GetTableRow("V_RPT_PT_MEDS", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PR_VITALS_FIRST"] = ChartService.GetTableRow("V_PR_VITALS_FIRST", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PR_VITALS_LAST"] = ChartService.GetTableRow("V_PR_VITALS_LAST", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PRMODES_SERVICES_REF"] = ChartService.GetTableRow("V_PRMODES_SERVICES_REF", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PR_NEMSIS3_EXAM_HEART"] = ChartService.GetTableRow("V_PR_NEMSIS3_EXAM_HEART", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PRMAIN_CONFIG"] = ChartService.GetTableRow("V_PRMAIN_CONFIG", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PRMODES_SERVICES_REC"] = ChartService.GetTableRow("V_PRMODES_SERVICES_REC", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PR_CREW1"] = ChartService.GetTableRow("V_PR_CREW1", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PR_CREW2"] = ChartService.GetTableRow("V_PR_CREW2", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PR_CREW3"] = ChartService.GetTableRow("V_PR_CREW3", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["V_PR_CREW4"] = ChartService.GetTableRow("V_PR_CREW4", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["PR_DIAGNOSIS"] = ChartService.GetTableRow("PR_DIAGNOSIS", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["PR_IMPRESSION"] = ChartService.GetTableRow("PR_IMPRESSION", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["PR_INJURY_SYSTEM"] = ChartService.GetTableRow("PR_INJURY_SYSTEM", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["PR_INJURY_SYMPTOMS"] = ChartService.GetTableRow("PR_INJURY_SYMPTOMS", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["PR_INJURY"] = ChartService.GetTableRow("PR_INJURY", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            Tables["PR_PROC_COMPLICATIONS"] = ChartService.GetTableRow("PR_PROC_COMPLICATIONS", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            // Defaults holds every row of V_PR_DEFAULTS_EXAM as a list, not just a single row.
            Defaults = ChartService.GetTableRows(TableStringDeclarations.V_PR_DEFAULTS_EXAM, new Dictionary<string, dynamic> { }).ToList();
            //To avoid plugin failure while synching tables  
            foreach (var tableName in OptiMobileContext.Current.ValidationController.RequiredTables)
            {
                // Only names not already loaded are fetched, so the explicit loads above take
                // precedence over the validation controller's list.
                if (!Tables.ContainsKey(tableName))
                {
                    try
                    {
                        // The table prefix decides the filter. A name starting with PT_ or PR_PT
                        // is filtered by the patient's PTID, and any other name is filtered by the
                        // chart's PRID.
                        if (tableName.StartsWith("PT_") || tableName.StartsWith("PR_PT"))
                        {
                            Tables[tableName] = ChartService.GetTableRow(tableName, new Dictionary<string, dynamic> { { ColumnStringDeclarations.PTID, ChartDetails.PTID } });
                        }
                        else
                        {
                            Tables[tableName] = ChartService.GetTableRow(tableName, new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
                        }
                    }
                    catch (Exception)
                    {
                        // A table or view that fails to load is logged as a warning and left out
                        // of Tables, and the loop moves on to the next name.
                        LogManager.GetLogger().Warn("Validation Rules and Actions using the view or table " + tableName + " are not supported.");
                    }
                }
            }

            // The null-conditional ToString treats a missing UUID the same as a blank one. In
            // either case a new GUID string is assigned, so PR_MAIN always carries a UUID before
            // it is saved.
            if (string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_MAIN]["UUID"]?.ToString()))
            {
                Tables[TableStringDeclarations.PR_MAIN]["UUID"] = Guid.NewGuid().ToString();
            }

            // PR_NFIRS is loaded only when fire reports are enabled for the current service, so
            // code reading Tables["PR_NFIRS"] must allow for the key being absent.
            if (ChartService.IsFireReportsEnabled(OptiMobileContext.Current.CurrentService.ServiceID))
            {
                Tables["PR_NFIRS"] = ChartService.GetTableRow("PR_NFIRS", new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, prid } });
            }
            // A chart can have several CAD_STOR_MAIN rows, so all rows for the PRID are fetched
            // and one of them is chosen.
            TableRow[] rows = ChartService.GetTableRows(TableStringDeclarations.CAD_STOR_MAIN, new Dictionary<string, dynamic> {
            { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            // With no stored rows, GetTableRow is called with the same PRID filter to supply the
            // single row.
            if (rows == null || rows.Count() == 0)
            {
                Tables[TableStringDeclarations.CAD_STOR_MAIN] = ChartService.GetTableRow(TableStringDeclarations.CAD_STOR_MAIN, new Dictionary<string, dynamic> {
                { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            }
            else
            {
                // Keeps the row with the newest TS_MODIFIED. Because the comparison is strict, the
                // first of several equal timestamps wins. Example: rows at 10:00, 10:05 and an
                // unparsable value give the 10:05 row. If no timestamp parses, this loop assigns
                // no CAD_STOR_MAIN entry.
                DateTime latestTS = DateTime.MinValue;
                foreach (TableRow row in rows)
                {
                    DateTime checkTS = DateTime.MinValue;
                    // ToSafeString is used before parsing. TryParse follows the current culture,
                    // and a row whose value does not parse is skipped.
                    if (DateTime.TryParse(row["TS_MODIFIED"].ToSafeString(), out checkTS))
                    {
                        if (checkTS > latestTS)
                        {
                            Tables[TableStringDeclarations.CAD_STOR_MAIN] = row;
                            latestTS = checkTS;
                        }
                    }
                }
            }



            #region NewChart

            //If we have a new chart... make all the necessary changes so that it can be saved properly.
            if (prid == 0)
            {
                //if new chart, flag it as being auto-maximized so similar behavior between navigated chart and chart navigated from dock to open it.
                _newChartAutoMaximized = true;

                //If there is a patient already, then use the PR_MAIN.PT_ID value to get patient info
                if (ChartDetails.RelatedPatientPRID > 0)
                {
                    // Only when a related patient PRID is set: PT_MAIN is saved first, and the
                    // PTID that save produces is copied to PR_MAIN and ChartDetails.
                    ChartService.SavePatientDetails(Tables[TableStringDeclarations.PT_MAIN], ColumnStringDeclarations.SQL_PT_MAIN_ID, TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID);

                    Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal();
                    ChartDetails.PTID = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal();
                    // PT_MAIN is reloaded by the new PTID so the in-memory row matches the stored
                    // one. Weight type and the service's default citizenship are then set, and the
                    // row is saved again through SaveTableRowThread.
                    Tables[TableStringDeclarations.PT_MAIN] = ChartService.GetTableRow(TableStringDeclarations.PT_MAIN, new Dictionary<string, dynamic> { { ColumnStringDeclarations.PTID, Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] } });
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.WEIGHT_TYPE] = "k";
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.CITIZENSHIP] = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CITIZEN_DEFAULT];
                    SaveTableRowThread(Tables[TableStringDeclarations.PT_MAIN]);
                }

                // Copies PT_MAIN's PTID into PR_MAIN for every new chart, whether or not the
                // related-patient branch above ran.
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal();

                SetUnitShiftBaseUnitType();

                // These creation fields, plus SOURCE, are set only for new charts. Existing charts
                // keep their stored values.
                Tables[TableStringDeclarations.PR_MAIN]["CREATED_WHEN"] = DateTime.Now;
                Tables[TableStringDeclarations.PR_MAIN]["CREATED_BY"] = OptiMobileContext.Current.CurrentUser.UserId;
                Tables[TableStringDeclarations.PR_MAIN]["SOURCE"] = 4;

                //Values specific to the service
                Tables[TableStringDeclarations.PR_MAIN]["LPM_LPM"] = Tables[TableStringDeclarations.SERVICES]["PR_LPM"];
                // Odometer and LPM defaults come from the SERVICES row loaded earlier in this
                // constructor.
                Tables[TableStringDeclarations.PR_MAIN]["LPM_ODOM"] = Tables[TableStringDeclarations.SERVICES]["PR_ODOM"];
                Tables[TableStringDeclarations.PR_MAIN]["EXPOSURE_VERSION"] = 2;
                // Together, LOCKLEVEL 0 and LOCKLEVEL_LEVEL "S" are the starting lock state for
                // the first load of a new chart.
                Tables[TableStringDeclarations.PR_MAIN]["LOCKLEVEL"] = 0; // For initial load after new Chart
                Tables[TableStringDeclarations.PR_MAIN]["LOCKLEVEL_LEVEL"] = "S"; // For initial load after new Chart
                //subtract seconds from DT_DISP value to default seconds value to zero.
                var now = DateTime.Now;
                // Removes only the seconds and leaves the milliseconds. Example: 14:37:52.300
                // becomes 14:37:00.300.
                now = now.AddSeconds(-now.Second);
                Tables[TableStringDeclarations.PR_MAIN]["DT_DISP"] = now;

                // SafeConvert turns the service's default citizenship into an int for
                // ChartDetails. The same column feeds PT_MAIN.CITIZENSHIP in the related-patient
                // branch above.
                ChartDetails.CitizenOf = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CITIZEN_DEFAULT].SafeConvert<int>();

                // Service, command facility and region IDs are taken from the single rows fetched
                // earlier with empty filters.
                Tables[TableStringDeclarations.PR_MAIN]["SERVICE_ID"] = Tables[TableStringDeclarations.SERVICES]["SERVICE_ID"];
                Tables[TableStringDeclarations.PR_MAIN]["CMDFAC_ID"] = Tables[TableStringDeclarations.CMDFAC]["CMDFAC_ID"];
                Tables[TableStringDeclarations.PR_MAIN]["REGION_ID"] = Tables[TableStringDeclarations.REGION]["REGION_ID"];
                // Head, chest and neck default findings from PR_DEFAULTS are copied into
                // ChartDetails as strings.
                ChartDetails.HeadFindings = Tables["PR_DEFAULTS"]["HEAD"].SafeConvert<string>();
                ChartDetails.ChestFindings = Tables["PR_DEFAULTS"]["CHEST"].SafeConvert<string>();
                ChartDetails.NeckFindings = Tables["PR_DEFAULTS"]["NECK"].SafeConvert<string>();

                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE] = Tables[TableStringDeclarations.SERVICES]["REFTYPE_DEFAULT"];
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE] = Tables[TableStringDeclarations.SERVICES]["RECTYPE_DEFAULT"];
                // A RECUNIT_DEFAULT of 0 is stored as null. Any other value is copied unchanged,
                // matching the zero-to-null rule of GetValidValue.
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_UNIT] = Tables[TableStringDeclarations.SERVICES]["RECUNIT_DEFAULT"].GetDecimal() == 0 ? null : Tables[TableStringDeclarations.SERVICES]["RECUNIT_DEFAULT"];

                // The response code is the ID of the TB_PRRESPONSE_CODES row whose DEFAULTITEM is
                // 1.
                TableRow row = ChartService.GetTableRow("TB_PRRESPONSE_CODES", new Dictionary<string, dynamic> { { "DEFAULTITEM", 1 } });
                Tables[TableStringDeclarations.PR_MAIN]["RESPONSE_CODE"] = row.Value("ID");

                if (prid == 0)
                {
                    // Copies the controller's _hasChartLocked value into the V_PRMAIN_CONFIG row.
                    Tables["V_PRMAIN_CONFIG"]["HAS_BEEN_LOCKED"] = _hasChartLocked;
                }
                // The PR_MAIN save must come before the next line, because ChartDetails.PRID is
                // read back from the saved row's PRID column.
                ChartService.SavePatientDetails(Tables[TableStringDeclarations.PR_MAIN], ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.PRID);

                ChartDetails.PRID = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID].GetDecimal();
                ChartDetails.PTID = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal();

                // The first exam findings row for the new PRID uses exam location 1. PRID and
                // location are then set explicitly so the row carries its keys even if it was
                // returned without them, and ASSESS_DT is set to the current time.
                Tables[TableStringDeclarations.PR_EXAM_FINDINGS] = ChartService.GetTableRow(TableStringDeclarations.PR_EXAM_FINDINGS,
                    new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, ChartDetails.PRID }, { ColumnStringDeclarations.EXAM_LOCATION_ID, 1 } });
                Tables[TableStringDeclarations.PR_EXAM_FINDINGS][ColumnStringDeclarations.PRID] = ChartDetails.PRID;
                Tables[TableStringDeclarations.PR_EXAM_FINDINGS][ColumnStringDeclarations.EXAM_LOCATION_ID] = 1;
                Tables[TableStringDeclarations.PR_EXAM_FINDINGS]["ASSESS_DT"] = DateTime.Now;

                // ChartId is the PRID cast to int. Example: PRID 123 gives the title "Chart #123
                // (New)".
                ChartDetails.ChartId = (int)ChartDetails.PRID;
                ChartDetails.ChartTitle = "Chart #" + ChartDetails.ChartId + " (New)";

                ChartDetails.Gender = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SEX].ToSafeString();

                // These run only after PRID and PTID hold their saved values: dispatch
                // information, relative information, crew certification, and then a notice to
                // PatientRecordController.
                DispatchInformationUpdate();

                FillRelativeInformation();

                SetCrewCertification();

                // Sends StringDeclarations.UpdateRecords to the PatientRecordController recipient
                // type so that controller is told a new record now exists.
                _messenger.Send<Object, PatientRecordController>(StringDeclarations.UpdateRecords); //Update patient record controller
            }
            else // We have an existing chart.
            {
                // For an existing chart, the IDs, title and gender are read from the PT_MAIN row
                // already loaded, and nothing is saved in this branch.
                ChartDetails.PTID = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal();
                ChartDetails.ChartId = (int)ChartDetails.PRID;
                ChartDetails.ChartTitle = GetChartTitle(Tables[TableStringDeclarations.PT_MAIN]);
                ChartDetails.Gender = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SEX].ToSafeString();
            }

            // These three updates run for both new and existing charts, after PRID has its final
            // value.
            UpdateExamConfig();

            UpdateMainVersion();

            UpdateMainSource();

            // Uses the original prid captured at the start, not ChartDetails.PRID, which the
            // new-chart branch has already replaced.
            ChartDetails.IsNewChart = prid == 0;


            #endregion NewChart

            // A chart opened from CAD gets dispatch, exam and crew defaults whether or not it is
            // new.
            if (ChartDetails.IsOpenedFromCad)
            {
                DateTime dispatchDateTime;
                // The current time is formatted to minutes and parsed back, which drops seconds
                // and milliseconds; the parse follows the current culture. If the parse fails,
                // dispatchDateTime keeps the out default, DateTime.MinValue.
                DateTime.TryParse(System.DateTime.Now.ToString("MM/dd/yyyy HH:mm"), out dispatchDateTime);
                // DT_DISP is set only when still null. A new chart already received a time in the
                // new-chart branch, so this mainly affects existing charts that lack a dispatch
                // time.
                if (Tables[TableStringDeclarations.PR_MAIN]["DT_DISP"] == null)
                {
                    Tables[TableStringDeclarations.PR_MAIN]["DT_DISP"] = dispatchDateTime;
                }

                // Skin, head, chest and neck default findings from PR_DEFAULTS are copied into
                // ChartDetails as strings.
                ChartDetails.SkinFindings = Tables["PR_DEFAULTS"]["SKIN"].SafeConvert<string>();
                ChartDetails.HeadFindings = Tables["PR_DEFAULTS"]["HEAD"].SafeConvert<string>();
                ChartDetails.ChestFindings = Tables["PR_DEFAULTS"]["CHEST"].SafeConvert<string>();
                ChartDetails.NeckFindings = Tables["PR_DEFAULTS"]["NECK"].SafeConvert<string>();

                // The exam location 1 findings row is loaded again for the current PRID and
                // stamped with its keys and the current assessment time.
                Tables[TableStringDeclarations.PR_EXAM_FINDINGS] = ChartService.GetTableRow(TableStringDeclarations.PR_EXAM_FINDINGS,
                    new Dictionary<string, dynamic> { { ColumnStringDeclarations.PRID, ChartDetails.PRID }, { ColumnStringDeclarations.EXAM_LOCATION_ID, 1 } });
                Tables[TableStringDeclarations.PR_EXAM_FINDINGS][ColumnStringDeclarations.PRID] = ChartDetails.PRID;
                Tables[TableStringDeclarations.PR_EXAM_FINDINGS][ColumnStringDeclarations.EXAM_LOCATION_ID] = 1;
                Tables[TableStringDeclarations.PR_EXAM_FINDINGS]["ASSESS_DT"] = DateTime.Now;
                // Crew 1 to 4 come from configuration settings. Through GetValidValue, a setting
                // of 0 or a missing one is stored as null, and any other ID is stored unchanged.
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW1] = GetValidValue(_configurationService.GetSetting(StringDeclarations.Crew1UserId).GetNullableDecimal());
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW2] = GetValidValue(_configurationService.GetSetting(StringDeclarations.Crew2UserId).GetNullableDecimal());
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW3] = GetValidValue(_configurationService.GetSetting(StringDeclarations.Crew3UserId).GetNullableDecimal());
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CREW4] = GetValidValue(_configurationService.GetSetting(StringDeclarations.Crew4UserId).GetNullableDecimal());
                SetCrewCertification();

                // Overrides the value set from prid above, so every CAD-opened chart is flagged as
                // new, even one with an existing PRID.
                ChartDetails.IsNewChart = true;
            }

            // The grid lookup, MD lookup and custom vitals settings are copied onto PR_MAIN for
            // every chart, new or existing, before it is saved.
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.GRID_LOOKUP] = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_GRID_LOOKUP];
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.MD_LOOKUP] = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_MD_LOOKUP];
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VS_CUSTOMVITALS] = Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CUSTOMVITALS];

            // GetCrew runs after the CAD crew assignments above, so it sees any crew IDs taken
            // from configuration.
            GetCrew();


            // PR_MAIN is saved only after every default and ID assignment above, so the stored row
            // includes them.
            SaveTableRowThread(Tables[TableStringDeclarations.PR_MAIN]);
            // The audit controller receives ChartDetails only after PRID, PTID, title and the
            // new-chart flag have their final values.
            _audit.ChartDetails = ChartDetails;
            try
            {
                // The automatic CAD status checker is created only when PR_MAIN has a
                // LAST_CAD_UPDATE value. Its timer is started with 100 and the interval field.
                if (Tables[TableStringDeclarations.PR_MAIN]["LAST_CAD_UPDATE"] != null)
                {
                    _automaticCADUpdater = new AutomaticCADStatusChecker(this, networkStatusService, messageBoxService, _communication, _gatewayController);
                    _automaticCADUpdater.StartTimer(100, _autoCADUpdaterTimerInterval);
                }
            }
            catch (Exception ex)
            {
                // Any exception while creating or starting the checker is logged with the
                // controller name, and construction still completes.
                LogManager.GetLogger().Error(nameof(ChartController), ex);
            }
            // The result of GetAvailableCustomElementsDatasets is stored in
            // Isvisiblecustomelements.
            Isvisiblecustomelements = GetAvailableCustomElementsDatasets();
        }
        #endregion Initialization
    }
}
