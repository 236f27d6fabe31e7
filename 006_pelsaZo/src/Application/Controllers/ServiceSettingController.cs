namespace pelsaZo.Application.Controllers
{
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Domain;
    using pelsaZo.Data.Repositories;
    using pelsaZo.Framework;
    using pelsaZo.Wrappers;
    using pelsaZo.Framework.Data.Sqlite;
    using pelsaZo.Framework.Services.Interfaces;
    using System;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using pelsaZo.emsWebApi.gateway;
    using pelsaZo;

    /// <summary>
    /// The service setting controller
    /// </summary>
    public class ServiceSettingController : Controller
    {
        /// <summary>
        /// The model
        /// </summary>
        private ServiceSettingViewModel model;

        /// <summary>
        /// The lazy load model delegate
        /// </summary>
        private Func<ServiceSettingViewModel> lazyLoadModel;

        /// <summary>
        /// The message box service
        /// </summary>
        private IMessageBoxService messageBoxService;

        /// <summary>
        /// The communication.
        /// </summary>
        private Communications communication;

        /// <summary>
        /// The _connectionManager
        /// </summary>
        IConnectionManager _connectionManager;

        /// <summary>
        /// The _gateway controller
        /// </summary>
        private IGatewayController _gatewayController;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceSettingController" /> class.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="messageBoxService">The message box service.</param>
        /// <param name="connectionManager">connection manager</param>
        /// <param name="gatewayController">The gateway controller <see cref="IGatewayController" />.</param>
        public ServiceSettingController(Func<ServiceSettingViewModel> handler, IMessageBoxService messageBoxService, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            this.lazyLoadModel = handler;
            this.messageBoxService = messageBoxService;
            this._gatewayController = gatewayController;
            this.communication = Communications.GetInstanceOfEmsCommunication(connectionManager, this._gatewayController);
            this._connectionManager = connectionManager;
        }

        /// <summary>
        /// Shows the service window.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <param name="deviceName">name of the device</param>
        /// <param name="service">The service.</param>
        /// <returns>True or false</returns>
        public bool ShowServiceWindow(ref int? serviceId, ref string deviceName, DataTable service)
        {
            this.model = this.lazyLoadModel.Invoke();
            this.model.DisplayTitle = "evteZa Windows – Service Setting";
            this.model.IsShowServiceDropdown = true;

            // A blank first entry, with a null value, means no service is chosen, and CanValidate
            // rejects it.
            ObservableCollection<LookupValue> serviceList = new ObservableCollection<LookupValue> { new LookupValue { Display = string.Empty, Value = null } };
            if (service != null)
            {
                for (int i = 0; i < service.Rows.Count; i++)
                {
                    // The raw SERVICE_ID is stored here; it is turned into an int only after
                    // validation.
                    serviceList.Add(new LookupValue { Display = service.Rows[i]["SERVICE_NAME"].ToSafeString(), Value = service.Rows[i]["SERVICE_ID"] });
                }
            }

            this.model.Service = serviceList;
            this.model.ClearCommand = new RelayCommand<ServiceSettingViewModel>(this.ClearModel, this.IsModelModified);
            this.model.CancelCommand = new RelayCommand<ServiceSettingViewModel>(this.CancelApp, this.CanCancel);
            this.model.ValidateCommand = new RelayCommand<ServiceSettingViewModel>(this.ValidateService, this.CanValidate);
            // A null result from ShowDialog makes validate.Value throw.
            bool? validate = this.model.ShowDialog();

            if (validate.Value)
            {
                // SelectedService is non-null here because CanValidate required it before the
                // dialog could return true.
                serviceId = this.model.SelectedService.Value.SafeConvert<int>();
                deviceName = this.model.DeviceName;
            }
            else
            {
                if (this.model.SelectedService != null)
                {
                    // Nulls the value of the list entry itself, which also changes it inside the
                    // Service collection.
                    this.model.SelectedService.Value = null;
                }

                this.model.DeviceName = string.Empty;
                serviceId = null;
                deviceName = null;
            }

            return validate.Value;
        }

        /// <summary>
        /// Shows the service window from admin.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        public void ShowServiceWindowFromAdmin(IView parentWindow)
        {
            try
            {
                // With no current user the id becomes 0. Conversion errors are ignored so the
                // dialog still opens.
                this.communication.CurrentUserId = OptiMobileContext.Current.CurrentUser != null ? OptiMobileContext.Current.CurrentUser.UserId.SafeConvert<int>() : 0;
            }
            catch (Exception)
            {
            }

            this.model = this.lazyLoadModel.Invoke();
            this.model.DisplayTitle = "evteZa Windows – Service Setting";
            // Admin mode hides the service dropdown, so registration uses the already current
            // service id.
            this.model.IsShowServiceDropdown = false;

            this.model.ClearCommand = new RelayCommand<ServiceSettingViewModel>(this.ClearModel, this.IsModelModified);
            this.model.CancelCommand = new RelayCommand<ServiceSettingViewModel>(this.CancelApp, this.CanCancel);
            this.model.ValidateCommand = new RelayCommand<ServiceSettingViewModel>(this.ValidateService, this.CanValidate);
            this.model.ShowDialog(parentWindow);
        }

        /// <summary>
        /// Cancels the application.
        /// </summary>
        /// <param name="model">The model.</param>
        private void CancelApp(ServiceSettingViewModel model)
        {
            if (!this.model.IsShowServiceDropdown)
            {
                this.model.Close();
            }
            else
            {
                // Closing during the first setup asks for confirmation, since cancelling ends
                // registration.
                if (this.model.IsShowServiceDropdown && this.messageBoxService.ShowYesNo("Application Close", "Are you sure you want to close the application?", CustomDialogIcon.Information, "Yes", "No") == CustomDialogResult.Yes)
                {
                    this.model.Close();
                }
            }
        }

        /// <summary>
        /// Determines whether this instance [can cancel] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can cancel] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanCancel(ServiceSettingViewModel model)
        {
            return true;
        }

        /// <summary>
        /// Clears the model.
        /// </summary>
        /// <param name="model">The model.</param>
        private void ClearModel(ServiceSettingViewModel model)
        {
            this.model.SelectedService = null;
            this.model.DeviceName = string.Empty;
        }

        /// <summary>
        /// Determines whether this instance is model modified.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance is model modified; otherwise, <c>false</c>.
        /// </returns>
        private bool IsModelModified(ServiceSettingViewModel model)
        {
            // Counts as modified when either a service or a non-blank device name is set.
            return model != null && !(string.IsNullOrEmpty(this.model.SelectedService?.Value.ToSafeString()) && string.IsNullOrEmpty(this.model.DeviceName.ToSafeString().Trim()));
        }

        /// <summary>
        /// Determines whether this instance [can validate] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can validate] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanValidate(ServiceSettingViewModel model)
        {
            if (!this.model.IsShowServiceDropdown)
            {
                return this.model != null && !string.IsNullOrWhiteSpace(this.model.DeviceName);
            }

            // Both a real service (not the blank entry) and a device name are needed before
            // validation can run.
            return this.model.SelectedService != null && (this.model != null && this.model.SelectedService.Value != null && !string.IsNullOrWhiteSpace(this.model.DeviceName));
        }

        /// <summary>
        /// Validates the service.
        /// </summary>
        /// <param name="model">The model.</param>
        private void ValidateService(ServiceSettingViewModel model)
        {
            using (new Tracer("ServiceSettingController-ValidateService"))
            {
                if (this.model.IsShowServiceDropdown)
                {
                    // The chosen service must be set before RegisterDevice, which registers
                    // against CurrentServiceId.
                    this.communication.CurrentServiceId = this.model.SelectedService.Value.SafeConvert<int>();
                }

                Exception validationError = null;
                if (!this.communication.RegisterDevice(this._connectionManager, this.model.DeviceName, ref validationError))
                {
                    // Falls back to a generic message when no error details are returned. The
                    // dialog stays open so the user can retry.
                    this.messageBoxService.ShowOk("Device Registration Fail", validationError != null && validationError.Message != null ? validationError.Message : "Not able to register entered device name.", CustomDialogIcon.Information);
                    return;
                }

                // Setting DialogResult to true is what makes ShowServiceWindow's validate.Value
                // true.
                this.model.View.DialogResult = true;
                this.model.Close();
            }
        }
    }
}
