/*
 * Runs the Times dialog for one chart. Setup loads the chart's main row, plus two settings rows
 * (CMDFAC and SERVICES). From those settings it decides which time fields are shown, highlighted
 * or hidden, which odometer and mileage boxes appear, and which custom time labels are used. When
 * the SERVICES flag allows it, setup also loads an onset negative row. After setup, each change to
 * the main row recomputes mileage, saves on a new thread and may notify other controllers. A
 * static lock lets only one save run at a time, and each save also copies dispatch columns onto
 * sibling charts that share the same parent. The onset checkbox and code handlers share
 * isUnableToComplete and use IsStopRaiseChange so their own writes do not re-enter them.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Holds the working rows in Tables and exposes them to the view through model.Tables.
    /// Everything is loaded in AttachModel, which the constructor calls, so a new instance has
    /// already read its rows and saved the main row once before Show is called.
    /// </summary>
    public class TimesController : Controller
    {
        #region Declaration
        /// <summary>
        /// Used only to show the odometer order warning in IsOdometerValid.
        /// </summary>
        private IMessageBoxService messageBoxService;
        private TimesViewModel model;
        /// <summary>
        /// Working rows keyed by table-name constants: PR_MAIN, CMDFAC and SERVICES are always set,
        /// and PR_NEGATIVE_TIMES_ONSET only when onset negatives apply. The same rows are
        /// registered on model.Tables, so edits made here and edits made through the view reach the
        /// same data.
        /// </summary>
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Supplies the PRID used to load and stamp the onset negative row and to look up the unit
        /// type. Show also hands it to the audit controller.
        /// </summary>
        private ChartDetails chartDetails;
        private IChartService chartService;
        /// <summary>
        /// Receives chartDetails when Show runs.
        /// </summary>
        private AuditController audit;
        /// <summary>
        /// Shared by all instances; counts saves running or waiting across all dialogs.
        /// </summary>
        private static int threadCount = 0;
        /// <summary>
        /// Static, so all controller instances share it; a save from one dialog waits for a save
        /// from any other dialog to finish.
        /// </summary>
        private static readonly object saveLock = new object();
        /// <summary>
        /// Source of the lookup lists that FillLookUps copies into model.Lookups.
        /// </summary>
        private ILookupService lookupService;
        /// <summary>
        /// Used to send the main row to the signatures controller and refresh requests to the
        /// dispatch chart controller.
        /// </summary>
        private IMessenger messenger;

        /// <summary>
        /// Key is the model.Lookups name and value is the lookup requested from the service; both
        /// are upper-cased in FillLookUps. The onset combo in AttachModel reads the ONSETNEGATIVE
        /// entry, so that entry must stay here.
        /// </summary>
        private Dictionary<string, string> LookupsRequired = new Dictionary<string, string>() { { LookupStringDeclarations.ONSETNEGATIVE, LookupStringDeclarations.ONSETNEGATIVE } };

        /// <summary>
        /// ELEMENT value used both when fetching the onset negative row and when stamping it before
        /// every save, so load and save always address the same record.
        /// </summary>
        private const string SITUATION_ELEMENT = "eSituation.01";
        /// <summary>
        /// CODE value that marks the onset time as approximate; OnsetValueChanged ignores changes
        /// to this value, so the checkbox handler can write it without re-entering.
        /// </summary>
        private const string APPROXIMATE_CODE = "8801029";
        /// <summary>
        /// CODE value that ApproxPopup treats as a request to delete the negative, setting
        /// isUnableToComplete.
        /// </summary>
        private const string UNABLETO_COMPLETE = "8801023";

        /// <summary>
        /// True once a non-empty onset negative code has been chosen, or when ApproxPopup meets the
        /// UNABLETO_COMPLETE code. While it is true, OnChangeCappedCheck leaves the onset time and
        /// name box disabled instead of re-enabling them.
        /// </summary>
        private bool isUnableToComplete = false;

        #endregion Declaration
        /// <summary>
        /// Stores the services, then calls AttachModel. Because of that call, construction reads
        /// rows through chartService and saves PR_MAIN synchronously.
        /// </summary>
        internal TimesController(TimesViewModel model, IMessageBoxService messageBoxService, ChartDetails chartDetails, IChartService chartService, TableRow prmain, AuditController audit, ILookupService lookupService, IMessenger messenger)
        {
            this.messageBoxService = messageBoxService;
            this.model = model;
            this.chartDetails = chartDetails;
            this.chartService = chartService;
            this.audit = audit;
            this.messenger = messenger;
            this.lookupService = lookupService;
            // Overwrites the field initializer's list; the list collects properties for the chart
            // model's highlighting in OnChangedPrmain.
            properties = new List<string>();
            AttachModel(this.model, prmain);
        }

        #region Method

        /// <summary>
        /// The order of steps matters. The rows must be loaded before any flags are derived from
        /// them. FillLookUps must run before the combo property is added, because the property's
        /// getter reads model.Lookups. The listeners must be attached before the initial save so
        /// later edits are caught.
        /// </summary>
        internal void AttachModel(TimesViewModel model, TableRow prmain)
        {
            this.model = model;
            Tables[TableStringDeclarations.PR_MAIN] = prmain;
            // The chart model is looked up by the main row's PRID; the handlers use it for state
            // gates and OnChangedPrmain uses it for highlighting, so it must be set before any
            // listener fires.
            model.ChartModel = OptiMobileContext.Current.GetChartModel(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID]);
            // An empty filter dictionary is passed, so the CMDFAC and SERVICES rows are fetched
            // without key values.
            Tables[TableStringDeclarations.CMDFAC] = chartService.GetTableRow(TableStringDeclarations.CMDFAC, new Dictionary<string, object>());
            Tables[TableStringDeclarations.SERVICES] = chartService.GetTableRow(TableStringDeclarations.SERVICES, new Dictionary<string, object>());

            // Onset negatives apply only when the SERVICES PR_PERTNEG value converts to exactly 1;
            // any other number turns every onset-negative branch in this class off.
            this.model.IsPRNEGATIVEApplied = Convert.ToInt32(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_PERTNEG]) == 1;

            if (model.IsPRNEGATIVEApplied)
            {
                // The negative row is fetched by this chart's PRID and the situation element; the
                // PRID is then written onto it, and AcceptChanges commits that assignment as the
                // row's baseline.
                Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET] = chartService.GetTableRow(TableStringDeclarations.PR_NEGATIVE, new Dictionary<string, object> { { "PRID", chartDetails.PRID }, { "ELEMENT", SITUATION_ELEMENT } });
                Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.PRID] = chartDetails.PRID;
                Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].AcceptChanges();
            }

            // PR_ODOM picks the odometer boxes: 0 hides all four, 1 shows at-receiving and
            // at-scene, 2 shows all four. Any other value leaves the model's visibility flags as
            // they were.
            if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_ODOM].SafeConvert<int>() == 0)
            {
                VisibilityTextBox(false, false, false, false);
            }
            else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_ODOM].SafeConvert<int>() == 1)
            {
                VisibilityTextBox(true, true, false, false);
            }
            else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_ODOM].SafeConvert<int>() == 2)
            {
                VisibilityTextBox(true, true, true, true);
            }

            // PR_LPM works the same way for the mileage totals: 0 hides both, 1 shows loaded miles
            // only, 2 shows loaded and total miles.
            if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_LPM].SafeConvert<int>() == 0)
            {
                model.IsLoadMiles = false;
                model.IsTotalMiles = false;
            }
            else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_LPM].SafeConvert<int>() == 1)
            {
                model.IsLoadMiles = true;
                model.IsTotalMiles = false;
            }
            else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_LPM].SafeConvert<int>() == 2)
            {
                model.IsLoadMiles = true;
                model.IsTotalMiles = true;
            }

            //Background color default false for WPF View display 
            model.IsBackgroundColorInjury = false;
            model.IsBackgroundColoratpt = false;
            model.IsBackgroundColorlvpt = false;
            model.IsBackgroundColorTXCare = false;
            model.IsBackgroundColorfresp = false;
            model.IsBackgroundColorinqtrs = false;
            model.IsBackgroundColorTransScene = false;
            model.IsBackgroundColorStaging = false;
            model.IsBackgroundColorEnroute = false;
            model.IsBackgroundColorAtScene = false;
            model.IsBackgroundColorDepartReferring = false;
            model.IsBackgroundColorAtReceiving = false;
            model.IsBackgroundColorReceived = false;
            model.IsBackgroundColorStandBy = false;
            model.IsBackgroundColorCancelled = false;
            model.IsBackgroundColorNotified = false;
            model.IsBackgroundColorCustomTime1 = false;
            model.IsBackgroundColorCustomTime2 = false;
            model.IsBackgroundColorCustomTime3 = false;
            model.IsBackgroundColorCustomTime4 = false;

            // Each time-field setting has three states: 0 shows the field, 1 shows it and sets its
            // yellow highlight flag, and 2 hides it. A value outside 0 to 2 leaves the field's
            // flag unchanged. The helper methods below use the same rule, and most of them add a
            // fourth state, 3, that defers to SERVICES.
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_INJURY].SafeConvert<int>() == 0)
            {
                model.IsInjury = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_INJURY].SafeConvert<int>() == 1)
            {
                model.IsInjury = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorInjury = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_INJURY].SafeConvert<int>() == 2)
            {
                model.IsInjury = false;
            }

            // At-patient field, driven by the CMDFAC PR_DT_ATPT setting with the same 0/1/2 rule.
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ATPT].SafeConvert<int>() == 0)
            {
                model.IsAtPatient = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ATPT].SafeConvert<int>() == 1)
            {
                model.IsAtPatient = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColoratpt = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ATPT].SafeConvert<int>() == 2)
            {
                model.IsAtPatient = false;
            }
            // Left-patient field, from PR_DT_LVPT.
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_LVPT].SafeConvert<int>() == 0)
            {
                model.IsWithoutPatient = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_LVPT].SafeConvert<int>() == 1)
            {
                model.IsWithoutPatient = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorlvpt = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_LVPT].SafeConvert<int>() == 2)
            {
                model.IsWithoutPatient = false;
            }
            // Transfer-of-care field, from PR_DT_TXCARE.
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_TXCARE].SafeConvert<int>() == 0)
            {
                model.IsTransferCare = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_TXCARE].SafeConvert<int>() == 1)
            {
                model.IsTransferCare = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorTXCare = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_TXCARE].SafeConvert<int>() == 2)
            {
                model.IsTransferCare = false;
            }
            // First-responder field, from PR_DT_FRESP.
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_FRESP].SafeConvert<int>() == 0)
            {
                model.IsFirstResponder = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_FRESP].SafeConvert<int>() == 1)
            {
                model.IsFirstResponder = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorfresp = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_FRESP].SafeConvert<int>() == 2)
            {
                model.IsFirstResponder = false;
            }
            // In-quarters field, from PR_DT_INQTRS; this block and the ones above it have no state
            // 3, so only CMDFAC decides.
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_INQTRS].SafeConvert<int>() == 0)
            {
                model.IsQuarters = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_INQTRS].SafeConvert<int>() == 1)
            {
                model.IsQuarters = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorinqtrs = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_INQTRS].SafeConvert<int>() == 2)
            {
                model.IsQuarters = false;
            }
            // These helpers apply the same rule; each one also checks the SERVICES row when the
            // CMDFAC setting is 3.
            IsTransSceneVisible();
            IsEnrouteVisible();
            IsStagingVisible();
            IsAtSceneVisible();
            IsDepartReferringVisible();
            IsAtReceivingVisible();
            IsReceivedVisible();
            IsStandByVisible();
            IsCancelledVisible();
            IsNotifiedVisible();
            IsAcknowledgedVisible();
            IsAtLandingVisible();
            IsCallCompletedVisible();
            IsCustomTime1();
            IsCustomTime2();
            IsCustomTime3();
            IsCustomTime4();
            // These are static members of TimesViewModel, so they are shared by every view.
            // CloseApplication sets the checked flag back to false.
            TimesViewModel.IsTimesWindowChecked = true;
            // The past and future range limits come from SERVICES; they are set statically on
            // TimesViewModel and are not read anywhere else in this class.
            TimesViewModel.IsRangePast = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.DT_RANGE_PAST].SafeConvert<decimal>();
            TimesViewModel.IsRangeFuture = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.DT_RANGE_FUTURE].SafeConvert<decimal>();
            // Each label comes from SERVICES when non-blank, else from CMDFAC. Example: SERVICES
            // blank and CMDFAC "Helipad" gives the label "Helipad".
            if (string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME1_LABEL].SafeConvert<string>()))
            {
                model.CustomTime1 = Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME1_LABEL].SafeConvert<string>();
            }
            else
            {
                model.CustomTime1 = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME1_LABEL].SafeConvert<string>();
            }
            if (string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME2_LABEL].SafeConvert<string>()))
            {
                model.CustomTime2 = Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME2_LABEL].SafeConvert<string>();
            }
            else
            {
                model.CustomTime2 = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME2_LABEL].SafeConvert<string>();
            }
            if (string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME3_LABEL].SafeConvert<string>()))
            {
                model.CustomTime3 = Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME3_LABEL].SafeConvert<string>();
            }
            else
            {
                model.CustomTime3 = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME3_LABEL].SafeConvert<string>();
            }
            if (string.IsNullOrWhiteSpace(Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME4_LABEL].SafeConvert<string>()))
            {
                model.CustomTime4 = Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME4_LABEL].SafeConvert<string>();
            }
            else
            {
                model.CustomTime4 = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME4_LABEL].SafeConvert<string>();
            }
            // A label still empty after that choice gets a generic caption that is shown but not
            // written to PR_MAIN. A real label is copied into PR_MAIN so the saved row carries it.
            // A CMDFAC label made only of spaces counts as non-empty here and is stored as it is.
            if (string.IsNullOrEmpty(model.CustomTime1))
            {
                model.CustomTime1 = "Custom Time 1";
            }
            else
            {
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CUSTOM_TIME1_LABEL] = model.CustomTime1;
            }
            if (string.IsNullOrEmpty(model.CustomTime2))
            {
                model.CustomTime2 = "Custom Time 2";
            }
            else
            {
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CUSTOM_TIME2_LABEL] = model.CustomTime2;
            }
            if (string.IsNullOrEmpty(model.CustomTime3))
            {
                model.CustomTime3 = "Custom Time 3";
            }
            else
            {
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CUSTOM_TIME3_LABEL] = model.CustomTime3;
            }
            if (string.IsNullOrEmpty(model.CustomTime4))
            {
                model.CustomTime4 = "Custom Time 4";
            }
            else
            {
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.CUSTOM_TIME4_LABEL] = model.CustomTime4;
            }
            // Registers the negative row on the model as a dynamic model so the combo property
            // added below can be attached to it.
            if (model.IsPRNEGATIVEApplied)
                model.Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET] = new TableDynamicModel(Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET]);

            // Builds model.Lookups; the combo getter added at the next step looks up its list
            // there by key.
            FillLookUps(model);
            // Exposes every working row on model.Tables under the same key it has in Tables.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            if (model.IsPRNEGATIVEApplied)
            {
                // Adds a LookupValue property over the CODE column. Passing null as nullValue
                // means clearing the combo writes null into CODE.
                AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET, PropertyStringDeclarations.ONSETNEGVALUE, LookupStringDeclarations.ONSETNEGATIVE, ColumnStringDeclarations.CODE, null, null);
                // Sets the starting state from the saved code. If the code is approximate, the
                // checkbox starts checked and the negative combo is disabled. Otherwise the onset
                // time and name box are enabled only when no code is stored. These assignments
                // happen before the checkbox listener is attached, so they do not run
                // OnChangeCappedCheck.
                var value = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.CODE]);
                if (value == APPROXIMATE_CODE)
                {
                    model.IsOnsetApproxCheck = true;
                    model.IsPRNegativeEnabled = false;
                }
                else
                {
                    model.IsOnsetTimeEnabled = model.IsEnabledNameTextBox = string.IsNullOrEmpty(value) ? true : false;
                }
                // Watches CODE on the raw negative row, so combo selections reach
                // OnsetValueChanged.
                AddWeakEventListener(Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET], OnsetValueChanged, "CODE");
                // Removes then adds the checkbox listener, so a repeated AttachModel on the same
                // model keeps a single subscription.
                RemoveWeakEventListener(model, OnChangeCappedCheck, "IsOnsetApproxCheck");
                AddWeakEventListener(model, OnChangeCappedCheck, "IsOnsetApproxCheck");
            }

            // Subscribes before the initial save, so the listener is in place for any later edit
            // to the main row.
            RemoveWeakEventListener(prmain, OnChangedPrmain);
            AddWeakEventListener(prmain, OnChangedPrmain);
            // The close command runs CloseApplication.
            model.CloseCommand = new RelayCommand<TimesViewModel>(CloseApplication);
            // Saves the main row synchronously on the calling thread, which also persists the
            // custom labels copied into it above. The argument is ignored because the method
            // always saves Tables[PR_MAIN].
            SaveTableRowThread(prmain);
            // The handler is removed and added again after the initial save so only one
            // subscription remains.
            RemoveWeakEventListener(prmain, OnChangedPrmain);
            AddWeakEventListener(prmain, OnChangedPrmain);
        }

        /// <summary>
        /// Runs when IsOnsetApproxCheck changes. Work is skipped only when the box is checked and
        /// ApproxPopup returns true. That happens when DT_INJURY holds no parsable date, and
        /// ApproxPopup then clears the checkbox. With a date present and the box checked, CODE
        /// becomes APPROXIMATE_CODE; with the box unchecked, CODE is cleared. The row is saved in
        /// both cases.
        /// </summary>
        private void OnChangeCappedCheck(object sender, PropertyChangedEventArgs args)
        {
            // The chart model may be null, so the gate may be null too; when it exists, the
            // handler waits on it before touching the rows and releases it at the end of the using
            // block.
            using (var stateGate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                stateGate?.Wait();
                if (model.IsPRNEGATIVEApplied)
                {
                    if (!(model.IsOnsetApproxCheck && ApproxPopup()))
                    {
                        // Notifications from the negative row are held back while CODE is written,
                        // so OnsetValueChanged does not react to this handler's own write.
                        Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].IsStopRaiseChange = true;
                        if (model.IsOnsetApproxCheck)
                            Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.CODE] = APPROXIMATE_CODE;
                        else
                            model.Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.CODE] = null;
                        // Persists the new CODE and stamps PRID and ELEMENT.
                        SaveTimesPRNegative();
                        // Raised on the model explicitly, because the row's own notifications were
                        // held back; this lets the bound combo show the new code.
                        model.Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].RaisePropertyChangedEvent(ColumnStringDeclarations.CODE);
                        // Once a code has been chosen, the onset controls stay as
                        // OnsetValueChanged left them. Otherwise the onset time is enabled, and
                        // the negative combo is usable only while the approximate box is
                        // unchecked.
                        if (!isUnableToComplete) {
                            model.IsOnsetTimeEnabled = model.IsEnabledNameTextBox = true;
                            model.IsPRNegativeEnabled = !model.IsOnsetApproxCheck;
                        }
                        Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].IsStopRaiseChange = false;
                        // Remove then add, so the main-row listener stays attached exactly once.
                        RemoveWeakEventListener(Tables[TableStringDeclarations.PR_MAIN], OnChangedPrmain);
                        AddWeakEventListener(Tables[TableStringDeclarations.PR_MAIN], OnChangedPrmain);
                    }
                }
                else
                {
                    // Without onset negatives, only the enabled flags change: the onset time is
                    // turned off while isUnableToComplete is set, and otherwise all three onset
                    // flags are turned back on.
                    if (isUnableToComplete)
                        model.IsOnsetTimeEnabled = false;
                    else
                    {
                        model.IsOnsetTimeEnabled = model.IsEnabledNameTextBox = true;
                        model.IsPRNegativeEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when CODE changes on the raw negative row. It does nothing while the approximate
        /// box is checked or the code is APPROXIMATE_CODE, so the checkbox handler's writes are not
        /// handled a second time. A blank or whitespace code is stored as null.
        /// </summary>
        private void OnsetValueChanged(object source, PropertyChangedEventArgs args)
        {
            using (var stateGate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                stateGate?.Wait();
                // Reads through model.Tables, which wraps the same row that the writes below go
                // to.
                var selectedValue = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.CODE]);
                if (!model.IsOnsetApproxCheck && selectedValue != APPROXIMATE_CODE)
                {
                    Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].IsStopRaiseChange = true;
                    if (string.IsNullOrWhiteSpace(selectedValue.ToSafeString()))
                        Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.CODE] = null;
                    else
                        Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.CODE] = selectedValue;
                    // The onset time and name box are enabled only when no code is chosen, and
                    // isUnableToComplete records the opposite. Example: choosing a code gives
                    // false and true; clearing the combo gives true and false.
                    model.IsOnsetTimeEnabled = model.IsEnabledNameTextBox = string.IsNullOrEmpty(selectedValue) ? true : false;
                    isUnableToComplete = !string.IsNullOrEmpty(selectedValue);
                    Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].IsStopRaiseChange = false;
                    // Saves the negative row after the flag is lifted, so the row's notifications
                    // are back on before the save.
                    SaveTimesPRNegative();
                    // Choosing or clearing a code also empties DT_INJURY on the main row, with
                    // PR_MAIN notifications left on. The explicit raise on the model refreshes the
                    // bound date field.
                    Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DT_INJURY] = string.Empty;
                    model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent(ColumnStringDeclarations.DT_INJURY);
                    // The PR_MAIN listener is removed before being added so only one subscription
                    // remains.
                    RemoveWeakEventListener(Tables[TableStringDeclarations.PR_MAIN], OnChangedPrmain);
                    AddWeakEventListener(Tables[TableStringDeclarations.PR_MAIN], OnChangedPrmain);
                }
            }
        }

        /// <summary>
        /// Combo property whose setter keeps the current column value when the selection is
        /// cleared. The getter returns the first lookup whose Value matches the column, or null
        /// when none matches.
        /// </summary>
        private void AddPropertyForComboBox(TableDynamicList tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tables[tableName].Property(propertyName,
                    typeof(LookupValue),  //Property type
                    //Value getter
                    () => model.Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault(),
                    s =>
                    {
                        Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : Tables[tableName][lookupForProperty];
                    }
                );
        }

        /// <summary>
        /// Loads each required lookup list into a new observable collection under the upper-cased
        /// key, replacing any list already stored there.
        /// </summary>
        private void FillLookUps(TimesViewModel model)
        {
            using (var traceClass = new Tracer("TimesController-FillLookUps"))
            {
                LookupsRequired.ForEach(l =>
                {
                    model.Lookups[l.Key.ToUpper()] = new System.Collections.ObjectModel.ObservableCollection<object>(lookupService.GetLookupFor(l.Value.ToUpper()));
                });
            }
        }

        /// <summary>
        /// Same getter as the private overload, but clearing the selection writes nullValue into
        /// the column instead of keeping the old value.
        /// </summary>
        protected void AddPropertyForComboBox(TableDynamicList tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties, object nullValue)
        {
            tables[tableName].Property(propertyName,
                    typeof(LookupValue),  //Property type
                    //Value getter
                    () => model.Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault(),
                    s =>
                    {
                        Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : nullValue;
                    }
                );
        }

        /// <summary>
        /// The CMDFAC setting is applied with the 0/1/2 rule. Value 3 applies the same rule to
        /// SERVICES' PR_DT_TRANS_SCENE instead. Example: CMDFAC 3 and SERVICES 1 shows the field
        /// highlighted. A SERVICES value of 3 or more changes nothing.
        /// </summary>
        private void IsTransSceneVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_TRANS_SCENE].SafeConvert<int>() == 0)
            {
                model.IsTransScene = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_TRANS_SCENE].SafeConvert<int>() == 1)
            {
                model.IsTransScene = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorTransScene = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_TRANS_SCENE].SafeConvert<int>() == 2)
            {
                model.IsTransScene = false;
            }

            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_TRANS_SCENE].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_TRANS_SCENE].SafeConvert<int>() == 0)
                {
                    model.IsTransScene = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_TRANS_SCENE].SafeConvert<int>() == 1)
                {
                    model.IsTransScene = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorTransScene = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_TRANS_SCENE].SafeConvert<int>() == 2)
                {
                    model.IsTransScene = false;
                }
            }
        }

        /// <summary>
        /// Enroute field from PR_DT_ENROUTE, with the same CMDFAC-then-SERVICES rule.
        /// </summary>
        private void IsEnrouteVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ENROUTE].SafeConvert<int>() == 0)
            {
                model.IsEnroute = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ENROUTE].SafeConvert<int>() == 1)
            {
                model.IsEnroute = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorEnroute = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ENROUTE].SafeConvert<int>() == 2)
            {
                model.IsEnroute = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ENROUTE].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ENROUTE].SafeConvert<int>() == 0)
                {
                    model.IsEnroute = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ENROUTE].SafeConvert<int>() == 1)
                {
                    model.IsEnroute = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorEnroute = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ENROUTE].SafeConvert<int>() == 2)
                {
                    model.IsEnroute = false;
                }
            }
        }

        /// <summary>
        /// Staging field from PR_DT_STAGING, with the same rule.
        /// </summary>
        private void IsStagingVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_STAGING].SafeConvert<int>() == 0)
            {
                model.IsStaging = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_STAGING].SafeConvert<int>() == 1)
            {
                model.IsStaging = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorStaging = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_STAGING].SafeConvert<int>() == 2)
            {
                model.IsStaging = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_STAGING].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_STAGING].SafeConvert<int>() == 0)
                {
                    model.IsStaging = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_STAGING].SafeConvert<int>() == 1)
                {
                    model.IsStaging = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorStaging = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_STAGING].SafeConvert<int>() == 2)
                {
                    model.IsStaging = false;
                }
            }
        }

        /// <summary>
        /// At-scene time field from PR_DT_ARRIVE. This is separate from IsAtSceneVisible, which
        /// VisibilityTextBox sets for the odometer box.
        /// </summary>
        private void IsAtSceneVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ARRIVE].SafeConvert<int>() == 0)
            {
                model.IsAtScene = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ARRIVE].SafeConvert<int>() == 1)
            {
                model.IsAtScene = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorAtScene = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ARRIVE].SafeConvert<int>() == 2)
            {
                model.IsAtScene = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ARRIVE].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ARRIVE].SafeConvert<int>() == 0)
                {
                    model.IsAtScene = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ARRIVE].SafeConvert<int>() == 1)
                {
                    model.IsAtScene = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorAtScene = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ARRIVE].SafeConvert<int>() == 2)
                {
                    model.IsAtScene = false;
                }
            }
        }

        /// <summary>
        /// Depart-referring field from PR_DT_LVREF, with the same rule.
        /// </summary>
        private void IsDepartReferringVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_LVREF].SafeConvert<int>() == 0)
            {
                model.IsDepartReferring = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_LVREF].SafeConvert<int>() == 1)
            {
                model.IsDepartReferring = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorDepartReferring = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_LVREF].SafeConvert<int>() == 2)
            {
                model.IsDepartReferring = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_LVREF].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_LVREF].SafeConvert<int>() == 0)
                {
                    model.IsDepartReferring = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_LVREF].SafeConvert<int>() == 1)
                {
                    model.IsDepartReferring = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorDepartReferring = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_LVREF].SafeConvert<int>() == 2)
                {
                    model.IsDepartReferring = false;
                }
            }
        }

        /// <summary>
        /// At-receiving time field from PR_DT_ARVREC; its odometer box is controlled separately by
        /// VisibilityTextBox.
        /// </summary>
        private void IsAtReceivingVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ARVREC].SafeConvert<int>() == 0)
            {
                model.IsAtReceiving = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ARVREC].SafeConvert<int>() == 1)
            {
                model.IsAtReceiving = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorAtReceiving = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ARVREC].SafeConvert<int>() == 2)
            {
                model.IsAtReceiving = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ARVREC].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ARVREC].SafeConvert<int>() == 0)
                {
                    model.IsAtReceiving = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ARVREC].SafeConvert<int>() == 1)
                {
                    model.IsAtReceiving = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorAtReceiving = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ARVREC].SafeConvert<int>() == 2)
                {
                    model.IsAtReceiving = false;
                }
            }
        }

        /// <summary>
        /// Received field from PR_DT_REC, with the same rule.
        /// </summary>
        private void IsReceivedVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_REC].SafeConvert<int>() == 0)
            {
                model.IsReceived = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_REC].SafeConvert<int>() == 1)
            {
                model.IsReceived = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorReceived = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_REC].SafeConvert<int>() == 2)
            {
                model.IsReceived = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_REC].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_REC].SafeConvert<int>() == 0)
                {
                    model.IsReceived = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_REC].SafeConvert<int>() == 1)
                {
                    model.IsReceived = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorReceived = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_REC].SafeConvert<int>() == 2)
                {
                    model.IsReceived = false;
                }
            }
        }

        /// <summary>
        /// Standby field from PR_DT_STANDBY, with the same rule.
        /// </summary>
        private void IsStandByVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_STANDBY].SafeConvert<int>() == 0)
            {
                model.IsStandBy = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_STANDBY].SafeConvert<int>() == 1)
            {
                model.IsStandBy = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorStandBy = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_STANDBY].SafeConvert<int>() == 2)
            {
                model.IsStandBy = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_STANDBY].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_STANDBY].SafeConvert<int>() == 0)
                {
                    model.IsStandBy = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_STANDBY].SafeConvert<int>() == 1)
                {
                    model.IsStandBy = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorStandBy = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_STANDBY].SafeConvert<int>() == 2)
                {
                    model.IsStandBy = false;
                }
            }
        }

        /// <summary>
        /// Cancelled field from PR_DT_CANCEL, with the same rule.
        /// </summary>
        private void IsCancelledVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_CANCEL].SafeConvert<int>() == 0)
            {
                model.IsCancelled = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_CANCEL].SafeConvert<int>() == 1)
            {
                model.IsCancelled = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorCancelled = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_CANCEL].SafeConvert<int>() == 2)
            {
                model.IsCancelled = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_CANCEL].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_CANCEL].SafeConvert<int>() == 0)
                {
                    model.IsCancelled = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_CANCEL].SafeConvert<int>() == 1)
                {
                    model.IsCancelled = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorCancelled = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_CANCEL].SafeConvert<int>() == 2)
                {
                    model.IsCancelled = false;
                }
            }
        }

        /// <summary>
        /// Notified field from PR_DT_NOTIFY. The state 3 check is a separate if rather than
        /// else-if, but since 3 matches none of the earlier branches the result is the same.
        /// </summary>
        private void IsNotifiedVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_NOTIFY].SafeConvert<int>() == 0)
            {
                model.IsNotified = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_NOTIFY].SafeConvert<int>() == 1)
            {
                model.IsNotified = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorNotified = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_NOTIFY].SafeConvert<int>() == 2)
            {
                model.IsNotified = false;
            }
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_NOTIFY].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_NOTIFY].SafeConvert<int>() == 0)
                {
                    model.IsNotified = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_NOTIFY].SafeConvert<int>() == 1)
                {
                    model.IsNotified = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorNotified = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_NOTIFY].SafeConvert<int>() == 2)
                {
                    model.IsNotified = false;
                }
            }
        }

        /// <summary>
        /// Acknowledged field from PR_DT_ACKNOWLEDGED, with the same four-state rule; its highlight
        /// flag is set here only when the state is 1.
        /// </summary>
        private void IsAcknowledgedVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ACKNOWLEDGED].SafeConvert<int>() == 0)
            {
                model.IsAcknowledged = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ACKNOWLEDGED].SafeConvert<int>() == 1)
            {
                model.IsAcknowledged = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorAcknowledged = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ACKNOWLEDGED].SafeConvert<int>() == 2)
            {
                model.IsAcknowledged = false;
            }
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_ACKNOWLEDGED].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ACKNOWLEDGED].SafeConvert<int>() == 0)
                {
                    model.IsAcknowledged = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ACKNOWLEDGED].SafeConvert<int>() == 1)
                {
                    model.IsAcknowledged = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorAcknowledged = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_ACKNOWLEDGED].SafeConvert<int>() == 2)
                {
                    model.IsAcknowledged = false;
                }
            }
        }

        /// <summary>
        /// The at-landing field is shown only when the chart's unit type converts to 5 or 6; every
        /// other value hides it. The unit type comes from the service, not from the settings rows.
        /// </summary>
        private void IsAtLandingVisible()
        {
            var UnitType = chartService.GetUnitType(chartDetails.PRID);
            if (UnitType.SafeConvert<int>() == 5 || UnitType.SafeConvert<int>() == 6)
            {
                model.IsAtLandingVisible = true;
            }
            else
            {
                model.IsAtLandingVisible = false;
            }
        }

        /// <summary>
        /// Call-completed field from PR_DT_CALL_COMPLETED, with the same four-state rule and a
        /// separate if for state 3.
        /// </summary>
        private void IsCallCompletedVisible()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_CALL_COMPLETED].SafeConvert<int>() == 0)
            {
                model.IsCallCompleted = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_CALL_COMPLETED].SafeConvert<int>() == 1)
            {
                model.IsCallCompleted = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorCallCompleted = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_CALL_COMPLETED].SafeConvert<int>() == 2)
            {
                model.IsCallCompleted = false;
            }
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.PR_DT_CALL_COMPLETED].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_CALL_COMPLETED].SafeConvert<int>() == 0)
                {
                    model.IsCallCompleted = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_CALL_COMPLETED].SafeConvert<int>() == 1)
                {
                    model.IsCallCompleted = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorCallCompleted = true;

                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_DT_CALL_COMPLETED].SafeConvert<int>() == 2)
                {
                    model.IsCallCompleted = false;
                }
            }
        }

        /// <summary>
        /// The custom time fields use the CUSTOM_TIME1 to CUSTOM_TIME4 settings with the same
        /// four-state rule; their captions are chosen separately in AttachModel.
        /// </summary>
        private void IsCustomTime1()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME1].SafeConvert<int>() == 0)
            {
                model.IsCustomTime1 = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME1].SafeConvert<int>() == 1)
            {
                model.IsCustomTime1 = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorCustomTime1 = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME1].SafeConvert<int>() == 2)
            {
                model.IsCustomTime1 = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME1].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME1].SafeConvert<int>() == 0)
                {
                    model.IsCustomTime1 = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME1].SafeConvert<int>() == 1)
                {
                    model.IsCustomTime1 = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorCustomTime1 = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME1].SafeConvert<int>() == 2)
                {
                    model.IsCustomTime1 = false;
                }
            }
        }
        /// <summary>
        /// Second custom time field, from CUSTOM_TIME2.
        /// </summary>
        private void IsCustomTime2()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME2].SafeConvert<int>() == 0)
            {
                model.IsCustomTime2 = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME2].SafeConvert<int>() == 1)
            {
                model.IsCustomTime2 = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorCustomTime2 = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME2].SafeConvert<int>() == 2)
            {
                model.IsCustomTime2 = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME2].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME2].SafeConvert<int>() == 0)
                {
                    model.IsCustomTime2 = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME2].SafeConvert<int>() == 1)
                {
                    model.IsCustomTime2 = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorCustomTime2 = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME2].SafeConvert<int>() == 2)
                {
                    model.IsCustomTime2 = false;
                }
            }
        }
        /// <summary>
        /// Third custom time field, from CUSTOM_TIME3.
        /// </summary>
        private void IsCustomTime3()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME3].SafeConvert<int>() == 0)
            {
                model.IsCustomTime3 = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME3].SafeConvert<int>() == 1)
            {
                model.IsCustomTime3 = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorCustomTime3 = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME3].SafeConvert<int>() == 2)
            {
                model.IsCustomTime3 = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME3].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME3].SafeConvert<int>() == 0)
                {
                    model.IsCustomTime3 = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME3].SafeConvert<int>() == 1)
                {
                    model.IsCustomTime3 = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorCustomTime3 = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME3].SafeConvert<int>() == 2)
                {
                    model.IsCustomTime3 = false;
                }
            }
        }
        /// <summary>
        /// Fourth custom time field, from CUSTOM_TIME4.
        /// </summary>
        private void IsCustomTime4()
        {
            if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME4].SafeConvert<int>() == 0)
            {
                model.IsCustomTime4 = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME4].SafeConvert<int>() == 1)
            {
                model.IsCustomTime4 = true;
                //Color Yellow for WPF View display
                model.IsBackgroundColorCustomTime4 = true;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME4].SafeConvert<int>() == 2)
            {
                model.IsCustomTime4 = false;
            }
            else if (Tables[TableStringDeclarations.CMDFAC][ColumnStringDeclarations.CUSTOM_TIME4].SafeConvert<int>() == 3)
            {
                if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME4].SafeConvert<int>() == 0)
                {
                    model.IsCustomTime4 = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME4].SafeConvert<int>() == 1)
                {
                    model.IsCustomTime4 = true;
                    //Color Yellow for WPF View display
                    model.IsBackgroundColorCustomTime4 = true;
                }
                else if (Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.CUSTOM_TIME4].SafeConvert<int>() == 2)
                {
                    model.IsCustomTime4 = false;
                }
            }
        }

        /// <summary>
        /// Acts on this controller's own model rather than the command parameter. It clears the
        /// shared static flag before closing the view.
        /// </summary>
        private void CloseApplication(TimesViewModel model)
        {
            TimesViewModel.IsTimesWindowChecked = false;
            this.model.Close();
        }



        /// <summary>
        /// Returns true only when DT_INJURY does not parse as a date; TryParse leaves MinValue for
        /// empty or unparsable text. In that case it shows an information message, sets
        /// isUnableToComplete when the code is UNABLETO_COMPLETE, and clears the checkbox. When a
        /// date is present, it returns false and changes nothing.
        /// </summary>
        private bool ApproxPopup()
        {
            var operationstatus = false;
            DateTime dtInjuryValue = DateTime.MinValue;
            DateTime.TryParse(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DT_INJURY].ToSafeString(), out dtInjuryValue);
            if (dtInjuryValue == DateTime.MinValue)
            {
                var value = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.CODE]);
                if (value == UNABLETO_COMPLETE)
                {
                    isUnableToComplete = true;
                    // Uses the WPF MessageBox directly, not messageBoxService.
                    MessageBox.Show(MessageDeclarations.DeletePNNegative, "Information", MessageBoxButton.OK);
                }
                else if (model.IsOnsetApproxCheck)
                {
                    MessageBox.Show(MessageDeclarations.ApproximateMessage, "Information", MessageBoxButton.OK);
                    // The SQL id of the negative row is cleared only when no code is stored;
                    // notifications are held back so the change does not reach OnsetValueChanged.
                    if (string.IsNullOrWhiteSpace(value.ToSafeString()))
                    {
                        Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].IsStopRaiseChange = true;
                        Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
                        Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].IsStopRaiseChange = false;
                    }
                }
                // Clearing the checkbox here is why OnChangeCappedCheck can treat a true result as
                // "nothing left to do".
                model.IsOnsetApproxCheck = false;
                operationstatus = true;
            }
            return operationstatus;
        }

        /// <summary>
        /// Sets the four odometer box flags in parameter order: receiving, at scene, in quarters,
        /// enroute.
        /// </summary>
        private void VisibilityTextBox(bool blnReceiving, bool blnAtScene, bool blnInQuarters, bool blnEnroute)
        {
            model.IsAtReceivingVisible = blnReceiving;
            model.IsAtSceneVisible = blnAtScene;
            model.IsInQuartersVisible = blnInQuarters;
            model.IsEnrouteVisible = blnEnroute;
        }

        /// <summary>
        /// The chart details are handed to the audit controller before the dialog opens, then the
        /// view is shown modally over the given parent.
        /// </summary>
        public void Show(IView parentWindow)
        {
            using (var traceClass = new Tracer("TimesController-Show"))
            {
                audit.ChartDetails = chartDetails;
                model.DisplayTitle = "Times";
                model.ShowDialog(parentWindow);
            }
        }

        /// <summary>
        /// Detaches the main-row listener only when disposing is true; after base disposal, it
        /// removes the handler from the row still held in Tables.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                RemoveWeakEventListener(Tables[TableStringDeclarations.PR_MAIN], OnChangedPrmain);
            }
        } 

        #endregion Method

        #region Event Handler

        /// <summary>
        /// Mileage writes are made with PR_MAIN notifications held back, so rewriting the odometer
        /// columns does not call this handler again. The column name is upper-cased before it is
        /// compared with column constants.
        /// </summary>
        private void OnChangedPrmain(object sender, PropertyChangedEventArgs args)
        {
            Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
            CalculateMileage(args.PropertyName.ToUpper());
            Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
            // The save runs on a new thread per change, so rapid edits start several threads; the
            // lock in SaveTableRowThread lets only one of them write at a time and the rest wait
            // their turn.
            new Thread(SaveTableRowThread).Start(TableStringDeclarations.PR_MAIN);
            // Passes the properties list so the chart model can record the changed property for
            // highlighting.
            model.ChartModel.OnChangeHighlightProperty(sender, args, properties);
            // An at-receiving time change, matched case-insensitively, forwards the current main
            // row to the crew and facility signatures controller.
            if (args.PropertyName.Equal("DT_ARVREC", StringComparison.InvariantCultureIgnoreCase))
            {
                messenger.Send<Dictionary<string, TableRow>, CrewAndVisitingFacilitySignaturesController>(new Dictionary<string, TableRow>() { { TableStringDeclarations.PR_MAIN, Tables[TableStringDeclarations.PR_MAIN] } });
            }
        }

        #endregion Event Handler

        #region Private methods

        /// <summary>
        /// The four odometer readings in the order they must increase: start, at referring, at
        /// receiving, end. IsOdometerValid checks each neighbouring pair in this order.
        /// </summary>
        private string[] odometerColumns = new string[] { ColumnStringDeclarations.LPM_START, ColumnStringDeclarations.LPM_ATREF, ColumnStringDeclarations.LPM_ATREC, ColumnStringDeclarations.LPM_END };
        /// <summary>
        /// Passed to the chart model on each main-row change for highlighting; the constructor
        /// replaces this initial list.
        /// </summary>
        private List<string> properties = new List<string>();

        /// <summary>
        /// Returns a formatter for positive whole numbers. These are text-formatted with two
        /// decimals in invariant culture, so 125 becomes "125.00". Values whose text contains a
        /// dot, such as 12.5, stay numeric. Zero, negative values and null are returned unchanged.
        /// </summary>
        private static Func<double?, object> GetValueRound()
        {
            return new Func<double?, object>(value => { return value.HasValue && !value.ToSafeString().Contains(".") && value > 0 ? value.Value.ToString("0.00", CultureInfo.InvariantCulture) : value; });
        }

        /// <summary>
        /// Runs only for odometer edits. Loaded miles are at-receiving minus at-referring; total
        /// miles are end minus start. Example: start 100, referring 110, receiving 135 and end 150
        /// give "25.00" and "50.00". A negative difference stores 0. The four readings are then
        /// rewritten in the same format, and change events are raised for all of them.
        /// </summary>
        private void CalculateMileage(string columnName)
        {
            if (odometerColumns.Contains(columnName))
            {
                var roundValue = GetValueRound();
                var milesLoaded = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREC].GetDecimal() - Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREF].GetDecimal();
                var milesTotal = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_END].GetDecimal() - Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_START].GetDecimal();
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_PT] = milesLoaded < 0 ? 0 : roundValue(((double)milesLoaded));
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_TOT] = milesTotal < 0 ? 0 : roundValue(((double)milesTotal));
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREC] = roundValue(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREC].ToSafeString().GetValueOrNull<double>());
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREF] = roundValue(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREF].ToSafeString().GetValueOrNull<double>());
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_END] = roundValue(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_END].ToSafeString().GetValueOrNull<double>());
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_START] = roundValue(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_START].ToSafeString().GetValueOrNull<double>());
                odometerColumns.ForEach(c => model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent(c.ToUpper()));
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("LPM_PT");
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent("LPM_TOT");
                // Asks the dispatch chart controller to refresh after the recalculation; the
                // message text must stay as it is, because the receiver matches on it.
                messenger.Send<object, DispatchChartController>("UpadeData");
                IsOdometerValid(columnName);
            }
            // Runs for every column: totals typed in by hand are normalized here, and edits to
            // LPM_TOT or LPM_PT send a separate refresh message.
            UpdateOdometerTotalValue(columnName);
            if(columnName.Equals(ColumnStringDeclarations.LPM_TOT)|| columnName.Equals(ColumnStringDeclarations.LPM_PT))
                messenger.Send<object, DispatchChartController>("UpadeDataTimes");
        }

        /// <summary>
        /// Applies the two-decimal formatting to loaded, total or LPM_OOC miles typed directly, and
        /// raises a change event so the bound box shows the formatted value.
        /// </summary>
        private void UpdateOdometerTotalValue(string columnName)
        {
            if (new string[] { "LPM_PT", "LPM_TOT", "LPM_OOC" }.Contains(columnName))
            {
                var roundValue = GetValueRound();
                Tables[TableStringDeclarations.PR_MAIN][columnName] = roundValue(Tables[TableStringDeclarations.PR_MAIN][columnName].ToSafeString().GetValueOrNull<double>());
                model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).RaisePropertyChangedEvent(columnName);
            }
        }

        /// <summary>
        /// Warns when a reading is larger than the next one in order, such as start 120 and
        /// at-referring 110. No warning is shown while any of the four readings is null.
        /// Comparisons with a null reading are false, so a missing reading never counts as out of
        /// order.
        /// </summary>
        private void IsOdometerValid(string columnName)
        {
            Func<string, bool> checkIfNull = (column) => Tables[TableStringDeclarations.PR_MAIN][column] == null;
            if (Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_START].GetNullableDecimal() > Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREF].GetNullableDecimal() ||
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREF].GetNullableDecimal() > Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREC].GetNullableDecimal() ||
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_ATREC].GetNullableDecimal() > Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.LPM_END].GetNullableDecimal())
            {
                if (odometerColumns.Contains(columnName) && odometerColumns.Where(c => checkIfNull(c)).Count() == 0)
                {
                    messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.OdometerMessage, CustomDialogIcon.Warning);
                }
            }
        }

        /// <summary>
        /// The argument is ignored; the method always saves Tables[PR_MAIN]. The chart model's
        /// state gate, when present, is awaited before the lock is taken. Sibling charts are
        /// updated inside the lock, so that copy is serialized with the save.
        /// </summary>
        private void SaveTableRowThread(object obj)
        {
            using (var stateGate = model.ChartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                stateGate?.Wait();
                // One thread saves at a time; a thread that arrives while another is saving waits
                // and then saves the current state of PR_MAIN. The decrement runs in every case so
                // the count returns to zero once all entrants leave.
                Interlocked.Increment(ref threadCount);
                lock (saveLock)
                {
                    chartService.SaveTableRow(Tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID, string.Empty);
                    UpdateAssociatedPatientsDetails(Tables[TableStringDeclarations.PR_MAIN]);
                }
                Interlocked.Decrement(ref threadCount);
            }
        }

        /// <summary>
        /// Finds the rows in the shared main-row table that have the same PARENT_PRID but a
        /// different PRID. For each one, it reloads that chart's row, copies the dispatch columns
        /// onto it, saves it, and refreshes that chart's view model if the chart is open. Nothing
        /// happens when the shared table is null or there are no such siblings.
        /// </summary>
        private void UpdateAssociatedPatientsDetails(TableRow currentPrmain)
        {
            decimal prid = currentPrmain[ColumnStringDeclarations.PRID].GetDecimal();
            decimal parent_prid = currentPrmain["PARENT_PRID"].GetDecimal();
            if (OptiMobileContext.Current.PrMainDataTable != null && OptiMobileContext.Current.PrMainDataTable.Select().Where(dr => dr[ColumnStringDeclarations.PRID].GetDecimal() != prid && dr["PARENT_PRID"].GetDecimal().Equals(parent_prid)).Count() > 0)
            {
                OptiMobileContext.Current.PrMainDataTable.Select().Where(dr => dr[ColumnStringDeclarations.PRID].GetDecimal() != prid && dr["PARENT_PRID"].GetDecimal().Equals(parent_prid)).ForEach(p =>
                {
                    TableRow table = null;
                    table = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, p[ColumnStringDeclarations.PRID] } });
                    if (table != null)
                    {
                        // The dispatch column list is a comma-separated string; line breaks are
                        // removed and empty entries dropped before splitting.
                        var cols = StringDeclarations.PRMAIN_DISPATCH_COLUMNNAME.Replace("\r\n", "").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        // The identity keys, parent link, creation data and service, command and
                        // region ids are excluded, so each sibling keeps its own values for them.
                        ChartControllerHelper.UpdateTableRow(currentPrmain, table, new string[] { ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.PRID, ColumnStringDeclarations.PTID, "PARENT_PRID", "PARTIAL_CHART", "EVTEZA_PRID", "CREATED_WHEN", "CREATED_BY", "SERVICE_ID", "CMDFAC_ID", "REGION_ID" }, cols);
                        chartService.SaveTableRow(table, TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.SQL_PR_MAIN_ID);
                    }
                    //update the dispatch viewmodel also if patients are loaded
                    if (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(p[ColumnStringDeclarations.PRID])).Count() > 0)
                        (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(p[ColumnStringDeclarations.PRID])).FirstOrDefault().Key as ChartViewModel).UpdateDispatchTableColumnsData("PR_MAIN", table);
                });
            }
        }

        /// <summary>
        /// The code is read before saving, and PRID and ELEMENT are stamped, so every save
        /// addresses this chart's situation element. When the code is blank, SQL_PR_NEGATIVE_ID is
        /// set to null after the save, with the row's notifications held back.
        /// </summary>
        private void SaveTimesPRNegative()
        {
            var selectedValue = Convert.ToString(model.Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.CODE]);
            Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.PRID] = chartDetails.PRID;
            Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.ELEMENT] = SITUATION_ELEMENT;
            chartService.SavePRNegative(Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET], TableStringDeclarations.PR_NEGATIVE, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID, ColumnStringDeclarations.SQL_PR_NEGATIVE_ID);
            if (string.IsNullOrWhiteSpace(selectedValue.ToSafeString()))
            {
                Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].IsStopRaiseChange = true;
                Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET][ColumnStringDeclarations.SQL_PR_NEGATIVE_ID] = null;
                Tables[TableStringDeclarations.PR_NEGATIVE_TIMES_ONSET].IsStopRaiseChange = false;
            }
        }

        #endregion Private methods
    }
}
