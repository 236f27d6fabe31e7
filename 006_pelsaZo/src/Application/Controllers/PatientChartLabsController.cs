/*
 * Backs the labs pages of a chart. Each AttachModel overload passes its page title to
 * AttachLabsModel. That method binds the chart's lab list and the current selection as view-model
 * properties, backed by local variables that its closures capture. It then registers New, Open and
 * Delete commands. New and Open open a popup controller built by the injected factory for one
 * PR_LABS row. Every command that may have changed data re-reads the whole list afterwards. Open
 * and Delete can run only while a row is selected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The labs pages of a chart (7.1 enzymes, 7.2 coagulation): the chart's PR_LABS entries in a
    /// list, each opened, added or deleted through the lab window.
    /// </summary>
    public class PatientChartLabsController : Controller
    {
        /// <summary>
        /// Property names for the list and its selection on the view model. The page binds to them,
        /// so renaming them breaks the binding.
        /// </summary>
        private const string CollectionLabs = "CollectionLabs";
        private const string SelectedLab = "SelectedLab";
        private readonly ChartDetails chartDetails;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Factory that builds a popup controller for one lab row. New and Open each call it, so
        /// every window gets its own controller.
        /// </summary>
        private readonly Func<TableRow, PatientChartEnzymesPopupController> lazyPatientChartEnzymesPopupController;
        private readonly IView parentWindow;
        private readonly IStandardLayoutService standardLayoutService;

        public PatientChartLabsController(ChartDetails chartDetails, IMessageBoxService messageBoxService,
            Func<TableRow, PatientChartEnzymesPopupController> lazyPatientChartEnzymesPopupController, IView parentWindow,
            IStandardLayoutService standardLayoutService)
        {
            this.chartDetails = chartDetails;
            this.messageBoxService = messageBoxService;
            this.lazyPatientChartEnzymesPopupController = lazyPatientChartEnzymesPopupController;
            this.parentWindow = parentWindow;
            this.standardLayoutService = standardLayoutService;
        }

        public void AttachModel(PatientChartLabsEnzymesViewModel model, Dictionary<string, TableRow> tables)
        {
            // The title becomes the window prefix, for example "Enzymes - New" or "Enzymes -
            // Open/Edit".
            AttachLabsModel(model, tables, "Enzymes");
        }

        public void AttachModel(PatientChartLabsCoagulationViewModel model, Dictionary<string, TableRow> tables)
        {
            AttachLabsModel(model, tables, "Coagulation");
        }

        /// <summary>
        /// The list (Properties.CollectionLabs, the selection in Properties.SelectedLab) and the
        /// New, Open and Delete commands of a labs page.
        /// </summary>
        private void AttachLabsModel(BaseViewModel model, Dictionary<string, TableRow> tables, string title)
        {
            Tables = tables;
            model.ChartModel = OptiMobileContext.Current.GetChartModel(chartDetails.PRID);
            DataView labs = standardLayoutService.GetLabsDataASDataView(chartDetails.PRID);
            // labs and selected are locals captured by the property getters and setters. The
            // commands below read the same selected variable, so they always act on the row the
            // page currently shows as selected.
            DataRowView selected = null;
            model.Properties.Property<DataView>(CollectionLabs, () => labs, v => labs = v);
            model.Properties.Property<DataRowView>(SelectedLab, () => selected, v => selected = v);

            // Goes through SetValue, and so through the setter above, which replaces the captured
            // labs view with a fresh read for this PRID.
            Action reload = () => model.Properties.SetValue<DataView>(CollectionLabs, standardLayoutService.GetLabsDataASDataView(chartDetails.PRID));
            model.Commands.AddCommandProperty("NewLabCommand", new RelayCommand<object>(o =>
            {
                // Takes the next sequence for this run and fetches the PR_LABS row for PRID and
                // that SEQ. The keys are then written explicitly, and AcceptChanges makes them the
                // row's baseline, so only the popup's edits count as changes.
                decimal seq = standardLayoutService.GetNextSeq(chartDetails.PRID);
                var lab = standardLayoutService.GetTableRow(TableStringDeclarations.PR_LABS, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID }, { ColumnStringDeclarations.SEQ, seq } });
                lab[ColumnStringDeclarations.PRID] = chartDetails.PRID;
                lab[ColumnStringDeclarations.SEQ] = seq;
                lab.AcceptChanges();
                lazyPatientChartEnzymesPopupController(lab).ShowNewWindow(parentWindow, title + " - New");
                // Runs after the window call returns, so the list shows whatever the popup saved.
                reload();
            }));
            model.Commands.AddCommandProperty("OpenLabCommand", new RelayCommand<object>(o =>
            {
                // selected is not null here because the command's can-execute check requires a
                // selection. The row is fetched fresh by its SEQ rather than taken from the list.
                var lab = standardLayoutService.GetLabsData(chartDetails.PRID, selected[ColumnStringDeclarations.SEQ].GetDecimal());
                lazyPatientChartEnzymesPopupController(lab).ShowNewWindow(parentWindow, title + " - Open/Edit");
                reload();
            }, o => selected != null));
            model.Commands.AddCommandProperty("DeleteLabCommand", new RelayCommand<object>(o =>
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.PatientChartDeleteMessage, CustomDialogIcon.Information,
                        StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    // Deletes by PRID and SEQ only after the user answers Yes. Answering No leaves
                    // both the data and the list untouched.
                    standardLayoutService.DeleteTableRowBySeq(chartDetails.PRID, selected[ColumnStringDeclarations.SEQ].GetDecimal());
                    reload();
                }
            }, o => selected != null));
        }
    }
}
