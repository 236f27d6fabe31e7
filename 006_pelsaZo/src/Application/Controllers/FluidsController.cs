/*
 * Drives a fluids charting screen by loading database rows for a chart, exposing them on a
 * FluidsViewModel and saving them back as the user edits. AttachModel must run before anything
 * else. It fills the tables and lookups dictionaries, publishes them on the view model, and then
 * builds per-item intake and output rows in AttachTable. Change listeners registered there route
 * edits to OnValueChanged, which saves the main fluids row, or to OnTableChanged, which saves one
 * per-item row. AddPropertyForComboBox lets combo boxes read and write a raw column through lookup
 * entries, and DefaultCommand resets the fluids values.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data;
namespace pelsaZo.Application.Controllers
{
    #pragma warning disable CA1822
    /// <summary>
    /// Holds the raw rows in its own dictionaries while the view model sees the same rows through
    /// dynamic properties, so both views stay in step.
    /// </summary>
    public class FluidsController : Framework.Controller
    {
        #region Instance Variables
        private ChartDetails chartDetails;
        private IFluidsService fluidsService;
        private ILookupService lookupService;
        private FluidsViewModel fluidsViewModel;

        /// <summary>
        /// Raw rows keyed by table name; the combo box getters and setters read and write these
        /// directly rather than going through the view model.
        /// </summary>
        private Dictionary<string, TableRow> tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Lookup lists keyed by lookup name; AddPropertyForComboBox resolves its lookupType
        /// against these keys.
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> lookups = new Dictionary<string, ObservableCollection<object>>();
        /// <summary>
        /// Passed to the chart model when a change is highlighted; nothing in this class adds to
        /// it.
        /// </summary>
        private List<string> properties = new List<string>();
        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the dependencies; no data is loaded until AttachModel is called.
        /// </summary>
        public FluidsController(ChartDetails chartDetails, IFluidsService fluidsService, ILookupService lookupService)
        {
            this.chartDetails = chartDetails;
            this.fluidsService = fluidsService;
            this.lookupService = lookupService;

            properties = new List<string>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initializes with FluidsViewModel instance.
        /// Initializes lookups and property model for the controller.
        /// </summary>
        /// <param name="model"></param>
        public void AttachModel(FluidsViewModel model)
        {
            using (new Tracer("FluidsController-AttachModel"))
            {
                fluidsViewModel = model;

                // May be null, which is why OnValueChanged checks it before highlighting.
                fluidsViewModel.ChartModel = OptiMobileContext.Current.GetChartModel(chartDetails.PRID);

                tables[TableStringDeclarations.PT_MAIN] = fluidsService.GetEditablePTMain(chartDetails.PTID);
                tables[TableStringDeclarations.PR_FLUIDS] = fluidsService.GetEditableFluids(chartDetails.PRID);

                // The PRID is written before the listener is attached at the later step, so this
                // assignment cannot trigger a save through OnValueChanged.
                tables[TableStringDeclarations.PR_FLUIDS][ColumnStringDeclarations.PRID] = chartDetails.PRID;

                // Each row is published under its table-name key, and AddPropertyForComboBox later
                // finds it by that name; the tables must be registered before the combo properties
                // are added.
                tables.ForEach(t => fluidsViewModel.Tables.AddTableProperty(t.Key, t.Value));

                lookups.Add(LookupStringDeclarations.YESNO, new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.YESNO)));
                // The first entry has a null Value, so a blank choice stores null in the unit
                // column.
                lookups.Add(LookupStringDeclarations.FLUIDUNIT, new ObservableCollection<object>()
                {
                    new LookupValue() {Display = string.Empty, Value = null},
                    new LookupValue() {Display = "mL", Value = "mL"},
                    new LookupValue() {Display = "units", Value = "units"},
                });

                lookups.ForEach(l => fluidsViewModel.Lookups.AddLookupsProperty(l.Key, l.Value));

                // Registered without a property name, unlike the AMOUNT and UNITS listeners in
                // AttachTable.
                AddWeakEventListener(tables[TableStringDeclarations.PR_FLUIDS], OnValueChanged);
                // Wraps the raw FL_OUT_BEFORE_BM column in a LookupValue property backed by the
                // YESNO list; the next call does the same for the during column.
                AddPropertyForComboBox(fluidsViewModel.Tables, TableStringDeclarations.PR_FLUIDS, "FL_OUT_BEFORE_BM_VALUE", LookupStringDeclarations.YESNO, "FL_OUT_BEFORE_BM");
                AddPropertyForComboBox(fluidsViewModel.Tables, TableStringDeclarations.PR_FLUIDS, "FL_OUT_DURING_BM_VALUE", LookupStringDeclarations.YESNO, "FL_OUT_DURING_BM");

                // Convert.ToDateTime returns DateTime.MinValue for a null DOB, which hides
                // feedings. For example, a date of birth one month before now passes the check and
                // shows them.
                if (Convert.ToDateTime(tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB]) >= DateTime.Now.AddMonths(-2))
                {
                    fluidsViewModel.IsVisibleFeedings = true;
                }
                else
                {
                    fluidsViewModel.IsVisibleFeedings = false;
                }

                fluidsViewModel.DefaultCommand = new RelayCommand<FluidsViewModel>(DefaultCommand);

                // Fetched with an empty key dictionary, so no filter values are passed for this
                // row.
                TableRow tb_datapoints = fluidsService.GetTableRow(TableStringDeclarations.TB_DATAPOINTS, new Dictionary<string, object>());

                // A null value converts to 0 and hides the section; any nonzero value shows it.
                fluidsViewModel.IsVisibleColl = Convert.ToDecimal(tb_datapoints[ColumnStringDeclarations.DP_FLUIDS_COLL]) != 0 ? true : false;
                fluidsViewModel.IsVisibleOther = Convert.ToDecimal(tb_datapoints[ColumnStringDeclarations.DP_FLUIDS_OTHER]) != 0 ? true : false;

                // Both collections below are keyed by this ID taken from the chart's PR_MAIN row.
                decimal? cmdfacID = GetCMDFACID(chartDetails.PRID);

                fluidsViewModel.FluidsIntake = fluidsService.GetFluidsIntakeCollection(cmdfacID);
                fluidsViewModel.FluidsOutPut = fluidsService.GetFluidsOutputCollection(cmdfacID);

                // Must run after both collections are assigned, because it iterates them.
                AttachTable();
            }
        }

        /// <summary>
        /// Gives each intake and output item two PR_FLUIDS_V2 rows, with BEFORE_DURING set to 1 for
        /// before and 2 for during. INTAKE_OUTPUT is set to 1 for intake items and 2 for output
        /// items. The key columns are written before the listeners are attached, so these writes do
        /// not cause saves.
        /// </summary>
        private void AttachTable()
        {
            int i = 0;
            fluidsViewModel.FluidsIntake.ForEach(o => {

                o.FluidsBeforeTable = fluidsService.GetTableRow(TableStringDeclarations.PR_FLUIDS_V2, new Dictionary<string, object>() { {"PRID", chartDetails.PRID }, {"ID", o.Id }, {"BEFORE_DURING", 1 } });

                o.FluidsBeforeTable["PRID"] = chartDetails.PRID;
                o.FluidsBeforeTable["ID"] = o.Id;
                o.FluidsBeforeTable["INTAKE_OUTPUT"] = 1;
                o.FluidsBeforeTable["BEFORE_DURING"] = 1;

                // Each name carries the item's position in the collection. For example, the third
                // intake item registers PR_FLUIDS_V2_INBEFORE_2 and PR_FLUIDS_V2_INDURING_2.
                fluidsViewModel.Tables.AddTableProperty("PR_FLUIDS_V2_INBEFORE_" + i.ToString(), o.FluidsBeforeTable);

                // Only changes to AMOUNT and UNITS save the row; edits to other columns are not
                // saved by this controller.
                AddWeakEventListener(o.FluidsBeforeTable, OnTableChanged, "AMOUNT");
                AddWeakEventListener(o.FluidsBeforeTable, OnTableChanged, "UNITS");

                o.FluidsDuringTable = fluidsService.GetTableRow(TableStringDeclarations.PR_FLUIDS_V2, new Dictionary<string, object>() { { "PRID", chartDetails.PRID }, { "ID", o.Id }, { "BEFORE_DURING", 2 } });

                o.FluidsDuringTable["PRID"] = chartDetails.PRID;
                o.FluidsDuringTable["ID"] = o.Id;
                o.FluidsDuringTable["INTAKE_OUTPUT"] = 1;
                o.FluidsDuringTable["BEFORE_DURING"] = 2;

                fluidsViewModel.Tables.AddTableProperty("PR_FLUIDS_V2_INDURING_" + i.ToString(), o.FluidsDuringTable);

                AddWeakEventListener(o.FluidsDuringTable, OnTableChanged, "AMOUNT");
                AddWeakEventListener(o.FluidsDuringTable, OnTableChanged, "UNITS");
                i++;
            });

            // The counter restarts for outputs, and the OUT prefix keeps their names distinct from
            // the intake names. For example, the first output item registers
            // PR_FLUIDS_V2_OUTBEFORE_0.
            i = 0;
            fluidsViewModel.FluidsOutPut.ForEach(o => {

                o.FluidsBeforeTable = fluidsService.GetTableRow(TableStringDeclarations.PR_FLUIDS_V2, new Dictionary<string, object>() { { "PRID", chartDetails.PRID }, { "ID", o.Id }, { "BEFORE_DURING", 1 } });

                o.FluidsBeforeTable["PRID"] = chartDetails.PRID;
                o.FluidsBeforeTable["ID"] = o.Id;
                o.FluidsBeforeTable["INTAKE_OUTPUT"] = 2;
                o.FluidsBeforeTable["BEFORE_DURING"] = 1;

                fluidsViewModel.Tables.AddTableProperty("PR_FLUIDS_V2_OUTBEFORE_" + i.ToString(), o.FluidsBeforeTable);

                AddWeakEventListener(o.FluidsBeforeTable, OnTableChanged, "AMOUNT");
                AddWeakEventListener(o.FluidsBeforeTable, OnTableChanged, "UNITS");

                o.FluidsDuringTable = fluidsService.GetTableRow(TableStringDeclarations.PR_FLUIDS_V2, new Dictionary<string, object>() { { "PRID", chartDetails.PRID }, { "ID", o.Id }, { "BEFORE_DURING", 2 } });

                o.FluidsDuringTable["PRID"] = chartDetails.PRID;
                o.FluidsDuringTable["ID"] = o.Id;
                o.FluidsDuringTable["INTAKE_OUTPUT"] = 2;
                o.FluidsDuringTable["BEFORE_DURING"] = 2;

                fluidsViewModel.Tables.AddTableProperty("PR_FLUIDS_V2_OUTDURING_" + i.ToString(), o.FluidsDuringTable);

                AddWeakEventListener(o.FluidsDuringTable, OnTableChanged, "AMOUNT");
                AddWeakEventListener(o.FluidsDuringTable, OnTableChanged, "UNITS");
                i++;
            });
        }

        /// <summary>
        /// Reads CMDFAC_ID from the PR_MAIN row for the given PRID. Convert.ToDecimal turns a null
        /// column into 0, so the result is a number rather than null.
        /// </summary>
        private decimal? GetCMDFACID(decimal? prid)
        {
            TableRow tb_MainRow = fluidsService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>() { { "PRID", prid } });
            return Convert.ToDecimal(tb_MainRow["CMDFAC_ID"]);
        }

        /// <summary>
        /// Saves the fluids row and highlights the changed property on the chart.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="args"></param>
        private void OnValueChanged(object source, PropertyChangedEventArgs args)
        {
            // Saves the whole PR_FLUIDS row no matter which property changed, passing the same ID
            // column name for both ID arguments.
            fluidsService.SaveFluids(tables[TableStringDeclarations.PR_FLUIDS], TableStringDeclarations.PR_FLUIDS, ColumnStringDeclarations.SQL_PR_FLUIDS_ID, ColumnStringDeclarations.SQL_PR_FLUIDS_ID);

            if (fluidsViewModel.ChartModel != null)
            {
                fluidsViewModel.ChartModel.OnChangeHighlightProperty(source, args, properties);
            }
        }

        /// <summary>
        /// Saves the changed fluid intake or output row.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="args"></param>
        private void OnTableChanged(object source, PropertyChangedEventArgs args)
        {
            using (new Tracer("FluidsController-OnTableChanged"))
            {
                // The row that raised the event is the one saved, so one handler serves every
                // per-item row registered in AttachTable.
                TableRow tableRow = source as TableRow;
                fluidsService.SaveFluids(tableRow, TableStringDeclarations.PR_FLUIDS_V2, ColumnStringDeclarations.SQL_PR_FLUIDS_V2_ID, ColumnStringDeclarations.SQL_PR_FLUIDS_V2_ID);
            }
        }

        /// <summary>
        /// The tables parameter is the view model's dynamic model and shadows the field, so the
        /// lambdas use this.tables for the raw rows. The table name must already be registered;
        /// otherwise FirstOrDefault returns null and the Getter call throws.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties = null, object nullValue = null)
        {
            using (new Tracer("FluidsController-AddPropertyForComboBox"))
            {
                tableName = tableName.ToUpper();
                lookupType = lookupType.ToUpper();
                DynamicModel table = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault().Getter(tables) as DynamicModel;
                // The getter returns the first lookup entry whose Value matches the current raw
                // column value according to Compare, or null if none match.
                table.Property(propertyName, typeof(LookupValue), () => lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(this.tables[tableName][lookupForProperty])).FirstOrDefault(), s =>
                {
                    // A cleared selection writes nullValue, which is null unless a caller passes
                    // another value. For example, picking a YESNO entry for FL_OUT_BEFORE_BM_VALUE
                    // stores that entry's Value in FL_OUT_BEFORE_BM.
                    this.tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : nullValue;
                    // Both the wrapper property and the raw column raise change events, so
                    // bindings to either one refresh.
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                    
                    if (dependentProperties != null)
                    {
                        dependentProperties.ForEach(dp => table.RaisePropertyChangedEvent(dp));
                    }
                });
            }
        }
  
        /// <summary>
        /// Uses the controller's fluidsViewModel and ignores the model argument. If PR_FLUIDS is
        /// not registered on the view model, nothing is reset.
        /// </summary>
        private void DefaultCommand(FluidsViewModel model)
        {
            DynamicModel tbl_fluids = fluidsViewModel.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_FLUIDS);
            if (tbl_fluids != null)
            {
                // Seven before and during pairs, fourteen columns in all, are set to the string
                // "0.0".
                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_IN_BEFORE_COLL, "0.0");
                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_IN_DURING_COLL, "0.0");

                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_IN_BEFORE_CRYS, "0.0");
                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_IN_DURING_CRYS, "0.0");

                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_IN_BEFORE_OTHER, "0.0");
                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_IN_DURING_OTHER, "0.0");

                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_IN_BEFORE_FEEDINGS, "0.0");
                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_IN_DURING_FEEDINGS, "0.0");

                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_OUT_BEFORE_EBL, "0.0");
                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_OUT_DURING_EBL, "0.0");

                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_OUT_BEFORE_UO, "0.0");
                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_OUT_DURING_UO, "0.0");

                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_OUT_BEFORE_OTHER, "0.0");
                tbl_fluids.SetValue<string>(ColumnStringDeclarations.FL_OUT_DURING_OTHER, "0.0");

                // Clears the two combo properties added in AttachModel.
                tbl_fluids.SetValue<LookupValue>("FL_OUT_BEFORE_BM_VALUE", null);
                tbl_fluids.SetValue<LookupValue>("FL_OUT_DURING_BM_VALUE", null);

            }
        }

        #endregion
    }
    #pragma warning restore CA1822
}
