/*
 * A dialog controller for one ACN delta-V row. The constructor loads the unit list and the row
 * into the base Lookups and Tables, copies both into the view model, points the model at the chart
 * whose PRID the row holds, and adds a combo-box property for the unit. The view model edits the
 * TableRow itself, so changes stay in the row until Save stores it through IAcnUsedService or
 * Cancel rejects them. ShowNewWindow sets the title and shows the model as a dialog, returning its
 * result.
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
    /// Edits one ACN delta-V force (PR_ACN_DELTAV) of a chart in a dialog: the force and its unit; the row is saved on OK.
    /// </summary>
    public class AcnDeltaForceController : Controller
    {
        private readonly AcnDeltaForceViewModel model;
        private readonly ILookupService lookupService;
        private readonly IAcnUsedService acnUsedService;
        private readonly IMessageBoxService messageBoxService;
        private readonly TableRow acnDelta;
        /// <summary>
        /// Key under which the unit list is kept in Lookups and published on the view model.
        /// </summary>
        private const string DeltaVUnitLookup = "ACNDELTAVUNIT";

        public AcnDeltaForceController(AcnDeltaForceViewModel model, ILookupService lookupService, IAcnUsedService acnUsedService,
            IMessageBoxService messageBoxService, TableRow acnDelta)
        {
            this.model = model;
            this.lookupService = lookupService;
            this.acnUsedService = acnUsedService;
            this.messageBoxService = messageBoxService;
            this.acnDelta = acnDelta;
            // Called last, once every field is set, because AttachModel reads lookupService and
            // acnDelta.
            AttachModel();
        }

        private void AttachModel()
        {
            // Units with HIDDEN = 1 are left out; IFNULL makes a NULL HIDDEN count as 0, so such
            // units stay in the name-sorted list.
            Lookups[DeltaVUnitLookup] = new ObservableCollection<object>(lookupService.GetLookupFromQuery("SELECT NAME, ID FROM TB_ACN_DELTAV_UNIT WHERE IFNULL(HIDDEN, 0) <> 1 ORDER BY NAME"));
            Tables[TableStringDeclarations.PR_ACN_DELTAV] = acnDelta;

            // Lookups and Tables must be filled before these copies, and AddPropertyForComboBox
            // later fetches the table model registered here.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));
            model.ChartModel = OptiMobileContext.Current.GetChartModel(acnDelta[ColumnStringDeclarations.PRID]);
            AddPropertyForComboBox("UNITVALUE", Lookups[DeltaVUnitLookup], "UNIT");
            model.SaveCommand = new RelayCommand<AcnDeltaForceViewModel>(o => SaveCommand());
            model.CancelCommand = new RelayCommand<AcnDeltaForceViewModel>(o => CancelCommand());
        }

        /// <summary>
        /// A delta-V without a force is not saved.
        /// </summary>
        private void SaveCommand()
        {
            // ToSafeString turns null or DBNull into "", so a missing, empty or whitespace-only
            // force all stop the save.
            if (string.IsNullOrWhiteSpace(acnDelta["FORCE"].ToSafeString()))
            {
                messageBoxService.ShowOk(StringDeclarations.Information, "Please enter the delta V force.", CustomDialogIcon.Warning);
                return;
            }
            acnUsedService.SaveMVIDetails(acnDelta, "SQL_PR_ACN_DELTAV_ID", TableStringDeclarations.PR_ACN_DELTAV, "SQL_PR_ACN_DELTAV_ID");
            // Reached only after SaveMVIDetails returns, so an exception there leaves the dialog
            // open.
            model.Close();
        }

        private void CancelCommand()
        {
            // Only an Updated row asks for confirmation; in any other state the dialog just
            // closes.
            if (acnDelta.RowState == TableRowState.Updated)
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information,
                        StringDeclarations.Yes, StringDeclarations.No) != CustomDialogResult.Yes)
                {
                    // Answering No keeps the dialog open with the edits still in the row.
                    return;
                }
                acnDelta.RejectChanges();
            }
            model.Close();
        }

        /// <summary>
        /// A LookupValue property that reads and writes the raw lookup value stored in the column.
        /// </summary>
        private void AddPropertyForComboBox(string propertyName, ObservableCollection<object> lookup, string column)
        {
            DynamicModel table = model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ACN_DELTAV);
            // The getter picks the first list entry whose Value matches the column under
            // ObjectExtensions.Compare, so a stored 3 finds an entry whose Value is "3" or 3L; no
            // match gives null.
            table.Property(propertyName, typeof(LookupValue),
                () => lookup.FirstOrDefault(l => (l as LookupValue).Value.Compare(acnDelta[column])),
                s =>
                {
                    // A cleared selection writes null. Notices for both the combo-box property and
                    // the raw column let bindings on either refresh.
                    acnDelta[column] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(column);
                });
        }

        public bool? ShowNewWindow(IView parentWindow, string title)
        {
            // Set before ShowDialog so the window opens with this title.
            model.DisplayTitle = title;
            return model.ShowDialog(parentWindow);
        }
    }
}
