using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The sedation scale dialog of a vitals entry: one answer for each field of each sedation
    /// scale (the window sums them a scale). The answers of the chart's current vitals event are
    /// kept in PR_SEDATION_SCALE. Save keeps the picks and closes: the vitals entry writes them
    /// with its event id when it is saved (VitalController.SaveSedationCommand). Delete removes
    /// the stored answers at once.
    /// </summary>
    public class SedationController : Controller
    {
        /// <summary>
        /// Used by the vitals entry to write the picks when it is saved.
        /// </summary>
        internal readonly ISedationService sedationService;
        private readonly ILookupService lookupService;
        private readonly ChartDetails chartDetails;

        /// <summary>
        /// Read by the vitals to carry picks over when the dialog is opened again.
        /// </summary>
        public SedationViewModel model;

        public SedationController(SedationViewModel model, ISedationService sedationService, ILookupService lookupService, ChartDetails chartDetails)
        {
            this.model = model;
            this.sedationService = sedationService;
            this.lookupService = lookupService;
            this.chartDetails = chartDetails;
            AttachModel();
        }

        private void AttachModel()
        {
            model.SedationScaleCollection = sedationService.GetCollection();
            model.PrSedationScaleCollection = sedationService.GetPrSedationScaleDetails(chartDetails.PRID, chartDetails.SelectedEventId);
            model.SelectedItems = new List<LookupValue>();
            model.SaveCommand = new RelayCommand<object>(o => SaveCommand());
            model.DeleteCommand = new RelayCommand<object>(o => DeleteCommand(), o => model.PrSedationScaleCollection.Any());
            model.CloseCommand = new RelayCommand<object>(o => model.Close());
        }

        /// <summary>
        /// The picks stay in SelectedItems for the vitals save; the window closes.
        /// </summary>
        private void SaveCommand()
        {
            model.Close();
        }

        private void DeleteCommand()
        {
            sedationService.DeleteSedationDetails(chartDetails.PRID, chartDetails.SelectedEventId);
            model.SelectedItems.Clear();
            model.PrSedationScaleCollection = Enumerable.Empty<Sedation>();
            model.UpdateButton?.Invoke(false, false);
        }

        public bool? ShowNewWindow(IView parentWindow)
        {
            model.DisplayTitle = "Sedation";
            return model.ShowDialog(parentWindow);
        }
    }
}
