/*
 * Builds the view model for whichever procedure is chosen on the vitals screen, relays toolbox
 * requests from two of them, and manages the controller's table subscriptions and teardown. A
 * procedure name string picks the view model type, and each gets the controller's lookup service,
 * vital service and chart details, with some taking extra services or the view. After it is built,
 * the chart model is attached and the controller listens to every table that view model requires,
 * so edits reach OnTablePropertyChanged. Medication and titrate toolbox events are raised again
 * through ToolboxOpen with a fixed label. Dispose removes the column, procedure and table
 * listeners, then disposes the child controllers.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.ComponentModel;


namespace pelsaZo.Application.Controllers
{
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView>
    {
        /// <summary>
        /// Handlers get a single argument; in this file the controller passes the label "Titrate"
        /// or "Medication" here rather than the object that raised the event.
        /// </summary>
        public delegate void ToolboxEventHandler(object sender);

        /// <summary>
        /// The switch keys are strings, not types, and need not match the class name exactly:
        /// "ProcedureIVViewModel" builds ProcedureIvViewModel. An unmatched name leaves viewModel
        /// null, so the ChartModel assignment below throws a NullReferenceException.
        /// </summary>
        private BaseViewModel CreateViewModelForSelectedProcedure(string selectedProcedure)
        {
            BaseViewModel viewModel = null;
            switch (selectedProcedure)
            {
                case "ProcedureAirwayViewModel":
                    viewModel = new ProcedureAirwayViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureCardiacViewModel":
                    viewModel = new ProcedureCardiacViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureChildBirthViewModel":
                    viewModel = new ProcedureChildBirthViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureDrainViewModel":
                    viewModel = new ProcedureDrainViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureExtricationViewModel":
                    viewModel = new ProcedureExtricationViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureHospitalNotificationViewModel":
                    viewModel = new ProcedureHospitalNotificationViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureIntubationViewModel":
                    viewModel = new ProcedureIntubationViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureIVViewModel":
                    viewModel = new ProcedureIvViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureLabsViewModel":
                    // Labs is one of the few cases that also receives the message box service, the
                    // standard layout service, a lazily created layout controller and the current
                    // view.
                    viewModel = new ProcedureLabsViewModel(LookupService, _vitalService, _chartDetails, _messageBoxService, _standardLayoutService, _lazyStandardLayoutController, Model.View);
                    break;

                case "ProcedureMedicalConsultViewModel":
                    viewModel = new ProcedureMedicalConsultViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureMedicationViewModel":
                    var medicationModel = new ProcedureMedicationViewModel(LookupService, _vitalService, _chartDetails, _messageBoxService);
                    // Medication toolbox requests are routed through medicationModel_ToolboxOpen,
                    // which raises the controller's own ToolboxOpen.
                    medicationModel.ToolboxOpen += medicationModel_ToolboxOpen;
                    viewModel = medicationModel;
                    break;

                case "ProcedurePertinentMedicationsViewModel":
                    viewModel = new ProcedurePertinentMedicationsViewModel(LookupService, _vitalService, _chartDetails, _messageBoxService);
                    break;

                case "ProcedureImmobilizationViewModel":
                    viewModel = new ProcedureImmobilizationViewModel(LookupService, _vitalService, _chartDetails);
                    break;
                case "ProceduresRescueViewModel":
                    viewModel = new ProceduresRescueViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureTitrateViewModel":
                    var titrateModel = new ProcedureTitrateViewModel(LookupService, _vitalService, _chartDetails);
                    // Titrate uses a differently named event, ToolboxOpenEvent, which is relayed
                    // the same way with the label "Titrate".
                    titrateModel.ToolboxOpenEvent += titrateModel_ToolboxOpenEvent;
                    viewModel = titrateModel;
                    break;

                case "ProcedureVentilatorViewModel":
                    // The ventilator view model is handed the PR_VITALS table itself in addition
                    // to the usual services.
                    viewModel = new ProcedureVentilatorViewModel(LookupService, _vitalService, _chartDetails, Tables[TableStringDeclarations.PR_VITALS]);
                    break;

                case "ProcedureWoundCareViewModel":
                    viewModel = new ProcedureWoundCareViewModel(LookupService, _vitalService, _chartDetails);
                    break;
                case "ProcedureOperationViewModel":
                    viewModel = new ProcedureOperationViewModel(LookupService, _vitalService, _chartDetails);
                    break;
                case "ProcedureCriticalCareViewModel":
                    // Critical care gets the lazily created IABP maintenance controller and the
                    // view, so it can open that controller from within the procedure.
                    viewModel = new ProcedureCriticalCareViewModel(LookupService, _vitalService, _chartDetails, _lazyIabpMaintenanceController, Model.View);
                    break;
                case "ProcedurePertinentViewModel":
                    viewModel = new ProcedurePertinentViewModel(LookupService, _vitalService, _chartDetails);
                    break;

                case "ProcedureBloodAdministrationViewModel":
                    viewModel = new ProcedureBloodAdministrationViewModel(LookupService, _vitalService, _chartDetails);
                    break;
            }
            // The chart model is shared with the controller's model, so both read and write the
            // same chart.
            viewModel.ChartModel = Model.ChartModel;
            (viewModel as ProcedureBaseViewModel).TablesRequired.ForEach(t =>
            {
                // Removing before adding means a table that this controller already listens to is
                // not subscribed a second time when procedures are switched repeatedly, which
                // would otherwise run OnTablePropertyChanged more than once per change.
                this.RemoveWeakEventListener((INotifyPropertyChanged)t.Value, this.OnTablePropertyChanged);
                this.AddWeakEventListener((INotifyPropertyChanged)t.Value, this.OnTablePropertyChanged);
            });
            return viewModel;
        }

        private void titrateModel_ToolboxOpenEvent(object sender)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            var handler = ToolboxOpen;
            if (handler != null)
            {
                handler("Titrate");
            }
        }

        private void medicationModel_ToolboxOpen(object sender)
        {
            var handler = ToolboxOpen;
            if (handler != null)
            {
                handler("Medication");
            }
        }

        /// <summary>
        /// Unlike the per-procedure subscription, this pass covers every table in Tables, with the
        /// same remove-then-add pairing to keep one listener per table.
        /// </summary>
        protected override void GetSelectedProcedureData()
        {

            Tables.ForEach(t =>
                {
                    RemoveWeakEventListener((INotifyPropertyChanged)t.Value, OnTablePropertyChanged);
                    AddWeakEventListener((INotifyPropertyChanged)t.Value, OnTablePropertyChanged);
                });


        }

        private void SetButtonTitle(string selectedProcedureName)
        {
            // For example, null or "" gives StringDeclarations.Procedures, and "Airway" gives
            // "Procedures - Airway".
            Model.ProcedureButtonTitle = string.IsNullOrEmpty(selectedProcedureName) ? StringDeclarations.Procedures : "Procedures - " + selectedProcedureName;
        }


        protected override void Dispose(bool disposing)
        {
            // With disposing false, nothing runs, not even base.Dispose, so all cleanup below
            // happens only on an explicit Dispose call.
            if (!disposing)
                return;
            base.Dispose(disposing);
            _messageBoxService = null;
            // The model is closed before the reference is dropped; nothing later in this method
            // reads Model.
            Model.Close();
            Model = null;

            // Each removal passes the same handler and column name used when subscribing; BPS and
            // BPD share OnBPSystolicPropertyChanged, and the three GCS columns share
            // OnGCSPropertyChanged.
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnBPSystolicPropertyChanged, ColumnStringDeclarations.VS_BPS);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnBPSystolicPropertyChanged, ColumnStringDeclarations.VS_BPD);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnGCSPropertyChanged, ColumnStringDeclarations.GCS_E);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnGCSPropertyChanged, ColumnStringDeclarations.GCS_M);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnGCSPropertyChanged, ColumnStringDeclarations.GCS_V);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnBasicVitalPropertyChanged, ColumnStringDeclarations.RHY_ID);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnPainPropertyChanged, ColumnStringDeclarations.PAIN);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnAdvancedVitalPulsePropertyChanged, ColumnStringDeclarations.PULSE);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnAdvancedVitalRespirationPropertyChanged, ColumnStringDeclarations.RESPIRATION);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnAdvancedVitalActivityPropertyChanged, ColumnStringDeclarations.ACTIVITY);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnAdvancedVitalIrritabilityPropertyChanged, ColumnStringDeclarations.IRRITABILITY);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnAdvancedVitalApearancePropertyChanged, ColumnStringDeclarations.APPEARANCE);
            RemoveWeakEventListener((INotifyPropertyChanged)Tables[TableStringDeclarations.PR_VITALS], OnTempDegreePropertyChanged, ColumnStringDeclarations.VS_TEMP_DEGREES);

            // Stops reacting to SelectedProcedure changes on the procedures view model, so no new
            // procedure view model is built during teardown.
            RemoveWeakEventListener((INotifyPropertyChanged)ViewModels[ViewModelsResource.Procedures], OnProcedureChanged, "SelectedProcedure");

            // Only removes here, undoing the remove-then-add passes in GetSelectedProcedureData
            // and CreateViewModelForSelectedProcedure.
            Tables.ForEach(t =>
            {
                RemoveWeakEventListener((INotifyPropertyChanged)t.Value, OnTablePropertyChanged);
            });

            // The null-conditional calls allow for child controllers that were never created.
            _painQualityController?.Dispose();
            _sedationController?.Dispose();
            _pediatricTraumaScoreController?.Dispose();
        }

        #region BLL
        internal static DateTime? ToNullableDateTime(object value)
        {
            // Empty or null-like input gives null; any other text goes to Convert.ToDateTime,
            // which throws a FormatException when it cannot be read as a date.
            return string.IsNullOrEmpty(value.ToSafeString()) ? null : (DateTime?)Convert.ToDateTime(value);
        }

        internal static decimal? ToNullableDecimal(object value)
        {
            // For example, an empty value gives null, "12" gives 12m, and "abc" makes
            // Convert.ToDecimal throw a FormatException.
            return string.IsNullOrEmpty(value.ToSafeString()) ? null : (decimal?)Convert.ToDecimal(value);
        }
        #endregion
    }
}
