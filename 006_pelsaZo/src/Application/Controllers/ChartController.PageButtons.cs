using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework.Dynamic.Views;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The clicks of the buttons the chart pages declare in their metadata.
    /// </summary>
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        /// <summary>
        /// The service's default exam findings (V_PR_DEFAULTS_EXAM), read when the chart opens;
        /// the body survey pages apply those of their location.
        /// </summary>
        private List<Data.Repositories.TableRow> Defaults { get; set; } = new List<Data.Repositories.TableRow>();

        /// <summary>
        /// A page button opens the chart page whose name it shows.
        /// </summary>
        protected override void OnButtonClick(string buttonContent)
        {
            var page = ViewModel.PageGroups.SelectMany(pg => pg.Pages).FirstOrDefault(
                p => p.DisplayName.Equals(buttonContent, StringComparison.InvariantCultureIgnoreCase));
            if (page != null)
            {
                UpdateCurrentView(page);
            }
        }

        /// <summary>
        /// A command button runs the chart command of that name (a command of the chart view
        /// model, e.g. ShowSignatureViewCommand).
        /// </summary>
        protected override void OnCommandButtonClick(string command)
        {
            var chartCommand = ViewModel.GetType().GetProperty(command)?.GetValue(ViewModel) as ICommand;
            if (chartCommand != null && chartCommand.CanExecute(null))
            {
                chartCommand.Execute(null);
            }
        }

        /// <summary>
        /// A page's quick action opens the vitals for its procedure, then shows the new count and
        /// time.
        /// </summary>
        protected override void ActionCommand(DynamicControlData item)
        {
            _lazyLoadQuickActionController(ChartDetails).RunAction(ViewModel.View, item.MajorTitle + " " + item.MinorTitle, item.ProcedureCategory, item.ProcedureAction, null);
            var details = QuickActionService.GetQuickActionDetailsByID(Convert.ToDecimal(item.QuickActionID), ChartDetails.PRID).FirstOrDefault();
            if (details != null)
            {
                item.TimeLast = details.TimeLast;
                item.ProcCount = details.ProcCount;
            }
        }

        protected override void ShowHistory(DynamicControlData item)
        {
            _lazyLoadQuickActionController(ChartDetails).ShowHistory(ViewModel.View, item.MajorTitle, item.MinorTitle, item.ProcedureCategory, item.ProcedureAction, null);
        }
    }
}
