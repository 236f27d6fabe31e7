/*
 * Connects the complaint and history pages of a chart to storage and to computed visibility flags.
 * AttachEvent stores the page's table rows, view model, lookups and chart service, then registers
 * computed properties and change handlers for every table in the page group. Single-row tables are
 * saved as a whole row on each change. Multi-row selections are kept as semicolon-separated id
 * strings and saved by comparing them with the last DataTable loaded for that alias, which is
 * cached in _multiSelectedValues. Every handler first waits on a gate from the chart model's state
 * gate manager, and most of the code's own writes are wrapped in the row's IsStopRaiseChange flag.
 * PR_FACTORS changes are queued and saved one per tick by a 100 ms timer, and the crew chosen on
 * the exposure page supplies CREW_ID to later criteria.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// State is filled by AttachEvent, which must run before any handler or helper, because they
    /// all read Tables, _viewModel, _chartService, _chartDetails and _tableDefinitions without
    /// checking them. AttachEvent can run again for another page of the same group, so it detaches
    /// each listener before attaching it and creates each computed property only when that name is
    /// not yet registered.
    /// </summary>
    public class ComplaintHistoryController : Controller
    {
        /// <summary>
        /// Shared by every instance because it is static. SaveTableRowThread increments it and
        /// saves only when the result is 1. A save that overlaps a running one, from any
        /// controller, is skipped rather than queued, and the counter is decremented in finally
        /// either way.
        /// </summary>
        private static int _threadCount = 0;
        private ChartViewModel _viewModel;
        private Dictionary<string, ObservableCollection<object>> _lookups;
        private IChartService _chartService;
        private ChartDetails _chartDetails;
        private ObservableCollection<DynamicTableDefinition> _tableDefinitions;
        /// <summary>
        /// Holds, per table alias, the DataTable last loaded or returned by SaveDataTable. Only
        /// multi-row tables are cached here. SaveDataTable uses the cached table as the old
        /// selection it compares the new one against, and the result replaces the entry after each
        /// save.
        /// </summary>
        private Dictionary<string, DataTable> _multiSelectedValues = new Dictionary<string, DataTable>();
        /// <summary>
        /// PR_FACTORS rows wait here until the timer callback takes them off. All Enqueue and
        /// Dequeue calls run under lockObjectPr_Factors, because the timer callback runs on a
        /// thread-pool thread while the handler that enqueues does not.
        /// </summary>
        private Queue<object> _prFactorsQueue = new Queue<object>();
        /// <summary>
        /// Static counter for SaveDataTableThread, with the same rule as _threadCount: only the
        /// call that raises it from 0 to 1 does any saving.
        /// </summary>
        private static int _threadCountForDataTable = 0;
        /// <summary>
        /// Serializes UpdateStatus_PR_CARDIAC_ARREST, so two checkbox changes cannot interleave
        /// their writes to the cardiac arrest row.
        /// </summary>
        private readonly object lockObject = new object();
        private readonly object lockObjectPr_Factors = new object();
        /// <summary>
        /// Set to 1 while a timer tick is saving a PR_FACTORS row and reset to 0 in finally.
        /// Interlocked.CompareExchange on it makes a tick that overlaps a slower one return at
        /// once.
        /// </summary>
        private int _prFactorsSaving = 0;
        /// <summary>
        /// Created the first time a PR_FACTORS change arrives. It is stopped and released by
        /// OnChanged_SaveDataTable when that handler finds the queue empty, or by Dispose.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Set each time a crew is chosen in ChangeVisibilityNames_PR_EXPOSURE, with PRID and
        /// CREW_ID. GetCriteria reads its CREW_ID for every table whose filter criteria name that
        /// key, so one choice affects all later loads and saves of crew-filtered tables until
        /// another crew is picked.
        /// </summary>
        private Dictionary<string, object> _localCriteria;

        /// <summary>
        /// Finds the row in the context's PRCategory table whose ID, compared as strings, equals
        /// PR_MAIN.CATEGORY. The result is true only when that row exists and its SHOW_ANALOC is 1.
        /// A missing category table or an unmatched category gives false.
        /// </summary>
        private Func<Dictionary<string, TableRow>, bool> iSVisibleAnatomy = (alltables) =>
        {
            if (OptiMobileContext.Current.PRCategory != null)
            {
                var clientCategory = OptiMobileContext.Current.PRCategory.Rows.Cast<DataRow>().FirstOrDefault(r => (r[ColumnStringDeclarations.ID]).ToSafeString() == (alltables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CATEGORY]).ToSafeString());
                if (clientCategory != null)
                {
                    if (clientCategory["SHOW_ANALOC"].GetDecimal() == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        };

        /// <summary>
        /// Ignores the tables argument and returns the context flag as it is. AttachEvent wraps it
        /// in a property getter, so the flag is read again on every evaluation.
        /// </summary>
        private Func<Dictionary<string, TableRow>, bool> iSVISIBLERSQ911MISSIONCODE = (alltables) =>
        {
            return OptiMobileContext.Current.IsVisibleRsq911Missioncode;
        };

        /// <summary>
        /// Works like iSVisibleAnatomy but tests the matched category row's SHOW_MECH column. For
        /// example, a category row with SHOW_MECH = 1 gives true, and 0 or no matching row gives
        /// false.
        /// </summary>
        private Func<Dictionary<string, TableRow>, bool> iSVisibleMechanism = (alltables) =>
        {
            if (OptiMobileContext.Current.PRCategory != null)
            {
                var clientCategory = OptiMobileContext.Current.PRCategory.Rows.Cast<DataRow>().FirstOrDefault(r => (r[ColumnStringDeclarations.ID]).ToSafeString() == (alltables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CATEGORY]).ToSafeString());
                if (clientCategory != null)
                {
                    if (clientCategory["SHOW_MECH"].GetDecimal() == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        };

        /// <summary>
        /// Chooses the result from the datapoint setting first and falls back to the service
        /// setting only when the datapoint is "2". Datapoint "0" gives false and "1" gives true.
        /// With "2", service PR_COMPDURATION "1" gives true and any other value gives false. Any
        /// other datapoint value, including blank, gives false.
        /// </summary>
        private Func<Dictionary<string, TableRow>, bool> isVisibleComDuration = (alltables) =>
            {
                if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_COMPDURATION].ToSafeString() == "0")
                {
                    return false;
                }
                else if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_COMPDURATION].ToSafeString() == "1")
                {
                    return true;
                }
                else if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_COMPDURATION].ToSafeString() == "2")
                {
                    if (alltables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_COMPDURATION].ToSafeString() == "0")
                    {
                        return false;
                    }
                    else if (alltables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_COMPDURATION].ToSafeString() == "1")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            };

        private Func<Dictionary<string, TableRow>, bool> isenabled = (alltables) =>
            {
                if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CARDIACARREST_TIMES_UNKNOWN].ToSafeString() == "1")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            };

        /// <summary>
        /// The first argument is not read. The result is true only when both flags are true, so
        /// (true, false) and (false, true) both give false.
        /// </summary>
        private Func<Dictionary<string, TableRow>, bool, bool, bool> ischecked = (alltables, value, ischeck) =>
            {
                if (value && ischeck)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            };

        /// <summary>
        /// Gives false only when the datapoint DP_CARDIACARREST_TIMES_UNKNOWN is "1" and value is
        /// true. For example, flag "1" with value true gives false, while flag "0", or value false,
        /// gives true.
        /// </summary>
        private Func<Dictionary<string, TableRow>, bool, bool> isunknown = (alltables, value) =>
            {
                if (alltables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CARDIACARREST_TIMES_UNKNOWN].ToSafeString() == "1" && value == true)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            };

        /// <summary>
        /// Entry point for a page. The order matters: fields are assigned first, because every
        /// later step reads them. Computed properties are registered next, then listeners are
        /// attached, then the Set* methods run. Several of those methods write to rows, so
        /// listeners attached by then may be raised by those writes. pageName selects the
        /// page-specific steps for "3.2", "3.5", "3.10" and "3.11".
        /// </summary>
        public void AttachEvent(string pageGroup, string pageName, ChartViewModel model, Dictionary<string, ObservableCollection<DynamicTableDefinition>> tableDefinitions, Dictionary<string, ObservableCollection<object>> lookups, IChartService chartService, ChartDetails chartDetails, Dictionary<string, TableRow> tables)
        {
            Tables = tables;
            _viewModel = model;
            _lookups = lookups;
            _chartService = chartService;
            _chartDetails = chartDetails;
            _tableDefinitions = tableDefinitions[pageGroup];
            // Runs before the properties and listeners are set up. For page "3.10" it replaces the
            // NAMES lookup both in _lookups and on the view model.
            ResetNamesLookup(pageName);
            // Each property is created only when no property of that name exists, compared without
            // case. A second AttachEvent on the same view model therefore keeps the first getter,
            // and that getter reads the Tables property, so it sees the rows of the latest attach.
            if (_viewModel.Properties.Properties.Any(p => p.Name.Equals("ISVisibleAnatomicLocation", StringComparison.InvariantCultureIgnoreCase)) == false)
            {
                _viewModel.Properties.Property<bool>("ISVisibleAnatomicLocation", () =>
                {
                    return iSVisibleAnatomy(Tables);
                },
                              d => { });
            }
            if (_viewModel.Properties.Properties.Any(p => p.Name.Equals(PropertyStringDeclarations.ISVISIBLEFINALACUITY, StringComparison.InvariantCultureIgnoreCase)) == false)
            {
                // The getter is the instance method itself, so the visibility is worked out again
                // from SERVICES each time the property is read. The explicit raises further down
                // make bound views read it again after attach.
                _viewModel.Properties.Property<bool>(PropertyStringDeclarations.ISVISIBLEFINALACUITY, ISVisibleFinalAcuity,
                                                d => { });

            }
            if (_viewModel.Properties.Properties.Any(p => p.Name.Equals(PropertyStringDeclarations.ISVISIBLECONDITIONATDEST, StringComparison.InvariantCultureIgnoreCase)) == false)
            {
                _viewModel.Properties.Property<bool>(PropertyStringDeclarations.ISVISIBLECONDITIONATDEST, ISVisibleConditionAtDest,
                                                d => { });

            }

            if (_viewModel.Properties.Properties.Where(p => p.Name.Equals("ISVisibleMechanism", StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
            {
                _viewModel.Properties.Property<bool>("ISVisibleMechanism", () =>
                {
                    return iSVisibleMechanism(Tables);
                },
                              d => { });
            }

            if (_viewModel.Properties.Properties.Where(p => p.Name.Equals("ISVISIBLERSQ911MISSIONCODE", StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
            {
                _viewModel.Properties.Property<bool>("ISVISIBLERSQ911MISSIONCODE", () =>
                {
                    return iSVISIBLERSQ911MISSIONCODE(Tables);
                },
                              d => { });
            }


            // The listener is detached before it is attached, so repeated AttachEvent calls on the
            // same row do not leave two subscriptions calling the handler twice for one change.
            // The same pair is used for every listener below.
            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_EXPOSURE], ChangeVisibilityNames_PR_EXPOSURE, "CREW_ID");
            AddWeakEventListener(Tables[TableStringDeclarations.PR_EXPOSURE], ChangeVisibilityNames_PR_EXPOSURE, "CREW_ID");

            LookupValue selectedEpcrCrewLookupValue = null;
            // Only page "3.11" reads the chosen crew. On any other page the lookup stays null and
            // the names section is hidden.
            if (pageName == "3.11")
            {
                selectedEpcrCrewLookupValue = _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).GetValue<LookupValue>("CREW_IDVALUE");
            }
            var isVisible = false;
            // The names section is visible when a crew is chosen and its value is not "0". For
            // example, value 5 gives true, value 0 gives false, and no selection gives false.
            if (selectedEpcrCrewLookupValue != null)
            {
                isVisible = selectedEpcrCrewLookupValue.Value.ToSafeString() != "0" ? true : false;
            }
            else
            {
                isVisible = false;
            }
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).SetValue<bool>(PropertyStringDeclarations.ISNAMESVISIBLE, isVisible);

            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_CARDIAC_ARREST], UpdateStatus_PR_CARDIAC_ARREST);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_CARDIAC_ARREST], UpdateStatus_PR_CARDIAC_ARREST);

            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_DF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_DF_VALUE);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_DF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_DF_VALUE);
            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_TURF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_TURF_VALUE);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_TURF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_TURF_VALUE);
            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_RF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_RF_VALUE);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_RF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_RF_VALUE);
            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_SF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_SF_VALUE);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_SF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_SF_VALUE);
            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_TRNF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_TRNF_VALUE);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_FACTORS_TRNF], ChangeVisibility_PR_FACTORS_OTHER, PropertyStringDeclarations.SELECTED_TRNF_VALUE);


            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_MVI_AIRBAG], OnChange_PR_MVI_AIRBAG, "SELECTED_AD_VALUE");
            AddWeakEventListener(Tables[TableStringDeclarations.PR_MVI_AIRBAG], OnChange_PR_MVI_AIRBAG, "SELECTED_AD_VALUE");
            // Sorts each table of the page group that has a row in Tables by how it is saved.
            // Single-row tables save the changed row as it is. Multi-row tables go through
            // OnChanged_SaveDataTable, which works with the cached DataTable and the
            // semicolon-separated selection. Tables without a row in Tables get no listener.
            tableDefinitions[pageGroup].ForEach(table =>
            {
                if (Tables.ContainsKey(table.AliasName))
                {
                    if (table.HasMultipleRowsForCriteria == false)
                    {
                        RemoveWeakEventListener(Tables[table.AliasName], OnChanged_SaveTableRow);
                        AddWeakEventListener(Tables[table.AliasName], OnChanged_SaveTableRow);
                    }
                    else
                    {
                        // The DataTable is loaded, and the value and text strings are filled, only
                        // the first time an alias is seen. A later attach keeps the cached table
                        // and the strings already on the row instead of reloading them.
                        if (!_multiSelectedValues.ContainsKey(table.AliasName))
                        {
                            _multiSelectedValues.Add(table.AliasName, GetDataTable(table));
                            FillSelectedText(table, false);
                        }
                        RemoveWeakEventListener(Tables[table.AliasName], OnChanged_SaveDataTable);
                        AddWeakEventListener(Tables[table.AliasName], OnChanged_SaveDataTable);
                    }
                }
            });


            // The custom bill type field shows only when that lookup exists and holds more than
            // one entry. A lookup with exactly one entry hides it, just as a missing lookup does.
            if (_lookups.ContainsKey(LookupStringDeclarations.TB_BILL_TYPES_CUSTOM) && _lookups[LookupStringDeclarations.TB_BILL_TYPES_CUSTOM].Count > 1)
            {
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<bool>(PropertyStringDeclarations.ISCUSTOMBASEFREEVISIBLE, true);
            }
            else
            {
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<bool>(PropertyStringDeclarations.ISCUSTOMBASEFREEVISIBLE, false);
            }
            // Both properties compute their value in their getter. Raising the change makes bound
            // controls read them again against the rows just stored.
            _viewModel.Properties.RaisePropertyChangedEvent(PropertyStringDeclarations.ISVISIBLEFINALACUITY);
            _viewModel.Properties.RaisePropertyChangedEvent(PropertyStringDeclarations.ISVISIBLECONDITIONATDEST);

            // The following calls run after every listener is attached. Writes they make to rows,
            // such as the UNK_* columns and the diagnosis string, reach those listeners unless a
            // step detaches them first, as SetCardiacArrestTimesUnknown does.
            SetDurationOfComplaintVisibility();

            if (pageName == "3.5")
            {
                SetNemsisInjuryVisiblity();
            }

            SetCardiacArrestTimesUnknown();

            SetCardiacProperties();

            SetImpressionDiagnosisProperties();

            SetDiagnosisData();

            VisiblePnnvButton();

            SetALSAssessmentAndRuleOutDiagnosis();

            SetCMSConditionLookup();

            // The pertinent-negative state is set only on page "3.2", and only when the PR_INJURY
            // row is present.
            if (pageName == "3.2" && Tables.ContainsKey(TableStringDeclarations.PR_INJURY))
            {
                EnableDisablePertinentNegative();
            }

        }

        /// <summary>
        /// Converts SERVICES.PR_PERTNEG to an integer and shows the negative-indicator control on
        /// PR_INJURY only when it is 1. The same test decides whether pertinent negatives are saved
        /// in SaveDataTableThread and SavePertinentDataTable.
        /// </summary>
        private void VisiblePnnvButton()
        {
            var isVisiblePnnv = Convert.ToInt32(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1 ? true : false;

            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_INJURY).SetValue("ISNEGATIVEINDICATORSVISIBLE", isVisiblePnnv);
        }

        /// <summary>
        /// When the PR_NEGATIVE_INDICATOR row already holds a code, the drug and alcohol negative
        /// indicator is set to that code and disabled (0). The flag is raised on its row while the
        /// two values are set. With no code, the indicator is only enabled (1) and its selection is
        /// left as it is.
        /// </summary>
        private void EnableDisablePertinentNegative()
        {
            if (Tables[TableStringDeclarations.PR_NEGATIVE_INDICATOR] != null)
            {
                var negativeInd = Tables[TableStringDeclarations.PR_NEGATIVE_INDICATOR][ColumnStringDeclarations.CODE].ToSafeString();
                if (!string.IsNullOrWhiteSpace(negativeInd))
                {
                    Tables[TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE].IsStopRaiseChange = true;
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE).SetValue<int>(PropertyStringDeclarations.GINDICATORENABLED, 0);
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE).SetValue<string>(PropertyStringDeclarations.SELECTED_INDICATORS_NEGATIVE_VALUE, negativeInd);
                    Tables[TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE].IsStopRaiseChange = false;
                }
                else
                {
                    _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE).SetValue<int>(PropertyStringDeclarations.GINDICATORENABLED, 1);
                }
            }
        }

        /// <summary>
        /// Sets which injury sections are visible from SERVICES.PR_NEMSIS_INJURY. "1" shows both,
        /// "2" shows only the PR_INJURY section and "3" shows only the PR_INJURY_CAUSE section. Any
        /// other value leaves both flags as they were.
        /// </summary>
        private void SetNemsisInjuryVisiblity()
        {
            if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_NEMSIS_INJURY].ToSafeString() == "1")
            {
                Tables[TableStringDeclarations.PR_INJURY][PropertyStringDeclarations.ISNEMSIS2INJURYVISIBLE] = true;
                Tables[TableStringDeclarations.PR_INJURY_CAUSE][PropertyStringDeclarations.ISNEMSIS3INJURYVISIBLE] = true;
            }
            else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_NEMSIS_INJURY].ToSafeString() == "2")
            {
                Tables[TableStringDeclarations.PR_INJURY][PropertyStringDeclarations.ISNEMSIS2INJURYVISIBLE] = true;
                Tables[TableStringDeclarations.PR_INJURY_CAUSE][PropertyStringDeclarations.ISNEMSIS3INJURYVISIBLE] = false;
            }
            else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_NEMSIS_INJURY].ToSafeString() == "3")
            {
                Tables[TableStringDeclarations.PR_INJURY][PropertyStringDeclarations.ISNEMSIS2INJURYVISIBLE] = false;
                Tables[TableStringDeclarations.PR_INJURY_CAUSE][PropertyStringDeclarations.ISNEMSIS3INJURYVISIBLE] = true;
            }
        }

        /// <summary>
        /// Checked only when SERVICES.PR_PT_CONDITION is "1". DEST_CONDITION_OR_FINAL_ACUITY "1" or
        /// "2" shows final acuity and "0" hides it. Every other combination, including no match in
        /// the switch, falls to false.
        /// </summary>
        private bool ISVisibleFinalAcuity()
        {
            if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PT_CONDITION].ToSafeString() == "1")
            {
                switch (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.DEST_CONDITION_OR_FINAL_ACUITY].ToSafeString())
                {
                    case "0":
                        return false;
                    case "1":
                    case "2":
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Pairs with ISVisibleFinalAcuity on the same two settings. With PR_PT_CONDITION "1",
        /// setting "0" shows only condition at destination, "1" shows only final acuity and "2"
        /// shows both. If PR_PT_CONDITION is anything else, both are hidden.
        /// </summary>
        private bool ISVisibleConditionAtDest()
        {
            if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PT_CONDITION].ToSafeString() == "1")
            {
                switch (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.DEST_CONDITION_OR_FINAL_ACUITY].ToSafeString())
                {
                    case "0":
                        return true;
                    case "1":
                        return false;
                    case "2":
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Registers the duration property once, like the properties in AttachEvent. Its getter
        /// calls isVisibleComDuration with the Tables property on each read.
        /// </summary>
        private void SetDurationOfComplaintVisibility()
        {
            if (this._viewModel.Properties.Properties.Where(p => p.Name.Equals(PropertyStringDeclarations.ISVISIBLEDURATIONOFCOMPLAINT, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
            {
                _viewModel.Properties.Property<bool>(PropertyStringDeclarations.ISVISIBLEDURATIONOFCOMPLAINT, () =>
                    {
                        return isVisibleComDuration(Tables);
                    },
                                              d => { });
            }
        }

        /// <summary>
        /// Applies the datapoint default "all times unknown" to a cardiac arrest record that has no
        /// times yet. It runs only when DP_CARDIACARREST_TIMES_UNKNOWN is "1" and all seven DT_*
        /// columns are blank. The cardiac handler is detached while the row is written, so these
        /// writes do not run UpdateStatus_PR_CARDIAC_ARREST.
        /// </summary>
        private void SetCardiacArrestTimesUnknown()
        {
            if (Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CARDIACARREST_TIMES_UNKNOWN].ToSafeString() == "1" && String.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_ALS"].ToSafeString()) && String.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_WITNESSED"].ToSafeString()) && String.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_CPR"].ToSafeString()) && String.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_DEFIB"].ToSafeString()) && String.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_DISC"].ToSafeString()) && String.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_CIRC"].ToSafeString()) && String.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_VENT"].ToSafeString()))
            {
                RemoveWeakEventListener(Tables[TableStringDeclarations.PR_CARDIAC_ARREST], UpdateStatus_PR_CARDIAC_ARREST);

                // All seven dates are blank in this branch, so each call is isunknown(Tables,
                // true) with the flag "1" and returns false. Every *UNKNOWN view flag is therefore
                // set to false here.
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISALSINITIATEDUNKNOWN] = isunknown(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_ALS"].ToSafeString() == "" ? true : false);
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISWITNESSEDUNKNOWN] = isunknown(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_WITNESSED"].ToSafeString() == "" ? true : false);
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISCPRSTARTEDUNKNOWN] = isunknown(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_CPR"].ToSafeString() == "" ? true : false);
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISFIRSTDEFIBUNKNOWN] = isunknown(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_DEFIB"].ToSafeString() == "" ? true : false);
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISCPRDISCONTINUEDUNKNOWN] = isunknown(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_DISC"].ToSafeString() == "" ? true : false);
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISCIRCULATIONRETURNEDUNKNOWN] = isunknown(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_CIRC"].ToSafeString() == "" ? true : false);
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISVENTILATIONRETURNEDUNKNOWN] = isunknown(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_VENT"].ToSafeString() == "" ? true : false);

                // Marks all seven times as unknown in the stored columns. The row is then saved at
                // once, so the default is stored even if the user changes nothing.
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_ALS] = 1;
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_WITNESSED] = 1;
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_CPR] = 1;
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_DEFIB] = 1;
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_DISC] = 1;
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_CIRC] = 1;
                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_VENT] = 1;

                _chartService.SaveTableRow(Tables[TableStringDeclarations.PR_CARDIAC_ARREST], TableStringDeclarations.PR_CARDIAC_ARREST, ColumnStringDeclarations.SQL_PR_CARDIAC_ARREST_ID, string.Empty);

                AddWeakEventListener(Tables[TableStringDeclarations.PR_CARDIAC_ARREST], UpdateStatus_PR_CARDIAC_ARREST);
            }
            else
            {
                AddWeakEventListener(Tables[TableStringDeclarations.PR_CARDIAC_ARREST], UpdateStatus_PR_CARDIAC_ARREST);
            }

            // Whichever branch ran, the checkbox flags are worked out again with the handler
            // detached. For each time, the box is checked only when its DT_* value is an empty
            // string and its UNK_* value reads "1". For example, DT_CPR blank with UNK_CPR 1
            // checks it, and a filled DT_CPR leaves it unchecked.
            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_CARDIAC_ARREST], UpdateStatus_PR_CARDIAC_ARREST);

            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISUNKALSCHECKED] = ischecked(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_ALS"].ToSafeString() == "" ? true : false, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["UNK_ALS"].ToSafeString() == "1" ? true : false);
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISUNKWITNCHECKED] = ischecked(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_WITNESSED"].ToSafeString() == "" ? true : false, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["UNK_WITNESSED"].ToSafeString() == "1" ? true : false);
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISUNKCPRSTRTCHECKED] = ischecked(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_CPR"].ToSafeString() == "" ? true : false, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["UNK_CPR"].ToSafeString() == "1" ? true : false);
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISUNKFIRSTDEFICHECKED] = ischecked(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_DEFIB"].ToSafeString() == "" ? true : false, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["UNK_DEFIB"].ToSafeString() == "1" ? true : false);
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISUNKCPRDISCCHECKED] = ischecked(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_DISC"].ToSafeString() == "" ? true : false, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["UNK_DISC"].ToSafeString() == "1" ? true : false);
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISUNKCIRCRETRCHECKED] = ischecked(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_CIRC"].ToSafeString() == "" ? true : false, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["UNK_CIRC"].ToSafeString() == "1" ? true : false);
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][PropertyStringDeclarations.ISUNKVENTRETRCHECKED] = ischecked(Tables, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["DT_VENT"].ToSafeString() == "" ? true : false, Tables[TableStringDeclarations.PR_CARDIAC_ARREST]["UNK_VENT"].ToSafeString() == "1" ? true : false);

            AddWeakEventListener(Tables[TableStringDeclarations.PR_CARDIAC_ARREST], UpdateStatus_PR_CARDIAC_ARREST);

        }

        /// <summary>
        /// Only page "3.10" reloads the names lookup. It is filled from the NAMESEXPOSURE query for
        /// the current PRID and sorted by Display. A blank entry is put first so no name can be
        /// chosen, and the sorted list is published to the view model.
        /// </summary>
        private void ResetNamesLookup(string pageName)
        {
            if (pageName.Equals("3.10"))
            {
                _lookups[LookupStringDeclarations.NAMES].Clear();
                _lookups[LookupStringDeclarations.NAMES].AddRange(_chartService.GetLookupFromQuery(StringDeclarations.NAMESEXPOSURE, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _chartDetails.PRID } }));

                // OrderBy is deferred and keeps a reference to the collection that was just
                // filled. Clearing the dictionary slot and storing a new collection there does not
                // change what the ForEach below enumerates.
                var orderedLookupCollection = _lookups[LookupStringDeclarations.NAMES].Cast<LookupValue>().OrderBy(t => t.Display);

                _lookups[LookupStringDeclarations.NAMES] = null;
                _lookups[LookupStringDeclarations.NAMES] = new ObservableCollection<object>();


                orderedLookupCollection.ForEach(l =>
                {
                    _lookups[LookupStringDeclarations.NAMES].Add(l);
                });

                // The blank entry is inserted after sorting, so it stays at index 0 whatever the
                // display values are.
                _lookups[LookupStringDeclarations.NAMES].Insert(0, new LookupValue { Display = string.Empty, Value = null });

                _viewModel.Lookups.SetValue<ObservableCollection<object>>(LookupStringDeclarations.NAMES, _lookups[LookupStringDeclarations.NAMES]);
            }
        }

        /// <summary>
        /// Builds ALL_DIAGNOSIS_VALUE from the primary and secondary selection strings and then
        /// collapses ";;" to ";". For example, primary "12;" and secondary "34;56;" give
        /// "12;;34;56;" and then "12;34;56;". SaveDataTableThread later splits this string to pick
        /// the primary diagnosis.
        /// </summary>
        private void SetDiagnosisData()
        {
            Tables[TableStringDeclarations.PR_DIAGNOSIS_PRIMARY][PropertyStringDeclarations.ALL_DIAGNOSIS_VALUE] = String.Format("{0};{1}",
                Tables[TableStringDeclarations.PR_DIAGNOSIS_PRIMARY][PropertyStringDeclarations.SELECTED_PRIMARY_DIAGNOSIS_VALUE],
                Tables[TableStringDeclarations.PR_DIAGNOSIS_SECONDARY][PropertyStringDeclarations.SELECTED_SECONDARY_DIAGNOSIS_VALUE]);
            Tables[TableStringDeclarations.PR_DIAGNOSIS_PRIMARY][PropertyStringDeclarations.ALL_DIAGNOSIS_VALUE] = Tables[TableStringDeclarations.PR_DIAGNOSIS_PRIMARY][PropertyStringDeclarations.ALL_DIAGNOSIS_VALUE].ToSafeString().Replace(";;", ";");
        }

        private void SetCardiacProperties()
        {
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_ALS] = Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_ALS];
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_WITNESSED] = Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_WITNESSED];
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_CPR] = Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_CPR];
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_DEFIB] = Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_DEFIB];
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_DISC] = Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_DISC];
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_CIRC] = Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_CIRC];
            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_VENT] = Tables[TableStringDeclarations.PR_CARDIAC_ARREST][ColumnStringDeclarations.UNK_VENT];
        }

        private void SetImpressionDiagnosisProperties()
        {
            Tables[TableStringDeclarations.PR_INJURY]["ALCOHOL"] = Tables[TableStringDeclarations.PR_INJURY]["ALCOHOL"];
        }

        /// <summary>
        /// Handles a change to one of the seven "unknown" checkboxes on the cardiac arrest row,
        /// under lockObject. It maps the changed property to its view flag, its DT_* column and its
        /// UNK_* column. Any other property name leaves isPropertyToSet empty, so the handler
        /// returns without writing.
        /// </summary>
        private void UpdateStatus_PR_CARDIAC_ARREST(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                lock (lockObject)
                {
                    string isPropertyToSet = string.Empty;
                    string isDateProperty = string.Empty;
                    string forUnkProperty = string.Empty;

                    // Each checkbox property maps to three names: the view flag to set, the date
                    // column to clear and the UNK_* column to store. For example,
                    // ISUNKCPRSTRTCHECKED maps to ISCPRSTARTEDUNKNOWN, DT_CPR and UNK_CPR.
                    if (args.PropertyName == PropertyStringDeclarations.ISUNKALSCHECKED)
                    {
                        isPropertyToSet = PropertyStringDeclarations.ISALSINITIATEDUNKNOWN;
                        isDateProperty = "DT_ALS";
                        forUnkProperty = "UNK_ALS";
                    }
                    else if (args.PropertyName == PropertyStringDeclarations.ISUNKWITNCHECKED)
                    {
                        isPropertyToSet = PropertyStringDeclarations.ISWITNESSEDUNKNOWN;
                        isDateProperty = "DT_WITNESSED";
                        forUnkProperty = "UNK_WITNESSED";
                    }
                    else if (args.PropertyName == PropertyStringDeclarations.ISUNKCPRSTRTCHECKED)
                    {
                        isPropertyToSet = PropertyStringDeclarations.ISCPRSTARTEDUNKNOWN;
                        isDateProperty = "DT_CPR";
                        forUnkProperty = "UNK_CPR";
                    }
                    else if (args.PropertyName == PropertyStringDeclarations.ISUNKFIRSTDEFICHECKED)
                    {
                        isPropertyToSet = PropertyStringDeclarations.ISFIRSTDEFIBUNKNOWN;
                        isDateProperty = "DT_DEFIB";
                        forUnkProperty = "UNK_DEFIB";
                    }
                    else if (args.PropertyName == PropertyStringDeclarations.ISUNKCPRDISCCHECKED)
                    {
                        isPropertyToSet = PropertyStringDeclarations.ISCPRDISCONTINUEDUNKNOWN;
                        isDateProperty = "DT_DISC";
                        forUnkProperty = "UNK_DISC";
                    }
                    else if (args.PropertyName == PropertyStringDeclarations.ISUNKCIRCRETRCHECKED)
                    {
                        isPropertyToSet = PropertyStringDeclarations.ISCIRCULATIONRETURNEDUNKNOWN;
                        isDateProperty = "DT_CIRC";
                        forUnkProperty = "UNK_CIRC";
                    }
                    else if (args.PropertyName == PropertyStringDeclarations.ISUNKVENTRETRCHECKED)
                    {
                        isPropertyToSet = PropertyStringDeclarations.ISVENTILATIONRETURNEDUNKNOWN;
                        isDateProperty = "DT_VENT";
                        forUnkProperty = "UNK_VENT";
                    }

                    if (!string.IsNullOrWhiteSpace(isPropertyToSet))
                    {
                        // Stays true when the checkbox value is null, so in that case the view
                        // flag is set to true and neither the UNK column nor the date is changed.
                        var readOnlyBool = true;

                        if (Tables[TableStringDeclarations.PR_CARDIAC_ARREST][args.PropertyName] != null)
                        {
                            bool val;
                            string parsingVal;

                            // Accepts either a bool or a numeric string. "True" becomes "1" and
                            // "False" becomes "0", and any other text is passed to Int32.Parse as
                            // it is.
                            if (bool.TryParse(Tables[TableStringDeclarations.PR_CARDIAC_ARREST][args.PropertyName].ToSafeString(), out val))
                            {
                                parsingVal = Convert.ToString(Convert.ToInt32(val));
                            }
                            else
                            {
                                parsingVal = Tables[TableStringDeclarations.PR_CARDIAC_ARREST][args.PropertyName].ToSafeString();
                            }
                            // A non-zero value means the box is checked. UNK_* is then set to 1
                            // and the view flag to false. Zero clears UNK_* to null and sets the
                            // view flag to true.
                            if (parsingVal != null && Int32.Parse(parsingVal) != 0)
                            {
                                readOnlyBool = false;
                                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][forUnkProperty] = 1;
                            }
                            else
                            {
                                Tables[TableStringDeclarations.PR_CARDIAC_ARREST][forUnkProperty] = null;
                            }
                        }

                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_CARDIAC_ARREST).SetValue<bool>(isPropertyToSet, readOnlyBool);

                        // Checking "unknown" erases the recorded time. The date property's change
                        // is raised in both cases so the date control is refreshed.
                        if (!readOnlyBool)
                        {
                            Tables[TableStringDeclarations.PR_CARDIAC_ARREST][isDateProperty] = null;
                        }
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_CARDIAC_ARREST).RaisePropertyChangedEvent(isDateProperty);
                    }
                }
            }
        }

        /// <summary>
        /// Runs when CREW_ID on the exposure row changes. It loads the exposure, equipment and
        /// fluid-type records stored for this chart and crew, stamps PRID and CREW_ID on all three
        /// rows and sets whether the names section is visible. The crew criteria are kept in
        /// _localCriteria, so GetCriteria uses this crew afterwards.
        /// </summary>
        private void ChangeVisibilityNames_PR_EXPOSURE(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                bool isVisible = false;
                var selectedEpcrCrewLookupValue = _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).GetValue<LookupValue>("CREW_IDVALUE");
                if (selectedEpcrCrewLookupValue != null)
                {
                    _localCriteria = new Dictionary<string, object>();
                    _localCriteria.Add(ColumnStringDeclarations.PRID, _chartDetails.PRID.ToSafeString());
                    _localCriteria.Add("CREW_ID", selectedEpcrCrewLookupValue.Value);
                    // PR_EXPOSURE is loaded first because it may replace the PR_EXPOSURE row in
                    // Tables. The CREW_IDVALUE used by the other two loads comes from the view
                    // model, not from that row.
                    Load_PR_EXPOSURE_Data(_localCriteria);
                    Load_PR_EXPOSURE_EQUIPMENT_Data(_localCriteria);
                    Load_PR_EXPOSURE_FLUIDTYPE_Data(_localCriteria);
                    // PRID and CREW_ID are written after the loads, so a row that ClearRow emptied
                    // still carries the keys that later saves need.
                    Tables[TableStringDeclarations.PR_EXPOSURE][ColumnStringDeclarations.PRID] = _chartDetails.PRID.ToSafeString();
                    Tables[TableStringDeclarations.PR_EXPOSURE_EQUIPMENT][ColumnStringDeclarations.PRID] = _chartDetails.PRID.ToSafeString();
                    Tables[TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE][ColumnStringDeclarations.PRID] = _chartDetails.PRID.ToSafeString();
                    Tables[TableStringDeclarations.PR_EXPOSURE]["CREW_ID"] = selectedEpcrCrewLookupValue.Value;
                    Tables[TableStringDeclarations.PR_EXPOSURE_EQUIPMENT]["CREW_ID"] = selectedEpcrCrewLookupValue.Value;
                    Tables[TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE]["CREW_ID"] = selectedEpcrCrewLookupValue.Value;
                    isVisible = selectedEpcrCrewLookupValue.Value.ToSafeString() != "0" ? true : false;
                }
                else
                {
                    isVisible = false;
                }
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).SetValue<bool>(PropertyStringDeclarations.ISNAMESVISIBLE, isVisible);
                // ClearRow raises IsStopRaiseChange on the exposure row when no record exists, and
                // this line lowers it again after the crew switch.
                Tables[TableStringDeclarations.PR_EXPOSURE].IsStopRaiseChange = false;
                // Load_PR_EXPOSURE_Data can put a new TableRow under PR_EXPOSURE, so this listener
                // is attached again to whichever row is stored there now.
                RemoveWeakEventListener(Tables[TableStringDeclarations.PR_EXPOSURE], ChangeVisibilityNames_PR_EXPOSURE, "CREW_ID");
                AddWeakEventListener(Tables[TableStringDeclarations.PR_EXPOSURE], ChangeVisibilityNames_PR_EXPOSURE, "CREW_ID");
            }
        }

        /// <summary>
        /// Fetches the exposure record for the criteria, which hold PRID and CREW_ID. With no
        /// SQL_PR_EXPOSURE_ID, the current row is emptied and both lookup selections are cleared,
        /// and the row object is kept. Otherwise the fetched row replaces the stored one and its
        /// yes/no and exposed-to values are matched to lookup entries by their string form.
        /// </summary>
        private void Load_PR_EXPOSURE_Data(Dictionary<string, object> localCriteria)
        {
            TableRow expData = _chartService.GetTableRow(TableStringDeclarations.PR_EXPOSURE, localCriteria);
            if (expData.Value("SQL_PR_EXPOSURE_ID").ToSafeString().Length == 0)
            {
                ClearRow(Tables[TableStringDeclarations.PR_EXPOSURE]);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).SetValue<LookupValue>("FLUIDCONTACTVALUE", null);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).SetValue<LookupValue>("EXPOSEDTOVALUE", null);
                return;
            }
            Tables[TableStringDeclarations.PR_EXPOSURE] = expData;
            var fluidContactObject = _lookups[TableStringDeclarations.TB_UTIL_YESNO].Where(o => (o as LookupValue).Value.ToSafeString() == expData.Value("FLUIDCONTACT").ToSafeString()).FirstOrDefault();
            var exposedToObject = _lookups["TB_PREXPOSURE_TO"].Where(o => (o as LookupValue).Value.ToSafeString() == expData.Value("EXPOSEDTO").ToSafeString()).FirstOrDefault();
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).SetValue<LookupValue>("FLUIDCONTACTVALUE", fluidContactObject as LookupValue);
            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).SetValue<LookupValue>("EXPOSEDTOVALUE", exposedToObject as LookupValue);
            // The fetched row is a different object from the one AttachEvent subscribed, so the
            // save handler must be attached to it or edits to the loaded exposure would not be
            // saved.
            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_EXPOSURE], OnChanged_SaveTableRow);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_EXPOSURE], OnChanged_SaveTableRow);
        }

        /// <summary>
        /// Reloads the fluid types chosen for this chart and crew. The cached DataTable is replaced
        /// first, so later saves compare against this crew's rows rather than the previous crew's.
        /// If a record exists, the ids are written as a semicolon-separated string and turned into
        /// lookup objects for the multi-select. Otherwise every selection field is cleared and the
        /// keys are set again.
        /// </summary>
        private void Load_PR_EXPOSURE_FLUIDTYPE_Data(Dictionary<string, object> localCriteria)
        {
            TableRow expDataFluidType = _chartService.GetTableRow(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE, localCriteria);
            var dtFactors = _tableDefinitions.Where(e => e.AliasName.Equals(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE)).SingleOrDefault();
            _multiSelectedValues[TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE] = _chartService.GetDataTable(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE, localCriteria);
            var selectedEpcrCrewLookupValue = _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).GetValue<LookupValue>("CREW_IDVALUE");
            if (expDataFluidType.Value("SQL_PR_EXPOSURE_FLUIDTYPE_ID").ToSafeString().Length > 0)
            {
                // GetDataTableFromName fetches the rows again and writes the ids as a string such
                // as "3;8;" to SELECTED_TOE_VALUE. The split below skips the empty entry after the
                // trailing semicolon.
                GetDataTableFromName(localCriteria, TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE, "SELECTED_TOE_VALUE");
                var selectedValues = Tables[TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE]["SELECTED_TOE_VALUE"].ToSafeString().Split(';');
                var lookupValueList = new List<object>();
                foreach (var item in selectedValues)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        // An id may match more than one lookup entry, and AddRange keeps every
                        // match. An id with no match adds nothing.
                        var lookupObject = _lookups["TB_NHTSA_FLUIDEXP"].Where(o => ((o as LookupValue).Value.ToSafeString()).Equals(item));
                        lookupValueList.AddRange(lookupObject);
                    }
                }
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE).SetValue<System.Collections.IEnumerable>("SELECTED_TOE_VALUEVALUE", lookupValueList);
                FillSelectedText(dtFactors, true);
            }
            else
            {
                ClearRow(Tables[TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE]);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE).SetValue<string>("SELECTED_TOE_TEXT", null);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE).SetValue<string>("SELECTED_TOE_VALUE", null);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE).SetValue<System.Collections.IEnumerable>("SELECTED_TOE_VALUEVALUE", null);
                Tables[TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE][ColumnStringDeclarations.PRID] = _chartDetails.PRID.ToSafeString();
                // The crew comes from the criteria that were passed in, so the emptied row stays
                // tied to the crew the user just picked.
                Tables[TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE]["CREW_ID"] = localCriteria["CREW_ID"];
            }
        }

        /// <summary>
        /// Same steps as the fluid-type loader, for equipment. It uses the SELECTED_PE_*
        /// properties, the TB_NHTSA_EQUIPMENT lookup and the SQL_PR_EXPOSURE_EQUIPMENT_ID existence
        /// test.
        /// </summary>
        private void Load_PR_EXPOSURE_EQUIPMENT_Data(Dictionary<string, object> localCriteria)
        {
            TableRow expDataEquipment = _chartService.GetTableRow(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT, localCriteria);
            var dtFactors = _tableDefinitions.Where(e => e.AliasName.Equals(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT)).SingleOrDefault();
            _multiSelectedValues[TableStringDeclarations.PR_EXPOSURE_EQUIPMENT] = _chartService.GetDataTable(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT, localCriteria);
            var selectedEpcrCrewLookupValue = _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).GetValue<LookupValue>("CREW_IDVALUE");
            if (expDataEquipment.Value("SQL_PR_EXPOSURE_EQUIPMENT_ID").ToSafeString().Length > 0)
            {
                GetDataTableFromName(localCriteria, TableStringDeclarations.PR_EXPOSURE_EQUIPMENT, "SELECTED_PE_VALUE");
                var selectedValues = Tables[TableStringDeclarations.PR_EXPOSURE_EQUIPMENT]["SELECTED_PE_VALUE"].ToSafeString().Split(';');
                var lookupValueList = new List<object>();
                foreach (var item in selectedValues)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        var lookupObject = _lookups["TB_NHTSA_EQUIPMENT"].Where(o => ((o as LookupValue).Value.ToSafeString()).Equals(item));
                        lookupValueList.AddRange(lookupObject);
                    }
                }
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT).SetValue<System.Collections.IEnumerable>("SELECTED_PE_VALUEVALUE", lookupValueList);
                FillSelectedText(dtFactors, true);
            }
            else
            {
                ClearRow(Tables[TableStringDeclarations.PR_EXPOSURE_EQUIPMENT]);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT).SetValue<string>("SELECTED_PE_TEXT", null);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT).SetValue<string>("SELECTED_PE_VALUE", null);
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT).SetValue<System.Collections.IEnumerable>("SELECTED_PE_VALUEVALUE", null);
                Tables[TableStringDeclarations.PR_EXPOSURE_EQUIPMENT][ColumnStringDeclarations.PRID] = _chartDetails.PRID.ToSafeString();
                Tables[TableStringDeclarations.PR_EXPOSURE_EQUIPMENT]["CREW_ID"] = localCriteria["CREW_ID"];
            }
        }

        /// <summary>
        /// Sets every property of the row to null, marks the row New and accepts the changes. For
        /// the exposure alias, IsStopRaiseChange is raised on the stored exposure row first and
        /// left raised. ChangeVisibilityNames_PR_EXPOSURE lowers it after the crew switch.
        /// </summary>
        private void ClearRow(TableRow tableRow)
        {
            if (tableRow.TableAliasName.Equals(TableStringDeclarations.PR_EXPOSURE))
            {
                Tables[TableStringDeclarations.PR_EXPOSURE].IsStopRaiseChange = true;
            }
            for (int i = 0; i < tableRow.PropertyNames.Count(); i++)
            {
                tableRow[tableRow.PropertyNames[i]] = null;
            }
            tableRow.RowState = TableRowState.New;
            tableRow.AcceptChanges();
        }

        /// <summary>
        /// Builds the id string from the fetched rows' ID column, each id followed by ";". For
        /// example, ids 4 and 9 give "4;9;", and no rows give "". The string is written to the
        /// named property and the DataTable is returned.
        /// </summary>
        private DataTable GetDataTableFromName(Dictionary<string, object> localCriteria, string tableName, string propertyName)
        {
            DataTable selectedValues = _chartService.GetDataTable(tableName, localCriteria);
            string selectedValue = string.Empty;
            selectedValues.Rows.Cast<DataRow>().ForEach(r => selectedValue += r["ID"].ToSafeString() + ";");
            Tables[tableName][propertyName] = selectedValue;
            return selectedValues;
        }

        /// <summary>
        /// Works out whether the "other" comment field for one factor group is visible, from that
        /// group's selection string. DF turns on with code "110", TURF with "365", and RF, SF and
        /// TRNF with "0". When the visibility changes and a "&lt;alias&gt;_COMMENTS" row exists,
        /// the comment is removed before the new flag is set.
        /// </summary>
        private void ChangeVisibility_PR_FACTORS_OTHER(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                var tableRow = sender as TableRow;
                // Empty entries are removed, so "110;" splits to just "110" and the whole-entry
                // test below matches it. For example, DF "105;110;" makes the field visible and
                // "105;" hides it.
                String[] selectedValues = Tables[tableRow.TableAliasName][args.PropertyName].ToSafeString().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                var isDFVisible = false;
                var isTURFVisible = false;
                var isRFVisible = false;
                var isSFVisible = false;
                var isTRNFVisible = false;

                if (args.PropertyName == "SELECTED_DF_VALUE")
                {
                    if (selectedValues.Contains("110"))
                    {
                        isDFVisible = true;
                    }

                    // A change in either direction, shown to hidden or hidden to shown, clears the
                    // comment text, deletes the stored comment row and nulls its identity column.
                    // That way a later comment is stored as a new row rather than under the
                    // deleted identity.
                    if (_viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).GetValue<bool>(PropertyStringDeclarations.ISOTHERDFVISIBLE) != isDFVisible
                        && Tables.ContainsKey(tableRow.TableAliasName + "_COMMENTS"))
                    {
                        var commentRow = Tables[tableRow.TableAliasName + "_COMMENTS"];
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = true;
                        _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName + "_COMMENTS").SetValue<string>(ColumnStringDeclarations.COMMENTS, null);
                        _chartService.DeleteRow(commentRow, commentRow.TableName);
                        Tables[tableRow.TableAliasName + "_COMMENTS"][commentRow.IdentityColumn] = null;
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = false;
                    }
                    _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).SetValue<bool>(PropertyStringDeclarations.ISOTHERDFVISIBLE, isDFVisible);
                    return;
                }

                // The remaining blocks repeat the DF steps with their own trigger code and flag.
                // Each block returns after setting its flag, so one event updates only one group.
                if (args.PropertyName == "SELECTED_TURF_VALUE")
                {
                    if (selectedValues.Contains("365"))
                    {
                        isTURFVisible = true;
                    }

                    if (_viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).GetValue<bool>(PropertyStringDeclarations.ISOTHERTURFVISIBLE) != isTURFVisible
                        && Tables.ContainsKey(tableRow.TableAliasName + "_COMMENTS"))
                    {
                        var commentRow = Tables[tableRow.TableAliasName + "_COMMENTS"];
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = true;
                        _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName + "_COMMENTS").SetValue<string>(ColumnStringDeclarations.COMMENTS, null);
                        _chartService.DeleteRow(commentRow, commentRow.TableName);
                        Tables[tableRow.TableAliasName + "_COMMENTS"][commentRow.IdentityColumn] = null;
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = false;
                    }
                    _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).SetValue<bool>(PropertyStringDeclarations.ISOTHERTURFVISIBLE, isTURFVisible);
                    return;
                }

                if (args.PropertyName == "SELECTED_RF_VALUE")
                {
                    if (selectedValues.Contains("0"))
                    {
                        isRFVisible = true;
                    }

                    if (_viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).GetValue<bool>(PropertyStringDeclarations.ISOTHERRFVISIBLE) != isRFVisible
                        && Tables.ContainsKey(tableRow.TableAliasName + "_COMMENTS"))
                    {
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = true;
                        _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName + "_COMMENTS").SetValue<string>(ColumnStringDeclarations.COMMENTS, null);
                        var commentRow = Tables[tableRow.TableAliasName + "_COMMENTS"];
                        _chartService.DeleteRow(commentRow, commentRow.TableName);
                        Tables[tableRow.TableAliasName + "_COMMENTS"][commentRow.IdentityColumn] = null;
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = false;
                    }
                    _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).SetValue<bool>(PropertyStringDeclarations.ISOTHERRFVISIBLE, isRFVisible);
                    return;
                }

                if (args.PropertyName == "SELECTED_SF_VALUE")
                {
                    if (selectedValues.Contains("0"))
                    {
                        isSFVisible = true;
                    }

                    if (_viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).GetValue<bool>(PropertyStringDeclarations.ISOTHERSFVISIBLE) != isSFVisible
                        && Tables.ContainsKey(tableRow.TableAliasName + "_COMMENTS"))
                    {
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = true;
                        _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName + "_COMMENTS").SetValue<string>(ColumnStringDeclarations.COMMENTS, null);
                        var commentRow = Tables[tableRow.TableAliasName + "_COMMENTS"];
                        _chartService.DeleteRow(commentRow, commentRow.TableName);
                        Tables[tableRow.TableAliasName + "_COMMENTS"][commentRow.IdentityColumn] = null;
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = false;
                    }
                    _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).SetValue<bool>(PropertyStringDeclarations.ISOTHERSFVISIBLE, isSFVisible);
                    return;

                }

                if (args.PropertyName == "SELECTED_TRNF_VALUE")
                {
                    if (selectedValues.Contains("0"))
                    {
                        isTRNFVisible = true;
                    }

                    if (_viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).GetValue<bool>(PropertyStringDeclarations.ISOTHERTRNFVISIBLE) != isTRNFVisible
                        && Tables.ContainsKey(tableRow.TableAliasName + "_COMMENTS"))
                    {
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = true;
                        _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName + "_COMMENTS").SetValue<string>(ColumnStringDeclarations.COMMENTS, null);
                        var commentRow = Tables[tableRow.TableAliasName + "_COMMENTS"];
                        _chartService.DeleteRow(commentRow, commentRow.TableName);
                        Tables[tableRow.TableAliasName + "_COMMENTS"][commentRow.IdentityColumn] = null;
                        Tables[tableRow.TableAliasName + "_COMMENTS"].IsStopRaiseChange = false;
                    }
                    _viewModel.Tables.GetValue<DynamicModel>(tableRow.TableAliasName).SetValue<bool>(PropertyStringDeclarations.ISOTHERTRNFVISIBLE, isTRNFVisible);
                }
            }
        }

        /// <summary>
        /// Saves one whole row through the chart service. The table name picks the call.
        /// PR_NEGATIVE is saved with its identity column, and the identity is cleared when the code
        /// is blank. PR_MVI saves the row that was passed in. Any other row is saved from Tables by
        /// alias, or by table name when the alias is blank.
        /// </summary>
        private void SaveTableRowThread(object row)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                try
                {
                    // Only the call that takes the static counter from 0 to 1 saves. A change that
                    // arrives while another save is running, in any instance, is dropped, and the
                    // counter is decremented in finally either way.
                    if (Interlocked.Increment(ref _threadCount) == 1)
                    {
                        TableRow tableRow = row as TableRow;

                        string tableAliasName = string.IsNullOrWhiteSpace(tableRow.TableAliasName) ? tableRow.TableName : tableRow.TableAliasName;
                        string identityColumnName = tableRow.IdentityColumn;
                        // The code is read before the save. When it was blank, SQL_PR_NEGATIVE_ID
                        // is cleared afterwards with the flag raised, so the row no longer holds
                        // the identity of the record just saved.
                        if (tableRow.TableName.ToSafeString() == TableStringDeclarations.PR_NEGATIVE)
                        {
                            string codeValue = Tables[tableAliasName][ColumnStringDeclarations.CODE].ToSafeString();
                            _chartService.SaveTableRow(Tables[tableAliasName], TableStringDeclarations.PR_NEGATIVE, identityColumnName, identityColumnName);
                            if (string.IsNullOrWhiteSpace(codeValue.ToSafeString()))
                            {
                                Tables[tableAliasName].IsStopRaiseChange = true;
                                Tables[tableAliasName][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
                                Tables[tableAliasName].IsStopRaiseChange = false;
                            }
                        }
                        else if (tableAliasName == TableStringDeclarations.PR_MVI)
                        {
                            // PR_MVI uses the row it was given, not Tables. OnChanged_SaveTableRow
                            // passes a freshly fetched PR_MVI row with just the changed column
                            // copied in.
                            _chartService.SaveTableRow(tableRow, TableStringDeclarations.PR_MVI, identityColumnName, identityColumnName);
                        }
                        else
                        {
                            _chartService.SaveTableRow(Tables[tableAliasName], tableRow.TableName, identityColumnName, string.Empty);
                        }

                    }
                }
                finally
                {
                    Interlocked.Decrement(ref _threadCount);
                }
            }
        }

        /// <summary>
        /// Saves a multi-row selection. The branch depends on the alias: primary and secondary
        /// diagnoses, exposure equipment and fluid types, pertinent symptoms, grid-based tables,
        /// other EMS units, and a default that compares the selection string with the cached rows.
        /// The static counter lets only one such save run at a time, and any overlapping change is
        /// dropped.
        /// </summary>
        private void SaveDataTableThread(object row)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                try
                {
                    if (Interlocked.Increment(ref _threadCountForDataTable) == 1)
                    {
                        // Read once for the whole save. It decides whether PR_INJURY_SYMPTOMS and
                        // PR_NEGATIVE_SYMPTOMS take the pertinent-negative branch or the plain
                        // grid branch below.
                        bool isPertinentApplied = Convert.ToInt32(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1 ? true : false;

                        TableRow tableRow = row as TableRow;
                        string aliasName = tableRow.TableAliasName;
                        string identityColumnName = tableRow.IdentityColumn;

                        // The definition is found by alias. Most branches dereference it without a
                        // null check, so the changed row's alias must belong to the current page
                        // group.
                        DynamicTableDefinition table = null;
                        foreach (DynamicTableDefinition t in _tableDefinitions)
                        {
                            if (t.AliasName == aliasName)
                            {
                                table = t;
                                break;
                            }
                        }

                        // Splits the combined diagnosis string into one primary and the
                        // secondaries and saves each table. For example, "12;34;56" makes "12" the
                        // primary, sets its numeric field to 12 and saves the rest as "34;56". A
                        // blank string gives primary "" and id null, and the primary table's old
                        // rows are deleted.
                        if (aliasName.Equals(TableStringDeclarations.PR_DIAGNOSIS_PRIMARY, StringComparison.InvariantCultureIgnoreCase))
                        {
                            var diagnosisSelectedValues = Tables[aliasName][PropertyStringDeclarations.ALL_DIAGNOSIS_VALUE].ToSafeString();
                            var primarySelectedValueList = diagnosisSelectedValues.Split(";".ToCharArray())[0];
                            _multiSelectedValues[aliasName] = SaveDataTable(table, primarySelectedValueList, _multiSelectedValues[aliasName], identityColumnName);
                            Tables[table.AliasName].IsStopRaiseChange = true;
                            var primaryId = decimal.TryParse(primarySelectedValueList, out decimal pid) ? (decimal?)pid : null;
                            _viewModel.Tables.GetValue<DynamicModel>(table.AliasName).SetValue<string>(table.ValueProperty, primarySelectedValueList);
                            _viewModel.Tables.GetValue<DynamicModel>(table.AliasName).SetValue<decimal?>(table.Field, primaryId);
                            FillSelectedText(table, true);
                            Tables[table.AliasName].IsStopRaiseChange = false;
                       

                            // Every entry equal to the primary, compared without case, is dropped.
                            // The remaining entries, including empty ones, are joined with ";" to
                            // form the secondary selection.
                            var secondarySelectedValueList = diagnosisSelectedValues.Split(";".ToCharArray()).Where(s =>
                            {
                                return !s.Equals(primarySelectedValueList, StringComparison.InvariantCultureIgnoreCase);
                            }).Select((v) => { return v; }).Join(";");
                            var tableDefinitionSecondary = _tableDefinitions.FirstOrDefault(t => t.AliasName.Equals(TableStringDeclarations.PR_DIAGNOSIS_SECONDARY, StringComparison.InvariantCultureIgnoreCase));
                            Tables[TableStringDeclarations.PR_DIAGNOSIS_SECONDARY].IsStopRaiseChange = true;
                            _multiSelectedValues[TableStringDeclarations.PR_DIAGNOSIS_SECONDARY] = SaveDataTable(tableDefinitionSecondary, secondarySelectedValueList, _multiSelectedValues[TableStringDeclarations.PR_DIAGNOSIS_SECONDARY], identityColumnName);
                            _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DIAGNOSIS_SECONDARY).SetValue<string>(PropertyStringDeclarations.SELECTED_SECONDARY_DIAGNOSIS_VALUE, secondarySelectedValueList);
                            FillSelectedText(tableDefinitionSecondary, true);
                            Tables[TableStringDeclarations.PR_DIAGNOSIS_SECONDARY].IsStopRaiseChange = false;
                            // After both saves, the combined PR_DIAGNOSIS row is fetched again and
                            // the highlight for "ID" is raised against the changed row.
                            Tables["PR_DIAGNOSIS"] = this._chartService.GetTableRow("PR_DIAGNOSIS", new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
                            (_viewModel.OnChangeHighlightProperty).Invoke(row, new System.ComponentModel.PropertyChangedEventArgs("ID"), _viewModel.InvokedPropertyNames);
                        }
                        else if (aliasName.Equals(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Both exposure tables compare with the cached rows. hasIdentity is
                            // set only when the table's metadata has one primary column and it is
                            // the identity column, compared without case. Then new selections go
                            // through SaveTableRow with that column instead of InsertRow.
                            TableMetadata mappedTable = null;
                            foreach (TableMetadata t in OptiMobileContext.Current.MetadataTables)
                            {
                                if (t.TableName == tableRow.TableName)
                                {
                                    mappedTable = t;
                                    break;
                                }
                            }
                            string hasIdentity = null;
                            if (mappedTable.PrimaryColumns.Count() == 1 && mappedTable.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == mappedTable.IdentityColumn.ColumnName.ToLower())
                            {
                                hasIdentity = mappedTable.IdentityColumn.ColumnName;
                            }
                            Tables[table.AliasName].IsStopRaiseChange = true;
                            var selectedValues = Tables[aliasName][table.ValueProperty].ToSafeString();
                            _multiSelectedValues[aliasName] = SaveDataTable(table, selectedValues, _multiSelectedValues[aliasName], identityColumnName, hasIdentity);
                            Tables[table.AliasName].IsStopRaiseChange = false;
                        }
                        else if (aliasName.Equals(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            TableMetadata mappedTable = null;
                            foreach (TableMetadata t in OptiMobileContext.Current.MetadataTables)
                            {
                                if (t.TableName == tableRow.TableName)
                                {
                                    mappedTable = t;
                                    break;
                                }
                            }
                            string hasIdentity = null;
                            if (mappedTable.PrimaryColumns.Count() == 1 && mappedTable.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == mappedTable.IdentityColumn.ColumnName.ToLower())
                            {
                                hasIdentity = mappedTable.IdentityColumn.ColumnName;
                            }
                            Tables[table.AliasName].IsStopRaiseChange = true;
                            var selectedValues = Tables[aliasName][table.ValueProperty].ToSafeString();
                            _multiSelectedValues[aliasName] = SaveDataTable(table, selectedValues, _multiSelectedValues[aliasName], identityColumnName, hasIdentity);
                            Tables[table.AliasName].IsStopRaiseChange = false;
                        }
                        else if (isPertinentApplied && (aliasName.Equals(TableStringDeclarations.PR_INJURY_SYMPTOMS, StringComparison.InvariantCultureIgnoreCase) || aliasName.Equals(TableStringDeclarations.PR_NEGATIVE_SYMPTOMS, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // Runs only when pertinent negatives are on. For PR_INJURY_SYMPTOMS,
                            // every stored symptom row and every PR_NEGATIVE row with ELEMENT
                            // 'eSituation.10' for this chart is deleted first.
                            // SavePertinentDataTable then writes the grid again as present and
                            // not-present rows.
                            Tables[table.AliasName].IsStopRaiseChange = true;

                            TableMetadata mappedTablePres = null;
                            TableMetadata mappedTableNonPres = null;

                            var metaTableDef = OptiMobileContext.Current.MetadataTables;
                            mappedTablePres = metaTableDef.Where(o => o.TableName == TableStringDeclarations.PR_INJURY_SYMPTOMS).FirstOrDefault();
                            mappedTableNonPres = metaTableDef.Where(o => o.TableName == TableStringDeclarations.PR_NEGATIVE).FirstOrDefault();

                            // Only the present-symptoms alias triggers the deletes. A change
                            // coming from PR_NEGATIVE_SYMPTOMS writes the grid again without
                            // deleting first.
                            if (aliasName.Equals(TableStringDeclarations.PR_INJURY_SYMPTOMS, StringComparison.InvariantCultureIgnoreCase))
                            {
                                _chartService.DeleteRow(table?.TableName, $"PRID = {_chartDetails.PRID}");
                                _chartService.DeleteRow(TableStringDeclarations.PR_NEGATIVE, $"PRID = {_chartDetails.PRID} AND ELEMENT = 'eSituation.10'");
                            }

                            string hasIdentity = null;
                            if (mappedTablePres.PrimaryColumns.Count() == 1 && mappedTablePres.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == mappedTablePres.IdentityColumn.ColumnName.ToLower())
                            {
                                hasIdentity = mappedTablePres.IdentityColumn.ColumnName;
                            }
                            string hasIdentityNonPres = null;
                            if (mappedTableNonPres != null && mappedTableNonPres.PrimaryColumns.Count() == 1 && mappedTableNonPres.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == mappedTableNonPres.IdentityColumn.ColumnName.ToLower())
                            {
                                hasIdentityNonPres = mappedTableNonPres.IdentityColumn.ColumnName;
                            }

                            DynamicTableDefinition dtNotPresent = null;
                            foreach (DynamicTableDefinition t in _tableDefinitions)
                            {
                                if (t.AliasName == TableStringDeclarations.PR_NEGATIVE_SYMPTOMS)
                                {
                                    dtNotPresent = t;
                                    break;
                                }
                            }
                              
                            Tables[table.AliasName].IsStopRaiseChange = true;
                            // The value returned by SavePertinentDataTable replaces the grid on
                            // the row, and GRIDBOXTABLE is raised so the grid shows the records as
                            // stored.
                            Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] = SavePertinentDataTable(table, dtNotPresent, hasIdentity, hasIdentityNonPres);
                            _viewModel.Tables.GetValue<DynamicModel>(table?.AliasName).RaisePropertyChangedEvent("GRIDBOXTABLE");
                            Tables[table?.AliasName].IsStopRaiseChange = false;
                        }
                        else if (aliasName.Equals(TableStringDeclarations.PR_INJURY_SYSTEM, StringComparison.InvariantCultureIgnoreCase) || aliasName.Equals(TableStringDeclarations.PR_INJURY_SYMPTOMS, StringComparison.InvariantCultureIgnoreCase) || aliasName.Equals(TableStringDeclarations.PR_IMPRESSION, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Grid tables are saved by deleting every row for this chart and
                            // inserting each selected grid entry again. This is why the grid
                            // overload of SaveDataTable never deletes. The grid is then replaced
                            // with the records read back from storage.
                            Tables[table.AliasName].IsStopRaiseChange = true;

                            TableMetadata mappedTable = null;

                            foreach (TableMetadata t in OptiMobileContext.Current.MetadataTables)
                            {
                                if (t.TableName == tableRow.TableName)
                                {
                                    mappedTable = t;
                                    break;
                                }
                            }
                            _chartService.DeleteRow(table.TableName, $"PRID = {_chartDetails.PRID}");
                            string hasIdentity = null;
                            if (mappedTable.PrimaryColumns.Count() == 1 && mappedTable.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == mappedTable.IdentityColumn.ColumnName.ToLower())
                            {
                                hasIdentity = mappedTable.IdentityColumn.ColumnName;
                            }

                            Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] = SaveDataTable(table, identityColumnName, hasIdentity);
                            _viewModel.Tables.GetValue<DynamicModel>(table.AliasName).RaisePropertyChangedEvent("GRIDBOXTABLE");
                            Tables[table.AliasName].IsStopRaiseChange = false;
                        }
                        else if (aliasName.Equals("PR_OTHER_EMS", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Other EMS entries are kept as display text, because a free-text name
                            // has no lookup value. The value string is rebuilt from the text by
                            // matching OTHEREMS displays. Every stored row for the chart is
                            // deleted, and then one row is saved for each text entry.
                            Tables[table.AliasName].IsStopRaiseChange = true;
                            var selectedText = Tables[table.TableName][table.TextProperty].ToSafeString();
                            var selectedValue = Tables[table.TableName][table.ValueProperty].ToSafeString();
                            selectedText = selectedText.Replace("; ", ";");
                            // "; " is first reduced to ";" so entries typed after a space still
                            // match. For example, "A; B" becomes "A;B", and only lookup entries
                            // whose trimmed display is "A" or "B" give values.
                            selectedValue = _lookups["OTHEREMS"].Cast<FilteredLookupValue>().Where(d => selectedText.Split(";".ToCharArray()).ToList().Contains(d.Display.ToSafeString().Trim())).Select(l => l.Value.ToSafeString()).Join(";");
                            Tables[table.TableName][table.ValueProperty] = selectedValue;
                            _viewModel.Tables.GetValue<DynamicModel>("PR_OTHER_EMS").RaisePropertyChangedEvent("SELECTED_EMS_VALUEVALUE");
                            _chartService.DeleteRow(table.TableName, $"PRID = {_chartDetails.PRID}");

                            // Each entry fills exactly one column. A lookup match with criteria
                            // "u" sets UNIT_ID, one with "e" sets CODED, and an entry with no
                            // match keeps its text in EMS_NAME. A match with any other criteria
                            // leaves all three null.
                            selectedText.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ForEach(s =>
                            {
                                FilteredLookupValue filteredLookupValue = _lookups["OTHEREMS"].Cast<FilteredLookupValue>().FirstOrDefault(r => r.Display.Equals(s.Trim()));
                                Tables[table.TableName]["UNIT_ID"] = null;
                                Tables[table.TableName]["CODED"] = null;
                                Tables[table.TableName]["EMS_NAME"] = null;
                                if (filteredLookupValue != null)
                                {
                                    if (filteredLookupValue.Criteria.ToSafeString().Equals("u"))
                                    {
                                        Tables[table.TableName]["UNIT_ID"] = filteredLookupValue.Value;
                                    }
                                    else if (filteredLookupValue.Criteria.ToSafeString().Equals("e"))
                                    {
                                        Tables[table.TableName]["CODED"] = filteredLookupValue.Value;
                                    }
                                }
                                else
                                {
                                    Tables[table.TableName]["EMS_NAME"] = s;
                                }
                                // The identity is cleared before each save, so each entry is saved
                                // without the identity of the previous one. The save goes through
                                // SaveTableRowThread, which uses the other counter from this
                                // method.
                                Tables[table.TableName][identityColumnName] = null;
                                SaveTableRowThread(Tables[table.TableName]);
                            });
                            Tables[table.AliasName].IsStopRaiseChange = false;
                        }
                        else
                        {
                            // Default path: the selection string is compared with the cached
                            // DataTable in SaveDataTable. Three aliases also copy the first
                            // selected id to a single column on PR_MAIN and save PR_MAIN before
                            // the rows are compared.
                            TableMetadata mappedTable = null;
                            foreach (TableMetadata t in OptiMobileContext.Current.MetadataTables)
                            {
                                if (t.TableName == tableRow.TableName)
                                {
                                    mappedTable = t;
                                    break;
                                }
                            }
                            string hasIdentity = null;
                            if (mappedTable.PrimaryColumns.Count() == 1 && mappedTable.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == mappedTable.IdentityColumn.ColumnName.ToLower())
                            {
                                hasIdentity = mappedTable.IdentityColumn.ColumnName;
                            }
                            Tables[table.AliasName].IsStopRaiseChange = true;
                            var selectedValues = Tables[aliasName][table.ValueProperty].ToSafeString();
                            // For example, selection "4;9" stores "4" in PR_MAIN.PT_MOVED_VIA, and
                            // an empty selection stores null. PR_PT_POSITION and PR_PTMOVED_FROM
                            // below do the same with their own columns.
                            if (aliasName.Equals("PR_PTMOVED_VIA", StringComparison.InvariantCultureIgnoreCase))
                            {
                                this.Tables[table.AliasName].IsStopRaiseChange = true;
                                var ids = selectedValues.ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                                this.Tables[TableStringDeclarations.PR_PTMOVED_VIA][ColumnStringDeclarations.PRID] = this._chartDetails.PRID;
                                var id = ids.FirstOrDefault();
                                this.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PT_MOVED_VIA] = id != null ? id.ToSafeString() : null;
                                _chartService.SaveTableRow(this.Tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.PRID, ColumnStringDeclarations.SQL_PR_MAIN_ID);
                                this.Tables[table.AliasName].IsStopRaiseChange = false;
                            }
                            if (aliasName.Equals("PR_PT_POSITION", StringComparison.InvariantCultureIgnoreCase))
                            {
                                this.Tables[table.AliasName].IsStopRaiseChange = true;
                                var ids = selectedValues.ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                                this.Tables[TableStringDeclarations.PR_PT_POSITION][ColumnStringDeclarations.PRID] = this._chartDetails.PRID;
                                var id = ids.FirstOrDefault();
                                this.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PT_POSITION] = id != null ? id.ToSafeString() : null;
                                _chartService.SaveTableRow(this.Tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.PRID, ColumnStringDeclarations.SQL_PR_MAIN_ID);
                                this.Tables[table.AliasName].IsStopRaiseChange = false;
                            }
                            if (aliasName.Equals("PR_PTMOVED_FROM", StringComparison.InvariantCultureIgnoreCase))
                            {
                                this.Tables[table.AliasName].IsStopRaiseChange = true;
                                var ids = selectedValues.ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                                this.Tables[TableStringDeclarations.PR_PTMOVED_FROM][ColumnStringDeclarations.PRID] = this._chartDetails.PRID;
                                this.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PT_MOVED_FROM] = ids.FirstOrDefault();
                                _chartService.SaveTableRow(this.Tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.PRID, ColumnStringDeclarations.SQL_PR_MAIN_ID);
                                this.Tables[table.AliasName].IsStopRaiseChange = false;
                            }
                            // The DataTable returned by the save replaces the cache, so the next
                            // comparison starts from what is stored now.
                            _multiSelectedValues[aliasName] = SaveDataTable(table, selectedValues, _multiSelectedValues[aliasName], identityColumnName, hasIdentity);
                            Tables[table.AliasName].IsStopRaiseChange = false;
                        }

                        // After any branch, multi-row tables raise a highlight change named after
                        // the definition's Field. That lets the view mark the field as changed.
                        DynamicTableDefinition tableDefinition = _tableDefinitions.FirstOrDefault((DynamicTableDefinition d) => { return d.AliasName.Equals((row as TableRow).TableAliasName); });

                        if (tableDefinition != null && tableDefinition.HasMultipleRowsForCriteria)
                        {
                            System.ComponentModel.PropertyChangedEventArgs args = new System.ComponentModel.PropertyChangedEventArgs(tableDefinition.Field.ToSafeString());
                            (_viewModel.OnChangeHighlightProperty).Invoke(row, args, _viewModel.InvokedPropertyNames);
                        }
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref _threadCountForDataTable);
                }
            }
        }


        /// <summary>
        /// Writes the pertinent grid as rows. An entry with Primary 1, Secondary 1 or 2, or Other 1
        /// or 99 is stored as present with a RANK. An entry with NotPresent 1 is stored as not
        /// present while pertinent negatives are on. Then the selection strings and text are
        /// refreshed and the grid is read back. It returns null without writing when the row holds
        /// no grid.
        /// </summary>
        private IEnumerable<MultiSelectionTable> SavePertinentDataTable(DynamicTableDefinition table, DynamicTableDefinition notPresentTable, string presentIdentityColumn, string notPresentIdentityColumn)
        {
            var isPertinentApplied = Convert.ToInt32(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1 ? true : false;

            if ((Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] as IEnumerable<MultiSelectionTable>) == null)
            {
                return null;
            }

            string selectedPValues = string.Empty;
            string selectedNPValues = string.Empty;

            (Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] as IEnumerable<MultiSelectionTable>).ForEach(v =>
            {
                if ((v.Primary == 1 || v.Secondary == 1 || v.Secondary == 2 || v.Other == 1 || v.Other == 99))
                {
                    Tables[table.AliasName].IsStopRaiseChange = true;
                    if (!string.IsNullOrEmpty(presentIdentityColumn))
                    {
                        Tables[table.AliasName][presentIdentityColumn] = null;
                    }
                    // Rank 1 goes to a primary entry, 2 to a secondary one and 99 to any other.
                    // For example, Primary 0 with Secondary 2 gives 2, and Primary 0, Secondary 0,
                    // Other 1 gives 99.
                    Tables[table.AliasName][ColumnStringDeclarations.RANK] = (v.Primary == 0 ? (v.Secondary == 0 ? 99 : 2) : 1);
                    Tables[table.AliasName][ColumnStringDeclarations.CODE] = v.Id;
                    Tables[table.AliasName][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                    // Without an identity column from the metadata, the row is inserted. With one,
                    // the identity is cleared first and SaveTableRow is used with that column.
                    if (string.IsNullOrWhiteSpace(presentIdentityColumn))
                    {
                        _chartService.InsertRow(Tables[table.AliasName], table.TableName);
                    }
                    else
                    {
                        _chartService.SaveTableRow(Tables[table.AliasName], table.TableName, presentIdentityColumn, presentIdentityColumn);
                    }
                    Tables[table.AliasName].IsStopRaiseChange = false;
                }

                if (v.NotPresent.HasValue && v.NotPresent == 1 && isPertinentApplied == true)
                {
                    Tables[notPresentTable.AliasName].IsStopRaiseChange = true;
                    if (!string.IsNullOrEmpty(notPresentIdentityColumn))
                    {
                        Tables[notPresentTable.AliasName][notPresentIdentityColumn] = null;
                    }
                    // A not-present symptom is also written to PR_NEGATIVE under element
                    // "eSituation.10", with the fixed code 8801031 and the symptom id as
                    // ELEMENT_VALUE. The PR_NEGATIVE deletion in SaveDataTableThread uses the same
                    // element to clear these rows before they are written again.
                    if (notPresentTable.AliasName.Equals(TableStringDeclarations.PR_NEGATIVE_SYMPTOMS, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var element = string.Empty;
                        element = "eSituation.10";
                        var negativeValue = 8801031;
                        Tables[TableStringDeclarations.PR_NEGATIVE_SYMPTOMS][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
                        Tables[TableStringDeclarations.PR_NEGATIVE_SYMPTOMS][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                        Tables[TableStringDeclarations.PR_NEGATIVE_SYMPTOMS][ColumnStringDeclarations.CODE] = negativeValue;
                        Tables[TableStringDeclarations.PR_NEGATIVE_SYMPTOMS][ColumnStringDeclarations.ELEMENT] = element;
                        Tables[TableStringDeclarations.PR_NEGATIVE_SYMPTOMS][ColumnStringDeclarations.ELEMENT_VALUE] = v.Id;

                        _chartService.SavePRNegative(Tables[TableStringDeclarations.PR_NEGATIVE_SYMPTOMS], "PR_NEGATIVE", ColumnStringDeclarations.SQL_PR_NEGATIVE_ID, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID);
                    }
                    Tables[notPresentTable.AliasName][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                    if (string.IsNullOrEmpty(notPresentIdentityColumn))
                    {
                        _chartService.InsertRow(Tables[notPresentTable.AliasName], notPresentTable.TableName);
                    }
                    else
                    {
                        _chartService.SaveTableRow(Tables[notPresentTable.AliasName], notPresentTable.TableName, notPresentIdentityColumn, notPresentIdentityColumn);
                    }
                    Tables[notPresentTable.AliasName].IsStopRaiseChange = false;
                }
            });


            // Unlike the save test above, these strings count any non-zero value. Not-present ids
            // are joined for the negative table and present ids for SELECTED_SYM_VALUE, and each
            // table's text is then filled from its lookup.
            selectedNPValues = (Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] as IEnumerable<MultiSelectionTable>).Where(o => o.NotPresent != null && o.NotPresent != 0).Select(o => o.Id.ToSafeString()).Join(";").ToString();
            selectedPValues = (Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] as IEnumerable<MultiSelectionTable>).Where(o => (o.Primary != null && o.Primary != 0) || (o.Secondary != null && o.Secondary != 0) || (o.Other != null && o.Other != 0)).Select(o => o.Id.ToSafeString()).Join(";").ToString();
            if (notPresentTable != null)
            {
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_SYMPTOMS).SetValue<string>(PropertyStringDeclarations.SELECTED_SYMPTOMS_NEGATIVE_VALUE, selectedNPValues);
                FillSelectedText(notPresentTable, true);
            }

            if (table != null)
            {
                _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_INJURY_SYMPTOMS).SetValue<string>("SELECTED_SYM_VALUE", selectedPValues);
                FillSelectedText(table, true);
            }

            // The read-back query depends on whether any entry is not present: the pertinent
            // record query when at least one is, the plain record query otherwise.
            if (!string.IsNullOrEmpty(selectedNPValues))
                return _chartService.GetPertinentTableRecord(table.AliasName, _chartDetails.PRID, table.Lookup);
            else
                return _chartService.GetTableRecord(table.AliasName, _chartDetails.PRID, table.Lookup);
        }

        /// <summary>
        /// PR_FACTORS version of the default compare-and-save, called only from the timer callback.
        /// It has no static counter. _prFactorsSaving and the queue already let it run for just one
        /// row at a time, so no queued factor change is dropped.
        /// </summary>
        private void SaveDataTablePR_FactorsThread(object row)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                TableRow tableRow = row as TableRow;
                string aliasName = tableRow.TableAliasName;
                string identityColumnName = tableRow.IdentityColumn;

                DynamicTableDefinition table = null;
                foreach (DynamicTableDefinition t in _tableDefinitions)
                {
                    if (t.AliasName == aliasName)
                    {
                        table = t;
                        break;
                    }
                }
                Tables[table.AliasName].IsStopRaiseChange = true;
                var selectedValues = Tables[aliasName][table.ValueProperty].ToSafeString();

                TableMetadata mappedTable = null;
                foreach (TableMetadata t in OptiMobileContext.Current.MetadataTables)
                {
                    if (t.TableName == tableRow.TableName)
                    {
                        mappedTable = t;
                        break;
                    }
                }
                string hasIdentity = null;
                if (mappedTable.PrimaryColumns.Count() == 1 && mappedTable.PrimaryColumns.FirstOrDefault().ColumnName.ToLower() == mappedTable.IdentityColumn.ColumnName.ToLower())
                {
                    hasIdentity = mappedTable.IdentityColumn.ColumnName;
                }

                // The cache for this alias is replaced with the rows now stored, ready for the
                // next queued row of the same alias.
                _multiSelectedValues[aliasName] = SaveDataTable(table, selectedValues, _multiSelectedValues[aliasName], identityColumnName, hasIdentity);
                Tables[table.AliasName].IsStopRaiseChange = false;
                DynamicTableDefinition tableDefinition = _tableDefinitions.FirstOrDefault((DynamicTableDefinition d) => { return d.AliasName.Equals((row as TableRow).TableAliasName); });
                if (tableDefinition != null && tableDefinition.HasMultipleRowsForCriteria)
                {
                    System.ComponentModel.PropertyChangedEventArgs args = new System.ComponentModel.PropertyChangedEventArgs(tableDefinition.Field.ToSafeString());
                    (_viewModel.OnChangeHighlightProperty).Invoke(row, args, _viewModel.InvokedPropertyNames);
                }
            }
        }

        /// <summary>
        /// Compares the new selection string with the rows of the last save. Stored ids missing
        /// from the new string are deleted, stored ids still present are saved again, and new ids
        /// are inserted. For example, stored {A, B} and new "B;C" delete A, save B again and insert
        /// C. It returns the rows read back with the same criteria.
        /// </summary>
        private DataTable SaveDataTable(DynamicTableDefinition table, string selectedValues, DataTable oldSelectedValues, string identityColumn, string columnToBeUpdatedWithIdentity = null)
        {
            string[] newValues = selectedValues.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, object> criteria = GetCriteria(table);
            // The exposure tables take CREW_ID from the crew currently chosen on the view model,
            // which overrides the value GetCriteria took from _localCriteria or the user.
            if (table.AliasName.Equals(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT) || table.AliasName.Equals(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE))
            {
                var selectedEpcrCrewLookupValue = _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXPOSURE).GetValue<LookupValue>("CREW_IDVALUE");
                if (selectedEpcrCrewLookupValue != null)
                {
                    criteria["CREW_ID"] = selectedEpcrCrewLookupValue.Value;
                }
            }
            // Before each delete or save, the shared row is loaded with the stored row's identity,
            // the criteria and the field value, so the chart service acts on that one record.
            oldSelectedValues.Rows.Cast<DataRow>().ForEach(r =>
            {
                if (newValues.Where(n => n == r[table.Field].ToSafeString()).Count() == 0 && r[identityColumn] != null)
                {

                    // PR_FACTORS rows with a null FACTOR_ID are not deleted even when missing from
                    // the new selection. Rows of every other table are deleted.
                    if (!table.TableName.Equals(TableStringDeclarations.PR_FACTORS) || !r.IsNull("FACTOR_ID"))
                    {
                        Tables[table.AliasName].IsStopRaiseChange = true;
                        Tables[table.AliasName][identityColumn] = r[identityColumn];
                        criteria.ForEach(col => { Tables[table.AliasName][col.Key] = col.Value; });
                        Tables[table.AliasName][table.Field] = r[table.Field];
                        Tables[table.AliasName].IsStopRaiseChange = false;
                        _chartService.DeleteRow(Tables[table.AliasName], table.TableName);
                    }
                }

                if (newValues.Where(n => n == r[table.Field].ToSafeString()).Count() > 0 && r[identityColumn] != null)
                {
                    Tables[table.AliasName].IsStopRaiseChange = true;
                    Tables[table.AliasName][identityColumn] = r[identityColumn];
                    criteria.ForEach(col => { Tables[table.AliasName][col.Key] = col.Value; });
                    Tables[table.AliasName][table.Field] = r[table.Field];
                    Tables[table.AliasName].IsStopRaiseChange = false;
                    _chartService.SaveTableRow(Tables[table.AliasName], table.TableName, identityColumn, table.Field);
                }
            });

            // A new value is inserted only when no cached row has it. The identity is cleared, so
            // the shared row cannot carry the identity of the last old row it was loaded with.
            newValues.ForEach(v =>
            {
                if (oldSelectedValues.Rows.Cast<DataRow>().Where(r => r[table.Field].ToSafeString() == v).Count() == 0)
                {
                    Tables[table.AliasName].IsStopRaiseChange = true;
                    Tables[table.AliasName][identityColumn] = null;
                    criteria.ForEach(col => { Tables[table.AliasName][col.Key] = col.Value; });
                    Tables[table.AliasName][table.Field] = v;
                    Tables[table.AliasName].IsStopRaiseChange = false;

                    if (string.IsNullOrWhiteSpace(columnToBeUpdatedWithIdentity))
                    {
                        _chartService.InsertRow(Tables[table.AliasName], table.TableName);
                    }
                    else
                    {
                        _chartService.SaveTableRow(Tables[table.AliasName], table.TableName, identityColumn, columnToBeUpdatedWithIdentity);
                    }
                }
            });
            // The criteria used to load rows again are the same ones written to each row, so the
            // cache matches what this chart and crew store.
            return _chartService.GetDataTable(table.TableName, criteria);
        }

        /// <summary>
        /// Grid version: it only writes rows, because the caller has already deleted this chart's
        /// rows. Each entry with a non-zero Primary, Secondary or Other becomes one row with RANK,
        /// CODE and PRID. The selected ids are then joined with ";" and published for PR_IMPRESSION
        /// or PR_INJURY_SYSTEM only.
        /// </summary>
        private IEnumerable<MultiSelectionTable> SaveDataTable(DynamicTableDefinition table, string identityColumn, string columnToBeUpdatedWithIdentity = null)
        {
            var selectedValues = Tables[table.AliasName][PropertyStringDeclarations.GRIDBOXTABLE] as IEnumerable<MultiSelectionTable>;
            var isPertinentApplied = Convert.ToInt32(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]);

            selectedValues.ForEach(v =>
            {
                if (!(v.Primary == 0 && v.Secondary == 0 && v.Other == 0))
                {
                    Tables[table.AliasName][identityColumn] = null;
                    Tables[table.AliasName][ColumnStringDeclarations.RANK] = (v.Primary == 0 ? (v.Secondary == 0 ? 99 : 2) : 1);
                    Tables[table.AliasName][ColumnStringDeclarations.CODE] = v.Id;
                    Tables[table.AliasName][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                    if (string.IsNullOrWhiteSpace(columnToBeUpdatedWithIdentity))
                    {
                        _chartService.InsertRow(Tables[table.AliasName], table.TableName);
                    }
                    else
                    {
                        _chartService.SaveTableRow(Tables[table.AliasName], table.TableName, identityColumn, columnToBeUpdatedWithIdentity);
                    }
                }
            });

            // Only these two tables have a selection property to update. For every other grid
            // table columnName stays empty and the view model is left as it is.
            var columnName = string.Empty;
            if (table.TableName == TableStringDeclarations.PR_IMPRESSION)
            {
                columnName = "SELECTED_IMP_VALUE";
            }
            if (table.TableName == TableStringDeclarations.PR_INJURY_SYSTEM)
            {
                columnName = "SELECTED_SYS_VALUE";
            }

            string val = string.Empty;
            val = (selectedValues.Where(o => (o.Primary != null && o.Primary != 0) || (o.Secondary != null && o.Secondary != 0) || (o.Other != null && o.Other != 0)).Select(o => o.Id.ToSafeString()).Join(";")).ToString();

            if (!string.IsNullOrWhiteSpace(columnName))
            {
                _viewModel.Tables.GetValue<DynamicModel>(table.TableName).SetValue<string>(columnName, val);
            }

            // The grid comes back from storage instead of being built from the input, so ids and
            // ranks show as saved.
            return _chartService.GetTableRecord(table.AliasName, _chartDetails.PRID, table.Lookup);

        }

        /// <summary>
        /// Loads the stored rows for a multi-row table and writes each row's Field value followed
        /// by ";" to the value property. For example, 3 and 7 give "3;7;". PR_OTHER_EMS replaces
        /// that with its UNIT_ID and CODED pairs and sets the text to its free-text names. A table
        /// without a row in Tables returns null.
        /// </summary>
        private DataTable GetDataTable(DynamicTableDefinition table)
        {
            DataTable selectedValues = null;

            if (Tables.ContainsKey(table.AliasName) && (selectedValues == null))
            {
                selectedValues = _chartService.GetDataTable(table.TableName, GetCriteria(table));
                var sValue = string.Empty;
                selectedValues.Rows.Cast<DataRow>().ForEach(r => sValue += r[table.Field].ToSafeString() + ";");
                Tables[table.AliasName][table.ValueProperty] = sValue;
                // For other EMS units, each row adds "UNIT_ID;CODED;", so a row with unit 7 and no
                // code adds "7;;". The EMS_NAME values lose their empty entries, so "X;;Y;"
                // becomes "X;Y;", and this becomes the starting text that FillSelectedText appends
                // to.
                if (table.TableName.Equals("PR_OTHER_EMS", StringComparison.InvariantCultureIgnoreCase))
                {
                    string otherEMSValues = string.Empty;
                    string otherEMSText = string.Empty;
                    string tempOtherEMSText = string.Empty;
                    selectedValues.Rows.Cast<DataRow>().ForEach(r => otherEMSValues += r["UNIT_ID"].ToSafeString() + ";" + r["CODED"].ToSafeString() + ";");
                    Tables[table.AliasName][table.ValueProperty] = otherEMSValues;
                    selectedValues.Rows.Cast<DataRow>().ForEach(r => otherEMSText += (r["EMS_NAME"].ToSafeString() + ";"));
                    var excludeDuplicate = otherEMSText.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < excludeDuplicate.Length; i++)
                    {
                        tempOtherEMSText += excludeDuplicate[i] + ";";
                    }
                    Tables[table.AliasName][table.TextProperty] = tempOtherEMSText;
                }
            }
            return selectedValues;
        }

        /// <summary>
        /// Turns the value string into display text. Each trimmed id is matched against the table's
        /// lookup, ids without a match are dropped, and the displays are joined with ";". For
        /// example, "3;7;" with displays "A" and "B" gives "A;B". The view model is updated only
        /// when raiseProperty is true.
        /// </summary>
        private void FillSelectedText(DynamicTableDefinition table, bool raiseProperty)
        {
            string lookupTable;
            string selectedValuesString = string.Empty;

            if (Tables.ContainsKey(table.AliasName))
            {
                var selectedValues = Tables[table.AliasName][table.ValueProperty].ToSafeString().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                lookupTable = table.Lookup;
                selectedValuesString = selectedValues.Select(value => value.Trim())
                                             .Select(value =>
                                             {
                                                 var filteredLookupValueObj = _lookups[lookupTable].Cast<LookupValue>().Where(lk => lk.Value != null).FirstOrDefault(l => l.Value.Compare(value));
                                                 var displayValue = string.Empty;
                                                 if (filteredLookupValueObj != null)
                                                 {
                                                     displayValue = filteredLookupValueObj.Display;
                                                 }
                                                 return displayValue;
                                             })
                                             .Where(displayValue => !string.IsNullOrEmpty(displayValue))
                                             .Join(";");
            }

            // Take existed value if EMS_NAME property is available
            if (table.TextProperty == "SELECTED_EMS_TEXT")
            {
                // Existed value with UNIT_ID and CODED
                Tables[table.AliasName][table.TextProperty] += selectedValuesString;
            }
            else
            {
                // The other EMS text is appended to rather than replaced, so the free-text names
                // GetDataTable left there stay in front of the lookup displays. For example, "X;"
                // plus "A" gives "X;A". Every other table's text is replaced.
                Tables[table.AliasName][table.TextProperty] = selectedValuesString;
            }

            // Note that the view model gets only the lookup part of the text, even for other EMS
            // where the row holds the appended string.
            if (raiseProperty)
            {
                _viewModel.Tables.GetValue<DynamicModel>(table.AliasName).SetValue<string>(table.TextProperty, selectedValuesString);
            }
        }

        /// <summary>
        /// Saves single-row tables, but only while the current view is a Page of group "3" and no
        /// other popup window is open from the chart. Any other change returns without saving or
        /// highlighting. PR_NEGATIVE changes keep the drug and alcohol indicators consistent,
        /// PR_MVI changes are merged into the stored record, and all other rows are saved as they
        /// are.
        /// </summary>
        private void OnChanged_SaveTableRow(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                var page = _viewModel.CurrentView as Page;
                if (page == null || !page.PageGroupId.Equals("3") || _viewModel.AnotherPopupWindowFromChart != null)
                {
                    return;
                }

                if (args.PropertyName.Equals("ALCOHOL", StringComparison.InvariantCultureIgnoreCase))
                {
                    this._viewModel.Properties.RaisePropertyChangedEvent(PropertyStringDeclarations.ISINDICATORSVISIBLE);
                }

                TableRow tableRow = sender as TableRow;
                // A negative code and positive indicators are exclusive. When a code is set, the
                // positive selection is cleared and the negative indicator is fixed to the code
                // and disabled (0). When the code is blank, the negative selection is cleared and
                // the indicator is enabled (1).
                if (tableRow.TableName.Equals(TableStringDeclarations.PR_NEGATIVE))
                {
                    var codeValue = tableRow[ColumnStringDeclarations.CODE].ToSafeString();
                    if (!string.IsNullOrWhiteSpace(codeValue))
                    {
                        Tables[TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE].IsStopRaiseChange = true;
                        this._viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DRUGALC_INDICATORS).SetValue<string>("SELECTED_IND_VALUE", null);
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DRUGALC_INDICATORS).SetValue<string>("SELECTED_IND_TEXT", null);
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE).SetValue<string>(PropertyStringDeclarations.SELECTED_INDICATORS_NEGATIVE_VALUE, codeValue);
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE).SetValue<int>(PropertyStringDeclarations.GINDICATORENABLED, 0);
                        Tables[TableStringDeclarations.PR_DRUGALC_INDICATORS]["SELECTED_IND_VALUE"] = null;
                        Tables[TableStringDeclarations.PR_DRUGALC_INDICATORS]["SELECTED_IND_TEXT"] = null;
                        Tables[TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE].IsStopRaiseChange = false;
                        _viewModel.OnChangeHighlightProperty.Invoke(sender, args, _viewModel.InvokedPropertyNames);
                    }
                    else
                    {
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE).SetValue<string>(PropertyStringDeclarations.SELECTED_INDICATORS_NEGATIVE_VALUE, null);
                        Tables[TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE]["SELECTED_INDICATORS_NEGATIVE_VALUE"] = null;
                        _viewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE).SetValue<int>(PropertyStringDeclarations.GINDICATORENABLED, 1);
                    }
                    SavePRNegativeTableRowThread(sender);
                }
                else if (tableRow.TableName == "PR_MVI")
                {
                    // The stored PR_MVI record is fetched and only the changed column is copied
                    // into it. Columns not changed in this edit keep their stored values, and PRID
                    // is filled in if the stored row has none, as with a record not yet saved.
                    var tableRowMVI = _chartService.GetTableRow(TableStringDeclarations.PR_MVI, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _viewModel.ChartDetails.PRID } });
                    tableRowMVI[args.PropertyName] = tableRow[args.PropertyName];
                    if (string.IsNullOrWhiteSpace(tableRowMVI[ColumnStringDeclarations.PRID].ToSafeString()))
                    {
                        tableRowMVI[ColumnStringDeclarations.PRID] = _viewModel.ChartDetails.PRID;
                    }
                    SaveTableRowThread(tableRowMVI);
                }
                else
                {
                    // A change to ALS_ASSESSMENT makes both computed properties recalculate. The
                    // rule-out getter may then write a default into PR_MAIN.ALS_ASSESSMENT when it
                    // is blank.
                    if (args.PropertyName.Equals("ALS_ASSESSMENT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _viewModel.Properties.RaisePropertyChangedEvent(PropertyStringDeclarations.ISVISIBLEALSASSESSMENT);
                        _viewModel.Properties.RaisePropertyChangedEvent(PropertyStringDeclarations.ISVISIBLERULEOUT);
                    }
                    SaveTableRowThread(sender);
                }

                (_viewModel.OnChangeHighlightProperty).Invoke(sender, args, _viewModel.InvokedPropertyNames);
            }
        }

        /// <summary>
        /// Saves a PR_NEGATIVE row through SavePRNegative with the row's flag raised. When the code
        /// was blank before the save, SQL_PR_NEGATIVE_ID is cleared afterwards, as in
        /// SaveTableRowThread. Rows from other tables, and a null sender, are ignored.
        /// </summary>
        private void SavePRNegativeTableRowThread(object row)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                TableRow tableRow = row as TableRow;

                if (tableRow != null && tableRow.TableName.ToSafeString() == TableStringDeclarations.PR_NEGATIVE)
                {
                    string tableName = tableRow.TableAliasName;
                    string identityColumnName = tableRow.IdentityColumn;
                    var codeValue = Tables[tableName][ColumnStringDeclarations.CODE].ToSafeString();
                    Tables[tableName].IsStopRaiseChange = true;

                    _chartService.SavePRNegative(Tables[tableName], TableStringDeclarations.PR_NEGATIVE, identityColumnName, identityColumnName);
                    Tables[tableName].IsStopRaiseChange = false;
                    if (string.IsNullOrWhiteSpace(codeValue.ToSafeString()))
                    {
                        Tables[tableName].IsStopRaiseChange = true;
                        Tables[tableName][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
                        Tables[tableName].IsStopRaiseChange = false;
                    }
                }
            }
        }

        /// <summary>
        /// Multi-row tables other than PR_FACTORS are saved on the calling thread. PR_FACTORS rows
        /// are queued and drained by a timer whose first tick and period are both 100 ms. Each tick
        /// saves at most one queued row, so a burst of factor changes is saved in arrival order.
        /// </summary>
        private void OnChanged_SaveDataTable(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                if (((TableRow)sender).TableName.Equals("PR_FACTORS"))
                {
                    lock (lockObjectPr_Factors)
                    {
                        _prFactorsQueue.Enqueue(sender);
                    }
                    if (_timer == null)
                    {
                        _timer = new Timer((s) =>
                        {
                            // A tick that finds another tick still saving returns without
                            // dequeuing. The row stays queued for a later tick.
                            if (Interlocked.CompareExchange(ref _prFactorsSaving, 1, 0) != 0)
                            {
                                return;
                            }
                            try
                            {
                                object prFactors = null;
                                lock (lockObjectPr_Factors)
                                {
                                    // Only a non-null front item is dequeued. A null at the front
                                    // is left in place.
                                    if (_prFactorsQueue != null && _prFactorsQueue.Count > 0 && _prFactorsQueue.FirstOrDefault() != null)
                                    {
                                        prFactors = _prFactorsQueue.Dequeue();
                                    }
                                }
                                if (prFactors is TableRow)
                                {
                                    SaveDataTablePR_FactorsThread(prFactors);
                                }
                            }
                            finally
                            {
                                Interlocked.Exchange(ref _prFactorsSaving, 0);
                            }
                        }, null, 100, 100);
                    }
                }
                else
                {
                    SaveDataTableThread(sender);
                }

                (_viewModel.OnChangeHighlightProperty).Invoke(sender, args, _viewModel?.InvokedPropertyNames);

                // Runs at the end of every multi-row change, not only PR_FACTORS. The timer is
                // stopped and disposed only when the queue is empty. A change that has just
                // enqueued a row leaves the timer running, and a later change, or Dispose, stops
                // it.
                lock (lockObjectPr_Factors)
                {
                    if (_timer != null && _prFactorsQueue.FirstOrDefault() == null && _prFactorsQueue != null && _prFactorsQueue.Count == 0)
                    {
                        _timer.Change(-1, -1);
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds load and save criteria from the definition's FilterCriteria. A PRID key, compared
        /// in upper case, takes the current chart's PRID as a string, and a value reading "null" in
        /// any case becomes null. A CREW_ID key takes the crew from _localCriteria, or the current
        /// user's id when no crew has been chosen. No FilterCriteria gives empty criteria.
        /// </summary>
        private Dictionary<string, object> GetCriteria(DynamicTableDefinition tableDefinition)
        {
            Dictionary<string, object> criteria = new Dictionary<string, object>();
            if (tableDefinition.FilterCriteria != null)
            {
                tableDefinition.FilterCriteria.ForEach((KeyValuePair<string, object> c) =>
                {
                    if (c.Key.ToUpper() == ColumnStringDeclarations.PRID)
                    {
                        criteria[c.Key] = _chartDetails.PRID.ToString();
                    }
                    else
                    {
                        criteria[c.Key] = c.Value.ToSafeString().Equals("null", StringComparison.InvariantCultureIgnoreCase) ? null : c.Value;
                    }

                    // This check runs after the generic assignment, so whatever value the
                    // definition holds for CREW_ID is always replaced.
                    if (c.Key.ToUpper() == "CREW_ID")
                    {
                        if (_localCriteria != null)
                        {
                            criteria[c.Key] = _localCriteria["CREW_ID"];
                        }
                        else
                        {
                            criteria[c.Key] = (OptiMobileContext.Current.CurrentUser.UserId);
                        }
                    }
                });
            }
            return criteria;
        }

        private void SetALSAssessmentAndRuleOutDiagnosis()
        {
            // ALS assessment is hidden when SERVICES_BILLING.ALS_ASSESS is 0. It is also hidden
            // when the datapoint hides fields by staff ("1") and UNIT_STAFF is neither "3" nor
            // "4". For example, hide flag "1" with staff "2" hides it, and staff "4" shows it
            // unless ALS_ASSESS is 0.
            Func<bool> setAlSVisibility = () =>
                 {
                     bool isVisible = true;
                     if ((Tables[TableStringDeclarations.TB_DATAPOINTS]["DP_HIDE_FIELDS_BY_STAFF"].ToSafeString().Trim().Equals("1") == true && (Tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].ToSafeString().Trim().Equals("3") == false && Tables[TableStringDeclarations.PR_MAIN]["UNIT_STAFF"].ToSafeString().Trim().Equals("4") == false)) || Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 0)
                     {
                         isVisible = false;
                     }
                     return isVisible;
                 };

            // Runs on every read of the rule-out property and can write to PR_MAIN. A non-blank
            // service ALS_ASSESS of 0 hides rule-out. Otherwise PR_MAIN.ALS_ASSESSMENT 3 shows it.
            // Failing that, service mode 1 reads the category record, mode 2 reads the value for
            // the response code, and mode 3 uses 2 and hides.
            Func<bool> setISVISIBLERULEOUTVisibility = () =>
            {
                int alsOBLSType = 2;
                bool isVisible = false;
                decimal? defaultAlsAssessment = null;
                Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                if (!string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].ToSafeString()) && Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 0)
                {
                    isVisible = false;
                }
                else
                {
                    if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ALS_ASSESSMENT].GetDecimal() == 3)
                    {
                        isVisible = true;
                    }
                    else if (Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 1)
                    {
                        var ptCategoriesRecord = _chartService.GetTableRow(TableStringDeclarations.SERVICES_BILLING_PTCATEGORIES,
                            new Dictionary<string, object> { { ColumnStringDeclarations.SERVICE_ID, Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SERVICE_ID] }, { ColumnStringDeclarations.CATEGORY_ID, Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CATEGORY] } });
                        if (ptCategoriesRecord[ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 3)
                        {
                            isVisible = true;
                        }
                        defaultAlsAssessment = ptCategoriesRecord[ColumnStringDeclarations.ALS_ASSESS].GetDecimal();
                    }
                    else if (Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 2)
                    {
                        var customEntryCodeValue = _chartService.GetAlsAssess(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.RESPONSE_CODE].GetDecimal());
                        if (customEntryCodeValue.HasValue && customEntryCodeValue.Value == 3)
                        {
                            isVisible = true;
                        }
                        // A response-code value of 0 is not used as a default, but 1 to 3 are. For
                        // example, a result of 3 shows rule-out and becomes the default.
                        defaultAlsAssessment = customEntryCodeValue.HasValue && customEntryCodeValue.Value == 0 ? null : customEntryCodeValue;
                    }
                    else if (Tables[TableStringDeclarations.SERVICES_BILLING][ColumnStringDeclarations.ALS_ASSESS].GetDecimal() == 3)
                    {
                        defaultAlsAssessment = alsOBLSType;
                        isVisible = false;
                    }
                    // The default is written only into a blank ALS_ASSESSMENT, with the PR_MAIN
                    // flag raised, so a value the user entered is never overwritten.
                    if (string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ALS_ASSESSMENT].ToSafeString()))
                    {
                        Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.ALS_ASSESSMENT] = defaultAlsAssessment;
                    }
                }
                Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
                return isVisible;
            };

            // Both properties are registered once. Their getters call the local functions, which
            // read the current Tables each time the property is read.
            if (_viewModel.Properties.Properties.Where(p => p.Name.Equals(PropertyStringDeclarations.ISVISIBLEALSASSESSMENT, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
            {
                _viewModel.Properties.Property<bool>(PropertyStringDeclarations.ISVISIBLEALSASSESSMENT, () =>
                {
                    return setAlSVisibility();
                },
                             d => { });
            }
            if (_viewModel.Properties.Properties.Where(p => p.Name.Equals(PropertyStringDeclarations.ISVISIBLERULEOUT, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
            {
                _viewModel.Properties.Property<bool>(PropertyStringDeclarations.ISVISIBLERULEOUT, () =>
                {
                    return setISVISIBLERULEOUTVisibility();
                },
                             d => { });
            }
        }

        /// <summary>
        /// The full CMS condition list is used when the export state contains the OH constant or
        /// UNIT_STAFF is 3 or 4. Otherwise, entries whose display starts with the ALS constant are
        /// removed.
        /// </summary>
        private void SetCMSConditionLookup()
        {
            if (Tables[TableStringDeclarations.SERVICES_EXPORT][ColumnStringDeclarations.STATE].ToSafeString().ToUpper().Contains(StringDeclarations.OH) || Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_STAFF].GetDecimal() == 3 || Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_STAFF].GetDecimal() == 4)
            {
                _viewModel.Lookups.SetValue<ObservableCollection<object>>(LookupStringDeclarations.CMS_CONDITION_CODE, _lookups[LookupStringDeclarations.CMS_CONDITION_CODE]);
            }
            else
            {
                // The filter reads the list already on the view model, not _lookups. Running it
                // again on an already filtered list gives the same result.
                var cmsWithNoAlsCondition = new ObservableCollection<object>(_viewModel.Lookups.GetValue<ObservableCollection<object>>(LookupStringDeclarations.CMS_CONDITION_CODE).Cast<LookupValue>().Where(l => !l.Display.StartsWith(StringDeclarations.ALS, StringComparison.InvariantCultureIgnoreCase)));
                _viewModel.Lookups.SetValue<ObservableCollection<object>>(LookupStringDeclarations.CMS_CONDITION_CODE, cmsWithNoAlsCondition);
            }
        }

        /// <summary>
        /// Keeps the airbag selection consistent. When the chosen values include at least one
        /// "Airbag Deployed" entry and at least one "No Airbag" entry, every "No Airbag" value is
        /// removed and the rest is written back. For example, "3;5", where 3 displays "No
        /// Airbag..." and 5 "Airbag Deployed...", becomes "5".
        /// </summary>
        private void OnChange_PR_MVI_AIRBAG(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            using (var gate = this._viewModel.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();

                var values = Tables["PR_MVI_AIRBAG"]["SELECTED_AD_VALUE"].ToSafeString();
                if (!string.IsNullOrWhiteSpace(values))
                {
                    var valuesSplit = values.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    List<LookupValue> deployedAirbags = new List<LookupValue>();
                    List<LookupValue> noAirbags = new List<LookupValue>();

                    var selectedValues = string.Empty;
                    for (int j = 0; j < valuesSplit.Length; j++)
                    {
                        foreach (LookupValue lookupValue in this._lookups["TB_PRMVI_AIRBAG"])
                        {
                            if (lookupValue.Value.ToSafeString() == valuesSplit[j])
                            {
                                if (lookupValue.Display.StartsWith("No Airbag", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    noAirbags.Add(lookupValue);
                                    // Nulling the entry marks it for removal. Each value stops at
                                    // the first lookup entry with the same value, so it is sorted
                                    // only once.
                                    valuesSplit[j] = null;
                                    break;
                                }
                                else if (lookupValue.Display.StartsWith("Airbag Deployed", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    deployedAirbags.Add(lookupValue);
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // Only a selection with both kinds is rebuilt. In every other case
                    // selectedValues stays empty and the check below writes nothing.
                    if (deployedAirbags.Count > 0 && noAirbags.Count > 0)
                    {
                        for (int i = 0; i < valuesSplit.Length; i++)
                        {
                            if (valuesSplit[i] != null)
                            {
                                selectedValues += string.IsNullOrWhiteSpace(selectedValues) ? valuesSplit[i] : (";" + valuesSplit[i]);
                            }
                        }
                    }
                    // The write happens only when the result differs and is not empty. Because the
                    // new string has no "No Airbag" value left, the change event it causes finds
                    // nothing to remove and writes nothing more.
                    if (values != selectedValues && !string.IsNullOrWhiteSpace(selectedValues))
                    {
                        _viewModel.Tables.GetValue<DynamicModel>("PR_MVI_AIRBAG").SetValue<string>("SELECTED_AD_VALUE", selectedValues);
                    }
                }
            }
        }

        /// <summary>
        /// When disposing, releases the base controller and the PR_FACTORS timer, so no further
        /// ticks run against this controller. A call with disposing false does neither.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }
    }
}
