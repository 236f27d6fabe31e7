/*
 * Copies dispatch data from a related report into the current one, responds to connection and
 * upload events, opens the chart's secondary windows, and builds new chart controllers. Most state
 * is shared through the Tables dictionary of cached rows keyed by table name, through ChartDetails
 * and through ViewModel. Every window handler and printing first check
 * ChartDetails.isSignaturePending; while it is set, they warn the user and switch to the signature
 * view instead of going on. The two static NewChart factories differ only in the ChartDetails they
 * pass on: a blank one, or one converted from dispatch details.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Application;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        #region Private Methods

        /// <summary>
        /// Sets the current report's parent link and, when a related report exists, copies its
        /// dispatch data. The main row is copied and saved first, then up to two address rows, four
        /// crew rows and one referring/receiving row. Each copy is saved as it is built, so a
        /// failure partway leaves the earlier rows written.
        /// </summary>
        private void DispatchInformationUpdate()
        {
            // A RelatedPatientPRID of zero means there is no related report, so the chart becomes
            // the root of its own group.
            if (ChartDetails.RelatedPatientPRID == 0)
            {
                // Replaces the cached PR_MAIN entry in Tables with a row freshly read for the
                // current PRID before the parent link is set on it.
                Tables[TableStringDeclarations.PR_MAIN] = ChartService.GetTableRow(TableStringDeclarations.PR_MAIN,
                    new Dictionary<string, object>
                    {
                        {ColumnStringDeclarations.PRID, ChartDetails.PRID}
                    });
                // A report with no related report is its own parent, so PRID 57 gets PARENT_PRID
                // 57.
                Tables[TableStringDeclarations.PR_MAIN]["PARENT_PRID"] = ChartDetails.PRID;
                // The row is written back at once, so the parent link is stored even though
                // nothing else is copied in this branch.
                ChartService.SaveTableRow(Tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN,
                    ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.SQL_PR_MAIN_ID);
            }
            else
            {
                // Reloads the current report's main row here too, so the copied values land on a
                // row read from the store rather than on the cached one.
                Tables[TableStringDeclarations.PR_MAIN] = ChartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>
                {
                    {ColumnStringDeclarations.PRID, ChartDetails.PRID}
                });
                // Reads the related report's main row from the same table, keyed by
                // RelatedPatientPRID instead of the current PRID.
                var relatedPrimaryChartRow = ChartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>
                {
                    {ColumnStringDeclarations.PRID, ChartDetails.RelatedPatientPRID}
                });
                // The column list is a comma-separated constant that may span lines. Newline
                // sequences are removed first, then empty items are dropped. For example,
                // "A,B,\r\nC," becomes "A,B,C," and then the three names A, B and C.
                var columns = StringDeclarations.PRMAIN_DISPATCH_COLUMNNAME.Replace(Environment.NewLine, "").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // Copies only the listed dispatch columns from the related row into the current
                // row. The row id, PRID and PTID are left out, so the current report keeps its own
                // identity and patient.
                ChartControllerHelper.UpdateTableRow(relatedPrimaryChartRow, Tables[TableStringDeclarations.PR_MAIN],
                    new[]
                    {
                    ColumnStringDeclarations.SQL_PR_MAIN_ID,
                    ColumnStringDeclarations.PRID,
                    ColumnStringDeclarations.PTID
                    }, columns);

                // Takes the related report's PARENT_PRID rather than its PRID, so every linked
                // report points at the same root. If report 57 has parent 57 and report 60 is
                // related to 57, then 60 gets 57, and a report related to 60 also gets 57.
                Tables[TableStringDeclarations.PR_MAIN]["PARENT_PRID"] = relatedPrimaryChartRow["PARENT_PRID"];

                // The main row is saved before the dependent rows below, which are keyed by the
                // same PRID.
                ChartService.SaveTableRow(Tables[TableStringDeclarations.PR_MAIN], TableStringDeclarations.PR_MAIN,
                    ColumnStringDeclarations.SQL_PR_MAIN_ID, ColumnStringDeclarations.SQL_PR_MAIN_ID);

                // ADDRESS
                for (int i = 1; i < 3; i++)
                {
                    // The loop runs for REFREC 1 and 2 only (i < 3), reading the related report's
                    // address row for each value.
                    relatedPrimaryChartRow = ChartService.GetTableRow(TableStringDeclarations.PR_ADDRESS, new Dictionary<string, object>
                    {
                        {ColumnStringDeclarations.PRID, ChartDetails.RelatedPatientPRID},
                        {ColumnStringDeclarations.REFREC, i}
                    });
                    // Starts from a blank address row, so only the values copied below and the
                    // keys set afterwards are written for the current report.
                    var currentPatientRow = ChartService.GetBlankTableRow(TableStringDeclarations.PR_ADDRESS);

                    // The source row's id and PRID are left out, so the new row does not take over
                    // the related report's row identity.
                    ChartControllerHelper.UpdateTableRow(relatedPrimaryChartRow, currentPatientRow, new[]
                    {
                        ColumnStringDeclarations.SQL_PR_ADDRESS_ID,
                        ColumnStringDeclarations.PRID
                    });

                    // PRID and REFREC are set after the copy so that they always refer to the
                    // current report and slot. Related PRID 57 with REFREC 2 becomes PRID 60 with
                    // REFREC 2.
                    currentPatientRow[ColumnStringDeclarations.PRID] = ChartDetails.PRID;
                    currentPatientRow[ColumnStringDeclarations.REFREC] = i;

                    // Each address slot is saved on its own pass, so both slots are written even
                    // if the related report's row for a slot is empty.
                    ChartService.SaveTableRow(currentPatientRow, TableStringDeclarations.PR_ADDRESS, ColumnStringDeclarations.SQL_PR_ADDRESS_ID, ColumnStringDeclarations.SQL_PR_ADDRESS_ID);
                }
                // CREW
                for (int i = 1; i < 5; i++)
                {
                    // Crew slots are read by ID 1 through 4 (i < 5) from the related report.
                    relatedPrimaryChartRow = ChartService.GetTableRow(TableStringDeclarations.PR_CREW, new Dictionary<string, object>
                    {
                        {ColumnStringDeclarations.PRID, ChartDetails.RelatedPatientPRID},
                        {ColumnStringDeclarations.ID, i}
                    });
                    // Unlike the address copy, this blank row is built with the column names ID,
                    // PRID, PS and ROLE passed in.
                    var currentPatientRow = ChartService.GetBlankTableRow(TableStringDeclarations.PR_CREW, new[]
                    {
                        ColumnStringDeclarations.ID,
                        ColumnStringDeclarations.PRID,
                        ColumnStringDeclarations.PS,
                        ColumnStringDeclarations.ROLE
                    });

                    // As with addresses, the source crew row id and PRID are not copied.
                    ChartControllerHelper.UpdateTableRow(relatedPrimaryChartRow, currentPatientRow, new[]
                    {
                        ColumnStringDeclarations.SQL_PR_CREW_ID,
                        ColumnStringDeclarations.PRID
                    });

                    // PRID and slot ID are set after the copy, so related crew slot 3 becomes slot
                    // 3 of the current report.
                    currentPatientRow[ColumnStringDeclarations.PRID] = ChartDetails.PRID;
                    currentPatientRow[ColumnStringDeclarations.ID] = i;

                    // Each of the four crew slots is saved separately inside the loop.
                    ChartService.SaveTableRow(currentPatientRow, TableStringDeclarations.PR_CREW,
                        ColumnStringDeclarations.SQL_PR_CREW_ID, ColumnStringDeclarations.SQL_PR_CREW_ID);
                }

                //REFREC
                relatedPrimaryChartRow = ChartService.GetTableRow(TableStringDeclarations.PR_REFREC, new Dictionary<string, object>
                {
                    {ColumnStringDeclarations.PRID, ChartDetails.RelatedPatientPRID}
                });

                // Copies the referring/receiving row only when the related row has a location
                // code. ToSafeString turns the stored value into text first, and a blank or
                // whitespace-only code skips the copy entirely. Only one row is handled here, with
                // no slot loop.
                if (!string.IsNullOrWhiteSpace(relatedPrimaryChartRow[ColumnStringDeclarations.LOCATION_CODE].ToSafeString()))
                {
                    {
                        // A blank row again, so the current report gets only the copied values
                        // plus its own PRID.
                        var currentPatientRow = ChartService.GetBlankTableRow(TableStringDeclarations.PR_REFREC);

                        // The source row id and PRID are excluded, as in the address and crew
                        // copies, so the related report's own row is not overwritten.
                        ChartControllerHelper.UpdateTableRow(relatedPrimaryChartRow, currentPatientRow, new[]
                        {
                            ColumnStringDeclarations.SQL_PR_REFREC_ID,
                            ColumnStringDeclarations.PRID
                        });

                        // Points the copied row at the current report, after the copy that
                        // excluded PRID.
                        currentPatientRow[ColumnStringDeclarations.PRID] = ChartDetails.PRID;

                        // Written once; nothing else in this method reads or changes the
                        // referring/receiving table.
                        ChartService.SaveTableRow(currentPatientRow, TableStringDeclarations.PR_REFREC, ColumnStringDeclarations.SQL_PR_REFREC_ID, ColumnStringDeclarations.SQL_PR_REFREC_ID);
                    }
                }
            }
        }

        /// <summary>
        /// Lost and opened connection events are handled the same way. Both ignore their arguments
        /// and re-evaluate connectivity through MonitorConnectivityStatus.
        /// </summary>
        private void communicationEmsConnectionLost(object sender, EventArgs e)
        {
            MonitorConnectivityStatus();
        }

        /// <summary>
        /// Same handling as the lost-connection event, so either change in the link state triggers
        /// the same check.
        /// </summary>
        private void communicationEmsConnectionOpened(object sender, EventArgs e)
        {
            MonitorConnectivityStatus();
        }

        /// <summary>
        /// Hands the whole upload to ChartControllerHelper, passing in the messenger,
        /// communication, services, view model, upload status controller factory, chart details and
        /// cached tables.
        /// </summary>
        private void UploadChart()
        {
            ChartControllerHelper.UploadChart(_messenger, _communication, ChartService, _messageBoxService, ViewModel, _lazyLoadChartUploadStatusController, ChartDetails,Tables);
            // Read after the helper returns, so the title is updated only when the upload has left
            // the view model in this state.
            if (ViewModel.IsShowUpGreen)
            {
                UpdateChartTitle("UpdateChartTitle");
            }
        }

        /// <summary>
        /// Acts only when the flag reports that an upload is no longer running; a start
        /// notification does nothing.
        /// </summary>
        private void communicationChartUploadStatusEvent(bool isUploadStarted)
        {
            if (!isUploadStarted)
            {
                // Reopens the chart service connection before the open chart view models are
                // touched.
                ChartService.OpenConnection();
                // Walks the keys of every open chart view model. Cast throws InvalidCastException
                // if any key is not a ChartViewModel.
                OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(m =>
                {
                    // Charts that were marked as uploading are shown again. The check comes before
                    // the flag is cleared below, so it sees the old value.
                    if (m.IsChartUploading)
                    {
                        m.ShowHide(true);
                    }
                    // The flag is cleared on every view model, including ones that were not
                    // uploading.
                    m.IsChartUploading = false;
                });
            }
        }


        /// <summary>
        /// The shared warning shown by printing and by every window-opening handler in this class
        /// when a signature is pending.
        /// </summary>
        private void AlertIncompleteSignature()
        {
            _messageBoxService.ShowOk("Your signature is not saved",
                "Incomplete signature,You must save or clear this signature before you can switch screens.",
                CustomDialogIcon.Warning);
        }

        /// <summary>
        /// Printing is refused while a signature is pending; the user is sent to the signature view
        /// instead.
        /// </summary>
        private void PrintChart()
        {

            if (ChartDetails.isSignaturePending)
            {
                AlertIncompleteSignature();
                // The null-conditional call skips the switch when no signature command is set, but
                // the method still returns without printing.
                ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }

            // A new print preview controller is created by invoking its factory on each print.
            ViewModel.PrintChart(_communication, _audit, ViewModel, ChartService, _lazyLoadPrintPreviewController.Invoke(), _messageBoxService);
        }

        /// <summary>
        /// Opens a new vitals controller for this chart on each call, wires its callbacks and shows
        /// it. Afterwards it clears CommentGenerator.Lookups, reloads the activity log when that
        /// view exists, and calls RefreshCloseChart with the sender.
        /// </summary>
        private void ShowVitalsWindow(object sender)
        {
            if (ChartDetails.isSignaturePending)
            {
                AlertIncompleteSignature();
                ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }

            _audit.AddChartAuditLog($"The user clicked on Vitals button.");
            // The selected event and procedure are reset so the vitals window does not start from
            // an earlier selection.
            ChartDetails.SelectedEventId = 0;
            ChartDetails.SelectedProcedure = null;
            _vitalController = _lazyLoadVitalController.Invoke(ChartDetails);
            // Callback used by the vitals controller to copy the two vital-sign option labels into
            // the chart's cached PR_MAIN row.
            _vitalController.UpdatePrMainFromAdvanceVital = (prmain) =>
            {
                // IsStopRaiseChange is set around the two assignments and cleared after them, so
                // copying the labels does not raise change handling on the chart row.
                Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = true;
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VS_OPT1_LABEL] = prmain[ColumnStringDeclarations.VS_OPT1_LABEL];
                Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.VS_OPT2_LABEL] = prmain[ColumnStringDeclarations.VS_OPT2_LABEL];
                Tables[TableStringDeclarations.PR_MAIN].IsStopRaiseChange = false;
            };
            // The vitals window's toolbox request goes to the same ShowToolboxWindow used by the
            // chart, including its signature check.
            _vitalController.ToolboxOpen += ShowToolboxWindow;
            _vitalController.ShowAsMainWindow(ViewModel.View);
            // Clears the static Lookups held by CommentGenerator after the vitals window has been
            // shown.
            CommentGenerator.Lookups = null;
            // The activity log is reloaded for the current PRID only when its view exists;
            // otherwise nothing is fetched.
            if (ViewModel.ActivityLogView != null)
            {
                ViewModel.ActivityLogView.Activities = ActivityLogService.GetAllActivities(ChartDetails.PRID);
            }
            RefreshCloseChart(sender);
        }

        private void ShowTimesWindow(object sender)
        {
            if (ChartDetails.isSignaturePending)
            {
                AlertIncompleteSignature();
                ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }
            _audit.AddChartAuditLog($"The user clicked on Times button.");

            // The times controller gets the cached PR_MAIN row, so it works on the same row object
            // that the chart holds in Tables.
            _timesController = _lazyLoadTimesController.Invoke(ChartDetails, Tables[TableStringDeclarations.PR_MAIN]);
            // AnotherPopupWindowFromChart points at the times controller only while Show runs.
            ViewModel.AnotherPopupWindowFromChart = _timesController;
            _timesController.Show(ViewModel.View);
            // The controller is disposed and the popup reference cleared as soon as Show returns.
            _timesController.Dispose();
            ViewModel.AnotherPopupWindowFromChart = null;
            RefreshCloseChart(sender);
        }

        private void ShowAttachmentWindow(object sender)
        {
            if (ChartDetails.isSignaturePending)
            {
                AlertIncompleteSignature();
                ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }
            _audit.AddChartAuditLog($"The user clicked on attachments button.");
            // The selected event is reset before the attachment window opens, as in the vitals
            // handler.
            ChartDetails.SelectedEventId = 0;
            // A new attachment controller is created for this chart on every click.
            _ekgImportAttachmentController = _lazyEkgImportAttachmentController.Invoke(ChartDetails);
            _ekgImportAttachmentController.ShowAsMainWindow(ViewModel.View);
            RefreshCloseChart(sender);
        }

        /// <summary>
        /// The toolbox controller is created once per chart controller and then reused. Its events
        /// are wired only when it is created, so repeated clicks do not attach duplicate handlers.
        /// </summary>
        private void ShowToolboxWindow(object sender)
        {
            if (ChartDetails.isSignaturePending)
            {
                AlertIncompleteSignature();
                ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }

            _audit.AddChartAuditLog($"The user clicked on Toolbox button.");

            if (_toolboxController == null)
            {
                _toolboxController = _lazyToolboxController.Invoke(ChartDetails);

                // The toolbox's patient-information request is routed to
                // toolboxController_PatientInformationOpen.
                _toolboxController.PatientInformationOpen += toolboxController_PatientInformationOpen;

                // Does nothing until a patient information controller exists. A null argument is
                // replaced by a new view model, and an argument of any other type is ignored by
                // the as cast. The editable patient details are loaded for the PTID in
                // ChartDetails at the moment the event fires.
                _toolboxController.PatientDetailsOpenEvent += (obj) =>
                {
                    if (_patientInformationController != null)
                    {
                        if (obj == null)
                            obj = new PatientInformationViewModel();
                        var patientInformationViewModel = obj as PatientInformationViewModel;
                        if (patientInformationViewModel != null)
                        {
                            patientInformationViewModel.Patient = ChartService.GetEditablePatientDetailsForToolbox(ChartDetails.PTID);
                            _patientInformationController.AddEditPatientCommand(patientInformationViewModel);
                        }
                    }
                };

                // After the toolbox deletes a patient, the affected PTID and PRID tables are
                // passed on to reset the chart's cached rows, with the flag that says whether the
                // PTID tables must be cleared.
                _toolboxController.UpdateChartsTableAfterDeletePatient = (ptidTables, pridTables, isNeedClearPtidTables) =>
                {
                    ResetChartTablesAfterPatientDeletion(ptidTables, pridTables, isNeedClearPtidTables);
                };
            }

            // The cached toolbox is shown on every call, relative to the chart view and the
            // sender.
            _toolboxController.ShowWindow(ViewModel.View, sender);

        }

        /// <summary>
        /// Switches the chart to the patient passed as a TableRow of patient main data. Cached
        /// section views are dropped first, then the patient id and patient row are taken over, and
        /// finally the patient page is opened and PatientRecordController is messaged.
        /// </summary>
        private void toolboxController_PatientInformationOpen(object sender)
        {
            // Each cached section view is set to null, so no section keeps showing data of the
            // previous patient.
            ViewModel.ActivityLogView = null;
            ViewModel.SignatureView = null;
            ViewModel.PatientInformationView = null;
            ViewModel.PMHXMedsAllergyView = null;
            ViewModel.InjuryAssessmentView = null;
            ViewModel.BillingInformationView = null;
            ViewModel.OtherPatientInfoView = null;
            ViewModel.CrewView = null;
            ViewModel.FluidsView = null;
            ViewModel.ReferringReceivingView = null;
            ViewModel.AssociatedPatientsView = null;
            ViewModel.DrainsTubesView = null;
            ViewModel.ObstetricsView = null;
            ViewModel.SkinView = null;
            ViewModel.PatientChartLabsEnzymesView = null;
            ViewModel.PatientChartLabsCoagulationView = null;

            // The sender must be a TableRow; any other type gives null here, and the next line
            // then throws.
            var ptMainDataRow = sender as TableRow;

            // The new PTID is stored both in ChartDetails and in the cached PR_MAIN row, so the
            // report points at the chosen patient.
            ChartDetails.PTID = ptMainDataRow[ColumnStringDeclarations.PTID].GetDecimal();
            Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] = ptMainDataRow[ColumnStringDeclarations.PTID];

            // Only the property names already present in the cached PT_MAIN row are copied, and
            // each of them must exist in the sender's row.
            Tables[TableStringDeclarations.PT_MAIN].PropertyNames.ForEach(p =>
            {
                Tables[TableStringDeclarations.PT_MAIN][p] = ptMainDataRow[p];
            });

            // The patient page is found by its display name, ignoring case, as
            // ChartController.PartialUploadAndNoPatient opens it.
            var page = ViewModel.PageGroups.SelectMany(pg => pg.Pages).FirstOrDefault(
                p => p.DisplayName.Equals("Patient Info", StringComparison.InvariantCultureIgnoreCase));

            // FirstOrDefault gives null when no page has that display name, and that null is what
            // UpdateCurrentView receives.
            UpdateCurrentView(page);
            // Sends a null payload addressed to PatientRecordController after the view has
            // switched.
            _messenger.Send<object, PatientRecordController>(null);
        }

        private void ShowNotepadWindow(object sender)
        {
            if (ChartDetails.isSignaturePending)
            {
                AlertIncompleteSignature();
                ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }

            _audit.AddChartAuditLog($"The user clicked on Notepad button.");
            // A new notepad controller is created for this chart on every click, then shown and
            // followed by RefreshCloseChart.
            _notepadController = _lazyLoadNotepadController.Invoke(ChartDetails);
            _notepadController.Show(ViewModel.View);
            RefreshCloseChart(sender);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a chart controller for a new, empty chart. It passes a fresh ChartDetails and
        /// forwards every other argument unchanged to the constructor.
        /// </summary>
        public static ChartController NewChart(IConnectionManager connectionManager,
            Func<ChartViewModel> loadChartViewModel,
            Func<ChartDetails, IView, ActivityLogController> lazyActivityLogController,
            Func<ChartDetails, VitalController> lazyLoadVitalController,
            Func<ChartDetails, IView, PatientInformationController> lazyPatientInformationController,
            Func<ChartDetails, IView, OtherPatientInfoController> lazyOtherPatientInfoController,
            Func<ChartDetails, IView, PatientChartLabsController> lazyPatientChartLabsController,
            Func<ChartDetails, IView, PmhxMedsAllergyController> lazyPMHXMedsAllergyController,
            Func<ChartDetails, IView, InjuryAssessmentController> lazyInjuryAssessmentController,
            Func<ChartDetails, DrainsTubesController> lazyDrainsTubesController,
            Func<ChartDetails, ObstetricsController> lazyObstetricsController,
            Func<ChartDetails, SkinController> lazySkinController,
            Func<ChartDetails, ExtremitiesController> lazyExtremitiesController,
            Func<ChartDetails, NotepadController> lazyNotepadController,
            Func<IView, NeuroController> lazyNeuroController,
            Func<ComplaintHistoryController> lazyComplaintHistoryController,
            Func<DispatchChartController> lazyDispatchChartController,
            Func<AssociatedPatientsController> lazyAssociatedPatientController,
            Func<ChartDetails, IView, ReferringReceivingController> lazyReferringReceivingController,
            Func<ChartDetails, CrewController> lazyCrewController,
            Func<ChartDetails, FluidsController> lazyFluidsController,
            Func<IView, BillingInformationController> lazyBillingInformationController,
            Func<ChartDetails, ToolboxController> lazyToolboxController,
            Func<ChartDetails, QuickActionController> lazyLoadQuickActionController,
            Func<ChartDetails, IView, ProtocolController> lazyLoadProtocolController,
            Func<ChartDetails, string, CBDefaultController> lazyLoadCBDefaultController,
            Func<ChartDetails, EkgImportAttachmentController> lazyEkgImportAttachmentController,
            Func<ChartDetails, SignatureController> lazySignatureController,
            Func<ChartController> loadChartControllerForNewChart,
            Func<ChartDetails, ChartController> lazyChartControllerChartDetails,
            Func<ChartDetails, IView, Dictionary<string, TableRow>, PatientChartMedsIVController> lazyLoadPatientChartMedsIVController,
            Func<ChartDetails, TableRow, TimesController> lazyLoadTimesController,
            Func<DocumentViewController> lazyLoadDocumentViewController,
            Func<PrintPreviewController> lazyLoadPrintPreviewController,
            Func<ChartUploadStatusController> lazyLoadChartUploadStatusController,
            Func<DataValidationSummaryController> lazyLoadDataValidationSummaryController,
            Func<ChartDetails, EKGImportController> lazyLoadEKGController,
            Func<IView, AutomatedCollisionController> lazyAutomatedCollisionController,
            Func<IView, AcnUsedController> lazyAcnUsedController,
            Func<IView, CCSCHPIController> lazyCCSCHPIController,
            Func<IView, SceneController> lazySceneController,
            Func<IView, FollowupController> lazyFollowupController,
            AuditController audit,
            IConfigurationService configurationService,
            IMessageBoxService messageBoxService,
            IChartService chartService,
            IActivityLogService activityLogService,
            IQuickActionService quickActionService,
            INetworkStatusService networkStatusService,
            IMessenger messenger,
            IMetadataProvider metadataProvider,
            ILookupService lookupService,
            ICrewService crewService,
            UnitSettingsController unitSettingController, IPatientInformationService patientInformationService, Func<ERMobileChatController> lazyLoadERMobileChatController,
            Func<NarrativeController> lazyNarrativeController, IDispatchService dispatchService, Func<CustomElementsController> customElementsController,
            Func<ChartDetails, CloseChartController> lazyCloseChartController, Func<NFIRSController> lazyNFIRSController, IGatewayController gatewayController, Application.Services.Interfaces.INemsisExportService nemsisExportService, INemsisService nemsisService)
        {
            // Argument order must match the constructor exactly; only the second argument is
            // created here.
            return new ChartController(connectionManager,
                new ChartDetails(),
                loadChartViewModel,
                lazyActivityLogController,
                lazyLoadVitalController,
                lazyPatientInformationController,
                lazyOtherPatientInfoController,
                lazyPatientChartLabsController,
                lazyPMHXMedsAllergyController,
                lazyInjuryAssessmentController,
                lazyDrainsTubesController,
                lazyObstetricsController,
                lazySkinController,
                lazyExtremitiesController,
                lazyNotepadController,
                lazyNeuroController,
                lazyComplaintHistoryController,
                lazyDispatchChartController,
                lazyAssociatedPatientController,
                lazyReferringReceivingController,
                lazyCrewController,
                lazyFluidsController,
                lazyBillingInformationController,
                lazyToolboxController,
                lazyLoadQuickActionController,
                lazyLoadProtocolController,
                lazyLoadCBDefaultController,
                lazyEkgImportAttachmentController,
                lazySignatureController,
                loadChartControllerForNewChart,
                lazyChartControllerChartDetails,
                lazyLoadPatientChartMedsIVController,
                lazyLoadTimesController,
                lazyLoadDocumentViewController,
                lazyLoadPrintPreviewController,
                lazyLoadChartUploadStatusController,
                lazyLoadDataValidationSummaryController,
                lazyLoadEKGController,
                lazyAutomatedCollisionController,
                lazyAcnUsedController,
                lazyCCSCHPIController,
                lazySceneController,
                lazyFollowupController,
                audit,
                configurationService,
                messageBoxService,
                chartService,
                activityLogService,
                quickActionService,
                networkStatusService,
                messenger,
                metadataProvider,
                lookupService,
                crewService,
                unitSettingController, patientInformationService,
                lazyLoadERMobileChatController,
                lazyNarrativeController,
                dispatchService,
                customElementsController,lazyCloseChartController, lazyNFIRSController, gatewayController, nemsisExportService, nemsisService);
        }

        /// <summary>
        /// Builds a chart controller for a chart started from a dispatch. The chart details come
        /// from converting the dispatch details, and the other arguments are forwarded as in the
        /// parameterless-dispatch overload.
        /// </summary>
        public static ChartController NewChart(IConnectionManager connectionManager, DispatchDetails dispatchDetails,
            Func<ChartViewModel> loadChartViewModel,
            Func<ChartDetails, IView, ActivityLogController> lazyActivityLogController,
            Func<ChartDetails, VitalController> lazyLoadVitalController,
            Func<ChartDetails, IView, PatientInformationController> lazyPatientInformationController,
            Func<ChartDetails, IView, OtherPatientInfoController> lazyOtherPatientInfoController,
            Func<ChartDetails, IView, PatientChartLabsController> lazyPatientChartLabsController,
            Func<ChartDetails, IView, PmhxMedsAllergyController> lazyPMHXMedsAllergyController,
            Func<ChartDetails, IView, InjuryAssessmentController> lazyInjuryAssessmentController,
            Func<ChartDetails, DrainsTubesController> lazyDrainsTubesController,
            Func<ChartDetails, ObstetricsController> lazyObstetricsController,
            Func<ChartDetails, SkinController> lazySkinController,
            Func<ChartDetails, ExtremitiesController> lazyExtremitiesController,
            Func<ChartDetails, NotepadController> lazyNotepadController,
            Func<IView, NeuroController> lazyNeuroController,
            Func<ComplaintHistoryController> lazyComplaintHistoryController,
            Func<DispatchChartController> lazyDispatchChartController,
            Func<AssociatedPatientsController> lazyAssociatedPatientController,
            Func<ChartDetails, IView, ReferringReceivingController> lazyReferringReceivingController,
            Func<ChartDetails, CrewController> lazyCrewController,
            Func<ChartDetails, FluidsController> lazyFluidsController,
            Func<IView, BillingInformationController> lazyBillingInformationController,
            Func<ChartDetails, ToolboxController> lazyToolboxController,
            Func<ChartDetails, QuickActionController> lazyLoadQuickActionController,
            Func<ChartDetails, IView, ProtocolController> lazyLoadProtocolController,
            Func<ChartDetails, string, CBDefaultController> lazyLoadCBDefaultController, Func<ChartDetails, EkgImportAttachmentController> lazyEkgImportAttachmentController,
            Func<ChartDetails, SignatureController> lazySignatureController,
            Func<ChartController> loadChartControllerForNewChart,
            Func<ChartDetails, ChartController> lazyChartControllerChartDetails,
            Func<ChartDetails, IView, Dictionary<string, TableRow>, PatientChartMedsIVController> lazyLoadPatientChartMedsIVController,
            Func<ChartDetails, TableRow, TimesController> lazyLoadTimesController, Func<DocumentViewController> lazyLoadDocumentViewController,
            Func<PrintPreviewController> lazyLoadPrintPreviewController,
            Func<ChartUploadStatusController> lazyLoadChartUploadStatusController,
            Func<DataValidationSummaryController> lazyLoadDataValidationSummaryController,
            Func<ChartDetails, EKGImportController> lazyLoadEKGController,
            Func<IView, AutomatedCollisionController> lazyAutomatedCollisionController,
            Func<IView, AcnUsedController> lazyAcnUsedController,
            Func<IView, CCSCHPIController> lazyCCSCHPIController,
            Func<IView, SceneController> lazySceneController,
            Func<IView, FollowupController> lazyFollowupController,
            AuditController audit,
            IConfigurationService configurationService,
            IMessageBoxService messageBoxService,
            IChartService chartService,
            IActivityLogService activityLogService,
            IQuickActionService quickActionService,
            INetworkStatusService networkStatusService,
            IMessenger messenger,
            IMetadataProvider metadataProvider,
            ILookupService lookupService,
            ICrewService crewService,
            UnitSettingsController unitSettingController, IPatientInformationService patientInformationService, Func<ERMobileChatController> lazyLoadERMobileChatController,
            Func<NarrativeController> lazyNarrativeController, IDispatchService dispatchService, Func<CustomElementsController> customElementsController,
            Func<ChartDetails, CloseChartController> lazyCloseChartController, Func<NFIRSController> lazyNFIRSController, IGatewayController gatewayController,
            Application.Services.Interfaces.INemsisExportService nemsisExportService, INemsisService nemsisService)
        {
            // The dispatch details are converted once and passed as the chart's ChartDetails;
            // nothing else about the dispatch reaches the controller.
            var chartDetailsFromDispatch = ConvertToChart(dispatchDetails);
            return new ChartController(connectionManager, chartDetailsFromDispatch,
                loadChartViewModel,
                lazyActivityLogController,
                lazyLoadVitalController,
                lazyPatientInformationController,
                lazyOtherPatientInfoController,
                lazyPatientChartLabsController,
                lazyPMHXMedsAllergyController,
                lazyInjuryAssessmentController,
                lazyDrainsTubesController,
                lazyObstetricsController,
                lazySkinController,
                lazyExtremitiesController,
                lazyNotepadController,
                lazyNeuroController,
                lazyComplaintHistoryController,
                lazyDispatchChartController,
                lazyAssociatedPatientController,
                lazyReferringReceivingController,
                lazyCrewController,
                lazyFluidsController,
                lazyBillingInformationController,
                lazyToolboxController,
                lazyLoadQuickActionController,
                lazyLoadProtocolController,
                lazyLoadCBDefaultController,
                lazyEkgImportAttachmentController,
                lazySignatureController,
                loadChartControllerForNewChart,
                lazyChartControllerChartDetails,
                lazyLoadPatientChartMedsIVController,
                lazyLoadTimesController,
                lazyLoadDocumentViewController,
                lazyLoadPrintPreviewController,
                lazyLoadChartUploadStatusController,
                lazyLoadDataValidationSummaryController,
                lazyLoadEKGController,
                lazyAutomatedCollisionController,
                lazyAcnUsedController,
                lazyCCSCHPIController,
                lazySceneController,
                lazyFollowupController,
                audit,
                configurationService,
                messageBoxService,
                chartService,
                activityLogService,
                quickActionService,
                networkStatusService,
                messenger,
                metadataProvider,
                lookupService,
                crewService,
                unitSettingController, patientInformationService, lazyLoadERMobileChatController,
                lazyNarrativeController, dispatchService, customElementsController,
                lazyCloseChartController, lazyNFIRSController, gatewayController,
                nemsisExportService, nemsisService);
        }

        #endregion
    }
}
