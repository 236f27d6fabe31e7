/*
 * Computes trauma scores from the vitals row and builds the lookup lists that the vitals screen
 * binds to. Pain scale and pediatric trauma scoring are handed to child controllers, which are
 * opened over rows shared from Tables. Their results are then copied back onto the PR_VITALS
 * model. The Revised Trauma Score is computed in place from banded GCS, respiration and systolic
 * values. Lookups are built in three steps: CreateLookups declares the keys it needs,
 * CreateConstantLookups fills fixed and SQL-driven lists, and CreateFilterLookups adds procedure,
 * user and authorization lists that depend on the current chart and data-point settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application.Services;

namespace pelsaZo.Application.Controllers
{
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView>
    {
        /// <summary>
        /// Open the Pain Scale Window and delete added rows if Cancel button clicked
        /// </summary>
        private void OpenPainScaleWindow(BasicVitalsViewModel o)
        {
            // Builds the 30-slot row array handed to the pain scale controller. Every slot from 0
            // to 29 is assigned below, with the main PR_PAINSCALE row first and the component
            // tables after it in a fixed order.
            TableRow[] tables = new TableRow[30];
            // ISOVERWRITECOMMENT is true when the vitals comment is empty, or when the pain
            // quality row already carries a comment string. It is false only when a vitals comment
            // exists and the pain quality comment is empty.
            if (string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_COMMENT].ToSafeString()))
            {
                Tables[TableStringDeclarations.PR_PAINSCALE]["ISOVERWRITECOMMENT"] = true;
            }
            else if (!string.IsNullOrEmpty(Tables[TableStringDeclarations.PR_PAIN_QUALITY]["COMMENTSTRING"].ToSafeString()))
            {
                Tables[TableStringDeclarations.PR_PAINSCALE]["ISOVERWRITECOMMENT"] = true;
            }
            else
            {
                Tables[TableStringDeclarations.PR_PAINSCALE]["ISOVERWRITECOMMENT"] = false;
            }
            // The comment string is cleared and the row's changes accepted before the window
            // opens. This makes the cleared comment and the overwrite flag the baseline that a
            // later RejectChanges returns to.
            Tables[TableStringDeclarations.PR_PAINSCALE]["COMMENTSTRING"] = string.Empty;
            Tables[TableStringDeclarations.PR_PAINSCALE].AcceptChanges();
            // The main pain scale row goes in slot 0, ahead of the component rows.
            tables[0] = Tables[TableStringDeclarations.PR_PAINSCALE];
            tables[1] = Tables[TableStringDeclarations.PR_PAINSCALE_CRYING];
            tables[2] = Tables[TableStringDeclarations.PR_PAINSCALE_REQO2];
            tables[3] = Tables[TableStringDeclarations.PR_PAINSCALE_INCVITALS];
            tables[4] = Tables[TableStringDeclarations.PR_PAINSCALE_EXPRESSION];
            tables[5] = Tables[TableStringDeclarations.PR_PAINSCALE_SLEEPLESS];
            tables[6] = Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER];
            tables[7] = Tables[TableStringDeclarations.PR_PAINSCALE_FACEFLACC];
            tables[8] = Tables[TableStringDeclarations.PR_PAINSCALE_LEGS];
            tables[9] = Tables[TableStringDeclarations.PR_PAINSCALE_ACTIVITY];
            tables[10] = Tables[TableStringDeclarations.PR_PAINSCALE_CRYFLACC];
            tables[11] = Tables[TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY];
            tables[12] = Tables[TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2];
            tables[13] = Tables[TableStringDeclarations.PR_PAINSCALE_GESTAGE];
            tables[14] = Tables[TableStringDeclarations.PR_PAINSCALE_BEHVSTATE];
            tables[15] = Tables[TableStringDeclarations.PR_PAINSCALE_HEARTRATEM];
            tables[16] = Tables[TableStringDeclarations.PR_PAINSCALE_OXYGENSAT];
            tables[17] = Tables[TableStringDeclarations.PR_PAINSCALE_BROWBULGE];
            tables[18] = Tables[TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE];
            tables[19] = Tables[TableStringDeclarations.PR_PAINSCALE_NASOLABIAL];
            tables[20] = Tables[TableStringDeclarations.PR_PAINSCALE_FACEADULT];
            tables[21] = Tables[TableStringDeclarations.PR_PAINSCALE_ACTMOVE];
            tables[22] = Tables[TableStringDeclarations.PR_PAINSCALE_GUARDING];
            tables[23] = Tables[TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY];
            tables[24] = Tables[TableStringDeclarations.PR_PAINSCALE_RESPIRATORY];
            tables[25] = Tables[TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT];
            tables[26] = Tables[TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE];
            tables[27] = Tables[TableStringDeclarations.PR_PAINSCALE_VITALSIGNS];
            tables[28] = Tables[TableStringDeclarations.PR_PAINSCALE_FACIALEXPR];
            tables[29] = Tables[TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE];


            // The controller is created through the lazy factory with the row array, and is then
            // shown over this controller's view.
            _painScaleController = _lazyLoadPainScaleController(tables);
            _painScaleController.ShowAsMainWindow(Model.View);

            // After the window returns, a row still marked Updated has its pending edits rejected,
            // which puts it back to the state accepted before the window opened.
            if (Tables[TableStringDeclarations.PR_PAINSCALE].RowState == TableRowState.Updated)
            {
                Tables[TableStringDeclarations.PR_PAINSCALE].RejectChanges();
            }

            // The comment is read from the pain scale row after any rejection, so it reflects the
            // row's state at this point.
            _painScaleComment = Tables[TableStringDeclarations.PR_PAINSCALE]["COMMENTSTRING"].ToSafeString();
            // Only a non-blank comment is copied to PAINSCALE_COMMENTS on the vitals model. A
            // blank result leaves the existing vitals value untouched.
            if (!string.IsNullOrWhiteSpace(_painScaleComment))
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<string>(ColumnStringDeclarations.PAINSCALE_COMMENTS, _painScaleComment.ToSafeString());
        }

        /// <summary>
        /// Chooses between the Revised Trauma Score and the Pediatric Trauma Score by the text of
        /// the basic vitals PTS label. The exact value "RTS:" selects RTS, and any other text
        /// selects the pediatric path.
        /// </summary>
        private void CalculateRTS(BasicVitalsViewModel o)
        {
            // Converting with Convert.ToString turns a null label into an empty string, so a
            // missing label falls through to the pediatric branch.
            if (Convert.ToString(ViewModels[ViewModelsResource.BasicVitals].Properties[PropertyStringDeclarations.PTSLabelText]) == "RTS:")
            {
                #region Revised Trauma Score
                // All three inputs (total GCS, respiratory rate and systolic pressure) must be
                // non-empty. If any is missing, an information message is shown and no score is
                // written.
                if (string.IsNullOrEmpty(Convert.ToString(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_SCORE])) || string.IsNullOrEmpty(Convert.ToString(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_RESP])) || string.IsNullOrEmpty(Convert.ToString(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_BPS])))
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.RTSScore, CustomDialogIcon.Information);
                }
                else
                {
                    // GCS is converted directly, while respiration and systolic pressure go
                    // through TryParse. An unparsable respiration or pressure text becomes 0 and
                    // scores 0 in its band.
                    decimal _totalGCSScore = Convert.ToDecimal(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_SCORE]);
                    double _gcsVal = 0;
                    double _respVal = 0;
                    double _bpVal = 0;
                    decimal _vsResp, _vsBps;
                    // TryParse leaves the out value at 0 on failure, which matches none of the
                    // bands below.
                    decimal.TryParse(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_RESP].ToSafeString(), out _vsResp);
                    decimal.TryParse(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_BPS].ToSafeString(), out _vsBps);
                    
                    // The coded GCS value starts at 0 and is replaced only when the total falls in
                    // one of getgcsval's bands.
                    _gcsVal = getgcsval(_totalGCSScore, _gcsVal);
                    
                    // Respiratory rate bands: 30 and above scores 3, 10–29 scores 4, 6–9 scores 2
                    // and 1–5 scores 1. A rate of 0 matches no band and keeps the value 0. For
                    // example, a rate of 20 scores 4, while a rate of 32 scores 3.
                    if (_vsResp >= 30)
                    {
                        _respVal = 3;
                    }
                    else if (_vsResp >= 10 && _vsResp <= 29)
                    {
                        _respVal = 4;
                    }
                    else if (_vsResp >= 6 && _vsResp <= 9)
                    {
                        _respVal = 2;
                    }
                    else if (_vsResp >= 1 && _vsResp <= 5)
                    {
                        _respVal = 1;
                    }

                    // Systolic pressure bands: 90 and above scores 4, 76–89 scores 3, 50–75 scores
                    // 2 and 1–49 scores 1. A value of 0 keeps 0, so 120 scores 4 and 60 scores 2.
                    if (_vsBps >= 90)
                    {
                        _bpVal = 4;
                    }
                    else if (_vsBps >= 76 && _vsBps <= 89)
                    {
                        _bpVal = 3;
                    }
                    else if (_vsBps >= 50 && _vsBps <= 75)
                    {
                        _bpVal = 2;
                    }
                    else if (_vsBps >= 1 && _vsBps <= 49)
                    {
                        _bpVal = 1;
                    }

                    // Without a DP_RTSCALC data-point value the method returns without storing any
                    // score, even though all inputs were present.
                    if (Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_RTSCALC] == null)
                        return;

                    // When DP_RTSCALC equals 1 the coded values are weighted and summed; otherwise
                    // they are added plainly. Take GCS 14, rate 20 and systolic 120, which code to
                    // 4, 4 and 4. The weighted result is 3.7472 + 1.1632 + 2.9304 = 7.8408, and
                    // the plain sum is 12.
                    double _rctsResult = Convert.ToDecimal(Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_RTSCALC]) == 1 ? (_gcsVal * 0.9368) + (_respVal * 0.2908) + (_bpVal * 0.7326) : _gcsVal + _respVal + _bpVal;

                    // The double result is converted back to decimal and stored as VS_TRAUMA_SCORE
                    // on the vitals model.
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("VS_TRAUMA_SCORE", Convert.ToDecimal(_rctsResult));
                }
                #endregion
            }
            else
            {
                #region Pediatric Trauma Score
                // The pediatric score needs the patient's weight, the weight type and the systolic
                // pressure. If any of them is empty, an information message is shown instead of
                // the scoring window.
                var weight = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.WEIGHT];
                var wType = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.WEIGHT_TYPE];
                var bps = Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_BPS];

                if (!string.IsNullOrEmpty(weight.ToSafeString()) &&
                    !string.IsNullOrEmpty(wType.ToSafeString()) &&
                    !string.IsNullOrEmpty(bps.ToSafeString()))
                {
                    // The vitals row and the patient main row are shared with the pediatric
                    // controller, which reads and writes them through this two-element array.
                    TableRow[] tables = new TableRow[2];
                    tables[0] = Tables[TableStringDeclarations.PR_VITALS];
                    tables[1] = Tables[TableStringDeclarations.PT_MAIN];
                    _pediatricTraumaScoreController = _lazyLoadPediatricTraumaScoreController(tables);
                    _pediatricTraumaScoreController.ShowAsMainWindow(Model.View);

                    // After the window returns, PTS_SCORE is read from the shared vitals row and
                    // copied to VS_PEDTRAUMA_SCORE on the model.
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>("VS_PEDTRAUMA_SCORE", Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.PTS_SCORE].SafeConvert<decimal?>());
                    // The component fields and PTS_SCORE are then set to null on the model, so
                    // only the copied total remains set there.
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.MENTAL_STATUS, new decimal?());
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.AIRWAY, new decimal?());
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.SKELETAL, new decimal?());
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.OPEN_WOUNDS, new decimal?());
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(ColumnStringDeclarations.PTS_SCORE, new decimal?());


                }
                else
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.PTSSCore, CustomDialogIcon.Information);
                }
                #endregion
            }
        }

        /// <summary>
        /// Maps a total GCS to a coded value: 13–15 gives 4, 9–12 gives 3, 6–8 gives 2 and 4–5
        /// gives 1. Any other total returns the passed-in value unchanged, which is 0 from
        /// CalculateRTS. For example, a total of 10 returns 3, and a total of 3 returns 0.
        /// </summary>
        private static double getgcsval(decimal _totalGCSScore, double _gcsVal)
        {
            if (_totalGCSScore >= 13 && _totalGCSScore <= 15)
            {
                _gcsVal = 4;
            }
            else if (_totalGCSScore >= 9 && _totalGCSScore <= 12)
            {
                _gcsVal = 3;
            }
            else if (_totalGCSScore >= 6 && _totalGCSScore <= 8)
            {
                _gcsVal = 2;
            }
            else if (_totalGCSScore >= 4 && _totalGCSScore <= 5)
            {
                _gcsVal = 1;
            }
            // The incoming _gcsVal serves only as the default for totals outside every band.
            return _gcsVal;
        }

        /// <summary>
        /// Declares the lookup lists this screen needs. Each key maps to the same name, so the list
        /// is requested under the key it is stored as.
        /// </summary>
        protected override void CreateLookups()
        {
            // A dictionary initializer throws at construction if the same key is added twice, so
            // any new key must be distinct from the existing ones.
            LookupsRequired = new Dictionary<string, string>()
            {
                {LookupStringDeclarations.PROTOCOL, LookupStringDeclarations.PROTOCOL},
                {LookupStringDeclarations.RHYTHM, LookupStringDeclarations.RHYTHM},
                {LookupStringDeclarations.REGULARITY, LookupStringDeclarations.REGULARITY},
                {LookupStringDeclarations.BPMETHOD, LookupStringDeclarations.BPMETHOD},
                {LookupStringDeclarations.EFFORT, LookupStringDeclarations.EFFORT},
                {LookupStringDeclarations.GCSEABOVE, LookupStringDeclarations.GCSEABOVE},
                {LookupStringDeclarations.GCSEBELOW, LookupStringDeclarations.GCSEBELOW},
                {LookupStringDeclarations.GCSMABOVE, LookupStringDeclarations.GCSMABOVE },
                {LookupStringDeclarations.GCSMBELOW, LookupStringDeclarations.GCSMBELOW },
                {LookupStringDeclarations.GCSVABOVE, LookupStringDeclarations.GCSVABOVE },
                {LookupStringDeclarations.GCSVBELOW, LookupStringDeclarations.GCSVBELOW },
                {LookupStringDeclarations.QUALIFIER, LookupStringDeclarations.QUALIFIER},
                {LookupStringDeclarations.ECGTYPE, LookupStringDeclarations.ECGTYPE},
                {LookupStringDeclarations.ETCO2TYPE, LookupStringDeclarations.ETCO2TYPE},
                {LookupStringDeclarations.TEMPMETHOD, LookupStringDeclarations.TEMPMETHOD},
                {LookupStringDeclarations.LOC, LookupStringDeclarations.LOC},
                {LookupStringDeclarations.HRMETHOD, LookupStringDeclarations.HRMETHOD},
                {LookupStringDeclarations.ECGMETHOD, LookupStringDeclarations.ECGMETHOD},
                {LookupStringDeclarations.HRPERTINENT, LookupStringDeclarations.HRPERTINENT},
                {LookupStringDeclarations.RHYTHEMPERTINENT, LookupStringDeclarations.RHYTHEMPERTINENT},
                {LookupStringDeclarations.SAO2PERTINENT, LookupStringDeclarations.SAO2PERTINENT},
                {LookupStringDeclarations.ETCO2PERTINENT, LookupStringDeclarations.ETCO2PERTINENT},
                {LookupStringDeclarations.RESPPERTINENT, LookupStringDeclarations.RESPPERTINENT},
                {LookupStringDeclarations.GLUPERTINENT, LookupStringDeclarations.GLUPERTINENT},
                {LookupStringDeclarations.TEMPPERTINENT, LookupStringDeclarations.TEMPPERTINENT},
                {LookupStringDeclarations.BPSPERTINENT, LookupStringDeclarations.BPSPERTINENT},
                {LookupStringDeclarations.BPDPERTINENT, LookupStringDeclarations.BPDPERTINENT},
                {LookupStringDeclarations.COPERTINENT, LookupStringDeclarations.COPERTINENT},
                {LookupStringDeclarations.GCSEPERTINENT, LookupStringDeclarations.GCSEPERTINENT},
                {LookupStringDeclarations.GCSVPERTINENT, LookupStringDeclarations.GCSVPERTINENT},
                {LookupStringDeclarations.GCSMPERTINENT, LookupStringDeclarations.GCSMPERTINENT},
                {LookupStringDeclarations.TOTGCSPERTINENT, LookupStringDeclarations.TOTGCSPERTINENT},
                {LookupStringDeclarations.PAINPERTINENT, LookupStringDeclarations.PAINPERTINENT},
                {LookupStringDeclarations.RTSPERTINENT, LookupStringDeclarations.RTSPERTINENT},
                {LookupStringDeclarations.APGARPERTINENT, LookupStringDeclarations.APGARPERTINENT}
            };
        }

        /// <summary>
        /// Fills fixed lists in code, then builds the thrombolytic and stroke scale lists from SQL.
        /// The SQL branch depends on whether pertinent negatives are applied and on the values
        /// already stored on the vitals row.
        /// </summary>
        protected override void CreateConstantLookups()
        {
            // Most lists start with a blank entry whose value is null, which lets a selection be
            // cleared. The pain list then offers integers 0 through 10, each shown as its own
            // digit.
            Lookups.Add(LookupStringDeclarations.PAIN, new ObservableCollection<object>
                    {
                        new LookupValue { Display = "", Value = null},
                        new LookupValue { Display = "0", Value = 0},
                        new LookupValue { Display = "1", Value = 1},
                        new LookupValue { Display = "2", Value = 2},
                        new LookupValue { Display = "3", Value = 3},
                        new LookupValue { Display = "4", Value = 4},
                        new LookupValue { Display = "5", Value = 5},
                        new LookupValue { Display = "6", Value = 6},
                        new LookupValue { Display = "7", Value = 7},
                        new LookupValue { Display = "8", Value = 8},
                        new LookupValue { Display = "9", Value = 9},
                        new LookupValue { Display = "10", Value = 10}
                    });

            // Temperature unit values are chars, not strings, and this list has no blank entry, so
            // a unit cannot be cleared through it.
            Lookups.Add(LookupStringDeclarations.TEMPUNIT, new ObservableCollection<object>
                    {
                        new LookupValue { Display = "C", Value = 'C'},
                        new LookupValue { Display = "F", Value = 'F'}
                    });

            // The appearance, activity, pulse, respiration and irritability lists each map three
            // choices to 0, 1 and 2 after the blank entry.
            Lookups.Add(LookupStringDeclarations.APPEARANCE, new ObservableCollection<object>
                    {
                        new LookupValue { Display = "", Value = null},
                        new LookupValue { Display = "Blue, Pale", Value = 0},
                        new LookupValue { Display = "Body Pink, Ext. Blue", Value = 1},
                        new LookupValue { Display = "Pink", Value = 2}
                    });

            Lookups.Add(LookupStringDeclarations.ACTIVITY, new ObservableCollection<object>
                    {
                        new LookupValue { Display = "", Value = null},
                        new LookupValue { Display = "Limp", Value = 0},
                        new LookupValue { Display = "Some Flexion", Value = 1},
                        new LookupValue { Display = "Good Flextion", Value = 2}
                    });

            Lookups.Add(LookupStringDeclarations.PULSE, new ObservableCollection<object>
                    {
                        new LookupValue { Display = "", Value = null},
                        new LookupValue { Display = "Absent", Value = 0},
                        new LookupValue { Display = "<100", Value = 1},
                        new LookupValue { Display = ">100", Value = 2}
                    });

            Lookups.Add(LookupStringDeclarations.RESPIRATION, new ObservableCollection<object>
                    {
                        new LookupValue { Display = "", Value = null},
                        new LookupValue { Display = "Absent", Value = 0},
                        new LookupValue { Display = "Weak", Value = 1},
                        new LookupValue { Display = "Strong", Value = 2}
                    });

            Lookups.Add(LookupStringDeclarations.IRRITABILITY, new ObservableCollection<object>
                    {
                        new LookupValue { Display = "", Value = null},
                        new LookupValue { Display = "No Response", Value = 0},
                        new LookupValue { Display = "Some Motion", Value = 1},
                        new LookupValue { Display = "Good Motion", Value = 2}
                    });

            Lookups.Add("NOTIFYMETHOD", new ObservableCollection<object>
                   {
                        new LookupValue { Display = "", Value = null},
                        new LookupValue { Display = "No Response", Value = 0},
                        new LookupValue { Display = "Some Motion", Value = 1},
                        new LookupValue { Display = "Good Motion", Value = 2}
                    });

            // The stored thrombolytic value decides whether the query must also include that
            // specific row, so an existing selection can still display.
            string _isThrombolyticDone = Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_THROM].ToSafeString();
            // With pertinent negatives applied, every thrombolytic screen row is offered, ordered
            // by name, with no NEMSIS3 filter.
            if (Model.IsPRNEGATIVEApplied)
            {
                Lookups["THROMBOLYTIC"] = new ObservableCollection<object>(_vitalService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                                                    SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen ORDER BY Display;"));
            }
            else if (!string.IsNullOrEmpty(_isThrombolyticDone))
            {
                // Without negatives applied but with a stored value, the list has three parts:
                // rows whose nemsis3 is not in TB_NEMSIS3_NEGATIVES, rows with IDs from -25 to -5,
                // and the stored ID itself. Single quotes are doubled in that ID. UNION also drops
                // duplicate rows across the parts.
                Lookups["THROMBOLYTIC"] = new ObservableCollection<object>(_vitalService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where nemsis3 not in (select ID from TB_NEMSIS3_NEGATIVES)
                                                                UNION
                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where id between -25 and -5
                                                                UNION
                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where id = '" + _isThrombolyticDone.Replace("'", "''") + "'"));

            }

            else
            {
                // Without negatives applied and no stored value, only the filtered rows and the
                // -25 to -5 ID range are offered.
                Lookups["THROMBOLYTIC"] = new ObservableCollection<object>(_vitalService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where nemsis3 not in (select ID from TB_NEMSIS3_NEGATIVES)
                                                                UNION
                                                                SELECT NAME as Display, ID as [Value] FROM tb_nhtsa_thromscreen where id between -25 and -5"));
            }
            // The stored stroke scale value and the chart's PRID drive the stroke scale query in
            // the same three-way pattern as the thrombolytic list.
            string strokeScale = Tables[TableStringDeclarations.PR_VITALS]["VS_STROKESCALE"].ToSafeString();
            // Stroke scales are limited to those linked through CMDFAC_STROKE_SCALE to the command
            // facility on the chart's PR_MAIN row.
            string PRID = _chartDetails.PRID.ToSafeString();
            //Filtered based on NEMSIS3 field using the lookups from NEMSIS 3 Section - 0329
            if (Model.IsPRNEGATIVEApplied)
            {
                // With negatives applied, every scale linked to the facility is offered, with no
                // NEMSIS3 filter.
                Lookups["STROKESCALE"] = new ObservableCollection<object>(_vitalService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                                                     SELECT tss.NAME as Display, tss.ID as [Value] FROM TB_STROKE_SCALE tss,PR_MAIN pr, CMDFAC_STROKE_SCALE css 
                                                                                                     where pr.CMDFAC_ID = css.CMDFAC_ID
                                                                                                     AND css.STROKE_SCALE_ID = tss.ID 
                                                                                                     AND pr.PRID = '" + PRID + "' ORDER BY Display;"));
            }
            else if (!string.IsNullOrEmpty(strokeScale))
            {
                // With a stored value, facility-linked scales are offered whose NEMSIS3_EVITALS29
                // is not a negative, or whose ID is below zero. The stored scale ID is unioned in
                // even if it is not linked to the facility.
                Lookups["STROKESCALE"] = new ObservableCollection<object>(_vitalService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                                                                SELECT tss.NAME as Display, tss.ID as [Value] FROM TB_STROKE_SCALE tss,PR_MAIN pr, CMDFAC_STROKE_SCALE css
                                                                                                                where 
                                                                                                                (tss.NEMSIS3_EVITALS29 not in (select ID from TB_NEMSIS3_NEGATIVES) OR tss.Id < 0)
                                                                                                                AND pr.CMDFAC_ID = css.CMDFAC_ID
                                                                                                                AND css.STROKE_SCALE_ID = tss.ID 
                                                                                                                and pr.prid = '" + PRID + "'UNION" + @"
                                                                                                                SELECT NAME as Display, ID as [Value] FROM TB_STROKE_SCALE where id = '" + strokeScale.Replace("'", "''") + @"'  Order by display"));
            }
            else
            {
                // With no stored value, only the filtered, facility-linked scales are offered.
                Lookups["STROKESCALE"] = new ObservableCollection<object>(_vitalService.GetLookup(@"SELECT '' AS Display, null AS [Value] UNION 
                                                                                                            SELECT tss.NAME as Display, tss.ID as [Value] FROM TB_STROKE_SCALE tss,PR_MAIN pr, CMDFAC_STROKE_SCALE css
                                                                                                            where 
                                                                                                            (tss.NEMSIS3_EVITALS29 not in (select ID from TB_NEMSIS3_NEGATIVES) OR tss.Id < 0)
                                                                                                            AND pr.CMDFAC_ID = css.CMDFAC_ID
                                                                                                            AND css.STROKE_SCALE_ID = tss.ID 
                                                                                                            and pr.prid = '" + PRID + "'"));
            }
        }

        /// <summary>
        /// Builds the lookups that depend on the current chart: procedures, associated users and
        /// authorizations.
        /// </summary>
        protected override void CreateFilterLookups()
        {
            // Without a procedures row the method returns before adding any lookup, including the
            // user and authorization lists below.
            if (Tables[TableStringDeclarations.PR_PROCEDURES] == null)
                return;

            // The procedures list and all of its removals apply only when a data-points row is
            // present. The user and authorization lists are added either way.
            if (Tables[TableStringDeclarations.TB_DATAPOINTS] != null)
            {
                // Procedures are fetched for the chart's PRID. The hide-by-staff flag is passed as
                // true only when DP_HIDE_FIELDS_BY_STAFF equals 1.
                Lookups.Add(LookupStringDeclarations.PROCEDURES, new ObservableCollection<object>(_vitalService.GetProcedures(_chartDetails.PRID, Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_HIDE_FIELDS_BY_STAFF].GetDecimal() == 1)));

                //Critical Care Addition
                var ccEnabled = Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_HIDE_FIELDS_BY_STAFF].GetDecimal();
                // When the same flag equals 1 and the unit staff value is not 4, the first entry
                // shown as "Critical Care" is removed, matched without regard to case.
                if (ccEnabled == 1)
                {
                    if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_STAFF].GetDecimal() != 4)
                    {
                        var row = Lookups[LookupStringDeclarations.PROCEDURES].Cast<LookupValue>().FirstOrDefault(r => r.Display.Equals("Critical Care", StringComparison.InvariantCultureIgnoreCase));
                        if (row != null)
                        {
                            Lookups[LookupStringDeclarations.PROCEDURES].Remove(row);
                        }
                    }
                }
                // The Blood Administration entry stays only when the unit staff value is 4 and the
                // CCT setting equals 1. If either check fails, the first matching entry is
                // removed.
                decimal isCCTEnabled = _vitalService.GetISCCTVAlue(StringDeclarations.IS_CCTCheck);
                if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_STAFF].GetDecimal() != 4 || isCCTEnabled != 1)
                {
                    var row = Lookups[LookupStringDeclarations.PROCEDURES].Cast<LookupValue>().FirstOrDefault(r => r.Display.Equals("Blood Administration", StringComparison.InvariantCultureIgnoreCase));
                    if (row != null)
                    {
                        Lookups[LookupStringDeclarations.PROCEDURES].Remove(row);
                    }
                }

                // Unless pertinent negatives are applied, the pertinent negative procedure and
                // medication entries are removed. They are matched by the string form of their
                // value, not by display text.
                if (!Model.IsPRNEGATIVEApplied)
                {
                    var pertinentNegativeProcedure = Lookups[LookupStringDeclarations.PROCEDURES].Cast<LookupValue>().FirstOrDefault(r => r.Value.ToString().Equals(StringDeclarations.PertinentNegativeProcedure, StringComparison.InvariantCultureIgnoreCase));
                    if (pertinentNegativeProcedure != null)
                    {
                        Lookups[LookupStringDeclarations.PROCEDURES].Remove(pertinentNegativeProcedure);
                    }

                    var pertinentNegativeMedication = Lookups[LookupStringDeclarations.PROCEDURES].Cast<LookupValue>().FirstOrDefault(r => r.Value.ToString().Equals(StringDeclarations.PertinentNegativeMedication, StringComparison.InvariantCultureIgnoreCase));
                    if (pertinentNegativeMedication != null)
                    {
                        Lookups[LookupStringDeclarations.PROCEDURES].Remove(pertinentNegativeMedication);
                    }
                }
            }

            // The users list is fetched for the chart's PRID and added without a blank entry.
            Lookups.Add(LookupStringDeclarations.ASSOCIATEDUSER, new ObservableCollection<object>(_vitalService.GetAssessedBy(_chartDetails.PRID)));

            // The authorization list starts with a blank entry whose value is null.
            Lookups.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object>
                {
                    new LookupValue { Display = "", Value = null}
                });
            // Entries filtered by the procedures row's PRID are appended first.
            Lookups[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(LookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, Tables[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.PRID])));
            // All TB_PRPROCEDURE_AUTH rows, ordered by name, are appended after the filtered
            // entries. An entry returned by both sources appears twice, because nothing here
            // merges the two lists.
            Lookups[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(LookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));
        }
    }
}
