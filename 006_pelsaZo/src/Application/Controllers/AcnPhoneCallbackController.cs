/*
 * A dialog controller for one ACN call-back phone row. The constructor loads the phone-type lookup
 * and the row into the base Lookups and Tables, copies them into the view model, and points the
 * model at the chart named by the row's PRID. It also adds a combo-box property over PHONE_TYPE.
 * Edits go straight into the TableRow: Save checks for a number and stores the row through
 * IAcnUsedService, while Cancel may reject the edits. ShowNewWindow titles the model and shows it
 * as a dialog.
 */
using System;
using System.Collections.ObjectModel;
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
    /// Edits one ACN call-back phone (PR_ACN_PHONE) of a chart in a dialog: the phone type from its list and the number; the row is saved on OK.
    /// </summary>
    public class AcnPhoneCallbackController : Controller
    {
        private readonly AcnPhoneCallbackViewModel model;
        private readonly ILookupService lookupService;
        private readonly IAcnUsedService acnUsedService;
        private readonly IMessageBoxService messageBoxService;
        private readonly TableRow acnPhone;

        public AcnPhoneCallbackController(AcnPhoneCallbackViewModel model, ILookupService lookupService, IAcnUsedService acnUsedService,
            IMessageBoxService messageBoxService, TableRow acnPhone)
        {
            this.model = model;
            this.lookupService = lookupService;
            this.acnUsedService = acnUsedService;
            this.messageBoxService = messageBoxService;
            this.acnPhone = acnPhone;
            // Must come after the field assignments, since AttachModel uses lookupService and
            // acnPhone.
            AttachModel();
        }

        private void AttachModel()
        {
            // The phone-type list comes from the shared lookup service under the PHONETYPE key,
            // which is also its key in Lookups.
            Lookups[LookupStringDeclarations.PHONETYPE] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.PHONETYPE));
            Tables[TableStringDeclarations.PR_ACN_PHONE] = acnPhone;

            // Both dictionaries are filled first so the view model gets the phone list and the
            // row; the combo-box property below depends on the table model added here.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));
            model.ChartModel = OptiMobileContext.Current.GetChartModel(acnPhone[ColumnStringDeclarations.PRID]);
            AddPropertyForComboBox("PHONETYPEVALUE", Lookups[LookupStringDeclarations.PHONETYPE], "PHONE_TYPE");
            model.SaveCommand = new RelayCommand<AcnPhoneCallbackViewModel>(o => SaveCommand());
            model.CancelCommand = new RelayCommand<AcnPhoneCallbackViewModel>(o => CancelCommand());
        }

        /// <summary>
        /// A phone without a number is not saved.
        /// </summary>
        private void SaveCommand()
        {
            // Null, DBNull, "" and blanks all read as empty through ToSafeString, so any of them
            // blocks the save with a warning.
            if (string.IsNullOrWhiteSpace(acnPhone["PHONE_NUMBER"].ToSafeString()))
            {
                messageBoxService.ShowOk(StringDeclarations.Information, "Please enter the phone number.", CustomDialogIcon.Warning);
                return;
            }
            acnUsedService.SaveMVIDetails(acnPhone, "SQL_PR_ACN_PHONE_ID", TableStringDeclarations.PR_ACN_PHONE, "SQL_PR_ACN_PHONE_ID");
            // Closes only once SaveMVIDetails has returned; if it throws, the dialog stays open.
            model.Close();
        }

        private void CancelCommand()
        {
            // A row in any state other than Updated closes without a prompt.
            if (acnPhone.RowState == TableRowState.Updated)
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information,
                        StringDeclarations.Yes, StringDeclarations.No) != CustomDialogResult.Yes)
                {
                    // No leaves the dialog open and the row's edits untouched.
                    return;
                }
                acnPhone.RejectChanges();
            }
            model.Close();
        }

        /// <summary>
        /// A LookupValue property that reads and writes the raw lookup value stored in the column.
        /// </summary>
        private void AddPropertyForComboBox(string propertyName, ObservableCollection<object> lookup, string column)
        {
            DynamicModel table = model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ACN_PHONE);
            // The getter returns the first phone type whose Value equals the column under Compare,
            // e.g. a stored "2" matches a Value of 2; null when nothing matches.
            table.Property(propertyName, typeof(LookupValue),
                () => lookup.FirstOrDefault(l => (l as LookupValue).Value.Compare(acnPhone[column])),
                s =>
                {
                    // Clearing the combo writes null. Raising both names refreshes bindings on the
                    // lookup property and on the raw PHONE_TYPE column.
                    acnPhone[column] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(column);
                });
        }

        public bool? ShowNewWindow(IView parentWindow, string title)
        {
            // The title is set before ShowDialog so the window shows it when it opens.
            model.DisplayTitle = title;
            return model.ShowDialog(parentWindow);
        }
    }
}
