/*
 * Authenticates a user online through the authorization gateway or, when that service cannot be
 * reached, against a local database file using a stored encoded password or PIN. ValidateUser
 * chooses the path by first probing the authorization service. Both paths, on success, write the
 * user id, encoded password and user name into the static Communications fields, then refresh the
 * shared static UserCredentials object, which is published to Communications.UserCredentials.
 * VerifyUserAccount relies on this order: online validation must set Communications.CurrentUserID
 * before the service list is fetched for that id. Failures are reported through the message box
 * service and returned as false or null.
 */
using meldaRel;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common.Logger;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.RESTService.ResponseObjects;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Net;
using System.Web.Http;
using Domain = pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    internal class AuthenticationService : IAuthenticationService
    {
        private readonly IUserService _userService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IAuthorizationGateway _authorizationGateway;
        private readonly IUserGateway _userGateway;
        /// <summary>
        /// Static, so every instance shares one credentials object; CreateUserCredentials changes
        /// it in place, and anyone holding a reference sees the new values.
        /// </summary>
        public static UserCredentials UserCredentials { get; } = new UserCredentials();

        /// <summary>
        /// Fallback database file name, used by CheckForDatabase only when the current context has
        /// no database name.
        /// </summary>
        private string _evteZaDBcheck = ConfigurationManager.AppSettings.Get("evteZacheckDB");

        public AuthenticationService(
            INetworkStatusService networkStatusService,
            IMessageBoxService messageBoxService,
            IAuthorizationGateway authorizationGateway,
        IUserService userService,
            IUserGateway userGateway)
        {
            // Each stored dependency is required, so a null argument throws ArgumentNullException
            // at construction.
            _messageBoxService = messageBoxService ?? throw new ArgumentNullException(nameof(messageBoxService));
            _authorizationGateway = authorizationGateway ?? throw new ArgumentNullException(nameof(authorizationGateway));
            _userService = userService ?? throw new ArgumentNullException(nameof(userService));
            _userGateway = userGateway ?? throw new ArgumentNullException(nameof(userGateway));
        }

        /// <summary>
        /// Online only, with no offline fallback. Returns null when the credentials are rejected
        /// (ValidatedUserOnline has already shown why). A null service list also returns null,
        /// after a separate message, so callers cannot tell the two cases apart from the return
        /// value.
        /// </summary>
        public DataTable VerifyUserAccount(string username, string password)
        {
            if (!ValidatedUserOnline(
                    new Domain.User
                    {
                        UserName = username
                    },
                    password))
            {
                return null;
            }

            // CurrentUserID was set a moment ago by the successful ValidatedUserOnline call.
            var services = _userGateway.GetUserServiceList(Communications.CurrentUserID);
            if (services == null)
            {
                _messageBoxService.ShowOk(
                    "No Service Available",
                    "There is no service available for entered username and password",
                    CustomDialogIcon.Information);
            }

            return services;
        }

        /// <summary>
        /// If the status probe succeeds, the online result alone decides, and a failed online login
        /// never falls back to offline. If the probe fails, the local database is tried unless
        /// isToAuthenticate is true. For example, with the service down and isToAuthenticate =
        /// true, the method returns false without touching the database.
        /// </summary>
        public bool ValidateUser(
            Domain.User user,
            string password,
            bool isToAuthenticate = false)
        {
            if (CheckOktaAuthorizationServiceStatus())
            {
                var userValidationSuccessful = ValidatedUserOnline(user, password);

                // The warning is informational only; a successful login with a blank Pin still
                // returns true.
                if (userValidationSuccessful && string.IsNullOrWhiteSpace(user.Pin))
                {
                    _messageBoxService.ShowOk(
                        "OKTA Pin is not configured",
                        "You don’t have a PIN associated with your user account, which means you won’t be able to log into the Windows application if you’re offline.\r\n\r\nPlease login to evteZa.com to set up your PIN.",
                        CustomDialogIcon.Warning);
                }

                return userValidationSuccessful;
            }

            return !isToAuthenticate && ValidateUserWithLocalDataBase(user, password);
        }

        /// <summary>
        /// The password is encoded before it is sent, and that same encoded value is stored in
        /// Communications and the credentials. Any non-blank response Message counts as a
        /// rejection. Only HttpResponseException is caught here; other exceptions reach the caller.
        /// </summary>
        private bool ValidatedUserOnline(Domain.User user, string password)
        {
            try
            {
                password = Convert.ToBase64String(new MDTComm.tripleDES().Encrypt(password, false));

                var authenticationResponse = _authorizationGateway.GetAuthorization(user.UserName, password);

                if (!string.IsNullOrWhiteSpace(authenticationResponse.Message))
                {
                    _messageBoxService.ShowOk(StringDeclarations.Information, authenticationResponse.Message, CustomDialogIcon.Information);
                    return false;
                }

                // Shared state is written only after the Message check, so a rejected login leaves
                // the previous user's values in place.
                Communications.CurrentUserID = Convert.ToInt32(authenticationResponse.UserId);
                Communications.CurrentPassword = password;
                Communications.CurrentUserName = user.UserName;

                CreateUserCredentials(password, authenticationResponse.HasOktaToken, authenticationResponse.Token);

                return true;
            }
            catch (HttpResponseException ex)
            {
                string errorMessage;
                // Only a 401 is reported as bad credentials; every other status is shown as the
                // service being unreachable.
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                    errorMessage = "The user name or password is not valid";
                else
                    errorMessage = "Remote resources could not be reached to validate the user";

                LogManager.GetLogger(LogType.FILE).Error("ValidatedUserOnline " + ex.Response.ReasonPhrase + "\n" + ex.StackTrace);
                _messageBoxService.ShowOk(StringDeclarations.Information, errorMessage, CustomDialogIcon.Information);
            }

            return false;
        }

        /// <summary>
        /// The database file must exist before any credential comparison. Shared state is written
        /// only on success, with the password encoded exactly as on the online path. The token is
        /// empty because no server issued one.
        /// </summary>
        private bool ValidateUserWithLocalDataBase(Domain.User user, string password)
        {
            if (!CheckForDatabase())
                return false;

            if (OfflineUserValidation(user, password))
            {
                Communications.CurrentUserID = Convert.ToInt32(user.UserId);
                Communications.CurrentUserName = user.UserName;
                Communications.CurrentPassword = Convert.ToBase64String(new MDTComm.tripleDES().Encrypt(password, false));
                CreateUserCredentials(Communications.CurrentPassword, OktaEnabledForLocalLogin(user.UserName), string.Empty);

                return true;
            }

            var informationalMessage = "Invalid user name and password combination.";
            // A blank Pin replaces the generic text even when the failed comparison was the
            // password check.
            if (string.IsNullOrWhiteSpace(user.Pin))
            {
                informationalMessage = "You have not been assigned a pin and cannot login while this device is offline.";
            }

            _messageBoxService.ShowOk(
                StringDeclarations.Information,
                informationalMessage,
                CustomDialogIcon.Information);
            return false;
        }

        /// <summary>
        /// UserId is copied from Communications.CurrentUserID, so callers must set that field
        /// first; both callers do.
        /// </summary>
        private void CreateUserCredentials(string password, bool isOktaEnabled, string token)
        {
            UserCredentials.UserId = Communications.CurrentUserID;
            UserCredentials.Password = password;
            UserCredentials.IsOktaEnabled = isOktaEnabled;
            UserCredentials.Token = token;

            Communications.UserCredentials = UserCredentials;
        }

        // For the pin or password entered for offline login, if the user has OKTA enabled then the pin value will be verified, else the password
        private bool OfflineUserValidation(Domain.User user, string passwordPin)
        {
            if (!OktaEnabledForLocalLogin(user.UserName))
            {
                return ValidatePassword(user, passwordPin);
            }

            return ValidatePin(user, passwordPin);
        }
        
        /// <summary>
        /// Returns true if any one of three conditions holds: the config toggle, a tenant link for
        /// the current service id, or a tenant link for the username. They are checked in that
        /// order, and evaluation stops at the first true, so later lookups are skipped.
        /// </summary>
        private bool OktaEnabledForLocalLogin(string username)
        {
            if (GetOktaAuthorizationConfigVal() ||
                _userService.GetServiceRalberenTenantLinkByServiceId(Communications.CurrentServiceID) ||
                _userService.GetUserRalberenTenantLinkByUsername(username))
            {
                return true;
            }

            return false;
        }

        private bool GetOktaAuthorizationConfigVal()
        {
            // Convert.ToBoolean returns false for a missing (null) setting, and throws
            // FormatException for text other than true or false.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["ToggleForceOktaAuthorizationOn"]))
            {   // Value is used to force OKTA enabled, which in turn will authenticate using the PIN.
                LogManager.GetLogger(LogType.FILE).Info("Toggle is forcing OKTA Validation");
                return true;
            }

            return false;
        }

        /// <summary>
        /// The service is probed only when the connection is alive. The result is true only when
        /// both the connection and the probe succeed.
        /// </summary>
        public bool InternetOktaConnectionStatus(bool isConnectionAlive)
        {
            var isOkayHttpStatus = false;
            if (isConnectionAlive)
                isOkayHttpStatus = CheckOktaAuthorizationServiceStatus();

            return isConnectionAlive & isOkayHttpStatus;
        }

        private bool CheckOktaAuthorizationServiceStatus()
        {
            try
            {
                // Success means only that no exception was thrown; any exception counts as the
                // service being unavailable.
                _authorizationGateway.CheckAuthorizationServiceStatus(Communications.CurrentServiceID);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Null or empty input is rejected before encoding. Otherwise the encoded Base64 form is
        /// compared ordinally with user.Password, so the stored value must use the same encoding.
        /// </summary>
        public bool ValidatePassword(Domain.User user, string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            password = Convert.ToBase64String(new MDTComm.tripleDES().Encrypt(password, false));

            return string.Equals(user.Password, password);
        }

        public bool ValidatePin(Domain.User user, string pin)
        {
            // Unlike ValidatePassword, the input is encoded without an empty check. A blank stored
            // Pin always fails, whatever is entered.
            pin = Convert.ToBase64String(new MDTComm.tripleDES().Encrypt(pin, false));

            if (!string.IsNullOrWhiteSpace(user.Pin) && string.Equals(user.Pin, pin))
            {
                return true;
            }

            return false;            
        }

        private bool CheckForDatabase()
        {
            // The context's current database name takes priority; the configured name is used only
            // when that is null or empty.
            var databaseName = string.IsNullOrEmpty(OptiMobileContext.Current.CurrentDatabaseName) ? _evteZaDBcheck : OptiMobileContext.Current.CurrentDatabaseName;
            var databasePath = AppDomain.CurrentDomain.BaseDirectory;

            // Adds a trailing backslash when missing, so the name lands inside the directory: for
            // example, C:\App plus db.sdf becomes C:\App\db.sdf.
            if (!(databasePath.EndsWith(@"\", StringComparison.Ordinal)))
            {
                databasePath = databasePath + @"\";
            }

            if (File.Exists(databasePath + databaseName))
            {
                return true;
            }

            _messageBoxService.ShowOk(StringDeclarations.Error, MessageDeclarations.NoDatabaseFound, CustomDialogIcon.None);
            return false;
        }
    }
}
