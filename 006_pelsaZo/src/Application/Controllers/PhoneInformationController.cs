/*
 * Edits one phone row that the caller passes in, with its type chosen from the PHONENUMBERTYPE
 * lookup. The row object itself is bound, so edits land on the caller's row. Save writes nothing;
 * it only marks the row Updated and sets IsSaved. Cancel rolls the row back, but only after the
 * user confirms.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Edits one patient phone row in a dialog, with the phone type picked from a lookup combo
    /// box.
    /// </summary>
    public class PhoneInformationController : Controller
    {
        PhoneInformationViewModel model;
        IMessageBoxService messageBoxService;
        ILookupService lookupService;
        Dictionary<string, ObservableCollection<object>> Lookups = new Dictionary<string, ObservableCollection<object>>();        
        // Tables
        Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// The caller's row, held by reference and edited in place.
        /// </summary>
        TableRow phoneInformation;
        // The phone type is kept in the NEMSIS3 column, as PatientDetailsController reads it.
        const string PhoneNumberTypeValue = "PHONENUMBERTYPEVALUE";

        public PhoneInformationController(PhoneInformationViewModel model, ILookupService lookupService,
            IMessageBoxService messageBoxService, TableRow phoneInformation)
        {
            this.model = model;
            this.messageBoxService = messageBoxService;
            this.lookupService = lookupService;
            this.phoneInformation = phoneInformation;
            AttachModel();
        }
        internal void AttachModel()
        {
            // Add Lookups
            Lookups[LookupStringDeclarations.PHONENUMBERTYPE] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.PHONENUMBERTYPE));

            // Add Tables
            Tables[TableStringDeclarations.PR_PT_PHONE] = phoneInformation;

            // Add to MVVM Model
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));

            // Must run after the tables are registered, because it finds the table among the
            // model's properties.
            AddComboBoxProperty();

            model.SaveCommand = new RelayCommand<PhoneInformationViewModel>(o => SaveCommand());
            model.CancelCommand = new RelayCommand<PhoneInformationViewModel>(o => CancelCommand());
        }
        private void SaveCommand()
        {
            // Nothing is written here; the row is only flagged as Updated and IsSaved for whoever
            // holds it.
            this.model.Close();
            this.Tables[TableStringDeclarations.PR_PT_PHONE].RowState = TableRowState.Updated;
            this.Tables[TableStringDeclarations.PR_PT_PHONE]["IsSaved"] = true;
        }
        private void CancelCommand()
        {
            // An unchanged row closes without asking.
            if (IsRowModified())
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information,
                        StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    // RejectChanges restores the original values on the caller's row; answering No
                    // keeps the dialog open.
                    this.Tables[TableStringDeclarations.PR_PT_PHONE].RejectChanges();
                    this.model.Close();
                }
            }
            else
            {
                this.model.Close();
            }
        }
        bool IsRowModified()
        {
            Object oOldValue = null;
            Object oNewValue = null;

            // Walks every column and compares its original and current values as strings.
            for (int columnIndex = 0; columnIndex < Tables[TableStringDeclarations.PR_PT_PHONE].PropertyNames.Length; columnIndex++)
            {
                oOldValue = Tables[TableStringDeclarations.PR_PT_PHONE].GetOriginalValue(Tables[TableStringDeclarations.PR_PT_PHONE].PropertyNames[columnIndex]);
                oNewValue = Tables[TableStringDeclarations.PR_PT_PHONE][Tables[TableStringDeclarations.PR_PT_PHONE].PropertyNames[columnIndex]];

                // A column counts as changed only when its current value is not null, it is not
                // PRID, and its text differs. For example, "10" changed to "12" returns true, but
                // a value cleared to null does not.
                if (oNewValue != null
                    && Tables[TableStringDeclarations.PR_PT_PHONE].PropertyNames[columnIndex] != ColumnStringDeclarations.PRID
                    && oOldValue.ToSafeString() != oNewValue.ToSafeString()
                    )
                    return true;
            }
            return false;
        }
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            // Names are upper-cased before use, so the keys in Tables and Lookups must be upper
            // case to match.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            // The table's dynamic model is reached through the property that AddTableProperty
            // registered.
            var table = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
            DynamicModel model = table.Getter(tables) as DynamicModel;

            // The getter returns the lookup entry whose Value matches the column, or null when
            // none does.
            model.Property(propertyName, typeof(LookupValue),
                () => Lookups[lookupType]
                .Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty]))
                .FirstOrDefault(),
                s =>
                {
                    // Clearing the combo stores null in the column.
                    Tables[tableName][lookupForProperty] = (s != null ? (s as LookupValue).Value : null);
                    // Both the combo property and the column raise change events, so views bound
                    // to either one refresh.
                    model.RaisePropertyChangedEvent(propertyName);
                    model.RaisePropertyChangedEvent(lookupForProperty);
                });
        }
        private void AddComboBoxProperty()
        {
            // The chosen phone type is written to the NEMSIS3 column.
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PT_PHONE, PhoneNumberTypeValue, LookupStringDeclarations.PHONENUMBERTYPE, ColumnStringDeclarations.NEMSIS3);
        }
        public bool? ShowNewWindow(IView parentWindow, string chartTitle)
        {
            model.DisplayTitle = chartTitle;
            // Returns true only when the dialog closes with a true result.
            if (model.ShowDialog(parentWindow).Value)
            {
                return true;
            }
            return false;
        }
    }
}
