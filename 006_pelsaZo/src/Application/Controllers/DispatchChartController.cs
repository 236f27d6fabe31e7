/*
 * Keeps the dispatch page of a patient chart in step with its backing rows and with the database.
 * AttachEvent must run first: it stores the chart's rows, view model and lookups, loads reference
 * tables, fetches the PR_DISPO, PR_DISPO_RELEASE_REASON and PR_MAIN_EXT rows for the chart's PRID,
 * and hooks change listeners on those rows and on PR_MAIN and PR_SPEC_CARE_PROVIDER. Each listener
 * derives dependent values from the edited column, such as the dispatch complaint, reference mode,
 * disposition codes, odometer totals and the unit list for a base site. It then starts a new
 * thread that saves the row through the chart service. PR_MAIN and multi-row saves wait on the
 * view model's changed gate and are serialized by a static lock that all instances share. The
 * controller brackets its own writes to a row by setting IsStopRaiseChange to true and then back
 * to false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using Page = pelsaZo.Framework.Dynamic.Views.Page;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Class DispatchChartController.
    /// </summary>
    ///<seealso cref="pelsaZo.Framework.Controller" />
    public class DispatchChartController : Controller
    {
        /// <summary>
        /// The thread count
        /// </summary>
        private static int threadCount;

        /// <summary>
        /// Serializes table row saves
        /// </summary>
        private static readonly object saveTableRowLock = new object();

        /// <summary>
        /// The tables
        /// </summary>
        private Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();

        /// <summary>
        /// The table dictionary
        /// </summary>
        private Dictionary<string, ObservableCollection<DynamicTableDefinition>> _tableDictionary;

        /// <summary>
        /// The lookups
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> _lookups;

        /// <summary>
        /// All unit type
        /// </summary>
        private DataTable AllUnitType;

        /// <summary>
        /// Odometer columns
        /// </summary>
        private string[] odometerColumns = { ColumnStringDeclarations.LPM_START, ColumnStringDeclarations.LPM_ATREF, ColumnStringDeclarations.LPM_ATREC, ColumnStringDeclarations.LPM_END };

        /// <summary>
        /// The units
        /// </summary>
        private DataTable Units;

        /// <summary>
        /// The chart service
        /// </summary>
        private IChartService _chartService;

        /// <summary>
        /// The dispositions columns
        /// </summary>
        private string[] dispositionColumns = { ColumnStringDeclarations.UNIT_DISPOSITION, ColumnStringDeclarations.CREW_DISPOSITION, ColumnStringDeclarations.PATIENT_EVALUATION, ColumnStringDeclarations.TRANSPORT_DISPOSITION };

        /// <summary>
        /// The view model
        /// </summary>
        private ChartViewModel _viewModel;

        /// <summary>
        /// The is dispatch identifier changed
        /// </summary>
        private bool IsDispatchIdChanged;

        /// <summary>
        /// The messenger
        /// </summary>
        private readonly IMessenger _messenger;

        /// <summary>
        /// The message box service
        /// </summary>
        private IMessageBoxService _messageBoxService;

        /// <summary>
        /// All units
        /// </summary>
        private DataTable allUnits;

        /// <summary>
        /// The tb pr response
        /// </summary>
        private DataTable tb_PrResponse;

        /// <summary>
        /// The non emergent
        /// </summary>
        private const string _nonEmergent = "Non-Emergent";

        /// <summary>
        /// The emergent immediate response
        /// </summary>
        private const string _emergentImmediateResponse = "Emergent (Immediate Response)";

        /// <summary>
        /// The thread count
        /// </summary>
        private static int threadCount1;

        /// <summary>
        /// The update left panel
        /// </summary>
        internal Action UpdateLeftPanel = () => { };

        /// <summary>
        /// Defaults to an empty delegate, as UpdateLeftPanel does, so an owner can assign a handler
        /// without this class checking for null first.
        /// </summary>
        internal Action<string> UpdateDispatchInformation = (value) => { };

        /// <summary>
        /// The highlighted properties
        /// </summary>
        private List<string> _properties = new List<string>();

        /// <summary>
        /// The current page group
        /// </summary>
        private string currentPageGroup = string.Empty;

        /// <summary>
        /// The multi selected values
        /// </summary>
        private Dictionary<string, DataTable> multiSelectedValues = new Dictionary<string, DataTable>();

        /// <summary>
        /// Determines whether the response code is visible for the selected unit
        /// </summary>
        private Func<Dictionary<string, TableRow>, DataTable, bool> isVisibleRespnse = (alltables, allunittype) =>
        {
            // With no unit table the response code is hidden. AttachEvent passes allUnits, the
            // UNITS table, as allunittype.
            if (allunittype != null)
            {
                // Matches the unit whose UNIT_ID text equals PR_MAIN's UNIT_ID text, so a decimal
                // 12 and an int 12 still match. PR_MAIN must be present in the dictionary, or the
                // indexer throws.
                DataRow unitRow = allunittype.Rows.Cast<DataRow>().FirstOrDefault(r => r[ColumnStringDeclarations.UNIT_ID].ToSafeString() == alltables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_ID].ToSafeString());
                if (unitRow == null)
                {
                    // An empty or unknown UNIT_ID finds no row, so the response code stays
                    // visible.
                    return true;
                }

                // Visible only when the unit's RESPONSECODE is 1. For example, unit 12 with
                // RESPONSECODE 0 hides the field.
                return unitRow["RESPONSECODE"].GetDecimal() == 1;
            }

            return false;
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="DispatchChartController"/> class.
        /// </summary>
        /// <param name="messenger">The messenger.</param>
        /// <param name="messageBoxService">The message box service.</param>
        public DispatchChartController(IMessenger messenger, IMessageBoxService messageBoxService)
        {
            _messenger = messenger;
            _messageBoxService = messageBoxService;
            // Every object message sent to this controller calls UpdateData. A non-null message
            // only re-raises the odometer change events and does not recompute them.
            _messenger.Register<object>(this, UpdateData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unregistering removes the messenger's reference to this instance, so UpdateData
                // is no longer called after disposal. The base dispose runs only on this disposing
                // path.
                _messenger.Unregister<object>(this);
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Attach events for dispatch page when loaded
        /// </summary>
        /// <param name="tables">Tables in the context</param>
        /// <param name="chartService">Chart service</param>
        /// <param name="model">View model</param>
        /// <param name="tableDictionary">Dynamic table list</param>
        /// <param name="lookups">Look up values</param>
        public void AttachEvent(Dictionary<string, TableRow> tables, IChartService chartService, ChartViewModel model, Dictionary<string, ObservableCollection<DynamicTableDefinition>> tableDictionary, Dictionary<string, ObservableCollection<object>> lookups)
        {
            using (Tracer tracer = new Tracer("DispatchChartController-AttachEvent"))
            {
                // The highlight list is replaced on each attach, so highlights from an earlier
                // chart are not carried over.
                _properties = new List<string>();
                _viewModel = model;
                _tables = tables;
                _tableDictionary = tableDictionary;
                _lookups = lookups;
                _chartService = chartService;
                // The UNITS and TB_PRRESPONSE_CODES tables are read once per attach with no filter
                // criteria and cached for the handlers below.
                allUnits = _chartService.GetDataTable(TableStringDeclarations.UNITS, new Dictionary<string, object>());
                tb_PrResponse = _chartService.GetDataTable("TB_PRRESPONSE_CODES", new Dictionary<string, object>());
                Units = _chartService.DataTableUnits;
                AllUnitType = _chartService.DataTableUnitType;
                // VEHCGPS holds the vehicle position as two comma-separated parts. For example,
                // "40.1,-75.2" gives LEFTGPS "40.1" and RIGHTGPS "-75.2". SaveTableRowThread joins
                // the two parts again before it saves. A value with no comma leaves both parts
                // untouched.
                if (_tables.ContainsKey(TableStringDeclarations.PR_MAIN) && _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VEHCGPS].ToSafeString().Contains(','))
                {
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LEFTGPS] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VEHCGPS].ToSafeString().Split(',')[0];
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.RIGHTGPS] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VEHCGPS].ToSafeString().Split(',')[1];
                }
                // The computed property is added only if it is not already there, so a second
                // AttachEvent does not register it twice. Each read of the property calls
                // SetDispositionVisibility again.
                if (_viewModel.Properties.Properties.Where(p => p.Name.Equals(PropertyStringDeclarations.ISVISIBLEDISPOSITION, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                {
                    _viewModel.Properties.Property<bool>(PropertyStringDeclarations.ISVISIBLEDISPOSITION, () => SetDispositionVisibility(), d => { });
                }
                // Each read evaluates isVisibleRespnse against the cached UNITS table.
                // OnChangedPR_MAIN raises this property when UNIT_ID changes, so the view re-reads
                // it.
                if (_viewModel.Properties.Properties.Where(p => p.Name.Equals("ISVISIBLERESPONSECODE", StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                {
                    _viewModel.Properties.Property<bool>("ISVISIBLERESPONSECODE", () => isVisibleRespnse(_tables, allUnits), d => { });
                }

                // These three rows are looked up by the chart's PRID and replace any rows already
                // held under these keys.
                _tables[TableStringDeclarations.PR_DISPO] = _chartService.GetTableRow(TableStringDeclarations.PR_DISPO, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _viewModel.ChartDetails.PRID } });
                _tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON] = _chartService.GetTableRow(TableStringDeclarations.PR_DISPO_RELEASE_REASON, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _viewModel.ChartDetails.PRID } });
                _tables[TableStringDeclarations.PR_MAIN_EXT] = _chartService.GetTableRow(TableStringDeclarations.PR_MAIN_EXT, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _viewModel.ChartDetails.PRID } });
                // The chart's PRID is written onto each row, whatever GetTableRow returned, so a
                // later save carries the right key.
                _tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON][ColumnStringDeclarations.PRID] = _viewModel.ChartDetails.PRID;
                _tables[TableStringDeclarations.PR_DISPO][ColumnStringDeclarations.PRID] = _viewModel.ChartDetails.PRID;
                _tables[TableStringDeclarations.PR_MAIN_EXT][ColumnStringDeclarations.PRID] = _viewModel.ChartDetails.PRID;
                // Each listener is removed before it is added, so a repeated AttachEvent leaves
                // exactly one subscription per row and handler. The two dispo rows go to
                // OnChanged_SaveTableRow, which passes them to SaveDispositionDetails.
                RemoveWeakEventListener(_tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON], OnChanged_SaveTableRow);
                AddWeakEventListener(_tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON], OnChanged_SaveTableRow);
                RemoveWeakEventListener(_tables[TableStringDeclarations.PR_DISPO], OnChanged_SaveTableRow);
                AddWeakEventListener(_tables[TableStringDeclarations.PR_DISPO], OnChanged_SaveTableRow);
                // PR_SPEC_CARE_PROVIDER may hold several rows for one chart, so it uses the
                // multi-row save path. Its key must already be in the tables dictionary.
                RemoveWeakEventListener(_tables[TableStringDeclarations.PR_SPEC_CARE_PROVIDER], OnChanged_SaveDataTable);
                AddWeakEventListener(_tables[TableStringDeclarations.PR_SPEC_CARE_PROVIDER], OnChanged_SaveDataTable);
                // The page group is captured here. OnChanged_SaveDataTable uses this snapshot,
                // while SaveDataTableThread reads the view model's current page group when it
                // runs.
                currentPageGroup = model.CurrentPageGroup;

                // PR_MAIN and PR_MAIN_EXT each get their own handler. The PR_MAIN handler holds
                // most of the derived-value logic.
                RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN], OnChangedPR_MAIN);
                AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN], OnChangedPR_MAIN);
                RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN_EXT], OnChangedPR_MAIN_EXT);
                AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN_EXT], OnChangedPR_MAIN_EXT);
                // BASE_ID is written back through the row's indexer after OnChangedPR_MAIN is
                // attached. If that setter raises a change, the handler's BASE_ID branch runs and
                // the UNIT lookup is filtered for the chart's current base.
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.BASE_ID] = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.BASE_ID];
            }
        }

        private void OnChangedPR_MAIN_EXT(object sender, PropertyChangedEventArgs args)
        {
            // The check here uses TableName, while SavePR_MAIN_EXT checks TableAliasName. Each
            // change starts its own save thread, and the highlight runs whether or not a save
            // started.
            if ((sender as TableRow).TableName.Equals(TableStringDeclarations.PR_MAIN_EXT))
            {
                new Thread(new ParameterizedThreadStart(SavePR_MAIN_EXT)).Start(sender);
            }
            _viewModel.OnChangeHighlightProperty?.Invoke(sender, args, this._properties);
        }

        private void SavePR_MAIN_EXT(object obj)
        {
            // Locking on the instance queues this controller's PR_MAIN_EXT saves one behind
            // another. This lock is separate from saveTableRowLock, so these saves can overlap
            // PR_MAIN saves.
            lock (this)
            {
                try
                {
                    if (obj != null)
                    {
                        var row = obj as TableRow;
                        var tableName = row.TableAliasName;
                        var identityColumn = row.IdentityColumn;
                        if (tableName.Equals(TableStringDeclarations.PR_MAIN_EXT))
                        {
                            // KEY is fixed to "unit_capability" before each save. A null VALUE
                            // deletes the row instead of saving it, so clearing the field removes
                            // the stored capability.
                            _tables[TableStringDeclarations.PR_MAIN_EXT].IsStopRaiseChange = true;
                            _tables[TableStringDeclarations.PR_MAIN_EXT]["KEY"] = "unit_capability";
                            if (_tables[TableStringDeclarations.PR_MAIN_EXT]["VALUE"] != null)
                            {
                                _chartService.SaveTableRow(_tables[TableStringDeclarations.PR_MAIN_EXT], TableStringDeclarations.PR_MAIN_EXT, identityColumn, string.Empty);
                            }
                            else
                            {
                                _chartService.DeleteRow(_tables[TableStringDeclarations.PR_MAIN_EXT], TableStringDeclarations.PR_MAIN_EXT);
                            }
                            _tables[TableStringDeclarations.PR_MAIN_EXT].IsStopRaiseChange = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged to file only and not rethrown. An exception left unhandled
                    // on a thread created with new Thread would end the process.
                    LogManager.GetLogger(LogType.FileOnly).Error("PR_MAIN_EXT encountered an error while saving.", ex);
                }
            }
        }

        /// <summary>
        ///To set disposition visibility
        /// </summary>
        private bool SetDispositionVisibility()
        {
            // Raising is stopped on both dispo rows while the ISVISIBLEDISPOSITION flag is written
            // onto them.
            _tables[TableStringDeclarations.PR_DISPO].IsStopRaiseChange = true;
            _tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON].IsStopRaiseChange = true;
            bool isVisible = false;
            // The service setting decides visibility: "1" shows the disposition section, and any
            // other value, including an empty one, hides it. The result is mirrored onto both
            // dispo rows and returned to the property getter.
            if (_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_NEMSIS35_DISPOSITION].ToSafeString() == "1")
            {
                _tables[TableStringDeclarations.PR_DISPO][PropertyStringDeclarations.ISVISIBLEDISPOSITION] = true;
                _tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON][PropertyStringDeclarations.ISVISIBLEDISPOSITION] = true;
                isVisible = true;
            }
            else
            {
                _tables[TableStringDeclarations.PR_DISPO][PropertyStringDeclarations.ISVISIBLEDISPOSITION] = false;
                _tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON][PropertyStringDeclarations.ISVISIBLEDISPOSITION] = false;
                isVisible = false;
            }

            _tables[TableStringDeclarations.PR_DISPO].IsStopRaiseChange = false;
            _tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON].IsStopRaiseChange = false;

            return isVisible;
        }

        /// <summary>
        /// Save dispo table row on a separate thread
        /// </summary>
        /// <param name="row"></param>
        private void SaveTableRowThreadAllTable(object row)
        {
            // The save runs only when this increment returns 1 and no chart upload is in progress.
            // Otherwise the row is not saved by this call.
            if (Interlocked.Increment(ref threadCount1) == 1)
            {
                if (!OptiMobileContext.Current.IsChartUploading)
                {
                    var passedRow = row as TableRow;
                    string tableName = passedRow.TableName;
                    var identityColumn = passedRow.IdentityColumn;
                    _chartService.SaveTableRow(_tables[tableName], tableName, identityColumn, string.Empty);
                }
            }

            Interlocked.Decrement(ref threadCount);
        }

        /// <summary>
        /// Save dispo table row on a separate thread
        /// </summary>
        /// <param name="row"></param>
        private void SaveDataTableThread(object row)
        {
            // Saves wait until the view model's changed gate lets them through. With no view model
            // the gate is null and the wait is skipped.
            using (var blockingGate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                blockingGate?.Wait();
                // Shares threadCount and the save lock with SaveTableRowThread, so a multi-row save
                // that starts while another save is running waits for it and then saves.
                Interlocked.Increment(ref threadCount);
                lock (saveTableRowLock)
                {
                    // No save is made while the chart is uploading, or when the current page group
                    // has no table definitions.
                    if (!OptiMobileContext.Current.IsChartUploading)
                    {
                        if (_tableDictionary.ContainsKey(_viewModel.CurrentPageGroup))
                        {
                            var passedRow = row as TableRow;
                            string tableName = passedRow.TableAliasName;
                            var identityColumn = passedRow.IdentityColumn;
                            DynamicTableDefinition selectedDynamicTable = null;
                            // The loop stops at the first definition whose AliasName equals the
                            // row's alias. That definition's ValueProperty names the column that
                            // holds the selected value.
                            foreach (var table in _tableDictionary[_viewModel.CurrentPageGroup])
                            {
                                if (table.AliasName == tableName)
                                {
                                    selectedDynamicTable = table;
                                    break;
                                }
                            }

                            string selectedValue = _tables[tableName][selectedDynamicTable.ValueProperty].ToSafeString();
                            // multiSelectedValues caches one DataTable per alias for the life of
                            // the controller. It is built from GetDataTable on the first save, and
                            // each later save passes the cached table in and stores what
                            // SaveDataTable returns. AttachEvent does not reset the cache.
                            if (!multiSelectedValues.ContainsKey(tableName))
                            {
                                multiSelectedValues.Add(tableName, _viewModel.GetDataTable(selectedDynamicTable, _tables));
                            }
                            // Only PR_SPEC_CARE_PROVIDER passes the identity column as the last
                            // argument as well. Other multi-row tables pass null.
                            if (tableName == TableStringDeclarations.PR_SPEC_CARE_PROVIDER)
                            {
                                multiSelectedValues[tableName] = _viewModel.SaveDataTable(selectedDynamicTable, selectedValue, multiSelectedValues[tableName], identityColumn, _tables, identityColumn);
                            }
                            else
                            {
                                multiSelectedValues[tableName] = _viewModel.SaveDataTable(selectedDynamicTable, selectedValue, multiSelectedValues[tableName], identityColumn, _tables, null);
                            }
                        }
                    }
                }

                Interlocked.Decrement(ref threadCount);
            }
        }

        /// <summary>
        /// On changed save table row.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnChanged_SaveTableRow(object sender, PropertyChangedEventArgs args)
        {
            // The handler waits on the changed gate on whichever thread raised the change, then
            // starts one save thread for that change.
            using (var blockingGate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                blockingGate?.Wait();
                var table = sender as TableRow;
                // Dispo rows are saved on every change, including a TableAliasName change. Other
                // rows ignore TableAliasName changes and go through SaveTableRowThread. The
                // highlight callback runs in every case.
                if (table.TableName.Equals(TableStringDeclarations.PR_DISPO_RELEASE_REASON) || table.TableName.Equals(TableStringDeclarations.PR_DISPO))
                {
                    new Thread(new ParameterizedThreadStart(SaveDispositionDetails)).Start(sender);
                }
                else if (!args.PropertyName.Equals("TableAliasName", StringComparison.InvariantCultureIgnoreCase))
                {
                    new Thread(new ParameterizedThreadStart(SaveTableRowThread)).Start(sender);
                }

                this._viewModel.OnChangeHighlightProperty?.Invoke(sender, args, this._properties);
            }
        }

        /// <summary>
        /// Save dispo data table row 
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="args">>The <see cref="PropertyChangedEventArgs" /> instance containing the event data</param>
        private void OnChanged_SaveDataTable(object sender, PropertyChangedEventArgs args)
        {
            // Changes to TableAliasName are ignored. Any other change starts a multi-row save for
            // the row.
            if (!args.PropertyName.Equals("TableAliasName", StringComparison.InvariantCultureIgnoreCase))
            {
                new Thread(new ParameterizedThreadStart(SaveDataTableThread)).Start(sender);
                if (_tableDictionary.ContainsKey(currentPageGroup))
                {
                    // The definition is looked up in the page group captured by AttachEvent. For a
                    // multi-row table, the highlight is raised with the definition's Field name
                    // and the view model's InvokedPropertyNames, not with the edited column and
                    // _properties.
                    var dynamicTable = _tableDictionary[currentPageGroup].FirstOrDefault(d => d.AliasName.Equals((sender as TableRow).TableAliasName));
                    if (dynamicTable != null && dynamicTable.HasMultipleRowsForCriteria)
                    {
                        PropertyChangedEventArgs args1 = new PropertyChangedEventArgs(dynamicTable.Field.ToSafeString());
                        _viewModel.OnChangeHighlightProperty.Invoke(sender, args1, _viewModel.InvokedPropertyNames);
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the events for dynamic page.
        /// </summary>
        /// <param name="pageGroup">The page group.</param>
        private void AttachEventsForDynamicPage(string pageGroup)
        {
            _tableDictionary[pageGroup].ForEach(table =>
            {
                // An empty AliasName falls back to TableName. Tables with no loaded row are
                // skipped.
                string aliasName = string.IsNullOrEmpty(table.AliasName) ? table.TableName : table.AliasName;
                if (_tables.ContainsKey(aliasName))
                {
                    // Single-row tables get the per-row save handler, with PR_MAIN sent to its own
                    // handler. Multi-row tables get the DataTable save handler. Each is removed
                    // before it is added, so repeated calls do not double-subscribe.
                    if (!table.HasMultipleRowsForCriteria)
                    {
                        if (aliasName.Equal(TableStringDeclarations.PR_MAIN, StringComparison.InvariantCultureIgnoreCase))
                        {
                            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN], OnChangedPR_MAIN);
                            AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN], OnChangedPR_MAIN);
                        }
                        else
                        {
                            RemoveWeakEventListener(_tables[aliasName], OnChanged_SaveTableRow);
                            AddWeakEventListener(_tables[aliasName], OnChanged_SaveTableRow);
                        }
                    }
                    else
                    {
                        RemoveWeakEventListener(_tables[aliasName], OnChanged_SaveDataTable);
                        AddWeakEventListener(_tables[aliasName], OnChanged_SaveDataTable);
                    }
                }
            });
        }

        /// <summary>
        /// On  PR_MAIN table row changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnChangedPR_MAIN(object sender, PropertyChangedEventArgs args)
        {
            using (var blockingGate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                blockingGate?.Wait();

                // The derived-value logic runs only on page group "1" with no popup window open
                // from the chart. Anywhere else only a BASE_ID change gets through. For example,
                // editing UNIT_ID on page group "2" returns here and starts no save.
                if (!(_viewModel.CurrentView is Page p && p.PageGroupId.Equals("1")) ||
                    _viewModel.AnotherPopupWindowFromChart != null)
                {
                    if (!args.PropertyName.Equals(ColumnStringDeclarations.BASE_ID))
                    {
                        return;
                    }
                }

                // Raising stays stopped on PR_MAIN from here to the end of the method.
                // FIRST_ON_SCENE is recomputed from the chart service on every change that passes
                // the check above.
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.FIRST_ON_SCENE] =
                    _chartService.GetFirstOnScene(_viewModel.ChartDetails.PRID);

                // Property names are upper-cased before comparison, so a change named in lower or
                // mixed case still matches the upper-case constants.
                if (args.PropertyName.ToUpper() == ColumnStringDeclarations.BASE_ID)
                {
                    var baseId = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.BASE_ID].ToSafeString();
                    // The unit list is filtered only when the handler runs on a thread with a
                    // dispatcher. FilterUnitsByBaseSite returns without changes otherwise.
                    FilterUnitsByBaseSite(baseId);
                }

                if (args.PropertyName.ToUpper() == PropertyStringDeclarations.UNIT_ID)
                {
                    // Flight information is hidden first. It is shown again when the unit's type
                    // row has MAXALT "1" and the data points have DP_MAXALT or DP_IFR set to "1".
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ISFLIGHTINFORMATIONVISIBLE] = false;

                    if (AllUnitType != null && AllUnitType.Rows.Cast<DataRow>().Where(r =>
                            r[ColumnStringDeclarations.UNIT_ID].ToSafeString() ==
                            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_ID].ToSafeString() &&
                            r[ColumnStringDeclarations.MAXALT].ToSafeString() == "1").Count() > 0)
                    {
                        if ((_tables.ContainsKey(TableStringDeclarations.TB_DATAPOINTS) &&
                            _tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_MAXALT].ToSafeString() == "1") ||
                            _tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_IFR].ToSafeString() == "1")
                        {
                            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ISFLIGHTINFORMATIONVISIBLE] = true;
                        }


                    }
                    // When a unit is chosen before a base, the unit's base is looked up. The
                    // UNIT_ID text is placed unquoted into the DataTable filter, so it has to be
                    // numeric.
                    if (_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.BASE_ID] == null &&
                        _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_ID] != null)
                    {
                        var unit = Units.Select(ColumnStringDeclarations.BASE_ID + " is not null and " + ColumnStringDeclarations.UNIT_ID + " = " +
                            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_ID].ToSafeString()).FirstOrDefault();

                        // Raising is turned back on only while BASE_IDVALUE is set on the dynamic
                        // model, and is stopped again right after. The base is applied only if it
                        // appears in the BASESITE lookup. For example, unit 7 in base 3 sets
                        // BASE_IDVALUE to 3 when the lookup holds value 3.
                        _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                        if (unit != null && _lookups["BASESITE"].Where(r =>
                             ((LookupValue)r).Value.ToSafeString().Equals(unit[ColumnStringDeclarations.BASE_ID].ToSafeString())).Count() >= 1)//Load BASE_IDVALUE
                        {
                            var value = new LookupValue();
                            value.Value = unit["BASE_ID"];
                            _viewModel.Tables.GetValue<DynamicModel>("PR_MAIN").
                                SetValue<LookupValue>("BASE_IDVALUE", value);
                        }
                        _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                    }

                    // Makes the view re-read ISVISIBLERESPONSECODE, because that value depends on
                    // the unit now selected.
                    _viewModel.Properties.RaisePropertyChangedEvent("ISVISIBLERESPONSECODE");
                }

                if (args.PropertyName.ToUpper() == PropertyStringDeclarations.RESPONSE_CODE)
                {
                    GetChangesOnResponseSelection();
                }

                if (args.PropertyName.Equals(ColumnStringDeclarations.EMD_CARD, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The selected EMD card is matched by NAME in TB_EMD. Single quotes are
                    // doubled for the filter syntax. For example, the name "Fall's" becomes NAME
                    // like 'Fall''s'.
                    DataTable emdTable = _chartService.GetDataTable(TableStringDeclarations.TB_EMD, new Dictionary<string, object>());
                    string selecedEMDCardName = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.EMD_CARD].ToSafeString();
                    string criteriaEMD = "NAME like '" + selecedEMDCardName.Replace("'", "''") + "'";
                    DataRow row = emdTable.Select(criteriaEMD).FirstOrDefault();

                    // A match with a value in its first column sets DISPCOMP from the row's
                    // CATEGORY_ID on both the table row and the dynamic model. With no match, only
                    // the model's DISPCOMP is cleared. Both paths raise DISPCOMP and DISPCOMPVALUE
                    // so the view refreshes.
                    if (row != null && row.ItemArray[0] != DBNull.Value)
                    {
                        _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DISPCOMP] = row[ColumnStringDeclarations.CATEGORY_ID].GetDecimal();
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                            .SetValue<decimal?>("DISPCOMP", row[ColumnStringDeclarations.CATEGORY_ID].GetDecimal());
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("DISPCOMPVALUE");
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("DISPCOMP");
                    }
                    else
                    {
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<decimal?>("DISPCOMP", null);
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("DISPCOMPVALUE");
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("DISPCOMP");
                    }
                }
            }
            // This and the following steps run after the gate is released, with raising on PR_MAIN
            // still stopped.
            if (args.PropertyName.Equals(ColumnStringDeclarations.CATEGORY, StringComparison.InvariantCultureIgnoreCase))
            {
                // With the service's PR_PTCAT_DISP_MAP set to "1", DISPCOMP follows CATEGORY when
                // no EMD card is chosen, or when the chosen card's name is not in TB_EMD. A card
                // that is found keeps the complaint set by the EMD_CARD branch.
                if (_tables[TableStringDeclarations.SERVICES]["PR_PTCAT_DISP_MAP"].ToSafeString() == "1")
                {
                    if (_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.EMD_CARD].ToSafeString().Equal(string.Empty, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _tables[TableStringDeclarations.PR_MAIN]["DISPCOMP"] = _tables[TableStringDeclarations.PR_MAIN]["CATEGORY"];
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                            .SetValue<decimal?>("DISPCOMP", _tables[TableStringDeclarations.PR_MAIN]["CATEGORY"].GetDecimal());
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("DISPCOMPVALUE");
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("DISPCOMP");
                    }
                    else
                    {
                        DataTable emdTable = _chartService.GetDataTable(TableStringDeclarations.TB_EMD, new Dictionary<string, object>());
                        string selecedEMDCardName = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.EMD_CARD].ToString();
                        string criteriaEMD = "NAME like '" + selecedEMDCardName.Replace("'", "''") + "'";
                        if (emdTable.Select(criteriaEMD).Count() == 0)
                        {
                            _tables[TableStringDeclarations.PR_MAIN]["DISPCOMP"] = _tables[TableStringDeclarations.PR_MAIN]["CATEGORY"];
                            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                            .SetValue<decimal?>("DISPCOMP", _tables[TableStringDeclarations.PR_MAIN]["CATEGORY"].GetDecimal());
                            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("DISPCOMPVALUE");
                            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("DISPCOMP");
                        }
                    }
                }

                // set system and impression
                if (_tables[TableStringDeclarations.TB_DATAPOINTS]["DP_CATDEFAULTS"].GetDecimal() == 1)
                {
                    // Category defaults give one SYSTEM id and one IMPRESSION id, taken from the
                    // first returned row. Each is matched by decimal ID in its reference table.
                    DataTable dataRecord = _chartService.GetSystemAndImpressionForCategory(_tables[TableStringDeclarations.PR_MAIN]["CATEGORY"].GetDecimal());
                    DataRow requiredCategoryValues = dataRecord.Rows.Cast<DataRow>().FirstOrDefault();
                    if (requiredCategoryValues != null)
                    {
                        DataTable injurySystemTable = _chartService.GetDataTable("TB_PRINJ_SYSTEM", new Dictionary<string, object>());
                        DataRow selectedInjury = injurySystemTable.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.ID].GetDecimal().Equals(requiredCategoryValues["SYSTEM"].GetDecimal())).FirstOrDefault();
                        // The injury system is filled only when none is selected yet, so a choice
                        // the user already made is kept. CODE and the selected value take the ID,
                        // and the text takes the NAME.
                        if (selectedInjury != null && string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_INJURY_SYSTEM][ColumnStringDeclarations.SELECTED_SYS_VALUE].ToSafeString()))
                        {
                           
                             _tables[TableStringDeclarations.PR_INJURY_SYSTEM][ColumnStringDeclarations.CODE] = selectedInjury["ID"];
                             _tables[TableStringDeclarations.PR_INJURY_SYSTEM][ColumnStringDeclarations.SELECTED_SYS_VALUE] = selectedInjury["ID"];
                             _tables[TableStringDeclarations.PR_INJURY_SYSTEM][ColumnStringDeclarations.SELECTED_SYS_TEXT] = selectedInjury["NAME"];
                        }

                        DataTable impressiontable = _chartService.GetDataTable("TB_PRIMPRESSION", new Dictionary<string, object>());
                        DataRow selectedImpression = impressiontable.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.ID].GetDecimal().Equals(requiredCategoryValues["IMPRESSION"].GetDecimal())).FirstOrDefault();

                        // The impression follows the same rule: it is filled from the reference
                        // row only when no impression is selected.
                        if (selectedImpression != null && string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_IMPRESSION][ColumnStringDeclarations.SELECTED_IMP_VALUE].ToSafeString()))
                        {

                            _tables[TableStringDeclarations.PR_IMPRESSION][ColumnStringDeclarations.CODE] = selectedImpression["ID"];
                            _tables[TableStringDeclarations.PR_IMPRESSION][ColumnStringDeclarations.SELECTED_IMP_VALUE] = selectedImpression["ID"];
                            _tables[TableStringDeclarations.PR_IMPRESSION][ColumnStringDeclarations.SELECTED_IMP_TEXT] = selectedImpression["NAME"];
                        }
                    }
                }
                // The left panel is refreshed after any category change, whether or not the
                // defaults applied.
                UpdateLeftPanel();
            }
            if (args.PropertyName.Equals(ColumnStringDeclarations.DISPID, StringComparison.InvariantCultureIgnoreCase))
            {
                // The flag is read and cleared by SaveTableRowThread after the next PR_MAIN save,
                // which then tells the patient-list and chart-window controllers to refresh.
                IsDispatchIdChanged = true;
            }
            // IsOdometerValid returns true for any column that is not an odometer reading. So
            // every PR_MAIN change starts a save unless it leaves the odometer readings out of
            // order. The key string is passed instead of the row, and SaveTableRowThread
            // recognizes it.
            if (IsOdometerValid(args.PropertyName.ToUpper()))
            {
                new Thread(new ParameterizedThreadStart(SaveTableRowThread)).Start(TableStringDeclarations.PR_MAIN);
            }
            // SPEC_EQUIP is rewritten on every change with semicolons turned into commas. For
            // example, "O2;AED" becomes "O2,AED".
            _tables[TableStringDeclarations.PR_MAIN]["SPEC_EQUIP"] = _tables[TableStringDeclarations.PR_MAIN]["SPEC_EQUIP"].ToSafeString().Replace(";", ",");
            CalculateMileage(args.PropertyName.ToUpper());
            UpdateOdometerTotalValue(args.PropertyName.ToUpper());
            // Both OUTCOME and UNIT_ID changes send the current OUTCOME text to
            // ReferringReceivingController. Only OUTCOME also maps the disposition columns.
            if (args.PropertyName.ToUpper() == ColumnStringDeclarations.OUTCOME || args.PropertyName.ToUpper() == ColumnStringDeclarations.UNIT_ID)
            {
                if (args.PropertyName.ToUpper() == ColumnStringDeclarations.OUTCOME)
                {
                    DataTable data = _chartService.GetDataTable(TableStringDeclarations.TB_PROUTCOME, new Dictionary<string, object>());
                    string unit_dispoValues = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.OUTCOME].ToSafeString();
                    DataRow selectedRow = data.Rows.Cast<DataRow>().Where(r => r[ColumnStringDeclarations.ID].GetDecimal().Equals(unit_dispoValues.GetDecimal())).FirstOrDefault();
                    if (selectedRow != null)
                    {
                        // Each disposition column takes its mapped value from the TB_PROUTCOME
                        // row, and a mapped 0 becomes null. For example, NEMSIS3_PT_EVAL 0 clears
                        // PATIENT_EVALUATION, while 4 sets it to 4.
                        _tables[TableStringDeclarations.PR_DISPO][ColumnStringDeclarations.UNIT_DISPOSITION] = selectedRow["NEMSIS3_UNIT_DISPO"].GetDecimal().Equals(0) ? (object)null : selectedRow["NEMSIS3_UNIT_DISPO"];
                        _tables[TableStringDeclarations.PR_DISPO][ColumnStringDeclarations.PATIENT_EVALUATION] = selectedRow["NEMSIS3_PT_EVAL"].GetDecimal().Equals(0) ? (object)null : selectedRow["NEMSIS3_PT_EVAL"];
                        _tables[TableStringDeclarations.PR_DISPO][ColumnStringDeclarations.TRANSPORT_DISPOSITION] = selectedRow["NEMSIS3_TRANSPORT_DISPO"].GetDecimal().Equals(0) ? (object)null : selectedRow["NEMSIS3_TRANSPORT_DISPO"];
                        _tables[TableStringDeclarations.PR_DISPO][ColumnStringDeclarations.CREW_DISPOSITION] = selectedRow["NEMSIS3_CREW_DISPO"].GetDecimal().Equals(0) ? (object)null : selectedRow["NEMSIS3_CREW_DISPO"];
                        // Each disposition column's VALUE property is raised on the PR_DISPO
                        // model, so the display values refresh.
                        dispositionColumns.ForEach(c =>
                        {
                            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DISPO).RaisePropertyChangedEvent($"{c.ToUpper()}VALUE");
                        });

                        // The release reason is written only for a non-zero mapping. A 0 leaves
                        // the existing reason in place instead of clearing it.
                        if (!selectedRow["NEMSIS3_RELEASE_REASON"].GetDecimal().Equals(0))
                        {
                            _tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON][ColumnStringDeclarations.ID] = selectedRow["NEMSIS3_RELEASE_REASON"].GetDecimal().Equals(0) ? (object)null : selectedRow["NEMSIS3_RELEASE_REASON"];
                            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DISPO_RELEASE_REASON).RaisePropertyChangedEvent("IDVALUE");
                        }
                    }
                }
                _messenger.Send<string, ReferringReceivingController>(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.OUTCOME].ToSafeString());
            }

            if (args.PropertyName.ToUpper() == ColumnStringDeclarations.UNIT_STAFF)
            {
                // A change of unit staff refreshes the left panel.
                UpdateLeftPanel();
            }

            // Raising is turned back on after the highlight. The early return above happens before
            // raising is stopped, so it leaves nothing to restore.
            _viewModel.OnChangeHighlightProperty?.Invoke(sender, args, this._properties);
            _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
        }

        /// <summary>
        /// Filters the units according to base site.
        /// </summary>
        /// <param name="baseId">The base identifier.</param>
        private void FilterUnitsByBaseSite(string baseId)
        {
            try
            {
                // Do not run if we are executing on a different thread... only the UI allowed
                if (Dispatcher.FromThread(Thread.CurrentThread) == null)
                {                   
                    return;
                }

                // Every lookup entry except the selected unit is removed, and so is the selected
                // unit if it does not fit the base. Allowed units are then added back from Units.
                // A unit fits when no base is given, when it belongs to the base, or when its
                // RESTRICT_UNIT_TO_BASE_SITE is not "1".
                List<LookupValue> removeUnitCollection = new List<LookupValue>();
                HashSet<int> addedUnitSet = new HashSet<int>();
                object selectedUnitCollection = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_ID];

                foreach (LookupValue item in (System.Collections.ObjectModel.ObservableCollection<object>)_viewModel.Lookups["UNIT"])
                {
                    if (item.Value != null)
                    {
                        // The unit's row is found by a numeric filter on UNIT_ID. Entries whose
                        // value is null are always removed.
                        var rows = Units.Select(ColumnStringDeclarations.UNIT_ID + " = " + item.Value?.ToString()).FirstOrDefault();
                        if (rows != null &&
                            (string.IsNullOrEmpty(baseId) || rows[ColumnStringDeclarations.BASE_ID].ToString().Equals(baseId) || rows[ColumnStringDeclarations.RESTRICT_UNIT_TO_BASE_SITE].ToSafeString() != "1") &&
                            item.Value.ToSafeString().Equals(selectedUnitCollection.ToSafeString()))
                        {
                            // Kept ids are recorded so the add pass below does not list the
                            // selected unit twice. A UNIT_ID that is not an integer throws here;
                            // the catch block logs it and leaves the list partly filtered.
                            addedUnitSet.Add(int.Parse(item.Value.ToSafeString()));
                        }
                        else
                        {
                            removeUnitCollection.Add(item);
                        }
                    }
                    else
                    {
                        removeUnitCollection.Add(item);
                    }
                }

                // Removal is done after the loop because the collection cannot change while it is
                // being enumerated.
                foreach (LookupValue item in removeUnitCollection)
                {
                    ((System.Collections.ObjectModel.ObservableCollection<object>)_viewModel.Lookups["UNIT"]).Remove(item);
                }

                DataRow[] filteredRows;
                // For example, with base "3", unit 11 in base 3 and unit 12 in base 5 with no
                // restriction are added, while a restricted unit in base 5 is left out. An empty
                // base lists all units.
                if (string.IsNullOrEmpty(baseId))
                {
                    filteredRows = Units.Select().ToArray();
                }
                else
                {
                    filteredRows = Units.Select($"{ColumnStringDeclarations.BASE_ID} = {baseId} or {ColumnStringDeclarations.RESTRICT_UNIT_TO_BASE_SITE} <> 1").ToArray();
                }

                foreach (var item in filteredRows)
                {
                    // New entries show UNIT_LOCAL_ID and store UNIT_ID. They are appended in Units
                    // order after the kept selection.
                    if (!addedUnitSet.Contains(int.Parse(item[ColumnStringDeclarations.UNIT_ID].ToSafeString())))
                    {
                        LookupValue newItem = new LookupValue();
                        newItem.Display = item[ColumnStringDeclarations.UNIT_LOCAL_ID].ToSafeString();
                        newItem.Value = item[ColumnStringDeclarations.UNIT_ID];
                        ((System.Collections.ObjectModel.ObservableCollection<object>)_viewModel.Lookups["UNIT"]).Add(newItem);
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FileOnly).Error(nameof(FilterUnitsByBaseSite), e);
            }
        }

        /// <summary>
        /// To get changes based on response code selection
        /// </summary>
        private void GetChangesOnResponseSelection()
        {
            // The reference mode is derived only when the service's PR_REFREC_MODE is "0" or "1"
            // and a response code is set. Otherwise REF_MODE is cleared.
            var reqREfRecVal = _tables[TableStringDeclarations.SERVICES]["PR_REFREC_MODE"].ToSafeString();
            if (tb_PrResponse != null && !string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.RESPONSE_CODE].ToSafeString()))
            {
                if (reqREfRecVal == "1" || reqREfRecVal == "0")
                {
                    // The chosen response code is matched by ID text against the cached
                    // TB_PRRESPONSE_CODES table, and the modes table is read on every call.
                    DataRow selectedResponse = tb_PrResponse.Rows.Cast<DataRow>().FirstOrDefault(r => r[ColumnStringDeclarations.ID].ToSafeString() == _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.RESPONSE_CODE].ToSafeString());
                    DataTable tb_prMode = _chartService.GetDataTable("tb_prmodes", new Dictionary<string, object>());
                    if (selectedResponse != null && selectedResponse["EMERGENCY"] != null && tb_prMode.Rows.Count != 0)
                    {
                        // EMERGENCY 1 selects the mode named _emergentImmediateResponse, and 0
                        // selects _nonEmergent. Any other value clears REF_MODE. For example, a
                        // response with EMERGENCY 1 stores the integer ID of the "Emergent
                        // (Immediate Response)" mode.
                        if (selectedResponse["EMERGENCY"].GetDecimal() == 1)
                        {
                            DataRow modeRow = tb_prMode.Rows.Cast<DataRow>().FirstOrDefault(r => r[ColumnStringDeclarations.NAME].ToSafeString() == _emergentImmediateResponse);
                            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_MODE] = int.Parse(modeRow[ColumnStringDeclarations.ID].ToSafeString());
                        }
                        else if (selectedResponse["EMERGENCY"].GetDecimal() == 0)
                        {
                            DataRow modeRow = tb_prMode.Rows.Cast<DataRow>().FirstOrDefault(r => r[ColumnStringDeclarations.NAME].ToSafeString() == _nonEmergent);
                            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_MODE] = int.Parse(modeRow[ColumnStringDeclarations.ID].ToSafeString());
                        }
                        else
                        {
                            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_MODE] = null;
                        }
                    }
                    else
                    {
                        // An unknown response code or an empty modes table clears REF_MODE. Only
                        // the empty table also warns the user and writes a log entry.
                        _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_MODE] = null;
                        if (tb_prMode.Rows.Count == 0)
                        {
                            _messageBoxService.ShowOk(StringDeclarations.Information, "It appears the Service you are using has changed the RefRec Mode. But you are missing data required. Please notify Support.", CustomDialogIcon.Information);
                            LogManager.GetLogger(LogType.FileOnly).Error("There are no TB_PRMODE values in the DB.");
                        }
                    }
                }
                else
                {
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_MODE] = null;
                }
            }
            else
            {
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_MODE] = null;
            }
        }

        /// <summary>
        /// To check if the odometer values are valid
        /// </summary>
        /// <param name="columnName">The column name.</param>
        private bool IsOdometerValid(string columnName)
        {
            // The readings must run start ≤ at referring ≤ at receiving ≤ end. Each pair is
            // checked only when both values are present.
            Func<string, bool> checkIfNull = (string column) =>
            {
                return _tables[TableStringDeclarations.PR_MAIN][column] == null;
            };

            decimal? lpmStart = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_START].GetNullableDecimal();
            decimal? lpmAtRef = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREF].GetNullableDecimal();
            decimal? lpmAtRec = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREC].GetNullableDecimal();
            decimal? lpmEnd = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_END].GetNullableDecimal();

            if ((lpmStart > lpmAtRef && (lpmStart.HasValue && lpmAtRef.HasValue)) ||
                    (lpmAtRef > lpmAtRec && (lpmAtRef.HasValue && lpmAtRec.HasValue)) ||
                    (lpmAtRec > lpmEnd && (lpmAtRec.HasValue && lpmEnd.HasValue)))
            {
                // The warning is shown, and false returned, only when the edited column is an
                // odometer reading and all four readings are filled in. For example, 100, 150,
                // 140, 200 warns because 150 > 140. With the end reading empty, no warning is
                // shown.
                if (odometerColumns.Contains(columnName) && odometerColumns.Where(c => checkIfNull(c)).Count() == 0)
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.OdometerMessage, CustomDialogIcon.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// To Calculate Mileage
        /// </summary>
        /// <param name="columnName">The column name.</param>
        private void CalculateMileage(string columnName)
        {
            // Only an edit to one of the four readings triggers the recalculation.
            if (odometerColumns.Contains(columnName))
            {
                UpdateData(null);
            }
        }

        /// <summary>
        /// To update data
        /// </summary>
        /// <param name="updaterecord">The updaterecord.</param>
        private void UpdateData(object updaterecord)
        {
            _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
            // Raising is stopped on PR_MAIN for the whole recalculation and turned back on at the
            // end.
            var getValueRound = GetValueRound();

            if (updaterecord == null)
            {
                // When LPM_LPM is 1 or 2, the patient distance is at receiving minus at referring,
                // and a negative result becomes 0. For example, 120 and 145 give 25, stored as
                // "25.00".
                if (_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_LPM].GetDecimal() == 1 || _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_LPM].GetDecimal() == 2)
                {
                    decimal ptvalue = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREC].GetDecimal() - _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREF].GetDecimal();
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_PT] = ptvalue < 0 ? (object)0 : getValueRound((double)ptvalue);
                }

                // The total is end minus start. It is computed when the chart's LPM_LPM or the
                // service's PR_LPM is 2, and a negative result becomes 0.
                if (_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_LPM].GetDecimal() == 2 || _tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_LPM].GetDecimal() == 2)
                {
                    decimal totvalue = _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_END].GetDecimal() - _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_START].GetDecimal();
                    _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_TOT] = totvalue < 0 ? (object)0 : getValueRound((double)totvalue);
                }

                // Each reading is passed through GetValueRound again, so whole numbers get two
                // decimal places.
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREC] = getValueRound(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREC].ToSafeString().GetValueOrNull<double>());
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREF] = getValueRound(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREF].ToSafeString().GetValueOrNull<double>());
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_END] = getValueRound(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_END].ToSafeString().GetValueOrNull<double>());
                _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_START] = getValueRound(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_START].ToSafeString().GetValueOrNull<double>());
            }

            // The four readings, LPM_PT and LPM_TOT are all raised on the dynamic model so the
            // view shows the new values, whether or not they were recomputed.
            odometerColumns.ForEach(c => _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent(c.ToUpper()));
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("LPM_PT");
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("LPM_TOT");
            _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
        }

        /// <summary>
        /// Whole positive numbers are returned as invariant strings with two decimals, for example
        /// 120 becomes "120.00". Fractional values such as 120.5, zero, negatives and null are
        /// returned unchanged as double?. The result can be either a string or a number.
        /// </summary>
        private static Func<double?, object> GetValueRound()
        {
            return new Func<double?, object>(value =>
            {
                if (value.HasValue && !value.ToSafeString().Contains(".") && value > 0)
                {
                    return value.Value.ToString("0.00", CultureInfo.InvariantCulture);
                }

                return value;
            });
        }

        /// <summary>
        /// To Update Odometer Total Value
        /// </summary>
        /// <param name="columnName">The column name.</param>
        private void UpdateOdometerTotalValue(string columnName)
        {
            // Totals the user types directly get the same two-decimal formatting as the computed
            // ones.
            if (new[] { "LPM_PT", "LPM_TOT", "LPM_OOC" }.Contains(columnName))
            {
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                var getValueRound = GetValueRound();
                _tables[TableStringDeclarations.PR_MAIN][columnName] = getValueRound(_tables[TableStringDeclarations.PR_MAIN][columnName].ToSafeString().GetValueOrNull<double>());
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent(columnName);
                _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
            }
        }

        /// <summary>
        /// To Valid USNG
        /// </summary>
        /// <param name="field">The field.</param>
        private void CheckValidUSNG(string field)
        {
            string usngMessage;
            // This runs on the save thread, so the message and the clearing of the field are
            // marshalled to the window's dispatcher. Invoke blocks until the UI thread has done
            // both, while the save lock is still held.
            if (!_tables[TableStringDeclarations.PR_MAIN][field].ToSafeString().IsValidUsng(out usngMessage))
            {
                (_viewModel.View as System.Windows.Window).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, usngMessage, CustomDialogIcon.Information);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).
                                            SetValue<string>(field, string.Empty);
                }));
            }
        }

        /// <summary>
        /// Saves a table row from a background thread.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void SaveTableRowThread(object obj)
        {
            using (var blockingGate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                blockingGate?.Wait();
                // Every caller raises threadCount; a save that starts while another is running
                // waits for it to finish and then saves.
                Interlocked.Increment(ref threadCount);
                lock (saveTableRowLock)
                {
                    if (obj == null)
                    {
                        return;
                    }

                    // The PR_MAIN path is chosen when obj is the key string PR_MAIN, as
                    // OnChangedPR_MAIN passes it. Any other object goes to SaveDispositionDetails,
                    // which saves only the two dispo aliases.
                    if (obj.ToSafeString() == TableStringDeclarations.PR_MAIN)
                    {
                        _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                        CheckValidUSNG("VEHCUSNG");
                        // The GPS parts are joined only when both columns exist on the row. For
                        // example, 40.1 and -75.2 give "40.1,-75.2".
                        if (_tables[TableStringDeclarations.PR_MAIN].PropertyNames.Contains(ColumnStringDeclarations.LEFTGPS) &&
                            _tables[TableStringDeclarations.PR_MAIN].PropertyNames.Contains(ColumnStringDeclarations.RIGHTGPS))
                        {
                            _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VEHCGPS] = string.Format("{0},{1}", _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LEFTGPS], _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.RIGHTGPS]);
                        }

                        // PR_MAIN is saved first, and its dispatch columns are then copied to the
                        // linked charts.
                        _chartService.SaveTableRow(_tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN,
                            ColumnStringDeclarations.SQL_PR_MAIN_ID, string.Empty);
                        UpdateAssociatedPatientsDetails(_tables[TableStringDeclarations.PR_MAIN]);
                        // The refresh messages are sent once per DISPID change, after the save
                        // that includes the change.
                        if (IsDispatchIdChanged)
                        {
                            _messenger.Send<object, AssociatedPatientsController>(StringDeclarations.UpdateRecords);
                            _messenger.Send<object, ChartController>(StringDeclarations.UpdateChartWindowCollection);
                            _messenger.Send<object, PatientRecordController>(StringDeclarations.UpdateRecords);
                            IsDispatchIdChanged = false;
                        }

                        _tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                    }
                    else
                    {
                        SaveDispositionDetails(obj);
                    }
                }

                // Runs for every caller, bringing the counter back toward 0 when no early
                // return was taken.
                Interlocked.Decrement(ref threadCount);
            }
        }


        /// <summary>
        /// Save dispo table record from another background thread.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void SaveDispositionDetails(object obj)
        {
            // When called from SaveTableRowThread this runs under saveTableRowLock and inside a
            // second gate. When OnChanged_SaveTableRow starts it directly, it takes no lock.
            using (var blockingGate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                blockingGate?.Wait();
                if (obj != null)
                {
                    var tableRow = obj as TableRow;
                    string tableName = tableRow.TableAliasName;
                    var identityColumn = tableRow.IdentityColumn;
                    // Each dispo row is saved with raising stopped, using the identity column
                    // carried on the row that changed.
                    if (tableName.Equals(TableStringDeclarations.PR_DISPO))
                    {
                        _tables[TableStringDeclarations.PR_DISPO].IsStopRaiseChange = true;
                        _chartService.SaveTableRow(_tables[TableStringDeclarations.PR_DISPO], TableStringDeclarations.PR_DISPO, identityColumn, string.Empty);
                        _tables[TableStringDeclarations.PR_DISPO].IsStopRaiseChange = false;
                    }

                    if (tableName.Equals(TableStringDeclarations.PR_DISPO_RELEASE_REASON))
                    {
                        _tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON].IsStopRaiseChange = true;
                        _chartService.SaveTableRow(_tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON], TableStringDeclarations.PR_DISPO_RELEASE_REASON, identityColumn, string.Empty);
                        _tables[TableStringDeclarations.PR_DISPO_RELEASE_REASON].IsStopRaiseChange = false;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the associated patients details for dispatch information
        /// </summary>
        /// <param name="currentPrmain"></param>
        private void UpdateAssociatedPatientsDetails(TableRow currentPrmain)
        {
            // Linked charts are those in the open PR_MAIN table that share this chart's
            // PARENT_PRID but have a different PRID. For example, charts 101, 102 and 103 with
            // parent 100: saving 101 updates 102 and 103.
            decimal prid = currentPrmain[ColumnStringDeclarations.PRID].GetDecimal();
            decimal parent_prid = currentPrmain["PARENT_PRID"].GetDecimal();
            if (OptiMobileContext.Current.PrMainDataTable != null && OptiMobileContext.Current.PrMainDataTable.Select().Where(dr => dr[ColumnStringDeclarations.PRID].GetDecimal() != prid && dr["PARENT_PRID"].GetDecimal().Equals(parent_prid)).Count() > 0)
            {
                OptiMobileContext.Current.PrMainDataTable.Select().Where(dr => dr[ColumnStringDeclarations.PRID].GetDecimal() != prid && dr["PARENT_PRID"].GetDecimal().Equals(parent_prid)).ForEach(p =>
                {
                    TableRow linkedPrmain = null;
                    // Each linked chart's PR_MAIN row is read fresh from the database before it is
                    // changed.
                    linkedPrmain = _chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, p[ColumnStringDeclarations.PRID] } });
                    if (linkedPrmain != null)
                    {
                        // The dispatch column list is one comma-separated string. Line breaks are
                        // removed and empty entries dropped, so "A,\r\nB," yields A and B.
                        string[] dispatchcolumnname = StringDeclarations.PRMAIN_DISPATCH_COLUMNNAME.Replace("\r\n", "").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        // The first list names the chart's key, parent, creation and ownership
                        // columns. The second names the dispatch columns taken from the current
                        // PR_MAIN.
                        ChartControllerHelper.UpdateTableRow(currentPrmain, linkedPrmain, new string[] { ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.PRID, ColumnStringDeclarations.PTID, "PARENT_PRID", "PARTIAL_CHART", "EVTEZA_PRID", "CREATED_WHEN", "CREATED_BY", "SERVICE_ID", "CMDFAC_ID", "REGION_ID" }, dispatchcolumnname);
                        _chartService.SaveTableRow(linkedPrmain, TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.SQL_PR_MAIN_ID);
                    }

                    // Only charts that are open in a window are pushed the new dispatch values.
                    // The chart's view model is the key of the matching entry.
                    if (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(p[ColumnStringDeclarations.PRID])).Count() > 0)
                    {
                        (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(p[ColumnStringDeclarations.PRID])).FirstOrDefault().Key as ChartViewModel).UpdateDispatchTableColumnsData("PR_MAIN", linkedPrmain);
                    }
                });
            }
        }
    }
}
