/*
 * Runs the export settings dialog. The constructor wires the validate, cancel and view-results
 * commands, loads the version list and hooks VersionValue changes so the dataset list is reloaded
 * for the chosen version. ShowAsMainWindow stores the chart model, prid and user id and opens the
 * dialog over the chart's view. Validate stops with a message when either field is empty;
 * otherwise it resets the result view model and fills it through GenerateResultView.
 */
using System;
using System.Text;
using System.Windows;

using pelsaZo.Application.Services;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Data;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Application.Services.Interfaces;
using System.Collections.Generic;
using nemsisbase;

namespace pelsaZo.Application.Controllers
{
    public class NemsisExportSettingsController : Controller
    {
        private NemsisExportSettingsViewModel nemsisExportSettingsViewModel;
        private NemsisExportResultViewModel nemsisExportResultViewModel;
        private decimal _prid;
        private decimal _userId;
        private ChartViewModel chartViewModel;
        private IMessageBoxService messageBoxService;
        private IChartService chartService;

        public NemsisExportSettingsController(NemsisExportSettingsViewModel viewModel, IMessageBoxService messageBoxService, NemsisExportResultViewModel resultViewModel, IChartService chartService)
        {
            nemsisExportSettingsViewModel = viewModel;
            nemsisExportSettingsViewModel.ValidateCommand = new RelayCommand<NemsisExportSettingsViewModel>(o => { Validate(); });
            nemsisExportSettingsViewModel.CancelCommand = new RelayCommand<NemsisExportSettingsViewModel>(o => { Cancel(); });
            nemsisExportSettingsViewModel.ViewResultsCommand = new RelayCommand<NemsisExportSettingsViewModel>(o => { ViewResults(); });
            nemsisExportSettingsViewModel.VersionsAvailable = new NemsisExportService().GetAvailableVersions();
            nemsisExportSettingsViewModel.DatasetsAvailable = new List<string>();
            // Matched by the literal name "VersionValue", so renaming that property would silently
            // stop the dataset reload.
            nemsisExportSettingsViewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "VersionValue")
                {
                    OnVersionChanged(nemsisExportSettingsViewModel.VersionValue);
                }
            };

            nemsisExportResultViewModel = resultViewModel;
            this.messageBoxService = messageBoxService;
            this.chartService = chartService;
        }

        public void ShowAsMainWindow(ChartViewModel model, decimal prid, decimal userId)
        {
            chartViewModel = model;
            this._prid = prid;
            this._userId = userId;
            nemsisExportSettingsViewModel.ShowDialog(chartViewModel.View);
        }

        private void Validate()
        {
            // Both the dataset and the version must be non-empty; null and empty are treated
            // alike.
            if (String.IsNullOrEmpty(nemsisExportSettingsViewModel.DatasetValue) || String.IsNullOrEmpty(nemsisExportSettingsViewModel.VersionValue))
            {
                messageBoxService.ShowOk("Empty Fields", "Please fill in all the fields", CustomDialogIcon.Stop);
                return;
            }

            ResetResultView(nemsisExportResultViewModel);
            nemsisbase.GenerationLogger logger = null;
            
            nemsisExportSettingsViewModel.ViewResultsVisible = Visibility.Visible;
            GenerateResultView(logger, nemsisExportResultViewModel);

            // Re-enables validation and the results button after each run that passed the
            // empty-field check.
            nemsisExportSettingsViewModel.ValidateButtonEnabled = true;
            nemsisExportSettingsViewModel.ViewResultsText = "View Results";
            nemsisExportSettingsViewModel.ViewResultsEnabled = true;

        }

        /// <summary>
        /// Clears all three fields because GenerateResultView sets either Errors and Warnings or
        /// Pass, never both, so text from an earlier run would otherwise remain.
        /// </summary>
        private void ResetResultView(NemsisExportResultViewModel nemsisExportResultViewModel)
        {
            nemsisExportResultViewModel.Errors = null;
            nemsisExportResultViewModel.Warnings = null;
            nemsisExportResultViewModel.Pass = null;
        }
        private void GenerateResultView(GenerationLogger logger,NemsisExportResultViewModel nemsisExportResultViewModel)
        {
            // Warnings are shown only when there are errors; a run that has only warnings reports
            // Validation Passed.
            if (logger.HasErrors)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (string error in logger.Errors)
                {
                    // AppendLine plus the extra CRLF leaves a blank line between entries.
                    stringBuilder.AppendLine(error + "\r\n");
                }

                nemsisExportResultViewModel.Errors = stringBuilder.ToSafeString();

                // Clearing reuses the builder so the warnings text does not repeat the errors.
                stringBuilder.Clear();

                foreach (string warning in logger.Warnings)
                {
                    stringBuilder.AppendLine(warning + "\r\n");
                }

                nemsisExportResultViewModel.Warnings = stringBuilder.ToSafeString();

            }
            else
            {
                nemsisExportResultViewModel.Pass = "Validation Passed";
            }
        }

        private void ViewResults()
        {
        }

        private void Cancel()
        {
            nemsisExportSettingsViewModel.Close();
        }

        private void OnVersionChanged(string version)
        {
            // A new service is created on each call; the dataset list is replaced, but the
            // selected DatasetValue is left as it was.
            nemsisExportSettingsViewModel.DatasetsAvailable = new NemsisExportService().GetAvailableDatasets(version);
        }
    }
}
