/*
 * Builds, opens and navigates a patient chart window, splitting its work across this part of the
 * partial ChartController class. OpenChart passes its services and controller factories straight
 * to the constructor. Show then starts a dedicated STA thread where ShowChart creates the view
 * model, wires callbacks, registers the chart and runs a WPF dispatcher loop. Navigation flows
 * through UpdateCurrentView, which routes each selected Page by page id or page group to a helper
 * that lazily creates a sub-controller and view model, attaches the shared Tables, and returns the
 * view to display. Helper controllers report dispatch-related column changes into the shared
 * _dispatchRelatedColumns queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Wrappers;
using static pelsaZo.Application.Controllers.ChartControllerHelper;
using pelsaZo.emsWebApi.gateway;

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        #region Factory Methods

        /// <summary>
        /// Static factory that forwards every argument unchanged, in the same order, to the
        /// ChartController constructor. The Func parameters are factories, so each page, toolbox or
        /// dialog controller is only built when its page or feature is first requested. Adding a
        /// dependency means editing this signature, the call below and the constructor together.
        /// </summary>
        public static ChartController OpenChart(
        IConnectionManager connectionManager,
        ChartDetails chartDetails,

        //Chart
        Func<ChartViewModel> loadChartViewModel,

        //TreeView Pages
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
        //Toolbox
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
        UnitSettingsController unitSettingController,
        IPatientInformationService patientInformationService,
        Func<ERMobileChatController> lazyLoadERMobileChatController,
        Func<NarrativeController> lazyNarrativeController,
        IDispatchService dispatchService,
        Func<CustomElementsController> customElementsController,
        Func<ChartDetails, CloseChartController> lazyCloseChartController,
        Func<NFIRSController> lazyNFIRSController,
        IGatewayController gatewayController,
        INemsisExportService nemsisExportService,
        INemsisService nemsisService)

        {
            // Positional call: the argument order must match the constructor's parameter list
            // exactly, because several adjacent Func parameters share the same delegate type and a
            // swap would still compile.
            return new ChartController(connectionManager, chartDetails,loadChartViewModel,
                                       lazyActivityLogController,lazyLoadVitalController,lazyPatientInformationController,
                                       lazyOtherPatientInfoController, lazyPatientChartLabsController, lazyPMHXMedsAllergyController,
                                       lazyInjuryAssessmentController, lazyDrainsTubesController,lazyObstetricsController,
                                       lazySkinController,lazyExtremitiesController,lazyNotepadController,
                                       lazyNeuroController, lazyComplaintHistoryController, lazyDispatchChartController,
                                       lazyAssociatedPatientController,lazyReferringReceivingController,lazyCrewController,
                                       lazyFluidsController,
                                       lazyBillingInformationController, lazyToolboxController, lazyLoadQuickActionController,
                                       lazyLoadProtocolController, lazyLoadCBDefaultController, lazyEkgImportAttachmentController,
                                       lazySignatureController, loadChartControllerForNewChart, lazyChartControllerChartDetails,
                                       lazyLoadPatientChartMedsIVController, lazyLoadTimesController, lazyLoadDocumentViewController,
                                       lazyLoadPrintPreviewController, lazyLoadChartUploadStatusController, lazyLoadDataValidationSummaryController,
                                       lazyLoadEKGController, lazyAutomatedCollisionController, lazyAcnUsedController,
                                       lazyCCSCHPIController, lazySceneController, lazyFollowupController, audit,
                                       configurationService, messageBoxService, chartService, activityLogService, quickActionService,
                                       networkStatusService, messenger, metadataProvider, lookupService, crewService, unitSettingController,
                                       patientInformationService, lazyLoadERMobileChatController, lazyNarrativeController, dispatchService,
                                       customElementsController, lazyCloseChartController, lazyNFIRSController, gatewayController, nemsisExportService, nemsisService);
        }

        /// <summary>
        /// Copies only the four fields that link a chart to a dispatch: relationship, related
        /// patient PRID/PTID and dispatch id. All other ChartDetails members keep their defaults.
        /// </summary>
        private static ChartDetails ConvertToChart(DispatchDetails dispatchDetails)
        {
            return new ChartDetails
            {
                RelationshipId = dispatchDetails.RelationshipId,
                RelatedPatientPRID = dispatchDetails.PRID,
                RelatedPatientPTID = dispatchDetails.PTID,
                DispatchId = dispatchDetails.DispatchId
            };
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// The object argument is ignored. The call does nothing until both the view model and its
        /// ChartDetails exist, which lets it arrive safely before the window is shown or after it
        /// has been torn down.
        /// </summary>
        public void UpdateIcon(object obj)
        {
            if (ViewModel != null && ViewModel.ChartDetails != null)
            {
                ChartControllerHelper.SetNewMessageNoMessageText(Tables, ViewModel, ViewModel.ChartDetails.PRID);
            }
        }
        /// <summary>
        /// Runs on the STA thread started by Show and sets up the window in order. Create the view
        /// model, apply state, register the chart, load the first page, then show the window.
        /// InitializeModel runs before the title, flags and audit entries are set. ViewModel.Show
        /// comes last, so the window first appears with its page, protocol and callbacks already in
        /// place.
        /// </summary>
        private void ShowChart(bool showMaximized)
        {
            ViewModel = _lazyLoadChartViewModel();

            // CAD access is checked for the current user, whose id is converted from UserId with
            // Convert.ToInt32. That conversion throws if the id is not numeric.
            ViewModel.IsCADEnabled = _communication.CADAccessAllowed(_connectionManager,
                Convert.ToInt32(OptiMobileContext.Current.CurrentUser.UserId));

            // Closing the view model disposes this controller, which ties the controller's
            // lifetime to its window.
            ViewModel.OnClosed = Dispose;

            ChartControllerHelper.SetNewChartAutoMaximized(_newChartAutoMaximized, ViewModel);

            ViewModel.View.OnShowCBDefaults(false);

            InitializeModel();

            ViewModel.DisplayTitle = ChartDetails.ChartTitle;

            ViewModel.IsNewChart = ChartDetails.IsNewChart;

            ViewModel.IsChartUploading = _communication.IsChartUploading;

            ViewModel.IsInvokeRequired = true;

            _audit.ChartDetails = ChartDetails;

            _audit.AddChartAuditLog(@"Chart was invoked");

            ChartControllerHelper.SetAddPatientNoPatientText(Tables, ViewModel);

            // Registers this window's view model against its PRID in the shared context map.
            // Assigning by indexer overwrites any existing entry for the same view model instead
            // of throwing.
            OptiMobileContext.Current.ChartViewModels[ViewModel] = ChartDetails.PRID;

            MonitorConnectivityStatus();

            _messenger.Send<object, ChartController>(StringDeclarations.UpdateChartWindowCollection);

            // Reloads the shared PR_MAIN table into the context. The empty filter dictionary
            // passes no filter values to GetDataTable.
            OptiMobileContext.Current.PrMainDataTable = ChartService.GetDataTable(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>());

            ShowNextPage(null);
            
            SetSeqPtaValues(Tables);

            ShowProtocol();

            AddEventToChart();

            ViewModel.Show();

            // Maximizing casts View to Window. A view that is not a Window would make the cast
            // yield null and throw here.
            if (showMaximized)
            {
                (ViewModel.View as Window).WindowState = WindowState.Maximized;
            }
        }



        /// <summary>
        /// Returns at once if this controller already has a view model, so a second call does not
        /// open a second window. Any pending timer is disposed and cleared before the window thread
        /// starts.
        /// </summary>
        public void Show(bool showMaximized = false)
        {
            if (ViewModel != null) return;


            if (_timer !=null)
            {
                _timer.Dispose();
                _timer = null;
            }
            // WPF windows need an STA thread with a running dispatcher. Dispatcher.Run blocks this
            // thread and pumps its messages until the dispatcher shuts down. The chart's window
            // and bindings therefore belong to this thread, not the caller's.
            var thread = new Thread(() =>
            {
                ShowChart(showMaximized);
                Dispatcher.Run();
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Attaches the callbacks the view model invokes for closing, validation highlighting,
        /// PR_MAIN edits, external dispatch updates, parent PRID changes and mode changes. Each
        /// closure captures this controller and reads Tables and ViewModel when it runs, not when
        /// it is attached.
        /// </summary>
        private void AddEventToChart()
        {
            // On closing, the chart window list, the patient record list and CBDefaultController
            // are each notified so they can drop or reset their references to this chart.
            ViewModel.OnClosingModel = () =>
            {
                _messenger.Send<object, ChartController>(StringDeclarations.UpdateChartWindowCollection);
                _messenger.Send<object, PatientRecordController>(StringDeclarations.UpdateRecords);
                //sendMsg for CBDefaultController -> SelectedPageId property to reset SelectedPageId 

                _messenger.Send<object, CBDefaultController>(CBDefaultController.SelectedPageId);
            };

            // Revalidates the changed properties. The chart's highlight flag is set to true
            // whenever any validation is still failing after the update.
            ViewModel.OnChangeHighlightProperty = (sender, args, properties) =>
                {
                    OptiMobileContext.Current.ValidationController.UpdateHighlightProperties(sender, args, Tables, properties, ViewModel, ViewModel.ExtraProperties);
                    ViewModel.IsHighlight = OptiMobileContext.Current.ValidationController.FailedValidations.Any();
                };

            ViewModel.OnPrMainUpdate = (properties, updatedRow) =>
            {
                UpdatePR_MAINProperties(properties, updatedRow);
            };
            // Applies dispatch data changed outside the window. The work is posted to the window's
            // dispatcher at Background priority, so it runs on the chart's UI thread after pending
            // higher-priority work.
            ViewModel.UpdateDispatchTableColumnsData = (tableName, tableRow) =>
            {
                ((Window)ViewModel.View)?.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    // Clearing these cached views forces CrewView and ReferringReceivingView to
                    // rebuild from the updated tables the next time their pages are opened.
                    ViewModel.CrewView = null;
                    ViewModel.ReferringReceivingView = null;
                    if (tableName.Equals(TableStringDeclarations.PR_REFREC, StringComparison.InvariantCultureIgnoreCase) || tableName.Equals(TableStringDeclarations.PR_ADDRESS, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_refrecController != null)
                        {
                            _refrecController.UpdateSelfTablesData(tableName);
                        }
                    }
                    if (tableName.Equals(TableStringDeclarations.PR_CREW, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (crewController != null)
                        {
                            crewController.UpdateSelfTablesData(TableStringDeclarations.PR_CREW);
                        }
                    }

                    // IsStopRaiseChange stays true during the row update so the individual column
                    // writes do not fire change notifications. The loop below then raises one
                    // change event per property name, and the flag is cleared afterwards.
                    if (Tables.ContainsKey(tableName))
                    {
                        Tables[tableName].IsStopRaiseChange = true;
                        if (tableName.Equals(TableStringDeclarations.PR_MAIN, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Builds the list of columns to ignore from a comma-separated
                            // declaration, removing CRLF line breaks and empty entries first. For
                            // example, "A,\r\nB," becomes ["A", "B"].
                            var columnsToIgnore = StringDeclarations.PRMAIN_DISPATCH_COLUMNNAME.Replace("\r\n", "")
                                .Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                            UpdateTableRow(tableRow, Tables[TableStringDeclarations.PR_MAIN],
                                new[] {
                                    ColumnStringDeclarations.SQL_PR_MAIN_ID,
                                    ColumnStringDeclarations.PRID,
                                    ColumnStringDeclarations.PTID
                            }, columnsToIgnore);
                        }
                        else if (tableName.Equals(TableStringDeclarations.PR_REFREC, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // PR_REFREC rows are updated with PRID and their own row id column and
                            // no ignore list. Other table names only get the change notifications
                            // below.
                            UpdateTableRow(tableRow, Tables[tableName],
                                new[] {
                                    ColumnStringDeclarations.PRID,
                                    "SQL_PR_REFREC_ID"
                        }, null);
                        }
                        Tables[tableName].PropertyNames.ForEach(p => ViewModel.Tables.GetValue<DynamicModel>(tableName).RaisePropertyChangedEvent(p));
                        Tables[tableName].IsStopRaiseChange = false;
                    }
                }));
            };
            // Compare-and-set: PARENT_PRID is replaced only while it still holds the old value, so
            // a parent that has already been changed to something else is left alone.
            ViewModel.UpdateParentPrid = (oldParentPrid, newParentPrid) =>
            {
                if (Tables[TableStringDeclarations.PR_MAIN]["PARENT_PRID"].GetDecimal().Equals(oldParentPrid))
                {
                    Tables[TableStringDeclarations.PR_MAIN]["PARENT_PRID"] = newParentPrid;
                }
            };

            // Rebuilds the view of the page currently shown when the mode changes. Nothing happens
            // before any page has been opened.
            ViewModel.UpdateCurrentViewForChartInCaseOfModeChange = () =>
            {
                if (_currentPage != null)
                    UpdateCurrentView(_currentPage);
            };


        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This will set the page visibility according to Pages config.
        /// </summary>
        private void SetPageVisibility()
        {
            // The null-conditional makes this a no-op once the view model is gone, for example
            // after the chart has closed.
            ViewModel?.SetPageVisibility(ViewModel, Tables);
        }
        /// <summary>
        /// This will set the page visibility according to Pages config.
        /// </summary>
        private void SetPageVisibility(object obj)
        {
            ViewModel?.SetPageVisibility(ViewModel, Tables);
        }

        /// <summary>
        /// Nothing is refreshed while a chart upload is in progress. The counter allows only the
        /// caller that raises it from zero to one to run the helper. Overlapping callers skip the
        /// work but still decrement, so the count returns to zero once all of them finish.
        /// </summary>
        private void UpdateDispatchInformationBasedOnParentId()
        {
            if (OptiMobileContext.Current.IsChartUploading) return;
            if (Interlocked.Increment(ref _dispatchThreadCount) == 1)
            {
                ChartControllerHelper.UpdateDispatchInformationBasedOnParentId(Tables, _messenger, ref _dispatchRelatedColumns, ChartDetails, ChartService);
            }
            Interlocked.Decrement(ref _dispatchThreadCount);
        }

        /// <summary>
        /// Switches the chart to the given view, which is usually a Page. While a signature is
        /// pending, the call alerts the user and shows the signature view instead. Otherwise it
        /// waits on the state gate, records the page, finds its group, resolves the page to its
        /// view model, sets the header and selection, and assigns CurrentView. A non-Page object is
        /// assigned directly to CurrentView.
        /// </summary>
        private void UpdateCurrentView(object view)
        {
            string pageGrp = string.Empty;
            string pageGrpName = string.Empty;

            if (ChartDetails.isSignaturePending)
            {
                AlertIncompleteSignature();
                ViewModel.ShowSignatureViewCommand?.Execute(null);
            }
            else
            {
                // Pending state work is completed and waited on, with a bound of 20000 passed to
                // WaitForComplete, before the current view is replaced. This keeps edits for the
                // outgoing page from landing after the switch.
                ViewModel.StateGateManager.CompleteForClose();
                ViewModel.StateGateManager.WaitForComplete(20000);

                var page = view as Page;
                if (page != null)
                {
                    ViewModel.View.OnShowProtocol(false);
                    ViewModel.View.OnShowCBDefaults(false);
                    ViewModel.View.HideCBSplitter();
                    _currentPage = page;

                    _audit.AddChartAuditLog(@"User accessed page " + page.DisplayName);

                    _lastShownPage = page;
                    // Scans every page group for the one that contains the page. If more than one
                    // group matches, the last match sets the group fields. Any template group with
                    // exactly one page is expanded; this runs inside the loop but has the same
                    // effect however many times it repeats.
                    ViewModel.PageGroups.ForEach(g =>
                    {
                        if (ViewModel.TemplatePageGroups != null)
                        {
                            ViewModel.TemplatePageGroups.ForEach(pg =>
                            {
                                if (pg.Pages.Count() == 1)
                                {
                                    pg.IsExpanded = true;
                                }
                            });
                        }

                        if (g.Pages.Any(p => p.PageId == page.PageId))
                        {

                            pageGrp = g.PageGroupId;
                            pageGroups = pageGrp;
                            currentPageGroup = g.PageGroupId;
                            pageGrpName = g.DisplayName;
                            ViewModel.CurrentPageGroup = g.PageGroupId;
                        }
                    });
                    int iPageGrp;

                    const string popUpMsg = @"Body: {0} Assessments have moved to the Body Survey tab.  You will be re-directed to the Body Survey now.";

                    // A skin view being left is told that its assessment view changed, before
                    // CurrentView is cleared.
                    var skinVM = ViewModel.CurrentView as SkinViewModel;
                    if (skinVM != null)
                    {
                        skinVM.SkinAssessmentViewChangedCommand.Execute(false);
                    }

                    ViewModel.CurrentView = null;

                    strPagedisplayname = _lastShownPage.DisplayName;

                    // Routing order matters. Exact page ids are tested first, then whole groups
                    // "4", "1" and "3", then the remaining ids and dynamic pages. For example,
                    // "1.4" opens the crew view, while any other page in group "1" goes to
                    // DispatchView. Branches that do not assign view leave the Page object itself
                    // as the value later placed in CurrentView.
                    if (page.PageId.Equals("1.4"))
                        view = CrewView(view);
                    else if (page.PageId.Equals("1.5"))
                        view = ReferringReceivingView(view);
                    else if (page.PageId.Equals("1.6"))
                        view = AssociatedPatientsView(view);
                    else if (page.PageId.Equals("2.1"))
                        view = PatientInformationView(view);
                    else if (page.PageId.Equals("2.2"))
                        view = OtherPatientInfoView(view);
                    else if (page.PageId.Equals("2.4"))
                        view = BillingInformationView(view);
                    else if (page.PageId.Equals("6.1"))
                        view = InjuryAssessmentView(view);
                    else if (page.PageId.Equals("6.2"))
                        view = DrainsTubesView(view);
                    else if (page.PageId.Equals("6.3"))
                    {
                        view = ObstetricsView(view);
                    }
                    else if (page.PageId.Equals("6.4"))
                    {
                        // Pages "6.4" and "6.5" show an informational message built from popUpMsg,
                        // then open the injury assessment view. The header code below also labels
                        // these pages as Injury/Assessment.
                        _messageBoxService.ShowOk("Information",
                            string.Format(popUpMsg, "Skin"),
                            CustomDialogIcon.Information);
                        view = InjuryAssessmentView(view);
                    }
                    else if (page.PageId.Equals("6.5"))
                    {
                        _messageBoxService.ShowOk("Information",
                          string.Format(popUpMsg, "General"),
                          CustomDialogIcon.Information);
                        view = InjuryAssessmentView(view);
                    }
                    else if (page.PageId.Equals("3.1"))
                        view = CCSCHPIView(view);
                    else if (page.PageId.Equals("3.6"))
                        view = SceneView(view);
                    else if (page.PageId.Equals("3.12"))
                        view = AutomatedCollisionView(view);
                    else if (page.PageId.Equals("3.13"))
                        view = AcnUsedView(view);
                    else if (pageGrp.Equals("4"))
                    {
                        NeuroAirwayView(pageGrp, page.PageId);
                    }
                    else if (pageGrp.Equals("1"))
                    {
                        DispatchView(pageGrp, page.PageId);
                    }
                    else if (pageGrp.Equals("3"))
                    {
                        CCHPIView(pageGrp, page.PageId);
                    }
                    else if (page.PageId.Equals("2.3"))
                    {
                        view = PMHXMedsAllergyView(view);
                    }
                    else if (pageGrp.Equals("7"))
                    {
                        view = PatientChartLabs(view, page.PageId);
                    }
                    else if (page.PageId.Equals("12.1"))
                        view = NarrativeView(view);
                    else if (page.PageId.Equals("13.1"))
                        view = CustomElementsView(view);
                    else if (page.PageId.Equals("14.1"))
                        view = NFIRSView(view);
                    else if (Int32.TryParse(pageGrp, out iPageGrp) && iPageGrp > 11)
                        pageGrp = "11";
                    else if (page.IsDynamic)
                        DynamicPageView(pageGrp, page);
                    else if (page.PageId.Equals("8.1"))
                    {
                        view = FluidsView(view);
                    }
                    else if (page.PageId.Equals("9.1"))
                        view = MedsIV(view);
                    else if (page.PageId.Equals("10.1"))
                        view = FollowupView(view);
                    if (page.PageId.Equals("6.4") || page.PageId.Equals("6.5"))
                    {
                        ViewModel.PageHeader = pageGrpName + @" >> Injury/Assessment";
                    }
                    else
                    {
                        ViewModel.PageHeader = pageGrpName + @" >> " + page.DisplayName;
                    }

                    SetSelectedPage(pageGroups, page.PageId);

                    // Non-dynamic pages whose view is a BaseViewModel share the chart view model's
                    // Properties object, so both see the same property set.
                    var bvModel = view as BaseViewModel;
                    if (!page.IsDynamic && bvModel != null)
                        bvModel.Properties = ViewModel.Properties;
                }
                ViewModel.View.ResetScrollViewer();
                ViewModel.CurrentView = view;
                UpdateScrollButtonStatus();
            }
        }

        private void UpdateScrollButtonStatus()
        {
            // Previous is enabled for any page after the first in PageList. Next is measured only
            // among pages that are visible and visible by configuration. For example, on the
            // second of three visible pages, index 1 < 3 - 1, so Next is enabled.
            ViewModel.IsEnablePreviousPageNavigationButton = _currentPage != null && PageList.IndexOf(_currentPage) > 0;
            ViewModel.IsEnableNextPageNavigationButton = _currentPage != null &&
                                                         PageList.Where(p => p.IsVisible && p.IsVisibleByConfiguration).ToList().IndexOf(_currentPage) < PageList.Where(p => p.IsVisible && p.IsVisibleByConfiguration).ToList().Count - 1;
        }
        /// <summary>
        /// The controller and view model are created once, on first visit, and reused later.
        /// AttachModel runs on every visit so the reused view model is rebound to the current
        /// Tables.
        /// </summary>
        private object MedsIV(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            if (ViewModel.PatientChartMedsIVView == null)
            {
                _patientChartMedsIVController = _lazyLoadPatientChartMedsIVController(ChartDetails, ViewModel.View, Tables);

                ViewModel.PatientChartMedsIVView = new PatientChartMedsIVViewModel();
            }
            _patientChartMedsIVController.AttachModel(ViewModel.PatientChartMedsIVView, ViewModel, Tables);
            return ViewModel.PatientChartMedsIVView;
        }
        /// <summary>
        /// The crew controller and view model are built only while CrewView is null, so returning
        /// to the page reuses them until an external PR_CREW update clears the view. The callback
        /// queues each reported dispatch column at most once.
        /// </summary>
        private object CrewView(object view)
        {

            ViewModel.View.OnShowCBDefaults(false);
            if (ViewModel.CrewView == null)
            {
                crewController = _lazyCrewController(ChartDetails);
                ViewModel.CrewView = new CrewViewModel();
                crewController.AttachModel(ViewModel.CrewView, Tables[TableStringDeclarations.PR_MAIN], Tables);
                crewController.UpdateDispatchInformation = (value =>
                {
                    if (!_dispatchRelatedColumns.Contains(value))
                        _dispatchRelatedColumns.Enqueue(value);
                });

            }
            return ViewModel.CrewView;
        }

        /// <summary>
        /// Unlike the crew page, a new controller and view model are created on every visit. This
        /// also replaces the _refrecController that the external update callback uses.
        /// </summary>
        private object ReferringReceivingView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            _refrecController = _lazyReferringReceivingController(ChartDetails, ViewModel.View);
            ViewModel.ReferringReceivingView = new ReferringReceivingViewModel();
            _refrecController.AttachModel(ViewModel.ReferringReceivingView, Tables[TableStringDeclarations.PR_MAIN], ViewModel, Tables, Lookups);
            // When the location changes, the callback reloads the chart's location from the chart
            // list, using an empty string if the chart is not found. It then rebuilds the title
            // from PT_MAIN, updates the window title and notifies the patient record list.
            _refrecController.UpdateChartTitleLocation = () =>
            {
                var chart = ChartService.GetCharts.FirstOrDefault(c => c.ChartId == ChartDetails.ChartId);
                ChartDetails.Location = chart != null ? chart.Location : string.Empty;
                ChartDetails.ChartTitle = GetChartTitle(Tables[TableStringDeclarations.PT_MAIN]);
                ViewModel.DisplayTitle = ChartDetails.ChartTitle;
                _messenger.Send<object, PatientRecordController>("UpdateRecord");
            };
            _refrecController.UpdateDispatchInformation = (value =>
            {
                if (!_dispatchRelatedColumns.Contains(value))
                    _dispatchRelatedColumns.Enqueue(value);
            });
            // The stored PR_MAIN row is read again by PRID rather than taken from Tables. When its
            // REC_TYPE is "0", the matching entry in the other-receiving-name lookup, or null if
            // none matches REC_ID, is set as the view's other value.
            var prMainRow = ChartService.GetTableRow(TableStringDeclarations.PR_MAIN,
                new Dictionary<string, object>
                {
                    {ColumnStringDeclarations.PRID, ChartDetails.PRID}
                });

            if (prMainRow[ColumnStringDeclarations.REC_TYPE].ToSafeString().Equals("0"))
            {
                ViewModel.ReferringReceivingView.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN)
                         .SetValue(PropertyStringDeclarations.REC_IDOTHERVALUE,
                           ((IEnumerable)Lookups[LookupStringDeclarations.OTHERRECEIVINGNAME]).Cast<LookupValue>().Where(l => l.Value.Compare(prMainRow[ColumnStringDeclarations.REC_ID])).FirstOrDefault());
            }

            return ViewModel.ReferringReceivingView;
        }

        /// <summary>
        /// The dispatch id is copied from PR_MAIN into ChartDetails before the controller is
        /// attached, so associated patients are found for the chart's current dispatch. A new
        /// controller and view model are built on each visit.
        /// </summary>
        private object AssociatedPatientsView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            ChartDetails.DispatchId = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.DISPID].ToSafeString();
            _associatedPatientController = _lazyAssociatedPatientController();
            ViewModel.AssociatedPatientsView = new AssociatedPatientsViewModel();
            _associatedPatientController.AttachModel(ViewModel.AssociatedPatientsView, ChartDetails,
                                                     Tables[TableStringDeclarations.SERVICES], Tables[TableStringDeclarations.PR_MAIN]);

            return ViewModel.AssociatedPatientsView;
        }

        /// <summary>
        /// A new patient information controller is created on each visit. Its toolbox event,
        /// left-panel refresh and post-deletion table reset are all routed back to this chart
        /// controller.
        /// </summary>
        private object PatientInformationView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            _patientInformationController = _lazyPatientInformationController(ChartDetails, ViewModel.View);
            ViewModel.PatientInformationView = new PatientInformationViewModel();
            _patientInformationController.AttachModel(ViewModel.PatientInformationView, ChartDetails.PRID, Tables);
            _patientInformationController.ToolboxOpen += ShowToolboxWindow;

            _patientInformationController.UpdateLeftPanel = () =>
            {
                SetPageVisibility();
            };
            _patientInformationController.UpdateChartsTableAfterDeletePatient = (ptidTables, pridTables, isNeedClearPtidTables) =>
            {
                ResetChartTablesAfterPatientDeletion(ptidTables, pridTables, isNeedClearPtidTables);
            };
            return ViewModel.PatientInformationView;
        }

        #endregion
    }
}
