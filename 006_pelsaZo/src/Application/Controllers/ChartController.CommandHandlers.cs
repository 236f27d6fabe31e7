/*
 * Runs the chart screen's toolbar and navigation commands: switching the main view between
 * signatures, close chart, template pages and full-chart pages; opening side windows; driving the
 * protocol and dispatch timers; and syncing assessment selections. Most handlers that open a view
 * or window first check ChartDetails.isSignaturePending, and if it is set they alert the user and
 * go to the signature view instead. Child controllers come from lazy factory delegates. The
 * signature, close-chart, protocol and template models are built once and reused on later clicks.
 * The handlers share the ViewModel, the Tables dictionary of current rows keyed by table name,
 * PageList and two timers.
 */
namespace pelsaZo.Application.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Xps.Packaging;

    using pelsaZo.Application.Services.Interfaces;
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Application.Views.Interfaces;
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Dynamic.Views;
    using pelsaZo.Framework.Services.Interfaces;
  
  

    using MenuItem = System.Windows.Controls.MenuItem;
    using Timer = System.Threading.Timer;

    public partial class ChartController : DynamicChartController<ChartViewModel, IChartView>
    {
        /// <summary>
        /// Swaps the main view to signatures. It also runs from TabClickCommand in full-chart mode
        /// when no page is checked and the signature toggle is on. The signature screen is outside
        /// the page sequence, so the selected page is cleared and both navigation buttons are
        /// disabled before the CB defaults and protocol panels are hidden.
        /// </summary>
        private void ShowSignatureViewCommandExecute(object sender)
        {
            ChartControllerHelper.SetSelectedPage(string.Empty, string.Empty, ViewModel);

            ViewModel.IsEnablePreviousPageNavigationButton = false;
            ViewModel.IsEnableNextPageNavigationButton = false;

            this.ViewModel.View.OnShowCBDefaultsWindow(false);
            this._audit.AddChartAuditLog("User clicked on Signatures button");
            this.ViewModel.View.OnShowProtocol(false);
            this.ViewModel.PageHeader = "Signatures";

            this.InitializeSignatureViewModel();
            ViewModel.IsSignatureChecked = true;
            // AttachModel runs on every show, not only when the view model is first created, so
            // the controller is re-bound to the same SignatureView each time.
            _signatureController.AttachModel(ViewModel.SignatureView);
            ViewModel.CurrentView = ViewModel.SignatureView;
        }

        /// <summary>
        /// Creates the signature controller and view model only on the first call; later calls
        /// return at once, so both objects and their state last for the rest of the chart session.
        /// </summary>
        private void InitializeSignatureViewModel()
        {
            if (this.ViewModel.SignatureView != null)
                return;

            // The controller is built from ChartDetails as it is at this first call; the guard
            // above means it is never rebuilt if ChartDetails changes later.
            this._signatureController = this._lazySignatureController(ChartDetails);
            this.ViewModel.SignatureView = new SignatureViewModel();
        }

        /// <summary>
        /// Opens the close-chart view through ordered gates. NEMSIS validation must be enabled,
        /// else a stop dialog shows and the view stays as it is. A pending signature redirects to
        /// signatures. Only then are the blood-product rows refreshed and the view shown.
        /// </summary>
        private void ShowCloseChartViewCommandExecute(object sender)
        {
            if (!OptiMobileContext.Current.ValidateNEMSIS)
            {
                _messageBoxService.ShowOk(
                    "NEMSIS not enabled",
                    "NEMSIS Validation is not enabled for this service",
                    CustomDialogIcon.Stop);
                return;
            }
            if (this.ChartDetails.isSignaturePending)
            {
                this.AlertIncompleteSignature();
                this.ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }
            // The blood-product row is refetched before the close-chart controller is attached or
            // re-validated, so both work on current data.
            this.LoadTablesforCloseChart();
            
            ChartControllerHelper.SetSelectedPage(string.Empty, string.Empty, ViewModel);

            ViewModel.IsEnablePreviousPageNavigationButton = false;
            ViewModel.IsEnableNextPageNavigationButton = false;

            _audit.AddChartAuditLog("User clicked on Close Chart button");
            ViewModel.PageHeader = "Close Chart";

            // On the first visit the controller and view model are created and attached with the
            // shared Tables and services. On later visits only Validate(true) reruns, on the
            // existing controller.
            if (ViewModel.CloseChartView == null)
            {
                _closeChartController = _lazyCloseChartController.Invoke(this.ChartDetails);
                ViewModel.CloseChartView = new CloseChartViewModel();

                _closeChartController.AttachModel(
                    ViewModel.CloseChartView, 
                    _messageBoxService, 
                    _lazyLoadDataValidationSummaryController(), 
                    ViewModel, 
                    Tables, 
                    ViewModel.View);

                // Gives the close-chart controller a back-reference to this controller after
                // attaching.
                _closeChartController.ChartController = this;
            }
            else
            {
                _closeChartController.Validate(true);
            }

            ViewModel.CurrentView = ViewModel.CloseChartView;
        }

        /// <summary>
        /// Builds a fresh quick-action controller on each click and shows it as a main window over
        /// the chart view. Afterwards RefreshCloseChart is called with the same sender so
        /// close-chart data reflects any changes.
        /// </summary>
        private void ShowQuickActionWindow(object sender)
        {
            if (this.ChartDetails.isSignaturePending)
            {
                this.AlertIncompleteSignature();
                this.ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }
            
            _audit.AddChartAuditLog("User clicked on Quick Action button");
            _quickActionController = _lazyLoadQuickActionController.Invoke(this.ChartDetails);
            _quickActionController.ShowAsMainWindow(this.ViewModel.View, this.ViewModel);
            
            this.RefreshCloseChart(sender);
        }

        /// <summary>
        /// The first call builds the protocol controller and model. Later calls only schedule a
        /// layout refresh, so the ToolboxOpen handler is subscribed once, since the guard is a null
        /// ProtocolModel.
        /// </summary>
        private void ShowProtocol()
        {
            if (this.ViewModel.ProtocolModel == null)
            {
                // The audit logger is given ChartDetails before the protocol controller is
                // created.
                this._audit.ChartDetails = this.ChartDetails;
                this._protocolController = this._lazyLoadProtocolController(this.ChartDetails, this.ViewModel.View);
                this._protocolController.ToolboxOpen += this.ShowToolboxWindow;
                this.ViewModel.ProtocolModel = this._protocolController.Model;
                // True only when categories exist and are non-empty. Null gives false, a count of
                // 0 gives false, and a count of 3 gives true.
                this.ViewModel.IsContainingProtocol = this._protocolController.Model.ProtocolCategories != null
                                                          ? this._protocolController.Model.ProtocolCategories
                                                                .Count > 0
                                                          : false;
                this.SetProtocolButtonColor();
            }
            else
            {
                // Raise size change to re-adjust location of WarningMessage and BottomPanel
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        // Waits 100 ms on a pool thread so the protocol view can render, then
                        // posts back to the window's dispatcher at Render priority. The
                        // size-change event and button colour update therefore run on the UI
                        // thread.
                        System.Threading.Thread.Sleep(100);
                        (this.ViewModel.View as System.Windows.Window).Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.Render, 
                            new System.Action(
                                () =>
                                    {
                                        this.ViewModel.View.RaiseSizeChangeEvent();

                                        // Need to update the - indicator,
                                        // 1. Initially App/ViewModels/ProtocolViewModel/ProtocolsSelectionMade has no value.
                                        // 2.In TabByTab view, the Protocol view are only rendered when protocol button
                                        // "+/-" is clicked and ProtocolsSelectionMade property is updated.
                                        // So showing - sign need to be handled after the rendering of Protocol view.
                                        this.SetProtocolButtonColor();
                                    }));
                    });
            }
        }

        /// <summary>
        /// Builds a new CB defaults controller on every click, keyed by the id of the last shown
        /// page, so _lastShownPage must already be set. It then publishes the controller's model
        /// and opens the defaults window.
        /// </summary>
        private void ShowCBDefault()
        {
            this._audit.AddChartAuditLog("User clicked on CBE Default button");
            _defaultCBEController = _lazyLoadCBDefaultController.Invoke(ChartDetails, _lastShownPage.PageId);
            ViewModel.CBModel = _defaultCBEController.defaultViewModel;
            this.ViewModel.View.OnShowCBDefaultsWindow(true);
        }

        /// <summary>
        /// Replaces the PR_BLOOD_PRODUCTS entry in Tables with the row fetched by the chart's PRID.
        /// The close-chart view and the validation summary call it before they read Tables.
        /// </summary>
        private void LoadTablesforCloseChart()
        {
            this.Tables[TableStringDeclarations.PR_BLOOD_PRODUCTS] = this.ChartService.GetTableRow(
                TableStringDeclarations.PR_BLOOD_PRODUCTS,
                new Dictionary<string, object> { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
        }

        /// <summary>
        /// Replaces the PR_PAYMENT entry in Tables with the row for this chart's PRID. Only the
        /// template branch of TabClickCommand calls it.
        /// </summary>
        private void LoadTablesforTemplates()
        {
            this.Tables[TableStringDeclarations.PR_PAYMENT] = this.ChartService.GetTableRow(
                TableStringDeclarations.PR_PAYMENT,
                new Dictionary<string, object> { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
        }

        /// <summary>
        /// Toggles between template mode and full-chart mode according to IsFullChart. A wait
        /// cursor shows during the work, and the default cursor comes back on both the normal and
        /// the exception path. Any exception thrown here makes the catch reload pages from XML for
        /// the current mode and template.
        /// </summary>
        private void TabClickCommand(object model)
        {
            if (this.ChartDetails.isSignaturePending)
            {
                this.AlertIncompleteSignature();
                this.ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                ViewModel.PageHeader = string.Empty;
                if (!ViewModel.IsFullChart)
                {
                    this.LoadTablesforTemplates();
                    
                    // The template model and its change callback are created once. The callback
                    // runs later, when the user changes template, so it is outside this method's
                    // try/catch.
                    if (_templateModel == null)
                    {
                        _templateModel = new TemplateListModel();
                        // On confirmation, a patient record is created first if none exists, and
                        // pages are reloaded for the new template. Template defaults are applied
                        // only when this template is not already in the chart's applied list, and
                        // the page position is then reset.
                        _templateModel.OnChangeTemplate = () =>
                        {
                            if (this._messageBoxService.ShowYesNo(
                                    StringDeclarations.Information,
                                    "The default data from template will be imported into the chart.",
                                    CustomDialogIcon.Information) == CustomDialogResult.Yes)
                            {
                                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                                ViewModel.SelectedTemplate = _templateModel.SelectedTemplate;

                                // A PTID of 0 means the chart has no saved patient yet, so PT_MAIN
                                // is inserted before PR_MAIN is saved.
                                if (ViewModel.ChartDetails.PTID == 0)
                                {
                                    // If patient id doesnt exist then patient data will be inserted.
                                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SQL_PT_MAIN_ID] = null;
                                    this._patientInformationService.SavePatientDetails(
                                        this.Tables[TableStringDeclarations.PT_MAIN],
                                        ColumnStringDeclarations.SQL_PT_MAIN_ID,
                                        TableStringDeclarations.PT_MAIN,
                                        ColumnStringDeclarations.PTID);
                                    // PT_MAIN must be saved first because its PTID is copied into
                                    // PR_MAIN and into ChartDetails here.
                                    this.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID] =
                                        this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID];
                                    ViewModel.ChartDetails.PTID = Convert.ToDecimal(
                                        this.Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PTID]);
                                    var patientKey = new Dictionary<string, object>();
                                    patientKey.Add("PTID", this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.PTID]);
                                    // The patient row is read back by PTID to pick up the
                                    // SQL_PT_MAIN_ID assigned by the save, and the id is stored in
                                    // the in-memory row.
                                    var patientRow = this._patientInformationService.GetTableRow(
                                        "PT_MAIN",
                                        patientKey);
                                    this.Tables[TableStringDeclarations.PT_MAIN][ColumnStringDeclarations.SQL_PT_MAIN_ID] =
                                        patientRow.Value("SQL_PT_MAIN_ID").ToSafeString();
                                    this._patientInformationService.SavePatientDetails(
                                        this.Tables[TableStringDeclarations.PR_MAIN],
                                        ColumnStringDeclarations.SQL_PR_MAIN_ID,
                                        TableStringDeclarations.PR_MAIN,
                                        ColumnStringDeclarations.PRID);
                                }
                                this.LoadPagesFromXml(ViewModel, ViewModel.IsFullChart, ViewModel.SelectedTemplate);
                                // Applied templates are kept as one semicolon-separated string per
                                // chart.
                                var appliedTemplates = this.Tables[TableStringDeclarations.PR_TEMPLATE_APPLIED][ColumnStringDeclarations.TEMPLATE_APPLIED]
                                    .ToSafeString();

                                // Example: stored value "" splits to [""]. Template "7" is absent,
                                // so defaults are applied and ";7" is saved. Choosing "9" gives
                                // ";7;9". Choosing "7" again matches a split entry, so defaults
                                // are skipped and nothing is saved.
                                if (!appliedTemplates.Split(';').Contains(ViewModel.SelectedTemplate.Value.ToSafeString()))
                                {
                                    this.SetDefaultValuesInThread();
                                    appliedTemplates = string.Format(
                                        "{0};{1}",
                                        appliedTemplates,
                                        ViewModel.SelectedTemplate.Value.ToSafeString());
                                    this.Tables[TableStringDeclarations.PR_TEMPLATE_APPLIED][ColumnStringDeclarations.PRID] =
                                        ViewModel.ChartDetails.PRID;
                                    this.Tables[TableStringDeclarations.PR_TEMPLATE_APPLIED][ColumnStringDeclarations.TEMPLATE_APPLIED] =
                                        appliedTemplates;
                                    this.ChartService.SaveTableRow(
                                        this.Tables[TableStringDeclarations.PR_TEMPLATE_APPLIED],
                                        TableStringDeclarations.PR_TEMPLATE_APPLIED,
                                        ColumnStringDeclarations.SQL_PR_TEMPLATE_APPLIED_ID,
                                        ColumnStringDeclarations.SQL_PR_TEMPLATE_APPLIED_ID);
                                }
                                // The current page group and page are cleared before
                                // ShowNextPage(null) moves to the next page.
                                this.currentPageGroup = string.Empty;
                                this._currentPage = null;
                                this.ShowNextPage(null);
                                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            }
                        };
                        _templateModel.Templates = ViewModel.Templates;
                        ViewModel.TemplateModel = _templateModel;
                    }

                    // Pages are reloaded when no template is selected yet or when the view model's
                    // selection differs from the template model's. Otherwise the cached template
                    // groups are reused and only their expansion state is recomputed.
                    if (ViewModel.SelectedTemplate == null || ViewModel.SelectedTemplate != _templateModel.SelectedTemplate)
                    {
                        this.LoadPagesFromXml(ViewModel, ViewModel.IsFullChart, ViewModel.SelectedTemplate);
                    }
                    else
                    {
                        // Each group is first collapsed and deselected. It is expanded if any of
                        // its pages is checked, or if it holds exactly one page. A three-page
                        // group with nothing checked stays collapsed, while a one-page group
                        // always opens.
                        ViewModel.TemplatePageGroups.ForEach(pg =>
                            {
                                pg.IsExpanded = false;
                                pg.IsSelected = false;
                                pg.Pages.ForEach(
                                    p =>
                                        {
                                            if (p.IsChecked)
                                            {
                                                pg.IsExpanded = true;
                                            }
                                        });
                                if (pg.Pages.Count() == 1)
                                {
                                    pg.IsExpanded = true;
                                }
                            });
                        ViewModel.IsHighlight = false;
                        ViewModel.PageGroups = ViewModel.TemplatePageGroups;
                        ViewModel.IsEnableNextPageNavigationButton = false;
                        ViewModel.IsEnablePreviousPageNavigationButton = false;
                    }
                    this._audit.AddChartAuditLog("User clicked on Template button");
                    // PageList is rebuilt as a flat list of every page in group order, from
                    // whichever PageGroups are now active.
                    this.PageList = new Collection<Page>();
                    ViewModel.PageGroups.ForEach(
                        pageGroup =>
                            {
                                this.PageList.AddRange(pageGroup.Pages);
                            });
                    ViewModel.CurrentView = ViewModel.TemplateModel;

                    // The first checked page is searched in TemplatePageGroups. If none is
                    // checked, the template model stays as the current view.
                    var checkedPage = ViewModel.TemplatePageGroups.SelectMany(pg => pg.Pages).FirstOrDefault(p => p.IsChecked);
                    if (checkedPage != null)
                    {
                        UpdateCurrentView(checkedPage);
                    }

                    this.SetPageVisibility();
                }
                else
                {
                    this._audit.AddChartAuditLog("User clicked on Full Chart button");
                    // Full-chart mode swaps PageGroups to the full-chart groups. It shows the
                    // first checked page, or failing that the activity log if that toggle is on,
                    // then signatures if that toggle is on; otherwise the current view is
                    // unchanged.
                    ViewModel.PageGroups = ViewModel.FullChartPageGroups;
                    var first = ViewModel.PageGroups.SelectMany(pg => pg.Pages).FirstOrDefault(p => p.IsChecked);
                    this.PageList = new Collection<Page>();
                    ViewModel.PageGroups.ForEach(
                        pageGroup =>
                            {
                                this.PageList.AddRange(pageGroup.Pages);
                            });
                    if (first != null)
                    {
                        UpdateCurrentView(first);
                    }
                    else if (first == null && ViewModel.IsActivityChecked)
                    {
                        ShowActivityLogViewCommandExecute(null);
                    }
                    else if (first == null && ViewModel.IsSignatureChecked)
                    {
                        ShowSignatureViewCommandExecute(null);
                    }
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            catch
            {
                // Any exception in either branch falls back to a plain page reload for the current
                // mode and template.
                this.LoadPagesFromXml(ViewModel, ViewModel.IsFullChart, ViewModel.SelectedTemplate);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Shows the template view from the cached TemplatePageGroups and TemplateModel. Unlike
        /// TabClickCommand, it does not check for a pending signature and does not reload pages.
        /// </summary>
        private void TemplateClickCommand(object model)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            this._audit.AddChartAuditLog("User clicked on Template button");
            this.PageList = new Collection<Page>();
            ViewModel.TemplatePageGroups.ForEach(
                pageGroup =>
                    {
                        this.PageList.AddRange(pageGroup.Pages);
                    });

            ViewModel.CurrentView = ViewModel.TemplateModel;
            this.SetPageVisibility();
        }

        /// <summary>
        /// Blocks on a pending signature like the other view commands, otherwise builds a new
        /// document viewer controller and shows it.
        /// </summary>
        private void ShowDocs()
        {
            if (this.ChartDetails.isSignaturePending)
            {
                this.AlertIncompleteSignature();
                this.ViewModel.ShowSignatureViewCommand?.Execute(null);
                return;
            }

            this._audit.AddChartAuditLog("User clicked on Docs button");
            _documentViewController = _lazyLoadDocumentViewController.Invoke();
            _documentViewController.Show();
        }

        /// <summary>
        /// Logs the click, then defers to ShowProtocol, which either creates the protocol model or
        /// refreshes the layout.
        /// </summary>
        private void ShowProtocolButton()
        {
            this._audit.AddChartAuditLog("User clicked on Protocols button");
            this.ShowProtocol();
        }

        /// <summary>
        /// Restarts both timers. Each existing timer is disposed first, so repeated calls leave at
        /// most one of each running. The protocol timer starts only when the protocol model asks
        /// for it, while the dispatch timer is always recreated.
        /// </summary>
        private void SetProtocolButtonColor()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            if (this.ViewModel.ProtocolModel != null && this.ViewModel.ProtocolModel.IsNeedtoStartProtocolTimer)
            {
                // Runs on pool threads 1 s after creation and then every 1 s. ProtocolState takes
                // the state of the Inform or Warning command with the smallest TimeDifference. For
                // example, Warning(5) and Inform(2) give Inform; with neither present, or no
                // commands, it is Processed.
                this._timer = new Timer(
                    s =>
                    {
                        if (this.ViewModel.ProtocolModel != null && this.ViewModel.ProtocolModel.RecurringCommands != null)
                        {
                            if (this.ViewModel.ProtocolModel.RecurringCommands.Where(
                                    c =>
                                    c.AlternateState == RecurringState.Inform
                                    || c.AlternateState == RecurringState.Warning).Count() > 0)
                            {
                                ViewModel.ProtocolState = this.ViewModel.ProtocolModel.RecurringCommands.Where(
                                        c =>
                                        c.AlternateState == RecurringState.Inform
                                        || c.AlternateState == RecurringState.Warning)
                                    .OrderBy(r => r.TimeDifference)
                                    .ElementAt(0).AlternateState;
                            }
                            else
                            {
                                ViewModel.ProtocolState = RecurringState.Processed;
                            }
                        }
                        else
                        {
                            ViewModel.ProtocolState = RecurringState.Processed;
                        }
                    },
                    null,
                    1000,
                    1000);
            }

            // Initiating the timer to update dispatch info
            if (this._dispatchValuesUpdateTimer != null)
            {
                this._dispatchValuesUpdateTimer.Dispose();
                this._dispatchValuesUpdateTimer = null;
            }

            // First tick after 1 s, then every _autoCADUpdaterTimerInterval ms. While a chart
            // upload is in progress a tick reschedules itself to fire in 60 s and every 25 s after
            // that. That 25 s period stays after the upload ends, until this method recreates the
            // timer.
            this._dispatchValuesUpdateTimer = new Timer(
                s =>
                    {
                        if (OptiMobileContext.Current.IsChartUploading)
                        {
                            this._dispatchValuesUpdateTimer.Change(60 * 1000, 25 * 1000);
                        }
                        else
                        {
                            this.UpdateDispatchInformationBasedOnParentId();
                        }
                    },
                null,
                1000,
                this._autoCADUpdaterTimerInterval);
        }

        /// <summary>
        /// Refreshes blood products and highlight flags for the current page, then opens a new
        /// validation summary controller wired to this controller's services. _closeChartController
        /// is null until the close-chart view has been opened once.
        /// </summary>
        private void ShowFailedValidationRulesSummary()
        {
            this.LoadTablesforCloseChart();
            ViewModel.UpdateHighlightProperties(strPagedisplayname, currentPageGroup, this.Tables);
            var dataValidationSummaryController = this._lazyLoadDataValidationSummaryController();
            dataValidationSummaryController.ChartController = this;
            dataValidationSummaryController.ChartService = this.ChartService;
            dataValidationSummaryController.CloseChartController = this._closeChartController;
            dataValidationSummaryController.NemsisExportService = this._nemsisExportService;
            dataValidationSummaryController.NemsisService = this._nemsisService;
            // The null-conditional treats a missing CloseChartView like a blank dataset or
            // version. That case takes the else branch, which passes the whole ViewModel and no
            // dataset or version.
            if (!string.IsNullOrWhiteSpace(ViewModel.CloseChartView?.SelectedDataset)
                && !string.IsNullOrWhiteSpace(ViewModel.CloseChartView?.SelectedVersion))
            {
                dataValidationSummaryController.ShowWindow(
                    this.ViewModel.ChartModel,
                    this.Tables,
                    ViewModel.CloseChartView.SelectedDataset,
                    ViewModel.CloseChartView.SelectedVersion);
            }
            else
            {
                dataValidationSummaryController.ShowWindow(this.ViewModel, this.Tables, null, null);
            }
        }

        /// <summary>
        /// Opens a new chat window controller for this chart's id and receiving hospital id on each
        /// call.
        /// </summary>
        private void ShowERMessage()
        {
            this._lazyLoadERMobileChatController().ShowWindow(
                this.ViewModel.ChartDetails.ChartId,
                this.ViewModel.ChartDetails.RecHospId);
        }

        /// <summary>
        /// Syncs the PR_ASSESS_SELECT rows of one TYPE with a semicolon list, using
        /// Tables[PR_ASSESS_SELECT] as a reusable scratch row. Example: cached rows of type gcs
        /// hold A and B, and newValue "B;C" with criteria "GCS" deletes A, keeps B and inserts C.
        /// Type matching ignores case, but value matching does not.
        /// </summary>
        private void SavePRAssess(string newValue, string criteria)
        {
            using (new Tracer("NeuroController-SavePRAssess"))
            {
                // Empty entries are dropped, so "A;;B" yields A and B, and an empty string yields
                // no values. In that last case every cached row of this type is deleted.
                var newValues = newValue.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                // With no cached data yet, nothing is deleted and every new value is inserted.
                if (this.allPrAssessSelectData != null)
                {
                    this.allPrAssessSelectData.Rows.Cast<System.Data.DataRow>().ForEach(
                        r =>
                            {
                                // Deletes a cached row only when its type matches, its value is
                                // absent from the new list and it has a SQL id. The scratch row is
                                // loaded with that id, value and lowercased type before DeleteRow.
                                if (r["TYPE"].ToSafeString().ToUpper() == criteria.ToSafeString().ToUpper()
                                    && newValues.Where(n => n == r["VALUE"].ToSafeString()).Count() == 0
                                    && r[ColumnStringDeclarations.SQL_PR_ASSESS_SELECT_ID] != null)
                                {
                                    this.Tables[TableStringDeclarations.PR_ASSESS_SELECT][ColumnStringDeclarations.SQL_PR_ASSESS_SELECT_ID] =
                                        r[ColumnStringDeclarations.SQL_PR_ASSESS_SELECT_ID];
                                    this.Tables[TableStringDeclarations.PR_ASSESS_SELECT]["VALUE"] = r["VALUE"];
                                    this.Tables[TableStringDeclarations.PR_ASSESS_SELECT]["TYPE"] = criteria.ToLower();
                                    this.ChartService.DeleteRow(
                                        this.Tables[TableStringDeclarations.PR_ASSESS_SELECT],
                                        TableStringDeclarations.PR_ASSESS_SELECT);
                                }
                            });
                }

                newValues.ForEach(
                    v =>
                        {
                            // A value is inserted only if no cached row of the same type already
                            // holds it, so values already saved are not duplicated.
                            if (this.allPrAssessSelectData == null
                                || this.allPrAssessSelectData.Rows.Cast<System.Data.DataRow>().Where(
                                    r => r["TYPE"].ToSafeString().ToUpper() == criteria.ToSafeString().ToUpper()
                                         && r["VALUE"].ToSafeString() == v).Count() == 0)
                            {
                                this.Tables[TableStringDeclarations.PR_ASSESS_SELECT]["VALUE"] = v;
                                this.Tables[TableStringDeclarations.PR_ASSESS_SELECT]["TYPE"] = criteria
                                    .ToLower();
                                // The id is cleared so the scratch row does not carry the id left
                                // there by an earlier delete or insert.
                                this.Tables[TableStringDeclarations.PR_ASSESS_SELECT]
                                        [ColumnStringDeclarations.SQL_PR_ASSESS_SELECT_ID] = null;
                                this.ChartService.InsertRow(
                                    this.Tables[TableStringDeclarations.PR_ASSESS_SELECT],
                                    TableStringDeclarations.PR_ASSESS_SELECT);
                            }
                        });

                // The cache is reloaded for the whole chart so the next call compares against the
                // rows as they are after these deletes and inserts.
                this.allPrAssessSelectData = this.ChartService.GetDataTable(
                    TableStringDeclarations.PR_ASSESS_SELECT,
                    new Dictionary<string, object> { { ColumnStringDeclarations.PRID, ChartDetails.PRID } });
            }
        }
    }
}
