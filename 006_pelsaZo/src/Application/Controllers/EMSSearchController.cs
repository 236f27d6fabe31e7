/*
 * Runs a modal dialog that lets the user search for and pick one EMS entry, reusing
 * HospitalSearchViewModel with its own title and list header. The constructor binds the model's
 * search, select and clear commands, builds the state, county and result lookups, and subscribes
 * to the model's property changes. ShowDialog stores the EMS DataTable, fills the result list from
 * it, shows the dialog and returns the chosen ID through its out parameter. While the dialog is
 * open, OnPropertyChanged rebuilds the county list when the state changes and refilters the result
 * list from the stored table whenever the state, county or search text changes. It does this by
 * clearing and refilling the same collections held in the Lookups dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;

using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Class EMSSearchController.
    /// Implements the <see cref="pelsaZo.Framework.Controller" />
    /// </summary>
    /// <seealso cref="pelsaZo.Framework.Controller" />
    public class EMSSearchController : Controller
    {
        /// <summary>
        /// All EMS
        /// </summary>
        private DataTable allEMS;

        /// <summary>
        /// The model
        /// </summary>
        private HospitalSearchViewModel model;

        /// <summary>
        /// The lookup service
        /// </summary>
        private ILookupService lookupService;

        /// <summary>
        /// The message box service
        /// </summary>
        private IMessageBoxServiceView messageBoxService;
        /// <summary>
        /// The lookups
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> Lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Initializes a new instance of the <see cref="EMSSearchController" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="lookupService">The lookup service.</param>
        public EMSSearchController(HospitalSearchViewModel model, ILookupService lookupService, IMessageBoxServiceView messageBoxService)
        {
            this.model = model;
            this.model.DisplayTitle = "EMS - Search";
            this.model.ListBoxHeader = "EMS List";
            this.lookupService = lookupService;
            this.messageBoxService = messageBoxService;
            model.SearchCommand = new RelayCommand<HospitalSearchViewModel>(SearchEMSCommand);
            // Select is enabled only while an entry is selected, because CanSelectEMSCommand
            // applies the same test that SelectEMSCommand checks before accepting.
            model.SelectCloseCommand = new RelayCommand<HospitalSearchViewModel>(SelectEMSCommand, CanSelectEMSCommand);
            model.ClearCommand = new RelayCommand<HospitalSearchViewModel>(SearchClearCommand);
            // The lookups must exist before the listener is attached, because OnPropertyChanged
            // reads the dictionary by key and its indexer throws KeyNotFoundException for a
            // missing key.
            CreateLookups();
            // From here on, every property change on the model reaches OnPropertyChanged.
            AddWeakEventListener(this.model, OnPropertyChanged);
        }
        /// <summary>
        /// Searches the EMS command.
        /// </summary>
        /// <param name="model">The model.</param>
        private void SearchEMSCommand(HospitalSearchViewModel model)
        {
            OnPropertyChanged(null, new PropertyChangedEventArgs(""));
        }
        /// <summary>
        /// Selects the EMS command.
        /// </summary>
        /// <param name="model">The model.</param>
        private void SelectEMSCommand(HospitalSearchViewModel model)
        {
            // The dialog is accepted only when an entry is picked, and ShowDialog reads that
            // entry's ID after the dialog returns true. Otherwise an information box shows the
            // EMSSelectMessage text.
            if (model != null && model.SelectedHospital != null)
                model.View.DialogResult = true;
            else
                messageBoxService.ShowMessage(StringDeclarations.Information, CustomDialogButton.Ok, StringDeclarations.Ok, string.Empty, MessageDeclarations.EMSSelectMessage);
        }
        /// <summary>
        /// Determines whether this instance [can select EMS command] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns><c>true</c> if this instance [can select EMS command] the specified model; otherwise, <c>false</c>.</returns>
        private bool CanSelectEMSCommand(HospitalSearchViewModel model)
        {
            return model != null && model.SelectedHospital != null;
        }
        /// <summary>
        /// Searches the clear command.
        /// </summary>
        /// <param name="model">The model.</param>
        private void SearchClearCommand(HospitalSearchViewModel model)
        {
            // With all three filter values null, every filter in OnPropertyChanged passes every
            // row. That handler reacts to each of these three property names.
            if (model != null)
            {
                model.SelectedState = null;
                model.SelectedCounty = null;
                model.HospitalSearchedText = null;
            }
        }

        /// <summary>
        /// Creates the lookups.
        /// </summary>
        private void CreateLookups()
        {
            using (var t = new Tracer("HospitalSearchController-CreateLookups"))
            {                
                // The result list starts empty, and ShowDialog fills it once the EMS table is
                // known.
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING] = new ObservableCollection<object>();
                Lookups[LookupStringDeclarations.HOSPITALSTATE] = new ObservableCollection<object>(lookupService.GetFilteredLookupFor(LookupStringDeclarations.State));
                // The county list starts without a state filter. OnPropertyChanged replaces its
                // contents with the counties of a state once one is chosen.
                Lookups[LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE] = new ObservableCollection<object>(lookupService.GetFilteredLookupFor(LookupStringDeclarations.COUNTYWITHSTATE));
                // Each collection is registered on the model under its lookup key. Later code
                // clears and refills these same dictionary entries rather than assigning new
                // collections.
                Lookups.ForEach(l =>
                {
                    model.Lookups.AddLookupsProperty(l.Key, l.Value);
                });
            }

        }
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        /// <param name="emsId">The EMS identifier.</param>
        /// <returns>System.Nullable&lt;System.Boolean&gt;.</returns>
        public bool? ShowDialog(IView parentWindow, out decimal emsId, DataTable allEMS)
        {
            using (var t = new Tracer("HospitalSearchController-ShowDialog"))
            {
                // emsId stays 0 unless a selection is confirmed.
                emsId = new decimal();
                // OnPropertyChanged refilters from this stored table, so it depends on this
                // assignment having run.
                this.allEMS = allEMS;
                // Clearing first keeps rows from an earlier call from piling up. The blank entry
                // (empty display, null value) is always placed first.
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Clear();
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Add(new LookupValue { Display = string.Empty, Value = null });

                // A null filter with sort "NAME" returns all rows in ascending name order. Rows
                // whose name is empty are skipped, and each added entry carries the row's ID
                // column as its value.
                this.allEMS.Select(null, "NAME").Cast<DataRow>().ForEach(r =>
                {
                    if (!string.IsNullOrEmpty(r[ColumnStringDeclarations.NAME].ToSafeString()))
                        Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Add(new LookupValue { Display = r[ColumnStringDeclarations.NAME].ToSafeString(), Value = r[ColumnStringDeclarations.ID] });
                });

                var dialogResult = model.ShowDialog(parentWindow);
                // Only a true result reads the selection, and SelectEMSCommand sets true only when
                // SelectedHospital is non-null.
                if (dialogResult.Value)
                {
                    emsId = model.SelectedHospital.Value.GetDecimal();
                    return true;
                }
                // Any other outcome returns false and leaves emsId at 0.
                return false;
            }
        }
        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A state change rebuilds the county list: a blank entry first, then the counties the
            // service returns for that state. A null state passes an empty string as the filter.
            if (e.PropertyName == nameof(model.SelectedState))
            {
                Lookups[LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE].Clear();
                Lookups[LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE].Add(new LookupValue { Display = string.Empty, Value = null });
                Lookups[LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE].AddRange(new ObservableCollection<object>(
                                                            lookupService.GetFilteredLookupFor(LookupStringDeclarations.COUNTYWITHSTATE, model.SelectedState == null ? string.Empty : model.SelectedState.Value)));
            }
            // This runs for all three filter names, and for SelectedState it runs after the county
            // rebuild above.
            if (e.PropertyName == nameof(model.SelectedCounty) || e.PropertyName == nameof(model.SelectedState) || e.PropertyName == nameof(model.HospitalSearchedText))
            {
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Clear();
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Add(new LookupValue { Display = string.Empty, Value = null });

                // All rows are taken in name order and must pass three filters combined with AND.
                // The first checks that the name contains the search text, with both sides
                // lower-cased, so the text "mer" keeps a row named "Mercy General". The second
                // checks that the state column contains the selected state value, and the third
                // does the same for the county column. Each filter passes every row when its input
                // is null or empty. The state and county checks are case-sensitive substring
                // tests.
                allEMS.Select(null, "NAME").Cast<DataRow>()
                    .Where(r => string.IsNullOrEmpty(model.HospitalSearchedText) || r[ColumnStringDeclarations.NAME].ToSafeString().ToLower().Contains(model.HospitalSearchedText.ToLower()))
                    .Where(r => model.SelectedState == null || model.SelectedState.Value == null || r[ColumnStringDeclarations.STATE].ToSafeString().Contains(model.SelectedState.Value.ToSafeString())).Where(r => model.SelectedCounty == null || model.SelectedCounty.Value == null || r[ColumnStringDeclarations.COUNTY].ToSafeString().Contains(model.SelectedCounty.Value.ToSafeString())).ForEach(r =>
                    {
                        Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Add(new LookupValue { Display = r[ColumnStringDeclarations.NAME].ToSafeString(), Value = r[ColumnStringDeclarations.ID] });
                    }); ;
            }

        }

    }
}
