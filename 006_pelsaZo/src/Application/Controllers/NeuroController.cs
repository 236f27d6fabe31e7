/*
 * Runs the neuro assessment pages of a chart. When a page is shown, AttachEvent fills the pick
 * lists, sets visibility and enabled flags from the patient's age and the pertinent negatives, and
 * hooks change listeners onto the table rows of the page group. Edits then go through
 * OnChanged_SaveTableRow or OnChanged_SaveDataTable. These recompute the GCS, RTS and PTS totals
 * where relevant and start background threads that save the row through the chart service.
 * Multi-select tables keep a snapshot of their saved rows in _multiSelectedValues, so a later save
 * can compare the new semicolon-separated selection against it. Every handler and save thread
 * first waits on a gate from the view model's StateGateManager.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using Page = pelsaZo.Framework.Dynamic.Views.Page;

namespace pelsaZo.Application.Controllers
{
    public class NeuroController : Controller
    {
        /// <summary>
        /// Table rows keyed by alias. AttachEvent replaces this with the caller's dictionary, so
        /// every write here changes the rows the chart view model also holds.
        /// </summary>
        private Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Pick lists keyed by lookup name. AttachEvent replaces this with the caller's dictionary,
        /// and collections rebuilt here are also pushed into the view model's Lookups.
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> _lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Static, so it is shared by every controller instance. SaveDataTableThread goes on only
        /// when its increment returns 1, so a data-table save that starts while another is running
        /// does no work.
        /// </summary>
        private static int _threadCountForDataTable;
        /// <summary>
        /// Static lock taken by SaveDataTableThread around the whole save. Together with the
        /// counter, it means only one data-table save runs at a time across all instances.
        /// </summary>
        private static object _lockSaveDataTableThread = new object();
        private ChartViewModel _viewModel;
        /// <summary>
        /// Saved mental and neurological selections for the chart. AttachEvent first loads PR_EXAM
        /// into it to build the strings, then replaces it with PR_ASSESS_SELECT rows. SavePrAssess
        /// compares against it and reloads it after each save.
        /// </summary>
        private DataTable _allPrAssessSelectData;
        private IMessageBoxService _messageBoxService;
        private readonly IConnectionManager _connectionManager;
        /// <summary>
        /// PR_ASSESS immobilization columns. Page 4.4 forces the controls enabled when any of them
        /// holds a value, and OnChangedImmobilized clears them when the controls are switched off.
        /// </summary>
        private readonly string[] _prAssessImmobilizedColumns =
        {
            ColumnStringDeclarations.IMM_COLLAR,
            ColumnStringDeclarations.IMM_CID,
            ColumnStringDeclarations.IMM_LBB,
            ColumnStringDeclarations.IMM_KED,
            ColumnStringDeclarations.IMM_MAST
        };
        /// <summary>
        /// PR_NABC immobilization columns, checked and cleared together with the PR_ASSESS set
        /// above.
        /// </summary>
        private readonly string[] _prAssessImmobilizedColumnsPrNabc =
       {
            ColumnStringDeclarations.IMMOB_BY,
            ColumnStringDeclarations.IMMOB_OUTCOME
        };
        /// <summary>
        /// Property names whose change starts a total recompute in SetGcs1RtsAndPtsTotal. CODE is
        /// included, so changes to a pertinent-negative row also pass the check. Callers upper-case
        /// the name before the case-sensitive Contains.
        /// </summary>
        private readonly string[] _propertyNames =
        {
            ColumnStringDeclarations.GCS_EYE_1,
            ColumnStringDeclarations.GCS_MOTOR_1,
            ColumnStringDeclarations.GCS_VERBAL_1,
            ColumnStringDeclarations.RTS_BP,
            ColumnStringDeclarations.RTS_RESP,
            ColumnStringDeclarations.PTS_SIZE,
            ColumnStringDeclarations.PTS_BP,
            ColumnStringDeclarations.PTS_SKEL,
            ColumnStringDeclarations.PTS_AIR,
            ColumnStringDeclarations.PTS_CNS,
            ColumnStringDeclarations.PTS_WOUND,
            ColumnStringDeclarations.CODE
        };

        /// <summary>
        /// At least one of these must be non-empty before the GCS1 sum is written.
        /// </summary>
        private readonly string[] _gcs1Columns = { ColumnStringDeclarations.GCS_EYE_1, ColumnStringDeclarations.GCS_MOTOR_1, ColumnStringDeclarations.GCS_VERBAL_1 };
        /// <summary>
        /// At least one of these must be non-empty before RTS is written. GCS1 is in the set, so a
        /// GCS total alone is enough.
        /// </summary>
        private readonly string[] _rtsColumns = { ColumnStringDeclarations.GCS1, ColumnStringDeclarations.RTS_BP, ColumnStringDeclarations.RTS_RESP };
        /// <summary>
        /// The six PTS parts. At least one must be non-empty before PTS_TOTAL is written.
        /// </summary>
        private readonly string[] _ptsColumns = { ColumnStringDeclarations.PTS_SIZE, ColumnStringDeclarations.PTS_BP, ColumnStringDeclarations.PTS_SKEL, ColumnStringDeclarations.PTS_AIR, ColumnStringDeclarations.PTS_CNS, ColumnStringDeclarations.PTS_WOUND };
        private IChartService _chartService;
        private INeuroService _neuroService;
        private ChartDetails _chartDetails;
        private DataRow _drCategory;
        /// <summary>
        /// Pick list version from the chart service. It is compared with _nemsisversion2 and
        /// _nemsisversion3 to choose table definitions, save columns and the service call that
        /// returns the grid records.
        /// </summary>
        private string _pickListVersion;

        /// <summary>
        /// Lookup value chosen in TOTGCSPERTINENT when a single GCS component gets a pertinent
        /// negative and the total has none.
        /// </summary>
        private const string _notapplicablevalue = "7701001";
        private const string _nemsisversion2 = "V2";
        private const string _nemsisversion3 = "V3";
        /// <summary>
        /// True when the name is not one of _propertyNames. The comparison is case-sensitive, so
        /// callers must pass the upper-cased name.
        /// </summary>
        private bool IsPropertyMissing(string propertyName) => !_propertyNames.Contains(propertyName);
        /// <summary>
        /// Static counter for SaveTableRowThread. It works like _threadCountForDataTable: a row
        /// save that starts while another is running in any instance does nothing.
        /// </summary>
        private static int _threadCount;
        private StrokeScaleScoresViewModel _strokeScaleScoresViewModel;
        /// <summary>
        /// Factory called every time the scores dialog opens, so each dialog gets a fresh view
        /// model.
        /// </summary>
        private readonly Func<StrokeScaleScoresViewModel> _lazyStrokeScaleScoresViewModel;
        /// <summary>
        /// Stroke scale id last seen on PR_NABC. AttachEvent sets it, and when a change brings a
        /// different id, OnClick_AddStrokeScaleScores deletes the chart's saved scores.
        /// </summary>
        private int _selectedStrokeScaleId;
        private IView _parentWindow;
        /// <summary>
        /// Passed to the view model's highlight handler on every change. AttachEvent resets it to
        /// an empty list.
        /// </summary>
        private List<string> _properties;

        private ObservableCollection<DynamicTableDefinition> _tableDefinitions;
        /// <summary>
        /// Stores the dependencies only. Every handler reads state that AttachEvent sets, so
        /// AttachEvent must run before any listener can fire.
        /// </summary>
        public NeuroController(IMessageBoxService messageBoxService, IConnectionManager connectionManager, Func<StrokeScaleScoresViewModel> strokeScaleScoresViewModel, INeuroService neuroService,
            IView parentWindow)
        {
            _messageBoxService = messageBoxService;
            _connectionManager = connectionManager;
            _properties = new List<string>();
            _lazyStrokeScaleScoresViewModel = strokeScaleScoresViewModel;
            _neuroService = neuroService;
            _parentWindow = parentWindow;
        }

        /// <summary>
        /// Snapshot of saved rows for each multi-select alias, used by SaveDataTable to find
        /// deletions and insertions. AttachEvent recreates it empty, so each page visit reloads
        /// from the database.
        /// </summary>
        private Dictionary<string, DataTable> _multiSelectedValues;
        /// <summary>
        /// Prepares one page of the group: takes the shared tables, lookups and service, loads
        /// version and category data, runs the page-specific setup chosen by pageId, and registers
        /// save listeners for every table definition in the group. It is meant to run on each page
        /// switch. Each listener is removed before it is added, so repeated calls leave at most one
        /// subscription per row.
        /// </summary>
        public void AttachEvent(
            string pageGroup,
            string pageName,
            ChartViewModel model,
            Dictionary<string,
            ObservableCollection<DynamicTableDefinition>> tableDefinitions,
            Dictionary<string, TableRow> tables,
            Dictionary<string, ObservableCollection<object>> lookups,
            IChartService chartService,
            ChartDetails chartDetails,
            string pageId)
        {
            _properties = new List<string>();
            _viewModel = model;
            _tables = tables;
            _lookups = lookups;
            _chartDetails = chartDetails;
            _chartService = chartService;
            // Dictionary indexer, so a pageGroup with no definitions throws KeyNotFoundException
            // before any listener is registered.
            _tableDefinitions = tableDefinitions[pageGroup];
            _multiSelectedValues = new Dictionary<string, DataTable>();            


            // Removed up front so the stroke scale handler stays attached only while page 4.1 is
            // shown. Only the 4.1 branch adds it back.
            RemoveWeakEventListener(tables[TableStringDeclarations.PR_NABC], OnClick_AddStrokeScaleScores, "STROKE_SCALE");
           
            TableRow servicesTBDataRow = chartService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
            TableRow tbDatapointsDataRow = chartService.GetTableRow(TableStringDeclarations.TB_DATAPOINTS, new Dictionary<string, object>());
            // Both arguments come from single-row tables fetched with empty criteria. The result
            // decides V2 or V3 handling in every save path below.
            _pickListVersion = chartService.GetNemsisPickListVersion(Convert.ToInt32(tbDatapointsDataRow[ColumnStringDeclarations.DP_ASSESS_EXT]), Convert.ToInt32(servicesTBDataRow[ColumnStringDeclarations.PR_ASSESS_EXT]));
            // Pertinent negatives are on when the services row has PR_PERTNEG equal to 1. This
            // local value chooses the lookup queries and the multi-row handling of the select
            // tables during this attach only.
            bool isPrNegativeApplied = Convert.ToInt32(servicesTBDataRow[ColumnStringDeclarations.PR_PERTNEG]) == 1;
            // Category row of the chart, or null when none matches. Equals compares the boxed
            // values, so the ID and CATEGORY cells must have the same runtime type as well as the
            // same value.
            _drCategory = OptiMobileContext.Current.PRCategory.Select().FirstOrDefault(r => r["ID"].Equals(_tables[TableStringDeclarations.PR_MAIN]["CATEGORY"]));
            // This branch runs on the first attach only, while the snapshot is still null.
            if (_tables.ContainsKey(TableStringDeclarations.PR_ASSESS_SELECT) && _allPrAssessSelectData == null)
            {
                // Builds the mental and neurological lists from PR_EXAM by LOCATION_ID, each item
                // ending with a semicolon. For example, exam values 5 and 9 at location 12 give
                // mental "5;9;". Rows at any other location are ignored.
                _allPrAssessSelectData = _chartService.GetDataTable(TableStringDeclarations.PR_EXAM, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID } });
                string mental = string.Empty;
                string neurological = string.Empty;
                _allPrAssessSelectData.Rows.Cast<DataRow>().ForEach(row =>
                {
                    if (row["LOCATION_ID"].ToSafeString().ToUpper() == "12")
                    {
                        mental += row["EXAM_VALUE_ID"].ToSafeString() + ";";
                    }
                    else if (row["LOCATION_ID"].ToSafeString().ToUpper() == "13")
                    {
                        neurological += row["EXAM_VALUE_ID"].ToSafeString() + ";";
                    }
                });
                // The PR_EXAM rows were needed only for the strings. The snapshot now becomes the
                // PR_ASSESS_SELECT rows that SavePrAssess compares against.
                _allPrAssessSelectData = _chartService.GetDataTable(TableStringDeclarations.PR_ASSESS_SELECT, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID } });
                // Current and OLD values are set to the same string, so the form opens with no
                // pending difference between them.
                _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.VALUEMENTAL] = mental;
                _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.OLDVALUEMENTAL] = mental;
                _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.VALUENEUROLOGICAL] = neurological;
                _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.OLDVALUENEUROLOGICAL] = neurological;
            }
            else if (_tables.ContainsKey(TableStringDeclarations.PR_ASSESS_SELECT))
            {
                // Reached on every later AttachEvent. The lists read on the first one, or picked
                // since, stay on the chart's PR_ASSESS_SELECT row; the OLD values are set to them,
                // with change notification off so nothing is saved, so the form starts again with
                // no pending difference.
                _tables[TableStringDeclarations.PR_ASSESS_SELECT].IsStopRaiseChange = true;
                _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.OLDVALUEMENTAL] = _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.VALUEMENTAL];
                _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.OLDVALUENEUROLOGICAL] = _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.VALUENEUROLOGICAL];
                _tables[TableStringDeclarations.PR_ASSESS_SELECT].IsStopRaiseChange = false;
            }

            // Page 4.1: reloads the patient, sets Broselow visibility by age, builds the
            // thrombolytic, Broselow and stroke scale lists, and attaches the stroke scale
            // handler.
            if (pageId.Equals("4.1") && _tables.ContainsKey(TableStringDeclarations.PR_NABC))
            {
                _tables[TableStringDeclarations.PT_MAIN] = _chartService.GetEditablePatientDetails(chartDetails.PTID);
                double? dayFromPtMain = OptiMobileContext.GetDayFromPtMain(
                    _tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE],
                    (string)_tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString(),
                    _tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB]);
                // Age in years is days divided by 365, rounded by Convert.ToInt32 to the nearest
                // whole number. For example, 6752 days gives 18.498, which rounds to 18 and shows
                // the Broselow colour. 6753 days gives 18.501, which rounds to 19 and hides it. An
                // unknown age also hides it.
                var daysOlds = !dayFromPtMain.HasValue ? 0 : Convert.ToInt32(dayFromPtMain.Value / 365d);
                if (dayFromPtMain.HasValue && daysOlds <= 18)
                {
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.VISIBLEBROSELOWCOLOR, true);
                }
                else
                {
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.VISIBLEBROSELOWCOLOR, false);
                }

                // Each of the three lookups below has the same three-way choice. With pertinent
                // negatives on, the full table is used. Otherwise the rows are filtered, and the
                // saved value is added back when there is one, so it can still be shown.
                string thromValue = _tables[TableStringDeclarations.PR_ASSESS]["THROM_SCREEN"].ToSafeString();
                if (isPrNegativeApplied)
                {
                    _lookups["THROMSCREEN"] = new ObservableCollection<object>(chartService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                                                    SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen ORDER BY Display;"));
                    _viewModel.Lookups.SetValue("THROMSCREEN", _lookups["THROMSCREEN"]);

                    // Entries are matched by comparing the string form of their Value with the
                    // saved value. When nothing matches, null is set and the combo shows blank.
                    var thromvalue = _lookups["THROMSCREEN"].Where(o => ((o as LookupValue).Value).ToSafeString() == thromValue)
                    .FirstOrDefault();

                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS).SetValue("THROM_SCREENVALUE", thromvalue as LookupValue);
                }
                else if (!string.IsNullOrEmpty(thromValue))
                {
                    // Keeps rows whose nemsis3 is not a negative, plus ids -25 to -5, plus the
                    // saved id. Single quotes are doubled so the value stays one SQL literal.
                    _lookups["THROMSCREEN"] = new ObservableCollection<object>(chartService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where nemsis3 not in (select ID from TB_NEMSIS3_NEGATIVES)
                                                                UNION
                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where id between -25 and -5
                                                                UNION
                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where id = '" + thromValue.Replace("'", "''") + "'"));
                    _viewModel.Lookups.SetValue("THROMSCREEN", _lookups["THROMSCREEN"]);

                    var thromvalue = _lookups["THROMSCREEN"].Where(o => ((o as LookupValue).Value).ToSafeString() == thromValue)
                    .FirstOrDefault();

                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS).SetValue("THROM_SCREENVALUE", thromvalue as LookupValue);
                }
                else
                {
                    // No saved value, so only the filtered rows and the -25 to -5 range are
                    // listed, and the matching step finds the blank entry or nothing.
                    _lookups["THROMSCREEN"] = new ObservableCollection<object>(chartService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where nemsis3 not in (select ID from TB_NEMSIS3_NEGATIVES)
                                                                UNION
                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where id between -25 and -5"));
                    _viewModel.Lookups.SetValue("THROMSCREEN", _lookups["THROMSCREEN"]);

                    var thromvalue = _lookups["THROMSCREEN"].Where(o => ((o as LookupValue).Value).ToSafeString() == thromValue)
                    .FirstOrDefault();

                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS).SetValue("THROM_SCREENVALUE", thromvalue as LookupValue);
                }

                // Same three-way choice as above, with two differences: the blank entry's value is
                // an empty string instead of null, and the range filter is on nemsis3 instead of
                // id. No selected item is set for Broselow here.
                string broselowValue = _tables[TableStringDeclarations.PR_NABC]["BROSELOW"].ToSafeString();
                if (isPrNegativeApplied)
                {
                    _lookups["PRBROSELOW"] = new ObservableCollection<object>(chartService.GetLookup(@"SELECT '' AS Display, '' AS [Value] UNION 
                                                                                                    SELECT NAME as Display, ID as [Value] FROM TB_PRBROSELOW ORDER BY Display;"));

                    _viewModel.Lookups.SetValue("PRBROSELOW", _lookups["PRBROSELOW"]);
                }
                else if (!string.IsNullOrEmpty(broselowValue))
                {
                    _lookups["PRBROSELOW"] = new ObservableCollection<object>(chartService.GetLookup(@"SELECT '' AS Display, '' AS [Value] UNION 
                                                                SELECT NAME as Display, ID as [Value] FROM TB_PRBROSELOW where nemsis3 not in (select ID from TB_NEMSIS3_NEGATIVES)
                                                                UNION
                                                                SELECT NAME as Display, ID as [Value] FROM TB_PRBROSELOW where nemsis3 between -25 and -5
                                                                UNION
                                                                SELECT NAME as Display, ID as [Value] FROM TB_PRBROSELOW where id = '" + broselowValue.Replace("'", "''") + "'"));
                    _viewModel.Lookups.SetValue("PRBROSELOW", _lookups["PRBROSELOW"]);
                }
                else
                {
                    _lookups["PRBROSELOW"] = new ObservableCollection<object>(chartService.GetLookup(@"SELECT '' AS Display, '' AS [Value] UNION 
                                                                SELECT NAME as Display, ID as [Value] FROM TB_PRBROSELOW where nemsis3 not in (select ID from TB_NEMSIS3_NEGATIVES)
                                                                UNION
                                                                SELECT NAME as Display, ID as [Value] FROM TB_PRBROSELOW where nemsis3 between -25 and -5"));
                    _viewModel.Lookups.SetValue("PRBROSELOW", _lookups["PRBROSELOW"]);
                }


                // Stroke scales are limited to the ones linked to the chart's CMDFAC_ID through
                // CMDFAC_STROKE_SCALE, found by joining PR_MAIN on the chart's PRID text.
                string strokScaleValue = _tables[TableStringDeclarations.PR_NABC]["STROKE_SCALE"].ToSafeString();
                var prId = _chartDetails.PRID.ToSafeString();
                if (isPrNegativeApplied)
                {
                    _lookups["STROKESCALE"] = new ObservableCollection<object>(chartService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                                                     SELECT tss.NAME as Display, tss.ID as [Value] FROM TB_STROKE_SCALE tss,PR_MAIN pr, CMDFAC_STROKE_SCALE css 
                                                                                                     where pr.CMDFAC_ID = css.CMDFAC_ID
                                                                                                     AND css.STROKE_SCALE_ID = tss.ID 
                                                                                                     AND pr.PRID = '" + prId + "' ORDER BY Display;"));
                    _viewModel.Lookups.SetValue("STROKESCALE", _lookups["STROKESCALE"]);

                    var strokscalevalue = _lookups["STROKESCALE"].Where(o => ((o as LookupValue).Value).ToSafeString() == strokScaleValue)
                    .FirstOrDefault();

                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("STROKE_SCALEVALUE", strokscalevalue as LookupValue);
                }
                else if (!string.IsNullOrEmpty(strokScaleValue))
                {
                    // Without pertinent negatives, a scale whose NEMSIS3_EVITALS29 is a negative
                    // is dropped unless its id is below zero. The saved scale is added back by id.
                    _lookups["STROKESCALE"] = new ObservableCollection<object>(chartService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                                                                SELECT tss.NAME as Display, tss.ID as [Value] FROM TB_STROKE_SCALE tss,PR_MAIN pr, CMDFAC_STROKE_SCALE css
                                                                                                                where 
                                                                                                                (tss.NEMSIS3_EVITALS29 not in (select ID from TB_NEMSIS3_NEGATIVES) OR tss.Id < 0)
                                                                                                                AND pr.CMDFAC_ID = css.CMDFAC_ID
                                                                                                                AND css.STROKE_SCALE_ID = tss.ID 
                                                                                                                and pr.prid = '" + prId + @"'UNION
                                                                                                                SELECT NAME as Display, ID as [Value] FROM TB_STROKE_SCALE where id = '" + strokScaleValue.Replace("'", "''") + "'  Order by display"));
                    _viewModel.Lookups.SetValue("STROKESCALE", _lookups["STROKESCALE"]);

                    var strokscalevalue = _lookups["STROKESCALE"].Where(o => ((o as LookupValue).Value).ToSafeString() == strokScaleValue)
                    .FirstOrDefault();

                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("STROKE_SCALEVALUE", strokscalevalue as LookupValue);
                }
                else
                {
                    _lookups["STROKESCALE"] = new ObservableCollection<object>(chartService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                                                            SELECT tss.NAME as Display, tss.ID as [Value] FROM TB_STROKE_SCALE tss,PR_MAIN pr, CMDFAC_STROKE_SCALE css
                                                                                                            where 
                                                                                                            (tss.NEMSIS3_EVITALS29 not in (select ID from TB_NEMSIS3_NEGATIVES) OR tss.Id < 0)
                                                                                                            AND pr.CMDFAC_ID = css.CMDFAC_ID
                                                                                                            AND css.STROKE_SCALE_ID = tss.ID 
                                                                                                            and pr.prid = '" + prId + "'"));
                    _viewModel.Lookups.SetValue("STROKESCALE", _lookups["STROKESCALE"]);

                    var strokscalevalue = _lookups["STROKESCALE"].Where(o => ((o as LookupValue).Value).ToSafeString() == strokScaleValue)
                    .FirstOrDefault();

                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("STROKE_SCALEVALUE", strokscalevalue as LookupValue);
                }

                // Sets the LKW and GCS enabled flags from the current pertinent-negative codes
                // before any handler reads them.
                EnableDisablePertinentNegative();
                RemoveWeakEventListener(tables[TableStringDeclarations.PR_NABC], OnClick_AddStrokeScaleScores, "STROKE_SCALE");
                AddWeakEventListener(tables[TableStringDeclarations.PR_NABC], OnClick_AddStrokeScaleScores, "STROKE_SCALE");
            }

            else if (pageId.Equals("4.2") && _tables.ContainsKey(TableStringDeclarations.PR_NABC))
            {
                // Page 4.2 reloads the patient, so the age-based GCS lists and RTS or PTS columns
                // use current demographics.
                _tables[TableStringDeclarations.PT_MAIN] = _chartService.GetEditablePatientDetails(_chartDetails.PTID);
                EnableDisablePertinentNegative();
                UpdateLookupCollection();
            }
            else if (pageId.Equals("4.4")
                    && _tables.ContainsKey(TableStringDeclarations.PR_ASSESS)
                    && _tables[TableStringDeclarations.PR_ASSESS][StringDeclarations.ARECONTROLSENABLED].ToSafeString().Contains("0"))
            {
                // If any immobilization field already holds a value, the controls are forced on.
                // The VALUE property is then raised so bound controls reread the flag.
                if (_prAssessImmobilizedColumns.Count(c => _tables[TableStringDeclarations.PR_ASSESS][c] != null) > 0
                    || _prAssessImmobilizedColumnsPrNabc.Count(c => _tables[TableStringDeclarations.PR_NABC][c] != null) > 0)
                {

                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS)
                        .SetValue(StringDeclarations.ARECONTROLSENABLED, 1);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS)
                        .RaisePropertyChangedEvent("ARECONTROLSENABLEDVALUE");
                }
            }
            else if (pageId.Equals("4.5") && _tables.ContainsKey(TableStringDeclarations.PR_NABC) && string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_NABC]["AIR_ETT_SIZE_UNIT"].ToSafeString()))
            {
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("AIR_ETT_SIZE_UNIT", "mm");
            }
            // Registered on every page that has PR_ASSESS, not only 4.4, so turning the controls
            // off clears the immobilization fields wherever it happens.
            if(_tables.ContainsKey(TableStringDeclarations.PR_ASSESS))
            {
                RemoveWeakEventListener(tables[TableStringDeclarations.PR_ASSESS], OnChangedImmobilized, StringDeclarations.ARECONTROLSENABLED);
                AddWeakEventListener(tables[TableStringDeclarations.PR_ASSESS], OnChangedImmobilized, StringDeclarations.ARECONTROLSENABLED);
            }

            // Picks a save handler for each definition. Version-specific and multi-row tables go
            // to OnChanged_SaveDataTable, and all others go to OnChanged_SaveTableRow.
            tableDefinitions[pageGroup].ForEach(table =>
            {
                if (_tables.ContainsKey(table.AliasName) && table.VersionProperty != null)
                {
                    // Returning inside the lambda skips only this definition, so the definition
                    // for the other version gets no listener.
                    if(!PrAssessMatch(table.AliasName, table.VersionProperty))
                    {
                        return;
                    }


                    if (table.AliasName == TableStringDeclarations.PR_ASSESS_SELECT || table.AliasName == TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE ||
                        table.AliasName == TableStringDeclarations.PR_ASSESSNEURO_SELECT || table.AliasName == TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE)
                    {
                        // This sets the flag on the shared definition object in the caller's
                        // collection, not on a copy.
                        if (!isPrNegativeApplied)
                        {
                            table.HasMultipleRowsForCriteria = false;
                        }
                    }

                    if ((table.AliasName == "PR_ASSESS_SELECT" || table.AliasName == "PR_ASSESSNEURO_SELECT"
                         || table.AliasName == "PR_ASSESS_SELECT_NEGATIVE" || table.AliasName == "PR_ASSESSNEURO_SELECT_NEGATIVE"))
                    {
                        // Loaded once per attach. GetDataTable also writes the semicolon list into
                        // ValueProperty, and FillSelectedText turns it into display text without
                        // raising a property change.
                        if (!_multiSelectedValues.ContainsKey(table.AliasName))
                        {                            
                            _multiSelectedValues.Add(table.AliasName, GetDataTable(table));
                            FillSelectedText(table, false);
                        }
                    }
                    // Version-specific tables always use the data-table save, whatever
                    // HasMultipleRowsForCriteria says.
                    RemoveWeakEventListener(_tables[table.AliasName], OnChanged_SaveDataTable);
                    AddWeakEventListener(_tables[table.AliasName], OnChanged_SaveDataTable);
                }
                else
                {
                    // Reached for definitions with no version or whose alias is not in _tables.
                    // The alias must be present here anyway, because the dictionary indexer throws
                    // for a missing key.
                    if (table.HasMultipleRowsForCriteria)
                    {
                        if (!_multiSelectedValues.ContainsKey(table.AliasName))
                        {                            
                            _multiSelectedValues.Add(table.AliasName, GetDataTable(table));
                            FillSelectedText(table, false);
                        }
                        RemoveWeakEventListener(_tables[table.AliasName], OnChanged_SaveDataTable);
                        AddWeakEventListener(_tables[table.AliasName], OnChanged_SaveDataTable);
                    }
                    else
                    {
                        RemoveWeakEventListener(_tables[table.AliasName], OnChanged_SaveTableRow);
                        AddWeakEventListener(_tables[table.AliasName], OnChanged_SaveTableRow);
                    }                    
                }
            });

            // Records the current scale, so only a later change to a different id deletes saved
            // scores. TryParse leaves 0 when the cell is empty or not a number. This line needs
            // PR_NABC on every page.
            int.TryParse(_tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.STROKE_SCALE].ToSafeString(), out _selectedStrokeScaleId);
        }

        /// <summary>
        /// Runs when STROKE_SCALE changes on PR_NABC. It loads the score items for the chosen
        /// scale, resets the saved scores when the scale differs from the last one, and opens the
        /// scores dialog modally when the scale has items.
        /// </summary>
        private void OnClick_AddStrokeScaleScores(object source, PropertyChangedEventArgs args)
        {
            // When _viewModel is null the gate is null: Wait is skipped, and using accepts a null
            // resource.
            using (var gate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                int.TryParse(_tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.STROKE_SCALE].ToSafeString(), out int selectedStrokeScaleId);
                DataTable strokeScaleScores = _neuroService.GetTBStrokeScaleScoresByScaleID(selectedStrokeScaleId);
                // Choosing a different scale deletes the chart's saved entries under key 0 and
                // sets the score to 0 before the new scale is shown. Choosing the same scale again
                // keeps them.
                if (_selectedStrokeScaleId != selectedStrokeScaleId)
                {
                    _neuroService.DeletePrStrokeScalesForChart(_chartDetails.PRID, 0);
                    _tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.STROKESCALE_SCORE] = 0;
                    _selectedStrokeScaleId = selectedStrokeScaleId;
                }
                // A scale with no score items opens no dialog. The reset above has already
                // happened.
                if (strokeScaleScores.Rows.Count == 0)
                {
                    return;
                }
                _strokeScaleScoresViewModel = _lazyStrokeScaleScoresViewModel();
                _strokeScaleScoresViewModel.StrokeScaleScores = strokeScaleScores;
                // The dialog starts from the chart's saved entries, so reopening it for the same
                // scale shows the earlier picks.
                _strokeScaleScoresViewModel.StrokeScales = _neuroService.GetPrStrokeScalesForChart(_chartDetails.PRID, 0);
                _strokeScaleScoresViewModel.SaveCommand = new RelayCommand<object>(SaveStrokeScales);
                _strokeScaleScoresViewModel.CloseCommand = new RelayCommand<object>(CloseStrokeScale);
                ShowNewWindow(_parentWindow);
            }
        }

        /// <summary>
        /// Replaces the saved entries: deletes every entry under key 0, then saves one per dialog
        /// row and writes the dialog's Total into STROKESCALE_SCORE. Unboxing with (decimal) needs
        /// STROKE_SCALE_ID to be stored as a decimal, or it throws InvalidCastException.
        /// </summary>
        private void SaveStrokeScales(object obj)
        {
            _neuroService.DeletePrStrokeScalesForChart(_chartDetails.PRID, 0);
            foreach (DataRow row in _strokeScaleScoresViewModel.StrokeScales.Rows)
            {
                row[ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                _neuroService.SavePrStrokeScales(_chartDetails.PRID, 0, (decimal)row[ColumnStringDeclarations.STROKE_SCALE_ID]);
            }
            _tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.STROKESCALE_SCORE] = _strokeScaleScoresViewModel.Total;
            _strokeScaleScoresViewModel.Close();
        }

        private void CloseStrokeScale(object obj)
        {
            _strokeScaleScoresViewModel.Close();
        }

        /// <summary>
        /// Blocks until the dialog closes. SaveStrokeScales and CloseStrokeScale both end it by
        /// calling Close.
        /// </summary>
        private bool? ShowNewWindow(IView parentWindow)
        {
            return _strokeScaleScoresViewModel.ShowDialog(parentWindow).Value;
        }

        /// <summary>
        /// Sets each enabled flag to 1 when its pertinent-negative code is empty and to 0 when a
        /// code is present. LKW treats whitespace-only codes as empty, while the GCS checks count
        /// them as present. Every alias must be a key in _tables, and the null checks only skip
        /// rows stored as null.
        /// </summary>
        private void EnableDisablePertinentNegative()
        {
            if (_tables[TableStringDeclarations.PR_NEGATIVE_LKW] != null)
            {
                string LKWPertinentValue = _tables[TableStringDeclarations.PR_NEGATIVE_LKW][ColumnStringDeclarations.CODE].ToSafeString();
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(
                    PropertyStringDeclarations.LKWPERTINENTENABLED,
                    string.IsNullOrWhiteSpace(LKWPertinentValue) ? 1 : 0);
            }
            if (_tables[TableStringDeclarations.PR_NEGATIVE_GCSE] != null)
            {
                string GCSPertinentValue = _tables[TableStringDeclarations.PR_NEGATIVE_GCSE][ColumnStringDeclarations.CODE].ToSafeString();

                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(
                    PropertyStringDeclarations.GCSEYEENABLED,
                    string.IsNullOrEmpty(GCSPertinentValue) ? 1 : 0);
            }
            if (_tables[TableStringDeclarations.PR_NEGATIVE_GCSV] != null)
            {
                string GCSPertinentValue = _tables[TableStringDeclarations.PR_NEGATIVE_GCSV][ColumnStringDeclarations.CODE].ToSafeString();

                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(
                    PropertyStringDeclarations.GCSVENABLED,
                    string.IsNullOrEmpty(GCSPertinentValue) ? 1 : 0);
            }
            if (_tables[TableStringDeclarations.PR_NEGATIVE_GCSM] != null)
            {
                string GCSPertinentValue = _tables[TableStringDeclarations.PR_NEGATIVE_GCSM][ColumnStringDeclarations.CODE].ToSafeString();

                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(
                    PropertyStringDeclarations.GCSMENABLED,
                    string.IsNullOrEmpty(GCSPertinentValue) ? 1 : 0);
            }
            if (_tables[TableStringDeclarations.PR_NEGATIVE_GCSSCORE] != null)
            {
                string GCSTOTALPertinentValue = _tables[TableStringDeclarations.PR_NEGATIVE_GCSSCORE][ColumnStringDeclarations.CODE].ToSafeString();

                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(
                    PropertyStringDeclarations.TOTSCOREENABLED,
                    string.IsNullOrEmpty(GCSTOTALPertinentValue) ? 1 : 0);
            }
        }
        /// <summary>
        /// Rebuilds the three pediatric GCS lists for the patient's age, sets whether the RTS or
        /// the PTS column shows, and reselects the stored GCS values in the new lists.
        /// </summary>
        private void UpdateLookupCollection()
        {
            if (!_tables.ContainsKey(TableStringDeclarations.PT_MAIN))
            {
                return;
            }

            // Change notification is off while the lists are rebuilt and the values reselected, so
            // these updates are not taken as user edits.
            _tables[TableStringDeclarations.PR_NABC].IsStopRaiseChange = true;
            var age = _tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE];
            var ageType = _tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString();
            var dob = _tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB];
            double? dayFromPtMain = OptiMobileContext.GetDayFromPtMain(age, ageType, dob);
            double days = !dayFromPtMain.HasValue ? 0 : dayFromPtMain.Value;
            var gcsEye1 = _tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.GCS_EYE_1].GetDecimal();
            var gcsMotor1 = _tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.GCS_MOTOR_1].GetDecimal();
            var gcsVerbal1 = _tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.GCS_VERBAL_1].GetDecimal();

            // The collections are cleared and refilled in place, so controls bound to them keep
            // the same instance and see the new items.
            _lookups[LookupStringDeclarations.PRGCSPEDIE].Clear();
            _lookups[LookupStringDeclarations.PRGCSPEDIM].Clear();
            _lookups[LookupStringDeclarations.PRGCSPEDIV].Clear();

            // Patients older than 730 days, or of unknown age, get the "25" source lists, and
            // younger ones get the "24" lists. For example, 500 days takes the "24" lists and 800
            // days the "25" lists.
            if (days > 730d || !dayFromPtMain.HasValue)
            {
                _lookups[LookupStringDeclarations.PRGCSPEDIE].AddRange(_lookups[LookupStringDeclarations.PRGCSPEDIE25]);
                _lookups[LookupStringDeclarations.PRGCSPEDIM].AddRange(_lookups[LookupStringDeclarations.PRGCSPEDIM25]);
                _lookups[LookupStringDeclarations.PRGCSPEDIV].AddRange(_lookups[LookupStringDeclarations.PRGCSPEDIV25]);
            }
            else
            {
                _lookups[LookupStringDeclarations.PRGCSPEDIE].AddRange(_lookups[LookupStringDeclarations.PRGCSPEDIE24]);
                _lookups[LookupStringDeclarations.PRGCSPEDIM].AddRange(_lookups[LookupStringDeclarations.PRGCSPEDIM24]);
                _lookups[LookupStringDeclarations.PRGCSPEDIV].AddRange(_lookups[LookupStringDeclarations.PRGCSPEDIV24]);
            }

            // With no category row, showRts stays 0 and both columns are hidden.
            var showRts = 0;
            if (_drCategory != null)
            {
                showRts = Convert.ToInt32(_drCategory[ColumnStringDeclarations.SHOW_RTS]);
            }
            // RTS or PTS shows only when DP_RTS is 1 and the category allows it. Ages over 4380
            // days show RTS and younger ones show PTS. For example, 4000 days shows the PTS
            // column. An unknown age counts as 0 days, so it shows PTS.
            if (_tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_RTS].SafeConvert<decimal>() == 1 && showRts > 0)
            {
                if (days > 4380d)
                {
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.VISIBLECOLLAPSEDRTSCOLUMN, true);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.VISIBLECOLLAPSEDPRTSCOLUMN, false);
                }
                else
                {
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.VISIBLECOLLAPSEDPRTSCOLUMN, true);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.VISIBLECOLLAPSEDRTSCOLUMN, false);
                }
            }
            else
            {
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.VISIBLECOLLAPSEDPRTSCOLUMN, false);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.VISIBLECOLLAPSEDRTSCOLUMN, false);
            }

            // Reselects by decimal equality. A stored value missing from the new list sets null,
            // so the combo shows blank while the stored cell is left as it was.
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("GCS_EYE_1VALUE", _lookups[LookupStringDeclarations.PRGCSPEDIE].Cast<LookupValue>().FirstOrDefault(l => l.Value.GetDecimal().Equals(gcsEye1)));
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("GCS_MOTOR_1VALUE", _lookups[LookupStringDeclarations.PRGCSPEDIM].Cast<LookupValue>().FirstOrDefault(l => l.Value.GetDecimal().Equals(gcsMotor1)));
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("GCS_VERBAL_1VALUE", _lookups[LookupStringDeclarations.PRGCSPEDIV].Cast<LookupValue>().FirstOrDefault(l => l.Value.GetDecimal().Equals(gcsVerbal1)));
            _tables[TableStringDeclarations.PR_NABC].IsStopRaiseChange = false;
        }

        /// <summary>
        /// True when any of the four GCS enabled flags is 0, that is, when a pertinent negative is
        /// set on eye, motor, verbal or total. This is separate from the PR_PERTNEG setting read in
        /// AttachEvent.
        /// </summary>
        private bool IsPrNegativeApplied()
        {
            var isGcsE = _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).GetValue<int>(PropertyStringDeclarations.GCSEYEENABLED) == 0;
            var isGcsM = _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).GetValue<int>(PropertyStringDeclarations.GCSMENABLED) == 0;
            var isGcsV = _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).GetValue<int>(PropertyStringDeclarations.GCSVENABLED) == 0;
            var isTotalGcs = _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).GetValue<int>(PropertyStringDeclarations.TOTSCOREENABLED) == 0;

            return isGcsE | isGcsM | isGcsV | isTotalGcs;
        }

        /// <summary>
        /// Recomputes GCS1, RTS and PTS_TOTAL after a relevant property changes. It clears the
        /// three totals, reads the parts as doubles, and writes each total back only when its
        /// column is visible and its inputs are present. Names outside _propertyNames return at
        /// once.
        /// </summary>
        private void SetGcs1RtsAndPtsTotal(PropertyChangedEventArgs args)
        {
            if (IsPropertyMissing(args.PropertyName.ToUpper()))
            {
                return;
            }

            // The totals are cleared with notification off first, so a total whose inputs are now
            // all empty stays null instead of keeping an old value.
            _tables[TableStringDeclarations.PR_NABC].IsStopRaiseChange = true;
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(ColumnStringDeclarations.GCS1, default(decimal?));
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("RTS", default(decimal?));
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("PTS_TOTAL", default(decimal?));
            _tables[TableStringDeclarations.PR_NABC].IsStopRaiseChange = false;

            double rts = 0;
            double rtsCalculated = 0;

            double gcsE = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.GCS_EYE_1);
            double gcsM = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.GCS_MOTOR_1);
            double gcsV = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.GCS_VERBAL_1);
            double rtsBp = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.RTS_BP);
            double rtsResp = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.RTS_RESP);
            double ptsSize = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.PTS_SIZE);
            double ptsBp = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.PTS_BP);
            double ptsSke = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.PTS_SKEL);
            double ptsAir = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.PTS_AIR);
            double ptsCns = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.PTS_CNS);
            double ptsWou = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.PTS_WOUND);

            // When all three GCS parts have values while a GCS negative is set, the total's
            // pertinent-negative selection is cleared.
            if (gcsE > 0 && gcsM > 0 && gcsV > 0 && IsPrNegativeApplied())
            {
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSSCORE).SetValue("CODEVALUE", default(LookupValue));
            }

            // GCS1 is written as the plain sum of the three parts, for example 4 + 6 + 5 = 15.
            // This happens only when the GCS section property exists and is true, at least one
            // part is non-empty, and no GCS negative is set.
            if (_viewModel.Properties.Properties.Where(p => p.Name.Equals("ISVISIBLEGCSSECTION", StringComparison.InvariantCultureIgnoreCase)).Count() > 0
                && _viewModel.Properties.GetValue<bool>("ISVISIBLEGCSSECTION")
                && _gcs1Columns.Where(c => !string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_NABC][c].ToSafeString())).Count() > 0
                && !IsPrNegativeApplied())
            {
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue<decimal?>(ColumnStringDeclarations.GCS1, Convert.ToDecimal(gcsE + gcsM + gcsV));
            }


            // GCS1 is read back from the row, so a total that was cleared above counts as whatever
            // GetDouble gives for an empty cell. Bands: 13–15 gives 4, 9–12 gives 3, 6–8 gives 2,
            // 4–5 gives 1, below 4 gives 0. Above 15 keeps the starting 0.
            double gcs1 = GetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.GCS1);
            if (gcs1 > 12 && gcs1 < 16)
            {
                rtsCalculated = 4;
            }
            else if (gcs1 > 8 && gcs1 < 13)
            {
                rtsCalculated = 3;
            }
            else if (gcs1 > 5 && gcs1 < 9)
            {
                rtsCalculated = 2;
            }
            else if (gcs1 > 3 && gcs1 < 6)
            {
                rtsCalculated = 1;
            }
            else if (gcs1 < 4)
            {
                rtsCalculated = 0;
            }

            if (_tables.ContainsKey(TableStringDeclarations.TB_DATAPOINTS) &&
                _tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_RTSCALC].SafeConvert<decimal>() == 1)
            {
                // Weighted RTS. For example, band 4 with BP 4 and resp 4 gives 3.7472 + 2.9304 +
                // 1.1632 = 7.8408. The unweighted sum below would give 12.
                rts = (rtsCalculated * 0.9368 + rtsBp * 0.7326 + rtsResp * 0.2908);
            }
            else
            {
                // Plain sum of the coded values. For example, band 3 with BP 4 and resp 3 gives
                // 10.
                rts = rtsCalculated + rtsBp + rtsResp;
            }

            // RTS is written only when its column is visible, at least one of GCS1, BP and resp is
            // non-empty, and BP or resp is not null. A GCS total alone does not produce an RTS.
            if (_viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).GetValue<bool>("VISIBLECOLLAPSEDRTSCOLUMN")
                && _rtsColumns.Where(c => !string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_NABC][c].ToSafeString())).Count() > 0)
            {
                if (_tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.RTS_BP] != null
                || _tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.RTS_RESP] != null)
                {
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue<decimal?>("RTS", Convert.ToDecimal(rts));
                }

            }


            if (_viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).GetValue<bool>("VISIBLECOLLAPSEDPRTSCOLUMN")
                && _ptsColumns.Where(c => !string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_NABC][c].ToSafeString())).Count() > 0)
            {
                // Plain sum of the six PTS parts. For example, parts 2, 1, 2, 1, 2 and 2 give 10.
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue<decimal?>("PTS_TOTAL", Convert.ToDecimal(ptsSize + ptsBp + ptsSke + ptsAir + ptsCns + ptsWou));
            }


            // OnChanged_SaveTableRow returns early for these three names before its own highlight
            // call, so the highlight for the computed totals is raised here.
            RaiseDataHighlightProperty(_tables[TableStringDeclarations.PR_NABC], new PropertyChangedEventArgs(ColumnStringDeclarations.GCS1));
            RaiseDataHighlightProperty(_tables[TableStringDeclarations.PR_NABC], new PropertyChangedEventArgs("RTS"));
            RaiseDataHighlightProperty(_tables[TableStringDeclarations.PR_NABC], new PropertyChangedEventArgs("PTS_TOTAL"));
        }

        /// <summary>
        /// Reads a cell as a double through GetDouble. Every caller passes fixed, non-empty table
        /// and column names.
        /// </summary>
        private double GetTableValue(string tableName, string columnName)
        {
            double ret = 0;
            if ((!string.IsNullOrWhiteSpace(tableName)) || !string.IsNullOrWhiteSpace(columnName))
            {
                ret = _tables[tableName][columnName].GetDouble();
            }
            return ret;
        }
        private void TrySetTableValue(string tableName, string columnName, double value)
        {
            if (string.IsNullOrWhiteSpace(tableName)
                || string.IsNullOrWhiteSpace(columnName))
            {
                return;
            }

            double orginalValue = _tables[tableName][columnName].GetDouble();
        }

        /// <summary>
        /// Called from OnChanged_SaveTableRow when CHEM_PARALYZED changes. Only codes 1 and 0 take
        /// a branch, and any other value does nothing. The code-1 branch also raises change events
        /// for HEAD_CONCIOUSNESS and its VALUE property so bound controls reread them.
        /// </summary>
        private void OnChangedChem_Paralyzed(object sender, PropertyChangedEventArgs args)
        {
            decimal code = _tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.CHEM_PARALYZED].GetDecimal();
            if (code == 1)
            {
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.MOTOR_LA, 4);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.MOTOR_RA, 4);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.MOTOR_LL, 4);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.MOTOR_RL, 4);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.SENSORY_LA, 3);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.SENSORY_RA, 3);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.SENSORY_LL, 3);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.SENSORY_RL, 3);

                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.HEAD_CONCIOUSNESS, 4);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.GCS_EYE_1, 1);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.GCS_MOTOR_1, 1);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.GCS_VERBAL_1, 1);

                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).RaisePropertyChangedEvent(ColumnStringDeclarations.HEAD_CONCIOUSNESS);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).RaisePropertyChangedEvent("HEAD_CONCIOUSNESSVALUE");
            }
            else if (code == 0)
            {
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.MOTOR_LA, 0);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.MOTOR_RA, 0);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.MOTOR_LL, 0);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.MOTOR_RL, 0);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.SENSORY_LA, 0);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.SENSORY_RA, 0);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.SENSORY_LL, 0);
                TrySetTableValue(TableStringDeclarations.PR_NABC, ColumnStringDeclarations.SENSORY_RL, 0);
            }
        }

        /// <summary>
        /// Runs when ARECONTROLSENABLED changes on PR_ASSESS. It always raises the VALUE property.
        /// When the flag text contains "0", it nulls the five PR_ASSESS and two PR_NABC
        /// immobilization fields and raises their properties so the controls clear.
        /// </summary>
        private void OnChangedImmobilized(object source, PropertyChangedEventArgs args)
        {
            using (var gate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS).RaisePropertyChangedEvent("ARECONTROLSENABLEDVALUE");
                if (_tables[TableStringDeclarations.PR_ASSESS][StringDeclarations.ARECONTROLSENABLED].ToSafeString().Contains("0"))
                {
                    _tables[TableStringDeclarations.PR_ASSESS][ColumnStringDeclarations.IMM_COLLAR] = null;
                    _tables[TableStringDeclarations.PR_ASSESS][ColumnStringDeclarations.IMM_CID] = null;
                    _tables[TableStringDeclarations.PR_ASSESS][ColumnStringDeclarations.IMM_LBB] = null;
                    _tables[TableStringDeclarations.PR_ASSESS][ColumnStringDeclarations.IMM_KED] = null;
                    _tables[TableStringDeclarations.PR_ASSESS][ColumnStringDeclarations.IMM_MAST] = null;
                    _tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.IMMOB_BY] = null;
                    _tables[TableStringDeclarations.PR_NABC][ColumnStringDeclarations.IMMOB_OUTCOME] = null;

                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS).RaisePropertyChangedEvent(ColumnStringDeclarations.IMM_COLLAR);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS).RaisePropertyChangedEvent(ColumnStringDeclarations.IMM_CID);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS).RaisePropertyChangedEvent(ColumnStringDeclarations.IMM_LBB);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS).RaisePropertyChangedEvent(ColumnStringDeclarations.IMM_KED);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS).RaisePropertyChangedEvent(ColumnStringDeclarations.IMM_MAST);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).RaisePropertyChangedEvent("IMMOB_BYVALUE");
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).RaisePropertyChangedEvent("IMMOB_OUTCOMEVALUE");
                }
            }
        }

        /// <summary>
        /// Saves a multi-select or pertinent-grid table on a worker thread. With pertinent
        /// negatives on, the four select aliases go through SavePertinentDataTable. Every other
        /// table is compared against its snapshot by SaveDataTable, and the returned rows become
        /// the new snapshot.
        /// </summary>
        private void SaveDataTableThread(object row)
        {
            using (var gate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                // Only the call that moves the counter from 0 to 1 saves. Overlapping calls fall
                // through, and their change is not saved by this call.
                if (Interlocked.Increment(ref _threadCountForDataTable) == 1)
                {
                    try
                    {
                        lock (_lockSaveDataTableThread)
                        {
                            // PR_PERTNEG is read again on every save rather than taken from
                            // AttachEvent, so the path follows the setting's current value.
                            bool isPrNegativeApplied = Convert.ToInt32(_chartService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>())[ColumnStringDeclarations.PR_PERTNEG]) == 1;
                            TableRow tableRow = row as TableRow;
                            string tableAliasName = tableRow.TableAliasName;
                            string identityColumn = tableRow.IdentityColumn;
                            DynamicTableDefinition tableDef = null;
                            // Finds the definition for this alias that matches the pick list
                            // version. The identity column then becomes SQL_ plus the table name
                            // plus _ID, for example SQL_PR_EXAM_ID for table PR_EXAM.
                            foreach (var def in _tableDefinitions)
                            {
                                if (def.AliasName == tableAliasName && PrAssessMatch(tableAliasName, def.VersionProperty))
                                {
                                    tableDef = def;
                                    identityColumn = "SQL_" + tableDef.TableName + "_ID";
                                    break;
                                }
                            }

                            // This path needs a matching version-specific definition, since
                            // tableDef is used without a null check.
                            if ((tableAliasName.Equals(TableStringDeclarations.PR_ASSESS_SELECT, StringComparison.InvariantCultureIgnoreCase)
                                || tableAliasName.Equals(TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE, StringComparison.InvariantCultureIgnoreCase)
                                || tableAliasName.Equals(TableStringDeclarations.PR_ASSESSNEURO_SELECT, StringComparison.InvariantCultureIgnoreCase)
                                || tableAliasName.Equals(TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE, StringComparison.InvariantCultureIgnoreCase)) && isPrNegativeApplied)
                            {
                                _tables[tableDef.AliasName].IsStopRaiseChange = true;
                                TableMetadata tablePr = null;
                                TableMetadata tablePrNegative = null;

                                var allTables = OptiMobileContext.Current.MetadataTables;
                                tablePr = allTables.FirstOrDefault(o => o.TableName == tableRow.TableName);
                                // The negative table's metadata is found by adding _NEGATIVE to
                                // the row's table name. It may be null, which the check below
                                // allows.
                                tablePrNegative = allTables.FirstOrDefault(o => o.TableName == tableRow.TableName + "_NEGATIVE");

                                string tabelPrPrimaryColumn = null;
                                // An identity column is used only when it is the only primary key,
                                // compared case-insensitively. Otherwise the column stays null,
                                // and SavePertinentDataTable inserts rows instead of saving by
                                // key.
                                if (tablePr.PrimaryColumns.Count() == 1 &&
                                    tablePr.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == tablePr.IdentityColumn.ColumnName.ToLower())
                                {
                                    tabelPrPrimaryColumn = tablePr.IdentityColumn.ColumnName;
                                }

                                string tablePrNegativePrimaryColumn = null;
                                if (tablePrNegative != null && tablePrNegative.PrimaryColumns.Count() == 1
                                    && tablePrNegative.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == tablePrNegative.IdentityColumn.ColumnName.ToLower())
                                {
                                    tablePrNegativePrimaryColumn = tablePrNegative.IdentityColumn.ColumnName;
                                }

                                DynamicTableDefinition prNegativeTableDef = null;
                                // The negative definition must carry the same version as the pick
                                // list. It stays null for any other version.
                                foreach (var def in _tableDefinitions)
                                {
                                    if (def.AliasName == tableAliasName + "_NEGATIVE")
                                    {
                                        if ((def.VersionProperty == _nemsisversion3 && _pickListVersion == _nemsisversion3) || (def.VersionProperty == _nemsisversion2 && _pickListVersion == _nemsisversion2))
                                        {
                                            prNegativeTableDef = def;
                                            break;
                                        }
                                    }
                                }

                                // The grid is saved, and the refreshed records returned by the
                                // service replace it. Raising GRIDBOXTABLE makes the view rebind.
                                _tables[tableDef.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] = SavePertinentDataTable(tableDef, prNegativeTableDef, tabelPrPrimaryColumn, tablePrNegativePrimaryColumn);
                                _viewModel.Tables.GetValue<DynamicModel>(tableDef.AliasName).RaisePropertyChangedEvent("GRIDBOXTABLE");
                                _tables[tableDef.AliasName].IsStopRaiseChange = false;
                            }
                            else
                            {
                                if (tableDef == null)
                                {
                                    // Fallback for tables with no version match. SingleOrDefault
                                    // throws if two definitions share the alias and returns null
                                    // if there is none.
                                    tableDef = _tableDefinitions.SingleOrDefault(t => t.AliasName == tableAliasName);
                                }

                                _tables[tableDef.AliasName].IsStopRaiseChange = true;
                                // The selection text in ValueProperty is the new state, and the
                                // snapshot is the saved state. Their difference decides the
                                // deletes and inserts.
                                var selectedValues = _tables[tableAliasName][tableDef.ValueProperty].ToSafeString();
                                _multiSelectedValues[tableAliasName] = SaveDataTable(tableDef, selectedValues, _multiSelectedValues[tableAliasName], identityColumn);
                                _tables[tableDef.AliasName].IsStopRaiseChange = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetLogger(LogType.Error).Error("Error while Saving Neuro", ex);
                        _messageBoxService.ShowOk("Error while Saving Neuro", ex.Message.ToSafeString(), CustomDialogIcon.Information);
                    }
                }
                Interlocked.Decrement(ref _threadCountForDataTable);
            }
        }

        /// <summary>
        /// Saves the pertinent grid for one select table. A row with Present set is saved into the
        /// present table, and a row with NotPresent set into the negative table. The not-present
        /// ids are pushed into the negative table's value property, and the refreshed grid records
        /// are returned. It returns null when there is no grid or the version is neither V2 nor V3.
        /// </summary>
        private IEnumerable<MultiSelectionTable> SavePertinentDataTable(DynamicTableDefinition table, DynamicTableDefinition notPresentTable, string presentIdentityColumn, string notPresentIdentityColumn)
        {
            IEnumerable<MultiSelectionTable> dataTable = _tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] as IEnumerable<MultiSelectionTable>;
            if (dataTable == null) return null;

            string notPresentTableIds = string.Empty;
            dataTable.ForEach(v =>
            {
                if (v.Present != 0)
                {
                    // The identity is cleared before each grid row is written, so the key from the
                    // previous grid row is not carried into this one.
                    if (!string.IsNullOrEmpty(presentIdentityColumn))
                    {
                        _tables[table.AliasName][presentIdentityColumn] = null;
                    }

                    // V3 stores Id and AlternateValue in exam columns with location 12 for mental
                    // or 13 for neuro and the current time. V2 stores Id as VALUE with the type
                    // text.
                    if (table.AliasName.Equals(TableStringDeclarations.PR_ASSESS_SELECT, StringComparison.InvariantCultureIgnoreCase) && _pickListVersion == _nemsisversion3)
                    {
                        _tables[table.AliasName]["CUSTOM_ID_CMD_FAC"] = v.Id;
                        _tables[table.AliasName]["EXAM_VALUE_ID"] = v.AlternateValue;
                        _tables[table.AliasName]["LOCATION_ID"] = "12";
                        _tables[table.AliasName]["ASSESS_DT"] = DateTime.Now;
                    }
                    else if (table.AliasName.Equals(TableStringDeclarations.PR_ASSESS_SELECT, StringComparison.InvariantCultureIgnoreCase) && _pickListVersion == _nemsisversion2)
                    {
                        _tables[table.AliasName]["VALUE"] = v.Id;
                        _tables[table.AliasName]["TYPE"] = "mental";
                    }
                    else if (table.AliasName.Equals(TableStringDeclarations.PR_ASSESSNEURO_SELECT, StringComparison.InvariantCultureIgnoreCase) && _pickListVersion == _nemsisversion3)
                    {
                        _tables[table.AliasName]["CUSTOM_ID_CMD_FAC"] = v.Id;
                        _tables[table.AliasName]["EXAM_VALUE_ID"] = v.AlternateValue;
                        _tables[table.AliasName]["LOCATION_ID"] = "13";
                        _tables[table.AliasName]["ASSESS_DT"] = DateTime.Now;
                    }
                    else if (table.AliasName.Equals(TableStringDeclarations.PR_ASSESSNEURO_SELECT, StringComparison.InvariantCultureIgnoreCase) && _pickListVersion == _nemsisversion2)
                    {
                        _tables[table.AliasName]["VALUE"] = v.Id;
                        _tables[table.AliasName]["TYPE"] = "neuro";
                    }

                    _tables[table.AliasName][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                    // Inserts when no single identity key was found. Otherwise it saves by key,
                    // using the table name and SQL_PR_EXAM_ID for V3 and the alias for V2.
                    if (string.IsNullOrEmpty(presentIdentityColumn))
                    {
                        _chartService.InsertRow(_tables[table.AliasName], table.TableName);
                    }
                    else
                    {
                        if (_pickListVersion == _nemsisversion3)
                        {
                            _chartService.SaveTableRow(_tables[table.AliasName], table.TableName, presentIdentityColumn, "SQL_PR_EXAM_ID");
                        }
                        else
                        {
                            _chartService.SaveTableRow(_tables[table.AliasName], table.AliasName, presentIdentityColumn, presentIdentityColumn);
                        }
                    }
                }

                // notPresentTable is used without a null check, so a row marked not present needs
                // a negative definition for the current version.
                if (v.NotPresent != 0)
                {
                    _tables[notPresentTable.AliasName].IsStopRaiseChange = true;
                    if (!string.IsNullOrEmpty(notPresentIdentityColumn))
                    {
                        _tables[notPresentTable.AliasName][notPresentIdentityColumn] = null;
                    }

                    if (notPresentTable.AliasName.Equals(TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE, StringComparison.InvariantCultureIgnoreCase) && _pickListVersion == _nemsisversion3)
                    {
                        _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE]["CUSTOM_ID_CMD_FAC"] = v.Id;
                        _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE]["EXAM_VALUE_ID"] = v.AlternateValue;
                        _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE]["LOCATION_ID"] = "12";
                        _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE]["ASSESS_DT"] = DateTime.Now;
                    }
                    else if (notPresentTable.AliasName.Equals(TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE, StringComparison.InvariantCultureIgnoreCase) && _pickListVersion == _nemsisversion2)
                    {
                        _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE]["VALUE"] = v.Id;
                        _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE]["TYPE"] = "mental";
                    }
                    else if (notPresentTable.AliasName.Equals(TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE, StringComparison.InvariantCultureIgnoreCase) && _pickListVersion == _nemsisversion3)
                    {
                        _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE]["CUSTOM_ID_CMD_FAC"] = v.Id;
                        _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE]["EXAM_VALUE_ID"] = v.AlternateValue;
                        _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE]["LOCATION_ID"] = "13";
                        _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE]["ASSESS_DT"] = DateTime.Now;
                    }
                    else if (notPresentTable.AliasName.Equals(TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE, StringComparison.InvariantCultureIgnoreCase) && _pickListVersion == _nemsisversion2)
                    {
                        _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE]["VALUE"] = v.Id;
                        _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE]["TYPE"] = "neuro";
                    }

                    _tables[notPresentTable.AliasName][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                    if (string.IsNullOrEmpty(notPresentIdentityColumn))
                    {
                        _chartService.InsertRow(_tables[notPresentTable.AliasName], notPresentTable.TableName);
                    }
                    else
                    {
                        if (_pickListVersion == _nemsisversion3)
                        {
                            _chartService.SaveTableRow(_tables[notPresentTable.AliasName], notPresentTable.TableName, notPresentIdentityColumn, "SQL_PR_EXAM_NEGATIVE_ID");
                        }
                        else
                        {
                            _chartService.SaveTableRow(_tables[notPresentTable.AliasName], notPresentTable.AliasName, notPresentIdentityColumn, notPresentIdentityColumn);
                        }
                    }
                    _tables[notPresentTable.AliasName].IsStopRaiseChange = false;
                }
            });
            // Ids of not-present rows joined by ";". For example, rows with Ids 3 and 7 give
            // "3;7".
            notPresentTableIds = dataTable.Where(o => o.NotPresent != 0).Select(o => o.Id.ToSafeString()).Join(";").ToString();

            string presentData = string.Empty;
            // Each block updates the negative table's value and display text with notification
            // off. It also sets the key that tells the service which records to return: "12" or
            // "13" for V3, "mental" or "neuro" for V2.
            if (table.AliasName == TableStringDeclarations.PR_ASSESS_SELECT && _pickListVersion == _nemsisversion3)
            {
                _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE].IsStopRaiseChange = true;
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE).SetValue(PropertyStringDeclarations.VALUEMENTAL_NEGATIVE_VALUE, notPresentTableIds);
                FillSelectedText(notPresentTable, true);
                _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE].IsStopRaiseChange = false;
                presentData = "12";
            }
            if (table.AliasName == TableStringDeclarations.PR_ASSESSNEURO_SELECT && _pickListVersion == _nemsisversion3)
            {
                _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE].IsStopRaiseChange = true;
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE).SetValue(PropertyStringDeclarations.VALUENEUROLOGICAL_NEGATIVE_VALUE, notPresentTableIds);
                FillSelectedText(notPresentTable, true);
                _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE].IsStopRaiseChange = false;
                presentData = "13";
            }
            if (table.AliasName == TableStringDeclarations.PR_ASSESS_SELECT && _pickListVersion == _nemsisversion2)
            {
                _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE].IsStopRaiseChange = true;
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE).SetValue(PropertyStringDeclarations.VALUEMENTAL_NEGATIVE_VALUE, notPresentTableIds);
                FillSelectedText(notPresentTable, true);
                _tables[TableStringDeclarations.PR_ASSESS_SELECT_NEGATIVE].IsStopRaiseChange = false;
                presentData = "mental";
            }
            if (table.AliasName == TableStringDeclarations.PR_ASSESSNEURO_SELECT && _pickListVersion == _nemsisversion2)
            {
                _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE].IsStopRaiseChange = true;
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE).SetValue(PropertyStringDeclarations.VALUENEUROLOGICAL_NEGATIVE_VALUE, notPresentTableIds);
                FillSelectedText(notPresentTable, true);
                _tables[TableStringDeclarations.PR_ASSESSNEURO_SELECT_NEGATIVE].IsStopRaiseChange = false;
                presentData = "neuro";
            }

            if (_pickListVersion == _nemsisversion3)
            {
                return _chartService.GetNeuroMentalPertinentTableRecordV3(table.TableName, _chartDetails.PRID, table.Lookup, presentData);
            }
            else if (_pickListVersion == _nemsisversion2)
            {
                return _chartService.GetNeuroMentalPertinentTableRecordV2(table.TableName, _chartDetails.PRID, table.Lookup, presentData);
            }

            return null;
        }

        /// <summary>
        /// Makes the saved rows match the selection. A snapshot row whose Field value is no longer
        /// selected is deleted, one still selected is saved again, and a selected value missing
        /// from the snapshot is inserted. For example, a snapshot of A and B with selection "B;C;"
        /// deletes A, saves B and inserts C. It returns the rows reloaded by criteria.
        /// </summary>
        private DataTable SaveDataTable(DynamicTableDefinition table, string selectedValues, DataTable oldSelectedValues, string identityColumn)
        {
            // Empty entries are dropped, so the trailing ";" adds no blank value. A value listed
            // twice and missing from the snapshot is inserted twice.
            string[] newValues = selectedValues.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);           
            Dictionary<string, object> criteria = GetCriteria(table);
            oldSelectedValues.Rows.Cast<DataRow>().ForEach(r =>
            {
                if (newValues.Count(n => n == r[table.Field].ToSafeString()) == 0 && r[identityColumn] != null)
                {
                    _tables[table.AliasName][identityColumn] = r[identityColumn];
                    // The criteria columns are copied onto the working row, so the delete and save
                    // are limited to this chart's rows.
                    criteria.ForEach(col =>
                    {
                        _tables[table.AliasName][col.Key] = col.Value;
                    });
                    _tables[table.AliasName][table.Field] = r[table.Field];
                    _chartService.DeleteRow(_tables[table.AliasName], table.TableName);
                }
                if (newValues.Count(n => n == r[table.Field].ToSafeString()) > 0 && r[identityColumn] != null)
                {
                    _tables[table.AliasName][identityColumn] = r[identityColumn];
                    criteria.ForEach(col =>
                    {
                        _tables[table.AliasName][col.Key] = col.Value;
                    });
                    _tables[table.AliasName][table.Field] = r[table.Field];
                    // Rows keyed by CUSTOM_ID_CMD_FAC also carry EXAM_VALUE_ID, looked up from the
                    // table's pick list.
                    if (table.Field == "CUSTOM_ID_CMD_FAC")
                    {
                        _tables[table.AliasName]["EXAM_VALUE_ID"] = GetExamValueIdByCmdFacId(table, r[table.Field]);
                    }
                    _chartService.SaveTableRow(_tables[table.AliasName], table.TableName, identityColumn, table.Field);
                }
            });

            newValues.ForEach(v =>
            {
                if (oldSelectedValues.Rows.Cast<DataRow>().Count(r => r[table.Field].ToSafeString() == v) == 0)
                {
                    _tables[table.AliasName][identityColumn] = null;
                    criteria.ForEach(col =>
                    {
                        _tables[table.AliasName][col.Key] = col.Value;
                    });
                    _tables[table.AliasName][table.Field] = v;
                    if (table.Field == "CUSTOM_ID_CMD_FAC")
                    {
                        _tables[table.AliasName]["EXAM_VALUE_ID"] = GetExamValueIdByCmdFacId(table, v);
                    }
                    _chartService.InsertRow(_tables[table.AliasName], table.TableName);
                }
            });

            // The reloaded rows become the new snapshot, including the keys of rows just inserted.
            return _chartService.GetDataTable(table.TableName, criteria);
        }

        /// <summary>
        /// Returns the FilterValue of the first lookup entry whose Value matches the id through
        /// Compare. Entries with a null Value are skipped. It returns null when nothing matches.
        /// </summary>
        private object GetExamValueIdByCmdFacId(DynamicTableDefinition table, object commandFacId)
        {
            return _lookups[table.Lookup].Cast<LookupValue>().Where(lk => lk.Value != null).FirstOrDefault(l => l.Value.Compare(commandFacId))?.FilterValue;
        }

        /// <summary>
        /// Turns the semicolon list in ValueProperty into display names joined by ";". Ids with no
        /// lookup entry, or with an empty display, are dropped. For example, "3;9" where only 3 is
        /// in the lookup gives just the display of 3. raiseProperty also pushes the text through
        /// the view model.
        /// </summary>
        private void FillSelectedText(DynamicTableDefinition table, bool raiseProperty)
        {
            string selectedText = string.Empty;
            if (_tables.ContainsKey(table.AliasName))
            {
                string[] values = _tables[table.AliasName][table.ValueProperty].ToSafeString().Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                var lookupTable = table.Lookup;
                selectedText = values
                    .Select(value => value.Trim())
                    .Select(value =>
                    {
                        var lookupValue = _lookups[lookupTable].Cast<LookupValue>()
                            .Where(lk => lk.Value != null)
                            .FirstOrDefault(l => l.Value.Compare(value));
                        string displayValue = string.Empty;
                        if (lookupValue != null)
                            displayValue = lookupValue.Display;
                        return displayValue;
                    }).Where(displayValue => !string.IsNullOrEmpty(displayValue)).Join(";").ToString();
            }
            // SELECTED_EMS_TEXT is appended to rather than replaced, so the names GetDataTable
            // wrote for PR_OTHER_EMS stay in front.
            if (table.TextProperty == "SELECTED_EMS_TEXT")
            {
                _tables[table.AliasName][table.TextProperty] += selectedText;
            }
            else
            {
                _tables[table.AliasName][table.TextProperty] = selectedText;
            }

            if (raiseProperty) _viewModel.Tables.GetValue<DynamicModel>(table.AliasName).SetValue(table.TextProperty, selectedText);
        }

        /// <summary>
        /// Loads the table's rows for this chart and writes their Field values into ValueProperty
        /// as "v1;v2;". It returns null when the alias is not in _tables.
        /// </summary>
        private DataTable GetDataTable(DynamicTableDefinition table)
        {
            DataTable multiValues = null;

            if (_tables.ContainsKey(table.AliasName) && multiValues == null)
            {
                multiValues = _chartService.GetDataTable(table.TableName, GetCriteria(table));

                string selectedValues = string.Empty;
                multiValues.Rows.Cast<DataRow>().ForEach(r =>
                {
                    selectedValues += r[table.Field].ToSafeString() + ";";
                });
                _tables[table.AliasName][table.ValueProperty] = selectedValues;
                // PR_OTHER_EMS overwrites that list with UNIT_ID and CODED pairs and sets the text
                // to the EMS names.
                if (table.TableName.Equals("PR_OTHER_EMS", StringComparison.InvariantCultureIgnoreCase))
                {
                    string selectedValuesEms = string.Empty;
                    string selectedValuesUserInput = string.Empty;

                    multiValues.Rows.Cast<DataRow>().ForEach(r =>
                    {
                        selectedValuesEms += r["UNIT_ID"].ToSafeString() + ";" + r["CODED"].ToSafeString() + ";";
                    });
                    _tables[table.AliasName][table.ValueProperty] = selectedValuesEms;

                    multiValues.Rows.Cast<DataRow>().ForEach(r =>
                    {
                        selectedValuesUserInput += r["EMS_NAME"].ToSafeString() + ";";

                    });
                    // Empty names are dropped by the split. For example, names X, empty and Y give
                    // "X;Y;".
                    string[] actualValue = selectedValuesUserInput.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                    string actuallySelectedValue = string.Empty;
                    for (int i = 0; i < actualValue.Length; i++)
                    {
                        actuallySelectedValue = actuallySelectedValue + actualValue[i] + ";";
                    }
                    _tables[table.AliasName][table.TextProperty] = actuallySelectedValue;
                }

            }
            return multiValues;
        }

        /// <summary>
        /// Criteria that select this chart's rows for the definition, built from PRID as text.
        /// Loads, saves and deletes all use the same criteria.
        /// </summary>
        private Dictionary<string, object> GetCriteria(DynamicTableDefinition tableDefinition)
        {
            return OptiMobileContext.GetCriteriaForDynamicRows(tableDefinition, _chartDetails.PRID.ToString());
        }

        /// <summary>
        /// Single-row save handler. It acts only while the current view is a page of group 4 and no
        /// other popup is open. It updates dependent fields on the UI thread, starts a save thread
        /// chosen by the row's table, and raises the highlight.
        /// </summary>
        private void OnChanged_SaveTableRow(object sender, PropertyChangedEventArgs args)
        {
            using (var gate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var view = _viewModel.CurrentView as Page;
                if (view == null || !view.PageGroupId.Equals("4") || _viewModel.AnotherPopupWindowFromChart != null)
                {
                    return;
                }

                var row = sender as TableRow;
                if (row != null)
                {
                    if (row.TableName.Equals(TableStringDeclarations.PR_NABC))
                    {
                        // The computed totals are ignored, so the writes SetGcs1RtsAndPtsTotal
                        // makes do not start another recompute and save.
                        if (args.PropertyName.ToUpper() == ColumnStringDeclarations.GCS1 || args.PropertyName.ToUpper() == "RTS" || args.PropertyName.ToUpper() == "PTS_TOTAL")
                        {
                            return;
                        }

                        // The paralysis handler runs before the recompute, so the totals see the
                        // result of its calls.
                        if (args.PropertyName.ToUpper() == ColumnStringDeclarations.CHEM_PARALYZED)
                        {
                            OnChangedChem_Paralyzed(sender, args);
                        }

                        SetGcs1RtsAndPtsTotal(args);
                        // The recompute runs on the calling thread, and the save runs on a new
                        // thread that waits on its own gate.
                        var thread = new Thread(SaveTableRowThread);
                        thread.Start(sender);
                    }
                    else if (row.TableName.Equals(TableStringDeclarations.PR_ASSESS))
                    {
                        // Flag changes on PR_ASSESS are not saved here. OnChangedImmobilized
                        // handles them, and the nulled immobilization fields come back through
                        // this handler.
                        if (!args.PropertyName.Contains(StringDeclarations.ARECONTROLSENABLED))
                        {
                            var thread = new Thread(SaveTableRowThread);
                            thread.Start(sender);
                        }
                    }
                    else if (row.TableName.Equals(TableStringDeclarations.PR_ASSESS_SELECT))
                    {
                        var thread = new Thread(SaveTableRowThread);
                        thread.Start(sender);
                    }
                    else if (row.TableName.Equals(TableStringDeclarations.PR_NEGATIVE))
                    {
                        // A code on a GCS component clears that component and disables it. If the
                        // total has no negative yet, the total's negative is set to the
                        // not-applicable entry. Clearing the code enables the component again and
                        // recomputes. Each case then saves on a SavePrNegativeTableRowThread.
                        switch (row.TableAliasName)
                        {
                            case "PR_NEGATIVE_GCSE":
                                if (!string.IsNullOrEmpty(row[ColumnStringDeclarations.CODE].ToSafeString()))
                                {
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("GCS_EYE_1VALUE", default(LookupValue));
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.GCSEYEENABLED, 0);
                                    if (string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_NEGATIVE_GCSSCORE][ColumnStringDeclarations.CODE].ToSafeString()))
                                    {
                                        // Null when TOTGCSPERTINENT has no entry with that value,
                                        // in which case the total's selection becomes blank.
                                        var gcstotValue = _lookups["TOTGCSPERTINENT"].Where(l => (l as LookupValue).Value.ToSafeString() == _notapplicablevalue).FirstOrDefault() as LookupValue;
                                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSSCORE).SetValue("CODEVALUE", gcstotValue);
                                    }
                                }
                                else
                                {
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.GCSEYEENABLED, 1);

                                    SetGcs1RtsAndPtsTotal(args);
                                }
                                var gcstotType = new Thread(SavePrNegativeTableRowThread);
                                gcstotType.Start(sender);
                                break;
                            case "PR_NEGATIVE_GCSM":
                                if (!string.IsNullOrEmpty(row[ColumnStringDeclarations.CODE].ToSafeString()))
                                {
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("GCS_MOTOR_1VALUE", default(LookupValue));
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.GCSMENABLED, 0);
                                    if (string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_NEGATIVE_GCSSCORE][ColumnStringDeclarations.CODE].ToSafeString()))
                                    {
                                        var gcstotValue = _lookups["TOTGCSPERTINENT"].Where(l => (l as LookupValue).Value.ToSafeString() == _notapplicablevalue).FirstOrDefault() as LookupValue;
                                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSSCORE).SetValue("CODEVALUE", gcstotValue);
                                    }
                                }
                                else
                                {
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.GCSMENABLED, 1);
                                    SetGcs1RtsAndPtsTotal(args);
                                }
                                var prtotType = new Thread(SavePrNegativeTableRowThread);
                                prtotType.Start(sender);
                                break;
                            case "PR_NEGATIVE_GCSV":
                                if (!string.IsNullOrEmpty(row[ColumnStringDeclarations.CODE].ToSafeString()))
                                {
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue("GCS_VERBAL_1VALUE", default(LookupValue));
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.GCSVENABLED, 0);
                                    if (string.IsNullOrEmpty(_tables[TableStringDeclarations.PR_NEGATIVE_GCSSCORE][ColumnStringDeclarations.CODE].ToSafeString()))
                                    {
                                        var gcstotValue = _lookups["TOTGCSPERTINENT"].Where(l => (l as LookupValue).Value.ToSafeString() == _notapplicablevalue).FirstOrDefault() as LookupValue;
                                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSSCORE).SetValue("CODEVALUE", gcstotValue);
                                    }
                                }
                                else
                                {
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.GCSVENABLED, 1);
                                    SetGcs1RtsAndPtsTotal(args);
                                }
                                var prtotType1 = new Thread(SavePrNegativeTableRowThread);
                                prtotType1.Start(sender);
                                break;
                            case "PR_NEGATIVE_GCSSCORE":
                                if (!string.IsNullOrEmpty(row[ColumnStringDeclarations.CODE].ToSafeString()))
                                {
                                    // A negative on the total clears GCS1 itself and disables the
                                    // total.
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(ColumnStringDeclarations.GCS1, default(decimal?));
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.TOTSCOREENABLED, 0);
                                }
                                else
                                {
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.TOTSCOREENABLED, 1);
                                    SetGcs1RtsAndPtsTotal(args);
                                }
                                var gcstot = new Thread(SavePrNegativeTableRowThread);
                                gcstot.Start(sender);
                                break;
                            case "PR_NEGATIVE_LKW":
                                if (!string.IsNullOrEmpty(row[ColumnStringDeclarations.CODE].ToSafeString()))
                                {
                                    // A negative on last known well clears the baseline date and
                                    // disables it.
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(ColumnStringDeclarations.DT_BASELINE_SEEN, default(DateTime?));
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.LKWPERTINENTENABLED, 0);
                                }
                                else
                                {
                                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NABC).SetValue(PropertyStringDeclarations.LKWPERTINENTENABLED, 1);
                                }
                                var lkwtime = new Thread(SavePrNegativeTableRowThread);
                                lkwtime.Start(sender);
                                break;
                            // Other PR_NEGATIVE aliases are not saved by this handler but still
                            // reach the highlight call below.
                            default:
                                break;

                        }
                    }
                    else
                    {
                        var thread = new Thread(SaveTableRowThread);
                        thread.Start(sender);
                    }

                    // Every row that passes the page check gets the highlight, whether or not a
                    // save was started.
                    RaiseDataHighlightProperty(sender, args);
                }
            }
        }

        /// <summary>
        /// Forwards to the view model, passing _properties along with the changed property.
        /// </summary>
        private void RaiseDataHighlightProperty(object sender, PropertyChangedEventArgs args)
        {
            _viewModel.OnChangeHighlightProperty(sender, args, _properties);
        }

        /// <summary>
        /// Starts a data-table save for any property change on the row. The highlight uses the
        /// definition's Field name rather than the changed property.
        /// </summary>
        private void OnChanged_SaveDataTable(object sender, PropertyChangedEventArgs args)
        {
            using (var gate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var thread = new Thread(SaveDataTableThread);
                thread.Start(sender);

                var permittedTable = _tableDefinitions.FirstOrDefault(d => d.AliasName.Equals((sender as TableRow).TableAliasName));
                if (permittedTable != null && permittedTable.HasMultipleRowsForCriteria)
                {
                    PropertyChangedEventArgs pargs = new PropertyChangedEventArgs(permittedTable.Field.ToSafeString());
                    RaiseDataHighlightProperty(sender, pargs);
                }
            }
        }

        /// <summary>
        /// Saves a pertinent-negative row through SavePRNegative with notification off, so the save
        /// does not fire this controller's listeners again. It is not guarded by a counter, so
        /// overlapping calls all save.
        /// </summary>
        private void SavePrNegativeTableRowThread(object row)
        {
            using (var gate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var thisRow = row as TableRow;
                if (thisRow != null && thisRow.TableName.ToSafeString() == TableStringDeclarations.PR_NEGATIVE)
                {
                    string tableAliasName = thisRow.TableAliasName;
                    string identityColumn = thisRow.IdentityColumn;
                    string code = _tables[tableAliasName][ColumnStringDeclarations.CODE].ToSafeString();
                    _tables[tableAliasName].IsStopRaiseChange = true;
                    _chartService.SavePRNegative(_tables[tableAliasName], TableStringDeclarations.PR_NEGATIVE, identityColumn, identityColumn);
                    _tables[tableAliasName].IsStopRaiseChange = false;
                    // The code is read before saving. When it is empty, SQL_PR_NEGATIVE_ID is
                    // cleared on the row.
                    if (string.IsNullOrEmpty(code.ToSafeString()))
                    {
                        _tables[tableAliasName].IsStopRaiseChange = true;
                        _tables[tableAliasName][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
                        _tables[tableAliasName].IsStopRaiseChange = false;
                    }

                }
            }
        }

        /// <summary>
        /// Saves a single row on a worker thread. PR_ASSESS_SELECT saves both lists through
        /// SavePrAssess, PR_NEGATIVE saves by its identity, and any other row is saved through
        /// _tables keyed by its table name. Only the call that moves the counter from 0 to 1 saves.
        /// </summary>
        private void SaveTableRowThread(object row)
        {
            using (var gate = _viewModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                try
                {
                    if (Interlocked.Increment(ref _threadCount) == 1)
                    {
                        var thisRow = row as TableRow;
                        if (thisRow != null)
                        {
                            if (thisRow.TableName.ToSafeString() == TableStringDeclarations.PR_ASSESS_SELECT)
                            {
                                var neruologicalValues = _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.VALUENEUROLOGICAL].ToSafeString();
                                var mentalValues = _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.VALUEMENTAL].ToSafeString();
                                SavePrAssess(neruologicalValues, StringDeclarations.NEURO);
                                SavePrAssess(mentalValues, StringDeclarations.MENTAL);
                            }
                            else if (thisRow.TableName.ToSafeString() == TableStringDeclarations.PR_NEGATIVE)
                            {
                                string tableAliasName = thisRow.TableAliasName;
                                string identityColumn = thisRow.IdentityColumn;
                                string code = _tables[tableAliasName][ColumnStringDeclarations.CODE].ToSafeString();
                                _chartService.SaveTableRow(_tables[tableAliasName], TableStringDeclarations.PR_NEGATIVE, identityColumn, identityColumn);
                                if (string.IsNullOrEmpty(code.ToSafeString()))
                                {
                                    _tables[tableAliasName].IsStopRaiseChange = true;
                                    _tables[tableAliasName][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
                                    _tables[tableAliasName].IsStopRaiseChange = false;
                                }
                            }
                            else
                            {
                                // The row is read from _tables by TableName, not by alias, so such
                                // a row must be stored under its table name.
                                string tableName = thisRow.TableName;
                                string identityColumn = thisRow.IdentityColumn;
                                _chartService.SaveTableRow(_tables[tableName], tableName, identityColumn, string.Empty);
                            }
                        }
                    }
                }
                finally
                {
                    // Decremented in finally, so a failed save still lowers the count. Otherwise
                    // every later row save would be skipped.
                    Interlocked.Decrement(ref _threadCount);
                }
            }
        }

        /// <summary>
        /// Decides whether a definition's version fits the pick list. With V3, only the four select
        /// aliases need a V3 definition, and other aliases pass. With V2, every alias needs V2. Any
        /// other version passes everything. For example, PR_ASSESS_SELECT with a V2 definition
        /// under V3 gives false, while PR_NABC with V2 under V3 gives true.
        /// </summary>
        private bool PrAssessMatch(string aliasName, string versionProperty)
        {
            HashSet<string> neuroTables = new HashSet<string>();
            neuroTables.Add("PR_ASSESS_SELECT");
            neuroTables.Add("PR_ASSESSNEURO_SELECT");
            neuroTables.Add("PR_ASSESS_SELECT_NEGATIVE");
            neuroTables.Add("PR_ASSESSNEURO_SELECT_NEGATIVE");

            bool matched = true;
            if (neuroTables.Contains(aliasName) && _pickListVersion == _nemsisversion3 && versionProperty != _nemsisversion3)
            {
                matched = false;
            }
            else if (_pickListVersion == _nemsisversion2 && versionProperty != _nemsisversion2)
            {
                matched = false;
            }

            return matched;
        }
        /// <summary>
        /// Makes the saved PR_ASSESS_SELECT rows of one type match the list. The type is compared
        /// case-insensitively. Removed values are deleted and new ones inserted with the type
        /// lower-cased. For example, saved mental 1 and 2 with list "2;3;" deletes 1 and inserts 3.
        /// Values already saved are not touched.
        /// </summary>
        private void SavePrAssess(string newValue, string criteria)
        {
            string[] newValues = newValue.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            _allPrAssessSelectData.Rows.Cast<DataRow>().ForEach(row =>
            {
                if (row["TYPE"].ToSafeString().ToUpper() == criteria.ToSafeString().ToUpper()
                   && newValues.Count(n => n == row["VALUE"].ToSafeString()) == 0 && row[ColumnStringDeclarations.SQL_PR_ASSESS_SELECT_ID] != null)
                {
                    _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.SQL_PR_ASSESS_SELECT_ID] = row[ColumnStringDeclarations.SQL_PR_ASSESS_SELECT_ID];
                    _tables[TableStringDeclarations.PR_ASSESS_SELECT]["VALUE"] = row["VALUE"];
                    _tables[TableStringDeclarations.PR_ASSESS_SELECT]["TYPE"] = criteria.ToLower();
                    _chartService.DeleteRow(_tables[TableStringDeclarations.PR_ASSESS_SELECT], TableStringDeclarations.PR_ASSESS_SELECT);
                }
            });
            newValues.ForEach(v =>
            {
                if (_allPrAssessSelectData.Rows.Cast<DataRow>().Count(r => r["TYPE"].ToSafeString().ToUpper() == criteria.ToSafeString().ToUpper() && r["VALUE"].ToSafeString() == v) == 0)
                {
                    _tables[TableStringDeclarations.PR_ASSESS_SELECT]["VALUE"] = v;
                    _tables[TableStringDeclarations.PR_ASSESS_SELECT]["TYPE"] = criteria.ToLower();
                    _tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.SQL_PR_ASSESS_SELECT_ID] = null;
                    _chartService.InsertRow(_tables[TableStringDeclarations.PR_ASSESS_SELECT], TableStringDeclarations.PR_ASSESS_SELECT);
                }
            });
            // The snapshot is reloaded, so the next comparison sees the rows just inserted and
            // does not insert them again.
            _allPrAssessSelectData = _chartService.GetDataTable(TableStringDeclarations.PR_ASSESS_SELECT, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
        }
    }
}
