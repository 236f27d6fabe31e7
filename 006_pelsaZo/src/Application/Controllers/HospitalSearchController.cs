/*
 * Runs a modal dialog that lets the user search for and pick one hospital, filling the title and
 * list header of a HospitalSearchViewModel. The constructor binds the model's search, select and
 * clear commands, loads the lookups the dialog binds to, and subscribes to the model's property
 * changes. ShowDialog keeps the caller's hospital DataTable, lists every named hospital, shows the
 * dialog and returns the selected HOSP_ID through its out parameter. While the dialog is open,
 * OnPropertyChanged narrows the county list by the chosen state and refilters the hospital list
 * from the kept table by state, county and search text. All of these lists are collections stored
 * in the Lookups dictionary, and the code clears and refills them rather than replacing them.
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
    /// Class HospitalSearchController.
    /// Implements the <see cref="pelsaZo.Framework.Controller" />
    /// </summary>
    /// <seealso cref="pelsaZo.Framework.Controller" />
    public class HospitalSearchController : Controller
    {
        /// <summary>
        /// All hospitals
        /// </summary>
        private DataTable allHospitals;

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
        /// The lookups required
        /// </summary>
        private Dictionary<string, string> lookupsRequired = new Dictionary<string, string>()   {
                                    { LookupStringDeclarations.HOSPITALSREFERRING, LookupStringDeclarations.HOSPITALSREFERRING},
                                    { LookupStringDeclarations.HOSPITALSTATE, LookupStringDeclarations.HOSPITALSTATE},
        };
        /// <summary>
        /// Initializes a new instance of the <see cref="HospitalSearchController" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="lookupService">The lookup service.</param>
        public HospitalSearchController(HospitalSearchViewModel model, ILookupService lookupService, IMessageBoxServiceView messageBoxService)
        {
            this.model = model;
            this.model.DisplayTitle = "Hospital - Search";
            this.model.ListBoxHeader = "Hospital List";
            this.lookupService = lookupService;
            this.messageBoxService = messageBoxService;
            model.SearchCommand = new RelayCommand<HospitalSearchViewModel>(SearchHospitalCommand);
            // CanSelectHospitalCommand tests the same condition as SelectHospitalCommand, so
            // Select is available only while a hospital is selected.
            model.SelectCloseCommand = new RelayCommand<HospitalSearchViewModel>(SelectHospitalCommand, CanSelectHospitalCommand);
            model.ClearCommand = new RelayCommand<HospitalSearchViewModel>(SearchClearCommand);
            // The lookups are created before the listener is attached, since OnPropertyChanged
            // reads dictionary entries by key, and a missing key would throw KeyNotFoundException.
            CreateLookups();
            // Every later change to a model property is routed to OnPropertyChanged.
            AddWeakEventListener(this.model, OnPropertyChanged);
        }
        /// <summary>
        /// Searches the hospital command.
        /// </summary>
        /// <param name="model">The model.</param>
        private void SearchHospitalCommand(HospitalSearchViewModel model)
        {
            OnPropertyChanged(null, new PropertyChangedEventArgs(""));
        }
        /// <summary>
        /// Selects the hospital command.
        /// </summary>
        /// <param name="model">The model.</param>
        private void SelectHospitalCommand(HospitalSearchViewModel model)
        {
            // A selection sets the view's DialogResult to true, which is the only path on which
            // ShowDialog reads SelectedHospital. Without a selection, an information box shows the
            // HospitalSelectMessage text.
            if (model != null && model.SelectedHospital != null)
                model.View.DialogResult = true;
            else
                messageBoxService.ShowMessage(StringDeclarations.Information, CustomDialogButton.Ok, StringDeclarations.Ok, string.Empty, MessageDeclarations.HospitalSelectMessage);
        }
        /// <summary>
        /// Determines whether this instance [can select hospital command] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns><c>true</c> if this instance [can select hospital command] the specified model; otherwise, <c>false</c>.</returns>
        private bool CanSelectHospitalCommand(HospitalSearchViewModel model)
        {
            return model != null && model.SelectedHospital != null;
        }
        /// <summary>
        /// Searches the clear command.
        /// </summary>
        /// <param name="model">The model.</param>
        private void SearchClearCommand(HospitalSearchViewModel model)
        {
            // Setting the state, county and search text to null disables every filter in
            // OnPropertyChanged, which acts on each of these three property names.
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
                // lookupsRequired maps each lookup key to the service name it is loaded from. Both
                // of its entries map to themselves, so HOSPITALSREFERRING and HOSPITALSTATE are
                // loaded through GetLookupFor under their own names.
                lookupsRequired.ForEach(l =>
                {
                    Lookups[l.Key] = new ObservableCollection<object>(lookupService.GetLookupFor(l.Value));
                });
                // Because this runs after the loop, it replaces the service-loaded
                // HOSPITALSREFERRING list with an empty one. The hospital list therefore stays
                // empty until ShowDialog fills it from the table.
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING] = new ObservableCollection<object>();
                // The county list starts unfiltered, and OnPropertyChanged swaps its contents for
                // the counties of a chosen state.
                Lookups[LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE] = new ObservableCollection<object>(lookupService.GetFilteredLookupFor(LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE));
                // Each lookup is registered on the model under its key.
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
        /// <param name="hospitalId">The hospital identifier.</param>
        /// <returns>System.Nullable&lt;System.Boolean&gt;.</returns>
        public bool? ShowDialog(IView parentWindow,out decimal hospitalId, DataTable allHospitals)
        {
            using (var t = new Tracer("HospitalSearchController-ShowDialog"))
            {
                // hospitalId is 0 unless the dialog is confirmed with a selection.
                hospitalId = new decimal();
                // The table is kept because OnPropertyChanged refilters from it on every filter
                // change, so that handler relies on this assignment.
                this.allHospitals = allHospitals;
                // The list is cleared so a repeated call starts fresh. A blank entry with a null
                // value goes first, ahead of any hospital.
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Clear();
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Add(new LookupValue { Display = string.Empty, Value = null });

                // Select(null, "NAME") returns every row sorted by name ascending. Rows with an
                // empty name are left out, and each entry stores the row's HOSP_ID as its value.
                this.allHospitals.Select(null, "NAME").Cast<DataRow>().ForEach(r =>
                {
                    if (!string.IsNullOrEmpty(r[ColumnStringDeclarations.NAME].ToSafeString()))
                        Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Add(new LookupValue { Display = r[ColumnStringDeclarations.NAME].ToSafeString(), Value = r[ColumnStringDeclarations.HOSP_ID] });
                });

                var dialogResult = model.ShowDialog(parentWindow);
                // The selection is read only on a true result, and SelectHospitalCommand sets true
                // only when SelectedHospital is non-null.
                if (dialogResult.Value)
                {
                    // GetDecimal turns the selected entry's stored HOSP_ID value into the decimal
                    // handed back to the caller.
                    hospitalId = model.SelectedHospital.Value.GetDecimal();
                    return true;
                }
                // A result other than true returns false, and hospitalId remains 0.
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
            // When the state changes, the county list is refilled with a blank entry followed by
            // the service's counties for that state. An empty string is used as the filter when no
            // state is set.
            if (e.PropertyName == nameof(model.SelectedState))
            {
                Lookups[LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE].Clear();
                Lookups[LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE].Add(new LookupValue { Display = string.Empty, Value = null });
                Lookups[LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE].AddRange(new ObservableCollection<object>(
                                                            lookupService.GetFilteredLookupFor(LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE, model.SelectedState == null ? string.Empty : model.SelectedState.Value)));
            }
            // This branch also runs for SelectedState, after the county list above has been
            // rebuilt.
            if (e.PropertyName == nameof(model.SelectedCounty) || e.PropertyName == nameof(model.SelectedState) || e.PropertyName == nameof(model.HospitalSearchedText))
            {
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Clear();
                Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Add(new LookupValue { Display = string.Empty, Value = null });

                // The three filters are combined with AND over the name-sorted rows. The name must
                // contain the search text when both are lower-cased, so "gen" matches "General
                // Hospital". The state column must contain the selected state value, and the
                // county column the selected county value, each as a case-sensitive substring. A
                // null or empty filter input lets every row through that filter.
                allHospitals.Select(null, "NAME").Cast<DataRow>()
                    .Where(r => string.IsNullOrEmpty(model.HospitalSearchedText) || r[ColumnStringDeclarations.NAME].ToSafeString().ToLower().Contains(model.HospitalSearchedText.ToLower()))
                    .Where(r => model.SelectedState == null || model.SelectedState.Value == null ||r[ColumnStringDeclarations.STATE].ToSafeString().Contains(model.SelectedState.Value.ToSafeString())).Where(r => model.SelectedCounty == null || model.SelectedCounty.Value == null || r[ColumnStringDeclarations.COUNTY].ToSafeString().Contains(model.SelectedCounty.Value.ToSafeString())).ForEach(r =>
                    {
                        Lookups[LookupStringDeclarations.HOSPITALSREFERRING].Add(new LookupValue { Display = r[ColumnStringDeclarations.NAME].ToSafeString(), Value = r[ColumnStringDeclarations.HOSP_ID] });
                    }); ;
            }

        }

    }
}
