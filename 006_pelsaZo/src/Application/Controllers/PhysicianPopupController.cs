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
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    public class PhysicianPopupController : Controller
    {
        #region Private Varibles
        /// <summary>
        /// The _other patient info service
        /// </summary>
        private IOtherPatientInfoService _otherPatientInfoService;

        /// <summary>
        /// The _lookup service
        /// </summary>
        private ILookupService _lookupService;

        /// <summary>
        /// The _physician details
        /// </summary>
        private OtherPatientInfoPhysician _physicianDetails;

        /// <summary>
        /// The _model
        /// </summary>
        private PhysicianViewModel _model;

        /// <summary>
        /// The _messageboxservice
        /// </summary>
        private IMessageBoxService _messageboxservice;

        /// <summary>
        /// The _pr PTMAIN
        /// </summary>
        private TableRow _prPTMAIN;

        /// <summary>
        /// The _chart details
        /// </summary>
        private ChartDetails _chartDetails;

        /// <summary>
        /// The _lookups
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> _lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// The _tables
        /// </summary>
        private Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PhysicianPopupController"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="otherPatientInfoService">The other patient info service.</param>
        /// <param name="lookupService">The lookup service.</param>
        /// <param name="physiciandetails">The physiciandetails.</param>
        /// <param name="messageboxservice">The messageboxservice.</param>
        /// <param name="prPTMAIN">The pr PTMAIN.</param>
        /// <param name="chartDetails">The chart details.</param>
        internal PhysicianPopupController(PhysicianViewModel model, IOtherPatientInfoService otherPatientInfoService, ILookupService lookupService, OtherPatientInfoPhysician physiciandetails, IMessageBoxService messageboxservice, TableRow prPTMAIN, ChartDetails chartDetails)
        {
            _model = model;
            _otherPatientInfoService = otherPatientInfoService;
            _lookupService = lookupService;
            _physicianDetails = physiciandetails;
            _messageboxservice = messageboxservice;
            _prPTMAIN = prPTMAIN;
            _chartDetails = chartDetails;
            AttachModel(model);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Attaches the model.
        /// </summary>
        /// <param name="model">The model.</param>
        private void AttachModel(PhysicianViewModel model)
        {

            _model = model;

            // With no physician record nothing is wired up. Tables, lookups, commands and
            // listeners all stay unset, so Save and Cancel have no command to run.
            if (_physicianDetails != null)
            {

                // The field is enabled on open only when the stored OtherName, lowercased, equals
                // OtherSpeciality. A null OtherName leaves it at the model's existing value.
                if (_physicianDetails.OtherName != null && _physicianDetails.OtherName.ToLower() == StringDeclarations.OtherSpeciality)
                {
                    _model.IsOtherPhysicianEnable = true;
                }

                _lookups[LookupStringDeclarations.PHYSICIANTYPE] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.PHYSICIANTYPE));

                _tables[TableStringDeclarations.PT_MEDDETAILS] = _otherPatientInfoService.GetTableRow(TableStringDeclarations.PT_MEDDETAILS, new Dictionary<string, object>
                {
                    {ColumnStringDeclarations.PTID, _physicianDetails.Ptid},
                    {ColumnStringDeclarations.SQL_PT_MEDDETAILS_ID, _physicianDetails.SqlPTMedDetailsId},
                });
                // These are written after the fetch so the row always carries this patient and the
                // current chart's PRID, whatever the fetched row held. These writes come before
                // AddWeakEventListener, so they do not mark the row Updated.
                _tables[TableStringDeclarations.PT_MEDDETAILS][ColumnStringDeclarations.PTID] = _physicianDetails.Ptid;
                _tables[TableStringDeclarations.PT_MEDDETAILS][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                
                // Tables and lookups must be registered on the model before AddComboBoxProperty.
                // That method looks the table up by name in model.Tables and uses the getter it
                // finds.
                _tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
                _lookups.ForEach(t => _model.Lookups.AddLookupsProperty(t.Key, t.Value));
                AddComboBoxProperty(_model);

                _model.SaveCommand = new RelayCommand<ImmunizationViewModel>(o => SaveCommand());
                _model.CancelCommand = new RelayCommand<ImmunizationViewModel>(o => CancelCommand());
                // This call comes last, after the setup writes above. Attached any earlier, those
                // writes would fire OnValueChanged and flag an untouched record as modified.
                AddWeakEventListener();
            }
        }

        /// <summary>
        /// Adds the combo box property.
        /// </summary>
        /// <param name="model">The model.</param>
        private void AddComboBoxProperty(PhysicianViewModel model)
        {
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PT_MEDDETAILS, PropertyStringDeclarations.PHYSICIANTYPEVALUE, LookupStringDeclarations.PHYSICIANTYPE, ColumnStringDeclarations.TYPE);
        }

        /// <summary>
        /// Adds the weak event listener.
        /// </summary>
        private void AddWeakEventListener()
        {
            AddWeakEventListener(_tables[TableStringDeclarations.PT_MEDDETAILS], OnValueChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PT_MEDDETAILS], OnPhysicianTypeChanged, ColumnStringDeclarations.TYPE);
        }

        /// <summary>
        /// Called when [physician type changed].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPhysicianTypeChanged(object source, PropertyChangedEventArgs args)
        {
            // If the current TYPE matches no entry in the loaded physician-type list, or the
            // matching entry's Display is null, the field is treated as not "other".
            _model.IsOtherPhysicianEnable = _lookups[LookupStringDeclarations.PHYSICIANTYPE].Cast<LookupValue>().FirstOrDefault(l => l.Value.ToSafeString() == _tables[TableStringDeclarations.PT_MEDDETAILS][ColumnStringDeclarations.TYPE].ToSafeString())?.Display?.ToLower() == StringDeclarations.OtherSpeciality;
            // Whenever the type moves away from "other", the free-text name is wiped. That way a
            // name typed for an earlier "other" choice is not saved with a regular type.
            if (!_model.IsOtherPhysicianEnable)
            {
                _model.Tables.GetValue<Framework.Dynamic.Models.DynamicModel>(TableStringDeclarations.PT_MEDDETAILS).SetValue<string>("OTHER_NAME", string.Empty);
            }
        }

        /// <summary>
        /// Called when [value changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnValueChanged(object sender, PropertyChangedEventArgs args)
        {
            // Any property change marks the row Updated. CancelCommand relies on this flag alone
            // to decide whether to ask before discarding.
            _tables[TableStringDeclarations.PT_MEDDETAILS].RowState = TableRowState.Updated;
        }

        /// <summary>
        /// Adds the property for combo box.
        /// </summary>
        /// <param name="tables">The tables.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="lookupType">Type of the lookup.</param>
        /// <param name="lookupForProperty">The lookup for property.</param>
        private void AddPropertyForComboBox(Framework.Dynamic.Models.DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            // Both names are uppercased before use. The table property lookup, the _lookups key
            // and the _tables key therefore only match keys held in upper case.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            // If no table property has this name, table is null and the next line throws.
            // tableName must match a property registered through AddTableProperty.
            var table = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
            var tableObject = table.Getter.Invoke(tables) as Framework.Dynamic.Models.DynamicModel;
            // This is a computed LookupValue property for the combo box, backed by the raw column
            // value. The getter finds the lookup entry whose Value matches the column, or null
            // when none does. The setter stores the entry's Value, or null when cleared.
            tableObject.Property(propertyName, typeof(LookupValue),
                                () => _lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(_tables[tableName][lookupForProperty])).FirstOrDefault(),
                                s =>
                                {
                                    _tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                                    // Change events are raised for both the computed property and
                                    // the raw column. Bindings on either one then refresh, and
                                    // listeners watching the column name, such as
                                    // OnPhysicianTypeChanged, get notified.
                                    tableObject.RaisePropertyChangedEvent(propertyName);
                                    tableObject.RaisePropertyChangedEvent(lookupForProperty);
                                });
        }


        /// <summary>
        /// Shows the window.
        /// </summary>
        /// <param name="parentWindow">The parentwindow.</param>
        /// <returns>pop-up window.</returns>
        public bool? ShowWindow(IView parentWindow)
        {
            _model.DisplayTitle = StringDeclarations.PhysicianOpenEdit;
            // ShowDialog's nullable result is unwrapped with .Value, so a null result would throw.
            // Every non-true result maps to false, so this method never actually returns null.
            if (_model.ShowDialog(parentWindow).Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the new window.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        /// <returns>new added pop-up window.</returns>
        public bool? ShowNewWindow(IView parentWindow)
        {
            _model.DisplayTitle = StringDeclarations.PhysicianNew;
            if (_model.ShowDialog(parentWindow).Value)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the command.
        /// </summary>
        private void SaveCommand()
        {
            // The PT_MEDDETAILS row is saved under SQL_PT_MEDDETAILS_ID, and the dialog is closed
            // only after that call returns.
            _otherPatientInfoService.SavePatientDetails(_tables[TableStringDeclarations.PT_MEDDETAILS], ColumnStringDeclarations.SQL_PT_MEDDETAILS_ID, TableStringDeclarations.PT_MEDDETAILS, ColumnStringDeclarations.SQL_PT_MEDDETAILS_ID);

            _model.Close();
        }

        /// <summary>
        /// Cancels the command.
        /// </summary>
        private void CancelCommand()
        {
            // The prompt appears only when edits have flagged the row Updated. Otherwise the
            // dialog simply closes.
            if (_tables[TableStringDeclarations.PT_MEDDETAILS].RowState == TableRowState.Updated)
            {
                // Answering No leaves the dialog open with its edits intact.
                if (_messageboxservice.ShowYesNo(StringDeclarations.WindowClose, MessageDeclarations.WindowCancel, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    // Changes are rolled back before closing, so the discarded edits do not stay
                    // in the row object after the dialog is gone.
                    _tables[TableStringDeclarations.PT_MEDDETAILS].RejectChanges();
                    _model.Close();
                }
            }
            else
            {
                _model.Close();
            }
        }

        #endregion
    }
}
