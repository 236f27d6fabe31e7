using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    using pelsaZo.Framework;
    using pelsaZo.Application.Views.Interfaces;

    /// <summary>
    /// The Service View Model class.
    /// </summary>
    public class ServiceSettingViewModel : ViewModel<IServiceSettingView>
    {
        /// <summary>
        /// A <see cref="string" />.
        /// </summary>
        private string userName;

        /// <summary>
        /// A <see cref="string" />.
        /// </summary>
        private string deviceName;

        /// <summary>
        /// A <see cref="ICommand" />.
        /// </summary>
        private ICommand cancelCommand;

        /// <summary>
        /// A <see cref="ICommand" />.
        /// </summary>
        private ICommand clearCommand;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand validateCommand;

        /// <summary>
        /// A <see cref="LookupValue" />.
        /// </summary>
        private LookupValue selectedService;

        /// <summary>
        /// A <see cref="ObservableCollection{T}" />.
        /// </summary>
        private ObservableCollection<LookupValue> service;

        /// <summary>
        /// The IsShowServiceDropdown Flag.
        /// </summary>
        private bool isShowServiceDropdown = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSettingViewModel" /> class.
        /// </summary>
        /// <param name="view">A <see cref="IServiceSettingView" /> instance.</param>
        public ServiceSettingViewModel(IServiceSettingView view) : base(view)
        {
        }

        /// <summary>
        /// Gets or sets IsShowServiceDropdown.
        /// </summary>
        public bool IsShowServiceDropdown
        {
            // Starts true, so the service dropdown shows unless hidden.
            get
            {
                return this.isShowServiceDropdown;
            }

            set
            {
                this.isShowServiceDropdown = value;
                this.RaisePropertyChanged("IsShowServiceDropdown");
            }
        }

        /// <summary>
        /// Gets or sets username.
        /// </summary>
        public string UserName
        {
            // UserName is the value ValidateUserId checks.
            get
            {
                return this.userName;
            }

            set
            {
                this.userName = value;
                this.RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Gets or sets deviceName.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }

            set
            {
                this.deviceName = value;
                this.RaisePropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Gets or sets Cancel Command.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return this.cancelCommand;
            }

            // Command setters raise no change notification. Assign them before the view binds.
            set
            {
                this.cancelCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets Clear Command.
        /// </summary>
        public ICommand ClearCommand
        {
            get
            {
                return this.clearCommand;
            }

            set
            {
                this.clearCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets Validate Command.
        /// </summary>
        public ICommand ValidateCommand
        {
            get
            {
                return this.validateCommand;
            }

            set
            {
                this.validateCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets selectedService.
        /// </summary>
        public LookupValue SelectedService
        {
            get
            {
                return this.selectedService;
            }

            // Null clears the choice and still notifies. Nothing checks that the value belongs to
            // Service.
            set
            {
                this.selectedService = value;
                this.RaisePropertyChanged("SelectedService");
            }
        }

        /// <summary>
        /// Gets or sets service value.
        /// </summary>
        public ObservableCollection<LookupValue> Service
        {
            // Starts null, since the constructor assigns no list.
            get
            {
                return this.service;
            }

            set
            {
                this.service = value;
                this.RaisePropertyChanged("Service");
            }
        }

        /// <summary>
        /// The Validate method.
        /// </summary>
        /// <returns>Valid or not a <see cref="string" />.</returns>
        public string ValidateUserId()
        {
            // An empty string means valid. Any other return value is the message to show.
            var valid = string.Empty;

            // Null, empty and whitespace-only names all count as missing. Example: "  " returns
            // the prompt.
            if (string.IsNullOrWhiteSpace(this.userName))
            {
                return "Please select user.";
            }

            return valid;
        }

        /// <summary>
        /// The Validate method.
        /// </summary>
        /// <returns>Valid or not a <see cref="string" />.</returns>
        public static string ValidatePassword()
        {
            return string.Empty;
        }
    }
}
