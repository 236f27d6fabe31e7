/*
 * Backs a WPF toolbox dialog with four pages: a patient lookup against a remote communication
 * service, a medication infusion calculator, a medical report built by running fetched chart XML
 * through an XSL sheet, and a Broselow tool that maps a child's length or weight to a colour and
 * its procedure list. The constructor stores its services and calls AttachModel, which builds
 * every child view model and binds each button to a private handler here. AttachModel must
 * therefore run before ShowWindow, which reads the calculator view model and the cached patient
 * row. Handlers share controller state: the patient row, the last search criteria, the date parsed
 * by IsValidDOB, and the report retry counter.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using pelsaZo.emsWebApi.gateway;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Results leave this controller in three ways: writes to the shared chartDetails, the two
    /// events below, and the UpdateChartsTableAfterDeletePatient hook.
    /// </summary>
    public class ToolboxController : Controller
    {
        #region Fields

        private IConnectionManager _connectionManager;
        /// <summary>
        /// Holds the report XML fetched by GetXmlDocument. CreateMedicalReport sets it to null
        /// before each fetch, so a failed fetch never leaves the previous report in place.
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// Counts GetXmlDocument retries. CreateMedicalReport resets it to zero and compares it
        /// with the configured attempt count afterwards.
        /// </summary>
        private int index;
        private ChartDetails chartDetails;
        private ILookupService lookupService;
        private ToolboxViewModel toolboxViewModel;
        private IToolboxService toolboxService;
        private Communications communication;
        private IMessageBoxService messageBoxService;
        /// <summary>
        /// Written as a side effect of a successful IsValidDOB call. GetFrequencyLookupSearchedData
        /// reads it right after that call to pick the lookup overload and to reject future dates.
        /// </summary>
        private DateTime dob;
        private FrequencyLookupViewModel frequencyLookupViewModel;
        private MedicalInfusionCalculatorViewModel medicalInfusionCalculatorViewModel;
        /// <summary>
        /// Patient row for chartDetails.PTID. It is loaded in AttachModel and replaced in
        /// ShowWindow only when the stored weight or weight type has changed. SettingStandardWeight
        /// and the Broselow defaults read it.
        /// </summary>
        private TableRow patientDetails;
        private IView parentWindow;
        /// <summary>
        /// Factory that builds a VitalController for the current chart. SelectProcedureCommand
        /// calls it each time a Broselow procedure is picked, so no controller exists until one is
        /// needed.
        /// </summary>
        private Func<ChartDetails, VitalController> lazyLoadVitalController;
        private IMessenger messenger;
        /// <summary>
        /// The sender text passed to ShowWindow. OnClearFieldsCommand reads it again to decide
        /// whether "Use This Dose" may show after the solve-for mode changes.
        /// </summary>
        private string isMedOrTitrate;
        private IChartService chartService;
        private IPatientInformationService patientInformationService;
        /// <summary>
        /// Page colour used only when no XSL data exists and a blank report body is loaded instead.
        /// </summary>
        private string backgroundColor;
        private IGatewayController _gatewayController = null;
        /// <summary>
        /// Listeners get the raw sender object. For PatientInformationOpen it is the imported
        /// patient's row; for PatientDetailsOpenEvent it is a PatientInformationViewModel prefilled
        /// from the search fields.
        /// </summary>
        public delegate void PatientInformationEventHandler(object sender);
        public event PatientInformationEventHandler PatientInformationOpen;
        public event PatientInformationEventHandler PatientDetailsOpenEvent;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Dependencies are assigned first and AttachModel is called last, because AttachModel uses
        /// toolboxService, chartDetails and lookupService to fetch the patient row and the
        /// weight-type lookup. The metadataProvider argument is not stored.
        /// </summary>
        public ToolboxController(IConnectionManager connectionManager, ChartDetails chartDetails, ILookupService lookupService,
            ToolboxViewModel toolboxViewModel, IToolboxService toolboxService, IMessageBoxService messageBoxService,
            Func<ChartDetails, VitalController> lazyLoadVitalController, IMessenger messenger, IMetadataProvider metadataProvider,
            IChartService chartService, IPatientInformationService patientInformationService, IGatewayController gatewayController)
        {
            this._connectionManager = connectionManager;
            this.chartDetails = chartDetails;
            this.lookupService = lookupService;
            this.toolboxViewModel = toolboxViewModel;
            this.toolboxService = toolboxService;
            this._gatewayController = gatewayController;

            // Every lookup, import, patient-info call and report fetch in this controller goes
            // through this communication object, built from the same connection manager and
            // gateway.
            this.communication = Communications.GetInstanceOfEmsCommunication(_connectionManager, _gatewayController);
            this.messageBoxService = messageBoxService;
            this.lazyLoadVitalController = lazyLoadVitalController;
            this.messenger = messenger;
            this.chartService = chartService;
            this.patientInformationService = patientInformationService;
            // Convert.ToBoolean returns false for a missing setting, so the white background is
            // the default. Text that isn't a boolean makes it throw here, during construction.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["IsNightMode"]))
                backgroundColor = "#54585A";
            else
                backgroundColor = "white";

            AttachModel();
        }

        #endregion Constructor

        #region Public Method

        /// <summary>
        /// The sender's text picks the page to open. "PatientInformation" opens the lookup page
        /// with Add/Edit shown. "Medication" or "Titrate" opens the calculator, showing "Use This
        /// Dose" only while solving for Dose or weight-based Dose. Any other sender keeps whichever
        /// page was last selected.
        /// </summary>
        public void ShowWindow(IView parentWindow, object sender)
        {
            this.parentWindow = parentWindow;
            toolboxViewModel.FrequencyLookup.IsAddEditPatientDetailsVisiable = false;
            toolboxViewModel.DisplayTitle = "Toolbox";

            // Kept so later solve-for changes can reapply the same visibility rule without the
            // original sender.
            isMedOrTitrate = sender.ToSafeString();
            toolboxViewModel.MedicalInfusionCalculator.IsUseThisDoseVisible = false;
            if (sender.ToSafeString() == "PatientInformation")
            {
                toolboxViewModel.FrequencyLookupPage = true;
                toolboxViewModel.FrequencyLookup.IsAddEditPatientDetailsVisiable = true;
            }
            else if (sender.ToSafeString() == "Medication" || sender.ToSafeString() == "Titrate")
            {
                toolboxViewModel.MedicalInfusionPage = true;
                if (medicalInfusionCalculatorViewModel.SelectedSolveFor.Display == "Dose" ||
                    medicalInfusionCalculatorViewModel.SelectedSolveFor.Display == "Dose,weight based")
                {
                    toolboxViewModel.MedicalInfusionCalculator.IsUseThisDoseVisible = true;
                }
                else
                {
                    toolboxViewModel.MedicalInfusionCalculator.IsUseThisDoseVisible = false;
                }
            }

            // The row is read again on every open because the weight may have been edited since
            // the dialog was last shown. Both weight and unit are compared as text. For example, a
            // stored weight of 150 with type "l" and a current row of 150 with type "k" differ, so
            // the new row replaces the cached one and every weight-derived field is recomputed.
            var currentPatientDetails = toolboxService.GetPatientDetails(chartDetails.PTID);

            if (!patientDetails[ColumnStringDeclarations.WEIGHT].ToSafeString().Equals(currentPatientDetails[ColumnStringDeclarations.WEIGHT].ToSafeString()) ||
                !patientDetails[ColumnStringDeclarations.WEIGHT_TYPE].ToSafeString().Equals(currentPatientDetails[ColumnStringDeclarations.WEIGHT_TYPE].ToSafeString()))
            {
                patientDetails = currentPatientDetails;
                SettingStandardWeight();
                toolboxViewModel.BroselowTool.SelectedWeightUnit = toolboxViewModel.MedicalInfusionCalculator.WeightType
                    .Cast<LookupValue>().FirstOrDefault(w => w.Value.ToSafeString() == patientDetails[ColumnStringDeclarations.WEIGHT_TYPE].ToSafeString());
                toolboxViewModel.BroselowTool.PatientWeight = patientDetails[ColumnStringDeclarations.WEIGHT].ToSafeString();
                
                // Broselow results are recomputed only when that page is the one showing, so its
                // colour and procedures match the new weight. Other pages pick up the weight when
                // they are next calculated.
                if (toolboxViewModel.BroselowPage)
                {
                    this.BroselowCalculateCommand(toolboxViewModel.BroselowTool);
                }
            }
            toolboxViewModel.ShowDialog(parentWindow);
        }

        /// <summary>
        /// Turns the patient's stored weight and unit code into three calculator fields. DoseWeight
        /// is the weight in the unit shown to the user, SelectedWeightUnit is that unit, and Weight
        /// is the value in kilograms that the weight-based infusion formula uses. A code outside
        /// "k", "l" and "g" leaves all three as they were.
        /// </summary>
        private void SettingStandardWeight()
        {
            switch (patientDetails[ColumnStringDeclarations.WEIGHT_TYPE].ToSafeString())
            {
                case "k":
                    medicalInfusionCalculatorViewModel.DoseWeight = patientDetails[ColumnStringDeclarations.WEIGHT].ToSafeString();
                    medicalInfusionCalculatorViewModel.SelectedWeightUnit = toolboxViewModel.MedicalInfusionCalculator.WeightUnit
                        .Cast<LookupValue>().FirstOrDefault(w => w.Value.ToSafeString() == "kg");
                    medicalInfusionCalculatorViewModel.Weight = patientDetails[ColumnStringDeclarations.WEIGHT].ToSafeString();
                    break;
                case "l":
                    medicalInfusionCalculatorViewModel.DoseWeight = patientDetails[ColumnStringDeclarations.WEIGHT].ToSafeString();
                    medicalInfusionCalculatorViewModel.SelectedWeightUnit = toolboxViewModel.MedicalInfusionCalculator.WeightUnit
                        .Cast<LookupValue>().FirstOrDefault(w => w.Value.ToSafeString() == "lbs");
                    // Pounds are kept as entered for display, but Weight holds kilograms. For
                    // example, 150 lb becomes Math.Round(150 × 0.45359237, 4) = 68.0389.
                    medicalInfusionCalculatorViewModel.Weight = (Math.Round(patientDetails[ColumnStringDeclarations.WEIGHT].GetDouble() * 0.45359237, 4)).ToSafeString();
                    break;
                case "g":
                    {
                        // Grams are shown in kilograms in both fields. For example, 3500 g gives
                        // DoseWeight and Weight of 3.5, with the unit set to kg.
                        medicalInfusionCalculatorViewModel.DoseWeight = (Math.Round((Convert.ToDouble(patientDetails[ColumnStringDeclarations.WEIGHT])) / 1000, 4)).ToSafeString();
                        medicalInfusionCalculatorViewModel.SelectedWeightUnit = toolboxViewModel.MedicalInfusionCalculator.WeightUnit
                            .Cast<LookupValue>().FirstOrDefault(w => w.Value.ToSafeString() == "kg");
                        medicalInfusionCalculatorViewModel.Weight = (Math.Round(patientDetails[ColumnStringDeclarations.WEIGHT].GetDouble() / 1000, 4)).ToSafeString(); ;
                        break;
                    }
            }
        }

        #endregion Public Method

        #region Private Method

        /// <summary>
        /// Creates each child view model once per controller and binds its commands. The toolbox
        /// starts on the lookup page with the result list visible. The patient row is fetched
        /// before the calculator and Broselow sections because both read their weight defaults from
        /// it.
        /// </summary>
        private void AttachModel()
        {
            toolboxViewModel.OpenCommandText = "Open Patient Summary";

            toolboxViewModel.OpenPatientSummaryCommand = new RelayCommand<object>(OpenPatientSummaryCommand, (model) => CanOpenPatientSummaryCommand(model));
            toolboxViewModel.ImportPatientInformationCommand = new RelayCommand<ToolboxViewModel>(ImportPatientInformationCommand, (model) => CanImportPatientInformationCommand(model));

            #region FrequencyLookupViewModel

            toolboxViewModel.FrequencyLookupPage = true;
            toolboxViewModel.FrequencyLookup = new FrequencyLookupViewModel();
            frequencyLookupViewModel = toolboxViewModel.FrequencyLookup;
            frequencyLookupViewModel.IsPatientDetailsVisible = true;
            frequencyLookupViewModel.PatientInformationText = "Patient: ";

            frequencyLookupViewModel.SearchCommand = new RelayCommand<FrequencyLookupViewModel>(FrequencyLookupSearchCommand, (model) => CanFrequencyLookupSearchCommand(model));
            frequencyLookupViewModel.ClearCommand = new RelayCommand<FrequencyLookupViewModel>(FrequencyLookupClearCommand);
            frequencyLookupViewModel.AddEditPatientCommand = new RelayCommand<FrequencyLookupViewModel>(FrequencyLookupAddEditPatientCommand);
            // A double-click on a result row runs the same toggle as the Open button, switching
            // between the result list and the summary.
            frequencyLookupViewModel.MouseDoubleClickCommand = new RelayCommand<object>(OpenPatientSummaryCommand);

            #endregion FrequencyLookupViewModel

            #region MedicalInfusionCalculatorViewModel

            // Loaded by chartDetails.PTID at construction. ShowWindow refreshes it later only when
            // the weight data differs.
            patientDetails = toolboxService.GetPatientDetails(chartDetails.PTID);

            #region MedicalReport

            toolboxViewModel.MedicalReport = new MedicalReportViewModel();
            toolboxViewModel.MedicalReport.MedicalReportLoadCommand = new RelayCommand<object>(MedicalReportLoadCommand);

            #endregion MedicalReport

            #region MedicalInfusionCalculator

            toolboxViewModel.MedicalInfusionCalculator = new MedicalInfusionCalculatorViewModel();
            medicalInfusionCalculatorViewModel = toolboxViewModel.MedicalInfusionCalculator;
            // The weight-type lookup is loaded once. The Broselow tool copies the same entries as
            // its weight unit list below, so both pages match patient rows by the same Value
            // codes.
            medicalInfusionCalculatorViewModel.WeightType = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.WEIGHTTYPE));

            // Runs after WeightType is set and uses the patient row loaded above, so the
            // calculator opens with the patient's weight already filled in.
            SettingStandardWeight();
            medicalInfusionCalculatorViewModel.ResultUnitText = "mg";
            medicalInfusionCalculatorViewModel.ResultPerUnitText = "hr";

            // The listener is registered before SelectedSolveFor is first set, so the initial
            // "Dose" assignment can reach OnSolveForChanged. That handler sets the result labels
            // and input group for that mode whenever the view model raises the change.
            AddWeakEventListener(toolboxViewModel.MedicalInfusionCalculator, OnSolveForChanged, "SelectedSolveFor");
            medicalInfusionCalculatorViewModel.SelectedSolveFor = toolboxViewModel.MedicalInfusionCalculator.SolveForList.Cast<LookupValue>().FirstOrDefault(s => s.Value.ToSafeString() == "Dose");
            medicalInfusionCalculatorViewModel.CalculateCommand = new RelayCommand<object>(this.OnCalculateCommand, (sender) => CanCalculate(sender));
            medicalInfusionCalculatorViewModel.ClearFieldsCommand = new RelayCommand<object>((o) => OnClearFieldsCommand());
            // The Use This Dose button is enabled only while a positive result exists; see
            // CanUseThisDoseCommand.
            medicalInfusionCalculatorViewModel.UseThisDoseCommand = new RelayCommand<object>((o) => OnUseThisDoseCommand(), CanUseThisDoseCommand);

            #endregion MedicalInfusionCalculator

            #region Broselow
            toolboxViewModel.BroselowTool = new BroselowToolViewModel();
            toolboxViewModel.BroselowTool.WeightUnitLookup = new ObservableCollection<LookupValue>(medicalInfusionCalculatorViewModel.WeightType.Cast<LookupValue>());
            // The Broselow unit is the lookup entry whose Value equals the patient's weight type
            // code. When no entry matches it is null, and CanBroselowCalculateCommand then keeps
            // Calculate disabled for a typed weight.
            toolboxViewModel.BroselowTool.SelectedWeightUnit = toolboxViewModel.MedicalInfusionCalculator.WeightType
                  .Cast<LookupValue>().FirstOrDefault(w => w.Value.ToSafeString() == patientDetails[ColumnStringDeclarations.WEIGHT_TYPE].ToSafeString());
            toolboxViewModel.BroselowTool.PatientWeight = patientDetails[ColumnStringDeclarations.WEIGHT].ToSafeString();


            // Each Broselow command is paired with a can-execute check that reads the same view
            // model fields the handler uses.
            toolboxViewModel.BroselowTool.ColorCalculateCommand = new RelayCommand<BroselowToolViewModel>(this.BroselowCalculateCommand, (sender) => CanBroselowCalculateCommand(sender));
            toolboxViewModel.BroselowTool.ColorClearCommand = new RelayCommand<BroselowToolViewModel>(this.BroselowClearCommand, (sender) => CanBroselowClearCommand(sender));
            toolboxViewModel.BroselowTool.SelectProcedureCommand = new RelayCommand<object>(this.SelectProcedureCommand, (sender) => CanSelectProcedureCommand(sender));

            #endregion
        }

        #endregion MedicalInfusionCalculatorViewModel

        #region MedicalInfusionCalculatorMethods

        /// <summary>
        /// Copies the calculated volume into the chart and hides the toolbox. Dose mode copies
        /// ResultValue, its single "Volume to Administer" result. Weight-based Dose copies
        /// ResultValue1, the volume row under the prepared dose. Any other mode hides the dialog
        /// without changing chartDetails.Dose.
        /// </summary>
        private void OnUseThisDoseCommand()
        {
            switch (medicalInfusionCalculatorViewModel.SelectedSolveFor.Value.ToSafeString())
            {
                case "Dose":
                    chartDetails.Dose = medicalInfusionCalculatorViewModel.ResultValue;
                    break;
                case "Dose,weight based":
                    chartDetails.Dose = medicalInfusionCalculatorViewModel.ResultValue1;
                    break;
                default:
                    break;
            }
            toolboxViewModel.Hide();
        }

        private bool CanUseThisDoseCommand(object obj)
        {
            // Either result counts, because weight-based Dose fills both values while plain Dose
            // fills only ResultValue.
            if (medicalInfusionCalculatorViewModel.ResultValue.GetDecimal() > 0 || medicalInfusionCalculatorViewModel.ResultValue1.GetDecimal() > 0)
                return true;
            return false;
        }

        #endregion MedicalInfusionCalculatorMethods

        #region FrequencyLookup

        /// <summary>
        /// Wraps the string extension check with a user message, so callers only need to stop when
        /// it returns false.
        /// </summary>
        private bool IsValidSSN(string socialSecurityNumber)
        {
            if (!socialSecurityNumber.IsValidSSN())
            {
                messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidSSN, CustomDialogIcon.Information);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts month/day/year text split on '/'. It rejects a month above 12, a day above 31 or
        /// a year below 1900, then parses the date with the invariant "d" pattern (MM/dd/yyyy) and
        /// stores it in the dob field. For example, "13/01/2000" fails on the month and shows the
        /// message. Text with fewer than three parts, non-numeric parts or an impossible date such
        /// as 02/30/2000 throws, is caught below, and gets the same message.
        /// </summary>
        private bool IsValidDOB(string dateOfBirth)
        {
            try
            {
                //Format should be mm/dd/yyyy
                string[] result;
                bool isValid = false;
                result = dateOfBirth.Split('/');
                if (Convert.ToInt16(result[0]) > 12)
                {
                    isValid = false;
                }
                else if (Convert.ToInt16(result[1]) > 31)
                {
                    isValid = false;
                }
                else if (Convert.ToInt16(result[2]) < 1900)
                {
                    isValid = false;
                }
                else
                {
                    isValid = true;
                }

                if (isValid)
                {
                    dob = DateTime.ParseExact(dateOfBirth, "d", System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                else
                {
                    messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidDateOfBirth +
                       "\n\rFormat should be mm/dd/yyyy.", CustomDialogIcon.Information);
                    return false;
                }
            }
            catch
            {
                messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidDateOfBirth
                    + "\n\rFormat should be mm/dd/yyyy.", CustomDialogIcon.Information);
                return false;
            }
        }

        /// <summary>
        /// Criteria of the last search. FrequencyLookupSearchCommand compares the form against them
        /// to skip repeat searches, and a successful import sets them back to null.
        /// </summary>
        private string firstName = string.Empty;
        private string lastName = string.Empty;
        private string ssn = string.Empty;

        /// <summary>
        /// Chooses which remote lookup to run from the filled-in fields. SSN takes priority over
        /// name, then first name and DOB narrow the query. Invalid input produces a message and
        /// usually a null result. When the connection is not alive it returns null without a
        /// message.
        /// </summary>
        private DataTable GetFrequencyLookupSearchedData()
        {
            // The cache is updated before any validation. A later search with the same names and
            // SSN is then treated as a repeat, even when this call returned null.
            firstName = toolboxViewModel.FrequencyLookup.FirstName;
            lastName = toolboxViewModel.FrequencyLookup.LastName;
            ssn = toolboxViewModel.FrequencyLookup.SSN;

            if (communication.IsEmsConnectionAlive)
            {
                if (!string.IsNullOrEmpty(ssn.ToSafeString()))
                {
                    // An SSN that fails validation has already produced its message, so control
                    // drops to the final return null without trying a name lookup.
                    var validSSn = IsValidSSN(ssn);
                    if (validSSn)
                    {
                        // The names and DOB only narrow an SSN search when both first and last
                        // names are present. With just one of them the search is by SSN alone.
                        if (!string.IsNullOrEmpty(lastName.ToSafeString()) && !string.IsNullOrEmpty(firstName.ToSafeString()))
                        {
                            if (!string.IsNullOrEmpty(toolboxViewModel.FrequencyLookup.DOB.ToSafeString()))
                            {
                                if (IsValidDOB(toolboxViewModel.FrequencyLookup.DOB))
                                {
                                    // A parseable DOB in the future gets its own message. Control
                                    // then leaves this branch and reaches the SSN-only lookup
                                    // below.
                                    if (dob > DateTime.Now)
                                    {
                                        messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidDateOfBirth
                                            + "\n\r" + MessageDeclarations.InvalidDateOfBirth, CustomDialogIcon.Information);
                                    }
                                    else
                                    {
                                        return communication.LookupPatientSSN(ssn, lastName, firstName, dob);
                                    }
                                }
                            }
                            else
                            {
                                return communication.LookupPatientSSN(ssn, lastName, firstName);
                            }
                        }
                        return communication.LookupPatientSSN(ssn);
                    }
                }
                else if (!string.IsNullOrEmpty(lastName.ToSafeString()))
                {
                    if (!string.IsNullOrEmpty(firstName.ToSafeString()))
                    {
                        if (!string.IsNullOrEmpty(toolboxViewModel.FrequencyLookup.DOB.ToSafeString()))
                        {
                            if (IsValidDOB(toolboxViewModel.FrequencyLookup.DOB))
                            {
                                if (dob > DateTime.Now)
                                {
                                    messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidDateOfBirth
                                        + "\n\r" + MessageDeclarations.InvalidDateOfBirth, CustomDialogIcon.Information);
                                }
                                else
                                {
                                    return communication.LookupPatientName(lastName, firstName, dob);
                                }
                            }
                        }
                        else
                        {
                            return communication.LookupPatientName(lastName, firstName);
                        }
                    }
                    else
                    {
                        return communication.LookupPatientName(lastName);
                    }
                }
                else
                {
                    // Neither SSN nor last name was given, so no lookup runs and null is returned.
                    messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.FrequencyLookupSearch, CustomDialogIcon.Information);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the "Patient: " line from the selected row. It takes last name, first name, two
        /// address lines, city, state and ZIP in that order, skipping columns that are missing or
        /// empty. For example, LNAME "A", FNAME "B" and CITY "C" with no ZIP build "A, B, C, ",
        /// which becomes "Patient: A, B, C." A present ZIP is appended without a separator, so the
        /// else branch just adds the period. A row with none of these columns gives "Patient: ".
        /// </summary>
        private void ConstructPatientInformationText()
        {
            DataRowView patient = toolboxViewModel.FrequencyLookup.SelectedPatientDetails as DataRowView;
            if (patient != null)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append((CheckColumnDataExistance(patient, "LNAME")).ToSafeString().Length > 0 ? patient["LNAME"].ToSafeString() + ", " : string.Empty);
                sb.Append((CheckColumnDataExistance(patient, "FNAME")).ToSafeString().Length > 0 ? patient["FNAME"].ToSafeString() + ", " : string.Empty);
                sb.Append((CheckColumnDataExistance(patient, "ADDR1")).ToSafeString().Length > 0 ? patient["ADDR1"].ToSafeString() + ", " : string.Empty);
                sb.Append((CheckColumnDataExistance(patient, "ADDR2")).ToSafeString().Length > 0 ? patient["ADDR2"].ToSafeString() + ", " : string.Empty);
                sb.Append((CheckColumnDataExistance(patient, "CITY")).ToSafeString().Length > 0 ? patient["CITY"].ToSafeString() + ", " : string.Empty);
                sb.Append((CheckColumnDataExistance(patient, "STATE")).ToSafeString().Length > 0 ? patient["STATE"].ToSafeString() + ", " : string.Empty);
                sb.Append((CheckColumnDataExistance(patient, ColumnStringDeclarations.ZIP)).ToSafeString().Length > 0 ? patient[ColumnStringDeclarations.ZIP].ToSafeString() : string.Empty);

                string finalString = string.Empty;
                if (sb.ToSafeString().EndsWith(", "))
                {
                    finalString = sb.ToString().Substring(0, sb.ToString().Length - 2) + ".";
                }
                else if (sb.ToString().Length > 0)
                {
                    finalString = sb + ".";
                }

                toolboxViewModel.FrequencyLookup.PatientInformationText = "Patient: " + finalString;
            }
        }

        /// <summary>
        /// The column is checked first because a DataRowView indexer throws for a column its table
        /// does not have, and lookup results may not carry every address column.
        /// </summary>
        private static string CheckColumnDataExistance(DataRowView rowName, string columnName)
        {
            if (rowName.DataView.Table.Columns.Contains(columnName))
            {
                return rowName[columnName].ToSafeString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Fetches the full patient record for the selected row's PTID through the communication
        /// service. An empty PTID returns null, which FillPatientInformation treats as nothing to
        /// show.
        /// </summary>
        private DataSet GetPatientInformation()
        {
            DataRowView patient = toolboxViewModel.FrequencyLookup.SelectedPatientDetails as DataRowView;
            if (patient["PTID"].ToSafeString().Length > 0)
            {
                return communication.GetPatientInfo(int.Parse(patient["PTID"].ToSafeString()), _connectionManager);
            }
            return null;
        }

        /// <summary>
        /// Routes each returned table to the summary, history, medications or allergies grid by its
        /// upper-cased name. Tables with other names are ignored, and a later table with the same
        /// name replaces an earlier one. Grids with no matching table stay null because
        /// OpenPatientSummaryCommand cleared them just before.
        /// </summary>
        private void FillPatientInformation(DataSet dataSet)
        {
            if (dataSet != null && dataSet.Tables.Count > 0)
            {
                for (int m = 0; m < dataSet.Tables.Count; m++)
                {
                    DataTable dataTable = dataSet.Tables[m];
                    if (dataTable.TableName.ToUpper() == TableStringDeclarations.PT_SUMMARY)
                    {
                        toolboxViewModel.FrequencyLookup.PatientSummary = dataSet.Tables[m];
                    }
                    else if (dataTable.TableName.ToUpper() == TableStringDeclarations.PT_HISTORY)
                    {
                        toolboxViewModel.FrequencyLookup.PatientHistory = dataSet.Tables[m];
                    }
                    else if (dataTable.TableName.ToUpper() == TableStringDeclarations.PT_MEDS)
                    {
                        toolboxViewModel.FrequencyLookup.PatientMedications = dataSet.Tables[m];
                    }
                    else if (dataTable.TableName.ToUpper() == TableStringDeclarations.PT_ALLERGIES)
                    {
                        toolboxViewModel.FrequencyLookup.PatientAllergies = dataSet.Tables[m];
                    }
                }
            }
        }

        /// <summary>
        /// Toggles between the search results and the selected patient's summary. The four grids
        /// are cleared first, so a summary never shows another patient's tables. Going to the
        /// summary fetches the record; going back only resets the labels and visibility.
        /// </summary>
        private void OpenPatientSummaryCommand(object model)
        {
            toolboxViewModel.FrequencyLookup.PatientSummary = null;
            toolboxViewModel.FrequencyLookup.PatientHistory = null;
            toolboxViewModel.FrequencyLookup.PatientMedications = null;
            toolboxViewModel.FrequencyLookup.PatientAllergies = null;
            if (toolboxViewModel.FrequencyLookup.IsPatientDetailsVisible)
            {
                toolboxViewModel.OpenCommandText = "Back to Search Results";
                toolboxViewModel.FrequencyLookup.IsPatientDetailsVisible = false;
                toolboxViewModel.FrequencyLookup.IsPatientSummaryVisible = true;
                ConstructPatientInformationText();
                FillPatientInformation(GetPatientInformation());
            }
            else
            {
                toolboxViewModel.OpenCommandText = "Open Patient Summary";
                toolboxViewModel.FrequencyLookup.IsPatientDetailsVisible = true;
                toolboxViewModel.FrequencyLookup.IsPatientSummaryVisible = false;
                toolboxViewModel.FrequencyLookup.PatientInformationText = string.Empty;
            }
        }

        private bool CanOpenPatientSummaryCommand(object model)
        {
            if (toolboxViewModel.FrequencyLookup.SelectedPatientDetails != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Imports the selected search result into the current chart. Any patient already on the
        /// chart is detached first. The local database connection is closed during ImportPatient
        /// and reopened by chartService in the finally block, whether or not the import throws.
        /// Afterwards the ages of the imported patient and of the chart's related patients are
        /// recomputed and saved. Then PatientInformationOpen is raised, and the search form and
        /// cache are cleared before the toolbox closes.
        /// </summary>
        private void ImportPatientInformationCommand(ToolboxViewModel model)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            DataRowView patient = toolboxViewModel.FrequencyLookup.SelectedPatientDetails as DataRowView;

            try
            {
                if (chartDetails.PTID > 0)
                {
                    // A PTID of zero or less means the chart has no patient yet, so there is
                    // nothing to detach.
                    ResetTableBasedOnPatientDeletion(chartDetails.PTID, chartDetails.PRID);
                }
                toolboxService.CloseDatabaseConnection();

                communication.ImportPatient(int.Parse(patient[ColumnStringDeclarations.PTID].ToSafeString()), int.Parse(chartDetails.PRID.ToSafeString()), _connectionManager);
            }
            catch (IOException ex)
            {
                throw ex;
            }
            finally
            {
                chartService.OpenConnection();
            }
            // Reads back the imported patient by the PTID from the search row, not from
            // chartDetails, so the new row is used even if chartDetails has not been updated.
            var patientDetail = toolboxService.GetPatientDetails(patient[ColumnStringDeclarations.PTID].GetDecimal());
            if (!string.IsNullOrEmpty(patientDetail[ColumnStringDeclarations.DOB].ToSafeString()))
            {
                CalculateAgeFromDob(patientDetail);
                chartService.SavePatientDetails(patientDetail, ColumnStringDeclarations.SQL_PT_MAIN_ID, TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID);
            }

            // Related patients on the same chart also have their ages recomputed and saved. Rows
            // without a DOB are skipped, as for the main patient.
            patientInformationService.GetRelativeInformation(chartDetails.PRID).ForEach(p =>
            {
                var relativePatientDetails = toolboxService.GetPatientDetails(p.PTID);
                if (!string.IsNullOrEmpty(relativePatientDetails[ColumnStringDeclarations.DOB].ToSafeString()))
                {
                    CalculateAgeFromDob(relativePatientDetails);
                    chartService.SavePatientDetails(relativePatientDetails, ColumnStringDeclarations.SQL_PT_MAIN_ID, TableStringDeclarations.PT_MAIN, ColumnStringDeclarations.PTID);
                }
            });

            if (PatientInformationOpen != null)
            {
                PatientInformationOpen(patientDetail);
            }

            // Clearing both the form fields and the cached criteria means the next search always
            // runs, even with the same names.
            toolboxViewModel.FrequencyLookup.PatientDetails.Clear();
            frequencyLookupViewModel.FirstName = null;
            frequencyLookupViewModel.LastName = null;
            frequencyLookupViewModel.SSN = null;
            firstName = null;
            lastName = null;
            ssn = null;
            toolboxViewModel.Close();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Hook run at the end of ResetTableBasedOnPatientDeletion with the patient tables, the
        /// chart-patient tables and whether patient rows were deleted. It does nothing unless the
        /// owner replaces it.
        /// </summary>
        internal Action<string[], string[], bool> UpdateChartsTableAfterDeletePatient = new Action<string[], string[], bool>((ptidTables, pridTables, isNeedToClearPTIDTables) =>
        {
        });

        /// <summary>
        /// Detaches the current patient from the chart. The PTID and PTRUN_ID on the chart's
        /// PR_MAIN row are set to null and saved. The patient's own table rows are deleted only
        /// when GetPatientChartCount returns zero. The chart-to-patient rows for this chart are
        /// always deleted. The cached PR_MAIN table is then reloaded, and the hook is run so other
        /// views can refresh.
        /// </summary>
        private void ResetTableBasedOnPatientDeletion(decimal ptid, decimal prid)
        {
            var patientTables = OptiMobileContext.Current.PatientTablesToDeleteOnPatientDeletion;
            var prPatientTables = OptiMobileContext.Current.PrPatientTablesToDeleteOnPatientDeletion;

            var prMainRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID } });
            prMainRow[ColumnStringDeclarations.PTID] = null;
            prMainRow[ColumnStringDeclarations.PTRUN_ID] = null;

            chartService.SaveTableRow(prMainRow, TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID, string.Empty);

            // The detach above is saved before this count is taken. A zero count then means the
            // patient's own rows can be removed as well.
            var isNeedToClearPatientTables = chartService.GetPatientChartCount(ptid) == 0;
            if (isNeedToClearPatientTables)
            {
                patientInformationService.DeletePatientFromPatientTables(ptid, patientTables);
            }

            patientInformationService.DeletePatientFromPrPatientTables(prid, prPatientTables);

            OptiMobileContext.Current.PrMainDataTable = chartService.GetDataTable(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>());

            UpdateChartsTableAfterDeletePatient(patientTables, prPatientTables, isNeedToClearPatientTables);
        }

        /// <summary>
        /// Recomputes AGE and AGE_TYPE from DOB, choosing the coarsest unit that fits. The DOB is
        /// truncated to its date, so its time is midnight. The hours branch therefore always stores
        /// age 0 with type "h", for a birth today. Ages under a month are in days, under a year in
        /// months, and from 365 days on in years. A future DOB clears the age. If no branch
        /// matches, the row's existing age and type are written back.
        /// </summary>
        private static void CalculateAgeFromDob(TableRow ptMain)
        {
            DateTime dob = Convert.ToDateTime(ptMain[ColumnStringDeclarations.DOB]).Date;
            TimeSpan difference = DateTime.Now.Subtract(dob);

            double currentAge = ptMain[ColumnStringDeclarations.AGE].GetDouble();
            string currentAgeType = ptMain[ColumnStringDeclarations.AGE_TYPE].ToSafeString();
            if (difference.TotalHours < 0)
            {
                SetAge(ptMain, 0, string.Empty);
                return;
            }

            DateDifference rslt = new DateDifference(dob, DateTime.Now.Date);
            if (difference.TotalHours >= 0 && difference.TotalHours < 25)
            {
                currentAge = Math.Floor(difference.TotalHours);
                if (dob.Hour == 0 && dob.Minute == 0 && dob.Second == 0)
                    currentAge = 0;
                currentAgeType = "h";
            }
            else if (difference.TotalDays >= 1 && (rslt.Months <= 0 && rslt.Years <= 0))
            {
                currentAge = rslt.Days;
                currentAgeType = "d";
            }
            else if (rslt.Years <= 0)
            {
                currentAge = rslt.Months;
                currentAgeType = "m";
            }
            else if (difference.TotalDays >= 365)
            {
                currentAgeType = "y";
                int leapDay = 0;

                // A leap year of birth counts only when the birth falls before March, because only
                // then does its 29 February lie after the birth.
                if (DateTime.IsLeapYear(dob.Year) && dob.Month < 3)
                    leapDay = 1;

                int i = dob.Year + 1;
                while (i <= DateTime.Now.Year)
                {
                    if (DateTime.IsLeapYear(i))
                        leapDay++;
                    i++;
                }

                // Leap days are removed before dividing by 365. For example, 3,660 days with 3
                // leap days counted gives floor((3660 − 3) / 365) = floor(10.02) = 10 years.
                currentAge = Math.Floor((difference.Days - leapDay) / 365.0);
            }
            SetAge(ptMain, currentAge, currentAgeType);

        }

        /// <summary>
        /// An empty type with age zero is the future-DOB case, which stores a null age. Any other
        /// age is stored as text, for example 10 as "10".
        /// </summary>
        private static void SetAge(TableRow ptMain, double currentAge, string CurrentAgeType)
        {
            ptMain.AcceptChanges();
            ptMain[ColumnStringDeclarations.AGE_TYPE] = CurrentAgeType;
            ptMain[ColumnStringDeclarations.AGE] = (string.IsNullOrEmpty(CurrentAgeType) && currentAge == 0) ? null : Convert.ToString(currentAge);
        }

        /// <summary>
        /// The report is rebuilt each time its page is loaded, so it reflects the chart as
        /// currently saved.
        /// </summary>
        private void MedicalReportLoadCommand(object model)
        {
            CreateMedicalReport();
        }

        private bool CanImportPatientInformationCommand(ToolboxViewModel model)
        {
            if (toolboxViewModel.FrequencyLookup.SelectedPatientDetails != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs a search from the lookup form. It needs the connection to open, then checks the DOB
        /// in three ways: general parse, the month/day/year rules, and not in the future. A search
        /// runs only when names or SSN differ from the last search; otherwise the view just returns
        /// from the summary to the result list. Exceptions from the lookup are shown as messages
        /// and the wait cursor is cleared.
        /// </summary>
        private void FrequencyLookupSearchCommand(FrequencyLookupViewModel model)
        {
            if (communication.OpenConnection())
            {
                if (!string.IsNullOrEmpty(toolboxViewModel.FrequencyLookup.DOB))
                {
                    DateTime dateValue;
                    if (!DateTime.TryParse(toolboxViewModel.FrequencyLookup.DOB.ToSafeString(), out dateValue))
                    {
                        messageBoxService.ShowOk(StringDeclarations.Information, "Invalid Date.",
                            CustomDialogIcon.Information);
                        return;
                    }
                    if (IsValidDOB(toolboxViewModel.FrequencyLookup.DOB))
                    {
                        if (dateValue > DateTime.Now)
                        {
                            messageBoxService.ShowOk(StringDeclarations.Information,
                                        MessageDeclarations.ValidDateOfBirth
                                        + "\n\r" + MessageDeclarations.InvalidDateOfBirth, CustomDialogIcon.Information);
                            return;
                        }
                    }
                    else
                        return;
                }
                if (firstName != toolboxViewModel.FrequencyLookup.FirstName || lastName != toolboxViewModel.FrequencyLookup.LastName || ssn != toolboxViewModel.FrequencyLookup.SSN)
                {
                    try
                    {
                        toolboxViewModel.SetWaitCursor(true);
                        toolboxViewModel.FrequencyLookup.PatientDetails = GetFrequencyLookupSearchedData();

                        toolboxViewModel.SetWaitCursor(false);
                    }
                    catch (Exception ex)
                    {
                        toolboxViewModel.SetWaitCursor(false);
                        messageBoxService.ShowOk(StringDeclarations.Information, ex.Message.ToSafeString(), CustomDialogIcon.Information);
                    }
                    // New results make any open summary stale, so the view goes back to the result
                    // list.
                    if (toolboxViewModel.FrequencyLookup.IsPatientSummaryVisible)
                    {
                        toolboxViewModel.OpenCommandText = "Open Patient Summary";
                        toolboxViewModel.FrequencyLookup.IsPatientDetailsVisible = true;
                        toolboxViewModel.FrequencyLookup.IsPatientSummaryVisible = false;
                        toolboxViewModel.FrequencyLookup.PatientInformationText = string.Empty;
                    }
                }
                else
                {
                    toolboxViewModel.OpenCommandText = "Open Patient Summary";
                    toolboxViewModel.FrequencyLookup.IsPatientDetailsVisible = true;
                    toolboxViewModel.FrequencyLookup.IsPatientSummaryVisible = false;
                    toolboxViewModel.FrequencyLookup.PatientInformationText = string.Empty;
                }

                // A null result means validation failed and a message was already shown. Only an
                // actual empty table reports that nothing matched.
                if (toolboxViewModel.FrequencyLookup.PatientDetails != null && toolboxViewModel.FrequencyLookup.PatientDetails.Rows.Count == 0)
                {
                    messageBoxService.ShowOk(StringDeclarations.Information, "No matching patient(s) found.", CustomDialogIcon.Information);
                }
            }
            else
            {
                messageBoxService.ShowOk(StringDeclarations.Information, communication.ConnectionException.Message.ToSafeString(), CustomDialogIcon.Information);
            }
        }

        private bool CanFrequencyLookupSearchCommand(FrequencyLookupViewModel model)
        {
            // Search is enabled when there is a last name or an SSN, the two entry points
            // GetFrequencyLookupSearchedData accepts.
            if (string.IsNullOrEmpty(toolboxViewModel.FrequencyLookup.LastName) && string.IsNullOrEmpty(toolboxViewModel.FrequencyLookup.SSN))
            {
                return false;
            }
            return true;
        }

        private void FrequencyLookupClearCommand(FrequencyLookupViewModel model)
        {
            toolboxViewModel.FrequencyLookup.FirstName = string.Empty;
            toolboxViewModel.FrequencyLookup.LastName = string.Empty;
            toolboxViewModel.FrequencyLookup.DOB = string.Empty;
            toolboxViewModel.FrequencyLookup.SSN = string.Empty;
        }

        /// <summary>
        /// Hands the typed search fields to an add/edit patient screen. DOB and SSN pass the same
        /// checks as a search before anything opens. Only when a listener is attached is the
        /// toolbox hidden and PatientDetailsOpenEvent raised with a new view model marked as opened
        /// from the toolbox. With no listener, nothing happens after validation.
        /// </summary>
        private void FrequencyLookupAddEditPatientCommand(FrequencyLookupViewModel model)
        {
            if (!string.IsNullOrEmpty(toolboxViewModel.FrequencyLookup.DOB))
            {
                DateTime dateValue;
                if (!DateTime.TryParse(toolboxViewModel.FrequencyLookup.DOB.ToSafeString(), out dateValue))
                {
                    messageBoxService.ShowOk(StringDeclarations.Information,
                        "Invalid Date.", CustomDialogIcon.Information);
                    return;
                }
                if (IsValidDOB(toolboxViewModel.FrequencyLookup.DOB))
                {
                    if (dateValue > DateTime.Now)
                    {
                        messageBoxService.ShowOk(StringDeclarations.Information,
                                    MessageDeclarations.ValidDateOfBirth
                                    + "\n\r" + MessageDeclarations.InvalidDateOfBirth, CustomDialogIcon.Information);
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            if (!string.IsNullOrEmpty(toolboxViewModel.FrequencyLookup.SSN))
            {
                var validSSn = IsValidSSN(toolboxViewModel.FrequencyLookup.SSN);
                if (!validSSn)
                {
                    return;
                }
            }
            if (PatientDetailsOpenEvent != null)
            {
                toolboxViewModel.Hide();
                PatientInformationViewModel paramPatientInformationViewModel = new PatientInformationViewModel();
                paramPatientInformationViewModel.IsOpenedFromToolBox = true;
                paramPatientInformationViewModel.FName = frequencyLookupViewModel.FirstName;
                paramPatientInformationViewModel.LName = frequencyLookupViewModel.LastName;
                paramPatientInformationViewModel.DOB = frequencyLookupViewModel.DOB;
                paramPatientInformationViewModel.SSN = frequencyLookupViewModel.SSN;

                PatientDetailsOpenEvent(paramPatientInformationViewModel);
            }
        }

        /// <summary>
        /// Shows the report page and fetches the chart's report XML while the chart database
        /// connection is closed. During the fetch the global upload flag is set, and every other
        /// open chart's view model is marked as uploading. The current chart is identified by its
        /// mapped PRID and skipped. The finally block reopens the connection, clears the flags on
        /// the same charts and restores the cursor, even when the fetch or transform throws.
        /// </summary>
        private void CreateMedicalReport()
        {
            toolboxViewModel.MedicalReportPage = true;
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                OptiMobileContext.Current.IsChartUploading = true;

                OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(m =>
                {
                    if (OptiMobileContext.Current.ChartViewModels[m].GetDecimal() != chartDetails.PRID)
                    {
                        m.IsChartUploading = true;
                    }
                });

                chartService.CloseConnection();
                xmlDoc = null;
                index = 0;
                GetXmlDocument();
                // A positive index equal to the attempt limit means every retry failed. For
                // example, with 3 attempts configured, four failing calls leave index at 3, this
                // message is shown, and xmlDoc stays null so no transform runs.
                if (index > 0 && index == OptiMobileContext.Current.UploadWaitAttempts)
                {
                    messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.UploadPrintAvoidMessage, CustomDialogIcon.Information);
                }
                if (xmlDoc != null)
                    TransformXSL(xmlDoc.InnerXml);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                messageBoxService.ShowOk(StringDeclarations.Information, ex.Message, CustomDialogIcon.Information);
            }
            finally
            {
                chartService.OpenConnection();
                OptiMobileContext.Current.IsChartUploading = false;

                OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(m =>
                {

                    if (OptiMobileContext.Current.ChartViewModels[m].GetDecimal() != chartDetails.PRID)
                    {
                        m.IsChartUploading = false;
                    }
                });
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Fetches the report XML for the chart's PRID and retries recursively on IOException. Each
        /// retry waits UploadWaitTime and increments index until it reaches UploadWaitAttempts, so
        /// up to attempts + 1 calls are made. Any other exception propagates to
        /// CreateMedicalReport's catch.
        /// </summary>
        private void GetXmlDocument()
        {
            try
            {
                xmlDoc = communication.GetXmlDocument((int)chartDetails.PRID, _connectionManager);
            }
            catch (IOException)
            {
                if (index < (OptiMobileContext.Current.UploadWaitAttempts))
                {
                    Thread.Sleep(OptiMobileContext.Current.UploadWaitTime);
                    index++;
                    GetXmlDocument();
                }
            }
        }

        /// <summary>
        /// Renders the report by loading the XSL text from the toolbox service and transforming the
        /// XML string into HTML for the view. With no XSL data, a blank body in the theme colour is
        /// loaded and the user is told. Malformed XSL shows a message and rethrows to
        /// CreateMedicalReport, which shows the exception text as well.
        /// </summary>
        private void TransformXSL(string xmlValue)
        {
            try
            {
                XslCompiledTransform xslCompiledTransform = new XslCompiledTransform();
                string xslData = toolboxService.GetMedicalReportXslData();
                if (!string.IsNullOrEmpty(xslData))
                {
                    try
                    {
                        // A null XmlResolver stops the reader fetching external resources
                        // referenced by the sheet. The XML reader below is set up the same way.
                        xslCompiledTransform.Load(new XmlTextReader(new StringReader(xslData)) { XmlResolver = null });
                    }
                    catch (XmlException xmlex)
                    {
                        messageBoxService.ShowOk(StringDeclarations.Information, "The XSL file data is not in proper format to generate Medical Report.",
                            CustomDialogIcon.Information);
                        throw xmlex;
                    }
                }
                else
                {
                    string htmlString = string.Format("<body bgcolor={0}></body>", backgroundColor);
                    toolboxViewModel.View.LoadHtmlValue(htmlString);
                    messageBoxService.ShowOk(StringDeclarations.Information, "It is required to have XSL file data to generate Medical Report.", CustomDialogIcon.Information);
                    return;
                }

                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.OmitXmlDeclaration = true;
                // Fragment conformance with no XML declaration lets the output start directly with
                // HTML markup, whether or not it has a single root.
                xmlWriterSettings.ConformanceLevel = ConformanceLevel.Fragment;
                xmlWriterSettings.CloseOutput = false;

                StringBuilder sb = new StringBuilder();
                XmlWriter textWriter = XmlWriter.Create(sb, xmlWriterSettings);

                xslCompiledTransform.Transform(new XmlTextReader(new StringReader(xmlValue)) { XmlResolver = null }, textWriter);
                string reportHtml = sb.ToString();

                toolboxViewModel.MedicalReport.MedicalReportData = reportHtml;
                toolboxViewModel.View.LoadHtmlValue(toolboxViewModel.MedicalReport.MedicalReportData);
            }
            catch (XsltException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Resets every calculator input and result row, then lights up the input group and result
        /// labels for the current solve-for mode. Weight fields (DoseWeight, Weight and the weight
        /// unit) are not cleared, so the patient's weight survives a clear. Modes are matched on
        /// Value here, but the Use This Dose rule at the end checks Display and the sender stored
        /// by ShowWindow.
        /// </summary>
        private object OnClearFieldsCommand()
        {
            medicalInfusionCalculatorViewModel.SelectedDoseUnitValue = null;
            medicalInfusionCalculatorViewModel.SelectedDoseUnitForConcentration = null;
            medicalInfusionCalculatorViewModel.VolumeOnHand = null;
            medicalInfusionCalculatorViewModel.DoseVolume = null;
            medicalInfusionCalculatorViewModel.SelectedDoseUnitForConcentration = null;
            medicalInfusionCalculatorViewModel.DoseDesired = null;
            medicalInfusionCalculatorViewModel.SelectedUnitForDoseDesired = null;
            medicalInfusionCalculatorViewModel.OverTime = null;
            medicalInfusionCalculatorViewModel.Dripfactor = null;
            medicalInfusionCalculatorViewModel.DripsKnowValue = null;
            medicalInfusionCalculatorViewModel.DripsTime = null;
            medicalInfusionCalculatorViewModel.IsSelectedDose = false;
            medicalInfusionCalculatorViewModel.IsSelectDoseWeightBased = false;
            medicalInfusionCalculatorViewModel.IsSelectedInfusion = false;
            medicalInfusionCalculatorViewModel.IsSelectedInfusionWeigthBased = false;
            medicalInfusionCalculatorViewModel.IsSelectedDrips = false;
            medicalInfusionCalculatorViewModel.ResultText = null;
            medicalInfusionCalculatorViewModel.ResultValueVisibility = false;
            medicalInfusionCalculatorViewModel.ResultValue = null;
            medicalInfusionCalculatorViewModel.ResultUnitTextVisibility = false;
            medicalInfusionCalculatorViewModel.ResultUnitText = null;
            medicalInfusionCalculatorViewModel.PerTextVisibility = false;
            medicalInfusionCalculatorViewModel.ResultPerUnitTextVisibility = false;
            medicalInfusionCalculatorViewModel.ResultPerUnitText = null;
            medicalInfusionCalculatorViewModel.ResultText1 = null;
            medicalInfusionCalculatorViewModel.ResultValue1Visibility = false;
            medicalInfusionCalculatorViewModel.ResultValue1 = null;
            medicalInfusionCalculatorViewModel.ResultUnitText1Visibility = false;
            medicalInfusionCalculatorViewModel.ResultUnitText1 = null;
            medicalInfusionCalculatorViewModel.PerText1Visibility = false;
            medicalInfusionCalculatorViewModel.ResultPerUnitText1Visibility = false;
            medicalInfusionCalculatorViewModel.ResultPerUnitText1 = null;
            medicalInfusionCalculatorViewModel.ResultText2 = null;
            medicalInfusionCalculatorViewModel.ResultValue2Visibility = false;
            medicalInfusionCalculatorViewModel.ResultValue2 = null;
            medicalInfusionCalculatorViewModel.ResultUnitText2Visibility = false;
            medicalInfusionCalculatorViewModel.ResultUnitText2 = null;
            medicalInfusionCalculatorViewModel.PerText2Visibility = false;
            medicalInfusionCalculatorViewModel.ResultPerUnitText2Visibility = false;
            medicalInfusionCalculatorViewModel.ResultPerUnitText2 = null;

            // Each mode shows only the result rows OnCalculateCommand fills for it. For example,
            // Infusion shows mL/min and gtt/min, and weight-based Infusion shows a dose row plus
            // mL/min and gtt/min rows.
            switch (medicalInfusionCalculatorViewModel.SelectedSolveFor.Value.ToSafeString())
            {
                case "Dose":
                    medicalInfusionCalculatorViewModel.IsSelectedDose = true;
                    medicalInfusionCalculatorViewModel.ResultText = "Volume to Administer:";
                    medicalInfusionCalculatorViewModel.ResultValueVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitTextVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText = "mL";
                    break;
                case "Dose,weight based":
                    medicalInfusionCalculatorViewModel.IsSelectDoseWeightBased = true;
                    medicalInfusionCalculatorViewModel.ResultText = "Prepare Dose of:";
                    medicalInfusionCalculatorViewModel.ResultValueVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitTextVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultText1 = "Volume to Administer:";
                    medicalInfusionCalculatorViewModel.ResultValue1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText1 = "mL";
                    break;
                case "Infusion":
                    medicalInfusionCalculatorViewModel.IsSelectedInfusion = true;
                    medicalInfusionCalculatorViewModel.ResultText = "Volume to Administer:";
                    medicalInfusionCalculatorViewModel.ResultValueVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitTextVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText = "mL";
                    medicalInfusionCalculatorViewModel.PerTextVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitTextVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitText = "min";
                    medicalInfusionCalculatorViewModel.ResultText1 = "Infusion Rate:";
                    medicalInfusionCalculatorViewModel.ResultValue1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText1 = "gtt";
                    medicalInfusionCalculatorViewModel.PerText1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitText1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitText1 = "min";
                    break;
                case "Infusion,weight based":
                    medicalInfusionCalculatorViewModel.IsSelectedInfusionWeigthBased = true;
                    medicalInfusionCalculatorViewModel.ResultText = "Dose to Infuse:";
                    medicalInfusionCalculatorViewModel.ResultValueVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitTextVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultText1 = "Volume Rate:";
                    medicalInfusionCalculatorViewModel.ResultValue1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText1 = "mL";
                    medicalInfusionCalculatorViewModel.PerText1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitText1Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitText1 = "min";
                    medicalInfusionCalculatorViewModel.ResultText2 = "Drip Rate:";
                    medicalInfusionCalculatorViewModel.ResultValue2Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText2Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText2 = "gtt";
                    medicalInfusionCalculatorViewModel.PerText2Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitText2Visibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitText2 = "min";
                    break;
                case "Drips":
                    medicalInfusionCalculatorViewModel.IsSelectedDrips = true;
                    medicalInfusionCalculatorViewModel.ResultText = "The infusion rate (gtts/min) is:";
                    medicalInfusionCalculatorViewModel.ResultValueVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitTextVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultUnitText = "gtts";
                    medicalInfusionCalculatorViewModel.PerTextVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitTextVisibility = true;
                    medicalInfusionCalculatorViewModel.ResultPerUnitText = "min";
                    break;
                default:
                    break;
            }
            // Reapplies the ShowWindow rule so a mode change hides or shows Use This Dose
            // consistently for Medication and Titrate callers.
            toolboxViewModel.MedicalInfusionCalculator.IsUseThisDoseVisible = false;
            if (isMedOrTitrate.ToSafeString() == "Medication" || isMedOrTitrate.ToSafeString() == "Titrate")
            {
                if(medicalInfusionCalculatorViewModel.SelectedSolveFor.Display=="Dose" ||
                    medicalInfusionCalculatorViewModel.SelectedSolveFor.Display=="Dose,weight based")
                {
                    toolboxViewModel.MedicalInfusionCalculator.IsUseThisDoseVisible = true;
                }
            }
            return null;
        }

        /// <summary>
        /// Computes results in decimal, rounded to four places, for the selected mode. Later
        /// results are built from the rounded text of earlier ones, so rounding carries forward.
        /// Drip results are rounded to whole drops. A non-numeric entry makes Convert.ToDecimal
        /// throw, and a zero divisor throws DivideByZeroException, out of this method.
        /// </summary>
        private void OnCalculateCommand(object sender)
        {
            switch (medicalInfusionCalculatorViewModel.SelectedSolveFor.Value.ToSafeString())
            {
                case "Dose":
                    {
                        // Volume = dose volume × volume on hand ÷ dose unit value. For example, 50
                        // × 10 ÷ 100 = 5 mL.
                        medicalInfusionCalculatorViewModel.ResultValue = Math.Round(Convert.ToDecimal(medicalInfusionCalculatorViewModel.DoseVolume) * Convert.ToDecimal(medicalInfusionCalculatorViewModel.VolumeOnHand) / Convert.ToDecimal(medicalInfusionCalculatorViewModel.SelectedDoseUnitValue), 4).ToSafeString();
                        break;
                    }
                case "Dose,weight based":
                    {
                        double weight;
                        // Only a pound entry is converted. For example, 22 lb becomes 9.97903214
                        // kg; with 2 per kg, the dose is 19.95806428, shown as 19.9581.
                        if (medicalInfusionCalculatorViewModel.SelectedWeightUnit.Value.ToSafeString().Equals("lbs"))
                            weight = Convert.ToDouble(medicalInfusionCalculatorViewModel.DoseWeight) * 0.45359237;
                        else
                            weight = Convert.ToDouble(medicalInfusionCalculatorViewModel.DoseWeight);

                        medicalInfusionCalculatorViewModel.ResultValue = Math.Round(Convert.ToDecimal(medicalInfusionCalculatorViewModel.DoseDesired) * Convert.ToDecimal(weight), 4).ToSafeString();
                        medicalInfusionCalculatorViewModel.ResultUnitText = medicalInfusionCalculatorViewModel.SelectedUnitForDoseDesired.Value.ToSafeString();
                        // The volume comes from the rounded dose above. For example, 19.9581 × 10
                        // ÷ 100 = 1.99581, shown as 1.9958 mL.
                        medicalInfusionCalculatorViewModel.ResultValue1 = Math.Round(Convert.ToDecimal(medicalInfusionCalculatorViewModel.ResultValue) * Convert.ToDecimal(medicalInfusionCalculatorViewModel.VolumeOnHand) / Convert.ToDecimal(medicalInfusionCalculatorViewModel.SelectedDoseUnitValue), 4).ToSafeString();
                        break;
                    }
                case "Infusion":
                    {
                        // mL rate = volume on hand × (dose ÷ time) ÷ dose unit value. For example,
                        // 250 × (2 ÷ 1) ÷ 500 = 1, and with drip factor 60 the drip rate is 60
                        // gtt/min.
                        medicalInfusionCalculatorViewModel.ResultValue = Math.Round(Convert.ToDecimal(medicalInfusionCalculatorViewModel.VolumeOnHand) * (Convert.ToDecimal(medicalInfusionCalculatorViewModel.DoseDesired) / Convert.ToDecimal(medicalInfusionCalculatorViewModel.OverTime)) / Convert.ToDecimal(medicalInfusionCalculatorViewModel.SelectedDoseUnitValue), 4).ToSafeString();
                        medicalInfusionCalculatorViewModel.ResultValue1 = Math.Round(Convert.ToDecimal(medicalInfusionCalculatorViewModel.ResultValue) * Convert.ToDecimal(medicalInfusionCalculatorViewModel.Dripfactor)).ToSafeString();
                        break;
                    }
                case "Infusion,weight based":
                    {
                        // Uses the kilogram Weight field from SettingStandardWeight, not
                        // DoseWeight. For example, 5 per kg × 70 kg = 350. Over time 60, volume
                        // 250 and unit value 400 then give 3.6458 mL/min and round(218.748) = 219
                        // gtt/min.
                        medicalInfusionCalculatorViewModel.ResultValue = Math.Round(Convert.ToDecimal(medicalInfusionCalculatorViewModel.DoseDesired) * Convert.ToDecimal(medicalInfusionCalculatorViewModel.Weight), 4).ToSafeString();
                        medicalInfusionCalculatorViewModel.ResultUnitText = medicalInfusionCalculatorViewModel.SelectedUnitForDoseDesired.Value.ToSafeString();
                        medicalInfusionCalculatorViewModel.ResultValue1 = Math.Round(
                            (Convert.ToDecimal(medicalInfusionCalculatorViewModel.VolumeOnHand) * (Convert.ToDecimal(medicalInfusionCalculatorViewModel.ResultValue) /
                                Convert.ToDecimal(medicalInfusionCalculatorViewModel.OverTime)) / Convert.ToDecimal(medicalInfusionCalculatorViewModel.SelectedDoseUnitValue)), 4).ToSafeString();
                        medicalInfusionCalculatorViewModel.ResultValue2 = Math.Round(
                            (Convert.ToDecimal(medicalInfusionCalculatorViewModel.ResultValue1) * Convert.ToDecimal(medicalInfusionCalculatorViewModel.Dripfactor))).ToSafeString();
                        break;
                    }
                case "Drips":
                    {
                        // Drip rate = known volume × drip factor ÷ time. For example, 100 × 15 ÷
                        // 60 = 25.
                        medicalInfusionCalculatorViewModel.ResultValue = Math.Round((Convert.ToDecimal
                            (medicalInfusionCalculatorViewModel.DripsKnowValue) * Convert.ToDecimal(medicalInfusionCalculatorViewModel.Dripfactor) /
                                Convert.ToDecimal(medicalInfusionCalculatorViewModel.DripsTime)), 4).ToSafeString();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Enables Calculate through the check for the current mode. An unknown mode keeps it
        /// disabled.
        /// </summary>
        private bool CanCalculate(object sender)
        {
            bool result;
            switch (medicalInfusionCalculatorViewModel.SelectedSolveFor.Value.ToSafeString())
            {
                case "Dose":
                    {
                        result = CanCalculateDose();
                        if (result.Equals(true))
                            return true;
                        break;
                    }
                case "Dose,weight based":
                    {
                        result = CanCalculateDoseWeightBased();
                        if (result.Equals(true))
                            return true;
                        break;
                    }
                case "Infusion":
                    {
                        result = CanCalculateInfusion();
                        if (result.Equals(true))
                            return true;
                        break;
                    }
                case "Infusion,weight based":
                    {
                        result = CanCalculateInfusionWeightBased();
                        if (result.Equals(true))
                            return true;
                        break;
                    }
                case "Drips":
                    {
                        result = CanCalculateDrips();
                        if (result.Equals(true))
                            return true;
                        break;
                    }
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Besides the three numbers the formula reads, a concentration unit must be picked before
        /// Dose can be calculated.
        /// </summary>
        private bool CanCalculateDose()
        {
            if (!string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.SelectedDoseUnitValue.ToSafeString()) &&
                    medicalInfusionCalculatorViewModel.SelectedDoseUnitForConcentration != null &&
                    !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.VolumeOnHand.ToSafeString()) &&
                    !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.DoseVolume.ToSafeString()))
            {
                return true;
            }
            return false;
        }

        private bool CanCalculateDoseWeightBased()
        {
            if (!string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.DoseDesired.ToSafeString()) &&
                medicalInfusionCalculatorViewModel.SelectedUnitForDoseDesired != null &&
                medicalInfusionCalculatorViewModel.SelectedWeightUnit != null &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.DoseWeight.ToSafeString()) &&
                    !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.SelectedDoseUnitValue.ToSafeString()) &&
                    !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.VolumeOnHand.ToSafeString()))
            {
                return true;
            }
            return false;
        }

        private bool CanCalculateInfusion()
        {
            if (!string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.DoseDesired.ToSafeString()) &&
                medicalInfusionCalculatorViewModel.SelectedUnitForDoseDesired != null &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.OverTime.ToSafeString()) &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.SelectedDoseUnitValue.ToSafeString()) &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.VolumeOnHand.ToSafeString()) &&
                    !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.Dripfactor.ToSafeString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires the kilogram Weight field that the weight-based infusion formula reads, not
        /// DoseWeight.
        /// </summary>
        private bool CanCalculateInfusionWeightBased()
        {
            if (!string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.DoseDesired.ToSafeString()) &&
                medicalInfusionCalculatorViewModel.SelectedUnitForDoseDesired != null &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.Weight.ToSafeString()) &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.OverTime.ToSafeString()) &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.SelectedDoseUnitValue.ToSafeString()) &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.VolumeOnHand.ToSafeString()) &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.Dripfactor.ToSafeString()))
            {
                return true;
            }
            return false;
        }

        private bool CanCalculateDrips()
        {
            if (!string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.DripsKnowValue.ToSafeString()) &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.DripsTime.ToSafeString()) &&
                !string.IsNullOrEmpty(medicalInfusionCalculatorViewModel.Dripfactor.ToSafeString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Registered for SelectedSolveFor only, so every mode change clears old results and sets
        /// up the labels for the new mode.
        /// </summary>
        private void OnSolveForChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            OnClearFieldsCommand();
        }

        #endregion MedicalInfusionCalculatorMethods

        #region BroselowToolMethods

        /// <summary>
        /// Finds the Broselow colour from weight when a non-zero weight is entered, and from length
        /// otherwise. Length is converted to centimetres and weight to kilograms; an unknown unit
        /// leaves the value as entered. The colour's procedures are then fetched, using 0 when no
        /// colour matched, and grouped by SectionName for the list.
        /// </summary>
        private void BroselowCalculateCommand(BroselowToolViewModel model)
        {
            double length = Convert.ToDouble(toolboxViewModel.BroselowTool.PatientLength.GetDecimal());
            double weight = Convert.ToDouble(toolboxViewModel.BroselowTool.PatientWeight.GetDecimal());
            if (string.IsNullOrEmpty(toolboxViewModel.BroselowTool.PatientWeight) || toolboxViewModel.BroselowTool.PatientWeight.Equals("0"))
            {
                switch (toolboxViewModel.BroselowTool.SelectedLengthUnit.Display.ToUpper())
                {
                    case "INCHES":
                        // For example, 40 inches becomes Math.Round(40 × 2.54, 1) = 101.6 cm.
                        length = Math.Round(length * 2.54, 1);
                        break;
                    case "FEET":
                        length = Math.Round(length * 30.48, 1);
                        break;
                    case "METERS":
                        length = Math.Round(length * 100, 1);
                        break;
                    case "CENTIMETERS":
                        length = Math.Round(length * 1, 1);
                        break;
                }
            }
            else
            {
                switch (toolboxViewModel.BroselowTool.SelectedWeightUnit.Display.ToUpper())
                {
                    case "KG":
                        weight = Math.Round(weight * 1, 3);
                        break;
                    case "G":
                        weight = Math.Round(weight * 0.001, 3);
                        break;
                    case "LBS":
                        // For example, 22 lb becomes Math.Round(22 × 0.45359237, 3) = 9.979 kg,
                        // and 3500 in the "G" unit becomes 3.5 kg.
                        weight = Math.Round(weight * 0.45359237, 3);
                        break;
                }
            }

            toolboxViewModel.BroselowTool.ColorModel = toolboxService.GetBroselowColorModel(length.GetDecimal(), weight.GetDecimal());
            CollectionView broselowCollections = (CollectionView)CollectionViewSource.GetDefaultView(
                toolboxService.GetAllProcedureSectionData(toolboxViewModel.BroselowTool.ColorModel == null ?
                    0 : toolboxViewModel.BroselowTool.ColorModel.Id.GetDecimal()).ToList());
            PropertyGroupDescription groupDescription = new PropertyGroupDescription("SectionName");
            broselowCollections.GroupDescriptions.Add(groupDescription);
            toolboxViewModel.BroselowTool.BroselowCollections = broselowCollections;
        }
        private void onChangedSelectedItem(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {

        }

        /// <summary>
        /// Mirrors the handler's branch choice. A non-zero weight needs a weight unit with text;
        /// otherwise a non-zero length with a length unit is required.
        /// </summary>
        private bool CanBroselowCalculateCommand(BroselowToolViewModel model)
        {
            if (!string.IsNullOrEmpty(toolboxViewModel.BroselowTool.PatientWeight) && !toolboxViewModel.BroselowTool.PatientWeight.Equals("0"))
            {
                return toolboxViewModel.BroselowTool.SelectedWeightUnit != null && !string.IsNullOrEmpty(toolboxViewModel.BroselowTool.SelectedWeightUnit.Display);
            }
            else
            {
                return (!string.IsNullOrEmpty(toolboxViewModel.BroselowTool.PatientLength) && !toolboxViewModel.BroselowTool.PatientLength.Equals("0")) &&
                       (toolboxViewModel.BroselowTool.SelectedLengthUnit != null && !string.IsNullOrEmpty(toolboxViewModel.BroselowTool.SelectedLengthUnit.Display));
            }

        }

        /// <summary>
        /// Resets the Broselow tool to the patient row, not to blanks. Length is emptied and its
        /// unit set to inches. Weight and its unit come back from the cached patient row.
        /// </summary>
        private void BroselowClearCommand(BroselowToolViewModel model)
        {
            toolboxViewModel.BroselowTool.PatientLength = null;
            toolboxViewModel.BroselowTool.PatientWeight = null;
            toolboxViewModel.BroselowTool.SelectedWeightUnit = toolboxViewModel.MedicalInfusionCalculator.WeightType
                   .Cast<LookupValue>().FirstOrDefault(w => w.Value.ToSafeString() == patientDetails[ColumnStringDeclarations.WEIGHT_TYPE].ToSafeString());
            toolboxViewModel.BroselowTool.PatientWeight = patientDetails[ColumnStringDeclarations.WEIGHT].ToSafeString();
            toolboxViewModel.BroselowTool.SelectedLengthUnit = toolboxViewModel.BroselowTool.LengthUnitLookup.FirstOrDefault(l => l.Display.Equals("inches",
                StringComparison.InvariantCultureIgnoreCase));
            // The weight unit keeps the patient row's unit, and falls back to Kg when none matched.
            toolboxViewModel.BroselowTool.SelectedWeightUnit = toolboxViewModel.BroselowTool.SelectedWeightUnit ?? toolboxViewModel.BroselowTool.WeightUnitLookup.FirstOrDefault(l => l.Display.Equals("Kg", StringComparison.InvariantCultureIgnoreCase));
        }

        private bool CanBroselowClearCommand(BroselowToolViewModel model)
        {
            return true;
        }

        /// <summary>
        /// Opens the vital window for the chosen Broselow procedure. ProcedureId "1" maps to
        /// Medication and "3" to Cardiac; other ids do nothing. The chart's event id is reset to 0
        /// before the window opens from the selected item. The activity log is then told to update
        /// its records.
        /// </summary>
        private void SelectProcedureCommand(object model)
        {
            if (toolboxViewModel.BroselowTool.SelectedItem != null)
            {
                if (toolboxViewModel.BroselowTool.SelectedItem.ProcedureId.Equals("1"))
                {
                    chartDetails.SelectedProcedure = StringDeclarations.Medication;
                    chartDetails.SelectedEventId = 0;
                    lazyLoadVitalController(chartDetails).ShowAsMainWindowFromBroselow(parentWindow, toolboxViewModel.BroselowTool.SelectedItem);
                    messenger.Send<object, ActivityLogController>(StringDeclarations.UpdateRecords);
                }
                else if (toolboxViewModel.BroselowTool.SelectedItem.ProcedureId.Equals("3"))
                {
                    chartDetails.SelectedProcedure = StringDeclarations.Cardiac;
                    chartDetails.SelectedEventId = 0;
                    lazyLoadVitalController(chartDetails).ShowAsMainWindowFromBroselow(parentWindow, toolboxViewModel.BroselowTool.SelectedItem);
                    messenger.Send<object, ActivityLogController>(StringDeclarations.UpdateRecords);
                }
            }
        }

        private bool CanSelectProcedureCommand(object model)
        {
            // Enabled once a calculation has produced at least one procedure row.
            return toolboxViewModel.BroselowTool.BroselowCollections.Count > 0;
        }

        #endregion BroselowToolMethods
    }

    #endregion Private Method
}
