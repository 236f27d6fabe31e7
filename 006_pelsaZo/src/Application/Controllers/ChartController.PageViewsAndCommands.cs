/*
 * Builds the chart's page view models and wires the commands that the chart window binds to. Each
 * page handler sets the CB-defaults control through OnShowCBDefaults. It then creates or reuses a
 * child controller from a lazy factory, attaches a new or cached view model to the shared Tables,
 * ChartDetails and Lookups, and returns that view model for display. InitializeModel wires the
 * header, page group, page, footer and pager commands and loads page metadata. It also loads
 * lookups on a background thread and joins that thread before it returns.
 * ResetChartTablesAfterPatientDeletion nulls cached view models and table values, so handlers that
 * test for null build fresh view models on their next call.
 */
#region Using Directives

using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Views;
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using Logger = pelsaZo.Common.Logger;

#endregion Using Directives

namespace pelsaZo.Application.Controllers
{
    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        #region chartcontroller

        /// <summary>
        /// Clears cached page view models and blanks table values after a patient is deleted.
        /// Tables in ptidTables are cleared only when isNeedClearPtidTables is true, while tables
        /// in pridTables are always cleared. Handlers that build a view model only when it is null
        /// will then create a new one on their next call.
        /// </summary>
        private void ResetChartTablesAfterPatientDeletion(string[] ptidTables, string[] pridTables, bool isNeedClearPtidTables)
        {
            // reset chart page views to null so that new page view will display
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

            /*Initialize the table's model*/
            if (isNeedClearPtidTables)
            {
                // Table names that are not keys in Tables are skipped. For a table that is
                // present, every property except PRID and PTID is set to null, so the record keys
                // survive while the values are wiped.
                ptidTables.ForEach(t =>
                {
                    if (Tables.ContainsKey(t))
                    {
                        // Change notifications stay suppressed while the values are nulled and are
                        // turned back on once the loop ends, so listeners don't react to each
                        // blanked column.
                        Tables[t].IsStopRaiseChange = true;
                        Tables[t].PropertyNames.Where(p => !p.Equals("PRID") && !p.Equals("PTID")).ForEach(p =>
                        {
                            Tables[t][p] = null;
                        });
                        Tables[t].IsStopRaiseChange = false;
                    }
                });
            }

            /*Initialize the table's model*/
            pridTables.ForEach(t =>
            {
                if (Tables.ContainsKey(t))
                {
                    Tables[t].IsStopRaiseChange = true;
                    Tables[t].PropertyNames.Where(p => !p.Equals("PRID") && !p.Equals("PTID")).ForEach(p =>
                    {
                        Tables[t][p] = null;
                    });
                    Tables[t].IsStopRaiseChange = false;
                }
            });
        }

        /// <summary>
        /// Creates a new controller and a new FluidsViewModel on every call, so any earlier fluids
        /// view model is replaced rather than reused.
        /// </summary>
        private object FluidsView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            _fluidsController = _lazyFluidsController(ChartDetails);
            ViewModel.FluidsView = new FluidsViewModel();
            _fluidsController.AttachModel(ViewModel.FluidsView);
            return ViewModel.FluidsView;
        }

        /// <summary>
        /// On pages 5.1 and 5.3 the CB-defaults control follows the DP_CBE data point, and on every
        /// other page it is hidden. The page group is then loaded, and its events are removed
        /// before being attached again, so revisiting a group keeps a single set of handlers.
        /// </summary>
        private void DynamicPageView(string pageGrp, Page page)
        {
            if (page.PageId.Equals("5.1") || page.PageId.Equals("5.3"))
            {
                // Only the exact text "1" shows the control. Any other value, including an empty
                // one, hides it.
                if (Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CBE].ToSafeString().Equals("1"))
                    ViewModel.View.OnShowCBDefaults(true);
                else
                    ViewModel.View.OnShowCBDefaults(false);
            }
            else
                ViewModel.View.OnShowCBDefaults(false);
            LoadPageGroup(page.PageId, ViewModel);
            RemoveEventsForDynamicPage(pageGrp);
            AttachEventsForDynamicPage(pageGrp);
        }

        /// <summary>
        /// The labs controller is created on the first call and reused afterwards. Page 7.1 gets a
        /// new enzymes view model and page 7.2 a new coagulation view model. Any other pageId
        /// returns the incoming view argument unchanged.
        /// </summary>
        private object PatientChartLabs(object view, string pageId)
        {
            ViewModel.View.OnShowCBDefaults(false);
            if (_patientChartLabsController == null)
            {
                _patientChartLabsController = _lazyPatientChartLabsController(ChartDetails, ViewModel.View);
            }
            if (pageId.Equals("7.1"))
            {
                ViewModel.PatientChartLabsEnzymesView = new PatientChartLabsEnzymesViewModel();
                _patientChartLabsController.AttachModel(ViewModel.PatientChartLabsEnzymesView, Tables);
                view = ViewModel.PatientChartLabsEnzymesView;
            }
            else if (pageId.Equals("7.2"))
            {
                ViewModel.PatientChartLabsCoagulationView = new PatientChartLabsCoagulationViewModel();
                _patientChartLabsController.AttachModel(ViewModel.PatientChartLabsCoagulationView, Tables);
                view = ViewModel.PatientChartLabsCoagulationView;
            }

            return view;
        }

        /// <summary>
        /// The controller and view model are built only while PMHXMedsAllergyView is null, meaning
        /// on the first visit or after a reset. Later calls return the cached instance without
        /// attaching it again. Only the PR_MAIN table is passed, not the whole Tables dictionary.
        /// </summary>
        private object PMHXMedsAllergyView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            if (ViewModel.PMHXMedsAllergyView == null)
            {
                _pmhxMedsAllergyController = _lazyPMHXMedsAllergyController(ChartDetails, ViewModel.View);
                ViewModel.PMHXMedsAllergyView = new PmhxMedsAllergyViewModel();
                _pmhxMedsAllergyController.AttachModel(ViewModel.PMHXMedsAllergyView, Tables[TableStringDeclarations.PR_MAIN]);
            }
            return ViewModel.PMHXMedsAllergyView;
        }

        /// <summary>
        /// The page group is loaded first, so its controls exist when the complaint history
        /// controller attaches events using the shared chart state.
        /// </summary>
        private void CCHPIView(string pageGrp, string strPageDisplayId)
        {
            ViewModel.View.OnShowCBDefaults(false);
            LoadPageGroup(strPageDisplayId, ViewModel);
            _complaintHistoryController.AttachEvent(pageGrp, strPageDisplayId, ViewModel, TableDictionary, Lookups, ChartService, ChartDetails, Tables);
        }

        /// <summary>
        /// Every call reassigns both dispatch callbacks, replacing the previous delegates.
        /// UpdateLeftPanel reruns SetPageVisibility, and UpdateDispatchInformation queues changed
        /// dispatch values into _dispatchRelatedColumns.
        /// </summary>
        private void DispatchView(string pageGrp, string strPageDisplayId)
        {
            ViewModel.View.OnShowCBDefaults(false);
            LoadPageGroup(strPageDisplayId, ViewModel);
            _dispatchChartController.AttachEvent(Tables, ChartService, ViewModel, TableDictionary, Lookups);
            _dispatchChartController.UpdateLeftPanel = SetPageVisibility;
            _dispatchChartController.UpdateDispatchInformation = (value) =>
            {
                // The Contains check keeps a value in the queue at most once. Sending the same
                // value twice while the first copy is still queued leaves a single entry.
                if (!_dispatchRelatedColumns.Contains(value))
                {
                    _dispatchRelatedColumns.Enqueue(value);
                }
            };
        }

        /// <summary>
        /// Pages 4.1 (Airway) and 4.5 (LOC) follow the DP_CBE flag, and other pages in this group
        /// hide the CB-defaults control.
        /// </summary>
        private void NeuroAirwayView(string pageGrp, string strPageDisplayId)
        {
            if (strPageDisplayId.Equals("4.1") || strPageDisplayId.Equals("4.5")) /*Airway and LOC(Neuro) page*/
            {
                if (Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CBE].ToSafeString().Equals("1"))
                    ViewModel.View.OnShowCBDefaults(true);
                else
                    ViewModel.View.OnShowCBDefaults(false);
            }
            else
                ViewModel.View.OnShowCBDefaults(false);
            LoadPageGroup(strPageDisplayId, ViewModel);
            // The neuro controller is created once and then reused for every page of the group.
            // AttachEvent still runs on each visit.
            if (_neuroController == null)
            {
                _neuroController = _lazyNeuroController(ViewModel.View);
            }
            _neuroController.AttachEvent(pageGrp, strPageDisplayId, ViewModel, TableDictionary, Tables, Lookups, ChartService, ChartDetails, strPageDisplayId);
        }




        /// <summary>
        /// Skin always follows the DP_CBE flag. On the first build the controller receives a new
        /// PRExamController, the lookups, the defaults and the NEMSIS version. Later calls return
        /// the cached view model.
        /// </summary>
        private object SkinView(object view)
        {
            if (Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CBE].ToSafeString().Equals("1"))
                ViewModel.View.OnShowCBDefaults(true);
            else
                ViewModel.View.OnShowCBDefaults(false);

            if (ViewModel.SkinView == null)
            {
                ViewModel.SkinView = new SkinViewModel();
                _skinController.AttachModel(ViewModel.SkinView, Tables, new PRExamController(), Lookups, Defaults, NemsisVersion);
            }
            return ViewModel.SkinView;
        }

        /// <summary>
        /// The extremities view model is built once and then cached. Only Defaults rows whose
        /// LOCATION_ID parses to 10 are passed in: a row with "10" is kept and a row with "3" is
        /// dropped. int.Parse throws if a LOCATION_ID is not numeric text.
        /// </summary>
        private object ExtremitiesView(object view)
        {
            if (Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CBE].ToSafeString().Equals("1"))
                ViewModel.View.OnShowCBDefaults(true);
            else
                ViewModel.View.OnShowCBDefaults(false);

            if (ViewModel.ExtremitiesView == null)
            {
                ViewModel.ExtremitiesView = new ExtremitiesViewModel();
                _extremitiesController.AttachModel(ViewModel.ExtremitiesView, Tables, Lookups, Defaults.Where(row => int.Parse(row[ColumnStringDeclarations.LOCATION_ID].ToString()) == 10).ToList(), NemsisVersion);
            }
            return ViewModel.ExtremitiesView;
        }

        /// <summary>
        /// The controller and view model are created only while ObstetricsView is null. After a
        /// reset clears it, the next visit builds both again.
        /// </summary>
        private object ObstetricsView(object view)
        {
            if (Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CBE].ToSafeString().Equals("1"))
                ViewModel.View.OnShowCBDefaults(true);
            else
                ViewModel.View.OnShowCBDefaults(false);

            if (ViewModel.ObstetricsView == null)
            {
                _obstetricsController = _lazyObstetricsController(ChartDetails);
                ViewModel.ObstetricsView = new ObstetricsViewModel();
                _obstetricsController.AttachModel(ViewModel.ObstetricsView, Tables, Lookups);
            }
            return ViewModel.ObstetricsView;
        }

        /// <summary>
        /// Follows the same pattern: the DP_CBE flag sets the control, then the controller and view
        /// model are built once while the view model is null and the cached instance is returned
        /// afterwards.
        /// </summary>
        private object DrainsTubesView(object view)
        {
            if (Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CBE].ToSafeString().Equals("1"))
                ViewModel.View.OnShowCBDefaults(true);
            else
                ViewModel.View.OnShowCBDefaults(false);

            if (ViewModel.DrainsTubesView == null)
            {
                _drainsTubesController = _lazyDrainsTubesController(ChartDetails);
                ViewModel.DrainsTubesView = new DrainsTubesViewModel();
                _drainsTubesController.AttachModel(ViewModel.DrainsTubesView, Tables);
            }
            return ViewModel.DrainsTubesView;
        }

        /// <summary>
        /// The first visit creates the controller and attaches a new view model. Later visits call
        /// ReopenCommand on the existing view model instead. The else branch relies on
        /// _injuryAssessmentController still being set from that earlier first visit.
        /// </summary>
        private object InjuryAssessmentView(object view)
        {
            if (Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CBE].ToSafeString().Equals("1"))
                ViewModel.View.OnShowCBDefaults(true);
            else
                ViewModel.View.OnShowCBDefaults(false);

            if (ViewModel.InjuryAssessmentView == null)
            {
                _injuryAssessmentController = _lazyInjuryAssessmentController(ChartDetails, ViewModel.View);
                ViewModel.InjuryAssessmentView = new InjuryAssessmentViewModel();
                _injuryAssessmentController.AttachModel(ViewModel.InjuryAssessmentView, Tables);
            }
            else
            {
                _injuryAssessmentController.ReopenCommand(ViewModel.InjuryAssessmentView);
            }
            return ViewModel.InjuryAssessmentView;
        }

        /// <summary>
        /// Rebuilt on every call. The billing controller receives the patient and record IDs, the
        /// PR_MAIN table, the chart view model and all Tables.
        /// </summary>
        private object BillingInformationView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            _billingInformationController = _lazyBillingInformationController(ViewModel.View);
            ViewModel.BillingInformationView = new BillingInformationViewModel();
            _billingInformationController.AttachModel(ViewModel.BillingInformationView, ChartDetails.PTID, ChartDetails.PRID, Tables[TableStringDeclarations.PR_MAIN], ViewModel, Tables);
            return ViewModel.BillingInformationView;
        }

        /// <summary>
        /// The view model is built once and is keyed only by the patient and record IDs, not by the
        /// shared Tables.
        /// </summary>
        private object AutomatedCollisionView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            if (ViewModel.AutomatedCollisionView == null)
            {
                _automatedCollisionController = _lazyAutomatedCollisionController(ViewModel.View);
                ViewModel.AutomatedCollisionView = new AutomatedCollisionViewModel();
                _automatedCollisionController.AttachModel(ViewModel.AutomatedCollisionView, ChartDetails.PTID, ChartDetails.PRID);
            }
            return ViewModel.AutomatedCollisionView;
        }

        /// <summary>
        /// Built once per null view model and keyed by the patient and record IDs, like the
        /// automated collision page.
        /// </summary>
        private object FollowupView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            if (ViewModel.FollowupView == null)
            {
                _followupController = _lazyFollowupController(ViewModel.View);
                ViewModel.FollowupView = new FollowupViewModel();
                _followupController.AttachModel(ViewModel.FollowupView, ChartDetails.PTID, ChartDetails.PRID);
            }
            return ViewModel.FollowupView;
        }

        /// <summary>
        /// The controller and view model are recreated on each visit, so each visit attaches to the
        /// current Tables under the record ID.
        /// </summary>
        private object SceneView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            _sceneController = _lazySceneController(ViewModel.View);
            ViewModel.SceneView = new SceneViewModel();
            _sceneController.AttachModel(ViewModel.SceneView, ChartDetails.PRID, Tables);
            return ViewModel.SceneView;
        }
        
        /// <summary>
        /// Also recreated on each visit, and receives both IDs along with the shared Tables.
        /// </summary>
        private object CCSCHPIView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            _ccschpiController = _lazyCCSCHPIController(ViewModel.View);
            ViewModel.CCSCHPIView = new CCSCHPIViewModel();
            _ccschpiController.AttachModel(ViewModel.CCSCHPIView, ChartDetails.PTID, ChartDetails.PRID, Tables);

            return ViewModel.CCSCHPIView;
        }
        
        /// <summary>
        /// Built once while AcnUsedView is null and cached afterwards.
        /// </summary>
        private object AcnUsedView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            if (ViewModel.AcnUsedView == null)
            {
                _acnUsedController = _lazyAcnUsedController(ViewModel.View);
                ViewModel.AcnUsedView = new AcnUsedViewModel();
                _acnUsedController.AttachModel(ViewModel.AcnUsedView, ChartDetails.PTID, ChartDetails.PRID);
            }
            return ViewModel.AcnUsedView;
        }

        /// <summary>
        /// Built once. It is bound to the PT_MAIN table and the patient ID, not the record ID, and
        /// it also gets the chart view model and all Tables.
        /// </summary>
        private object OtherPatientInfoView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            if (ViewModel.OtherPatientInfoView == null)
            {
                _otherPatientInfoController = _lazyOtherPatientInfoController(ChartDetails, ViewModel.View);
                ViewModel.OtherPatientInfoView = new OtherPatientInfoViewModel();
                _otherPatientInfoController.AttachModel(ViewModel.OtherPatientInfoView, ChartDetails.PTID, Tables[TableStringDeclarations.PT_MAIN], ViewModel, Tables);
            }
            return ViewModel.OtherPatientInfoView;
        }

        /// <summary>
        /// Besides returning the narrative view model, this sets it as CurrentView on every call,
        /// whether it was just built or cached.
        /// </summary>
        private object NarrativeView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            if (ViewModel.NarrativeView == null)
            {
                _narrativeController = _lazyNarrativeController();
                ViewModel.NarrativeView = new NarrativeViewModel();
                _narrativeController.AttachModel(ViewModel.NarrativeView, ChartDetails.PRID, Tables);
            }
            ViewModel.CurrentView = ViewModel.NarrativeView;
            return ViewModel.NarrativeView;
        }
        /// <summary>
        /// Initialization runs only when both the view model and its controller are null. Whatever
        /// CustomElementsView holds afterwards becomes CurrentView and is returned.
        /// </summary>
        private object CustomElementsView(object view)
        {
            ViewModel.View.OnShowCBDefaults(false);
            if (ViewModel.CustomElementsView== null && _customElementsController== null)
            {
                InitializeCustomElementsController();
            }
            
            ViewModel.CurrentView = ViewModel.CustomElementsView;
            return ViewModel.CustomElementsView;
        }
        /// <summary>
        /// If no chart view model exists yet, one is obtained from the lazy factory first, so the
        /// custom elements view model has a parent to hang on. It is then attached using the record
        /// ID only.
        /// </summary>
        private void InitializeCustomElementsController()
        {
            _customElementsController = _lazyCustomElementsController();
            if(ViewModel== null)
            {
                ViewModel=_lazyLoadChartViewModel();
            }
            ViewModel.CustomElementsView = new CustomElementsViewModel();
             _customElementsController.AttachModel(ViewModel.CustomElementsView, ChartDetails.PRID);
        }

        /// <summary>
        /// Only the page with PageId 14.1 is accepted. Any other page is logged and throws. The
        /// view argument must be a Page, because the cast result is used directly.
        /// </summary>
        private object NFIRSView(object view)
        {
            Page currentPageViewValue = view as Page;
            if (!currentPageViewValue.PageId.Equals("14.1"))
            {
                string message = @"The " + currentPageViewValue.DisplayName + " pageId " + currentPageViewValue.PageId + " pageGroup " + currentPageViewValue.PageGroupId + " is not supported by the NFIRSView Function.  The PageMetadata.xml may be misconfigured.";
                Logger.LogManager.GetLogger().Error(message);
                throw new Exception(message);
            }
            ViewModel.View.OnShowCBDefaults(false);
            if (currentPageViewValue.PageId.Equals("14.1"))
            {
                // The first visit attaches a new view model with the page group, the page ID, the
                // chart view model, the record ID and the PR_NFIRS table. Later visits call
                // ReopenCommand on the existing controller.
                if (ViewModel.NFIRSView == null)
                {
                    _nfirsController = _lazyNFIRSController();
                    ViewModel.NFIRSView = new NFIRSViewModel();
                    _nfirsController.AttachModel(currentPageViewValue.PageGroupId, currentPageViewValue.PageId,
                        ViewModel, ViewModel.NFIRSView, ChartDetails.PRID, Tables["PR_NFIRS"]);
                }
                else
                {
                    _nfirsController.ReopenCommand();
                }
            }
            // After the NFIRS view opens, the page entry itself is marked invisible, hidden by
            // configuration and disabled. The view is then made current.
            currentPageViewValue.IsVisible = false;
            currentPageViewValue.IsVisibleByConfiguration = false;
            currentPageViewValue.IsEnabled = false;

            ViewModel.CurrentView = ViewModel.NFIRSView;
            return ViewModel.NFIRSView;
        }
        #endregion chartcontroller

        #region Initializations
        /// <summary>
        /// Steps run in a fixed order: the diagnosis permission check for the current user, the
        /// command groups, and the page metadata with IsFullChart set to true. Lookups then load on
        /// a separate thread while validation properties and templates are prepared on the calling
        /// thread.
        /// </summary>
        private void InitializeModel()
        {
            HasChartDiagnosisPermission = ChartService.HasChartDiagnosisPermission(OptiMobileContext.Current.CurrentUser.UserId);

            /*Initialize header section commands*/
            InitializeModelHeaderCommands();

            /*Initialize PageGroup section commands*/
            InitializeModelPageGroupCommands();

            /*Initialize Page section commands*/
            InitializeModelPageCommands();

            /*Initialize Footer section commands*/
            InitializeModelFooterCommands();

            /*Initialize pager section commands*/
            InitializeModelPagerCommands();

            /*Load page metadata from xml and set into a chart view model - ViewModel. 
             * ViewModel contains pages groups and page tabs for all pages. */
            ViewModel.IsFullChart = true;
            LoadPagesFromXml(ViewModel, ViewModel.IsFullChart, null);

            /*Load lookups using a thread*/
            var lookupResource = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "/DynamicLookupResource.xml");
            // The lookup XML is read on the calling thread, and its text is passed to the worker
            // as the thread's start argument. A missing file makes File.ReadAllText throw before
            // the thread starts.
            var lookupThread = new Thread(LoadLookupsInThread);
            lookupThread.Start(lookupResource);

            /*Add extra PropertyNames to chart view model - ViewModels. These extra PropertyNames are required for validation. */
            ViewModel.AddExtraPropertyForValidation(Tables, PageList);

            /*Load available chart template list*/
            ChartControllerHelper.LoadTemplateList(ViewModel, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template"));

            // Blocks until the lookup thread ends, so lookups are fully loaded when
            // InitializeModel returns.
            lookupThread.Join();
            // The close chart button starts enabled when NEMSIS validation is on and disabled when
            // it is off.
            ViewModel.IsCloseChartEnabled = OptiMobileContext.Current.ValidateNEMSIS; /*Initializing the close chart button enable state. (convergence) - if validation is disabled, close button will not be disabled*/

        }

        private void InitializeModelPagerCommands()
        {
            ViewModel.ShowPreviousPageCommand = new RelayCommand<object>(ShowPreviousPage);
            ViewModel.ShowNextPageCommand = new RelayCommand<object>(ShowNextPage);
        }

        /// <summary>
        /// Asks the helper for the page one step back ("-1") from _currentPage within
        /// currentPageGroup. A null result leaves the current view as it is.
        /// </summary>
        private void ShowPreviousPage(object sender)
        {
            var selectedPage = ChartControllerHelper.GetNextPreviousPage("-1", _currentPage, PageList, currentPageGroup, ViewModel);
            if (selectedPage != null)
            {
                UpdateCurrentView(selectedPage);
                return;
            }
        }
        /// <summary>
        /// Same as ShowPreviousPage with a step of "1". sender defaults to null, so this method can
        /// also be called directly without a command.
        /// </summary>
        private void ShowNextPage(object sender = null)
        {
            var selectedPage = ChartControllerHelper.GetNextPreviousPage("1", _currentPage, PageList, currentPageGroup, ViewModel);

            if (selectedPage != null)
            {
                UpdateCurrentView(selectedPage);
                return;
            }
        }
        /// <summary>
        /// Marks the page as selected through the helper, then recomputes which pages are visible.
        /// </summary>
        public void SetSelectedPage(string pageGroup, string pageId)
        {
            ChartControllerHelper.SetSelectedPage(pageGroup, pageId, ViewModel);
            SetPageVisibility();
        }
        /// <summary>
        /// Selects the page and then opens the view that matches its group: 30 opens the times
        /// view, 31 signatures, 32 the activity log and 33 attachments. Any other group runs the
        /// section command of each checked page.
        /// </summary>
        public void SetSelectedPage2(string pageGroup, string pageId)
        {
            ChartControllerHelper.SetSelectedPage(pageGroup, pageId, ViewModel);
            SetPageVisibility();
            if (pageGroup == "30")/*page summary*/
            {
                ViewModel.ShowTimesViewCommand?.Execute(null);
            }
            else if (pageGroup == "31")/*signatures*/
            {
                // The signature view model is initialized before its panel is set, because a
                // patient reset can leave SignatureView null. For example, pageId 31.5 selects the
                // electronic panel, while 31.2 selects none.
                InitializeSignatureViewModel();

                if (pageId == "31.5")
                {
                    ViewModel.SignatureView.SelectedSignaturePanel = SignatureViewModel.SignaturePanels.Electronic;
                }
                else
                {
                    ViewModel.SignatureView.SelectedSignaturePanel = SignatureViewModel.SignaturePanels.None;
                }

                ViewModel.ShowSignatureViewCommand?.Execute(null);
            }
            else if (pageGroup == "32")/*activiity log*/
            {
                ViewModel.ShowActivityLogViewCommand?.Execute(null);
            }
            else if (pageGroup == "33")/*attachments*/
            {
                ViewModel.ShowAttachmentsCommand?.Execute(null);
            }
            else
            {
                // Only a group that is both selected and whose ID equals pageGroup is scanned. If
                // no group matches, nothing is opened.
                foreach (PageGroup pgroup in ViewModel.PageGroups)
                {

                    if (pgroup.IsSelected)
                    {
                        if (pgroup.PageGroupId == pageGroup)
                        {
                            foreach (Page page in pgroup.Pages)
                            {
                                if (page.IsChecked)
                                {

                                    page?.ChangeSectionCommand?.Execute(page);
                                }
                            }

                        }
                    }
                }

            }



        }
        /// <summary>
        /// Binds the footer buttons (times, vitals, quick actions, notepad and attachments) to
        /// their window handlers.
        /// </summary>
        private void InitializeModelFooterCommands()
        {
            ViewModel.ShowTimesViewCommand = new RelayCommand<object>(ShowTimesWindow);
            ViewModel.ShowVitalsActivityCommand = new RelayCommand<object>(ShowVitalsWindow);
            ViewModel.ShowQuickActionsCommand = new RelayCommand<object>(ShowQuickActionWindow);
            ViewModel.ShowNotepadCommand = new RelayCommand<object>(ShowNotepadWindow);
            ViewModel.ShowAttachmentsCommand = new RelayCommand<object>(ShowAttachmentWindow);
        }

        /// <summary>
        /// Selecting a group opens its first page that is visible, visible by configuration and
        /// enabled. If there is no such page, UpdateCurrentView receives null.
        /// </summary>
        private void InitializeModelPageGroupCommands()
        {
            ViewModel.OnPageGroupSelection = (pageGroup) =>
            {
                UpdateCurrentView(pageGroup.Pages.FirstOrDefault(p => p.IsVisible && p.IsVisibleByConfiguration && p.IsEnabled));
            };
        }

        /// <summary>
        /// ChangeSectionCommand sends page clicks straight to UpdateCurrentView. The other commands
        /// open the activity log, signature and close-chart views or toggle the expanders.
        /// </summary>
        private void InitializeModelPageCommands()
        {
            ViewModel.ChangeSectionCommand = new RelayCommand<Page>(UpdateCurrentView);
            ViewModel.ShowActivityLogViewCommand = new RelayCommand<object>(ShowActivityLogViewCommandExecute);
            ViewModel.ShowSignatureViewCommand = new RelayCommand<object>(ShowSignatureViewCommandExecute);
            ViewModel.ShowCloseChartViewCommand = new RelayCommand<object>(ShowCloseChartViewCommandExecute);
            ViewModel.ExpandCollapseCommand = new RelayCommand<object>(ExpandCollapseExpander);
        }

        /// <summary>
        /// Expander events are suppressed while every group's expanded state is set to the toggle
        /// value and the previously current page is reopened. That page's group then gets the
        /// toggle value again, so it ends in that state whatever UpdateCurrentView did to it.
        /// </summary>
        private void ExpandCollapseExpander(object sender)
        {
            var oldPageSelection = _currentPage;
            ViewModel.IsStopRaiseExpanderEvent = true;
            ViewModel.PageGroups.ForEach(g => { g.IsExpanded = ViewModel.IsToggleButtonForExpandCollapse; });
            if (oldPageSelection != null)
            {
                UpdateCurrentView(oldPageSelection);
                ViewModel.PageGroups.ForEach(g =>
                {
                    if (oldPageSelection.PageGroupId.Equals(g.PageGroupId))
                    {
                        g.IsExpanded = ViewModel.IsToggleButtonForExpandCollapse;
                    }
                });
            }
            // Expander events are re-enabled only after all groups have their final state.
            ViewModel.IsStopRaiseExpanderEvent = false;
        }

        /// <summary>
        /// Several commands carry CanExecute predicates. Print and upload are enabled when a view
        /// model exists, NoMessage when CanNoMessageCommandEnable allows it, and EKG when the
        /// monitor is ready. InvokeEkgCommand is a plain delegate that performs the same readiness
        /// check before it calls EkgCommand.
        /// </summary>
        private void InitializeModelHeaderCommands()
        {
            ViewModel.NewChartCommand = new RelayCommand<object>(o => NewChartCommand());
            ViewModel.NoPatientCommand = new RelayCommand<object>(o => NoPatientCommand());
            ViewModel.NoMessageCommand = new RelayCommand<object>(o => NoMessageCommand(), o => CanNoMessageCommandEnable());
            ViewModel.PrintChartCommand = new RelayCommand<object>(o => PrintChart(), o => CanPrintChart());
            ViewModel.ShowDocumentsCommand = new RelayCommand<object>(o => ShowDocs());
            ViewModel.ShowToolboxCommand = new RelayCommand<object>(ShowToolboxWindow);
            ViewModel.UploadChartCommand = new RelayCommand<object>(o => UploadChart()
            , o => CanUploadChart());
            ViewModel.UploadPartialChartCommand = new RelayCommand<object>(o => UploadPartialChart(), o => CanUploadChart());
            ViewModel.ShowProtocol = new RelayCommand<object>(o => ShowProtocolButton());
            ViewModel.ShowCBDefault = new RelayCommand<object>(o => ShowCBDefault());
            ViewModel.TabClickCommand = new RelayCommand<object>(o => TabClickCommand(o));
            ViewModel.TemplateClickCommand = new RelayCommand<object>(o => TemplateClickCommand(o));
            ViewModel.ShowDataValidationSummary = new RelayCommand<object>(o => ShowFailedValidationRulesSummary());
            ViewModel.EkgCommand = new RelayCommand<object>(o => EkgCommand(), o => CanEkgCommand());
            ViewModel.UpdateCadCommand = new RelayCommand<object>(o => UpdateCADCommand());
            ViewModel.ShowERMessage = new RelayCommand<object>(o => ShowERMessage());
            ViewModel.InvokeEkgCommand = () => { if (OptiMobileContext.Current.IsEKGMonitorReadyToUse) EkgCommand(); };
        }
        #endregion Initializations

        #region HeaderCommands
        /// <summary>
        /// A user who is not among the unit's crew members causes a ClosedNotCrewUser message to be
        /// sent to HomeController. For a crew member, the new-chart background worker starts
        /// instead.
        /// </summary>
        private void NewChartCommand()
        {
            if (!_unitSettingController.GetAllCrewMembers().Contains(OptiMobileContext.Current.CurrentUser.UserId))
            {
                _messenger.Send<object, HomeController>("ClosedNotCrewUser");
            }
            else
            {
                _newChartworker.RunWorkerAsync();
            }
        }


        #endregion HeaderCommands

        #region FooterCommands
        /// <summary>
        /// The EKG command is enabled only while the EKG monitor reports it is ready.
        /// </summary>
        private bool CanEkgCommand()
        {
            return OptiMobileContext.Current.IsEKGMonitorReadyToUse;
        }
        /// <summary>
        /// Writes an audit entry, then creates a new EKG controller on each call and shows it as
        /// the main window with the chart view model.
        /// </summary>
        private void EkgCommand()
        {
            _audit.AddChartAuditLog("User clicked on Quick Action button");
            _ekgController = _lazyLoadEKGController(ChartDetails);
            _ekgController.ShowAsMainWindow(ViewModel);
        }
        #endregion FooterCommands

        #region HeaderCommandCanExecute
        /// <summary>
        /// Printing is enabled whenever a chart view model exists.
        /// </summary>
        private bool CanPrintChart()
        {
            return ViewModel != null;
        }
        /// <summary>
        /// Both full and partial uploads use this check, so they are enabled whenever a chart view
        /// model exists.
        /// </summary>
        private bool CanUploadChart()
        {
            return ViewModel != null;
        }

        #endregion HeaderCommandExecute

        #region Hander
        /// <summary>
        /// Reports upload progress. A status of 40 with the message "Uploading" shows "40%
        /// Uploading" and sets the progress value to 40. A layout refresh is then queued at
        /// Background priority on the window's dispatcher, which requires ViewModel.View to be a
        /// Window.
        /// </summary>
        private void communication_ChartUploadProgressEvent(int status, string message)
        {
            ViewModel.StatusMessage = $"{status}% {message}";
            ViewModel.ProgressValue = status;

            (ViewModel.View as Window).Dispatcher.BeginInvoke
                (System.Windows.Threading.DispatcherPriority.Background,
                   new Action(delegate ()
                   {
                        ViewModel.View.UpdateLayout();
                   }
               ));
        }

        #endregion

    }
}
