/*
 * Drives the patient-records list screen. It fills the view model's chart list from the chart
 * service and wires the screen's commands. It then opens, deletes, prints, copies as a reverse
 * trip, uploads and opens on the web the checked or selected charts. AttachModel must run before
 * any command, because it sets the model, the parent window and the command bindings that the
 * handlers read. Shared state lives in OptiMobileContext.Current: the open chart windows keyed by
 * view model, the in-progress list, and the per-chart print/upload status.
 * ValidationChartForPrintUpload fills that status, and Print and UploadChart refresh it for open
 * charts before acting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using pelsaZo.Framework;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using pelsaZo.Common;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Common.Logger;
using pelsaZo.Framework.Dynamic;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Data.Metadata;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.UploadChartEngine;
using pelsaZo.Wrappers;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Threading;
using System.Configuration;
using System.Net;
using System.Security.Cryptography;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Web;
using pelsaZo.emsWebApi.gateway;
using System.Windows;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Controller class for PatientRecordModel.
    /// </summary>
    public class PatientRecordController : Controller
    {
        #region Private and internal Members

        /// <summary>
        /// Set by AttachModel; the command handlers read this field, often instead of the model
        /// argument they receive.
        /// </summary>
        private PatientRecordsViewModel _patientRecordModel;
        /// <summary>
        /// Backing field of the ChartService property; every data read, save and delete in this
        /// controller goes through it.
        /// </summary>
        private IChartService chartService;
        private IMessageBoxService _messageBoxService;
        /// <summary>
        /// Factory that builds a chart window controller from loaded chart details; Open(Chart)
        /// calls it once for each chart it opens.
        /// </summary>
        private Func<ChartDetails, ChartController> _lazyLoadChartControllerUsingChartDetails;
        private IMessenger _messenger;
        /// <summary>
        /// Connection used for uploads, obtained in the constructor from the connection manager and
        /// gateway; UploadChart opens it before asking the user and hands it to each handler
        /// repository.
        /// </summary>
        private Communications _communication;
        /// <summary>
        /// Owner window passed to the print preview dialog and to the upload handlers; set by
        /// AttachModel.
        /// </summary>
        IView _parentWindow;
        private Func<PrintPreviewController> _lazyLoadPrintPreviewController;
        /// <summary>
        /// UploadChart calls this once per chart, so each upload's handler repository gets whatever
        /// instance the factory returns at that moment.
        /// </summary>
        private Func<ChartUploadStatusController> _lazyLoadChartUploadStatusController;
        private ChartUploadStatusController _chartUploadStatusController;
        private AuditController _audit;
        /// <summary>
        /// True only while UploadAndSingleSignOn runs its upload; it makes UploadChart rethrow an
        /// upload exception instead of moving on to the next chart.
        /// </summary>
        private bool _uploadSSOflag;
        IGatewayController _gatewayController = null;
        private Func<ERMobileChatController> lazyLoadERMobileChatController;

        #endregion

        #region Events

        /// <summary>
        /// Starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event EventHandler<EventArgs<ChartDetails>> OpenChart = (s, e) => { };

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the services and builds the two web addresses used for sign-on. It publishes the
        /// NEMSIS validation setting to the shared context and then deletes expired charts.
        /// </summary>
        public PatientRecordController(Func<ChartDetails, ChartController> lazyLoadChartControllerUsingChartDetails,
            IChartService chartService, IMessageBoxService messageBoxService, IMessenger messenger,
            IMetadataProvider metadataProvider, AuditController audit, Func<ChartUploadStatusController> lazyLoadChartUploadStatusController,
            Func<PrintPreviewController> lazyLoadPrintPreviewController, Func<ERMobileChatController> lazyLoadERMobileChatController, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            this.chartService = chartService;
            this._messageBoxService = messageBoxService;
            this._lazyLoadChartControllerUsingChartDetails = lazyLoadChartControllerUsingChartDetails;
            this._lazyLoadPrintPreviewController = lazyLoadPrintPreviewController;
            this._messenger = messenger;
            this._audit = audit;
            this._lazyLoadChartUploadStatusController = lazyLoadChartUploadStatusController;
            this._gatewayController = gatewayController;
            this.lazyLoadERMobileChatController = lazyLoadERMobileChatController;
            this._communication = Communications.GetInstanceOfEmsCommunication(connectionManager, _gatewayController);
            string webDomain = System.Configuration.ConfigurationManager.AppSettings["WebDomain"];
            // The sign-on subdomain comes from the MobileSignOnPath app setting and falls back to
            // the chart service when that setting is missing or blank.
            string subDomain = System.Configuration.ConfigurationManager.AppSettings["MobileSignOnPath"]?.ToString();

            if (string.IsNullOrWhiteSpace(subDomain))
            {
                subDomain = ChartService.GetMobileSignOnPath();
            }
            subDomain = subDomain?.Trim();
            // With no subdomain, _fullDomainUrl stays empty and _webPath below becomes a slash
            // followed by the SsoLoginUrl setting. Otherwise _fullDomainUrl is https, the
            // subdomain, a dot and the WebDomain setting.
            _fullDomainUrl = string.IsNullOrWhiteSpace(subDomain) ? string.Empty : buildWebPathUrl(subDomain, webDomain);
            string path = System.Configuration.ConfigurationManager.AppSettings["SsoLoginUrl"]?.ToString();
            // OpenChartLegacy parses _webPath; OpenChartOkta uses only _fullDomainUrl as its base.
            this._webPath = _fullDomainUrl + "/" + path;
            // The validation flag is copied into the shared context here, once per controller
            // construction.
            OptiMobileContext.Current.ValidateNEMSIS = ValidateNEMSISEnabled;
            // Runs the expiration cleanup before any view model is attached, so charts past the
            // limit are already gone when AttachModel first fills the list.
            DeleteExpiredCharts();
        }

        /// <summary>
        /// Joins the https scheme, the subdomain and the web domain with a dot and adds no trailing
        /// slash, so callers add their own separator, as the constructor does with "/".
        /// </summary>
        string buildWebPathUrl(string subDomain, string webDomain)
        {
            string urlScheme = "https";
            return urlScheme + "://" + subDomain + "." + webDomain;
        }

        /// <summary>
        /// Sends a HEAD request with a 15-second timeout and returns true only for 200 OK. A
        /// WebException, which includes timeouts and error status codes, gives false, and any other
        /// success status also gives false.
        /// </summary>
        bool verifyUrlIsReachable(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 15000; // 15 seconds 
            request.Method = "HEAD"; // Get only the header information
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (WebException)
            {
                return false;
            }
        }
        #endregion
        #region Delete after configured reset period

        /// <summary>
        /// Deletes the charts after configured expiration days
        /// </summary>
        public void DeleteExpiredCharts()
        {
            // A limit of zero or less turns expiration off.
            if (ExpirationDays <= 0)
                return;
            // ExpirationDays queries the service and sits inside the lambda, so it is read again
            // for each chart. With 30 days, a chart uploaded 31 days ago falls before the cutoff
            // and is deleted, while one uploaded 29 days ago stays.
            foreach (var expiredCharts in ChartService.GetCharts.Where(c => c.DateUploaded < DateTime.Now.AddDays(-1 * ExpirationDays)))
            {
                // DeleteChart closes any open window of the chart and removes its rows from the
                // related tables before the log and audit entries are written.
                DeleteChart(expiredCharts);
                LogManager.GetLogger(LogType.FILE).Info(string.Format(
                    "Chart # {0} has been deleted from local database.",
                    expiredCharts.ChartId
                ));
                _audit.AddChartDeleteAuditLog("PRID#:" + expiredCharts.ChartId.ToString() + " deleted");
            }
        }




        /// <summary>
        /// Attachs the model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="parentWindow"></param>
        public void AttachModel(PatientRecordsViewModel model, IView parentWindow)
        {
            // Charts is replaced by a new empty collection before UpdateRecords runs, because
            // UpdateRecords clears and refills that collection and calling Clear on null would
            // throw.
            this._parentWindow = parentWindow;
            this._patientRecordModel = model;
            _patientRecordModel.Charts = new ObservableCollection<Chart>();
            UpdateRecords(null);

            // Each command pairs a handler with its CanXxx predicate. The double-click, message
            // and upload-with-sign-on commands get no predicate, so their handlers check the
            // selection themselves.
            this._patientRecordModel.OpenCommand = new RelayCommand<PatientRecordsViewModel>(Open, CanOpen);
            this._patientRecordModel.DeleteCommand = new RelayCommand<PatientRecordsViewModel>(Delete, CanDelete);
            this._patientRecordModel.PrintCommand = new RelayCommand<PatientRecordsViewModel>(Print, CanPrint);
            this._patientRecordModel.ReverseTripCommand = new RelayCommand<PatientRecordsViewModel>(ReverseTrip, CanReverseTrip);
            this._patientRecordModel.UploadCommand = new RelayCommand<PatientRecordsViewModel>(UploadChart, CanUploadChart);
            this._patientRecordModel.DoubleClickCommand = new RelayCommand<PatientRecordsViewModel>(OpenOnDoubleClick);
            this._patientRecordModel.OpenMessageCommand = new RelayCommand<PatientRecordsViewModel>(OpenMessage);
            this._patientRecordModel.UploadCommandSSo = new RelayCommand<PatientRecordsViewModel>(UploadAndSingleSignOn);

            // Listens weakly for view-model property changes so OnSelectAll can follow the
            // select-all box. The messenger registration makes any object message trigger a full
            // list refresh.
            this.AddWeakEventListener(_patientRecordModel, OnSelectAll);
            this._messenger.Register<object>(this, UpdateRecords);
            // Gives every chart not yet tracked a print/upload status, so Print and UploadChart
            // find an entry to test.
            ValidationChartForPrintUpload();
        }
        #endregion Constructor
        #region Dispose

        /// <summary>
        /// Unregistering from the messenger and calling base.Dispose both happen only on an
        /// explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._messenger.Unregister<object>(this);
                base.Dispose(disposing);
            }
        }
        #endregion Dispose

        #region private methods 

        /// <summary>
        /// Updates the records with given chart details.
        /// </summary>
        public void UpdateRecords(object obj)
        {
            (_patientRecordModel.BaseModel.View as Window).Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,
                new Action(() =>
                {
                    // The work runs later on the view window's dispatcher at Render priority, so
                    // the clear and refill happen after UpdateRecords returns. The argument is
                    // ignored, which lets UpdateRecords serve directly as the messenger callback.
                    if (_patientRecordModel != null)
                    {
                        _patientRecordModel.IsSelected = false;
                        _patientRecordModel.Charts.Clear();
                        // ShowLockedCharts is read from the service on each refresh. When it is
                        // on, locked charts stay listed, newest ChartId first, and their
                        // DispatchId is overwritten with a fixed label. When it is off, only
                        // unlocked charts are listed.
                        if (ShowLockedCharts)
                        {
                            chartService.GetCharts.OrderByDescending(c => c.ChartId).ForEach(c =>
                            {
                                if (c.IsLocked)
                                    c.DispatchId = "CHART UPLOADED";

                                _patientRecordModel.Charts.Add(c);
                            });
                        }
                        else
                        {
                            chartService.GetCharts.Where(c => !c.IsLocked).OrderByDescending(c => c.ChartId).ForEach(c =>
                            {
                                _patientRecordModel.Charts.Add(c);
                            });
                        }
                    }
                }));

            // Runs at once, before the queued refill. It reads charts from the service rather than
            // from the view model list, so it does not depend on that refill.
            ValidationChartForPrintUpload();

        }

        /// <summary>
        /// Reacts only to IsSelected: it copies that value onto every chart's IsChecked, then
        /// enables the Open button only when more than one chart is checked. With a single chart
        /// listed, ticking select-all leaves the button disabled; clearing the box leaves no chart
        /// checked, which also disables it.
        /// </summary>
        private void OnSelectAll(object source, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == StringDeclarations.IsSelected)
            {
                _patientRecordModel.Charts.ForEach(c => c.IsChecked = _patientRecordModel.IsSelected);
                if (_patientRecordModel.Charts.Count(c => c.IsChecked) > 1)
                {
                    _patientRecordModel.IsOpenButtonEnabled = true;
                }
                else
                {
                    _patientRecordModel.IsOpenButtonEnabled = false;
                }
            }
        }

        /// <summary>
        /// Open Chart
        /// </summary>
        /// <param name="model"></param>
        private void Open(PatientRecordsViewModel model)
        {
            // The Open button stays disabled while the checked charts are processed. ToList takes
            // a copy of the checked charts, so later changes to the list or to IsChecked do not
            // alter this loop.
            _patientRecordModel.IsOpenButtonEnabled = false;
            List<Chart> charts = null;
            if (model != null)
                charts = model.Charts.Where(c => c.IsChecked).ToList();
            foreach (Chart chart in charts) //Loop here to open charts if multiple (Multiple chart open)
            {
                // A locked chart, or one already marked as Opening, gets the still-loading notice;
                // every other chart goes through the crew check.
                if (chart.IsLocked || CheckChartStatusPending(chart.ChartId))
                {
                    _messageBoxService.ShowOk(StringDeclarations.ChartOpenConfirmation,
                       string.Format("Chart #{0} is still loading. Please wait...", chart.ChartId),
                       CustomDialogIcon.Information);
                }
                else
                { IsValidCrewMember(model, chart); }
            }
            _patientRecordModel.IsOpenButtonEnabled = true;
        }
        /// <summary>
        /// Admins skip the check. Any other user must match one of the first four columns of the
        /// first row that GetCrewMembers returns for the chart. A match opens the chart through
        /// Open(Chart); otherwise a not-a-crew-member notice is shown.
        /// </summary>
        private void IsValidCrewMember(PatientRecordsViewModel model, Chart chart)
        {
            var crew = ChartService.GetCrewMembers(chart.ChartId);
            bool isValid = false;
            if (model.BaseModel.CurrentUser.IsAdmin)
            {
                isValid = true;
            }
            else
            {
                // UserId is cast to int and each crew column is converted with GetInt, so user 17
                // matches a row holding 17 in any of the four positions.
                int curUserId = (int)model.BaseModel.CurrentUser.UserId;
                if (curUserId == crew.Rows[0].ItemArray[0].GetInt() || curUserId == crew.Rows[0].ItemArray[1].GetInt() || curUserId == crew.Rows[0].ItemArray[2].GetInt() || curUserId == crew.Rows[0].ItemArray[3].GetInt())
                {
                    isValid = true;
                }
            }
            if (isValid)
            {
                Open(chart);
            }
            else
            {
                _messageBoxService.ShowOk(StringDeclarations.CrewMembers, "You are not a crew member on the Chart " + chart.ChartId.ToString(), CustomDialogIcon.Information);
            }
        }
        /// <summary>
        /// Picks one outcome in order. A null selection gets the select-a-chart notice and a locked
        /// chart is refused. A chart already open in a window offers to bring that window forward,
        /// and a chart already being opened gets the still-loading notice. Only otherwise is a new
        /// chart window created.
        /// </summary>
        private void Open(Chart selectedChart)
        {
            if (selectedChart != null)
            {
                if (selectedChart.IsLocked)
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, "Uploaded charts cannot be opened",
                        CustomDialogIcon.Information);
                }
                else if (OptiMobileContext.Current.ChartViewModels.Values.Contains(selectedChart.ChartId))
                {
                    // ChartViewModels maps each open chart view model to its chart id, so the id
                    // is found among the values and the window is recovered as the matching key.
                    if (_messageBoxService.ShowOkCancel(StringDeclarations.ChartOpenConfirmation, MessageDeclarations.ChartReopen,
                            CustomDialogIcon.Information) == CustomDialogResult.Ok)
                    {
                        // When no entry matches, FirstOrDefault yields a default pair whose Key is
                        // null. The pattern test then fails and the user is told to wait instead
                        // of a window being activated.
                        if (OptiMobileContext.Current.ChartViewModels.Where(c => c.Value.Compare(selectedChart.ChartId))
                                .FirstOrDefault()
                                .Key is ChartViewModel chartViewModel)
                        {
                            chartViewModel.ActivateWindow();
                        }
                        else
                        {
                            _messageBoxService.ShowOk(StringDeclarations.Information, "Please wait until chart is finished uploading before opening.",
                                CustomDialogIcon.Information);
                        }
                    }
                }
                else if (CheckChartStatusPending(selectedChart.ChartId))
                {
                    _messageBoxService.ShowOk(StringDeclarations.ChartOpenConfirmation,
                        string.Format("Chart #{0} is still loading. Please wait...", selectedChart.ChartId),
                        CustomDialogIcon.Information);
                }
                else
                {
                    // Marks the chart as Opening before its details load, so
                    // CheckChartStatusPending reports it as pending to later open attempts; TryAdd
                    // leaves an existing entry as it is.
                    OptiMobileContext.Current.InProgressChartList.TryAdd(selectedChart.ChartId, ChartStatusType.Opening);
                    ChartDetails chartDetails = null;
                    chartDetails = chartService.GetChartDetails(selectedChart.ChartId);
                    // The details from the service are completed with patient id, location and
                    // receiving hospital taken from the list row before the chart window is shown.
                    chartDetails.PTID = selectedChart.PTID;
                    chartDetails.Location = selectedChart.Location;
                    chartDetails.RecHospId = selectedChart.RecHospId;

                    _lazyLoadChartControllerUsingChartDetails(chartDetails).Show(true);
                }
            }
            else
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.SelectChart,
                    CustomDialogIcon.Information);
            }
        }
        /// <summary>
        /// True only when the shared in-progress list holds the chart id with status Opening; any
        /// other status, or no entry, counts as not pending.
        /// </summary>
        private bool CheckChartStatusPending(decimal chartId)
        {
            if (OptiMobileContext.Current.InProgressChartList.ContainsKey(chartId) && OptiMobileContext.Current.InProgressChartList.TryGetValue(chartId, out object chartStatus)
                && (ChartStatusType)chartStatus == ChartStatusType.Opening)
            {
                return true;
            }
            return false;
        }
        private void OpenOnDoubleClick(PatientRecordsViewModel model)
        {
            // Acts on SelectedChart, not on the checked boxes. With no selection it calls
            // Open(null) only to show the select-a-chart notice. With a selection it uses the same
            // crew check as the Open command, but without the locked and pending pre-checks that
            // Open(model) does.
            Chart selectedChart = null;
            if (_patientRecordModel != null)
                selectedChart = _patientRecordModel.SelectedChart;
            if (selectedChart == null)
            {
                Open(selectedChart);
                return;
            }
            IsValidCrewMember(_patientRecordModel, selectedChart);
        }
        private void OpenMessage(PatientRecordsViewModel model)
        {
            // Opens the chat window for the selected chart's id and receiving hospital; with no
            // model or no selection it does nothing.
            Chart selectedChart = null;
            if (_patientRecordModel != null && _patientRecordModel.SelectedChart != null)
            {
                selectedChart = _patientRecordModel.SelectedChart;
                lazyLoadERMobileChatController().ShowWindow(selectedChart.ChartId, selectedChart.RecHospId);
            }
        }

        /// <summary>
        /// Determines whether this instance [can open] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns><c>true</c> if this instance [can open] the specified model; otherwise, <c>false</c>.</returns>
        private bool CanOpen(PatientRecordsViewModel model)
        {
            // Enabled while at least one checked chart is unlocked, so checking only locked charts
            // disables Open.
            if (model != null)
            {
                if (model.Charts.Count(c => c.IsChecked && !c.IsLocked) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Deletes the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        private void Delete(PatientRecordsViewModel model)
        {
            // Repeats the CanDelete test so the handler also behaves when invoked with nothing
            // checked, showing the select-a-chart notice instead.
            if (!CanDelete(model))
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.SelectChart, CustomDialogIcon.Information);
                return;
            }
            string deleteText = string.Empty;
            // The confirmation dialog returns the typed text through the ref argument; Cancel
            // stops before that text is examined.
            if (_messageBoxService.ShowOkCancelWithText(StringDeclarations.DeleteConfirmation, MessageDeclarations.DeleteChart, CustomDialogIcon.Warning, ref deleteText) == CustomDialogResult.Cancel)
            {
                return;
            }

            // The typed text must equal DELETE exactly, including case. "delete", an empty box or
            // added spaces leave the charts untouched.
            if (deleteText.ToSafeString() != "DELETE")
            {
                _messageBoxService.ShowMessage("Correct answer not provided. Chart(s) has not been deleted.");
                return;
            }

            // ProcessDeletingChart works on the controller's own model rather than the argument
            // and removes the deleted rows from it; UpdateRecords then reloads the list from the
            // service.
            Cursor.Current = Cursors.WaitCursor;
            ProcessDeletingChart(_patientRecordModel);
            UpdateRecords(null);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Returns the first checked chart in list order, or null when none is checked;
        /// ProcessDeletingChart uses it as its loop condition.
        /// </summary>
        private Chart GetCheckedChart(PatientRecordsViewModel model)
        {
            foreach (Chart chart in model.Charts)
            {
                if (chart.IsChecked)
                {
                    return chart;
                }
            }
            return null;
        }

        /// <summary>
        /// Determines whether this instance [can delete] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can delete] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDelete(PatientRecordsViewModel model)
        {
            // Any checked chart, locked or not, can be deleted.
            if (model != null)
            {
                if (model.Charts.Count(c => c.IsChecked) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Prints the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        private void Print(PatientRecordsViewModel model)
        {
            // Needs at least one checked chart; otherwise it shows the select-a-chart notice. Each
            // checked chart is printed in turn through a modal preview while the other chart
            // windows are hidden. The finally block restores the connection, windows and flags and
            // unchecks every chart, even after an error.
            if (model != null)
            {
                if (model.Charts.Count(c => c.IsChecked) > 0)
                {
                    try
                    {
                        // Refreshes the status of every chart open in a window: 2 when its window
                        // shows highlighting, 0 otherwise. This overwrites what
                        // ValidationChartForPrintUpload stored for those charts.
                        OptiMobileContext.Current.ChartViewModels.ForEach(c => OptiMobileContext.Current.ChartsPrintUploadStatus[Convert.ToInt32(c.Value)] = ((ChartViewModel)c.Key).IsHighlight ? 2 : 0);
                        model.Charts.Where(c => c.IsChecked).ForEach(u =>
                        {
                            // A chart with status 2 prints only if the user answers Yes to the
                            // incomplete-chart question; any other status prints without asking.
                            // Status 2 with No skips that chart, and the loop moves on to the next
                            // checked chart.
                            if ((OptiMobileContext.Current.ChartsPrintUploadStatus[(int)u.ChartId] == 2 &&
                                 _messageBoxService.ShowYesNo(StringDeclarations.Information,
                                     $"Chart #{u.ChartId} is incomplete. \nDo you want to continue?",
                                     CustomDialogIcon.Information) == CustomDialogResult.Yes) || OptiMobileContext.Current.ChartsPrintUploadStatus[(int) u.ChartId] != 2)
                            {
                                OptiMobileContext.Current.IsChartUploading = true;

                                // To stop Database is locked exception
                                chartService.CloseConnection();

                                // The printed chart's own window is closed, with IsInvokeRequired
                                // set first. Every other open chart window is hidden and flagged
                                // as uploading for the length of the preview.
                                if (OptiMobileContext.Current.ChartViewModels
                                        .Where(c => c.Value.Compare(u.ChartId)).FirstOrDefault().Key is ChartViewModel
                                    chartViewModel)
                                {
                                    chartViewModel.IsInvokeRequired = true;
                                    chartViewModel.Close();
                                }

                                OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(m =>
                                {
                                    // The stored chart id of each open window is compared with the
                                    // printed chart, so only the other windows are hidden.
                                    if (OptiMobileContext.Current.ChartViewModels[m].GetDecimal() != u.ChartId)
                                    {
                                        m.ShowHide(false);
                                        m.IsChartUploading = true;
                                    }
                                });
                                Exception exception = null;
                                // ShowDialog blocks until the preview closes, so the checked
                                // charts print one after another.
                                _lazyLoadPrintPreviewController().ShowDialog(ChartService, (int) u.ChartId, _parentWindow, exception,
                                    _messageBoxService, $"Chart #{u.ChartId}");
                                if (exception != null)
                                    throw exception;
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any exception ends the whole print loop: its message is shown and the
                        // remaining checked charts are not printed.
                        Cursor.Current = Cursors.Default;
                        _messageBoxService.ShowOk(StringDeclarations.Information, ex.Message,
                            CustomDialogIcon.Information);
                    }
                    finally
                    {
                        //Opening the Closed connection to enable when chart is not uploaded (Patient Records Screen)

                        chartService.OpenConnection();

                        // Every chart window is shown again and its uploading flag cleared,
                        // whether or not it was hidden above.
                        Cursor.Current = Cursors.Default;
                        OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(m => { m.ShowHide(true);
                            m.IsChartUploading = false;
                        });
                        OptiMobileContext.Current.IsChartUploading = false;

                        // Unchecks every chart in the list, not only the printed ones, so no
                        // selection remains after printing.
                        model.Charts.ForEach(c => c.IsChecked = false);
                    }
                    return;
                }
            }
            _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.SelectChart,
                CustomDialogIcon.Information);
        }

        /// <summary>
        /// Determines whether this instance [can print] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can print] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanPrint(PatientRecordsViewModel model)
        {
            // Same rule as CanDelete: any checked chart, locked or not.
            if (model != null)
            {
                if (model.Charts.Count(c => c.IsChecked) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverses/Reverts the trip .
        /// </summary>
        /// <param name="model">The model.</param>
        private void ReverseTrip(PatientRecordsViewModel model)
        {
            // Works on SelectedChart, while CanReverseTrip tests the check boxes; a null or locked
            // selection does nothing.
            if (model.SelectedChart != null && !model.SelectedChart.IsLocked)
            {
                CreateReverseTrip(model.SelectedChart);
            }
        }


        /// <summary>
        /// Creates the reverse trip for the given chart.
        /// </summary>
        /// <param name="sourceChart">The source chart.</param>
        private void CreateReverseTrip(Chart sourceChart)
        {
            // Copies the chart into a new chart for the opposite direction. The PR_MAIN row is
            // copied first to obtain the new PRID. Every other table in tablesToBeCopied is then
            // copied with its rows pointed at that PRID, and finally the list is reloaded and the
            // new chart opened.
            decimal currentPRID = sourceChart.ChartId;
            decimal newPRID = 0;
            DataTable prMainSourceData = chartService.GetDataTable(StringDeclarations.PR_MAIN, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, currentPRID } });

            foreach (DataRow reverseSourceRow in prMainSourceData.Rows)
            {
                // Takes the first entry of tablesToBeCopied, the PR_MAIN pair declared first, so
                // pair.Value is PR_MAIN's identity column.
                KeyValuePair<string, string> pair = tablesToBeCopied.ElementAt(0);
                TableRow destinationRow = CopyRowData(pair, prMainSourceData, reverseSourceRow);
                // Clearing the identity column and PRID makes the first save insert a new row. The
                // new PRID is then read back from the same row object, so this relies on the save
                // filling it in.
                destinationRow[pair.Value] = null;
                destinationRow[ColumnStringDeclarations.PRID] = null;
                chartService.SaveTableRow(destinationRow, destinationRow.TableName, pair.Value, ColumnStringDeclarations.PRID);
                newPRID = destinationRow[ColumnStringDeclarations.PRID].GetDecimal();
                // Reloads the saved row so the second save works on stored values. PARENT_PRID
                // becomes the new chart's own PRID. A remaining dispatch time keeps only its date,
                // so 14:35 becomes 00:00 of the same day, and EVTEZA_PRID is cleared so the copy
                // carries no server id from the source.
                destinationRow = chartService.GetTableRow(StringDeclarations.PR_MAIN,
                    new Dictionary<string, object> { { ColumnStringDeclarations.PRID, newPRID } });

                destinationRow[ColumnStringDeclarations.PARENT_PRID] = destinationRow[ColumnStringDeclarations.PRID];
                DateTime? dtDisp = destinationRow[DefaultChartUIControls.DT_DISP].SafeConvert<DateTime?>();
                if (dtDisp != null) destinationRow[DefaultChartUIControls.DT_DISP] = dtDisp.Value.Date;

                destinationRow[ColumnStringDeclarations.EVTEZA_PRID] = null;
                chartService.SaveTableRow(destinationRow, destinationRow.TableName, pair.Value, string.Empty);
            }

            // Every other table is copied row by row onto newPRID; PR_MAIN is skipped here because
            // the loop above already copied it.
            tablesToBeCopied.ForEach(pair =>
            {
                if (!pair.Key.Equals(StringDeclarations.PR_MAIN))
                {
                    DataTable sourceData = chartService.GetDataTable(pair.Key, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, currentPRID } });
                    foreach (DataRow row in sourceData.Rows)
                    {
                        TableRow destination = CopyRowData(pair, sourceData, row);
                        // The identity column is cleared so each copied row gets a new id.
                        // PR_PAYMENT, listed with no identity column, is not saved as a row;
                        // InsertPaymentDetails receives only its primary pay method.
                        destination[pair.Value] = null;
                        destination[ColumnStringDeclarations.PRID] = newPRID;
                        if (pair.Key.Equals(StringDeclarations.PR_PAYMENT))
                        {
                            chartService.InsertPaymentDetails(newPRID, destination[StringDeclarations.PRIMARY_PAYMETHOD]);
                        }
                        else if (!string.IsNullOrEmpty(destination.IdentityColumn)
                            && destination.IdentityColumn.Equals(pair.Value, StringComparison.InvariantCultureIgnoreCase))
                            chartService.SaveTableRow(destination, destination.TableName, pair.Value, pair.Value);
                        else
                            chartService.SaveTableRow(destination, destination.TableName, pair.Value, string.Empty);
                    }
                }
            });
            // Refills the list directly with locked charts included and labelled as in
            // UpdateRecords, regardless of ShowLockedCharts, so the new chart can be found in it.
            _patientRecordModel.Charts.Clear();

            chartService.GetCharts.OrderByDescending(c => c.ChartId).ForEach(c =>
            {
                if (c.IsLocked)
                    c.DispatchId = "CHART UPLOADED";

                _patientRecordModel.Charts.Add(c);
            });
            // Opens through Open(Chart) directly, without the crew check used by the Open command;
            // if newPRID is missing from the list, Open receives null and shows the select-a-chart
            // notice.
            Chart reversedChart = _patientRecordModel.Charts.Where(c => c.ChartId == newPRID).FirstOrDefault();
            Open(reversedChart);
        }

        /// <summary>
        /// Starts from a blank row of the same table and fills it column by column from the source
        /// row, with rules chosen by table. PR_MAIN skips columnsNotToBeCopied, swaps the referring
        /// and receiving pairs and resets lock and creation fields. PR_ADDRESS and PR_PAPERWORK
        /// flip a direction code, PT_BILLING moves one column under another name, and other tables
        /// copy as they are.
        /// </summary>
        private TableRow CopyRowData(KeyValuePair<string, string> pair, DataTable dataTable, DataRow dataRow)
        {

            TableRow destination = chartService.GetBlankTableRow(pair.Key);
            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                // The lookup upper-cases the column name, so the keys of columnsNotToBeCopied must
                // be upper case to match.
                if (pair.Key.Equals(StringDeclarations.PR_MAIN))
                {
                    if (!columnsNotToBeCopied.ContainsKey(dataColumn.ColumnName.ToUpper()))
                    {
                        destination[dataColumn.ColumnName] = dataRow[dataColumn.ColumnName];

                        // Referring and receiving fields are exchanged: each destination field
                        // takes the source's opposite field, so the new REF_ID holds the old
                        // REC_ID and the new REC_ID the old REF_ID. These columns are in
                        // columnsNotToBeCopied, so they reach the copy only in swapped form.
                        destination[StringDeclarations.REF_ID] = dataRow[StringDeclarations.REC_ID];
                        destination[StringDeclarations.REC_ID] = dataRow[StringDeclarations.REF_ID];

                        destination[StringDeclarations.REC_TYPE] = dataRow[StringDeclarations.REF_TYPE];
                        destination[StringDeclarations.REF_TYPE] = dataRow[StringDeclarations.REC_TYPE];

                        destination[StringDeclarations.SCENEGRID] = dataRow[StringDeclarations.DESTGRID];
                        destination[StringDeclarations.DESTGRID] = dataRow[StringDeclarations.SCENEGRID];

                        destination[StringDeclarations.SCENEGPS] = dataRow[StringDeclarations.DESTGPS];
                        destination[StringDeclarations.DESTGPS] = dataRow[StringDeclarations.SCENEGPS];

                        destination[StringDeclarations.REF_MODE] = dataRow[StringDeclarations.REC_MODE];
                        destination[StringDeclarations.REC_MODE] = dataRow[StringDeclarations.REF_MODE];

                        destination[StringDeclarations.REF_RN] = dataRow[StringDeclarations.REC_RN];
                        destination[StringDeclarations.REC_RN] = dataRow[StringDeclarations.REF_RN];

                        // Time columns listed in dateFields are cleared, so the reverse trip
                        // starts with none of the source's times.
                        if (dateFields.Contains(dataColumn.ColumnName))
                        {
                            destination[dataColumn.ColumnName] = null;
                        }

                        // Lock fields are reset and the creation fields set to now and the current
                        // user, so the copy starts unlocked and owned by whoever made it.
                        destination[StringDeclarations.LOCKLEVEL] = 0;
                        destination[StringDeclarations.CREATED_WHEN] = DateTime.Now;
                        destination[StringDeclarations.CREATED_BY] = OptiMobileContext.Current.CurrentUser.UserId;
                        destination[StringDeclarations.LOCKLEVEL_LEVEL] = StringDeclarations.S;
                        destination[StringDeclarations.SOURCE] = 3;
                    }
                }
                else if (pair.Key.Equals(StringDeclarations.PR_ADDRESS) && dataColumn.ColumnName.Equals(StringDeclarations.REFREC))
                {
                    // REFREC values 1 and 2 are swapped; any other value, null included, is not
                    // written, so the column keeps what the blank row holds.
                    if (dataRow[dataColumn.ColumnName].GetDecimal() == 1)
                    {
                        destination[dataColumn.ColumnName] = 2;
                    }
                    else if (dataRow[dataColumn.ColumnName].GetDecimal() == 2)
                    {
                        destination[dataColumn.ColumnName] = 1;
                    }
                }
                else if (pair.Key.Equals(StringDeclarations.PR_PAPERWORK) && dataColumn.ColumnName.Equals(StringDeclarations.LOC_TYPE))
                {
                    // LOC_TYPE values C and F are swapped and other values leave the blank row's
                    // value. Equals compares the cell object with the string, so a cell that is
                    // not a string never matches.
                    if (dataRow[dataColumn.ColumnName].Equals(StringDeclarations.C))
                    {
                        destination[dataColumn.ColumnName] = StringDeclarations.F;
                    }
                    else if (dataRow[dataColumn.ColumnName].Equals(StringDeclarations.F))
                    {
                        destination[dataColumn.ColumnName] = StringDeclarations.C;
                    }
                }
                else if (pair.Key.Equals(StringDeclarations.PT_BILLING) && dataColumn.ColumnName.Equals(StringDeclarations.priority))
                {
                    // The source priority column's value is stored under
                    // ColumnStringDeclarations.PRIORITY rather than under the source column's own
                    // name.
                    destination[ColumnStringDeclarations.PRIORITY] = dataRow[dataColumn.ColumnName];
                }
                else
                {
                    destination[dataColumn.ColumnName] = dataRow[dataColumn.ColumnName];
                }

            }


            return destination;
        }
        /// <summary>
        /// Determines whether this instance [can reverse trip] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can reverse trip] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanReverseTrip(PatientRecordsViewModel model)
        {
            if (model != null)
            {
                // Requires exactly one checked chart and that it is unlocked; two checked charts,
                // or one locked one, disable the command.
                if (model.Charts.Count(c => c.IsChecked) == 1 && !model.Charts.First(c => c.IsChecked).IsLocked)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion private methods
     
        #region Upload
        /// <summary>
        /// Protected access to the same chartService field; assigning it changes the service every
        /// method here uses.
        /// </summary>
        protected IChartService ChartService
        {
            get { return chartService; }
            set { chartService = value; }
        }

        /// <summary>
        /// get the value of Expiration days.
        /// </summary>
        public int ExpirationDays
        {
            // Not cached: every read asks the chart service again.
            get
            {
                return chartService.GetExpirationDays();
            }
        }
        /// <summary>
        /// get the value of showLockedCharts flag
        /// </summary>
        public bool ShowLockedCharts
        {
            get
            {
                // Read on every UpdateRecords refresh.
                return chartService.GetShowLockedCharts();
            }
        }
        /// <summary>
        /// get the value of keepCharts flag.
        /// </summary>
        public bool KeepCharts
        {
            get
            {
                // Read after each chart's upload to choose between locking and deleting the
                // successful charts.
                return chartService.GetKeepCharts();
            }
        }
        /// <summary>
        /// get the value of validateNEMSIS flag
        /// </summary>
        public bool ValidateNEMSISEnabled
        {
            get
            {
                // Read once, in the constructor, to fill the shared ValidateNEMSIS flag.
                return chartService.GetNEMSISValidationEnabled();
            }
        }

        /// <summary>
        /// Looks in app settings first, then in the first row of the SERVICE_MDT_CONFIG table. At
        /// each step a value that parses as int comes back as a boxed int and any other non-empty
        /// text as a string, so "30" gives 30 and "Yes" gives "Yes". Null comes back only when both
        /// places are empty.
        /// </summary>
        private object GetConfigurationSetting(string appConfigName, string serviceColumnName)
        {
            string settingValue = ConfigurationManager.AppSettings.Get(appConfigName);
            if (!string.IsNullOrEmpty(settingValue))
            {
                if (int.TryParse(settingValue, out int intValue))
                {
                    return intValue;
                }
                return settingValue;
            }

            settingValue = DataContext.Current.Query(TableStringDeclarations.SERVICE_MDT_CONFIG).Select(new string[] { serviceColumnName }).AsRows()
                .FirstOrDefault()[serviceColumnName].ToSafeString();
            if (!string.IsNullOrEmpty(settingValue))
            {
                if (int.TryParse(settingValue, out int intValue))
                {
                    return intValue;
                }
                return settingValue;
            }
            return null;
        }

        /// <summary>
        /// Upload Chatview Model.
        /// </summary>
        private void UploadChart(PatientRecordsViewModel model)
        {
            // do not upload if there's no data available.
            if (this._patientRecordModel == null) return;

            // check connection.
            if (!this._communication.OpenConnection())
            {
                // The connection is opened before the user is asked, so an off-line device gets
                // the not-available message without a confirmation prompt.
                this._messageBoxService.ShowOk(StringDeclarations.Information,
                                  "evteZa is not available to receive your chart, you may be off-line, please try again later.", CustomDialogIcon.Information);
                return;
            }

            // let user choose if he wants to upload or not.
            if (this._messageBoxService.ShowOkCancel(StringDeclarations.Information, MessageDeclarations.UploadDeleteConfirmation, CustomDialogIcon.Information) == CustomDialogResult.Cancel)
            {
                return;
            }

            // Only checked, unlocked charts are uploaded; locked ones are ignored even when
            // checked.
            Chart[] selectedChartsCollection = _patientRecordModel.Charts.Where(c => c.IsChecked && !c.IsLocked).ToArray();

            // If any selected chart is open in a window, the user must agree to have those windows
            // closed; answering No cancels the whole upload.
            if (OptiMobileContext.Current.ChartViewModels.Where(u => selectedChartsCollection.Where(ch => ch.ChartId == Convert.ToDecimal(u.Value)).Count() > 0).Count() > 0 &&
                this._messageBoxService.ShowYesNo(StringDeclarations.Information, MessageDeclarations.UploadDeleteOpenChartMessage, CustomDialogIcon.Information) == CustomDialogResult.No)
            {
                return;
            }
            selectedChartsCollection.ForEach(s => //Close the opened charts if selected for memory realease.
            {
                if (OptiMobileContext.Current.ChartViewModels
                        .Where(c => c.Value.Compare(s.ChartId)).FirstOrDefault().Key is ChartViewModel chartViewModel)
                {
                    chartViewModel.IsInvokeRequired = true;
                    chartViewModel.Close();
                }
            });

            // The selection is read again after the windows are closed, so it reflects the list as
            // it stands now.
            selectedChartsCollection = _patientRecordModel.Charts.Where(c => c.IsChecked && !c.IsLocked).ToArray();

            ObservableCollection<Chart> uploadedCharts = new ObservableCollection<Chart>();
            ObservableCollection<Chart> failedCharts = new ObservableCollection<Chart>();
            Cursor.Current = Cursors.WaitCursor;

            foreach (Chart chart in selectedChartsCollection)
            {
                OptiMobileContext.Current.ChartViewModels.ForEach(c =>
                    OptiMobileContext.Current.ChartsPrintUploadStatus[Convert.ToInt32(c.Value)] = ((ChartViewModel)c.Key).IsHighlight ? 2 : 0); // 2- InComplete and 0- Complete
                // When no statuses exist at all, the full validation pass fills them. Otherwise
                // charts without an open window keep whatever status was stored for them earlier.
                if (OptiMobileContext.Current.ChartsPrintUploadStatus.Count == 0)
                {
                    ValidationChartForPrintUpload();
                }

                // A fresh handler repository and upload engine are built for every chart, each
                // with a status controller taken from the factory.
                var handlerRepository = new HandlerRepository(_lazyLoadChartUploadStatusController(), chartService, LogManager.GetLogger(LogType.FILE), _messageBoxService,
                    _communication);

                var uploadChartEngine = new UploadChartEngine.UploadChartEngine(new UploadChartConfiguration { Handlers = UploadChartConfiguration.GetUploadHandlers(handlerRepository) });

                try
                {
                    
                    HandlerConfiguration configuration = new HandlerConfiguration
                    {
                        Chart = chart,
                        LocalPrid = (int)chart.ChartId,
                        ParentWindow = _parentWindow
                    };
                    // UploadSuccess decides whether the chart joins the uploaded or the failed
                    // list; an exception also counts as a failure.
                    if (uploadChartEngine.Upload(configuration).UploadSuccess)
                    {
                        uploadedCharts.Add(chart);
                    }
                    else
                    {
                        failedCharts.Add(chart);
                    }
                }
                catch (Exception ex)
                {
                    Cursor.Current = Cursors.Default;
                    _messageBoxService.ShowOk(StringDeclarations.Information, ex.Message,
                    CustomDialogIcon.Information);
                    failedCharts.Add(chart);
                    // During upload-and-sign-on the exception is rethrown after the chart is
                    // marked failed, so no further charts are tried, though the finally block
                    // below still runs first.
                    if (_uploadSSOflag)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Runs after every chart, success or failure. It reopens the connection,
                    // relinks failed charts and restores the windows. It then locks or deletes
                    // successful charts according to KeepCharts, flags partial uploads and
                    // refreshes the list.
                    chartService.OpenConnection();
                    foreach (Chart failedChart in failedCharts)
                    {
                        var dict = new Dictionary<string, object>
                        {
                            { ColumnStringDeclarations.PRID, failedChart.ChartId }
                        };
                        // A failed chart whose EVTEZA_PRID is positive and differs from its local
                        // id already has a server id, so its local records move to that id. Local
                        // chart 12 with EVTEZA_PRID 5031 becomes chart 5031.
                        int prId = Convert.ToInt32(chartService.GetTableRow(TableStringDeclarations.PR_MAIN, dict)["EVTEZA_PRID"]);
                        if (prId > 0 && prId != (int)failedChart.ChartId)
                            communicationNewEmsChartIdEvent(_messenger, chartService, failedChart, prId);
                    }

                    OptiMobileContext.Current.ChartViewModels.Keys.Cast<ChartViewModel>().ForEach(m =>
                    {
                        m.ShowHide(true);
                        m.IsChartUploading = false;
                    });
                    OptiMobileContext.Current.IsChartUploading = false;
                    // With KeepCharts off, successful charts are deleted locally and the uploaded
                    // list emptied; with it on, they are locked and stay listed as uploaded.
                    if (!KeepCharts)
                    {
                        DeleteCharts(uploadedCharts);
                        uploadedCharts.Clear();
                    }
                    else
                    {
                        LockCharts(uploadedCharts);
                    }
                    // Receives the failed charts; those that already hold a server id are marked
                    // partial.
                    UpdateFailedChartStatus(failedCharts);
                    UpdateRecords(null);
                }
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Locks the uploaded charts.
        /// </summary>
        /// <param name="uploadedCharts">The uploaded charts.</param>
        private void LockCharts(ObservableCollection<Chart> uploadedCharts)
        {
            // For each uploaded chart it closes the window, locks the chart in the store, marks
            // the list item locked and unchecked, and writes a log and an audit entry. An
            // exception stops the remaining charts and its message is shown.
            try
            {
                uploadedCharts.ForEach(ch =>
                {
                    if (OptiMobileContext.Current.ChartViewModels
                            .Where(c => c.Value
                                .Compare(ch.ChartId)).FirstOrDefault().Key is ChartViewModel vm)
                    {
                        vm.IsInvokeRequired = true;
                        vm.Close();
                    }

                    chartService.LockChart(ch.ChartId);
                    ch.IsLocked = true;

                    ch.IsChecked = false;

                    LogManager.GetLogger(LogType.FILE).Info(string.Format(
                        "Chart # {0} has been locked after successful upload.",
                        ch.ChartId
                    ));
                    _audit.AddChartDeleteAuditLog("PRID#:" + ch.ChartId.ToString() + " Uploaded and locked");
                });
                // If this changes IsSelected, the weak listener runs OnSelectAll, which sets every
                // chart's IsChecked to false.
                _patientRecordModel.IsSelected = false;
            }
            catch (Exception err)
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, err.Message,
                CustomDialogIcon.Information);
            }
        }

        /// <summary>
        /// Moves a local chart to its server-assigned id. It records the parent link, rewrites PRID
        /// in every metadata table that has a PRID column and moves the print/upload status entry
        /// to the new key. It then changes the Chart object's id, reloads the cached PR_MAIN table
        /// and refreshes the list.
        /// </summary>
        private void communicationNewEmsChartIdEvent(IMessenger messenger, IChartService iChartService, Chart chart, int prId)
        {
            iChartService.UpdateParentPrId(Convert.ToInt32(chart.ChartId), prId);

            // Column names are matched ignoring case, and table names are upper-cased before the
            // update.
            OptiMobileContext.Current.MetadataTables.Where(tab => tab.IsTable).ForEach(
                t => { if (t.Columns.Exists(c => c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase))) { iChartService.UpdatePrId( t.TableName.ToUpper(), (int)chart.ChartId, prId); } });

            // The status keeps its value under the new key. If old id 12 held 2 and the new id is
            // 5031, the dictionary ends with 5031 mapped to 2 and no entry for 12. The lock is
            // held only for that move.
            if (OptiMobileContext.Current.ChartsPrintUploadStatus.Where(c => c.Key == (int)chart.ChartId).Count() > 0)
            {
                lock (OptiMobileContext.Current.ChartsPrintUploadStatus)
                {
                    KeyValuePair<int, int> chartsPrintUploadStatusItem =
                        OptiMobileContext.Current.ChartsPrintUploadStatus.FirstOrDefault(c => c.Key == (int)chart.ChartId);
                    OptiMobileContext.Current.ChartsPrintUploadStatus.Remove(chartsPrintUploadStatusItem.Key);
                    OptiMobileContext.Current.ChartsPrintUploadStatus[prId] = chartsPrintUploadStatusItem.Value;
                }
            }

            // Changing ChartId on the list item keeps it matching the renumbered rows for the rest
            // of UploadChart.
            chart.ChartId = prId;
            OptiMobileContext.Current.PrMainDataTable = iChartService.GetDataTable(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>()); //we need to update the tablet memory with updated prid 
            UpdateRecords(null);
        }

        /// <summary>
        /// For each chart given, UploadChart's failed charts, PARTIAL_CHART is set to 1 when its
        /// PR_MAIN row already has a positive EVTEZA_PRID; other charts are left unchanged.
        /// </summary>
        private void UpdateFailedChartStatus(ObservableCollection<Chart> uploadedCharts)
        {
            uploadedCharts.ForEach(ch =>
            {
                var tableRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, new Dictionary<string, object>()
                {
                    {ColumnStringDeclarations.PRID, ch.ChartId}
                });
                if (tableRow["EVTEZA_PRID"].GetDecimal() > 0)
                {
                    tableRow["PARTIAL_CHART"] = 1;
                    chartService.SaveTableRow(tableRow, TableStringDeclarations.PR_MAIN, tableRow.IdentityColumn);
                }
            });
        }

        /// <summary>
        /// Deletes the uploaded charts.
        /// </summary>
        /// <param name="uploadedCharts">The uploaded charts.</param>
        public void DeleteCharts(ObservableCollection<Chart> uploadedCharts)
        {
            // Deletes each uploaded chart locally with a log and an audit entry; the first
            // exception stops the rest and its message is shown.
            try
            {
                uploadedCharts.ForEach(ch =>
                {
                    DeleteChart(ch);

                    LogManager.GetLogger(LogType.FILE).Info(string.Format(
                        "Chart # {0} has been deleted from local database after successful upload.",
                        ch.ChartId
                    ));
                    _audit.AddChartDeleteAuditLog("PRID#:" + ch.ChartId.ToString() + " Uploaded and deleted");
                });
            }
            catch (Exception err)
            {
                _messageBoxService.ShowOk(StringDeclarations.Information, err.Message,
                CustomDialogIcon.Information);
            }
        }


        /// <summary>
        /// Closes the chart's window, records its parent link when it has a server id and deletes
        /// its PR_MAIN row. It then walks every metadata table, deleting the chart's rows by PRID
        /// or the patient's rows by PTID. Tables with neither column are left as they are.
        /// </summary>
        private void DeleteChart(Chart ch)
        {
            if (OptiMobileContext.Current.ChartViewModels
                    .Where(c => c.Value
                        .Compare(ch.ChartId)).FirstOrDefault().Key is ChartViewModel vm)
            {
                vm.IsInvokeRequired = true;
                vm.Close();
            }

            var dicPrimary = new Dictionary<string, object>()
            {
                {ColumnStringDeclarations.PRID, ch.ChartId}
            };
            TableRow prMainRow = chartService.GetTableRow(TableStringDeclarations.PR_MAIN, dicPrimary);

            // UpdateParentPrId receives the local and server ids, so a chart with EVTEZA_PRID 5031
            // is linked to 5031 before its rows are removed.
            if (prMainRow != null && prMainRow["EVTEZA_PRID"].GetDecimal() > 0)
            {
                chartService.UpdateParentPrId(Convert.ToInt32(ch.ChartId), Convert.ToInt32(prMainRow["EVTEZA_PRID"].GetDecimal()));
            }
            chartService.DeleteRow(TableStringDeclarations.PR_MAIN, " " + ColumnStringDeclarations.PRID + " = " + ch.ChartId);
            // hard delete associated records in other chart tables

            OptiMobileContext.Current.MetadataTables?
                .Where(tab => tab.IsTable).ForEach(
                    t =>
                    {
                        // A table with a PRID column is cleared by PRID unless its upper-cased
                        // name is in TablesToDeleteOverridePrid. Override tables, and tables
                        // without PRID, fall through to the PTID branch.
                        if (t.Columns.Exists(c =>
                            c.ColumnName.Equals(ColumnStringDeclarations.PRID, StringComparison.InvariantCultureIgnoreCase)) &&
                            !OptiMobileContext.Current.TablesToDeleteOverridePrid.Contains(t.TableName.ToUpper()))
                        {
                            // normal prid delete.
                            chartService.DeleteRow(t.TableName, " " + ColumnStringDeclarations.PRID + " = " + ch.ChartId);
                        }
                        else if (t.Columns.Exists(c =>
                          c.ColumnName.Equals(ColumnStringDeclarations.PTID, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // ptid prid delete.
                            if (OptiMobileContext.Current.TablesToDeleteRelatedToPtid.Select(s => s.ToUpper())
                                .Contains(t.TableName.ToUpper()))
                            {
                                // For tables in TablesToDeleteRelatedToPtid, patient rows stay
                                // while GetPatientChartCount still reports charts for the patient,
                                // a check made after this chart's PR_MAIN row is gone. Other PTID
                                // tables lose the patient's rows unconditionally.
                                if (chartService.GetPatientChartCount(ch.PTID) > 0)
                                {
                                    // no delete, keep record around if patient is being used.
                                }
                                else
                                {
                                    chartService.DeleteRow(t.TableName, " " + ColumnStringDeclarations.PTID + " = " + ch.PTID);
                                }
                            }
                            else
                            {
                                chartService.DeleteRow(t.TableName, " " + ColumnStringDeclarations.PTID + " = " + ch.PTID);
                            }
                        }
                    });
        }

        /// <summary>
        /// Processes the deleting chart.
        /// </summary>
        /// <param name="model"></param>
        public void ProcessDeletingChart(PatientRecordsViewModel model)
        {
            // Deletes checked charts one at a time. Removing each from model.Charts is what lets
            // GetCheckedChart find the next, so the loop ends once none are checked. The first
            // exception is logged and stops the loop, leaving the later checked charts in place.
            Chart currentUploadingChart = GetCheckedChart(model);
            try
            {
                while (currentUploadingChart != null)
                {
                    DeleteChart(currentUploadingChart);
                    LogManager.GetLogger(LogType.FILE).Info(
                        string.Format("Chart # {0} has been deleted from local database.", currentUploadingChart?.ChartId));
                    _audit.AddChartDeleteAuditLog(string.Format("PRID#: {0} deleted.", currentUploadingChart?.ChartId));
                    model.Charts.Remove(currentUploadingChart);
                    currentUploadingChart = GetCheckedChart(model);
                }
            }
            catch (Exception err)
            {
                LogManager.GetLogger(LogType.FILE).Error(
                    string.Format("Chart # {0} encountered an error while deleting.", currentUploadingChart?.ChartId), err);
                LogManager.GetLogger(LogType.FILE).Warn("Any additional charts will not be deleted from local database.");
            }
        }
        /// <summary>
        /// Determines whether this instance [can upload chart] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can upload chart] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanUploadChart(PatientRecordsViewModel model)
        {
            // Same rule as CanOpen: at least one checked, unlocked chart.
            if (model != null)
            {
                if (model.Charts.Count(c => c.IsChecked && !c.IsLocked) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Computes a status only for charts that have no entry yet, so a stored status is not
        /// recomputed here. Only AggregateException is caught and logged; other exceptions reach
        /// the caller.
        /// </summary>
        private void ValidationChartForPrintUpload()
        {
            try
            {
                chartService.GetCharts.ForEach(c =>
                {
                    if (!OptiMobileContext.Current.ChartsPrintUploadStatus
                        .ContainsKey((int)c.ChartId))
                    {
                        OptiMobileContext.Current.ChartsPrintUploadStatus[(int)c.ChartId] = DataHighlighValidationStatusForChart(
                            OptiMobileContext.Current.PrintUploadValidationDataTables.ToList(), c);
                    }
                });
            }
            catch (AggregateException ex)
            {
                LogManager.GetLogger(LogType.FILE).Info("ValidationChartForPrintUpload", ex);
            }
        }

        /// <summary>
        /// Scores one chart against all validation fields and returns the highest result: 2 for a
        /// red failure, 1 for a white one, 0 otherwise. Field results 0, 1 and 2 give the chart 2,
        /// and no fields gives 0.
        /// </summary>
        private int DataHighlighValidationStatusForChart(List<DataTable> dataTables, Chart chart)
        {
            // The chart's stored rows of the tables the rules read (its PRID row, else its
            // patient's PTID row); a table without such a row gives an empty one.
            var tables = dataTables.ToDictionary(t => t.TableName, t =>
            {
                var row = new TableRow(t.TableName);
                // A table that holds both key columns is filtered by PRID, not PTID.
                var where = t.Columns.Contains(ColumnStringDeclarations.PRID) ? ColumnStringDeclarations.PRID + " = " + chart.ChartId
                    : t.Columns.Contains(ColumnStringDeclarations.PTID) ? ColumnStringDeclarations.PTID + " = " + chart.PTID : null;
                var dataRow = where == null ? null : t.Select(where).FirstOrDefault();
                t.Columns.Cast<DataColumn>().ForEach(c => row[c.ColumnName] = dataRow?[c]);
                return row;
            }, StringComparer.OrdinalIgnoreCase);
            // Only a field's first validation action decides its result: a failed check returns 2
            // for OnFail "r" or 1 for "w", and any other outcome returns 0 at once. A field with
            // no actions also gives 0.
            var isHighlight =
                new Func<ValidationField, int>((ruleModel =>
                {
                    foreach (ValidationAction validationAction in ruleModel.validationActions)
                    {
                        // ValidateActionForField reports a pass as true, so isMatch means the rule
                        // failed.
                        bool isMatch = !ValidationController.ValidateActionForField(ruleModel.DataType, validationAction, tables,
                            ruleModel.TableName, ruleModel.ColumnName);
                        if (isMatch && validationAction.OnFail == "r")
                        {
                            return 2; //Red
                        }
                        else if (isMatch && validationAction.OnFail == "w")
                        {
                            return 1; //White
                        }
                        else
                        { return 0; } //No Highlight
                    }

                    return 0;
                }));
            if (OptiMobileContext.Current.ValidationController.ValidationFields.Count > 0)
            {
                return OptiMobileContext.Current.ValidationController.ValidationFields.Values.Select(d => isHighlight(d)).Max();
            }
            return 0;

        }


        /// <summary>
        /// Evaluates one data-highlight criterion for a chart. Values come from the in-memory
        /// tables by the chart's PRID, or by PTID for tables without PRID. Like and NotLike compare
        /// text, Negative compares the gap between two time fields, and any other operator goes to
        /// ChartControllerHelper with a matching where clause.
        /// </summary>
        private bool GetCriteriaResult(DataValidationCriteria criteria, List<DataTable> dataTables, Chart chart, IChartService chartService)
        {
            object value = null;

            // Returns null when the table is missing, has neither key column or has no matching
            // row.
            var getValue = new Func<string, string, object>((tableName, columnName) =>
            {
                DataTable dataTable = dataTables.FirstOrDefault(t => t.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase));
                DataRow row = null;
                object columnValue = null;
                if (dataTable != null && dataTable.Columns.Contains(ColumnStringDeclarations.PRID))
                {
                    row = dataTable.Select(ColumnStringDeclarations.PRID + " = " + chart.ChartId).FirstOrDefault();
                }
                else if (dataTable != null && dataTable.Columns.Contains(ColumnStringDeclarations.PTID))
                {
                    row = dataTable.Select(ColumnStringDeclarations.PTID + " = " + chart.PTID).FirstOrDefault();
                }
                if (row != null)
                { columnValue = row[columnName]; }

                return columnValue;
            });

            // Builds the same PRID or PTID filter as text; a missing table, or one with neither
            // column, gives an empty string.
            var getWhere = new Func<string, string, string>((tableName, columnName) =>
            {
                DataTable dataTable = dataTables.FirstOrDefault(t => t.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase));
                string whereClause = string.Empty;
                if (dataTable != null && dataTable.Columns.Contains(ColumnStringDeclarations.PRID))
                {
                    whereClause = ColumnStringDeclarations.PRID + " = " + chart.ChartId;
                }
                else if (dataTable != null && dataTable.Columns.Contains(ColumnStringDeclarations.PTID))
                {
                    whereClause = ColumnStringDeclarations.PTID + " = " + chart.PTID;
                }
                return whereClause;
            });

            value = getValue(criteria.TableName, criteria.ColumnName);

            bool criteriaResult = false;
            switch (criteria.CompOperator)
            {
                case DataValidationCompareOperator.Like:
                    // Like strips single and double quotes from both sides, and this replaces
                    // CompValue on the criterion object itself. It then tests case-insensitive
                    // equality; the pattern test below replaces that result only when the
                    // comparison text holds _, [d], [c] or [a].
                    criteria.CompValue = criteria.CompValue.ToSafeString().Replace(StringDeclarations.SINGLE_QUOTE, string.Empty).Replace(StringDeclarations.DOUBLE_QUOTE, string.Empty);
                    value = value.ToSafeString().Replace(StringDeclarations.SINGLE_QUOTE, string.Empty).Replace(StringDeclarations.DOUBLE_QUOTE, string.Empty);
                    criteriaResult = value.ToSafeString().Equals(criteria.CompValue.ToSafeString(), StringComparison.InvariantCultureIgnoreCase);


                    // scenarios where business rules script could contain not commented - % %
                    if (criteria.CompValue.ToSafeString().Contains("_") ||
                            criteria.CompValue.ToSafeString().Contains("[d]") ||
                            criteria.CompValue.ToSafeString().Contains("[c]") ||
                            criteria.CompValue.ToSafeString().Contains("[a]"))
                    {
                        // The regex starts with the CARET constant. An underscore becomes one
                        // non-space character, % is dropped, and [d], [c] and [a] become digit,
                        // letter and letter-or-digit classes. An end anchor is added only when the
                        // text had no %, so A[d]_ becomes CARET plus A[0-9]\S$. This match is
                        // case-sensitive, unlike the equality test above.
                        string pattern =
                        StringDeclarations.CARET +
                        criteria.CompValue.ToSafeString().Replace("_", "\\S")
                        .Replace("%", string.Empty)
                        .Replace("[d]", "[0-9]")
                        .Replace("[c]", "[a-zA-Z]")
                        .Replace("[a]", "[0-9a-zA-Z]")
                        ;
                        if (!criteria.CompValue.ToSafeString().Contains("%"))
                        pattern = pattern + "$";
                        criteriaResult = Regex.IsMatch(value.ToSafeString(),
                            pattern);
                    }
                    break;
                case DataValidationCompareOperator.NotLike:

                    // NotLike strips quotes and starts with a case-insensitive does-not-start-with
                    // test; value ABC against AB gives false.
                    string critValue = criteria.CompValue.ToSafeString().Replace(StringDeclarations.SINGLE_QUOTE, string.Empty).Replace(StringDeclarations.DOUBLE_QUOTE, string.Empty);

                    value = value.ToSafeString().Replace(StringDeclarations.SINGLE_QUOTE, string.Empty).Replace(StringDeclarations.DOUBLE_QUOTE, string.Empty);

                    criteriaResult = !value.ToSafeString().StartsWith(critValue.ToSafeString(), StringComparison.InvariantCultureIgnoreCase);


                    // When the text holds _ or %, the result becomes a negated, case-insensitive
                    // full match. Regex.Escape leaves _ and % unchanged, so they can still be
                    // turned into the PERIOD constant and .* afterwards.
                    if (critValue.ToSafeString().Contains("_") || critValue.ToSafeString().Contains("%"))
                    {
                        // the critValue is the like pattern passed in, and the value is what is tested against it.

                        critValue = StringDeclarations.CARET +
                        Regex.Escape(critValue)
                        //convert underscore to period
                        .Replace("_", StringDeclarations.PERIOD)
                        //convert percent to star
                        .Replace("%", ".*")
                        + "$";

                        criteriaResult = !Regex.IsMatch(value.ToSafeString(), critValue, RegexOptions.IgnoreCase);

                    }
                    break;
                case DataValidationCompareOperator.Negative:
                    // Negative finds two rule rows by id in DataHighlightRulesAllTableColumn: one
                    // for the criterion's FieldId and one whose id equals CompValue; if either is
                    // missing the result stays false.
                    DataRow fromRule = OptiMobileContext.Current.DataHighlightRulesAllTableColumn.Select().Where(r => r[StringDeclarations.ID].Equals(criteria.FieldId)).FirstOrDefault();
                    DataRow toRule = OptiMobileContext.Current.DataHighlightRulesAllTableColumn.Select().Where(r => r[StringDeclarations.ID].ToSafeString().Equals(criteria.CompValue.ToSafeString())).FirstOrDefault();

                    if (fromRule != null && toRule != null)
                    {
                        // Text that does not parse gives DateTime.MinValue, because TryParse sets
                        // its out value to the default on failure.
                        var convertToDate = new Func<string, DateTime>((str) =>
                        {
                            DateTime.TryParse(str, out DateTime out_str);
                            return out_str;
                        });
                        DateTime fromDateTime = convertToDate(getValue(fromRule[StringDeclarations.TABLE_NAME].ToSafeString().ToUpper(), fromRule[StringDeclarations.COLUMN_NAME].ToSafeString().ToUpper()).ToSafeString());
                        DateTime toDateTime = convertToDate(getValue(toRule[StringDeclarations.TABLE_NAME].ToSafeString().ToUpper(), toRule[StringDeclarations.COLUMN_NAME].ToSafeString().ToUpper()).ToSafeString());
                        // The gap is taken in minutes, the NEGATIVE constant is removed from its
                        // text, and the result must equal DiffValue. 10:30 minus 10:00 gives 30,
                        // which matches a DiffValue of 30.
                        criteriaResult = (fromDateTime.Subtract(toDateTime).TotalMinutes.ToSafeString().Replace(StringDeclarations.NEGATIVE, string.Empty).GetDouble()) == criteria.DiffValue.GetDouble();
                    }
                    break;
                default:
                    criteriaResult = ChartControllerHelper.GetQueryResultForDatahighlight(criteria, chartService, getWhere(criteria.TableName, criteria.ColumnName));
                    break;
            }
            return criteriaResult;
        }

        /// <summary>
        /// Uploads the selected chart and then opens it on the web site, but only when fewer than
        /// two charts are checked and a chart is selected. Otherwise it shows the UploadandSSO
        /// message and clears select-all.
        /// </summary>
        public void UploadAndSingleSignOn(PatientRecordsViewModel model)
        {
            // With this flag set, UploadChart rethrows an upload failure. The catch below logs it,
            // so sign-on is skipped, and the finally clears the flag.
            _uploadSSOflag = true;
            Chart selectedChart = null;
            if (_patientRecordModel != null)
            {
                if (_patientRecordModel.Charts.Count(c => c.IsChecked) < 2 && _patientRecordModel.SelectedChart != null)
                {
                    selectedChart = _patientRecordModel.SelectedChart;
                    // The selected chart is checked so that UploadChart picks it up, together with
                    // at most one other chart that was already checked.
                    _patientRecordModel.Charts.Where(c => c.ChartId == selectedChart.ChartId).FirstOrDefault().IsChecked = true;

                    try
                    {
                        UploadChart(_patientRecordModel);
                        _patientRecordModel.Charts.Where(c => c.ChartId == selectedChart.ChartId).FirstOrDefault().IsChecked = false;
                        // Sign-on follows only when the upload took effect locally: the chart is
                        // now locked (KeepCharts on) or no longer in the store (deleted).
                        if (selectedChart.IsLocked || !chartService.GetCharts.Any(c => c.ChartId == selectedChart.ChartId))
                            SingleSignOn(selectedChart);
                    }
                    catch (Exception e)
                    {
                        LogManager.GetLogger(LogType.FILE).Error("UploadAndSingleSignOn", e);
                    }
                    finally
                    {
                        _uploadSSOflag = false;
                    }
                    return;
                }
            }

            _messageBoxService.ShowOk("Information", MessageDeclarations.UploadandSSO, CustomDialogIcon.Information);
            if (_patientRecordModel != null)
                _patientRecordModel.IsSelected = false;
        }

        public void SingleSignOn(Chart selectedChart)
        {
            // A non-positive id stops here. The URL builder is chosen by the user's credential
            // setting and the result is opened with Process.Start. Any failure, including a
            // malformed URL, is logged with the URL tried and not shown to the user.
            if (selectedChart?.ChartId <= 0) { return; }
            String tokenUrl = string.Empty;
            try
            {
                if (AuthenticationService.UserCredentials.IsOktaEnabled)
                {
                    tokenUrl = this.OpenChartOkta(selectedChart);
                }
                else
                {
                    tokenUrl = this.OpenChartLegacy(selectedChart);
                }
                ProcessStartInfo startInfo = new ProcessStartInfo(tokenUrl);
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error($"Failed in SingleSignOn. Tried opening URL: {tokenUrl}", e);
            }
        }

        public string OpenChartLegacy(Chart selectedChart)
        {
            // Removes any "?api=" text from _webPath and keeps the rest of its query. It appends
            // api=11 and P holding the encrypted redirect, and the query collection's ToString
            // URL-encodes the Base64 text.
            var uriBuilder = new UriBuilder(new Uri(_webPath.Replace("?api=", "")));
            var queryParams = HttpUtility.ParseQueryString(uriBuilder.Query);
            queryParams.Add("api", "11");
            queryParams.Add("P", this.buildAndEncryptLegacyRedirect(selectedChart.ChartId));
            uriBuilder.Query = queryParams.ToString();
            return uriBuilder.Uri.ToString();
        }

        /// <summary>
        /// Joins username, token, stype, sid and path as key=value pairs with "&amp;", where the
        /// user name is lower-cased and path is the Page9URL setting followed by the chart id. The
        /// whole string is then encrypted with the SSo_EncriptionKey setting. Each call makes a
        /// fresh token request, and an empty token is still used if that request fails.
        /// </summary>
        public string buildAndEncryptLegacyRedirect(decimal chartId)
        {
            var encryptionKey = ConfigurationManager.AppSettings.Get("SSo_EncriptionKey");

            String page9URL = ConfigurationManager.AppSettings.Get("Page9URL");
            var redirectPath = String.Format("{0}{1}", page9URL, chartId);
            var serviceId = ApplicationController.GetCurrentServiceID().ToSafeString();
            var token = this.GenerateToken();
            var stringToEncrypt = "username=" + OptiMobileContext.Current.CurrentUser.UserName.ToLower() + "&token=" + token + "&stype=S&sid=" + serviceId + "&path=" + redirectPath;

            return Encrypt(stringToEncrypt, encryptionKey);
        }

        public string OpenChartOkta(Chart selectedChart)
        {
            // Resolves account/login against _fullDomainUrl and adds a ReturnURL pointing at the
            // chart's page plus the stored credential token. An empty _fullDomainUrl makes the Uri
            // constructor throw, which SingleSignOn logs.
            var uriBuilder = new UriBuilder(new Uri(new Uri(_fullDomainUrl), "account/login"));
            var queryParams = HttpUtility.ParseQueryString(uriBuilder.Query);
            queryParams.Add("ReturnURL", $"/pr/page9.cfm?prid={selectedChart.ChartId}");
            queryParams.Add("token", AuthenticationService.UserCredentials.Token);
            uriBuilder.Query = queryParams.ToString();
            return uriBuilder.Uri.ToString();
        }

        /// <summary>
        /// Builds a POST to the TokenServiceBaseUrl setting followed directly by
        /// TokenServiceApiUrl, with no separator added. Headers.Add with one string splits it at
        /// the colon, so this adds a header named SOAP with the value Action.
        /// </summary>
        public static HttpWebRequest CreateWebRequest()
        {
            string baseUrl = System.Configuration.ConfigurationManager.AppSettings["TokenServiceBaseUrl"]?.ToString();
            string path = System.Configuration.ConfigurationManager.AppSettings["TokenServiceApiUrl"]?.ToString();
            var tokenUrl = baseUrl + path;
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(tokenUrl);
            webRequest.Headers.Add("SOAP:Action");
            webRequest.ContentType = "text/xml; charset=\"utf-8\"";
            webRequest.Accept = "text/xml";
            webRequest.Method = "POST";
            return webRequest;
        }
       
        /// <summary>
        /// Posts an envelope carrying the APIName and RemoteSerialNo settings and the current user
        /// name to the token service, then returns the text of the first data element in the reply.
        /// Any failure, including a reply with no data element, is logged and an empty token is
        /// returned.
        /// </summary>
        private string GenerateToken()
        {
            string apiName = System.Configuration.ConfigurationManager.AppSettings.Get("APIName");
            string serialNumber = System.Configuration.ConfigurationManager.AppSettings.Get("RemoteSerialNo");
            string userName = OptiMobileContext.Current.CurrentUser.UserName;
            string token = "";
            HttpWebRequest webRequest = CreateWebRequest();
            try
            {
                XmlDocument soapEnvelopeXml = new XmlDocument();
                string replacement = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n                <s:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n                    <getLoginUsernameToken xmlns=\"https://ws.evteza.com/API/1.0\">\r\n                        <ApiName>{0}</ApiName>\r\n                        <SerialNumber>{1}</SerialNumber>\r\n                        <Username>{2}</Username>\r\n                    </getLoginUsernameToken>\r\n                </s:Body>\r\n              </s:Envelope>";
                // The values go into the XML through string.Format without escaping, so a value
                // containing < or & makes LoadXml throw and the token stays empty.
                soapEnvelopeXml.LoadXml(string.Format(replacement,
                apiName, serialNumber, userName));

                using (Stream stream = webRequest.GetRequestStream())
                {
                    soapEnvelopeXml.Save(stream);
                }

                using (WebResponse response = webRequest.GetResponse())
                {
                    using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                    {
                        string soapResult = rd.ReadToEnd();
                        XmlDocument serviceEnv = new XmlDocument();
                        // With no XML resolver set, external references in the reply are not
                        // fetched while it is parsed.
                        serviceEnv.XmlResolver = null;
                        serviceEnv.LoadXml(soapResult);
                        token = serviceEnv.GetElementsByTagName("data")[0].InnerText;
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.FILE).Error($"GenerateToken: Failed to Generate the token. Trying to reach the {webRequest?.RequestUri?.ToString()}. Error: ", e);
            }
            return token;
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of the text with DES, using the UTF-8 bytes of the given key
        /// and the IV field, and returns Base64. The key is stored in the key field. On any
        /// exception, such as a key that is not 8 bytes long, the exception message is returned in
        /// place of the Base64 text.
        /// </summary>
        public string Encrypt(string stringToEncrypt, string SEncryptionKey)
        {
            try
            {
                key = Encoding.UTF8.GetBytes(SEncryptionKey);
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(stringToEncrypt);
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);
                cryptoStream.Write(inputByteArray, 0, inputByteArray.Length);
                cryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Overwritten by every Encrypt call.
        /// </summary>
        byte[] key = { };
        byte[] IV = { 1, 2, 3, 4, 5, 6, 7, 8 };
        /// <summary>
        /// Both addresses are set once in the constructor and read by the two sign-on URL builders.
        /// </summary>
        string _webPath = string.Empty;
        string _fullDomainUrl = string.Empty;

        /// <summary>
        /// PR_MAIN columns that CopyRowData does not copy as they are; only the keys are looked up,
        /// by upper-cased column name. The referring/receiving columns listed here still reach the
        /// copy, swapped, through CopyRowData.
        /// </summary>
        private Dictionary<string, string> columnsNotToBeCopied = new Dictionary<string, string>()
        {
            {StringDeclarations.PRID, StringDeclarations.PR_MAIN},
            {StringDeclarations.DISPID, StringDeclarations.PR_MAIN},
            {StringDeclarations.LOCALID, StringDeclarations.PR_MAIN},
            {StringDeclarations.LPM_START, StringDeclarations.PR_MAIN},
            {StringDeclarations.LPM_ATREF, StringDeclarations.PR_MAIN},
            {StringDeclarations.LPM_ATREC, StringDeclarations.PR_MAIN},
            {StringDeclarations.LPM_END, StringDeclarations.PR_MAIN},
            {StringDeclarations.MODIFIED_WHEN, StringDeclarations.PR_MAIN},
            {StringDeclarations.MODIFIED_BY, StringDeclarations.PR_MAIN},
            {StringDeclarations.IBUTTON_ID, StringDeclarations.PR_MAIN},
            {StringDeclarations.PTRUN_ID, StringDeclarations.PR_MAIN},
            {StringDeclarations.LOCATION, StringDeclarations.PR_MAIN},
            {StringDeclarations.REC_UNIT, StringDeclarations.PR_MAIN},
            {StringDeclarations.REC_LOCATION, StringDeclarations.PR_MAIN},
            {StringDeclarations.REF_MD, StringDeclarations.PR_MAIN},
            {StringDeclarations.REC_MD, StringDeclarations.PR_MAIN},
            {StringDeclarations.SCENE_DESCRIPTION, StringDeclarations.PR_MAIN},
            {StringDeclarations.REF_ID, StringDeclarations.PR_MAIN},
            {StringDeclarations.REC_ID, StringDeclarations.PR_MAIN},
            {StringDeclarations.REF_TYPE, StringDeclarations.PR_MAIN},
            {StringDeclarations.REC_TYPE, StringDeclarations.PR_MAIN},
            {StringDeclarations.REF_MODE, StringDeclarations.PR_MAIN},
            {StringDeclarations.REC_MODE, StringDeclarations.PR_MAIN},
            {StringDeclarations.REF_RN, StringDeclarations.PR_MAIN},
            {StringDeclarations.REC_RN, StringDeclarations.PR_MAIN},
            {StringDeclarations.SCENEGRID, StringDeclarations.PR_MAIN},
            {StringDeclarations.DESTGRID, StringDeclarations.PR_MAIN}
        };

        /// <summary>
        /// PR_MAIN time columns that are cleared on a reverse-trip copy, matched by exact column
        /// name.
        /// </summary>
        private List<string> dateFields = new List<string>() {
            StringDeclarations.DT_ARRIVE,
            StringDeclarations.DT_ARVREC,
            StringDeclarations.DT_ATPT,
            StringDeclarations.DT_AVAILABLE,
            StringDeclarations.DT_CANCEL,
            StringDeclarations.DT_DESCENT,
            StringDeclarations.DT_DISP,
            StringDeclarations.DT_ENROUTE,
            StringDeclarations.DT_FRESP,
            StringDeclarations.DT_INJURY,
            StringDeclarations.DT_INQTRS,
            StringDeclarations.DT_LVPT,
            StringDeclarations.DT_LVREF,
            StringDeclarations.DT_NOTIFY,
            StringDeclarations.DT_REC,
            StringDeclarations.DT_STANDBY,
            StringDeclarations.DT_TXCARE,
            StringDeclarations.DT_TRANS_SCENE,
            StringDeclarations.DT_CUSTOM_TIME1,
            StringDeclarations.DT_CUSTOM_TIME2,
            StringDeclarations.DT_CUSTOM_TIME3,
            StringDeclarations.DT_CUSTOM_TIME4
        };

        /// <summary>
        /// Tables copied into a reverse trip, each mapped to the identity column cleared before
        /// saving. PR_MAIN must stay first because CreateReverseTrip takes it with ElementAt(0).
        /// PR_PAYMENT has no identity column and is written through InsertPaymentDetails instead.
        /// </summary>
        private Dictionary<string, string> tablesToBeCopied = new Dictionary<string, string>()
        {
            {StringDeclarations.PR_MAIN,                  StringDeclarations.SQL_PR_MAIN_ID},
            {StringDeclarations.PR_ADDRESS,               StringDeclarations.SQL_PR_ADDRESS_ID},
            {StringDeclarations.PR_AIR_MODIFIER,          StringDeclarations.SQL_PR_AIR_MODIFIER_ID},
            {StringDeclarations.PR_CMS_CODING,            StringDeclarations.SQL_PR_CMS_CODING_ID},
            {StringDeclarations.PR_OTHER_AGENCIES,        StringDeclarations.SQL_PR_OTHER_AGENCIES_ID},
            {StringDeclarations.PR_DISASTER,              StringDeclarations.SQL_PR_DISASTER_ID},
            {StringDeclarations.PR_PAPERWORK,             StringDeclarations.SQL_PR_PAPERWORK_ID},
            {StringDeclarations.PR_INJURY_LOCATION,       StringDeclarations.SQL_PR_INJURY_LOCATION_ID},
            {StringDeclarations.PR_INJURY_SITE,           StringDeclarations.SQL_PR_INJURY_SITE_ID},
            {StringDeclarations.PR_INJURY_SYSTEM,         StringDeclarations.SQL_PR_INJURY_SYSTEM_ID},
            {StringDeclarations.PR_INJURY_SYMPTOMS,       StringDeclarations.SQL_PR_INJURY_SYMPTOMS_ID},
            {StringDeclarations.PR_IMPRESSION,            StringDeclarations.SQL_PR_IMPRESSION_ID},
            {StringDeclarations.PR_FACTORS,               StringDeclarations.SQL_PR_FACTORS_ID},
            {StringDeclarations.PR_NABC,                  StringDeclarations.SQL_PR_NABC_ID},
            {StringDeclarations.PR_ASSESS_SELECT,         StringDeclarations.SQL_PR_ASSESS_SELECT_ID},
            {StringDeclarations.PR_ASSESS,                StringDeclarations.SQL_PR_ASSESS_ID},
            {StringDeclarations.PR_FLUIDS,                StringDeclarations.SQL_PR_FLUIDS_ID},
            {StringDeclarations.PR_EXPOSURE,              StringDeclarations.SQL_PR_EXPOSURE_ID},
            {StringDeclarations.PR_EXPOSURE_EQUIPMENT,    StringDeclarations.SQL_PR_EXPOSURE_EQUIPMENT_ID},
            {StringDeclarations.PR_EXPOSURE_FLUIDTYPE,    StringDeclarations.SQL_PR_EXPOSURE_FLUIDTYPE_ID},
            {StringDeclarations.PR_INJURY,                StringDeclarations.SQL_PR_INJURY_ID},
            {StringDeclarations.PR_INJURY_MECH,           StringDeclarations.SQL_PR_INJURY_MECH_ID},
            {StringDeclarations.PR_CARDIAC_ARREST,        StringDeclarations.SQL_PR_CARDIAC_ARREST_ID},
            {StringDeclarations.PR_RESUSCITATION,         StringDeclarations.SQL_PR_RESUSCITATION_ID},
            {StringDeclarations.PR_CARDIAC_RHYTHM,        StringDeclarations.SQL_PR_CARDIAC_RHYTHM_ID},
            {StringDeclarations.PR_DRUGALC_INDICATORS,    StringDeclarations.SQL_PR_DRUGALC_INDICATORS_ID},
            {StringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE, StringDeclarations.SQL_PR_DRUGALC_INDICATORS_NEGATIVE_ID},
            {StringDeclarations.PR_MVI,                   StringDeclarations.SQL_PR_MVI_ID},
            {StringDeclarations.PR_MVI_IMPACT,            StringDeclarations.SQL_PR_MVI_IMPACT_ID},
            {StringDeclarations.PR_MVI_VEHIMPACT,         StringDeclarations.SQL_PR_MVI_VEHIMPACT_ID},
            {StringDeclarations.PR_MVI_SAFETY,            StringDeclarations.SQL_PR_MVI_SAFETY_ID},
            {StringDeclarations.PR_OTHER_EMS,             StringDeclarations.SQL_PR_OTHER_EMS_ID},
            {StringDeclarations.PR_VENT,                  StringDeclarations.SQL_PR_VENT_ID},
            {StringDeclarations.PR_IABP,                  StringDeclarations.SQL_PR_IABP_ID},
            {StringDeclarations.PR_PM,                    StringDeclarations.SQL_PR_PM_ID},
            {StringDeclarations.PR_OBGYN,                 StringDeclarations.SQL_PR_OBGYN_ID},
            {StringDeclarations.PR_BURNS,                 StringDeclarations.SQL_PR_BURNS_ID},
            {StringDeclarations.PR_BURNS_ANNOTATION,      StringDeclarations.SQL_PR_BURNS_ANNOTATION_ID},
            {StringDeclarations.PR_EXAM,                  StringDeclarations.SQL_PR_EXAM_ID},
            {StringDeclarations.PR_EXAM_BURNS,            StringDeclarations.SQL_PR_EXAM_BURNS_ID},
            {StringDeclarations.PR_EXAM_DRAWING,          StringDeclarations.SQL_PR_EXAM_DRAWING_ID},
            {StringDeclarations.PR_EXAM_FINDINGS,         StringDeclarations.SQL_PR_EXAM_FINDINGS_ID},
            {StringDeclarations.PR_TUBES,                 StringDeclarations.SQL_PR_TUBES_ID},
            {StringDeclarations.PR_LABS,                  StringDeclarations.SQL_PR_LABS_ID},
            {StringDeclarations.PR_PRIOR_MEDS,            StringDeclarations.SQL_PR_PRIOR_MEDS_ID},
            {StringDeclarations.PR_PRIOR_IVS,             StringDeclarations.SQL_PR_PRIOR_IVS_ID},
            {StringDeclarations.PT_MEDS,                  StringDeclarations.SQL_PT_MEDS_ID},
            {StringDeclarations.PT_ALLERGIES,             StringDeclarations.SQL_PT_ALLERGIES_ID},
            {StringDeclarations.PT_BILLING,               StringDeclarations.SQL_PT_BILLING_ID},
            {StringDeclarations.PT_NPP,                   StringDeclarations.SQL_PT_NPP_ID},
            {StringDeclarations.PT_PMHX,                  StringDeclarations.SQL_PT_PMHX_ID},
            {StringDeclarations.PT_PMHX_ICD9,             StringDeclarations.SQL_PT_PMHX_ICD9_ID},
            {StringDeclarations.PR_PAYMENT,               string.Empty},
            {StringDeclarations.PR_EXAM_NEGATIVE,         StringDeclarations.SQL_PR_EXAM_NEGATIVE_ID},
            {StringDeclarations.PR_MVI_IMPACT_NEGATIVE,      StringDeclarations.SQL_PR_MVI_IMPACT_NEGATIVE_ID},
            {StringDeclarations.PR_ASSESS_SELECT_NEGATIVE,      StringDeclarations.SQL_PR_ASSESS_SELECT_NEGATIVE_ID},
            
        };
        #endregion
    }
}
