/*
 * Loads one patient record's follow-up data into a FollowupViewModel and writes the user's edits
 * back through IFollowupService. AttachModel must run before anything else: it fills the lookup
 * lists and the editable rows kept in _tables, publishes both to the model as dynamic properties,
 * builds the commands and attaches change listeners. Edits to the hospital update, IL resource and
 * triage rows are saved on background threads. Each of those threads first waits on the chart's
 * state gate, then checks a static counter and skips its work if another save is already counted.
 * Multi-valued lists such as procedures, diagnoses and causes of injury are edited in a search
 * dialog and saved by deleting the stored entries and inserting the new selection. External
 * reports and comments are handled by child controllers that get a row keyed by PRID and SEQ.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Views;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// One instance serves one attached FollowupViewModel. Every method except the constructor
    /// reads _model and _patientRecordId, so AttachModel has to run first.
    /// </summary>
    public class FollowupController : Controller
    {
        /// <summary>
        /// Set by AttachModel and read by every command, handler and save method afterwards.
        /// </summary>
        private FollowupViewModel _model = null;
        /// <summary>
        /// Keyed by table name, one editable row per table. AddPropertyForComboBox and
        /// AddPropertyForMultipleSelection look rows up with an upper-cased key, so keys used
        /// through those paths must already be upper case.
        /// </summary>
        private Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Lookup lists keyed by lookup type. AttachModel fills them, and
        /// CheckRegionStateVisibility adds TRAUMACODE. Later they are copied into model.Lookups and
        /// read by the combo-box getters.
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> _lookups = new Dictionary<string, ObservableCollection<object>>();
        private List<string> _properties = new List<string>();
        private IFollowupService _followupService;
        private ILookupService _lookupService;
        /// <summary>
        /// Both ids stay null until AttachModel sets them. Paths that call .Value on
        /// _patientRecordId, such as new or deleted reports and comments, throw if they run before
        /// that.
        /// </summary>
        private decimal? _patientId = null;
        private decimal? _patientRecordId = null;
        /// <summary>
        /// Static, so the count is shared by every controller instance and every save thread. A
        /// save does its work only when its increment returns 1, and every path decrements again
        /// afterwards.
        /// </summary>
        private static int _threadCount = 0;
        private IView _parentWindow;
        private IMessageBoxService _messageBoxService;
        /// <summary>
        /// Factory that builds a search dialog controller from two collections: the searchable
        /// entries and the current selection. The search methods read the selection collection back
        /// after the dialog returns.
        /// </summary>
        private Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> _lazySearchController;
        private IMessenger _messenger;
        private ExternalReportController _externalReportController = null;
        /// <summary>
        /// Each call to this factory receives a prepared PR_HOSP_UPDATE_REPORTS row. The result is
        /// kept in _externalReportController.
        /// </summary>
        private Func<TableRow, ExternalReportController> _lazyExternalReportController;
        private FollowupCommentController _followupCommentController = null;
        /// <summary>
        /// Each call to this factory receives a prepared PR_PT_FOLLOWUP row. The result is kept in
        /// _followupCommentController and must be given the patient id through AttachModel before
        /// its window is shown.
        /// </summary>
        private Func<TableRow, FollowupCommentController> _lazyFollowupCommentController;


        /// <summary>
        /// Snapshots of the rows currently stored in the database. Each one is turned into a
        /// delimited id string for the matching multi-select column, and the triage save diffs
        /// against _allOhioTriage.
        /// </summary>
        DataTable _allProcedures = null;
        DataTable _allHospitalProcedures = null;
        DataTable _allOhioTriage = null;
        DataTable _allCauseofInjury = null;
        DataTable _allNotApplicable = null;
        DataTable _allDignosis = null;
        
        /// <summary>
        /// Collections handed to the most recent search dialog. They are overwritten on every
        /// search.
        /// </summary>
        ObservableCollection<object> lookupForSearch;
        ObservableCollection<object> lookupToSave;
        ObservableCollection<object> lookupForSearchIcd10Codes;
        /// <summary>
        /// Element names stored in PR_NEGATIVE rows. Each one marks a date field as not applicable:
        /// admission, discharge and ET admission, in that order, as SaveNotApplicable maps them.
        /// </summary>
        private const string eOutcome11 = "eOutcome.11";
        private const string eOutcome16 = "eOutcome.16";
        private const string eOutcome18 = "eOutcome.18";

        /// <summary>
        /// Only stores its dependencies. No data is read until AttachModel runs.
        /// </summary>
        internal FollowupController(IFollowupService followupService,
                                       ILookupService lookupService,
                                       IView parentWindow,
                                       IMessageBoxService messageBoxService,
                                       Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> lazySearchController,
                                       Func<TableRow, ExternalReportController> lazyExternalReportController,
                                       Func<TableRow, FollowupCommentController> lazyFollowupCommentController,
                                       IMessenger messenger)
        {
            _followupService = followupService;
            _lookupService = lookupService;
            _lazySearchController = lazySearchController;
            _parentWindow = parentWindow;
            _messageBoxService = messageBoxService;
            _lazyExternalReportController = lazyExternalReportController;
            _lazyFollowupCommentController = lazyFollowupCommentController;
            _messenger = messenger;
        }
        /// <summary>
        /// The order of steps matters here. Lookups and table rows must exist before they are
        /// copied into model.Tables and model.Lookups. Those copies must exist before the combo-box
        /// and multi-select properties are added, because those methods find each table inside
        /// model.Tables. IsControlEnable and the visibility flags must be set before
        /// SetILResourceToDefault reads them.
        /// </summary>
        public void AttachModel(FollowupViewModel model, decimal patientId, decimal prid)
        {
            _model = model;
            // The chart model supplies the patient name here. Its StateGateManager is used later
            // by every background save.
            ChartViewModel chartmodel = OptiMobileContext.Current.GetChartModel(prid);
            _model.ChartModel = chartmodel;
            _patientId = patientId;
            _patientRecordId = prid;
            _model.PRID = _patientRecordId.ToSafeString();
            _model.PatientName = chartmodel.SelectedChart.PatientName;
            // SERVICES is read with an empty key dictionary. Only its two label columns are used.
            TableRow serviceRow = _followupService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
            SetLabelText(serviceRow);
            // The main record row supplies only the dispatch and local ids shown in the header.
            TableRow patientrow = _followupService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _patientRecordId } });
            _model.DispatchID = patientrow[ColumnStringDeclarations.DISPID].ToSafeString();
            _model.LocalID = patientrow[ColumnStringDeclarations.LOCALID].ToSafeString();

            // Every lookup is wrapped in a new ObservableCollection, so later edits to these lists
            // do not touch the collection the lookup service returned.
            _lookups[LookupStringDeclarations.DISPOSITION] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.DISPOSITION));
            _lookups[LookupStringDeclarations.PRIMARYCAUSEINJURY] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.PRIMARYCAUSEINJURY));
            _lookups[LookupStringDeclarations.HOSPUPDATEPROCEURES] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.HOSPUPDATEPROCEURES));
            _lookups[LookupStringDeclarations.HOSPOUTCOME] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.HOSPOUTCOME));
            _lookups[LookupStringDeclarations.HOSPPROCEURES] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.HOSPPROCEURES));
            _lookups[LookupStringDeclarations.HOSPDISPOSITION] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.HOSPDISPOSITION));
            _lookups[LookupStringDeclarations.NEUROOUTCOME] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.NEUROOUTCOME));
            _lookups[LookupStringDeclarations.OHIOTRIAGE] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.OHIOTRIAGE));
            _lookups[LookupStringDeclarations.ILRESOURCE] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.ILRESOURCE));
            _lookups[LookupStringDeclarations.EDCAUSEOFINJURY] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.EDCAUSEOFINJURY));
            _lookups[LookupStringDeclarations.EMERDIAGNOSIS] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.EMERDIAGNOSIS));
            //Get EMS Patient Follow-up/Review
            _tables[TableStringDeclarations.PR_HOSP_UPDATE] = _followupService.GetEditableHospUpdateDetails(_patientRecordId);

            // This row is the binding target for the ED procedures multi-select. PRID is written
            // into it and then AcceptChanges is called, so that PRID counts as the row's accepted
            // state before the id list is filled in.
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES] = _followupService.GetEditableHospitalUpdateDetails(_patientRecordId);
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES][ColumnStringDeclarations.PRID] = _patientRecordId;
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES].AcceptChanges();

            // "E" selects the emergency department procedures and "H" (below) the hospital ones.
            // The same two letters pick the lists in GetEDProceduresDetails and
            // GetHospProceduresDetails.
            _allProcedures = _followupService.GetProcedures(_patientRecordId, "E");
            // The ID column holds every stored procedure id, each followed by
            // StringDeclarations.StringDelimiter. With D standing for that delimiter, stored ids
            // 12 and 40 become "12D40D".
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES][ColumnStringDeclarations.ID] = GetAllProcedures();
            // The hospital procedures get their own row from a separate service call. That row is
            // then filled the same way as the ED procedures row.
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL] = _followupService.GetEditableHospitalUpdateDetails(_patientRecordId);
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][ColumnStringDeclarations.PRID] = _patientRecordId;
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL].AcceptChanges();
            _allHospitalProcedures = _followupService.GetProcedures(_patientRecordId, "H");

            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES_HOSPITAL][ColumnStringDeclarations.ID] = GetAllHospitalProcedures();

            // The triage row is the only multi-select table with a listener,
            // OnChangedPR_EXT_EMSIRS2_TRIAGE_PRID. Changes to its ID string are therefore synced
            // to the stored triage rows.
            _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID] = _followupService.GetEditableOhioTriageDetails(_patientRecordId);
            _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID][ColumnStringDeclarations.PRID] = _patientRecordId;
            _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID].AcceptChanges();
            _allOhioTriage = _followupService.GetOhioTriage(_patientRecordId);
            _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID][ColumnStringDeclarations.ID] = GetAllOhioTriage();

            // The IL resource row is single-valued and bound to a combo box.
            // SetILResourceToDefault may fill it at the end of AttachModel.
            _tables[TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID] = _followupService.GetEditableILResourceDetails(_patientRecordId);

            _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS] = _followupService.GetEditableDignosisDetails(_patientRecordId);

            // Not-applicable rows use SQL_PR_NEGATIVE_ID, not ID, for their delimited list of
            // stored ids.
            _tables[TableStringDeclarations.PR_NEGATIVE] = _followupService.GetEditableNotApplicableDetails(_patientRecordId);
            _tables[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.PRID] = _patientRecordId;
            _tables[TableStringDeclarations.PR_NEGATIVE].AcceptChanges();
            _allNotApplicable = _followupService.GetNotApplicable(_patientRecordId);
            _tables[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = GetAllNotApplicable();

            // Must run before the lookups are published at the ForEach below, because it adds the
            // TRAUMACODE lookup to _lookups.
            CheckRegionStateVisibility();

            // Emergency Department Physician Cause(s) of Injury
            GetCauseOfInjuryetails();
            // Emergency Department Procedure(s)
            GetEDProceduresDetails();
            //Hospital Procedure(s)
            GetHospProceduresDetails();
            // Provider Impression of Primary Diagnosis
            GetDiagnosisDetails();
            // Hospital Diagnosis
            GetHospitalDiagnosisDetails();
            
            // After this loop, each _tables entry is reachable by its key through model.Tables.
            // AddPropertyForComboBox and AddPropertyForMultipleSelection depend on that.
            _tables.ForEach<KeyValuePair<string, TableRow>>(t => model.Tables.AddTableProperty(t.Key, t.Value));
            // Add all lookups for comboboxes in a lookups dynamic model
            _lookups.ForEach<KeyValuePair<string, ObservableCollection<object>>>(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));
            
            // Add properties for Lookup binding
            AddComboBoxProperty();
            //Add properties for Multiple Selection binding
            AddMultipleSelectionProperty();

            // The external report list is read once here. Each new, open or delete command reads
            // it again after it changes it.
            _model.CollectionExternalReportData = _followupService.GetExtRptDataView(_patientRecordId);
            // Copies the controller's SelectedExtRptDetail into the model. That value is null
            // unless someone set it before AttachModel.
            _model.SelectedExternalReportData = SelectedExtRptDetail;
            _model.NewExtRptCommand = new RelayCommand<object>(NewExtRptCommand);
            // Open and delete are enabled only while exactly one external report is selected. See
            // CanOpenExtRptCommand.
            _model.OpenExtRptCommand = new RelayCommand<object>(OpenExtRptCommand, CanOpenExtRptCommand);
            // The handler ignores its argument and always acts on
            // _model.SelectedExternalReportData.
            _model.MouseDoubleClickCommand = new RelayCommand<PatientChartMedsIVViewModel>(OpenExtRptCommand);
            _model.DeleteExtRptCommand = new RelayCommand<object>(DeleteExtRptCommand, CanDeleteExtRptCommand);
            _model.SearchCauseOfInjury = new RelayCommand<FollowupViewModel>(SearchCauseOfInjury);
            _model.SearchHospProcedure = new RelayCommand<FollowupViewModel>(SearchHospProcedure);
            _model.SearchEDProcedure = new RelayCommand<FollowupViewModel>(SearchEDProcedure);
            _model.SearchHospDiagnosis = new RelayCommand<FollowupViewModel>(SearchHospDiagnosis);
            _model.SearchDiagnosis = new RelayCommand<FollowupViewModel>(SearchEdDiagnosis);

            _model.CollectionCommentData = _followupService.GetFollowupCommentDataView(_patientRecordId);
            _model.SelectedCommentData = SelectedCommentDetail;
            _model.NewCmtCommand = new RelayCommand<object>(NewCmtCommand);
            _model.OpenCommentCommand = new RelayCommand<object>(OpenCommentCommand, CanOpenCommentCommand);
            _model.MouseDoubleClickCmtCommand = new RelayCommand<FollowupCommentViewModel>(OpenCommentCommand);
            _model.DeleteCommentCommand = new RelayCommand<object>(DeleteCommentCommand, CanDeleteCommentCommand);

            // The argument is dropped. SearchPrimaryDignosis works only from _model.
            _model.SearchPrimaryDignosis = new RelayCommand<FollowupViewModel>(o => SearchPrimaryDignosis());
            
            // Must run before SetILResourceToDefault, which applies a default only when
            // IsControlEnable is true.
            SetEnableDisableControls();

            // Listeners are attached only after the rows are filled, so the loading writes above
            // do not start save threads. Writes made after this point, such as the IL default in
            // SetILResourceToDefault, can start them.
            AddWeakEventListener(_tables[TableStringDeclarations.PR_HOSP_UPDATE], OnChangedPR_HOSP_UPDATE);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID], OnChangedPR_EXT_IL2_RESOURCES_PRID);

            // All three handlers receive every change on the model. Each one filters on its own
            // property name.
            AddWeakEventListener(model, OnIsAdmissionETEnabledChanged);
            AddWeakEventListener(model, OnIsAdmissionEnabledChanged);
            AddWeakEventListener(model, OnIsDischargeEnabledChanged);
            // Listens to the model only for InjuryCause. A change there starts another
            // PR_HOSP_UPDATE save.
            AddWeakEventListener(_model, OnChangedModel_Properties, "InjuryCause");
            AddWeakEventListener(_tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID], OnChangedPR_EXT_EMSIRS2_TRIAGE_PRID);
            // Fills the primary and secondary diagnosis lists and chooses which diagnosis panel is
            // shown.
            GetDignosisRecord();
            SetILResourceToDefault();
            // Runs last, turning on the date-disabled flags for every element that already has a
            // not-applicable row.
            SetNotApplicable();
        }

        /// <summary>
        /// The location lookup tables are emptied, filled, queried for the record's states, and
        /// emptied again. They hold data only for the duration of this check. For example, if the
        /// state list contains "IL" but not "OH", the IL resource section is shown and triage is
        /// hidden.
        /// </summary>
        private void CheckRegionStateVisibility()
        {
            _followupService.DeleteRecRecord();
            _followupService.DeleteRefRecord();
            _followupService.FillLocationRecTable();
            _followupService.FillLocationRefTable();
            var stateList = _followupService.GetRefRecLocationStateList(_patientRecordId);
            _model.IsILResVisible = stateList.Contains("IL");
            _model.IsTraigeVisible = stateList.Contains("OH");
            _lookups[LookupStringDeclarations.TRAUMACODE] = new ObservableCollection<object>(_followupService.GetTraumaCodeLookup(_patientRecordId));
            // Trauma code is shown only when the lookup has more than one entry. A single entry
            // hides it.
            _model.IsTraumaCodeVisible = _lookups[LookupStringDeclarations.TRAUMACODE].Count() > 1;
            // The section that holds IL resources, triage and trauma code is shown if any of the
            // three is shown.
            _model.IsRetiredInfoVisible = _model.IsILResVisible || _model.IsTraigeVisible || _model.IsTraumaCodeVisible;
            _followupService.DeleteRecRecord();
            _followupService.DeleteRefRecord();
        }

        /// <summary>
        /// The search controller works on lookupToSave. The current selection is therefore copied
        /// into originalRecord first, so the save can delete exactly what was stored before the
        /// dialog opened.
        /// </summary>
        private void SearchCauseOfInjury(FollowupViewModel model)
        {
            lookupForSearch = new ObservableCollection<object>(_model.SearchCauseofInjuryDetails);
            lookupToSave = new ObservableCollection<object>(_model.CauseofInjuryDetails);
            lookupForSearchIcd10Codes = new ObservableCollection<object>(_model.SearchCauseofInjuryCodesDetails);

            object[] originalRecord = new object[lookupToSave.Count];
            lookupToSave.CopyTo(originalRecord, 0);

            // This is the only search that passes the ICD-10 code list to the dialog, as the fifth
            // argument.
            bool? returnResult = _lazySearchController.Invoke(lookupForSearch, lookupToSave).ShowWindow(_parentWindow, "Primary Cause of Injury - Search", false, false, lookupForSearchIcd10Codes, false, true);

            // A false or null dialog result leaves both the database and the model unchanged.
            if (returnResult != null && returnResult == true)
                SaveCauseOfInjuryDetails(originalRecord, lookupToSave);
        }

        /// <summary>
        /// Replaces the stored causes instead of diffing them. Every original record is deleted by
        /// its Icd9Id, then every record in the new selection is inserted by its Scode. A record
        /// kept in both lists is therefore deleted and inserted again.
        /// </summary>
        private void SaveCauseOfInjuryDetails(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            if (originalRecord != null && modifiedRecord != null)
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteCauseOfInjury(record.Icd9Id);

                foreach (PMHX record in modifiedRecord)
                    _followupService.InsertCauseOfInjury(_patientRecordId, record.Scode);
            }
            else
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteCauseOfInjury(record.Icd9Id);

                foreach (PMHX record in modifiedRecord)
                    _followupService.InsertCauseOfInjury(_patientRecordId, record.Scode);
            }
            // Reads the list back from the service, so the model shows what is now stored.
            GetCauseOfInjuryetails();
        }

        /// <summary>
        /// Get Emergency Department Physician Cause(s) of Injury
        /// </summary>
        private void GetCauseOfInjuryetails()
        {
            // Reloads the stored causes and rebuilds the display text from them. It also refreshes
            // the search lists that the service exposes as properties.
            _model.CauseofInjuryDetails = _followupService.GetCauseOfInjuryDetails(_patientRecordId);
            _model.CauseOfInjuryText = SetFieldText(_model.CauseofInjuryDetails);
            _model.SearchCauseofInjuryDetails = _followupService.CauseOfInjurySearchDetails;
            _model.SearchCauseofInjuryCodesDetails = _followupService.CauseOfInjurySearchCodesDetails;
        }

        /// <summary>
        /// Joins the Name of each entry with ";". For example, "Fall" and "Burn" give "Fall;Burn".
        /// An empty list gives an empty string. An empty first name is absorbed, so "" followed by
        /// "Burn" gives "Burn".
        /// </summary>
        private string SetFieldText(ObservableCollection<PMHX> modifiedRecord)
        {
            string searchText = string.Empty;
            foreach (PMHX lookupValue in modifiedRecord)
            {
                string returnText = lookupValue.Name;

                if (string.IsNullOrEmpty(searchText))
                    searchText = returnText;
                else
                    searchText = searchText + ";" + returnText;
            }
            return searchText;
        }

        /// <summary>
        /// Writes a default IL resource only if the form is editable, the IL section is visible and
        /// no resource is set yet. Because the IL listener is already attached, this write can
        /// start a save thread.
        /// </summary>
        private void SetILResourceToDefault()
        {
            if (_model.IsControlEnable && _model.IsILResVisible && string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID][ColumnStringDeclarations.ID].ToSafeString()))
            {
                decimal? serviceId = _followupService.GetServiceID(_patientRecordId);
                decimal? resourceDefaultId = _followupService.GetDefaultILResID(serviceId);
                // A null default also passes this test, because a lifted != against a null value
                // is true. In that case null is written to a column that was already empty.
                if (resourceDefaultId != 0)
                {
                    _tables[TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID][ColumnStringDeclarations.ID] = resourceDefaultId;
                }
            }
        }

        /// <summary>
        /// The form is editable only if the returned privilege string contains the upper-case code
        /// "PTHOSP_UPDATEH_S" and the hospital update row's TYPE is not "H". String.Contains is
        /// case-sensitive here.
        /// </summary>
        private void SetEnableDisableControls()
        {
            decimal? serviceId = _followupService.GetServiceID(_patientRecordId);
            string priviledge = _followupService.GetPriviledges(OptiMobileContext.Current.CurrentUser.UserId, serviceId, "S", "PTHosp_UpdateH_S");
            if (priviledge.Contains("PTHOSP_UPDATEH_S") && _tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.TYPE].ToSafeString() != "H")
                _model.IsControlEnable = true;
            else
                _model.IsControlEnable = false;
        } 

        /// <summary>
        /// Each element that already has a stored not-applicable row switches the matching date
        /// field to disabled. Elements with no row leave their flag as it was.
        /// </summary>
        private void SetNotApplicable()
        {
            if (_followupService.GetNotApplicable(_patientRecordId, eOutcome11).Rows.Count > 0)
                _model.IsAdmissionDtDisabled = true;
            if (_followupService.GetNotApplicable(_patientRecordId, eOutcome16).Rows.Count > 0)
                _model.IsDischargeDtDisabled = true;
            if (_followupService.GetNotApplicable(_patientRecordId, eOutcome18).Rows.Count > 0)
                _model.IsAdmissionETDtDisabled = true;
        }

        /// <summary>
        /// Builds the delimited id string that the ED procedure multi-select column holds, with a
        /// trailing delimiter after each id. With no rows, it returns an empty string.
        /// </summary>
        private string GetAllProcedures()
        {
            StringBuilder resultValue = new StringBuilder();
            foreach (DataRow row in _allProcedures.Rows)
            {
                resultValue.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                resultValue.Append(StringDeclarations.StringDelimiter);
            }
            return resultValue.ToString();
        }
        /// <summary>
        /// Same format as GetAllProcedures, built from the hospital procedure snapshot.
        /// </summary>
        private string GetAllHospitalProcedures()
        {
            StringBuilder resultValue = new StringBuilder();
            foreach (DataRow row in _allHospitalProcedures.Rows)
            {
                resultValue.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                resultValue.Append(StringDeclarations.StringDelimiter);
            }
            return resultValue.ToString();
        }

        private string GetAllEDCauseofInjury()
        {
            StringBuilder resultValue = new StringBuilder();
            foreach (DataRow row in _allCauseofInjury.Rows)
            {
                resultValue.Append(row[ColumnStringDeclarations.CAUSE_ICD10].ToSafeString());
                resultValue.Append(StringDeclarations.StringDelimiter);
            }
            return resultValue.ToString().TrimEnd(';');
        }

        /// <summary>
        /// Same format, built from the SQL_PR_NEGATIVE_ID column of the not-applicable snapshot.
        /// </summary>
        private string GetAllNotApplicable()
        {
            StringBuilder resultValue = new StringBuilder();
            foreach (DataRow row in _allNotApplicable.Rows)
            {
                resultValue.Append(row[ColumnStringDeclarations.SQL_PR_NEGATIVE_ID].ToSafeString());
                resultValue.Append(StringDeclarations.StringDelimiter);
            }
            return resultValue.ToString();
        }

        /// <summary>
        /// Same format, built from the triage snapshot. SaveOhioTriage writes this string back into
        /// the triage row after it syncs.
        /// </summary>
        private string GetAllOhioTriage()
        {
            StringBuilder resultValue = new StringBuilder();
            foreach (DataRow row in _allOhioTriage.Rows)
            {
                resultValue.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                resultValue.Append(StringDeclarations.StringDelimiter);
            }
            return resultValue.ToString();
        }

        private string GetAllDignosis()
        {
            StringBuilder resultValue = new StringBuilder();
            foreach (DataRow row in _allDignosis.Rows)
            {
                resultValue.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                resultValue.Append(StringDeclarations.StringDelimiter);
            }
            return resultValue.ToString();
        }

        private string GetAllHospitalDignosis()
        {
            StringBuilder resultValue = new StringBuilder();
            foreach (DataRow row in _allHospitalProcedures.Rows)
            {
                resultValue.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                resultValue.Append(StringDeclarations.StringDelimiter);
            }
            return resultValue.ToString();
        }

        /// <summary>
        /// The new report's sequence is the current maximum plus one. For example, a maximum of 3
        /// gives SEQ 4. The maximum is read once to build the lookup key and again for the value
        /// written into the row.
        /// </summary>
        private void NewExtRptCommand(object model)
        {
            TableRow row = _followupService.GetTableRow(TableStringDeclarations.PR_HOSP_UPDATE_REPORTS, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _patientRecordId }, { ColumnStringDeclarations.SEQ, _followupService.GetMaxExtRptSeq(_patientRecordId.Value) + 1 } });
            row[ColumnStringDeclarations.PRID] = _patientRecordId;
            row[ColumnStringDeclarations.SEQ] = (_followupService.GetMaxExtRptSeq(_patientRecordId.Value) + 1).SafeConvert<decimal>();
            // A new child controller is built for each command. The report list is read again
            // after ShowNewWindow returns.
            _externalReportController = _lazyExternalReportController.Invoke(row);
            _externalReportController.ShowNewWindow(_parentWindow, "External Report ID/Numbers - New");
            _model.CollectionExternalReportData = _followupService.GetExtRptDataView(_patientRecordId);
        }

        /// <summary>
        /// Works the same way as NewExtRptCommand, using the comment sequence. The comment
        /// controller must receive the patient id before its window is shown.
        /// </summary>
        private void NewCmtCommand(object model)
        {
            var row = _followupService.GetTableRow(TableStringDeclarations.PR_PT_FOLLOWUP, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _patientRecordId }, { ColumnStringDeclarations.SEQ, _followupService.GetMaxCommentSeq(_patientRecordId.Value) + 1 } });
            row[ColumnStringDeclarations.PRID] = _patientRecordId;
            row[ColumnStringDeclarations.SEQ] = (_followupService.GetMaxCommentSeq(_patientRecordId.Value) + 1).SafeConvert<decimal>();
            _followupCommentController = _lazyFollowupCommentController.Invoke(row);
            _followupCommentController.AttachModel(_patientId);
            // The third argument is true only for a new comment. OpenCommentCommand passes false.
            _followupCommentController.ShowNewWindow(_parentWindow, "Comments - New",true);
            _model.CollectionCommentData = _followupService.GetFollowupCommentDataView(_patientRecordId);
        }

        /// <summary>
        /// True only when a report is selected and the selection enumerable holds exactly one item.
        /// A multi-selection disables both open and delete.
        /// </summary>
        private bool CanOpenExtRptCommand(object model)
        {
            return _model.SelectedExternalReportData != null && _model.SelectedExternalReportEnumerable.Count() == 1;
        }

        private bool CanDeleteExtRptCommand(object model)
        {
            return _model.SelectedExternalReportData != null && _model.SelectedExternalReportEnumerable.Count() == 1;
        }

        /// <summary>
        /// The same single-selection rule applies to comments.
        /// </summary>
        private bool CanDeleteCommentCommand(object model)
        {
            return _model.SelectedCommentData != null && _model.SelectedCommentEnumerable.Count() == 1;
        }

        private bool CanOpenCommentCommand(object model)
        {
            return _model.SelectedCommentData != null && _model.SelectedCommentEnumerable.Count() == 1;
        }

        /// <summary>
        /// Deletes only after the user answers Yes. The row is identified by the record id and the
        /// selected report's Seq.
        /// </summary>
        private void DeleteExtRptCommand(object model)
        {
            if (_model.SelectedExternalReportData != null)
            {
                if (_messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    _followupService.DeleteTableRowBySqlId(_patientRecordId.Value, _model.SelectedExternalReportData.Seq);
                    _model.CollectionExternalReportData = _followupService.GetExtRptDataView(_patientRecordId);
                    // Clearing the selection makes CanOpenExtRptCommand and CanDeleteExtRptCommand
                    // false until the user selects another report.
                    _model.SelectedExternalReportData = null;
                }
            }
        }

        private void DeleteCommentCommand(object model)
        {
            if (_model.SelectedCommentData != null)
            {
                if (_messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    _followupService.DeleteCommentTableRowBySqlId(_patientRecordId.Value, _model.SelectedCommentData.Seq);
                    _model.CollectionCommentData = _followupService.GetFollowupCommentDataView(_patientRecordId);
                    _model.SelectedCommentData = null;
                }
            }
        }

        /// <summary>
        /// Opens the selected report with its existing SEQ. Unlike comments, a report opens only
        /// when IsControlEnable is true, so users without the privilege cannot open reports.
        /// </summary>
        private void OpenExtRptCommand(object model)
        {
            if (_model.SelectedExternalReportData != null)
            {
                if (_model.IsControlEnable)
                {
                    TableRow row = _followupService.GetTableRow(TableStringDeclarations.PR_HOSP_UPDATE_REPORTS, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _patientRecordId }, { ColumnStringDeclarations.SEQ, _model.SelectedExternalReportData.Seq } });
                    row[ColumnStringDeclarations.PRID] = _patientRecordId;
                    _externalReportController = _lazyExternalReportController.Invoke(row);
                    _externalReportController.ShowNewWindow(_parentWindow, "External Report ID/Numbers - Open/Edit");
                    _model.CollectionExternalReportData = _followupService.GetExtRptDataView(_patientRecordId);
                }
            }
        }

        /// <summary>
        /// Loads the selected comment's row by PRID and Seq. It opens in existing mode whatever the
        /// privilege state, then reads the list again.
        /// </summary>
        private void OpenCommentCommand(object model)
        {
            if (_model.SelectedCommentData != null)
            {
                var row = _followupService.GetTableRow(TableStringDeclarations.PR_PT_FOLLOWUP, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _patientRecordId }, { ColumnStringDeclarations.SEQ, _model.SelectedCommentData.Seq } });
                row[ColumnStringDeclarations.PRID] = _patientRecordId;
                _followupCommentController = _lazyFollowupCommentController.Invoke(row);
                _followupCommentController.AttachModel(_patientId);
                _followupCommentController.ShowNewWindow(_parentWindow, "Comments - Open", false);
                _model.CollectionCommentData = _followupService.GetFollowupCommentDataView(_patientRecordId);
            }
        }

        /// <summary>
        /// Plain backing field. AttachModel reads it once, and nothing in the controller keeps it
        /// in step with the model's selection.
        /// </summary>
        ExternalReportData selectedExtRptDetail = null;
        public ExternalReportData SelectedExtRptDetail
        {
            get { return selectedExtRptDetail; }
            set { selectedExtRptDetail = value; }
        }

        FollowupCommentData selectedCommentDetail = null;
        public FollowupCommentData SelectedCommentDetail
        {
            get { return selectedCommentDetail; }
            set { selectedCommentDetail = value; }
        }

        /// <summary>
        /// A new thread is started for every change to the triage row. SaveOhioTriage's gate and
        /// counter decide whether that thread does any work.
        /// </summary>
        private void OnChangedPR_EXT_EMSIRS2_TRIAGE_PRID(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SaveOhioTriage).Start();
        }

        private void OnChangedPR_HOSP_UPDATE_DIAGNOSIS(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SaveEmerDignosis).Start();
        }

        /// <summary>
        /// Saving Ohio Triage
        private void SaveOhioTriage(object obj)
        {
            // The gate comes from the chart model's StateGateManager. If no chart model is set,
            // stateGate is null and the save runs without waiting. Disposing the gate at the end
            // of the using block releases it.
            using (var stateGate = _model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                stateGate?.Wait();

                // Only the thread whose increment returns 1 syncs. A thread that starts while
                // another is counted skips to the decrement, and its change is not saved by that
                // thread.
                if (Interlocked.Increment(ref _threadCount) == 1)
                {
                    // The shared triage row is used as a scratch record for each delete and insert
                    // below. Its raise-change flag is therefore set for the whole sync.
                    _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID].IsStopRaiseChange = true;
                    _allOhioTriage = _followupService.GetOhioTriage(_patientRecordId);
                    // Parses the user's selection. RemoveEmptyEntries drops the empty piece after
                    // the trailing delimiter, so "2D5D" yields ids 2 and 5.
                    string[] ohioTriage = _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID][ColumnStringDeclarations.ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                    _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID][ColumnStringDeclarations.PRID] = _patientRecordId;

                    // Deletes each stored row whose id is no longer selected. With stored ids 1
                    // and 2 and selection 2 and 5, only 1 is deleted. Its SQL id and ID are copied
                    // into the scratch row before DeleteOhioTriage is called.
                    _allOhioTriage.Rows.Cast<DataRow>().ForEach(r =>
                    {
                        if (ohioTriage.Where<string>(n => n == r[ColumnStringDeclarations.ID].ToSafeString()).Count<string>() == 0 && r[ColumnStringDeclarations.SQL_PR_EXT_EMSIRS2_TRIAGE_PRID_ID] != null)
                        {
                            _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID][ColumnStringDeclarations.SQL_PR_EXT_EMSIRS2_TRIAGE_PRID_ID] = r[ColumnStringDeclarations.SQL_PR_EXT_EMSIRS2_TRIAGE_PRID_ID];
                            _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                            _followupService.DeleteOhioTriage(_tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID]);
                        }
                    }
                    );

                    // Inserts each selected id not yet stored. In the same example, only 5 is
                    // inserted. The SQL id is set to null so the insert does not carry the last
                    // deleted row's key.
                    ohioTriage.ForEach(v =>
                    {
                        if (_allOhioTriage.Rows.Cast<DataRow>().Where<DataRow>(r => r[ColumnStringDeclarations.ID].ToSafeString() == v).Count<DataRow>() == 0)
                        {
                            _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID][ColumnStringDeclarations.ID] = v;
                            _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID][ColumnStringDeclarations.SQL_PR_EXT_EMSIRS2_TRIAGE_PRID_ID] = null;
                            _followupService.InsertOhioTriage(_tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID]);
                        }
                    }
                    );

                    // Reads the stored rows again and rewrites the ID string from them. The row
                    // then reflects the database, not the scratch values left by the loops.
                    _allOhioTriage = _followupService.GetOhioTriage(_patientRecordId);
                    _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID][ColumnStringDeclarations.ID] = GetAllOhioTriage();
                    // Raises OHIOTRIAGEVALUE on the dynamic table model by hand so the
                    // multi-select reads the rebuilt list again.
                    _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID).RaisePropertyChangedEvent(PropertyStringDeclarations.OHIOTRIAGEVALUE);
                    _tables[TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID].IsStopRaiseChange = false;
                }

                // Runs whether or not this thread did the sync, so every increment is matched.
                Interlocked.Decrement(ref _threadCount);
            }
        }

        private void SaveEDCauseofInjury(object obj)
        {
            if (Interlocked.Increment(ref _threadCount) == 1)
            {
                _tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY].IsStopRaiseChange = true;
                _allCauseofInjury = _followupService.GetEDCauseofInjury(_patientRecordId);
                string[] CauseofInjury = _model.InjuryCause.Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                _tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY][ColumnStringDeclarations.PRID] = _patientRecordId;

                _allCauseofInjury.Rows.Cast<DataRow>().ForEach(r =>
                {
                    if (CauseofInjury.Where<string>(n => n == r[ColumnStringDeclarations.CAUSE_ICD10].ToSafeString()).Count<string>() == 0 && r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_ED_INJ_ID] != null)
                    {
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY][ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_ED_INJ_ID] = r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_ED_INJ_ID];
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY][ColumnStringDeclarations.CAUSE_ICD10] = r[ColumnStringDeclarations.CAUSE_ICD10];
                        _followupService.DeleteEDCauseofInjury(_tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY]);
                    }
                }
                );

                CauseofInjury.ForEach(v =>
                {
                    if (_allCauseofInjury.Rows.Cast<DataRow>().Where<DataRow>(r => r[ColumnStringDeclarations.CAUSE_ICD10].ToSafeString() == v).Count<DataRow>() == 0)
                    {
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY][ColumnStringDeclarations.CAUSE_ICD10] = v;
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY][ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_ED_INJ_ID] = null;
                        _followupService.InsertEDCauseofInjury(_tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY]);
                    }
                }
                );
                _allCauseofInjury = _followupService.GetEDCauseofInjury(_patientRecordId);
                _tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY][ColumnStringDeclarations.CAUSE_ICD10] = GetAllEDCauseofInjury();
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY).RaisePropertyChangedEvent(PropertyStringDeclarations.EDINJURYVALUE);
                _tables[TableStringDeclarations.PR_HOSP_UPDATE_ED_INJURY].IsStopRaiseChange = false;
            }
            string injuryCause = null;
            _allCauseofInjury = _followupService.GetEDCauseofInjury(_patientRecordId);
            injuryCause = GetAllEDCauseofInjury();
            if (string.IsNullOrEmpty(injuryCause))
                _model.ISICDVisible = true;
            else
                _model.ISICDVisible = false;
            _model.InjuryCause = injuryCause.ToUpper();

            Interlocked.Decrement(ref _threadCount);
        }

        private void SaveDignosis(object obj)
        {
            if (Interlocked.Increment(ref _threadCount) == 1)
            {
                _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS].IsStopRaiseChange = true;
                _allDignosis = _followupService.GetDignosis(_patientRecordId);
                string[] diagnosis = _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.PRID] = _patientRecordId;


                _allDignosis.Rows.Cast<DataRow>().ForEach(r =>
                {
                    if (diagnosis.Where<string>(n => n == r[ColumnStringDeclarations.ID].ToSafeString()).Count<string>() == 0 && r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID] != null)
                    {
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID] = r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID];
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                        _followupService.DeleteEmerDiagnosis(_tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS]);
                    }
                }
                );

                diagnosis.ForEach(v =>
                {
                    if (_allDignosis.Rows.Cast<DataRow>().Where<DataRow>(r => r[ColumnStringDeclarations.ID].ToSafeString() == v).Count<DataRow>() == 0)
                    {
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.ID] = v;
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID] = null;
                        _followupService.InsertEmerDiagnosis(_tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS]);
                    }
                }
                );
                _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS].IsStopRaiseChange = false;
            }
            Interlocked.Decrement(ref _threadCount);
        }

        /// <summary>
        /// Saving EmerDignosis
        private void SaveEmerDignosis(object obj)
        {
            using (var stateGate = _model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                stateGate?.Wait();

                if (Interlocked.Increment(ref _threadCount) == 1)
                {
                    _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS].IsStopRaiseChange = true;
                    _allProcedures = _followupService.GetEmerDignosis(_patientRecordId);
                    string[] procedures = _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                    _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.PRID] = _patientRecordId;

                    _allProcedures.Rows.Cast<DataRow>().ForEach(r =>
                    {
                        if (procedures.Where<string>(n => n == r[ColumnStringDeclarations.ID].ToSafeString()).Count<string>() == 0 && r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID] != null)
                        {
                            _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID] = r[ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID];
                            _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                            _followupService.DeleteEmerDiagnosis(_tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS]);
                        }
                    }
                    );

                    procedures.ForEach(v =>
                    {
                        if (_allProcedures.Rows.Cast<DataRow>().Where<DataRow>(r => r[ColumnStringDeclarations.ID].ToSafeString() == v).Count<DataRow>() == 0)
                        {
                            _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.ID] = v;
                            _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS][ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_DIAGNOSIS_ID] = null;
                            _followupService.InsertEmerDiagnosis(_tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS]);
                        }
                    }
                    );
                    _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS].IsStopRaiseChange = false;
                }

                Interlocked.Decrement(ref _threadCount);
            }
        }

        /// <summary>
        /// Falls back to "Local ID:" and "Dispatch ID:" when the service row leaves a label empty.
        /// Otherwise it appends ":" to the stored label.
        /// </summary>
        private void SetLabelText(TableRow serviceRow)
        {
            if (string.IsNullOrEmpty(serviceRow["PR_LOCAL_ID_LABEL"].ToSafeString()))
                _model.LocalIDLabel = "Local ID:";
            else
                _model.LocalIDLabel = serviceRow["PR_LOCAL_ID_LABEL"].ToString() + ":";
            if (string.IsNullOrEmpty(serviceRow["PR_DISPATCH_ID_LABEL"].ToSafeString()))
                _model.DispatchIDLabel = "Dispatch ID:";
            else
                _model.DispatchIDLabel = serviceRow["PR_DISPATCH_ID_LABEL"].ToString() + ":";
        }

        /// <summary>
        /// Called at load and after every diagnosis search, so it must be safe to run again on
        /// filled data.
        /// </summary>
        private void GetDignosisRecord()
        {
            //Need to fetch all the "primary" and "secondary" diagnosises from the database
            _model.PrimaryDignosis = _followupService.GetPrimaryDignosis(_patientRecordId);
            _model.SecondaryDignosis = _followupService.GetSecondaryDignosis(_patientRecordId);
            // An existing AllDignosis collection is cleared and refilled, not replaced, so
            // anything bound to that instance sees the new contents.
            if (_model.AllDignosis == null)
                _model.AllDignosis = new ObservableCollection<PMHX>(new List<PMHX>());
            else
                _model.AllDignosis.Clear();
            _model.PrimaryDignosisText = SetDignosisText(_model.PrimaryDignosis);
            _model.SecondaryDignosisText = SetDignosisText(_model.SecondaryDignosis);
            // Primary entries come before secondary ones. SavePrimaryDignosis depends on this
            // order, because it saves the first entry as primary.
            _model.AllDignosis.AddRange(_model.PrimaryDignosis);
            _model.AllDignosis.AddRange(_model.SecondaryDignosis);
            _model.DignosisSearchDetails = _followupService.DignosisSearchDetails;
            // With at least one primary diagnosis, the primary panel is shown and the plain
            // diagnosis panel is hidden. With none, the reverse applies.
            if (_model.PrimaryDignosis.Count >= 1)
            {
                _model.IsPrimaryDignosisVisible = true;
                _model.IsDignosisVisible = false;
            }
            else
            {
                _model.IsPrimaryDignosisVisible = false;
                _model.IsDignosisVisible = true;
            }
        }

        /// <summary>
        /// Snapshots AllDignosis before the dialog so the save can delete what was stored. The
        /// second and third ShowWindow arguments are true only for this search.
        /// </summary>
        private void SearchPrimaryDignosis()
        {
            ObservableCollection<object> recordForSearch = new ObservableCollection<object>(_model.DignosisSearchDetails);
            ObservableCollection<object> recordToSave = new ObservableCollection<object>(_model.AllDignosis);

            object[] originalRecord = new object[recordToSave.Count];
            recordToSave.CopyTo(originalRecord, 0);

            bool? returnResult = _lazySearchController.Invoke(recordForSearch, recordToSave).ShowWindow(_parentWindow, "Diagnosis - Search", true, true, null, false, false);
            if (returnResult != null && returnResult == true)
               SavePrimaryDignosis(originalRecord, recordToSave);
            // Reloads even when the dialog is cancelled, so the model always matches the database
            // afterwards.
            GetDignosisRecord();
        }

        /// <summary>
        /// Deletes each original diagnosis by Icd9Id, then inserts the new selection by Id. The
        /// first record gets type 1 and all later records get type 2. A selection of A, B, C stores
        /// A as 1 and both B and C as 2.
        /// </summary>
        private void SavePrimaryDignosis(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            decimal primaryDignosis = 1;
            decimal secondaryDignosis = 2;
            if (originalRecord != null && modifiedRecord != null)
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteDignosis(record.Icd9Id);
                int count = 0;
                foreach (PMHX record in modifiedRecord)
                {
                    if(count == 0)
                        _followupService.InsertDignosis(_patientRecordId, record.Id, primaryDignosis);
                    else
                        _followupService.InsertDignosis(_patientRecordId, record.Id, secondaryDignosis);
                    count = 1;
                }
            }
            else
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteDignosis(record.Icd9Id);
                int count = 0;
                foreach (PMHX record in modifiedRecord)
                {
                    if (count == 0)
                        _followupService.InsertDignosis(_patientRecordId, record.Id, primaryDignosis);
                    else
                        _followupService.InsertDignosis(_patientRecordId, record.Id, secondaryDignosis);
                    count = 1;
                }
            }
        }

        /// <summary>
        /// Like SetFieldText, but each entry becomes "Scode Name". For example, codes R07 and S06
        /// with their names give "R07 name;S06 name".
        /// </summary>
        private string SetDignosisText(ObservableCollection<PMHX> modifiedRecord)
        {
            string searchText = string.Empty;
            foreach (PMHX lookupValue in modifiedRecord)
            {
                string returnText = lookupValue.Scode + " " + lookupValue.Name;

                if (string.IsNullOrEmpty(searchText))
                    searchText = returnText;
                else
                    searchText = searchText + ";" + returnText;
            }
            return searchText;
        }

        private void SaveVehicalMake(ObservableCollection<object> modifiedRecord)
        {
            string searchText = string.Empty;
            foreach (LookupValue lookupValue in modifiedRecord)
            {
                string returnText = lookupValue.Display;

                if (string.IsNullOrEmpty(searchText))
                    searchText = returnText;
                else
                    searchText = searchText + "," + returnText;
            }
            _model.VehicalMakeText = searchText;
            _tables[TableStringDeclarations.PR_MVI]["ACN_VEHICLE_MAKE"] = _model.VehicalMakeText;
        }

        private void SaveVehicalModel(ObservableCollection<object> modifiedRecord)
        {
            string searchText = string.Empty;
            foreach (LookupValue lookupValue in modifiedRecord)
            {
                string returnText = lookupValue.Display;

                if (string.IsNullOrEmpty(searchText))
                    searchText = returnText;
                else
                    searchText = searchText + "," + returnText;
            }
            _model.VehicalModelText = searchText;
            _tables[TableStringDeclarations.PR_MVI]["ACN_VEHICLE_MODEL"] = _model.VehicalModelText;
        }

        private static ObservableCollection<object> CreatelookupforYear()
        {
            ObservableCollection<object> observableCollection = new ObservableCollection<object>();
            DateTime dateValue1 = DateTime.Now;
            for (int i = dateValue1.Year + 1; i >= 1900; i--)
            {
                LookupValue lookupValue = new LookupValue();
                lookupValue.Display = i.ToSafeString();
                lookupValue.Value = i;
                observableCollection.Add(lookupValue);
            }
            return observableCollection;
        }

        /// <summary>
        /// Reacts only to IsAdmissionEnabled. When IsAdmissionDtDisabled has a value, that value is
        /// passed on: true adds the admission not-applicable row and false removes it.
        /// </summary>
        private void OnIsAdmissionEnabledChanged(object sender, PropertyChangedEventArgs args)
        {
            var followupController = sender as FollowupViewModel;
            if (followupController != null && args.PropertyName.Equals("IsAdmissionEnabled") && followupController.IsAdmissionDtDisabled.HasValue)
            {
                bool? state = followupController.IsAdmissionDtDisabled;
                SaveNotApplicable(state, "Admission");
            }
        }

        private void OnIsDischargeEnabledChanged(object sender, PropertyChangedEventArgs args)
        {
            var followupController = sender as FollowupViewModel;
            if (followupController != null && args.PropertyName.Equals("IsDischargeEnabled") && followupController.IsDischargeDtDisabled.HasValue)
            {
                bool? state = followupController.IsDischargeDtDisabled;
                SaveNotApplicable(state, "Discharge");
            }
        }

        private void OnIsAdmissionETEnabledChanged(object sender, PropertyChangedEventArgs args)
        {
            var followupController = sender as FollowupViewModel;
            if (followupController != null && args.PropertyName.Equals("IsAdmissionETEnabled") && followupController.IsAdmissionETDtDisabled.HasValue)
            {
                bool? state = followupController.IsAdmissionETDtDisabled;
                SaveNotApplicable(state, "ETAdmission");
            }
        }

        /// <summary>
        /// A change to INJURY_CAUSE updates the ICD panel flag and copies the value into
        /// _model.InjuryCause. That copy can reach OnChangedModel_Properties and start a second
        /// save thread. Every change to this row, whatever the column, starts a save.
        /// </summary>
        private void OnChangedPR_HOSP_UPDATE(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == ColumnStringDeclarations.INJURY_CAUSE)
            {
                if (string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.INJURY_CAUSE].ToSafeString()))
                    _model.ISICDVisible = true;
                else
                    _model.ISICDVisible = false;
                // ToSafeString is used, so a null column becomes an empty string in the model
                // rather than null.
                _model.InjuryCause = _tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.INJURY_CAUSE].ToSafeString();
            }
            new Thread(SaveHospUpdateRecordTableRowThread).Start();
        }

        /// <summary>
        /// Every IL resource change starts its own save thread, gated and counted like the others.
        /// </summary>
        private void OnChangedPR_EXT_IL2_RESOURCES_PRID(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SaveILResourceSystemThread).Start();
        }

        /// <summary>
        /// Save Hospital Outcome
        private void OnChangedModel_Properties(object sender, PropertyChangedEventArgs args)
        {
            // Only InjuryCause changes reach this handler, because of the property name given when
            // it was attached.
            new Thread(SaveHospUpdateRecordTableRowThread).Start();
        }

        /// <summary>
        /// The fieldName must be "Admission", "Discharge" or "ETAdmission". Any other name leaves
        /// element empty. isEnabled must have a value, because .Value is read without a check; the
        /// three handlers only call when it has one.
        /// </summary>
        private void SaveNotApplicable(bool? isEnabled, string fieldName)
        {
            try
            {
                string element = string.Empty;
                // The fixed code written into every not-applicable row this method inserts.
                int code = 7701001;
                if (fieldName == "Admission")
                    element = eOutcome11;
                else if (fieldName == "Discharge")
                    element = eOutcome16;
                else if (fieldName == "ETAdmission")
                    element = eOutcome18;
                // When true and a record is attached, it inserts a row unless one already exists
                // for the element. When false, it deletes by element. With no record id, it does
                // nothing.
                if (isEnabled.Value && _patientRecordId.HasValue)
                {
                    // Reads every stored not-applicable row and returns early if one already has
                    // this element. Turning the flag on twice therefore stores a single row.
                    DataTable dt = _followupService.GetNotApplicable(_patientRecordId);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (var row in dt.Rows)
                        {
                            if (((DataRow)row)[ColumnStringDeclarations.ELEMENT].ToSafeString() == element)
                            {
                                return;
                            }
                        }
                    }
                    
                    // PRID is taken from the model's string form of the record id. The shared
                    // PR_NEGATIVE row is reused for each insert.
                    _tables[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.PRID] = _model.PRID;
                    _tables[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.CODE] = code;
                    _tables[TableStringDeclarations.PR_NEGATIVE][ColumnStringDeclarations.ELEMENT] = element;

                    _followupService.InsertNotApplicable(_tables[TableStringDeclarations.PR_NEGATIVE]);
                }
                else if (_patientRecordId.HasValue)
                {
                    _followupService.DeleteNotApplicablebyElement(_patientRecordId, element);
                }
            }
            catch (Exception exception)
            {
                // Logs and rethrows, so the caller still sees the failure.
                LogManager.GetLogger(LogType.UTCDatabase).Error("Error occured while Saving NotApplicable ", exception);
                throw;
            }
        }

       /// <summary>
       /// Saves the single PR_HOSP_UPDATE row, under the same gate and counter rules as
       /// SaveOhioTriage.
       /// </summary>
       private void SaveHospUpdateRecordTableRowThread(object obj)
        {
            using (var stateGate = _model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                stateGate?.Wait();

                if (Interlocked.Increment(ref _threadCount) == 1)
                {
                    // The raise-change flag is set only around the PRID write. The audit columns
                    // below are written after it is cleared.
                    _tables[TableStringDeclarations.PR_HOSP_UPDATE].IsStopRaiseChange = true;
                    _tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.PRID] = _patientRecordId;

                    _tables[TableStringDeclarations.PR_HOSP_UPDATE].IsStopRaiseChange = false;
                    // An empty USER_ID means the row has never been saved. It then gets the
                    // creating user, the creation time and TYPE "S". Otherwise only the modifying
                    // user and time are set. A TYPE of "H" is what SetEnableDisableControls treats
                    // as read-only.
                    if (string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.USER_ID].ToSafeString()))
                    {
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.USER_ID] = OptiMobileContext.Current.CurrentUser.UserId;
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.DT] = DateTime.Now;
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.TYPE] = "S";
                    }
                    else
                    {
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.MODIFIED_USER_ID] = OptiMobileContext.Current.CurrentUser.UserId;
                        _tables[TableStringDeclarations.PR_HOSP_UPDATE][ColumnStringDeclarations.MODIFIED_DT] = DateTime.Now;
                    }
                    // The key column name is passed twice, once before and once after the table
                    // name. SaveILResourceSystem below takes its arguments in the same layout.
                    _followupService.SaveHospUpdateDetails(_tables[TableStringDeclarations.PR_HOSP_UPDATE], ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_ID, TableStringDeclarations.PR_HOSP_UPDATE, ColumnStringDeclarations.SQL_PR_HOSP_UPDATE_ID);
                }

                Interlocked.Decrement(ref _threadCount);
            }
        }

        /// <summary>
        /// Stamps PRID on the IL resource row and saves it, under the same gate and counter rules.
        /// </summary>
        private void SaveILResourceSystemThread(object obj)
        {
            using (var stateGate = _model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                stateGate?.Wait();

                if (Interlocked.Increment(ref _threadCount) == 1)
                {
                    _tables[TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID].IsStopRaiseChange = true;
                    _tables[TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID][ColumnStringDeclarations.PRID] = _patientRecordId;
                    _tables[TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID].IsStopRaiseChange = false;

                    _followupService.SaveILResourceSystem(_tables[TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID], ColumnStringDeclarations.SQL_PR_EXT_IL2_RESOURCES_PRID_ID, TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID, ColumnStringDeclarations.SQL_PR_EXT_IL2_RESOURCES_PRID_ID);
                }

                Interlocked.Decrement(ref _threadCount);
            }
        }

        /// <summary>
        /// Each call binds a combo-box property on one table's dynamic model to a lookup list and
        /// to the column it edits. For example, EMERDISPOVALUE reads and writes EMERDISPO through
        /// the DISPOSITION lookup.
        /// </summary>
        private void AddComboBoxProperty()
        {
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_HOSP_UPDATE, PropertyStringDeclarations.EMERDISPOVALUE, LookupStringDeclarations.DISPOSITION, ColumnStringDeclarations.EMERDISPO);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_HOSP_UPDATE, PropertyStringDeclarations.PRIMARYCAUSEINJURYVALUE, LookupStringDeclarations.PRIMARYCAUSEINJURY, ColumnStringDeclarations.INJURY_CAUSE);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_HOSP_UPDATE, PropertyStringDeclarations.HOSPDISPOVALUE, LookupStringDeclarations.HOSPDISPOSITION, ColumnStringDeclarations.HOSPDISPO);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_HOSP_UPDATE, PropertyStringDeclarations.HOSPOUTCOMEVALUE, LookupStringDeclarations.HOSPOUTCOME, ColumnStringDeclarations.HOSP_OUTCOME);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_HOSP_UPDATE, PropertyStringDeclarations.NEUROOUTCOMEVALUE, LookupStringDeclarations.NEUROOUTCOME, ColumnStringDeclarations.NEURO_OUTCOME);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_EXT_IL2_RESOURCES_PRID, PropertyStringDeclarations.ILRESVALUE, LookupStringDeclarations.ILRESOURCE, ColumnStringDeclarations.ID);
            // The trauma code combo box uses the TRAUMACODE lookup, which
            // CheckRegionStateVisibility fills.
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_HOSP_UPDATE, PropertyStringDeclarations.TRAUMACODEVALUE, LookupStringDeclarations.TRAUMACODE, ColumnStringDeclarations.TRAUMACODE);
        }

        /// <summary>
        /// Triage is the only multi-select bound this way. Its property maps the delimited ID
        /// string to LookupValue entries.
        /// </summary>
        private void AddMultipleSelectionProperty()
        {
            AddPropertyForMultipleSelection(_model.Tables, TableStringDeclarations.PR_EXT_EMSIRS2_TRIAGE_PRID, PropertyStringDeclarations.OHIOTRIAGEVALUE, LookupStringDeclarations.OHIOTRIAGE, ColumnStringDeclarations.ID);
        }

        /// <summary>
        /// The table and lookup names are upper-cased before they are used as keys into
        /// model.Tables, _tables and _lookups. The table must already be in model.Tables; otherwise
        /// property is null and the Getter call fails.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            IPropertyDefinition property = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
            DynamicModel table = property.Getter(tables) as DynamicModel;
            // The getter returns the first lookup entry whose Value matches the column by Compare.
            // If none matches, it returns null. The setter stores the entry's Value, or null when
            // cleared, and raises both the combo property and the column property so both bindings
            // refresh.
            table.Property(propertyName, typeof(LookupValue),
                () => _lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(_tables[tableName][lookupForProperty])).FirstOrDefault(),
                s =>
                {
                    _tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        /// <summary>
        /// Binds an IEnumerable property on the table's dynamic model. The property converts
        /// between the delimited id string in the column and a list of LookupValue entries.
        /// </summary>
        private void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            tables.GetValue<DynamicModel>(tableName).Property(propertyName, typeof(IEnumerable),
                () =>
                {
                    // An empty or null column gives an empty list instead of an array with one
                    // empty entry.
                    var value = _tables[tableName].Value<object>(lookupForProperty).ToSafeString();
                    if (string.IsNullOrEmpty(value))
                        return new List<LookupValue>();

                    // Ids are trimmed and matched against the lookup. An id with no lookup entry
                    // is dropped, so "4D99D" with no entry for 99 yields only entry 4.
                    return value.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Select(v => _lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(v))).Where(l => l != null).ToArray();
                },
               s =>
               {
                   // Joins the selected Values without a trailing delimiter. Selecting 4 and 9
                   // stores "4D9", which the getter and SaveOhioTriage parse the same way as
                   // "4D9D". A null selection stores an empty string.
                   _tables[tableName][lookupForProperty] = s != null ? (s as IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString()).Join(StringDeclarations.StringDelimiter) : string.Empty;
               });
        }

        /// <summary>
        /// Same flow as the cause-of-injury search. The dialog edits lookupToSave, and
        /// originalRecord keeps what was stored.
        /// </summary>
        private void SearchEDProcedure(FollowupViewModel model)
        {
            lookupForSearch = new ObservableCollection<object>(_model.SearchEDProcedureDetails);
            lookupToSave = new ObservableCollection<object>(_model.EDProcedureDetails);

            object[] originalRecord = new object[lookupToSave.Count];
            lookupToSave.CopyTo(originalRecord, 0);

            bool? returnResult = _lazySearchController.Invoke(lookupForSearch, lookupToSave).ShowWindow(_parentWindow, "Emergency Department Procedure - Search");

            if (returnResult != null && returnResult == true)
                SaveEDProcedureDetails(originalRecord, lookupToSave);
        }

        /// <summary>
        /// Marks the ED procedures row as updated. It then deletes each original procedure by
        /// Icd9Id and inserts each selected one by Id with type "E".
        /// </summary>
        private void SaveEDProcedureDetails(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES].RowState = TableRowState.Updated;
            if (originalRecord != null && modifiedRecord != null)
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteEDProc(record.Icd9Id);

                foreach (PMHX record in modifiedRecord)
                {
                    // HasProcError is queried again for every inserted record. Guidance is empty
                    // when it reports an error and "ICD10" otherwise.
                    string guidance = _followupService.HasProcError(Convert.ToDecimal(_model.PRID)) ? string.Empty : "ICD10";
                    _followupService.InsertEDProc(_patientRecordId, record.Id, "E", guidance);
                }
            }
            else
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteEDProc(record.Icd9Id);

                foreach (PMHX record in modifiedRecord)
                {
                    string guidance = _followupService.HasProcError(Convert.ToDecimal(_model.PRID)) ? string.Empty : "ICD10";
                    _followupService.InsertEDProc(_patientRecordId, record.Id, "E", guidance);
                }
            }
            GetEDProceduresDetails();
        }

        /// <summary>
        /// Emergency Department Procedure(s) 
        /// Get 
        /// </summary>
        private void GetEDProceduresDetails()
        {
            // The "E" list fills the ED procedure text and selection. The search list comes from
            // the service property EDProcSearchDetails, which the hospital procedures also use.
            _model.EDProcedureDetails = _followupService.GetEDProcDetails(_patientRecordId, "E");
            _model.EDProcedureText = SetFieldText(_model.EDProcedureDetails);
            _model.SearchEDProcedureDetails = _followupService.EDProcSearchDetails;
        }

        /// <summary>
        /// EmergencyDepartment Diagnosis(s) 
        /// </summary>
        private void SearchEdDiagnosis(FollowupViewModel model)
        {
            // Searches the ED diagnosis codes against the current DiagnosisDetails selection. Only
            // a true dialog result triggers SaveDiagnosisDetails.
            lookupForSearch = new ObservableCollection<object>(_model.SearchDiagnosisCodesDetails);
            lookupToSave = new ObservableCollection<object>(_model.DiagnosisDetails);

            object[] originalRecord = new object[lookupToSave.Count];
            lookupToSave.CopyTo(originalRecord, 0);
            bool? returnResult = _lazySearchController.Invoke(lookupForSearch, lookupToSave).ShowWindow(_parentWindow, "Diagnosis - Search");
            if (returnResult != null && returnResult == true)
                SaveDiagnosisDetails(originalRecord, lookupToSave);
        }

        /// <summary>
        /// Emergency Department Diagnosis(s) Get Method
        /// </summary>
        private void GetDiagnosisDetails()
        {
            // Reads the diagnoses stored with type "E". GetHospitalDiagnosisDetails reads type "H"
            // through the same service method.
            _model.DiagnosisDetails = _followupService.GetEDDiagnosisDetails(_patientRecordId, "E");
            _model.DiagnosisText = SetFieldText(_model.DiagnosisDetails);
            _model.SearchDiagnosisCodesDetails = _followupService.EDDiagnosisSearchDetails;
        }

        /// <summary>
        /// Hospital Diagnosis(s) Get Method
        /// </summary>
        private void GetHospitalDiagnosisDetails()
        {
            _model.HospitalDiagnosisDetails = _followupService.GetEDDiagnosisDetails(_patientRecordId, "H");
            _model.HospDiagnosisText = SetFieldText(_model.HospitalDiagnosisDetails);
            // ED and hospital diagnosis searches are both filled from EDDiagnosisSearchDetails.
            _model.SearchHospitalDiagnosisDetails = _followupService.EDDiagnosisSearchDetails;
        }

        /// <summary>
        /// EmergenceyDepartment Diagnosis(s) Save Method
        /// </summary>
        /// <param name="originalRecord"></param>
        /// <param name="modifiedRecord"></param>
        private void SaveDiagnosisDetails(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            // Deletes by Icd9Id but inserts by ICD10Id with type "E". The PMHX entries returned by
            // the search must carry an ICD10Id.
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS].RowState = TableRowState.Updated;

            if (originalRecord != null && modifiedRecord != null)
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteEdDiagnosis(record.Icd9Id);

                foreach (PMHX record in modifiedRecord)
                    _followupService.InsertEdDiagnosis(_patientRecordId, record.ICD10Id, "E");
            }
            else
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteEdDiagnosis(record.Icd9Id);

                foreach (PMHX record in modifiedRecord)
                    _followupService.InsertEdDiagnosis(_patientRecordId, record.ICD10Id, "E");
            }
            GetDiagnosisDetails();
        }

        /// <summary>
        /// Hospital Diagnosis(s) Search Controller
        /// </summary>
        private void SearchHospDiagnosis(FollowupViewModel model)
        {
            // Reads from the command parameter, not from _model. The view must therefore pass the
            // FollowupViewModel as the command parameter.
            lookupForSearch = new ObservableCollection<object>(model.SearchHospitalDiagnosisDetails);
            lookupToSave = new ObservableCollection<object>(model.HospitalDiagnosisDetails);

            object[] originalRecord = new object[lookupToSave.Count];
            lookupToSave.CopyTo(originalRecord, 0);
            bool? returnResult = _lazySearchController.Invoke(lookupForSearch, lookupToSave).ShowWindow(_parentWindow, "Hospital Diagnosis - Search");
            if (returnResult != null && returnResult == true)
                SaveHospitalDiagnosisDetails(originalRecord, lookupToSave);
        }

        /// <summary>
        /// Hospital Diagnosis(s) Save Method
        /// </summary>
        private void SaveHospitalDiagnosisDetails(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            // Same delete-then-insert replace with type "H", without the null checks the other
            // save methods have.
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_DIAGNOSIS].RowState = TableRowState.Updated;
            foreach (PMHX record in originalRecord)
                _followupService.DeleteEdDiagnosis(record.Icd9Id);

            foreach (PMHX record in modifiedRecord)
                _followupService.InsertEdDiagnosis(_patientRecordId, record.ICD10Id, "H");

            GetHospitalDiagnosisDetails();
        }

        /// <summary>
        /// Hospital Procedure(s) Search Controller
        /// </summary>
        private void SearchHospProcedure(FollowupViewModel model)
        {
            // Same flow as the ED procedure search, over the hospital procedure lists.
            lookupForSearch = new ObservableCollection<object>(_model.SearchHospitalProcedureDetails);
            lookupToSave = new ObservableCollection<object>(_model.HospitalProcedureDetails);

            object[] originalRecord = new object[lookupToSave.Count];
            lookupToSave.CopyTo(originalRecord, 0);

            bool? returnResult = _lazySearchController.Invoke(lookupForSearch, lookupToSave).ShowWindow(_parentWindow, "Hospital Procedure - Search");

            if (returnResult != null && returnResult == true)
                SaveHospitalProcedureDetails(originalRecord, lookupToSave);
        }

        /// <summary>
        /// Hospital Procedure(s) Save Method 
        /// </summary>
        private void SaveHospitalProcedureDetails(object[] originalRecord, ObservableCollection<object> modifiedRecord)
        {
            // Marks PR_HOSP_UPDATE_PROCEDURES as updated, the same row the ED procedure save
            // marks, then replaces the list with type "H".
            _tables[TableStringDeclarations.PR_HOSP_UPDATE_PROCEDURES].RowState = TableRowState.Updated;
            if (originalRecord != null && modifiedRecord != null)
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteEDProc(record.Icd9Id);

                foreach (PMHX record in modifiedRecord)
                {
                    string guidance = _followupService.HasProcError(Convert.ToDecimal(_model.PRID)) ? string.Empty : "ICD10";
                    _followupService.InsertEDProc(_patientRecordId, record.Id, "H", guidance);
                }
            }
            else
            {
                foreach (PMHX record in originalRecord)
                    _followupService.DeleteEDProc(record.Icd9Id);

                foreach (PMHX record in modifiedRecord)
                {
                    string guidance = _followupService.HasProcError(Convert.ToDecimal(_model.PRID)) ? string.Empty : "ICD10";
                    _followupService.InsertEDProc(_patientRecordId, record.Id, "H", guidance);
                }
            }
            GetHospProceduresDetails();
        }

        /// <summary>
        /// Hospital Procedure(s) Get Method
        /// </summary>
        private void GetHospProceduresDetails()
        {
            // Reloads the "H" procedures and rebuilds their display text, so the model matches
            // what was just stored.
            _model.HospitalProcedureDetails = _followupService.GetEDProcDetails(_patientRecordId, "H");
            _model.HospitalProcedureText = SetFieldText(_model.HospitalProcedureDetails);
            _model.SearchHospitalProcedureDetails = _followupService.EDProcSearchDetails;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes this controller's messenger registrations.
                _messenger.Unregister<object>(this);
                base.Dispose(disposing);
            }
        }
    }
}
