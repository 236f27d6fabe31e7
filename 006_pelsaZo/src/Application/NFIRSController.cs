/*
 * Drives an NFIRS form view model for the record identified by prId: it loads lookup lists and the
 * stored or newly built NFIRS record into the model, then saves the whole record again whenever a
 * watched model property changes. AttachModel must run first, since it sets _model and Prid, which
 * the commands and handlers read. DeleteCommand removes the stored record, blanks the fields and
 * sets IsClear, which makes the change handler skip saving until RefreshCommand or ReopenCommand
 * rebuilds the record from PR_MAIN, address and referring-hospital rows. City entry switches
 * between a city/town dropdown and free text, with state and zip filled from the city.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using System.ComponentModel;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Messaging;
using pelsaZo.Application.Controllers;

namespace pelsaZo.Application
{
    public class NFIRSController : Controller
    {
        private IAddressService _addressService;
        private IMessenger _messanger;
        private INFIRS_Service _nfirsService;
        private INFIRSUpdateService _nfirsUpdateService;
        /// <summary>
        /// Set by AttachModel. RefreshCommand, DeleteCommand and both event handlers dereference
        /// it, so they need AttachModel to have run first.
        /// </summary>
        private NFIRSViewModel _model;
        /// <summary>
        /// Property names compared with PropertyChangedEventArgs.PropertyName and passed to
        /// PopulateStateZipCodeBasedOnCity to tell which city input started the lookup.
        /// </summary>
        private const string _selectedCityTown = "SelectedCityTown";
        private const string _cityText = "CityText";
        /// <summary>
        /// Stored once by AttachModel and handed to OnChangeHighlightProperty on each highlight
        /// refresh.
        /// </summary>
        private TableRow _nfirsTable;
        /// <summary>
        /// True after DeleteCommand; while it is set, OnChanged_PropertyValue_Event returns before
        /// saving, and ReopenCommand acts only when it is true. RefreshCommand and ReopenCommand
        /// set it back to false.
        /// </summary>
        private bool IsClear { get; set; }
        /// <summary>
        /// The same list instance is passed to both chart calls in RefreshRuleHighlighting; the
        /// constructor replaces the initializer's list with another empty one.
        /// </summary>
        private List<string> _properties = new List<string>();
        /// <summary>
        /// addressService, nfirsService and nfirsUpdateService are required and throw
        /// ArgumentNullException when null; messenger is stored as given.
        /// </summary>
        public NFIRSController(INFIRSUpdateService nfirsUpdateService, INFIRS_Service nfirsService, IMessenger messenger, IAddressService addressService)
        {
            _addressService = addressService ?? throw new ArgumentNullException(nameof(addressService));
            _nfirsService = nfirsService ?? throw new ArgumentNullException(nameof(nfirsService));
            _nfirsUpdateService = nfirsUpdateService ?? throw new ArgumentNullException(nameof(nfirsUpdateService));
            _messanger = messenger;
            _properties = new List<string>();
        }

        /// <summary>
        /// Binds the controller to a model: fills lookup lists, wires commands, loads or creates
        /// the record for prId, copies it into the model, then subscribes to property changes and
        /// refreshes highlighting. prId is a decimal and is truncated when cast to long, so 12.7
        /// becomes 12.
        /// </summary>
        public void AttachModel(string pageGroupId, string pageId, ChartViewModel chartModel, NFIRSViewModel model, decimal prId, TableRow nfirsTable)
        {
            _nfirsTable = nfirsTable;
            _model = model;
            model.ChartModel = chartModel;
            // The lookup lists must be filled before SetViewModel, because it picks each selection
            // by matching a stored id or string against these lists; an empty list leaves the
            // selection null.
            model.ActionsTakenCodes = _nfirsService.GetActionsTakenCodes();
            model.BoxBookNumbers = _nfirsService.GetBoxBookNumbers();
            model.LocationTypes = _nfirsService.GetLocationTypes();
            model.Incidents = _nfirsService.GetIncidents();
            model.LocationTypes = _nfirsService.GetLocationTypes();
            model.PropertyTypes = _nfirsService.GetPropertyTypes();
            model.States = _nfirsService.GetStates();
            model.StreetCodes = _nfirsService.GetStreetCodes();
            model.StreetTypes = _nfirsService.GetStreetTypes();
            model.CityTowns = _nfirsService.GetCitiesAndTowns();
            model.IsNfirsCityTownshipVisible = false;
            model.ToggleNfirsCityTownshipCommand = new RelayCommand<NFIRSViewModel>(ToggleNfirsCityTownshipCommand);
            model.Prid = prId;
            model.FDID = _nfirsUpdateService.GetFDID();
            // Both commands ignore their parameter and act on the attached _model.
            model.RefreshCommand = new RelayCommand<NFIRSViewModel>((NFIRSViewModel o) => { RefreshCommand(); return; });
            model.ClearCommand = new RelayCommand<NFIRSViewModel>((NFIRSViewModel o) => { DeleteCommand(); return; });
            // InitializePrNfirs may already save the record if it had to fill in user or service
            // ids.
            PR_NFIRSTableSchema prNfirs = InitializePrNfirs((long)prId);
            SetViewModel(model, prNfirs);

            // Listeners are added only after SetViewModel, so the properties it sets while loading
            // do not reach OnChanged_PropertyValue_Event in this call. Each listed name triggers a
            // full save of the record when it changes.
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedActionsTakenCode");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedAptSuiteRoom");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedBoxBookNumber");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedCrossStreetsDirectionsOrNationalGrids");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedIncident");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "Location_Name");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedLocationType");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedNumberMilePost");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedPropertyType");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedStreetCodePrefix");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedStreetCodeSuffix");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedStreetHighway");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedStreetType");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedState");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, "SelectedZip");
            AddWeakEventListener(model, OnChanged_PropertyValue_Event, _selectedCityTown);
            // CityText is wired to OnLostFocus_Event instead, which only fills state and zip from
            // the typed city.
            AddWeakEventListener(model, OnLostFocus_Event, _cityText);

            RefreshRuleHighlighting();
        }

        /// <summary>
        /// Does nothing unless the form was cleared by DeleteCommand. It then rebuilds the record
        /// from current address data and reloads the model and highlighting. IsClear is cleared
        /// last, so property sets made by SetViewModel are still skipped by the change handler
        /// rather than saved.
        /// </summary>
        public void ReopenCommand()
        {
            if (!IsClear)
            {
                return;
            }

            var prNfirs = UpdateAddress((long)_model.Prid.Value);
            SetViewModel(_model, prNfirs);
            RefreshRuleHighlighting();

            IsClear = false;
        }

        /// <summary>
        /// Clears IsClear before reloading, so any change events raised by SetViewModel are not
        /// skipped and lead to saves. UpdateAddress builds the record from PR_MAIN, address and
        /// hospital rows; this method itself does not call Save.
        /// </summary>
        public void RefreshCommand()
        {
            IsClear = false;
            var prNfirs = UpdateAddress((long)_model.Prid.Value);
            SetViewModel(_model, prNfirs);
        }

        /// <summary>
        /// IsClear is set before the record is deleted and the fields are nulled, so change events
        /// from the blanking return early instead of saving an empty record over the deleted one.
        /// Afterwards it refreshes highlighting and tells ChartController to switch to the activity
        /// log.
        /// </summary>
        public void DeleteCommand()
        {
            IsClear = true;
            _nfirsService.Delete((long)_model.Prid.Value);

            _model.SelectedState = null;
            _model.SelectedIncident = null;
            _model.Location_Name = null;
            _model.SelectedNumberMilePost = null;
            _model.SelectedStreetCodePrefix = null;
            _model.SelectedStreetHighway = null;
            _model.SelectedStreetCodeSuffix = null;
            _model.SelectedStreetType = null;
            _model.SelectedLocationType = null;
            _model.SelectedAptSuiteRoom = null;
            _model.SelectedCityTown = null;
            _model.IsNfirsCityTownshipVisible = false;
            _model.CityText = string.Empty;
            _model.SelectedState = null;
            _model.SelectedZip = null;
            _model.SelectedCrossStreetsDirectionsOrNationalGrids = null;
            _model.SelectedBoxBookNumber = null;
            _model.SelectedPropertyType = null;
            _model.SelectedActionsTakenCode = null;

            RefreshRuleHighlighting();

            _messanger.Send<object, ChartController>(StringDeclarations.SwitchToActivityLog);
        }

        public void OnLostFocus_Event(object sender, EventArgs args)
        {
            // Waits on a gate from the chart's state gate manager before touching the model. When
            // ChartModel is null, gate is null, and both the wait and the dispose are skipped.
            using (var gate = _model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var model = sender as NFIRSViewModel;
                if (model == null)
                {
                    LogManager.GetLogger().Error("NFIRSController recieved an unexpected model.  OnChange_Event aborted.");
                    return;
                }
                // Passing _cityText means only the free-text branch of
                // PopulateStateZipCodeBasedOnCity can run, and only while the dropdown is hidden.
                PopulateStateZipCodeBasedOnCity(model, _cityText);
            }
        }

        /// <summary>
        /// Saves the whole NFIRS record after any watched property changes, under the same state
        /// gate as OnLostFocus_Event. Errors inside the try are logged and not rethrown.
        /// </summary>
        public void OnChanged_PropertyValue_Event(object sender, PropertyChangedEventArgs args)
        {
            using (var gate = _model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var model = sender as NFIRSViewModel;
                if (model == null)
                {
                    LogManager.GetLogger().Error("NFIRSController recieved an unexpected model.  OnChange_Event aborted.");
                    return;
                }

                // Skips saving while the form is cleared, so blanking fields in DeleteCommand does
                // not recreate a record.
                if (IsClear)
                {
                    return;
                }

                try
                {
                    // A city change first fills state and zip, so the snapshot below carries those
                    // values too.
                    if (args.PropertyName == _selectedCityTown || args.PropertyName == _cityText)
                    {
                        PopulateStateZipCodeBasedOnCity(model, args.PropertyName);
                    }

                    // Builds a full snapshot from every field, not just the changed one. Lookups
                    // store the selected entry's Value as a long id, free text is copied, and City
                    // comes from the dropdown when IsNfirsCityTownshipVisible is true, otherwise
                    // from CityText. LockNumber is always sent as 0.
                    var prNfirs = new PR_NFIRSTableSchema
                    {
                        LoginUserId = model.UserId,
                        FDID = model.FDID,
                        ServiceId = model.ServiceId,
                        PrId = (long)model.Prid.Value,
                        IncidentTypeId = (long?)model.SelectedIncident?.Value,
                        LocationName = model.Location_Name?.ToString(),
                        NumberMilePost = model.SelectedNumberMilePost?.ToString(),
                        StreetPrefixCodeId = (long?)model.SelectedStreetCodePrefix?.Value,
                        HighwayName = model.SelectedStreetHighway,
                        StreetSuffixCodeId = (long?)model.SelectedStreetCodeSuffix?.Value,
                        StreetTypeId = (long?)model.SelectedStreetType?.Value,
                        LocationTypeId = (long?)model.SelectedLocationType?.Value,
                        RoomNumber = model.SelectedAptSuiteRoom?.ToString(),
                        City = model.IsNfirsCityTownshipVisible ? model.SelectedCityTown?.Value?.ToString() : model.CityText,
                        State = model.SelectedState?.Value?.ToString(),
                        ZipCode = model.SelectedZip?.ToString(),
                        Directions = model.SelectedCrossStreetsDirectionsOrNationalGrids?.ToString(),
                        BoxBookNumberId = (long?)model.SelectedBoxBookNumber?.Value,
                        PropertyTypeId = (long?)model.SelectedPropertyType?.Value,
                        PrimaryActionTakeId = (long?)model.SelectedActionsTakenCode?.Value,
                        LockNumber = 0
                    };

                    _nfirsService.Save(prNfirs);
                    RefreshRuleHighlighting();
                }
                catch (Exception excp)
                {
                    LogManager.GetLogger().Error("The NFIRS schema could not be saved.", excp);
                }
            }
        }

        /// <summary>
        /// Passes the same _properties list to RefreshNfirs and then to OnChangeHighlightProperty
        /// with _nfirsTable; both calls are skipped when ChartModel is null. Failures are only
        /// logged, so callers such as DeleteCommand go on to their next step.
        /// </summary>
        private void RefreshRuleHighlighting()
        {
            try
            {
                _model.ChartModel?.RefreshNfirs(_properties, _model.ChartModel);
                _model.ChartModel?.OnChangeHighlightProperty(_nfirsTable, null, _properties);
            }
            catch(Exception ex)
            {
                LogManager.GetLogger().Error("RefreshRuleHighlighting did not happed", ex);
            }
        }

        /// <summary>
        /// Gathers the PR_MAIN row, the address row requested with 1, and the referring hospital
        /// looked up by the main row's REF_ID. It keys them by table name and lets the update
        /// service build a record from them. The result is returned without being saved by this
        /// method.
        /// </summary>
        public PR_NFIRSTableSchema UpdateAddress(long? prid)
        {
            var prMain = _nfirsService.GetPrMain(prid);
            var prAddress = _nfirsService.GetPrAddress(prid, 1);

            var refid = prMain[ColumnStringDeclarations.REF_ID].GetInt();
            var hospital = _nfirsService.GetHospital(refid);

            var rows = new Dictionary<string, TableRow>
            {
                { TableStringDeclarations.PR_MAIN, prMain},
                { TableStringDeclarations.PR_ADDRESSREF, prAddress},
                { TableStringDeclarations.HOSPITALREFERRING, hospital}
            };

            return _nfirsUpdateService.CreateOrUpdateNFIRS(rows);
        }

        /// <summary>
        /// Returns the stored record for prid, or builds one from address data when none exists,
        /// with defaults of 82 for IncidentTypeId and 1 for LocationTypeId plus the current FDID. A
        /// zero LoginUserId or ServiceId is filled from the service, and Save runs only then, so a
        /// new record whose ids came back non-zero is returned unsaved. Example: Select returns
        /// null and UpdateAddress yields LoginUserId 0, so the user id is fetched, hasChanged
        /// becomes true and the new record is saved.
        /// </summary>
        public PR_NFIRSTableSchema InitializePrNfirs(long prid)
        {
            var prNfirs = _nfirsService.Select(prid);
            var hasChanged = false;
            if (prNfirs == null) // Add
            {
                prNfirs = UpdateAddress(prid);
                prNfirs.IncidentTypeId = 82;
                prNfirs.LocationTypeId = 1;
                prNfirs.FDID = _nfirsService.GetFDID();
            }

            if (prNfirs.LoginUserId == 0)
            {
                prNfirs.LoginUserId = _nfirsService.GetUserId();
                hasChanged = true;
            }

            if (prNfirs.ServiceId == 0)
            {
                prNfirs.ServiceId = _nfirsService.GetServiceId();
                hasChanged = true;
            }

            if (hasChanged)
            {
                _nfirsService.Save(prNfirs);
            }

            return prNfirs;
        }

        /// <summary>
        /// Copies a record into the model. Each lookup selection is found by comparing the stored
        /// id (via GetLong) or string with each entry's Value, and FirstOrDefault leaves the
        /// selection null when nothing matches; text fields are copied straight across.
        /// </summary>
        private void SetViewModel(NFIRSViewModel model, PR_NFIRSTableSchema prNfirs)
        {
            model.UserId = prNfirs.LoginUserId;
            model.ServiceId = prNfirs.ServiceId;
            model.SelectedState = model.States
                .FirstOrDefault(p => p.Value?.ToString() == prNfirs.State);
            model.SelectedIncident = model.Incidents
                .FirstOrDefault(p => p.Value?.GetLong() == prNfirs.IncidentTypeId);
            model.Location_Name = prNfirs.LocationName;
            model.SelectedNumberMilePost = prNfirs.NumberMilePost;
            model.SelectedStreetCodePrefix = model.StreetCodes
                .FirstOrDefault(p => p.Value?.GetLong() == prNfirs.StreetPrefixCodeId);
            model.SelectedStreetHighway = prNfirs.HighwayName;
            model.SelectedStreetCodeSuffix = model.StreetCodes
                .FirstOrDefault(p => p.Value?.GetLong() == prNfirs.StreetSuffixCodeId);
            model.SelectedStreetType = model.StreetTypes
                .FirstOrDefault(p => p.Value?.GetLong() == prNfirs.StreetTypeId);
            model.SelectedLocationType = model.LocationTypes
                .FirstOrDefault(p => p.Value?.GetLong() == prNfirs.LocationTypeId);
            model.SelectedAptSuiteRoom = prNfirs.RoomNumber;

            // A stored city found in CityTowns is selected and the dropdown is shown; an empty
            // city, or one missing from the list, switches to free text. CityText always receives
            // the stored city, so a city missing from the list still shows as typed text.
            if (!string.IsNullOrEmpty(prNfirs.City))
            {
                var cityFound = model.CityTowns.FirstOrDefault(p => p.Value?.ToString() == prNfirs.City);
                if (cityFound != null)
                {
                    model.SelectedCityTown = cityFound;
                    model.IsNfirsCityTownshipVisible = true; 
                }
                else
                {
                    model.IsNfirsCityTownshipVisible = false;
                }
            }
            else
            {
                model.IsNfirsCityTownshipVisible = false;
            }
            model.CityText = prNfirs.City;
            model.SelectedState = model.States
                .FirstOrDefault(p => p.Value?.ToString() == prNfirs.State);
            model.SelectedZip = prNfirs.ZipCode;
            model.SelectedCrossStreetsDirectionsOrNationalGrids = prNfirs.Directions;
            model.SelectedBoxBookNumber = model.BoxBookNumbers
                .FirstOrDefault(p => p.Value?.GetLong() == prNfirs.BoxBookNumberId);
            model.SelectedPropertyType = model.PropertyTypes
                .FirstOrDefault(p => p.Value?.GetLong() == prNfirs.PropertyTypeId);
            model.SelectedActionsTakenCode = model.ActionsTakenCodes
                .FirstOrDefault(p => p.Value?.GetLong() == prNfirs.PrimaryActionTakeId);
        }

        /// <summary>
        /// Flips between dropdown and free-text city entry; the change handler reads this flag to
        /// choose which city value to save.
        /// </summary>
        private void ToggleNfirsCityTownshipCommand(NFIRSViewModel model)
        {
            model.IsNfirsCityTownshipVisible = !model.IsNfirsCityTownshipVisible;
        }


        /// <summary>
        /// Fills state and zip from a city. With source SelectedCityTown and a selected city whose
        /// value is non-empty, it looks up that city, shows the dropdown and copies the city into
        /// CityText. With source CityText while in free-text mode, it matches the typed text
        /// against CityTowns and the city data table. Any other combination leaves stateCode and
        /// zipCode empty, so nothing changes.
        /// </summary>
        public void PopulateStateZipCodeBasedOnCity(NFIRSViewModel model, string propertySource)
        {
            string stateCode = string.Empty;
            string zipCode = string.Empty;
            if (!string.IsNullOrEmpty(model.SelectedCityTown?.Value?.ToString()) && propertySource == _selectedCityTown)
            {
                _addressService.GetStateZipBasedOnCity(true, model.SelectedCityTown, out stateCode, out zipCode);
                model.IsNfirsCityTownshipVisible = true;
                model.CityText = model.SelectedCityTown?.Value.ToString();
            }
            else if (!model.IsNfirsCityTownshipVisible && propertySource == _cityText)
            {
                _addressService.GetStateZipBasedOnCityText(model.CityTowns, true, model.CityText, 
                    OptiMobileContext.Current.AllTBPrCityDataTable, out stateCode, out zipCode);
                // When the typed city is recognised, the CityTowns entry matching it regardless of
                // case is selected and the dropdown is shown. Otherwise the entry whose value is
                // an empty string is selected, or null if there is none.
                if (!string.IsNullOrEmpty(stateCode))
                {
                    model.SelectedCityTown = model.CityTowns.FirstOrDefault(p => p.Value.ToSafeString().Equals(model.CityText, StringComparison.InvariantCultureIgnoreCase));
                    model.IsNfirsCityTownshipVisible = true;
                }
                else
                {
                    model.SelectedCityTown = model.CityTowns.FirstOrDefault(p => p.Value?.ToString() == string.Empty);
                }
            }

            // Only non-empty results overwrite, so a failed lookup keeps the current state and
            // zip. The state is matched as a string against States and becomes null if no entry
            // matches.
            if (!string.IsNullOrEmpty(stateCode))
            {
                model.SelectedState =
                    model.States.FirstOrDefault(p => p.Value?.ToString() == stateCode);
            }

            if (!string.IsNullOrEmpty(zipCode))
            {
                model.SelectedZip = zipCode;
            }
        }
    }
}
