/*
 * Sets up the vitals screen when the controller performs its specific action. It marks the vitals,
 * procedure and complication tables for highlighting and links lookup lists to table columns
 * through AddPropertyForMultipleSelection and AddPropertyForComboBox. It then subscribes change
 * handlers to single columns of the shared Tables, so later edits reach the handlers in the other
 * parts of this partial class. When the pertinent-negative mode is on, it also works out from the
 * saved data which vital fields start enabled. Last, it copies room-air and MAP values into the
 * basic vitals view model, moves focus, and runs either the procedures command or the basic vitals
 * command.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework.Dynamic.Models;
using System.ComponentModel;
using System.Windows.Controls;

using System.Windows;
using System.Data;
using System.Linq.Expressions;
using System.Windows.Shell;
using pelsaZo.Domain;
using System.Timers;
using System.Windows.Threading;
using System;

namespace pelsaZo.Application.Controllers
{
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView>
    {
        /// <summary>
        /// Runs the whole setup in a fixed order: highlighting, lookup properties, listeners,
        /// pertinent-negative enable flags, room air and MAP, more lookups and listeners, then the
        /// opening command. The enable-flag block reads lookup properties by the same string names
        /// that the AddPropertyForComboBox calls above it pass, so those calls must stay ahead of
        /// it. The final command runs only after every listener is in place, so any changes it
        /// makes reach the handlers.
        /// </summary>
        protected override void PerformSpecificAction()
        {


            // Each of the five tables is passed to OnChangeHighlightProperty with null as the
            // second argument and the controller's shared _properties as the third.
            Model.ChartModel.OnChangeHighlightProperty(Tables[TableStringDeclarations.PR_VITALS], null, _properties);
            Model.ChartModel.OnChangeHighlightProperty(Tables[TableStringDeclarations.PR_PROCEDURES], null, _properties);
            Model.ChartModel.OnChangeHighlightProperty(Tables[TableStringDeclarations.V_PR_VITALS_FIRST], null, _properties);
            Model.ChartModel.OnChangeHighlightProperty(Tables[TableStringDeclarations.V_PR_VITALS_LAST], null, _properties);
            Model.ChartModel.OnChangeHighlightProperty(Tables[TableStringDeclarations.PR_PROC_COMPLICATIONS], null, _properties);

            // Kept in a field because the same name sets the button title here and, at the end of
            // this method, decides which command runs and is passed to it.
            _selectedProcedureName = _chartDetails.SelectedProcedure.ToSafeString();
            SetButtonTitle(_selectedProcedureName);

            // CommentGenerator gets this controller's Lookups before any lookup-backed property is
            // added below.
            CommentGenerator.Lookups = this.Lookups;
            // The three multiple-selection properties each sit on their own child table. They take
            // an ID column as their last argument, except rhythm, which uses RHY_ID.
            AddPropertyForMultipleSelection(Model.Tables, TableStringDeclarations.PR_VITALS_ECGMETHOD, "ECGMETHODVALUE", LookupStringDeclarations.ECGMETHOD, ColumnStringDeclarations.ID);
            AddPropertyForMultipleSelection(Model.Tables, TableStringDeclarations.PR_GCS_QUALIFIER, "QUALIFIERVALUE", LookupStringDeclarations.QUALIFIER, ColumnStringDeclarations.ID);
            AddPropertyForMultipleSelection(Model.Tables, TableStringDeclarations.PR_VITALS_RHYTHM, "RHYTHMVALUE", LookupStringDeclarations.RHYTHM, ColumnStringDeclarations.RHY_ID);
            // Each combo box property on PR_VITALS is named by a string such as "HRMETHODVALUE",
            // draws on one lookup, and is tied to the column given as the last argument.
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "HRMETHODVALUE", LookupStringDeclarations.HRMETHOD, ColumnStringDeclarations.HR_METHOD);
            // Protocol passes the lookup name in the column position and adds a trailing
            // string.Empty, so it calls a different overload from its neighbours.
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "PROTOCOLVALUE", LookupStringDeclarations.PROTOCOL, LookupStringDeclarations.PROTOCOL, string.Empty);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "ASSESSEDBYVALUE", LookupStringDeclarations.ASSOCIATEDUSER, ColumnStringDeclarations.ASSESSED_BY);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "REGULARITYVALUE", LookupStringDeclarations.REGULARITY, ColumnStringDeclarations.VS_PULSE_RHY);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "BPMETHODVALUE", LookupStringDeclarations.BPMETHOD, ColumnStringDeclarations.BP_METHOD);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "EFFORTVALUE", LookupStringDeclarations.EFFORT, ColumnStringDeclarations.VS_RESP_EFFORT);
            // The above and below variants of each GCS component (E, M, V) use different lookups
            // but share one column, so two properties are tied to the same GCS_E, GCS_M or GCS_V
            // value.
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "GCSEABOVEVALUE", LookupStringDeclarations.GCSEABOVE, ColumnStringDeclarations.GCS_E);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "GCSEBELOWVALUE", LookupStringDeclarations.GCSEBELOW, ColumnStringDeclarations.GCS_E);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "GCSMABOVEVALUE", LookupStringDeclarations.GCSMABOVE, ColumnStringDeclarations.GCS_M);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "GCSMBELOWVALUE", LookupStringDeclarations.GCSMBELOW, ColumnStringDeclarations.GCS_M);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "GCSVABOVEVALUE", LookupStringDeclarations.GCSVABOVE, ColumnStringDeclarations.GCS_V);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "GCSVBELOWVALUE", LookupStringDeclarations.GCSVBELOW, ColumnStringDeclarations.GCS_V);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "ECGTYPEVALUE", LookupStringDeclarations.ECGTYPE, ColumnStringDeclarations.VS_ECGTYPE);

            #region PRNEGATiVe
            // Pertinent-negative tables are set up only when this flag equals true. Otherwise none
            // of these properties, listeners or enable flags are created.
            if (this.Model.IsPRNEGATIVEApplied == true)
            {
                // Each pertinent-negative table gets one combo box property tied to its CODE
                // column. The string property names, misspellings such as "GCSEPRTINENTVALUE"
                // included, are read back by exactly these names further down, so a rename must
                // change both places.
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_HR, "HRPERTINENTVALUE", LookupStringDeclarations.HRPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_RHYTHEM, "RHYTHEMPERTINENTVALUE", LookupStringDeclarations.RHYTHEMPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_SAO2, "SAO2PERTINENTVALUE", LookupStringDeclarations.SAO2PERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_ETCO2, "ETCO2PERTINENTVALUE", LookupStringDeclarations.ETCO2PERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_RESP, "RESPPERTINENTVALUE", LookupStringDeclarations.RESPPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_GLU, "GLUPERTINENTVALUE", LookupStringDeclarations.GLUPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_TEMP, "TEMPPERTINENTVALUE", LookupStringDeclarations.TEMPPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_BPS, "BPSPERTINENTVALUE", LookupStringDeclarations.BPSPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_BPD, "BPDPERTINENTVALUE", LookupStringDeclarations.BPDPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_CO, "COPERTINENTVALUE", LookupStringDeclarations.COPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_GCSE, "GCSEPRTINENTVALUE", LookupStringDeclarations.GCSEPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_GCSV, "GCSVPRTINENTVALUE", LookupStringDeclarations.GCSVPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_GCSM, "GCSMPRTINENTVALUE", LookupStringDeclarations.GCSMPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_PAIN, "PAINPERTINENTVALUE", LookupStringDeclarations.PAINPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_RTS, "RTSPERTINENTVALUE", LookupStringDeclarations.RTSPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_TOTALGCSSCORE, "TOTGCSPRTINENTVALUE", LookupStringDeclarations.TOTGCSPERTINENT, ColumnStringDeclarations.CODE);
                AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_NEGATIVE_APGAR, "APGARPRTINENTVALUE", LookupStringDeclarations.APGARPERTINENT, ColumnStringDeclarations.CODE);
            }

            #endregion PRNEGATiVE

            // The `as` cast gives null if the entry is not a BasicVitalsViewModel. The result goes
            // straight into the listener call below.
            var basicVitalsViewModel = ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;

            // Pain's combo box is added outside the pertinent-negative block, so it exists in both
            // modes.
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "PAINVALUE", LookupStringDeclarations.PAIN, ColumnStringDeclarations.PAIN);

            // No property name is passed here, unlike the column-filtered calls that follow, so
            // the handler is given changes of the whole basic vitals view model.
            AddWeakEventListener(basicVitalsViewModel, new PropertyChangedEventHandler(OnIsRoomAirAddedPropertyChanged));

            // Systolic and diastolic pressure changes both go to OnBPSystolicPropertyChanged.
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnBPSystolicPropertyChanged), ColumnStringDeclarations.VS_BPS);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnBPSystolicPropertyChanged), ColumnStringDeclarations.VS_BPD);

            // MAP is named by a literal rather than a column constant. The same "MAP" key is read
            // when the view model's MAP is set further down.
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnMAPPropertyChanged), "MAP");
            // All three GCS components share one handler, so a change to any one of E, M or V
            // triggers the same reaction.
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnGCSPropertyChanged), ColumnStringDeclarations.GCS_E);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnGCSPropertyChanged), ColumnStringDeclarations.GCS_M);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnGCSPropertyChanged), ColumnStringDeclarations.GCS_V);
            // RHY_ID on PR_VITALS goes to OnBasicVitalPropertyChanged. The same column name on the
            // PR_VITALS_RHYTHM child table goes to a separate rhythm handler below.
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnBasicVitalPropertyChanged), ColumnStringDeclarations.RHY_ID);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnPainPropertyChanged), ColumnStringDeclarations.PAIN);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS_RHYTHM], new PropertyChangedEventHandler(OnRhythmPropertyChanged), ColumnStringDeclarations.RHY_ID);

            if (this.Model.IsPRNEGATIVEApplied == true)
            {
                // Each of the 17 pertinent-negative tables set up above gets its own handler on
                // CODE, so each selection can be handled for its own field.
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_HR], new PropertyChangedEventHandler(OnNegativeHRPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_RHYTHEM], new PropertyChangedEventHandler(OnNegativeRhythmPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_BPS], new PropertyChangedEventHandler(OnNegativeBPSPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_BPD], new PropertyChangedEventHandler(OnNegativeBPDPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_RESP], new PropertyChangedEventHandler(OnNegativeRESPPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_GLU], new PropertyChangedEventHandler(OnNegativeGLUPPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_SAO2], new PropertyChangedEventHandler(OnNegativeSAO2PropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_CO], new PropertyChangedEventHandler(OnNegativeCOPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_ETCO2], new PropertyChangedEventHandler(OnNegativeETCO2PropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_GCSE], new PropertyChangedEventHandler(OnNegativeGCSEPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_GCSV], new PropertyChangedEventHandler(OnNegativeGCSVPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_GCSM], new PropertyChangedEventHandler(OnNegativeGCSMPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_TEMP], new PropertyChangedEventHandler(OnNegativeTEMPPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_PAIN], new PropertyChangedEventHandler(OnNegativePAINPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_RTS], new PropertyChangedEventHandler(OnNegativeRTSPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_TOTALGCSSCORE], new PropertyChangedEventHandler(OnNegativeTOTGCSSCORPropertyChanged), ColumnStringDeclarations.CODE);
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_APGAR], new PropertyChangedEventHandler(OnNegativeAPGARPropertyChanged), ColumnStringDeclarations.CODE);

                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsPRNEGATIVEApplied = this.Model.IsPRNEGATIVEApplied;
                // Every pertinent-negative field follows this pattern: read the lookup property
                // created above, turn it into a string, and enable the matching vital field only
                // when that string is null or empty. For example, if a rhythm code has been saved,
                // the string is non-empty and IsCardiacRhythmEnable becomes false. If nothing was
                // chosen, it becomes true.
                var oRhythm = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_RHYTHEM).GetValue<LookupValue>("RHYTHEMPERTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsCardiacRhythmEnable = string.IsNullOrEmpty(oRhythm.ToSafeString());
                var oBPS = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_BPS).GetValue<LookupValue>("BPSPERTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsBPSEnable = string.IsNullOrEmpty(oBPS.ToSafeString());
                var oBPD = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_BPD).GetValue<LookupValue>("BPDPERTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsBPDEnable = string.IsNullOrEmpty(oBPD.ToSafeString());
                var oHR = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_HR).GetValue<LookupValue>("HRPERTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsHREnable = (string.IsNullOrEmpty(oHR.ToSafeString()));
                var oRESP = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_RESP).GetValue<LookupValue>("RESPPERTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsRESPEnable = string.IsNullOrEmpty(oRESP.ToSafeString());
                var oGLU = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GLU).GetValue<LookupValue>("GLUPERTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsGLUEnable = string.IsNullOrEmpty(oGLU.ToSafeString());

                var oSAO2 = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_SAO2).GetValue<LookupValue>("SAO2PERTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsSAO2Enable = string.IsNullOrEmpty(oSAO2.ToSafeString());

                // CO, ETCO2, TEMP and APGAR flags go to the advanced vitals view model. The other
                // flags go to the basic one.
                var oAdvancedVitalsViewModels = this.ViewModels[ViewModelsResource.AdvancedVitals] as AdvancedVitalsViewModel;
                oAdvancedVitalsViewModels.IsPRNEGATIVEApplied = this.Model.IsPRNEGATIVEApplied;
                var oCO = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_CO).GetValue<LookupValue>("COPERTINENTVALUE");
                oAdvancedVitalsViewModels.IsCOEnable = string.IsNullOrEmpty(oCO.ToSafeString());

                var oETCO2 = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_ETCO2).GetValue<LookupValue>("ETCO2PERTINENTVALUE");
                oAdvancedVitalsViewModels.IsETCO2Enable = string.IsNullOrEmpty(oETCO2.ToSafeString());

                var oGCSE = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSE).GetValue<LookupValue>("GCSEPRTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsGCSEEnable = string.IsNullOrEmpty(oGCSE.ToSafeString());

                var oGCSV = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSV).GetValue<LookupValue>("GCSVPRTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsGCSVEnable = string.IsNullOrEmpty(oGCSV.ToSafeString());

                var oGCSM = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSM).GetValue<LookupValue>("GCSMPRTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsGCSMEnable = string.IsNullOrEmpty(oGCSM.ToSafeString());

                var oTEMP = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_TEMP).GetValue<LookupValue>("TEMPPERTINENTVALUE");
                oAdvancedVitalsViewModels.IsTEMPEnable = string.IsNullOrEmpty(oTEMP.ToSafeString());

                var oPAIN = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_PAIN).GetValue<LookupValue>("PAINPERTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsPAINEnable = string.IsNullOrEmpty(oPAIN.ToSafeString());
                var oRTS = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_RTS).GetValue<LookupValue>("RTSPERTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsRTSENABLE = (string.IsNullOrEmpty(oRTS.ToSafeString()));
                var oTOTgcs = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_TOTALGCSSCORE).GetValue<LookupValue>("TOTGCSPRTINENTVALUE");
                (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsTOTGCSEnable = (string.IsNullOrEmpty(oTOTgcs.ToSafeString()));
                var oAPGAR = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_APGAR).GetValue<LookupValue>("APGARPRTINENTVALUE");
                (this.ViewModels[ViewModelsResource.AdvancedVitals] as AdvancedVitalsViewModel).IsAPGAREnable = string.IsNullOrEmpty(oAPGAR.ToSafeString());

                // The GCS score is cleared unless all four GCS-related flags are true. For
                // example, a saved eye-opening code makes IsGCSEEnable false, the negated
                // condition becomes true, and GCS_SCORE is set to null. The value is set through
                // the DynamicModel rather than the row indexer, so it is stored as a nullable
                // decimal.
                if (!((this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsGCSEEnable == true && (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsGCSVEnable == true && (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsGCSMEnable == true && (this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsTOTGCSEnable == true))
                {
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, null);
                }
            }

            // From here on the code runs whether or not the pertinent-negative mode is on.
            var BasicVitalsModel = this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;
            // The stored room-air value is compared as text with "1". Any other value, null
            // included, leaves IsRoomAirAdded as it was instead of setting it to false.
            if (Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_SAO2_ROOM].ToSafeString() == "1")
            {
                BasicVitalsModel.IsRoomAirAdded = true;
            }
            decimal decMAP;
            // The TryParse result is ignored, so an empty or non-numeric MAP leaves decMAP at 0
            // and the view model gets 0. A stored "93.5" gives 93.5. Parsing uses the current
            // culture.
            decimal.TryParse(Tables[TableStringDeclarations.PR_VITALS]["MAP"].ToSafeString(), out decMAP);
            (ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).MAP = decMAP;

            // The temperature unit combo box is tied to VS_TEMP_DEGREES, the same column
            // OnTempDegreePropertyChanged listens on below.
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "TEMPUNITVALUE", LookupStringDeclarations.TEMPUNIT, ColumnStringDeclarations.VS_TEMP_DEGREES);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "TEMPMETHODVALUE", LookupStringDeclarations.TEMPMETHOD, ColumnStringDeclarations.VS_TEMP_METHOD);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "STROKESCALEVALUE", LookupStringDeclarations.STROKESCALE, ColumnStringDeclarations.VS_STROKESCALE);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "LOCVALUE", LookupStringDeclarations.LOC, ColumnStringDeclarations.VS_LEVELCON);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "ETCO2TYPEVALUE", LookupStringDeclarations.ETCO2TYPE, ColumnStringDeclarations.VS_ETCO2_TYPE);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "THROMBOLYTICVALUE", LookupStringDeclarations.THROMBOLYTIC, ColumnStringDeclarations.VS_THROM);

            // These five combo boxes each have a matching column listener a few lines down, with
            // one handler per column.
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "PULSEVALUE", LookupStringDeclarations.PULSE, ColumnStringDeclarations.PULSE);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "RESPIRATIONVALUE", LookupStringDeclarations.RESPIRATION, ColumnStringDeclarations.RESPIRATION);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "ACTIVITYVALUE", LookupStringDeclarations.ACTIVITY, ColumnStringDeclarations.ACTIVITY);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "IRRITABILITYVALUE", LookupStringDeclarations.IRRITABILITY, ColumnStringDeclarations.IRRITABILITY);
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, "APPEARANCEVALUE", LookupStringDeclarations.APPEARANCE, ColumnStringDeclarations.APPEARANCE);

            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnAdvancedVitalPulsePropertyChanged), ColumnStringDeclarations.PULSE);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnAdvancedVitalRespirationPropertyChanged), ColumnStringDeclarations.RESPIRATION);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnAdvancedVitalActivityPropertyChanged), ColumnStringDeclarations.ACTIVITY);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnAdvancedVitalIrritabilityPropertyChanged), ColumnStringDeclarations.IRRITABILITY);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnAdvancedVitalApearancePropertyChanged), ColumnStringDeclarations.APPEARANCE);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnTempDegreePropertyChanged), ColumnStringDeclarations.VS_TEMP_DEGREES);

            // The procedures view model is watched only for its "SelectedProcedure" property, so a
            // later procedure choice reaches OnProcedureChanged.
            AddWeakEventListener(ViewModels[ViewModelsResource.Procedures], new PropertyChangedEventHandler(OnProcedureChanged), "SelectedProcedure");
            // The stroke scale handler is removed before it is added. If the removal matches an
            // earlier registration of the same delegate, running this method again leaves one
            // subscription instead of two.
            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnClick_AddStrokeScaleScores), ColumnStringDeclarations.VS_STROKESCALE);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_VITALS], new PropertyChangedEventHandler(OnClick_AddStrokeScaleScores), ColumnStringDeclarations.VS_STROKESCALE);


            // Besides returning the command key, this local function sets a focus flag on the view
            // model as a side effect. A null or empty procedure name falls to the basic vitals
            // branch.
            string GetCommandName(VitalsViewModel vitalsModel, string procedureName)
            {
                var commandName = "";
                if (!string.IsNullOrEmpty(procedureName))
                {
                    vitalsModel.IsProceduresFocused = true;
                    commandName = "ProceduresCommand";
                }
                else
                {
                    vitalsModel.IsBasicVitalFocused = true;
                    commandName = "BasicVitalsCommand";
                }
                return commandName;
            }

            // For example, a non-empty selected procedure gives "ProceduresCommand" and sets
            // IsProceduresFocused. An empty one gives "BasicVitalsCommand" and sets
            // IsBasicVitalFocused.
            var selectedCommandName = GetCommandName(Model, _selectedProcedureName);

            // The Commands indexer needs the chosen key to be registered. The procedure name goes
            // in as the command parameter even when it is empty.
            Commands[selectedCommandName].Execute(_selectedProcedureName);
        }


    }




}
