/*
 * Runs the patient information topbar of a chart. AttachModel stores the SERVICES, TB_DATAPOINTS,
 * PR_MAIN and editable PT_MAIN rows in the shared Tables dictionary, fills the view model with the
 * patient, neonatal Apgar details and relatives, and creates the relay commands. The commands open
 * patient or relative detail windows through the factory delegates, or delete patients and
 * relatives by clearing PR_MAIN links and purging per-patient and per-record tables. After most
 * changes they broadcast messages so other controllers refresh. Tables and the view model are set
 * only in AttachModel, so it must run before any command exists or can run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
using pelsaZo.emsWebApi.gateway;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Controller responsible for the patient information topbar.
    /// </summary>
    public class PatientInformationController : Framework.Controller
    {
        #region Fields

        /// <summary>
        /// Age limits for the neonatal check in ShowNeonatal, one per age unit, each equal to two
        /// years in that unit: 730 days, 17520 hours (730 × 24), 24 months or 2 years.
        /// </summary>
        private const decimal numberOfDays = 730;
        private const decimal numberOfHours = 17520;
        private const decimal numberOfMonths = 24;
        private const decimal numberOfYears = 2;
        /// <summary>
        /// Chart whose PRID and PTID scope the lookups here; OnPridChanged listens to it to keep
        /// patientRecordId current.
        /// </summary>
        private ChartDetails chartDetails;
		private PatientInformationViewModel patientViewModel;
        private IPatientInformationService patientInformationService;
        /// <summary>
        /// Factory for the details window controller, called once for each patient or relative
        /// window opened, with the chart, parent window and SERVICES row.
        /// </summary>
        private readonly Func<PatientDetails, ChartDetails, IView, TableRow, PatientDetailsController> lazyPatientDetailsController;
        private readonly Func<PatientDetails, IView, PatientNeonatalController> lazyPatientNeonatalController;
        private IMessageBoxService messageBoxService;
        /// <summary>
        /// Rows keyed by table name. AttachModel replaces the whole dictionary, and the commands
        /// index it directly, so SERVICES, PR_MAIN and PT_MAIN must be present or the indexer
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Record id used to load the patient, Apgar details and relatives; AttachModel sets it and
        /// OnPridChanged keeps it equal to chartDetails.PRID.
        /// </summary>
        private decimal patientRecordId;
        private IView parentWindow;
        private IMessenger messenger;
        private Communications communication;
        /// <summary>
        /// True only when TB_DATAPOINTS.DP_NEONATE_EVAL converts to 1; the age-based branches of
        /// ShowNeonatal require it, but the date-of-birth branch does not read it.
        /// </summary>
        private bool IsDataPoint;
        private ChartViewModel chartModel;
        /// <summary>
        /// Set by SearchPatientCommand and not reset anywhere in this class; once it is set,
        /// CanAddEditPatientCommand stops blocking on a forced search.
        /// </summary>
        private bool IsHitSearchButton = false;
        /// <summary>
        /// Hook assigned by the owner; the empty default lets the commands call it without a null
        /// check.
        /// </summary>
        internal Action UpdateLeftPanel = () => { };
        /// <summary>
        /// Raised by ResetTableBasedOnPatientDeletion when the deleted patient's record is this
        /// chart. It receives the PTID table names, the PRID table names and whether the PTID
        /// tables were cleared.
        /// </summary>
        internal Action<string[], string[], bool> UpdateChartsTableAfterDeletePatient = (ptidTables, pridTables, IsNeedToClearPTIDTables) => { };
        private IChartService chartService;
        private IGatewayController _gatewayController = null;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Defines the PatientInformationController contructure to initialize the controller instance.
        /// </summary>
        /// <param name="chartDetails">Chart details contain values.</param>
        /// <param name="patientInformationService">Patient information service.</param>
        /// <param name="lazyPatientDetailsController">Instance of patient details controller.</param>
        /// <param name="lazyPatientNeonatalController">Instance of neonatal evaluation controller.</param>
        /// <param name="messageBoxService">Instance of message box controller service.</param>
        /// <param name="parentWindow">Instance of parent window.</param>
        /// <param name="messenger">Instance of messenger.</param>
        /// <param name="chartService">Instance of chartService.</param>
        public PatientInformationController(
            ChartDetails chartDetails,
            IPatientInformationService patientInformationService,
            Func<PatientDetails, ChartDetails, IView, TableRow, PatientDetailsController> lazyPatientDetailsController,
            Func<PatientDetails, IView, PatientNeonatalController> lazyPatientNeonatalController,
            IMessageBoxService messageBoxService,
            IView parentWindow,
            IMessenger messenger,
            IChartService chartService,
			IConnectionManager connectionManager,
            IGatewayController gatewayController)
        {
            this.chartDetails = chartDetails;
            this.patientInformationService = patientInformationService;
            this.lazyPatientDetailsController = lazyPatientDetailsController;
            this.lazyPatientNeonatalController = lazyPatientNeonatalController;
            this.messageBoxService = messageBoxService;
            this.parentWindow = parentWindow;
            this.messenger = messenger;
            this.chartService = chartService;
            // Registers UpdateRecords as this instance's handler for object messages. The commands
            // send such messages, addressed to PatientInformationController, after each change,
            // and this handler reloads the patient and relatives when they arrive.
            this.messenger.Register<object>(this, UpdateRecords);
            // Looked up once by PRID at construction; a later PRID change reported through
            // OnPridChanged does not refresh it.
            chartModel = OptiMobileContext.Current.GetChartModel(this.chartDetails.PRID);
            _gatewayController = gatewayController;
            // Used by this class only for IsEmsConnectionAlive in CanAddEditPatientCommand.
            communication = Communications.GetInstanceOfEmsCommunication(connectionManager, _gatewayController);
        }
        #endregion Constructor

        #region Destructor
        /// <summary>
        /// Unregisters the object from current.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Unregistering stops the messenger from calling UpdateRecords on a disposed
            // controller.
            if (disposing)
            {
                messenger.Unregister<object>(this);
                base.Dispose(disposing);
            }
        }
        #endregion Destructor

        /// <summary>
        /// Attaches the model.
        /// </summary>
        /// <param name="model">The model.</param>
        public void AttachModel(PatientInformationViewModel model)
        {
            // With no chart tables given, the rows this controller reads are loaded here: the
            // service's SERVICES and TB_DATAPOINTS rows and the chart's PR_MAIN row.
            AttachModel(model, 0, new Dictionary<string, TableRow>
            {
                { TableStringDeclarations.SERVICES, patientInformationService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>()) },
                { TableStringDeclarations.TB_DATAPOINTS, patientInformationService.GetTableRow(TableStringDeclarations.TB_DATAPOINTS, new Dictionary<string, object>()) },
                { TableStringDeclarations.PR_MAIN, patientInformationService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID } }) }
            });
        }

        /// <summary>
        /// Attaches the model.
        /// </summary>
        /// <param name="model">Instance of patient information view model.</param>
        public void AttachModel(PatientInformationViewModel model, decimal patientId, Dictionary<string, TableRow> tables)
        {
            // Every later load of patient, Apgar and relative data uses this id until
            // OnPridChanged changes it.
            patientRecordId = patientId;
            patientViewModel = model;
            // The caller's dictionary is kept by reference, so the PT_MAIN entry written next also
            // appears in the caller's dictionary.
            Tables = tables;
            // PTID 0 is used when there are no chart details.
            Tables[TableStringDeclarations.PT_MAIN] = patientInformationService.GetEditablePatientDetails(chartDetails != null ? chartDetails.PTID : 0);
            // Every row, PT_MAIN included, is exposed to the view model under its table name.
            Tables.ForEach(t => patientViewModel.Tables.AddTableProperty(t.Key, t.Value));
            // SafeConvert turns the flag into an int; only 1 enables the neonatal age check, and
            // any other value, including a missing one, disables it.
            if (Tables[TableStringDeclarations.TB_DATAPOINTS]["DP_NEONATE_EVAL"].SafeConvert<int>() == 1)
            {
                IsDataPoint = true;
            }
            else
            {
                IsDataPoint = false;
            }
            // GetRelatedNOKInformation later reads Patient.PTID, so the patient must be loaded
            // before GetRelativeInformation runs at the end of this method.
            patientViewModel.Patient = this.patientInformationService.GetPatientDetails(patientRecordId);
            patientViewModel.PatientNeonatalApgarDetails = this.patientInformationService.GetPatientNeonatalApgarDetails(patientRecordId);
            // With no stored Apgar row, a blank one tied to patientRecordId is created so the view
            // always has an object to bind.
            if (patientViewModel.PatientNeonatalApgarDetails == null)
            {
                patientViewModel.PatientNeonatalApgarDetails = new PatientNeonatalApgar();
                patientViewModel.PatientNeonatalApgarDetails.PatientId = patientRecordId;
            }
            // SERVICES flags work the same way: a value of 1 turns the blood type field on and
            // anything else turns it off; the driver's license flag below follows the same rule.
            if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PTBLOOD_TYPE].SafeConvert<int>() == 1)
            {
                patientViewModel.IsBloodTypeEnabled = true;
            }
            else
            {
                patientViewModel.IsBloodTypeEnabled = false;
            }

            if (Tables[TableStringDeclarations.SERVICES]["PR_PTDRIVERS_LICENSE"].SafeConvert<int>() == 1)
            {
                patientViewModel.IsDriverLicense = true;
            }
            else
            {
                patientViewModel.IsDriverLicense = false;
            }
            // New commands are built on each AttachModel call, each paired with its CanExecute
            // check.
            patientViewModel.AddEditPatientCommand = new RelayCommand<PatientInformationViewModel>(AddEditPatientCommand, CanAddEditPatientCommand);
            patientViewModel.DeletePatientCommand = new RelayCommand<PatientInformationViewModel>(DeletePatientCommand, CanDeletePatientCommand);
            patientViewModel.PatientSearchCommand = new RelayCommand<PatientInformationViewModel>(SearchPatientCommand, CanSearchPatientCommand);
            patientViewModel.NewRelativeCommand = new RelayCommand<PatientInformationViewModel>(NewRelativeCommand, CanNewRelativeCommand);
            patientViewModel.OpenEditRelativeCommand = new RelayCommand<PatientInformationViewModel>(OpenEditRelativeCommand, CanOpenEditRelativeCommand);
            patientViewModel.DeleteRelativeCommand = new RelayCommand<PatientInformationViewModel>(DeleteRelativeCommand, CanDeleteRelativeCommand);
            // The neonatal command ignores its parameter, and its CanExecute check also sets
            // IsNeonatalVisible as a side effect.
            patientViewModel.NeonatalCommand = new RelayCommand<PatientNeonatalViewModel>(o => NeonatalCommand(), o => CanNeonatalCommand());
            // Double-click reuses the open/edit handler but is built without a CanExecute check.
            patientViewModel.MouseDoubleClickCommand = new RelayCommand<PatientInformationViewModel>(OpenEditRelativeCommand);
            GetRelativeInformation();
            ShowHideControl();
            // Listens for property changes on chartDetails so that OnPridChanged can follow a
            // change of PRID.
            AddWeakEventListener(this.chartDetails, OnPridChanged);
        }
        #region Event Handlers
        /// <summary>
        /// Represents the method that will handle the toolbox event.
        /// </summary>
        /// <param name="sender">object type of sender.</param>
        public delegate void ToolboxEventHandler(object sender);

        /// <summary>
        /// Occurs when the toolbox window is opened on the chart controller.
        /// </summary>
        public event ToolboxEventHandler ToolboxOpen;
        #endregion
        #region Private methods

        /// <summary>
        /// Invoked when the pr id is changed.
        /// </summary>
        /// <param name="sender">object type of sender.</param>
        /// <param name="args">PropertyChangedEventArgs type of args.</param>
        private void OnPridChanged(object sender, PropertyChangedEventArgs args)
        {
            // Fires for any property change; patientRecordId changes only when PRID differs.
            // Nothing is reloaded here, so the new id takes effect on the next load.
            var chartDetails = (ChartDetails)sender;
            if (chartDetails != null && chartDetails.PRID != this.patientRecordId)
            {
                this.patientRecordId = chartDetails.PRID;
            }
        }
        /// <summary>
        /// Shows the neonatal.
        /// </summary>
        /// <param name="age">The age.</param>
        /// <param name="ageType">Type of the age.</param>
        /// <param name="dob">The dob.</param>
        /// <returns></returns>
        private bool ShowNeonatal(decimal? age, string ageType, object dob)
        {
            // Decides whether neonatal evaluation applies. With no age but a date of birth, the
            // patient's age in days is compared to 730: a birth date one year ago gives about 365
            // days, which is below 730, so the result is true.
            bool showNeonatal = false;
            if (age == null && dob != null)
            {
                DateTime dateDob;
                DateTime.TryParse(dob.ToSafeString(), out dateDob);
                // Year > 1 rejects a default DateTime, so an unparsable or empty date returns
                // false.
                if (DateTime.TryParse(dob.ToSafeString(), out dateDob) && dateDob.Year > 1)
                {

                    // This branch uses a strict less-than, while the age branches below use
                    // less-than-or-equal.
                    return DateTime.Now.Subtract(dateDob).TotalDays.GetDecimal() < numberOfDays;
                }
                return false;
            }
            // With neither age nor date of birth, the result is false.
            if (age == null)
            {
                return showNeonatal;
            }
            // A matching unit and the data-point flag are both required. For example, ageType "m"
            // with age 18 gives 18 ≤ 24, so the result is true when IsDataPoint is set. An unknown
            // unit or an empty ageType returns false.
            if (!string.IsNullOrEmpty(ageType))
            {
                switch (ageType)
                {
                    case "d":
                        if (age.Value <= numberOfDays && IsDataPoint)
                        {
                            showNeonatal = true;
                        }
                        break;
                    case "h":
                        if (age.Value <= numberOfHours && IsDataPoint)
                        {
                            showNeonatal = true;
                        }
                        break;
                    case "m":
                        if (age.Value <= numberOfMonths && IsDataPoint)
                        {
                            showNeonatal = true;
                        }
                        break;
                    case "y":
                        if (age.Value <= numberOfYears && IsDataPoint)
                        {
                            showNeonatal = true;
                        }
                        break;
                }
            }
            return showNeonatal;
        }

        /// <summary>
        /// Gets the relative information.
        /// </summary>
        private void GetRelativeInformation()
        {
            // A new collection is built on each call, so refreshing replaces the list of direct
            // relatives instead of appending to it.
            patientViewModel.RelativeInformation = new System.Collections.ObjectModel.ObservableCollection<PatientDetails>(this.patientInformationService.GetRelativeInformation(patientRecordId));
            // Reverse relations are added only when at least one direct relative exists.
            if (patientViewModel.RelativeInformation != null && patientViewModel.RelativeInformation.Count > 0)
            {
                //Get reversed relative information
                GetRelatedNOKInformation();
            }
        }
        /// <summary>
        /// Gets the related NOK information.
        /// </summary>
        private void GetRelatedNOKInformation()
        {
            // Lookup of relationship codes and their display text, used to label reverse
            // relations.
            var reletiveLookup = this.patientInformationService.GetRelativeLookup();
            if (patientViewModel.Patient != null)
            {
                // Finds records that name the current patient as a relative, so the relation is
                // seen from the other side.
                var relativeInformation = this.patientInformationService.GetRelatednokInformation(patientViewModel.Patient.PTID);
                if (relativeInformation != null)
                {
                    relativeInformation.ForEach(r =>
                    {
                        // Only rows with Relatednok 1 are added. Their Relationship is overwritten
                        // with the display text of ReversedRelationship, matched by decimal value
                        // in the lookup.
                        if (r.Relatednok == 1)
                        {
                            r.Relationship = reletiveLookup.FirstOrDefault(l => l.Value.GetDecimal() == r.ReversedRelationship).Display;
                            patientViewModel.RelativeInformation.Add(r);
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Updates the records.
        /// </summary>
        /// <param name="obj">The coming object.</param>
        private void UpdateRecords(object obj)
        {
            // The message payload is ignored, and nothing happens before AttachModel has set the
            // view model.
            if (this.patientViewModel != null)
            {
                this.patientViewModel.Patient = this.patientInformationService.GetPatientDetails(this.patientRecordId);
                // Refreshing PT_MAIN matters because CanDeletePatientCommand and
                // CanAddEditPatientCommand read its PTID to decide whether a forced search is
                // still pending.
                this.Tables[TableStringDeclarations.PT_MAIN] = patientInformationService.GetEditablePatientDetails(chartDetails != null ? chartDetails.PTID : 0);
                GetRelativeInformation();
            }

        }
        /// <summary>
        /// Deletes the and update.
        /// </summary>
        /// <param name="o">The object.</param>
        private void DeleteAndUpdate(object o)
        {
            // Deletion needs nothing beyond a normal reload.
            UpdateRecords(o);
        }
        /// <summary>
        /// Shows the hide control.
        /// </summary>
        private void ShowHideControl()
        {
            // Nothing here runs when the SERVICES row is null, so the labels keep their previous
            // values.
            if (Tables[TableStringDeclarations.SERVICES] != null)
            {
                int servicesPatientIdLabelVisable;
                int servicesPatientRunIdLabelVisable = 0;

                // TryParse leaves 0 on failure, so a missing or non-numeric setting hides the
                // label. Only 1 or 2 show it: "2" shows it, while "" or "3" hide it.
                int.TryParse(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PT_ID].ToSafeString(), out servicesPatientIdLabelVisable);
                int.TryParse(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PTRUN_ID].ToSafeString(), out servicesPatientRunIdLabelVisable);
                patientViewModel.IsServicePatientLabelVisible = servicesPatientIdLabelVisable == 1 || servicesPatientIdLabelVisable == 2;
                patientViewModel.IsPatientRunIdLabelVisible = servicesPatientRunIdLabelVisable == 1 || servicesPatientRunIdLabelVisable == 2;
                // Falls back to fixed label text when the configured label is empty.
                patientViewModel.ServicePatientIdLabel = !string.IsNullOrEmpty(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PT_ID_LABEL].ToSafeString()) ? Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PT_ID_LABEL].ToString() : "Service Patient Id";
                patientViewModel.PatientRunIdLabel = !string.IsNullOrEmpty(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PTRUN_ID_LABEL].ToSafeString()) ? Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PTRUN_ID_LABEL].ToString() : "Patient Run Id";
            }
        }
        #endregion Private methods

        #region Add/Edit Patient Command
        /// <summary>
        /// Performs the add/edit function for patient.
        /// </summary>
        /// <param name="model">The command parameter.</param>
        internal void AddEditPatientCommand(PatientInformationViewModel model)
        {
            using (new Tracer("PatientInformationController-AddEditPatientCommand"))
            {
                // With no loaded patient, a new PatientDetails is tied to this record and the
                // window gets no existing patient but does get the view model. For an existing
                // patient, the window gets model.Patient and no view model.
                if (patientViewModel.Patient == null)
                {
                    patientViewModel.Patient = new PatientDetails();
                    patientViewModel.Patient.PRID = patientRecordId;
                    patientViewModel.Patient.IsPatient = true;
                    lazyPatientDetailsController(this.patientViewModel.Patient, chartDetails, parentWindow, Tables[TableStringDeclarations.SERVICES]).ShowWindow("Patient Information - Add/Edit", parentWindow, null, chartModel, Tables[TableStringDeclarations.PR_MAIN], model);
                }
                else
                {
                    patientViewModel.Patient.IsPatient = true;
                    lazyPatientDetailsController(this.patientViewModel.Patient, chartDetails, parentWindow, Tables[TableStringDeclarations.SERVICES]).ShowWindow("Patient Information - Add/Edit", parentWindow, model.Patient, chartModel, Tables[TableStringDeclarations.PR_MAIN], null);
                }
                // Reloads from the service whether the window saved or cancelled, so the view
                // model matches the stored data.
                patientViewModel.Patient = this.patientInformationService.GetPatientDetails(patientRecordId);
                // Tells the associated-patient, patient-record, chart-title and this controller's
                // own handlers to refresh, then updates the left panel.
                this.messenger.Send<object, AssociatedPatientsController>(null);
                messenger.Send<object, PatientRecordController>(null);
                messenger.Send<object, ChartController>(StringDeclarations.UpdateChartTitle);
                this.messenger.Send<object, PatientInformationController>(null);
				UpdateLeftPanel();
            }
        }
        #endregion Add/Edit Patient Command

        #region Delete Patient Command
        /// <summary>
        /// Deletes the patient command.
        /// </summary>
        /// <param name="model">Instance of patient information view model.</param>
        private void DeletePatientCommand(PatientInformationViewModel model)
        {
            using (new Tracer("PatientInformationController-DeletePatientCommand"))
            {
                // Each relative is handled before the main patient. A relative who is also a
                // patient needs confirmation, and the prompt appears once for each such relative.
                if (patientViewModel.RelativeInformation != null)
                {
                    for (var index = 0; index < patientViewModel.RelativeInformation.Count; index++)
                    {
                        PatientDetails relativePatient = patientViewModel.RelativeInformation[index];
                        if (this.patientInformationService.IsPatient(relativePatient.PTID.Value))
                        {
                            if (this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeletePatientRelative, CustomDialogIcon.Information) == CustomDialogResult.Yes)
                            {
                                // On confirmation, the relative's chart is unlinked by nulling
                                // PTID, PTRUN_ID and TRIAGE_CODE in its PR_MAIN row and saving it.
                                var prMainTableRow = patientInformationService.GetAssociatedPatientDetailsPRMain(relativePatient.PTID.Value);
                                prMainTableRow[ColumnStringDeclarations.PTID] = null;
                                prMainTableRow[ColumnStringDeclarations.PTRUN_ID] = null;
                                prMainTableRow[ColumnStringDeclarations.TRIAGE_CODE] = null;
                                patientInformationService.SavePatientDetails(prMainTableRow, ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN);
                                // The relative's patient row and relative link are deleted only
                                // when no chart still refers to that patient; otherwise both stay
                                // and only the chart link is removed.
                                if (chartService.GetPatientChartCount(relativePatient.PTID.Value) == 0)
                                {
                                    this.patientInformationService.DeletePatientDetails(relativePatient.PTID.Value);
                                    this.patientInformationService.DeleteRelativeDetails((decimal)relativePatient.RelativeId);
                                }
                                // Purges the relative's rows from the per-patient and per-record
                                // tables, using the PRID from the relative's PR_MAIN row.
                                ResetTableBasedOnPatientDeletion(relativePatient.PTID.Value, prMainTableRow[ColumnStringDeclarations.PRID].GetDecimal());
                            }
                            else
                            {
                                // When the user declines, only the relative link is removed and
                                // the relative's patient row stays.
                                this.patientInformationService.DeleteRelativeDetails((decimal)relativePatient.RelativeId);
                            }
                        }
                        else
                        {
                            // A relative who is not a patient has its patient row deleted, and its
                            // relative link is removed only if that deletion reports success.
                            if (this.patientInformationService.DeletePatientDetails(relativePatient.PTID.Value))
                            {
                                this.patientInformationService.DeleteRelativeDetails((decimal)relativePatient.RelativeId);
                            }
                        }
                    }
                    // The relatives list is cleared once the loop ends, whatever happened to each
                    // relative.
                    patientViewModel.RelativeInformation = null;
                }
                // Then the current chart is unlinked from the main patient by nulling the same
                // three PR_MAIN columns.
                var prMainTableRows = patientInformationService.GetEditablePatientDetailsPRMain(patientRecordId);
                if (prMainTableRows != null)
                {
                    prMainTableRows[ColumnStringDeclarations.PTID] = null;
                    prMainTableRows[ColumnStringDeclarations.PTRUN_ID] = null;
                    prMainTableRows[ColumnStringDeclarations.TRIAGE_CODE] = null;
                }
                patientInformationService.SavePatientDetails(prMainTableRows, ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN);
                // The save above runs before this purge and before the chart count, so both see
                // this chart already unlinked.
                ResetTableBasedOnPatientDeletion(patientViewModel.Patient.PTID.Value, chartDetails.PRID);
                // The main patient row is deleted only when no chart refers to it any longer.
                // Patient is then null, which disables the delete, new-relative and neonatal
                // commands.
                if (chartService.GetPatientChartCount(patientViewModel.Patient.PTID.Value) == 0)
                {
                    this.patientInformationService.DeletePatientDetails(patientViewModel.Patient.PTID.Value);
                    patientViewModel.Patient = null;
                }

                this.messenger.Send<object, AssociatedPatientsController>(null);
                messenger.Send<object, PatientRecordController>(null);
                messenger.Send<object, ChartController>(StringDeclarations.UpdateChartTitle);
                this.messenger.Send<object, PatientInformationController>(null);
            }
        }
        /// <summary>
        /// Determines whether this instance can execute DeletePatientCommand.
        /// </summary>
        /// <param name="model">Instance of patient information view model.</param>
        /// <returns>
        ///    <c>true</c> if this instance can DeletePatientCommand; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDeletePatientCommand(PatientInformationViewModel model)
        {
            if (patientViewModel.Patient != null)
            {
                // With forced search on (FORCE_PT_SEARCH "1") and no PTID in PT_MAIN, deletion is
                // disabled even when a patient is loaded.
                if (Tables[TableStringDeclarations.SERVICES]["FORCE_PT_SEARCH"].ToSafeString() == "1" && Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal() == 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        #endregion Delete Patient Command

        #region Search Patient Command
        /// <summary>
        /// Performs the patient search command.
        /// </summary>
        /// <param name="model">The command parameter.</param>
        private void SearchPatientCommand(PatientInformationViewModel model)
        {
            // The flag is set even when nobody has subscribed to ToolboxOpen, which lifts the
            // add/edit block in CanAddEditPatientCommand.
            IsHitSearchButton = true; // Set to true before create the patient search button. 
            // The toolbox opens and refresh messages go out only when a handler is attached.
            if (ToolboxOpen != null)
            {
                ToolboxOpen("PatientInformation");
                messenger.Send<object, AssociatedPatientsController>(null);
                messenger.Send<object, PatientRecordController>(null);
                messenger.Send<object, ChartController>(StringDeclarations.UpdateChartTitle);
                this.messenger.Send<object, PatientInformationController>(null);
				UpdateLeftPanel();
            }
        }
        /// <summary>
        /// Determines whether this instance can execute SearchPatientCommand.
        /// </summary>
        /// <param name="model">Instance of patient information view model.</param>
        /// <returns>
        ///    <c>true</c> if this instance can SearchPatientCommand; otherwise, <c>false</c>.
        /// </returns>
        private bool CanSearchPatientCommand(PatientInformationViewModel model)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this instance can add/edit a patient.
        /// </summary>
        /// <param name="model">Instance of patient information view model.</param>
        /// <returns>
        ///    <c>true</c> if this instance can AddEditPatientCommand; otherwise, <c>false</c>.
        /// </returns>
        private bool CanAddEditPatientCommand(PatientInformationViewModel model)
        {
            // Add/edit is blocked only when all four hold: forced search is on, PT_MAIN has no
            // PTID, the EMS connection is alive and search has not been used. With the connection
            // down, for example, add/edit stays enabled even under forced search.
            if (Tables[TableStringDeclarations.SERVICES]["FORCE_PT_SEARCH"].ToSafeString() == "1" && Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].GetDecimal() == 0 && communication.IsEmsConnectionAlive && !IsHitSearchButton)
            {
                return false;
            }

            return true;
        }


        #endregion Search Patient Command

        #region New Relative Command
        /// <summary>
        /// Performs the new relative function for patient.
        /// </summary>
        /// <param name="model">The command parameter.</param>
        private void NewRelativeCommand(PatientInformationViewModel model)
        {
            // A new relative is marked as not being a patient and is parented to the current PTID.
            // CanNewRelativeCommand has already required that PTID to be above 0.
            var relativePatient = new PatientDetails();
            relativePatient.IsPatient = false;
            relativePatient.ParentPtid = patientViewModel.Patient.PTID;
            // Passes no PR_MAIN row and no view model, unlike the add/edit patient path.
            lazyPatientDetailsController(relativePatient, chartDetails, parentWindow, Tables[TableStringDeclarations.SERVICES]).ShowWindow("Relative Information - New", parentWindow, patientViewModel.Patient, chartModel, null, null);
            // Reloads relatives after the window closes; this path sends no refresh messages.
            GetRelativeInformation();
        }

        /// <summary>
        /// Determines whether this instance can execute NewRelativeCommand.
        /// </summary>
        /// <param name="model">Instance of patient information view model.</param>
        /// <returns><c>true</c> if this instance can NewRelativeCommand; otherwise, <c>false</c>.</returns>
        private bool CanNewRelativeCommand(PatientInformationViewModel model)
        {
            return patientViewModel.Patient != null && patientViewModel.Patient.PTID > 0;
        }
        #endregion New Relative Command

        #region Open/Edit Relative Command
        /// <summary>
        /// Performs the Open or Edit relative information function for patient.
        /// </summary>
        /// <param name="model">The command parameter.</param>
        private void OpenEditRelativeCommand(PatientInformationViewModel model)
        {
            // The selected relative is changed in place before the window opens, so these two
            // flags remain set after a cancel.
            this.patientViewModel.SelectedRelativeInformation.IsPatient = false;
            this.patientViewModel.SelectedRelativeInformation.ParentPtid = patientViewModel.Patient.PTID;
            lazyPatientDetailsController(this.patientViewModel.SelectedRelativeInformation, chartDetails, parentWindow, Tables[TableStringDeclarations.SERVICES]).ShowWindow("Relative Information - Open/Edit", parentWindow, patientViewModel.Patient, chartModel, null, null);
            // Runs after the window closes, so the list reflects saved edits. It is then broadcast
            // so the other views also refresh.
            GetRelativeInformation();//Refresh information on canceling edit operation also updates relative list
            messenger.Send<object, AssociatedPatientsController>(null);
            messenger.Send<object, PatientRecordController>(null);
            this.messenger.Send<object, PatientInformationController>(null);
            messenger.Send<object, ChartController>(StringDeclarations.UpdateChartTitle);
        }
        /// <summary>
        /// Determines whether this instance can execute OpenEditRelativeCommand.
        /// </summary>
        /// <param name="model">Instance of patient information view model.</param>
        /// <returns><c>true</c> if this instance can OpenEditRelativeCommand; otherwise, <c>false</c>.</returns>
        private bool CanOpenEditRelativeCommand(PatientInformationViewModel model)
        {
            return patientViewModel.SelectedRelativeInformation != null;
        }


        #endregion Open/Edit Relative Command

        #region Delete Relative Command
        /// <summary>
        /// Deletes the relative command.
        /// </summary>
        /// <param name="model">Instance of patient information view model.</param>
        private void DeleteRelativeCommand(PatientInformationViewModel model)
        {
            // Asks twice for a relative who is also a patient: first to delete the relative, then
            // to delete the patient.
            if (this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRelativeDetails, CustomDialogIcon.Information) == CustomDialogResult.Yes)
            {
                using (new Tracer("PatientInformationController-DeleteRelativeCommand"))
                {
                    if (this.patientInformationService.IsPatient(patientViewModel.SelectedRelativeInformation.PTID.Value))
                    {
                        if (this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeletePatientRelative, CustomDialogIcon.Information) == CustomDialogResult.Yes)
                        {
                            // Unlinks the relative's chart in PR_MAIN the same way
                            // DeletePatientCommand does for relatives.
                            var prMainTableRow = patientInformationService.GetAssociatedPatientDetailsPRMain(patientViewModel.SelectedRelativeInformation.PTID.Value);
                            prMainTableRow[ColumnStringDeclarations.PTID] = null;
                            prMainTableRow[ColumnStringDeclarations.PTRUN_ID] = null;
                            prMainTableRow[ColumnStringDeclarations.TRIAGE_CODE] = null;
                            patientInformationService.SavePatientDetails(prMainTableRow, ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN);
                            // The relative's patient row is deleted only when no chart still
                            // refers to it.
                            if (chartService.GetPatientChartCount(patientViewModel.SelectedRelativeInformation.PTID.Value) == 0)
                            {
                                this.patientInformationService.DeletePatientDetails(patientViewModel.SelectedRelativeInformation.PTID.Value);
                            }
                            ResetTableBasedOnPatientDeletion(patientViewModel.SelectedRelativeInformation.PTID.Value, prMainTableRow[ColumnStringDeclarations.PRID].GetDecimal());
                            // The && makes DeleteAssociatedRelativeDetails run only if the
                            // relative link was removed, and the list reloads only when both
                            // succeed.
                            if (this.patientInformationService.DeleteRelativeDetails((decimal)this.patientViewModel.SelectedRelativeInformation.RelativeId) && this.patientInformationService.DeleteAssociatedRelativeDetails(this.patientViewModel.SelectedRelativeInformation.RelatedPTID))
                            {
                                GetRelativeInformation();
                            }
                            // Refresh messages go out on this confirmed path even if the deletions
                            // above failed.
                            this.messenger.Send<object, AssociatedPatientsController>(null);
                            messenger.Send<object, PatientRecordController>(null);
                            messenger.Send<object, ChartController>(StringDeclarations.UpdateChartTitle);
                            this.messenger.Send<object, PatientInformationController>(null);
                        }
                        else
                        {
                            // On the second prompt's No, only the relative link is removed and the
                            // patient row stays.
                            if (this.patientInformationService.DeleteRelativeDetails((decimal)this.patientViewModel.SelectedRelativeInformation.RelativeId))
                            {
                                GetRelativeInformation();
                            }
                        }
                    }
                    else
                    {
                        // A relative who is not a patient has its patient row deleted first, and
                        // the link is removed only if that succeeds, because && short-circuits.
                        if (this.patientInformationService.DeletePatientDetails(this.patientViewModel.SelectedRelativeInformation.PTID.Value) && this.patientInformationService.DeleteRelativeDetails((decimal)this.patientViewModel.SelectedRelativeInformation.RelativeId))
                        {
                            GetRelativeInformation();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Determines whether this instance can execute DeleteRelativeCommand.
        /// </summary>
        /// <param name="model">Instance of patient information view model.</param>
        /// <returns>
        ///    <c>true</c> if this instance can DeleteRelativeCommand; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDeleteRelativeCommand(PatientInformationViewModel model)
        {
            return patientViewModel.SelectedRelativeInformation != null;
        }
        #endregion Delete Relative Command

        #region Neonatal Command
        /// <summary>
        /// Performs the neonatal evaluation function for patient.
        /// </summary>
        private void NeonatalCommand()
        {
            // Opens the neonatal window for the currently loaded patient.
            lazyPatientNeonatalController(patientViewModel.Patient, parentWindow).ShowWindow(parentWindow);
        }
        /// <summary>
        /// Determines whether this instance can execute NeonatalCommand.
        /// </summary>
        /// <returns>
        ///    <c>true</c> if this instance can NeonatalCommand; otherwise, <c>false</c>.
        /// </returns>
        private bool CanNeonatalCommand()
        {
            if (patientViewModel.Patient != null)
            {
                // Each time the command's availability is checked, IsNeonatalVisible is recomputed
                // from age, age unit and date of birth, so visibility and availability always
                // match.
                patientViewModel.IsNeonatalVisible = ShowNeonatal(patientViewModel.Patient.Age, patientViewModel.Patient.AgeType.ToSafeString(), patientViewModel.Patient.DOB);
                return patientViewModel.IsNeonatalVisible;
            }
            return false;
        }
        #endregion Neonatal Command

        #region Patient Deletion
        private void ResetTableBasedOnPatientDeletion(decimal ptid, decimal prid)
        {
            // Lists of tables keyed by patient id and by record id, supplied by the shared
            // context.
            var PTIDTables = OptiMobileContext.Current.PatientTablesToDeleteOnPatientDeletion;
            var PRIDTables = OptiMobileContext.Current.PrPatientTablesToDeleteOnPatientDeletion;
            // Patient-keyed tables are cleared only when no chart refers to the patient any
            // longer; record-keyed tables are always cleared for prid.
            var isNeedToClearPTIDTables = chartService.GetPatientChartCount(ptid) == 0;
            if (isNeedToClearPTIDTables)
            {
                patientInformationService.DeletePatientFromPatientTables(ptid, PTIDTables);
            }
            patientInformationService.DeletePatientFromPrPatientTables(prid, PRIDTables);
            // The cached PR_MAIN table is reloaded with an empty filter, so it reflects the
            // unlinks saved just before.
            OptiMobileContext.Current.PrMainDataTable = chartService.GetDataTable(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>());

            // The chart-table callback runs only when the cleared record is the chart open in this
            // controller.
            if (chartDetails.PRID.Equals(prid))
            {
                UpdateChartsTableAfterDeletePatient(PTIDTables, PRIDTables, isNeedToClearPTIDTables);
            }
        }
        private void DeletePatientFromPrPtTables(string tableName, decimal prid)
        {
            // Reads the PTID that tableName stores for this record; when that PTID is null there
            // is nothing to check.
            var ptid = chartService.GetTableRow(tableName, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, prid } })[ColumnStringDeclarations.PTID];
            if (ptid == null)
            {
                return;
            }
            // Looks for that PTID in PT_MAIN. When no patient row has it, the matching rows in
            // tableName are deleted, because they point to a patient who no longer exists.
            var ptMainptid = chartService.GetTableRow(TableStringDeclarations.PT_MAIN, new Dictionary<string, object>() { { ColumnStringDeclarations.PTID, ptid } })[ColumnStringDeclarations.PTID];
            if (ptMainptid == null)
            {
                chartService.DeleteRow(tableName, ColumnStringDeclarations.PTID + " = " + ptid);
            }
        }
        #endregion
    }
}
