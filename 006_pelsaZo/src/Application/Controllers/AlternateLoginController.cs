/*
 * Runs a modal login dialog and switches the application theme from that dialog. ShowLoginWindow
 * builds a fresh view model from the factory, sets the images from the IsNightMode app setting,
 * wires the commands and shows the dialog. On validation the authentication service returns a
 * DataTable, which is kept in a field. When the dialog returns true, that table and the entered
 * credentials are copied back through the ref parameters. The night-mode command saves the flag to
 * configuration and replaces the application's merged resource dictionaries. ShowLoginWindow must
 * run before any handler, because the handlers read the _model field it assigns.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common.Logger;
using pelsaZo.Framework;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Windows;

namespace pelsaZo.Application.Controllers
{
    public class AlternateLoginController : Controller
    {
        private readonly ILog _commLogger = pelsaZo.Common.Logger.LogManager.GetLogger(LogType.LOGGING);
        AlternateLoginViewModel _model;
        /// <summary>
        /// The factory is called on every ShowLoginWindow call, so each dialog gets a new model.
        /// </summary>
        Func<AlternateLoginViewModel> _lazyLoadModel;
        IMessageBoxService _messageBoxService;
        /// <summary>
        /// Written by ValidateUserCredentials and read by ShowLoginWindow after the dialog closes;
        /// it is null whenever the latest verification failed.
        /// </summary>
        DataTable _serviceList;
        IAuthenticationService _authenticationService;

        /// <summary>
        /// Only stores the dependencies; no model exists until ShowLoginWindow runs.
        /// </summary>
        public AlternateLoginController(Func<AlternateLoginViewModel> handler, IMessageBoxService messageBoxService, IAuthenticationService authenticationService)
        {
            _lazyLoadModel = handler;
            _messageBoxService = messageBoxService;
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// The ref arguments prefill the fields and are overwritten only on a true result;
        /// otherwise the caller keeps its original values.
        /// </summary>
        public bool? ShowLoginWindow(ref string userName, ref string password, ref DataTable serviceList)
        {
            _model = _lazyLoadModel();
            // A missing setting gives false (day mode); text that is not a boolean makes Convert
            // throw.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["IsNightMode"]))
            {
                // These paths match the ones LoadNiteMode sets for the same flag, so the first
                // display looks the same as after a toggle.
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
            _model.NiteModeCommandOnLogin = new RelayCommand<AlternateLoginViewModel>(LoadNiteMode);
            _model.DisplayTitle = "Log In";
            _model.UserName = userName;
            _model.Password = password;
            // Clear is enabled while either field has non-blank text; Validate needs both.
            _model.ClearCommand = new RelayCommand<AlternateLoginViewModel>(ClearModel, IsModelModified);
            _model.CancelCommand = new RelayCommand<AlternateLoginViewModel>(CancelApp, CanCancel);
            _model.ValidateCommand = new RelayCommand<AlternateLoginViewModel>(ValidateUserCredentials, CanValidate);

            // Blocks until the dialog closes; only ValidateUserCredentials sets a true result.
            var _dialogResult = _model.ShowDialog();
            if (_dialogResult.Value)
            {
                userName = _model.UserName;
                password = _model.Password;
                serviceList = _serviceList;
            }
            return _dialogResult;
        }

        private void CancelApp(AlternateLoginViewModel model)
        {

            // Only Yes closes the dialog; No leaves the login open.
            if (_messageBoxService.ShowYesNo("Application Close", "Are you sure you want to close the application?", CustomDialogIcon.Information, "Yes", "No") == CustomDialogResult.Yes)
            {
                _model.Close();
            }
        }

        private bool CanCancel(AlternateLoginViewModel model)
        {
            return true;
        }

        private void ClearModel(AlternateLoginViewModel model)
        {
            // Null and empty both count as blank for IsModelModified and CanValidate, so Clear and
            // Validate disable afterwards.
            model.UserName = null;
            model.Password = string.Empty;
        }

        private bool IsModelModified(AlternateLoginViewModel model)
        {
            // Checks the controller's _model, not the parameter; the two are the same object once
            // the dialog is shown.
            if (string.IsNullOrWhiteSpace(this._model?.UserName) && string.IsNullOrWhiteSpace(this._model?.Password))
                return false;

            return true;
        }

        private bool CanValidate(AlternateLoginViewModel model)
        {
            // This runs on every CanExecute query, so a password typed while the user name is
            // blank is wiped.
            if (string.IsNullOrWhiteSpace(_model.UserName))
                _model.Password = string.Empty;

            return !string.IsNullOrWhiteSpace(_model.UserName) && !string.IsNullOrWhiteSpace(_model.Password);
        }

        private void ValidateUserCredentials(AlternateLoginViewModel model)
        {
            // The command is detached during verification; on success it is never restored because
            // the dialog closes.
            model.ValidateCommand = null;

            try
            {
                // A null return and an exception are both treated as failure; on an exception its
                // message is shown to the user.
                _serviceList = _authenticationService.VerifyUserAccount(_model.UserName, _model.Password);
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowOk("Authentication Failed", ex.Message, CustomDialogIcon.Information);
                _serviceList = null;
            }

            if (_serviceList == null)
            {
                // The command comes back after a failed verification, so the user can try again.
                model.ValidateCommand = new RelayCommand<AlternateLoginViewModel>(ValidateUserCredentials, CanValidate);
                return;
            }


            // A true DialogResult is what lets ShowLoginWindow copy the credentials and the table
            // back.
            model.View.DialogResult = true;
            model.Close();
        }

        private void LoadNiteMode(AlternateLoginViewModel model)
        {
            // A width above 1450 picks the Resolution variants: in night mode 1920 gives
            // GenericsForNightModeResolution, while 1366 gives GenericsForNightMode.
            double DeviceWidth = SystemParameters.PrimaryScreenWidth;

            ConfigurationService cs = new ConfigurationService();
            // Persists the model's current flag so the next ShowLoginWindow starts with the
            // matching images.
            cs.UpdateSetting("IsNightMode", (model.NiteModeActiveOnLogin as bool?).ToSafeString());
            cs.SaveSettings();
            // The old dictionaries are removed first so the previous theme's styles do not stay in
            // resource lookup.
            System.Windows.Application.Current.Resources.MergedDictionaries.Clear();

            // The chosen name is the folder prefix for the 23 style dictionaries added below;
            // DataTemplateMapping is added without a prefix for every theme.
            var theme = "Generic";

            if (model.NiteModeActiveOnLogin)
            {
                model.NiteModeImagePathOnLogin = "/pelsaZo;component/NiteModeImages/Day.PNG";
                model.LoginLogoImagePath = "/pelsaZo;component/NiteModeImages/mobileSplashScreen640x245Night.png";
                
                if(DeviceWidth>1450)
                {
                    theme = "GenericsForNightModeResolution";
                }
                else
                {
                    theme = "GenericsForNightMode";
                }
                

            }
            else
            {
                model.NiteModeImagePathOnLogin = "/pelsaZo;component/NiteModeImages/Night.PNG";
                model.LoginLogoImagePath = "/pelsaZo;component/Images/mobileSplashScreen640x245.jpg";
                if (DeviceWidth > 1450)
                {
                    theme = "GenericResolution";
                }
                else
                {
                    theme = "Generic";
                }
            }

            (new List<string>
            {
                $"{theme}/SolidColorBrushStyles.xaml",
                $"{theme}/LinearGradientBrushStyles.xaml",
                $"{theme}/RadialGradientBrushStyles.xaml",
                $"{theme}/GeneralStyles.xaml",
                $"{theme}/TextBlockStyles.xaml",
                $"{theme}/ScrollStyles.xaml",
                $"{theme}/TextBoxStyles.xaml",
                $"{theme}/ToggleButtonStyles.xaml",
                $"{theme}/ButtonStyles.xaml",
                $"{theme}/CheckBoxStyles.xaml",
                $"{theme}/ComboBoxStyles.xaml",
                $"{theme}/ListBoxStyles.xaml",
                $"{theme}/DataGridStyles.xaml",
                $"{theme}/ProgressBarStyles.xaml",
                $"{theme}/RadioButtonStyles.xaml",
                $"{theme}/TabStyles.xaml",
                $"{theme}/TreeStyles.xaml",
                $"{theme}/DateTimeStyles.xaml",
                $"{theme}/Animations.xaml",
                $"{theme}/TooltipStyles.xaml",
                $"{theme}/LeftPanelstyles.xaml",
                $"{theme}/KeyBoardStyles.xaml",
                $"{theme}/CustomElementsStyles.xaml",
                "Resources/DataTemplateMapping.xaml"

            }).ForEach(s => System.Windows.Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri(s, UriKind.Relative) }));
        }
    }
}
