using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The quick action window of a chart: the buttons configured for the chart's command
    /// facility (TB_QUICK_ACTION_BUTTONS), each with how often and how long ago its procedure was
    /// charted. A button opens the vitals with its procedure, action and comments filled in; its
    /// history lists the times it was charted.
    /// </summary>
    public class QuickActionController : Controller
    {
        private readonly QuickActionViewModel model;
        private readonly Func<QuickActionHistoryViewModel> lazyQuickActionHistoryViewModel;
        private readonly Func<ChartDetails, VitalController> lazyVitalController;
        private readonly AuditController audit;
        private readonly ILookupService lookupService;
        private readonly IQuickActionService quickActionService;
        private readonly IPatientInformationService patientInformationService;
        private readonly ChartDetails chartDetails;
        private readonly IMessenger messenger;
        private readonly Func<ChartDetails, ChartController> lazyChartController;
        private readonly IMessageBoxService messageBoxService;
        private ChartViewModel chartViewModel;

        public QuickActionController(QuickActionViewModel model, Func<QuickActionHistoryViewModel> lazyQuickActionHistoryViewModel,
            Func<ChartDetails, VitalController> lazyVitalController, AuditController audit, ILookupService lookupService,
            IQuickActionService quickActionService, IPatientInformationService patientInformationService, ChartDetails chartDetails,
            IMessenger messenger, Func<ChartDetails, ChartController> lazyChartController, IMessageBoxService messageBoxService,
            ChartViewModel chartViewModel)
        {
            this.model = model;
            this.lazyQuickActionHistoryViewModel = lazyQuickActionHistoryViewModel;
            this.lazyVitalController = lazyVitalController;
            this.audit = audit;
            this.lookupService = lookupService;
            this.quickActionService = quickActionService;
            this.patientInformationService = patientInformationService;
            this.chartDetails = chartDetails;
            this.messenger = messenger;
            this.lazyChartController = lazyChartController;
            this.messageBoxService = messageBoxService;
            this.chartViewModel = chartViewModel;
        }

        /// <summary>
        /// A button is usable while its procedure has been charted fewer times than its maximum
        /// (no maximum: always).
        /// </summary>
        internal static bool IsButtonEnabled(QuickActionButton button)
        {
            return button.MaxTime <= 0 || button.ProcCount < button.MaxTime;
        }

        /// <summary>
        /// "Red" once the time limit (seconds) has passed since the procedure was last charted,
        /// else "Green"; empty without a limit or a last time.
        /// </summary>
        internal static string TimeLimitColor(QuickActionButton button, DateTime now)
        {
            if (button.TimeLimit <= 0 || !button.TimeLast.HasValue)
            {
                return string.Empty;
            }
            return (decimal)(now - button.TimeLast.Value).TotalSeconds > button.TimeLimit ? "Red" : "Green";
        }

        public void ShowAsMainWindow(IView parentWindow, ChartViewModel chartViewModel)
        {
            this.chartViewModel = chartViewModel;
            model.ChartModel = chartViewModel;
            model.DisplayTitle = "Quick Action";
            LoadActions(parentWindow);
            model.ShowDialog(parentWindow);
        }

        private void LoadActions(IView parentWindow)
        {
            var prMain = quickActionService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID } });
            var buttons = quickActionService.GetQuickActionDetails(prMain[ColumnStringDeclarations.CMDFAC_ID].GetDecimal(), chartDetails.PRID);
            foreach (var button in buttons)
            {
                var current = button;
                current.ProcCountDisplay = current.ProcCount > 0;
                current.IsEnable = IsButtonEnabled(current);
                current.ColorTimeLimit = TimeLimitColor(current, DateTime.Now);
                current.ActionClicked = new RelayCommand<object>(o => OnActionClicked(current, parentWindow), o => current.IsEnable);
                current.ShowHistory = new RelayCommand<object>(o => ShowHistory(current, parentWindow));
            }
            model.ActionItems = new ObservableCollection<QuickActionButton>(buttons);
            model.View.UpdateView(model);
        }

        /// <summary>
        /// Opens the vitals for a new entry of the button's procedure; the buttons are read again
        /// when the vitals close.
        /// </summary>
        private void OnActionClicked(QuickActionButton button, IView parentWindow)
        {
            RunAction(model.View, button.MajorTitle + " " + button.MinorTitle, button.ProcedureCategory, button.ProcedureAction, button.ProcedureComments);
            LoadActions(parentWindow);
        }

        /// <summary>
        /// Opens the vitals over the given window for a new entry of the procedure, with its
        /// action and comments filled in (also used by the quick action buttons of chart pages).
        /// </summary>
        internal void RunAction(IView owner, string title, string procedureCategory, string procedureAction, string procedureComments)
        {
            audit.ChartDetails = chartDetails;
            audit.AddChartAuditLog("Quick Action: " + title);
            chartDetails.SelectedProcedure = procedureCategory;
            chartDetails.SelectedEventId = 0;
            lazyVitalController(chartDetails).ShowAsMainWindowFromProtocol(owner, new ProtocolCommandViewModel
            {
                ProcedureAction = procedureAction,
                ProcedureComments = procedureComments
            });
        }

        private void ShowHistory(QuickActionButton button, IView parentWindow)
        {
            ShowHistory(model.View, button.MajorTitle, button.MinorTitle, button.ProcedureCategory, button.ProcedureAction, button.ProcedureComments);
        }

        /// <summary>
        /// Lists when the procedure was charted, over the given window.
        /// </summary>
        internal void ShowHistory(IView owner, string majorTitle, string minorTitle, string procedureCategory, string procedureAction, string procedureComments)
        {
            var history = lazyQuickActionHistoryViewModel();
            history.MajorTitle = majorTitle;
            history.MinorTitle = minorTitle;
            history.DisplayTitle = "Quick Action History";
            history.ActionItems = new ObservableCollection<QuickActionHistoryButton>(
                quickActionService.GetQuickActionHistory(chartDetails.PRID, procedureCategory, procedureAction, procedureComments).ToList());
            history.ShowDialog(owner);
        }
    }
}
