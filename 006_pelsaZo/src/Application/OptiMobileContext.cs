namespace pelsaZo.Application
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Data;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Threading;
  using System.Windows;

  using pelsaZo.Application.Controllers;
  using pelsaZo.Application.Services;
  using pelsaZo.Application.ViewModels;
  using pelsaZo.Domain;
  using pelsaZo.Framework.Data.Metadata;
  using pelsaZo.Framework.Dynamic.Views;

  /// <summary>
  ///   Defines the OptiMobileContext type.
  /// </summary>
  public class OptiMobileContext
  {
    /// <summary>
    /// Set once, the first time Current is read. Building it also sets the culture of the reading
    /// thread.
    /// </summary>
    private static OptiMobileContext _instance;
    /// <summary>
    //Old Database To Delete Related Tables
    /// </summary>
    public string[] TablesToDeleteRelatedToPtid = { "PT_MAIN", "PT_ADDR", "PT_DELIVERY_COMP", "PT_DELIVERY_PRESENTATION", "PR_PT_EMPLOYER", "PT_IMMUNE", "PT_MATERNAL_DISEASE", "PT_MEDDETAILS", "PT_NAME", "PT_NEONATAL", "PT_NEO_APGAR", "PT_NEO_EYECARE", "PT_NEO_MEMBRANES", "PT_NEO_TOCOLYTICS", "PT_RELATIVES", "PT_SUBSCRIBE", "PR_PT_EMAIL", "PR_PTRACE", "PR_PT_PHONE" };
    /// <summary>
    /// This list and the next one together are the tables cleared when a patient is deleted. Tables
    /// such as PR_PT_EMAIL and PR_PT_EMPLOYER sit only in the second list.
    /// </summary>
    public string[] PatientTablesToDeleteOnPatientDeletion = { "PT_MAIN", "PT_ADDR", "PT_DELIVERY_COMP", "PT_DELIVERY_PRESENTATION", "PT_IMMUNE", "PT_MATERNAL_DISEASE", "PT_MEDDETAILS", "PT_NAME", "PT_NEONATAL", "PT_NEO_APGAR", "PT_NEO_EYECARE", "PT_NEO_MEMBRANES", "PT_NEO_TOCOLYTICS", "PT_RELATIVES", "PT_SUBSCRIBE" };
    public string[] PrPatientTablesToDeleteOnPatientDeletion = { "PT_BILLING", "PT_ALLERGIES", "PT_PMHX", "PT_MEDS", "PT_PMHX_ICD9", "PR_BARRIERS", "PR_PT_EMAIL", "PR_PTRACE", "PR_PT_PHONE", "PR_PT_EMPLOYER" };

    /// <summary>
    /// To allow override of prid for neonatal table deletions
    /// </summary>
    public HashSet<string> TablesToDeleteOverridePrid = new HashSet<string>() { "PT_NEONATAL" };

    /// <summary>
    /// Used to store the user defined binding against column names
    /// </summary>
    public Dictionary<string, string> UserDefinedBindingToTableColumnNameMapping = new Dictionary<string, string>();

    /// <summary>
    ///   The version of the executing assembly.
    /// </summary>
    public readonly string ApplicationVersion;

    /// <summary>
    ///   The device identifier.
    /// </summary>
    public string DeviceId;

    /// <summary>
    ///   Defines the synchronisation root object.
    /// </summary>
    private static object syncRoot = new object();

    /// <summary>
    ///   Defines the synchronisation root chart model object.
    /// </summary>
    private static object syncRootChartModel = new object();

    /// <summary>
    ///   Used to store is application idle.
    /// </summary>
    private bool isApplicationIdle;

    /// <summary>
    /// Used to Store getCurrDatabaseName
    /// </summary>
    private string currentDatabaseName = "pelsaZo.db";

    /// <summary>
    /// Used to store Charts ID
    /// </summary>
    private static ConcurrentDictionary<decimal, object> _inProgressChartList = null;

    /// <summary>
    ///   Used storing to storingViewModel key value object.
    /// </summary>
    private ConcurrentDictionary<object, object> chartViewModels = new ConcurrentDictionary<object, object>();

    /// <summary>
    ///   Used to get the keyboard behavior from app.config.
    /// </summary>
    private int getKeyboardBehavior = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["KeyboardBehavior"]);

    /// <summary>
    ///   Used to get the dispatch auto refresh interval from app.config.
    /// </summary>
    private int getDispatchAutoRefreshInterval = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["DispatchAutoRefreshInterval"]);

    /// <summary>
    ///   Used to get the upload wait time.
    /// </summary>
    private int getUploadWaitTime = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["UploadWaitTime"]);

    /// <summary>
    ///   Used to get the upload wait attempts.
    /// </summary>
    private int getUploadWaitAttempts = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["UploadWaitAttempts"]);

    /// <summary>
    /// Used to store ICD9 file created or not
    /// </summary>
    private bool isICD9FileCreated = false;

    /// <summary>
    ///   Used to Stored Charts Print Upload Status
    /// </summary>
    internal Dictionary<int, int> ChartsPrintUploadStatus = new Dictionary<int, int>();

    #region Static Screen Variables
    /// <summary>
    ///   Used to store collection of key value paired objects.
    /// </summary>
    private Dictionary<string, List<string>> staticScreenRulesPath = new Dictionary<string, List<string>>();

    /// <summary>
    /// Keyed by List instances, so a lookup only succeeds with the same list object that was
    /// stored, not with an equal list of paths.
    /// </summary>
    private Dictionary<List<string>, double> staticScreenRulesCollections = new Dictionary<List<string>, double>();
    /// <summary>
    ///   Used to store collection of key value paired ScreenName and its PD object.
    /// </summary>
    private Dictionary<string, double> staticScreenNameAndRelatedPageId = new Dictionary<string, double>()
                                                                                           {
                                                                                             {"CrewViewControl", 1.4},
                                                                                             {"ReferringEMSViewControl", 1.5},
                                                                                             {"ReferringHospitalViewControl", 1.5},
                                                                                             {"ReferringOtherViewControl", 1.5},
                                                                                             {"ReceivingEMSViewControl", 1.5},
                                                                                             {"ReceivingHospitalViewControl", 1.5},
                                                                                             {"ReceivingOtherViewControl", 1.5},
                                                                                             {"PatientDetailsViewWindow", 2.1},
                                                                                             {"OtherPatientInformationViewControl", 2.2},
                                                                                             {"PatientInformationPMHXMedsAllergyViewControl", 2.3},
                                                                                             {"PatientBillingInformationViewControl", 2.4},
                                                                                             {"AutomatedCollisionViewControl", 3.12},
                                                                                             {"AcnUsedViewControl", 3.13},
                                                                                             {"SecondarySurveyDrainandTubesViewControl", 6.2},
                                                                                             {"SecondarySurveyObstetricsViewControl", 6.3},
                                                                                             {"SecondarySurveySkinsViewControl", 6.4},
                                                                                             {"SecondarySurveyExtremitiesViewControl", 6.5},
                                                                                             {"FluidsIntakeOutputViewControl", 8.1},
                                                                                             {"PatientChartFishBoneSimpleViewViewControl", 7.1},

                                                                                             {"PatientChartArterialBloodViewSimpleViewControl", 7.1},
                                                                                             {"Times", 0.0},
                                                                                             {"VitalHeader", 0.1},
                                                                                             {"AdvanceVital", 0.2},
                                                                                             {"BasicVitals", 0.3},
                                                                                             {"PatientChartMedicationInitiatedPriorAssessmentPopupWindow", 9.1},
                                                                                             {"PatientChartInitiatedPriorAssessmentPopupWindow", 9.1},
                                                                                             {"PatientChartLabViewWindow", 7.1},
                                                                                             {"AcnPhoneCallBackPopupWindow", 3.13},
                                                                                             {"AcnDeltaForcePopupWindow", 3.13},
                                                                                             {"AcnSeatLocationPopupWindow", 3.13},
                                                                                             {"NPPHistoryPopupWindow", 2},
                                                                                             {"CCSCHPIViewControl",3.1},
                                                                                             {"OtherComplaintPopupWindow",3.1},
                                                                                             {"ExternalReportPopupWindow",10.1},
                                                                                             {"FollowupCommentPopupWindow",10.1},
                                                                                             {"SceneViewWindow",3.6},
                                                                                             {"NFIRSViewControl",14.1},
                                                                                             { "ReferringReceivingViewControl", 1.5},
                                                                                             { "Vitals", 0.3},
                                                                                           };

    #endregion
    /// <summary>
    ///   Used to store is idle for chart uploading.
    /// </summary>
    private bool isIdleForChartUploading = true;

    /// <summary>
    ///   Used to store is night mode.
    /// </summary> 
    private bool isNiteMode;

    /// <summary>
    ///   Used to store address table.
    /// </summary>  
    private DataTable addressDataTable;

    /// <summary>
    ///   Used to store all Hospitals table.
    /// </summary>  
    private DataTable allHospitalsDataTable;

    /// <summary>
    ///   Used to store all EMS table.
    /// </summary>  
    private DataTable allEMSDataTable;

    /// <summary>
    ///   Used to store all PrCity table.
    /// </summary>  
    private DataTable allTB_PrCityDataTable;

    /// <summary>
    /// Used to store All County datatable
    /// </summary>
    private DataTable allCountyDataTable;

    /// <summary>
    /// Used to store DataHighlightQuickRules datatable
    /// </summary>
    private DataTable dataHighlightQuickRules;

    /// <summary>
    /// Used to store DataHighlightRules datatable
    /// </summary>
    private DataTable dataHighlightRules;

    /// <summary>
    /// Used to store DataHighlightRulesCriteria datatable
    /// </summary>
    private DataTable dataHighlightRulesCriteria;

    /// <summary>
    /// Used to store DataHighlightRulesAction datatable
    /// </summary>
    private DataTable datahighlightrulesaction;

    /// <summary>
    /// Cached rows for highlight-rule required fields. It stays null until set through the
    /// property.
    /// </summary>
    private DataTable dataHighlightRulesRequiredFields;

    /// <summary>
    /// Used to store TB_PRPROTOCOL_BUTTON datatable
    /// </summary>
    private DataTable tb_prprotocol_buttondatatable;

    /// <summary>
    /// Used to store TB_PRPROTOCOL datatable
    /// </summary>
    private DataTable tB_PRPROTOCOLDataTable;

    /// <summary>
    /// Cached rows for highlight-rule table columns. It stays null until set through the property.
    /// </summary>
    private DataTable dataHighlightRulesAllTableColumn;

    /// <summary>
    /// Used to store Validation Data Locations
    /// </summary>
    private DataTable nemsisValidationDataLocations;

    /// <summary>
    /// Used to store TbGeoCode Data Locations
    /// </summary>
    private DataTable tbGeoCode;

    /// <summary>
    /// Used to store Prmain datatable.
    /// </summary>  
    private DataTable prMain;
    /// <summary>
    /// Used to store PRCategory datatable.
    /// </summary>  
    private DataTable prCategory;

    /// <summary>
    /// Used to store Table metadata collection.
    /// </summary>
    private Collection<TableMetadata> metadataTables;

    /// <summary>
    /// Used to store DynamicControls
    /// (an object field, made on first use: DynamicControlData holds WPF types, and the context
    /// must load where WPF is absent, as in the tests of the services beneath)
    /// </summary>
    private object allDynamicControls;

    /// <summary>
    /// Only Current creates the instance. Field initializers, including the app.config reads, run
    /// before this body, so a non-numeric setting throws here, while a missing one reads as 0.
    /// </summary>
    private OptiMobileContext()
    {
      this.ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
      this.DateTimeStyles = DateTimeStyles.None;
      CultureInfo cultureInfo = new CultureInfo("en-US");
      // A new DateTimeFormatInfo starts from culture-independent values, so only the patterns and
      // separator set below come from this code.
      DateTimeFormatInfo dateTimeFormat = new DateTimeFormatInfo();
      dateTimeFormat.DateSeparator = "/";
      dateTimeFormat.LongDatePattern = "dddd, MMMM dd, yyyy";
      dateTimeFormat.ShortDatePattern = "MM/dd/yyyy";
      dateTimeFormat.LongTimePattern = "HH:mm:ss";
      // The short time pattern matches the long one, so short time output is always 24-hour with
      // seconds.
      dateTimeFormat.ShortTimePattern = "HH:mm:ss";
      cultureInfo.DateTimeFormat = dateTimeFormat;
      // Only the thread that first reads Current gets this culture. Other threads keep their own
      // culture unless it is set there too.
      System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
      System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
      // DateCulture is the same object given to the thread, so any change to its format is also
      // seen by that thread.
      this.DateCulture = cultureInfo;
    }

    #region Properties

    /// <summary>
    /// Gets or sets the database file name.
    /// </summary>
    public string CurrentDatabaseName
    {
      // The name is resolved against the application's base directory when the file is checked for
      // use.
      get
      {
        return this.currentDatabaseName;
      }
      set
      {
        this.currentDatabaseName = value;
      }
    }

    /// <summary>
    ///   Gets or sets a value indicating whether is application idle.
    /// </summary>
    public bool IsApplicationIdle
    {
      get
      {
        // The lock gives readers on other threads the value most recently written under the same
        // lock.
        lock (syncRoot)
        {
          return this.isApplicationIdle;
        }
      }

      set
      {
        lock (syncRoot)
        {
          this.isApplicationIdle = value;
        }
      }
    }

    /// <summary>
    ///   Gets or sets a dictionary of chart view model.
    /// </summary>
    /// <value>
    ///   The chart view model.
    /// </value>
    public ConcurrentDictionary<object, object> ChartViewModels
    {
      get
      {
        // The lock only covers swapping the dictionary reference. Adding and removing entries
        // relies on the concurrent dictionary itself.
        lock (syncRootChartModel)
        {
          return this.chartViewModels;
        }
      }

      set
      {
        lock (syncRootChartModel)
        {
          this.chartViewModels = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets InProgressChartList object list
    /// </summary>
    public ConcurrentDictionary<decimal, object> InProgressChartList
    {
      // Never returns null. A null backing field, whether at start or after null is assigned, is
      // replaced with a new empty dictionary. The field is static, so the list is shared at class
      // level.
      get
      {
        if (_inProgressChartList == null)
          _inProgressChartList = new ConcurrentDictionary<decimal, object>();

        return _inProgressChartList;
      }

      set
      {
        _inProgressChartList = value;
      }
    }

    /// <summary>
    /// Gets or sets the culture corresponding module.
    /// </summary>
    public CultureInfo DateCulture { get; set; }

    /// <summary>
    //// Gets or Sets the date time styles parsing format.
    /// </summary>
    public DateTimeStyles DateTimeStyles { get; set; }

    /// <summary>
    ///   Gets the current.
    /// </summary>
    public static OptiMobileContext Current
    {
      get
      {
        // The instance is created on first read and reused afterwards. No lock is taken on this
        // path.
        if (_instance == null)
        {
          _instance = new OptiMobileContext();
        }

        return _instance;
      }
    }

    /// <summary>
    ///   Gets the keyboard behavior from the app.config.
    /// </summary>
    public int KeyboardBehavior
    {
      get
      {
        return this.getKeyboardBehavior;
      }
    }

    /// <summary>
    ///   Gets or sets a value indicating whether is night mode.
    /// </summary>
    public bool IsNightMode
    {
      get
      {
        return this.isNiteMode;
      }

      set
      {
        this.isNiteMode = value;
      }
    }

    /// <summary>
    ///   Gets the dispatch auto refresh interval from the app.config.
    /// </summary>
    public int DispatchAutoRefreshInterval
    {
      get
      {
        return this.getDispatchAutoRefreshInterval;
      }
    }

    /// <summary>
    ///   Gets the upload wait time from the app.config.
    /// </summary>
    public int UploadWaitTime
    {
      get
      {
        return this.getUploadWaitTime;
      }
    }

    /// <summary>
    ///   Gets the upload wait attempts from the app.config.
    /// </summary>
    public int UploadWaitAttempts
    {
      get
      {
        return this.getUploadWaitAttempts;
      }
    }

    /// <summary>
    /// Gets the DP array.
    /// </summary>
    /// <value>The DP array.</value>
    public string DPArray
    {
      get
      {
        // The value is decrypted again on every read. It is not stored in this context.
        return EncryptionService.Decrypt(EncryptionService.String1, EncryptionService.String2);
      }
    }

    /// <summary>
    ///   Gets or sets the current user.
    /// </summary>
    public User CurrentUser { get; set; }

    /// <summary>
    ///   Gets or sets the current service.
    /// </summary>
    public Service CurrentService { get; set; }

    /// <summary>
    /// Gets or sets IsICD9FileCreated
    /// </summary>
    public bool IsICD9FileCreated
    {
      get
      {
        return this.isICD9FileCreated;
      }

      set
      {
        this.isICD9FileCreated = value;
      }
    }

    /// <summary>
    /// Gets or sets AllHospitalsDataTable.
    /// </summary>
    public DataTable AllHospitalsDataTable
    {
      get
      {
        return this.allHospitalsDataTable;
      }

      set
      {
        this.allHospitalsDataTable = value;
      }
    }

    /// <summary>
    /// Gets or sets AllEMSDataTable.
    /// </summary>
    public DataTable AllEMSDataTable
    {
      get
      {
        return this.allEMSDataTable;
      }

      set
      {
        this.allEMSDataTable = value;
      }
    }

    /// <summary>
    /// Gets or sets AllTB_PrCityDataTable.
    /// </summary>
    public DataTable AllTBPrCityDataTable
    {
      get
      {
        return this.allTB_PrCityDataTable;
      }

      set
      {
        this.allTB_PrCityDataTable = value;
      }
    }

    /// <summary>
    /// Gets or sets All County Data table
    /// </summary>
    public DataTable AllCountyDataTable
    {
      get
      {
        return this.allCountyDataTable;
      }

      set
      {
        this.allCountyDataTable = value;
      }
    }

    /// <summary>
    /// Gets or sets AddressDataTable.
    /// </summary> 
    public DataTable AddressDataTable
    {
      get
      {
        return this.addressDataTable;
      }

      set
      {
        this.addressDataTable = value;
      }
    }

    /// <summary>
    /// Gets or sets Data Highlight Quick Rules.
    /// </summary>
    public DataTable DataHighlightQuickRules
    {
      get
      {
        return this.dataHighlightQuickRules;
      }

      set
      {
        this.dataHighlightQuickRules = value;
      }
    }

    /// <summary>
    /// Gets or sets DataHighlightRules.
    /// </summary>
    public DataTable DataHighlightRules
    {
      get
      {
        return this.dataHighlightRules;
      }

      set
      {
        this.dataHighlightRules = value;
      }
    }

    /// <summary>
    /// Gets or sets DataHighlightRulesCriteria.
    /// </summary>
    public DataTable DataHighlightRulesCriteria
    {
      get
      {
        return this.dataHighlightRulesCriteria;
      }

      set
      {
        this.dataHighlightRulesCriteria = value;
      }
    }

    /// <summary>
    /// Gets or sets DataHighlightRulesAction.
    /// </summary>
    public DataTable DataHighlightRulesAction
    {
      get
      {
        return this.datahighlightrulesaction;
      }

      set
      {
        this.datahighlightrulesaction = value;
      }
    }

    /// <summary>
    /// Gets or sets DataHighlightRulesRequiredFields.
    /// </summary>
    public DataTable DataHighlightRulesRequiredFields
    {
      get
      {
        return this.dataHighlightRulesRequiredFields;
      }

      set
      {
        this.dataHighlightRulesRequiredFields = value;
      }
    }

    /// <summary>
    /// Gets or sets TB_PRPROTOCOL_BUTTON.
    /// </summary>
    public DataTable TBPrProtocolButtonDataTable
    {
      get
      {
        return this.tb_prprotocol_buttondatatable;
      }

      set
      {
        this.tb_prprotocol_buttondatatable = value;
      }
    }

    /// <summary>
    /// Gets or sets TB_PRPROTOCOL.
    /// </summary>
    public DataTable TBPrProtocolDataTable
    {
      get
      {
        return this.tB_PRPROTOCOLDataTable;
      }

      set
      {
        this.tB_PRPROTOCOLDataTable = value;

      }
    }

    /// <summary>
    /// Gets or sets DataHighlightRulesAllTableColumn.
    /// </summary>
    public DataTable DataHighlightRulesAllTableColumn
    {
      get
      {
        return this.dataHighlightRulesAllTableColumn;
      }

      set
      {
        this.dataHighlightRulesAllTableColumn = value;
      }
    }

    /// <summary>
    /// Gets or sets NEMSIS Validation 
    /// </summary>
    public DataTable NemsisValidationDataLocations
    {
      get
      {
        return this.nemsisValidationDataLocations;
      }

      set
      {
        this.nemsisValidationDataLocations = value;
      }
    }

    /// <summary>
    /// Gets or sets TbGeoCode Validation 
    /// </summary>
    public DataTable TbGeoCode
    {
      get
      {
        return this.tbGeoCode;
      }

      set
      {
        this.tbGeoCode = value;
      }
    }


    /// <summary>
    /// Gets or Sets PrMainDataTable.
    /// </summary> 
    public DataTable PrMainDataTable
    {
      get
      {
        return this.prMain;
      }

      set
      {
        this.prMain = value;
      }
    }
    /// <summary>
    /// Gets or Sets PrCategoryDataTable.
    /// </summary> 
    public DataTable PRCategory
    {
      get
      {
        return this.prCategory;
      }

      set
      {
        this.prCategory = value;
      }
    }

    public ValidationController ValidationController { get; set; }

    public ObservableCollection<object> PMHXSearchDetails { get; set; }

    /// <summary>
    /// Gets or sets ActiveWindow object. Kept in an object field so that the context (read by the
    /// services and gateways) loads where WPF is absent (Mono, the tests).
    /// </summary>
    public Window ActiveWindow
    {
      get { return (Window)activeWindow; }
      set { activeWindow = value; }
    }

    private object activeWindow;

    /// <summary>
    /// Gets or sets TbfipsDataTable object
    /// </summary>
    public DataTable TbfipsDataTable { get; set; }
    /// <summary>
    /// Gets or sets ProtocolTimeLimit
    /// </summary>
    public double ProtocolTimeLimit { get; set; }


    /// <summary>
    /// Gets or sets PMHXSearchDetailsAsPmhxObject object list
    /// </summary>
    public IEnumerable<PMHX> PMHXSearchDetailsAsPmhxObject { get; set; }

    /// <summary>
    /// Gets or sets PmhxXmlNodeSearchDetails object list
    /// </summary>
    public ObservableCollection<PmhxXmlNode> PmhxXmlNodeSearchDetails { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether is Validate NEMSIS or not
    /// </summary>
    public bool ValidateNEMSIS { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether is logout clicked or not
    /// </summary>
    public bool LogoutClicked { get; set; }

    /// <summary>
    /// This is for validation error list on submit
    /// </summary>
    public Collection<DataTable> PrintUploadValidationDataTables { get; set; }

    /// <summary>
    /// dictionary of keyvalue pair objects of screen name and its validation paths
    /// </summary>
    public Dictionary<string, List<string>> StaticScreenRulesPath
    {
      get
      {
        return this.staticScreenRulesPath;
      }

      set
      {
        this.staticScreenRulesPath = value;
      }
    }

    /// <summary>
    /// dictionary of keyvalue pair objects of screen rule value and its screen   
    /// </summary>
    public Dictionary<List<string>, double> StaticScreenRulesCollections
    {
      get
      {
        return this.staticScreenRulesCollections;
      }

      set
      {
        this.staticScreenRulesCollections = value;
      }
    }

    /// <summary>
    /// boolean option to know that static files rules are file loaded or not
    /// </summary>
    public bool IsLoadedStaticFilesRules { get; set; }

    /// <summary>
    /// Gets or Sets collection of key value paired ScreenName and its PD object.
    /// </summary>
    public Dictionary<string, double> StaticScreenNameAndRelatedPageId
    {
      // Returns the live dictionary, so a change made through it is seen by every reader of this
      // context. Several screens share one value, for example the three ACN popups and
      // AcnUsedViewControl all map to 3.13.
      get
      {
        return this.staticScreenNameAndRelatedPageId;
      }

      set
      {
        this.staticScreenNameAndRelatedPageId = value;
      }
    }

    /// <summary>
    /// Gets or sets the table metadata collection.
    /// </summary>
    /// <value>The table metadata collection.</value>
    public Collection<TableMetadata> MetadataTables
    {
      get { return this.metadataTables; }
      set { this.metadataTables = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Used to Get Chart Model
    /// </summary>
    /// <param name="prid">prid value of Chart.</param>
    /// <returns>Total Object</returns>
    public ChartViewModel GetChartModel(object prid)
    {
      // ChartViewModels is keyed by the view model itself, with the chart identity kept as the
      // value. So the match is made on Value and the Key is returned. The query runs twice.
      if (ChartViewModels.Where(c => c.Value.Compare(prid)).Count() <= 0)
      {
        return null;
      }
      else
      {
        var result = ChartViewModels.Where(c => c.Value.Compare(prid)).FirstOrDefault();
        // Yields null if the matching key is not a ChartViewModel.
        return result.Key as ChartViewModel;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether a chart is uploading.
    /// </summary>
    public bool IsChartUploading { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether is idle for chart uploading.
    /// </summary>
    /// <value><c>true</c> if this instance is idle for chart uploading; otherwise, <c>false</c>.</value>
    public bool IsIdleForChartUploading
    {
      get { return this.isIdleForChartUploading; }
      set { this.isIdleForChartUploading = value; }
    }

    public Collection<DynamicControlData> AllDynamicControls
    {
      get
      {
        if (this.allDynamicControls == null)
        {
          this.allDynamicControls = new Collection<DynamicControlData>();
        }
        return (Collection<DynamicControlData>)this.allDynamicControls;
      }

      set
      {
        this.allDynamicControls = value;
      }
    }

    /// <summary>
    /// Returns true when the database file still could not be opened after retryCount tries, and
    /// false once one open succeeds. A retryCount of zero or less makes no attempt and returns
    /// true.
    /// </summary>
    public bool CheckIfDatabaseFileIsBeingUsed(int retryCount, int waitDuration)
    {
      int count = 0;
      bool isInUse = true;
      // count is pre-incremented, so retryCount 3 gives at most three opens and up to three waits.
      while (retryCount >= ++count && isInUse == true)
      {
        try
        {
          // OpenOrCreate creates an empty file when none exists under the application's base
          // directory. This FileStream overload asks for read/write access while sharing read
          // only, so another open handle makes it throw IOException.
          FileStream tempStrem = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this.CurrentDatabaseName), FileMode.OpenOrCreate);
          tempStrem.Close();
          tempStrem.Dispose();

          isInUse = false;
        }
        catch (IOException)
        {
          // Only IOException is retried; other failures, such as access being denied, go straight
          // to the caller.
          isInUse = true;

          // The wait also happens after the final failed try, before the loop ends.
          Thread.Sleep(waitDuration);
        }
      }

      return isInUse;
    }

    /// <summary>
    /// Converts an age and its unit into days, using 365 days a year and 30 days a month, so 2 "y"
    /// gives 730, 3 "m" gives 90 and 36 "h" gives 1.5. Any unit other than y, m, d or h gives 0.
    /// ageType must be non-null whenever age is, because it is compared without a null check.
    /// </summary>
    internal static double? GetDayFromPtMain(object age, string ageType, object dob)
    {
      double days = 0.0;

      // With no age but a date of birth, the result is 0 days rather than null, so callers can
      // tell "age not entered yet" apart from "nothing known".
      if (age == null && dob != null)
      {
        return 0.0;
      }
      else if (age == null)
      {
        // Only when both age and date of birth are null does the caller get null.
        return null;
      }

      double ageValue = age.GetDouble();

      if (ageType.Equals("y", StringComparison.InvariantCultureIgnoreCase))
      {
        days = ageValue * 365;
      }
      else if (ageType.Equals("m", StringComparison.InvariantCultureIgnoreCase))
      {
        days = ageValue * 30;
      }
      else if (ageType.Equals("d", StringComparison.InvariantCultureIgnoreCase))
      {
        days = ageValue;
      }

      else if (ageType.Equals("h", StringComparison.InvariantCultureIgnoreCase))
      {
        days = ageValue / 24;
      }

      return days;
    }

    /// <summary>
    /// Builds the lookup criteria for a dynamic table's rows from its filter definition. Keys keep
    /// their original case in the result. A null FilterCriteria yields an empty dictionary.
    /// </summary>
    internal static Dictionary<string, object> GetCriteriaForDynamicRows(DynamicTableDefinition table, string prid)
    {
      Dictionary<string, object> criteria = new Dictionary<string, object>();

      if (table.FilterCriteria != null)
      {
        table.FilterCriteria.ForEach(
          c =>
          {
            // The key is upper-cased with the current culture before comparing, and any PRID entry
            // takes the chart id passed in rather than the stored value.
            if (c.Key.ToUpper() == ColumnStringDeclarations.PRID)
            {
              criteria[c.Key] = prid;
            }
            else
            {
              // A stored value whose text is "null", in any letter case, becomes a real null so
              // the query can match empty columns.
              criteria[c.Key] = c.Value.ToSafeString().Equals("null", StringComparison.InvariantCultureIgnoreCase) ? null : c.Value;
            }

            // This check runs after the branch above, so for CREW_ID the signed-in user's id
            // always replaces whatever was written. CurrentUser must be set before any table with
            // that key is filtered.
            if (c.Key.ToUpper() == "CREW_ID")
            {
              criteria[c.Key] = OptiMobileContext.Current.CurrentUser.UserId;
            }
          });
      }

      return criteria;
    }
    #endregion

    public int EkgImportType { get; set; }

    internal DataSet EkgImportDataSet { get; set; }

    public bool IsEKGMonitorReadyToUse { get; set; }

    public bool IsPartialUploadAllowed { get; set;}
    public bool IsVisibleRsq911Missioncode { get; set;}
  }
}
