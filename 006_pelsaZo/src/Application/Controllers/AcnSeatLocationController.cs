/*
 * A dialog controller for one ACN seat-group row. The constructor fills the base Lookups with the
 * seat-location list and a built-in Yes/No list and puts the row into Tables. It then copies both
 * into the view model, points it at the chart named by the row's PRID, and adds four combo-box
 * properties: one for the location and one each for the occupied, belt and airbag flags. The view
 * model edits the TableRow directly. Save requires a seat location before storing the row through
 * IAcnUsedService, and Cancel may reject the edits. ShowNewWindow titles the model and shows it as
 * a dialog.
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
    /// Edits one ACN seat group (PR_ACN_SEAT_GROUP) of a chart in a dialog: the seat location and whether it was occupied, the belt used and the airbag deployed; the row is saved on OK.
    /// </summary>
    public class AcnSeatLocationController : Controller
    {
        private readonly AcnSeatLocationViewModel model;
        private readonly ILookupService lookupService;
        private readonly IAcnUsedService acnUsedService;
        private readonly IMessageBoxService messageBoxService;
        private readonly TableRow acnSeat;
        /// <summary>
        /// Key of the seat-location list in Lookups and in the view model's lookups.
        /// </summary>
        private const string SeatLocationLookup = "ACNSEATLOCATION";

        public AcnSeatLocationController(AcnSeatLocationViewModel model, ILookupService lookupService, IAcnUsedService acnUsedService,
            IMessageBoxService messageBoxService, TableRow acnSeat)
        {
            this.model = model;
            this.lookupService = lookupService;
            this.acnUsedService = acnUsedService;
            this.messageBoxService = messageBoxService;
            this.acnSeat = acnSeat;
            // Runs after every field is assigned, because AttachModel reads lookupService and
            // acnSeat.
            AttachModel();
        }

        private void AttachModel()
        {
            // Locations with HIDDEN = 1 are excluded, while a NULL HIDDEN counts as 0 and stays
            // listed; entries are sorted by name.
            Lookups[SeatLocationLookup] = new ObservableCollection<object>(lookupService.GetLookupFromQuery("SELECT NAME, ID FROM TB_ACN_SEAT_LOCATION WHERE IFNULL(HIDDEN, 0) <> 1 ORDER BY NAME"));
            // One Yes/No list serves all three flag columns below.
            Lookups[LookupStringDeclarations.YESNO] = CreateLookupForYesNo();
            Tables[TableStringDeclarations.PR_ACN_SEAT_GROUP] = acnSeat;

            // Lookups and Tables are complete before this copy, and each AddPropertyForComboBox
            // call fetches the seat-group table model registered here.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));
            model.ChartModel = OptiMobileContext.Current.GetChartModel(acnSeat[ColumnStringDeclarations.PRID]);
            AddPropertyForComboBox("SEATLOCATIONVALUE", Lookups[SeatLocationLookup], "SEAT_LOCATION");
            // The three flag properties share the same list but each reads and writes its own
            // column.
            AddPropertyForComboBox("OCCUPIEDVALUE", Lookups[LookupStringDeclarations.YESNO], "OCCUPIED");
            AddPropertyForComboBox("SEATBELTUSEDVALUE", Lookups[LookupStringDeclarations.YESNO], "SEATBELT_USED");
            AddPropertyForComboBox("AIRBAGDEPLOYEDVALUE", Lookups[LookupStringDeclarations.YESNO], "AIRBAG_DEPLOYED");
            model.SaveCommand = new RelayCommand<AcnSeatLocationViewModel>(o => SaveCommand());
            model.CancelCommand = new RelayCommand<AcnSeatLocationViewModel>(o => CancelCommand());
        }

        /// <summary>
        /// A seat group without a seat location is not saved.
        /// </summary>
        private void SaveCommand()
        {
            // ToSafeString maps null and DBNull to "", so no location, an empty one or blanks all
            // stop the save.
            if (string.IsNullOrWhiteSpace(acnSeat["SEAT_LOCATION"].ToSafeString()))
            {
                messageBoxService.ShowOk(StringDeclarations.Information, "Please select the seat location.", CustomDialogIcon.Warning);
                return;
            }
            acnUsedService.SaveMVIDetails(acnSeat, "SQL_PR_ACN_SEAT_GROUP_ID", TableStringDeclarations.PR_ACN_SEAT_GROUP, "SQL_PR_ACN_SEAT_GROUP_ID");
            // Reached only when SaveMVIDetails returns normally; an exception leaves the dialog
            // open.
            model.Close();
        }

        private void CancelCommand()
        {
            // Rows in any other state close at once, with no prompt.
            if (acnSeat.RowState == TableRowState.Updated)
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel, CustomDialogIcon.Information,
                        StringDeclarations.Yes, StringDeclarations.No) != CustomDialogResult.Yes)
                {
                    // Choosing No keeps the dialog open with the row's edits in place.
                    return;
                }
                acnSeat.RejectChanges();
            }
            model.Close();
        }

        /// <summary>
        /// A LookupValue property that reads and writes the raw lookup value stored in the column.
        /// </summary>
        private void AddPropertyForComboBox(string propertyName, ObservableCollection<object> lookup, string column)
        {
            DynamicModel table = model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ACN_SEAT_GROUP);
            // The getter returns the first entry whose Value matches the column under Compare, or
            // null when none does; for a flag column this also matches the blank entry when the
            // column is empty.
            table.Property(propertyName, typeof(LookupValue),
                () => lookup.FirstOrDefault(l => (l as LookupValue).Value.Compare(acnSeat[column])),
                s =>
                {
                    // Picking the blank entry writes its null Value, and clearing the combo writes
                    // null as well. Both change notices let bindings on the property and on the
                    // raw column refresh.
                    acnSeat[column] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(column);
                });
        }

        /// <summary>
        /// The seat flags are stored as Y or N.
        /// </summary>
        private static ObservableCollection<object> CreateLookupForYesNo()
        {
            // Compare treats two missing values as equal, so a NULL flag shows the blank entry. A
            // stored "y" still finds Yes because text is compared ignoring case.
            return new ObservableCollection<object>
            {
                new LookupValue { Display = "", Value = null },
                new LookupValue { Display = "No", Value = "N" },
                new LookupValue { Display = "Yes", Value = "Y" }
            };
        }

        public bool? ShowNewWindow(IView parentWindow, string title)
        {
            // Set before ShowDialog so the window opens with this title.
            model.DisplayTitle = title;
            return model.ShowDialog(parentWindow);
        }
    }
}
