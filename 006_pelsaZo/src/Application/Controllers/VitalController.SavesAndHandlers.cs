/*
 * Saves and change handlers for the vitals screen. The save methods keep link tables in step with
 * a delimited list of selected IDs. They delete stored rows whose ID is no longer selected, insert
 * IDs that are new, and use one shared row in Tables as the parameter source for each service
 * call. The property-changed handlers recompute derived values: the APGAR total, the temperature
 * limits, the rhythm-coded flag and the pain highlight. They also enable or clear vital fields
 * when a pertinent negative is chosen. Because the save methods write IDs and keys straight into
 * the Tables rows, those rows hold the last value written once a save finishes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using Funq;

namespace pelsaZo.Application.Controllers {
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView> {

        /// <summary>
        /// Empty or whitespace input counts as valid, meaning no reading was entered. Otherwise the
        /// text must be an integer from 0 to 2000, or exactly "High" or "Low". For example, "2001",
        /// "-5", "12.5" and "high" all return false.
        /// </summary>
        public static bool TryValidateGlucose(string glucoseValue) {
            if (string.IsNullOrWhiteSpace(glucoseValue))
                return true;
            int glucoseInt;
            bool isValidInt = int.TryParse(glucoseValue, out glucoseInt);
            // This range check applies only to parsed integers, and both bounds are inclusive, so
            // "0" and "2000" pass.
            if (isValidInt && (glucoseInt < 0 || glucoseInt > 2000))
                return false;
            // Text that does not parse as an integer passes only when it equals "High" or "Low".
            // Equals is ordinal and case-sensitive, so "high" or " Low" fail.
            if (!isValidInt && (!glucoseValue.Equals("High") && !glucoseValue.Equals("Low")))
                return false;
            return true;
        }

        /// <summary>
        /// Resolves the code in two stages. The service's direct lookup is tried first, and a
        /// non-null result is returned at once. Otherwise a distinct-code search is built from
        /// containment filters on the procedure and every non-blank field, then run with the same
        /// nine values bound to its parameters.
        /// </summary>
        private decimal? GetNEMSIS3ProcedureCodeValue(string Procedure, string Field1, string Field2, string Field3, string Field4, string Field5, string Field6, string Field7, string Field8, string Field9, IVitalService vitalService) {
            decimal? nemsis3Code = vitalService.GetNEMSIS3ProcedureCode(Procedure, Field1, Field2, Field3, Field4, Field5, Field6, Field7, Field8, Field9);
            if (nemsis3Code != null)
                return nemsis3Code;
            // The procedure filter is always present. Field filters use the placeholders @Field1
            // to @Field9, and their values reach the search call below separately from the query
            // text.
            string searchQuery = @"Select distinct[nemsis3] from tb_nemsis3_procedures_lookup where [Procedure] like '%' + @Procedure + '%'";
            // Each non-blank field appends one more AND filter, and a blank field adds none. With
            // only Field1 and Field3 set, the search filters on Procedure, Field1 and Field3, and
            // the other placeholders go unused.
            if (!string.IsNullOrWhiteSpace(Field1))
                searchQuery += "and Field1 like '%'+ @Field1 +'%'";
            if (!string.IsNullOrWhiteSpace(Field2))
                searchQuery += "and Field2 like '%'+ @Field2 +'%'";
            if (!string.IsNullOrWhiteSpace(Field3))
                searchQuery += "and Field3 like '%'+ @Field3 +'%'";
            if (!string.IsNullOrWhiteSpace(Field4))
                searchQuery += "and Field4 like '%'+ @Field4 +'%'";
            if (!string.IsNullOrWhiteSpace(Field5))
                searchQuery += "and Field5 like '%'+ @Field5 +'%'";
            if (!string.IsNullOrWhiteSpace(Field6))
                searchQuery += "and Field6 like '%'+ @Field6 +'%'";
            if (!string.IsNullOrWhiteSpace(Field7))
                searchQuery += "and Field7 like '%'+ @Field7 +'%'";
            if (!string.IsNullOrWhiteSpace(Field8))
                searchQuery += "and Field8 like '%'+ @Field8 +'%'";
            if (!string.IsNullOrWhiteSpace(Field9))
                searchQuery += "and Field9 like '%'+ @Field9 +'%'";
            // For "Wound Care" an OR branch for one fixed code is appended after the AND chain. In
            // SQL, AND binds tighter than OR, so that code is returned whatever the other filters
            // match. With the single-row rule below, a code results only when the matches and this
            // fixed code collapse to one distinct value.
            if (Procedure.ToSafeString() == "Wound Care")
                searchQuery += "or nemsis3 = 225358003";
            var procedureCodeDT = vitalService.GetNEMSIS3ProcedureCodeSearch(searchQuery, Procedure, Field1, Field2, Field3, Field4, Field5, Field6, Field7, Field8, Field9);
            // A code is taken only when exactly one distinct row comes back. Zero rows or several
            // rows leave nemsis3Code null, so an ambiguous search never picks one arbitrarily.
            if (procedureCodeDT.Rows.Count == 1)
                nemsis3Code = procedureCodeDT.Rows[0].ItemArray[0] == DBNull.Value ? null : procedureCodeDT.Rows[0].ItemArray[0].SafeConvert<decimal?>();
            // Returns null when neither the direct lookup nor a single-row search produced a code.
            return nemsis3Code;
        }

        /// <summary>
        /// Writes the event id and element name onto the row for tableName, then passes that row to
        /// SavePRNegative with the PR_NEGATIVE table and its id column. The row keeps these two
        /// values after the call.
        /// </summary>
        private void SavePertinentDetails(string tableName, string elementName, decimal eventId) {
            Tables[tableName][ColumnStringDeclarations.EVENTID] = eventId;
            Tables[tableName][ColumnStringDeclarations.ELEMENT] = elementName;
            _vitalService.SavePRNegative(Tables[tableName], TableStringDeclarations.PR_NEGATIVE, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID);
        }

        /// <summary>
        /// Syncs the stored ECG method links with the current selection, which sits in the row's ID
        /// column as a delimited string. Existing rows whose ID is no longer selected are deleted
        /// by key, and selected IDs missing from oldECGMethods are inserted. For example, with old
        /// {A, B} and new {B, C}, A is deleted, C is inserted and B is left alone.
        /// </summary>
        private void SaveECGMethodsDetails(string[] oldECGMethods, DataTable allECGMethodsTable, IVitalService vitalService) {

            // PRID and event id go onto the row first because every delete and insert below
            // receives this same row as its parameters.
            Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD][ColumnStringDeclarations.EVENTID] = _chartDetails.SelectedEventId;
            // RemoveEmptyEntries drops blanks from doubled or trailing delimiters. An empty
            // selection gives an empty array, so every existing row is deleted and nothing is
            // inserted.
            var newECGMethods = Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD][ColumnStringDeclarations.ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);


            // If any of the three is null, nothing is deleted or inserted, although PRID and event
            // id are already written onto the row.
            if (allECGMethodsTable != null && Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD] != null && oldECGMethods != null) {
                foreach (DataRow drRow in allECGMethodsTable.Rows) {
                    if (!newECGMethods.Contains(drRow[ColumnStringDeclarations.ID].ToSafeString())) {
                        // The stale row's key is copied into the shared row just before each
                        // delete, so the delete targets that one stored link.
                        Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD][ColumnStringDeclarations.SQL_PR_VITALS_ECGMETHOD_ID] = drRow[ColumnStringDeclarations.SQL_PR_VITALS_ECGMETHOD_ID];
                        vitalService.DeleteECGMethods(Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD]);
                    }
                }

                foreach (String eachNewECGMethodString in newECGMethods) {
                    if (!oldECGMethods.Contains(eachNewECGMethodString)) {
                        // Writing a single ID here replaces the delimited selection string. After
                        // the loop, the row's ID column holds the last inserted ID rather than the
                        // full list.
                        Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD][ColumnStringDeclarations.ID] = eachNewECGMethodString;
                        vitalService.InsertECGMethods(Tables[TableStringDeclarations.PR_VITALS_ECGMETHOD]);
                    }
                }
            }
        }

        /// <summary>
        /// Same delete-then-insert sync as the ECG methods, keyed on RHY_ID and using the rhythm
        /// delete and insert calls.
        /// </summary>
        private void SaveRhythmDetails(string[] oldRhythms, DataTable allRhythmTable, IVitalService vitalService) {
            Tables[TableStringDeclarations.PR_VITALS_RHYTHM][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            Tables[TableStringDeclarations.PR_VITALS_RHYTHM][ColumnStringDeclarations.EVENTID] = _chartDetails.SelectedEventId;
            var newRhythms = Tables[TableStringDeclarations.PR_VITALS_RHYTHM][ColumnStringDeclarations.RHY_ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            if (allRhythmTable != null && Tables[TableStringDeclarations.PR_VITALS_RHYTHM] != null) {
                foreach (DataRow drRow in allRhythmTable.Rows) {
                    if (!newRhythms.Contains(drRow[ColumnStringDeclarations.RHY_ID].ToSafeString())) {
                        Tables[TableStringDeclarations.PR_VITALS_RHYTHM][ColumnStringDeclarations.SQL_PR_VITALS_RHYTHM_ID] = drRow[ColumnStringDeclarations.SQL_PR_VITALS_RHYTHM_ID];
                        vitalService.DeleteRhythms(Tables[TableStringDeclarations.PR_VITALS_RHYTHM]);
                    }
                }

                foreach (String eachNewRhythmString in newRhythms) {
                    if (!oldRhythms.Contains(eachNewRhythmString)) {
                        // As with ECG methods, RHY_ID on this row ends up holding the last
                        // inserted rhythm ID instead of the delimited list.
                        Tables[TableStringDeclarations.PR_VITALS_RHYTHM][ColumnStringDeclarations.RHY_ID] = eachNewRhythmString;
                        vitalService.InsertRhythms(Tables[TableStringDeclarations.PR_VITALS_RHYTHM]);
                    }
                }
            }
        }

        /// <summary>
        /// Same delete-then-insert sync for GCS qualifiers, keyed on ID and guarded on the table,
        /// the row and oldQualifiers.
        /// </summary>
        private void SaveQualifierDetails(string[] oldQualifiers, DataTable allQualifierTable, IVitalService vitalService) {
            Tables[TableStringDeclarations.PR_GCS_QUALIFIER][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            Tables[TableStringDeclarations.PR_GCS_QUALIFIER][ColumnStringDeclarations.EVENTID] = _chartDetails.SelectedEventId;
            var newQualifiers = Tables[TableStringDeclarations.PR_GCS_QUALIFIER][ColumnStringDeclarations.ID].ToSafeString().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);

            if (allQualifierTable != null && Tables[TableStringDeclarations.PR_GCS_QUALIFIER] != null && oldQualifiers != null) {
                foreach (DataRow drRow in allQualifierTable.Rows) {
                    if (!newQualifiers.Contains(drRow[ColumnStringDeclarations.ID].ToSafeString())) {
                        Tables[TableStringDeclarations.PR_GCS_QUALIFIER][ColumnStringDeclarations.SQL_PR_GCS_QUALIFIER_ID] = drRow[ColumnStringDeclarations.SQL_PR_GCS_QUALIFIER_ID];
                        vitalService.DeleteQualifiers(Tables[TableStringDeclarations.PR_GCS_QUALIFIER]);
                    }
                }

                foreach (String eachNewQualifierString in newQualifiers) {
                    if (!oldQualifiers.Contains(eachNewQualifierString)) {
                        // After this loop the qualifier row's ID column holds only the last
                        // inserted ID.
                        Tables[TableStringDeclarations.PR_GCS_QUALIFIER][ColumnStringDeclarations.ID] = eachNewQualifierString;
                        vitalService.InsertQualifiers(Tables[TableStringDeclarations.PR_GCS_QUALIFIER]);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the sedation records for this chart and event. All existing details are deleted
        /// first and then one row is inserted per selected item, so inserting before deleting would
        /// wipe the new rows. Null items and items with a null Value are skipped.
        /// </summary>
        void SaveSedationCommand(decimal eventId) {
            _sedationController.sedationService.DeleteSedationDetails(_chartDetails.PRID, eventId);
            foreach (LookupValue sedation in _sedationController.model.SelectedItems) {
                if(sedation?.Value!=null)
                  _sedationController.sedationService.InsertSedationDetails(_chartDetails.PRID, sedation.Value, eventId);
            }
        }

        /// <summary>
        /// Maps the selected procedure name to its view-model key and logs an audit entry with that
        /// key. It then tells that view model to remove its procedure and clears the procedures
        /// list's selection.
        /// </summary>
        void RemoveProcedure(VitalsViewModel model) {
            string removeProcedureName = _procedureViewModels[_selectedProcedureName];
            _audit.AddChartAuditLog("User removed procedure: " + removeProcedureName);

            (ViewModels[removeProcedureName] as ProcedureBaseViewModel).RemoveProcedure();
            ((ProceduresViewModel)ViewModels[ViewModelsResource.Procedures]).SelectedProcedure = null;
        }

        /// <summary>
        /// Recomputes APGARTOTAL from all five current components, not just the one that changed,
        /// so the total always reflects every input present on PR_VITALS.
        /// </summary>
        private void OnAdvancedVitalPulsePropertyChanged(object source, PropertyChangedEventArgs args) {
            Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("APGARTOTAL", calculateAPGARScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.PULSE], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.RESPIRATION], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.ACTIVITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.IRRITABILITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.APPEARANCE]));
        }

        /// <summary>
        /// Same full recomputation as the pulse handler, reading all five component columns.
        /// </summary>
        private void OnAdvancedVitalRespirationPropertyChanged(object source, PropertyChangedEventArgs args) {
            Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("APGARTOTAL", calculateAPGARScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.PULSE], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.RESPIRATION], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.ACTIVITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.IRRITABILITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.APPEARANCE]));
        }

        /// <summary>
        /// Same full recomputation of APGARTOTAL.
        /// </summary>
        private void OnAdvancedVitalActivityPropertyChanged(object source, PropertyChangedEventArgs args) {
            Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("APGARTOTAL", calculateAPGARScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.PULSE], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.RESPIRATION], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.ACTIVITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.IRRITABILITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.APPEARANCE]));
        }

        /// <summary>
        /// Same full recomputation of APGARTOTAL.
        /// </summary>
        private void OnAdvancedVitalIrritabilityPropertyChanged(object source, PropertyChangedEventArgs args) {
            Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("APGARTOTAL", calculateAPGARScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.PULSE], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.RESPIRATION], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.ACTIVITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.IRRITABILITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.APPEARANCE]));
        }

        /// <summary>
        /// Same full recomputation of APGARTOTAL.
        /// </summary>
        private void OnAdvancedVitalApearancePropertyChanged(object source, PropertyChangedEventArgs args) {
            Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("APGARTOTAL", calculateAPGARScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.PULSE], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.RESPIRATION], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.ACTIVITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.IRRITABILITY], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.APPEARANCE]));
        }

        /// <summary>
        /// Recomputes the temperature input limits from the degree unit. "F" gives a range of -25
        /// to 122, and any other value, including "C" or blank, gives 0 to 50. While computing the
        /// limits, a Celsius reading outside 0 to 50 is reset to zero.
        /// </summary>
        private void OnTempDegreePropertyChanged(object source, PropertyChangedEventArgs args) {

            Func<string, string, decimal> getTempMaxValue = (table, column) => {
                // When the stored temperature is a decimal, Convert.ToInt32 rounds it to the
                // nearest integer. So 50.4 stays at 50 and keeps its reading, while 50.6 becomes
                // 51 and triggers the reset.
                if (Tables[table][column].ToSafeString() == "C" && Convert.ToInt32(Tables[TableStringDeclarations.PR_VITALS]["VS_TEMP"]) > 50) {
                                                                Tables[TableStringDeclarations.PR_VITALS].AcceptChanges();
                                                                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("VS_TEMP", default(decimal));
                                                                }
                // Only "F" selects 122, and every other unit value falls to 50.
                return Tables[table][column].ToSafeString() == "F" ? 122 : 50;
                                                };
            Func<string, string, decimal> getTempMinValue = (table, column) => {
                // Mirrors the maximum check: a Celsius reading that rounds below 0 is reset to
                // zero.
                if (Tables[table][column].ToSafeString() == "C" && Convert.ToInt32(Tables[TableStringDeclarations.PR_VITALS]["VS_TEMP"]) < 0) {
                                                                Tables[TableStringDeclarations.PR_VITALS].AcceptChanges();
                                                                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("VS_TEMP", default(decimal));
                                                                }
                return Tables[table][column].ToSafeString() == "F" ? -25 : 0;
                                                };

            AdvancedVitalsViewModel advancedVitals = ViewModels[ViewModelsResource.AdvancedVitals] as AdvancedVitalsViewModel;
            // The maximum is computed before the minimum, so any reset from the maximum check
            // happens first.
            advancedVitals.Properties.SetValue<decimal>("TEMPMAXVALUE", getTempMaxValue(TableStringDeclarations.PR_VITALS, ColumnStringDeclarations.VS_TEMP_DEGREES));
            advancedVitals.Properties.SetValue<decimal>("TEMPMINVALUE", getTempMinValue(TableStringDeclarations.PR_VITALS, ColumnStringDeclarations.VS_TEMP_DEGREES));
        }

        /// <summary>
        /// Reacts only to RHY_ID changes. RHY_CODED becomes 1 when the vitals row has a non-empty
        /// rhythm id and null otherwise.
        /// </summary>
        private void OnBasicVitalPropertyChanged(object source, PropertyChangedEventArgs args) {
            if(args.PropertyName==ColumnStringDeclarations.RHY_ID) {
                TableRow prVitals = Tables[TableStringDeclarations.PR_VITALS];
                if (prVitals != null && !string.IsNullOrEmpty(prVitals[ColumnStringDeclarations.RHY_ID].ToSafeString()))
                    prVitals[ColumnStringDeclarations.RHY_CODED] = 1;
                else
                    prVitals[ColumnStringDeclarations.RHY_CODED] = null;
            }
        }

        /// <summary>
        /// Turns the pain highlight on only when the data-point setting DP_PAIN_QUALITY_REQ is 1
        /// and the pain score is above zero. With the setting at 1, pain 3 highlights and pain 0
        /// does not.
        /// </summary>
        private void OnPainPropertyChanged(object source, PropertyChangedEventArgs args) {
            Func<string, string, bool> validAnswer = (t, c) => {
                // Convert.ToInt32 turns a null object into 0, so a missing setting reads as not
                // required.
                return Convert.ToInt32(Tables[t][c]) == 1;
            };

            // An empty pain value counts as 0, which keeps the highlight off.
            int pain = !string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.PAIN].ToSafeString()) ? Convert.ToInt32(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.PAIN]) : 0;
            var isHighlighted = validAnswer(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_PAIN_QUALITY_REQ) && pain > 0;
            Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue(PropertyStringDeclarations.HIGHLIGHT_PAIN, isHighlighted);
        }

        /// <summary>
        /// Copies the first of the semicolon-separated rhythm IDs onto PR_VITALS, so "4;7" yields
        /// "4" and an empty list yields null. That column is the one OnBasicVitalPropertyChanged
        /// checks when it sets RHY_CODED.
        /// </summary>
        private void OnRhythmPropertyChanged(object source, PropertyChangedEventArgs args) {
            var rhythmIds = Tables[TableStringDeclarations.PR_VITALS_RHYTHM][ColumnStringDeclarations.RHY_ID].ToSafeString();
            Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.RHY_ID] = string.IsNullOrEmpty(rhythmIds) ? null : rhythmIds.Split(';')[0];
        }

        /// <summary>
        /// The pertinent-negative handlers share one pattern. The field is enabled only while no
        /// pertinent value is chosen, and choosing one clears the matching reading. Clearing the
        /// pertinent value re-enables the field but does not restore the old reading.
        /// </summary>
        private void OnNegativeHRPropertyChanged(object source, PropertyChangedEventArgs args) {
            var hrPertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_HR).GetValue<LookupValue>("HRPERTINENTVALUE");
            (ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsHREnable = string.IsNullOrEmpty(hrPertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(hrPertinentValue.ToSafeString())) Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS)["VS_HR"] = null;
        }

        /// <summary>
        /// The rhythm variant clears RHY_ID through the Tables row rather than through the dynamic
        /// model used by the other handlers.
        /// </summary>
        private void OnNegativeRhythmPropertyChanged(object source, PropertyChangedEventArgs args) {
            var rhythmPertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_RHYTHEM).GetValue<LookupValue>("RHYTHEMPERTINENTVALUE");
            (ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsCardiacRhythmEnable = string.IsNullOrEmpty(rhythmPertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(rhythmPertinentValue.ToSafeString())) Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.RHY_ID] = null;
        }

        /// <summary>
        /// Choosing a respiration pertinent negative disables the field and clears VS_RESP.
        /// </summary>
        private void OnNegativeRESPPropertyChanged(object source, PropertyChangedEventArgs args) {
            var respPertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_RESP).GetValue<LookupValue>("RESPPERTINENTVALUE");
            (ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsRESPEnable = string.IsNullOrEmpty(respPertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(respPertinentValue.ToSafeString())) Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS)["VS_RESP"] = null;
        }

        /// <summary>
        /// Choosing a glucose pertinent negative disables the field and clears VS_GLU.
        /// </summary>
        private void OnNegativeGLUPPropertyChanged(object source, PropertyChangedEventArgs args) {
            var gluPertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GLU).GetValue<LookupValue>("GLUPERTINENTVALUE");
            (ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsGLUEnable = string.IsNullOrEmpty(gluPertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(gluPertinentValue.ToSafeString())) Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS)["VS_GLU"] = null;
        }

        /// <summary>
        /// Choosing an SAO2 pertinent negative disables the field and clears VS_SAO2.
        /// </summary>
        private void OnNegativeSAO2PropertyChanged(object source, PropertyChangedEventArgs args) {
            var sao2PertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_SAO2).GetValue<LookupValue>("SAO2PERTINENTVALUE");
            (ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsSAO2Enable = string.IsNullOrEmpty(sao2PertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(sao2PertinentValue.ToSafeString())) Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS)["VS_SAO2"] = null;
        }

        /// <summary>
        /// CO, TEMP and ETCO2 toggle flags on the advanced vitals view model, while the others use
        /// the basic vitals view model.
        /// </summary>
        private void OnNegativeCOPropertyChanged(object source, PropertyChangedEventArgs args) {
            var coPertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_CO).GetValue<LookupValue>("COPERTINENTVALUE");
            (ViewModels[ViewModelsResource.AdvancedVitals] as AdvancedVitalsViewModel).IsCOEnable = string.IsNullOrEmpty(coPertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(coPertinentValue.ToSafeString())) Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS)["VS_SPCO"] = null;
        }

        /// <summary>
        /// Choosing a temperature pertinent negative clears both the reading and the selected
        /// temperature method.
        /// </summary>
        private void OnNegativeTEMPPropertyChanged(object source, PropertyChangedEventArgs args) {
            var tempPertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_TEMP).GetValue<LookupValue>("TEMPPERTINENTVALUE");
            (ViewModels[ViewModelsResource.AdvancedVitals] as AdvancedVitalsViewModel).IsTEMPEnable = string.IsNullOrEmpty(tempPertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(tempPertinentValue.ToSafeString())) {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS)["VS_TEMP"] = null;
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("TEMPMETHODVALUE", null);
            }
        }

        /// <summary>
        /// Pain clears the PAINVALUE lookup instead of a raw column, leaving the score lookup
        /// empty.
        /// </summary>
        private void OnNegativePAINPropertyChanged(object source, PropertyChangedEventArgs args) {
            var painPertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_PAIN).GetValue<LookupValue>("PAINPERTINENTVALUE");
            (ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsPAINEnable = string.IsNullOrEmpty(painPertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(painPertinentValue.ToSafeString())) Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("PAINVALUE", null);
        }

        /// <summary>
        /// Choosing a trauma-score pertinent negative disables the field and clears
        /// VS_TRAUMA_SCORE.
        /// </summary>
        private void OnNegativeRTSPropertyChanged(object source, PropertyChangedEventArgs args) {
            var rtsPertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_RTS).GetValue<LookupValue>("RTSPERTINENTVALUE");
            (ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel).IsRTSENABLE = string.IsNullOrEmpty(rtsPertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(rtsPertinentValue.ToSafeString())) Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS)["VS_TRAUMA_SCORE"] = null;
        }

        /// <summary>
        /// Choosing an ETCO2 pertinent negative disables the field and clears VS_ETCO2.
        /// </summary>
        private void OnNegativeETCO2PropertyChanged(object source, PropertyChangedEventArgs args) {
            var etco2PertinentValue = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_ETCO2).GetValue<LookupValue>("ETCO2PERTINENTVALUE");
            (ViewModels[ViewModelsResource.AdvancedVitals] as AdvancedVitalsViewModel).IsETCO2Enable = string.IsNullOrEmpty(etco2PertinentValue.ToSafeString());
            if (!string.IsNullOrEmpty(etco2PertinentValue.ToSafeString())) Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS)["VS_ETCO2"] = null;
        }
    }
}
