namespace pelsaZo.Application.Controllers
{
	using System;
	using System.Configuration;
	using pelsaZo.emsWebApi.gateway;
	using pelsaZo.Framework.Data.Sqlite;
	using pelsaZo.Framework.Services.Interfaces;
	using ViewModels;
	using pelsaZo.Domain;
    using Services.Interfaces;
    using Framework;
	using Wrappers;

	/// <summary>
	/// OktaOnlineAuthenticationController
	/// Shows the online authentication dialog and
	/// validates the credentials of the current user
	/// </summary>
    public class OktaOnlineAuthenticationController : Framework.Controller
	{
		/// <summary>
		/// The view model
		/// </summary>
		private OktaOnlineAuthenticationViewModel _model;

		/// <summary>
		/// The lazy load model
		/// </summary>
		private readonly Func<OktaOnlineAuthenticationViewModel> _lazyLoadModel;

		/// <summary>
		/// The authentication service
		/// </summary>
		private readonly IAuthenticationService _authenticationService;

		/// <summary>
		/// The message box service
		/// </summary>
		private readonly IMessageBoxService _messageBoxService;

		/// <summary>
		/// The gateway controller.
		/// </summary>
		private readonly IGatewayController _gatewayController;

		/// <summary>
		/// The _current user
		/// </summary>
		private User _currentUser;

		/// <summary>
		/// The communication instance.
		/// </summary>
		private readonly Communications _communication;

		/// <summary>
		/// Initializes a new instance of the <see cref="OktaOnlineAuthenticationController"/> class.
		/// </summary>
		/// <param name="handler">The call back to retrieve instance of ViewModel.</param>
		/// <param name="authenticationService">The authentication service.</param>
		/// <param name="messageBoxService">The message box service.</param>
		/// <param name="connectionManager">The connection manager.</param>
		/// <param name="gatewayController">The gateway controller.</param>
		public OktaOnlineAuthenticationController(
													Func<OktaOnlineAuthenticationViewModel> handler, IAuthenticationService authenticationService,
													IMessageBoxService messageBoxService, IConnectionManager connectionManager,
													IGatewayController gatewayController)
		{
			this._gatewayController = gatewayController;
			this._communication = Communications.GetInstanceOfEmsCommunication(connectionManager, this._gatewayController);
			this._lazyLoadModel = handler;
			this._authenticationService = authenticationService;
			this._messageBoxService = messageBoxService;
		}

		/// <summary>
		/// Shows the login window.
		/// </summary>
		/// <returns><c>true</c> if authenticated user otherwise <c>false</c>; </returns>
		public bool ShowLoginWindow()
		{
			// The user is captured up front; validation later checks the password against this
			// user, not against the name shown in the dialog.
			this._currentUser = OptiMobileContext.Current.CurrentUser;

			var cancelled = false;
			bool? showDialog = false;

			// Everything runs on the UI thread; the closure writes cancelled and showDialog, which
			// are read only after the call returns, so this assumes the trailing true makes it
			// wait.
			ExecuteAction.OnUIThread(
									() =>
									{
										var result =
											this._messageBoxService.ShowOkCancel(
												StringDeclarations.OktaAuthentication,
												MessageDeclarations.OktaAuthenticationMessage,
												CustomDialogIcon.Information);

										// Cancelling the prompt returns false without creating the
										// view model or showing the login dialog.
										if (result == CustomDialogResult.Cancel)
										{
											cancelled = true;
											return;
										}

										this._model = this._lazyLoadModel.Invoke();

										// A missing or empty IsNightMode setting gives false, but
										// any other non-boolean text makes Convert.ToBoolean
										// throw.
										this._model.LoginLogoImagePath = System.Convert.ToBoolean(ConfigurationManager.AppSettings["IsNightMode"]) ? "/pelsaZo;component/NiteModeImages/mobileSplashScreen640x245Night.png" : "/pelsaZo;component/Images/mobileSplashScreen640x245.jpg";
										this._model.DisplayTitle = "Log In";
										this._model.Username = this._currentUser.UserName;

										this._model.ClearCommand =
											new RelayCommand<OktaOnlineAuthenticationViewModel>(
												ClearModel,
												IsModelModified);
										this._model.CancelCommand =
											new RelayCommand<OktaOnlineAuthenticationViewModel>(
												this.CancelApp);
										this._model.ValidateCommand =
											new RelayCommand<OktaOnlineAuthenticationViewModel>(
												this.ValidateUserCredentials);

										showDialog = this._model.ShowDialog();
									},
									true);

			// A null dialog result, such as one closed from CancelApp without setting it, counts
			// as not signed in.
			return !cancelled && showDialog != null && (bool)showDialog;
		}

		/// <summary>
		/// Validates the user credentials.
		/// </summary>
		/// <param name="model">The ViewModel.</param>
		private void ValidateUserCredentials(OktaOnlineAuthenticationViewModel model)
		{
			var validated = this._authenticationService.ValidateUser(this._currentUser, model.Password, false);

			// On failure the password is cleared and the dialog stays open for another attempt.
			if (!validated)
			{
				model.Password = null;
				return;
			}

			if (this._communication.IsEmsConnectionAlive)
			{
				// send an update device status request
				meldaRel.Communications.UpdateDeviceStatus();
			}

			// The validate command is dropped before closing so it cannot run a second time;
			// DialogResult true is what makes ShowLoginWindow return true.
			model.ValidateCommand = null;
			model.View.DialogResult = true;
			model.Close();
		}

		/// <summary>
		/// Clears the model.
		/// </summary>
		/// <param name="model">The ViewModel.</param>
		private static void ClearModel(OktaOnlineAuthenticationViewModel model)
		{
			model.Password = string.Empty;
			model.ErrorMessage = string.Empty;
		}

		/// <summary>
		/// Determines whether [is model modified] [the specified model].
		/// </summary>
		/// <param name="model">The model.</param>
		/// <returns><c>true</c> if True otherwise <c>false</c>;.</returns>
		private static bool IsModelModified(OktaOnlineAuthenticationViewModel model)
		{
			// Clear is enabled only while a password has been typed; an error message alone does
			// not enable it.
			return model != null && !string.IsNullOrEmpty(model.Password);
		}

		/// <summary>
		/// Cancels the application.
		/// </summary>
		private void CancelApp(OktaOnlineAuthenticationViewModel model)
		{
			var result = this._messageBoxService.ShowYesNo(
				StringDeclarations.ApplicationClose,
				MessageDeclarations.CloseApplicationMessage,
				CustomDialogIcon.Information);

			if (result == CustomDialogResult.Yes)
			{
				// Closing here leaves DialogResult unset, so ShowLoginWindow reports false.
				this._model.Close();
			}
		}
	}
}
