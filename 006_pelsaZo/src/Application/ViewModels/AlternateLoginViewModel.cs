/*
 * Backs an alternate login view handed to the constructor. It holds the typed user name and
 * password, focus and error state, night-mode state and image paths, and the commands the view
 * runs. Data setters raise a change under their own property name. ValidateUserId and
 * ValidatePassword turn the current input into an error text, or an empty string when it passes,
 * and leave it to the caller what to do with that text.
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class AlternateLoginViewModel : ViewModel<IAlternateLoginView>
    {
        private string userName;
        private string password;
        private ICommand cancelCommand;
        private ICommand clearCommand;
        private ICommand validateCommand;
        private bool _isPasswordFocused;
        private string _errorMessage;

        private bool niteModeActiveOnLogin;
        private string niteModeImagePathOnLogin;
        private string loginLogoImagePath;
        private ICommand niteModeCommandOnLogin;

        /// <summary>
        /// The view goes to the ViewModel&lt;IAlternateLoginView&gt; base; this class keeps no
        /// reference of its own.
        /// </summary>
        public AlternateLoginViewModel(IAlternateLoginView view) : base(view) { }
        public string UserName
        {
            get
            { return userName; }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }

        }

        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// CancelCommand, ClearCommand and NiteModeCommandOnLogin store their command without
        /// raising a change, unlike ValidateCommand.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            set
            {
                cancelCommand = value;
            }

        }

        public ICommand ClearCommand
        {
            get { return clearCommand; }
            set
            {
                clearCommand = value;
            }

        }

        /// <summary>
        /// Setting the same value again still raises a change, since no setter here compares the
        /// old and new values.
        /// </summary>
        public bool IsPasswordFocused
        {
            get { return _isPasswordFocused; }
            set
            {
                _isPasswordFocused = value;
                RaisePropertyChanged("IsPasswordFocused");
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// Raises PropertyChanged: ValidateUserCredentials clears it and, after a failed check,
        /// gives it back while the window is shown.
        /// </summary>
        public ICommand ValidateCommand
        {
            get { return validateCommand; }
            set
            {
                validateCommand = value;
                RaisePropertyChanged("ValidateCommand");
            }
        }

        public bool NiteModeActiveOnLogin
        {
            get { return niteModeActiveOnLogin; }
            set
            {
                niteModeActiveOnLogin = value;
                RaisePropertyChanged("NiteModeActiveOnLogin");
            }
        }

        public string NiteModeImagePathOnLogin
        {
            get { return niteModeImagePathOnLogin; }
            set
            {
                niteModeImagePathOnLogin = value;
                RaisePropertyChanged("NiteModeImagePathOnLogin");
            }
        }

        public string LoginLogoImagePath
        {
            get { return loginLogoImagePath; }
            set
            {
                loginLogoImagePath = value;
                RaisePropertyChanged("LoginLogoImagePath");
            }
        }

        public ICommand NiteModeCommandOnLogin
        {
            get { return niteModeCommandOnLogin; }
            set
            {
                niteModeCommandOnLogin = value;
            }
        }


        /// <summary>
        /// Reads the field rather than UserName, which holds the same value; a null, empty or
        /// whitespace-only name yields the message, and anything else yields an empty string.
        /// </summary>
        public string ValidateUserId()
        {
            if (string.IsNullOrWhiteSpace(userName))
            {
                return "Please select user.";
            }
            return string.Empty;
        }

        /// <summary>
        /// Checks run in order and the first failure wins: a null or blank password returns the
        /// enter message before the length test, so Length is never read on null. A 51-character
        /// password fails the second check; exactly 50 characters passes and returns an empty
        /// string.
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
    }
}
