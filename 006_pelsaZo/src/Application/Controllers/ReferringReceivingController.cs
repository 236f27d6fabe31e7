/*
 * Binds a referring/receiving view model to the chart's working table rows and keeps the two in
 * step. The constructor subscribes UpdateOutComeAndMode to string messages, and Dispose
 * unsubscribes it. AttachModel does the setup: it stores the model and lookups, binds the
 * commands, caches shared lookup tables and runs the setup steps in a fixed order. It then loads
 * the four multi-select descriptor rows and attaches listeners. SetRefrecButton then picks which
 * referring and receiving panel is visible from PR_MAIN. UpdateOutComeAndMode and
 * UpdateSelfTablesData both read _tables by table name, and UpdateOutComeAndMode also reads
 * _model, which only AttachModel assigns.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace pelsaZo.Application.Controllers
{
    public partial class ReferringReceivingController : Framework.Controller
    {
        #region // define variables.
        private const string NotapplicableHospcapabaility = "23";
        /// <summary>
        /// Working rows keyed by table name. UpdateOutComeAndMode, UpdateSelfTablesData,
        /// SetRefrecButton and AttachModel all index it directly, so a name that has no entry
        /// throws KeyNotFoundException instead of returning null.
        /// </summary>
        private readonly Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Static, so this one counter is shared by every controller instance rather than kept per
        /// controller.
        /// </summary>
        private static int _threadCountPrmain = 0;
        /// <summary>
        /// One lock object per table. These are instance fields, so they only serialize work inside
        /// a single controller and not across instances.
        /// </summary>
        private readonly object _lockPrmain = new object();
        private readonly object _lockPrRefrec = new object();
        private readonly object _lockPrAddressrec = new object();
        private readonly object _lockPrAddressref = new object();
        private readonly object _lockPrRefresponsemode = new object();
        private readonly object _lockPrRectransportmode = new object();
        private readonly object _lockPrDestinationbasis = new object();
        private readonly object _lockPrHospitalcapability = new object();
        /// <summary>
        /// These callbacks start as no-op lambdas so callers can invoke them safely before anything
        /// replaces them. AttachModel replaces UpdateSelfTablesData with a real refresh.
        /// </summary>
        internal Action UpdateChartTitleLocation = () => { };
        internal Action<string> UpdateDispatchInformation = (value) => { };
        internal Action<string> UpdateSelfTablesData = (tableName) => { };
        private readonly ChartDetails _chartDetails;
        private readonly IReferringReceivingService _referringReceivingService;
        private readonly ILookupService _lookupService;
        private readonly IChartService _chartService;
        private DataTable _allHospitals;
        private DataTable _allEms;
        private DataTable _tbFips;
        private DataTable _allTbPrCity;
        private DataTable _tbPraddress;
        private DataTable _allCounty;
        private DataTable _tbGeoCode;
        private readonly IView _parentWindow;
        private readonly IMessenger _messenger;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// Factories rather than instances: a search controller is obtained by invoking the
        /// delegate when a search is needed, not at construction.
        /// </summary>
        private readonly Func<HospitalSearchController> _lazyHospitalSearchController;
        private readonly Func<EMSSearchController> _lazyEmsSearchController;
        private Dictionary<string, System.Collections.ObjectModel.ObservableCollection<object>> _lookups;
        /// <summary>
        /// Maps each lookup key to the lookup it is built from. Most keys map to themselves, but
        /// the three CITYWITHCOUNTY keys all map to ALLCITYFROMTB_PRCITY, so they share one city
        /// source. The collection initializer calls Add, so a repeated key would throw
        /// ArgumentException when the controller is constructed.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            {LookupStringDeclarations.PRMODES , LookupStringDeclarations.PRMODES},
            {LookupStringDeclarations.HOSPITALSREFERRING , LookupStringDeclarations.HOSPITALSREFERRING},
            {LookupStringDeclarations.REFMD , LookupStringDeclarations.REFMD},
            {LookupStringDeclarations.SCENEGRID , LookupStringDeclarations.SCENEGRID},
            {LookupStringDeclarations.HOSPITALUNIT , LookupStringDeclarations.HOSPITALUNIT},
            {LookupStringDeclarations.HOSPITALCOUNTY , LookupStringDeclarations.HOSPITALCOUNTY},
            {LookupStringDeclarations.HOSPITALSTATE , LookupStringDeclarations.HOSPITALSTATE},
            {LookupStringDeclarations.HOSPITALCITY , LookupStringDeclarations.HOSPITALCITY},
            {LookupStringDeclarations.HOSPITALSRECEIVING , LookupStringDeclarations.HOSPITALSRECEIVING},
            {LookupStringDeclarations.DESTBASIS , LookupStringDeclarations.DESTBASIS},
            {LookupStringDeclarations.EMSNAMEREF , LookupStringDeclarations.EMSNAMEREF},
            {LookupStringDeclarations.ALLSTATE , LookupStringDeclarations.ALLSTATE},
            {LookupStringDeclarations.RECALLSTATE , LookupStringDeclarations.RECALLSTATE},
            {LookupStringDeclarations.EMSNAMEREC , LookupStringDeclarations.EMSNAMEREC},
            {LookupStringDeclarations.OTHERREFERRINGNAME , LookupStringDeclarations.OTHERREFERRINGNAME},
            {LookupStringDeclarations.OTHERRECEIVINGNAME , LookupStringDeclarations.OTHERRECEIVINGNAME},
            {LookupStringDeclarations.OTHERLOCATION , LookupStringDeclarations.OTHERLOCATION},
            {LookupStringDeclarations.CITYWITHCOUNTY , LookupStringDeclarations.ALLCITYFROMTB_PRCITY},
            {LookupStringDeclarations.CITYWITHCOUNTYREC , LookupStringDeclarations.ALLCITYFROMTB_PRCITY},
            {LookupStringDeclarations.CITYWITHCOUNTYOTHERREC , LookupStringDeclarations.ALLCITYFROMTB_PRCITY},
            {LookupStringDeclarations.ALLCITYFROMTB_PRCITY , LookupStringDeclarations.ALLCITYFROMTB_PRCITY},
            {LookupStringDeclarations.REFMODEDESC , LookupStringDeclarations.REFMODEDESC},
            {LookupStringDeclarations.TRANSPORTMODEDESCR , LookupStringDeclarations.TRANSPORTMODEDESCR},
            {LookupStringDeclarations.DESIGNATION , LookupStringDeclarations.DESIGNATION},
            {LookupStringDeclarations.COUNTRYREC , LookupStringDeclarations.COUNTRYREC },
            {LookupStringDeclarations.COUNTRYREF , LookupStringDeclarations.COUNTRYREF },
            {LookupStringDeclarations.CANADAALLSTATE , LookupStringDeclarations.CANADAALLSTATE },
        };
        private readonly List<string> _properties = new List<string>();

        private LookupValue[] _lookupAllstate;
        private LookupValue[] _lookupCanadaAllstate;
        private DataTable _allRefModeDescriptor;
        /// <summary>
        /// Full sets of already-selected descriptor rows for the current PRID, loaded in
        /// AttachModel. Each GetAll method flattens one of them into the delimited ID string stored
        /// in the editable row.
        /// </summary>
        private DataTable _allTransportMode, _allDestbasis, _allHospitalCapability;
        private ReferringReceivingViewModel _model;
        private TableRow _prMainTableRow;
        internal bool IsChangedLocation;
        private ChartViewModel _chartModel;
        private Dictionary<string, TableRow> _dynamicChartControllerTables;
        #endregion

        #region // contructor.
        public ReferringReceivingController(IReferringReceivingService referringReceivingService,
            Func<HospitalSearchController> lazyHospitalSearchController,
            Func<EMSSearchController> lazyEmsSearchController,
            ILookupService lookupService,
            ChartDetails chartDetails,
            IChartService chartService,
            IView parentWindow,
            IMessenger messenger,
            IMessageBoxService messageBoxService)
        {
            this._lookupService = lookupService;
            this._referringReceivingService = referringReceivingService;
            this._chartDetails = chartDetails;
            this._chartService = chartService;
            this._parentWindow = parentWindow;
            _lazyHospitalSearchController = lazyHospitalSearchController;
            _lazyEmsSearchController = lazyEmsSearchController;
            this._messenger = messenger;
            this._messageBoxService = messageBoxService;
            // Every string sent through the messenger is treated as an outcome ID and handled by
            // UpdateOutComeAndMode.
            this._messenger.Register<string>(this, UpdateOutComeAndMode);
        }


        #endregion

        #region // Protected methods:
        /// <summary>
        /// Only the disposing path unsubscribes from the messenger and calls the base Dispose; a
        /// call with disposing false does neither.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _messenger.Unregister<object>(this);
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// Reloads the outcome row for the given ID, then recomputes two flags on the PR_MAIN
        /// dynamic model: whether the mode control is shown and whether hospital receiving is
        /// enabled.
        /// </summary>
        private void UpdateOutComeAndMode(string outCome)
        {
            // The message text is converted to a decimal and used as the TB_PROUTCOME key.
            var tb_prOutCome = _referringReceivingService.GetTableRow(TableStringDeclarations.TB_PROUTCOME, new Dictionary<string, object> { { ColumnStringDeclarations.ID, outCome.GetDecimal() } });
            // Each property of the fetched row is copied into the existing cached row, so bindings
            // to that row stay attached. If no row matches, the cached outcome keeps its previous
            // values.
            if (tb_prOutCome != null) tb_prOutCome.PropertyNames.ForEach(p => { _tables[TableStringDeclarations.TB_PROUTCOME][p] = tb_prOutCome[p]; });

            var allUnitCapabilty = _chartService.DataTableUnitType;
            bool isModeCanLight = false;
            // True only when two conditions both hold: some unit-type row has the same UNIT_ID as
            // PR_MAIN with LIGHTS equal to "1", and the DP_MODES datapoint equals 1. Example:
            // PR_MAIN unit 7 with a unit row (7, LIGHTS "1") and DP_MODES 1 gives true. The same
            // unit with DP_MODES 0 gives false.
            isModeCanLight = allUnitCapabilty.Select().Any(r => ((r[ColumnStringDeclarations.UNIT_ID].ToSafeString() == _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_ID].ToSafeString()) && r[ColumnStringDeclarations.LIGHTS].ToSafeString() == "1")) && _tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_MODES].GetDecimal() == 1;
            // The flags are written only if the model's Tables actually exposes a PR_MAIN
            // property; otherwise the computed values are dropped.
            if (_model.Tables.Properties.Any(p => p.Name == TableStringDeclarations.PR_MAIN))
            {
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue(ColumnStringDeclarations.ISMODEVISIBLE, isModeCanLight);
                // Hospital receiving is enabled when AT_REC_FIELDS is blank or equals 1. Example:
                // blank gives true, "1" gives true, "0" gives false.
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue(ColumnStringDeclarations.ISHOSPITALRECENABLE, (string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.TB_PROUTCOME][ColumnStringDeclarations.AT_REC_FIELDS].ToSafeString())) || (_tables[TableStringDeclarations.TB_PROUTCOME][ColumnStringDeclarations.AT_REC_FIELDS]).GetDecimal() == 1);
            }
        }

        #endregion

        #region // public methods.
        /// <summary>
        /// Single entry point that prepares the controller; nothing else shown assigns _model,
        /// _lookups or _prMainTableRow. The steps run in order: store references, bind commands,
        /// cache shared tables, run the setup calls, install UpdateSelfTablesData, load the
        /// descriptor rows, attach listeners, fill default countries, then set visibility from
        /// SERVICES.
        /// </summary>
        public void AttachModel(ReferringReceivingViewModel model, TableRow prMainTableRow, ChartViewModel chartModel, Dictionary<string, TableRow> tables, Dictionary<string, System.Collections.ObjectModel.ObservableCollection<object>> lookups)
        {
            this._prMainTableRow = prMainTableRow;
            _model = model;
            _lookups = lookups;
            _chartModel = chartModel;
            _dynamicChartControllerTables = tables;
            // The chart model is handed to the view model as well, so both sides refer to the same
            // ChartViewModel instance.
            model.ChartModel = chartModel;
            model.HospitalReferring = new RelayCommand<ReferringReceivingViewModel>(HospitalReferringCommand);
            model.EMSReferring = new RelayCommand<ReferringReceivingViewModel>(EmsReferringCommand);
            model.OtherReferring = new RelayCommand<ReferringReceivingViewModel>(OtherReferringCommand);
            model.HospitalReceiving = new RelayCommand<ReferringReceivingViewModel>(HospitalReceivingCommand);
            model.EMSReceiving = new RelayCommand<ReferringReceivingViewModel>(EmsReceivingCommand);
            model.OtherReceiving = new RelayCommand<ReferringReceivingViewModel>(OtherReceivingCommand);
            model.ReferringHospitalSearch = new RelayCommand<ReferringReceivingViewModel>(ReferringHospitalSearchCommand);
            model.ReceivingHospitalSearch = new RelayCommand<ReferringReceivingViewModel>(ReceivingHospitalSearchCommand);
            model.ReferringEMSSearch = new RelayCommand<ReferringReceivingViewModel>(ReferringEmsSearchCommand);
            model.ReceivingEMSSearch = new RelayCommand<ReferringReceivingViewModel>(ReceivingEmsSearchCommand);
            model.ToggleReferringCityCommand = new RelayCommand<ReferringReceivingViewModel>(ToggleReferringCityCommand);
            model.ToggleReceivingCityCommand = new RelayCommand<ReferringReceivingViewModel>(ToggleReceivingCityCommand);
            model.CensusTractCommandRef = new RelayCommand<ReferringReceivingViewModel>(GetCensusTractRef);
            model.CensusTractCommandRec = new RelayCommand<ReferringReceivingViewModel>(GetCensusTractRec);
            // These tables come from OptiMobileContext.Current, so they are shared with the rest
            // of the application rather than loaded per chart.
            _allHospitals = OptiMobileContext.Current.AllHospitalsDataTable;
            _allEms = OptiMobileContext.Current.AllEMSDataTable;
            _allTbPrCity = OptiMobileContext.Current.AllTBPrCityDataTable;
            _allCounty = OptiMobileContext.Current.AllCountyDataTable;
            _tbPraddress = OptiMobileContext.Current.AddressDataTable;
            _tbGeoCode = OptiMobileContext.Current.TbGeoCode;
            _tbFips = OptiMobileContext.Current.TbfipsDataTable;
            // The order of these calls matters. SetRefrecButton indexes _tables (PR_MAIN,
            // PR_ADDRESSREF, PR_ADDRESSREC) and _model.Tables (PR_REFREC) by name, so those
            // entries need to exist before it runs.
            CreateTable();
            CreateLookups();
            AddExtraProperty();
            AddTableLookupToModel();
            CreateComboboxProperty();
            SetTableColumnValues();
            SetRefrecButton();
            AddMultipleSelectionProperty();
            // Re-reads rows from the service into the cached rows. Both hospital rows are
            // refreshed on every call. PR_REFREC or the two address rows are refreshed only when
            // tableName matches, ignoring case. Each target row has IsStopRaiseChange set true
            // during its update and set back to false afterwards.
            UpdateSelfTablesData = tableName =>
            {
                _tables[TableStringDeclarations.HOSPITALREFERRING].IsStopRaiseChange = true;
                // The referring hospital is looked up in HOSPITAL by PR_MAIN's REF_ID; the
                // receiving hospital, below, is looked up by REC_ID.
                var trHospitalReferring =
                    _referringReceivingService.GetTableRow(TableStringDeclarations.HOSPITAL,
                        new Dictionary<string, object> { { ColumnStringDeclarations.HOSP_ID, _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].GetDecimal() } });
                UpdateTableRow(trHospitalReferring, _tables[TableStringDeclarations.HOSPITALREFERRING],
                    new[] { trHospitalReferring.IdentityColumn });
                _tables[TableStringDeclarations.HOSPITALREFERRING].IsStopRaiseChange = false;
                _tables[TableStringDeclarations.HOSPITALRECEIVING].IsStopRaiseChange = true;
                var trHospitalReceiving =
                    _referringReceivingService.GetTableRow(TableStringDeclarations.HOSPITAL,
                        new Dictionary<string, object> { { ColumnStringDeclarations.HOSP_ID, _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].GetDecimal() } });
                UpdateTableRow(trHospitalReceiving, _tables[TableStringDeclarations.HOSPITALRECEIVING],
                    new[] { trHospitalReceiving.IdentityColumn });
                _tables[TableStringDeclarations.HOSPITALRECEIVING].IsStopRaiseChange = false;
                if (tableName.Equals(TableStringDeclarations.PR_REFREC, StringComparison.InvariantCultureIgnoreCase))
                {
                    _tables[TableStringDeclarations.PR_REFREC].IsStopRaiseChange = true;
                    var trRefRec =
                        _referringReceivingService.GetTableRow(
                            TableStringDeclarations.PR_REFREC,
                            new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
                    // Unlike the other refreshes, this one also names LOCATION_CODE in an extra
                    // argument to UpdateTableRow, alongside the identity column.
                    UpdateTableRow(trRefRec, _tables[TableStringDeclarations.PR_REFREC],
                        new[] { trRefRec.IdentityColumn },
                        new[] { "LOCATION_CODE" });
                    _tables[TableStringDeclarations.PR_REFREC].IsStopRaiseChange = false;
                }
                if (tableName.Equals(TableStringDeclarations.PR_ADDRESS, StringComparison.InvariantCultureIgnoreCase))
                {
                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = true;
                    _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = true;
                    // PR_ADDRESS holds both addresses for a PRID. REFREC 1 selects the referring
                    // address and REFREC 2 the receiving one, and they fill PR_ADDRESSREF and
                    // PR_ADDRESSREC respectively.
                    var trAddressRef = _referringReceivingService.GetTableRow(TableStringDeclarations.PR_ADDRESS,
                        new Dictionary<string, object> {{ColumnStringDeclarations.PRID, _chartDetails.PRID}, { ColumnStringDeclarations.REFREC, 1} });
                    UpdateTableRow(trAddressRef, _tables[TableStringDeclarations.PR_ADDRESSREF],
                        new[] { trAddressRef.IdentityColumn });

                    var trAddressRec = _referringReceivingService.GetTableRow(TableStringDeclarations.PR_ADDRESS,
                        new Dictionary<string, object> {{ColumnStringDeclarations.PRID, _chartDetails.PRID}, { ColumnStringDeclarations.REFREC,2} });
                    UpdateTableRow(trAddressRec, _tables[TableStringDeclarations.PR_ADDRESSREC],
                        new[] { trAddressRec.IdentityColumn });
                    _tables[TableStringDeclarations.PR_ADDRESSREF].IsStopRaiseChange = false;
                    _tables[TableStringDeclarations.PR_ADDRESSREC].IsStopRaiseChange = false;
                }
            };
            // The same four steps repeat for each multi-select descriptor: load the editable row,
            // set PRID, call AcceptChanges, then assign ID a delimited list of the
            // already-selected IDs. PRID is set before AcceptChanges and ID after it.
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR] = _referringReceivingService.GetEditableRefModeDescriptors(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR].AcceptChanges();
            _allRefModeDescriptor = _referringReceivingService.GetRefModeDescriptors(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.ID] = GetAllReferringModeDescriptors();
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR] = _referringReceivingService.GetEditableTransportModeDescriptors(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR].AcceptChanges();
            _allTransportMode = _referringReceivingService.GetTransportModeDescriptors(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.ID] = GetAllTransportModeDescriptors();
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS] = _referringReceivingService.GetEditableDestinationBasis(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS].AcceptChanges();
            _allDestbasis = _referringReceivingService.GetDestinationBasis(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.ID] = GetAllDestinationBasis();
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY] = _referringReceivingService.GetEditableHospitalCapability(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY].AcceptChanges();
            _allHospitalCapability = _referringReceivingService.GetHospitalCapability(_chartDetails.PRID);
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.ID] = GetAllHospitalCapabilities();
            // Listeners are attached only after all four descriptor rows are loaded, so the ID
            // assignments above happen without them.
            AddEventListener();
            // Each descriptor ID is assigned to itself once listeners exist, so the assignment now
            // happens with AddEventListener's handlers in place.
            _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.ID] = _tables[TableStringDeclarations.PR_DESTINATION_BASIS][ColumnStringDeclarations.ID];
            _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.ID] = _tables[TableStringDeclarations.PR_RESPONSEMODE_DESCR][ColumnStringDeclarations.ID];
            _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.ID] = _tables[TableStringDeclarations.PR_TRANSPORTMODE_DESCR][ColumnStringDeclarations.ID];
            _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.ID] = _tables[TableStringDeclarations.PR_HOSPITAL_CAPABILITY][ColumnStringDeclarations.ID];
            // If PR_ADDRESSREF has no country, it copies the SERVICES country, or uses 1 when that
            // is blank too. Example: referring blank and SERVICES "2" gives 2; both blank gives 1.
            // PR_ADDRESSREC gets the same default below.
            if (string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY].ToSafeString()))
                _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY] = string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY].ToSafeString()) ? 1 : _tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY];
            if (string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY].ToSafeString()))
                _tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.COUNTRY] = string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY].ToSafeString()) ? 1 : _tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.COUNTRY];
            // Called once with first argument true and once with false, after both default
            // countries are in place.
            EnableDisableCountyZipState(true, true);
            EnableDisableCountyZipState(false, true);
            // Convert.ToInt32 turns a null value into 0, which hides the descriptors; any non-zero
            // value shows them. The hospital-designation flag below follows the same rule.
            var isModeDescriptors = Convert.ToInt32(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_MODE_DESCRIPTORS]);
            model.IsModeDescriptorVisible = isModeDescriptors != 0;
            var isHospDesignation = Convert.ToInt32(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_HOSP_DESIGNATION]);
            model.IsHospitalDesignationVisible = isHospDesignation != 0;
            RetrieveViews();
        }
        #endregion

        #region // Get all capabilties selected for that record.

        /// <summary>
        /// Concatenates every ID in _allHospitalCapability, each followed by the delimiter, so the
        /// result ends with a delimiter. Example: IDs 3 and 5 give "3", delimiter, "5", delimiter.
        /// An empty table gives an empty string.
        /// </summary>
        private string GetAllHospitalCapabilities()
        {
            var sb = new StringBuilder();
            foreach (DataRow row in _allHospitalCapability.Rows)
            {
                sb.Append(row[ColumnStringDeclarations.ID].ToSafeString());
                sb.Append(StringDeclarations.StringDelimiter);
            }
            return sb.ToString();
        }

    
        #endregion

        #region // Refrec data

        /// <summary>
        /// Chooses which referring panel and which receiving panel are visible from PR_MAIN's
        /// REF_TYPE and REC_TYPE. The referring side also fills the MCD lookup when PR_REFREC's
        /// ISMCDVISIBLE flag is true. A type value outside the listed cases leaves that side's
        /// visibility flags unchanged.
        /// </summary>
        private void SetRefrecButton()
        {
            var refType = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].GetDecimal();
            var isMCDVisible = _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_REFREC).GetValue<bool>(ColumnStringDeclarations.ISMCDVISIBLE);
            // A null REF_TYPE is treated as hospital referring and written back, so later reads
            // see an explicit type.
            if (refType == (int)ReferringType.HospitalReferring || _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE] == null)
            {
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE] = (int)ReferringType.HospitalReferring;
                _model.IsHospitalReferringVisible = true;
                _model.IsEMSReferringVisible = false;
                _model.IsOtherReferringVisible = false;
                // state and county start empty and are filled through the ref parameters. county
                // is then converted to a decimal for FillMcdLookup.
                string state = String.Empty;
                string county = String.Empty;
                SetHospitalStateCountyOnLoad(TableStringDeclarations.HOSPITALREFERRING, ColumnStringDeclarations.REF_ID, ref state, ref county);
                if (isMCDVisible) { FillMcdLookup(state, county.GetDecimal()); }
            }
            else if (refType == (int)ReferringType.EMSReferring)
            {
                var country = _tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.COUNTRY].SafeConvert<int>();
                _model.IsHospitalReferringVisible = false;
                _model.IsEMSReferringVisible = true;
                _model.IsOtherReferringVisible = false;
                // EMS referring always enables the referring county field. The MCD lookup then
                // uses the referring address state and PR_MAIN's REF_COUNTY instead of hospital
                // data.
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue(ColumnStringDeclarations.ISREFCOUNTYENABLE, true);
                if (isMCDVisible) { FillMcdLookup((_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString()), _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal()); }
            }
            else if (refType == (int)ReferringType.OtherReferring)
            {
                _model.IsHospitalReferringVisible = false;
                _model.IsEMSReferringVisible = false;
                _model.IsOtherReferringVisible = true;
                // The city combo is pre-selected only when the referring address has no city yet.
                // The model's return value decides whether the other-city field is shown.
                if (string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.CITY].ToSafeString()))
                {
                    _model.IsReferringOtherCityVisible = _model.SetRefCityComboSelectedItemIfExist(_lookups[LookupStringDeclarations.CITYWITHCOUNTY]);
                }

                if (isMCDVisible) { FillMcdLookup((_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString()), _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal()); }

            }
            var recType = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE].GetDecimal();
            // A null REC_TYPE defaults to hospital receiving and is written back. On this side the
            // looked-up state and county are not used further, and no MCD lookup is filled.
            if (recType == (int)ReceivingType.HospitalReceiving || _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE] == null)
            {
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_TYPE] = (int)ReceivingType.HospitalReceiving;
                _model.IsHospitalReceivingVisible = true;
                _model.IsEMSReceivingVisible = false;
                _model.IsOtherReceivingVisible = false;
                string state = string.Empty;
                string county = string.Empty;
                SetHospitalStateCountyOnLoad(TableStringDeclarations.HOSPITALRECEIVING, ColumnStringDeclarations.REC_ID, ref state, ref county);
            }
            else if (recType == (int)ReceivingType.EmsReceiving)
            {
                _model.IsHospitalReceivingVisible = false;
                _model.IsEMSReceivingVisible = true;
                _model.IsOtherReceivingVisible = false;
            }
            else if (recType == (int)ReceivingType.OtherReceiving)
            {
                _model.IsHospitalReceivingVisible = false;
                _model.IsEMSReceivingVisible = false;
                _model.IsOtherReceivingVisible = true;
                if (string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.CITY].ToSafeString()))
                {
                    // Receiving uses the CITYWITHCOUNTYOTHERREC lookup, which _lookupsRequired
                    // builds from the same city source as the referring list.
                    _model.IsReceivingOtherCityVisible = _model.SetRecCityComboSelectedItemIfExist(_lookups[LookupStringDeclarations.CITYWITHCOUNTYOTHERREC]);
                }
            }
        }

        #endregion

    }
}
