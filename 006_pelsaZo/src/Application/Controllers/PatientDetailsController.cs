/*
 * Holds the state of a controller for a patient details dialog: injected services, lookup tables,
 * change flags, factories for child controllers and a dictionary of table rows keyed by table
 * name. The constructor stores every dependency and then attaches the view model. ShowWindow
 * prepares the view model and shows the dialog. For a related person, it sets the same-residence
 * option from the linked patient's address-unknown flag. For a patient opened from the toolbox, it
 * pre-fills the PT_MAIN row. After the dialog closes, it copies run and triage values into the
 * caller's row.
 */
namespace pelsaZo.Application.Controllers
{
    #region USING DIRECTIVES
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Windows;
    using pelsaZo.Application.Services.Interfaces;
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Common;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Messaging;
    using pelsaZo.Framework.Services.Interfaces;
    using pelsaZo.Data.Repositories;
    using pelsaZo.Domain;
    #endregion USING DIRECTIVES
    public partial class PatientDetailsController : Controller
    {
        /// <summary>
        /// Race code kept as a string so it can be compared with string lookup values.
        /// </summary>
        const string NOTAPPLICABLE_RACE = "88";
        #region PATIENT DETAIL TAB CONSTANTS



        #region  Variables

        /// <summary>
        /// Full barriers-to-care lookup table; filterBarriers below starts empty.
        /// </summary>
        private DataTable allBarriersToCareTable;

        /// <summary>
        /// Window passed in at construction; ShowWindow takes its own parentWindow argument and
        /// shows the dialog over that one instead.
        /// </summary>
        private IView parentWindow;
        PatientDetailsViewModel model;


        /// <summary>
        /// Element identifier strings; each constant's name tells which patient field it is paired
        /// with.
        /// </summary>
        private const string LASTNAME_ELEMENT = @"ePatient.02";

        private const string FIRSTNAME_ELEMENT = @"ePatient.03";



        private const string DOB_ELEMENT = @"ePatient.17";


        /// <summary>
        /// The weight identifier has a different prefix from the other constants here.
        /// </summary>
        private const string WEIGHT_ELEMENT = @"eExam.01";



        private const string SSN_ELEMENT = @"ePatient.12";


        private const string PATIENTPHONENUMBER_ELEMENT = @"ePatient.18";

        private const string PATIENTADDRESS_ELEMENT = @"ePatient.05";

        private const string PATIENTCITY_ELEMENT = @"ePatient.06";
        #endregion  Variables
        #endregion
        #region Private Variable

        /// <summary>
        /// Services and context objects below are assigned once in the constructor.
        /// </summary>
        private IPatientInformationService patientInformationService;

        private ISecondarySurveyService surveyService;

        private ILookupService lookupService;

        private PatientDetails patientsDetails;

        private ChartDetails chartDetails;

        private PatientDetails relativesPatientDetails;

        private IMessageBoxService messageBoxService;

        /// <summary>
        /// Set by code that tracks loading; no use of it appears in ShowWindow.
        /// </summary>
        private bool blnIsLoad;

        /// <summary>
        /// Cached lookup tables for city, FIPS, race and DNR values.
        /// </summary>
        private DataTable tb_PrCity;

        private DataTable tb_Fips;

        private DataTable allRaceValueTable;

        private DataTable allDnrValueTable;

        /// <summary>
        /// Gets or sets whether the patient details is updated
        /// will used to prompt API call to update 
        /// </summary>
        private bool PatientUpdated;

        /// <summary>
        /// Change flags for the city combo, unknown name, unknown address and same-residence
        /// options, each held separately.
        /// </summary>
        private bool comboCityChanged;

        private bool nameUnknownChanged;

        private bool addressUnknownChanged;

        private bool sameResidenceChanged;

        /// <summary>
        /// Factories that build child controllers on demand from the arguments given, rather than
        /// holding ready-made instances.
        /// </summary>
        private Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> lazySearchController;

        private Func<TableRow, EmailInformationController> lazyEmailInformationController;

        /// <summary>
        /// Child controller instances kept alongside the factories that produce them.
        /// </summary>
        private EmailInformationController emailInformationController;

        private Func<TableRow, PhoneInformationController> lazyPhoneInformationController;

        private PhoneInformationController phoneInformationController;

        private DataTable allCounty;

        /// <summary>
        /// Row of imported patient details, separate from the rows held in Tables.
        /// </summary>
        private TableRow ImportPtDetails;

        /// <summary>
        /// Lookup collections used together; lookupToSave is preserved in originalLookupToSave
        /// below.
        /// </summary>
        private ObservableCollection<object> lookupForSearch;

        private ObservableCollection<object> lookupToSave;

        //Variable to preserve lookupToSave to set Race, DNR, Barriers To Care
        private object[] originalLookupToSave;

        //////////////////////////////////////////////////////////////////////////////////
        // This variable used whether user has modified pain assessment fields
        //////////////////////////////////////////////////////////////////////////////////
        private bool injuryAssessmentPerformed;

        private IMessenger messenger;

        /// <summary>
        /// Array copies of the email and phone collections.
        /// </summary>
        private EmailDetail[] copyOfCollectionEmail;
        private PhoneDetails[] copyOfCollectionPhone;
        /// <summary>
        /// Table rows keyed by table name. ShowWindow reads the PT_MAIN and PR_MAIN entries, so
        /// both must be present before it runs; a missing key makes the Dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Service row handed in through the constructor.
        /// </summary>
        private TableRow _servicsTableRow;
        /// <summary>
        /// Blank rows for the email and phone tables.
        /// </summary>
        private TableRow blankRowPrPTEMAIL;
        private TableRow blankRowPrPTPHONE;
        #endregion Private Variable

        #region Filter Varibles

        /// <summary>
        /// Filter strings start empty, not null, so string operations on them need no null check.
        /// </summary>
        private string filterBarriers = string.Empty;

        private string filterRaceValue = string.Empty;

        private string filterDnrValue = string.Empty;

        #endregion Filter Varibles

        #region Private Static Variable
        /// <summary>
        /// Column names for the patient's identity and address fields: name, birth, age, SSN,
        /// address, sex and country.
        /// </summary>
        private string[] PatientRelatedDetails = { 
            "FNAME", 
            "LNAME",
            "MNAME",
            "DOB",
            "AGE",
            "SSN",
            "ADDR1",
            "ADDR2",
            "CITY",
            "STATE",
            "ZIP",
            "COUNTY",
            "SEX",
            "COUNTRY" };
        #endregion Private Static Variable

        /// <summary>
        /// Collects the names of imported patient details that have changed; it starts empty for
        /// each controller instance.
        /// </summary>
        private List<string> ImportPatientchangedDetails = new List<string>();

        /// <summary>
        /// This dictionary is used for scanning purpose at server side
        /// this contains the list of Id that is require to call scan api
        /// </summary>
        Dictionary<string, string> LookupsRequired = new Dictionary<string, string>()
        { 
            {     LookupStringDeclarations.WEIGHTTYPE    , LookupStringDeclarations.WEIGHTTYPE },
            {     LookupStringDeclarations.Suffix    , LookupStringDeclarations.Suffix },
            {     LookupStringDeclarations.Race    , LookupStringDeclarations.Race },
            {     LookupStringDeclarations.Gender    , LookupStringDeclarations.Gender },
            {     LookupStringDeclarations.DNR    ,   LookupStringDeclarations.DNR },
            {     LookupStringDeclarations.SUBSCRIBER    , LookupStringDeclarations.SUBSCRIBER},
            {     LookupStringDeclarations.Country    , LookupStringDeclarations.Country },
            {     LookupStringDeclarations.BLOODTYPE    , LookupStringDeclarations.BLOODTYPE },
            {     LookupStringDeclarations.BarriersToCare    , LookupStringDeclarations.BarriersToCare },
            {     LookupStringDeclarations.AgeType    , LookupStringDeclarations.AgeType },
            {     LookupStringDeclarations.State    , LookupStringDeclarations.State },
            {     LookupStringDeclarations.DLState    , LookupStringDeclarations.State },
            {     LookupStringDeclarations.RELATIONSHIP       , LookupStringDeclarations.RELATIONSHIP}
            ,{LookupStringDeclarations.TRIAGECOLOR       , LookupStringDeclarations.TRIAGECOLOR}
             , { LookupStringDeclarations.RESIDENT    , LookupStringDeclarations.RESIDENT },
            {     LookupStringDeclarations.ALLCITYFROMTB_PRCITY    , LookupStringDeclarations.ALLCITYFROMTB_PRCITY },
            {   LookupStringDeclarations.County , LookupStringDeclarations.County} ,
            {   LookupStringDeclarations.LNAMENEGATIVE , LookupStringDeclarations.LNAMENEGATIVE} ,
            {   LookupStringDeclarations.FNAMENEGATIVE , LookupStringDeclarations.FNAMENEGATIVE} ,
            {   LookupStringDeclarations.DOBNEGATIVE , LookupStringDeclarations.DOBNEGATIVE} ,
            {   LookupStringDeclarations.WEIGHTNEGATIVE , LookupStringDeclarations.WEIGHTNEGATIVE} ,
            {   LookupStringDeclarations.SSNNEGATIVE , LookupStringDeclarations.SSNNEGATIVE} ,
            {   LookupStringDeclarations.PATIENTPHONENUMBERNEGATIVE , LookupStringDeclarations.PATIENTPHONENUMBERNEGATIVE} ,
            {   LookupStringDeclarations.EMAILTYPE ,LookupStringDeclarations.EMAILTYPE} ,
            {   LookupStringDeclarations.PHONENUMBERTYPE , LookupStringDeclarations.PHONENUMBERTYPE} ,
            {   LookupStringDeclarations.ALTHOMERESIDENCE , LookupStringDeclarations.ALTHOMERESIDENCE} ,
            {   LookupStringDeclarations.ADDRESSNEGATIVE , LookupStringDeclarations.ADDRESSNEGATIVE}
        };
        /// <summary>
        /// Original gender and body type values, empty until set. The LookupsRequired map above
        /// pairs each key with itself, except DLState, which points to the State lookup.
        /// </summary>
        private string originalGender = string.Empty;
        private string originalBodyType = string.Empty;

        private List<string> properties = new List<string>();

        /// <summary>
        /// Dependencies arrive through the constructor. The Func parameters are factories for the
        /// email, phone and search controllers.
        /// </summary>
        internal PatientDetailsController(PatientDetailsViewModel patientDetailsViewModel, IPatientInformationService patientInformationService, ILookupService lookupService, IMessageBoxService messageBoxService, ISecondarySurveyService surveyService, PatientDetails patientsDetails, ChartDetails chartDetails, IMessenger messenger, Func<TableRow, EmailInformationController> lazyEmailInformationController, Func<TableRow, PhoneInformationController> lazyPhoneInformationController, Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> lazySearchController, IView parentWindow, TableRow serviceTableRow)
        {
            this.patientInformationService = patientInformationService;
            this.lookupService = lookupService;
            this.patientsDetails = patientsDetails;            
            this.messageBoxService = messageBoxService;
            this.surveyService = surveyService;
            this.chartDetails = chartDetails;
            this.messenger = messenger;
            // Starts each controller with an empty property list.
            properties = new List<string>();
            this.lazyEmailInformationController = lazyEmailInformationController;
            this.lazyPhoneInformationController = lazyPhoneInformationController;
            this.lazySearchController = lazySearchController;
            this.parentWindow = parentWindow;
            this._servicsTableRow = serviceTableRow;
            // Runs last so that every dependency is already stored on the controller when the view
            // model and details are attached.
            AttachModel(patientDetailsViewModel, patientsDetails);
        }

        #region IController Members

        /// <summary>
        /// Shows the patient details dialog and, for a patient, copies the run id and triage values back to the given run row.
        /// </summary>
        public bool? ShowWindow(string title, IView parentWindow, PatientDetails patient, ChartViewModel chartModel, TableRow prMain, PatientInformationViewModel patientInformationModel)
        {
            // Sets the view model's chart and title before the dialog is shown, so both are in
            // place when it opens.
            model.ChartModel = chartModel;
            model.DisplayTitle = title;
            // Keeps the details passed in. When this controller is not for the patient, they
            // describe the linked patient and drive the same-residence option.
            relativesPatientDetails = patient;

            // This branch runs only for a non-patient entry whose linked patient was supplied.
            // With a null patient, the same-residence settings stay as they are.
            if (!patientsDetails.IsPatient && relativesPatientDetails != null)
            {
                // If the patient address is unknown, the current patient address also needs to be set as unknown.
                if (relativesPatientDetails.AddressUnknown == 1)
                {
                    // When the linked patient's AddressUnknown is 1, there is no address to share,
                    // so the option is both disabled and unchecked.
                    model.IsSameResidenceEnabled = false;
                    model.IsSameResidenceChecked = false;
                }
                else
                {
                    model.IsSameResidenceEnabled = true;
                    
                    // The listener is attached only when the option is enabled, so
                    // onSameResidenceChanged reacts only to IsSameResidenceChecked changes that
                    // the user can make.
                    AddWeakEventListener((System.ComponentModel.INotifyPropertyChanged)model, new System.ComponentModel.PropertyChangedEventHandler(onSameResidenceChanged), "IsSameResidenceChecked");
                }
            }

            // Toolbox pre-fill applies only to the patient, and only when a patient information
            // model exists and says it was opened from the toolbox.
            if (patientsDetails.IsPatient && patientInformationModel != null && patientInformationModel.IsOpenedFromToolBox)
            {
                // Writes the name and SSN into the PT_MAIN row before the dialog opens, so the
                // dialog shows them.
                this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.FNAME] = patientInformationModel.FName;
                this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.LNAME] = patientInformationModel.LName;
                this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SSN] = patientInformationModel.SSN;
                // DOB is copied only when it is non-empty; otherwise the existing DOB column keeps
                // its value.
                if (!string.IsNullOrEmpty(patientInformationModel.DOB))
                    Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB] = patientInformationModel.DOB.SafeConvert<DateTime>();
            }
            // The dialog result is kept and returned as is. The copy-back below runs for any
            // result, including false and null.
            bool? result = model.ShowDialog(parentWindow);

            // Values go back to the caller's run row only for the patient and only when a row was
            // passed in.
            if (patientsDetails.IsPatient && prMain != null)
            {
                // Copies the run id from this controller's PR_MAIN row into the caller's prMain,
                // so the caller sees the id set during the dialog.
                prMain[ColumnStringDeclarations.PTRUN_ID] = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTRUN_ID];
                // Triage code and color are copied only while triage color is visible in the view
                // model; otherwise prMain keeps its own triage values.
                if (model.IsTriageColorVisible)
                {
                    prMain["TRIAGE_CODE"] = Tables[TableStringDeclarations.PR_MAIN]["TRIAGE_CODE"];
                    prMain["TRIAGE_COLOR"] = Tables[TableStringDeclarations.PR_MAIN]["TRIAGE_COLOR"];
                }
            }

            // Returns the result captured from ShowDialog above, so the caller can tell how the
            // dialog was closed.
            return result;
        }



        #endregion pelsaZo.Framework.Associations.IController
    }
}
