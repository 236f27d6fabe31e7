/*
 * Holds the login screen's state as bindable properties, and each setter raises PropertyChanged
 * with the property's own name so bound controls refresh. The constructor registers two validation
 * rules with DataErrorSupport, for SelectedUser and Password. Each rule returns a message, or an
 * empty string when the value is valid. ShowHide shows or hides the view, and moves the call onto
 * the window's dispatcher when the caller is not on the UI thread. Commands are assigned from
 * outside.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.RESTService.ResponseObjects;

namespace pelsaZo.Application.ViewModels
{
	public class LoginViewModel : ViewModel<ILoginView>
	{
		private User _selectedUser;

		private ObservableCollection<User> _users;

		private string _password;

		private string _errorMessage;

		private bool _isUserSelected;

		private bool _isPasswordFocused;

		private string _networkConnectionStatus;

		/// <summary>
		/// Result of an authorization call, exposed through AuthorizationResponse so the view can
		/// bind to it.
		/// </summary>
		private AuthorizationResponse _authorizationResponse;

		private ICommand _cancelCommand;

		private ICommand _clearCommand;

		private ICommand _validateCommand;

		private bool _isToAuthenticate;

		private string _userNameTextBox;

		private string _passwordPinkeyText;

		private bool _showOrHideNetworkConnectionStatus;

		private string _selectedUserName;

		private bool _niteModeActiveOnLogin;

		private string _niteModeImagePathOnLogin;

		private string _loginLogoImagePath;

		private ICommand _niteModeCommandOnLogin;

		public bool IsUserSelected
		{
			get
			{
				return _isUserSelected;
			}
			set
			{
				_isUserSelected = value;
				RaisePropertyChanged("IsUserSelected");
			}
		}

		public bool IsPasswordFocused
		{
			get
			{
				return _isPasswordFocused;
			}
			set
			{
				_isPasswordFocused = value;
				RaisePropertyChanged("IsPasswordFocused");
			}
		}

		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
			set
			{
				_errorMessage = value;
				RaisePropertyChanged("ErrorMessage");
			}
		}

		public User SelectedUser
		{
			get
			{
				return _selectedUser;
			}
			set
			{
				_selectedUser = value;
				RaisePropertyChanged("SelectedUser");
			}
		}

		public ObservableCollection<User> Users
		{
			get
			{
				return _users;
			}
			set
			{
				_users = value;
				RaisePropertyChanged("Users");
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
				RaisePropertyChanged("Password");
			}
		}

		/// <summary>
		/// The setter raises no change notification, so a binding that has already read this
		/// command will not see a later assignment. ClearCommand and NiteModeCommandOnLogin behave
		/// the same way.
		/// </summary>
		public ICommand CancelCommand
		{
			get
			{
				return _cancelCommand;
			}
			set
			{
				_cancelCommand = value;
			}
		}

		public ICommand ClearCommand
		{
			get
			{
				return _clearCommand;
			}
			set
			{
				_clearCommand = value;
			}
		}

		/// <summary>
		/// Raises PropertyChanged: LoginController.UpdateLogin clears it while the window is shown.
		/// </summary>
		public ICommand ValidateCommand
		{
			get
			{
				return _validateCommand;
			}
			set
			{
				_validateCommand = value;
				RaisePropertyChanged("ValidateCommand");
			}
		}

		public string SelectedUserName
		{
			get
			{
				return _selectedUserName;
			}
			set
			{
				_selectedUserName = value;
				RaisePropertyChanged("SelectedUserName");
			}
		}

		/// <summary>
		/// The backing field is named differently, but the notification uses the property name
		/// "PasswordPinText", which is what bindings must match.
		/// </summary>
		public string PasswordPinText
		{
			get
			{
				return _passwordPinkeyText;
			}
			set
			{
				_passwordPinkeyText = value;
				RaisePropertyChanged("PasswordPinText");
			}
		}

		public bool IsToAuthenticate
		{
			get
			{
				return _isToAuthenticate;
			}
			set
			{
				_isToAuthenticate = value;
				RaisePropertyChanged("IsToAuthenticate");
			}
		}

		public string NetworkConnectionStatus
		{
			get
			{
				return _networkConnectionStatus;
			}
			set
			{
				_networkConnectionStatus = value;
				RaisePropertyChanged("NetworkConnectionStatus");
			}
		}

		public bool ShowOrHideNetworkConnectionStatus
		{
			get
			{
				return _showOrHideNetworkConnectionStatus;
			}
			set
			{
				_showOrHideNetworkConnectionStatus = value;
				RaisePropertyChanged("ShowOrHideNetworkConnectionStatus");
			}
		}

		public AuthorizationResponse AuthorizationResponse
		{
			get
			{
				return _authorizationResponse;
			}
			set
			{
				_authorizationResponse = value;
				RaisePropertyChanged("AuthorizationResponse");
			}
		}

		public LoginViewModel(ILoginView view)
			: base(view)
		{
			// The rule keys are the property names "SelectedUser" and "Password". Validation for a
			// property runs only under the exact key it was registered with.
			DataErrorSupport.AddValidationRule("SelectedUser", ValidateUser).AddValidationRule("Password", ValidatePassword);
		}

		/// <summary>
		/// An empty string means valid. For example, a null SelectedUser yields "Please select
		/// user.", and any selected user yields "".
		/// </summary>
		public string ValidateUser()
		{
			if (SelectedUser == null)
			{
				return "Please select user.";
			}
			return string.Empty;
		}

		/// <summary>
		/// Blank input is checked before length, so a value made only of spaces gets the "enter
		/// Password" message. The length limit is inclusive: 50 characters pass and 51 fail.
		/// </summary>
		public string ValidatePassword()
		{
			if (string.IsNullOrWhiteSpace(Password))
			{
				return "Please enter Password.";
			}
			if (Password.Length > 50)
			{
				return "Password cannot exceed 50 characters";
			}
			return string.Empty;
		}

		public string UserNameTextBox
		{
			get
			{
				return _userNameTextBox;
			}
			set
			{
				_userNameTextBox = value;
				RaisePropertyChanged("UserNameTextBox");
			}
		}

		/// <summary>
		/// IsInvokeRequired comes from the base view model. The branch casts View to Window, so it
		/// only works when the view is a WPF Window. Dispatcher.Invoke is synchronous, so the
		/// caller waits until the Render-priority Show or Hide has run.
		/// </summary>
		internal void ShowHide(bool isShow)
		{
			if (IsInvokeRequired)
			{
				(base.View as Window).Dispatcher.Invoke(DispatcherPriority.Render, (Action)delegate
				{
					if (isShow)
					{
						View.Show();
					}
					else
					{
						View.Hide();
					}
				});
			}
			else if (isShow)
			{
				View.Show();
			}
			else
			{
				View.Hide();
			}
		}

		public bool NiteModeActiveOnLogin
		{
			get
			{
				return _niteModeActiveOnLogin;
			}
			set
			{
				_niteModeActiveOnLogin = value;
				RaisePropertyChanged("NiteModeActiveOnLogin");
			}
		}

		public string NiteModeImagePathOnLogin
		{
			get
			{
				return _niteModeImagePathOnLogin;
			}
			set
			{
				_niteModeImagePathOnLogin = value;
				RaisePropertyChanged("NiteModeImagePathOnLogin");
			}
		}

		public string LoginLogoImagePath
		{
			get
			{
				return _loginLogoImagePath;
			}
			set
			{
				_loginLogoImagePath = value;
				RaisePropertyChanged("LoginLogoImagePath");
			}
		}

		/// <summary>
		/// Like CancelCommand, this setter raises no notification, so it must be assigned before
		/// the view binds to it.
		/// </summary>
		public ICommand NiteModeCommandOnLogin
		{
			get
			{
				return _niteModeCommandOnLogin;
			}
			set
			{
				_niteModeCommandOnLogin = value;
			}
		}
	}
}
