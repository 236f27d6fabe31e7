/*
 * Drives a billing information screen for one patient record. AttachModel loads lookup lists and
 * table rows from the services into the shared Tables dictionary, exposes them on the view model
 * with combo-box and multi-select wrapper properties, and wires change listeners and commands.
 * Each row edit triggers a save: PT_NPP, PR_MAIN and PR_PCS_REASON saves run on new threads, and
 * PR_PAYMENT saves run on the calling thread. A static counter guards these saves, so a save that
 * overlaps another is skipped. PCS reasons live on the row as one delimited ID string, which is
 * reconciled against the saved rows by deletes and inserts. AttachModel must run before any
 * handler or command, because they all read the state it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Linq;
using System.Text;
using System.Threading;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Holds per-record state between AttachModel and the later event handlers and commands. Lookup
    /// lists are kept in _lookups, and the wrapper property getters read them on every call.
    /// </summary>
    public class BillingInformationController : Controller
    {
        /// <summary>
        /// Static, so one counter is shared by every instance. While any save on any controller is
        /// between its increment and decrement, a new save sees a value above 1 and does no work.
        /// </summary>
        private static int threadCount;
        private ChartViewModel _chartViewModel;
        private BillingInformationViewModel _model;
        private IBillingInformationService _billingInformationService;
        private readonly ILookupService _lookupService;
        /// <summary>
        /// Factory that builds a details controller for a given view model and billing record. It
        /// is called anew each time a record is added or opened.
        /// </summary>
        private readonly Func<BillingInformationViewModel, PatientBillingDetails, PatientBillingDetailsController> _lazyPatientBillingDetailsController;
        /// <summary>
        /// The most recently built details controller. Dispose releases it.
        /// </summary>
        private PatientBillingDetailsController _patientBillingDetailsController;
        private decimal? _patientId;
        private decimal? _patientRecordId;
        /// <summary>
        /// Lookup lists keyed by lookup name. The combo-box and multi-select getters index this
        /// dictionary at call time, so replacing an entry changes what they return.
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> _lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Passed to every ChartModel highlight and update call. This class never adds to it
        /// directly.
        /// </summary>
        private List<string> _properties = new List<string>();
        private readonly IView _parentWindow;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// Saved PCS reason rows from the last load. GetAllPcsReason builds the row's ID string
        /// from it, and SavePCSReason compares selections against it.
        /// </summary>
        private DataTable _allPCSReasons;
        private readonly Func<DataTable, NPPHistoryController> _lazyNPPHistoryController;
        private NPPHistoryController _nppHistoryController;

        /// <summary>
        /// Only stores dependencies. No data is loaded until AttachModel runs.
        /// </summary>
        internal BillingInformationController(IBillingInformationService billingInformationService,
                                    ILookupService lookupService,
                                    IView parentWindow,
                                    IMessageBoxService messageBoxService,
                                    Func<BillingInformationViewModel, PatientBillingDetails, PatientBillingDetailsController> lazyPatientBillingDetailsController,
                                    Func<DataTable, NPPHistoryController> lazyNPPHistoryController)
        {
            _billingInformationService = billingInformationService;
            _lookupService = lookupService;
            _lazyPatientBillingDetailsController = lazyPatientBillingDetailsController;
            _parentWindow = parentWindow;
            _messageBoxService = messageBoxService;
            _lazyNPPHistoryController = lazyNPPHistoryController;
        }

        /// <summary>
        /// Order matters: lookups and tables are filled before they are exposed to the model,
        /// wrapper properties are added after the tables exist, and listeners are attached last, so
        /// the setup writes here do not start saves.
        /// </summary>
        public void AttachModel(BillingInformationViewModel model,
            decimal patientId,
            decimal prid,
            TableRow prMain,
            ChartViewModel chartViewModel,
            Dictionary<string, pelsaZo.Data.Repositories.TableRow> tables)
        {
            Tables = tables;
            _model = model;
            // The chart model is fetched by record id from the current context, not passed in.
            _model.ChartModel = OptiMobileContext.Current.GetChartModel(prid);
            _patientId = patientId;
            _patientRecordId = prid;
            _chartViewModel = chartViewModel;
            _lookups[LookupStringDeclarations.NPP] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.NPP));
            _lookups[LookupStringDeclarations.CONSENT] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.CONSENT));
            _lookups[LookupStringDeclarations.PRIMARYPAYMETHOD] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.PRIMARYPAYMETHOD));
            _lookups[LookupStringDeclarations.PCSPROVIDER] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.PCSPROVIDER));
            _lookups[LookupStringDeclarations.PCSREASON] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.PCSREASON));
            _lookups[LookupStringDeclarations.X12PAYERTYPE] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.X12PAYERTYPE));
            _lookups[LookupStringDeclarations.REASONIFT] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.REASONIFT));
            // The prior-authorization list comes from the billing service for this record, not
            // from the lookup service. The add, open and delete commands reload it.
            _lookups[LookupStringDeclarations.PRIORAUTH] = new ObservableCollection<object>(_billingInformationService.GetPriorAuthorizationDetails(_patientRecordId));

            Tables[TableStringDeclarations.PT_NPP] = _billingInformationService.GetEditableNppDetails(_patientRecordId);
            // A PR_PAYMENT row already supplied in tables is kept; it is fetched only when the
            // entry is null.
            if (Tables[TableStringDeclarations.PR_PAYMENT] == null)
            {
                Tables[TableStringDeclarations.PR_PAYMENT] = _billingInformationService.GetPrimaryPaymentDetails(_patientRecordId);
            }
            Tables[TableStringDeclarations.PR_PCS_REASON] = _billingInformationService.GetEditablePCSReason(_patientRecordId);
            // PRID is written and then accepted before the saved reasons are loaded, and the
            // change listener is attached only later in this method.
            Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.PRID] = _patientRecordId;
            Tables[TableStringDeclarations.PR_PCS_REASON].AcceptChanges();
            _allPCSReasons = _billingInformationService.GetPCSReason(_patientRecordId);
            // The ID column holds every saved reason ID joined by the delimiter, which is the
            // format the multi-select property and SavePCSReason both parse.
            Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.ID] = GetAllPcsReason();

            Tables.ForEach(t => _model.Tables.AddTableProperty(t.Key, t.Value));
            _lookups.ForEach(t => _model.Lookups.AddLookupsProperty(t.Key, t.Value));

            // The NPP picker is shown only when the lookup has more than one entry; with zero or
            // one entry it stays hidden.
            if (_lookups[LookupStringDeclarations.NPP] != null)
                _model.IsNppVisible = _lookups[LookupStringDeclarations.NPP].Count > 1;

            GetBillingDetails();
            AddComboBoxProperty();
            AddMultipleSelectionProperty();

            // Each listener ties one table row to its save handler, so any property change on that
            // row starts a save.
            AddWeakEventListener(Tables[TableStringDeclarations.PT_NPP], OnChangedPT_NPP);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_MAIN], OnChangedPR_MAIN);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_PAYMENT], OnChangedPR_PAYMENT);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_PCS_REASON], OnChangedPR_PCSREASON);

            // The value is trimmed before the compare, so " 1 " also shows the primary pay method;
            // null, empty or any other value hides it.
            if (Tables[TableStringDeclarations.SERVICES]["PT_METHODOFPAYMENT"].ToSafeString().Trim().Equals("1"))
            {
                _model.IsPrimaryPayMethodVisible = true;
            }
            else
            {
                _model.IsPrimaryPayMethodVisible = false;
            }

            _model.NewBillingInformationCommand = new RelayCommand<BillingInformationViewModel>(command => NewBillingInformationCommand());
            // Open and delete can run only while a billing record is selected.
            _model.OpenBillingInformationCommand = new RelayCommand<PatientNeonatalViewModel>(command => OpenBillingInformationCommand(), command => CanOpenBillingInformationCommand());
            _model.DeleteBillingInformationCommand = new RelayCommand<PatientNeonatalViewModel>(command => DeleteBillingInformationCommand(), command => CanDeleteBillingInformationCommand());
            _model.MouseDoubleClickCommand = new RelayCommand<OtherPatientInfoViewModel>(command => MouseDoubleClickCommand());
            // The can-run check for NPP history queries the service each time it is evaluated.
            _model.NppHistoryCommand = new RelayCommand<BillingInformationViewModel>(command => OpenNPPHistoryInformationCommand(), command => CanShowNppHistoryInformationCommand());
        }

        /// <summary>
        /// Opens the selected record on double click. Clicks with no selection do nothing.
        /// </summary>
        private void MouseDoubleClickCommand()
        {
            if (_model.SelectedPatientBillingInformation != null)
            {
                OpenBillingInformationCommand();
            }
        }
        #region OnChangeEvents

        /// <summary>
        /// Starts the save on a new thread and highlights at once, so the highlight does not wait
        /// for the database.
        /// </summary>
        private void OnChangedPT_NPP(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SaveNppTableRowThread).Start();
            _model.ChartModel.OnChangeHighlightProperty(sender, args, _properties);
        }

        /// <summary>
        /// Changes are ignored unless the billing view is current. A null args or empty property
        /// name takes the highlight path.
        /// </summary>
        private void OnChangedPR_MAIN(object sender, PropertyChangedEventArgs args)
        {
            if (_chartViewModel.CurrentView is BillingInformationViewModel)
            {
                new Thread(SavePatientRecordTableRowThread).Start();
                var propertyName = string.Empty;
                if (!string.IsNullOrEmpty(args?.PropertyName))
                {
                    propertyName = args.PropertyName;
                }

                // A change to PRID or PTID, in any letter case, triggers the full PR_MAIN update;
                // any other column is only highlighted.
                if (propertyName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase) ||
                    propertyName.Equals(ColumnStringDeclarations.PTID, StringComparison.InvariantCultureIgnoreCase))
                {
                    _model.ChartModel.OnPrMainUpdate(_properties, Tables[TableStringDeclarations.PR_MAIN]);
                }
                else
                {
                    _model.ChartModel.OnChangeHighlightProperty(sender, args, _properties);
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one saves on the calling thread before highlighting. The
        /// highlight is given the PR_PAYMENT row rather than the sender.
        /// </summary>
        private void OnChangedPR_PAYMENT(object sender, PropertyChangedEventArgs args)
        {
            if (_chartViewModel.CurrentView is BillingInformationViewModel)
            {
                SavePrimaryPayMethodTableRowThread();
                _model.ChartModel.OnChangeHighlightProperty(Tables[TableStringDeclarations.PR_PAYMENT], args, _properties);
                _model.ChartModel.OnPrMainUpdate(_properties, Tables[TableStringDeclarations.PR_PAYMENT]);
            }
        }

        /// <summary>
        /// Reconciles the whole reason selection on a new thread, whatever property changed.
        /// </summary>
        private void OnChangedPR_PCSREASON(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SavePCSReason).Start();
        }

        #endregion

        #region Save

        /// <summary>
        /// Save pt_npp data into db.
        /// </summary>
        private void SaveNppTableRowThread(object obj)
        {
            // Only the first concurrent save does work; the decrement at the end runs whether or
            // not it did.
            if (Interlocked.Increment(ref threadCount) == 1)
            {
                // An ID of zero with a stored SQL key means the NPP choice was cleared. The saved
                // row is deleted and the key is nulled so that a later choice is inserted anew.
                if (Tables[TableStringDeclarations.PT_NPP][ColumnStringDeclarations.ID].GetDecimal().Equals(decimal.Zero) && Tables[TableStringDeclarations.PT_NPP][ColumnStringDeclarations.SQL_PT_NPP_ID].GetDecimal() != decimal.Zero)
                {
                    _billingInformationService.DeleteRow(Tables[TableStringDeclarations.PT_NPP]);

                    // The key reset is wrapped in IsStopRaiseChange so that the write is not meant
                    // to fire the row's change listener and start another save.
                    Tables[TableStringDeclarations.PT_NPP].IsStopRaiseChange = true;
                    Tables[TableStringDeclarations.PT_NPP][ColumnStringDeclarations.SQL_PT_NPP_ID] = null;
                    Tables[TableStringDeclarations.PT_NPP].IsStopRaiseChange = false;
                }
                else if (Tables[TableStringDeclarations.PT_NPP][ColumnStringDeclarations.ID].GetDecimal() != decimal.Zero)
                {
                    Tables[TableStringDeclarations.PT_NPP].IsStopRaiseChange = true;
                    Tables[TableStringDeclarations.PT_NPP][ColumnStringDeclarations.PTID] = _patientId;
                    Tables[TableStringDeclarations.PT_NPP][ColumnStringDeclarations.PRID] = _patientRecordId;
                    Tables[TableStringDeclarations.PT_NPP][ColumnStringDeclarations.DT_GIVEN] = DateTime.Now;
                    _billingInformationService.SavePatientDetails(Tables[TableStringDeclarations.PT_NPP], ColumnStringDeclarations.SQL_PT_NPP_ID, TableStringDeclarations.PT_NPP, string.Empty);
                    Tables[TableStringDeclarations.PT_NPP].IsStopRaiseChange = false;
                }
            }

            Interlocked.Decrement(ref threadCount);
        }

        /// <summary>
        /// Despite the name, this runs on the caller's thread. The finally block keeps the counter
        /// balanced even if the save throws.
        /// </summary>
        private void SavePrimaryPayMethodTableRowThread()
        {
            try
            {
                if (Interlocked.Increment(ref threadCount) == 1)
                {
                    // PRID is set while change raising is stopped, so stamping the key does not
                    // re-enter OnChangedPR_PAYMENT.
                    Tables[TableStringDeclarations.PR_PAYMENT].IsStopRaiseChange = true;
                    Tables[TableStringDeclarations.PR_PAYMENT][ColumnStringDeclarations.PRID] = _patientRecordId;
                    _billingInformationService.SavePatientDetails(Tables[TableStringDeclarations.PR_PAYMENT], "SQL_PR_PAYMENT_ID", TableStringDeclarations.PR_PAYMENT, "");
                    Tables[TableStringDeclarations.PR_PAYMENT].IsStopRaiseChange = false;
                }
            }
            finally
            {
                Interlocked.Decrement(ref threadCount);
            }
        }

        /// <summary>
        /// Saves the whole PR_MAIN row, passing SQL_PR_MAIN_ID as both the key column and the last
        /// argument.
        /// </summary>
        private void SavePatientRecordTableRowThread(object obj)
        {
            if (Interlocked.Increment(ref threadCount) == 1)
            {
                _billingInformationService.SavePatientDetails(Tables[TableStringDeclarations.PR_MAIN], ColumnStringDeclarations.SQL_PR_MAIN_ID, TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID);
            }

            Interlocked.Decrement(ref threadCount);
        }

        /// <summary>
        /// Makes the saved reasons match the delimited selection on the row. For example, with
        /// saved IDs 2 and 5 and a selection of 5 and 9, reason 2 is deleted, 9 is inserted, 5 is
        /// left alone, and the row ends up holding 5 and 9.
        /// </summary>
        private void SavePCSReason(object obj)
        {
            if (Interlocked.Increment(ref threadCount) == 1)
            {
                // Change raising stays off for the whole reconcile, because the row's ID and key
                // columns are reused as scratch fields for each delete and insert.
                Tables[TableStringDeclarations.PR_PCS_REASON].IsStopRaiseChange = true;

                // Reloaded first so the comparison uses what is stored now, not the state from
                // AttachModel.
                _allPCSReasons = _billingInformationService.GetPCSReason(_patientRecordId);
                // Empty entries are dropped, so the trailing delimiter from GetAllPcsReason does
                // not yield a blank ID.
                var pcsReason = Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.ID].ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.PRID] = _patientRecordId;
                _allPCSReasons.Rows.Cast<DataRow>().ForEach(r =>
                    {
                        // A saved reason is deleted only when no selected ID matches its ID text.
                        // Its key and ID are copied into the row so DeletePCSReason targets that
                        // one record.
                        if (pcsReason.Where(n => n == r[ColumnStringDeclarations.ID].ToSafeString()).Count().Equals(0) && (r[ColumnStringDeclarations.SQL_PR_PCS_REASON_ID] != null))
                        {
                            Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.SQL_PR_PCS_REASON_ID] = r[ColumnStringDeclarations.SQL_PR_PCS_REASON_ID];
                            Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                            _billingInformationService.DeletePCSReason(Tables[TableStringDeclarations.PR_PCS_REASON]);
                        }
                    });

                pcsReason.ForEach(v =>
                    {
                        // Only IDs not already saved are inserted. The key is nulled so that the
                        // insert does not reuse the key left by a delete.
                        if (_allPCSReasons.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.ID].ToSafeString() == v).Count().Equals(0))
                        {
                            Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.ID] = v;
                            Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.SQL_PR_PCS_REASON_ID] = null;
                            _billingInformationService.InsertPCSReason(Tables[TableStringDeclarations.PR_PCS_REASON]);
                        }
                    });

                // Reloads after the changes so the row's ID string shows stored order and content,
                // then raises REASONVALUE so the multi-select refreshes.
                _allPCSReasons = _billingInformationService.GetPCSReason(_patientRecordId);
                Tables[TableStringDeclarations.PR_PCS_REASON][ColumnStringDeclarations.ID] = GetAllPcsReason();
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PCS_REASON).RaisePropertyChangedEvent(PropertyStringDeclarations.REASONVALUE);
                Tables[TableStringDeclarations.PR_PCS_REASON].IsStopRaiseChange = false;
            }

            Interlocked.Decrement(ref threadCount);
        }

        #endregion

        #region DynamicModels

        /// <summary>
        /// Each call binds one lookup to one column. CONSENT backs both HIPAA_CONSENT and
        /// CMN_CONSENT on PR_MAIN, and four pickers sit on PR_PAYMENT.
        /// </summary>
        private void AddComboBoxProperty()
        {
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PT_NPP, PropertyStringDeclarations.NPPVALUE, LookupStringDeclarations.NPP, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.CONSENTVALUE, LookupStringDeclarations.CONSENT, ColumnStringDeclarations.HIPAA_CONSENT);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.MEDICALNECESSITYVALUE, LookupStringDeclarations.CONSENT, ColumnStringDeclarations.CMN_CONSENT);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_PAYMENT, PropertyStringDeclarations.PRIMARYPAYMETHODVALUE, LookupStringDeclarations.PRIMARYPAYMETHOD, ColumnStringDeclarations.PRIMARY_PAYMETHOD);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_PAYMENT, PropertyStringDeclarations.PCSPROVIDERVALUE, LookupStringDeclarations.PCSPROVIDER, ColumnStringDeclarations.PHYSICIAN_CERT_SIGNED_BY);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_PAYMENT, PropertyStringDeclarations.PRIORAUTHVALUE, LookupStringDeclarations.PRIORAUTH, ColumnStringDeclarations.AUTHORIZATION_PAYOR);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_PAYMENT, PropertyStringDeclarations.X12PAYERTYPEVALUE, LookupStringDeclarations.X12PAYERTYPE, ColumnStringDeclarations.X12_PAYER_TYPE);
            AddPropertyForComboBox(_model.Tables, TableStringDeclarations.PR_MAIN, PropertyStringDeclarations.REASONIFTVALUE, LookupStringDeclarations.REASONIFT, ColumnStringDeclarations.REASONIFT);
        }

        private void AddMultipleSelectionProperty()
        {
            // Only PCS reasons use multi-select; the selection is stored in the ID column as a
            // delimited string.
            AddPropertyForMultipleSelection(_model.Tables, TableStringDeclarations.PR_PCS_REASON, PropertyStringDeclarations.REASONVALUE, LookupStringDeclarations.PCSREASON, ColumnStringDeclarations.ID);
        }

        /// <summary>
        /// Appends the delimiter after every ID, including the last. For example, rows 3 and 7 give
        /// 3, delimiter, 7, delimiter; with no rows the result is empty.
        /// </summary>
        private string GetAllPcsReason()
        {
            var pcsReasons = new StringBuilder();
            foreach (var row in _allPCSReasons.Rows)
            {
                pcsReasons.Append(((DataRow)row)[ColumnStringDeclarations.ID].ToSafeString());
                pcsReasons.Append(StringDeclarations.StringDelimiter);
            }

            return pcsReasons.ToString();
        }

        private void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            // Names are uppercased so that the model and lookup keys match however the caller
            // cased them.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();

            tables.GetValue<DynamicModel>(tableName).Property(propertyName, typeof(IEnumerable),
                () =>
                {
                    // The getter reparses the stored string on each read. Blank or whitespace
                    // storage gives an empty list.
                    var dataSave = Tables[tableName].Value<object>(lookupForProperty).ToSafeString();
                    if (string.IsNullOrWhiteSpace(dataSave))
                    {
                        return new List<LookupValue>();
                    }

                    // Each piece is trimmed and matched to the first lookup whose Value compares
                    // equal. Pieces with no match are dropped, so stored "4" and "x" with only 4
                    // in the lookup yield one item.
                    return dataSave.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Select(v => _lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(v))).Where(l => l != null).ToArray();
                },
                s =>
                {
                    // The setter joins values without a trailing delimiter, and a null selection
                    // stores an empty string. Entries with a null Value are skipped.
                    Tables[tableName][lookupForProperty] = s != null ? (s as IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString()).Join(StringDeclarations.StringDelimiter) : string.Empty;
                });
        }

        /// <summary>
        /// Wraps a raw column as a LookupValue-typed property so a combo box can bind to lookup
        /// objects while the row keeps the plain value.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();

            // The table model is found by matching the uppercased name against the model's
            // property names.
            var tableProperty = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();
            var table = tableProperty.Getter(tables) as DynamicModel;
            
            table.Property(propertyName, typeof(LookupValue),
                () =>
                {
                    // Returns the first lookup entry whose Value compares equal to the column, or
                    // null when none matches.
                    return _lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault();
                },
                s =>
                {
                    // A null selection stores null. Both the wrapper and the raw column name are
                    // raised so bindings to either one refresh.
                    Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        #endregion

        #region DbTableEvents
        /// <summary>
        /// Opens the details window for a blank record tied to this patient and record. When
        /// ShowWindow returns, the list and prior-authorization lookup are reloaded to pick up
        /// anything saved there.
        /// </summary>
        private void NewBillingInformationCommand()
        {
            var patientBillingDetails = new PatientBillingDetails();
            patientBillingDetails.PatientId = _patientId;
            patientBillingDetails.PatientRecordId = _patientRecordId;
            patientBillingDetails.IsNewBillingRecord = true;

            _patientBillingDetailsController = _lazyPatientBillingDetailsController(_model, patientBillingDetails);
            _patientBillingDetailsController.ShowWindow(StringDeclarations.BillingInformationTitle + "New", _parentWindow);
            GetBillingDetails();
            var priorAuth = new ObservableCollection<object>(_billingInformationService.GetPriorAuthorizationDetails(_patientRecordId));
            // The lookup entry is replaced in both places. The PRIORAUTHVALUE getter reads
            // _lookups at call time, so raising the event then re-resolves the payor against the
            // new list.
            _lookups[LookupStringDeclarations.PRIORAUTH] = priorAuth;
            _model.Lookups.SetValue<ObservableCollection<object>>(LookupStringDeclarations.PRIORAUTH, priorAuth);
            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PAYMENT).RaisePropertyChangedEvent(PropertyStringDeclarations.PRIORAUTHVALUE);
        }

        private void GetBillingDetails()
        {
            // Replaces the whole collection rather than editing it, so the bound list and its
            // items are fresh after each call.
            var billlingDetailsList = new ObservableCollection<PatientBillingDetails>(_billingInformationService.GetBillingInformation(_patientRecordId));
            _model.PatientBillingInformation = billlingDetailsList;          
        }

        private DataTable GetNPPHistoryDetails()
        {
            return _billingInformationService.GetNPPHistoryInformation(_patientRecordId);
        }

        /// <summary>
        /// Returns the Display of the one lookup entry whose value text equals value, or an empty
        /// string when value is blank.
        /// </summary>
        private string GetDisplayValue(string lookUpTableName, string value)
        {
            if ((!string.IsNullOrWhiteSpace(value.ToSafeString())))
            {
                return ((_lookups[lookUpTableName].SingleOrDefault(l => (l as LookupValue).Value.ToSafeString() == value)) as LookupValue).Display;
            }

            return string.Empty;
        }

        /// <summary>
        /// Same refresh sequence as the add command, but it edits the selected record.
        /// </summary>
        private void OpenBillingInformationCommand()
        {
            _patientBillingDetailsController = _lazyPatientBillingDetailsController(_model, _model.SelectedPatientBillingInformation);
            _patientBillingDetailsController.ShowWindow(StringDeclarations.BillingInformationTitle + "Open/Edit", _parentWindow);
            GetBillingDetails();
            var priorAuth = new ObservableCollection<object>(_billingInformationService.GetPriorAuthorizationDetails(_patientRecordId));
            _lookups[LookupStringDeclarations.PRIORAUTH] = priorAuth;
            _model.Lookups.SetValue<ObservableCollection<object>>(LookupStringDeclarations.PRIORAUTH, priorAuth);
            _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PAYMENT).RaisePropertyChangedEvent(PropertyStringDeclarations.PRIORAUTHVALUE);
        }

        private void OpenNPPHistoryInformationCommand()
        {
            // History is loaded when the command runs and handed to a new history controller.
            _nppHistoryController = _lazyNPPHistoryController(GetNPPHistoryDetails());
            _nppHistoryController.ShowNewWindow(_parentWindow, "NPP History");
        }

        private bool CanOpenBillingInformationCommand()
        {
            if (_model.SelectedPatientBillingInformation != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The delete runs only after the user answers Yes. Then the list and the
        /// prior-authorization lookup are reloaded, because the deleted record may have fed that
        /// lookup.
        /// </summary>
        private void DeleteBillingInformationCommand()
        {
            if (_messageBoxService.ShowYesNo(
                StringDeclarations.DeleteConfirmation,
                MessageDeclarations.DeleteRecordMessage,
                CustomDialogIcon.Information).Equals(CustomDialogResult.Yes))
            {
                // Relies on the can-run check having ensured a selection. BillingId is cast to
                // decimal here.
                _billingInformationService.DeleteBillingDetails((decimal)_model.SelectedPatientBillingInformation.BillingId);
                GetBillingDetails();
                var priorAuth = new ObservableCollection<object>(_billingInformationService.GetPriorAuthorizationDetails(_patientRecordId));
                _lookups[LookupStringDeclarations.PRIORAUTH] = priorAuth;
                _model.Lookups.SetValue<ObservableCollection<object>>(LookupStringDeclarations.PRIORAUTH, priorAuth);
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PAYMENT).RaisePropertyChangedEvent(PropertyStringDeclarations.PRIORAUTHVALUE);
            }
        }

        private bool CanDeleteBillingInformationCommand()
        {
            if (_model.SelectedPatientBillingInformation != null)
            {
                return true;
            }

            return false;
        }

        private bool CanShowNppHistoryInformationCommand()
        {
            var data = GetNPPHistoryDetails();
            // A null table makes the lifted comparison false, so both null and zero rows hide the
            // history. ISShowNPPHistory is updated as a side effect of each evaluation.
            _model.ISShowNPPHistory = data?.Rows.Count > 0;
            return _model.ISShowNPPHistory;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Base disposal and release of the last details controller happen only on explicit
            // disposal, not on the finalizer path.
            if (disposing)
            {
                base.Dispose(disposing);
                if (_patientBillingDetailsController != null)
                {
                    _patientBillingDetailsController.Dispose();
                }
            }
        }
    }
}
