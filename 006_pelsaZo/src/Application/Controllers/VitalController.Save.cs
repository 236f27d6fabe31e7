/*
 * Saves one vitals entry of a patient chart along with every record tied to it. It validates first
 * and stops with a message box if the date/time is missing or the glucose value is not accepted.
 * The PR_VITALS row is stored before anything else, because its stored key becomes
 * _chartDetails.SelectedEventId, and every later step stamps that id onto stroke scales, pain
 * quality, pain scale rows, the procedure, sedation and pertinent negatives. A crew-ID check and a
 * NEMSIS3 code prompt can then halt the rest, so the vitals may already be stored when that
 * happens. All data moves through the shared Tables rows, and the view closes only when the full
 * path completes.
 */
using System;
using System.Data;
using pelsaZo.Data.Repositories;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using pelsaZo.Common;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Application.Views;
using pelsaZo.Library;
using Funq;

namespace pelsaZo.Application.Controllers
{
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView>
    {
        #region Private Methods

        /// <summary>
        /// Three exits leave without closing the view: the date/time check, the glucose check, and
        /// Cancel on the NEMSIS3 prompt. A failed crew check also skips the whole save-and-close
        /// section and only shows a message at the end.
        /// </summary>
        private void SaveVitalsDetails(VitalsViewModel model)
        {
            // These names are compared against the upper-cased selected procedure name further
            // down, and a procedure in this list never triggers the missing-NEMSIS3 prompt. The
            // entries are already upper case, so "Medication" and "medication" both match
            // "MEDICATION" after ToUpper.
            string[] nontimedProcedures = { "TITRATE", "MEDICATION", "RESCUE", "BLOOD ADMINISTRATION" };
            // Maps the selected procedure name to the key of its view model in ViewModels. The
            // same key is compared with the pertinent-negative and medication resource names to
            // decide whether the crew check runs.
            string proceName = _procedureViewModels[this._selectedProcedureName];
            // The audit entry is written before any validation, so it is recorded even when the
            // save is later abandoned by a message box or a Cancel.
            _audit.AddChartAuditLog("User saved procedure: " + proceName);

            // The as-cast yields null when the registered view model is not a
            // ProcedureBaseViewModel. With null, the crew check, the NEMSIS3 lookup and
            // SaveProcedure are all skipped, yet the vitals and scales are still saved.
            var currentViewModel = this.ViewModels[proceName] as ProcedureBaseViewModel;
            // Date/time is the only required field checked here. If the indexer returns null for
            // DT, the method exits before any database write.
            if (Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT] == null)
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, "Date/Time is required.",
                    CustomDialogIcon.Information);
                return;
            }
            // The glucose column is turned into a string first, so TryValidateGlucose always
            // receives text. A false result stops the save before anything is stored, and the
            // message below tells the user which values are accepted.
            if (!TryValidateGlucose(Tables[TableStringDeclarations.PR_VITALS]["VS_GLU"].ToSafeString()))
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, "Glucose must be a number between 0 - 2000 or High / Low.",
                    CustomDialogIcon.Information);
                return;
            }


            // Starts true so that procedures exempt from the crew check, and the case with no
            // procedure view model, pass the gate that guards most of the save.
            bool isValidCrew = true;
            bool procedureViewError = true;

            // The vitals row is written, and SelectedEventId set, only when the table name is
            // exactly "PR_VITALS". Otherwise SelectedEventId keeps whatever value it already had,
            // and all later rows are stamped with that value.
            if (Tables[TableStringDeclarations.PR_VITALS].TableName == "PR_VITALS")
            {
                // This first save passes the key column twice and stores the row so its
                // SQL_PR_VITALS_ID is filled in. The event id cannot be known before this call
                // returns.
                _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_VITALS], TableStringDeclarations.PR_VITALS,
                    ColumnStringDeclarations.SQL_PR_VITALS_ID, ColumnStringDeclarations.SQL_PR_VITALS_ID);
                // The stored vitals key also serves as the event id. decimal.Parse needs numeric
                // text here; empty or non-numeric text makes it throw FormatException, and nothing
                // below runs. Example: a stored key of 1234 makes SelectedEventId 1234.
                this._chartDetails.SelectedEventId =
                    decimal.Parse(
                        Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.SQL_PR_VITALS_ID]
                            .ToSafeString());
                // Writes the event id back into the vitals row itself, so with key 1234 the row
                // also ends up with EVENTID 1234.
                Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID] =
                    this._chartDetails.SelectedEventId;
                // The second save stores the EVENTID just written. Without it, the stored row
                // would not carry its own event id.
                _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_VITALS],
                    TableStringDeclarations.PR_VITALS, ColumnStringDeclarations.SQL_PR_VITALS_ID);
                // Reloads the views after the vitals row and its event id are stored, and before
                // the dependent records are saved.
                this.RetreiveViews();
            }

            // Stroke scales are replaced as a set: the stored ones for this chart and event are
            // deleted, then each row in memory is saved again. A null or empty table skips both
            // steps, so any stored scales are left as they were.
            if (_prStrokeScales != null)
            {
                if (_prStrokeScales.Rows.Count > 0)
                {
                    // Deleting first lets the loop save the full current set without matching each
                    // row against what is already stored. The delete uses the event id that was
                    // just assigned.
                    _neuroService.DeletePrStrokeScalesForChart(_chartDetails.PRID, _chartDetails.SelectedEventId);

                    foreach (DataRow strokeRow in _prStrokeScales.Rows)
                    {
                        // Stamps the chart's PRID into the in-memory row. The save call itself
                        // receives PRID, the event id and the scale id as separate arguments.
                        strokeRow[ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                        // The (decimal) cast needs STROKE_SCALE_ID to hold a boxed decimal. A
                        // value of another type throws InvalidCastException, and at that point the
                        // delete above has already run.
                        _neuroService.SavePrStrokeScales(_chartDetails.PRID, _chartDetails.SelectedEventId,
                            (decimal)strokeRow[ColumnStringDeclarations.STROKE_SCALE_ID]);
                    }
                }
            }

            // The procedure-specific checks run only when a procedure view model was found,
            // because both the crew flag and the NEMSIS3 code come from it.
            if (currentViewModel != null)
            {
                // Pertinent-negative procedure, pertinent-negative medication and medication
                // entries skip IsCrewIdValid, so isValidCrew stays true for them.
                if (proceName != ViewModelsResource.PertinentNegativeProcedure &&
                    proceName != ViewModelsResource.PertinentNegativeMedication &&
                    proceName != ViewModelsResource.Medication)
                {

                    isValidCrew = currentViewModel.IsCrewIdValid();
                }


                // The code is looked up only when the procedure row has no NEMSIS3 value yet and
                // the service row's SHOW_PG8_V3_PROCEDURES flag reads exactly "1". An existing
                // code is never overwritten here, and any other flag value skips both the lookup
                // and the prompt.
                if (string.IsNullOrEmpty(currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.NEMSIS3].ToSafeString())
                    && currentViewModel.TablesRequired[TableStringDeclarations.SERVICES][ColumnStringDeclarations.SHOW_PG8_V3_PROCEDURES].ToSafeString() == "1")
                {
                    // The lookup takes the raw selected procedure name, the text of FIELD1 through
                    // FIELD9 and the vital service. Each field is converted with ToSafeString
                    // first, and the result goes straight into NEMSIS3.
                    currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.NEMSIS3] =
                            GetNEMSIS3ProcedureCodeValue(_selectedProcedureName.ToSafeString(),
                            currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1].ToSafeString(),
                            currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD2].ToSafeString(),
                            currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3].ToSafeString(),
                            currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD4].ToSafeString(),
                            currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5].ToSafeString(),
                            currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6].ToSafeString(),
                            currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD7].ToSafeString(),
                            currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD8].ToSafeString(),
                            currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD9].ToSafeString(),
                            _vitalService);
                    // VS_ACTION records the selected procedure name on the vitals row, but only
                    // inside this branch. When a NEMSIS3 code already exists or the flag is off,
                    // VS_ACTION is left untouched.
                    Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_ACTION] = _selectedProcedureName;
                    //Check if NEMSIS3 Code is Empty and Procedure Code is not part of Nontimed Procedures
                    if (string.IsNullOrEmpty(currentViewModel.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.NEMSIS3]
                                                .ToSafeString()) && !nontimedProcedures.Contains(_selectedProcedureName.ToSafeString().ToUpper()))
                    {
                        // Only a procedure that still has no code after the lookup, and is not in
                        // the nontimed list, reaches this prompt. Choosing OK lets the save
                        // continue without a code.
                        var result = this._messageBoxService.ShowOkCancel(StringDeclarations.Information,
                            StringDeclarations.NEMSIS3ProcCodeMatch, CustomDialogIcon.Information);
                        // Cancel, or a dialog closed with no choice (None), abandons everything
                        // below, including the pain scales, the procedure save and Model.Close.
                        // The vitals row and stroke scales saved above stay stored.
                        if (result == CustomDialogResult.Cancel || result == CustomDialogResult.None)
                            return;
                    }
                }
            }
            // The non-short-circuit & evaluates both flags. The rest of the save and the closing
            // of the view happen only when both are true.
            if (isValidCrew & procedureViewError)
            {
                // Basic vitals is looked up by its fixed resource key whatever procedure is
                // selected, and the cast result is used directly below.
                BasicVitalsViewModel basicVitalModel =
                    this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel;
                // IsRoomAirAdded is a nullable flag. Only a true or false answer is copied into
                // VS_SAO2_ROOM; null leaves the column's current value in place.
                if (basicVitalModel.IsRoomAirAdded != null)
                {
                    Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_SAO2_ROOM] =
                        (bool)basicVitalModel.IsRoomAirAdded;
                }

                // Pain quality is saved only when its row has changed. It is stamped with the
                // event id but, unlike the pain scale rows below, not with PRID.
                if (Tables[TableStringDeclarations.PR_PAIN_QUALITY].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAIN_QUALITY][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    // Passes the SQL_PR_PAIN_QUALITY_ID key column name twice, the same call shape
                    // as the first vitals save.
                    _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAIN_QUALITY],
                        TableStringDeclarations.PR_PAIN_QUALITY, "SQL_PR_PAIN_QUALITY_ID", "SQL_PR_PAIN_QUALITY_ID");
                }

                // From here on every pain scale row follows one rule: it is skipped while
                // unchanged, otherwise stamped with the event id and PRID, then either deleted or
                // saved. All of them are written to the single PR_PAINSCALE table, whichever
                // in-memory table they come from.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_CRYING].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_CRYING][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_CRYING][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    // The delete branch is taken when the selection reads as empty but the row
                    // already has a stored key. Example: PAINSCALE_ID "" with SQL_PR_PAINSCALE_ID
                    // 57 deletes stored row 57, while PAINSCALE_ID "2" goes to the save branch.
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_CRYING][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_CRYING][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        // PRID and the stored key are read back from the row just stamped, so the
                        // delete targets the current chart's PRID.
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_CRYING][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_CRYING][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        // Reached for any non-empty selection, and also when both the selection
                        // and the stored key are empty. So a changed row with no score still goes
                        // to SaveVitals.
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_CRYING],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same delete-or-save rule. The RowState test keeps an untouched scale from being
                // sent to the service on every save.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_REQO2].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_REQO2][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_REQO2][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    // An empty selection with an existing key removes the stored row; every other
                    // combination is saved into PR_PAINSCALE.
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_REQO2][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_REQO2][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_REQO2][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_REQO2][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_REQO2],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Changed rows only. EVENTID and PRID are assigned before the branch, so both the
                // delete and the save see the current chart values.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS][
                                ColumnStringDeclarations.PAINSCALE_ID]
                            .ToSafeString() == "" &&
                        Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS][
                                ColumnStringDeclarations.PRID].GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule for another scale. The in-memory table differs, but the target table
                // and key column names match the blocks above.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // An unchanged row falls through with no database call. A changed row is either
                // deleted by its stored key or saved.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same pattern. The PRID passed to DeleteScaleId is the value written one step
                // earlier, not any older value the row held.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER][
                                ColumnStringDeclarations.PAINSCALE_ID]
                            .ToSafeString() == "" &&
                        Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER][
                                ColumnStringDeclarations.PRID].GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Here PRID is stamped before EVENTID. The order has no effect, since both are set
                // before the branch reads the row.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule. A row whose selection is cleared but that has no stored key (null)
                // takes the save branch, not the delete.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_LEGS].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_LEGS][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_LEGS][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_LEGS][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_LEGS][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_LEGS][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_LEGS][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_LEGS],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Changed rows only: stamped, then deleted or saved into PR_PAINSCALE by
                // SQL_PR_PAINSCALE_ID.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same handling. The blocks run in a fixed order, each independent of the others,
                // so an exception in one leaves the earlier scales already written.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule. SaveVitals is again given the key column name twice, as for the other
                // pain scale tables.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY][
                                ColumnStringDeclarations.PAINSCALE_ID]
                            .ToSafeString() == "" &&
                        Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY][
                                ColumnStringDeclarations.PRID].GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule for this second Wong-Baker table, which is stamped, deleted or saved
                // independently of the first one above.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2][
                        ColumnStringDeclarations.EVENTID] = _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2][
                        ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2][
                                ColumnStringDeclarations.PAINSCALE_ID]
                            .ToSafeString() == "" &&
                        Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2][
                                ColumnStringDeclarations.PRID].GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Example: a changed row with PAINSCALE_ID "1" and no stored key goes to
                // SaveVitals under the current event id and PRID.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Example: a stored key of 88 with the selection changed from "1" to "2" goes to
                // SaveVitals, because the selection is not empty.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Example: a selection cleared on a row whose stored key is null still goes to
                // SaveVitals, since the delete needs a stored key.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule. Deletion needs both conditions at once: an empty selection and a
                // non-null stored key.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Changed rows only. The stored key decides nothing unless the selection is empty,
                // in which case a present key leads to DeleteScaleId.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same handling. Like the others, this scale's event id comes from the vitals key
                // assigned at the start.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule. Adding another scale here means repeating the stamp, the
                // empty-selection test, the delete and the save against PR_PAINSCALE.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule. Example: selection "" and stored key 12 removes key 12 for this PRID;
                // no save follows for that row.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Changed rows only. The delete and the save are mutually exclusive, so a row is
                // never both removed and rewritten in one pass.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule. Stamping happens even on the delete path, so the in-memory row
                // carries the current event id afterwards too.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same handling. The empty test compares the ToSafeString text of PAINSCALE_ID
                // with "", not the raw column value.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule. A changed row with a selection and a stored key goes to SaveVitals
                // with that key column name.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule. Because the target table is PR_PAINSCALE for every block, each row is
                // told apart by its own SQL_PR_PAINSCALE_ID.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT][
                                ColumnStringDeclarations.PRID].GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same pattern, with the stamping assignments split across lines. A changed row is
                // stamped, then deleted or saved.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE][
                        ColumnStringDeclarations.EVENTID] = _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE][
                        ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE][
                                ColumnStringDeclarations.PAINSCALE_ID]
                            .ToSafeString() == "" &&
                        Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE][
                                ColumnStringDeclarations.PRID].GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same rule. A changed row reaches exactly one service call, either DeleteScaleId
                // or SaveVitals.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS][
                                ColumnStringDeclarations.PAINSCALE_ID]
                            .ToSafeString() == "" &&
                        Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS][
                                ColumnStringDeclarations.PRID].GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Same handling. The event id and PRID come from _chartDetails, which the steps
                // above have already set.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR].RowState != TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR][ColumnStringDeclarations.EVENTID] =
                        _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR][ColumnStringDeclarations.PRID] =
                        _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR][ColumnStringDeclarations.PAINSCALE_ID]
                        .ToSafeString() == "" && Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR][ColumnStringDeclarations.PRID]
                                .GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // The last pain scale block, with the same rule. After it, the procedure, custom
                // vitals, sedation and the list-based details are saved.
                if (Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE].RowState !=
                    TableRowState.Unchanged)
                {
                    Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE][
                        ColumnStringDeclarations.EVENTID] = _chartDetails.SelectedEventId;
                    Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE][
                        ColumnStringDeclarations.PRID] = _chartDetails.PRID;
                    if (Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE][
                                ColumnStringDeclarations.PAINSCALE_ID]
                            .ToSafeString() == "" &&
                        Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE][
                            ColumnStringDeclarations.SQL_PR_PAINSCALE_ID] != null)
                    {
                        _vitalService.DeleteScaleId(
                            Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE][
                                ColumnStringDeclarations.PRID].GetDecimal(),
                            Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE][
                                ColumnStringDeclarations.SQL_PR_PAINSCALE_ID].GetDecimal());
                    }
                    else
                    {
                        _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE],
                            TableStringDeclarations.PR_PAINSCALE, "SQL_PR_PAINSCALE_ID", "SQL_PR_PAINSCALE_ID");
                    }
                }

                // Lookups from the procedure view model are merged into CommentGenerator.Lookups
                // before the procedure is saved. Keys already present are skipped, so the first
                // value registered for a key is kept and a duplicate key never leads to an Add.
                if (currentViewModel != null)
                {
                    currentViewModel.LookupsRequired.ForEach(l =>
                    {
                        if (!CommentGenerator.Lookups.ContainsKey(l.Key))
                        {
                            CommentGenerator.Lookups.Add(l.Key, l.Value);
                        }
                    });
                    // The procedure is saved with the vitals row after its EVENTID has been
                    // written, so it receives the current event id.
                    currentViewModel.SaveProcedure(Tables[TableStringDeclarations.PR_VITALS]);
                }

                // DP_CUSTOMVITALS selects the custom-vitals mode. A value of 2 copies the two
                // option names into PR_MAIN's labels, and 1 or 2 then saves PR_MAIN; any other
                // value, including 0, leaves PR_MAIN alone. Convert.ToInt32 turns a null reference
                // into 0.
                if (Convert.ToInt32(Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CUSTOMVITALS]) == 2)
                {
                    Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VS_OPT1_LABEL] = Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_OPT1_NAME];
                    Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VS_OPT2_LABEL] = Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_OPT2_NAME];
                }

                // Example: mode 1 updates and saves PR_MAIN with its existing labels. Mode 2 does
                // the same after the label copy above, so the new labels are part of that save.
                if (Convert.ToInt32(Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CUSTOMVITALS]) == 1 ||
                    Convert.ToInt32(Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CUSTOMVITALS]) == 2)
                {
                    // PR_MAIN is refreshed from the advanced vitals before it is written.
                    // Reversing these two calls would store the values from before the update.
                    UpdatePrMainFromAdvanceVital(Tables[TableStringDeclarations.PR_MAIN]);
                    _vitalService.SaveVitals(Tables[TableStringDeclarations.PR_MAIN],
                        TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID);
                }

                // Sedation is saved only when a sedation controller exists and has at least one
                // selected item. It is tied to the same event id as the vitals.
                if (_sedationController != null)
                {
                    if (_sedationController.model.SelectedItems.Count > 0)
                    {
                        this.SaveSedationCommand(this._chartDetails.SelectedEventId);
                    }
                }

                // The filtered ECG methods arrive as one delimited string. RemoveEmptyEntries
                // drops blank segments, so an empty string yields an empty array; if the delimiter
                // were ";", "A;B;" would give two entries and no blank one.
                string[] methodList = GetFilteredECGMethods().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                // The split names are handed to SaveECGMethodsDetails, together with the full ECG
                // methods table and the vital service.
                SaveECGMethodsDetails(methodList, _allEcgMethodsTable, _vitalService);

                // Qualifiers are split the same way, so an empty filter result gives an empty list
                // rather than one blank entry.
                string[] qualifierList = GetFilteredQualifiers().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                SaveQualifierDetails(qualifierList, _allQualifierTable, _vitalService);

                // Rhythms follow the same split-and-save pattern as the ECG methods and qualifiers
                // above.
                string[] rhythmList = GetFilteredRhythms().Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);
                SaveRhythmDetails(rhythmList, _allRhythmTable, _vitalService);


                // Pertinent negatives are written only when the model says they were applied. Each
                // of the seventeen calls pairs one negative table with a fixed element code and
                // the current event id.
                if (Model.IsPRNEGATIVEApplied) 
                {
                    
                    // Each call names its own table and element code, so covering one more vital
                    // means adding one call with its table and code.
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_HR, "eVitals.10", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_RHYTHEM, "eVitals.03", this._chartDetails.SelectedEventId);


                    // The next eight calls cover the SAO2 through CO tables, one element code
                    // each, all under the same event id.
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_SAO2, "eVitals.12", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_ETCO2, "eVitals.16", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_RESP, "eVitals.14", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_GLU, "eVitals.18", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_TEMP, "eVitals.24", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_BPS, "eVitals.06", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_BPD, "eVitals.07", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_CO, "eVitals.17", this._chartDetails.SelectedEventId);

                    // The GCSE, GCSV and GCSM tables, the total GCS score, PAIN, RTS and APGAR
                    // follow, each with its own code.
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_GCSE, "eVitals.19", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_GCSV, "eVitals.20", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_GCSM, "eVitals.21", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_PAIN, "eVitals.27", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_RTS, "eVitals.33", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_TOTALGCSSCORE, "eVitals.23", this._chartDetails.SelectedEventId);
                    SavePertinentDetails(TableStringDeclarations.PR_NEGATIVE_APGAR, "eVitals.32", this._chartDetails.SelectedEventId);


                }

                // The view model is closed only here, after every save above has run. The early
                // returns and an invalid crew ID leave it open.
                Model.Close();
            }
            // Reached when the crew check failed. The gated save was skipped and the view stays
            // open, but the vitals row and stroke scales saved earlier remain stored.
            if (!isValidCrew)
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.CrewId,
                    CustomDialogIcon.Information);
            }
        }
        #endregion
    }
}
