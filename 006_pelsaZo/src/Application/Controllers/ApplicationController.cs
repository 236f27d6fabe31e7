using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using pelsaZo.Data.Repositories;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using pelsaZo.Application.Services;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
using pelsaZo.Framework.Data.Metadata;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Starts the program: the first window the device needs (alternate login and service setting
    /// while the local database is missing or incomplete, else the login), the local database and
    /// its configuration download, the data the screens read from the shared context, and the home
    /// screen after each login. It also starts the updater when a login asks for an update.
    /// </summary>
    public class ApplicationController : Controller
    {
        /// <summary>
        /// The updater program (013) in the program's folder. Its arguments are the id of the
        /// process to wait for and the address of the update package.
        /// </summary>
        private const string UpdaterFileName = "pelsaZo.AutomaticUpdate.exe";

        /// <summary>
        /// The configuration tables of the EKG import, read by lorvaNix from EkgImportDataSet.
        /// </summary>
        private static readonly string[] EkgImportTables =
        {
            "SERVICE_EKG_CONFIG_OPTIONS", "SERVICE_MDT_EKGIMPORT_EVENTS", "SERVICE_MDT_EKGIMPORT_REPORTS",
            "SERVICE_MDT_ZOLL_EVENTS", "SERVICE_MDT_ZOLL_REPORTS"
        };

        /// <summary>
        /// Kept for the static helpers, which other classes call without an instance.
        /// </summary>
        private static IDatabase _currentDatabase;

        private readonly ConnectionManagerSQLite _connectionManager;
        private readonly LoginController _loginController;
        private readonly AlternateLoginController _alternateLoginController;
        private readonly ServiceSettingController _serviceSettingController;
        private readonly Func<HomeController> _lazyLoadHomeController;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IMessenger _messenger;
        private readonly IApplicationService _applicationService;
        private readonly IDataStoreService _dataStoreService;
        private readonly INetworkStatusService _networkStatusService;
        private readonly IConfigurationService _configurationService;
        private readonly Func<SplashController> _lazyLoadSplashController;
        private readonly IMetadataProvider _metadataProvider;
        private readonly IDatabase _database;
        private readonly ILookupGateway _lookupGateway;
        private readonly Func<ERMobileChatController> _lazyLoadErMobileChatController;
        private readonly GatewayController _gatewayController;
        private readonly OktaOnlineAuthenticationController _oktaOnlineAuthenticationController;
        private readonly ValidationController _validationController;
        private readonly IDeviceKeyService _deviceKeyService;
        private readonly Communications _communication;
        private HomeController _homeController;

        public ApplicationController(ConnectionManagerSQLite connectionManager, LoginController loginController,
            AlternateLoginController alternateLoginController, ServiceSettingController serviceSettingController,
            Func<HomeController> lazyLoadHomeController, IMessageBoxService messageBoxService, IMessenger messenger,
            IApplicationService applicationService, IDataStoreService dataStoreService,
            INetworkStatusService networkStatusService, IConfigurationService configurationService,
            Func<SplashController> lazyLoadSplashController, IMetadataProvider metadataProvider, IDatabase database,
            ILookupGateway lookupGateway, Func<ERMobileChatController> lazyLoadErMobileChatController,
            GatewayController gatewayController, OktaOnlineAuthenticationController oktaOnlineAuthenticationController,
            ValidationController validationController, IDeviceKeyService deviceKeyService)
        {
            _connectionManager = connectionManager;
            _loginController = loginController;
            _alternateLoginController = alternateLoginController;
            _serviceSettingController = serviceSettingController;
            _lazyLoadHomeController = lazyLoadHomeController;
            _messageBoxService = messageBoxService;
            _messenger = messenger;
            _applicationService = applicationService;
            _dataStoreService = dataStoreService;
            _networkStatusService = networkStatusService;
            _configurationService = configurationService;
            _lazyLoadSplashController = lazyLoadSplashController;
            _metadataProvider = metadataProvider;
            _database = database;
            _currentDatabase = database;
            _lookupGateway = lookupGateway;
            _lazyLoadErMobileChatController = lazyLoadErMobileChatController;
            _gatewayController = gatewayController;
            _oktaOnlineAuthenticationController = oktaOnlineAuthenticationController;
            _validationController = validationController;
            _deviceKeyService = deviceKeyService;
            _communication = Communications.GetInstanceOfEmsCommunication(_connectionManager, _gatewayController);
        }

        #region Static helpers

        /// <summary>
        /// The service the local database was made for (SERVICES.SERVICE_ID), or string.Empty when
        /// there is none or the database cannot be read. Before an ApplicationController is built
        /// (the EKG import, tests) the current data context's database is read.
        /// </summary>
        public static string GetCurrentServiceID()
        {
            try
            {
                var database = _currentDatabase ?? DataContext.Current.Database;
                return database.CreateCommand("SELECT SERVICE_ID FROM SERVICES").AsScalar<object>().ToSafeString();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Error).Error("GetCurrentServiceID", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// The id this device is registered under: the one kept in the local database, else the
        /// machine name.
        /// </summary>
        public static string DeviceID()
        {
            string deviceId;
            return meldaRel.Communications.TryGetMachineId(meldaRel.Communications.ConnectionManager, out deviceId) ? deviceId : Environment.MachineName;
        }

        /// <summary>
        /// How many hours back the EKG import lists monitor cases (setting EkgImportHours, 24 when
        /// it is not set).
        /// </summary>
        public static int GetEkgImportHours()
        {
            int hours;
            return int.TryParse(ConfigurationManager.AppSettings["EkgImportHours"], out hours) ? hours : 24;
        }

        /// <summary>
        /// True when the local database holds a view of that name.
        /// </summary>
        public static bool IsViewExistInMdt(string tableName)
        {
            var tables = OptiMobileContext.Current.MetadataTables;
            return tables != null && tables.Any(t => !t.IsTable && t.TableName.Equals(tableName, StringComparison.InvariantCultureIgnoreCase));
        }

        #endregion

        /// <summary>
        /// Opens the first window. Without a complete local database the user signs in online,
        /// picks the service and names the device, and the database is created and configured;
        /// then the login, and the home screen for the user who signed in.
        /// </summary>
        public void Run()
        {
            using (new Tracer("ApplicationController-Run"))
            {
                // The dialogs before the home screen must not end the program when they close.
                _applicationService.SetApplicationShutdownMode(ShutdownMode.OnExplicitShutdown);

                // Every server call checks the Okta authorization through this service.
                OktaOnlineAuthenticationService.Start(_oktaOnlineAuthenticationController);
                StartNetworkMonitor();

                if (!_communication.IsDataBaseComplete(_connectionManager) && !SetupDevice())
                {
                    _applicationService.Shutdown();
                    return;
                }

                LoadApplicationData();
                ShowLogin();
            }
        }

        /// <summary>
        /// Signs in the user named in the login window without a password check (the credentials
        /// were checked online) and starts the updater when the server offers an update for this
        /// version; without an update the home screen opens.
        /// </summary>
        public void RunFromLoginForUpdate(string userName)
        {
            using (new Tracer("ApplicationController-RunFromLoginForUpdate"))
            {
                if (!_loginController.ValidateUser(userName))
                {
                    _applicationService.Shutdown();
                    return;
                }

                var updateZipUri = GetUpdateZipUri();
                if (string.IsNullOrWhiteSpace(updateZipUri))
                {
                    ShowHome();
                    return;
                }

                StartUpdater(updateZipUri);
                _applicationService.Shutdown();
            }
        }

        /// <summary>
        /// First start on this device: online login, service and device name, then the local
        /// database. False when the user cancels a window or the database could not be made.
        /// </summary>
        private bool SetupDevice()
        {
            string userName = null;
            string password = null;
            DataTable serviceList = null;
            if (_alternateLoginController.ShowLoginWindow(ref userName, ref password, ref serviceList) != true)
            {
                return false;
            }

            int? serviceId = null;
            string deviceName = null;
            if (!_serviceSettingController.ShowServiceWindow(ref serviceId, ref deviceName, serviceList))
            {
                return false;
            }

            var splashController = _lazyLoadSplashController();
            _communication.ConfigDownloadProgressEvent += OnConfigDownloadProgress;
            try
            {
                SendSplashMessage("Creating the database...", 0);
                var created = Convert.ToBoolean(ConfigurationManager.AppSettings["CreateSyncDataBase"])
                    ? _communication.CreateDatabase_Sync(_connectionManager)
                    : _communication.CreateDatabase(_connectionManager);
                if (!created)
                {
                    _messageBoxService.ShowOk(StringDeclarations.Error, MessageDeclarations.NoDatabaseFound, CustomDialogIcon.Information);
                    return false;
                }

                // The new database is encrypted with the key the server keeps for this device.
                if (!Convert.ToBoolean(ConfigurationManager.AppSettings["IgnoreNewDbEncryption"]))
                {
                    _deviceKeyService.GetDeviceKey(new GetDeviceKeyRequest { DeviceId = DeviceID(), ServiceId = _communication.CurrentServiceId.ToSafeString() });
                    _connectionManager.ReKeyConnection();
                }

                SendSplashMessage("Downloading the configuration...", 0);
                if (_communication.StartConfigurationUpdates(_connectionManager))
                {
                    while (_communication.ContinueConfigDownload(_connectionManager))
                    {
                    }
                }
                return _communication.IsDataBaseComplete(_connectionManager);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Error).Error("The local database could not be created.", ex);
                _messageBoxService.ShowOk(StringDeclarations.Error, ex.Message, CustomDialogIcon.Information);
                return false;
            }
            finally
            {
                _communication.ConfigDownloadProgressEvent -= OnConfigDownloadProgress;
                splashController.Dispose();
            }
        }

        /// <summary>
        /// Reads what the screens take from the shared context: the table metadata, the data
        /// validation rules, the address, category and validation tables, the EKG import
        /// configuration; and starts the ICD9 tree for the history search.
        /// </summary>
        private void LoadApplicationData()
        {
            var splashController = _lazyLoadSplashController();
            try
            {
                var context = OptiMobileContext.Current;
                SendSplashMessage("Loading the configuration...", 20);
                context.MetadataTables = new Collection<TableMetadata>(_metadataProvider.GetAllTables());
                context.DeviceId = DeviceID();

                SendSplashMessage("Loading the validation rules...", 40);
                context.ValidationController = _validationController;
                _validationController.LoadDataValidationRules();
                context.DataHighlightRulesAllTableColumn = ReadTable("TB_VALIDATION_FIELDS");
                context.PrintUploadValidationDataTables = new Collection<DataTable>(_validationController.RequiredTables.Distinct().Select(ReadTable).ToList());

                SendSplashMessage("Loading the lookups...", 60);
                ReadPlaceTables(_lookupGateway, context);
                context.PRCategory = ReadTable("TB_PRCATEGORY");

                SendSplashMessage("Loading the EKG import configuration...", 80);
                context.EkgImportType = Convert.ToInt32(ConfigurationManager.AppSettings["EkgImportType"]);
                context.EkgImportDataSet = ReadEkgImportDataSet(_lookupGateway);

                splashController.StartPMHXSearchDetailsForIcd9Layout();
                SendSplashMessage("Ready", 100);
            }
            finally
            {
                splashController.Dispose();
            }
        }

        /// <summary>
        /// A whole local table, named after it.
        /// </summary>
        private DataTable ReadTable(string tableName)
        {
            return ReadTable(_lookupGateway, tableName);
        }

        /// <summary>
        /// The places the pages look up (hospitals, EMS, cities, counties, FIPS, the other
        /// locations' addresses) and the places the NEMSIS validation messages point to.
        /// </summary>
        internal static void ReadPlaceTables(ILookupGateway lookupGateway, OptiMobileContext context)
        {
            context.AllHospitalsDataTable = ReadTable(lookupGateway, TableStringDeclarations.HOSPITAL);
            context.AllEMSDataTable = ReadTable(lookupGateway, "EMS");
            context.AllTBPrCityDataTable = ReadTable(lookupGateway, "TB_PRCITY");
            context.AllCountyDataTable = ReadTable(lookupGateway, "TB_COUNTY");
            context.TbfipsDataTable = ReadTable(lookupGateway, "TB_FIPS");
            context.AddressDataTable = ReadTable(lookupGateway, "TB_OTHERLOCATION");
            context.NemsisValidationDataLocations = ReadTable(lookupGateway, "TB_NEMSIS_VALIDATION_DATA_LOCATIONS");
        }

        private static DataTable ReadTable(ILookupGateway lookupGateway, string tableName)
        {
            var table = lookupGateway.GetDataTable(tableName, new Dictionary<string, object>());
            table.TableName = tableName;
            return table;
        }

        /// <summary>
        /// The service's EKG import configuration as the monitor import (016 MonitorImport) reads
        /// it: one table a configuration table, named after it.
        /// </summary>
        internal static DataSet ReadEkgImportDataSet(ILookupGateway lookupGateway)
        {
            var ekgImportDataSet = new DataSet();
            EkgImportTables.ForEach(t => ekgImportDataSet.Tables.Add(ReadTable(lookupGateway, t)));
            return ekgImportDataSet;
        }

        /// <summary>
        /// The login window; after a login the home screen. A closed login window ends the program,
        /// unless the login went on to an update.
        /// </summary>
        private void ShowLogin()
        {
            if (_loginController.ShowLoginWindow() == true)
            {
                ShowHome();
            }
            else if (!_loginController.IsDoingApplicationUpdate)
            {
                _applicationService.Shutdown();
            }
        }

        /// <summary>
        /// A new home screen for the signed-in user, as the program's main window.
        /// </summary>
        private void ShowHome()
        {
            _communication.CurrentUserId = Convert.ToInt32(OptiMobileContext.Current.CurrentUser.UserId);
            _communication.OpenConnection();
            _homeController = _lazyLoadHomeController();
            _homeController.Closed += OnHomeClosed;
            _homeController.ShowAsMainWindow();
        }

        /// <summary>
        /// The home screen closes on logout: the login window comes back for the next user.
        /// </summary>
        private void OnHomeClosed(object sender, EventArgs<HomeController> e)
        {
            _applicationService.SetApplicationShutdownMode(ShutdownMode.OnExplicitShutdown);
            e.Value.Closed -= OnHomeClosed;
            e.Value.Close();
            e.Value.Dispose();
            _homeController = null;
            ShowLogin();
        }

        /// <summary>
        /// The update package offered for this version of the program, or empty.
        /// </summary>
        private string GetUpdateZipUri()
        {
            try
            {
                var mobileService = _gatewayController.CreateMobileService(meldaRel.Communications.UserCredentials, meldaRel.Communications.OktaOnlineAuthenticationService);
                return mobileService.GetMobileAutomaticUpdateConfig(new GetMobileAutomaticUpdateConfigRequest
                {
                    ServiceId = GetCurrentServiceID().SafeConvert<int>(),
                    VersionNumber = OptiMobileContext.Current.ApplicationVersion,
                    BitVersion = Environment.Is64BitProcess ? "x64" : "x86"
                });
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.MOBILE_UPDATE_PROCESSOR).Error("The update configuration could not be read.", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Starts the updater, which waits for this process to end, installs the package and
        /// starts the program again.
        /// </summary>
        private static void StartUpdater(string updateZipUri)
        {
            var updater = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UpdaterFileName);
            LogManager.GetLogger(LogType.MOBILE_UPDATE_PROCESSOR).Info("Starting the update from " + updateZipUri);
            Process.Start(new ProcessStartInfo(updater, Process.GetCurrentProcess().Id + " " + updateZipUri)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false
            });
        }

        /// <summary>
        /// Pings the host of the synchronization server, so the screens learn whether the network
        /// is up.
        /// </summary>
        private void StartNetworkMonitor()
        {
            Uri serverUri;
            if (Uri.TryCreate(ConfigurationManager.AppSettings["BaseSynchronizationUrl"], UriKind.Absolute, out serverUri))
            {
                _networkStatusService.StartConnectionMonitor(serverUri.Host, 30000);
            }
        }

        private void OnConfigDownloadProgress(int status, string message)
        {
            SendSplashMessage(message, status);
        }

        private void SendSplashMessage(string statusMessage, int progressValue)
        {
            _messenger.Send(new SplashMessage { StatusMessage = statusMessage, ProgressValue = progressValue });
        }
    }
}
