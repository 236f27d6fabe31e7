/*
 * Drives a modal editor for one patient immunization record. The constructor loads the
 * immunization-type lookup and the PT_IMMUNE row, publishes both on the view model and wires up
 * save and cancel. The chosen type is stored in the row's STATUS column and shown to the view as a
 * LookupValue property. A listener on STATUS turns the free-text other-name field on or off and
 * empties it when it is off. Save requires a type and writes the row through the patient info
 * service, while cancel asks before rolling edits back; ShowWindow and ShowNewWindow differ only
 * in their title.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Edits one immunization of the patient (PT_IMMUNE) in a dialog: the immunization from its
    /// list (kept in STATUS), the year and, for "other", its name.
    /// </summary>
    public class ImmunizationPopupController : Controller
    {
        #region Private Varibles
        private const string StatusColumn = "STATUS";
        private const string OtherNameColumn = "OTHER_NAME";
        private const string SqlPtImmuneId = "SQL_PT_IMMUNE_ID";
        private const string ImmunizationTypeValue = "IMMUNIZATIONTYPEVALUE";

        private readonly IOtherPatientInfoService _otherPatientInfoService;
        private readonly ILookupService _lookupService;
        private readonly OtherPatientInfoImmunization _immunizationDetails;
        private readonly ImmunizationViewModel _model;
        private readonly IMessageBoxService _messageboxservice;
        private readonly TableRow _ptMain;
        private readonly ChartDetails _chartDetails;
        #endregion

        #region Constructor
        /// <summary>
        /// All wiring runs inside the constructor, so the view model is ready as soon as the
        /// controller exists.
        /// </summary>
        internal ImmunizationPopupController(ImmunizationViewModel model, IOtherPatientInfoService otherPatientInfoService, ILookupService lookupService,
            OtherPatientInfoImmunization immunizationDetails, IMessageBoxService messageboxservice, TableRow ptMain, ChartDetails chartDetails)
        {
            _model = model;
            _otherPatientInfoService = otherPatientInfoService;
            _lookupService = lookupService;
            _immunizationDetails = immunizationDetails;
            _messageboxservice = messageboxservice;
            _ptMain = ptMain;
            _chartDetails = chartDetails;
            AttachModel();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Without an immunization (nothing selected) nothing is wired up and the window is not
        /// shown by the caller.
        /// </summary>
        private void AttachModel()
        {
            if (_immunizationDetails == null)
            {
                return;
            }

            // The lookup is loaded first because IsOtherImmunization and the combo property both
            // read it.
            Lookups[LookupStringDeclarations.IMMUNIZATIONTYPE] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.IMMUNIZATIONTYPE));
            // The row is fetched by patient id together with its SQL immunization id.
            Tables[TableStringDeclarations.PT_IMMUNE] = _otherPatientInfoService.GetTableRow(TableStringDeclarations.PT_IMMUNE, new Dictionary<string, object>
            {
                { ColumnStringDeclarations.PTID, _immunizationDetails.Ptid },
                { SqlPtImmuneId, _immunizationDetails.SqlPTImmuneId },
            });
            // The patient and chart keys are stamped on the row so that the saved row carries this
            // patient and chart.
            Tables[TableStringDeclarations.PT_IMMUNE][ColumnStringDeclarations.PTID] = _immunizationDetails.Ptid;
            Tables[TableStringDeclarations.PT_IMMUNE][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            // Accepting here keeps the stamped keys from counting as edits, so Cancel on an
            // untouched dialog closes without asking.
            Tables[TableStringDeclarations.PT_IMMUNE].AcceptChanges();

            Tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => _model.Lookups.AddLookupsProperty(t.Key, t.Value));
            // This must run after the tables are published, because it reads the PT_IMMUNE dynamic
            // model back from the view model.
            AddPropertyForComboBox();
            // Sets the other-name field's state for the loaded row before any change arrives.
            _model.IsOtherImmunizationEnable = IsOtherImmunization();

            _model.SaveCommand = new RelayCommand<ImmunizationViewModel>(o => SaveCommand());
            _model.CancelCommand = new RelayCommand<ImmunizationViewModel>(o => CancelCommand());
            // The listener is limited to STATUS, so edits to other columns do not re-evaluate the
            // other-name field.
            AddWeakEventListener(Tables[TableStringDeclarations.PT_IMMUNE], OnImmunizationTypeChanged, StatusColumn);
        }

        /// <summary>
        /// True when the chosen immunization is the "other" entry, whose name is typed.
        /// </summary>
        private bool IsOtherImmunization()
        {
            // Both sides are compared through ToSafeString, so a lookup value and the stored
            // STATUS match on their text form.
            var type = Lookups[LookupStringDeclarations.IMMUNIZATIONTYPE].Cast<LookupValue>()
                .FirstOrDefault(l => l.Value.ToSafeString() == Tables[TableStringDeclarations.PT_IMMUNE][StatusColumn].ToSafeString());
            // If no entry matches, for example when STATUS is empty, the result is false;
            // otherwise the display text is lower-cased before the comparison.
            return type != null && type.Display.ToSafeString().ToLower() == StringDeclarations.OtherSpeciality;
        }

        private void OnImmunizationTypeChanged(object source, PropertyChangedEventArgs args)
        {
            _model.IsOtherImmunizationEnable = IsOtherImmunization();
            if (!_model.IsOtherImmunizationEnable)
            {
                // When the type is no longer the other entry, OTHER_NAME is set to an empty string
                // through the dynamic model the view binds to.
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PT_IMMUNE).SetValue<string>(OtherNameColumn, string.Empty);
            }
        }

        private void AddPropertyForComboBox()
        {
            var table = _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PT_IMMUNE);
            // The getter returns the lookup entry whose Value equals STATUS, or null if none does;
            // the setter stores the chosen entry's Value in STATUS, or null when the selection is
            // cleared.
            table.Property(ImmunizationTypeValue, typeof(LookupValue),
                () => Lookups[LookupStringDeclarations.IMMUNIZATIONTYPE].FirstOrDefault(l => (l as LookupValue).Value.Compare(Tables[TableStringDeclarations.PT_IMMUNE][StatusColumn])),
                s =>
                {
                    Tables[TableStringDeclarations.PT_IMMUNE][StatusColumn] = s != null ? (s as LookupValue).Value : null;
                    // Both names are raised so that the combo box and anything bound to STATUS
                    // refresh.
                    table.RaisePropertyChangedEvent(ImmunizationTypeValue);
                    table.RaisePropertyChangedEvent(StatusColumn);
                });
        }

        /// <summary>
        /// An immunization without its type is not saved.
        /// </summary>
        private void SaveCommand()
        {
            // A null, empty or whitespace STATUS stops the save and leaves the dialog open.
            if (string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PT_IMMUNE][StatusColumn].ToSafeString()))
            {
                _messageboxservice.ShowOk(StringDeclarations.Information, "Please select the immunization.", CustomDialogIcon.Warning);
                return;
            }
            // SQL_PT_IMMUNE_ID is passed as both key arguments.
            _otherPatientInfoService.SavePatientDetails(Tables[TableStringDeclarations.PT_IMMUNE], SqlPtImmuneId, TableStringDeclarations.PT_IMMUNE, SqlPtImmuneId);
            _model.Close();
        }

        private void CancelCommand()
        {
            // Only an edited row asks for confirmation; otherwise the dialog closes directly.
            if (Tables[TableStringDeclarations.PT_IMMUNE].RowState == TableRowState.Updated)
            {
                if (_messageboxservice.ShowYesNo(StringDeclarations.WindowClose, MessageDeclarations.WindowCancel, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) != CustomDialogResult.Yes)
                {
                    // Any answer other than Yes keeps the dialog open and its edits in place.
                    return;
                }
                // Rolls the row back to its last accepted values before closing.
                Tables[TableStringDeclarations.PT_IMMUNE].RejectChanges();
            }
            _model.Close();
        }
        #endregion

        public bool? ShowWindow(IView parentWindow)
        {
            _model.DisplayTitle = "Immunization - Open/Edit";
            // Comparing with true turns the dialog result into true or false; both false and null
            // give false.
            return _model.ShowDialog(parentWindow) == true;
        }

        public bool? ShowNewWindow(IView parentWindow)
        {
            _model.DisplayTitle = "Immunization - New";
            return _model.ShowDialog(parentWindow) == true;
        }
    }
}
