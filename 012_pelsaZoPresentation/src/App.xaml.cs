/*
 * Starts the WPF application, then passes commands from a SignalR hub into the local SQLite
 * database and into the open chart view models. The static constructor sets up logging and can
 * delete the database file named on the command line. OnStartup checks the OS service pack and
 * enforces a single instance. It then registers the bootstrapper's registrars, repairs or backs up
 * the database file, runs the bootstrapper, creates the shared connection manager and builds the
 * static screen-rule maps from control bindings. Hub handlers registered in
 * EstablishHubConnectionMessage read _connectionManager and
 * OptiMobileContext.Current.ChartViewModels, write notification rows and echo each message back to
 * the hub. Dialogs raised by hub messages are queued on the Dispatcher, while view-model updates
 * run on the thread that delivered the message.
 */
using Microsoft.AspNet.SignalR.Client;
using pelsaZo.Application;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views;
using pelsaZo.Common;
using pelsaZo.Common.Logger;
using pelsaZo.Database;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Messaging;
using pelsaZo.Library.Scripts;
using pelsaZo.Presentation.Resources;
using pelsaZo.Presentation.UserControls;
using pelsaZo.Presentation.Views;
using pelsaZo.Synchronization;
using pelsaZo.Synchronization.ApiEntities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace pelsaZo.Presentation
{
    public partial class App : System.Windows.Application
    {

        /// <summary>
        /// Shared by the hub handlers and the static helpers in the hub region. It stays null until
        /// OnStartup assigns it after bootstrapper.Run, so every database call below depends on
        /// that order.
        /// </summary>
        protected static pelsaZo.Framework.Data.Sqlite.ConnectionManagerSQLite _connectionManager;
        /// <summary>
        /// Read once when the App instance is constructed. Convert.ToInt32 turns a missing setting
        /// into 0 and throws FormatException for non-numeric text, which stops the App from being
        /// created. The value is passed to the shutdown and chart-close dialogs.
        /// </summary>
        int _counter = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings.Get("GetCounter"));
        /// <summary>
        /// Hub endpoint passed to HubConnection in EstablishHubConnectionMessage; it is null when
        /// the setting is absent.
        /// </summary>
        string strSignalRMessageURL = System.Configuration.ConfigurationManager.AppSettings.Get("SignalRMessageURL");
        /// <summary>
        /// Shown upper-cased inside the remote-connection error dialog in
        /// App_DispatcherUnhandledException.
        /// </summary>
        string strServiceName = System.Configuration.ConfigurationManager.AppSettings.Get("ServiceName");
        /// <summary>
        /// Proxy for the hub named MyHub, assigned in EstablishHubConnectionMessage; every handler
        /// below sends its reply through it.
        /// </summary>
        private Microsoft.AspNet.SignalR.Client.IHubProxy _hub;
        /// <summary>
        /// Kept in a field so PartialChartUploadOn can call Start on the same connection again.
        /// </summary>
        private Microsoft.AspNet.SignalR.Client.HubConnection connection;
        private static string dbname;
        /// <summary>
        /// Compared with each command-line argument after that argument is lower-cased, so CLEARDB
        /// and ClearDb also match.
        /// </summary>
        private const string cleardb = "cleardb";
        /// <summary>
        /// These Win32 imports are used only in OnStartup, to bring forward an instance that is
        /// already running.
        /// </summary>
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool SetForegroundWindow(System.IntPtr hWnd);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Win32 ShowWindow command that restores a minimized window to its previous size and
        /// position.
        /// </summary>
        const int SW_RESTORE = 9;

        /// <summary>
        /// Detects if the window is minimized
        /// </summary>
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool IsIconic(IntPtr hWnd);
        
        /// <summary>
        /// Runs once, before the App instance exists and so before OnStartup. The database name is
        /// read here, before OnStartup can replace it from e.Args[0]. Logging is configured before
        /// LogStartup and ClearDB because both write through LogManager.
        /// </summary>
        static App()
        {
            dbname = OptiMobileContext.Current.CurrentDatabaseName;
            pwd = OptiMobileContext.Current.DPArray;

            // Reads the log4net section of pelsaZo.exe.config; the 003 loggers added below write
            // through its ApplicationLogger and UploadLogger.
            log4net.Config.XmlConfigurator.Configure();
            var logManager = new LogManager();

            // Always log INFO and ERROR messages
            logManager.TryAdd(LogType.Info, "ApplicationLogger");
            logManager.TryAdd(LogType.Error, "ApplicationLogger");

            // Debug logging is turned on by any value that contains the character 1. So 1 and 10
            // both enable it, while 0, true or an empty value do not.
            var logDebug = ConfigurationManager.AppSettings["LogDebug"];
            if (!string.IsNullOrEmpty(logDebug))
            {
                // logDebug > 0, always include Debug messages in logging
                if (logDebug.Contains("1"))
                    logManager.TryAdd(LogType.Debug, "ApplicationLogger");
            }

            // Upload logging follows the same containment rule but writes to the separate
            // UploadLogger.
            var logUpload = ConfigurationManager.AppSettings["LogUpload"];
            if (!string.IsNullOrEmpty(logUpload))
            {
                if (logUpload.Contains("1"))
                    logManager.TryAdd(LogType.Upload, "UploadLogger");
            }

            // The startup banner is written first, so any ClearDB messages follow it in the log.
            LogStartup();
            // Deleting here, ahead of OnStartup, means the file is already gone when OnStartup
            // checks the database file and creates the connection manager.
            ClearDB();
           
            ExecuteAction.Initialize();

        }
        /// <summary>
        /// Writes one INFO line with the name and version of the entry assembly, the version of the
        /// assembly holding App, and the OS version string. The entry assembly is the launched
        /// executable, so both versions are recorded even when they differ.
        /// </summary>
        private static void LogStartup()
        {
            var entryAssemblyName = Assembly.GetEntryAssembly().GetName();
            var applicationName = entryAssemblyName.Name.ToString();
            var applicationVersion = entryAssemblyName.Version.ToString();
            var dllVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();            
            var OS = Environment.OSVersion.ToString();

            LogManager.GetLogger(LogType.Info).Info("Starting " + applicationName + ": Version: " + applicationVersion + ", DLLVersion: " + dllVersion + ", OS: " + OS);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        /// <summary>
        /// Sets both formatting and UI culture, on the calling thread only. OnStartup calls it
        /// first, so resource loading and later date handling on the UI thread use the configured
        /// DateCulture. Other threads keep their own culture.
        /// </summary>
        private void SetDateCulture()
        {
            Thread.CurrentThread.CurrentCulture = OptiMobileContext.Current.DateCulture;
            Thread.CurrentThread.CurrentUICulture = OptiMobileContext.Current.DateCulture;
        }

        /// <summary>
        /// The steps run in a fixed order: OS check, culture, resources, database-name override,
        /// single-instance check, exception handlers, registrars, database file repair,
        /// bootstrapper, connection manager, then screen rules. The OS and single-instance checks
        /// leave before base.OnStartup, so in those cases no handlers or bootstrapper are set up.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            var osInfo = System.Environment.OSVersion;
            // Matches Windows version 6.1 (Windows 7 / Server 2008 R2) when the upper-cased
            // service pack string differs from Sp1String.
            if (osInfo.Version.Major == 6 && osInfo.Version.Minor == 1 && !osInfo.ServicePack.ToUpper().Equals(StringsResource.Sp1String))
            {
                var msgWindow = new MessageBoxWindow(StringsResource.Information, Framework.Services.Interfaces.CustomDialogButton.YesNo, "Yes", "No", StringsResource.Sp1NotFound, false);
                // The dialog blocks until it is answered. Yes opens Sp1URL through Process.Start
                // before the process exits.
                if (msgWindow.ShowMessageWindow() == Framework.Services.Interfaces.CustomDialogResult.Yes)
                {
                    Process.Start(StringsResource.Sp1URL);
                }
                // The process exits with code 0 whichever button is pressed.
                Environment.Exit(0);
            }


            SetDateCulture();

            // Under unit tests the style dictionaries are never merged, so the views built later
            // in LoadStaticFiles run without them.
            if (!UnitTestDetector.IsRunningUnitTest)
                LoadResources();

            // A first argument replaces the database name for the whole run. This is the same
            // value that ClearDB read as args[1] of the full command line.
            if (e.Args.Length > 0)
                OptiMobileContext.Current.CurrentDatabaseName = e.Args[0];

            //to check multiple instances
            var current = Process.GetCurrentProcess();
            // Instances are matched only by process name, so a copy with the same executable name
            // started from another folder also counts.
            var processes = Process.GetProcessesByName(current.ProcessName);
            if (processes.Length > 1)
            {
                var otherIndex = 0;
                // Picks the entry that is not this process: if processes[0] is this process, index
                // 1 is the target, otherwise index 0. With three or more instances only the first
                // two entries are considered.
                if (processes.FirstOrDefault().Id == current.Id)
                {
                    otherIndex = 1;
                }
                else
                {
                    otherIndex = 0;
                }
                // A minimized window is restored before SetForegroundWindow, so the user sees it
                // at its normal size.
                bool isIconic = IsIconic(processes[otherIndex].MainWindowHandle);
                if (isIconic)
                {
                    ShowWindowAsync(processes[otherIndex].MainWindowHandle, SW_RESTORE);
                }
                SetForegroundWindow(processes[otherIndex].MainWindowHandle);
                // Returning before base.OnStartup means this instance never runs the bootstrapper
                // or opens the database.
                System.Windows.Application.Current.Shutdown();
                return;
            }

            // base.OnStartup raises the Startup event, so Startup handlers run only for the
            // surviving instance and before the bootstrapper runs.
            base.OnStartup(e);

            // The handlers are attached only after the OS and single-instance checks, so failures
            // in those checks are not routed through them.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            // Exceptions on threads other than the UI thread go to the domain handler, which only
            // logs them.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // All six registrars are added before Run. Run itself waits until the database file
            // steps below have finished, so those steps complete before it starts.
            var bootstrapper = new Bootstrapper();

            bootstrapper.AddRegistrar(new ServiceRegistrar());
            bootstrapper.AddRegistrar(new ControllerRegistrar());
            bootstrapper.AddRegistrar(new ViewModelRegistrar());
            bootstrapper.AddRegistrar(new Presentation.Services.ServiceRegistrar());
            bootstrapper.AddRegistrar(new Presentation.Services.ViewRegistrar());
            bootstrapper.AddRegistrar(new SettingsRegistrar());

            // Convert.ToBoolean returns false for a missing setting and throws for text other than
            // true or false. When the setting is true and the database exists, the file is renamed
            // to pelsaZoNonSync.db in the working directory. An older file of that name is
            // deleted first.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["CreateSyncDataBase"]) && File.Exists(OptiMobileContext.Current.CurrentDatabaseName))
            {
                if (File.Exists(OptiMobileContext.Current.CurrentDatabaseName))
                {
                    if (File.Exists("pelsaZoNonSync.db"))
                        File.Delete("pelsaZoNonSync.db");
                    File.Move(OptiMobileContext.Current.CurrentDatabaseName, "pelsaZoNonSync.db");
                }

            }
            else if (new SynchronizerRebootTracker().RebootStatus)
            {
                // Reached only when CreateSyncDataBase did not trigger the rename. A true reboot
                // flag, set by the emergency branch below on an earlier run, makes this start
                // discard the database file.
                LogManager.GetLogger(LogType.Info).Info("A reboot occurred during the first startup.");
                LogManager.GetLogger(LogType.Info).Info("The existing database file is being deleted " + OptiMobileContext.Current.CurrentDatabaseName);

                if(File.Exists(OptiMobileContext.Current.CurrentDatabaseName))
                {
                    File.Delete(OptiMobileContext.Current.CurrentDatabaseName);
                }

                // The flag is cleared right after the deletion, so one set flag causes exactly one
                // deletion.
                new SynchronizerRebootTracker().RebootStatus = false;


            }
            //get existing database size
            FileInfo databasefileinfo = new FileInfo(OptiMobileContext.Current.CurrentDatabaseName);

            // A zero-byte file is deleted so it is not treated as an existing database. For
            // example, a file of length 0 is removed, while a 4096-byte file stays and goes on to
            // the critical-data check.
            if(databasefileinfo.Exists && databasefileinfo.Length == 0)
            {
                databasefileinfo.Delete();
            }

            if(File.Exists(OptiMobileContext.Current.CurrentDatabaseName))
            {
                // True only when the check query returned rows and at least one of them has a
                // count of zero. Errors report false, and startup continues.
                if(TryCheckForMissingCriticalTableData())
                {
                    string strTitle = "pelsaZo cannot continue";
                    string strMessage = "A fatal issue with the last synchronization attempt has been detected.\r\n\r\nYour existing database will be backed up.\r\nPlease contact support for assistance.\r\npelsaZo will be shutdown.";
                    LogManager.GetLogger(LogType.Info).Error("Critical data is missing from this database.");

                    // The warning blocks until Ok is pressed; the backup is made only after that.
                    MessageBoxWindow msg = new MessageBoxWindow(strTitle, Framework.Services.Interfaces.CustomDialogButton.OkOnly, Framework.Services.Interfaces.CustomDialogIcon.Warning, "Ok", "", strMessage, false);
                    msg.ShowMessageWindow();

                    // Created in the working directory, like pelsaZoNonSync.db above.
                    string strEmergencyFileName = "pelsaZoEmergency.db";
                    LogManager.GetLogger(LogType.Info).Error("The existing database is being moved to " + strEmergencyFileName);

                    if(File.Exists(strEmergencyFileName))
                    {
                        LogManager.GetLogger(LogType.Info).Info("A file named " + strEmergencyFileName + " and is being removed.");
                        File.Delete(strEmergencyFileName);
                    }

                    if(File.Exists(OptiMobileContext.Current.CurrentDatabaseName))
                    {
                        LogManager.GetLogger(LogType.Info).Info("The " + OptiMobileContext.Current.CurrentDatabaseName + " is being backed up as " + strEmergencyFileName + ".");
                        // Copied, not moved. The original stays in place, and the reboot flag set
                        // next makes the following start delete it in the reboot branch above.
                        File.Copy(OptiMobileContext.Current.CurrentDatabaseName, strEmergencyFileName);
                    }

                    LogManager.GetLogger(LogType.Info).Info("Adding the Reboot tracker flag so that the application will create a new database following a restart.");
                    // The flag is set before Shutdown so it outlives this run and triggers the
                    // deletion branch on the next start.
                    new SynchronizerRebootTracker().RebootStatus = true;
                    LogManager.GetLogger(LogType.Info).Info("pelsaZo is shutting down.");
                    Shutdown();
                }
            }

            // Runs only after the database file has been renamed, deleted or backed up as needed.
            bootstrapper.Run();

            // The shared manager used by every hub helper. It is created after the file steps, so
            // it uses the final value of CurrentDatabaseName.
            _connectionManager = new ConnectionManagerSQLite(new ConnectionManagerConfiguration(OptiMobileContext.Current.CurrentDatabaseName, OptiMobileContext.Current.DPArray));

            // Screen-rule maps are built after the connection manager exists;
            // IsLoadedStaticFilesRules tells readers when they are ready.
            LoadStaticFiles();

            if (UnitTestDetector.IsRunningUnitTest)
                Shutdown(); // stop WPF abilities while running a unit test

        }

        /// <summary>
        /// Replaces every merged dictionary with one of four parallel sets of 24 dictionaries. The
        /// set is chosen by the IsNightMode setting and by the primary screen width in
        /// device-independent units.
        /// </summary>
        private void LoadResources()
        {

            var screenHeight = SystemParameters.PrimaryScreenHeight;
            var screenWidth = SystemParameters.PrimaryScreenWidth;
            // Clearing first means a second call swaps themes instead of stacking two sets that
            // define the same keys.
            Resources.MergedDictionaries.Clear();
            string[] resources;
            #region Night mode list of resources
            // Convert.ToBoolean returns false for a missing setting, so day mode is the default.
            // Text other than true or false throws here.
            if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsNightMode"]))
            {
                // A width above 1450 picks the Resolution folder. For example, a 1920-wide screen
                // gets GenericsForNightModeResolution, while a 1366-wide or exactly 1450-wide
                // screen gets GenericsForNightMode.
                if (screenWidth > 1450)
                {
                    resources = new string[]
                {
                   "GenericsForNightModeResolution/SolidColorBrushStyles.xaml",
                   "GenericsForNightModeResolution/LinearGradientBrushStyles.xaml",
                   "GenericsForNightModeResolution/RadialGradientBrushStyles.xaml",
                   "GenericsForNightModeResolution/GeneralStyles.xaml",
                   "GenericsForNightModeResolution/TextBlockStyles.xaml",
                   "GenericsForNightModeResolution/ScrollStyles.xaml",
                   "GenericsForNightModeResolution/TextBoxStyles.xaml",
                   "GenericsForNightModeResolution/ToggleButtonStyles.xaml",
                   "GenericsForNightModeResolution/ButtonStyles.xaml",
                   "GenericsForNightModeResolution/CheckBoxStyles.xaml",
                   "GenericsForNightModeResolution/ComboBoxStyles.xaml",
                   "GenericsForNightModeResolution/ListBoxStyles.xaml",
                   "GenericsForNightModeResolution/DataGridStyles.xaml",
                   "GenericsForNightModeResolution/ProgressBarStyles.xaml",
                   "GenericsForNightModeResolution/RadioButtonStyles.xaml",
                   "GenericsForNightModeResolution/TabStyles.xaml",
                   "GenericsForNightModeResolution/TreeStyles.xaml",
                   "GenericsForNightModeResolution/DateTimeStyles.xaml",
                   "GenericsForNightModeResolution/Animations.xaml",
                   "GenericsForNightModeResolution/TooltipStyles.xaml",
                   "GenericsForNightModeResolution/LeftPanelstyles.xaml",
                   "GenericsForNightModeResolution/KeyBoardStyles.xaml",
                   "GenericsForNightModeResolution/CustomElementsStyles.xaml",
                   "Resources/DataTemplateMapping.xaml"
                };

                }
                else
                {
                    resources = new string[]
                    {
                    "GenericsForNightMode/SolidColorBrushStyles.xaml",
                    "GenericsForNightMode/LinearGradientBrushStyles.xaml",
                    "GenericsForNightMode/RadialGradientBrushStyles.xaml",
                    "GenericsForNightMode/GeneralStyles.xaml",
                    "GenericsForNightMode/TextBlockStyles.xaml",
                    "GenericsForNightMode/ScrollStyles.xaml",
                    "GenericsForNightMode/TextBoxStyles.xaml",
                    "GenericsForNightMode/ToggleButtonStyles.xaml",
                    "GenericsForNightMode/ButtonStyles.xaml",
                    "GenericsForNightMode/CheckBoxStyles.xaml",
                    "GenericsForNightMode/ComboBoxStyles.xaml",
                    "GenericsForNightMode/ListBoxStyles.xaml",
                    "GenericsForNightMode/DataGridStyles.xaml",
                    "GenericsForNightMode/ProgressBarStyles.xaml",
                    "GenericsForNightMode/RadioButtonStyles.xaml",
                    "GenericsForNightMode/TabStyles.xaml",
                    "GenericsForNightMode/TreeStyles.xaml",
                    "GenericsForNightMode/DateTimeStyles.xaml",
                    "GenericsForNightMode/Animations.xaml",
                    "GenericsForNightMode/TooltipStyles.xaml",
                    "GenericsForNightMode/LeftPanelstyles.xaml",
                    "GenericsForNightMode/KeyBoardStyles.xaml",
                    "GenericsForNightMode/CustomElementsStyles.xaml",
                    "Resources/DataTemplateMapping.xaml"
                    };
                }
            }
            #endregion
            else
            {
                #region Day mode list of resources
                // Day mode uses the same width rule: above 1450 it picks GenericResolution,
                // otherwise Generic.
                if (screenWidth > 1450)
                {
                    resources = new string[]
                    {
                   "GenericResolution/SolidColorBrushStyles.xaml",
                   "GenericResolution/LinearGradientBrushStyles.xaml",
                   "GenericResolution/RadialGradientBrushStyles.xaml",
                   "GenericResolution/GeneralStyles.xaml",
                   "GenericResolution/TextBlockStyles.xaml",
                   "GenericResolution/ScrollStyles.xaml",
                   "GenericResolution/TextBoxStyles.xaml",
                   "GenericResolution/ToggleButtonStyles.xaml",
                   "GenericResolution/ButtonStyles.xaml",
                   "GenericResolution/CheckBoxStyles.xaml",
                   "GenericResolution/ComboBoxStyles.xaml",
                   "GenericResolution/ListBoxStyles.xaml",
                   "GenericResolution/DataGridStyles.xaml",
                   "GenericResolution/ProgressBarStyles.xaml",
                   "GenericResolution/RadioButtonStyles.xaml",
                   "GenericResolution/TabStyles.xaml",
                   "GenericResolution/TreeStyles.xaml",
                   "GenericResolution/DateTimeStyles.xaml",
                   "GenericResolution/Animations.xaml",
                   "GenericResolution/TooltipStyles.xaml",
                   "GenericResolution/LeftPanelstyles.xaml",
                   "GenericResolution/KeyBoardStyles.xaml",
                   "GenericResolution/CustomElementsStyles.xaml",
                   "Resources/DataTemplateMapping.xaml"
                    };

                }
                else
                {
                    resources = new string[]
                    {
                    "Generic/SolidColorBrushStyles.xaml",
                    "Generic/LinearGradientBrushStyles.xaml",
                    "Generic/RadialGradientBrushStyles.xaml",
                    "Generic/GeneralStyles.xaml",
                    "Generic/TextBlockStyles.xaml",
                    "Generic/ScrollStyles.xaml",
                    "Generic/TextBoxStyles.xaml",
                    "Generic/ToggleButtonStyles.xaml",
                    "Generic/ButtonStyles.xaml",
                    "Generic/CheckBoxStyles.xaml",
                    "Generic/ComboBoxStyles.xaml",
                    "Generic/ListBoxStyles.xaml",
                    "Generic/DataGridStyles.xaml",
                    "Generic/ProgressBarStyles.xaml",
                    "Generic/RadioButtonStyles.xaml",
                    "Generic/TabStyles.xaml",
                    "Generic/TreeStyles.xaml",
                    "Generic/DateTimeStyles.xaml",
                    "Generic/Animations.xaml",
                    "Generic/TooltipStyles.xaml",
                    "Generic/LeftPanelstyles.xaml",
                    "Generic/KeyBoardStyles.xaml",
                    "Generic/CustomElementsStyles.xaml",
                    "Resources/DataTemplateMapping.xaml"
                    };
                }
            }
            #endregion
            // Dictionaries are added in list order, and on a duplicate key the dictionary merged
            // later wins, so reordering a list can change which style applies. DataTemplateMapping
            // is shared by all four sets and is always added last.
            resources.ForEach(
                s => Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary()
                {
                    Source = new Uri(s, UriKind.Relative)
                })
            );


        }
        /// <summary>
        /// Only logs. This event cannot keep the process alive; an exception arriving here still
        /// ends the process after the handler returns.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LogManager.GetLogger(LogType.Info).Error("CurrentDomain_UnhandledException", (Exception)e.ExceptionObject);
        }
        /// <summary>
        /// UI-thread exceptions are logged and then marked handled, so the application keeps
        /// running after any of them.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogManager.GetLogger(LogType.Info).Error("App_DispatcherUnhandledException", e.Exception);

            // An inner exception whose message equals RemoteConnectionError gets a queued dialog
            // naming the service, and any other inner exception is only logged. Without an inner
            // exception, a generic Error dialog is shown at once.
            if (e.Exception.InnerException != null)
            {
                if (e.Exception.InnerException.Message == StringsResource.RemoteConnectionError)
                {
                    // Queued at Render priority instead of shown here, so the handler returns and
                    // sets Handled before the dialog opens.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        MessageBoxWindow msg = new MessageBoxWindow(StringsResource.Information, Framework.Services.Interfaces.CustomDialogButton.OkOnly, StringsResource.Ok, StringsResource.Cancel, string.Format(StringsResource.SignalRConnError, strServiceName.ToUpper()), false);
                        msg.ShowMessageWindow();
                    }));
                }
            }
            else
            {
                MessageBoxWindow msg = new MessageBoxWindow(StringsResource.Information, Framework.Services.Interfaces.CustomDialogButton.OkOnly, StringsResource.Ok, StringsResource.Cancel, StringsResource.Error, false);
                msg.ShowMessageWindow();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Fills two context dictionaries used by the screen rules. The first maps upper-cased
        /// binding paths to Tables.X.Y column names. The second holds, for each listed view, the
        /// column list built from its control bindings. The mapping has to be complete first
        /// because GetChildAndBindingPath looks paths up in it while building the second map.
        /// </summary>
        private void LoadStaticFiles()
        {
            // Keys are upper-case because the lookup upper-cases the binding path; a mixed-case
            // key here would never match. Several keys share one column; for example, the wound
            // care, cardiac and airway ACTIONVALUE keys all map to Tables.PR_PROCEDURES.FIELD3.
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDCREW1USER"] = "Tables.Pr_Main.CREW1";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDCREW2USER"] = "Tables.Pr_Main.CREW2";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDCREW3USER"] = "Tables.Pr_Main.CREW3";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDCREW4USER"] = "Tables.Pr_Main.CREW4";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["MEDSIVTEXT"] = "Tables.Pr_Prior_Meds.Med_Id";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REF_IDOTHERVALUE"] = "Tables.PR_MAIN.REF_ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REC_IDOTHERVALUE"] = "Tables.PR_MAIN.REC_ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["LOCATION_NAME"] = "Tables.PR_NFIRS.LOCATION_NAME";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDSTREETHIGHWAY"] = "Tables.PR_NFIRS.HIGHWAY_NAME";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDSTATE"] = "Tables.PR_NFIRS.STATE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["CITYTEXT"] = "Tables.PR_NFIRS.CITY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDZIP"] = "Tables.PR_NFIRS.ZIP_CODE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDPROPERTYTYPE"] = "Tables.PR_NFIRS.PROPERTY_USED_FID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDINCIDENT"] = "Tables.PR_NFIRS.INCIDENT_TYPE_FID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDNUMBERMILEPOST"] = "Tables.PR_NFIRS.NUMBER_MILEPOST";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDSTREETCODEPREFIX"] = "Tables.PR_NFIRS.STREET_PREFIX_CODE_FID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDSTREETCODESUFFIX"] = "Tables.PR_NFIRS.STREET_PREFIX_CODE_FID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDSTREETTYPE"] = "Tables.PR_NFIRS.STREET_PREFIX_CODE_FID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDCROSSSTREETSDIRECTIONSORNATIONALGRIDS"] = "Tables.PR_NFIRS.DIRECTIONS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDACTIONSTAKENCODE"] = "Tables.PR_NFIRS.PRIMARY_ACTION_TAKEN_FID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.GCS_SCORE"] = "Tables.PR_VITALS.GCS_SCORE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REF_IDVALUE"] = "Tables.V_LOCATION_REF.NAME";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REF_IDEMSVALUE"] = "Tables.V_LOCATION_REF.NAME";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REC_IDVALUE"] = "Tables.V_LOCATION_REC.NAME";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REC_IDEMSVALUE"] = "Tables.V_LOCATION_REC.NAME";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_GCS_QUALIFIER.EVENTID"] = "Tables.PR_GCS_QUALIFIER.EVENTID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREF.STATEOTHERVALUE"] = "Tables.V_LOCATION_REF.STATE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREF.CITY"] = "Tables.V_LOCATION_REF.CITY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREF.ADDR1"] = "Tables.V_LOCATION_REF.ADDR1";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREF.ADDR2"] = "Tables.V_LOCATION_REF.ADDR2";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREF.REF_COUNTRYOTHERVALUE"] = "Tables.V_LOCATION_REF.COUNTRY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREF.APT_SUITE_ROOM"] = "Tables.V_LOCATION_REF.APT_SUITE_ROOM";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREF.MILE_POST_MAJOR_ROADWAY"] = "Tables.V_LOCATION_REF.MILE_POST_MAJOR_ROADWAY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREF.CROSS_STREET"] = "Tables.V_LOCATION_REF.CROSS_STREET";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREF.CENSUS_TRACT"] = "Tables.V_LOCATION_REF.CENSUS_TRACT";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REF_ZIP"] = "Tables.V_LOCATION_REF.ZIP";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REF_COUNTYEMSVALUE"] = "Tables.V_LOCATION_REF.COUNTY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REF_COUNTYOTHERVALUE"] = "Tables.V_LOCATION_REF.COUNTY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["REFOTHERCITYCOMBOVALUE"] = "Tables.V_LOCATION_REF.CITY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["RECOTHERCITYCOMBOVALUE"] = "Tables.V_LOCATION_REC.CITY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["COMBOCITY"] = "Tables.PT_MAIN.CITY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.STATEOTHERVALUE"] = "Tables.V_LOCATION_REC.STATE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.CITY"] = "Tables.V_LOCATION_REC.CITY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.ADDR1"] = "Tables.V_LOCATION_REC.ADDR1";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.ADDR2"] = "Tables.V_LOCATION_REC.ADDR2";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.APT_SUITE_ROOM"] = "Tables.V_LOCATION_REC.APT_SUITE_ROOM";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.MILE_POST_MAJOR_ROADWAY"] = "Tables.V_LOCATION_REC.MILE_POST_MAJOR_ROADWAY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.CROSS_STREET"] = "Tables.V_LOCATION_REC.CROSS_STREET";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.CENSUS_TRACT"] = "Tables.V_LOCATION_REC.CENSUS_TRACT";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.REC_COUNTRYOTHERVALUE"] = "Tables.V_LOCATION_REC.COUNTRY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.ZIP"] = "Tables.V_LOCATION_REC.ZIP";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_ADDRESSREC.REC_COUNTYOTHERVALUE"] = "Tables.V_LOCATION_REC.COUNTY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALREFERRING.NAME"] = "Tables.V_LOCATION_REF.NAME";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALREFERRING.STATE"] = "Tables.V_LOCATION_REF.STATE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALREFERRING.CITY"] = "Tables.V_LOCATION_REF.CITY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALREFERRING.ADDR1"] = "Tables.V_LOCATION_REF.ADDR1";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALREFERRING.ADDR2"] = "Tables.V_LOCATION_REF.ADDR2";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALREFERRING.COUNTRY"] = "Tables.V_LOCATION_REF.COUNTRY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALREFERRING.COUNTY"] = "Tables.V_LOCATION_REF.COUNTY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALREFERRING.ZIP"] = "Tables.V_LOCATION_REF.ZIP";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALRECEIVING.NAME"] = "Tables.V_LOCATION_REC.NAME";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALRECEIVING.STATE"] = "Tables.V_LOCATION_REC.STATE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALRECEIVING.CITY"] = "Tables.V_LOCATION_REC.CITY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALRECEIVING.ADDR1"] = "Tables.V_LOCATION_REC.ADDR1";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALRECEIVING.ADDR2"] = "Tables.V_LOCATION_REC.ADDR2";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALRECEIVING.COUNTRY"] = "Tables.V_LOCATION_REC.COUNTRY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALRECEIVING.COUNTY"] = "Tables.V_LOCATION_REC.COUNTY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.HOSPITALRECEIVING.ZIP"] = "Tables.V_LOCATION_REC.ZIP";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.VS_HR"] = "Tables.PR_VITALS.VS_HR";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.VS_RESP"] = "Tables.PR_VITALS.VS_RESP";
            // The indexer overwrites the value set earlier for this key, so binding path
            // TABLES.PR_VITALS.GCS_SCORE ends up mapped to GCS_TOTAL.
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.GCS_SCORE"] = "Tables.PR_VITALS.GCS_TOTAL";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.EFFORTVALUE"] = "Tables.PR_VITALS.VS_RESP_EFFORT";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.HRMETHODVALUE"] = "Tables.PR_VITALS.HR_METHOD";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.BPMETHODVALUE"] = "Tables.PR_VITALS.BP_METHOD";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.ECGTYPEVALUE"] = "Tables.PR_VITALS.VS_ECGTYPE";
            // The above and below variants of each GCS part map to the same column, so either
            // control contributes GCS_E, GCS_V or GCS_M.
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.GCSEABOVEVALUE"] = "Tables.PR_VITALS.GCS_E";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.GCSEBELOWVALUE"] = "Tables.PR_VITALS.GCS_E";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.GCSVABOVEVALUE"] = "Tables.PR_VITALS.GCS_V";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.GCSVBELOWVALUE"] = "Tables.PR_VITALS.GCS_V";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.GCSMABOVEVALUE"] = "Tables.PR_VITALS.GCS_M";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS.GCSMBELOWVALUE"] = "Tables.PR_VITALS.GCS_M";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_GCS_QUALIFIER.QUALIFIERVALUE"] = "Tables.PR_GCS_QUALIFIER.ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS_RHYTHM.RHYTHMVALUE"] = "Tables.PR_VITALS_RHYTHM.RHY_ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_VITALS_ECGMETHOD.ECGMETHODVALUE"] = "Tables.PR_VITALS_ECGMETHOD.ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REF_MODEVALUE"] = "Tables.V_PRMODES_SERVICES_REF.ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.CCDURATIONNULLABLE"] = "Tables.PR_MAIN.CCDURATION";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.DURATIONOFCOMPLAINTVALUE"] = "Tables.PR_MAIN.CCDURUNITS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_INJURY_LOCATION.ANATOMICLOCVALUE"] = "Tables.PR_INJURY_LOCATION.LOCATION_ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_EXAM.EXAM_VALUE_ID"] = "Tables.V_PR_NEMSIS3_EXAM_HEART.ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PTRACE.RACEVALUE"] = "Tables.PR_PTRACE.RACE_ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PT_MAIN.WEIGHT_TYPEVALUE"] = "Tables.PT_MAIN.WEIGHT_TYPE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PT_MAIN.AGETYPEVALUE"] = "Tables.PR_PT_MAIN.AGE_TYPE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REC_MODEVALUE"] = "Tables.V_PRMODES_SERVICES_REC.ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDCREW1ROLE"] = "Tables.V_PR_CREW1.ROLE";
            // A crew member's student and preceptor check boxes both map to that member's PS
            // column.
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["ISCHECKEDCREW1STUDENT"] = "Tables.V_PR_CREW1.PS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["ISCHECKEDCREW1PRECEPTOR"] = "Tables.V_PR_CREW1.PS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDCREW2ROLE"] = "Tables.V_PR_CREW2.ROLE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDCREW3ROLE"] = "Tables.V_PR_CREW3.ROLE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["SELECTEDCREW4ROLE"] = "Tables.V_PR_CREW4.ROLE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["ISCHECKEDCREW2STUDENT"] = "Tables.V_PR_CREW2.PS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["ISCHECKEDCREW2PRECEPTOR"] = "Tables.V_PR_CREW2.PS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["ISCHECKEDCREW3STUDENT"] = "Tables.V_PR_CREW3.PS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["ISCHECKEDCREW3PRECEPTOR"] = "Tables.V_PR_CREW3.PS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["ISCHECKEDCREW4STUDENT"] = "Tables.V_PR_CREW4.PS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["ISCHECKEDCREW4PRECEPTOR"] = "Tables.V_PR_CREW4.PS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.ALSASSESSMENTVALUE"] = "Tables.PR_MAIN.ALS_ASSESSMENT";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.SECDURATIONNULLABLE"] = "Tables.PR_MAIN.SECDURATION";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.SECC"] = "Tables.PR_MAIN.SECC";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.DURATIONOFCOMPLAINTSECUNITSVALUE"] = "Tables.PR_MAIN.SECDURUNITS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_LABS.GLU"] = "Tables.V_RPT_PTA_LABS.GLU";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_COMPLAINT.DURATIONNULLABLE"] = "Tables.PR_COMPLAINT.DURATION";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_COMPLAINT.COMPLAINTDURUNITVALUE"] = "Tables.PR_COMPLAINT.DURUNIT";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PROC_COMPLICATIONS.COMPLICATIONSVALUE"] = "Tables.PR_PROC_COMPLICATIONS.COMPLICATION";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PROCEDURES.WOUNDCAREACTIONVALUE"] = "Tables.PR_PROCEDURES.FIELD3";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PROCEDURES.U"] = "Tables.PR_PROCEDURES.U";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PROCEDURES.CARDIACACTIONVALUE"] = "Tables.PR_PROCEDURES.FIELD3";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PROCEDURES.AIRWAYACTIONVALUE"] = "Tables.PR_PROCEDURES.FIELD3";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PAYMENT.PCSPROVIDERVALUE"] = "Tables.PR_PAYMENT.PHYSICIAN_CERT_SIGNED_BY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PAYMENT.PRIMARYPAYMETHODVALUE"] = "Tables.PR_PAYMENT.PRIMARY_PAYMETHOD";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PT_NPP.NPPVALUE"] = "Tables.PT_NPP.ID";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.CONSENTVALUE"] = "Tables.PR_MAIN.HIPAA_CONSENT";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.MEDICALNECESSITYVALUE"] = "Tables.PR_MAIN.CMN_CONSENT";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PAYMENT.PRIORAUTHVALUE"] = "Tables.PR_PAYMENT.AUTHORIZATION_PAYOR";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PAYMENT.X12PAYERTYPEVALUE"] = "Tables.PR_PAYMENT.X12_PAYER_TYPE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_MAIN.REASONIFTVALUE"] = "Tables.PR_MAIN.REASONIFT";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_NEGATIVE_MEDICATION.MEDICATIONPRTINENTVALUE"] = "Tables.PR_NEGATIVE_MEDICATION.CODE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_NEGATIVE_MEDHISTORY.MEDIHISTORYPRTINENTVALUE"] = "Tables.PR_NEGATIVE_MEDHISTORY.CODE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_NEGATIVE_ALLERGY.ALLERGIESPRTINENTVALUE"] = "Tables.PR_NEGATIVE_ALLERGY.CODE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PT_MAIN.IMMUNIZATIONSTATUSVALUE"] = "Tables.PT_MAIN.IMMUNE_STATUS";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PT_EMPLOYER.OCCUPATIONVALUE"] = "Tables.PR_PT_EMPLOYER.OCCUPATION";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PT_EMPLOYER.EMPLOYMENTCOUNTRYVALUE"] = "Tables.PR_PT_EMPLOYER.COUNTRY";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_PT_EMPLOYER.STATEEMPLOYEEVALUE"] = "Tables.PR_PT_EMPLOYER.STATE";
            OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping["TABLES.PR_BARRIERS.COMM_BARVALUE"] = "Tables.PR_BARRIERS.CODE";

            // Each entry builds the view twice: once for its type name as the key and once to read
            // TopParent for the walk. Every listed constructor therefore runs twice.
            // GetType().Name gives the bare class name, for example CrewViewControl.
            OptiMobileContext.Current.StaticScreenRulesPath[new CrewViewControl().GetType().Name] = GetChildAndBindingPath(new CrewViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new PatientDetailsViewWindow().GetType().Name] = GetChildAndBindingPath(new PatientDetailsViewWindow().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new ReferringEMSViewControl().GetType().Name] = GetChildAndBindingPath(new ReferringEMSViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new ReferringHospitalViewControl().GetType().Name] = GetChildAndBindingPath(new ReferringHospitalViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new ReferringOtherViewControl().GetType().Name] = GetChildAndBindingPath(new ReferringOtherViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new ReceivingEMSViewControl().GetType().Name] = GetChildAndBindingPath(new ReceivingEMSViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new ReceivingHospitalViewControl().GetType().Name] = GetChildAndBindingPath(new ReceivingHospitalViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new ReceivingOtherViewControl().GetType().Name] = GetChildAndBindingPath(new ReceivingOtherViewControl().TopParent);

            // This view, and the two others guarded the same way below, is left out under unit
            // tests, so its key is absent from StaticScreenRulesPath in that mode.
            if (!UnitTestDetector.IsRunningUnitTest)
                OptiMobileContext.Current.StaticScreenRulesPath[new PatientInformationPMHXMedsAllergyViewControl().GetType().Name] = GetChildAndBindingPath(new PatientInformationPMHXMedsAllergyViewControl().TopParent);

            OptiMobileContext.Current.StaticScreenRulesPath[new PatientBillingInformationViewControl().GetType().Name] = GetChildAndBindingPath(new PatientBillingInformationViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new AutomatedCollisionViewControl().GetType().Name] = GetChildAndBindingPath(new AutomatedCollisionViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new CCSCHPIViewControl().GetType().Name] = GetChildAndBindingPath(new CCSCHPIViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new AcnUsedViewControl().GetType().Name] = GetChildAndBindingPath(new AcnUsedViewControl().TopParent);

            if (!UnitTestDetector.IsRunningUnitTest)
                OptiMobileContext.Current.StaticScreenRulesPath[new OtherPatientInformationViewControl().GetType().Name] = GetChildAndBindingPath(new OtherPatientInformationViewControl().TopParent);

            OptiMobileContext.Current.StaticScreenRulesPath[new FluidsIntakeOutputViewControl().GetType().Name] = GetChildAndBindingPath(new FluidsIntakeOutputViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new SecondarySurveyObstetricsViewControl().GetType().Name] = GetChildAndBindingPath(new SecondarySurveyObstetricsViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath[new SecondarySurveyDrainandTubesViewControl().GetType().Name] = GetChildAndBindingPath(new SecondarySurveyDrainandTubesViewControl().TopParent);

            if (!UnitTestDetector.IsRunningUnitTest)
                OptiMobileContext.Current.StaticScreenRulesPath[new SecondarySurveySkinsViewControl().GetType().Name] = GetChildAndBindingPath(new SecondarySurveySkinsViewControl().TopParent);

            OptiMobileContext.Current.StaticScreenRulesPath[new PatientChartArterialBloodViewSimpleViewControl().GetType().Name] = GetChildAndBindingPath(new PatientChartArterialBloodViewSimpleViewControl().TopParent);
            // This entry is keyed by the window's Title instead of its type name, so a lookup must
            // use the title text.
            OptiMobileContext.Current.StaticScreenRulesPath[new TiemsWindowViewControl().Title] = GetChildAndBindingPath(new TiemsWindowViewControl().TopParent);
            // From here on the keys are string literals, and each one equals the class name of the
            // view it builds, matching the GetType().Name style above.
            OptiMobileContext.Current.StaticScreenRulesPath["VitalHeader"] = GetChildAndBindingPath(new VitalHeader().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["AdvanceVital"] = GetChildAndBindingPath(new AdvanceVital().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["BasicVitals"] = GetChildAndBindingPath(new BasicVitals().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["PatientChartMedicationInitiatedPriorAssessmentPopupWindow"] = GetChildAndBindingPath(new PatientChartMedicationInitiatedPriorAssessmentPopupWindow().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["AcnPhoneCallBackPopupWindow"] = GetChildAndBindingPath(new AcnPhoneCallBackPopupWindow().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["AcnDeltaForcePopupWindow"] = GetChildAndBindingPath(new AcnDeltaForcePopupWindow().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["AcnSeatLocationPopupWindow"] = GetChildAndBindingPath(new AcnSeatLocationPopupWindow().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["OtherComplaintPopupWindow"] = GetChildAndBindingPath(new OtherComplaintPopupWindow().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["PatientChartInitiatedPriorAssessmentPopupWindow"] = GetChildAndBindingPath(new PatientChartInitiatedPriorAssessmentPopupWindow().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["PatientChartLabViewWindow"] = GetChildAndBindingPath(new PatientChartLabViewWindow().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["NFIRSViewControl"] = GetChildAndBindingPath(new NFIRSViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["ReferringReceivingViewControl"] = GetChildAndBindingPath(new ReferringReceivingViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["Vitals"] = GetChildAndBindingPath(new Vitals().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["ProcedureWoundCareViewControl"] = GetChildAndBindingPath(new ProcedureWoundCareViewControl().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["ProcedureAirway"] = GetChildAndBindingPath(new ProcedureAirway().TopParent);
            OptiMobileContext.Current.StaticScreenRulesPath["ProcedureCardiac"] = GetChildAndBindingPath(new ProcedureCardiac().TopParent);

            // Set last, so any reader that sees true finds both dictionaries filled.
            OptiMobileContext.Current.IsLoadedStaticFilesRules = true;
        }

        private static List<Control> AllChildren(DependencyObject parent)
        {
            var _list = new List<Control>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var _child = VisualTreeHelper.GetChild(parent, i);
                if (_child is Control)
                {
                    _list.Add((_child as Control));
                }
                _list.AddRange(AllChildren(_child));
            }
            return _list;
        }

        /// <summary>
        /// Returns one entry for each bound input control found under obj, in the order found and
        /// with duplicates kept. A binding path that is a mapping key contributes the mapped
        /// column; any other path contributes its raw Path string. For example, a TextBox bound to
        /// CityText is upper-cased to CITYTEXT and adds Tables.PR_NFIRS.CITY. Nested UserControls
        /// are searched recursively, and their results are appended at that point.
        /// </summary>
        private static List<string> GetChildAndBindingPath(DependencyObject obj)
        {
            var foundControls = FindAllControls.FindVisualChildren<Control>(obj);
            List<string> bindingItems = new List<string>();
            foreach (var foundControl in foundControls)
            {
                BindingExpression bindingExpression = null;
                // The first matching type wins, so a subclass must be tested before any base
                // class. UCDateTimePicker comes before UserControl so it contributes its
                // SelectedDateTime binding instead of being searched as a container.
                if (foundControl is System.Windows.Controls.ComboBox)
                    bindingExpression = foundControl.GetBindingExpression(System.Windows.Controls.ComboBox.SelectedItemProperty);
                else if (foundControl is System.Windows.Controls.TextBox)
                    bindingExpression = foundControl.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                else if (foundControl is System.Windows.Controls.ListBox)
                    bindingExpression = foundControl.GetBindingExpression(System.Windows.Controls.ListBox.SelectedItemProperty);
                else if (foundControl is MultipleSelectionListBox)
                    bindingExpression = foundControl.GetBindingExpression(MultipleSelectionListBox.SelectedItemsProperty);
                else if (foundControl is MultipleSelectionListBoxNormal)
                    bindingExpression = foundControl.GetBindingExpression(MultipleSelectionListBoxNormal.SelectedItemsProperty);
                else if (foundControl is RadioButton)
                    bindingExpression = foundControl.GetBindingExpression(RadioButton.IsCheckedProperty);
                else if (foundControl is CheckBox)
                    bindingExpression = foundControl.GetBindingExpression(CheckBox.IsCheckedProperty);
                else if (foundControl is UCDateTimePicker)
                    bindingExpression = foundControl.GetBindingExpression(UCDateTimePicker.SelectedDateTimeProperty);
                else if (foundControl is System.Windows.Controls.UserControl)
                    bindingItems.AddRange(GetChildAndBindingPath(foundControl));

                // Adds nothing for a control with no binding on the chosen property, or for a
                // UserControl that was searched instead.
                if (bindingExpression != null && bindingExpression.ParentBinding != null)
                {
                    if (OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping.ContainsKey(bindingExpression.ParentBinding.Path.Path.ToSafeString().ToUpper()))
                        bindingItems.Add(OptiMobileContext.Current.UserDefinedBindingToTableColumnNameMapping[bindingExpression.ParentBinding.Path.Path.ToSafeString().ToUpper()]);
                    else
                        bindingItems.Add(bindingExpression.ParentBinding.Path.Path);
                }
            }
            return bindingItems;
        }

        /// <summary>
        /// Opens its own connection manager and disposes it on exit, because OnStartup calls this
        /// before the shared _connectionManager exists. Returns true only when
        /// GetCriticalTableValuation gives a list with at least one RowCount of 0. A null list, an
        /// empty list or all counts above zero return false.
        /// </summary>
        private static bool TryCheckForMissingCriticalTableData()
        {
            try
            {
                using (var cnManager = new pelsaZo.Framework.Data.Sqlite.ConnectionManagerSQLite(new ConnectionManagerConfiguration(OptiMobileContext.Current.CurrentDatabaseName, OptiMobileContext.Current.DPArray)))
                {
                    using (var conn = cnManager.GetOpenConnection())
                    {
                        var checkApi = new pelsaZo.Synchronization.SynchronizationAttemptApi(new pelsaZo.Synchronization.SynchronizationAttemptApiRepository(conn));

                        var checkList = checkApi.GetCriticalTableValuation();

                        /*
                         * If checkList was NULL it would mean the stored procedure didn't return a result
                         */

                        if (checkList != null)
                        {
                            /*
                             * If any of the critical database tables had ZERO rows, we should use the Emergency database
                             */

                            if (checkList.Any(a => a.RowCount == 0))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (SQLiteException)
            {
                // Any SQLite error is logged as a newly created database and reported as false, so
                // startup continues with the file.
                LogManager.GetLogger(LogType.Info).Info("A new database has been created. Critical tables are not expected.");
                return false;
            }
            catch (Exception e)
            {
                // Other failures also return false, so this check cannot stop startup by throwing.
                LogManager.GetLogger(LogType.Info).Info("The Critical Database test was skipped because of an internal error.", e);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Called from the static constructor. It acts only when the full command line has at least
        /// three entries. args[1] is taken as the file name, and every entry, including args[0], is
        /// tested for cleardb. For example, pelsaZo.exe data.db cleardb deletes data.db, while
        /// pelsaZo.exe cleardb has only two entries and does nothing.
        /// </summary>
        private static void ClearDB()
        {
            try
            {
                string[] args = Environment.GetCommandLineArgs();
                if (args.Length > 2)
                {
                    // This local name hides the static dbname field, which stays unchanged.
                    string dbname = args[1].ToString();
                    LogManager.GetLogger(LogType.Info).Info("database name: " + dbname);
                    foreach (string arg in args)
                    {
                        LogManager.GetLogger(LogType.Info).Info("arg value " + arg);
                        if (arg.ToLower() == cleardb)
                        {
                            // Makes up to three attempts, each waiting one second before deleting
                            // and another second after a failure; a successful delete breaks out.
                            // In the worst case this is about six seconds of waiting. If the file
                            // does not exist, the attempts do nothing and no message is logged.
                            for(int i = 1;i <= 3;i++)
                            {
                                if (File.Exists(dbname))
                                {
                                    try
                                    {                                        
                                        Thread.Sleep(1000);
                                        File.Delete(dbname);
                                        LogManager.GetLogger(LogType.Info).Info(dbname + "-Database file deleted.");
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        LogManager.GetLogger(LogType.Info).Error(string.Format("Retry: {0} ClearDB- Failed to Delete Database file. {1} ",i, ex.Message));
                                        Thread.Sleep(1000);
                                    }
                                }
                            }
                           
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so ClearDB errors do not escape into the
                // static constructor.
                LogManager.GetLogger(LogType.Info).Error("ClearDB- Failed. " + ex.Message);
            }
        }
        private static string pwd;
        #region Hub 
        /// <summary>
        /// Stores the returned proxy in _hub. EstablishHubConnectionMessage also assigns _hub
        /// itself, so both end up holding the same proxy.
        /// </summary>
        public void LoadCommands()
        {
            _hub = EstablishHubConnectionMessage();
        }
        /// <summary>
        /// Creates the connection to the configured URL and subscribes each client method on the
        /// MyHub proxy. It then starts the connection and blocks until the start completes. The
        /// handlers must be attached before Start for the client to receive those calls. A failed
        /// start surfaces from Wait as an AggregateException, which is rethrown to the caller.
        /// </summary>
        public Microsoft.AspNet.SignalR.Client.IHubProxy EstablishHubConnectionMessage()
        {


            try
            {

                connection = new Microsoft.AspNet.SignalR.Client.HubConnection(strSignalRMessageURL);
                _hub = connection.CreateHubProxy("MyHub");
                // Each registration maps a hub method name to the App method with the same
                // arguments. The callbacks run on a SignalR client thread, not on the UI thread.
                _hub.On<HubService>("ReceiveMessageForServiceIDFromWS", (hService) =>
                {
                    ReceiveMessageForServiceIDFromWS(hService);
                });
                _hub.On("ReceiveMessageForShutdownFromWS", () =>
                 {
                     AppshutdownFromAdminClient();
                 });
                _hub.On<HubService>("ReceiveMessageForPartialChartUploadFromWS", (hService) =>
                {
                    PartialChartUpload(hService);
                });
                _hub.On<HubService>("ReceiveMessageForPartialChartUploadONFromWS", (hService) =>
                {
                    PartialChartUploadOn(hService);
                });
                // Two typed arguments arrive together, so their order (HubService, then
                // ExceptionMessage) must match what the hub sends.
                _hub.On<HubService, ExceptionMessage>("ReceiveMessageForPartialChartUploadOFFFromWS", (hService, objexpmsg) =>
                {
                    PartialChartUploadOff(hService, objexpmsg);
                });
                _hub.On<HubService>("ReceiveMessageForFullChartUploadFromWS", (hService) =>
                {
                    FullChartUpload(hService);
                });
                // DeviceId and ServiceId, in that order, are passed back unchanged by the handler.
                _hub.On<string, string>("ReceiveRefreshMobileAppPatientGridFromWS", (x, y) =>
                {
                    ReceiveRefreshMobileAppPatientGridFromWS(x, y);
                });

                _hub.On("ReceiveStartConfigDBUpdateToMobile", () =>
                {
                    ReceiveStartConfigDBUpdateToMobile();
                });

                _hub.On("ReceiveStopConfigDBUpdateToMobile", () =>
                {
                    ReceiveStopConfigDBUpdateToMobile();
                });
                _hub.On<HubService>("ReceiveAssignRoomFromWPF", (hService) =>
                {
                    AssignRoomFromER(hService);
                });

                 // Wait blocks the calling thread until the connection is up or has failed.
                 connection.Start().Wait();
                    return _hub;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Answers a service-ID request. It reads the local service ID, records the request and the
        /// answer as one notification row, then sends the received object back through
        /// SendServiceIDFromWPF. If the insert throws, the error is logged and no reply is sent.
        /// </summary>
        public void ReceiveMessageForServiceIDFromWS(HubService objHubService)
        {
            try
            {
                var currentServiceID = GetCurrentServiceID();
                pelsaZo.Framework.Data.Sqlite.DataAccessHelper.ExecuteNonQuery(_connectionManager, StringsResource.InsertNotificationRequest
                , new List<DatabaseHelperParameter>
                    {
                         new DatabaseHelperParameter("@REQACTION" , "SERVICEID"),
                         new DatabaseHelperParameter("@REQACTIONDESC" ,"SERVICEID"),
                         new DatabaseHelperParameter("@REQUESTEDBY", OptiMobileContext.Current.CurrentUser != null ? OptiMobileContext.Current.CurrentUser.FirstName.ToSafeString():""),
                         new DatabaseHelperParameter("@GUID" , Guid.NewGuid().ToString()),
                         new DatabaseHelperParameter("@RESPACTION" , "SERVICEID"),
                         new DatabaseHelperParameter("@RESPACTIONDESC" , currentServiceID)
                    });

                _hub.Invoke("SendServiceIDFromWPF", new object[]{ objHubService });

            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("ReceiveMessageForServiceIDFromWS", ex);
            }
        }

        /// <summary>
        /// Reads the first column of the first row from services and returns it as text. A null
        /// result or an error leaves the empty string, and the error is logged.
        /// </summary>
        public static string GetCurrentServiceID()
        {
            string requestnotificationid = string.Empty;
            try
            {
                string sqlnotification = "select Service_ID from services";
                var result = pelsaZo.Framework.Data.Sqlite.DataAccessHelper
                    .ExecuteScalar(_connectionManager, sqlnotification);

                if (result != null)
                {
                    requestnotificationid = result.ToSafeString();
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("GetCurrentServiceID", ex);
            }
            return requestnotificationid;
        }

        /// <summary>
        /// Holds the latest dialog opened by a hub handler; each new dialog replaces the previous
        /// one.
        /// </summary>
        MessageBoxWindow msgWindow;
        /// <summary>
        /// Response codes written to notification rows and tags passed to the dialogs.
        /// SENDSHUTDOWNFROMWPF names the hub method used for both shutdown answers.
        /// </summary>
        string SHUTDOWN = "SHUTDOWN", OK = "OK", CANCEL = "CANCEL", SENDSHUTDOWNFROMWPF = "SendShutdownFromWPF", CHARTOPEN = "CHARTOPEN", CHARTCLOSEDOK = "CHARTCLOSEDOK", CHARTCLOSEDCANCEL = "CHARTCLOSEDCANCEL";
        /// <summary>
        /// Queues an OK/Cancel shutdown prompt on the UI thread and returns at once. OK writes
        /// SHUTDOWN/OK, tells the hub and ends the process with exit code 1. Any other result
        /// writes SHUTDOWN/CANCEL and tells the hub. The catch covers only the queuing; an
        /// exception inside the queued delegate is raised on the UI thread and reaches
        /// App_DispatcherUnhandledException.
        /// </summary>
        public void AppshutdownFromAdminClient()
        {
            try
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                             {
                                 msgWindow = new MessageBoxWindow(pelsaZo.Presentation.Resources.StringTable.ApplicationShutDown, Framework.Services.Interfaces.CustomDialogButton.OkCancel, StringsResource.Ok, StringsResource.Cancel, StringsResource.ShutDownAlert, _counter, true, SHUTDOWN, OK, string.Empty, string.Empty);
                                 var result = msgWindow.ShowMessageWindow();
                                 if (result == Framework.Services.Interfaces.CustomDialogResult.Ok)
                                 {
                                     GetSelectedRequest(SHUTDOWN, OK);
                                     _hub.Invoke(SENDSHUTDOWNFROMWPF);
                                     // Ends the process immediately, without going through WPF's
                                     // own shutdown sequence.
                                     Environment.Exit(1);

                                 }
                                 else
                                 {
                                     GetSelectedRequest(SHUTDOWN, CANCEL);
                                     _hub.Invoke(SENDSHUTDOWNFROMWPF);
                                 }
                             }));
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("AppShutdownFromAdminClient", ex);

            }
        }

        /// <summary>
        /// Applies the given response to the pending notification through
        /// UpdateResponseNotification. Only the two response values are bound, so the statement
        /// itself decides which row changes. Errors are logged, not thrown.
        /// </summary>
        public static void GetSelectedRequest(string RESPACTION, string RESPACTIONDESC)
        {
            string requestids = string.Empty;
            try
            {

                using (var updateCommand = _connectionManager.GetOpenConnection().CreateCommand())
                {
                    updateCommand.CommandText = StringsResource.UpdateResponseNotification;
                    _connectionManager.AddParameter(updateCommand, "@RESPACTION", RESPACTION);
                    _connectionManager.AddParameter(updateCommand, "@RESPACTIONDESC", RESPACTIONDESC);

                    updateCommand.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("GetSelectedRequest", ex);
            }
        }

        /// <summary>
        /// Handles an admin's partial-upload request. MessageParam is a list of chart ids separated
        /// by '*'. Ids that match an open chart mark it uploaded, and the open-chart list plus
        /// PARTIALOPENCHART go into ChartCollection's static fields. A row records the matched and
        /// requested ids, then the message is echoed. For example, request 101*205 with charts 101
        /// and 300 open gives match 101, chartlist 101*300, and a row with 101 and 101*205.
        /// </summary>
        public void PartialChartUpload(HubService objHubService)
        {
            try
            {
                List<int> chart = new List<int>();
                string content = string.Empty;
                bool selectChart = false;
                // A non-numeric piece makes Convert.ToDecimal throw below; the catch logs it, and
                // nothing is recorded or echoed.
                string[] charts = objHubService.MessageParam.Split(new char[] {'*'});
                List<int> iTemp = new List<int>();
                string chartStatus=string.Empty;
                foreach (string cc in charts)
                {
                    // With no open charts no id can match, so chart stays empty.
                    if (OptiMobileContext.Current.ChartViewModels.Count > 0)
                    {
                        foreach (var ch in OptiMobileContext.Current.ChartViewModels)
                        {
                            // Equals on the boxed value matches only when the stored value is a
                            // decimal equal to the id. The inner loop stops at the first match, so
                            // each requested id is added at most once.
                            if (ch.Value.Equals(Convert.ToDecimal(cc)))
                            {
                                iTemp.Add(Convert.ToInt32(ch.Value));
                                if (iTemp.Count > 0)
                                {
                                    selectChart = true;
                                }
                                break;
                            }
                        }
                    }
                }

                if (selectChart)
                {
                    chart = iTemp;
                }

                foreach (var localChart in OptiMobileContext.Current.ChartViewModels)
                {
                    // Every open chart is appended, whether matched or not, so chartlist names all
                    // open charts.
                    chartStatus = chartStatus + localChart.Value + "*";
                    if (chart.Contains(Convert.ToInt32(localChart.Value)))
                    {
                        ChartViewModel viewModelChart = OptiMobileContext.Current.ChartViewModels.Where(c => ObjectExtensions.Compare(c.Value, localChart.Value)).FirstOrDefault().Key as ChartViewModel;
                        viewModelChart.IsChartUploaded = true;
                        viewModelChart.IsShowChartUploadProgressBar = false;
                    }
                }
                // Removes the trailing separator; with no open charts the result is empty.
                chartStatus = chartStatus.TrimEnd(new char[] { '*' });
                // Static fields shared with ChartCollection; the next chart message overwrites
                // them.
                pelsaZo.Presentation.Views.ChartCollection.chartlist = chartStatus;
                pelsaZo.Presentation.Views.ChartCollection.progressstatus = "PARTIALOPENCHART";

                // The response fields carry the matched ids and the request fields carry the ids
                // as received.
                UpdateDbForChartUploadAutoClosePopup("PARTIALOPENCHART", String.Join("*", chart), "PARTIALOPENCHART", String.Join("*", charts));
                _hub.Invoke("SendPartialChartUploadFromWPF", new[] { objHubService });
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("PartialChartUpload", ex);
            }
        }

        /// <summary>
        /// Inserts one notification row: request action, description and requester, then a fresh
        /// GUID and the response pair. CurrentUser is used without a check, so when no user is set
        /// the access throws, the catch logs it, and no row is written.
        /// </summary>
        public static void UpdateDbForChartUploadAutoClosePopup(string RESPACTION, string RESPACTIONDESC, string REQACTION,string REQACTIONDESC)
        {
            try
            {
                List<pelsaZo.Framework.Data.Sqlite.DatabaseHelperParameter> _params = new List<DatabaseHelperParameter>()
                {
                new DatabaseHelperParameter("@REQACTION", REQACTION),
                new DatabaseHelperParameter("@REQACTIONDESC", REQACTIONDESC),
                new DatabaseHelperParameter("@REQUESTEDBY", OptiMobileContext.Current.CurrentUser.FirstName),
                };
                _params.Add(new DatabaseHelperParameter("@GUID", Guid.NewGuid().ToString()));
                _params.Add(new DatabaseHelperParameter("@RESPACTION", RESPACTION));
                _params.Add(new DatabaseHelperParameter("@RESPACTIONDESC", RESPACTIONDESC));

                pelsaZo.Framework.Data.Sqlite.DataAccessHelper.ExecuteNonQuery(_connectionManager, StringsResource.InsertNotificationRequest, _params);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("UpdateDbForChartUploadAutoClosePopup", ex);
            }

        }

        /// <summary>
        /// Starts the progress display for one chart the admin is uploading. It records the chart
        /// id and PARTIALUPLOADON in ChartCollection, shows the bar at 20, clears the uploaded
        /// state, waits on Start and echoes the message. An id with no open view model yields the
        /// default pair with a null Key, so the first property set throws and the catch logs it
        /// without echoing.
        /// </summary>
        public void PartialChartUploadOn(HubService objHubService)
        {
            try
            {
                int chartid = Convert.ToInt32(objHubService.ChartId);
                pelsaZo.Presentation.Views.ChartCollection.prid = chartid;
                pelsaZo.Presentation.Views.ChartCollection.progressstatus = "PARTIALUPLOADON";
                ChartViewModel viewModelChart = OptiMobileContext.Current.ChartViewModels.Where(c => ObjectExtensions.Compare(c.Value, chartid)).FirstOrDefault().Key as ChartViewModel;
                viewModelChart.IsShowChartUploadProgressBar = true;
                viewModelChart.IsChartUploaded = false;
                viewModelChart.IsChartContent = string.Empty;
                viewModelChart.ProgressValue = 20;
                // Start is called again on the existing connection and waited on before the reply
                // is sent.
                connection.Start().Wait();
                _hub.Invoke("SendPartialChartUploadONFromWPF",new[] { objHubService });
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("PartialChartUploadOn", ex);
            }
        }

        /// <summary>
        /// Completes an admin partial upload. A non-blank NewPRID means success: the bar steps up
        /// with 250 ms pauses, and the title and content take the new id plus the patient name in
        /// parentheses. For example, NewPRID 5001 and name A give Chart # 5001 (A). Otherwise the
        /// bar shows 5 for two seconds with an error text. The pauses block the thread that
        /// delivered the hub message.
        /// </summary>
        public void PartialChartUploadOff(HubService objHubService, ExceptionMessage objexpmsg)
        {
            try
            {
                // Null, empty or whitespace NewPRID all count as a failed upload.
                bool diplayMessageToUser = string.IsNullOrWhiteSpace(objexpmsg.NewPRID) ? false : true;
                // FailedChartId is converted before either branch, so a non-numeric id sends both
                // paths to the catch.
                int chartid = Convert.ToInt32(objHubService.FailedChartId);
                if (diplayMessageToUser)
                {
                    var patName = !string.IsNullOrEmpty(Convert.ToString(objHubService.PatientName)) ?
                        " (" + Convert.ToString(objHubService.PatientName)+ ")" : "";
                    pelsaZo.Presentation.Views.ChartCollection.prid = chartid;
                    pelsaZo.Presentation.Views.ChartCollection.progressstatus = "PARTIALUPLOADOFF";
                    ChartViewModel viewModelChart = OptiMobileContext.Current.ChartViewModels.Where(c => ObjectExtensions.Compare(c.Value, chartid)).FirstOrDefault().Key as ChartViewModel;
                        // Each pass adds 11 to i, so the values shown are 20, 31, 42 and so on up
                        // to 108. That is nine steps and about 2.25 seconds of sleeping.
                        for (int i = 20; i < 110; i += 10, i++)
                        {
                            viewModelChart.ProgressValue = i;                            
                            System.Threading.Thread.Sleep(250);
                        }
                    viewModelChart.IsShowChartUploadProgressBar = false;
                    viewModelChart.IsChartUploadedByAdmin = true;
                    viewModelChart.IsChartContent = "Chart # " + Convert.ToString(objexpmsg.NewPRID) + patName + " partial upload done by Admin.";
                    viewModelChart.DisplayTitle = "Chart # " + Convert.ToString(objexpmsg.NewPRID) + patName ;
                    // The same UpdateRecords message that AssignRoomFromER and
                    // ReceiveRefreshMobileAppPatientGridFromWS send to PatientRecordController.
                    Messenger.Default.Send<object, PatientRecordController>(StringsResource.UpdateRecords);
                }
                else
                {
                    ChartViewModel viewModelChart = OptiMobileContext.Current.ChartViewModels.Where(c => ObjectExtensions.Compare(c.Value, chartid)).FirstOrDefault().Key as ChartViewModel;
                    viewModelChart.ProgressValue = 5;
                    System.Threading.Thread.Sleep(2000);
                    viewModelChart.IsShowChartUploadProgressBar = false;
                    viewModelChart.IsChartUploadedByAdmin = true;
                    viewModelChart.IsChartContent = "An error has occurred while admin was attempting partial upload.";
                }
                // The reply carries both received objects back in the order they arrived.
                _hub.Invoke("SendPartialChartUploadOFFFromWPF", new object[] { objHubService, objexpmsg });
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("PartialChartUploadOff", ex);
            }
        }

        /// <summary>
        /// Handles an admin's full-upload request, matching MessageParam ids to open charts as
        /// PartialChartUpload does. When some ids match and none of those charts' creators is
        /// logged in, a CHARTUSERNOTLOGGEDIN row is written. The first '|' piece of AdminResponse,
        /// parsed as a bool, then decides the path. False records an answer row at once. True, with
        /// matched charts, asks the user to close them.
        /// </summary>
        public void FullChartUpload(HubService objHubService)
        {
            try
            {
                List<int> chart = new List<int>();
                string[] charts = objHubService.MessageParam.Split(new char[] {'*'});
                List<int> ichart = new List<int>();
                bool selectChart = false;
                foreach (string cc in charts)
                {
                    if (OptiMobileContext.Current.ChartViewModels.Count > 0)
                    {
                        foreach (var ch in OptiMobileContext.Current.ChartViewModels)
                        {
                            // Uses the same decimal-equality match as PartialChartUpload.
                            if (ch.Value.Equals(Convert.ToDecimal(cc)))
                            {
                                ichart.Add(Convert.ToInt32(ch.Value));
                                if (ichart.Count > 0)
                                {
                                    selectChart = true;
                                }
                                break;
                            }
                        }
                    }
                }

                if (selectChart)
                {
                    chart = ichart;
                }

                // IsChartLoggedIn is reached only with a non-empty list, so its IN clause always
                // holds at least one id.
                if (chart != null && chart.Any() && !IsChartLoggedIn(chart))
                {
                    // The requester is CurrentUser.FirstName without a null check; with no user
                    // set, the access throws and the catch ends the method before the hub is
                    // answered.
                    List<pelsaZo.Framework.Data.Sqlite.DatabaseHelperParameter> _params = new List<DatabaseHelperParameter>()
                        {
                        new DatabaseHelperParameter("@REQACTION", objHubService.ReqAction),
                        new DatabaseHelperParameter("@REQACTIONDESC", objHubService.MessageParam),
                        new DatabaseHelperParameter("@REQUESTEDBY", OptiMobileContext.Current.CurrentUser.FirstName),
                        new DatabaseHelperParameter("@GUID", Guid.NewGuid().ToString()),
                        new DatabaseHelperParameter("@RESPACTION", "CHARTUSERNOTLOGGEDIN"),
                        new DatabaseHelperParameter("@RESPACTIONDESC", "CHARTUSERNOTLOGGEDIN"),
                        };

                    pelsaZo.Framework.Data.Sqlite.DataAccessHelper.
                        ExecuteNonQuery(_connectionManager,
                        StringsResource.InsertNotificationRequest,
                        _params);
                }
               
                // For example, AdminResponse False|1 records an answer here, while True|1 goes to
                // the dialog below. A first piece that is neither true nor false throws
                // FormatException, which the catch logs.
                if (!Convert.ToBoolean(objHubService.AdminResponse.Split(new char[] { '|' })[0].ToString()))
                {
                    // With matched charts, @RESPACTION gets the request's ReqAction and
                    // @RESPACTIONDESC the matched ids joined by '*'. With none, both are
                    // ALLCHARTSCLOSED. The variable reqActionDesc fills @RESPACTION.
                    string reqActionDesc= "ALLCHARTSCLOSED" ;
                    string respActionDesc = "ALLCHARTSCLOSED" ;
                    if (chart != null && chart.Any())
                    {
                        reqActionDesc = objHubService.ReqAction;
                        respActionDesc = String.Join("*", chart);
                    }
                    List<pelsaZo.Framework.Data.Sqlite.DatabaseHelperParameter> _params = new List<DatabaseHelperParameter>()
                    {
                    new DatabaseHelperParameter("@REQACTION", objHubService.ReqAction),
                    new DatabaseHelperParameter("@REQACTIONDESC", objHubService.MessageParam),
                    new DatabaseHelperParameter("@REQUESTEDBY", OptiMobileContext.Current.CurrentUser.FirstName),
                    new DatabaseHelperParameter("@GUID", Guid.NewGuid().ToString()),
                    new DatabaseHelperParameter("@RESPACTION", reqActionDesc),
                    new DatabaseHelperParameter("@RESPACTIONDESC", respActionDesc),
                    };

                    pelsaZo.Framework.Data.Sqlite.DataAccessHelper.
                        ExecuteNonQuery(_connectionManager,
                        StringsResource.InsertNotificationRequest,
                        _params);
                }

                // Runs only when at least one requested chart is open and the admin response
                // starts with true. The dialog is queued on the UI thread.
                if (ichart.Count > 0 && Convert.ToBoolean(objHubService.AdminResponse.Split(new char[] { '|' })[0].ToString()))
                {
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        // The dialog receives the original '*'-joined request, including ids that
                        // are not open here.
                        msgWindow = new MessageBoxWindow(pelsaZo.Presentation.Resources.StringTable.ChartClose, Framework.Services.Interfaces.CustomDialogButton.OkCancel, StringsResource.Ok, StringsResource.Cancel, StringsResource.ChartCloseText, _counter, false, CHARTOPEN, OK, CHARTCLOSEDOK, String.Join("*", charts));
                        var result = msgWindow.ShowMessageWindow();
                        // Cancel records CHARTCLOSEDCANCEL. Any other result records CHARTCLOSEDOK
                        // and closes the requested charts. Both rows carry only the matched ids.
                        if (result == Framework.Services.Interfaces.CustomDialogResult.Cancel)
                        {

                            List<pelsaZo.Framework.Data.Sqlite.DatabaseHelperParameter> _params = new List<DatabaseHelperParameter>()
                            {
                            new DatabaseHelperParameter("@REQACTION", objHubService.ReqAction),
                            new DatabaseHelperParameter("@REQACTIONDESC", objHubService.MessageParam),
                            new DatabaseHelperParameter("@REQUESTEDBY", OptiMobileContext.Current.CurrentUser.FirstName),
                            new DatabaseHelperParameter("@GUID", Guid.NewGuid().ToString()),
                            new DatabaseHelperParameter("@RESPACTION", CHARTCLOSEDCANCEL),
                            new DatabaseHelperParameter("@RESPACTIONDESC", String.Join("*", ichart)),
                            };

                            pelsaZo.Framework.Data.Sqlite.DataAccessHelper.
                                ExecuteNonQuery(_connectionManager,
                                StringsResource.InsertNotificationRequest,
                                _params);
                        }
                        else
                        {
                            List<pelsaZo.Framework.Data.Sqlite.DatabaseHelperParameter> _params = new List<DatabaseHelperParameter>()
                            {
                            new DatabaseHelperParameter("@REQACTION", objHubService.ReqAction),
                            new DatabaseHelperParameter("@REQACTIONDESC", objHubService.MessageParam),
                            new DatabaseHelperParameter("@REQUESTEDBY", OptiMobileContext.Current.CurrentUser.FirstName),
                            new DatabaseHelperParameter("@GUID", Guid.NewGuid().ToString()),
                            new DatabaseHelperParameter("@RESPACTION", CHARTCLOSEDOK),
                            new DatabaseHelperParameter("@RESPACTIONDESC", String.Join("*", ichart)),
                            };

                            pelsaZo.Framework.Data.Sqlite.DataAccessHelper.
                                ExecuteNonQuery(_connectionManager,
                                StringsResource.InsertNotificationRequest,
                                _params);

                            // Runs inside the queued delegate, so each view model's Close also
                            // runs on the UI thread.
                            CloseRequestedChart(String.Join("*", charts));
                        }
                        // Sent from inside the queued delegate, after the user has answered the
                        // dialog.
                        _hub.Invoke("SendFullChartUploadFromWPF", new[] { objHubService });
                    }));
                }
                _hub.Invoke("SendFullChartUploadFromWPF", new[] { objHubService });
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("FullChartUpload", ex);
            }
        }

        /// <summary>
        /// Counts PR_MAIN rows among the given ids whose creating user has LOGGED_IN = 1. The ints
        /// are joined into the SQL text, so [101, 205] becomes IN (101,205). A count above zero
        /// gives true; an error is logged and gives false.
        /// </summary>
        public static bool IsChartLoggedIn(List<int> allCharts)
        {
            bool isLoggedIn = false;
            try
            {
                string sql = "SELECT COUNT(1) FROM PR_MAIN PM INNER JOIN USERS U ON PM.created_by = U.USER_ID WHere PRID IN (" + string.Join(",",allCharts) + ") AND U.LOGGED_IN = 1";
                var result = pelsaZo.Framework.Data.Sqlite.DataAccessHelper
                    .ExecuteScalar(_connectionManager, sql);

                if (Convert.ToInt32(result) > 0)
                {
                    isLoggedIn = true;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("CheckLoggedInChart", ex);
            }
            return isLoggedIn;
        }

        /// <summary>
        /// Closes each open chart whose id appears in the '*'-separated list. Open ids are
        /// collected as strings and intersected with the list first; if none overlap, nothing is
        /// closed. Each requested id is then looked up with ObjectExtensions.Compare. An id with no
        /// match yields the default pair with a null Key, which the null check skips.
        /// </summary>
        public static void CloseRequestedChart(string msgs)
        {

            try
            {
                string[] ichart = msgs.Split(new char[] { '*' });
                List<string> chartIDs = new List<string>();
                string localChart = string.Empty;
                if (OptiMobileContext.Current.ChartViewModels.Count > 0)
                {
                    foreach (var ch in OptiMobileContext.Current.ChartViewModels)
                    {
                        chartIDs.Add(Convert.ToString(ch.Value));
                        localChart = localChart + ch.Value + "*";

                    }

                    // Intersect compares strings exactly, so an id must be written the same way on
                    // both sides; for example, 0101 does not match 101.
                    if (chartIDs.Intersect(ichart.ToList()).Count() > 0)
                    {

                        foreach (var cc in ichart)
                        {
                            ChartViewModel viewModelChart = OptiMobileContext.Current.ChartViewModels.Where(c => ObjectExtensions.Compare(c.Value, cc)).FirstOrDefault().Key as ChartViewModel;
                            if (viewModelChart != null)
                            {
                                viewModelChart.Close();
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("CloseRequestedChart", ex);
            }

        }

        /// <summary>
        /// Handles a room assignment sent from the ER. ReqActionDesc holds chart id, room number
        /// and hospital, separated by '|'. For example, 101|12|General gives the suffix Hospital:
        /// General and Room No: 12 for chart 101. For the matching open chart, the title is
        /// rewritten and a dialog is queued; OK records ASSIGNROOM/OK for that chart. The patient
        /// list is refreshed whether or not a chart matched.
        /// </summary>
        public void AssignRoomFromER(HubService objHubService)
        {
            string chartId;
            string hosproomno;           
            string[] roomdetails;
            try
            {
                // Null or empty text becomes an empty string, which splits into one empty piece.
                var notes = !string.IsNullOrEmpty(Convert.ToString(objHubService.ReqActionDesc)) ? Convert.ToString(objHubService.ReqActionDesc) : "";
                // Fewer than three pieces make an index below throw; the catch logs it and no
                // refresh is sent.
                roomdetails = notes.Split(new char[] { '|' });
                hosproomno = "Hospital: " + roomdetails[2] + " and Room No: " + roomdetails[1];
                chartId = roomdetails[0];
                foreach (var localChart in OptiMobileContext.Current.ChartViewModels)
                {
                    // The chart id text is compared with each open chart value converted by
                    // ToSafeString.
                    if (roomdetails[0].Equals(localChart.Value.ToSafeString()))
                    {
                        KeyValuePair<object, object> localChartViewModel= OptiMobileContext.Current.ChartViewModels.Where(c => ObjectExtensions.Compare(c.Value, localChart.Value)).FirstOrDefault();
                        ChartViewModel viewModelChart = localChartViewModel.Key as ChartViewModel;
                        var oldtitle = viewModelChart.DisplayTitle;
                        // Everything after the last ')' is dropped before the new room text is
                        // appended, so repeated assignments replace the suffix. For example, Chart
                        // # 101 (A)Hospital: X and Room No: 1 becomes Chart # 101 (A)Hospital:
                        // General and Room No: 12.
                        if (oldtitle.Contains(")"))
                        {
                            oldtitle = oldtitle.Substring(0, oldtitle.LastIndexOf(")"));
                        }
                        viewModelChart.DisplayTitle = oldtitle+")"+ hosproomno.ToSafeString();
                        // A true result picks the reassigned wording and false the assigned
                        // wording; both dialogs record the same answer on OK.
                        if (IsRoomReassigned(roomdetails[0].ToSafeString()))
                        {
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                            {
                                msgWindow = new MessageBoxWindow(pelsaZo.Presentation.Resources.StringTable.ReassignedRoom, Framework.Services.Interfaces.CustomDialogButton.OkOnly, StringsResource.Ok, string.Empty, "Chart " + chartId + " has been reassigned to " + hosproomno, false);
                                if (msgWindow.ShowMessageWindow() == Framework.Services.Interfaces.CustomDialogResult.Ok)
                                {
                                    // The chart id goes in as requestBy, which UpdateAssignRoom
                                    // binds to @REQUESTEDBY.
                                    UpdateAssignRoom("ASSIGNROOM", OK, roomdetails[0]);
                                }
                            }));
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                            {
                                msgWindow = new MessageBoxWindow(pelsaZo.Presentation.Resources.StringTable.AssignedRoom, Framework.Services.Interfaces.CustomDialogButton.OkOnly, StringsResource.Ok, string.Empty, "Chart " + chartId + " has been assigned to " + hosproomno, false);
                                if (msgWindow.ShowMessageWindow() == Framework.Services.Interfaces.CustomDialogResult.Ok)
                                {
                                    UpdateAssignRoom("ASSIGNROOM", OK, roomdetails[0]);
                                }
                            }));
                        }
                    }
                }

                Messenger.Default.Send<object, PatientRecordController>(StringsResource.UpdateRecords);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("AssignRoomFromER", ex);

            }
        }

        public static void UpdateAssignRoom(string respAction, string respActionDesc, string requestBy)
        {
            try
            {
                List<pelsaZo.Framework.Data.Sqlite.DatabaseHelperParameter> _params = new List<DatabaseHelperParameter>()
                {
                new DatabaseHelperParameter("@RESPACTION", respAction),
                new DatabaseHelperParameter("@RESPACTIONDESC", respActionDesc),
                new DatabaseHelperParameter("@REQUESTEDBY", requestBy),
                };

                pelsaZo.Framework.Data.Sqlite.DataAccessHelper.ExecuteNonQuery(_connectionManager, StringsResource.UpdateAssignRoom, _params);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("UpdateAssignRoom", ex);
            }

        }
        public bool IsRoomReassigned(string chartId)
        {
            try
            {
                List<pelsaZo.Framework.Data.Sqlite.DatabaseHelperParameter> _params = new List<DatabaseHelperParameter>()
                {
                new DatabaseHelperParameter("@REQUESTEDBY", chartId),
                };

                pelsaZo.Framework.Data.Sqlite.DataAccessHelper.
                    ExecuteNonQuery(_connectionManager, StringsResource.IsRoomReassigned, _params);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("IsRoomReassigned", ex);
                return false;
            }
        }

        /// <summary>
        /// Asks PatientRecordController to refresh through the messenger, then echoes both ids to
        /// the hub in the order received.
        /// </summary>
        public void ReceiveRefreshMobileAppPatientGridFromWS(string DeviceId, string ServiceId)
        {
            try
            {
                Messenger.Default.Send<object, PatientRecordController>(StringsResource.UpdateRecords);
                _hub.Invoke("SendRefreshMobileAppPatientGridFromWPF", DeviceId, ServiceId);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("ReceiveRefreshMobileAppPatientGridFromWS", ex);
            }
        }

        /// <summary>
        /// Sets UpdateCodeTable to true on every open chart view model, then tells the hub the
        /// update has started. The reply is sent even when no chart is open.
        /// </summary>
        public void ReceiveStartConfigDBUpdateToMobile()
        {
            try
            {
                //check and update code tables for open charts
                if (OptiMobileContext.Current.ChartViewModels.Count > 0)
                {
                    foreach (var localChart in OptiMobileContext.Current.ChartViewModels)
                    {
                        // The lookup returns the first entry with an equal value, which is this
                        // same entry unless an earlier one holds the same value.
                        ChartViewModel viewModelChart = OptiMobileContext.Current.ChartViewModels.Where(c => ObjectExtensions.Compare(c.Value, localChart.Value)).FirstOrDefault().Key as ChartViewModel;
                        viewModelChart.UpdateCodeTable = true;
                    }
                }
                _hub.Invoke("SendStartedConfigDBUpdateToMobileFromWPF");
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("ReceiveStartConfigDBUpdateToMobile", ex);
            }
        }

        /// <summary>
        /// Clears UpdateCodeTable on every open chart. Unlike the start handler, it sends no reply
        /// to the hub.
        /// </summary>
        public void ReceiveStopConfigDBUpdateToMobile()
        {
            try
            {
                //check and update code tables for open charts
                if (OptiMobileContext.Current.ChartViewModels.Count > 0)
                {
                    foreach (var localChart in OptiMobileContext.Current.ChartViewModels)
                    {
                        ChartViewModel viewModelChart = OptiMobileContext.Current.ChartViewModels.Where(c => ObjectExtensions.Compare(c.Value, localChart.Value)).FirstOrDefault().Key as ChartViewModel;
                        viewModelChart.UpdateCodeTable = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("ReceiveStopConfigDBUpdateToMobile", ex);
            }
        }
        #endregion
    }
}
