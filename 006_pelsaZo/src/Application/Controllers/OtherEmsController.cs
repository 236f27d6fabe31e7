/*
 * Edits the other EMS agencies linked to one record in a dialog. Construction loads lookups and
 * the record's row, publishes them on the view model and wires the save, cancel and search
 * commands. A search hands two shared collections to a search controller, then joins the chosen
 * names into the display text and marks the row updated. Save enforces the first-agency-on-scene
 * rule, closes the dialog and writes each agency through the scene service as an update or an
 * insert. Cancel compares the row and the agency names with stored data before asking to discard
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    public class OtherEmsController : pelsaZo.Framework.Controller
    {
        private readonly OtherEmsViewModel _model;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ILookupService _lookupService;
        private readonly ISceneService _sceneService;
        /// <summary>
        /// Row passed in by the caller; the same row is also stored in _tables, so edits made
        /// through either path land on one row.
        /// </summary>
        private readonly TableRow _otherEmsInformation;
        /// <summary>
        /// Keyed by lookup type; AddPropertyForComboBox reads it with an upper-cased key, so keys
        /// must already be upper case.
        /// </summary>
        private readonly Dictionary<string, ObservableCollection<object>> _lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Keyed by table name; AddPropertyForComboBox reads it with an upper-cased key.
        /// </summary>
        private readonly Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();
        private IView _parentWindow;
        /// <summary>
        /// Candidate agencies for the search window, built on the first search and reused while the
        /// row stays Updated; cancel clears it so the next search rebuilds it.
        /// </summary>
        private ObservableCollection<object> _lookupForSearch;
        /// <summary>
        /// Selected agencies, shared by reference with the search controller and later iterated by
        /// the save.
        /// </summary>
        private ObservableCollection<object> _lookupToSave;
        /// <summary>
        /// Set by ShowNewWindow from the caller; when true, SaveCommand refuses to mark this row as
        /// first on scene unless it already was.
        /// </summary>
        private bool _firstAgencyOnScene;
        /// <summary>
        /// True only when the row held the value 1 for first agency on scene at load time.
        /// </summary>
        private bool _agencyFirstOnScene;

        /// <summary>
        /// Builds the search controller from the candidate list and the selection list.
        /// </summary>
        private readonly Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> _lazySearchController;

        public OtherEmsController(OtherEmsViewModel model,
            ILookupService lookupService,
            IMessageBoxService messageBoxService,
            ISceneService sceneService,
            Func<ObservableCollection<object>, ObservableCollection<object>, PMHXMedsAllergySearchController> lazySearchController,
            TableRow otherEmsInformation)
        {
            _model = model;
            _messageBoxService = messageBoxService;
            _lookupService = lookupService;
            _otherEmsInformation = otherEmsInformation;
            _sceneService = sceneService;
            _lazySearchController = lazySearchController;
            // Runs last because AttachModel reads every injected dependency assigned above.
            AttachModel();
        }

        internal void AttachModel()
        {
            _lookups[LookupStringDeclarations.OTHEREMS] = new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.OTHEREMS));
            _lookups[LookupStringDeclarations.TYPEOFSERVICE] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.TYPEOFSERVICE));
            _lookups[LookupStringDeclarations.FIRSTAGENCY] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.FIRSTAGENCY));
            _tables[TableStringDeclarations.PR_OTHER_EMS] = _otherEmsInformation;
            // Only rows in the Updated or Original state load stored agency details here; a new
            // row skips this call.
            if (_tables[TableStringDeclarations.PR_OTHER_EMS].RowState == TableRowState.Updated || _tables[TableStringDeclarations.PR_OTHER_EMS].RowState == TableRowState.Original)
                _model.OtherEmsDetails = _sceneService.GetOtherEmsAgenciesDetails(_otherEmsInformation[ColumnStringDeclarations.PRID].GetDecimal(), _otherEmsInformation[ColumnStringDeclarations.SQL_PR_OTHER_EMS_ID].GetDecimal());

            // A value that is empty or not numeric counts as not first: "1" gives true, while "0"
            // or "" gives false.
            if (int.TryParse(_otherEmsInformation[ColumnStringDeclarations.FIRST_AGENCY_ON_SCENE].ToSafeString(), out int firstagency) && firstagency == 1)
            {
                _agencyFirstOnScene = true;
            }
            else
            {
                _agencyFirstOnScene = false;
            }


            // Tables and lookups must be published on the dynamic model before AddComboBoxProperty
            // runs, because it finds the table property by name.
            _tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
            _lookups.ForEach(t => ((IDynamicModel)_model.Lookups).AddLookupsProperty(t.Key, t.Value));
            AddComboBoxProperty();
            // Reloads the details for the row and fills the display text and the search
            // candidates.
            GetOtherEmsFieldDetails();
            // The command parameter is ignored; each command acts on this controller's own state.
            _model.SaveCommand = new RelayCommand<OtherEmsViewModel>(o => SaveCommand());
            _model.CancelCommand = new RelayCommand<OtherEmsViewModel>(o => CancelCommand());
            _model.SearchOtherEmsCommand = new RelayCommand<OtherEmsViewModel>(o => SearchOtherEms());
        }

        /// <summary>
        /// With a list, each agency is updated or inserted. With a null list, a single insert
        /// carries only the row's agency number, service type and first-on-scene value.
        /// </summary>
        private void SaveOtherEmsDetails(ObservableCollection<object> modifiedRecord)
        {
            _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.PRID] = _otherEmsInformation[ColumnStringDeclarations.PRID].SafeConvert<decimal>();
            _tables[TableStringDeclarations.PR_OTHER_EMS].RowState = TableRowState.Updated;

            if (modifiedRecord != null)
            {
                foreach (OtherEmsDetail agency in modifiedRecord)
                {
                    // Scode decides where Id goes: "u" moves it to UnitId, "e" moves it to Coded,
                    // "s" copies Name to EmsName, and any other code leaves the fields unchanged.
                    if (agency.Scode == "u")
                    {
                        agency.UnitId = agency.Id;
                        agency.Coded = null;
                    }
                    else if (agency.Scode == "e")
                    {
                        agency.Coded = agency.Id;
                        agency.UnitId = null;
                    }
                    else if (agency.Scode == "s")
                    {
                        agency.EmsName = agency.Name;
                    }
                    // An agency without its own SqlId takes the SqlId of a loaded detail that no
                    // agency in the list holds, so a replaced agency updates its record and added
                    // agencies are inserted.
                    if (_model.OtherEmsDetails.Any())
                    {
                        // Reassigning the field does not affect the outer loop, because
                        // modifiedRecord still refers to the collection passed in. Example: loaded
                        // SqlIds are 5 and 7, and the list holds SqlId 5 plus a new agency with 0.
                        // 5 is skipped because the list holds it, and 7 is assigned. A later new
                        // agency then skips 7, now held, and is inserted.
                        _lookupToSave = new ObservableCollection<object>(_model.OtherEmsDetails);
                        foreach (OtherEmsDetail sqlId in _lookupToSave)
                        {

                            var sqlid = sqlId.SqlId;
                            if (sqlid > 0 && agency.SqlId <= 0 && !modifiedRecord.Cast<OtherEmsDetail>().Any(a => a.SqlId == sqlid))
                            {
                                agency.SqlId = sqlid.SafeConvert<int>();
                            }
                        }

                    }
                    // An empty agency number is sent as null.
                    agency.AgencyNumber = !string.IsNullOrEmpty(Convert.ToString(_tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.AGENCY_NUMBER])) ? _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.AGENCY_NUMBER].ToSafeString() : null;
                    // A service type of zero or less is sent as null.
                    agency.TypeofService = _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.TYPE_OF_SERVICE].GetLong() <= 0 ? (long?)null : _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.TYPE_OF_SERVICE].GetLong();

                    // A blank first-on-scene value is sent as null.
                    agency.FirstAgencyOnScene = !string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.FIRST_AGENCY_ON_SCENE].ToSafeString()) ? _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.FIRST_AGENCY_ON_SCENE].GetInt() : (int?)null;

                    // A positive SqlId updates that stored record; zero or less inserts a new one.
                    if (agency.SqlId > 0)
                    {
                        _sceneService.UpdateOtherEmsDetails(_otherEmsInformation[ColumnStringDeclarations.PRID].SafeConvert<decimal?>(), agency.Coded, agency.EmsName, agency.UnitId, agency.AgencyNumber, agency.TypeofService, agency.SqlId, agency.FirstAgencyOnScene);
                    }
                    else
                    {
                        _sceneService.InsertOtherEmsDetails(_otherEmsInformation[ColumnStringDeclarations.PRID].SafeConvert<decimal?>(), agency.Coded, agency.EmsName, agency.UnitId, agency.AgencyNumber, agency.TypeofService, agency.FirstAgencyOnScene);
                    }
                }
            }
            else
            {
                // Coded, EmsName and UnitId are never set here, and unlike the list branch the
                // agency number is passed as ToSafeString returns it, even when empty.
                var entityModel = new OtherEmsDetail();
                _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.PRID] = _otherEmsInformation[ColumnStringDeclarations.PRID].SafeConvert<decimal>();
                entityModel.TypeofService = _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.TYPE_OF_SERVICE].GetLong() <= 0 ? (long?)null : _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.TYPE_OF_SERVICE].GetLong();
                entityModel.AgencyNumber = _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.AGENCY_NUMBER].ToSafeString();
                entityModel.FirstAgencyOnScene = !string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.FIRST_AGENCY_ON_SCENE].ToSafeString()) ? _tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.FIRST_AGENCY_ON_SCENE].GetInt() : (int?)null;

                _sceneService.InsertOtherEmsDetails(_otherEmsInformation[ColumnStringDeclarations.PRID].SafeConvert<decimal?>(), entityModel.Coded, entityModel.EmsName, entityModel.UnitId, entityModel.AgencyNumber, entityModel.TypeofService, entityModel.FirstAgencyOnScene);

            }

        }
        private void SaveCommand()
        {
            // Example: the caller passes true, the row loaded with 0 and the user picks 1, so the
            // message shows and the dialog stays open without saving.
            if (!_agencyFirstOnScene && _firstAgencyOnScene)
            {
                int.TryParse(_tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.FIRST_AGENCY_ON_SCENE].ToSafeString(), out int firstAgency);
                if (firstAgency == 1)
                {
                    _messageBoxService.ShowMessage(MessageDeclarations.FirstAgencyAlreadyOnScene);
                    return;
                }
            }
            // The dialog closes before the data is written.
            _model.Close();
            if (_model.OtherEmsDetails != null && _model.OtherEmsDetails.Any())
            {
                // Without a prior search, the loaded details are saved as they are.
                if ((_lookupToSave == null || !_lookupToSave.Any()))
                {
                    _lookupToSave = new ObservableCollection<object>(_model.OtherEmsDetails);
                }
                // Empty text means all agencies were removed. Each record keeps its SqlId, so it
                // is updated with a null name and a zero id, which the Scode mapping then copies
                // into Coded or UnitId.
                if (string.IsNullOrEmpty(_model.OtherEmsText))
                {
                    foreach (OtherEmsDetail lookup in _lookupToSave)
                    {
                        lookup.Name = null;
                        lookup.Id = decimal.Zero;
                    }
                }
            }

            // If nothing was loaded and no search ran, _lookupToSave is null and the save takes
            // the single-insert branch.
            SaveOtherEmsDetails(_lookupToSave);
        }

        private void CancelCommand()
        {

            // The prompt appears only when a row value or the agency names differ from stored
            // data. Answering No leaves the dialog open with its edits.
            if (IsRowModified() || IsEmsModified())
            {
                if (_messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information, StringDeclarations.Yes,
                    StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    _tables[TableStringDeclarations.PR_OTHER_EMS].RejectChanges();
                    _lookupForSearch = null;
                    // Dropping both collections makes the next search rebuild them from the model.
                    _lookupToSave = null;
                    _model.Close();
                }
            }
            else
            {
                _model.Close();
            }
        }
        private void GetOtherEmsFieldDetails()
        {
            // The row's PRID and the stored SQL id select which agency details are returned.
            _model.OtherEmsDetails = _sceneService.GetOtherEmsAgenciesDetails(_tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.PRID].GetDecimal(), _otherEmsInformation[ColumnStringDeclarations.SQL_PR_OTHER_EMS_ID].GetDecimal());
            _model.OtherEmsText = SetOtherEmsText(_model.OtherEmsDetails);
            _model.SearchOtherEmsDetails = _sceneService.OtherEmsSearchDetails;
        }

        /// <summary>
        /// Joins the names with ";", for example "A" and "B" give "A;B". An empty collection gives
        /// an empty string.
        /// </summary>
        private string SetOtherEmsText(ObservableCollection<OtherEmsDetail> modifiedRecord)
        {
            string emsName = string.Empty;
            foreach (var agency in modifiedRecord)
            {
                var newOtherEms = agency.Name;
                if (string.IsNullOrEmpty(emsName))
                {
                    emsName = newOtherEms;
                }
                else
                {
                    emsName = emsName + ";" + newOtherEms;
                }
            }
            return emsName;
        }

        /// <summary>
        /// Checks whether the agency are modified or not
        /// </summary>
        private bool IsEmsModified()
        {

            // Each stored name is compared with the whole joined text, so the result is unmodified
            // only when every stored name equals that text. With no stored names, any non-blank
            // text counts as modified.
            var otherEmsNameText = _model.OtherEmsText.ToSafeString();

            var resultset = _sceneService.GetEmsNamedetails(_tables[TableStringDeclarations.PR_OTHER_EMS][ColumnStringDeclarations.PRID].GetDecimal(), _otherEmsInformation[ColumnStringDeclarations.SQL_PR_OTHER_EMS_ID].GetDecimal());

            bool isModified = false;
            if (resultset.Any())
            {
                if (resultset.Any(r => r.Name != otherEmsNameText))
                {
                    isModified = true;
                }
            }
            else if (!string.IsNullOrWhiteSpace(otherEmsNameText))
            {
                isModified = true;
            }
            return isModified;
        }

        private bool IsRowModified()
        {
            object databaseColumnValue = null;
            object screenValue = null;
            // Returns true at the first property whose current value differs from its original as
            // text. PRID and properties whose current value is null are skipped.
            for (int i = 0; i < _tables[TableStringDeclarations.PR_OTHER_EMS].PropertyNames.Length; i++)
            {
                databaseColumnValue = _tables[TableStringDeclarations.PR_OTHER_EMS].GetOriginalValue(_tables[TableStringDeclarations.PR_OTHER_EMS].PropertyNames[i]);
                screenValue = _tables[TableStringDeclarations.PR_OTHER_EMS][_tables[TableStringDeclarations.PR_OTHER_EMS].PropertyNames[i]];
                if (screenValue != null && _tables[TableStringDeclarations.PR_OTHER_EMS].PropertyNames[i] != ColumnStringDeclarations.PRID && databaseColumnValue.ToSafeString() != screenValue.ToSafeString()) return true;
            }
            return false;
        }
        /// <summary>
        /// Adds a LookupValue property to the table's dynamic model. Its getter returns the lookup
        /// entry whose Value matches the column, and its setter writes that Value back to the
        /// column, or null when the selection is cleared.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            // FirstOrDefault yields null if the table was not published, and the next line then
            // fails; AttachModel publishes the tables first.
            var tableDef = tables.Properties.FirstOrDefault(p => p.Name == tableName);
            var table = tableDef.Getter(tables) as DynamicModel;
            table.Property(propertyName, typeof(LookupValue),
                          () => _lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(_tables[tableName][lookupForProperty])),
                          s =>
                          {
                              _tables[tableName][lookupForProperty] = (s as LookupValue)?.Value;
                              // Raising the change for both names keeps controls bound to the
                              // combo property and to the raw column in step.
                              table.RaisePropertyChangedEvent(propertyName);
                              table.RaisePropertyChangedEvent(lookupForProperty);
                          });
        }

        private void AddComboBoxProperty()
        {
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_OTHER_EMS, PropertyStringDeclarations.TYPEOFSERVICEVALUE, LookupStringDeclarations.TYPEOFSERVICE, ColumnStringDeclarations.TYPE_OF_SERVICE);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_OTHER_EMS, PropertyStringDeclarations.FIRSTAGENCYONSCENEVALUE, LookupStringDeclarations.FIRSTAGENCY, ColumnStringDeclarations.FIRST_AGENCY_ON_SCENE);
        }
        private void SearchOtherEms()
        {
            // Once a search has marked the row Updated, later searches reuse both collections, so
            // earlier picks stay selected.
            if (_tables[TableStringDeclarations.PR_OTHER_EMS].RowState != TableRowState.Updated || _lookupForSearch == null)
            {
                _lookupForSearch = new ObservableCollection<object>(_model.SearchOtherEmsDetails);
                _lookupToSave = new ObservableCollection<object>(_model.OtherEmsDetails);
                // A single loaded detail with no name is removed so the search starts with an
                // empty selection.
                if (_lookupToSave.Count() == 1)
                {
                    var lookupvalue = _lookupToSave.FirstOrDefault() as OtherEmsDetail;
                    if (lookupvalue?.Name == null)
                        _lookupToSave.Clear();
                }
            }

            // Unless the search window returns true, the method returns here without changing the
            // text or the row state.
            bool? isSaveClicked = _lazySearchController(_lookupForSearch, _lookupToSave).ShowWindow(_parentWindow, "Other Ems - Search", false, false, null, true, false);
            if (!(isSaveClicked ?? false))
            {
                return;
            }
            if (_lookupToSave != null)
            {
                // The text is cleared first. If the selection is empty the loop never runs, so the
                // text stays null and the row state is not changed.
                _model.OtherEmsText = null;
                string emsName = string.Empty;
                foreach (OtherEmsDetail lookUp in _lookupToSave)
                {
                    if (String.IsNullOrEmpty(emsName))
                        emsName = lookUp.Name.ToSafeString();
                    else
                        emsName = emsName + ";" + lookUp.Name.ToSafeString();
                    _model.OtherEmsText = emsName.ToSafeString();
                    // Marking the row Updated makes later searches keep the current collections
                    // and lets the save treat the row as edited.
                    _tables[TableStringDeclarations.PR_OTHER_EMS].RowState = TableRowState.Updated;
                }
            }
        }
        public bool? ShowNewWindow(IView parentWindow, string chartTitle, bool firstAgencyOnScene)
        {
            _model.DisplayTitle = chartTitle;
            // Stored before the dialog opens because SaveCommand reads it while the dialog is
            // shown.
            _firstAgencyOnScene = firstAgencyOnScene;
            bool result = _model.ShowDialog(parentWindow).Value;
            // Any result other than true from the dialog is reported as false.
            if (result != true) return false;
            return true;
        }
    }
}
