/*
 * Holds the bindable state of the online sign-in window: user name, password, error text, logo
 * path, and the validate, clear and cancel commands. Each setter stores the value and raises a
 * change notification under the property's own name.
 */
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Online sign-in window shown when the identity provider asks the user to re-enter the password.
    /// </summary>
    public class OktaOnlineAuthenticationViewModel : BaseViewModel<IOktaOnlineAuthenticationView>
    {
        private string username;
        private string password;
        private string errorMessage;
        /// <summary>
        /// The logo path is stored as given; nothing here checks that it points to an existing
        /// file.
        /// </summary>
        private string loginLogoImagePath;

        public OktaOnlineAuthenticationViewModel(IOktaOnlineAuthenticationView view) : base(view)
        {
        }

        public string Username
        {
            get { return username; }
            set
            {
                username = value;
                RaisePropertyChanged("Username");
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

        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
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

        /// <summary>
        /// Commands are plain auto-properties that raise no notification, so they must be set
        /// before the view binds.
        /// </summary>
        public ICommand ValidateCommand { get; set; }

        public ICommand ClearCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
