/*
 * Backs a chart window: it holds one bindable property per section view model, command slots and
 * status flags, and works out which pages and page groups of a chart are visible and enabled from
 * the loaded table rows. The constructor wires the window's Activated, Deactivated, StateChanged
 * and ContentRendered events. When the EKG monitor is ready it also wires the monitor's import
 * events, so focusing, minimizing, hiding and closing the window start or stop listening for
 * imports keyed by the chart's PRID. Chart data moves between the helpers as a dictionary of
 * TableRow objects keyed by table name; the helpers fill default values, sync multi-select values
 * with the chart service and evaluate extra validation properties against those rows. Shared state
 * lives in the global context: the in-progress chart list, the map of open chart view models and
 * the print/upload status array, which closing and printing update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using lorvaNix;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
namespace pelsaZo.Application.ViewModels
{
	/// <summary>
	/// One instance per chart window, typed to IChartView through BaseViewModel; the static lock
	/// and the global context are shared by all instances.
	/// </summary>
	public class ChartViewModel : BaseViewModel<IChartView>
	{
		/// <summary>
		/// Static, so this one lock object guards InvokedPropertyNames across every ChartViewModel
		/// instance, not per window.
		/// </summary>
		private static readonly object InVokePropertyLock = new object();

		private bool _isContainingProtocol;

		private ObservableCollection<PageGroup> _pageGroups;

		private object _currentView;

		private ActivityLogViewModel _activityLogView;

		private NonPdfSignatureViewModel _nonPdfSignatureView;

		private PdfSignatureViewModel _pdfSignatureView;

		private SignatureViewModel _signatureView;

		private CloseChartViewModel _closeChartView;

		private PatientInformationViewModel _patientInformationView;

		private PmhxMedsAllergyViewModel _pMhxMedsAllergyView;

		private InjuryAssessmentViewModel _injuryAssessmentView;

		private BillingInformationViewModel _billingInformationView;

		private AutomatedCollisionViewModel _automatedCollisionView;

		private FollowupViewModel _followupView;

		private CCSCHPIViewModel _ccschpiView;

		private SceneViewModel _sceneView;

		private AcnUsedViewModel _acnUsedView;

		private OtherPatientInfoViewModel _otherPatientInfoView;

		private CrewViewModel _crewView;

		private FluidsViewModel _fluidsView;

		private ReferringReceivingViewModel _referringReceivingView;

		private AssociatedPatientsViewModel _associatedPatientsView;

		private DrainsTubesViewModel _drainsTubesView;

		private ObstetricsViewModel _obstetricsView;

		private SkinViewModel _skinView;

		private ExtremitiesViewModel _extremitiesView;

		private ChartPageViewModel _model;

		private PatientChartLabsEnzymesViewModel _patientChartLabsEnzymesView;

		private PatientChartLabsCoagulationViewModel _patientChartLabsCoagulationView;

		private NarrativeViewModel _narrativeView;

		private NFIRSViewModel _nfirsViewModel;

		private CustomElementsViewModel _customElementsView;

		private string _pageHeader;

		private bool _isEnablePreviousPageNavigationButton;

		private bool _isEnableNextPageNavigationButton;

		private bool _isPageGroupChanged;

		private ProtocolControlViewModel _protocolModel;

		private RecurringState _protocolState;

		private string _protocolStateAsString;

		private Chart _selectedChart;

		private PatientChartMedsIVViewModel _patientChartMedsIvView;

		private bool _isHighlight;

		private CBDefaultViewModel _defaultCbView;

		private bool _isToggleButtonForExpandCollapse;

		private readonly IChartService _chartService;

		private bool _isShowMainMenuTabHeader;

		private bool _isIdle;

		private bool _isUpdateCodeTable;

		private bool _isShowChartUploadProgressBar;

		private bool _isChartUploaded;

		private string _isChartContent;

		private bool _isChartUploadedByAdmin;

		private bool _updateAvailable;

		private bool _isCadEnabled;

		private bool _isShowYellow;

		private bool _isShowRed;

		private bool _isShowUpGreen;

		private bool _isShowUpYellow;

		private bool _isShowUpRed;

		private bool _isShowPartialUploadProgress;

		private bool _isShowGreen;

		private bool _isFullChart;

		private bool _isTemplateButtonVisible;

		private bool _isTemplateHasFiles;

		private ObservableCollection<Chart> _chartsCollections;

		private List<string> _invokedPropertyNames;

		private bool _isPartialUploadAllowed;

		private bool _isNemsisValidationEnabled;

		private string _statusMessage;

		private int _progressValue;

		/// <summary>
		/// Reference resolution for scaling: ScaleWidth and ScaleHeight divide the actual size by
		/// these, so a 1024x768 window has a scale of 1.0.
		/// </summary>
		private const double _requiredWidth = 1024.0;

		private const double _requiredHeight = 768.0;

		private readonly IMessageBoxService _messageBoxService;

		private bool _buttonEkgVisible;

		/// <summary>
		/// Set from outside this class; ScaleHeight and ScaleWidth read these fields on every get,
		/// and no change notification is raised when they change.
		/// </summary>
		public double ActualHeight;

		public double ActualWidth;

		private TemplateListModel _templateModel;

		private CBDefaultViewModel _cbeModel;

		private LookupValue _selectedTemplate;

		private bool _isSignatureChecked;

		private bool _isActivityChecked;

		private bool _isCloseChartChecked;

		private bool _isImportDetected;

		private int _isDownloadingCasePercentage;

		private List<EkgCaseModel> _ekgCases;

		private string _ekgProgessText;

		private bool _isShowEkgProgressBar;

		private bool _isChartUploading;

		public StateGateManager StateGateManager { get; set; }

		/// <summary>
		/// Data-point columns checked for page 4.3: the page is visible by configuration when any
		/// of them holds 1.
		/// </summary>
		private readonly List<string> _puplisSensoryHidefields = new List<string>
		{
			"DP_PUPIL_SIZELIST", "DP_PUPIL_PICKLIST", "DP_PUPIL_COMMENTS", "DP_MOTOR_PICKLIST", "DP_MOTOR_COMMENTS", "DP_SENSORY_PICKLIST",
			"DP_SENSORY_COMMENTS"
		};

		/// <summary>
		/// Initial button text; SetPageVisibility later sets it to "Add Patient" or "Remove
		/// Patient" from PR_MAIN's PTID.
		/// </summary>
		private string _noPatient = "Remove Patient";

		private string _noMessage = "No Messages";

		private string _fullChartText = string.Empty;

		/// <summary>
		/// The hook delegates start as empty lambdas, so they can be invoked before anyone assigns
		/// them without a null check; assigning one with = replaces any handler held before.
		/// </summary>
		public Action InvokeEkgCommand = delegate
		{
		};

		internal Action UpdateCurrentViewForChartInCaseOfModeChange = delegate
		{
		};

		internal Action OnClosingModel = delegate
		{
		};

		internal Action<object, PropertyChangedEventArgs, List<string>> OnChangeHighlightProperty = delegate
		{
		};

		internal Action<List<string>, TableRow> OnPrMainUpdate = delegate
		{
		};

		internal Action<string, TableRow> UpdateDispatchTableColumnsData = delegate
		{
		};

		internal Action<decimal, decimal> UpdateParentPrid = delegate
		{
		};

		private bool _isNewChartEnabled = true;

		public Action UpdateProtocolLayoutOnResize = delegate
		{
		};

		/// <summary>
		/// View must be a Window: the four window events are attached through a direct cast, which
		/// throws for any other IChartView. The EKG handlers are attached here only when the
		/// monitor is ready at construction time.
		/// </summary>
		public ChartViewModel(IChartView view, IChartService chartService, IMessageBoxService messageBoxService)
			: base(view)
		{
			_chartService = chartService;
			ChartLoaded = false;
			_messageBoxService = messageBoxService;
			_pageGroups = new ObservableCollection<PageGroup>();
			_model = new ChartPageViewModel();
			ChartsCollections = new ObservableCollection<Chart>();
			Templates = new ObservableCollection<LookupValue>();
			InvokedPropertyNames = new List<string>();
			EkgCases = new List<EkgCaseModel>();
			// The upload, NEMSIS validation and EKG button flags are copied from the global
			// context once at construction rather than read live.
			IsPartialUploadAllowed = OptiMobileContext.Current.IsPartialUploadAllowed;
			ExtraProperties = new List<ExtraProperty>();
			DefaultValueColumns = new List<DefaultValueColumn>();
			UpdateAvailable = false;
			IsNEMSISValidationEnabled = OptiMobileContext.Current.ValidateNEMSIS;
			ButtonEKGVisible = OptiMobileContext.Current.IsEKGMonitorReadyToUse;
			((Window)View).Activated += ChartViewModel_Activated;
			((Window)View).Deactivated += ChartViewModel_Deactivated;
			((Window)View).StateChanged += ChartViewModel_StateChanged;
			((Window)View).ContentRendered += ChartViewModel_ContentRendered;
			StateGateManager = new StateGateManager(LogManager.GetLogger(LogType.FileLogger));
			if (OptiMobileContext.Current.IsEKGMonitorReadyToUse)
			{
				EKGMonitorImport.Current.ImportDetected += Current_ImportDetected;
				EKGMonitorImport.Current.DownloadingCase += Current_DownloadingCase;
				EKGMonitorImport.Current.DownloadingCaseProgress += Current_DownloadingCaseProgress;
				EKGMonitorImport.Current.DownloadingCaseComplete += Current_DownloadingCaseComplete;
				EKGMonitorImport.Current.ProcessingCase += Current_ProcessingCase;
				EKGMonitorImport.Current.ProcessingCaseProgress += Current_ProcessingCaseProgress;
				EKGMonitorImport.Current.ProcessingCaseComplete += Current_ProcessingCaseComplete;
				EKGMonitorImport.Current.NeedToSelectCase += Current_NeedToSelectCase;
			}
		}

		/// <summary>
		/// Minimizing stops the monitor only when it is listening for this chart: the check needs
		/// CurrentPrid to have a value equal to this chart's PRID, so a null CurrentPrid, a null
		/// monitor or another chart's PRID leaves it listening.
		/// </summary>
		private void ChartViewModel_StateChanged(object sender, EventArgs e)
		{
			if (((Window)sender).WindowState == WindowState.Minimized && OptiMobileContext.Current.IsEKGMonitorReadyToUse)
			{
				decimal? currentPrid = EKGMonitorImport.Current?.CurrentPrid;
				decimal chartPrid = ChartDetails.PRID;
				if (currentPrid.GetValueOrDefault() == chartPrid && currentPrid.HasValue)
				{
					EKGMonitorImport.Current.StopListeningForImport();
				}
			}
		}

		/// <summary>
		/// The chart counts as Opened only once the window has rendered its content; ChartLoaded
		/// becomes true after the status update.
		/// </summary>
		private void ChartViewModel_ContentRendered(object sender, EventArgs e)
		{
			UpdateChartStatus(ChartStatusType.Opened);
			ChartLoaded = true;
		}

		public bool ButtonEKGVisible
		{
			get
			{
				return _buttonEkgVisible;
			}
			set
			{
				_buttonEkgVisible = value;
				RaisePropertyChanged("ButtonEKGVisible");
			}
		}

		/// <summary>
		/// The handlers below drive the EKG progress UI in the order import detected, downloading
		/// (0 to 100), download complete, processing (0 to 100), processing complete. Processing
		/// reuses IsDownloadingCasePercentage, so one bar shows both phases and drops back to 0
		/// when processing starts.
		/// </summary>
		private void Current_ImportDetected()
		{
			IsImportDetected = true;
			EkgProgessText = string.Empty;
			IsShowEkgProgressBar = false;
		}

		private void Current_DownloadingCase()
		{
			IsImportDetected = false;
			IsDownloadingCaseStarted = true;
			EkgProgessText = "Downloading ";
			IsShowEkgProgressBar = true;
			IsDownloadingCasePercentage = 0;
		}

		/// <summary>
		/// Text and bar visibility are set again on every tick, so a progress event that arrives
		/// without its start event still shows the bar.
		/// </summary>
		private void Current_DownloadingCaseProgress(int percent)
		{
			EkgProgessText = "Downloading ";
			IsShowEkgProgressBar = true;
			IsDownloadingCasePercentage = percent;
		}

		private void Current_DownloadingCaseComplete()
		{
			// Forces 100 before hiding the bar, whatever the last progress tick reported.
			IsDownloadingCasePercentage = 100;
			IsDownloadingCaseComplete = true;
			EkgProgessText = string.Empty;
			IsShowEkgProgressBar = false;
		}

		private void Current_ProcessingCase()
		{
			IsProcessingCaseStarted = true;
			EkgProgessText = "Processing ";
			IsShowEkgProgressBar = true;
			IsDownloadingCasePercentage = 0;
		}

		private void Current_ProcessingCaseProgress(int percent)
		{
			EkgProgessText = "Processing ";
			IsShowEkgProgressBar = true;
			IsDownloadingCasePercentage = percent;
		}

		private void Current_ProcessingCaseComplete()
		{
			// Same as the download completion: the percentage is forced to 100, then the text is
			// cleared and the bar hidden.
			IsDownloadingCasePercentage = 100;
			IsProcessingCaseComplete = true;
			EkgProgessText = string.Empty;
			IsShowEkgProgressBar = false;
		}

		/// <summary>
		/// Runs on the thread that raised the event. It waits two seconds there, clears the case
		/// list, then blocks until InvokeEkgCommand has run on the window's dispatcher at Render
		/// priority.
		/// </summary>
		private void Current_NeedToSelectCase()
		{
			IsNeedToSelectCase = true;
			Thread.Sleep(2000);
			EkgCases = new List<EkgCaseModel>();
			((View as Window)?.Dispatcher).Invoke(DispatcherPriority.Render, (Action)delegate
			{
				InvokeEkgCommand();
			});
		}

		private void ChartViewModel_Deactivated(object sender, EventArgs e)
		{
			try
			{
				// Listening stops only when the newly active window has a non-blank name other
				// than "ChartWindow"; a switch to another chart window, or to a window without a
				// name, keeps the monitor listening.
				if (OptiMobileContext.Current.IsEKGMonitorReadyToUse && !string.IsNullOrWhiteSpace(OptiMobileContext.Current.ActiveWindow?.Name) && !OptiMobileContext.Current.ActiveWindow.Name.Equals("ChartWindow"))
				{
					EKGMonitorImport.Current.StopListeningForImport();
					IsShowEkgProgressBar = false;
				}
			}
			catch (InvalidOperationException ex)
			{
				// If the check throws InvalidOperationException, the error is logged and listening
				// is stopped anyway.
				LogManager.GetLogger(LogType.FileLogger).Error("ChartViewModel_Deactivated", ex);
				EKGMonitorImport.Current?.StopListeningForImport();
			}
		}

		private void ChartViewModel_Activated(object sender, EventArgs e)
		{
			try
			{
				if (!OptiMobileContext.Current.IsEKGMonitorReadyToUse)
				{
					return;
				}
				// Starts listening for this chart's PRID unless the monitor already listens for
				// it. PRID is cast to int, so any fractional part is dropped.
				decimal? currentPrid = EKGMonitorImport.Current?.CurrentPrid;
				decimal chartPrid = ChartDetails.PRID;
				if (!(currentPrid.GetValueOrDefault() == chartPrid && currentPrid.HasValue))
				{
					EKGMonitorImport.Current.ListenForImport((int)ChartDetails.PRID);
				}
			}
			catch (MonitorListenException ex)
			{
				// A MonitorListenException is logged and its message shown to the user; other
				// exceptions propagate.
				LogManager.GetLogger(LogType.FileLogger).Error("ChartViewModel_Activated", ex);
				_messageBoxService.ShowOk("EKG Import", ex.Message, CustomDialogIcon.Information);
			}
		}

		/// <summary>
		/// Example: ActualHeight 1536 gives 1536 / 768 = 2.0, and ActualWidth 1280 gives 1280 /
		/// 1024 = 1.25; unset sizes give 0.
		/// </summary>
		public double ScaleHeight => ActualHeight / _requiredHeight;

		public double ScaleWidth => ActualWidth / _requiredWidth;

		public string CurrentPageGroup { get; set; }

		public string StatusMessage
		{
			get
			{
				return _statusMessage;
			}
			set
			{
				_statusMessage = value;
				RaisePropertyChanged("StatusMessage");
			}
		}

		public int ProgressValue
		{
			get
			{
				return _progressValue;
			}
			set
			{
				_progressValue = value;
				RaisePropertyChanged("ProgressValue");
			}
		}

		/// <summary>
		/// Unlike most properties here, IsIdle and IsPageGroupChanged do not raise PropertyChanged,
		/// so bindings are not told when they change.
		/// </summary>
		public bool IsIdle
		{
			get
			{
				return _isIdle;
			}
			set
			{
				_isIdle = value;
			}
		}

		public bool IsPartialUploadAllowed
		{
			get
			{
				return _isPartialUploadAllowed;
			}
			set
			{
				_isPartialUploadAllowed = value;
				RaisePropertyChanged("IsPartialUploadAllowed");
			}
		}

		public bool IsShowPartialUploadProgess
		{
			get
			{
				return _isShowPartialUploadProgress;
			}
			set
			{
				_isShowPartialUploadProgress = value;
				RaisePropertyChanged("IsShowPartialUploadProgess");
			}
		}

		public bool IsShowMainMenuTabHeader
		{
			get
			{
				return _isShowMainMenuTabHeader;
			}
			set
			{
				_isShowMainMenuTabHeader = value;
				RaisePropertyChanged("IsShowMainMenuTabHeader");
			}
		}

		public bool IsStopRaiseExpanderEvent { get; set; }

		public bool IsContainingProtocol
		{
			get
			{
				return _isContainingProtocol;
			}
			set
			{
				_isContainingProtocol = value;
				RaisePropertyChanged("IsContainingProtocol");
			}
		}

		public bool IsNEMSISValidationEnabled
		{
			get
			{
				return _isNemsisValidationEnabled;
			}
			set
			{
				_isNemsisValidationEnabled = value;
				RaisePropertyChanged("IsNEMSISValidationEnabled");
			}
		}

		/// <summary>
		/// The lock covers reading and replacing the list reference only; code that adds or removes
		/// entries works on the list outside it.
		/// </summary>
		internal List<string> InvokedPropertyNames
		{
			get
			{
				lock (InVokePropertyLock)
				{
					return _invokedPropertyNames;
				}
			}
			set
			{
				lock (InVokePropertyLock)
				{
					_invokedPropertyNames = value;
				}
			}
		}

		public bool ChartLoaded { get; set; }

		public bool IsShowUpGreen
		{
			get
			{
				return _isShowUpGreen;
			}
			set
			{
				_isShowUpGreen = value;
				RaisePropertyChanged("IsShowUpGreen");
			}
		}

		public bool IsShowUpRed
		{
			get
			{
				return _isShowUpRed;
			}
			set
			{
				_isShowUpRed = value;
				RaisePropertyChanged("IsShowUpRed");
			}
		}

		public bool IsShowUpYellow
		{
			get
			{
				return _isShowUpYellow;
			}
			set
			{
				_isShowUpYellow = value;
				RaisePropertyChanged("IsShowUpYellow");
			}
		}

		public bool IsShowYellow
		{
			get
			{
				return _isShowYellow;
			}
			set
			{
				_isShowYellow = value;
				RaisePropertyChanged("IsShowYellow");
			}
		}

		public bool IsShowRed
		{
			get
			{
				return _isShowRed;
			}
			set
			{
				_isShowRed = value;
				RaisePropertyChanged("IsShowRed");
			}
		}

		public bool IsShowGreen
		{
			get
			{
				return _isShowGreen;
			}
			set
			{
				_isShowGreen = value;
				RaisePropertyChanged("IsShowGreen");
			}
		}

		public string PageHeader
		{
			get
			{
				return _pageHeader;
			}
			set
			{
				_pageHeader = value;
				RaisePropertyChanged("PageHeader");
			}
		}

		public bool IsEnablePreviousPageNavigationButton
		{
			get
			{
				return _isEnablePreviousPageNavigationButton;
			}
			set
			{
				_isEnablePreviousPageNavigationButton = value;
				RaisePropertyChanged("IsEnablePreviousPageNavigationButton");
			}
		}

		public bool IsPageGroupChanged
		{
			get
			{
				return _isPageGroupChanged;
			}
			set
			{
				_isPageGroupChanged = value;
			}
		}

		public bool IsEnableNextPageNavigationButton
		{
			get
			{
				return _isEnableNextPageNavigationButton;
			}
			set
			{
				_isEnableNextPageNavigationButton = value;
				RaisePropertyChanged("IsEnableNextPageNavigationButton");
			}
		}

		public ObservableCollection<PageGroup> PageGroups
		{
			get
			{
				return _pageGroups;
			}
			set
			{
				_pageGroups = value;
				RaisePropertyChanged("PageGroups");
			}
		}

		public ObservableCollection<PageGroup> FullChartPageGroups { get; set; }

		public ObservableCollection<PageGroup> TemplatePageGroups { get; set; }

		public object CurrentView
		{
			get
			{
				return _currentView;
			}
			set
			{
				_currentView = value;
				RaisePropertyChanged("CurrentView");
			}
		}

		public ActivityLogViewModel ActivityLogView
		{
			get
			{
				return _activityLogView;
			}
			set
			{
				_activityLogView = value;
				RaisePropertyChanged("ActivityLogView");
			}
		}

		public NonPdfSignatureViewModel NonPdfSignatureView
		{
			get
			{
				return _nonPdfSignatureView;
			}
			set
			{
				_nonPdfSignatureView = value;
				RaisePropertyChanged("NonPdfSignatureView");
			}
		}

		public PdfSignatureViewModel PdfSignatureView
		{
			get
			{
				return _pdfSignatureView;
			}
			set
			{
				_pdfSignatureView = value;
				RaisePropertyChanged("PdfSignatureView");
			}
		}

		public SignatureViewModel SignatureView
		{
			get
			{
				return _signatureView;
			}
			set
			{
				_signatureView = value;
				RaisePropertyChanged("SignatureView");
			}
		}

		public CloseChartViewModel CloseChartView
		{
			get
			{
				return _closeChartView;
			}
			set
			{
				_closeChartView = value;
				RaisePropertyChanged("CloseChartView");
			}
		}

		public PatientInformationViewModel PatientInformationView
		{
			get
			{
				return _patientInformationView;
			}
			set
			{
				_patientInformationView = value;
				RaisePropertyChanged("PatientInformationView");
			}
		}

		public PmhxMedsAllergyViewModel PMHXMedsAllergyView
		{
			get
			{
				return _pMhxMedsAllergyView;
			}
			set
			{
				_pMhxMedsAllergyView = value;
				RaisePropertyChanged("PMHXMedsAllergyView");
			}
		}

		public InjuryAssessmentViewModel InjuryAssessmentView
		{
			get
			{
				return _injuryAssessmentView;
			}
			set
			{
				_injuryAssessmentView = value;
				RaisePropertyChanged("InjuryAssessmentView");
			}
		}

		public BillingInformationViewModel BillingInformationView
		{
			get
			{
				return _billingInformationView;
			}
			set
			{
				_billingInformationView = value;
				RaisePropertyChanged("BillingInformationView");
			}
		}

		public AutomatedCollisionViewModel AutomatedCollisionView
		{
			get
			{
				return _automatedCollisionView;
			}
			set
			{
				_automatedCollisionView = value;
				RaisePropertyChanged("AutomatedCollisionView");
			}
		}

		public FollowupViewModel FollowupView
		{
			get
			{
				return _followupView;
			}
			set
			{
				_followupView = value;
				RaisePropertyChanged("FollowupView");
			}
		}

		public CCSCHPIViewModel CCSCHPIView
		{
			get
			{
				return _ccschpiView;
			}
			set
			{
				_ccschpiView = value;
				RaisePropertyChanged("CCSCHPIView");
			}
		}

		public SceneViewModel SceneView
		{
			get
			{
				return _sceneView;
			}
			set
			{
				_sceneView = value;
				RaisePropertyChanged("SceneView");
			}
		}

		public AcnUsedViewModel AcnUsedView
		{
			get
			{
				return _acnUsedView;
			}
			set
			{
				_acnUsedView = value;
				RaisePropertyChanged("AcnUsedView");
			}
		}

		public OtherPatientInfoViewModel OtherPatientInfoView
		{
			get
			{
				return _otherPatientInfoView;
			}
			set
			{
				_otherPatientInfoView = value;
				RaisePropertyChanged("OtherPatientInfoView");
			}
		}

		public CrewViewModel CrewView
		{
			get
			{
				return _crewView;
			}
			set
			{
				_crewView = value;
				RaisePropertyChanged("CrewView");
			}
		}

		public FluidsViewModel FluidsView
		{
			get
			{
				return _fluidsView;
			}
			set
			{
				_fluidsView = value;
				RaisePropertyChanged("FluidsView");
			}
		}

		public ReferringReceivingViewModel ReferringReceivingView
		{
			get
			{
				return _referringReceivingView;
			}
			set
			{
				_referringReceivingView = value;
				RaisePropertyChanged("ReferringReceivingView");
			}
		}

		public AssociatedPatientsViewModel AssociatedPatientsView
		{
			get
			{
				return _associatedPatientsView;
			}
			set
			{
				_associatedPatientsView = value;
				RaisePropertyChanged("AssociatedPatientsView");
			}
		}

		public DrainsTubesViewModel DrainsTubesView
		{
			get
			{
				return _drainsTubesView;
			}
			set
			{
				_drainsTubesView = value;
				RaisePropertyChanged("DrainsTubesView");
			}
		}

		public ObstetricsViewModel ObstetricsView
		{
			get
			{
				return _obstetricsView;
			}
			set
			{
				_obstetricsView = value;
				RaisePropertyChanged("ObstetricsView");
			}
		}

		public SkinViewModel SkinView
		{
			get
			{
				return _skinView;
			}
			set
			{
				_skinView = value;
				RaisePropertyChanged("SkinView");
			}
		}

		public ExtremitiesViewModel ExtremitiesView
		{
			get
			{
				return _extremitiesView;
			}
			set
			{
				_extremitiesView = value;
				RaisePropertyChanged("ExtremitiesView");
			}
		}

		public PatientChartLabsEnzymesViewModel PatientChartLabsEnzymesView
		{
			get
			{
				return _patientChartLabsEnzymesView;
			}
			set
			{
				_patientChartLabsEnzymesView = value;
				RaisePropertyChanged("PatientChartLabsEnzymesView");
			}
		}

		public PatientChartLabsCoagulationViewModel PatientChartLabsCoagulationView
		{
			get
			{
				return _patientChartLabsCoagulationView;
			}
			set
			{
				_patientChartLabsCoagulationView = value;
				RaisePropertyChanged("PatientChartLabsCoagulationView");
			}
		}

		public PatientChartMedsIVViewModel PatientChartMedsIVView
		{
			get
			{
				return _patientChartMedsIvView;
			}
			set
			{
				_patientChartMedsIvView = value;
				RaisePropertyChanged("PatientChartMedsIVView");
			}
		}

		public CBDefaultViewModel CBDefaultViewModel
		{
			get
			{
				return _defaultCbView;
			}
			set
			{
				_defaultCbView = value;
				RaisePropertyChanged("CBDefaultViewModel");
			}
		}

		public TemplateListModel TemplateModel
		{
			get
			{
				return _templateModel;
			}
			set
			{
				_templateModel = value;
				RaisePropertyChanged("TemplateModel");
			}
		}

		public NarrativeViewModel NarrativeView
		{
			get
			{
				return _narrativeView;
			}
			set
			{
				_narrativeView = value;
				RaisePropertyChanged("NarrativeView");
			}
		}

		public NFIRSViewModel NFIRSView
		{
			get
			{
				return _nfirsViewModel;
			}
			set
			{
				_nfirsViewModel = value;
				RaisePropertyChanged("NFIRSView");
			}
		}

		public CustomElementsViewModel CustomElementsView
		{
			get
			{
				return _customElementsView;
			}
			set
			{
				_customElementsView = value;
				RaisePropertyChanged("CustomElementsView");
			}
		}

		/// <summary>
		/// Command slots are only held here; this class never assigns them.
		/// </summary>
		public ICommand ShowDataValidationSummary { get; set; }

		public ICommand UploadChartCommand { get; set; }

		public ICommand UploadPartialChartCommand { get; set; }

		public ICommand PrintChartCommand { get; set; }

		public ICommand ShowToolboxCommand { get; set; }

		public ICommand ShowDocumentsCommand { get; set; }

		public ICommand NoPatientCommand { get; set; }

		public ICommand NoMessageCommand { get; set; }

		public ICommand NewChartCommand { get; set; }

		public ICommand ShowVitalCommand { get; set; }

		public ICommand SelectFullChartCommand { get; set; }

		public ICommand SelectTemplateCommand { get; set; }

		public ICommand ChangeSectionCommand { get; set; }

		public ICommand ValidateAndLockCommand { get; set; }

		public ICommand ShowActivityLogViewCommand { get; set; }

		public ICommand ShowSignatureViewCommand { get; set; }

		public ICommand ShowCloseChartViewCommand { get; set; }

		public ICommand ShowTimesViewCommand { get; set; }

		public ICommand ShowVitalsActivityCommand { get; set; }

		public ICommand ShowQuickActionsCommand { get; set; }

		public ICommand ShowKeyboardCommand { get; set; }

		public ICommand ShowNotepadCommand { get; set; }

		public ICommand ShowAttachmentsCommand { get; set; }

		public ICommand ShowPreviousPageCommand { get; set; }

		public ICommand ShowNextPageCommand { get; set; }

		public ICommand ShowProtocol { get; set; }

		public ICommand ShowCBDefault { get; set; }

		public Action<PageGroup> OnPageGroupSelection { get; set; }

		public ICommand TabClickCommand { get; set; }

		public ICommand TemplateClickCommand { get; set; }

		public ICommand ExpandCollapseCommand { get; set; }

		public ICommand ShowERMessage { get; set; }

		public ChartPageViewModel Model
		{
			get
			{
				return _model;
			}
			set
			{
				_model = value;
				RaisePropertyChanged("Model");
			}
		}

		public ProtocolControlViewModel ProtocolModel
		{
			get
			{
				return _protocolModel;
			}
			set
			{
				_protocolModel = value;
				RaisePropertyChanged("ProtocolModel");
			}
		}

		/// <summary>
		/// ProtocolStateAsString is updated, and raises its own notification, before
		/// ProtocolState's notification fires, so a handler of either sees both values in step.
		/// </summary>
		public RecurringState ProtocolState
		{
			get
			{
				return _protocolState;
			}
			set
			{
				_protocolState = value;
				ProtocolStateAsString = _protocolState.ToSafeString();
				RaisePropertyChanged("ProtocolState");
			}
		}

		public string ProtocolStateAsString
		{
			get
			{
				return _protocolStateAsString;
			}
			set
			{
				_protocolStateAsString = value;
				RaisePropertyChanged("ProtocolStateAsString");
			}
		}

		public string NoPatientContent
		{
			get
			{
				return _noPatient;
			}
			set
			{
				_noPatient = value;
				RaisePropertyChanged("NoPatientContent");
			}
		}

		public string NoMessage
		{
			get
			{
				return _noMessage;
			}
			set
			{
				_noMessage = value;
				RaisePropertyChanged("NoMessage");
			}
		}

		public ObservableCollection<Chart> ChartsCollections
		{
			get
			{
				return _chartsCollections;
			}
			set
			{
				_chartsCollections = value;
				RaisePropertyChanged("ChartsCollections");
			}
		}

		/// <summary>
		/// Every assignment calls FocusChart, which may bring another chart's window forward and
		/// then reassign this property to OwnChartItem.
		/// </summary>
		public Chart SelectedChart
		{
			get
			{
				return _selectedChart;
			}
			set
			{
				_selectedChart = value;
				RaisePropertyChanged("SelectedChart");
				FocusChart();
			}
		}

		/// <summary>
		/// The chart this window shows; FocusChart resets SelectedChart to it after switching
		/// windows.
		/// </summary>
		public Chart OwnChartItem { get; set; }

		/// <summary>
		/// While true, FocusChart does nothing, so setting SelectedChart does not switch windows.
		/// </summary>
		public bool IsStopListener { get; set; }

		public CBDefaultViewModel CBModel
		{
			get
			{
				return _cbeModel;
			}
			set
			{
				_cbeModel = value;
				RaisePropertyChanged("CBModel");
			}
		}

		public bool IsHighlight
		{
			get
			{
				return _isHighlight;
			}
			set
			{
				_isHighlight = value;
				RaisePropertyChanged("IsHighlight");
			}
		}

		public bool IsToggleButtonForExpandCollapse
		{
			get
			{
				return _isToggleButtonForExpandCollapse;
			}
			set
			{
				_isToggleButtonForExpandCollapse = value;
				RaisePropertyChanged("IsToggleButtonForExpandCollapse");
			}
		}

		public bool IsFullChart
		{
			get
			{
				return _isFullChart;
			}
			set
			{
				_isFullChart = value;
				RaisePropertyChanged("IsFullChart");
			}
		}

		/// <summary>
		/// Status is only tracked for charts already in the list; Closed removes the entry and
		/// any other status replaces the one held (Opening becomes Opened).
		/// </summary>
		public void UpdateChartStatus(ChartStatusType chartStatus)
		{
			// A chart missing from the list is left alone, even for Opened; this method never adds
			// an entry.
			if (OptiMobileContext.Current.InProgressChartList.ContainsKey(ChartDetails.ChartId))
			{
				if (chartStatus == ChartStatusType.Closed)
				{
					OptiMobileContext.Current.InProgressChartList.TryRemove(ChartDetails.ChartId, out var _);
				}
				else
				{
					OptiMobileContext.Current.InProgressChartList[ChartDetails.ChartId] = chartStatus;
				}
			}
		}

		/// <summary>
		/// Writes the backing field of IsTemplateButtonVisible directly and raises its
		/// notification, so the template button shows exactly when a template is selected and a
		/// null selection hides it.
		/// </summary>
		public LookupValue SelectedTemplate
		{
			get
			{
				return _selectedTemplate;
			}
			set
			{
				_selectedTemplate = value;
				RaisePropertyChanged("SelectedTemplate");
				_isTemplateButtonVisible = SelectedTemplate != null;
				RaisePropertyChanged("IsTemplateButtonVisible");
			}
		}

		public ObservableCollection<LookupValue> Templates { get; set; }

		public bool IsTemplateButtonVisible
		{
			get
			{
				return _isTemplateButtonVisible;
			}
			set
			{
				_isTemplateButtonVisible = value;
				RaisePropertyChanged("IsTemplateButtonVisible");
			}
		}

		public bool IsTemplateHasFiles
		{
			get
			{
				return _isTemplateHasFiles;
			}
			set
			{
				_isTemplateHasFiles = value;
				RaisePropertyChanged("IsTemplateHasFiles");
			}
		}

		public string FullChartText
		{
			get
			{
				return _fullChartText;
			}
			set
			{
				_fullChartText = value;
				RaisePropertyChanged("FullChartText");
			}
		}

		public object AnotherPopupWindowFromChart { get; set; }

		public IEnumerable<DataValidationRuleModel> DataValidationRules { get; set; }

		public bool IsNewChart { get; set; }

		public bool IsNewChartEnabled
		{
			get
			{
				return _isNewChartEnabled;
			}
			set
			{
				_isNewChartEnabled = value;
				RaisePropertyChanged("IsNewChartEnabled");
			}
		}

		/// <summary>
		/// Read without a null check by UpdateChartStatus, OnClosing and the EKG handlers, so it
		/// must be set before the window renders, activates or closes.
		/// </summary>
		public ChartDetails ChartDetails { get; set; }

		public IEnumerable<ExtraProperty> ExtraProperties { get; set; }

		public IEnumerable<DefaultValueColumn> DefaultValueColumns { get; set; }

		public bool IsSignatureChecked
		{
			get
			{
				return _isSignatureChecked;
			}
			set
			{
				_isSignatureChecked = value;
				RaisePropertyChanged("IsSignatureChecked");
			}
		}

		public bool IsActivityChecked
		{
			get
			{
				return _isActivityChecked;
			}
			set
			{
				_isActivityChecked = value;
				RaisePropertyChanged("IsActivityChecked");
			}
		}

		public bool IsCloseChartChecked
		{
			get
			{
				return _isCloseChartChecked;
			}
			set
			{
				_isCloseChartChecked = value;
				RaisePropertyChanged("IsCloseChartChecked");
			}
		}

		public RelayCommand<object> EkgCommand { get; set; }

		public RelayCommand<object> UpdateCadCommand { get; set; }

		public bool IsImportDetected
		{
			get
			{
				return _isImportDetected;
			}
			set
			{
				_isImportDetected = value;
				RaisePropertyChanged("IsImportDetected");
			}
		}

		public int IsDownloadingCasePercentage
		{
			get
			{
				return _isDownloadingCasePercentage;
			}
			set
			{
				_isDownloadingCasePercentage = value;
				RaisePropertyChanged("IsDownloadingCasePercentage");
			}
		}

		public List<EkgCaseModel> EkgCases
		{
			get
			{
				return _ekgCases;
			}
			set
			{
				_ekgCases = value;
				RaisePropertyChanged("EkgCases");
			}
		}

		public string EkgProgessText
		{
			get
			{
				return _ekgProgessText;
			}
			set
			{
				_ekgProgessText = value;
				RaisePropertyChanged("EkgProgessText");
			}
		}

		public bool IsShowEkgProgressBar
		{
			get
			{
				return _isShowEkgProgressBar;
			}
			set
			{
				_isShowEkgProgressBar = value;
				RaisePropertyChanged("IsShowEkgProgressBar");
			}
		}

		/// <summary>
		/// Computed from the same field as IsShowEkgProgressBar; that property's setter raises only
		/// its own name, so no notification for this name is raised in this class.
		/// </summary>
		public bool IsNotShowEkgProgressBar => !_isShowEkgProgressBar;

		public bool IsShowChartUploadProgressBar
		{
			get
			{
				return _isShowChartUploadProgressBar;
			}
			set
			{
				_isShowChartUploadProgressBar = value;
				RaisePropertyChanged("IsShowChartUploadProgressBar");
			}
		}

		public bool IsChartUploaded
		{
			get
			{
				return _isChartUploaded;
			}
			set
			{
				_isChartUploaded = value;
				RaisePropertyChanged("IsChartUploaded");
			}
		}

		public bool IsChartUploadedByAdmin
		{
			get
			{
				return _isChartUploadedByAdmin;
			}
			set
			{
				_isChartUploadedByAdmin = value;
				RaisePropertyChanged("IsChartUploadedByAdmin");
			}
		}

		public string IsChartContent
		{
			get
			{
				return _isChartContent;
			}
			set
			{
				_isChartContent = value;
				RaisePropertyChanged("IsChartContent");
			}
		}

		public bool UpdateCodeTable
		{
			get
			{
				return _isUpdateCodeTable;
			}
			set
			{
				_isUpdateCodeTable = value;
				RaisePropertyChanged("UpdateCodeTable");
			}
		}

		public bool IsDownloadingCaseStarted { get; set; }

		public bool IsDownloadingCaseComplete { get; set; }

		public bool IsProcessingCaseStarted { get; set; }

		public int IsProcessingCasePercentage { get; set; }

		public bool IsProcessingCaseComplete { get; set; }

		public bool IsNeedToSelectCase { get; set; }

		public List<EKGCase> EKGInterfaceCases { get; set; }

		public List<EKGEvent> EKGInterfaceEvents { get; set; }

		public List<EKGReport> EKGInterfaceReports { get; set; }

		public EKGCase SelectedEKGInterfaceCase { get; set; }

		public EKGEvent SelectedEKGInterfaceEvent { get; set; }

		public EKGReport SelectedEKGInterfaceReport { get; set; }

		/// <summary>
		/// Returning false cancels the close, and an unsaved signature blocks it before any shared
		/// state is touched. Otherwise the chart leaves the in-progress list and the open-chart
		/// map, and its print/upload status slot is set. Then OnClosingModel runs, and the EKG
		/// monitor stops if it was listening for this chart.
		/// </summary>
		protected override bool OnClosing()
		{
			if (ChartDetails.isSignaturePending)
			{
				_messageBoxService.ShowMessage("Your signature is not saved", "You must save or clear this signature before you can close the chart.");
				return false;
			}
			if (OptiMobileContext.Current.InProgressChartList.ContainsKey(ChartDetails.ChartId))
			{
				OptiMobileContext.Current.InProgressChartList.TryRemove(ChartDetails.ChartId, out var _);
			}
			if (OptiMobileContext.Current.ChartViewModels.ContainsKey(this))
			{
				// The slot index is the value stored for this view model in ChartViewModels. For
				// example, a stored 1045 with IsHighlight true writes 2 to slot 1045, and with
				// IsHighlight false it writes 0. The write comes before TryRemove, while the entry
				// can still be read.
				OptiMobileContext.Current.ChartsPrintUploadStatus[Convert.ToInt32(OptiMobileContext.Current.ChartViewModels[this])] = (IsHighlight ? 2 : 0);
				OptiMobileContext.Current.ChartViewModels.TryRemove(this, out var _);
			}
			OnClosingModel();
			if (OptiMobileContext.Current.IsEKGMonitorReadyToUse)
			{
				decimal? currentPrid = EKGMonitorImport.Current?.CurrentPrid;
				decimal chartPrid = ChartDetails.PRID;
				if (currentPrid.GetValueOrDefault() == chartPrid && currentPrid.HasValue)
				{
					EKGMonitorImport.Current.StopListeningForImport();
				}
			}
			return true;
		}

		/// <summary>
		/// Does nothing while IsStopListener is set or OwnChartItem is null. When another chart is
		/// selected, the view model whose map value matches the selected chart id is brought
		/// forward. The selection is then reset to this window's own chart; that reassignment
		/// re-enters this method, which stops because the ids now match.
		/// </summary>
		private void FocusChart()
		{
			if (IsStopListener || OwnChartItem == null)
			{
				return;
			}
			if (SelectedChart != null && !SelectedChart.ChartId.Compare(OwnChartItem.ChartId))
			{
				if (OptiMobileContext.Current.ChartViewModels.FirstOrDefault((KeyValuePair<object, object> c) => c.Value.Compare(SelectedChart.ChartId)).Key is ChartViewModel chartViewModel)
				{
					chartViewModel.ActivateWindow();
				}
				SelectedChart = OwnChartItem;
			}
		}

		/// <summary>
		/// True only for a TableRow whose table has a LOCATION_ID column holding the text "6". A
		/// null sender gives false, and a sender of another type fails the cast.
		/// </summary>
		private bool IsHeartAssessment(object sender)
		{
			string heartLocationId = "6";
			if (sender != null && ((TableRow)sender).ToDataRow().Table.Columns.Contains("LOCATION_ID") && (sender as TableRow)?["LOCATION_ID"]?.ToString() == heartLocationId)
			{
				return true;
			}
			return false;
		}

		public bool IsChartUploading
		{
			get
			{
				return _isChartUploading;
			}
			set
			{
				_isChartUploading = value;
				RaisePropertyChanged("IsChartUploading");
			}
		}

		public bool IsCADEnabled
		{
			get
			{
				return _isCadEnabled;
			}
			set
			{
				_isCadEnabled = value;
				RaisePropertyChanged("IsCADEnabled");
			}
		}

		public bool UpdateAvailable
		{
			get
			{
				return _updateAvailable;
			}
			set
			{
				_updateAvailable = value;
				RaisePropertyChanged("UpdateAvailable");
			}
		}

		internal void ShowHide(bool isShow)
		{
			// When IsInvokeRequired is true, the work is marshalled with a blocking Invoke at
			// Render priority. Both paths either show the window, or hide it and stop the EKG
			// monitor if it is listening for this chart's PRID.
			if (IsInvokeRequired)
			{
				(View as Window)?.Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate
				{
					if (isShow)
					{
						View.Show();
						return;
					}
					View.Hide();
					if (OptiMobileContext.Current.IsEKGMonitorReadyToUse)
					{
						decimal? currentPrid = EKGMonitorImport.Current?.CurrentPrid;
						decimal chartPrid = ChartDetails.PRID;
						if (currentPrid.GetValueOrDefault() == chartPrid && currentPrid.HasValue)
						{
							EKGMonitorImport.Current.StopListeningForImport();
						}
					}
				});
				return;
			}
			if (isShow)
			{
				View.Show();
				return;
			}
			View.Hide();
			// The lifted comparison is false when CurrentPrid is null, which matches the explicit
			// HasValue check in the dispatched branch.
			if (OptiMobileContext.Current.IsEKGMonitorReadyToUse && EKGMonitorImport.Current.CurrentPrid == ChartDetails.PRID)
			{
				EKGMonitorImport.Current.StopListeningForImport();
			}
		}

		/// <summary>
		/// Adds the data-highlight properties through the validation controller and reads each
		/// DATAHIGHLIGHT property once. It then sets IsHighlight from whether any validation failed
		/// and registers one computed bool property per ExtraProperty. The registered getters close
		/// over tables and pageList, so each later read re-evaluates the criteria against those
		/// same dictionaries.
		/// </summary>
		public void AddExtraPropertyForValidation(Dictionary<string, TableRow> tables, Collection<Page> pageList)
		{
			OptiMobileContext.Current.ValidationController.AddDataHighlightPropertiesInModel(Properties, tables, PageGroups);
			foreach (IPropertyDefinition item in from x in Properties.Properties
				where x.Name.Contains("DATAHIGHLIGHT")
				select x)
			{
				// The value read here is not stored; the call only evaluates each property's
				// getter.
				Properties.GetValue<int>(item.Name);
			}
			IsHighlight = OptiMobileContext.Current.ValidationController.FailedValidations.Any();
			// Criteria fold left to right: the first evaluated criterion seeds the result, and
			// each criterion then joins the running result with its own CriteriaTypeWithOther,
			// where AND means and and any other value means or. Example: A true with AND, B false
			// with OR, C false with AND gives true, then true || false = true, then true && false
			// = false.
			Func<ExtraProperty, IEnumerable<CriteriaColumn>, bool> isVisible = delegate(ExtraProperty p, IEnumerable<CriteriaColumn> cr)
			{
				bool finalResult = false;
				int i = 0;
				cr.ForEach(delegate(CriteriaColumn c)
				{
					c.Output = false;
					// A criterion whose table is not loaded sets the running result to false and
					// does not advance the counter. If it comes first, the next evaluated
					// criterion still seeds the result; if it comes later, it resets the result to
					// false before the remaining criteria are combined.
					if (!tables.ContainsKey(c.TableName))
					{
						finalResult = false;
					}
					else
					{
						c.Output = GetExtraProprtyValidationOutput(c, tables);
						// AGE with YEAR replaces the column comparison: the patient age is
						// converted to years, and only > and < are honoured. An age of zero years
						// or less, or any other operator, gives false. CriteriaValue is truncated
						// to int. Example: AGE 30 with AGE_TYPE "m" gives 2.5 years, so "> 2" is
						// true and "< 2" is false.
						if (!string.IsNullOrEmpty(c.SpecialCondition) && c.SpecialCondition.Equals("AGE", StringComparison.InvariantCultureIgnoreCase) && c.SpecialParameter.Equals("YEAR", StringComparison.InvariantCultureIgnoreCase))
						{
							c.Output = false;
							decimal ageInYears;
							if ((ageInYears = GetAgeInYear(tables)) > 0m)
							{
								if (c.ComparisonOperator.Equals(">"))
								{
									c.Output = ageInYears > (int)c.CriteriaValue.GetDecimal();
								}
								else if (c.ComparisonOperator.Equals("<"))
								{
									c.Output = ageInYears < (int)c.CriteriaValue.GetDecimal();
								}
							}
						}
						else if (!string.IsNullOrEmpty(c.SpecialCondition) && c.SpecialCondition.Equals("AGE", StringComparison.InvariantCultureIgnoreCase) && c.SpecialParameter.Equals("HOURS", StringComparison.InvariantCultureIgnoreCase))
						{
							// AGE with HOURS passes only when the operator is >= and AGE_TYPE is
							// "h", and it compares the raw hour count. An AGE of 36 in hours
							// against 24 is true; the same number stored in days is false.
							c.Output = false;
							decimal ageInYears = GetAgeInYear(tables);
							if (ageInYears >= 0m && c.ComparisonOperator.Equals(">=") && tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString() == "h")
							{
								c.Output = tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE].SafeConvert<decimal>() >= (int)c.CriteriaValue.GetDecimal();
							}
						}
						if (i == 0)
						{
							finalResult = c.Output;
						}
						i++;
						if (c.CriteriaTypeWithOther.Equals("AND", StringComparison.InvariantCultureIgnoreCase))
						{
							finalResult = finalResult && c.Output;
						}
						else
						{
							finalResult = finalResult || c.Output;
						}
					}
				});
				// A true result is narrowed when the property names a target column. It stays true
				// only if that column is empty and every criterion's RelatedPageId matches some
				// page in pageList, so a filled target column turns the property false.
				if (!string.IsNullOrEmpty(p.PropertyTableName) && !string.IsNullOrEmpty(p.PropertyColumnName) && tables.ContainsKey(p.PropertyTableName) && finalResult)
				{
					finalResult = string.IsNullOrEmpty(tables[p.PropertyTableName][p.PropertyColumnName].ToSafeString()) && p.CriteriaColumns.All((CriteriaColumn c) => pageList.Where((Page pg) => pg.PageId.Equals(c.RelatedPageId)).Count() > 0);
				}
				return finalResult;
			};
			// Registration happens under a lock on Properties. A name already present, compared
			// case-insensitively, is skipped; a new name is stored upper-cased, with a getter that
			// re-runs isVisible and a setter that ignores writes.
			ExtraProperties.ForEach(delegate(ExtraProperty c)
			{
				lock (Properties)
				{
					if (!string.IsNullOrEmpty(c.Name) && Properties.Properties.Where((IPropertyDefinition p) => p.Name.Equals(c.Name, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
					{
						Properties.Property(c.Name.ToUpper(), () => isVisible(c, c.CriteriaColumns), delegate
						{
						});
					}
				}
			});
		}

		/// <summary>
		/// Converts PT_MAIN's AGE to years by AGE_TYPE: "h" divides by 8760 (365 × 24), "d" by 365,
		/// "m" by 12, and "y" keeps the value. Example: 48 hours gives about 0.0055 and 18 months
		/// gives 1.5. A missing PT_MAIN or any other AGE_TYPE returns 0.
		/// </summary>
		private decimal GetAgeInYear(Dictionary<string, TableRow> tables)
		{
			decimal result = default(decimal);
			if (tables.ContainsKey(TableStringDeclarations.PT_MAIN))
			{
				decimal age = tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE].SafeConvert<decimal>();
				string ageType = tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString();
				if (ageType == "h")
				{
					result = age / 8760m;
				}
				else if (ageType == "d")
				{
					result = age / 365m;
				}
				else if (ageType == "m")
				{
					result = age / 12m;
				}
				else if (ageType == "y")
				{
					result = age * 1m;
				}
			}
			return result;
		}

		/// <summary>
		/// Compares the row value with CriteriaValue: &gt;, &lt;, &gt;= and &lt;= as decimals, and
		/// = and != as trimmed, case-insensitive text, so " yes " equals "YES". An unknown operator
		/// leaves Output as it was, which the caller has already set to false. The result is also
		/// written to c.Output.
		/// </summary>
		private static bool GetExtraProprtyValidationOutput(CriteriaColumn c, Dictionary<string, TableRow> tables)
		{
			if (c.ComparisonOperator.Equals(">"))
			{
				c.Output = tables[c.TableName][c.ColumnName].GetDecimal() > c.CriteriaValue.GetDecimal();
			}
			else if (c.ComparisonOperator.Equals("<"))
			{
				c.Output = tables[c.TableName][c.ColumnName].GetDecimal() < c.CriteriaValue.GetDecimal();
			}
			else if (c.ComparisonOperator.Equals(">="))
			{
				c.Output = tables[c.TableName][c.ColumnName].GetDecimal() >= c.CriteriaValue.GetDecimal();
			}
			else if (c.ComparisonOperator.Equals("<="))
			{
				c.Output = tables[c.TableName][c.ColumnName].GetDecimal() <= c.CriteriaValue.GetDecimal();
			}
			else if (c.ComparisonOperator.Equals("="))
			{
				c.Output = tables[c.TableName][c.ColumnName].ToSafeString().Trim().Equals(c.CriteriaValue.ToSafeString()
					.Trim(), StringComparison.InvariantCultureIgnoreCase);
			}
			else if (c.ComparisonOperator.Equals("!="))
			{
				c.Output = !tables[c.TableName][c.ColumnName].ToSafeString().Trim().Equals(c.CriteriaValue.ToSafeString()
					.Trim(), StringComparison.InvariantCultureIgnoreCase);
			}
			return c.Output;
		}

		private static bool GetCriteriaResult(DataValidationCriteria criteria, Dictionary<string, TableRow> tables, IChartService chartService, ChartDetails chartdetails)
		{
			return ChartControllerHelper.GetCriteriaResult(criteria, tables, chartService, chartdetails);
		}

		/// <summary>
		/// For every page that is visible, visible by configuration and dynamic, the visibility
		/// paths of all dynamic controls are re-evaluated, so with three such pages the full
		/// control list is walked three times.
		/// </summary>
		internal void UpdateHighlightProperties(string strPagedisplayname, string currentPageGroup, Dictionary<string, TableRow> tables)
		{
			foreach (Page item in from pg in PageGroups
				from p in pg.Pages
				select p)
			{
				if (item.IsVisible && item.IsVisibleByConfiguration && item.IsDynamic)
				{
					GetVisibilityForControls();
				}
			}
		}

		/// <summary>
		/// Each control contributes up to three paths; GetVisibleValue ignores any path it cannot
		/// resolve.
		/// </summary>
		private void GetVisibilityForControls()
		{
			foreach (DynamicControlData allDynamicControl in OptiMobileContext.Current.AllDynamicControls)
			{
				GetVisibleValue(allDynamicControl.VisibleCollapsedPath);
				GetVisibleValue(allDynamicControl.VisibleCollapsedPropertyPath);
				GetVisibleValue(allDynamicControl.SectionVisibilityPath);
			}
		}

		/// <summary>
		/// A path resolves only when it splits into exactly two dot-separated parts and the second
		/// part names a defined property, compared case-insensitively. "Properties.SHOW_X" reads
		/// SHOW_X, while "SHOW_X" or "A.B.C" is ignored. The value read is not kept.
		/// </summary>
		private void GetVisibleValue(string path)
		{
			if (!string.IsNullOrEmpty(path) && path.Split(new char[1] { '.' }).Count() == 2 && Properties.Properties.Any((IPropertyDefinition p) => p.Name.Equals(path.Split(new char[1] { '.' })[1], StringComparison.InvariantCultureIgnoreCase)))
			{
				Properties.GetValue<bool>(path.Split(new char[1] { '.' })[1]);
			}
		}

		internal void SetDefaultValuesInThread(Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<DynamicTableDefinition>> tableDictionary)
		{
			// Change notifications on every loaded row are switched off while defaults are written
			// and switched back on after the loop, so the writes do not each raise change events.
			tables.ForEach(delegate(KeyValuePair<string, TableRow> t)
			{
				t.Value.IsStopRaiseChange = true;
			});
			foreach (DefaultValueColumn defaultValueColumn in DefaultValueColumns)
			{
				// A default applies when its table is loaded and its column is still empty; for
				// anything other than a full chart every default of a loaded table applies even over
				// existing values.
				if (!string.IsNullOrEmpty(defaultValueColumn.TableName) && !string.IsNullOrEmpty(defaultValueColumn.ColumnName) && tables.ContainsKey(defaultValueColumn.TableName) && (string.IsNullOrEmpty(tables[defaultValueColumn.TableName][defaultValueColumn.ColumnName].ToSafeString()) || !IsFullChart))
				{
					if (!defaultValueColumn.IsDependTableColumn)
					{
						string currentValue = tables[defaultValueColumn.TableName][defaultValueColumn.ColumnName].ToSafeString();
						object defaultValue = defaultValueColumn.DefaultValue;
						// Append and Prepend join with ";" when the current value already holds a
						// semicolon-separated list, and with a space otherwise. Example: current
						// "A;B" with default "C" and Append gives "A;B;C"; current "X" with
						// default "Y" and Prepend gives "Y X". An empty current value still gets
						// the separator, so Append of "Y" gives " Y".
						char separator = ' ';
						if (currentValue.Contains(';'))
						{
							separator = ';';
						}
						// DefaultValueStyle is compared with the upper-cased constants, so it must
						// itself be upper case to match; any other style writes the configured
						// default as it is.
						if (defaultValueColumn.DefaultValueStyle == StringDeclarations.Append.ToUpper())
						{
							// The joined text goes into a local, so DefaultValue keeps the
							// configured default for a later run.
							defaultValue = $"{currentValue}{separator}{defaultValueColumn.DefaultValue}";
						}
						if (defaultValueColumn.DefaultValueStyle == StringDeclarations.Prepend.ToUpper())
						{
							defaultValue = $"{defaultValueColumn.DefaultValue}{separator}{currentValue}";
						}
						// For SPEC_EQUIP every semicolon in the final value becomes a comma, so
						// "A;B" is stored as "A,B".
						if (defaultValueColumn.ColumnName == "SPEC_EQUIP")
						{
							defaultValue = defaultValue.ToSafeString().Replace(";", ",");
						}
						tables[defaultValueColumn.TableName][defaultValueColumn.ColumnName] = defaultValue;
						tables[defaultValueColumn.TableName].HasDefaultValue = true;
					}
					else if (tables.ContainsKey(defaultValueColumn.DependTableName))
					{
						// Dependent defaults copy the depend table's column value. They clear the
						// target to null instead when that value equals
						// DependBlankConditionalValue, ignoring case. Nothing happens if the
						// depend table is not loaded.
						if (tables[defaultValueColumn.DependTableName][defaultValueColumn.DependColumnName].ToSafeString().Equals(defaultValueColumn.DependBlankConditionalValue, StringComparison.InvariantCultureIgnoreCase))
						{
							tables[defaultValueColumn.TableName][defaultValueColumn.ColumnName] = null;
						}
						else
						{
							tables[defaultValueColumn.TableName][defaultValueColumn.ColumnName] = tables[defaultValueColumn.DependTableName][defaultValueColumn.DependColumnName];
						}
					}
				}
			}
			tables.ForEach(delegate(KeyValuePair<string, TableRow> t)
			{
				t.Value.IsStopRaiseChange = false;
			});
		}

		/// <summary>
		/// Builds display text for a multi-select value. The ValueProperty string is split on ";",
		/// and each part is trimmed and mapped to the Display of the matching lookup entry.
		/// Unmatched parts are dropped, and the rest are joined with ";". Example: "1; 3;" with
		/// lookup 1 mapped to "Red" and no entry for 3 gives "Red". The lookup named by
		/// table.Lookup must exist in lookups.
		/// </summary>
		internal static void FillSelectedText(DynamicTableDefinition table, Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups)
		{
			string displayText = string.Empty;
			if (tables.ContainsKey(table.AliasName))
			{
				displayText = (from d in (from v in tables[table.AliasName][table.ValueProperty].ToSafeString().Split(new string[1] { ";" }, StringSplitOptions.RemoveEmptyEntries)
						select v.Trim()).Select(delegate(string v)
					{
						if (lookups[table.Lookup].Cast<LookupValue>().FirstOrDefault((LookupValue l) => l.Value.Compare(v)) is LookupValue lookupValue)
						{
							return lookupValue.Display;
						}
						return string.Empty;
					})
					where !string.IsNullOrEmpty(d)
					select d).Join(";");
			}
			tables[table.AliasName][table.TextProperty] = displayText;
		}

		internal void FillSelectedTextForMultiSelected(Dictionary<string, ObservableCollection<DynamicTableDefinition>> tableDictionary, Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups, Dictionary<string, DataTable> multiSelectedValues)
		{
			// Runs in parallel over all definitions; each key is loaded once, only while it is
			// missing from multiSelectedValues. The lock keeps the shared dictionary's check and
			// add to one thread at a time.
			tableDictionary.Values.SelectMany((ObservableCollection<DynamicTableDefinition> v) => v).AsParallel().ForEach(delegate(DynamicTableDefinition table)
			{
				// The row key is the alias when one is set, otherwise the table name.
				string key = ((!string.IsNullOrEmpty(table.AliasName)) ? table.AliasName : table.TableName);
				lock (multiSelectedValues)
				if (tables.ContainsKey(key) && table.HasMultipleRowsForCriteria && !multiSelectedValues.ContainsKey(key))
				{
					// GetDataTable writes the ValueProperty string that FillSelectedText then
					// reads, so the two calls must stay in this order.
					multiSelectedValues.Add(key, GetDataTable(table, tables));
					FillSelectedText(table, tables, lookups);
				}
			});
		}

		/// <summary>
		/// Brings the stored rows in line with the new ";"-separated selection, using the alias row
		/// as a scratch buffer. Rows whose Field is no longer selected are deleted, values not yet
		/// stored are inserted, and values present in both are left alone. Example: stored A and B
		/// with new "B;C" deletes A and inserts C. Returns the table re-read with the same
		/// criteria.
		/// </summary>
		internal DataTable SaveDataTable(DynamicTableDefinition table, string selectedValues, DataTable oldSelectedValues, string identityColumn, Dictionary<string, TableRow> tables, string columnToBeUpdatedWithIdentity = null)
		{
			string[] newValues = selectedValues.Split(new string[1] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			Dictionary<string, object> criteria = GetCriteria(table);
			oldSelectedValues.Rows.Cast<DataRow>().ForEach(delegate(DataRow r)
			{
				// For a delete, the identity, the criteria columns and the field are loaded into
				// the scratch row so that DeleteRow can address the stored record.
				if (!newValues.Any((string n) => n == r[table.Field].ToSafeString()) && r[identityColumn] != null)
				{
					tables[table.AliasName][identityColumn] = r[identityColumn];
					criteria.ForEach(delegate(KeyValuePair<string, object> col)
					{
						tables[table.AliasName][col.Key] = col.Value;
					});
					tables[table.AliasName][table.Field] = r[table.Field];
					_chartService.DeleteRow(tables[table.AliasName], table.TableName);
				}
			});
			newValues.ForEach(delegate(string v)
			{
				if (!oldSelectedValues.Rows.Cast<DataRow>().Any((DataRow r) => r[table.Field].ToSafeString() == v))
				{
					// A new row starts with a null identity, and PR_EXAM rows get ASSESS_DT set to
					// the current time when it is empty. When columnToBeUpdatedWithIdentity is
					// given, the row goes through SaveTableRow with both column names instead of
					// InsertRow.
					tables[table.AliasName][identityColumn] = null;
					criteria.ForEach(delegate(KeyValuePair<string, object> col)
					{
						tables[table.AliasName][col.Key] = col.Value;
					});
					tables[table.AliasName][table.Field] = v;
					if (table.AliasName.Equals(TableStringDeclarations.PR_EXAM, StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrEmpty(tables[table.AliasName][ColumnStringDeclarations.ASSESS_DT].ToSafeString()))
					{
						tables[table.AliasName][ColumnStringDeclarations.ASSESS_DT] = DateTime.Now;
					}
					if (string.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
					{
						_chartService.InsertRow(tables[table.AliasName], table.TableName);
					}
					else
					{
						_chartService.SaveTableRow(tables[table.AliasName], table.TableName, identityColumn, columnToBeUpdatedWithIdentity);
					}
				}
			});
			return _chartService.GetDataTable(table.TableName, criteria);
		}

		/// <summary>
		/// Loads the stored rows for the table's criteria and writes their Field values into
		/// ValueProperty as a ";"-terminated list, so rows A and B give "A;B;". The
		/// RemoveEmptyEntries splits elsewhere drop the trailing separator again. Returns null when
		/// the alias row is not loaded.
		/// </summary>
		internal DataTable GetDataTable(DynamicTableDefinition table, Dictionary<string, TableRow> tables)
		{
			DataTable result = null;
			if (tables.ContainsKey(table.AliasName) && result == null)
			{
				result = _chartService.GetDataTable(table.TableName, GetCriteria(table));
				string selectedValues = string.Empty;
				result.Rows.Cast<DataRow>().ForEach(delegate(DataRow r)
				{
					selectedValues = selectedValues + r[table.Field].ToSafeString() + ";";
				});
				tables[table.AliasName][table.ValueProperty] = selectedValues;
			}
			return result;
		}

		/// <summary>
		/// The criteria come from the context helper, keyed by the table definition and this
		/// chart's PRID as a string.
		/// </summary>
		private Dictionary<string, object> GetCriteria(DynamicTableDefinition table)
		{
			return OptiMobileContext.GetCriteriaForDynamicRows(table, ChartDetails.PRID.ToString());
		}

		/// <summary>
		/// Works in two passes. SetPageVisibilityPageLabel first sets each page's
		/// IsVisibleByConfiguration and IsEnabled; then each group's IsVisible is decided and
		/// copied onto all of its pages. The property-based visibility test returns true when the
		/// named property is not defined.
		/// </summary>
		internal void SetPageVisibility(ChartViewModel viewModel, Dictionary<string, TableRow> tables)
		{
			Func<string, bool> isVisible = delegate(string property)
			{
				if (viewModel.Properties.Properties.Where((IPropertyDefinition p) => p.Name.Equals(property, StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
				{
					return viewModel.Properties.GetValue<bool>(property);
				}
				return true;
			};
			SetPageVisibilityPageLabel(isVisible, viewModel, tables);
			viewModel.PageGroups.ForEach(delegate(PageGroup g)
			{
				// A group whose pages are all hidden by configuration is hidden; an empty group is
				// hidden too, since a count of 0 equals a page count of 0.
				if (g.Pages.Where((Page p) => !p.IsVisibleByConfiguration).Count() == g.Pages.Count)
				{
					g.IsVisible = false;
				}
				else if (g.PageGroupId.Equals("7") || g.PageGroupId.Equals("8"))
				{
					// Groups 7 and 8 follow DP_PG6: 0 hides, 1 shows, and 2 defers to the
					// service's PR_PG6, where 0 hides and 1 shows. Any other value at either level
					// leaves IsVisible as it was.
					if (tables[TableStringDeclarations.TB_DATAPOINTS]["DP_PG6"].SafeConvert<int>() == 0)
					{
						g.IsVisible = false;
					}
					else if (tables[TableStringDeclarations.TB_DATAPOINTS]["DP_PG6"].SafeConvert<int>() == 1)
					{
						g.IsVisible = true;
					}
					else if (tables[TableStringDeclarations.TB_DATAPOINTS]["DP_PG6"].SafeConvert<int>() == 2)
					{
						if (tables[TableStringDeclarations.SERVICES]["PR_PG6"].SafeConvert<int>() == 0)
						{
							g.IsVisible = false;
						}
						else if (tables[TableStringDeclarations.SERVICES]["PR_PG6"].SafeConvert<int>() == 1)
						{
							g.IsVisible = true;
						}
					}
				}
				else if (g.PageGroupId.Equals("9"))
				{
					// Same rule as groups 7 and 8, using DP_PG7 and the service's PR_PG7.
					if (tables[TableStringDeclarations.TB_DATAPOINTS]["DP_PG7"].SafeConvert<int>() == 0)
					{
						g.IsVisible = false;
					}
					else if (tables[TableStringDeclarations.TB_DATAPOINTS]["DP_PG7"].SafeConvert<int>() == 1)
					{
						g.IsVisible = true;
					}
					else if (tables[TableStringDeclarations.TB_DATAPOINTS]["DP_PG7"].SafeConvert<int>() == 2)
					{
						if (tables[TableStringDeclarations.SERVICES]["PR_PG7"].SafeConvert<int>() == 0)
						{
							g.IsVisible = false;
						}
						else if (tables[TableStringDeclarations.SERVICES]["PR_PG7"].SafeConvert<int>() == 1)
						{
							g.IsVisible = true;
						}
					}
				}
				else if (g.PageGroupId.Equals("12"))
				{
					// Group 12 is hidden when the service row has no narrative column. When the
					// column exists, 0 hides, 1 shows, and null or any other value leaves
					// IsVisible unchanged.
					if (tables[TableStringDeclarations.SERVICES].PropertyNames.Contains(ColumnStringDeclarations.PR_PG_NARRATIVE))
					{
						object narrativeFlag = tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PG_NARRATIVE];
						if (narrativeFlag != null && narrativeFlag.SafeConvert<int>() == 0)
						{
							g.IsVisible = false;
						}
						else
						{
							if (narrativeFlag != null && narrativeFlag.SafeConvert<int>() == 1)
							{
								g.IsVisible = true;
							}
						}
					}
					else
					{
						g.IsVisible = false;
					}
				}
				else if (g.PageGroupId.Equals("14"))
				{
					// Group 14 is hidden only when the service reports fire reports as disabled
					// for the current service. With no chart service the null comparison is false
					// and the group shows.
					int serviceId = OptiMobileContext.Current.CurrentService.ServiceID;
					if (_chartService?.IsFireReportsEnabled(serviceId) == false)
					{
						g.IsVisible = false;
					}
					else
					{
						g.IsVisible = true;
					}
				}
				else
				{
					g.IsVisible = true;
				}
				// Pages inherit the group's final flag, overriding any page-level IsVisible.
				g.Pages.ForEach(delegate(Page page)
				{
					page.IsVisible = g.IsVisible;
				});
			});
			// The button text follows PR_MAIN's PTID: 0 offers "Add Patient", and any other value
			// offers "Remove Patient".
			if (tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID].SafeConvert<int>() == 0)
			{
				viewModel.NoPatientContent = "Add Patient";
			}
			else
			{
				viewModel.NoPatientContent = "Remove Patient";
			}
		}

		/// <summary>
		/// Reads PR_NFIRS for the given view model's PRID and passes it, with the property names,
		/// to OnPrMainUpdate; with no handler assigned, the empty delegate does nothing.
		/// </summary>
		public void RefreshNfirs(List<string> properties, ChartViewModel viewModel)
		{
			TableRow tableRow = _chartService.GetTableRow(TableStringDeclarations.PR_NFIRS, new Dictionary<string, object> { 
			{
				ColumnStringDeclarations.PRID,
				viewModel.ChartDetails.PRID
			} });
			OnPrMainUpdate(properties, tableRow);
		}

		/// <summary>
		/// Every page is first reset to visible by configuration, and then the first matching
		/// PageId branch decides its flags, so branch order matters. Page 3.3 is hidden when its
		/// category row has SHOW_CARDIAC 0; otherwise it falls through to the later 3.3 branch,
		/// which enables it from DP_CARDIACARREST. Pages that match no branch take their visibility
		/// from the property named in VisibleCollapsedPropertyPath.
		/// </summary>
		private void SetPageVisibilityPageLabel(Func<string, bool> isVisible, ChartViewModel viewModel, Dictionary<string, TableRow> tables)
		{
			viewModel.PageGroups.SelectMany((PageGroup pg) => pg.Pages).ForEach(delegate(Page p)
			{
				p.IsVisibleByConfiguration = true;
				// The category row is the PRCategory row whose ID matches PR_MAIN's CATEGORY,
				// looked up again for each page. With no match it is null, and the three category
				// checks below hide nothing.
				DataRow dataRow = OptiMobileContext.Current.PRCategory.Rows.Cast<DataRow>().FirstOrDefault((DataRow r) => r[ColumnStringDeclarations.ID].ToSafeString() == tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CATEGORY].ToSafeString());
				if (p.PageId.Equals("3.3") && dataRow != null && dataRow["SHOW_CARDIAC"].GetDecimal() == 0m)
				{
					p.IsVisibleByConfiguration = false;
				}
				else if (p.PageId.Equals("3.4") && dataRow != null && dataRow["SHOW_MVI"].GetDecimal() == 0m)
				{
					p.IsVisibleByConfiguration = false;
				}
				else if (p.PageId.Equals("3.5") && dataRow != null && dataRow["SHOW_INJDETAILS"].GetDecimal() == 0m)
				{
					p.IsVisibleByConfiguration = false;
				}
				else if (p.PageId.Equals("5.2") && ((tables[TableStringDeclarations.TB_DATAPOINTS]["DP_HIDE_FIELDS_BY_STAFF"].ToSafeString().Trim().Equals("1") && !tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].ToSafeString().Trim()
					.Equals("3") && !tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].ToSafeString().Trim()
					.Equals("4")) || tables[TableStringDeclarations.TB_DATAPOINTS]["DP_VENT"].ToSafeString().Trim()
					.Equals("0")))
				{
					// Reached for page 5.2 when hiding by staff is on ("1") and UNIT_STAFF is
					// neither 3 nor 4, or when DP_VENT is "0".
					p.IsVisibleByConfiguration = false;
				}
				else if (p.PageId.Equals("5.4") && tables[TableStringDeclarations.TB_DATAPOINTS]["DP_HIDE_FIELDS_BY_STAFF"].ToSafeString().Trim()
					.Equals("1"))
				{
					// Page 5.4 hides under the same staff rule; with hiding by staff off, it keeps
					// the reset value and stays visible.
					if (!tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].ToSafeString().Trim()
						.Equals("3") && !tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].ToSafeString().Trim()
						.Equals("4"))
					{
						p.IsVisibleByConfiguration = false;
					}
				}
				else if (p.PageId.Equals("6.2"))
				{
					// Page 6.2 uses the same staff rule but sets both outcomes explicitly and
					// compares numbers rather than trimmed text.
					if (tables[TableStringDeclarations.TB_DATAPOINTS]["DP_HIDE_FIELDS_BY_STAFF"].SafeConvert<int>() == 1 && tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].SafeConvert<int>() != 3 && tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].SafeConvert<int>() != 4)
					{
						p.IsVisibleByConfiguration = false;
					}
					else
					{
						p.IsVisibleByConfiguration = true;
					}
				}
				else if (p.PageId.Equals("6.3"))
				{
					if (ChartDetails != null)
					{
						// Page 6.3 shows only for SEX "F" in any case with DP_PREGNANT 1; with
						// ChartDetails null the flag keeps its reset value.
						if (tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SEX].ToSafeString().Equals("F", StringComparison.InvariantCultureIgnoreCase) && tables[TableStringDeclarations.TB_DATAPOINTS]["DP_PREGNANT"].SafeConvert<decimal>() == 1m)
						{
							p.IsVisibleByConfiguration = true;
						}
						else
						{
							p.IsVisibleByConfiguration = false;
						}
					}
				}
				else if (p.PageId.Equals("6.5"))
				{
					if (ChartDetails != null)
					{
						// Page 6.5 follows DP_GENERAL_EXTREMITIES: 0 hides and anything else
						// shows, though the final no-patient check can still hide it.
						if (tables[TableStringDeclarations.TB_DATAPOINTS]["DP_GENERAL_EXTREMITIES"].GetDecimal() == 0m)
						{
							p.IsVisibleByConfiguration = false;
						}
						else
						{
							p.IsVisibleByConfiguration = true;
						}
					}
				}
				else if (p.PageId.Equals("2.4"))
				{
					// Page 2.4 is enabled only with a patient (PTID above 0) and is visible only
					// when the service's PR_BILLING is 1.
					p.IsEnabled = tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal() > 0m;
					if (tables[TableStringDeclarations.SERVICES]["PR_BILLING"].SafeConvert<decimal>() == 1m)
					{
						p.IsVisibleByConfiguration = true;
					}
					else
					{
						p.IsVisibleByConfiguration = false;
					}
				}
				else if (p.PageId.Equals("4.3"))
				{
					// Page 4.3 shows when at least one field listed in _puplisSensoryHidefields is
					// 1.
					if (_puplisSensoryHidefields.Where((string s) => tables[TableStringDeclarations.TB_DATAPOINTS][s].GetDecimal() == 1m).Count() > 0)
					{
						p.IsVisibleByConfiguration = true;
					}
					else
					{
						p.IsVisibleByConfiguration = false;
					}
				}
				else if (p.PageId.Equals("5.5"))
				{
					// Page 5.5 shows when DP_ARTLINE or DP_SWAN is 1.
					if (tables[TableStringDeclarations.TB_DATAPOINTS]["DP_ARTLINE"].GetDecimal() == 1m || tables[TableStringDeclarations.TB_DATAPOINTS]["DP_SWAN"].GetDecimal() == 1m)
					{
						p.IsVisibleByConfiguration = true;
					}
					else
					{
						p.IsVisibleByConfiguration = false;
					}
				}
				else if (p.PageId.Equals("2.2") || p.PageId.Equals("2.3") || p.PageId.Equals("2.4") || p.PageId.Equals("1.6") || p.PageId.Equal("2.5", StringComparison.InvariantCultureIgnoreCase))
				{
					// These pages are enabled only when PT_MAIN's PTID is above 0; their
					// visibility keeps the reset value.
					p.IsEnabled = tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal() > 0m;
				}
				else if (p.PageId.Equals("3.13"))
				{
					if (ChartDetails != null)
					{
						// Page 3.13 is enabled from a fresh PR_MVI read for this chart's PRID,
						// only when IS_ACN is 1.
						TableRow tableRow = _chartService.GetTableRow(TableStringDeclarations.PR_MVI, new Dictionary<string, object> { 
						{
							ColumnStringDeclarations.PRID,
							ChartDetails.PRID
						} });
						p.IsEnabled = tableRow["IS_ACN"].SafeConvert<decimal>() == 1m;
					}
				}
				else if (p.PageId.Equals("3.3"))
				{
					p.IsEnabled = tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CARDIACARREST].SafeConvert<int>() > 0;
				}
				else if (p.PageGroupId.Equals("14"))
				{
					// Pages in group 14 are enabled unless fire reports are disabled for the
					// chart's own SERVICE_ID from PR_MAIN, which can differ from the current
					// service used for the group decision.
					int serviceId = tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SERVICE_ID].SafeConvert<int>();
					if (_chartService?.IsFireReportsEnabled(serviceId) == false)
					{
						p.IsEnabled = false;
					}
					else
					{
						p.IsEnabled = true;
					}
				}
				else if (p.PageId.Equals("5.6") || p.PageId.Equals("5.7"))
				{
					// Pages 5.6 and 5.7 need DP_IABP 1 plus either hiding by staff off or
					// UNIT_STAFF 4; unlike the other staff rules, UNIT_STAFF 3 does not count
					// here.
					if (tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_IABP].SafeConvert<int>() == 1 && tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_HIDE_FIELDS_BY_STAFF].SafeConvert<int>() == 0)
					{
						p.IsVisibleByConfiguration = true;
					}
					else if (tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_IABP].SafeConvert<int>() == 1 && tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_STAFF].SafeConvert<int>() == 4)
					{
						p.IsVisibleByConfiguration = true;
					}
					else
					{
						p.IsVisibleByConfiguration = false;
					}
				}
				else
				{
					// The path is upper-cased and its "PROPERTIES." prefix removed, so
					// "Properties.ShowVent" tests SHOWVENT. An empty path leaves the page visible.
					string visibilityProperty = p.VisibleCollapsedPropertyPath.ToUpper().Replace("PROPERTIES.", "");
					if (!string.IsNullOrEmpty(visibilityProperty))
					{
						p.IsVisibleByConfiguration = isVisible(visibilityProperty);
					}
				}
				// Without a patient (PTID 0), pages 4.2, 6.1, 6.4 and 6.5 are hidden whatever the
				// branches above decided.
				if (tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal() == 0m && (p.PageId.Equals("4.2") || p.PageId.Equals("6.1") || p.PageId.Equals("6.4") || p.PageId.Equals("6.5")))
				{
					p.IsVisibleByConfiguration = false;
				}
			});
		}

		/// <summary>
		/// Clears CV_TEMP when it is outside 0 to 50 for Celsius or outside 32 to 131 for
		/// Fahrenheit, with the bounds counted as valid; other or empty units are left alone.
		/// Example: 98.6 F is kept, while 140 F and 51 C are cleared. Notifications on the raw row
		/// are off meanwhile, but the clear itself goes through the view model's DynamicModel.
		/// </summary>
		internal static void SetValidTemperature(Dictionary<string, TableRow> tables, ChartViewModel viewModel)
		{
			tables[TableStringDeclarations.PR_NABC].IsStopRaiseChange = true;
			decimal @decimal = tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.CV_TEMP].GetDecimal();
			if (tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.CV_TEMP_DEGREES].ToSafeString().Equals("C", StringComparison.InvariantCultureIgnoreCase))
			{
				if (@decimal < 0m || @decimal > 50m)
				{
					viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue<string>(ColumnStringDeclarations.CV_TEMP, null);
				}
			}
			else if (tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.CV_TEMP_DEGREES].ToSafeString().Equals("F", StringComparison.InvariantCultureIgnoreCase) && (@decimal < 32m || @decimal > 131m))
			{
				viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue<string>(ColumnStringDeclarations.CV_TEMP, null);
			}
			tables[TableStringDeclarations.PR_NABC].IsStopRaiseChange = false;
		}

		/// <summary>
		/// Shows the print preview for this chart's PRID. After an optional confirmation for a
		/// highlighted chart, the global IsChartUploading flag is raised and every other open chart
		/// window is hidden and marked as uploading. The chart service connection is closed around
		/// the modal preview and reopened afterwards, also on error. The finally block restores the
		/// cursor and clears the global flag on every exit, including the early return.
		/// </summary>
		internal void PrintChart(Communications communications, AuditController auditController, ChartViewModel viewModel, IChartService iChartService, PrintPreviewController printPreviewController, IMessageBoxService messageBoxService)
		{
			try
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				auditController.AddChartAuditLog("User clicked on Print button");
				// Declining the incomplete-chart prompt returns before any window or connection is
				// touched.
				if (viewModel.IsHighlight && viewModel.IsHighlight && messageBoxService.ShowYesNo(StringDeclarations.Information, "Chart #" + ChartDetails.ChartId + " is incomplete. \nDo you want to continue?", CustomDialogIcon.Information) != CustomDialogResult.Yes)
				{
					return;
				}
				OptiMobileContext.Current.IsChartUploading = true;
				OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(delegate(ChartViewModel m)
				{
					// Windows are compared by the value each view model is stored under in
					// ChartViewModels, read here as a PRID; the window for this chart stays
					// visible.
					if (OptiMobileContext.Current.ChartViewModels[m].GetDecimal() != ChartDetails.PRID)
					{
						m.ShowHide(isShow: false);
						m.IsChartUploading = true;
					}
				});
				Exception ex = null;
				iChartService.CloseConnection();
				// The patient's first and last names are read from the view model's PT_MAIN table
				// and joined with a space for the preview.
				string firstName = ((DynamicModelBase)Tables["PT_MAIN"])["FNAME"].ToSafeString();
				string lastName = ((DynamicModelBase)Tables["PT_MAIN"])["LNAME"].ToSafeString();
				printPreviewController.ShowDialog(iChartService, (int)ChartDetails.PRID, viewModel.View, ex, messageBoxService, null, firstName + " " + lastName, "");
				if (ex != null)
				{
					throw ex;
				}
				iChartService.OpenConnection();
			}
			catch (Exception ex)
			{
				// The connection is reopened here as well, so a failed preview does not leave the
				// chart service closed.
				iChartService.OpenConnection();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				messageBoxService.ShowOk(StringDeclarations.Information, ex.Message, CustomDialogIcon.Information);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				OptiMobileContext.Current.IsChartUploading = false;
			}
		}

		/// <summary>
		/// Sets exactly one of the three indicators: green with a network and
		/// communications.IsEmsConnectionAlive true, yellow with a network but no live connection,
		/// and red without a network. A null view model is ignored.
		/// </summary>
		internal static void MonitorConnectivityStatus(INetworkStatusService networkStatusService, Communications communications, ChartViewModel viewModel)
		{
			if (viewModel != null)
			{
				if (networkStatusService.IsNetConnectionAvailable)
				{
					if (communications.IsEmsConnectionAlive)
					{
						viewModel.IsShowGreen = true;
						viewModel.IsShowYellow = false;
						viewModel.IsShowRed = false;
					}
					else
					{
						viewModel.IsShowYellow = true;
						viewModel.IsShowGreen = false;
						viewModel.IsShowRed = false;
					}
				}
				else
				{
					viewModel.IsShowGreen = false;
					viewModel.IsShowYellow = false;
					viewModel.IsShowRed = true;
				}
			}
		}

		/// <summary>
		/// Plain auto-properties with no change notification; setting them does not refresh
		/// bindings.
		/// </summary>
		public LookupValue LastQuickSelection { get; set; }

		public bool IsCloseChartEnabled { get; set; }

		public bool IsFireReportsEnabled { get; set; }
	}
}
