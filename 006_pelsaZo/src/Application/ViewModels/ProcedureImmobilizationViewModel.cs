/*
 * Loads an immobilization procedure for the chart's selected event, along with its site,
 * assessment and complication rows, into editable table rows. It builds the lookup lists and
 * checkbox and selection bindings for them, and on save writes the procedure back and syncs the
 * child rows. The constructor's order matters: RegisterTables must run first, because the lookups,
 * properties, attached lookups and ShowHideControls all read rows from TablesRequired.
 * Multi-select choices are held as one delimited string per row. At save, that string is compared
 * with the full tables loaded at startup to decide which site and assessment rows to delete and
 * which to insert. The action list in FIELD3 uses ';' while editing and ',' only for the procedure
 * save itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Text;
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System.Linq;
using System.ComponentModel;

namespace pelsaZo.Application.ViewModels
{
    public class ProcedureImmobilizationViewModel : ProcedureBaseViewModel
    {
        /// <summary>
        /// Complication value written by GetComplicationDefaultValue when the services row's
        /// PR_COMPLICATION_DEFAULT setting is 1.
        /// </summary>
        private const int _compValue = 4500;

        #region Private Member
        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;

        /// <summary>
        /// Full sets of rows that existed when the view model was built. They are filled once in
        /// RegisterTables and used in SaveProcedure as the "before" state when diffing against the
        /// current selections.
        /// </summary>
        private DataTable _allComplicationsTable;
        private DataTable _allSiteTable;
        private DataTable _allAssessmentTable;
        #endregion

        /// <summary>
        /// Set only by ShowHideControls; raises change notification so the code selector's
        /// visibility follows it.
        /// </summary>
        private bool _isImmobilizationCodeVisible;
        public bool IsImmobilizationCodeVisible
        {
            get { return _isImmobilizationCodeVisible; }
            set
            {
                _isImmobilizationCodeVisible = value;
                RaisePropertyChanged("IsImmobilizationCodeVisible");
            }
        }
        /// <summary>
        /// Each key maps to itself. RegisterLookups upper-cases both the key and the value, so the
        /// entries are case-insensitive in effect.
        /// </summary>
        private readonly Dictionary<string, string> _lookupsRequired = new Dictionary<string, string>
        {
            { LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.COMPLICATIONS },
            { LookupStringDeclarations.RESPONSE, LookupStringDeclarations.RESPONSE },
            { LookupStringDeclarations.IMMOBSITE, LookupStringDeclarations.IMMOBSITE },
            { LookupStringDeclarations.IMMOBASSESSMENT, LookupStringDeclarations.IMMOBASSESSMENT },
            { LookupStringDeclarations.IMMOBACTIONS, LookupStringDeclarations.IMMOBACTIONS },
            { LookupStringDeclarations.IMMOBILIZATIONACTION, LookupStringDeclarations.IMMOBILIZATIONACTION },
            { LookupStringDeclarations.IMMOBILIZATIONPROCODE, LookupStringDeclarations.IMMOBILIZATIONPROCODE },
            { LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.ROLEPERFORMED }
        };

        /// <summary>
        /// Items currently picked in the action list, mirroring the ACTIONVALUE property of the
        /// PR_PROCEDURES dynamic model.
        /// </summary>
        private ObservableCollection<object> _selectedAction = new ObservableCollection<object>();
        /// <summary>
        /// The SelectedAction setter writes back to ACTIONVALUE only while this is true. It is
        /// cleared while the collection is being refilled from ACTIONVALUE, so the refill does not
        /// echo back into the model.
        /// </summary>
        private bool _isNeedToChangeProperty = true;

        public ProcedureImmobilizationViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // RegisterAttachedLookup binds to lookups by name, so it must follow RegisterLookups,
            // which in turn needs the PR_PROCEDURES row loaded by RegisterTables.
            RegisterTables();
            RegisterLookups();
            RegisterProperties();
            RegisterAttachedLookup();

            ShowHideControls();

            _isNeedToChangeProperty = false;
            // Seeds the selection from ACTIONVALUE. This works only once RegisterAttachedLookup
            // has created that property over FIELD3.
            _selectedAction.AddRange(Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).GetValue<System.Collections.IEnumerable>("ACTIONVALUE") as IEnumerable<object>);
            _isNeedToChangeProperty = true;
        }

        /// <summary>
        /// Sequence: put FIELD3 into comma form, reapply the complication default if the user left
        /// it empty, and take EVENTID and DT from the vitals row. Then build the comment and save
        /// the procedure. After that, restore FIELD3 to ';' form and save complications. Finally,
        /// diff the site and assessment selections against the startup tables.
        /// </summary>
        public override void SaveProcedure(object vitalsTable)
        {
            SetImmobilizationActionValue();
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            // The argument must be a TableRow; the next two lines read EVENTID and DT from it.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PROCEDURE] = StringDeclarations.Immobilization;
            // Stored comment is the user's text, a space, then the generated summary. For example,
            // "patient calm" and "Splint applied" give "patient calm Splint applied". An empty
            // user comment leaves a leading space.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = string.Format("{0} {1}",
                                                                                                                      TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.USER_COMMENTS].ToSafeString(),
                                                                                                                      CommentGenerator.GetImmobilizationComment(TablesRequired[TableStringDeclarations.PR_PROCEDURES],
                                                                                                                      TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS],
                                                                                                                      TablesRequired[TableStringDeclarations.PR_IMMOB_SITE],
                                                                                                                      TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT]));
            _vitalService.SaveVitals(TablesRequired[TableStringDeclarations.PR_PROCEDURES], TableStringDeclarations.PR_PROCEDURES,
                                     ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // Returns FIELD3 to the ';' form used while editing, since the view model stays bound
            // after saving.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3]
                .ToSafeString()
                .Replace(",", ";");

            // Splits the complication values taken from the startup complication rows, dropping
            // empty pieces, and passes them with that table to the base class's
            // SaveComplicationsDetails.
            var complicationList = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION)
                .Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            
            SaveComplicationsDetails(complicationList, _allComplicationsTable, _vitalService);

            // Current site selection, held in the edit row's ID column as a delimited string. With
            // IDs 3 and 7 and the trailing delimiter that GetAllSite appends, the split gives
            // ["3","7"].
            var sites = TablesRequired[TableStringDeclarations.PR_IMMOB_SITE][ColumnStringDeclarations.ID].ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            // Site rows are keyed by the procedure's PRID and EVENTID. These are copied only after
            // the procedure row has been passed to SaveVitals.
            TablesRequired[TableStringDeclarations.PR_IMMOB_SITE][ColumnStringDeclarations.PRID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID];
            TablesRequired[TableStringDeclarations.PR_IMMOB_SITE][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID];
            // Deletes each startup site whose ID is no longer selected. The single edit row is
            // reused: it is loaded with that row's database id and ID before each
            // DeleteImmobilizationSite call.
            _allSiteTable.Rows.Cast<DataRow>().ForEach(r => 
            {
                if (sites.Count(n => n == r[ColumnStringDeclarations.ID].ToSafeString()) == 0 && r[ColumnStringDeclarations.SQL_PR_IMMOB_SITE_ID] != null)
                {
                    TablesRequired[TableStringDeclarations.PR_IMMOB_SITE][ColumnStringDeclarations.SQL_PR_IMMOB_SITE_ID] = r[ColumnStringDeclarations.SQL_PR_IMMOB_SITE_ID];
                    TablesRequired[TableStringDeclarations.PR_IMMOB_SITE][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                    _vitalService.DeleteImmobilizationSite(TablesRequired[TableStringDeclarations.PR_IMMOB_SITE]);
                }
            });

            // Inserts each selected ID that is absent from the startup table. Nulling the database
            // id marks the row as new. For example, startup {3,7} and selection {7,9} delete 3,
            // insert 9 and leave 7 alone.
            sites.ForEach(v =>
            {
                if (_allSiteTable.Rows.Cast<DataRow>().Count(r => r[ColumnStringDeclarations.ID].ToSafeString() == v) == 0)
                {
                    TablesRequired[TableStringDeclarations.PR_IMMOB_SITE][ColumnStringDeclarations.ID] = v;
                    TablesRequired[TableStringDeclarations.PR_IMMOB_SITE][ColumnStringDeclarations.SQL_PR_IMMOB_SITE_ID] = null;

                    _vitalService.InsertImmobilizationSite(TablesRequired[TableStringDeclarations.PR_IMMOB_SITE]);
                }
            });

            // Assessments follow the same delete-then-insert diff as sites, using their own ID
            // string, startup table and service calls.
            var assessments = TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT][ColumnStringDeclarations.ID].ToSafeString().Split(new[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT][ColumnStringDeclarations.PRID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID];
            TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT][ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.EVENTID];
            _allAssessmentTable.Rows.Cast<DataRow>().ForEach(r =>
            {
                if (assessments.Count(n => n == r[ColumnStringDeclarations.ID].ToSafeString()) == 0 && r[ColumnStringDeclarations.SQL_PR_IMMOB_ASSESSMENT_ID] != null)
                {
                    TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT][ColumnStringDeclarations.SQL_PR_IMMOB_ASSESSMENT_ID] = r[ColumnStringDeclarations.SQL_PR_IMMOB_ASSESSMENT_ID];
                    TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT][ColumnStringDeclarations.ID] = r[ColumnStringDeclarations.ID];
                    _vitalService.DeleteImmobilizationAssessment(TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT]);
                }
            });

            assessments.ForEach(v =>
            {
                if (_allAssessmentTable.Rows.Cast<DataRow>().Count(r => r[ColumnStringDeclarations.ID].ToSafeString() == v) == 0)
                {
                    TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT][ColumnStringDeclarations.ID] = v;
                    TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT][ColumnStringDeclarations.SQL_PR_IMMOB_ASSESSMENT_ID] = null;

                    _vitalService.InsertImmobilizationAssessment(TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT]);
                }
            });
        }

        /// <summary>
        /// Reverts the four edit rows to the values they had at their last AcceptChanges in
        /// RegisterTables. The services and vitals rows are left as they are, and the result is
        /// always true.
        /// </summary>
        public override bool RemoveProcedure()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT].RejectChanges();
            TablesRequired[TableStringDeclarations.PR_IMMOB_SITE].RejectChanges();
            return true;
        }

        /// <summary>
        /// Each edit row gets PRID and then AcceptChanges, so later RejectChanges calls return to
        /// these loaded values. The joined ID strings and the complication value are assigned after
        /// that point.
        /// </summary>
        protected override void RegisterTables()
        {
            var prId = _chartDetails.PRID;
            var selectedEventId = _chartDetails.SelectedEventId;
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());

            // PR_IMMOB_SITE + ID
            TablesRequired[TableStringDeclarations.PR_IMMOB_SITE] = _vitalService.GetEditableImmobilizationSite(selectedEventId, prId);
            TablesRequired[TableStringDeclarations.PR_IMMOB_SITE][ColumnStringDeclarations.PRID] = prId;
            TablesRequired[TableStringDeclarations.PR_IMMOB_SITE].AcceptChanges();

            // Keeps the complete site table so SaveProcedure can tell existing rows from new
            // selections.
            _allSiteTable = _vitalService.GetImmobilizationSite(selectedEventId, prId);
            // Puts all existing site IDs into the edit row as one delimited string, which is what
            // the SITEVALUE multi-select binding reads.
            TablesRequired[TableStringDeclarations.PR_IMMOB_SITE][ColumnStringDeclarations.ID] = GetAllSite();

            // PR_IMMOB_ASSESSMENT + ID
            TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT] = _vitalService.GetEditableImmobilizationAssessment(selectedEventId, prId);
            TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT][ColumnStringDeclarations.PRID] = prId;
            TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT].AcceptChanges();

            _allAssessmentTable = _vitalService.GetImmobilizationAssessment(selectedEventId, prId);
            TablesRequired[TableStringDeclarations.PR_IMMOB_ASSESSMENT][ColumnStringDeclarations.ID] = GetAllAssessment();

            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(selectedEventId, _chartDetails.SelectedProcedure.ToSafeString());
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prId;

            // An event id of 0 is treated as a new event, and its time defaults to now.
            if (selectedEventId == 0)
                TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;

            // Converts stored commas to ';' before AcceptChanges, so the converted text becomes
            // the row's baseline.
            TablesRequired[TableStringDeclarations.PR_PROCEDURES]["FIELD3"] = TablesRequired[TableStringDeclarations.PR_PROCEDURES]["FIELD3"].ToSafeString().Replace(",", ";");
            TablesRequired[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();
            // Replaces the services row fetched at the start of this method with the service's
            // Services row. ShowHideControls and GetComplicationDefaultValue read from this row.
            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(selectedEventId, prId);
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prId;
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();

            _allComplicationsTable = _vitalService.GetComplications(_chartDetails.SelectedEventId, _chartDetails.PRID);
            var complicationsTable = ProcedureHelpers.GetTableColumnConcatenatedString(_allComplicationsTable, ColumnStringDeclarations.COMPLICATION);
            // When no complications exist yet, the field starts with the service-configured
            // default, or empty if none is configured.
            TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = string.IsNullOrEmpty(complicationsTable)
                                                                                                                      ? GetComplicationDefaultValue()
                                                                                                                      : complicationsTable;

            // Registers every row as a property on Tables only after all rows are in place. The
            // bindings in RegisterAttachedLookup and RegisterProperties go through these
            // properties.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        /// <summary>
        /// Lookups are fetched into LookupsRequired but published to Lookups only when a
        /// PR_PROCEDURES row was loaded. If it is null, no lookup properties exist.
        /// </summary>
        protected override void RegisterLookups()
        {
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l.Key.ToUpper(), new ObservableCollection<object>(_lookupService.GetLookupFor(l.Value.ToUpper()))));
            // OPTION starts with a blank entry whose value is null, so FIELD1 can be cleared.
            LookupsRequired.Add("OPTION", new ObservableCollection<object>
                {
                    new LookupValue { Display = "", Value = null },
                    new LookupValue { Display = "Applied", Value = "Applied" },
                    new LookupValue { Display = "Assessed", Value = "Assessed" } 
                });
            
            if (TablesRequired[TableStringDeclarations.PR_PROCEDURES] != null)
            {
                LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
                // AUTHORIZATION starts with a blank entry, then the lookup filtered by this
                // procedure's PRID, then every row from the authorization table ordered by name.
                LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue { Display = "", Value = null } });
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION,
                                                                                                                                                   TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
                LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(_lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));

                LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
            }
        }

        protected override void RegisterCommands()
        {
        }

        /// <summary>
        /// Assigning a new collection also pushes it into ACTIONVALUE, unless a refill is in
        /// progress. Change notification is raised in either case.
        /// </summary>
        public ObservableCollection<object> SelectedAction
        {
            get { return _selectedAction; }
            set
            {
                _selectedAction = value;
                if (_isNeedToChangeProperty)
                    Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).SetValue<System.Collections.IEnumerable>("ACTIONVALUE", _selectedAction);

                RaisePropertyChanged("SelectedAction");
            }
        }

        /// <summary>
        /// Each action checkbox is a computed property over one PR_PROCEDURES column. It reads as
        /// checked when that column is non-empty. Checking writes the column's own name into it,
        /// and unchecking writes null. For example, setting IsKedChecked to true makes KED equal
        /// "KED". Reads go to the TablesRequired row, while writes go through the Tables dynamic
        /// model.
        /// </summary>
        protected override void RegisterProperties()
        {
            Func<string, bool> isControlChecked = columnName => !string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROCEDURES][columnName].ToSafeString());
            Func<bool, string, bool> setActionValue = (isChecked, columnName) =>
                {
                    if (isChecked)
                        Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).SetValue<string>(columnName, columnName);
                    else
                        Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).SetValue<string>(columnName, null);

                    // Constant result, needed only to fit the Func signature that the setter
                    // lambdas pass through.
                    return true;
                };

            Properties.Property("IsLbbChecked", () => isControlChecked("LBB"), s => setActionValue(s, "LBB"));
            Properties.Property("IsPidChecked", () => isControlChecked("PID"), s => setActionValue(s, "PID"));
            Properties.Property("IsCidChecked", () => isControlChecked("CID"), s => setActionValue(s, "CID"));
            Properties.Property("IsTractionChecked", () => isControlChecked("Traction"), s => setActionValue(s, "Traction"));
            Properties.Property("IsCollarChecked", () => isControlChecked("Collar"), s => setActionValue(s, "Collar"));
            Properties.Property("IsSplintChecked", () => isControlChecked("Splint"), s => setActionValue(s, "Splint"));
            Properties.Property("IsKedChecked", () => isControlChecked("KED"), s => setActionValue(s, "KED"));
            Properties.Property("IsMastChecked", () => isControlChecked("MAST"), s => setActionValue(s, "MAST"));
            Properties.Property("IsSbbChecked", () => isControlChecked("SBB"), s => setActionValue(s, "SBB"));
            Properties.Property("IsMastInfChecked", () => isControlChecked("MAST_I"), s => setActionValue(s, "MAST_I"));
            Properties.Property("IsSpineChecked", () => isControlChecked("Spine"), s => setActionValue(s, "Spine"));
            Properties.Property("IsRestraintsChecked", () => isControlChecked("Restraints"), s => setActionValue(s, "Restraints"));
            Properties.Property("IsPharmalogicalChecked", () => isControlChecked("Pharmalogical"), s => setActionValue(s, "Pharmalogical"));
        }

        protected override void RegisterAttachedLookup()
        {
            // Watches FIELD3 so that any change to the stored action list rebuilds SelectedAction
            // through OnChangedAction.
            AddWeakEventListener(TablesRequired[TableStringDeclarations.PR_PROCEDURES], OnChangedAction, "FIELD3");
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "IMMOBILIZATIONCODEVALUE", LookupStringDeclarations.IMMOBILIZATIONPROCODE, ColumnStringDeclarations.NEMSIS3);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            // Multi-select bindings store the chosen lookup values as one delimited string in the
            // named column, the form that SaveProcedure splits later.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "OPTIONVALUE", "OPTION", ColumnStringDeclarations.FIELD1);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_IMMOB_SITE, "SITEVALUE", LookupStringDeclarations.IMMOBSITE, ColumnStringDeclarations.ID);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_IMMOB_ASSESSMENT, "ASSESSMENTVALUE", LookupStringDeclarations.IMMOBASSESSMENT, ColumnStringDeclarations.ID);
            // ACTIONVALUE is the property that the constructor, OnChangedAction and the
            // SelectedAction setter read and write.
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROCEDURES, "ACTIONVALUE", LookupStringDeclarations.IMMOBILIZATIONACTION, ColumnStringDeclarations.FIELD3);
        }

        /// <summary>
        /// Refills the existing SelectedAction collection in place, so its instance does not change
        /// and no SelectedAction property-change event is raised.
        /// </summary>
        private void OnChangedAction(object sender, PropertyChangedEventArgs args)
        {
            _isNeedToChangeProperty = false;
            SelectedAction.Clear();
            _selectedAction.AddRange(Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).GetValue<System.Collections.IEnumerable>("ACTIONVALUE") as IEnumerable<object>);
            _isNeedToChangeProperty = true;
        }

        /// <summary>
        /// Switches the action separators just before the procedure save. For example, "LBB;KED"
        /// becomes "LBB,KED". SaveProcedure converts the value back after saving.
        /// </summary>
        private void SetImmobilizationActionValue()
        {
            TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3]
                .ToSafeString()
                .Replace(";", ",");
        }

        private void ShowHideControls()
        {
            // The code selector is shown only when the services flag is exactly "1" and the code
            // lookup has more than one entry. Text such as " 1" or a single-entry lookup hides it.
            if (TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1" && _lookupService.GetLookupFor(LookupStringDeclarations.IMMOBILIZATIONPROCODE).Count() > 1)
                IsImmobilizationCodeVisible = true;
            else
                IsImmobilizationCodeVisible = false;
        }

        /// <summary>
        /// Joins all startup site IDs, appending the delimiter after each one, including the last.
        /// Rows 3 and 7 give "3", delimiter, "7", delimiter. An empty table gives an empty string.
        /// </summary>
        private string GetAllSite()
        {
            var sb = new StringBuilder();
            foreach (DataRow r in _allSiteTable.Rows)
            {
                sb.Append(r[ColumnStringDeclarations.ID].ToSafeString());
                sb.Append(StringDeclarations.StringDelimiter);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same join as GetAllSite, over the startup assessment rows.
        /// </summary>
        private string GetAllAssessment()
        {
            var sb = new StringBuilder();
            foreach (DataRow r in _allAssessmentTable.Rows)
            {
                sb.Append(r[ColumnStringDeclarations.ID].ToSafeString());
                sb.Append(StringDeclarations.StringDelimiter);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns _compValue as text when the services PR_COMPLICATION_DEFAULT value is present
        /// and converts to 1. Otherwise it returns an empty string. A non-numeric value such as "Y"
        /// makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        private string GetComplicationDefaultValue()
        {
            string defaultvalue = string.Empty;
            var complicationsdefault = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
            if (!string.IsNullOrEmpty(complicationsdefault.ToSafeString()) && Convert.ToInt32(complicationsdefault) == 1)
            {
                defaultvalue = _compValue.ToSafeString();
            }
            return defaultvalue;
        }
    }
}
