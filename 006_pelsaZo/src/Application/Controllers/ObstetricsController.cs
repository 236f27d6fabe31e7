/*
 * Keeps a chart's obstetrics row bound to its page and saves the row in the background whenever it
 * changes. AttachModel takes the page's table and lookup dictionaries, adds the YESNO lookup and
 * the PR_OBSTETRICS row to them, publishes every entry on the view model and subscribes to changes
 * on the row. Each change starts a thread that saves the row unless another save is already
 * running. It also asks the chart model, when there is one, to highlight the change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The obstetrics page (6.3) of a chart: the chart's PR_OBSTETRICS row (pregnancy history and
    /// labor findings), saved as it changes, with the chart's lookups.
    /// </summary>
    public class ObstetricsController : Controller
    {
        private const string PrObstetrics = "PR_OBSTETRICS";
        private const string SqlPrObstetricsId = "SQL_PR_OBSTETRICS_ID";
        /// <summary>
        /// Because this field is static, the running-save count is shared by every
        /// ObstetricsController, not only this instance.
        /// </summary>
        private static int _threadCount;
        private readonly ChartDetails _chartDetails;
        private readonly ISecondarySurveyService _secondarySurveyService;
        private readonly ILookupService _lookupService;
        /// <summary>
        /// Nothing in this class adds to this list; it is only passed to the chart model's
        /// highlight call.
        /// </summary>
        private readonly List<string> _properties = new List<string>();
        private ObstetricsViewModel _obstetricsViewModel;

        public ObstetricsController(ChartDetails chartDetails, ISecondarySurveyService secondarySurveyService, ILookupService lookupService)
        {
            _chartDetails = chartDetails;
            _secondarySurveyService = secondarySurveyService;
            _lookupService = lookupService;
        }

        public void AttachModel(ObstetricsViewModel model, Dictionary<string, TableRow> tables, Dictionary<string, ObservableCollection<object>> lookups)
        {
            // The caller's dictionaries are used directly, so the row and the lookup added below
            // also appear in them.
            Tables = tables;
            Lookups = lookups;
            _obstetricsViewModel = model;
            _obstetricsViewModel.ChartModel = OptiMobileContext.Current.GetChartModel(_chartDetails.PRID);

            // YESNO is loaded only when the caller has not already supplied it.
            if (!Lookups.ContainsKey(LookupStringDeclarations.YESNO))
            {
                Lookups[LookupStringDeclarations.YESNO] = new ObservableCollection<object>(_lookupService.GetLookupFor(LookupStringDeclarations.YESNO));
            }
            Tables[PrObstetrics] = _secondarySurveyService.GetTableRow(PrObstetrics, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
            Tables[PrObstetrics][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            // Accepted so that stamping PRID does not count as a change.
            Tables[PrObstetrics].AcceptChanges();

            Tables.ForEach(t => _obstetricsViewModel.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => _obstetricsViewModel.Lookups.AddLookupsProperty(t.Key, t.Value));

            // Removing the handler first keeps a second AttachModel call from subscribing it
            // twice.
            RemoveWeakEventListener(Tables[PrObstetrics], OnChangedPR_OBSTETRICS);
            AddWeakEventListener(Tables[PrObstetrics], OnChangedPR_OBSTETRICS);
        }

        private void OnChangedPR_OBSTETRICS(object sender, PropertyChangedEventArgs args)
        {
            // The save runs on its own thread, so the property change returns without waiting on
            // the service.
            new Thread(SaveTableRowThread).Start();
            if (_obstetricsViewModel.ChartModel != null)
            {
                _obstetricsViewModel.ChartModel.OnChangeHighlightProperty(sender, args, _properties);
            }
        }

        /// <summary>
        /// The first save inserts the row and keeps the identity it got, later ones update it.
        /// </summary>
        private void SaveTableRowThread(object obj)
        {
            // Only the thread that raises the count from 0 to 1 saves; a thread started while a
            // save is still running sees 2 or more and goes straight to the decrement.
            if (Interlocked.Increment(ref _threadCount) == 1)
            {
                _secondarySurveyService.SaveTableRow(Tables[PrObstetrics], PrObstetrics, SqlPrObstetricsId, SqlPrObstetricsId);
            }
            // The decrement runs on both paths, so the count falls back to 0 once no save thread
            // is inside.
            Interlocked.Decrement(ref _threadCount);
        }
    }
}
