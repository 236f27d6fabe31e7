/*
 * The constructor keeps its services and the row, then AttachModel wires the window's chart, table
 * and commands, so both commands are ready before ShowNewWindow titles the window and shows it
 * modally.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Edits one lab entry of the chart (a PR_LABS row) in the lab window opened from the labs
    /// pages. Save writes the row; Cancel drops the edits.
    /// </summary>
    public class PatientChartEnzymesPopupController : Controller
    {
        private const string SaveCommandName = "SaveCommand";
        private readonly PatientChartLabViewModel model;
        private readonly IStandardLayoutService standardLayoutService;
        private readonly IMessageBoxService messageBoxService;
        private readonly TableRow labRow;
        private readonly ILookupService lookupService;

        public PatientChartEnzymesPopupController(PatientChartLabViewModel model, IStandardLayoutService standardLayoutService, IMessageBoxService messageBoxService,
            TableRow labRow, ILookupService lookupService)
        {
            this.model = model;
            this.standardLayoutService = standardLayoutService;
            this.messageBoxService = messageBoxService;
            this.labRow = labRow;
            this.lookupService = lookupService;
            AttachModel(model, labRow, standardLayoutService, messageBoxService);
        }

        /// <summary>
        /// The row goes into the window's tables and its Save and Cancel commands; Save writes the
        /// row through the lab service, Cancel asks before dropping edits.
        /// </summary>
        internal static void AttachModel(PatientChartLabViewModel model, TableRow labRow, IStandardLayoutService standardLayoutService, IMessageBoxService messageBoxService)
        {
            // The chart model is found by the row's PRID, so the row must already carry its
            // chart's PRID when the window is built.
            model.ChartModel = OptiMobileContext.Current.GetChartModel(labRow[ColumnStringDeclarations.PRID]);
            model.Tables.AddTableProperty(TableStringDeclarations.PR_LABS, labRow);
            model.Commands.AddCommandProperty(SaveCommandName, new RelayCommand<object>(o =>
            {
                standardLayoutService.SaveTableRow(labRow);
                // Accepting after the save marks the row unchanged, so a later Cancel no longer
                // finds it Updated and closes without asking.
                labRow.AcceptChanges();
                model.Close();
            }));
            model.Commands.AddCommandProperty(StringDeclarations.CancelCommand, new RelayCommand<object>(o =>
            {
                // Only an Updated row prompts. Any other row state closes at once with nothing
                // rejected.
                if (labRow.RowState == TableRowState.Updated)
                {
                    // Any answer but Yes returns here, which leaves the window open and the edits
                    // in the row.
                    if (messageBoxService.ShowYesNo(StringDeclarations.WindowClose, MessageDeclarations.WindowCancel, CustomDialogIcon.Information,
                            StringDeclarations.Yes, StringDeclarations.No) != CustomDialogResult.Yes)
                    {
                        return;
                    }
                    labRow.RejectChanges();
                }
                model.Close();
            }));
        }

        /// <summary>
        /// The title is set before ShowDialog so it shows when the window opens. The result is the
        /// window's dialog result, returned as is.
        /// </summary>
        public bool? ShowNewWindow(IView parentWindow, string title)
        {
            model.DisplayTitle = title;
            return model.ShowDialog(parentWindow);
        }
    }
}
