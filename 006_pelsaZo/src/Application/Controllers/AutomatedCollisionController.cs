/*
 * Keeps the vehicle manufacturer, make and model texts of one chart in step with its PR_MVI row,
 * and saves that row on each change. AttachModel loads the row and the three vehicle lookups,
 * copies the stored column texts onto the view model and wires one search command per field. Only
 * after that does it subscribe to the view model and to the row. A text change, typed or returned
 * by SearchVehicle, is written to its column by OnChangedModel_Properties. The row's change then
 * reaches OnChangedPR_MVI, which restamps PRID, saves and passes the change on to the chart's
 * highlighting.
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
    /// The automated collision page (3.12) of a chart: the vehicle's manufacturer, make and model,
    /// typed or picked from their lists, kept in the chart's PR_MVI row.
    /// </summary>
    public class AutomatedCollisionController : Controller
    {
        #region Fields
        /// <summary>
        /// Shared by every instance of this controller. OnChangedPR_MVI saves only when its
        /// increment takes the count from 0 to 1, so change events raised while a save is running
        /// skip their own save.
        /// </summary>
        private static int threadCount = 0;
        private readonly IAutomatedCollisionService automatedCollisionService;
        private readonly ILookupService lookupService;
        private readonly IView parentWindow;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Builds the pick dialog from the lookup list and the collection of already picked
        /// entries; SearchVehicle reads that collection back after the dialog closes.
        /// </summary>
        private readonly Func<ObservableCollection<object>, ObservableCollection<object>, SearchController> lazySearchController;
        private readonly IMessenger messenger;
        private AutomatedCollisionViewModel _model;
        /// <summary>
        /// The chart's PRID from AttachModel, written into the row again before each save.
        /// </summary>
        private decimal patientRecordId;
        #endregion

        public AutomatedCollisionController(IAutomatedCollisionService automatedCollisionService, ILookupService lookupService, IView parentWindow,
            IMessageBoxService messageBoxService, Func<ObservableCollection<object>, ObservableCollection<object>, SearchController> lazySearchController,
            IMessenger messenger)
        {
            this.automatedCollisionService = automatedCollisionService;
            this.lookupService = lookupService;
            this.parentWindow = parentWindow;
            this.messageBoxService = messageBoxService;
            this.lazySearchController = lazySearchController;
            this.messenger = messenger;
        }

        /// <summary>
        /// Loads the chart's PR_MVI row (or a new one for the chart) and the vehicle lists; typed
        /// or picked texts are saved as they change.
        /// </summary>
        public void AttachModel(AutomatedCollisionViewModel model, decimal patientId, decimal prid)
        {
            using (new Tracer("AutomatedCollisionController-AttachModel"))
            {
                _model = model;
                patientRecordId = prid;
                _model.ChartModel = OptiMobileContext.Current.GetChartModel(prid);

                // PRID is set on the loaded row and its changes are accepted before any listener
                // is attached, so loading causes no save.
                Tables[TableStringDeclarations.PR_MVI] = automatedCollisionService.GetEditableMVIDetails(prid);
                Tables[TableStringDeclarations.PR_MVI][ColumnStringDeclarations.PRID] = prid;
                Tables[TableStringDeclarations.PR_MVI].AcceptChanges();
                // The three lists are stored under the same lookup keys the search commands later
                // pass to SearchVehicle.
                new[] { LookupStringDeclarations.VEHICALMFG, LookupStringDeclarations.VEHICALMAKE, LookupStringDeclarations.VEHICALMODEL }
                    .ForEach(l => Lookups[l] = new ObservableCollection<object>(lookupService.GetLookupFor(l)));

                Tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
                Lookups.ForEach(t => _model.Lookups.AddLookupsProperty(t.Key, t.Value));

                // These assignments run before the model listener is added, so copying the stored
                // texts does not write them back to the row.
                _model.VehicalMfgText = Tables[TableStringDeclarations.PR_MVI][VehicleMfgColumn].ToSafeString();
                _model.VehicalMakeText = Tables[TableStringDeclarations.PR_MVI][VehicleMakeColumn].ToSafeString();
                _model.VehicalModelText = Tables[TableStringDeclarations.PR_MVI][VehicleModelColumn].ToSafeString();

                // Each command replaces the field's text with the dialog result, which is the
                // unchanged text on cancel, so a picked value is saved through the usual
                // property-change path.
                _model.SearchCommandMfg = new RelayCommand<object>(o => _model.VehicalMfgText = SearchVehicle(LookupStringDeclarations.VEHICALMFG, _model.VehicalMfgText, "Vehicle Manufacturer - Search"));
                _model.SearchCommandMake = new RelayCommand<object>(o => _model.VehicalMakeText = SearchVehicle(LookupStringDeclarations.VEHICALMAKE, _model.VehicalMakeText, "Vehicle Make - Search"));
                _model.SearchCommandModel = new RelayCommand<object>(o => _model.VehicalModelText = SearchVehicle(LookupStringDeclarations.VEHICALMODEL, _model.VehicalModelText, "Vehicle Model - Search"));

                // Subscribing last keeps the setup above from triggering writes and saves.
                AddWeakEventListener(_model, OnChangedModel_Properties);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_MVI], OnChangedPR_MVI);
            }
        }

        internal const string VehicleMfgColumn = "ACN_VEHICLE_MFG";
        internal const string VehicleMakeColumn = "ACN_VEHICLE_MAKE";
        internal const string VehicleModelColumn = "ACN_VEHICLE_MODEL";

        /// <summary>
        /// Opens the pick dialog on a vehicle list with the entries the text names already picked;
        /// on save the picked names joined by commas, else the text as it was.
        /// </summary>
        internal static string SearchVehicle(Func<ObservableCollection<object>, ObservableCollection<object>, SearchController> lazySearchController,
            IView parentWindow, ObservableCollection<object> lookup, string currentText, string title)
        {
            // Splits on commas, drops empty pieces and trims each name; for example "Ford, ,Toyota
            // " gives Ford and Toyota.
            var names = currentText.ToSafeString().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToList();
            // Each name becomes the lookup entry whose Display matches it ignoring case, or a new
            // LookupValue carrying just that name, so typed names not in the list stay picked.
            var picked = new ObservableCollection<object>(names.Select(n =>
                lookup.OfType<LookupValue>().FirstOrDefault(l => string.Equals(l.Display, n, StringComparison.OrdinalIgnoreCase)) ?? new LookupValue { Display = n }));
            // ShowWindow yields a nullable result; anything but true keeps the current text.
            if (lazySearchController(lookup, picked).ShowWindow(parentWindow, title, false, false) != true)
            {
                return currentText;
            }
            // Picked names are joined with bare commas, so Ford and Toyota come back as
            // "Ford,Toyota", which a later split reads the same way.
            return string.Join(",", picked.Select(SearchController.ItemName));
        }

        private string SearchVehicle(string lookupType, string currentText, string title)
        {
            return SearchVehicle(lazySearchController, parentWindow, Lookups[lookupType], currentText, title);
        }

        private void OnChangedModel_Properties(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(_model.VehicalMfgText))
            {
                Tables[TableStringDeclarations.PR_MVI][VehicleMfgColumn] = _model.VehicalMfgText;
            }
            else if (args.PropertyName == nameof(_model.VehicalMakeText))
            {
                Tables[TableStringDeclarations.PR_MVI][VehicleMakeColumn] = _model.VehicalMakeText;
            }
            else if (args.PropertyName == nameof(_model.VehicalModelText))
            {
                Tables[TableStringDeclarations.PR_MVI][VehicleModelColumn] = _model.VehicalModelText;
            }
        }

        /// <summary>
        /// Each change is saved at once; the identity the insert gets stays in the row, so later
        /// saves update it.
        /// </summary>
        private void OnChangedPR_MVI(object sender, PropertyChangedEventArgs args)
        {
            try
            {
                // Interlocked keeps the count exact if events arrive on more than one thread, and
                // the finally block always brings it back down.
                if (Interlocked.Increment(ref threadCount) == 1)
                {
                    // The PRID write is bracketed by IsStopRaiseChange, so restamping it does not
                    // raise another change on the row.
                    Tables[TableStringDeclarations.PR_MVI].IsStopRaiseChange = true;
                    Tables[TableStringDeclarations.PR_MVI][ColumnStringDeclarations.PRID] = patientRecordId;
                    Tables[TableStringDeclarations.PR_MVI].IsStopRaiseChange = false;
                    automatedCollisionService.SaveMVIDetails(Tables[TableStringDeclarations.PR_MVI], SqlPrMviId, TableStringDeclarations.PR_MVI, SqlPrMviId);
                }
            }
            finally
            {
                Interlocked.Decrement(ref threadCount);
            }

            // Runs for every change event, including nested ones that skipped the save.
            if (_model.ChartModel != null)
            {
                _model.ChartModel.OnChangeHighlightProperty(sender, args, new List<string>());
            }
        }

        internal const string SqlPrMviId = "SQL_PR_MVI_ID";
    }
}
