/*
 * Builds the basic-vitals part of the vitals controller. The constructor stores its services and
 * lazy factories and attaches a weak property-change listener to every table.
 * CreateUniqueProperties then registers computed visibility and label properties on the
 * BasicVitals view model, which read data-point switches from TB_DATAPOINTS and the patient's age
 * from PT_MAIN. Private delegate fields hold the calculations for the GCS total, mean arterial
 * pressure, the APGAR total and an APGAR-visibility rule, and each parses raw cell objects.
 * CreateBaseVitalProperties also refreshes the stored GCS score and copies the stored MAP to the
 * view model, while SetMAP recomputes MAP from the two blood-pressure cells and writes it back.
 */
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Media.Animation;

namespace pelsaZo.Application.Controllers
{
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView>
    {
        /// <summary>
        /// Starts as an empty handler, so invoking it before a replacement is assigned does
        /// nothing.
        /// </summary>
        internal System.Action<TableRow> UpdatePrMainFromAdvanceVital = (tebleRow) =>
        {
        };

        private string _filterEcgMethods = string.Empty;
        private string _filterQualifiers = string.Empty;
        private string _filterRhythms = string.Empty;

        private string _painScaleComment = string.Empty;

        /// <summary>
        /// Stores the services and lazy factories, links the audit controller to this chart, loads
        /// the chart model and subscribes to property changes on every table.
        /// </summary>
        internal VitalController(VitalsViewModel model,
            Func<TableRow, StandardLayoutController> lazyStandardLayoutController,
            IMessageBoxService messageBoxService, IVitalService vitalService,
            ILookupService lookupService, IStandardLayoutService standardLayoutService,
            Func<TableRow[], PainQualityController> lazyPainQualityController,
            Func<TableRow[], PainScaleController> lazyPainScaleController,
            Func<TableRow[], PediatricTraumaScoreController> lazyPediatricTraumaScoreController,
            Func<TableRow, IabpMaintenanceController> lazyIabpMaintenanceController, ChartDetails chartDetails,
            AuditController audit, Func<ChartDetails, SedationController> lazyLoadSedationController, Func<StrokeScaleScoresViewModel> strokeScaleScoresViewModel,
            INeuroService neuroService)
        {
            _chartDetails = chartDetails;
            Model = model;
            Model.DisplayTitle = "Vitals";
            _messageBoxService = messageBoxService;
            _vitalService = vitalService;
            LookupService = lookupService;
            this._lazyStandardLayoutController = lazyStandardLayoutController;
            this._lazyLoadPediatricTraumaScoreController = lazyPediatricTraumaScoreController;
            this._lazyIabpMaintenanceController = lazyIabpMaintenanceController;
            this._standardLayoutService = standardLayoutService;
            this._lazyLoadPainQualityController = lazyPainQualityController;
            this._lazyLoadPainScaleController = lazyPainScaleController;
            _lazyStrokeScaleScoresViewModel = strokeScaleScoresViewModel;
            _audit = audit;
            // The audit controller receives the same ChartDetails instance this controller holds,
            // so both refer to one chart.
            _audit.ChartDetails = _chartDetails;
            _lazyLoadSedationController = lazyLoadSedationController;
            // The chart model is looked up through the shared current context by this chart's
            // PRID.
            Model.ChartModel = OptiMobileContext.Current.GetChartModel(this._chartDetails.PRID);
            _neuroService = neuroService;
            Tables.ForEach(t =>
            {
                // Removing before adding keeps the handler from being attached twice to the same
                // table.
                base.RemoveWeakEventListener(t.Value, OnTablePropertyChanged);
                base.AddWeakEventListener(t.Value, OnTablePropertyChanged);
            });
        }

        private string _selectedProcedureName = string.Empty;
        /// <summary>
        /// Thirteen vital and assessment column names kept together in one array.
        /// </summary>
        private string[] _col = { "VS_HR", "VS_BPS", "VS_BPD", "VS_SAO2", "VS_RESP", "GCS_E", "GCS_M", "GCS_V", "PAIN", "PROTOCOL", "ASSESSED_BY", "VS_RESP_EFFORT", "VS_TEMP" };

        /// <summary>
        /// Maps a procedure name to the key of the view model that handles it. The empty name maps
        /// to the general Procedures view model. Both Medication and "Wasted Medication" lead to
        /// the same Medication view model. Lookups use the default, case-sensitive string comparer.
        /// </summary>
        private Dictionary<string, string> _procedureViewModels = new Dictionary<string, string>
                {
                    { string.Empty, ViewModelsResource.Procedures },
                    { StringDeclarations.HospitalNotify, ViewModelsResource.HospitalNotification },
                    { StringDeclarations.Airway, ViewModelsResource.Airway },
                    { StringDeclarations.Cardiac, ViewModelsResource.Cardiac },
                    { StringDeclarations.Immobilization, ViewModelsResource.Immobilization },
                    { StringDeclarations.InitiateIV, ViewModelsResource.IV },
                    { StringDeclarations.Intubation, ViewModelsResource.Intubation },
                    { StringDeclarations.Labs , ViewModelsResource.Labs },
                    { StringDeclarations.MedicalConsult, ViewModelsResource.MedicalConsult },
                    { StringDeclarations.Medication, ViewModelsResource.Medication },
                     { "Wasted Medication", ViewModelsResource.Medication },
                    { StringDeclarations.Titrate, ViewModelsResource.Titrate },
                    { StringDeclarations.Ventilator, ViewModelsResource.Ventilator },
                    { StringDeclarations.Drain, ViewModelsResource.Drain },
                    { StringDeclarations.Extrication, ViewModelsResource.Extrication },
                    { StringDeclarations.Rescue, ViewModelsResource.Rescue },
                    { StringDeclarations.WoundCare, ViewModelsResource.WoundCare },
                    { StringDeclarations.Childbirth, ViewModelsResource.ChildBirth },
                    { StringDeclarations.CriticalCare, ViewModelsResource.CriticalCare },
                    { StringDeclarations.Operations , ViewModelsResource.Operations },
                    { StringDeclarations.PertinentNegativeProcedure , ViewModelsResource.PertinentNegativeProcedure },
                    { StringDeclarations.PertinentNegativeMedication , ViewModelsResource.PertinentNegativeMedication },
                    { StringDeclarations.BloodAdministration , ViewModelsResource.BloodAdministration },
                };

        private List<string> _properties = new List<string>();
        /// <summary>
        /// Decides whether APGAR fields apply. The arguments are, in order: birth time, died date,
        /// died time, a score code and an APGAR value. Three checks run in turn, and the first that
        /// passes returns true. An APGAR value that does not parse leaves apgarScore at 0.
        /// </summary>
        private Func<object, object, object, object, object, bool> showApgarFields = (birthValue, diedValue, diedAtValue, scoreValue, apgarValue) =>
        {
            var birthTime = birthValue.GetSafeDateTime();
            var diedTime = diedValue.GetSafeDateTime();
            var diedAtTime =diedAtValue.GetSafeDateTime();
            var score = scoreValue.ToSafeString();
            decimal.TryParse(apgarValue.ToSafeString(), out var apgarScore);

            // The date part comes from diedValue and the time of day from diedAtValue. All three
            // values must be present for this check.
            if (diedTime != null && diedAtTime != null && birthTime != null)
            {
                // For example, diedValue of 3 May at any time and diedAtValue at 14:20:05 give
                // 3 May 14:20:05.
                var date = new DateTime(diedTime.Value.Year, diedTime.Value.Month, diedTime.Value.Day, diedAtTime.Value.Hour, diedAtTime.Value.Minute, diedAtTime.Value.Second);
                // A birth earlier than the combined moment gives negative hours and also passes.
                // For example, a combined 14:20:05 and a birth at 15:10:05 give about 0.83 hours,
                // which is true, while a birth at 15:30:05 gives 1.17 hours and falls through.
                if (birthTime.Value.Subtract(date).TotalHours <= 1)
                {
                    return true;
                }
            }

            // ToUpper makes "h" match as well as "H". An APGAR value of 1 or 0, or one that does
            // not parse and so reads as 0, then returns true.
            if (score != null && score.ToUpper() == "H" && apgarScore <= 1)
            {
                return true;
            }
            // Unlike the first check, this one needs no died time, but both the died date and the
            // birth time must be present.
            if (diedTime == null || birthTime == null) { return false; }
            // This is the number of hours from diedValue to the birth time. The result is true
            // only in the window above 0 and up to 25 hours. A birth at or before diedValue gives
            // false.
            var hoursSinceDied = birthTime.Value.Subtract(Convert.ToDateTime(diedTime)).TotalHours;
            // For example, a died date of 3 May 08:00 and a birth at 4 May 06:00 give 22 hours,
            // which is true. A birth at 4 May 10:00 gives 26 hours, which is false.
            if (hoursSinceDied <= 25 && hoursSinceDied > 0) { return true; } else { return false; }
        };

        /// <summary>
        /// Sums the eye, motor and verbal GCS components. If any component is blank, unparsable or
        /// zero, the result is null rather than a partial sum. For example, 4, 6 and 5 give 15,
        /// while 4, blank and 5 give null.
        /// </summary>
        private Func<object, object, object, decimal?> calculateGCSScore = (t1, t2, t3) =>
            {
                int.TryParse(t1.ToSafeString(), out var gcs_e);
                int.TryParse(t2.ToSafeString(), out var gcs_m);
                int.TryParse(t3.ToSafeString(), out var gcs_v);
                if ((gcs_e != 0 && gcs_m != 0 && gcs_v != 0) && (!string.IsNullOrEmpty(t1.ToSafeString()) || !string.IsNullOrEmpty(t2.ToSafeString()) || !string.IsNullOrEmpty(t3.ToSafeString())))
                {
                    return (gcs_e + gcs_m + gcs_v).GetNullableDecimal();
                }

                return null;
            };
        /// <summary>
        /// Computes mean arterial pressure as (systolic + 2 × diastolic) / 3, rounded to a whole
        /// number and returned as text. It returns an empty string when either pressure is missing
        /// or the diastolic value is not numeric.
        /// </summary>
        private Func<object, object, string> calculateMAP = (bps, bpd) =>
            {
                if (!string.IsNullOrEmpty(bps?.ToString()) && !string.IsNullOrEmpty(bpd?.ToString()) && bpd.ToSafeString().IsNumeric())
                {
                    // The systolic text is not checked as numeric, so a value that int.TryParse
                    // cannot read becomes 0 here.
                    int.TryParse(bps.ToSafeString(), out var systolic);
                    int.TryParse(bpd.ToSafeString(), out var distolic);

                    // For example, 120 over 80 gives (120 + 160) / 3 = 93.33, returned as "93".
                    // Decimal arithmetic keeps the fraction until Math.Round, and with a divisor
                    // of 3 the fraction is never exactly one half.
                    return (Math.Round(((decimal)systolic + 2 * (decimal)distolic) / 3)).ToString();
                }

                return string.Empty;
            };

        /// <summary>
        /// Converts each of the five APGAR components to decimal and adds them. For example, 2, 2,
        /// 1, 2 and 1 give 8.
        /// </summary>
        private Func<object, object, object, object, object, decimal?> calculateAPGARScore = (pulse, respiration, activity, irritability, appearance) =>
        {
            return pulse.SafeConvert<decimal>() + respiration.SafeConvert<decimal>() + activity.SafeConvert<decimal>() + irritability.SafeConvert<decimal>() + appearance.SafeConvert<decimal>();
        };

        /// <summary>
        /// Shows the assessed-by field only when the DP_ASSESSEDBY data point converts to 1; any
        /// other number hides it.
        /// </summary>
        protected override void CreateProperties()
        {
            if (Model != null)
            {
                Model.IsAssessedUserVisible = Convert.ToInt32(Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_ASSESSEDBY]) == 1;
            }
        }

        /// <summary>
        /// Registers the basic vital properties before the advanced ones.
        /// </summary>
        protected override void CreateUniqueProperties()
        {
            CreateBaseVitalProperties();
            CreateAdvancedVitalProperties();
        }

        /// <summary>
        /// Works out two measures of the patient's age: months for the GCS switches and hours for
        /// the trauma-score switches. It then registers computed properties on the BasicVitals view
        /// model. If that view model is missing or of another type, the as-cast gives null and
        /// nothing is registered.
        /// </summary>
        private void CreateBaseVitalProperties()
        {
            var basicVitalViewModel = this.ViewModels[ViewModelsResource.BasicVitals] as BasicVitalsViewModel; ;
            // patientAge falls back to 0 only when PT_MAIN is null. Otherwise it starts as the raw
            // age and is rescaled to months below.
            var patientAge = Tables[TableStringDeclarations.PT_MAIN] != null ? Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE].SafeConvert<decimal>() : 0;

            double diffTime = 0;
            var currentAge = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE].SafeConvert<decimal>();
            var ageType = Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.AGE_TYPE].ToSafeString();
            if (basicVitalViewModel != null)
            {
                // diffTime stays 0 unless both the dispatch time and the date of birth are
                // present. In that case it is the patient's age in hours at dispatch.
                if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DT_DISP] != null && Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB] != null)
                {
                    var dtDisp = Tables[TableStringDeclarations.PR_MAIN].Value<DateTime>(ColumnStringDeclarations.DT_DISP);
                    var dPHRDateOfBirth = Convert.ToDateTime(Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.DOB]);
                    diffTime = dtDisp.Subtract(dPHRDateOfBirth).TotalHours;
                }

                // Converts the raw age to months, using 30-day months. "h" divides by 720 hours,
                // "d" divides by 30 days and "y" multiplies by 12; any other unit, such as "m", is
                // kept as is. Convert.ToInt32 rounds to the nearest integer with ties to even, so
                // 45 days gives 1.5 and becomes 2 months.
                switch (ageType)
                {
                    case "h":
                        patientAge = Convert.ToInt32(currentAge / 720);
                        break;
                    case "d":
                        patientAge = Convert.ToInt32(currentAge / 30);
                        break;
                    case "y":
                        patientAge = Convert.ToInt32(currentAge * 12);
                        break;
                }

                Func<string, string, bool> isDataPointOn = (t, c) =>
                {
                    return Convert.ToInt32(Tables[t][c]) == 1;
                };
                // The two GCS age tests split at 24 months. With the GCS data point on, a
                // 2-year-old (24 months) gets the below-age controls and a 3-year-old (36 months)
                // gets the above-age ones. With the data point off, both tests are false.
                Func<bool> isDPGCSForBelowAge = () =>
                {
                    return Tables[TableStringDeclarations.TB_DATAPOINTS].Value<decimal>(ColumnStringDeclarations.DP_GCS) == 1 && patientAge <= 24;
                };

                Func<bool> isDPGCSForAboveAge = () =>
                {
                    return Tables[TableStringDeclarations.TB_DATAPOINTS].Value<decimal>(ColumnStringDeclarations.DP_GCS) == 1 && patientAge > 24;
                };

                Func<bool> isGCSPertinentVisible = () =>
                {
                    return (Model.IsPRNEGATIVEApplied && (isDPGCSForBelowAge() || isDPGCSForAboveAge()));
                };

                // Converts currentAge to hours, using 24-hour days, 30-day months and 365-day
                // years; "h" and any other unit are kept as is. For example, 2 y becomes 17520
                // hours.
                switch (ageType)
                {
                    case "d":
                        currentAge = Convert.ToInt32(currentAge * 24);
                        break;
                    case "m":
                        currentAge = Convert.ToInt32(currentAge * 30 * 24);
                        break;
                    case "y":
                        currentAge = Convert.ToInt32(currentAge * 365 * 24);
                        break;
                }

                // 105120 is 12 × 365 × 24, that is, twelve of the years used above, in hours. When
                // the trauma-score data point is "1", PTS shows only if both the age at dispatch
                // and the recorded age are at or below that limit. RTS shows if either one exceeds
                // it, so exactly one of the two is true. When the data point is off, both are
                // false. A missing dispatch time or DOB leaves diffTime at 0, which counts as
                // within the limit.
                Func<bool> isPTSVisible = () =>
                {
                    return Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_TRAUMA_SCORE].ToString() == "1" ? diffTime <= 105120 && currentAge <= 105120 : false;
                };

                // Reads the PTS and RTS flags back from the view model by name, so it depends on
                // those two properties being registered. It is true when either score applies.
                Func<bool> isVisibleRTS = () =>
                {
                    return Convert.ToBoolean(basicVitalViewModel.Properties[PropertyStringDeclarations.IsPTSVisible]) || Convert.ToBoolean(basicVitalViewModel.Properties[PropertyStringDeclarations.IsRTSVisible]);
                };

                Func<bool> isVisibleRTS2 = () =>
                {
                    return Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_TRAUMA_SCORE].ToString() == "1" ? diffTime > 105120 || currentAge > 105120 : false;
                };

                Func<bool> isPERTINENTRTSVisible = () =>
                {
                    return Model.IsPRNEGATIVEApplied && Convert.ToBoolean(basicVitalViewModel.Properties[PropertyStringDeclarations.IsRTSVisible]);
                };

                // The label follows the same precedence: "PTS:" when PTS applies, otherwise
                // "RTS:", otherwise empty.
                Func<string> scoreLabelText = () =>
                {
                    return Convert.ToBoolean(basicVitalViewModel.Properties[PropertyStringDeclarations.IsPTSVisible]) ? "PTS:" :
                       Convert.ToBoolean(basicVitalViewModel.Properties[PropertyStringDeclarations.IsRTSVisible]) ? "RTS:" : string.Empty;
                };

                Func<string> saturationLabelText = () =>
                {
                    return Convert.ToString(Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_OXYGEN_SAT_LABEL]);
                };

                // A data-point switch counts as on only when its TB_DATAPOINTS cell converts to
                // the integer 1.
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsMethodVisible, () =>
                {
                    return isDataPointOn(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_BP_METHOD);
                });

                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsMapVisible, () =>
                {
                    return isDataPointOn(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_MAP);
                });
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsGCSControlsVisible, () =>
                {
                    return isDataPointOn(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_GCS);
                });
                // The E, M and V controls share the same two age tests, so all three components
                // switch together between the above-age and below-age variants.
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsGCSEAboveAgeControlsVisible, isDPGCSForAboveAge);
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsGCSEBelowAgeControlsVisible, isDPGCSForBelowAge);
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsGCSPertinentVisible, isGCSPertinentVisible);
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsGCSMAboveAgeControlsVisible, isDPGCSForAboveAge);
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsGCSMBelowAgeControlsVisible, isDPGCSForBelowAge);
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsGCSVAboveAgeControlsVisible, isDPGCSForAboveAge);
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsGCSVBelowAgeControlsVisible, isDPGCSForBelowAge);
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsPTSVisible, isPTSVisible);
                // IsRTSVisible uses the over-limit test rather than isVisibleRTS, which feeds the
                // keyboard flag below.
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsRTSVisible, isVisibleRTS2);
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsPERTINENTRTSVisible, isPERTINENTRTSVisible);
                // Requires both the PRNEGATIVE flag on the model and the GCS data point.
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsPERTINENTGCSControlsVisible, () =>
                {
                    return Model.IsPRNEGATIVEApplied && isDataPointOn(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_GCS);
                });
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsPTSLabelVisible, () =>
                {
                    return isDataPointOn(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_TRAUMA_SCORE);
                });
                basicVitalViewModel.Properties.Property<string>(PropertyStringDeclarations.PTSLabelText, scoreLabelText);
                basicVitalViewModel.Properties.Property<string>(PropertyStringDeclarations.SATLabelText, saturationLabelText);
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsQualifierVisible, () =>
                {
                    return isDataPointOn(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_GCS_QUAL);
                });
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsPainVisible, () =>
                {
                    return isDataPointOn(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_PAIN);
                });
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsPainQualityVisible, () =>
                {
                    return isDataPointOn(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_PAIN_QUALITY);
                });
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsGlucoseVisible, () =>
                {
                    return isDataPointOn(TableStringDeclarations.TB_DATAPOINTS, ColumnStringDeclarations.DP_VS_GLU);
                });
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsKeyBoardVisible, isVisibleRTS);
                // Pain-scale visibility depends on whether the CMDFAC_PAIN lookup returns any
                // rows, not on a data point.
                basicVitalViewModel.Properties.Property<bool>(PropertyStringDeclarations.IsVisiblePainScale, GetPainScaleVisibility);

                // The stored GCS total is recomputed from the current E, V and M cells only when
                // the PR_VITALS model has a GCS_SCORE property. It becomes null if any component
                // is missing or zero.
                if (Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).PropertyExists(ColumnStringDeclarations.GCS_SCORE))
                {
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue(ColumnStringDeclarations.GCS_SCORE, calculateGCSScore(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_E],
                       Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_V], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.GCS_M]));
                }

                // A stored MAP that is missing or does not parse leaves result at 0, so the view
                // model gets 0 rather than a blank.
                decimal.TryParse(Tables[TableStringDeclarations.PR_VITALS]["MAP"].ToSafeString(), out var result);
                basicVitalViewModel.MAP = result;
            }
        }
        /// <summary>
        /// Recomputes MAP from the current systolic and diastolic cells and writes it to the
        /// PR_VITALS model. When calculateMAP returns an empty string, the parse fails and MAP is
        /// set to null, so clearing either pressure clears MAP.
        /// </summary>
        private void SetMAP()
        {
            if (decimal.TryParse((calculateMAP(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_BPS], Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_BPD])), out decimal result))
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS)[StringDeclarations.MAP] = result;
            }
            else
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_VITALS).SetValue<decimal?>(StringDeclarations.MAP, null);
            }
        }

        /// <summary>
        /// True when PR_VITALS has at least one row for the given PRID. If the service returns
        /// null, the null-conditional operator makes the comparison false.
        /// </summary>
        private bool GetVitalsExists(decimal prid)
        {
            return _vitalService.GetDataTable("PR_VITALS", new Dictionary<string, object>

            {
                { ColumnStringDeclarations.PRID, prid}

            })?.Rows.Count > 0;
        }

        /// <summary>
        /// Queries CMDFAC_PAIN with an empty filter dictionary and reports whether any row comes
        /// back.
        /// </summary>
        private bool GetPainScaleVisibility()
        {
            return _vitalService.GetDataTable("CMDFAC_PAIN", new Dictionary<string, object>()).Rows.Count > 0;
        }
    }
}
