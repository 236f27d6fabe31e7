/*
 * Holds the per-instance state of a partial ChartController, which derives from
 * DynamicChartController with ChartViewModel and IChartView as its type arguments. Most
 * sub-controllers appear as a pair: a readonly factory delegate that takes chart details, a view
 * or both, and a mutable field that caches the instance the factory builds. A few sub-controllers
 * are held directly as readonly fields with no factory. Services for connections, messaging,
 * lookup, crew, NEMSIS and network status sit beside two threading timers, static counters shared
 * by every instance, and GetCrew, which reloads the current chart's crew list from the crew
 * service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading;
using System.Windows;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Library;
using pelsaZo.Wrappers;
using pelsaZo.Sqlitedb.Creation;
using System.Windows.Xps;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using pelsaZo.emsWebApi.gateway;
using System.Windows.Controls;
using System.Collections.Concurrent;

using System.Windows.Controls.Primitives;


using System.Windows.Automation.Peers;
using Page = pelsaZo.Framework.Dynamic.Views.Page;

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        private readonly IConnectionManager _connectionManager;
        DataTable _chkPRIDInPR_PRIOR_MEDS;
        /// <summary>
        /// Kept as a field rather than a local, so it stays null until assigned and a caught
        /// exception can be read after the method that caught it has returned.
        /// </summary>
        private Exception _uploadChartException;
        IPatientInformationService _patientInformationService;
        IDispatchService _dispatchService;
        ObservableCollection<Domain.Crew> _chartCrewList;

        /// <summary>
        /// Static, so one value is shared by every ChartController instance in the process rather
        /// than one per open chart.
        /// </summary>
        private static int _dispatchThreadCount = 0;
        #region Sub Controller Declarations
        /// <summary>
        /// Every factory in this region is readonly, so only an initializer or a constructor can
        /// set it; those initialized to null stay null unless a constructor assigns them, and
        /// invoking a null delegate throws NullReferenceException.
        /// </summary>
        private readonly Func<DataValidationSummaryController> _lazyLoadDataValidationSummaryController = null; 
        private readonly Func<Domain.ChartDetails, VitalController> _lazyLoadVitalController = null;
        /// <summary>
        /// Caches what the vital factory returns; it is null until that factory has been invoked
        /// and its result stored.
        /// </summary>
        VitalController _vitalController;

        /// <summary>
        /// Unlike the other factories here, this one also takes a Data.Repositories.TableRow
        /// alongside the chart details.
        /// </summary>
        private readonly Func<Domain.ChartDetails, Data.Repositories.TableRow, TimesController> _lazyLoadTimesController = null;
        TimesController _timesController;

        private readonly Func<Domain.ChartDetails, EkgImportAttachmentController> _lazyEkgImportAttachmentController = null;
        EkgImportAttachmentController _ekgImportAttachmentController;

        private readonly Func<Domain.ChartDetails, NotepadController> _lazyLoadNotepadController = null;
        NotepadController _notepadController;

        /// <summary>
        /// Factories of this shape take an IView as well as the chart details, so the caller must
        /// supply a view as well as chart details when building the controller.
        /// </summary>
        private readonly Func<Domain.ChartDetails, IView, ActivityLogController> _lazyActivityLogController = null;
        ActivityLogController _activityLogController;

        private readonly Func<Domain.ChartDetails, SignatureController> _lazySignatureController = null;
        SignatureController _signatureController;

        private readonly Func<Domain.ChartDetails, CloseChartController> _lazyCloseChartController = null;
        CloseChartController _closeChartController;

        private readonly Func<ChartViewModel> _lazyLoadChartViewModel;

        private readonly Func<Domain.ChartDetails, IView, PatientInformationController> _lazyPatientInformationController;
        PatientInformationController _patientInformationController;
        private readonly Func<Domain.ChartDetails, IView, InjuryAssessmentController> _lazyInjuryAssessmentController = null;
        InjuryAssessmentController _injuryAssessmentController;
        private readonly Func<Domain.ChartDetails, DrainsTubesController> _lazyDrainsTubesController = null;
        DrainsTubesController _drainsTubesController;

        private readonly Func<Domain.ChartDetails, ObstetricsController> _lazyObstetricsController = null;
        ObstetricsController _obstetricsController;

        private readonly Func<Domain.ChartDetails, IView, OtherPatientInfoController> _lazyOtherPatientInfoController = null;
        OtherPatientInfoController _otherPatientInfoController;

        /// <summary>
        /// These six factories take only an IView and no chart details, and each has a matching
        /// cached field below.
        /// </summary>
        private readonly Func<IView, BillingInformationController> _lazyBillingInformationController = null;
        private readonly Func<IView, AutomatedCollisionController> _lazyAutomatedCollisionController = null;
        private readonly Func<IView, FollowupController> _lazyFollowupController = null;
        private readonly Func<IView, SceneController> _lazySceneController = null;
        private readonly Func<IView, CCSCHPIController> _lazyCCSCHPIController = null;
        private readonly Func<IView, AcnUsedController> _lazyAcnUsedController = null;
        BillingInformationController _billingInformationController;
        AutomatedCollisionController _automatedCollisionController;
        FollowupController _followupController;
        SceneController _sceneController;
        CCSCHPIController _ccschpiController;
        AcnUsedController _acnUsedController;
        #endregion
        /// <summary>
        /// Skin, extremities, dispatch chart and complaint history controllers are readonly with no
        /// factory, so each instance is fixed once construction ends; _neuroController is not
        /// readonly and pairs with _lazyNeuroController.
        /// </summary>
        private readonly SkinController _skinController; 
        private readonly ExtremitiesController _extremitiesController;
        private NeuroController _neuroController;
        private readonly Func<IView, NeuroController> _lazyNeuroController = null;
        private readonly DispatchChartController _dispatchChartController;
        private readonly ComplaintHistoryController _complaintHistoryController;
        private readonly Func<Domain.ChartDetails, IView, PmhxMedsAllergyController> _lazyPMHXMedsAllergyController;
        private PmhxMedsAllergyController _pmhxMedsAllergyController;
        private readonly Func<Domain.ChartDetails, IView, PatientChartLabsController> _lazyPatientChartLabsController;
        PatientChartLabsController _patientChartLabsController;
        private readonly Func<AssociatedPatientsController> _lazyAssociatedPatientController;
        private AssociatedPatientsController _associatedPatientController;
        
        private readonly Func<Domain.ChartDetails, IView, ReferringReceivingController> _lazyReferringReceivingController = null;
        ReferringReceivingController _refrecController;
        private readonly Func<Domain.ChartDetails, CrewController> _lazyCrewController = null;
        CrewController crewController;
        private readonly Func<Domain.ChartDetails, FluidsController> _lazyFluidsController = null;
        FluidsController _fluidsController;
        /// <summary>
        /// Besides chart details and a view, this factory takes a dictionary of TableRow values
        /// keyed by string.
        /// </summary>
        private readonly Func<Domain.ChartDetails, IView, Dictionary<string, Data.Repositories.TableRow>, PatientChartMedsIVController> _lazyLoadPatientChartMedsIVController;

        PatientChartMedsIVController _patientChartMedsIVController;
        private readonly Func<Domain.ChartDetails, ToolboxController> _lazyToolboxController = null;
        ToolboxController _toolboxController;
        private readonly Func<Domain.ChartDetails, QuickActionController> _lazyLoadQuickActionController;
        QuickActionController _quickActionController;


        IMessageBoxService _messageBoxService;
        IConfigurationService _configurationService;
        private readonly Func<Domain.ChartDetails, IView, ProtocolController> _lazyLoadProtocolController;
        ProtocolController _protocolController;

        private readonly Func<Domain.ChartDetails, string, CBDefaultController> _lazyLoadCBDefaultController;
        CBDefaultController _defaultCBEController;

        IMessenger _messenger;
        private readonly Func<Domain.ChartDetails, EKGImportController> _lazyLoadEKGController;
        EKGImportController _ekgController;

        /// <summary>
        /// Page resolves through the alias to pelsaZo.Framework.Dynamic.Views.Page, not
        /// System.Windows.Controls.Page, which is also in scope through its namespace import.
        /// </summary>
        Page _lastShownPage;

        /// <summary>
        /// Timer here is System.Threading.Timer, whose callbacks run on thread-pool threads, so any
        /// work on WPF elements from them must be marshalled to the UI thread; keeping the
        /// reference in a field also stops the timer being garbage-collected.
        /// </summary>
        Timer _timer;
        Timer _dispatchValuesUpdateTimer;


        /// <summary>
        /// chartId and Id are separate fields, and both read 0 until something assigns them.
        /// </summary>
        int chartId;
        int Id;
        /// <summary>
        /// A per-instance count that starts at 0 for each controller, unlike the static counters in
        /// this class.
        /// </summary>
        int uploadRetryCount;
        /// <summary>
        /// A factory that builds a further ChartController.
        /// </summary>
        readonly Func<ChartController> _lazyLoadChartControllerForNewChart;
        INetworkStatusService _networkStatusService;
        INemsisExportService _nemsisExportService;
        INemsisService _nemsisService;
        TemplateListModel _templateModel;
        private readonly Func<DocumentViewController> _lazyLoadDocumentViewController;
        private readonly Func<PrintPreviewController> _lazyLoadPrintPreviewController;
        DocumentViewController _documentViewController;
        readonly AuditController _audit;
        /// <summary>
        /// False by default, until something sets it.
        /// </summary>
        bool _newChartAutoMaximized;

        Communications _communication;

        private readonly UnitSettingsController _unitSettingController;
        private readonly Func<ChartUploadStatusController> _lazyLoadChartUploadStatusController = null;
        ILookupService _lookupService;
        ICrewService _crewService;

        private readonly Func<ERMobileChatController> _lazyLoadERMobileChatController = null;
        private readonly Func<NarrativeController> _lazyNarrativeController = null;
        private readonly Func<NFIRSController> _lazyNFIRSController = null;
        private readonly Func<CustomElementsController> _lazyCustomElementsController = null;
        NarrativeController _narrativeController;
        NFIRSController _nfirsController;
        Page _currentPage;
        CustomElementsController _customElementsController;
        private AutomaticCADStatusChecker _automaticCADUpdater;
        /// <summary>
        /// Static like the other counters, so every ChartController instance reads and writes the
        /// same value.
        /// </summary>
        private static int threadCount = 0;
        private readonly IGatewayController _gatewayController;


        /// <summary>
        /// Replaces _chartCrewList with whatever the crew service returns for the chart's PRID, so
        /// _crewService and ChartDetails must both be set before this is called; earlier contents
        /// are not merged.
        /// </summary>
        private void GetCrew()
        {
            _chartCrewList = _crewService.GetCrew(ChartDetails.PRID);
        }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        private DataTable allPrAssessSelectData;
       
        /// <summary>
        /// Static, so this counter is shared across all open charts rather than tracked per chart.
        /// </summary>
        private static int UpdatePR_MAINPropertiesThreadCounter = 0;
     

    }
}
