/*
 * Shows the patients linked to the current chart and wires the view model's commands that open a
 * new related chart, open an existing one, or remove one together with its data. AttachModel must
 * run first: it stores the view model, the chart details and the two table rows that UpdateRecord
 * and CanAddNewPatient read, then builds the commands. UpdateRecord reloads the list and is also
 * registered with the messenger, so NewChart and RemoveChart refresh this list by sending a null
 * Object message to this controller type. Charts are opened through two factory delegates, one for
 * new charts from dispatch details and one for existing charts from chart details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using System.Collections.Concurrent;
using Newtonsoft.Json;

namespace pelsaZo.Application.Controllers
{
    public class AssociatedPatientsController : Controller
    {
        private IAssociatedPatientsService associatedPatientsService;
        private IMessageBoxService messageBoxService;
        private IChartService chartService;
        private ILookupService lookupService;
        private ChartDetails chartDetails;
        private AssociatedPatientsViewModel viewModel;
        /// <summary>
        /// Factory for a chart controller that starts a new chart from dispatch details; NewChart
        /// uses it.
        /// </summary>
        private Func<DispatchDetails, ChartController> chartController;
        /// <summary>
        /// Factory for a chart controller that reopens an existing chart; FocusChart uses it.
        /// </summary>
        private Func<ChartDetails, ChartController> lazyChartControllerChartDetails;
        private Func<PatientRelationshipViewModel> lazyPatientRelationshipModel;
        private IMessenger messenger;
        /// <summary>
        /// Service settings row; CanAddNewPatient reads its MAX_PT column.
        /// </summary>
        private TableRow serviceTable;
        /// <summary>
        /// Main record row of the current chart; UpdateRecord reads PARENT_PRID from it.
        /// </summary>
        private TableRow prMain;

        public AssociatedPatientsController(
        IAssociatedPatientsService associatedPatientsService,
        Func<DispatchDetails, ChartController> lazyChartController,
        Func<ChartDetails, ChartController> lazyChartControllerChartDetails,
        IMessageBoxService messageBoxService,
        Func<PatientRelationshipViewModel> lazyPatientRelationshipModel,
        IChartService chartService,
        ILookupService lookupService,
        IMessenger messenger,
        IMetadataProvider metadataProvider)

        {
            this.associatedPatientsService = associatedPatientsService;
            this.chartController = lazyChartController;
            this.lazyChartControllerChartDetails = lazyChartControllerChartDetails;
            this.messageBoxService = messageBoxService;
            this.lazyPatientRelationshipModel = lazyPatientRelationshipModel;
            this.chartService = chartService;
            this.lookupService = lookupService;
            this.messenger = messenger;
            // Until AttachModel sets the view model, messages that reach UpdateRecord do nothing.
            this.messenger.Register<Object>(this, UpdateRecord);
        }

        public void AttachModel(AssociatedPatientsViewModel viewModel, ChartDetails chartDetails, TableRow serviceTable, TableRow prMain)
        {

            using (new Tracer("AssociatedPatientsController-AttachModel"))
            {
                this.viewModel = viewModel;
                this.chartDetails = chartDetails;
                this.serviceTable = serviceTable;
                this.prMain = prMain;
                // Runs after the four fields are set because it reads viewModel, prMain and
                // chartDetails; this is the first load of the list.
                UpdateRecord(null);
                this.viewModel.NewPatient = new RelayCommand<AssociatedPatientsViewModel>(NewChart, CanAddNewPatient);
                this.viewModel.RemovePatient = new RelayCommand<AssociatedPatientsViewModel>(RemoveChart, CanRemoveChart);
                this.viewModel.FocusPatient = new RelayCommand<AssociatedPatientsViewModel>(FocusChart, CanFocusChart);
                // A double-click passes no parameter, so the chart opens from this controller's model.
                this.viewModel.MouseDoubleClickCommand = new RelayCommand<AssociatedPatientsViewModel>(m => FocusChart(this.viewModel));
            }
        }

        /// <summary>
        /// Method for adding new chart for auttenticated patient.
        /// </summary>
        /// <param name="model"></param>
        private void NewChart(AssociatedPatientsViewModel model)
        {
            using (new Tracer("AssociatedPatientsController-NewChart"))
            {
                // The new chart takes the current chart's PRID, PTID and dispatch id;
                // RelationshipId is set only on the Yes path.
                DispatchDetails dispatchDetails = new DispatchDetails();
                dispatchDetails.PRID = chartDetails.PRID;
                dispatchDetails.PTID = chartDetails.PTID;
                dispatchDetails.DispatchId = chartDetails.DispatchId;
                var dialogResult = messageBoxService.ShowYesNo(StringDeclarations.RelatedPatientMessage, MessageDeclarations.RelatedPatientMessage, CustomDialogIcon.Question);
                // Yes asks for the relationship before opening the chart, No opens it without one,
                // and any other result opens nothing.
                if (dialogResult == CustomDialogResult.Yes)
                {
                    PatientRelationshipViewModel patientRelationshipModel = lazyPatientRelationshipModel();
                    patientRelationshipModel.View.AttachRadioButton(lookupService.GetLookupFor(LookupStringDeclarations.RELATIONSHIP));
                    // Finds the open chart window for the current PRID to own the dialog; when
                    // none matches, the default pair's Key is null, so the dialog is shown without
                    // an owner.
                    ChartViewModel chartViewModel = (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(chartDetails.PRID)).FirstOrDefault()).Key as ChartViewModel;
                    if (patientRelationshipModel.ShowDialog(chartViewModel?.View).Value)
                    {
                        // The chosen relationship's trimmed text is matched against the NAME
                        // column of the relatives table, and that row's ID becomes the
                        // relationship id of the new chart.
                        var relativesRow = associatedPatientsService.GetTableRow(TableStringDeclarations.TB_PT_RELATIVES, new Dictionary<string, object>() { { ColumnStringDeclarations.NAME, patientRelationshipModel.Relationship.ToString().Trim() } });
                        dispatchDetails.RelationshipId = relativesRow[ColumnStringDeclarations.ID].GetDecimal();
                        chartController.Invoke(dispatchDetails).Show(false);
                        // Both the patient list here and the patient information view are told to
                        // reload so they include the new chart.
                        messenger.Send<Object, AssociatedPatientsController>(null);
                        messenger.Send<Object, PatientInformationController>(null);
                    }
                }
                else if (dialogResult == CustomDialogResult.No)
                {
                    chartController.Invoke(dispatchDetails).Show(false);
                    messenger.Send<Object, AssociatedPatientsController>(null);
                    messenger.Send<Object, PatientInformationController>(null);
                }

            }
        }

        /// <summary>
        /// This function get called when the button for new patient clicked 
        /// Based on MAX_PT which is configured in evteZa portal
        /// If it is 0 then add other patients button is enabled
        /// If it is 1 then patient search is enabled and withot searching other patients cannot be added
        /// If it is 2 then user must search one time and based on the search result other patinets may added 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private bool CanAddNewPatient(AssociatedPatientsViewModel model)
        {
            // A trimmed MAX_PT of "0" always allows adding. "2" allows it only while
            // viewModel.Patients is empty, so " 2 " with one linked patient gives false. "1",
            // blank or any other value gives false. The list comes from this controller's view
            // model, not from the parameter.
            bool canAdd = false;

            // configured in emsChart Portal, can add other patient 
            if (serviceTable["MAX_PT"].ToSafeString().Trim().Equals("0") || (serviceTable["MAX_PT"].ToSafeString().Trim().Equals("2") && viewModel.Patients.Count() == 0))
            {
                canAdd = true;
            }
            // configured in emsChart Portal, cannot add other patient
            else if (serviceTable["MAX_PT"].ToSafeString().Trim().Equals("1"))
            {
                canAdd = false;
            }
            else
            {
                canAdd = false;
            }
            return canAdd;
        }

        private void UpdateRecord(Object obj)
        {
            if (viewModel != null)
            {
                // The obj argument is ignored; the list is queried by the parent PRID of the main
                // record and the current chart's PRID, and it replaces the previous list.
                viewModel.Patients = associatedPatientsService.GetPatientsBasedOnDispatchedId(this.prMain["PARENT_PRID"].GetDecimal(), this.chartDetails.PRID);
                viewModel.Patients.ForEach(l =>
                {
                    // Entries with a null or empty Display get a placeholder name, so every row
                    // shows a name.
                    if (string.IsNullOrEmpty(l.Display))
                    {
                        l.Display = StringDeclarations.Name_Blank;
                    }
                });
            }
        }


        private void RemoveChart(AssociatedPatientsViewModel model)
        {
            if (model.SelectedPatient != null)
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Information, MessageDeclarations.DeletePatientDetails, CustomDialogIcon.Question) == CustomDialogResult.Yes)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // An open window for the chart being removed is closed first, with
                    // IsInvokeRequired set before Close.
                    var chViewModel = (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(model.SelectedPatient.Value)).FirstOrDefault()).Key as ChartViewModel;
                    if (chViewModel != null)
                    {
                        chViewModel.IsInvokeRequired = true;
                        chViewModel.Close();
                    }

                    // The PTID is read from the PR_MAIN row before that row is deleted, because
                    // the cleanup below needs it.
                    var tblRow = associatedPatientsService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, model.SelectedPatient.Value } });
                    decimal ptid = tblRow[ColumnStringDeclarations.PTID].GetDecimal();

                    chartService.DeleteRow("PR_MAIN", " PRID = " + model.SelectedPatient.Value?.ToString());
                    chartService.UpdateParentPridAfterDeletionChart(model.SelectedPatient.Value.GetDecimal());

                    // Evaluated after this chart's PR_MAIN row is deleted; a count above zero
                    // keeps the patient rows in the listed PTID tables below.
                    var isPatientRelatedtoOtherChart = chartService.GetPatientChartCount(ptid) > 0 ? true : false;

                    // Every metadata table follows one rule. A PRID column removes this chart's
                    // rows. Otherwise a PTID column removes the patient's rows, but tables listed
                    // in TablesToDeleteRelatedToPtid, compared case-insensitively, keep them while
                    // the count above is non-zero. Tables with neither column are untouched.
                    OptiMobileContext.Current.MetadataTables.Where(tab => tab.IsTable).ForEach(t =>
                    {
                        if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            associatedPatientsService.DeleteRow(t.TableName, ColumnStringDeclarations.PRID + " = " + model.SelectedPatient.Value?.ToString());
                        }
                        else if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PTID, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            if (OptiMobileContext.Current.TablesToDeleteRelatedToPtid.Select(s => s.ToUpper()).Contains(t.TableName.ToUpper()))
                            {
                                if (!isPatientRelatedtoOtherChart)
                                {
                                    chartService.DeleteRow(t.TableName, " PTID = " + ptid);
                                }
                            }
                            else
                            {
                                associatedPatientsService.DeleteRow(t.TableName, ColumnStringDeclarations.PTID + "  = " + ptid);
                            }

                        }
                    });
                    // The shared PR_MAIN table is reloaded so it no longer contains the removed
                    // chart.
                    OptiMobileContext.Current.PrMainDataTable = chartService.GetDataTable(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>());
                    // The record, associated-patient and patient-information controllers get a
                    // null message, and ChartController gets the UpdateChartWindowCollection
                    // string.
                    messenger.Send<Object, PatientRecordController>(null);
                    messenger.Send<Object, AssociatedPatientsController>(null);
                    messenger.Send<Object, PatientInformationController>(null);
                    messenger.Send<Object, ChartController>(StringDeclarations.UpdateChartWindowCollection);
                    Cursor.Current = Cursors.Default;
                }
            }
            else if (model != null && model.Patients.Count() > 0)
            {
                messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.PatientDeleteSelectMessage, CustomDialogIcon.Information);
            }
        }

        /// <summary>
        /// This function used to select Details of another Patient ex. Mother,Husband if already created
        /// </summary>
        /// <param name="model"></param>
        private void FocusChart(AssociatedPatientsViewModel model)
        {
            using (new Tracer("AssociatedPatientsController-FocusChart"))
            {
                if (model != null && model.SelectedPatient != null)
                {
                    ChartViewModel chartViewModel;
                    // An already open window for the selected patient is brought forward;
                    // otherwise the chart is looked up by id and opened.
                    var currentChartWindow = OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(model.SelectedPatient.Value)).FirstOrDefault();
                    chartViewModel = currentChartWindow.Key as ChartViewModel;
                    if (chartViewModel != null)
                    {
                        chartViewModel.ActivateWindow();
                    }
                    else
                    {
                        var chart = chartService.GetCharts.FirstOrDefault(c => c.ChartId.Compare(model.SelectedPatient.Value.GetDecimal()));
                        // If no chart has that id, nothing opens and no message is shown.
                        if (chart != null)
                        {
                            // The chart's id fills both ChartId, converted to int, and PRID.
                            ChartDetails chartDetails = new ChartDetails
                            {
                                ChartId = Convert.ToInt32(chart.ChartId),
                                PRID = chart.ChartId,
                                PTID = chart.PTID,
                                Location = chart.Location
                            };
                            lazyChartControllerChartDetails(chartDetails).Show(false);
                        }
                    }
                }
                else if (model != null && model.Patients.Count() > 0)
                {
                    messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.PatientOpenSelectMessage, CustomDialogIcon.Information);
                }
            }
        }

        /// <summary>
        /// Remove and Focus are enabled only when the command's model exists and has a selected
        /// patient.
        /// </summary>
        private bool CanRemoveChart(AssociatedPatientsViewModel model)
        {
            return model != null && model.SelectedPatient != null;
        }

        private bool CanFocusChart(AssociatedPatientsViewModel model)
        {
            return model != null && model.SelectedPatient != null;
        }


        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unregistering stops messages from reloading this controller's list after
                // disposal.
                this.messenger.Unregister<Object>(this);
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
