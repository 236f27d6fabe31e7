/*
 * Drives the main window's navigation and status display. The constructor stores the injected
 * sub-controllers and services, subscribes to network, communications, admin and messenger events,
 * and binds each HomeViewModel command it sets to a private handler here. ShowAsMainWindow opens
 * the unit settings view first and makes the home view the application's main window. Each
 * Set...View handler builds its child view model on first use, attaches it to its controller and
 * makes it the current view. New chart requests pass a crew and unit/base check and then run on a
 * BackgroundWorker. The dispatch view starts a refresh timer that stops itself while each refresh
 * runs, and connection events all feed one routine that sets the three status lights.
 */
namespace pelsaZo.Application.Controllers
{
    #region Using clauses
    using pelsaZo.Application.Services.Interfaces;
    using Domain;
    using pelsaZo.Application.Controllers;
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Common.Logger;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Data.Sqlite;
    using pelsaZo.Framework.Messaging;
    using pelsaZo.Framework.Services;
    using pelsaZo.Framework.Services.Interfaces;
    using pelsaZo.Wrappers;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    #endregion using clauses

    /// <summary>
    /// HomeController controls the dispatch and
    /// the chart controller instances.
    /// </summary>
    /// <remarks>
    /// The Home controller maintains a supporting
    /// relationship with the dispatch and chart controllers.
    /// </remarks>
    // FxCop suppression: The lazyLoadChartController is a false positive in the disposable
    // rule. Suppress the rule
    [CLSCompliant(true)]
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "lazyLoadChartController", Justification = "_homeModel handles the dispose accessing the chart controllers.")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "lazyLoadChartController", Justification = "Home controller handles the dispose correctly while exiting the application.")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "Domain.Configuration.Patient", Justification = "Patient controller handles the disposing part correctly.")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "pelsaZo.Application.Controllers.UnitSettingsController", Justification = "pelsaZo.Application.Controllers.UnitSettingsController handles the dispose correctly while exiting the application.")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "pelsaZo.Application.Controllers.DispatchController", Justification = "pelsaZo.Application.Controllers.DispatchController handles the dispose correctly while exiting the application.")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "pelsaZo.Application.Controllers.SupportController", Justification = "pelsaZo.Application.Controllers.SupportController handles the dispose correctly while exiting the application.")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "pelsaZo.Application.Controllers.AdminController", Justification = "pelsaZo.Application.Controllers.AdminController handles the dispose correctly while exiting the application.")]
    public class HomeController : Controller
    {
        #region Private variables and constant

        /// <summary>
        /// Declaration and Initialization for model.
        /// </summary>
        private HomeViewModel _model;
        /// <summary>
        /// APPlication services declaration.
        /// </summary>
        private IApplicationService _appService;

        /// <summary>
        /// Unit Settings controller service declaration.
        /// </summary>
        private UnitSettingsController unitSettingController;

        /// <summary>
        /// Dispatch controller service declaration.
        /// </summary>
        private DispatchController dispatchController;

        /// <summary>
        /// Support controller service declaration.
        /// </summary>
        private SupportController supportController;

        /// <summary>
        /// Admin service declaration.
        /// </summary>
        private AdminController adminController;

        /// <summary>
        /// Patient record controller service declaration.
        /// </summary>
        private PatientRecordController patientRecordController;

        /// <summary>
        /// Lazy load document view controller service declaration.
        /// </summary>
        private Func<DocumentViewController> lazyLoadDocumentViewController;

        /// <summary>
        /// Lazy load chart controller service declaration.
        /// </summary>
        private Func<ChartController> lazyLoadChartControllerForNewChart;

        // Passed to the communications factory and to the CAD-access and partial-upload checks,
        // each time together with the current user's id.
        private IConnectionManager _connectionManager;
        // FxCop suppression: This set it used for determining if the Unitsettring
        // service should show the monitor ID selection or not.
        private bool _administrationEnteredPriorToUnitSettings;

        // Its connection event triggers ConnectivityStatusMonitor, and its
        // IsNetConnectionAvailable property decides whether the red light is shown.
        private INetworkStatusService networkStatusService;

        // Obtained from Communications.GetInstanceOfEmsCommunication in the constructor. Its
        // opened and lost events re-run the status routine, and its IsEmsConnectionAlive decides
        // between green and yellow.
        private Communications communication;

        /// <summary>
        /// MessageBoxService variable declaration.
        /// </summary>
        private IMessageBoxService _messageBoxService;

        /// <summary>
        /// Messenger variable declaration.
        /// </summary>
        private IMessenger messenger;

        /// <summary>
        /// Auto refresh timer variable declaration.
        /// </summary>
        private Timer autoRefreshTimer = null;

        // Used only on logout, to record the current user as logged out before the Closed event is
        // raised.
        private IUserService userService;

        // Passed with _connectionManager whenever the communications instance is requested, both
        // in the constructor and in UpdateDeviceStatus.
        private pelsaZo.emsWebApi.gateway.IGatewayController _gatewayController;

        /// <summary>
        /// Document view controller currently shown.
        /// </summary>
        private DocumentViewController documentController;

        /// <summary>
        /// Whether the close confirmation is skipped.
        /// </summary>
        private bool _skipCloseConfirm;

        /// <summary>
        /// Gets or sets whether the close confirmation is skipped.
        /// </summary>
        public bool SkipCloseConfirm
        {
            get
            {
                return _skipCloseConfirm;
            }
            set
            {
                _skipCloseConfirm = value;
                // Keeps the model's exit prompt the inverse of this flag: setting SkipCloseConfirm
                // to true makes AskUserExit false. SetAskUserExit and the restart handler write
                // AskUserExit directly without updating _skipCloseConfirm.
                this._model.AskUserExit = !_skipCloseConfirm;
            }
        }

        // Converts the context's interval from seconds to milliseconds for the timer. For example,
        // 30 becomes 30000. As a field initializer it is read once, when the controller is
        // constructed, so later changes to the context value do not affect an existing timer.
        private int DispatchAutoRefreshInterval = OptiMobileContext.Current.DispatchAutoRefreshInterval * 1000;

        #endregion Private variables and constant

        // Runs OpenChart away from the UI thread. Its DoWork and RunWorkerCompleted handlers are
        // attached in the constructor, and NewChart checks IsBusy before starting it.
        readonly System.ComponentModel.BackgroundWorker _worker = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeController" /> class.
        /// </summary>
        /// <param name="connectionManager">Connection manager.</param>
        /// <param name="model">The view model.</param>
        /// <param name="unitSettingController">The unit settings controller.</param>
        /// <param name="dispatchController">The dispatch controller.</param>
        /// <param name="supportController">The support controller.</param>
        /// <param name="adminController">The administration controller.</param>
        /// <param name="patientRecordController">The patient controller.</param>
        /// <param name="lazyLoadDocumentViewController">The document view controller.</param>
        /// <param name="appService">The application service.</param>
        /// <param name="loadChartControllerForNewChart">The chart controller.</param>
        /// <param name="loadChartControllerUsingDispatchDetails">The chart controller for dispatch details.</param>
        /// <param name="loadChartControllerUsingChartDetails">The chart controller for chart details.</param>
        /// <param name="networkStatusService">The network status service.</param>
        /// <param name="dispatchService">The dispatch service.</param>
        /// <param name="messageBoxService">The message box service.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="userService">The user service.</param>
        /// <param name="gatewayController">The gateway controller.</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "communication", Justification = "Communication service is handling the dispose part correctly.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Depends on the refactoring.")]
        public HomeController(
            IConnectionManager connectionManager,
            HomeViewModel model,
            UnitSettingsController unitSettingController,
            DispatchController dispatchController,
            SupportController supportController,
            AdminController adminController,
            PatientRecordController patientRecordController,
            Func<DocumentViewController> lazyLoadDocumentViewController,
            IApplicationService appService,
            Func<ChartController> loadChartControllerForNewChart,
            Func<DispatchDetails, ChartController> loadChartControllerUsingDispatchDetails,
            Func<ChartDetails, ChartController> loadChartControllerUsingChartDetails,
            INetworkStatusService networkStatusService,
            IDispatchService dispatchService,
            IMessageBoxService messageBoxService,
            IMessenger messenger, IUserService userService,
            pelsaZo.emsWebApi.gateway.IGatewayController gatewayController)
        {
            // Fields are assigned before any event wiring, because the handlers wired below read
            // them as soon as the events fire.
            this._connectionManager = connectionManager;
            this.messenger = messenger;
            this._appService = appService;
            this._model = model;
            this.unitSettingController = unitSettingController;
            this.dispatchController = dispatchController;
            this.supportController = supportController;
            this.adminController = adminController;
            // The admin controller can ask for a restart. The handler closes this window, shuts
            // down WPF and starts a new process with a database-clearing argument.
            this.adminController.RestartApplication += new EventHandler(this.AdminControllerRestartApplication);
            this.patientRecordController = patientRecordController;
            this.lazyLoadDocumentViewController = lazyLoadDocumentViewController;
            this.lazyLoadChartControllerForNewChart = loadChartControllerForNewChart;
            this.networkStatusService = networkStatusService;

            this.userService = userService;
            // The event's own bool is ignored by the handler, which re-reads both the network and
            // the communications state.
            this.networkStatusService.InternetConnectionStatusEvent += new InternetConnectionStatusEventHandler(this.networkStatusService_InternetConnectionStatusEvent);
            this._gatewayController = gatewayController;
            // UpdateDeviceStatus later asks the same factory with the same two arguments instead
            // of using this field.
            this.communication = Communications.GetInstanceOfEmsCommunication(this._connectionManager, this._gatewayController);
            // The opened and lost events both re-run ConnectivityStatusMonitor, so the lights
            // follow the EMS connection as well as the network.
            this.communication.EmsConnectionOpened += new EventHandler(this.communication_EmsConnectionOpened);
            this.communication.EmsConnectionLost += new EventHandler(this.communication_EmsConnectionLost);
            this._messageBoxService = messageBoxService;
            // CAD access is evaluated once, for the user logged in at construction time.
            // Convert.ToInt32 on the decimal user id rounds to the nearest whole number and throws
            // OverflowException if the id is outside the int range.
            this._model.IsCADEnabled = communication.CADAccessAllowed(this._connectionManager, Convert.ToInt32(OptiMobileContext.Current.CurrentUser.UserId));
            // The worker's DoWork calls OpenChart and its completion re-enables New Chart.
            // Together they form the only path from the New Chart command to a chart window.
            _worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            // Setting up the commands.
            this._model.UnitSettingsCommand = new RelayCommand<HomeViewModel>(this.SetUnitSettingsView);
            // The can-execute check always returns true, so the dispatch button is never disabled
            // through the command.
            this._model.DispatchCommand = new RelayCommand<HomeViewModel>(this.SetDispatchView, this.CanShowDispatchView);
            this._model.NewChartCommand = new RelayCommand<HomeViewModel>(this.NewChart);
            this._model.SupportCommand = new RelayCommand<HomeViewModel>(this.SetSupportView);
            // Enabled only when the current user is an admin, per CanShowAdminView.
            this._model.AdminCommand = new RelayCommand<HomeViewModel>(this.SetAdminView, this.CanShowAdminView);
            this._model.PatientRecordCommand = new RelayCommand<HomeViewModel>(this.SetPatientView);
            this._model.DocsCommand = new RelayCommand<HomeViewModel>(this.SetDocumentView);
            this._model.LogoutCommand = new RelayCommand<HomeViewModel>(this.Logout);
            this._model.CloseCommand = new RelayCommand<HomeViewModel>(this.CloseApplication);
            this._model.NiteModeCommand = new RelayCommand<HomeViewModel>(this.LoadNiteMode);
            // Closing prompts the user by default. SkipCloseConfirm, SetAskUserExit and a forced
            // restart turn this off.
            this._model.AskUserExit = true;
            // Starts enabled. OpenChart turns it off, and the worker's completion handler turns it
            // back on.
            this._model.IsNewChartEnabled = true;
            // Hooking up the update status events.
            this._model.UpdateDeviceStatus += new HomeViewModel.OnUpdateDeviceStatus(this.UpdateDeviceStatus);
            // The window is disabled while a chart upload is running and enabled again when the
            // event reports that it has not started or has ended.
            communication.ChartUploadStatusEvent += HomeController_ChartUploadStatusEvent;
            // A missing IsNightMode key gives null, and Convert.ToBoolean(null) returns false, so
            // the day theme is the default. Any value other than a boolean string throws
            // FormatException here.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["IsNightMode"]))
            {
                // While night mode is active the button shows the Day image, and in day mode it
                // shows Night, so the icon always shows the other mode.
                model.NiteModeImagePath = "/pelsaZo;component/NiteModeImages/Day.PNG";
                model.NiteModeActive = true;
            }
            else
            {
                model.NiteModeImagePath = "/pelsaZo;component/NiteModeImages/Night.PNG";
                model.NiteModeActive = false;
            }
            // Any object message sent through the messenger shows the crew message and returns to
            // unit settings. Close unregisters this handler.
            this.messenger.Register<object>(this, ClosedNotCrewUser);
        }
        /// <summary>
        /// Worker_s the run worker completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Runs after OpenChart returns, whether it returned early or polled to the end, so the
            // button is re-enabled after every attempt.
            if (!_model.IsNewChartEnabled)
                _model.IsNewChartEnabled = true;

        }
        /// <summary>
        /// Worker_s the work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The argument is the HomeViewModel that NewChart passed to RunWorkerAsync. OpenChart
            // runs on the worker's thread-pool thread.
            OpenChart((HomeViewModel)e.Argument);
        }

        /// <summary>
        /// Handles the ChartUploadStatusEvent event of the HomeController control.
        /// </summary>
        /// <param name="isUploadStarted">if set to <c>true</c> [is upload started].</param>
        private void HomeController_ChartUploadStatusEvent(bool isUploadStarted)
        {
            // Example: an upload start event (true) sets IsEnable to false, and a later false sets
            // it back to true.
            _model.IsEnable = !isUploadStarted;
        }

        /// <summary>
        /// Closes the application.
        /// </summary>
        /// <param name="model">The model.</param>
        private void CloseApplication(HomeViewModel model)
        {
            // Nothing happens unless the user answers Yes.
            var result = this._messageBoxService.ShowYesNo(StringDeclarations.ApplicationClose, MessageDeclarations.CloseApplicationMessage, CustomDialogIcon.Information);

            if (result == CustomDialogResult.Yes)
            {
                // The window is closed before the Capture folder is removed. Because the shutdown
                // mode is OnMainWindowClose, closing it also begins application shutdown.
                this._model.Close();

                try
                {
                    #region Capture Folder deletion

                    // This is the same Capture folder that ShowAsMainWindow creates under the
                    // application's base directory.
                    if (Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Capture")))
                    {
                        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + "Capture");

                        // Files are deleted one by one because Directory.Delete without the
                        // recursive flag throws on a folder that still has content. Subfolders are
                        // not removed here, so a subfolder would make the Delete below throw.
                        foreach (FileInfo file in di.GetFiles())
                        {
                            File.Delete(file.FullName);
                        }
                        Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Capture"));
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    pelsaZo.Common.Logger.LogManager.GetLogger(pelsaZo.Common.Logger.LogType.Error).Error("CloseApplication", ex);
                    // Any failure is logged under the method name and then rethrown to the
                    // command's caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Admins the controller restart application.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AdminControllerRestartApplication(object sender, EventArgs e)
        {
            // A sender whose string form equals ForceRestart turns off the exit prompt, so the
            // close below does not ask the user. Any other sender keeps the prompt.
            if (sender != null && sender.ToSafeString().Equals(StringDeclarations.ForceRestart))
            {
                this._model.AskUserExit = false;
            }

            // Close, Shutdown, a garbage collection with finalizers, then a two-second pause run
            // in this order before the new process is launched. Only after the pause is the new
            // instance started.
            this._model.Close();

            global::System.Windows.Application.Current.Shutdown();

            // Forces a collection and waits for pending finalizers, so objects with finalizers
            // have run them before the replacement process starts.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.Threading.Thread.Sleep(2000);

            // The replacement instance starts with the same database name and a cleardb argument.
            StartApplicationWithClearDatabase();
        }

        /// <summary>
        /// Starts the application with clear data base.
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static void StartApplicationWithClearDatabase()
        {
            try
            {
                // Reuses the current process's StartInfo object and overwrites only the file name
                // and the arguments.
                System.Diagnostics.ProcessStartInfo startInfo = System.Diagnostics.Process.GetCurrentProcess().StartInfo;

                // Points at this executable, so the same program is started again.
                startInfo.FileName = System.Windows.Forms.Application.ExecutablePath;

                // The result is the database name, a space, then cleardb. For example, a name of X
                // gives "X cleardb". A name containing spaces would be split into several
                // arguments by the command-line parser.
                startInfo.Arguments = OptiMobileContext.Current.CurrentDatabaseName + " cleardb";

                // Starts the new process and returns without waiting for it.
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                pelsaZo.Common.Logger.LogManager.GetLogger(pelsaZo.Common.Logger.LogType.Error).Error("StartApplicationWithClearDataBase", ex);
                // Start failures are logged under this method's name and rethrown.
                throw;
            }
        }

        /// <summary>
        /// Networks the status service_ internet connection status event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="isConnectionAlive">if set to <c>true</c> [is connection alive].</param>
        private void networkStatusService_InternetConnectionStatusEvent(object sender, bool isConnectionAlive)
        {
            // Recomputes the full light state rather than trusting the event flag.
            this.ConnectivityStatusMonitor();
        }
        /// <summary>
        /// Connectivities the status monitor.
        /// </summary>
        private void ConnectivityStatusMonitor()
        {
            // Exactly one of the three lights ends up true. With the network up, green means the
            // EMS connection is alive and yellow means it is not. With the network down, red is
            // shown regardless of the EMS connection.
            if (this.networkStatusService.IsNetConnectionAvailable)
            {
                // Example: network up and EMS down gives IsShowYellow true, with IsShowGreen and
                // IsShowRed false.
                if (this.communication.IsEmsConnectionAlive)
                {
                    this._model.IsShowGreen = true;
                    this._model.IsShowYellow = false;
                }
                else
                {
                    this._model.IsShowYellow = true;
                    this._model.IsShowGreen = false;
                }

                this._model.IsShowRed = false;
            }
            else
            {
                this._model.IsShowGreen = false;
                this._model.IsShowYellow = false;
                // Red depends only on the network service; the EMS state is not consulted in this
                // branch.
                this._model.IsShowRed = true;
            }
        }

        /// <summary>
        /// Communications the ems connection lost.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void communication_EmsConnectionLost(object sender, EventArgs e)
        {
            // Shares the one status routine with the network event, so the light rules live in a
            // single place.
            this.ConnectivityStatusMonitor();
        }

        /// <summary>
        /// Communications the ems connection opened.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void communication_EmsConnectionOpened(object sender, EventArgs e)
        {
            // Same recomputation as the lost event, which keeps the lights correct whichever side
            // changes first.
            this.ConnectivityStatusMonitor();
        }

        /// <summary>
        /// On view model closed event.
        /// </summary>
        public event EventHandler<EventArgs<HomeController>> Closed;

        /// <summary>
        /// Shows the view.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Can be refactored if tested.")]
        public void ShowAsMainWindow()
        {
            // The Tracer is disposed when the block ends, bracketing the whole window-opening
            // sequence.
            using (new Tracer("HomeController-ShowAsMainWindow"))
            {

                // The message is informational even though it goes through the Error logger type.
                LogManager.GetLogger(LogType.Error).Info("Opening the main window.");
                // Stored in the shared context, so code outside this controller can read whether
                // partial uploads are allowed for the logged-in user.
                OptiMobileContext.Current.IsPartialUploadAllowed = this.communication.IsPartialUploadAllowed(this._connectionManager, Convert.ToInt32(OptiMobileContext.Current.CurrentUser.UserId));

                // Unit settings is the first screen shown. The call also clears the admin-visited
                // flag.
                this.SetUnitSettingsView(this._model);

                this._model.CurrentUser = OptiMobileContext.Current.CurrentUser;
                this._model.DisplayTitle = "evteZa Windows: " + this._model.CurrentUser.FullName;
                // The view model must be shown before its View is handed to the application
                // service as the main window.
                this._model.Show();

                this._appService.SetApplicationMainWindow(this._model.View);
                // From here on, closing the home window ends the application. CloseApplication
                // relies on this.
                this._appService.SetApplicationShutdownMode(ShutdownMode.OnMainWindowClose);

                // Sets the initial lights without waiting for a connection event.
                this.ConnectivityStatusMonitor();
                // The null-conditional operators let the log line still be written when the user
                // or the communications instance is null.
                LogManager.GetLogger(LogType.Error).Info($"User: {_model.CurrentUser?.UserId} has logged into service: {communication?.CurrentServiceId}.");

                // Capture folder creation
                if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Capture")))
                {
                    // Created at startup if absent. CloseApplication removes it and its files
                    // after a confirmed close.
                    Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Capture"));
                }
            }
        }

        /// <summary>
        /// Shows the view.
        /// </summary>
        public void ShowView()
        {
            // Shows the model without the main-window setup and status check done by
            // ShowAsMainWindow.
            this._model.Show();
        }

        /// <summary>
        /// Minimizes the home view and all the chart views.
        /// </summary>
        public void MinimizeViews(bool visible)
        {
            // The home view is handled first, then each open chart view gets the same visibility
            // value.
            this._model.ControlViewVisiblility(visible);
            List<object> controllers = new List<object>();

            // The keys of the shared chart map are copied into a list first, so the loop below
            // walks a snapshot of the charts open at this moment.
            OptiMobileContext.Current.ChartViewModels.Keys.ForEach(k => controllers.Add(k));

            for (int i = 0; i < controllers.Count; i++)
            {
                ChartViewModel models = (controllers[i] as ChartViewModel);

                // Each chart model receives the same visibility flag as the home view.
                models.ControlViewVisiblility(visible);
            }
        }
        /// <summary>
        /// Closes this instance.
        /// </summary>
        internal void Close()
        {
            // Only the most recently opened document viewer is tracked, because SetDocumentView
            // overwrites the field on each call.
            if (this.documentController != null)
                this.documentController.Close();
            // Unregistering stops the messenger from calling ClosedNotCrewUser on a closed
            // controller.
            this.messenger.Unregister<object>(this);
            this._model.Close();
        }
        public void AutoCloseDocumentViewer()
        {
            // Leaves the messenger registration and the home model untouched, unlike Close.
            if (this.documentController != null)
                this.documentController.Close();
        }
        /// <summary>
        /// Logouts the specified model.
        /// </summary>
        ///
        /// <param name="model">The model.</param>
        private void Logout(HomeViewModel model)
        {
            // Nothing happens unless the user confirms with Yes.
            var result = this._messageBoxService.ShowYesNo(
                StringDeclarations.LogoutConfirmation,
                MessageDeclarations.LogoutDetailsMessage,
                CustomDialogIcon.Exclamation);

            if (result == CustomDialogResult.Yes)
            {
                decimal userId = _model.CurrentUser.UserId;
                // Records the logout for the current user id before any window is closed.
                this.userService.UpdateLoggedOutUser(userId);

                // Both logout flags are true only for the duration of the device update and the
                // Closed event, so subscribers to Closed can tell a logout from other closes. Both
                // are reset to false afterwards.
                OptiMobileContext.Current.LogoutClicked = true;
                _model.IsClickLogout = true;
                AutoCloseDocumentViewer();
                // Called while the logout flags are set, before subscribers are notified through
                // Closed.
                UpdateDeviceStatus();
                this.Closed(this, new EventArgs<HomeController>(this));
                _model.IsClickLogout = false;
                OptiMobileContext.Current.LogoutClicked = false;
            }
        }

        /// <summary>
        /// Sets the unit settings view.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void SetUnitSettingsView(HomeViewModel homeModel)
        {
            using (new Tracer("HomeController-SetUnitSettingsView"))
            {


                // Created and attached only once. Later visits reuse the same view model, so its
                // selections persist between visits.
                if (homeModel.UnitSettingsView == null)
                {
                    UnitSettingsViewModel unitSettingsView = new UnitSettingsViewModel();

                    this.unitSettingController.AttachModel(unitSettingsView);
                    homeModel.UnitSettingsView = unitSettingsView;
                }
                else if (this._administrationEnteredPriorToUnitSettings)
                {
                    // Runs only on a repeat visit that follows a visit to the admin view. Example:
                    // admin, then unit settings, calls this; a second unit settings visit right
                    // after does not.
                    this.unitSettingController.TrySetMonitorSelectionVisible(homeModel.UnitSettingsView);
                }

                // Cleared on every visit, so the admin visit affects only the next unit settings
                // visit.
                this._administrationEnteredPriorToUnitSettings = false;

                // The view model is assigned last, after it has been created or updated.
                homeModel.CurrentView = homeModel.UnitSettingsView;
            }
        }

        /// <summary>
        /// Sets the dispatch view.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void SetDispatchView(HomeViewModel homeModel)
        {
            using (new Tracer("HomeController-SetDispatchView"))
            {

                // The dispatch view model and its refresh timer are both created only on the first
                // visit, so at most one timer exists.
                if (homeModel.DispatchView == null)
                {
                    DispatchViewModel dispatchView = new DispatchViewModel();

                    // The dispatch controller also receives the home model, unlike the unit
                    // settings attach.
                    this.dispatchController.AttachModel(dispatchView, this._model);
                    homeModel.DispatchView = dispatchView;

                    // Due time and period are both the configured interval. For example, 30
                    // seconds gives a first refresh after 30000 ms and then one every 30000 ms.
                    // Callbacks run on a thread-pool thread.
                    autoRefreshTimer = new Timer(s => this.CallCADRefresh(homeModel), null, DispatchAutoRefreshInterval, DispatchAutoRefreshInterval);
                }

                // The current view is switched before the filters are copied from unit settings.
                homeModel.CurrentView = homeModel.DispatchView;
                if (homeModel.UnitSettingsView != null)
                {
                    // With the default unit filter on, the dispatch unit becomes the entry whose
                    // Value equals the unit chosen in unit settings. FirstOrDefault sets it to
                    // null if no entry matches.
                    if (this.dispatchController.IsDefaultUnitFilterEnabled() && homeModel.UnitSettingsView.SelectedUnit != null)
                    {
                        homeModel.DispatchView.SelectedUnit = homeModel.DispatchView.Units.Where(u => u.Value != null && u.Value.Equals(homeModel.UnitSettingsView.SelectedUnit.Value)).FirstOrDefault();
                    }

                    // Same rule for bases. It runs only when a base has been selected in unit
                    // settings.
                    if (this.dispatchController.IsDefaultBaseFilterEnabled() && homeModel.UnitSettingsView.SelectedBase != null)
                    {
                        homeModel.DispatchView.SelectedBase = homeModel.DispatchView.Bases.Where(b => b.Value != null && b.Value.Equals(homeModel.UnitSettingsView.SelectedBase.Value)).FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Calls the CAD refresh.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void CallCADRefresh(HomeViewModel homeModel)
        {
            // The timer is stopped before the refresh so that a slow refresh cannot overlap the
            // next tick.
            autoRefreshTimer.Change(Timeout.Infinite, Timeout.Infinite);

            // When there is no dispatch view the method returns with the timer stopped, and this
            // path does not restart it.
            if (homeModel?.DispatchView == null)
            {
                return;
            }
            // The task is created cold so that the continuation is attached before it starts.
            Task doWorkInBackground = new Task(this.dispatchController.RefreshCAD);
            // With default options the continuation runs whether RefreshCAD completes or throws,
            // so the timer is always re-armed at the configured interval.
            doWorkInBackground.ContinueWith(s => autoRefreshTimer.Change(DispatchAutoRefreshInterval, DispatchAutoRefreshInterval));
            doWorkInBackground.Start();
        }

        /// <summary>
        /// Determines whether this instance [can show dispatch view] the specified home model.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        /// <returns><c>true</c> if this instance [can show dispatch view] the specified home model; otherwise, <c>false</c> .</returns>
        private bool CanShowDispatchView(HomeViewModel homeModel)
        {
            // The dispatch command is always executable.
            return true;
        }

        /// <summary>
        /// Determines whether this instance [can show admin view] the specified home model.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        /// <returns><c>true</c> if this instance [can show admin view] the specified home model; otherwise, <c>false</c> .</returns>
        private bool CanShowAdminView(HomeViewModel homeModel)
        {
            // Read on each can-execute query, so the admin button follows the context's current
            // user.
            if (OptiMobileContext.Current.CurrentUser.IsAdmin)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the support view.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void SetSupportView(HomeViewModel homeModel)
        {
            using (new Tracer("HomeController-SetSupportView"))
            {

                // Unlike the other views, a new support view model is built and attached on every
                // visit, replacing the previous one.
                SupportViewModel supportView = new SupportViewModel();

                this.supportController.AttachModel(supportView);
                homeModel.SupportView = supportView;
                homeModel.CurrentView = homeModel.SupportView;
            }
        }

        /// <summary>
        /// Sets the patient view.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void SetPatientView(HomeViewModel homeModel)
        {
            using (new Tracer("HomeController-SetPatientView"))
            {

                if (homeModel.PatientRecordsView == null)
                {
                    PatientRecordsViewModel patientRecordsView = new PatientRecordsViewModel();

                    // The patient view gets the home model as its base before it is attached.
                    patientRecordsView.BaseModel = _model;
                    // The controller also receives the home window's view object.
                    this.patientRecordController.AttachModel(patientRecordsView, this._model.View);
                    homeModel.PatientRecordsView = patientRecordsView;
                }

                homeModel.CurrentView = homeModel.PatientRecordsView;
            }
        }

        /// <summary>
        /// Sets the admin view.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void SetAdminView(HomeViewModel homeModel)
        {
            using (new Tracer("HomeController-SetAdminView"))
            {

                if (homeModel.AdminView == null)
                {
                    AdminViewModel adminView = new AdminViewModel();
                    // The admin view keeps a reference back to the home model before it is
                    // attached.
                    adminView.HomeViewModel = homeModel;
                    this.adminController.AttachModel(adminView);
                    homeModel.AdminView = adminView;
                }

                // Set on every admin visit, so the next unit settings visit attempts the monitor
                // selection.
                this._administrationEnteredPriorToUnitSettings = true;
                homeModel.CurrentView = homeModel.AdminView;
            }
        }

        /// <summary>
        /// Opens the chart.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void OpenChart(HomeViewModel homeModel)
        {
            // Disabled for the whole attempt; the worker's completion handler re-enables it.
            homeModel.IsNewChartEnabled = false;
            // Each call to the factory yields the controller used for this one chart attempt.
            ChartController cc = lazyLoadChartControllerForNewChart.Invoke();
            int chartId = cc.GetChartId;
            // The chart id is recorded as Opening in the shared in-progress list. When the add
            // returns false, the user is told the chart is still loading and no window is shown.
            if (!OptiMobileContext.Current.InProgressChartList.TryAdd(chartId, ChartStatusType.Opening))
            {
                // The chart id is formatted into the message. For example, id 42 gives "Chart #42
                // is still loading. Please wait...".
                _messageBoxService.ShowOk(StringDeclarations.ChartOpenConfirmation, string.Format("Chart #{0} is still loading. Please wait...", chartId), CustomDialogIcon.Information);
                return;
            }
            // Shown from the worker thread after the id has been registered.
            cc.Show(false);
            int chartStatusCounter = 0;
            // Polls every 500 ms and gives up after 30 checks, about 15 seconds at most. This
            // keeps the worker busy until the chart reports it is loaded, so New Chart stays
            // disabled and repeated clicks are ignored.
            while (!cc.GetChartLoadedStatus())
            {
                Thread.Sleep(500);
                chartStatusCounter++;
                // Leaving after the limit ends the wait quietly. The Opening entry added above is
                // not removed in this method.
                if (chartStatusCounter >= 30)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// News the chart.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void NewChart(HomeViewModel homeModel)
        {
            // A chart is started only for a crew member with both a unit and a base set. Otherwise
            // the crew message is shown and the user is sent back to unit settings.
            if (IsMandatoryFieldsFilled())
            {
                // RunWorkerAsync throws if the worker is still busy, so a second New Chart request
                // that arrives before the first finishes is ignored.
                if (_worker.IsBusy)
                {
                    return;
                }
                // The home model passed here becomes the argument that DoWork casts back.
                _worker.RunWorkerAsync(homeModel);
            }
            else
            {
                ClosedNotCrewUser(this);
            }
        }
        /// <summary>
        /// Closeds the by not crew user.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void ClosedNotCrewUser(object obj)
        {
            (_model.View as System.Windows.Window).Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    // Marshalled to the window's dispatcher at Render priority, because the method
                    // is reached from the messenger as well as the command, so the caller may not
                    // be on the UI thread.
                    _messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.CrewDetailMessage, CustomDialogIcon.Information);
                    // Runs after the user acknowledges the message.
                    ReturnUnitWinodw(_model);
                }));
        }

        private void ReturnUnitWinodw(HomeViewModel homeModel)
        {
            // Returning through SetUnitSettingsView also clears the admin-visited flag.
            this.SetUnitSettingsView(homeModel);
            // Marks the crew as missing on the home model after the view switch.
            homeModel.IsCrewEmpty = true;
        }

        private bool IsMandatoryFieldsFilled()
        {
            bool isCrewAssigned = false;
            // Crew member ids come from the unit settings controller. Index 0 and index 1 of the
            // second array are read as the unit and the base.
            decimal[] userIds = unitSettingController.GetAllCrewMembers();
            decimal[] unitBase = this.unitSettingController.GetUnitAndBaseValue();
            // All three conditions must hold. Example: crew ids {5, 9}, current user 9 and
            // unitBase {3, 0} give false, because the base is 0.
            if (userIds.Contains(_model.CurrentUser.UserId) && unitBase[0] != 0 && unitBase[1] != 0)
            {
                isCrewAssigned = true;
            }
            return isCrewAssigned;
        }

        private void SetDocumentView(HomeViewModel homeModel)
        {
            // Each call creates a new controller. Any previously tracked viewer is replaced here
            // without being closed.
            this.documentController = this.lazyLoadDocumentViewController();
            // Because of the replacement above, Close and AutoCloseDocumentViewer reach only this
            // newest viewer.
            this.documentController.Show();
        }

        /// <summary>
        /// Loads the nite mode.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void LoadNiteMode(HomeViewModel homeModel)
        {
            // The application resources are swapped first, and then every open chart is asked to
            // refresh its current view.
            ChangeToNiteMode(homeModel);
            OptiMobileContext.Current.ChartViewModels.ForEach(c =>
            {
                // Keys that are not ChartViewModel instances are skipped.
                var model = c.Key as ChartViewModel;
                if (model != null)
                {
                    (model.View as Window).Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Runs on each chart window's own dispatcher, since each window may belong
                        // to a different UI thread.
                        model.UpdateCurrentViewForChartInCaseOfModeChange.Invoke();
                    }));
                }
            });
        }



        public void SetAskUserExit(bool askUserExit)
        {
            // Writes the prompt flag directly without updating _skipCloseConfirm.
            this._model.AskUserExit = askUserExit;
        }

        /// <summary>
        /// Loads the nite mode.
        /// </summary>
        /// <param name="homeModel">The home model.</param>
        private void ChangeToNiteMode(HomeViewModel homeModel)
        {
            double h = System.Windows.SystemParameters.PrimaryScreenHeight;
            // Only the width is used. Above 1450 the Resolution dictionary sets are chosen; for
            // example 1920 picks a Resolution set and 1366 picks the plain set.
            double w = System.Windows.SystemParameters.PrimaryScreenWidth;
            ConfigurationService configSave = new ConfigurationService();
            // The current NiteModeActive value is saved to configuration before the switch, and
            // the constructor reads it back at the next start.
            configSave.UpdateSetting("IsNightMode", (homeModel.NiteModeActive).ToSafeString());
            configSave.SaveSettings();
            // Every merged dictionary is removed, including any not listed below, so the new list
            // must be complete on its own.
            global::System.Windows.Application.Current.Resources.MergedDictionaries.Clear();
            string[] dictionaries;
            // Two flags choose one of four sets of 24 paths: night or day, and wide or narrow
            // screen. All four sets end with the same data template mapping.
            if (homeModel.NiteModeActive)
            {
                if (w > 1450)
                {
                    // Both night branches use the Day image, matching the constructor's choice for
                    // night mode.
                    homeModel.NiteModeImagePath = "/pelsaZo;component/NiteModeImages/Day.PNG";
                    dictionaries = new[]
                                          {
                                          "GenericsForNightModeResolution/SolidColorBrushStyles.xaml"
                                          , "GenericsForNightModeResolution/LinearGradientBrushStyles.xaml"
                                          , "GenericsForNightModeResolution/RadialGradientBrushStyles.xaml"
                                          , "GenericsForNightModeResolution/GeneralStyles.xaml"
                                          , "GenericsForNightModeResolution/TextBlockStyles.xaml"
                                          , "GenericsForNightModeResolution/ScrollStyles.xaml"
                                          , "GenericsForNightModeResolution/TextBoxStyles.xaml"
                                          , "GenericsForNightModeResolution/ToggleButtonStyles.xaml"
                                          , "GenericsForNightModeResolution/ButtonStyles.xaml"
                                          , "GenericsForNightModeResolution/CheckBoxStyles.xaml"
                                          , "GenericsForNightModeResolution/ComboBoxStyles.xaml"
                                          , "GenericsForNightModeResolution/ListBoxStyles.xaml"
                                          , "GenericsForNightModeResolution/DataGridStyles.xaml"
                                          , "GenericsForNightModeResolution/ProgressBarStyles.xaml"
                                          , "GenericsForNightModeResolution/RadioButtonStyles.xaml"
                                          , "GenericsForNightModeResolution/TabStyles.xaml"
                                          , "GenericsForNightModeResolution/TreeStyles.xaml"
                                          , "GenericsForNightModeResolution/DateTimeStyles.xaml"
                                          , "GenericsForNightModeResolution/Animations.xaml"
                                          , "GenericsForNightModeResolution/TooltipStyles.xaml"
                                          , "GenericsForNightModeResolution/LeftPanelstyles.xaml"
                                          , "GenericsForNightModeResolution/KeyBoardStyles.xaml"
                                          , "GenericsForNightModeResolution/CustomElementsStyles.xaml"
                                          , "Resources/DataTemplateMapping.xaml"
                                          };
                }
                else
                {
                    homeModel.NiteModeImagePath = "/pelsaZo;component/NiteModeImages/Day.PNG";
                    dictionaries = new[]
                                          {
                                          "GenericsForNightMode/SolidColorBrushStyles.xaml"
                                          , "GenericsForNightMode/LinearGradientBrushStyles.xaml"
                                          , "GenericsForNightMode/RadialGradientBrushStyles.xaml"
                                          , "GenericsForNightMode/GeneralStyles.xaml"
                                          , "GenericsForNightMode/TextBlockStyles.xaml"
                                          , "GenericsForNightMode/ScrollStyles.xaml"
                                          , "GenericsForNightMode/TextBoxStyles.xaml"
                                          , "GenericsForNightMode/ToggleButtonStyles.xaml"
                                          , "GenericsForNightMode/ButtonStyles.xaml"
                                          , "GenericsForNightMode/CheckBoxStyles.xaml"
                                          , "GenericsForNightMode/ComboBoxStyles.xaml"
                                          , "GenericsForNightMode/ListBoxStyles.xaml"
                                          , "GenericsForNightMode/DataGridStyles.xaml"
                                          , "GenericsForNightMode/ProgressBarStyles.xaml"
                                          , "GenericsForNightMode/RadioButtonStyles.xaml"
                                          , "GenericsForNightMode/TabStyles.xaml"
                                          , "GenericsForNightMode/TreeStyles.xaml"
                                          , "GenericsForNightMode/DateTimeStyles.xaml"
                                          , "GenericsForNightMode/Animations.xaml"
                                          , "GenericsForNightMode/TooltipStyles.xaml"
                                          , "GenericsForNightMode/LeftPanelstyles.xaml"
                                          , "GenericsForNightMode/KeyBoardStyles.xaml"
                                          , "GenericsForNightMode/CustomElementsStyles.xaml"
                                          , "Resources/DataTemplateMapping.xaml"
                                          };
                }
            }
            else
            {
                // The day image path is set once here for both screen widths.
                homeModel.NiteModeImagePath = "/pelsaZo;component/NiteModeImages/Night.PNG";
                if (w > 1450)
                {
                    dictionaries = new[]
                                          {
                                          "GenericResolution/SolidColorBrushStyles.xaml"
                                          , "GenericResolution/LinearGradientBrushStyles.xaml"
                                          , "GenericResolution/RadialGradientBrushStyles.xaml"
                                          , "GenericResolution/GeneralStyles.xaml"
                                          , "GenericResolution/TextBlockStyles.xaml"
                                          , "GenericResolution/ScrollStyles.xaml"
                                          , "GenericResolution/TextBoxStyles.xaml"
                                          , "GenericResolution/ToggleButtonStyles.xaml"
                                          , "GenericResolution/ButtonStyles.xaml"
                                          , "GenericResolution/CheckBoxStyles.xaml"
                                          , "GenericResolution/ComboBoxStyles.xaml"
                                          , "GenericResolution/ListBoxStyles.xaml"
                                          , "GenericResolution/DataGridStyles.xaml"
                                          , "GenericResolution/ProgressBarStyles.xaml"
                                          , "GenericResolution/RadioButtonStyles.xaml"
                                          , "GenericResolution/TabStyles.xaml"
                                          , "GenericResolution/TreeStyles.xaml"
                                          , "GenericResolution/DateTimeStyles.xaml"
                                          , "GenericResolution/Animations.xaml"
                                          , "GenericResolution/TooltipStyles.xaml"
                                          , "GenericResolution/LeftPanelstyles.xaml"
                                          , "GenericResolution/KeyBoardStyles.xaml"
                                          , "GenericResolution/CustomElementsStyles.xaml"
                                          , "Resources/DataTemplateMapping.xaml"
                                          };
                }
                else
                {
                    dictionaries = new[]
                                          {
                                          "Generic/SolidColorBrushStyles.xaml"
                                          , "Generic/LinearGradientBrushStyles.xaml"
                                          , "Generic/RadialGradientBrushStyles.xaml"
                                          , "Generic/GeneralStyles.xaml"
                                          , "Generic/TextBlockStyles.xaml"
                                          , "Generic/ScrollStyles.xaml"
                                          , "Generic/TextBoxStyles.xaml"
                                          , "Generic/ToggleButtonStyles.xaml"
                                          , "Generic/ButtonStyles.xaml"
                                          , "Generic/CheckBoxStyles.xaml"
                                          , "Generic/ComboBoxStyles.xaml"
                                          , "Generic/ListBoxStyles.xaml"
                                          , "Generic/DataGridStyles.xaml"
                                          , "Generic/ProgressBarStyles.xaml"
                                          , "Generic/RadioButtonStyles.xaml"
                                          , "Generic/TabStyles.xaml"
                                          , "Generic/TreeStyles.xaml"
                                          , "Generic/DateTimeStyles.xaml"
                                          , "Generic/Animations.xaml"
                                          , "Generic/TooltipStyles.xaml"
                                          , "Generic/LeftPanelstyles.xaml"
                                          , "Generic/KeyBoardStyles.xaml"
                                          , "Generic/CustomElementsStyles.xaml"
                                          , "Resources/DataTemplateMapping.xaml"
                                          };
                }
            }

            // Dictionaries are added in list order, so a later file overrides any duplicate key
            // from an earlier one. The relative paths are resolved against the application.
            dictionaries.ForEach(s => global::System.Windows.Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri(s, UriKind.Relative) }));
        }
        /// <summary>
        /// Updates the device status.
        /// </summary>
        public void UpdateDeviceStatus()
        {
            try
            {
                // The communications instance is fetched again instead of using the field. The
                // device update runs only while the EMS connection is alive.
                if (Communications.GetInstanceOfEmsCommunication(this._connectionManager, this._gatewayController).IsEmsConnectionAlive)
                {
                    // A static UpdateDeviceStatus is called on a different Communications type,
                    // not on the instance obtained above.
                    meldaRel.Communications.UpdateDeviceStatus();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so logout and the model's status event
                // continue after a failed update.
                LogManager.GetLogger(LogType.Error).Error("Updating the service device information has failed.", ex);
            }
        }

        /// <summary>
        /// Dispose managed/unmanaged objects
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Cleanup runs only for a managed dispose. A call with false does nothing here.
            if (disposing)
            {
                // Remove event subscription from model
                if (_model?.UpdateDeviceStatus != null)
                {
                    // The handler is removed and then the model's delegate is set to null, so any
                    // other subscribers are dropped as well.
                    this._model.UpdateDeviceStatus -= UpdateDeviceStatus;
                    this._model.UpdateDeviceStatus = null;
                }

                //Dispose referenced variables
                Dispose();
                // The timer exists only if the dispatch view was opened at least once.
                if (autoRefreshTimer != null)
                    this.autoRefreshTimer.Dispose();
                // The field is cleared after disposal whether or not a timer existed.
                this.autoRefreshTimer = null;

                //calling the base classes dispose
                base.Dispose(disposing);
            }
        }
    }
}
