/*
 * Reacts to property changes on the vitals chart. A negative-pertinent selection for a GCS
 * component, the GCS total, APGAR or blood pressure disables the matching input and clears its
 * values; clearing a GCS selection re-enables the input and recomputes the score. Other handlers
 * derive stored values, such as the room-air flag, the BP method, MAP and the GCS score. An edit
 * to a PR_VITALS row rebuilds the saved first and last vitals summaries. Each tracked column, and
 * the rhythm fields, is compared by timestamp against the stored record, the result is saved, and
 * PR_VITALS_FIRST/LAST are reloaded before the views refresh. The procedure helpers audit each
 * selection, set keyboard and remove-button visibility, and return view models, creating one on
 * first use.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Database;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Controls;

namespace pelsaZo.Application.Controllers
{
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView>
    {
        #region methods

        /// <summary>
        /// Runs when the eye-opening negative-pertinent selection changes, and eye input stays
        /// enabled only while that selection is empty. Choosing a pertinent clears the GCSE
        /// below/above lookups and the GCS score. If total GCS is still enabled, it also sets the
        /// total-GCS pertinent to the TOTGCSPERTINENT entry whose Value is 8867. Clearing the
        /// selection recomputes the score from E, V and M, but only when all four GCS inputs are
        /// enabled.
        /// </summary>
        private void OnNegativeGCSEPropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            var gcsenegative = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSE).GetValue<LookupValue>("GCSEPRTINENTVALUE");
            BasicVitalsViewModel vitalsViewModel = ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;
            // The same emptiness test drives both the enable flag and the branch below, so the
            // flag is true exactly when the else branch runs.
            vitalsViewModel.IsGCSEEnable = string.IsNullOrEmpty(gcsenegative.ToSafeString());
            if (!string.IsNullOrEmpty(gcsenegative.ToSafeString()))
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("GCSEBELOWVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("GCSEABOVEVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, null);

                if (vitalsViewModel.IsTOTGCSEnable)
                {
                    // FirstOrDefault gives null when no entry has that value, and the total-GCS
                    // pertinent is then set to null rather than to an entry.
                    var totgcs = Lookups["TOTGCSPERTINENT"].FirstOrDefault(l => (l as LookupValue).Value.GetDecimal() == 8867) as LookupValue;
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_TOTALGCSSCORE).SetValue<LookupValue>("TOTGCSPRTINENTVALUE", totgcs);

                }

            }
            else
            {
                // The score is written only when no component and no total is marked negative;
                // otherwise it keeps its current value.
                if (vitalsViewModel.IsGCSEEnable && vitalsViewModel.IsGCSMEnable && vitalsViewModel.IsGCSVEnable && vitalsViewModel.IsTOTGCSEnable)
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, calculateGCSScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_E], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_V], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_M]));
            }
        }

        /// <summary>
        /// Verbal counterpart of the eye handler. It uses the same enable rule, clears the GCSV
        /// below/above lookups and the score, and defaults the total-GCS pertinent to the 8867
        /// entry while total GCS is enabled. It recomputes only when all four inputs are enabled.
        /// </summary>
        private void OnNegativeGCSVPropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            var gcsvnegative = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSV).GetValue<LookupValue>("GCSVPRTINENTVALUE");
            BasicVitalsViewModel vitalsViewModel = ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;
            vitalsViewModel.IsGCSVEnable = string.IsNullOrEmpty(gcsvnegative.ToSafeString());
            if (!string.IsNullOrEmpty(gcsvnegative.ToSafeString()))
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("GCSVBELOWVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("GCSVABOVEVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, null);


                if (vitalsViewModel.IsTOTGCSEnable)
                {
                    var totgcs = Lookups["TOTGCSPERTINENT"].FirstOrDefault(l => (l as LookupValue).Value.GetDecimal() == 8867) as LookupValue;
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_TOTALGCSSCORE).SetValue<LookupValue>("TOTGCSPRTINENTVALUE", totgcs);

                }
            }
            else
            {
                if (vitalsViewModel.IsGCSEEnable && vitalsViewModel.IsGCSMEnable && vitalsViewModel.IsGCSVEnable && vitalsViewModel.IsTOTGCSEnable)
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, calculateGCSScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_E], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_V], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_M]));
            }
        }

        /// <summary>
        /// Motor counterpart of the eye handler. It clears the GCSM below/above lookups and the
        /// score, applies the same total-GCS default, and recomputes under the same all-enabled
        /// condition.
        /// </summary>
        private void OnNegativeGCSMPropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            var gcsmnegative = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_GCSM).GetValue<LookupValue>("GCSMPRTINENTVALUE");
            BasicVitalsViewModel vitalsViewModel = ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;
            vitalsViewModel.IsGCSMEnable = string.IsNullOrEmpty(gcsmnegative.ToSafeString());
            if (!string.IsNullOrEmpty(gcsmnegative.ToSafeString()))
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("GCSMBELOWVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("GCSMABOVEVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, null);


                if (vitalsViewModel.IsTOTGCSEnable)
                {
                    var totgcs = Lookups["TOTGCSPERTINENT"].FirstOrDefault(l => (l as LookupValue).Value.GetDecimal() == 8867) as LookupValue;
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_TOTALGCSSCORE).SetValue<LookupValue>("TOTGCSPRTINENTVALUE", totgcs);

                }
            }
            else
            {
                if (vitalsViewModel.IsGCSEEnable && vitalsViewModel.IsGCSMEnable && vitalsViewModel.IsGCSVEnable && vitalsViewModel.IsTOTGCSEnable)
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, calculateGCSScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_E], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_V], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_M]));
            }
        }

        /// <summary>
        /// Marking the total negative clears only the score, leaving the E, V and M values and
        /// their lookups in place. Clearing it recomputes the score when the three component inputs
        /// are also enabled.
        /// </summary>
        private void OnNegativeTOTGCSSCORPropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            var gcstotscornegative = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_TOTALGCSSCORE).GetValue<LookupValue>("TOTGCSPRTINENTVALUE");
            BasicVitalsViewModel vitalsViewModel = ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;

            vitalsViewModel.IsTOTGCSEnable = string.IsNullOrEmpty(gcstotscornegative.ToSafeString());
            if (!string.IsNullOrEmpty(gcstotscornegative.ToSafeString()))
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, null);
            }
            else
            {
                if (vitalsViewModel.IsGCSEEnable && vitalsViewModel.IsGCSMEnable && vitalsViewModel.IsGCSVEnable && vitalsViewModel.IsTOTGCSEnable)
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, calculateGCSScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_E], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_V], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_M]));
            }


        }

        /// <summary>
        /// Works on the advanced vitals view model. Marking APGAR negative clears the five
        /// component lookups and APGARTOTAL. Clearing the selection only re-enables input, so the
        /// components stay empty until they are entered again.
        /// </summary>
        private void OnNegativeAPGARPropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            var apgarnegative = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_APGAR).GetValue<LookupValue>("APGARPRTINENTVALUE");
            AdvancedVitalsViewModel vitalsViewModel = ViewModels[ViewModelsResource.AdvancedVitals] as AdvancedVitalsViewModel;
            vitalsViewModel.IsAPGAREnable = string.IsNullOrEmpty(apgarnegative.ToSafeString());
            if (!string.IsNullOrEmpty(apgarnegative.ToSafeString()))
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("APPEARANCEVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("PULSEVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("IRRITABILITYVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("ACTIVITYVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("RESPIRATIONVALUE", null);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("APGARTOTAL", null);
            }
        }

        /// <summary>
        /// Marking systolic negative disables its input and clears VS_BPS; clearing the selection
        /// re-enables input without restoring the old value.
        /// </summary>
        private void OnNegativeBPSPropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            var bpsnegative = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_BPS).GetValue<LookupValue>("BPSPERTINENTVALUE");
            BasicVitalsViewModel vitalsViewModel = ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;
            vitalsViewModel.IsBPSEnable = string.IsNullOrEmpty(bpsnegative.ToSafeString());
            if (!string.IsNullOrEmpty(bpsnegative.ToSafeString()))
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<string>("VS_BPS", null);
            }
        }

        /// <summary>
        /// Diastolic counterpart: it clears VS_BPD when marked and only re-enables input when
        /// cleared.
        /// </summary>
        private void OnNegativeBPDPropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            var bpdnegative = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_NEGATIVE_BPD).GetValue<LookupValue>("BPDPERTINENTVALUE");
            BasicVitalsViewModel vitalsViewModel = ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;
            vitalsViewModel.IsBPDEnable = string.IsNullOrEmpty(bpdnegative.ToSafeString());
            if (!string.IsNullOrEmpty(bpdnegative.ToSafeString()))
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<string>("VS_BPD", null);
            }
        }

        private void OnMAPPropertyChanged(object source, PropertyChangedEventArgs args)
        {
            
        }

        /// <summary>
        /// Stores the room-air choice from the basic vitals view model in VS_SAO2_ROOM as 1 (true)
        /// or 0 (false).
        /// </summary>
        private void OnIsRoomAirAddedPropertyChanged(object source, PropertyChangedEventArgs args)
        {
            var vm = ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;
            if (vm == null)
                return;
            // Changes to other view-model properties reach this handler too and are ignored.
            if (!args.PropertyName.Equals("IsRoomAirAdded"))
                return;
            // A null flag leaves the stored column as it is instead of writing 0.
            if (!vm.IsRoomAirAdded.HasValue)
                return;

            var val = vm.IsRoomAirAdded.GetValueOrDefault() ? 1 : 0;
            Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.VS_SAO2_ROOM, val);
        }

        /// <summary>
        /// Recomputes MAP through SetMAP on every change this handler receives. For a VS_BPD change
        /// only, it also derives BPMETHODVALUE. VS_BPD text equal to "P" selects the BPMETHOD entry
        /// whose Value compares to 3165, and any other text resets the method to null.
        /// </summary>
        private void OnBPSystolicPropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            SetMAP();
            if (args.PropertyName.Equals(ColumnStringDeclarations.VS_BPD))
            {
                LookupValue bpMethod = null;
                if (Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_BPD].ToSafeString().Equals("P"))
                {
                    bpMethod = (Lookups["BPMETHOD"].FirstOrDefault(l => (l as LookupValue).Value.Compare(3165)) as LookupValue);
                }
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<LookupValue>("BPMETHODVALUE", bpMethod);
            }
        }

        private void OnGCSPropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            var viewModel = ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;

            // The recompute is skipped only when the view model exists and total GCS is disabled;
            // a missing view model does not stop it.
            if (viewModel != null && !viewModel.IsTOTGCSEnable)
                return;            

            var vitals = Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS);

            // The score is written only when the vitals model has all four GCS columns; otherwise
            // nothing changes.
            if (vitals.PropertyExists(ColumnStringDeclarations.GCS_SCORE)
                && vitals.PropertyExists(ColumnStringDeclarations.GCS_E)
                && vitals.PropertyExists(ColumnStringDeclarations.GCS_V)
                && vitals.PropertyExists(ColumnStringDeclarations.GCS_M))
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.GCS_SCORE, calculateGCSScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_E], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_V], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_M]));
            }
        }

        /// <summary>
        /// Routes table-row changes. A change on a PR_VITALS row also rebuilds the first/last
        /// summaries, and every change, from any table, goes on to chart highlighting with
        /// _properties.
        /// </summary>
        private void OnTablePropertyChanged(Object source, PropertyChangedEventArgs args)
        {
            TableRow row = (source as TableRow);
            // A source that is not a TableRow gives null here, so the rebuild is skipped but
            // highlighting still runs.
            if (row?.TableName == "PR_VITALS")
            {
                UpdateVitalsFirstLast(source, args);
            }
            Model.ChartModel.OnChangeHighlightProperty(source, args, _properties);
        }

        /// <summary>
        /// to update the first last record in the PRVITALS table based 
        /// on the values of the vitalrecord updated/saved.
        /// </summary>
        /// <param name="sourceTableRow"></param>
        /// <param name="colname"></param>
        /// <param name="firstlast"></param>
        public void UpdateVitalsFirstLast(TableRow sourceTableRow, string colname, int firstlast = 1)
        {
            // firstlast 1 builds the first-vitals row and 2 the last; the time tests below use <=
            // for 1 and >= for 2. Nothing is read or saved when the chart has no vitals.
            if (!GetVitalsExists(_chartDetails.PRID))
                return;

            // Holds, per upper-cased column, the value to write. Columns with no entry keep
            // whatever the summary row already holds.
            Dictionary<string, object> updatedIntValues = new Dictionary<string, object>();

            foreach (var colnameIterate in _col)
            {
                int tripGas = 0;
                // VS_RESP_EFFORT is the only column queried with the last GetVitals argument set
                // to 1; every other column passes 0.
                if (colnameIterate== "VS_RESP_EFFORT")
                {
                    tripGas = 1;
                }

                // Queries each column on its own for this mode. Only row 0 is read, for its
                // EVENTID, its DT and the value under the lower-cased column name.
                DataTable VitalsNonNull = _vitalService.GetVitals(_chartDetails.PRID, colnameIterate, firstlast, 0, tripGas);
                if (VitalsNonNull?.Rows.Count > 0)
                {
                    Int32.TryParse(VitalsNonNull?.Rows[0]["EVENTID"].ToString(), out int eventId);
                    // A stored value that isn't an integer leaves storedValue at 0. The fallback
                    // at the end of this branch then writes 0 rather than null.
                    Int32.TryParse(VitalsNonNull?.Rows[0][colnameIterate.ToLower()].ToString(), out int storedValue);
                    // An EVENTID of 0, or one that is not numeric, skips the time comparison. A
                    // non-empty source value then wins outright (null if it is not an integer),
                    // and an empty one adds no entry.
                    if (eventId == 0)
                    {
                        if (sourceTableRow != null && !string.IsNullOrEmpty(colnameIterate))
                        {
                            if (!string.IsNullOrEmpty(sourceTableRow[colnameIterate.ToUpper()].ToString()))
                            {
                                updatedIntValues[colnameIterate.ToUpper()] = int.TryParse(sourceTableRow[colnameIterate.ToUpper()].ToString(), out int sourceValue) ? sourceValue : (int?)null;
                            }
                        }
                    }
                    else
                    {
                        // Needs a source row, the colname parameter (not the iterated column) to
                        // be non-empty, and the source to have this column. If any is missing, no
                        // entry is added and the summary keeps its value.
                        DateTime dtVitalsNonNull = DateTime.Parse(VitalsNonNull?.Rows[0]["DT"].ToString());
                        if (sourceTableRow != null && !string.IsNullOrEmpty(colname))
                        {
                            if (sourceTableRow.HasColumn(colnameIterate.ToUpper()))
                            {
                                DateTime dtSource = DateTime.Parse(sourceTableRow["DT"].ToString());
                                if (int.TryParse(sourceTableRow[colnameIterate.ToUpper()].ToSafeString(), out int sourceValue))
                                {
                                    // The source value wins when its time is at or before the
                                    // stored time in first mode, or at or after it in last mode.
                                    // Example, first mode: stored 80 at 10:00 and edited 72 at
                                    // 09:30 gives 72.
                                    if ((firstlast == 1 && dtSource <= dtVitalsNonNull) ||
                                        (firstlast == 2 && dtSource >= dtVitalsNonNull))
                                    {
                                        updatedIntValues[colnameIterate.ToUpper()] = sourceValue;
                                        continue;
                                    }
                                }

                                // Both arms test equality, so this case is the same in either
                                // mode. The edited row is at the stored record's own time and its
                                // value was emptied, so the summary value is cleared.
                                if ((firstlast == 1 && dtSource == dtVitalsNonNull) ||
                                        (firstlast == 2 && dtSource == dtVitalsNonNull))
                                {
                                    if (string.IsNullOrEmpty(sourceTableRow[colnameIterate.ToUpper()].ToSafeString()))
                                    {
                                        updatedIntValues[colnameIterate.ToUpper()] = null;
                                        continue;
                                    }
                                }

                                // In every other case the stored value is kept. Example, first
                                // mode: stored 80 at 10:00 and edited 72 at 11:00 writes 80. A
                                // non-numeric source at a different time also lands here.
                                updatedIntValues[colnameIterate.ToUpper()] = storedValue;
                            }
                        }
                    }
                }
                else if (sourceTableRow != null && !string.IsNullOrEmpty(colnameIterate) && !string.IsNullOrEmpty(sourceTableRow[colnameIterate.ToUpper()].ToSafeString()))
                {
                    // With no stored record, a non-empty source value is used, parsed to int or
                    // null when it is not an integer.
                    if (sourceTableRow.HasColumn(colnameIterate.ToUpper()))
                    {
                        updatedIntValues[colnameIterate.ToUpper()] = int.TryParse(sourceTableRow[colnameIterate.ToUpper()].ToSafeString(), out int sourceValue) ? sourceValue : (int?)null;
                    }
                }
                else
                {
                    // Clears the column when there is neither a stored record nor a usable source
                    // value.
                    updatedIntValues[colnameIterate.ToUpper()] = null;
                }
            }

            // Loads the current summary row for this mode. A new row gets PRID, and FIRSTLAST and
            // DTTYPE are both set to firstlast.
            TableRow VitalsFirstLast = _vitalService.GetVitalsFirstLast(_chartDetails.PRID, firstlast);
            
            if (string.IsNullOrEmpty(VitalsFirstLast["PRID"].ToSafeString()))
            {
                VitalsFirstLast["PRID"] = _chartDetails.PRID;
             
            }
            if (string.IsNullOrEmpty(VitalsFirstLast["FIRSTLAST"].ToSafeString()))
            {
                VitalsFirstLast["FIRSTLAST"] = firstlast;
                VitalsFirstLast["DTTYPE"] = firstlast;
            }

            // Copies only the columns that have an entry, so a column skipped above keeps its
            // existing value.
            foreach (var tableRow in _col)
            {
                if (updatedIntValues.ContainsKey(tableRow.ToUpper()))
                {
                    VitalsFirstLast[tableRow.ToUpper()] = updatedIntValues[tableRow.ToUpper()];
                }
            }

            int sourceEventId = 0;
            if (sourceTableRow != null)
            {
                // sourceEventId stays 0 when there is no source row or its EVENTID is not numeric.
                int.TryParse(sourceTableRow["EVENTID"].ToSafeString(), out sourceEventId);
            }
            // The rhythm fields are chosen apart from _col, by a query keyed on the source EVENTID
            // (0 without a source) and the mode.
            DataTable dtVitalsRhythm = _vitalService.GetVitalRhythm(_chartDetails.PRID, sourceEventId, firstlast);
            // With no stored rhythm, each source field is copied only if it parses as a decimal,
            // so a non-numeric field leaves the summary's value as it is.
            if (dtVitalsRhythm != null && dtVitalsRhythm.Rows.Count == 0)
            {
                if (sourceTableRow != null)
                {
                    if (decimal.TryParse(sourceTableRow["VS_RHY"].ToSafeString(), out decimal sourceVsRhy))
                    {
                        VitalsFirstLast["VS_RHY"] = sourceVsRhy;
                    }
                    if (decimal.TryParse(sourceTableRow["RHY_CODED"].ToSafeString(), out decimal sourceRhyCoded))
                    {
                        VitalsFirstLast["RHY_CODED"] = sourceRhyCoded;
                    }
                    if (decimal.TryParse(sourceTableRow["RHY_ID"].ToSafeString(), out decimal sourceRhyId))
                    {
                        VitalsFirstLast["RHY_ID"] = sourceRhyId;
                    }
                }
            }
            else
            {
                if (sourceTableRow != null)
                {
                    // The source wins only when it is strictly earlier (first) or later (last)
                    // than the stored rhythm and carries a rhythm: coded with a non-zero RHY_ID,
                    // or a positive VS_RHY. Example, last mode: stored at 10:00 and edited at
                    // 11:00 with RHY_CODED 1, RHY_ID 0 and VS_RHY 0 keeps the stored rhythm.
                    DateTime rhythmTime = DateTime.Parse(dtVitalsRhythm?.Rows[0]["DT"].ToString());
                    DateTime sourceTime = DateTime.Parse(sourceTableRow["DT"].ToString());
                    // Unparsable source fields become 0. When the source wins, all three are
                    // written together, zeros included.
                    decimal.TryParse(sourceTableRow["VS_RHY"].ToSafeString(), out decimal currentvsrhy);
                    decimal.TryParse(sourceTableRow["RHY_CODED"].ToSafeString(), out decimal currentrhycoded);
                    decimal.TryParse(sourceTableRow["RHY_ID"].ToSafeString(), out decimal currentrhyid);

                    //check the first last value
                    if (((firstlast == 1 && sourceTime < rhythmTime) ||
                        (firstlast == 2 && sourceTime > rhythmTime)) &&
                        ((currentrhycoded == 1 && currentrhyid != 0) ||
                            currentvsrhy > 0))
                    {
                        VitalsFirstLast["VS_RHY"] = currentvsrhy;
                        VitalsFirstLast["RHY_CODED"] = currentrhycoded;
                        VitalsFirstLast["RHY_ID"] = currentrhyid;
                    }
                    else
                    {
                        // Stored rhythm fields are copied one at a time, each only when it parses.
                        if (decimal.TryParse(dtVitalsRhythm?.Rows[0]["VS_RHY"].ToSafeString(), out decimal storedVsRhy))
                        {
                            VitalsFirstLast["VS_RHY"] = storedVsRhy;
                        }
                        if (decimal.TryParse(dtVitalsRhythm?.Rows[0]["RHY_CODED"].ToSafeString(), out decimal storedRhyCoded))
                        {
                            VitalsFirstLast["RHY_CODED"] = storedRhyCoded;
                        }
                        if (decimal.TryParse(dtVitalsRhythm?.Rows[0]["RHY_ID"].ToSafeString(), out decimal storedRhyId))
                        {
                            VitalsFirstLast["RHY_ID"] = storedRhyId;
                        }
                    }
                }
                else
                {
                    // Without a source row, the stored rhythm fields are used, each only when it
                    // parses.
                    if (decimal.TryParse(dtVitalsRhythm?.Rows[0]["VS_RHY"].ToSafeString(), out decimal storedVsRhy))
                    {
                        VitalsFirstLast["VS_RHY"] = storedVsRhy;
                    }
                    if (decimal.TryParse(dtVitalsRhythm?.Rows[0]["RHY_CODED"].ToSafeString(), out decimal storedRhyCoded))
                    {
                        VitalsFirstLast["RHY_CODED"] = storedRhyCoded;
                    }
                    if (decimal.TryParse(dtVitalsRhythm?.Rows[0]["RHY_ID"].ToSafeString(), out decimal storedRhyId))
                    {
                        VitalsFirstLast["RHY_ID"] = storedRhyId;
                    }
                }
            }
            
            // Persists the assembled summary row for this mode.
            SaveVitalsFirstLast(VitalsFirstLast);
        }

        /// <summary>
        /// updates the first and last vitals records for the
        /// changed vitals row and reloads PR_VITALS_FIRST and 
        /// PR_VITALS_LAST in the Tables.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="args"></param>
        private void UpdateVitalsFirstLast(Object source, PropertyChangedEventArgs args)
        {
            // The lower-cased property name goes on as colname, but the public overload only
            // checks whether it is empty.
            string colname = args.PropertyName.ToLower();
            TableRow row = (source as TableRow);

            if (row.TableName != "PR_VITALS")
                return;

            // First and last are built by separate calls, each loading and saving its own summary
            // row. Both tables are then re-read from the service, so Tables holds what was saved
            // before the views refresh.
            UpdateVitalsFirstLast(row, colname, 1);//first
            UpdateVitalsFirstLast(row, colname, 2);//last

            Tables["PR_VITALS_FIRST"] = _vitalService.GetVitalsFirstLast(_chartDetails.PRID, 1);
            Tables["PR_VITALS_LAST"] = _vitalService.GetVitalsFirstLast(_chartDetails.PRID, 2);
            RetreiveViews();
        }

        #region Procedures
        /// <summary>
        /// Returns the view model registered under the procedure name, showing the keyboard and
        /// hiding remove-procedure when one is found. Every call is written to the chart audit log.
        /// </summary>
        private Object GetProcedureViewModel(string procedure)
        {
            Object viewModel = null;
            _audit.AddChartAuditLog("User selected " + procedure + " procedure");
            if (ViewModels.ContainsKey(procedure))
            {
                Model.IsKeyboardVisible = true;
                Model.IsRemoveProcedureVisible = false;
                viewModel = ViewModels[procedure];
            }
            (viewModel as BaseViewModel).ChartModel = Model.ChartModel;
            return viewModel;
        }

        /// <summary>
        /// Maps the display name to a view-model key through _procedureViewModels and sets the
        /// button title and visibility. The view model is created on first use and cached in
        /// ViewModels, so later selections reuse it.
        /// </summary>
        private Object GetSelectedProcedureViewModel(string selectedProcedureName)
        {
            _audit.AddChartAuditLog("User selected " + selectedProcedureName + " procedure");

            SetButtonTitle(selectedProcedureName);

            var selectedViewModelKey = _procedureViewModels[selectedProcedureName];
            // The keyboard is hidden only when the key is the procedures list itself.
            Model.IsKeyboardVisible = !(selectedViewModelKey.Equals(ViewModelsResource.Procedures));

            // The remove-procedure button shows only for a specific procedure, and only while
            // _chartDetails has no SelectedProcedure text.
            Model.IsRemoveProcedureVisible = !(selectedViewModelKey.Equals(ViewModelsResource.Procedures))
                && !(_chartDetails.SelectedProcedure.ToSafeString().Length > 0);

            if (!ViewModels.ContainsKey(selectedViewModelKey))
            {
                ViewModels[selectedViewModelKey] = CreateViewModelForSelectedProcedure(selectedViewModelKey);
            }

            return ViewModels[selectedViewModelKey];
        }

        #endregion Procedures
        #endregion methods
    }
}
