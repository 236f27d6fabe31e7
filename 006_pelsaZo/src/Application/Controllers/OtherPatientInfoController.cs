/*
 * Runs the patient's other-information screen, which covers immunization status, employer details,
 * immunization records and physician records. AttachModel loads the patient-row and employer-row
 * tables and the lookup lists into the view model, adds combo-box properties, and creates the
 * relay commands. It also listens for changes on both rows. Each change goes to
 * OnChangedPR_PT_EMPLOYER, which adjusts visibility and enabled flags and reloads the state list
 * when the country changes. It then starts a thread that saves both rows through the service,
 * folding overlapping saves together. The commands open popups built by the injected factories and
 * then reload their lists. AttachModel must run before any command or handler, because they read
 * the fields it sets.
 */
using Dapper;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Transactions;
using pelsaZo.Framework.Services;
using System.ComponentModel;
using pelsaZo.Application.Services;
using System.Threading;

namespace pelsaZo.Application.Controllers
{
    public class OtherPatientInfoController : Controller
    {
        /// <summary>
        /// Lookup lists keyed by name. They are ObservableCollections so that the state list can be
        /// cleared and refilled in place when the country changes. AddPropertyForComboBox
        /// upper-cases the key before indexing, so each key stored here must already be upper case
        /// for its combo to find it.
        /// </summary>
        private readonly Dictionary<string, ObservableCollection<object>> _lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Counts pending save requests across threads, and is read and written only through
        /// Interlocked in SaveTableRowThread. Zero means no save is running.
        /// </summary>
        private int _threadCount=0;
        private readonly ILookupService _lookupService;
        /// <summary>
        /// Factory that builds an immunization popup controller for one record. It is called again
        /// on each open, new or edit.
        /// </summary>
        private readonly Func<OtherPatientInfoImmunization, TableRow, ChartDetails, ImmunizationPopupController>
            _lazyImmunizationPopupController;
        /// <summary>
        /// The most recently created immunization popup controller, kept so that Dispose can
        /// release it.
        /// </summary>
        private ImmunizationPopupController _immunizationPopupController;
        private readonly IOtherPatientInfoService _otherPatientInfoService;
        private decimal _ptId;
        private decimal _prId;
        private List<string> _properties = new List<string>();
        /// <summary>
        /// Set by AttachModel, and read by every handler and command afterwards.
        /// </summary>
        private OtherPatientInfoViewModel _otherPatientInfoViewModel;
        private readonly Func<OtherPatientInfoPhysician, TableRow, ChartDetails, PhysicianPopupController>
            _lazyPhysicianPopupController;
        private PhysicianPopupController _physicianPopupController;
        private readonly IView _parentWindow;
        private readonly ChartDetails _chartDetail;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// The patient main row. AttachModel also stores it in Tables under PT_MAIN, so code that
        /// reads either one sees the same row.
        /// </summary>
        private TableRow _ptMain;

        /// <summary>
        /// Only stores the dependencies. No data is loaded and no commands exist until AttachModel
        /// is called.
        /// </summary>
        public OtherPatientInfoController(IOtherPatientInfoService otherPatientInfoService,
            ILookupService lookupService,
            Func<OtherPatientInfoImmunization, TableRow, ChartDetails, ImmunizationPopupController>
                lazyImmunizationPopupController,
            Func<OtherPatientInfoPhysician, TableRow, ChartDetails, PhysicianPopupController>
                lazyPhysicianPopupController, ChartDetails chartDetail,
            IMessageBoxService messageBoxService, IView parentWindow)
        {
            _otherPatientInfoService = otherPatientInfoService;
            _lookupService = lookupService;
            _lazyImmunizationPopupController = lazyImmunizationPopupController;
            _lazyPhysicianPopupController = lazyPhysicianPopupController;
            _messageBoxService = messageBoxService;
            _chartDetail = chartDetail;
            _parentWindow = parentWindow;
            _properties = new List<string>();
        }

        /// <summary>
        /// The order of the steps matters. Lookups must be filled, and every row must be added to
        /// the view model's Tables, before AddComboBoxProperty runs, because the combo getters read
        /// _lookups and the property is found by table name. The listeners are attached before the
        /// country defaulting at the end.
        /// </summary>
        public void AttachModel(OtherPatientInfoViewModel model, decimal patientId, TableRow ptMain, ChartViewModel chartModel, Dictionary<string, TableRow> tables)
        {
            Tables = tables;
            _ptMain = ptMain;
            _ptId = patientId;
            _otherPatientInfoViewModel = model;
            _otherPatientInfoViewModel.ChartModel = chartModel;
            _lookups[LookupStringDeclarations.IMMUNIZATIONSTATUS] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.IMMUNIZATIONSTATUS));
            Tables[TableStringDeclarations.PT_MAIN] = _ptMain;
            _otherPatientInfoViewModel.PatientDetails = _otherPatientInfoService.GetPatientDetails(_ptId, _chartDetail.PRID);
            _otherPatientInfoViewModel.PhysicianDetails = _otherPatientInfoService.GetPatientPhysicianDetails(_ptId, _chartDetail.PRID);
            _otherPatientInfoViewModel.OpenEditImmunizationCommand = new RelayCommand<OtherPatientInfoViewModel>(OpenEditImmunizationCommand, CanOpenEditImmunizationCommand);
            _otherPatientInfoViewModel.DeleteImmunizationCommand = new RelayCommand<OtherPatientInfoViewModel>(DeleteImmunizationCommand, CanDeletePatientCommand);
            _otherPatientInfoViewModel.NewImmunizationCommand = new RelayCommand<OtherPatientInfoViewModel>(NewImmunizationCommand, CanNewImmunizationCommand);
            _otherPatientInfoViewModel.OpenEditPhysicianCommand = new RelayCommand<OtherPatientInfoViewModel>(OpenEditPhysicianCommand, CanOpenEditPhysicianCommand);
            _otherPatientInfoViewModel.DeletePhysicianCommand = new RelayCommand<OtherPatientInfoViewModel>(DeletePhysicianCommand, CanDeletePhysicianCommand);
            _otherPatientInfoViewModel.NewPhysicianCommand = new RelayCommand<OtherPatientInfoViewModel>(NewPhysicianCommand, CanNewPhysicianCommand);
            _otherPatientInfoViewModel.MouseDoubleClickCommand = new RelayCommand<OtherPatientInfoViewModel>(OpenEditImmunizationCommand);
            _otherPatientInfoViewModel.MouseDoubleClickCommandPhysician = new RelayCommand<OtherPatientInfoViewModel>(OpenEditPhysicianCommand);
            _lookups[LookupStringDeclarations.INDUSTRY] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.INDUSTRY));
            _lookups[LookupStringDeclarations.OCCUPATION] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.OCCUPATION));
            _lookups[LookupStringDeclarations.STATEEMPLOYEE] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.STATEEMPLOYEE));
            _lookups["COUNTRY"] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.Country));
            // The employer row is fetched by PRID. PTID and PRID are then overwritten from the
            // chart details, so whichever row comes back carries the chart's keys when the
            // background save writes it.
            Tables[TableStringDeclarations.PR_PT_EMPLOYER] = _otherPatientInfoService.GetTableRow(
                TableStringDeclarations.PR_PT_EMPLOYER, new Dictionary<string, object> { { "PRID", _chartDetail.PRID } });
            Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.PTID] = _chartDetail.PTID;
            Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.PRID] = _chartDetail.PRID;
            // Exposes each table row and each lookup list as a named property on the view model,
            // which the view binds to.
            Tables.ForEach(t => _otherPatientInfoViewModel.Tables.AddTableProperty(t.Key, t.Value));
            _lookups.ForEach(t => _otherPatientInfoViewModel.Lookups.AddLookupsProperty(t.Key, t.Value));
            AddComboBoxProperty(_otherPatientInfoViewModel);
            // Both rows share one handler, which tells the changes apart by property name and, for
            // COUNTRY, by sender.
            AddWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_PT_EMPLOYER], OnChangedPR_PT_EMPLOYER);
            AddWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PT_MAIN], OnChangedPR_PT_EMPLOYER);
            // The incomplete-reason field is shown only when the immunization status is -2.
            // Convert.ToInt32 turns a null into 0, which hides it.
            _otherPatientInfoViewModel.ISVISIBLEREASON = Convert.ToInt32(_ptMain[ColumnStringDeclarations.IMMUNE_STATUS]) == -2;
            // The employer row has no country and no SQL_PR_PT_EMPLOYER_ID here. It takes the
            // country from the SERVICES row, or 1 when that is empty, and returns before the
            // IsEnabled checks below.
            if (string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.COUNTRY].SafeConvert<string>()) && string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_PT_EMPLOYER]["SQL_PR_PT_EMPLOYER_ID"].ToSafeString()))
            {
                Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.COUNTRY] = string.IsNullOrEmpty(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY].ToSafeString()) ? 1 : Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY];
                return;
            }
            // With a country present, the state and ZIP inputs are enabled only for "1" or "37".
            // For example, "37" enables them and "5" disables them; an empty country also ends
            // with IsEnabled false.
            if (!string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.COUNTRY].SafeConvert<string>()))
            {
                if (Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.COUNTRY].SafeConvert<string>() == "1" || Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.COUNTRY].SafeConvert<string>() == "37")
                {
                    _otherPatientInfoViewModel.IsEnabled = true;
                    return;
                }
                _otherPatientInfoViewModel.IsEnabled = false;
                return;
            }
            _otherPatientInfoViewModel.IsEnabled = false;
        }

        /// <summary>
        /// Binds five combo boxes to their columns: the immunization status on the patient row and
        /// four on the employer row. Each property maps a lookup entry to the column value, as
        /// built by AddPropertyForComboBox.
        /// </summary>
        private void AddComboBoxProperty(OtherPatientInfoViewModel model)
        {
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PT_MAIN, PropertyStringDeclarations.IMMUNIZATIONSTATUSVALUE, LookupStringDeclarations.IMMUNIZATIONSTATUS, ColumnStringDeclarations.IMMUNE_STATUS);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PT_EMPLOYER, PropertyStringDeclarations.INDUSTRYVALUE, LookupStringDeclarations.INDUSTRY, ColumnStringDeclarations.INDUSTRY);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PT_EMPLOYER, PropertyStringDeclarations.OCCUPATIONVALUE, LookupStringDeclarations.OCCUPATION, ColumnStringDeclarations.OCCUPATION);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PT_EMPLOYER, PropertyStringDeclarations.EMPLOYMENTCOUNTRYVALUE, LookupStringDeclarations.Country, ColumnStringDeclarations.COUNTRY);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PT_EMPLOYER, PropertyStringDeclarations.STATEEMPLOYEEVALUE, LookupStringDeclarations.STATEEMPLOYEE, ColumnStringDeclarations.STATE);
        }

        /// <summary>
        /// Handles property changes from both the patient row and the employer row. Whatever
        /// changed, it ends by starting a background save and telling the chart model to highlight
        /// the changed property.
        /// </summary>
        private void OnChangedPR_PT_EMPLOYER(object sender, PropertyChangedEventArgs args)
        {
            // When the status is no longer -2, the reason is hidden and cleared. The clear is
            // bracketed by IsStopRaiseChange on the patient row.
            if (args.PropertyName == ColumnStringDeclarations.IMMUNE_STATUS)
            {
                if (Convert.ToInt32(_ptMain[ColumnStringDeclarations.IMMUNE_STATUS]) == -2)
                {
                    _otherPatientInfoViewModel.ISVISIBLEREASON = true;
                }
                else
                {
                    _otherPatientInfoViewModel.ISVISIBLEREASON = false;
                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = true;
                    _otherPatientInfoViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PT_MAIN).SetValue<string>(ColumnStringDeclarations.IMMUNE_INCOMPLETE_REASON, string.Empty);
                    Tables[TableStringDeclarations.PT_MAIN].IsStopRaiseChange = false;
                }
            }

            // Compares the sender with the employer row, because the patient row raises changes
            // through this same handler.
            if (args.PropertyName == ColumnStringDeclarations.COUNTRY && (sender as TableRow).Equals(Tables[TableStringDeclarations.PR_PT_EMPLOYER]))
            {
                // For "1" or "37", the state list is cleared and refilled in place from
                // GetStateLookup with that same code, and ZIP is emptied. The bound combo keeps
                // the same collection object throughout.
                if (Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.COUNTRY].SafeConvert<string>() == "1" || Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.COUNTRY].SafeConvert<string>() == "37")
                {
                    _otherPatientInfoViewModel.IsEnabled = true;
                    if (Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.COUNTRY].SafeConvert<string>() == "1")
                    {
                        Tables[TableStringDeclarations.PR_PT_EMPLOYER].IsStopRaiseChange = true;
                        _lookups[LookupStringDeclarations.STATEEMPLOYEE].Clear();
                        _lookups[LookupStringDeclarations.STATEEMPLOYEE].AddRange(new ObservableCollection<object>(_otherPatientInfoService.GetStateLookup(1)));
                        _otherPatientInfoViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PT_EMPLOYER).SetValue<string>(ColumnStringDeclarations.ZIP, string.Empty);
                        Tables[TableStringDeclarations.PR_PT_EMPLOYER].IsStopRaiseChange = false;
                    }

                    if (Tables[TableStringDeclarations.PR_PT_EMPLOYER][ColumnStringDeclarations.COUNTRY].SafeConvert<string>() == "37")
                    {
                        Tables[TableStringDeclarations.PR_PT_EMPLOYER].IsStopRaiseChange = true;
                        _lookups[LookupStringDeclarations.STATEEMPLOYEE].Clear();
                        _lookups[LookupStringDeclarations.STATEEMPLOYEE].AddRange(new ObservableCollection<object>(_otherPatientInfoService.GetStateLookup(37)));
                        _otherPatientInfoViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PT_EMPLOYER).SetValue<string>(ColumnStringDeclarations.ZIP, string.Empty);
                        Tables[TableStringDeclarations.PR_PT_EMPLOYER].IsStopRaiseChange = false;
                    }
                }
                else
                {
                    // For any other country, state and ZIP are disabled, and the state selection
                    // and ZIP are cleared. IsStopRaiseChange is raised around these writes.
                    _otherPatientInfoViewModel.IsEnabled = false;

                    Tables[TableStringDeclarations.PR_PT_EMPLOYER].IsStopRaiseChange = true;

                    _otherPatientInfoViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PT_EMPLOYER).SetValue<LookupValue>("STATEEMPLOYEEVALUE", null);
                    _otherPatientInfoViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PT_EMPLOYER).SetValue<string>(ColumnStringDeclarations.ZIP, string.Empty);
                    Tables[TableStringDeclarations.PR_PT_EMPLOYER].IsStopRaiseChange = false;
                }
            }

            // A new thread is started for every change. Overlapping saves are folded together by
            // the counter in SaveTableRowThread. The highlight call runs at once on this thread
            // and does not wait for the save.
            Thread EmsThread = new Thread(SaveTableRowThread);
            EmsThread.Start();
            _otherPatientInfoViewModel.ChartModel.OnChangeHighlightProperty(sender, args, _properties);
        }

        /// <summary>
        /// Adds a LookupValue property to the named table model. Its getter returns the first
        /// lookup entry whose Value matches the column, or null when none matches, for example when
        /// the column is empty. The table name and lookup name are upper-cased first, so both the
        /// property name and the Tables key must be upper case.
        /// </summary>
        protected void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName,
            string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            var property = tables.Properties.FirstOrDefault(p => p.Name == tableName);
            var table = property.Getter(tables) as DynamicModel;
            table.Property(propertyName, typeof(LookupValue), () => _lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])),
                s =>
                {
                    // Writes the entry's Value, or null when the selection is cleared, into the
                    // row. It then raises change events for both the combo property and the raw
                    // column, so bindings to either one refresh.
                    Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        /// <summary>
        /// Saves the patient row's immunization fields and the employer row. It first waits on the
        /// chart's changed-state gate when a chart model is present; with no chart model the gate
        /// is null and there is no wait.
        /// </summary>
        private void SaveTableRowThread(object obj)
        {
            using (var portalGate = _otherPatientInfoViewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                portalGate?.Wait();
                // Only the thread that raises the counter from 0 to 1 saves; any change arriving
                // while a save is in progress just increments the counter, and the saving thread
                // then saves again so that change is also written.
                if (Interlocked.Increment(ref _threadCount) == 1)
                {
                    do
                    {
                        // Resets the counter to 1 at the start of each pass. For example, A takes
                        // the counter from 0 to 1 and saves. B and C arrive mid-save and raise it
                        // to 3, then leave. A decrements it to 2, loops, resets it to 1, saves
                        // once more and decrements to 0. Two changes cost one extra save.
                        Interlocked.Exchange(ref _threadCount, 1);
                        // A DBNull status is sent as -25. The patient row is updated only when the
                        // status is not null.
                        var immune_status = (Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.IMMUNE_STATUS].SafeConvert<object>()) == DBNull.Value ? (object)(-25) : Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.IMMUNE_STATUS].SafeConvert<object>();
                        if (immune_status != null)
                        {
                            _otherPatientInfoService.UpdatePTMain(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID].SafeConvert<decimal>(),
                                immune_status, Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.IMMUNE_INCOMPLETE_REASON].ToSafeString());
                        }

                        // The employer row is saved on every pass, whatever happened to the status
                        // update.
                        _otherPatientInfoService.SavePatientDetails(Tables[TableStringDeclarations.PR_PT_EMPLOYER], ColumnStringDeclarations.SQL_PR_PT_EMPLOYER_ID, TableStringDeclarations.PR_PT_EMPLOYER, ColumnStringDeclarations.SQL_PR_PT_EMPLOYER_ID);
                    }
                    // The saving thread alone decrements; a count left above zero means a change
                    // arrived during the save. The counter belongs to this controller instance.
                    while (Interlocked.Decrement(ref _threadCount) > 0);
                }
            }
        }

        /// <summary>
        /// Ignores its argument and uses the controller's own view model. A popup controller is
        /// created even when nothing is selected, but it is shown only when there is a selection.
        /// The list is reloaded from the service either way.
        /// </summary>
        private void OpenEditImmunizationCommand(OtherPatientInfoViewModel model)
        {
            using (new Tracer(nameof(OtherPatientInfoController) + "-OpenEditImmunizationCommand"))
            {
                model = _otherPatientInfoViewModel;
                if (model != null)
                {
                    _immunizationPopupController = _lazyImmunizationPopupController(model.SelectedImmunization, _ptMain, _chartDetail);
                    if (model.SelectedImmunization != null)
                    {
                        _immunizationPopupController.ShowWindow(_parentWindow);
                    }
                    _otherPatientInfoViewModel.PatientDetails = _otherPatientInfoService.GetPatientDetails(_ptId, _chartDetail.PRID);
                }
            }
        }
        /// <summary>
        /// Enables edit only while an immunization is selected.
        /// </summary>
        private bool CanOpenEditImmunizationCommand(OtherPatientInfoViewModel model)
        {
            if (model != null && model.SelectedImmunization != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds an empty record carrying only the chart's patient id, shows the new-record popup,
        /// and then reloads the list for that id.
        /// </summary>
        private void NewImmunizationCommand(OtherPatientInfoViewModel model)
        {
            var patientInfo = new OtherPatientInfoImmunization();
            patientInfo.Ptid = _chartDetail.PTID;
            _lazyImmunizationPopupController(patientInfo, _ptMain, _chartDetail).ShowNewWindow(_parentWindow);
            _otherPatientInfoViewModel.PatientDetails = _otherPatientInfoService.GetPatientDetails(patientInfo.Ptid, _chartDetail.PRID);
        }
        private bool CanNewImmunizationCommand(OtherPatientInfoViewModel model)
        {
            return true;
        }

        /// <summary>
        /// Asks for confirmation first. Unlike edit, it deletes the selection on the model passed
        /// in, and only after a Yes answer, then reloads the list.
        /// </summary>
        private void DeleteImmunizationCommand(OtherPatientInfoViewModel model)
        {
            if (_messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation
                   , MessageDeclarations.DeleteRecordMessage
                   , CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) ==
               CustomDialogResult.Yes)
            {
                if (model != null)
                {
                    _otherPatientInfoService.DeletePatientDetails(model.SelectedImmunization);
                    _otherPatientInfoViewModel.PatientDetails = _otherPatientInfoService.GetPatientDetails(_ptId, _chartDetail.PRID);
                }
            }
        }
        /// <summary>
        /// Enables delete only while an immunization is selected.
        /// </summary>
        private bool CanDeletePatientCommand(OtherPatientInfoViewModel model)
        {
            if (model != null && model.SelectedImmunization != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works like OpenEditImmunizationCommand: it uses its own view model, shows the popup only
        /// when a physician is selected, and then reloads the physician list.
        /// </summary>
        private void OpenEditPhysicianCommand(OtherPatientInfoViewModel model)
        {
            using (new Tracer(nameof(OtherPatientInfoController) + "-OpenEditPhysicianCommand"))
            {
                model = _otherPatientInfoViewModel;
                if (model != null)
                {
                    _physicianPopupController = _lazyPhysicianPopupController(model.SelectedPhysician, _ptMain, _chartDetail);
                    if (model.SelectedPhysician != null)
                    {
                        _physicianPopupController.ShowWindow(_parentWindow);
                    }

                    _otherPatientInfoViewModel.PhysicianDetails = _otherPatientInfoService.GetPatientPhysicianDetails(_ptId, _chartDetail.PRID);
                }
            }
        }

        /// <summary>
        /// Enables edit only while a physician is selected.
        /// </summary>
        private bool CanOpenEditPhysicianCommand(OtherPatientInfoViewModel model)
        {
            if (model != null && model.SelectedPhysician != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The new physician record carries only the chart's patient id. The list is then reloaded
        /// by _ptId, which AttachModel set.
        /// </summary>
        private void NewPhysicianCommand(OtherPatientInfoViewModel model)
        {
            var patientInfo = new OtherPatientInfoPhysician();
            patientInfo.Ptid = _chartDetail.PTID;
            _lazyPhysicianPopupController(patientInfo, _ptMain, _chartDetail).ShowNewWindow(_parentWindow);
            _otherPatientInfoViewModel.PhysicianDetails = _otherPatientInfoService.GetPatientPhysicianDetails(_ptId, _chartDetail.PRID);
        }

        private bool CanNewPhysicianCommand(OtherPatientInfoViewModel model)
        {
            return true;
        }

        /// <summary>
        /// Asks for confirmation first, deletes the physician selected on the model passed in, and
        /// then reloads the physician list.
        /// </summary>
        private void DeletePhysicianCommand(OtherPatientInfoViewModel model)
        {
            if (_messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation
                   , MessageDeclarations.DeleteRecordMessage
                   , CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) ==
               CustomDialogResult.Yes)
            {
                if (model != null)
                {
                    _otherPatientInfoService.DeletePatientDetailsPhysician(model.SelectedPhysician);
                    _otherPatientInfoViewModel.PhysicianDetails = _otherPatientInfoService.GetPatientPhysicianDetails(_ptId, _chartDetail.PRID);
                }
            }
        }

        /// <summary>
        /// Enables delete only while a physician is selected.
        /// </summary>
        private bool CanDeletePhysicianCommand(OtherPatientInfoViewModel model)
        {
            if (model != null && model.SelectedPhysician != null)
            {
                return true;
            }
            return false;
        }

        #region Framework Methods

        /// <summary>
        /// Disposes the base first, then the last immunization and physician popup controllers that
        /// were created. Nothing is done when disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);

                if (_immunizationPopupController != null)
                {
                    _immunizationPopupController.Dispose();
                }

                if (_physicianPopupController != null)
                {
                    _physicianPopupController.Dispose();
                }
            }
        }

        #endregion
    }
}
