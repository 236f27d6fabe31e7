/*
 * Drives the skin section of a chart's exam and keeps its exam rows in step with the database.
 * AttachModel must run first: it loads the skin rows for location 1 into the shared table
 * dictionary and fills the view model's tables, lookups and pertinent assessment list. It also
 * binds multi-selection properties that turn a delimited EXAM_VALUE_ID string into lookup objects,
 * and wires the commands and change listeners. Toggles and the default command write delimited ID
 * strings into those rows. Each row change starts a background thread that compares the string
 * with the last loaded rows and deletes or inserts rows to match, or saves the findings row whole.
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
    public class SkinController : Controller
    {
        /// <summary>
        /// Reused buffer for every PR_EXAM insert and delete: each save loop overwrites its key
        /// columns before each call.
        /// </summary>
        private Data.Repositories.TableRow examTableRow;
        private Data.Repositories.TableRow examTableNegativeRow;
        private SkinViewModel skinViewModel;
        private ISecondarySurveyService secondarySurveyService;
        private IMessageBoxService _messageBoxService;
        private string _nemsisVersion;
        private ChartDetails chartDetails;

        private ILookupService lookupService;
        /// <summary>
        /// Skin rows as last read from PR_EXAM for this chart and location; SaveSkinAssessment
        /// compares against it and reloads it after each save.
        /// </summary>
        private DataTable allSkinsecondarysurveyTable = null;
        /// <summary>
        /// Same role as the PR_EXAM snapshot, for PR_EXAM_NEGATIVE; it stays null unless the chart
        /// has the pertinent-negative flag.
        /// </summary>
        private DataTable allSkinNegativesecondarysurveyTable = null;
        private Dictionary<string, ObservableCollection<object>> _lookups = new Dictionary<string, ObservableCollection<object>>();
        private Dictionary<string, TableRow> _tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// The chart's default rows narrowed to the skin location by AttachModel;
        /// DefaultSkinCommand marks these values present.
        /// </summary>
        private List<TableRow> _defaults = new List<TableRow>();
        private IEnumerable<FilteredLookupValue> allSkinAssessments;
        private ObservableCollection<FilteredLookupValue> originalSkinAssessments;
        private ObservableCollection<FilteredLookupValue> originalPertinentSkinAssessments;
        private List<string> properties = new List<string>();
        /// <summary>
        /// Static, so one count is shared by every SkinController; SaveTableRowThread uses it to
        /// let only one save run at a time.
        /// </summary>
        private static int threadCount;
        private PRExamController prExamController;
        // The skin's exam location and the names its rows take in the chart's tables.
        private const int SkinLocationId = 1;
        private const string PrExamSkin = "PR_EXAM_SKINS";
        private const string PrExamNegativeSkin = "PR_EXAM_NEGATIVE_SKINS";
        private const string PrExamSkinFindings = "PR_EXAM_SKIN_FINDINGS";
        public SkinController(ISecondarySurveyService secondarySurveyService,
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
        /// The tables and lookups dictionaries are kept by reference, so the skin rows added here
        /// also land in the caller's dictionaries. The caller's tables must already hold SERVICES
        /// (read for the pertinent-negative flag) and PR_EXAM (stamped with the PRID below), or the
        /// indexers throw.
        /// </summary>
        public void AttachModel(SkinViewModel model, Dictionary<string, TableRow> tables, PRExamController prExamController, Dictionary<string, ObservableCollection<object>> lookups, List<TableRow> defaults, string nemsisVersion)
        {
            // The chart's defaults of every location come in; the skin page uses those of its own.
            defaults = defaults.Where(row => row[ColumnStringDeclarations.LOCATION_ID].SafeConvert<int>() == SkinLocationId).ToList();
            this.prExamController = prExamController;
            this.prExamController.PRID = chartDetails.PRID;
            skinViewModel = model;
            // The chart model comes from the global context by PRID and is used later to highlight
            // changed fields.
            skinViewModel.ChartModel = OptiMobileContext.Current.GetChartModel(chartDetails.PRID);

            _tables = tables;

            _lookups = lookups;
            // The skin lookup is reloaded from the lookup service, replacing any entry of
            // the same name in the shared dictionary.
            _lookups[LookupStringDeclarations.SKINASSESSMENT] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.SKINASSESSMENT));


            // Replaces any PrExamSkin entry the caller passed in with the row loaded for this
            // chart and the skin location.
            _tables[PrExamSkin] = secondarySurveyService.GetTableRow(
                tableName: TableStringDeclarations.PR_EXAM,
                parameters: new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, chartDetails.PRID },
                    { ColumnStringDeclarations.LOCATION_ID, SkinLocationId }
                });
            _defaults = defaults;
            _nemsisVersion = nemsisVersion;
            // Accepting changes makes the loaded values the baseline, so they don't count as user
            // edits.
            _tables[PrExamSkin].AcceptChanges();

            _tables[PrExamSkinFindings] = secondarySurveyService.GetTableRow(
            tableName: TableStringDeclarations.PR_EXAM_FINDINGS,
            parameters: new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, chartDetails.PRID },
                    { ColumnStringDeclarations.EXAM_LOCATION_ID, SkinLocationId }
                });
            // The keys are set on the row so that a findings row not yet stored still carries this
            // chart and location when it is saved later.
            _tables[PrExamSkinFindings][ColumnStringDeclarations.PRID] = chartDetails.PRID;
            _tables[PrExamSkinFindings][ColumnStringDeclarations.EXAM_LOCATION_ID] = SkinLocationId;
            _tables[PrExamSkinFindings].AcceptChanges();

            // Loaded with no filter parameters; DefaultSkinCommand reads its SKIN column as the
            // default comment text.
            _tables[TableStringDeclarations.PR_DEFAULTS] = secondarySurveyService.GetTableRow(
            tableName: TableStringDeclarations.PR_DEFAULTS,
            parameters: new Dictionary<string, object>
            {
            });
            _tables[TableStringDeclarations.PR_DEFAULTS].AcceptChanges();
            skinViewModel.IsPRNEGATIVEApplied = Convert.ToInt32(_tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1;
            skinViewModel.ISASSESEEMENTLISTVISIBLE = !skinViewModel.IsPRNEGATIVEApplied;
            // The negative row exists only on this path, so any later access to PrExamNegativeSkin
            // must first check the flag or use ContainsKey.
            if (skinViewModel.IsPRNEGATIVEApplied)
            {
                _tables[PrExamNegativeSkin] = secondarySurveyService.GetTableRow(
                    tableName: TableStringDeclarations.PR_EXAM_NEGATIVE,
                    parameters: new Dictionary<string, object>
                {
                     { ColumnStringDeclarations.PRID, chartDetails.PRID },
                    { ColumnStringDeclarations.LOCATION_ID, SkinLocationId }
                });
            }

            _tables[TableStringDeclarations.PR_EXAM][ColumnStringDeclarations.PRID] = chartDetails.PRID;
            _tables[TableStringDeclarations.PR_EXAM].AcceptChanges();


            foreach (var table in _tables.ToList())
            {
                skinViewModel.Tables.AddTableProperty(table.Key, table.Value);
            }

            foreach (var lookup in _lookups)
            {
                skinViewModel.Lookups.AddLookupsProperty(lookup.Key, lookup.Value);
            }
            if (skinViewModel.IsPRNEGATIVEApplied)
            {
                allSkinAssessments = lookupService.GetFilteredLookupFor(LookupStringDeclarations.SKINASSESMENTNEG);
                skinViewModel.PERTINENTSKINASSESSMENT.AddRange(allSkinAssessments);

                originalSkinAssessments = secondarySurveyService.GetSkinAssessments(chartDetails.ChartId);
                originalPertinentSkinAssessments = secondarySurveyService.GetPertinentSkinAssessments(chartDetails.ChartId);
                // Each saved assessment copies its Present/NotPresent flags onto the lookup item
                // with the same Value text; unmatched ones are dropped. The pertinent loop runs
                // second, so its flags win when both lists hold the same value.
                foreach (FilteredLookupValue assessment in originalSkinAssessments)
                {
                    var temp = skinViewModel.PERTINENTSKINASSESSMENT.FirstOrDefault(o => (o as FilteredLookupValue)?.Value.ToSafeString() == assessment.Value.ToSafeString()) as FilteredLookupValue;
                    if (temp != null)
                    {
                        temp.Present = assessment.Present;
                        temp.NotPresent = assessment.NotPresent;
                    }
                }
                foreach (FilteredLookupValue assessment in originalPertinentSkinAssessments)
                {
                    var temp = skinViewModel.PERTINENTSKINASSESSMENT.FirstOrDefault(o => (o as FilteredLookupValue)?.Value.ToSafeString() == assessment.Value.ToSafeString()) as FilteredLookupValue;
                    if (temp != null)
                    {
                        temp.Present = assessment.Present;
                        temp.NotPresent = assessment.NotPresent;
                    }
                }

                allSkinNegativesecondarysurveyTable = secondarySurveyService.GetDataTable(
               tableName: TableStringDeclarations.PR_EXAM_NEGATIVE,
               parameters: new Dictionary<string, object>
               {
                    { ColumnStringDeclarations.PRID, chartDetails.PRID },
                    { ColumnStringDeclarations.LOCATION_ID, SkinLocationId }
               });

                AddPropertyForMultipleSelection(skinViewModel.Tables,
                    PrExamNegativeSkin, "EXAM_VALUE_NEG_IDVALUE", LookupStringDeclarations.SKINASSESSMENT, ColumnStringDeclarations.EXAM_VALUE_ID);
                if (_tables.ContainsKey(PrExamNegativeSkin) && allSkinNegativesecondarysurveyTable != null)
                {
                    string skin = string.Empty;
                    // Joins the stored IDs with a trailing ';', for example rows 3 and 7 give
                    // "3;7;". This is written before the listener below is attached, so filling
                    // the row does not start a save.
                    allSkinNegativesecondarysurveyTable.Rows.Cast<DataRow>().ForEach(r =>
                    {
                        skin += r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString() + ";";
                    });
                    _tables[PrExamNegativeSkin][ColumnStringDeclarations.EXAM_VALUE_ID] = skin;
                }
                if (_tables.ContainsKey(PrExamNegativeSkin))
                {
                    // Removing before adding keeps a single handler on the row when AttachModel
                    // runs again for the same row.
                    RemoveWeakEventListener(tables[PrExamNegativeSkin], OnChangedPR_Exam_Negative_Skin);
                    AddWeakEventListener(tables[PrExamNegativeSkin], OnChangedPR_Exam_Negative_Skin);
                }
                examTableNegativeRow = new Data.Repositories.TableRow(TableStringDeclarations.PR_EXAM_NEGATIVE);
            }

            allSkinsecondarysurveyTable = secondarySurveyService.GetDataTable(
                     tableName: TableStringDeclarations.PR_EXAM,
                     parameters: new Dictionary<string, object>
                     {
                            { ColumnStringDeclarations.PRID, chartDetails.PRID },
                            { ColumnStringDeclarations.LOCATION_ID, SkinLocationId }
                     });

            AddPropertyForMultipleSelection(skinViewModel.Tables,
                    PrExamSkin, PropertyStringDeclarations.EXAM_VALUE_IDVALUE, LookupStringDeclarations.SKINASSESSMENT, ColumnStringDeclarations.EXAM_VALUE_ID);
            if (_tables.ContainsKey(PrExamSkin) && allSkinsecondarysurveyTable != null)
            {
                string skin = string.Empty;
                allSkinsecondarysurveyTable.Rows.Cast<DataRow>().ForEach(r =>
                {
                    skin += r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString() + ";";
                });
                _tables[PrExamSkin][ColumnStringDeclarations.EXAM_VALUE_ID] = skin;
            }
            if (_tables.ContainsKey(PrExamSkin))
            {
                RemoveWeakEventListener(tables[PrExamSkin], OnChangedPR_Exam_Skin);
                AddWeakEventListener(tables[PrExamSkin], OnChangedPR_Exam_Skin);
            }
            if (_tables.ContainsKey(PrExamSkinFindings))
            {
                // The findings listener is registered with the COMMENTS column as an extra
                // argument, unlike the two assessment rows.
                RemoveWeakEventListener(tables[PrExamSkinFindings], OnChangedPR_Exam_Skin_Findings, ColumnStringDeclarations.COMMENTS);
                AddWeakEventListener(tables[PrExamSkinFindings], OnChangedPR_Exam_Skin_Findings, ColumnStringDeclarations.COMMENTS);
            }
            // The buffer row is created after the listeners, but no save thread can start until
            // the user changes a row.
            examTableRow = new Data.Repositories.TableRow(TableStringDeclarations.PR_EXAM);


            skinViewModel.DefaultSkinCommand = new RelayCommand<SkinViewModel>(
              o =>
              {
                  DefaultSkinCommand();
              });
            skinViewModel.PresentSkinAssessmentCommand = new RelayCommand<FilteredLookupValue>(a => SetAssessment(a, true));
            skinViewModel.NotPresentSkinAssessmentCommand = new RelayCommand<FilteredLookupValue>(a => SetAssessment(a, false));
            // This command only flips which list is visible; it does not change any row.
            skinViewModel.SkinAssessmentViewChangedCommand = new RelayCommand<object>(o => skinViewModel.ISASSESEEMENTLISTVISIBLE = !skinViewModel.ISASSESEEMENTLISTVISIBLE);
            // Pushes the initial present and not-present lists to the exam controller so it
            // matches the flags loaded above.
            prExamController.SetExamValues(SkinLocationId.ToString(), skinViewModel.PERTINENTSKINASSESSMENT.Where(a => a.Present == 1).ToList());
            prExamController.SetExamNegativeValues(SkinLocationId.ToString(), skinViewModel.PERTINENTSKINASSESSMENT.Where(a => a.NotPresent == 1).ToList());
        }

        /// <summary>
        /// Marks a pertinent assessment present or not present (a second click clears it) and
        /// writes the resulting lists into the exam rows, which saves them.
        /// </summary>
        private void SetAssessment(FilteredLookupValue assessment, bool present)
        {
            if (assessment == null)
            {
                return;
            }
            // Clicking a state that is already set clears it. Example: present=true with Present=1
            // gives Present=0 and NotPresent=0; present=true with NotPresent=1 gives Present=1 and
            // NotPresent=0. The two flags are never both 1 afterwards.
            bool wasSet = present ? assessment.Present == 1 : assessment.NotPresent == 1;
            assessment.Present = present && !wasSet ? 1 : 0;
            assessment.NotPresent = !present && !wasSet ? 1 : 0;
            var presentValues = skinViewModel.PERTINENTSKINASSESSMENT.Where(a => a.Present == 1).ToList();
            var notPresentValues = skinViewModel.PERTINENTSKINASSESSMENT.Where(a => a.NotPresent == 1).ToList();
            prExamController.SetExamValues(SkinLocationId.ToString(), presentValues);
            prExamController.SetExamNegativeValues(SkinLocationId.ToString(), notPresentValues);
            // Assigning the row value raises its change event, which starts the background save
            // for this row.
            _tables[PrExamSkin][ColumnStringDeclarations.EXAM_VALUE_ID] = string.Join(StringDeclarations.StringDelimiter, presentValues.Select(a => a.Value.ToSafeString()));
            // The negative row is present only when the chart has the pertinent-negative flag.
            if (_tables.ContainsKey(PrExamNegativeSkin))
            {
                _tables[PrExamNegativeSkin][ColumnStringDeclarations.EXAM_VALUE_ID] = string.Join(StringDeclarations.StringDelimiter, notPresentValues.Select(a => a.Value.ToSafeString()));
            }
        }

        private void DefaultSkinCommand()
        {
            // The overwrite prompt appears only when the skin row already has values. With
            // pertinent negatives on and an empty negative row, it is skipped and the defaults
            // replace the skin row without asking.
            if (!skinViewModel.IsPRNEGATIVEApplied || !string.IsNullOrWhiteSpace(_tables[PrExamNegativeSkin][ColumnStringDeclarations.EXAM_VALUE_ID].ToString()))
            {
                if (!string.IsNullOrWhiteSpace(_tables[PrExamSkin][ColumnStringDeclarations.EXAM_VALUE_ID].ToString()) &&
                    _messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.SetDefaultsMessage,
                        CustomDialogIcon.Warning, StringDeclarations.Yes, StringDeclarations.No) ==
                    CustomDialogResult.No)
                {
                    return;
                }
            }

            // For "V2" the defaults go into the findings comment as text. Any other version sets
            // the assessment lists instead.
            if (_nemsisVersion.Equals("V2"))
            {
                skinViewModel.Tables.GetValue<DynamicModel>(PrExamSkinFindings).SetValue<string>(ColumnStringDeclarations.COMMENTS, _tables[TableStringDeclarations.PR_DEFAULTS]["SKIN"].ToSafeString());
            }

            else
            {
                // All flags are cleared first, so afterwards only default values that match a list
                // item are marked present.
                skinViewModel.PERTINENTSKINASSESSMENT.ForEach((assessment) =>
                {
                    ((FilteredLookupValue)assessment).Present = 0;
                    ((FilteredLookupValue)assessment).NotPresent = 0;
                });
                string skin = string.Empty;
                foreach (TableRow defaultRow in _defaults)
                {
                    var temp = skinViewModel.PERTINENTSKINASSESSMENT.FirstOrDefault(o => (o as FilteredLookupValue)?.Value.ToSafeString() == defaultRow["VALUE_ID"].ToSafeString()) as FilteredLookupValue;
                    if (temp != null)
                        temp.Present = 1;
                    // Each default ID is added to the string, even when no list item matched it.
                    // Starting from empty, defaults 4 and 9 give ";4;9", and the leading empty
                    // entry is dropped if the split uses ';'.
                    skin = string.Join(";", new string[] { skin, defaultRow["VALUE_ID"].ToSafeString() });
                }
                if (skinViewModel.IsPRNEGATIVEApplied)
                {
                    _tables[PrExamNegativeSkin][ColumnStringDeclarations.EXAM_VALUE_ID] = string.Empty;
                    // Raising the event on the table name makes the bound multi-selection property
                    // re-read the row.
                    skinViewModel.Tables.RaisePropertyChangedEvent(PrExamNegativeSkin);
                }
                _tables[PrExamSkin][ColumnStringDeclarations.EXAM_VALUE_ID] = skin;
                skinViewModel.Tables.RaisePropertyChangedEvent(PrExamSkin);
            }
        }

        /// <summary>
        /// Adds a computed property to the named table model. Its getter splits the stored
        /// delimited IDs, trims them and maps each one to the lookup item whose Value compares
        /// equal, dropping IDs with no match; an empty value gives an empty list. Its setter joins
        /// the selected items' non-null Values back into the column, or writes empty for null. Both
        /// read _tables at call time, so later row replacements are seen.
        /// </summary>
        protected void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            // Names are upper-cased, so the table and lookup dictionaries must hold these keys in
            // upper case.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            tables.GetValue<DynamicModel>(tableName).Property(propertyName, typeof(System.Collections.IEnumerable), () =>
            {
                var val = _tables[tableName].Value<object>(lookupForProperty).ToSafeString();
                if (string.IsNullOrEmpty(val))
                {
                    return new List<LookupValue>();
                }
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

                _tables[tableName][lookupForProperty] = s != null ? ((s as System.Collections.IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString())).Join(StringDeclarations.StringDelimiter) : string.Empty;
            });
        }

        /// <summary>
        /// Makes the stored rows match the delimited ID list. Example: stored 3 and 7, new "7;9"
        /// deletes the row for 3 and inserts 9, leaving 7 alone.
        /// </summary>
        private void SaveSkinAssessment(string newValue)
        {
            string[] newValues = newValue.Split(new string[] { StringDeclarations.StringDelimiter },
                 StringSplitOptions.RemoveEmptyEntries);
            if (allSkinsecondarysurveyTable!=null) 
            allSkinsecondarysurveyTable.Rows.Cast<DataRow>().ForEach(r =>
            {
                if (!newValues.Any(n => n == r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString()) &&
                    r[ColumnStringDeclarations.SQL_PR_EXAM_ID] != null)
                {
                    examTableRow[ColumnStringDeclarations.SQL_PR_EXAM_ID] = r[ColumnStringDeclarations.SQL_PR_EXAM_ID];
                    examTableRow[ColumnStringDeclarations.EXAM_VALUE_ID] = r[ColumnStringDeclarations.EXAM_VALUE_ID];
                    examTableRow[ColumnStringDeclarations.LOCATION_ID] = SkinLocationId;
                    examTableRow[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    secondarySurveyService.DeleteRow(examTableRow, TableStringDeclarations.PR_EXAM);
                }
            });

            newValues.ForEach(v =>
            {
                // Duplicate IDs in newValue are each checked against the old snapshot, which is
                // only reloaded at the end.
                if (!allSkinsecondarysurveyTable.Rows.Cast<DataRow>().Any(r => r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString() == v))
                {

                    // The buffer may still hold the id of a row deleted above, so it is cleared
                    // before the insert.
                    examTableRow[ColumnStringDeclarations.SQL_PR_EXAM_ID] = null;
                    examTableRow[ColumnStringDeclarations.EXAM_VALUE_ID] = v;
                    examTableRow[ColumnStringDeclarations.LOCATION_ID] = SkinLocationId;
                    examTableRow[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    examTableRow["ASSESS_DT"] = DateTime.Now;
                    secondarySurveyService.InsertRow(examTableRow, TableStringDeclarations.PR_EXAM);
                }
            });
            // Reloading makes the next comparison use what is now stored.
            allSkinsecondarysurveyTable = secondarySurveyService.GetDataTable(
                   tableName: TableStringDeclarations.PR_EXAM,
                   parameters: new Dictionary<string, object>
                   {
                            { ColumnStringDeclarations.PRID, chartDetails.PRID },
                            { ColumnStringDeclarations.LOCATION_ID, SkinLocationId }
                   });
        }

        /// <summary>
        /// Same delete-then-insert reconciliation as SaveSkinAssessment, against PR_EXAM_NEGATIVE
        /// and its own id column, using the same buffer row.
        /// </summary>
        private void SaveSkinNegAssessment(string newValue)
        {
            string[] newValues = newValue.Split(new string[] { StringDeclarations.StringDelimiter },
                 StringSplitOptions.RemoveEmptyEntries);
            if (allSkinNegativesecondarysurveyTable != null)
                allSkinNegativesecondarysurveyTable.Rows.Cast<DataRow>().ForEach(r =>
                {
                    if (!newValues.Any(n => n == r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString()) &&
                        r["SQL_PR_EXAM_NEGATIVE_ID"] != null)
                    {
                        examTableRow["SQL_PR_EXAM_NEGATIVE_ID"] = r["SQL_PR_EXAM_NEGATIVE_ID"];
                        examTableRow[ColumnStringDeclarations.EXAM_VALUE_ID] = r[ColumnStringDeclarations.EXAM_VALUE_ID];
                        examTableRow[ColumnStringDeclarations.LOCATION_ID] = SkinLocationId;
                        examTableRow[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                        secondarySurveyService.DeleteRow(examTableRow, TableStringDeclarations.PR_EXAM_NEGATIVE);
                    }
                });

            newValues.ForEach(v =>
            {
                if (!allSkinNegativesecondarysurveyTable.Rows.Cast<DataRow>().Any(r => r[ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString() == v))
                {

                    examTableRow["SQL_PR_EXAM_NEGATIVE_ID"] = null;
                    examTableRow[ColumnStringDeclarations.EXAM_VALUE_ID] = v;
                    examTableRow[ColumnStringDeclarations.LOCATION_ID] = SkinLocationId;
                    examTableRow[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                    examTableRow["ASSESS_DT"] = DateTime.Now;
                    secondarySurveyService.InsertRow(examTableRow, TableStringDeclarations.PR_EXAM_NEGATIVE);
                }
            });

            allSkinNegativesecondarysurveyTable = secondarySurveyService.GetDataTable(
                   tableName: TableStringDeclarations.PR_EXAM_NEGATIVE,
                   parameters: new Dictionary<string, object>
                   {
                            { ColumnStringDeclarations.PRID, chartDetails.PRID },
                            { ColumnStringDeclarations.LOCATION_ID, SkinLocationId }
                   });
        }
        private void OnChangedPR_Exam_Skin(object sender, PropertyChangedEventArgs args)
        {
            // Each change starts its own thread, keyed by the table name, so the database work
            // runs off the calling thread; the highlight runs at once.
            new Thread(SaveTableRowThread).Start(PrExamSkin);
            skinViewModel.ChartModel.OnChangeHighlightProperty(sender, args, properties);
        }
        private void OnChangedPR_Exam_Negative_Skin(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SaveTableRowThread).Start(PrExamNegativeSkin);
            skinViewModel.ChartModel.OnChangeHighlightProperty(sender, args, properties);
        }
        private void OnChangedPR_Exam_Skin_Findings(object sender, PropertyChangedEventArgs args)
        {
            new Thread(SaveTableRowThread).Start(PrExamSkinFindings);
            skinViewModel.ChartModel.OnChangeHighlightProperty(sender, args, properties);
        }

        private void SaveTableRowThread(object obj)
        {
            // Only a thread that raises the shared count from 0 to 1 saves. A change that arrives
            // while another save is running starts a thread that does nothing but decrement.
            if (Interlocked.Increment(ref threadCount) == 1)
            {
                if (obj != null && obj.ToSafeString() == PrExamSkin)
                {
                    string newValue = _tables[PrExamSkin][ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString();
                    SaveSkinAssessment(newValue);
                }
                else if (obj != null && obj.ToSafeString() == PrExamNegativeSkin)
                {
                    string newValue = _tables[PrExamNegativeSkin][ColumnStringDeclarations.EXAM_VALUE_ID].ToSafeString();
                    SaveSkinNegAssessment(newValue);
                }
                else if (obj != null && obj.ToSafeString() == PrExamSkinFindings)
                {
                    // The assessment time and location are stamped on every findings save before
                    // the whole row is written.
                    _tables[PrExamSkinFindings]["ASSESS_DT"] = DateTime.Now;
                    _tables[PrExamSkinFindings]["EXAM_LOCATION_ID"] = SkinLocationId;

                    secondarySurveyService.SaveTableRow(
                    row: _tables[PrExamSkinFindings],
                    tableName: TableStringDeclarations.PR_EXAM_FINDINGS,
                    pkColumnName: ColumnStringDeclarations.SQL_PR_EXAM_FINDINGS_ID,
                   id: ColumnStringDeclarations.SQL_PR_EXAM_FINDINGS_ID);

                }
            }
            // Decrement runs whether or not this thread saved, so the count returns to zero once
            // all threads end.
            Interlocked.Decrement(ref threadCount);
        }

    }
}
