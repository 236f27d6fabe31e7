/*
 * Drives the login dialog by building a view model from a factory each time the window is shown,
 * loading the user list into it, wiring the clear, cancel and validate commands, and showing it
 * modally. While the dialog is open, network-status events and view model property changes switch
 * the prompt between PIN and password text and show or hide the connection status. A successful
 * validation either hands control to the application controller for an update run, or records the
 * logged-in user, sets the shared context's current user and service, removes both handlers and
 * closes the dialog. Toggling night mode saves the choice to a config setting and reloads the
 * application's merged resource dictionaries. ValidateUser sets the context user by name without
 * showing the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Windows;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;

namespace pelsaZo.Application.Controllers
{
    using System.Data;

    public class LoginController : Controller
    {
        #region Readonly Declarations

        /// <summary>
        /// Read once per controller instance; AppSettings.Get yields null when the key is absent.
        /// </summary>
        readonly string _evteZaDBcheck = ConfigurationManager.AppSettings.Get("evteZacheckDB");
        /// <summary>
        /// Null until ShowLoginWindow or ValidateUser assigns it from the factory; IsLoginVisible
        /// and the command handlers dereference it, so one of those must have run first.
        /// </summary>
        private LoginViewModel _model;
        /// <summary>
        /// Invoked on every ShowLoginWindow call, and by ValidateUser only while _model is still
        /// null; its result replaces _model.
        /// </summary>
        private readonly Func<LoginViewModel> _lazyLoadModel;
        private readonly IUserService _userService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IAuthorizationService _authorizationService;
        private readonly IAuthorizationGateway _authorizationGateway;
        private readonly IMessageBoxService _messageBoxService;
        private readonly INetworkStatusService _networkStatusService;
        private DataTable _serviceList;
        /// <summary>
        /// Last status string computed by InternetConnectionStatusEvent; it stays null until the
        /// first event. A null status does not equal the offline string, so the PIN branches treat
        /// it like online.
        /// </summary>
        private string _networkConnectionStatus;
        /// <summary>
        /// Supplies EMS connection liveness for UpdateLogin and the current service id stored in
        /// the context, with 0 used when it has none.
        /// </summary>
        private Communications _communication;
        private readonly IChartService _chartService;
        /// <summary>
        /// Kept as a factory so the application controller is resolved only when an update run
        /// starts.
        /// </summary>
        private readonly Func<ApplicationController> _lazyLoadApplicationController;
        private readonly IGatewayController _gatewayController;
        #endregion

        #region Constructor

        public LoginController(Func<LoginViewModel> handler, IUserService userService, IAuthenticationService authenticationService,
            IAuthorizationService authorizationService, IMessageBoxService messageBoxService, 
            Func<ApplicationController> lazyLoadApplicationController, IChartService chartService, 
            INetworkStatusService networkStatusService, IConnectionManager connectionManager, 
            IAuthorizationGateway authorizationGateway, IGatewayController gatewayController )
        {
            _gatewayController = gatewayController;
            _communication = Communications.GetInstanceOfEmsCommunication(connectionManager, _gatewayController);
            _lazyLoadModel = handler;
            _userService = userService;
            _authenticationService = authenticationService;
            _authorizationService = authorizationService;
            _messageBoxService = messageBoxService;
            _lazyLoadApplicationController = lazyLoadApplicationController;
            _chartService = chartService;
            _networkStatusService = networkStatusService;
            _authorizationGateway = authorizationGateway;
        }
        #endregion

        #region Public Methods/Properties

        /// <summary>
        /// Set by UpdateLogin after each successful login and left unchanged by the update path and
        /// by ValidateUser.
        /// </summary>
        public bool CurrentUserChanged { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Any view that is not a WPF Window yields false, as does a window that is not visible.
        /// </summary>
        public bool IsLoginVisible()
        {
            var currentWindow = _model.View as Window;
            return currentWindow != null && currentWindow.IsVisible;
        }

        /// <summary>
        /// Returns ShowDialog's result; the success path in UpdateLogin sets the view's
        /// DialogResult to true before closing.
        /// </summary>
        public bool? ShowLoginWindow()
        {
            _model = _lazyLoadModel();

            //Load scene colors according to what was saved as user togglers.
            if (Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsNightMode"]))
            {
                // The toggle image always shows the opposite mode: night mode displays the Day
                // image, and day mode displays the Night image.
                _model.NiteModeImagePathOnLogin = "/pelsaZo;component/NiteModeImages/Day.PNG";
                _model.LoginLogoImagePath = "/pelsaZo;component/NiteModeImages/mobileSplashScreen640x245Night.png";
                _model.NiteModeActiveOnLogin = true;
            }
            else
            {
                _model.NiteModeImagePathOnLogin = "/pelsaZo;component/NiteModeImages/Night.PNG";
                _model.LoginLogoImagePath = "/pelsaZo;component/Images/mobileSplashScreen640x245.jpg";
                _model.NiteModeActiveOnLogin = false;
            }

            // Both handlers are added on every call and are removed again in UpdateLogin after a
            // successful login.
            _networkStatusService.InternetConnectionStatusEvent += InternetConnectionStatusEvent;
            _model.PropertyChanged += UpdatePasswordPinOnSelectedUser;
            // Starts on PIN text; the property-changed and network handlers replace it once a user
            // is selected or the status changes.
            _model.PasswordPinText = StringDeclarations.PinText;
            // Null here if no network event has arrived yet.
            _model.NetworkConnectionStatus = _networkConnectionStatus;

            //Set Nite mode 
            _model.NiteModeCommandOnLogin = new RelayCommand<LoginViewModel>(LoadNiteMode);
            _model.DisplayTitle = "Log In";
            _model.Users = new ObservableCollection<User>(_userService.GetAllUsers());
            
            // CanValidate also has side effects: each time it is evaluated it updates
            // IsUserSelected, and it can clear Password and ErrorMessage.
            _model.ClearCommand = new RelayCommand<LoginViewModel>(ClearModel, IsModelModified);
            _model.CancelCommand = new RelayCommand<LoginViewModel>(CancelApp, CanCancel);
            _model.ValidateCommand = new RelayCommand<LoginViewModel>(ValidateUserCredentials, CanValidate);
            return _model.ShowDialog();
        }

        /// <summary>
        /// The status string is updated even when no model exists yet, so a later ShowLoginWindow
        /// picks it up through _networkConnectionStatus.
        /// </summary>
        private void InternetConnectionStatusEvent(object sender, bool isConnectionAlive)
        {
            var isAuthenticationEnabled = _authenticationService.InternetOktaConnectionStatus(isConnectionAlive);
            _networkConnectionStatus = isAuthenticationEnabled ? StringDeclarations.NetworkConnectionStatusOnline : StringDeclarations.NetworkConnectionStatusOffline;

            if (_model == null)
                return;

            // Receives the authentication-service result rather than the raw flag. When that
            // result is false the status has just been set to offline, so the text depends only on
            // the selected user's link.
            SetPasswordPinText(isAuthenticationEnabled);
            _model.NetworkConnectionStatus = _networkConnectionStatus;
        }

        private void UpdatePasswordPinOnSelectedUser(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a change to SelectedUser, or IsUserSelected becoming true, continues. For
            // example, IsUserSelected changing to false is ignored.
            if (propertyChangedEventArgs.PropertyName != "SelectedUser" && 
                (propertyChangedEventArgs.PropertyName != "IsUserSelected" || !_model.IsUserSelected))
                return;                        

            SetOnlineOfflineStatus();
            // PIN text is chosen only when the status is offline and the user service reports a
            // link for the selected user's name. Every other case, including a null status, gets
            // password text.
            if (_networkConnectionStatus == StringDeclarations.NetworkConnectionStatusOffline)
            {
                // A null SelectedUser passes a null user name to the lookup.
                if (_userService.GetUserRalberenTenantLinkByUsername(_model.SelectedUser?.UserName))
                {
                    _model.PasswordPinText = StringDeclarations.PinText;
                    return;
                }
            }

            _model.PasswordPinText = StringDeclarations.PasswordText;
        }

        private void SetOnlineOfflineStatus()
        {
            // The indicator is shown when either the service-level check for the current service
            // or the user-level link check returns true.
            if (_userService.IsOktaEnabledForService(meldaRel.Communications.CurrentServiceID) ||
               _userService.GetUserRalberenTenantLinkByUsername(_model.SelectedUser?.UserName))
            {
                _model.ShowOrHideNetworkConnectionStatus = true;
                return;
            }

            _model.ShowOrHideNetworkConnectionStatus = false;
        }

        private void SetPasswordPinText(bool isConnectionAlive)
        {
            // When authentication is available, the current prompt text is left as it is.
            if (isConnectionAlive)
                return;

            if (_networkConnectionStatus == StringDeclarations.NetworkConnectionStatusOffline)
            {
                if (_userService.GetUserRalberenTenantLinkByUsername(_model.SelectedUser?.UserName))
                {
                    _model.PasswordPinText = StringDeclarations.PinText;
                    return;
                }
            }

            _model.PasswordPinText = StringDeclarations.PasswordText;
        }

        /// <summary>
        /// Closes the dialog only on a Yes answer; No leaves the dialog open with its state
        /// unchanged.
        /// </summary>
        private void CancelApp(LoginViewModel model)
        {
            //Bring up a yes no dialog with this message "Would you like to close the application? "
            if (_messageBoxService.ShowYesNo(StringDeclarations.ApplicationClose, MessageDeclarations.CloseApplicationMessage, CustomDialogIcon.Information) == CustomDialogResult.Yes)
                _model.Close();
        }

        private bool CanCancel(LoginViewModel model)
        {
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Works on the command parameter rather than on _model.
        /// </summary>
        private static void ClearModel(LoginViewModel model)
        {
            model.SelectedUser = null;
            model.Password = string.Empty;
            model.ErrorMessage = string.Empty;
        }

        private static bool IsModelModified(LoginViewModel model)
        {
            // True when a user is selected or a password is present; & evaluates both sides. For
            // example, SelectedUser null with Password "" gives false, and Password "x" gives
            // true. A null model gives false.
            return model != null && !(model.SelectedUser == null & string.IsNullOrEmpty(model.Password));
        }

        private bool CanValidate(LoginViewModel model)
        {

            // Authenticate mode counts as a selection even with no SelectedUser. Otherwise,
            // deselecting a user wipes the password and error text each time the command is
            // requeried.
            if (_model.SelectedUser != null || _model.IsToAuthenticate)
            {
                _model.IsUserSelected = true;
            }
            else
            {
                _model.IsUserSelected = false;
                _model.Password = string.Empty;
                _model.ErrorMessage = string.Empty;
            }
            if (_model != null)
            {
                // In authenticate mode a password and a typed user name are needed, so a
                // whitespace-only password passes. For a selected user the password must contain
                // non-whitespace, and SelectedUserName must match the user's UserName ignoring
                // case; for example, "ADMIN" matches "admin".
                return _model.IsToAuthenticate ? !String.IsNullOrEmpty(_model.Password) && !string.IsNullOrEmpty(_model.UserNameTextBox) :
                    _model.SelectedUser != null && !string.IsNullOrWhiteSpace(_model.Password) && _model.SelectedUserName.ToSafeString().Equals(_model.SelectedUser.UserName, StringComparison.InvariantCultureIgnoreCase);
            }
            return false;
        }

        private void ValidateUserCredentials(LoginViewModel model)
        {
            User user;
            // With no selected user, a User is built that carries only the typed name.
            if (model.SelectedUser != null)
            {
                user = model.SelectedUser;
            }
            else
            {
                user = new User();
                user.UserName = model.UserNameTextBox;
            }
            if (!_authenticationService.ValidateUser(user, model.Password, model.IsToAuthenticate))
            {
                // A failed check clears the password and leaves the dialog open for another
                // attempt.
                model.Password = null;
                return;
            }

            if (model.IsToAuthenticate)
            {
                // The update path closes the chart connection and the dialog, then flags the
                // update before handing the typed user name to the application controller. It
                // skips UpdateLogin, so the handlers stay attached.
                _chartService.CloseConnection();
                _model.Close();
                IsDoingApplicationUpdate = true;
                _lazyLoadApplicationController().RunFromLoginForUpdate(_model.UserNameTextBox);
            }
            else
                UpdateLogin(model);
        }


        private void UpdateLogin(LoginViewModel model)
        {
            //update the active user in the database.
            var userId = model.SelectedUser?.UserId ?? model.AuthorizationResponse.UserId;
            // userId comes from the selected user, or from the authorization response when nothing
            // is selected.
            _userService.UpdateLoggedinUser(userId);
            if (_communication.IsEmsConnectionAlive)
            {
                meldaRel.Communications.UpdateDeviceStatus();
            }

            // Clear the ValidateCommand because it's dependent on properties on this view model.
            model.ValidateCommand = null;
            // Setting DialogResult before Close makes ShowDialog in ShowLoginWindow return true.
            model.View.DialogResult = true;

            // True only when a context user already existed and its id does not Compare equal to
            // the new one; a first login gives false.
            if (OptiMobileContext.Current?.CurrentUser != null && !OptiMobileContext.Current.CurrentUser.UserId.Compare(userId))
                CurrentUserChanged = true;
            else
                CurrentUserChanged = false;
            // When no user was selected, the context gets a blank User even though userId came
            // from the authorization response.
            OptiMobileContext.Current.CurrentUser = model.SelectedUser ?? new User();

            // Handlers are detached before closing so later network or property events no longer
            // reach this model.
            _networkStatusService.InternetConnectionStatusEvent -= InternetConnectionStatusEvent;
            _model.PropertyChanged -= UpdatePasswordPinOnSelectedUser;
            model.Close();

            OptiMobileContext.Current.CurrentService = new Service() { ServiceID = _communication.CurrentServiceId ?? 0 };

            // Runs after CurrentUser is assigned, so the admin flag lands on the object now held
            // by the context.
            if (_authorizationService.IsAdmin(userId))
            {
                OptiMobileContext.Current.CurrentUser.IsAdmin = true;
            }
        }
        #endregion

        /// <summary>
        /// Sets the context user without showing the dialog. It reloads users, takes the first
        /// whose name matches ignoring case under the current culture, and sets the context user,
        /// service and admin flag as UpdateLogin does. It leaves the database's logged-in user and
        /// CurrentUserChanged unchanged.
        /// </summary>
        public bool ValidateUser(string userName)
        {
            if (_model == null)
            {
                _model = _lazyLoadModel();
            }
            _model.Users = new ObservableCollection<User>(_userService.GetAllUsers());
            var user = _model.Users.FirstOrDefault(l => string.Equals(l.UserName, userName, StringComparison.CurrentCultureIgnoreCase));
            if (user != null)
            {
                OptiMobileContext.Current.CurrentUser = user;
                OptiMobileContext.Current.CurrentService = new Service() { ServiceID = _communication.CurrentServiceId ?? 0 };
                if (_authorizationService.IsAdmin(OptiMobileContext.Current.CurrentUser.UserId))
                {
                    OptiMobileContext.Current.CurrentUser.IsAdmin = true;
                }
                return true;
            }
            _messageBoxService.ShowOk(StringDeclarations.Information, "User related information is not available on server.", CustomDialogIcon.Information);
            return false;
        }

        /// <summary>
        /// Treats NiteModeActiveOnLogin as the new state: it saves it to the IsNightMode setting
        /// read by ShowLoginWindow, then swaps the theme. A width above 1450 selects the resolution
        /// variants, so 1920 at night gives GenericsForNightModeResolution, while 1366 or exactly
        /// 1450 gives GenericsForNightMode.
        /// </summary>
        private void LoadNiteMode(LoginViewModel model)
        {
            Double screenHeight = SystemParameters.PrimaryScreenHeight;
            Double screenWidth = SystemParameters.PrimaryScreenWidth;
            ConfigurationService configService = new ConfigurationService();
            configService.UpdateSetting("IsNightMode", model.NiteModeActiveOnLogin.ToSafeString());
            configService.SaveSettings();

            // Clearing removes every merged dictionary, not just theme ones, which is why
            // DataTemplateMapping is added back at the end of the list.
            System.Windows.Application.Current.Resources.MergedDictionaries.Clear();
            string colorResources = "Generic";
            if (model.NiteModeActiveOnLogin)
            {
                model.NiteModeImagePathOnLogin = "/pelsaZo;component/NiteModeImages/Day.PNG";
                model.LoginLogoImagePath = "/pelsaZo;component/NiteModeImages/mobileSplashScreen640x245Night.png";
                if (screenWidth > 1450)
                {
                    colorResources = "GenericsForNightModeResolution";
                }
                else
                {
                    colorResources = "GenericsForNightMode";
                }
            }
            else
            {
                model.NiteModeImagePathOnLogin = "/pelsaZo;component/NiteModeImages/Night.PNG";
                model.LoginLogoImagePath = "/pelsaZo;component/Images/mobileSplashScreen640x245.jpg";
                if (screenWidth > 1450)
                {
                    colorResources = "GenericResolution";
                }
                else
                {
                    colorResources = "Generic";
                }
            }

            // Dictionaries are added in list order, and WPF resolves a key defined in several
            // merged dictionaries to the one added last.
            new List<string>
                            {
                                colorResources + "/SolidColorBrushStyles.xaml",
                                colorResources+"/LinearGradientBrushStyles.xaml",
                                colorResources+"/RadialGradientBrushStyles.xaml",
                                colorResources+"/GeneralStyles.xaml",
                                colorResources+"/TextBlockStyles.xaml",
                                colorResources+"/ScrollStyles.xaml",
                                colorResources+"/TextBoxStyles.xaml",
                                colorResources+"/ToggleButtonStyles.xaml",
                                colorResources+"/ButtonStyles.xaml",
                                colorResources+"/CheckBoxStyles.xaml",
                                colorResources+"/ComboBoxStyles.xaml",
                                colorResources+"/ListBoxStyles.xaml",
                                colorResources+"/DataGridStyles.xaml",
                                colorResources+"/ProgressBarStyles.xaml",
                                colorResources+"/RadioButtonStyles.xaml",
                                colorResources+"/TabStyles.xaml",
                                colorResources+"/TreeStyles.xaml",
                                colorResources+"/DateTimeStyles.xaml",
                                colorResources+"/Animations.xaml",
                                colorResources+"/TooltipStyles.xaml",
                                colorResources+"/LeftPanelstyles.xaml",
                                colorResources+"/KeyBoardStyles.xaml",
                                colorResources+"/CustomElementsStyles.xaml",
                                "Resources/DataTemplateMapping.xaml"
                            }.ForEach(s => System.Windows.Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri(s, UriKind.Relative) }));            
        }

        #region Properties
        /// <summary>
        /// Set to true only on the authenticate path, just before the application controller takes
        /// over.
        /// </summary>
        public bool IsDoingApplicationUpdate { get; set; }
        #endregion

        private void CheckForDatabase()
        {
            // The current database name takes priority; the configured evteZacheckDB file name is
            // used only when it is empty.
            string dbTocheck = string.IsNullOrEmpty(OptiMobileContext.Current.CurrentDatabaseName) ? _evteZaDBcheck : OptiMobileContext.Current.CurrentDatabaseName;
            //Check for evteZa.sqlite to make sure the database is there
            if (!System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + dbTocheck))
            {
                // Only reports the missing file; the caller continues either way. The path is
                // BaseDirectory and the file name joined by plain concatenation.
                _messageBoxService.ShowOk(StringDeclarations.Error, MessageDeclarations.NoDatabaseFound,
                     CustomDialogIcon.None);
            }
        }
    }
}
