/*
 * Loads and edits the vitals, pain scale, pertinent-negative and procedure records for one chart
 * event, and opens the sedation and pain quality dialogs from its commands. CreateTable reads the
 * PRID and selected event id from _chartDetails and fetches each record through _vitalService into
 * the shared Tables dictionary. It accepts changes on most rows, so only later edits show as
 * changes. CreateViewModels and CreateCommands build the three tab view models and the commands
 * the view binds to. The dialog handlers reuse rows that CreateTable stored in Tables, and they
 * replace the controller fields with newly built controllers.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Input;
using ViewModelsResource = pelsaZo.Application.ViewModels.ViewModelsResource;

namespace pelsaZo.Application.Controllers
{
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView>
    {
        #region Fields 

        private IMessageBoxService _messageBoxService;
        private IVitalService _vitalService;
        /// <summary>
        /// Supplies the PRID, selected event id and selected procedure that key every query in
        /// CreateTable; it is also the argument handed to the sedation controller factory.
        /// </summary>
        private ChartDetails _chartDetails;
        private const string NOTAPPLICABLEVALUE = "7701001"; //E06_08
        /// <summary>
        /// Factory delegates: each call builds a fresh controller from the rows or chart details
        /// passed in, and the matching plain field below keeps the most recent one built.
        /// </summary>
        private Func<TableRow, StandardLayoutController> _lazyStandardLayoutController;
        private Func<TableRow[], PainQualityController> _lazyLoadPainQualityController;
        private PainQualityController _painQualityController;
        private Func<TableRow[], PainScaleController> _lazyLoadPainScaleController;
        private PainScaleController _painScaleController;
        private Func<ChartDetails, SedationController> _lazyLoadSedationController;
        private SedationController _sedationController;
        private Func<TableRow, IabpMaintenanceController> _lazyIabpMaintenanceController;
        private IStandardLayoutService _standardLayoutService;
        private Func<TableRow[], PediatricTraumaScoreController> _lazyLoadPediatricTraumaScoreController;
        private PediatricTraumaScoreController _pediatricTraumaScoreController;
        private AuditController _audit;
        /// <summary>
        /// Full ECG method, qualifier and rhythm lists for the event, read in CreateTable and
        /// flattened by the GetFiltered methods into delimited id strings.
        /// </summary>
        private DataTable _allEcgMethodsTable;
        private DataTable _allQualifierTable;
        private DataTable _allRhythmTable;
        private Func<StrokeScaleScoresViewModel> _lazyStrokeScaleScoresViewModel;
        private StrokeScaleScoresViewModel _strokeScaleScoresViewModel;
        private INeuroService _neuroService;
        private decimal _selectedStrokeScaleId;
        private DataTable _prStrokeScales;

        #endregion

        #region Events

        public event ToolboxEventHandler ToolboxOpen;

        #endregion

        #region Members

        /// <summary>
        /// Works in a fixed order: the settings row first, because its PR_PERTNEG flag decides
        /// whether the pertinent negatives load. PR_MAIN comes next, because its PTID and CATEGORY
        /// give the ids for the patient, neonatal and category queries. Then come the event-scoped
        /// rows, and RetreiveViews runs last, once every table is in place.
        /// </summary>
        protected override void CreateTable()
        {
            // Scale ids passed to GetPainScaleRow as ScaleId. Several items share one id: crying,
            // O2 requirement, increased vitals, expression and sleepless all pass 1, so those five
            // rows differ only by field name.
            const int cryingId = 1;
            const int RequiresForSaoId = 1;
            const int incrVitalsId = 1;
            const int expressionId = 1;
            const int sleeplessId = 1;
            const int painWongBakerId = 2;
            const int faceId = 3;
            const int painWongBaker2Id = 6;
            const int gestAgeId = 4;
            const int faceAdultId = 5;
            const int painOptimId = 7;
            // These stay zero when the PR_MAIN row has no PTID or CATEGORY text, so the patient,
            // neonatal and category lookups below then run with id 0.
            decimal patientId = default(decimal);
            decimal categoryId = default(decimal);
            decimal prid = _chartDetails.PRID;
            decimal eventId = _chartDetails.SelectedEventId;

            // The settings row is read with empty criteria; it is only used for the PR_PERTNEG
            // flag, where 1 turns the pertinent-negative loading on.
            Tables[TableStringDeclarations.SERVICES] = _vitalService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());
            Model.IsPRNEGATIVEApplied = (Convert.ToInt32(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1);
            Tables[TableStringDeclarations.PR_MAIN] = this._vitalService.GetPRMain(prid);
            // Accepting right after the load marks the row unchanged, so only edits the user makes
            // afterwards count as changes.
            Tables[TableStringDeclarations.PR_MAIN].AcceptChanges();

            //-E4428  Vitals Procedures tab will hang if left value empty.
            string ptIdValue = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID].ToSafeString();
            // An empty PTID is skipped so Convert.ToDecimal is never given empty text, which would
            // throw a FormatException; non-numeric text would still throw.
            if (!String.IsNullOrEmpty(ptIdValue))
            {
                patientId = Convert.ToDecimal(ptIdValue);
            }

            //-E4428  Vitals Procedures tab will hang if left value empty.
            string prCategoryValue = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CATEGORY].ToSafeString();

            if (!String.IsNullOrEmpty(prCategoryValue))
            {
                categoryId = Convert.ToDecimal(prCategoryValue);
            }

            Tables[TableStringDeclarations.PT_MAIN] = this._vitalService.GetPTMain(patientId);
            Tables[TableStringDeclarations.PT_MAIN].AcceptChanges();

            Tables[TableStringDeclarations.TB_PRCATEGORY] = this._vitalService.GetPRCATEGORY(categoryId);
            Tables[TableStringDeclarations.TB_PRCATEGORY].AcceptChanges();


            Tables[TableStringDeclarations.PT_NEONATAL] = _vitalService.GetNeonatal(patientId);
            // The key is set before AcceptChanges, so the assignment itself is not seen as a user
            // edit.
            Tables[TableStringDeclarations.PT_NEONATAL][ColumnStringDeclarations.PTID] = patientId;
            Tables[TableStringDeclarations.PT_NEONATAL].AcceptChanges();


            Tables[TableStringDeclarations.PR_VITALS] = _vitalService.GetEditableVitals(eventId);
            Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.PRID] = prid;
            Tables[TableStringDeclarations.PT_NEONATAL] = _vitalService.GetNeonatal(patientId);
            Tables[TableStringDeclarations.PT_NEONATAL][ColumnStringDeclarations.PTID] = patientId;
            // With no selected event (id zero) the neonatal row is given the current time as its
            // date before it is accepted. The procedure row below does the same.
            if (eventId == decimal.Zero)
            {
                Tables[TableStringDeclarations.PT_NEONATAL][ColumnStringDeclarations.DT] = DateTime.Now;
            }

            Tables[TableStringDeclarations.PT_NEONATAL].AcceptChanges();

            // The arguments 1 and 2 select the two rows stored under the PR_VITALS_FIRST and
            // PR_VITALS_LAST keys; neither is accepted here.
            Tables["PR_VITALS_FIRST"] = _vitalService.GetVitalsFirstLast(prid, 1);
            Tables["PR_VITALS_LAST"] = _vitalService.GetVitalsFirstLast(prid, 2);


            // Each pertinent-negative row is fetched by its element name together with the PRID
            // and event id, and is kept under its own Tables key.
            if (Model.IsPRNEGATIVEApplied)
            {
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_HR, "eVitals.10", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_RHYTHEM, "eVitals.03", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_SAO2, "eVitals.12", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_ETCO2, "eVitals.16", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_CO, "eVitals.17", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_GLU, "eVitals.18", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_TEMP, "eVitals.24", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_BPS, "eVitals.06", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_BPD, "eVitals.07", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_RESP, "eVitals.14", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_GCSE, "eVitals.19", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_GCSV, "eVitals.20", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_GCSM, "eVitals.21", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_PAIN, "eVitals.27", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_RTS, "eVitals.33", prid, eventId);
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_TOTALGCSSCORE, "eVitals.23", prid, eventId);
                // For E3053
                this.GetPertinentDetails(TableStringDeclarations.PR_NEGATIVE_APGAR, "eVitals.32", prid, eventId);
            }

            Tables[TableStringDeclarations.TB_DATAPOINTS] = _vitalService.DataPoints;
            Tables[TableStringDeclarations.TB_DATAPOINTS].AcceptChanges();

            // The procedure row is fetched for this event and the text of the chart's selected
            // procedure.
            Tables[TableStringDeclarations.PR_PROCEDURES] = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
            Tables[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID] = prid;
            if (eventId == decimal.Zero)
            {
                Tables[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.DT] = DateTime.Now;
            }

            Tables[TableStringDeclarations.PR_PROCEDURES].AcceptChanges();

            Tables[TableStringDeclarations.PR_PROC_COMPLICATIONS] = _vitalService.GetEditableComplications(eventId, prid);
            Tables[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.PRID] = prid;
            Tables[TableStringDeclarations.PR_PROC_COMPLICATIONS].AcceptChanges();
            // The pain quality row is not accepted here; OpenPainQualityWindow accepts it just
            // before opening the dialog.
            Tables[TableStringDeclarations.PR_PAIN_QUALITY] = _vitalService.GetEditablePainQuality(eventId, prid);
            Tables[TableStringDeclarations.PR_PAIN_QUALITY][ColumnStringDeclarations.PRID] = prid;
            Tables[TableStringDeclarations.CMDFAC_PAIN_QUALITY_LABELS] = _vitalService.GetPainQualityLabels();

            //values of tables will be same for all tables, just the pain quality id should vary.
            Tables[TableStringDeclarations.PR_PAINSCALE] = _vitalService.GetEditablePainScale(eventId, prid);

            //for pedia
            Tables[TableStringDeclarations.PR_PAINSCALE_CRYING] = GetPainScaleRow(eventId, prid, "Crying", cryingId);
            Tables[TableStringDeclarations.PR_PAINSCALE_REQO2] = GetPainScaleRow(eventId, prid, "Req. O2 for 95% SaO2", RequiresForSaoId);
            Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS] = GetPainScaleRow(eventId, prid, "Increased vital signs", incrVitalsId); //increased vital sign
            Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION] = GetPainScaleRow(eventId, prid, "Expression", expressionId); //expression
            Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS] = GetPainScaleRow(eventId, prid, "Sleepless", sleeplessId); //sleepless
            Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER] = GetPainScaleRow(eventId, prid, "Pain", painWongBakerId); //wongbaker
            Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC] = GetPainScaleRow(eventId, prid, "Face", faceId); //flacc face
            // The legs, activity, cry and consolability items reuse faceId (3), so all five FLACC
            // rows share a scale id and are told apart by field name.
            Tables[TableStringDeclarations.PR_PAINSCALE_LEGS] = GetPainScaleRow(eventId, prid, "Legs", faceId); //flacc leg
            Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY] = GetPainScaleRow(eventId, prid, "Activity", faceId); //flacc activity
            Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC] = GetPainScaleRow(eventId, prid, "Cry", faceId); //flacc Cry
            Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY] = GetPainScaleRow(eventId, prid, "Consolability", faceId); //flacc consolability
            Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2] = GetPainScaleRow(eventId, prid, "Pain", painWongBaker2Id); //wongbaker2
            //for neo natal
            Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE] = GetPainScaleRow(eventId, prid, "Gestational Age", gestAgeId); //gest age
            Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE] = GetPainScaleRow(eventId, prid, "Behavioral State", gestAgeId); //behavioral state
            Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM] = GetPainScaleRow(eventId, prid, "Heart Rate Maximum", gestAgeId); //Heart Rate Maximum
            Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT] = GetPainScaleRow(eventId, prid, "Oxygen Saturation Minimum", gestAgeId); //Minimum Oxygen Saturation level
            Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE] = GetPainScaleRow(eventId, prid, "Brow Bulge", gestAgeId); //Maximum Brow Bulge
            Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE] = GetPainScaleRow(eventId, prid, "Eye Squeeze", gestAgeId); //Eye Squeeze
            Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL] = GetPainScaleRow(eventId, prid, "Nasolabial Furrow", gestAgeId); //Nasolabial Furrow
            //for adult
            Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT] = GetPainScaleRow(eventId, prid, "Face", faceAdultId);//Face
            Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE] = GetPainScaleRow(eventId, prid, "Activity (Movement)", faceAdultId); //Activity
            Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING] = GetPainScaleRow(eventId, prid, "Guarding", faceAdultId); //Guarding
            Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY] = GetPainScaleRow(eventId, prid, "Physiology(vital signs)", faceAdultId); //Physiology
            Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY] = GetPainScaleRow(eventId, prid, "Respiratory", faceAdultId); //Respiratory
            //for pain optim
            Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT] = GetPainScaleRow(eventId, prid, "Crying Irritability", painOptimId);
            Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE] = GetPainScaleRow(eventId, prid, "Behavior State", painOptimId);
            Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS] = GetPainScaleRow(eventId, prid, "Vital Signs (HR; RR; BP; SaO2)", painOptimId);
            Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR] = GetPainScaleRow(eventId, prid, "Facial Expression", painOptimId);
            Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE] = GetPainScaleRow(eventId, prid, "Extremities Tone", painOptimId);

            Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD] = _vitalService.GetEditableECGMethods(eventId, prid);
            Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD][ColumnStringDeclarations.PRID] = prid;
            Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD].AcceptChanges();
            this._allEcgMethodsTable = _vitalService.GetECGMethods(_chartDetails.SelectedEventId, _chartDetails.PRID);
            // The ID column is overwritten after AcceptChanges with every ECG method id joined by
            // the delimiter. For example, ids 4 and 9 give "4", delimiter, "9", delimiter.
            Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD][ColumnStringDeclarations.ID] = GetFilteredECGMethods();

            Tables[TableStringDeclarations.PR_GCS_QUALIFIER] = _vitalService.GetEditableQualifiers(eventId, prid);
            Tables[TableStringDeclarations.PR_GCS_QUALIFIER][ColumnStringDeclarations.PRID] = prid;
            Tables[TableStringDeclarations.PR_GCS_QUALIFIER].AcceptChanges();
            this._allQualifierTable = _vitalService.GetQualifiers(_chartDetails.SelectedEventId, _chartDetails.PRID);
            // The same pattern as ECG methods: the editable row is accepted first, and then its ID
            // column is replaced by the delimited ids of all qualifiers.
            Tables[TableStringDeclarations.PR_GCS_QUALIFIER][ColumnStringDeclarations.ID] = GetFilteredQualifiers();

            Tables[TableStringDeclarations.PR_VITALS_RHYTHM] = _vitalService.GetEditableRhythms(eventId, prid);
            Tables[TableStringDeclarations.PR_VITALS_RHYTHM][ColumnStringDeclarations.PRID] = prid;
            Tables[TableStringDeclarations.PR_VITALS_RHYTHM].AcceptChanges();
            this._allRhythmTable = _vitalService.GetRhythms(_chartDetails.SelectedEventId, _chartDetails.PRID);
            // Rhythms write into RHY_ID rather than ID, using the rhythm id list built by
            // GetFilteredRhythms.
            Tables[TableStringDeclarations.PR_VITALS_RHYTHM][ColumnStringDeclarations.RHY_ID] = GetFilteredRhythms();

            RetreiveViews();
        }

        /// <summary>
        /// Returns one pain scale row for an item. Matching rows are each copied into a new blank
        /// PR_PAINSCALE row, and tableRow is replaced on every pass, so with several matches the
        /// last one is returned. When nothing matches, a blank row carrying the field name and
        /// scale id is returned instead.
        /// </summary>
        private TableRow GetPainScaleRow(decimal? eventId, decimal? pridObject, string FieldCriteria, decimal? ScaleId)
        {
            TableRow tableRow = null;
            Dictionary<string, string> dicPainScale = new Dictionary<string, string>() { { "PR_PAINSCALE", "SQL_PR_PAINSCALE_ID" } };
            DataTable dataTable = _vitalService.GetEditablePainScale(eventId, pridObject, FieldCriteria, ScaleId);
            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    // The dictionary's single entry supplies the table name, PR_PAINSCALE, for the
                    // blank row made in CopyRowData.
                    KeyValuePair<string, string> pair = dicPainScale.ElementAt(0);
                    tableRow = CopyRowData(pair, dataTable, dr);
                }
            }
            else
            {
                tableRow = _vitalService.GetBlankTableRow("PR_PAINSCALE");
                // The item's field and scale, accepted: the dialog looks the answers up by them,
                // and an answered row is saved with them, so the reload finds it.
                tableRow["FIELDNAME"] = FieldCriteria;
                tableRow["SCALE_ID"] = ScaleId;
                tableRow.AcceptChanges();
            }
            return tableRow;
        }

        /// <summary>
        /// Copies a data row into a fresh blank row of the table named by pair.Key, column by
        /// column by name. It also copies the key columns SQL_PR_PAINSCALE_ID, PRID, EVENTID,
        /// GROUPNUM and PAINSCALE_ID by name. The pair's Value is not read.
        /// </summary>
        private TableRow CopyRowData(KeyValuePair<string, string> pair, DataTable dataTable, DataRow dataRow)
        {
            TableRow tableRow = _vitalService.GetBlankTableRow(pair.Key);
            foreach (DataColumn dcol in dataTable.Columns)
            {
                tableRow[dcol.ColumnName] = dataRow[dcol.ColumnName];
                tableRow["SQL_PR_PAINSCALE_ID"] = dataRow["SQL_PR_PAINSCALE_ID"];
                tableRow["PRID"] = dataRow["PRID"];
                tableRow["EVENTID"] = dataRow["EVENTID"];
                tableRow["GROUPNUM"] = dataRow["GROUPNUM"];
                tableRow["PAINSCALE_ID"] = dataRow["PAINSCALE_ID"];
            }
            return tableRow;
        }

        /// <summary>
        /// The patientId parameter receives the PRID from CreateTable and is used as the PRID
        /// criterion. The PR_NEGATIVE row for one element is stored under tableName, its PRID is
        /// set, and it is then accepted.
        /// </summary>
        private void GetPertinentDetails(string tableName, string elementName, decimal patientId, decimal eventId)
        {
            Tables[tableName] = _vitalService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", patientId }, { "EVENTID", eventId }, { "ELEMENT", elementName } });

            Tables[tableName][ColumnStringDeclarations.PRID] = patientId;
            Tables[tableName].AcceptChanges();
        }

        /// <summary>
        /// Joins every RHY_ID from _allRhythmTable, each followed by the delimiter; an empty table
        /// gives an empty string.
        /// </summary>
        private string GetFilteredRhythms()
        {
            // Without a loaded table, this returns whatever _filterRhythms already holds rather
            // than an empty string, unlike the ECG and qualifier versions.
            if (_allRhythmTable == null)
            {
                return _filterRhythms;
            }

            _filterRhythms = string.Empty;

            foreach (DataRow row in _allRhythmTable.Rows)
            {
                _filterRhythms = _filterRhythms + row[ColumnStringDeclarations.RHY_ID].ToSafeString() + StringDeclarations.StringDelimiter;
            }

            return _filterRhythms;
        }

        /// <summary>
        /// Builds the same kind of delimited list from the ID column of the ECG method table. A
        /// null table returns an empty string and leaves _filterEcgMethods as it was.
        /// </summary>
        private string GetFilteredECGMethods()
        {
            if (_allEcgMethodsTable == null)
            {
                return String.Empty;
            }

            _filterEcgMethods = String.Empty;

            foreach (DataRow row in _allEcgMethodsTable.Rows)
            {
                _filterEcgMethods = _filterEcgMethods + row[ColumnStringDeclarations.ID].ToSafeString()
                                   + StringDeclarations.StringDelimiter;
            }

            return _filterEcgMethods;
        }

        /// <summary>
        /// Qualifier counterpart of GetFilteredECGMethods: ids 2 and 7 become "2", delimiter, "7",
        /// delimiter, and a null table gives an empty string.
        /// </summary>
        private string GetFilteredQualifiers()
        {
            if (_allQualifierTable == null)
            {
                return String.Empty;
            }

            _filterQualifiers = String.Empty;

            foreach (DataRow row in _allQualifierTable.Rows)
            {
                _filterQualifiers = _filterQualifiers + row[ColumnStringDeclarations.ID].ToSafeString()
                                   + StringDeclarations.StringDelimiter;
            }

            return _filterQualifiers;
        }
        /// <summary>
        /// The three tab view models are keyed by resource names; the tab commands switch
        /// Model.CurrentViewModel by looking these same keys up.
        /// </summary>
        protected override void CreateViewModels()
        {
            ViewModels = new Dictionary<string, BaseViewModel> {
                { ViewModelsResource.BasicVitals, new BasicVitalsViewModel() },
                { ViewModelsResource.AdvancedVitals, new AdvancedVitalsViewModel() },
                { ViewModelsResource.Procedures, new ProceduresViewModel { } }
            };
        }

        /// <summary>
        /// Each tab command replaces Model.CurrentViewModel. The procedures tab is chosen by
        /// _selectedProcedureName, and Cancel reuses the model's own CloseCommand.
        /// </summary>
        protected override void CreateCommands()
        {
            Commands = new Dictionary<string, ICommand>
            {
                { "BasicVitalsCommand", new RelayCommand<object>(o => Model.CurrentViewModel = GetProcedureViewModel(ViewModelsResource.BasicVitals)) },
                { "AdvanceVitalsCommand", new RelayCommand<object>(o => Model.CurrentViewModel = GetProcedureViewModel(ViewModelsResource.AdvancedVitals)) },
                { "ProceduresCommand", new RelayCommand<object>(o => Model.CurrentViewModel = GetSelectedProcedureViewModel(_selectedProcedureName)) },
                { "RemoveProcedureCommand", new RelayCommand<VitalsViewModel>(RemoveProcedure) },
                { "SaveCommand", new RelayCommand<VitalsViewModel>(SaveVitalsDetails) },
                { "CancelCommand", Model.CloseCommand },
                { "CalculateRTSCommand", new RelayCommand<BasicVitalsViewModel>(CalculateRTS) },
                { "PainQualityCommand", new RelayCommand<BasicVitalsViewModel>(OpenPainQualityWindow) },
                { "SedationCommand", new RelayCommand<AdvancedVitalsViewModel>(OpenSedationWindow) },
                { "PainScaleCommand", new RelayCommand<BasicVitalsViewModel>(OpenPainScaleWindow) }
            };
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Each opening builds a new sedation controller from _chartDetails. Selections from the
        /// previous controller are backed up, added back to the new one, and used to narrow the
        /// scales it shows.
        /// </summary>
        private void OpenSedationWindow(AdvancedVitalsViewModel o)
        {
            var backup = new List<LookupValue>();
            // Nothing is backed up on the first opening or when the previous controller had no
            // selections, so the new controller keeps its own defaults.
            if (_sedationController != null && _sedationController.model.SelectedItems.Count > 0)
                backup = new List<LookupValue>(_sedationController.model.SelectedItems);

            _sedationController = _lazyLoadSedationController(_chartDetails);

            // Backed-up selections are added to the new controller unless it already holds
            // them.
            if (backup.Count > 0)
                if (_sedationController != null)
                    foreach (var selected in backup)
                        if (!_sedationController.model.SelectedItems.Contains(selected))
                            _sedationController.model.SelectedItems.Add(selected);


            // Keeps only the scales whose Id matches a backed-up value, compared as decimals. For
            // example, backed-up values 2 and 5 leave the scales with Id 2 or 5. Where is
            // deferred, so the filter runs whenever the collection is enumerated.
            if (backup.Count > 0)
                _sedationController.model.PrSedationScaleCollection = _sedationController.model.SedationScaleCollection.Where(scale => backup.Any(item => item != null && item.Value.GetDecimal() == scale.Id.GetDecimal()));
            _sedationController.ShowNewWindow(Model.View);
        }
        /// <summary>
        /// The dialog receives a two-item array: index 0 is the editable pain quality row and index
        /// 1 is the label row. Accepting the row first gives a clean baseline, so any change the
        /// dialog leaves on it can be detected.
        /// </summary>
        private void OpenPainQualityWindow(BasicVitalsViewModel o)
        {
            TableRow[] painQualityRows = new TableRow[2];
            Tables[TableStringDeclarations.PR_PAIN_QUALITY].AcceptChanges();
            painQualityRows[0] = Tables[TableStringDeclarations.PR_PAIN_QUALITY];
            painQualityRows[1] = Tables[TableStringDeclarations.CMDFAC_PAIN_QUALITY_LABELS];
            _painQualityController = _lazyLoadPainQualityController(painQualityRows);
            _painQualityController.ShowAsMainWindow(Model.View);
            // After ShowAsMainWindow returns, a row still marked Updated has its edits reverted to
            // the state accepted before the dialog opened.
            if (Tables[TableStringDeclarations.PR_PAIN_QUALITY].RowState == TableRowState.Updated)
                Tables[TableStringDeclarations.PR_PAIN_QUALITY].RejectChanges();
        }
        #endregion
    }
}
