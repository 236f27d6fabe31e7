/*
 * Loads, shows and saves the extremities part of one patient record's secondary survey, with every
 * exam row keyed to location 10. AttachModel must run first: it fetches the exam, findings,
 * defaults and, when pertinent negatives are on, negative rows. It publishes them and their
 * lookups on the view model and turns the stored exam rows into delimited value-ID strings behind
 * multi-select properties. Each edit to a watched row starts a thread that, under one static lock,
 * compares the selected IDs with a cached copy of the stored rows, deletes and inserts to match,
 * then reloads the cache. A default command resets either the findings comment or the assessment
 * selection from configured defaults.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;


namespace pelsaZo.Application.Controllers
{
    public class ExtremitiesController : Controller
    {
        private Data.Repositories.TableRow examTableRow;
        /// <summary>
        /// Created only when pertinent negatives are applied, so it stays null for charts without
        /// them.
        /// </summary>
        private Data.Repositories.TableRow examTableNegativeRow;
        private ExtremitiesViewModel extremitiesViewModel;
        private ISecondarySurveyService secondarySurveyService;
        private IMessageBoxService _messageBoxService;
        private string _nemsisVersion;
        private ChartDetails chartDetails;

        private ILookupService lookupService;
        /// <summary>
        /// Snapshot of the stored exam rows for this record and location. It is the baseline each
        /// save compares against and is replaced by a fresh query after every save.
        /// </summary>
        private DataTable allExtremitiessecondarysurveyTable = null;
        /// <summary>
        /// Snapshot of the stored negative rows, loaded only when pertinent negatives are applied;
        /// otherwise it stays null.
        /// </summary>
        private DataTable allExtremitiesNegativesecondarysurveyTable = null;
        /// <summary>
        /// AttachModel replaces this and the next two fields with the caller's own instances, so
        /// entries written here later land in the caller's collections too.
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> _lookups = new Dictionary<string, ObservableCollection<object>>();
        private Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();
        private List<TableRow> _defaults = new List<TableRow>();
        /// <summary>
        /// These three assessment collections are filled only on the pertinent-negative path of
        /// AttachModel.
        /// </summary>
        private IEnumerable<FilteredLookupValue> allExtremitiesAssessments;
        private ObservableCollection<FilteredLookupValue> originalExtremitiesAssessments;
        private ObservableCollection<FilteredLookupValue> originalPertinentExtremitiesAssessments;
        private List<string> properties = new List<string>();
        /// <summary>
        /// Both are static, so saves from every controller instance in the process share one lock
        /// and one counter, not just saves from this instance.
        /// </summary>
        private static int threadCount;
        private static readonly object saveLock = new object();
        /// <summary>
        /// The constructor only stores the services; no data is read until AttachModel is called.
        /// </summary>
        public ExtremitiesController(ISecondarySurveyService secondarySurveyService,
            ChartDetails chartDetails,
            ILookupService lookupService,
            IMessageBoxService messageBoxService)
        {
            this.secondarySurveyService = secondarySurveyService;
            this.chartDetails = chartDetails;
            this.lookupService = lookupService;
            this._messageBoxService = messageBoxService;

            properties = new List<string>();
        }

        /// <summary>
        /// Preconditions: tables must already hold the SERVICES and PR_EXAM rows, which are read
        /// and written below and throw if absent. The order matters: every row value is loaded and
        /// seeded before any change listener is attached, so loading does not start a save.
        /// </summary>
        public void AttachModel(ExtremitiesViewModel model, Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups, List<TableRow> defaults, string nemsisVersion)
        {
            extremitiesViewModel = model;
            extremitiesViewModel.ChartModel = OptiMobileContext.Current.GetChartModel(chartDetails.PRID);

            _tables = tables;

            // Because the reference is kept, adding the GENERALEXTREMITIES lookup on the next line
            // also adds or replaces it in the caller's dictionary.
            _lookups = lookups;
            _lookups[LookupStringDeclarations.GENERALEXTREMITIES] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.GENERALEXTREMITIES));


            // The exam row is fetched by record ID and location 10, the location used by every
            // query and write in this controller.
            _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES] = secondarySurveyService.GetTableRow(
                tableName: TableStringDeclarations.PR_EXAM,
                parameters: new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, chartDetails.PRID },
                    { ColumnStringDeclarations.LOCATION_ID, 10 }
                });
            _defaults = defaults;
            _nemsisVersion = nemsisVersion;
            // Committing right after the load makes the fetched values the row's starting state
            // before anything is attached to it.
            _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES].AcceptChanges();

            _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS] = secondarySurveyService.GetTableRow(
            tableName: TableStringDeclarations.PR_EXAM_FINDINGS,
            parameters: new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, chartDetails.PRID },
                    { ColumnStringDeclarations.EXAM_LOCATION_ID, 10 }
                });
            // The keys are written onto the findings row even when nothing was stored, so a later
            // save of a new row still carries the record ID and location.
            _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS][ColumnStringDeclarations.PRID] = chartDetails.PRID;
            _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS][ColumnStringDeclarations.EXAM_LOCATION_ID] = 10;
            _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS].AcceptChanges();

            // An empty parameter set fetches the defaults row with no filter. It supplies the
            // EXTREMITIES text used by the default command.
            _tables[TableStringDeclarations.PR_DEFAULTS] = secondarySurveyService.GetTableRow(
            tableName: TableStringDeclarations.PR_DEFAULTS,
            parameters: new Dictionary<string, object>
            {
            });
            _tables[TableStringDeclarations.PR_DEFAULTS].AcceptChanges();
            // Pertinent negatives are on only when the PR_PERTNEG column converts to exactly 1;
            // any other number turns them off and hides nothing.
            extremitiesViewModel.IsPRNEGATIVEApplied = Convert.ToInt32(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1;
            extremitiesViewModel.ISASSESEEMENTLISTVISIBLE = !extremitiesViewModel.IsPRNEGATIVEApplied;
            if (extremitiesViewModel.IsPRNEGATIVEApplied)
            {
                // This key exists only on this path, which is why later code checks ContainsKey
                // before touching the negative row.
                _tables[TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES] = secondarySurveyService.GetTableRow(
                    tableName: TableStringDeclarations.PR_EXAM_NEGATIVE,
                    parameters: new Dictionary<string, object>
                {
                     { ColumnStringDeclarations.PRID, chartDetails.PRID },
                    { ColumnStringDeclarations.LOCATION_ID, 10 }
                });
            }

            _tables[TableStringDeclarations.PR_EXAM][ColumnStringDeclarations.PRID] = chartDetails.PRID;
            _tables[TableStringDeclarations.PR_EXAM].AcceptChanges();


            // ToList takes a snapshot of the entries, and every row, including the caller-supplied
            // ones, becomes a named property on the view model.
            foreach (var table in _tables.ToList())
            {
                extremitiesViewModel.Tables.AddTableProperty(table.Key, table.Value);
            }

            foreach (var lookup in _lookups)
            {
                extremitiesViewModel.Lookups.AddLookupsProperty(lookup.Key, lookup.Value);
            }
            // The pertinent list starts from the full GENERALEXTREMITIES negative lookup. Stored
            // Present and NotPresent flags are then copied onto entries whose Value matches as a
            // string; stored entries with no match are skipped.
            if (extremitiesViewModel.IsPRNEGATIVEApplied)
            {
                allExtremitiesAssessments = lookupService.GetFilteredLookupFor(LookupStringDeclarations.GENERALEXTREMITIESNEG);
                extremitiesViewModel.PERTINENTEXTREMITIESASSESSMENT.AddRange(allExtremitiesAssessments);

                originalExtremitiesAssessments = secondarySurveyService.GetExtremitiesAssessments(chartDetails.ChartId);
                originalPertinentExtremitiesAssessments = secondarySurveyService.GetPertinentExtremitiesAssessments(chartDetails.ChartId);
                foreach (FilteredLookupValue assessment in originalExtremitiesAssessments)
                {
                    var temp = extremitiesViewModel.PERTINENTEXTREMITIESASSESSMENT.FirstOrDefault(o => (o as FilteredLookupValue)?.Value.ToSafeString() == assessment.Value.ToSafeString()) as FilteredLookupValue;
                    if (temp != null)
                    {
                        temp.Present = assessment.Present;
                        temp.NotPresent = assessment.NotPresent;
                    }
                }
                // This loop runs after the one above, so when a Value appears in both stored lists
                // the pertinent flags are the ones kept.
                foreach (FilteredLookupValue assessment in originalPertinentExtremitiesAssessments)
                {
                    var temp = extremitiesViewModel.PERTINENTEXTREMITIESASSESSMENT.FirstOrDefault(o => (o as FilteredLookupValue)?.Value.ToSafeString() == assessment.Value.ToSafeString()) as FilteredLookupValue;
                    if (temp != null)
                    {
                        temp.Present = assessment.Present;
                        temp.NotPresent = assessment.NotPresent;
                    }
                }

                allExtremitiesNegativesecondarysurveyTable = secondarySurveyService.GetDataTable(
               tableName: TableStringDeclarations.PR_EXAM_NEGATIVE,
               parameters: new Dictionary<string, object>
               {
                    { ColumnStringDeclarations.PRID, chartDetails.PRID },
                    { ColumnStringDeclarations.LOCATION_ID, 10 }
               });

                // This binds the negative row's EXAM_VALUE_ID column to a multi-select property
                // that resolves IDs through the GENERALEXTREMITIES lookup.
                AddPropertyForMultipleSelection(extremitiesViewModel.Tables,
                    TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES, "EXAM_VALUE_NEG_IDVALUE", LookupStringDeclarations.GENERALEXTREMITIES, ColumnStringDeclarations.EXAM_VALUE_ID);
                if (_tables.ContainsKey(TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES) && allExtremitiesNegativesecondarysurveyTable != null)
                {
                    // Each stored ID is followed by a semicolon, so stored rows with IDs 4 and 7
                    // give the string 4;7; with a trailing separator.
                    string Extremities = string.Empty;
                    allExtremitiesNegativesecondarysurveyTable.Rows.Cast<DataRow>().ForEach(r =>
                    {
                        Extremities += r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString() + ";";
                    });
                    _tables[TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES][ColumnStringDeclarations.EXAM_VALUE_ID] = Extremities;
                }
                if (_tables.ContainsKey(TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES))
                {
                    // The handler is removed before it is added, so a repeated AttachModel on the
                    // same row does not subscribe it twice. It is attached only after the value
                    // above is seeded, so seeding does not trigger a save.
                    RemoveWeakEventListener(tables[TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES], OnChangedPR_Exam_Negative_Extremities);
                    AddWeakEventListener(tables[TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES], OnChangedPR_Exam_Negative_Extremities);
                }
                examTableNegativeRow = new Data.Repositories.TableRow(TableStringDeclarations.PR_EXAM_NEGATIVE);
            }

            // The cache is loaded here, before the listener below, so the first save already has
            // stored rows to compare against.
            allExtremitiessecondarysurveyTable = secondarySurveyService.GetDataTable(
                     tableName: TableStringDeclarations.PR_EXAM,
                     parameters: new Dictionary<string, object>
                     {
                            { ColumnStringDeclarations.PRID, chartDetails.PRID },
                            { ColumnStringDeclarations.LOCATION_ID, 10 }
                     });

            AddPropertyForMultipleSelection(extremitiesViewModel.Tables,
                    TableStringDeclarations.PR_EXAM_EXTREMITIES, PropertyStringDeclarations.EXAM_VALUE_IDVALUE, LookupStringDeclarations.GENERALEXTREMITIES, ColumnStringDeclarations.EXAM_VALUE_ID);
            // Same seeding as for the negative row: stored IDs 2 and 5 become 2;5; on the exam row
            // before its listener is attached.
            if (_tables.ContainsKey(TableStringDeclarations.PR_EXAM_EXTREMITIES) && allExtremitiessecondarysurveyTable != null)
            {
                string Extremities = string.Empty;
                allExtremitiessecondarysurveyTable.Rows.Cast<DataRow>().ForEach(r =>
                {
                    Extremities += r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString() + ";";
                });
                _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES][ColumnStringDeclarations.EXAM_VALUE_ID] = Extremities;
            }
            if (_tables.ContainsKey(TableStringDeclarations.PR_EXAM_EXTREMITIES))
            {
                RemoveWeakEventListener(tables[TableStringDeclarations.PR_EXAM_EXTREMITIES], OnChangedPR_Exam_Extremities);
                AddWeakEventListener(tables[TableStringDeclarations.PR_EXAM_EXTREMITIES], OnChangedPR_Exam_Extremities);
            }
            if (_tables.ContainsKey(TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS))
            {
                // Unlike the two exam subscriptions, this one also passes the COMMENTS column name
                // to the listener helpers.
                RemoveWeakEventListener(tables[TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS], OnChangedPR_Exam_Extremities_Findings, ColumnStringDeclarations.COMMENTS);
                AddWeakEventListener(tables[TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS], OnChangedPR_Exam_Extremities_Findings, ColumnStringDeclarations.COMMENTS);
            }
            // This scratch row is reused by the assessment save. Every call overwrites the key,
            // value, location and chart columns before each insert or delete.
            examTableRow = new Data.Repositories.TableRow(TableStringDeclarations.PR_EXAM);


            // The command ignores its parameter and always acts on the attached view model.
            extremitiesViewModel.DefaultExtremitiesCommand = new RelayCommand<ExtremitiesViewModel>(
              o =>
              {
                  DefaultExtremitiesCommand();
              });
        }

        /// <summary>
        /// A confirmation is asked only when the exam row already has IDs and either negatives are
        /// off or the negative row is non-empty. For example, negatives on with an empty negative
        /// row and exam IDs 3; skip the prompt, while negatives off with 3; prompts, and No leaves
        /// everything unchanged.
        /// </summary>
        private void DefaultExtremitiesCommand()
        {
            if (!extremitiesViewModel.IsPRNEGATIVEApplied || !string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES][ColumnStringDeclarations.EXAM_VALUE_ID].ToString()))
            {
                if (!string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_EXAM_EXTREMITIES][ColumnStringDeclarations.EXAM_VALUE_ID].ToString()) &&
                    _messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.SetDefaultsMessage,
                        CustomDialogIcon.Warning, StringDeclarations.Yes, StringDeclarations.No) ==
                    CustomDialogResult.No)
                {
                    return;
                }
            }

            // The match is exact and case-sensitive: only V2 copies the default text into the
            // findings comment, and any other version string takes the assessment path.
            if (_nemsisVersion.Equals("V2"))
            {
                extremitiesViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS).SetValue<string>(ColumnStringDeclarations.COMMENTS, _tables[TableStringDeclarations.PR_DEFAULTS]["EXTREMITIES"].ToSafeString());
            }

            else
            {
                // Every flag is cleared first, so only the configured defaults end up marked
                // present afterwards.
                extremitiesViewModel.PERTINENTEXTREMITIESASSESSMENT.ForEach((assessment) =>
                {
                    ((FilteredLookupValue)assessment).Present = 0;
                    ((FilteredLookupValue)assessment).NotPresent = 0;
                });
                string Extremities = string.Empty;
                foreach (TableRow defaultRow in _defaults)
                {
                    var temp = extremitiesViewModel.PERTINENTEXTREMITIESASSESSMENT.FirstOrDefault(o => (o as FilteredLookupValue)?.Value.ToSafeString() == defaultRow["VALUE_ID"].ToSafeString()) as FilteredLookupValue;
                    if (temp != null)
                        temp.Present = 1;
                    // The join starts from an empty string, so the result has a leading separator:
                    // defaults 2 and 5 give ;2 and then ;2;5.
                    Extremities = string.Join(";", new string[] { Extremities, defaultRow["VALUE_ID"].ToSafeString() });
                }
                if (extremitiesViewModel.IsPRNEGATIVEApplied)
                {
                    // Clearing the negative selection keeps a default exam selection from sitting
                    // beside stale negative findings. The raised event lets bindings reread the
                    // table property.
                    _tables[TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES][ColumnStringDeclarations.EXAM_VALUE_ID] = string.Empty;
                    extremitiesViewModel.Tables.RaisePropertyChangedEvent(TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES);
                }
                // Writing the joined IDs replaces the whole exam selection, and the event makes
                // the view reread it.
                _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES][ColumnStringDeclarations.EXAM_VALUE_ID] = Extremities;
                extremitiesViewModel.Tables.RaisePropertyChangedEvent(TableStringDeclarations.PR_EXAM_EXTREMITIES);
            }
        }

        /// <summary>
        /// Adds a computed property to a table model that exposes a delimited ID column as lookup
        /// objects and writes a selection back as a delimited string. Table and lookup names are
        /// upper-cased first, so both dictionaries must hold upper-case keys.
        /// </summary>
        protected void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            tables.GetValue<DynamicModel>(tableName).Property(propertyName, typeof(System.Collections.IEnumerable), () =>
            {
                // The column is read at each get, so the property always reflects the row's
                // current value, including values written by the default command.
                var val = _tables[tableName].Value<object>(lookupForProperty).ToSafeString();
                if (string.IsNullOrEmpty(val))
                {
                    return new List<LookupValue>();
                }
                // Empty pieces are dropped and each piece is trimmed. An ID with no matching
                // lookup entry is silently left out, so an unknown stored ID never fails the get.
                return val.Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => v.Trim()).Select(v =>
                        _lookups[lookupType]
                            .FirstOrDefault(
                                l =>
                                    (l as LookupValue).Value
                                        .Compare(v))).Where(l => l != null)
                    .ToArray();
            }, s =>
            {

                // A null selection clears the column to an empty string. Otherwise the non-null
                // lookup Values are joined with the same delimiter the getter splits on.
                _tables[tableName][lookupForProperty] = s != null ? ((s as System.Collections.IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString())).Join(StringDeclarations.StringDelimiter) : string.Empty;
            });
        }

        /// <summary>
        /// Brings the stored exam rows in line with a delimited ID string by comparing it with the
        /// cache. For example, with stored IDs 3 and 5 and a new value of 5 and 8, the row for 3 is
        /// deleted, 8 is inserted and 5 is left untouched. IDs are compared as exact strings with
        /// no trimming.
        /// </summary>
        private void SaveExtremitiesAssessment(string newValue)
        {
            string[] newValues = newValue.Split(new string[] { StringDeclarations.StringDelimiter },
                 StringSplitOptions.RemoveEmptyEntries);
            if (allExtremitiessecondarysurveyTable!=null) 
            allExtremitiessecondarysurveyTable.Rows.Cast<DataRow>().ForEach(r =>
            {
                // Only cached rows whose ID has left the selection are deleted. The shared scratch
                // row carries the key and columns of each row to delete.
                if (!newValues.Any(n => n == r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString()) &&
                    r[ColumnStringDeclarations.SQL_PR_EXAM_ID] != null)
                {
                    examTableRow[ColumnStringDeclarations.SQL_PR_EXAM_ID] = r[ColumnStringDeclarations.SQL_PR_EXAM_ID];
                    examTableRow[ColumnStringDeclarations.EXAM_VALUE_ID] = r[ColumnStringDeclarations.EXAM_VALUE_ID];
                    examTableRow[ColumnStringDeclarations.LOCATION_ID] = 10;
                    examTableRow[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    secondarySurveyService.DeleteRow(examTableRow, TableStringDeclarations.PR_EXAM);
                }
            });

            newValues.ForEach(v =>
            {
                // A new ID is inserted only when no cached row has it. The key is cleared so the
                // insert creates a new record, stamped with the current time.
                if (!allExtremitiessecondarysurveyTable.Rows.Cast<DataRow>().Any(r => r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString() == v))
                {

                    examTableRow[ColumnStringDeclarations.SQL_PR_EXAM_ID] = null;
                    examTableRow[ColumnStringDeclarations.EXAM_VALUE_ID] = v;
                    examTableRow[ColumnStringDeclarations.LOCATION_ID] = 10;
                    examTableRow[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    examTableRow["ASSESS_DT"] = DateTime.Now;
                    secondarySurveyService.InsertRow(examTableRow, TableStringDeclarations.PR_EXAM);
                }
            });
            // The reload is needed because the cache is the baseline for the next comparison;
            // without it the next save would insert these IDs again and miss rows already deleted.
            allExtremitiessecondarysurveyTable = secondarySurveyService.GetDataTable(
                   tableName: TableStringDeclarations.PR_EXAM,
                   parameters: new Dictionary<string, object>
                   {
                            { ColumnStringDeclarations.PRID, chartDetails.PRID },
                            { ColumnStringDeclarations.LOCATION_ID, 10 }
                   });
        }

        /// <summary>
        /// Works the same way as the exam save, but against the negative table and its
        /// SQL_PR_EXAM_NEGATIVE_ID key, using its own scratch row.
        /// </summary>
        private void SaveExtremitiesNegAssessment(string newValue)
        {
            string[] newValues = newValue.Split(new string[] { StringDeclarations.StringDelimiter },
                 StringSplitOptions.RemoveEmptyEntries);
            if (allExtremitiesNegativesecondarysurveyTable != null)
                allExtremitiesNegativesecondarysurveyTable.Rows.Cast<DataRow>().ForEach(r =>
                {
                    if (!newValues.Any(n => n == r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString()) &&
                        r["SQL_PR_EXAM_NEGATIVE_ID"] != null)
                    {
                        examTableNegativeRow["SQL_PR_EXAM_NEGATIVE_ID"] = r["SQL_PR_EXAM_NEGATIVE_ID"];
                        examTableNegativeRow[ColumnStringDeclarations.EXAM_VALUE_ID] = r[ColumnStringDeclarations.EXAM_VALUE_ID];
                        examTableNegativeRow[ColumnStringDeclarations.LOCATION_ID] = 10;
                        examTableNegativeRow[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                        secondarySurveyService.DeleteRow(examTableNegativeRow, TableStringDeclarations.PR_EXAM_NEGATIVE);
                    }
                });

            newValues.ForEach(v =>
            {
                if (!allExtremitiesNegativesecondarysurveyTable.Rows.Cast<DataRow>().Any(r => r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString() == v))
                {

                    examTableNegativeRow["SQL_PR_EXAM_NEGATIVE_ID"] = null;
                    examTableNegativeRow[ColumnStringDeclarations.EXAM_VALUE_ID] = v;
                    examTableNegativeRow[ColumnStringDeclarations.LOCATION_ID] = 10;
                    examTableNegativeRow[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    examTableNegativeRow["ASSESS_DT"] = DateTime.Now;
                    secondarySurveyService.InsertRow(examTableNegativeRow, TableStringDeclarations.PR_EXAM_NEGATIVE);
                }
            });

            // The cache is refreshed for the same reason as the exam cache, so the next negative
            // save compares against what is now stored.
            allExtremitiesNegativesecondarysurveyTable = secondarySurveyService.GetDataTable(
                   tableName: TableStringDeclarations.PR_EXAM_NEGATIVE,
                   parameters: new Dictionary<string, object>
                   {
                            { ColumnStringDeclarations.PRID, chartDetails.PRID },
                            { ColumnStringDeclarations.LOCATION_ID, 10 }
                   });
        }
        /// <summary>
        /// The save runs on a new thread keyed by the table name, while highlighting runs at once
        /// on the calling thread without waiting for the save.
        /// </summary>
        private void OnChangedPR_Exam_Extremities(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SaveTableRowThread).Start(TableStringDeclarations.PR_EXAM_EXTREMITIES);
            extremitiesViewModel.ChartModel.OnChangeHighlightProperty(sender, args, properties);
        }
        /// <summary>
        /// Same as the exam handler, but for the negative table, routing to its own branch in the
        /// save thread.
        /// </summary>
        private void OnChangedPR_Exam_Negative_Extremities(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SaveTableRowThread).Start(TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES);
            extremitiesViewModel.ChartModel.OnChangeHighlightProperty(sender, args, properties);
        }
        /// <summary>
        /// Same pattern for the findings row; its save branch writes the whole row, not a list of
        /// IDs.
        /// </summary>
        private void OnChangedPR_Exam_Extremities_Findings(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SaveTableRowThread).Start(TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS);
            extremitiesViewModel.ChartModel.OnChangeHighlightProperty(sender, args, properties);
        }

        /// <summary>
        /// Overlapping save threads run one at a time: a thread that starts while another save
        /// is still running waits for it to finish, then saves the current value.
        /// </summary>
        private void SaveTableRowThread(object obj)
        {
            Interlocked.Increment(ref threadCount);
            lock (saveLock)
            {
                // The column is read inside the lock, so a thread that waited saves the row's
                // latest value, not the value at the time of its event. A table name matching no
                // branch does nothing.
                if (obj != null && obj.ToSafeString() == TableStringDeclarations.PR_EXAM_EXTREMITIES)
                {
                    string newValue = _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES][ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString();
                    SaveExtremitiesAssessment(newValue);
                }
                else if (obj != null && obj.ToSafeString() == TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES)
                {
                    string newValue = _tables[TableStringDeclarations.PR_EXAM_NEGATIVE_EXTREMITIES][ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString();
                    SaveExtremitiesNegAssessment(newValue);
                }
                else if (obj != null && obj.ToSafeString() == TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS)
                {
                    // The assessment time and location are stamped on every findings save, just
                    // before the row is saved by its SQL_PR_EXAM_FINDINGS_ID primary key.
                    _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS]["ASSESS_DT"] = DateTime.Now;
                    _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS]["EXAM_LOCATION_ID"] = 10;

                    secondarySurveyService.SaveTableRow(
                    row: _tables[TableStringDeclarations.PR_EXAM_EXTREMITIES_FINDINGS],
                    tableName: TableStringDeclarations.PR_EXAM_FINDINGS,
                    pkColumnName: ColumnStringDeclarations.SQL_PR_EXAM_FINDINGS_ID,
                   id: ColumnStringDeclarations.SQL_PR_EXAM_FINDINGS_ID);

                }
            }
            // The decrement runs on every path, so the count returns to
            // zero once all threads have finished.
            Interlocked.Decrement(ref threadCount);
        }

    }
}
