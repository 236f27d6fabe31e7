/*
 * Binds the ACN page's view model to the chart's vehicle row and to three list views. AttachModel
 * loads the PR_MVI row, stamps its PRID, fills the three vehicle lookups and wires the search,
 * new, open and delete commands. Every popup edit and every confirmed delete ends in LoadLists,
 * which rereads all three lists from the service. Edits to the three vehicle text properties are
 * copied into the PR_MVI row. Each change to that row is saved through the service and passed on
 * to the chart model's highlighting, with a static counter preventing nested saves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The ACN page (3.13) of a chart: the vehicle (PR_MVI) and the lists of call-back phones,
    /// delta-V forces and seat groups, each row edited in its own popup.
    /// </summary>
    public class AcnUsedController : Controller
    {
        #region Fields
        /// <summary>
        /// Static, so every instance of this controller shares it. OnChangedPR_MVI saves only when
        /// its own increment brings the counter to 1, so a change event that arrives while a save
        /// is still running is not saved a second time.
        /// </summary>
        private static int threadCount = 0;
        private readonly IAcnUsedService acnUsedService;
        private readonly ILookupService lookupService;
        private readonly IView parentWindow;
        private readonly IMessageBoxService messageBoxService;
        private readonly Func<ObservableCollection<object>, ObservableCollection<object>, SearchController> lazySearchController;
        /// <summary>
        /// Each popup factory builds a new controller around the row it is given, and EditRow
        /// chooses the factory by table name.
        /// </summary>
        private readonly Func<TableRow, AcnPhoneCallbackController> lazyAcnPhoneCallbackController;
        private readonly Func<TableRow, AcnDeltaForceController> lazyAcnDeltaForceController;
        private readonly Func<TableRow, AcnSeatLocationController> lazyAcnSeatLocationController;
        private readonly IMessenger messenger;
        private AcnUsedViewModel _model;
        /// <summary>
        /// Set by AttachModel and read by LoadLists, EditRow and the save, so none of those may run
        /// before AttachModel.
        /// </summary>
        private decimal patientRecordId;
        #endregion

        public AcnUsedController(IAcnUsedService acnUsedService, ILookupService lookupService, IView parentWindow, IMessageBoxService messageBoxService,
            Func<ObservableCollection<object>, ObservableCollection<object>, SearchController> lazySearchController,
            Func<TableRow, AcnPhoneCallbackController> lazyAcnPhoneCallbackController,
            Func<TableRow, AcnDeltaForceController> lazyAcnDeltaForceController,
            Func<TableRow, AcnSeatLocationController> lazyAcnSeatLocationController, IMessenger messenger)
        {
            this.acnUsedService = acnUsedService;
            this.lookupService = lookupService;
            this.parentWindow = parentWindow;
            this.messageBoxService = messageBoxService;
            this.lazySearchController = lazySearchController;
            this.lazyAcnPhoneCallbackController = lazyAcnPhoneCallbackController;
            this.lazyAcnDeltaForceController = lazyAcnDeltaForceController;
            this.lazyAcnSeatLocationController = lazyAcnSeatLocationController;
            this.messenger = messenger;
        }

        public void AttachModel(AcnUsedViewModel model, decimal patientId, decimal prid)
        {
            using (new Tracer("AcnUsedController-AttachModel"))
            {
                _model = model;
                patientRecordId = prid;
                _model.ChartModel = OptiMobileContext.Current.GetChartModel(prid);

                // PRID is written into the loaded row so it always carries this chart's key, and
                // AcceptChanges then makes that value part of the row's starting state.
                Tables[TableStringDeclarations.PR_MVI] = acnUsedService.GetEditableMVIDetails(prid);
                Tables[TableStringDeclarations.PR_MVI][ColumnStringDeclarations.PRID] = prid;
                Tables[TableStringDeclarations.PR_MVI].AcceptChanges();
                new[] { LookupStringDeclarations.VEHICALMFG, LookupStringDeclarations.VEHICALMAKE, LookupStringDeclarations.VEHICALMODEL }
                    .ForEach(l => Lookups[l] = new ObservableCollection<object>(lookupService.GetLookupFor(l)));
                // These registrations run after Tables and Lookups are filled, so the model
                // receives the PR_MVI row and all three lookups.
                Tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
                Lookups.ForEach(t => _model.Lookups.AddLookupsProperty(t.Key, t.Value));

                _model.VehicalMfgText = Tables[TableStringDeclarations.PR_MVI][AutomatedCollisionController.VehicleMfgColumn].ToSafeString();
                _model.VehicalMakeText = Tables[TableStringDeclarations.PR_MVI][AutomatedCollisionController.VehicleMakeColumn].ToSafeString();
                _model.VehicalModelText = Tables[TableStringDeclarations.PR_MVI][AutomatedCollisionController.VehicleModelColumn].ToSafeString();
                // Each search writes the chosen text into the model. The resulting property change
                // reaches OnChangedModel_Properties, which sets the PR_MVI column, and that in
                // turn triggers the save.
                _model.SearchCommandMfg = new RelayCommand<object>(o => _model.VehicalMfgText = AutomatedCollisionController.SearchVehicle(lazySearchController, parentWindow, Lookups[LookupStringDeclarations.VEHICALMFG], _model.VehicalMfgText, "Vehicle Manufacturer - Search"));
                _model.SearchCommandMake = new RelayCommand<object>(o => _model.VehicalMakeText = AutomatedCollisionController.SearchVehicle(lazySearchController, parentWindow, Lookups[LookupStringDeclarations.VEHICALMAKE], _model.VehicalMakeText, "Vehicle Make - Search"));
                _model.SearchCommandModel = new RelayCommand<object>(o => _model.VehicalModelText = AutomatedCollisionController.SearchVehicle(lazySearchController, parentWindow, Lookups[LookupStringDeclarations.VEHICALMODEL], _model.VehicalModelText, "Vehicle Model - Search"));

                LoadLists();

                // The new SEQ is read from the service when the command runs, not at attach time.
                // For example, a stored maximum of 3 gives the new row SEQ 4.
                _model.NewAcnPhoneCommand = new RelayCommand<object>(o => EditRow(TableStringDeclarations.PR_ACN_PHONE, acnUsedService.GetMaxSeq(prid) + 1, "ACN Phone & Callback - New"));
                // Open and double-click share one command, so both are enabled only when exactly
                // one phone row is selected. The SEQ is taken from the selection at execution
                // time.
                _model.OpenAcnPhoneCommand = new RelayCommand<object>(o => EditRow(TableStringDeclarations.PR_ACN_PHONE, _model.SelectedAcnPhoneDetail.PhoneSeq, "ACN Phone & Callback - Open/Edit"), o => IsOneSelected(_model.SelectedAcnPhoneDetail, _model.SelectedAcnPhoneEnumerable));
                _model.MouseDoubleClickCommand = _model.OpenAcnPhoneCommand;
                // Delete uses the same one-row guard. The lambda captures the prid argument rather
                // than the field.
                _model.DeleteAcnPhoneCommand = new RelayCommand<object>(o => DeleteRow(() => acnUsedService.DeleteTableRowBySqlPhoneId(prid, _model.SelectedAcnPhoneDetail.PhoneSeq)), o => IsOneSelected(_model.SelectedAcnPhoneDetail, _model.SelectedAcnPhoneEnumerable));

                // Delta V forces and seat groups follow the phone pattern, each with its own
                // max-SEQ query and its own delete call.
                _model.NewAcnDeltaCommand = new RelayCommand<object>(o => EditRow(TableStringDeclarations.PR_ACN_DELTAV, acnUsedService.GetMaxDeltaSeq(prid) + 1, "ACN Delta V Force - New"));
                _model.OpenAcnDeltaCommand = new RelayCommand<object>(o => EditRow(TableStringDeclarations.PR_ACN_DELTAV, _model.SelectedDeltaVForceDetail.Seq, "ACN Delta V Force - Open/Edit"), o => IsOneSelected(_model.SelectedDeltaVForceDetail, _model.SelectedAcnDeltaEnumerable));
                _model.MouseDoubleClickDeltaCommand = _model.OpenAcnDeltaCommand;
                _model.DeleteAcnDeltaCommand = new RelayCommand<object>(o => DeleteRow(() => acnUsedService.DeleteTableRowBySqlDeltaId(prid, _model.SelectedDeltaVForceDetail.Seq)), o => IsOneSelected(_model.SelectedDeltaVForceDetail, _model.SelectedAcnDeltaEnumerable));

                _model.NewAcnSeatLocationCommand = new RelayCommand<object>(o => EditRow(TableStringDeclarations.PR_ACN_SEAT_GROUP, acnUsedService.GetMaxSeatGroupSeq(prid) + 1, "ACN Seat Location - New"));
                _model.OpenAcnSeatLocationCommand = new RelayCommand<object>(o => EditRow(TableStringDeclarations.PR_ACN_SEAT_GROUP, _model.SelectedAcnSeatLocationDetail.Seq, "ACN Seat Location - Open/Edit"), o => IsOneSelected(_model.SelectedAcnSeatLocationDetail, _model.SelectedAcnSeatLocationEnumerable));
                _model.MouseDoubleClickAcnSeatLocationCommand = _model.OpenAcnSeatLocationCommand;
                _model.DeleteAcnSeatLocationCommand = new RelayCommand<object>(o => DeleteRow(() => acnUsedService.DeleteTableRowBySqlSeatGroupId(prid, _model.SelectedAcnSeatLocationDetail.Seq)), o => IsOneSelected(_model.SelectedAcnSeatLocationDetail, _model.SelectedAcnSeatLocationEnumerable));

                // The listeners are attached last, so none of the setup above writes to the row or
                // triggers a save.
                AddWeakEventListener(_model, OnChangedModel_Properties);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_MVI], OnChangedPR_MVI);
            }
        }

        private void LoadLists()
        {
            // All three lists are reread together, even when only one of them changed.
            _model.CollectionPhone = acnUsedService.GetAcnPhoneDataView(patientRecordId);
            _model.CollectionDeltaForce = acnUsedService.GetAcnDeltaDataView(patientRecordId);
            _model.CollectionSeatGroup = acnUsedService.GetAcnSeatGroupDataView(patientRecordId);
        }

        private static bool IsOneSelected(object selected, IEnumerable<object> selection)
        {
            // A non-null selection with no multi-selection list counts as one. A multi-selection
            // holding two items gives false, and a null selected item always gives false.
            return selected != null && (selection == null || selection.Count() == 1);
        }

        /// <summary>
        /// Opens the popup of a list row: the stored row with that SEQ, or a new one with it. The
        /// popup saves the row; the lists are read again afterwards.
        /// </summary>
        private void EditRow(string tableName, decimal seq, string title)
        {
            var row = acnUsedService.GetTableRow(tableName, new Dictionary<string, object>
            {
                { ColumnStringDeclarations.PRID, patientRecordId },
                { ColumnStringDeclarations.SEQ, seq }
            });
            row[ColumnStringDeclarations.PRID] = patientRecordId;
            row[ColumnStringDeclarations.SEQ] = seq;
            row.AcceptChanges();

            // Any table other than phone or delta V opens the seat location popup.
            if (tableName == TableStringDeclarations.PR_ACN_PHONE)
            {
                lazyAcnPhoneCallbackController(row).ShowNewWindow(parentWindow, title);
            }
            else if (tableName == TableStringDeclarations.PR_ACN_DELTAV)
            {
                lazyAcnDeltaForceController(row).ShowNewWindow(parentWindow, title);
            }
            else
            {
                lazyAcnSeatLocationController(row).ShowNewWindow(parentWindow, title);
            }
            // The lists are reread once ShowNewWindow returns, whichever popup was opened.
            LoadLists();
        }

        private void DeleteRow(Func<bool> delete)
        {
            // The delete runs only after a Yes. The lists are then reread whatever value the
            // delete call returns.
            if (messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Information,
                    StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
            {
                delete();
                LoadLists();
            }
        }

        /// <summary>
        /// Only the three vehicle text properties are copied into PR_MVI; every other model
        /// property change is ignored.
        /// </summary>
        private void OnChangedModel_Properties(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(_model.VehicalMfgText))
            {
                Tables[TableStringDeclarations.PR_MVI][AutomatedCollisionController.VehicleMfgColumn] = _model.VehicalMfgText;
            }
            else if (args.PropertyName == nameof(_model.VehicalMakeText))
            {
                Tables[TableStringDeclarations.PR_MVI][AutomatedCollisionController.VehicleMakeColumn] = _model.VehicalMakeText;
            }
            else if (args.PropertyName == nameof(_model.VehicalModelText))
            {
                Tables[TableStringDeclarations.PR_MVI][AutomatedCollisionController.VehicleModelColumn] = _model.VehicalModelText;
            }
        }

        private void OnChangedPR_MVI(object sender, PropertyChangedEventArgs args)
        {
            try
            {
                // Trace: the first change takes the counter from 0 to 1 and saves. A change raised
                // during that save takes it from 1 to 2 and is skipped. Each finally block then
                // decrements, so the counter returns to 0.
                if (Interlocked.Increment(ref threadCount) == 1)
                {
                    // PRID is re-stamped with change raising switched off, so this write does not
                    // send another change event into this handler.
                    Tables[TableStringDeclarations.PR_MVI].IsStopRaiseChange = true;
                    Tables[TableStringDeclarations.PR_MVI][ColumnStringDeclarations.PRID] = patientRecordId;
                    Tables[TableStringDeclarations.PR_MVI].IsStopRaiseChange = false;
                    acnUsedService.SaveMVIDetails(Tables[TableStringDeclarations.PR_MVI], AutomatedCollisionController.SqlPrMviId, TableStringDeclarations.PR_MVI, AutomatedCollisionController.SqlPrMviId);
                }
            }
            finally
            {
                // The decrement runs in every case, including skipped and failing saves, so the
                // counter cannot stay above 0 and block later saves.
                Interlocked.Decrement(ref threadCount);
            }

            // Highlighting runs for every change event, including ones whose save was skipped, and
            // is passed an empty list.
            if (_model.ChartModel != null)
            {
                _model.ChartModel.OnChangeHighlightProperty(sender, args, new List<string>());
            }
        }
    }
}
