/*
 * Drives an activity log screen for one chart. AttachModel loads the chart's activities into the
 * view model, then wires up its commands and property listeners. Each command reads the view
 * model's SelectedActivity and the shared ChartDetails. Opening or editing a vital writes
 * SelectedEventId, SelectedProcedure and Seq into ChartDetails before asking the factory for a
 * VitalController, so those fields must be set first; once the window call returns, the list is
 * reloaded from the service. Deletion branches on whether the selected event is tied to a protocol
 * action row, and object messages from the messenger also trigger a reload until Dispose
 * unregisters.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace pelsaZo.Application.Controllers
{
    public class ActivityLogController : Controller
    {
        public delegate void ToolboxEventHandler(object sender);

        /// <summary>
        /// Builds a VitalController from the current ChartDetails. It is called again for each
        /// open, edit and delete refresh, so the selection fields set on chartDetails at call time
        /// are what that controller receives.
        /// </summary>
        private readonly Func<ChartDetails, VitalController> lazyVitalsController;

        private ActivityLogViewModel activityLogViewModel;

        private readonly IActivityLogService activityLogService;
        private readonly ChartDetails chartDetails;
        private readonly IView parentWindow;
        private readonly IMessenger messenger;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// Protocol action rows for the chart. They are fetched again on each delete and kept so
        /// the per-activity check inside the bulk delete can reuse them.
        /// </summary>
        private DataTable allProtocolsActionData;
        public event ToolboxEventHandler ToolboxOpen;

        /// <summary>
        /// Raised after a protocol bulk delete. It starts as an empty lambda, so it can be invoked
        /// without a null check when no owner has replaced it.
        /// </summary>
        internal Action OnDeletionProtocols = () => { };

        /// <summary>
        /// Handed to every VitalController this class opens; the default does nothing until an
        /// owner assigns a handler.
        /// </summary>
        internal Action<TableRow> UpdatePrMainFromAdvanceVital = (tebleRow) =>
        {

        };

        public ActivityLogController(Func<ChartDetails, VitalController> lazyVitalsController, IActivityLogService activityLogService, ChartDetails chartDetails, IView parentWindow, IMessenger messenger, IMessageBoxService messageBoxService)
        {
            this.lazyVitalsController = lazyVitalsController;
            this.activityLogService = activityLogService;
            this.chartDetails = chartDetails;
            this.parentWindow = parentWindow;
            this.messenger = messenger;
            this.messageBoxService = messageBoxService;
        }

        public void AttachModel(ActivityLogViewModel model)
        {
            using (var tracer = new Tracer("ActivityLogController-AttachModel"))
            {
                this.activityLogViewModel = model;
                // Activities are filtered by the chart's PRID, and every later reload uses the
                // same call.
                this.activityLogViewModel.Activities = this.activityLogService.GetAllActivities(this.chartDetails.PRID);
                this.activityLogViewModel.IsShowRepeatVital = this.activityLogService.IsShowRepeatVital();
                this.activityLogViewModel.NewVitalsCommand = new RelayCommand<ActivityLogViewModel>(this.NewVitals);
                // Update, delete and repeat get CanExecute checks. Double-click reuses UpdateVital
                // without one, and UpdateVital does its own null check on the selection.
                this.activityLogViewModel.UpdateVitalsCommand = new RelayCommand<ActivityLogViewModel>(this.UpdateVital, this.CanUpdateVital);
                this.activityLogViewModel.DeleteVitalsCommand = new RelayCommand<ActivityLogViewModel>(this.DeleteVital, this.CanDeleteVital);
                this.activityLogViewModel.RepeatVitalsCommand = new RelayCommand<ActivityLogViewModel>(this.RepeatVital, this.CanRepeatVital);
                this.activityLogViewModel.MouseDoubleClickCommand = new RelayCommand<ActivityLogViewModel>(this.UpdateVital);

                // Only changes to SelectedActivity reach UpdateProcedureComment. OnSelectAll is
                // registered without a property name and filters by name itself.
                this.AddWeakEventListener(this.activityLogViewModel, this.UpdateProcedureComment, nameof(this.activityLogViewModel.SelectedActivity));
                this.AddWeakEventListener(this.activityLogViewModel, this.OnSelectAll);
                // Any object message from the messenger reloads the list; this registration is
                // undone in Dispose.
                this.messenger.Register<object>(this, this.UpdateRecords);
            }
        }
        private void UpdateProcedureComment(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var viewModel = sender as ActivityLogViewModel;
            string[] pertinentProcedures =
                { StringDeclarations.PertinentNegativeProcedure, StringDeclarations.PertinentNegativeMedication };
            // Only the two pertinent-negative procedure names get a generated comment; other
            // selections leave Comments as they are.
            if ((viewModel.SelectedActivity != null) && pertinentProcedures.Contains(viewModel.SelectedActivity.Procedure.Name.ToSafeString()))
            {
                var procedureComment = new StringBuilder();
                foreach (DataRow dataRow in this.activityLogService.GetPertinentProcedure(this.chartDetails.PRID, viewModel.SelectedActivity.EventId).Rows)
                {
                    // Each row adds its second and third columns as "a: b,". Rows holding
                    // "Aspirin","Given" and "Oxygen","None" give "Aspirin: Given,Oxygen: None,",
                    // with a trailing comma and no space between entries.
                    procedureComment.Append(dataRow[1]?.ToString() + ": " + dataRow[2]?.ToString() + ",");
                }
                viewModel.SelectedActivity.Procedure.Comments = procedureComment.ToString();
            }
        }
        private void UpdateRecords(object obj)
        {
            // A message that arrives before AttachModel has stored a view model is ignored.
            if (this.activityLogViewModel != null)
            {
                this.activityLogViewModel.Activities = this.activityLogService.GetAllActivities(this.chartDetails.PRID);

            }
        }
        private void OnSelectAll(object source, System.ComponentModel.PropertyChangedEventArgs e)
        {
            using (var tracer = new Tracer("ActivityLogController-OnSelectAll"))
            {
                // Fires for every property change on the view model, so the name check limits it
                // to the select-all flag.
                if (e.PropertyName == StringDeclarations.IsSelected)
                {
                    // Copies the select-all state to each row's IsChecked, checking or unchecking
                    // all of them.
                    this.activityLogViewModel.Activities.ForEach(c => c.IsChecked = this.activityLogViewModel.IsSelected);
                }
            }
        }

        private void NewVitals(ActivityLogViewModel model)
        {
            using (var tracer = new Tracer("ActivityLogController-NewVitals"))
            {
                // Clears any event id, procedure and Seq left from a previous edit before the
                // factory reads chartDetails.
                this.chartDetails.SelectedEventId = 0;
                this.chartDetails.SelectedProcedure = null;
                this.chartDetails.Seq = 0;
                var chartDetails = this.lazyVitalsController(this.chartDetails);
                chartDetails.UpdatePrMainFromAdvanceVital = this.UpdatePrMainFromAdvanceVital;
                // Forwards the vitals window's toolbox request through this controller's
                // ToolboxOpen event.
                chartDetails.ToolboxOpen += this.ShowToolboxWindow;
                chartDetails.ShowAsMainWindow(this.parentWindow);
                // The list is fetched again after ShowAsMainWindow returns, picking up whatever
                // the service now holds for the PRID.
                this.activityLogViewModel.Activities = this.activityLogService.GetAllActivities(this.chartDetails.PRID);
            }
        }

        private void UpdateVital(ActivityLogViewModel model)
        {
            using (var tracer = new Tracer("ActivityLogController-UpdateVital"))
            {
                // The command parameter is replaced by the attached view model, so double-click
                // and RepeatVital act on the same state whatever they pass.
                model = this.activityLogViewModel;
                var activity = model.SelectedActivity;
                if (activity != null)
                {
                    this.chartDetails.SelectedEventId = activity.EventId;
                    this.chartDetails.SelectedProcedure = activity.Procedure.Name;
                    // Only Blood Administration entries carry their Seq into chartDetails; for
                    // other procedures, Seq keeps whatever value it last had.
                    if (activity.Procedure.Name == "Blood Administration")
                    {
                        this.chartDetails.Seq = activity.Procedure.Seq;
                    }
                    var chartDetails = this.lazyVitalsController(this.chartDetails);
                    chartDetails.ToolboxOpen += this.ShowToolboxWindow;
                    chartDetails.UpdatePrMainFromAdvanceVital = this.UpdatePrMainFromAdvanceVital;
                    chartDetails.ShowAsMainWindow(this.parentWindow);
                    // Resetting the selection after the window call means the next factory call
                    // does not receive this event id and procedure unless they are set again.
                    this.chartDetails.SelectedEventId = 0;
                    this.chartDetails.SelectedProcedure = null;
                    this.activityLogViewModel.Activities = this.activityLogService.GetAllActivities(this.chartDetails.PRID);
                }
            }
        }

        private void ShowToolboxWindow(object sender)
        {
            // The sender passed on is the string "Medication" produced by nameof, not the vitals
            // controller.
            this.ToolboxOpen?.Invoke(nameof(StringDeclarations.Medication));
        }

        private bool CanUpdateVital(ActivityLogViewModel model)
        {
            using (var tracer = new Tracer("ActivityLogController-CanUpdateVital"))
            {
                return IsValidOperation(model);
            }
        }

        private void DeleteVital(ActivityLogViewModel model)
        {
            using (var tracer = new Tracer("ActivityLogController-DeleteVital"))
            {
                var activity = model.SelectedActivity;
                if (activity != null)
                {
                    // The table is filtered by ChartId under the PRID column, while activities are
                    // loaded by chartDetails.PRID.
                    this.allProtocolsActionData = this.activityLogService.GetDataTable(TableStringDeclarations.PT_PROTOCOL_ACTION, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, this.chartDetails.ChartId } });
                    // An activity counts as protocol-linked when its EventId compares equal to any
                    // row's PROCEDURE_PROTOCOL_ID.
                    if ((this.allProtocolsActionData != null) &&
                        this.allProtocolsActionData.Select().Where(p => activity.EventId.Compare(p[ColumnStringDeclarations.PROCEDURE_PROTOCOL_ID])).Count() > 0)
                    {
                        // Protocol-linked entries need two Yes answers; a No at either prompt
                        // leaves everything in place.
                        if (this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.ProtocolProcedureDeleteMessage, CustomDialogIcon.Warning) == CustomDialogResult.Yes)
                        {
                            if (this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteAllRecordsMessage, CustomDialogIcon.Warning) == CustomDialogResult.Yes)
                            {
                                Cursor.Current = Cursors.WaitCursor;
                                // Every protocol-linked activity in the loaded list is deleted,
                                // not only the selected one. The chart's protocol data is then
                                // removed in one call.
                                this.activityLogViewModel.Activities.ForEach(a =>
                                {
                                    if (this.allProtocolsActionData.Select().Where(p => a.EventId.Compare(p[ColumnStringDeclarations.PROCEDURE_PROTOCOL_ID])).Count() > 0)
                                    {
                                        this.activityLogService.DeleteActivity(a);
                                    }
                                });

                                this.activityLogService.DeleteAllProtocolsData(Convert.ToDecimal(this.chartDetails.ChartId));
                                this.UpdateRecords(null);
                                // Owners learn of the bulk delete through this callback, after the
                                // list is reloaded.
                                this.OnDeletionProtocols();
                                Cursor.Current = Cursors.Default;
                            }
                        }
                    }
                    else if (this.messageBoxService.ShowYesNo(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteRecordMessage, CustomDialogIcon.Warning) == CustomDialogResult.Yes)
                    {
                        // Unlinked entries need one confirmation, and only the selected activity
                        // is deleted.
                        this.activityLogService.DeleteActivity(activity);
                        this.activityLogViewModel.Activities = this.activityLogService.GetAllActivities(this.chartDetails.PRID);

                        // A vitals controller is built from the current chartDetails and asked to
                        // run UpdateVitalsFirstLast once with 1 and once with 2, both times with
                        // no row and an empty string.
                        var controller = this.lazyVitalsController(this.chartDetails);
                        controller.UpdateVitalsFirstLast(null, string.Empty, 1);
                        controller.UpdateVitalsFirstLast(null, string.Empty, 2);
                    }
                }
            }
        }

        private bool CanDeleteVital(ActivityLogViewModel model)
        {
            using (var tracer = new Tracer("ActivityLogController-CanDeleteVital"))
            {
                return IsValidOperation(model);
            }
        }
        /// <summary>
        /// Update and delete are enabled only when a model exists and a row is selected.
        /// </summary>
        private static bool IsValidOperation(ActivityLogViewModel model)
        {
            using (var tracer = new Tracer("ActivityLogController-IsValidOperation"))
            {
                return model != null && model.SelectedActivity != null;
            }
        }
        private void RepeatVital(ActivityLogViewModel model)
        {
            using (var tracer = new Tracer("ActivityLogController-RepeatVital"))
            {
                // The highest EventId in the loaded list is sent to the service, which returns the
                // event id to mark. CanRepeatVital disables the command for an empty list, where
                // Max would throw.
                var maxEventId = this.activityLogViewModel.Activities.Max(a => a.EventId);
                maxEventId = this.activityLogService.RepeatVital(this.chartDetails.PRID, maxEventId);
                this.activityLogViewModel.Activities = this.activityLogService.GetAllActivities(this.chartDetails.PRID);

                // After the reload, the row whose EventId equals the returned id is checked and
                // its procedure name is blanked.
                this.activityLogViewModel.Activities.ForEach(a =>
                {
                    if (a.EventId == maxEventId)
                    {
                        a.IsChecked = true;
                        a.Procedure.Name = string.Empty;
                    }
                });
                // UpdateVital then opens whatever SelectedActivity the view model holds.
                this.UpdateVital(model);
            }
        }

        private bool CanRepeatVital(ActivityLogViewModel model)
        {
            using (var tracer = new Tracer("ActivityLogController-CanRepeatVital"))
            {
                // Requires at least one loaded activity, so RepeatVital has an EventId to take the
                // maximum of.
                return model != null && model.Activities.Count() > 0;
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Unregistering and base disposal both happen only when disposing is true.
            if (disposing)
            {
                this.messenger.Unregister<object>(this);
                base.Dispose(disposing);
            }
        }
    }
}
