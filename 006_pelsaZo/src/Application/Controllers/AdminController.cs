/*
 * Loads the admin settings screen and saves its edits back. AttachModel gives the view model a
 * fresh AdminSetting, fills it from the configuration service, decides which EKG fields are
 * visible and binds the update, clear-database and register-device commands. UpdateSettings writes
 * the edited values back through the same setting names. It only saves them, resets the log off
 * timer and refreshes EKG import when the auto log off time passes its range check. ClearDatabase
 * refuses to run while the configured Windows service is running, and after a Yes answer closes
 * open charts and raises RestartApplication. Every handler works on the _adminViewModel field, so
 * AttachModel must run before any command or property-change handler fires;
 * OptiMobileContext.Current.EkgImportType picks the EKG branch, with 3 using the Philips import
 * directory and 2 the Zoll fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace pelsaZo.Application.Controllers
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;
    using global::System.Configuration;
    using global::System.IO;
    using global::System.Linq;
    using global::System.ServiceProcess;

    using lorvaNix;

    using pelsaZo.Application.ViewModels;
    using pelsaZo.Common.Logger;
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Messaging;
    using pelsaZo.Framework.Services.Interfaces;
    using pelsaZo.Wrappers;

    /// <summary>
    /// Controller for admin settings
    /// </summary>
    public class AdminController : Controller
    {
        /// <summary>
        /// Admin view model
        /// </summary>
        private AdminViewModel _adminViewModel;

        /// <summary>
        /// The configuration service
        /// </summary>
        private IConfigurationService _configurationService;

        /// <summary>
        /// The message box service
        /// </summary>
        private IMessageBoxService _messageBoxService;

        /// <summary>
        /// The data store service
        /// </summary>
        private IDataStoreService _dataStoreService;

        /// <summary>
        /// The service setting controller returns the instance of ServiceSettingService
        /// </summary>
        private Func<ServiceSettingController> _serviceSettingController;

        /// <summary>
        /// The key settings mapping
        /// </summary>
        private static readonly Dictionary<string, string> KeySettingsMapping = new Dictionary<string, string>
                                                                                    {
                                                                                        {
                                                                                            StringDeclarations.
                                                                                                KeyServerAddress, 
                                                                                            StringDeclarations.
                                                                                                ServerAddress
                                                                                        }, 
                                                                                        {
                                                                                            StringDeclarations.
                                                                                                KeyDataTransferPort, 
                                                                                            StringDeclarations.
                                                                                                DataTransferPort
                                                                                        }, 
                                                                                        {
                                                                                            StringDeclarations.
                                                                                                KeyRealTimePort, 
                                                                                            StringDeclarations.
                                                                                                RealTimePort
                                                                                        }, 
                                                                                        {
                                                                                            StringDeclarations.
                                                                                                KeyUpdateInterval, 
                                                                                            StringDeclarations.
                                                                                                UpdateInterval
                                                                                        }, 
                                                                                        {
                                                                                            StringDeclarations.
                                                                                                KeyAutoLogoffTimeInMinutes
                                                                                            , 
                                                                                            StringDeclarations.
                                                                                                AutoLogoffTimeInMinutes
                                                                                        }, 
                                                                                        {
                                                                                            StringDeclarations.
                                                                                                KeyCADServerAddress, 
                                                                                            StringDeclarations.
                                                                                                CADServerAddress
                                                                                        }, 
                                                                                        {
                                                                                            StringDeclarations.KeyCADPort
                                                                                            , 
                                                                                            StringDeclarations.CADPort
                                                                                        }, 
                                                                                        {
                                                                                            StringDeclarations.
                                                                                                KeyCommServerAddress, 
                                                                                            StringDeclarations.
                                                                                                CommServerAddress
                                                                                        }, 
                                                                                        {
                                                                                            StringDeclarations.
                                                                                                KeyBaseSynchronizationUrl
                                                                                            , 
                                                                                            StringDeclarations.
                                                                                                BaseSynchronizationUrl
                                                                                        }, 
                                                                                    };

        /// <summary>
        /// The key settings mapping EKG
        /// </summary>
        private static readonly Dictionary<string, string> KeySettingsMappingEkg = new Dictionary<string, string>
                                                                                       {
                                                                                           {
                                                                                               StringDeclarations.
                                                                                                   PhilipsImportDirectory
                                                                                               , StringDeclarations.
                                                                                                     PhilipsImportDirectory
                                                                                           }, 
                                                                                           {
                                                                                               StringDeclarations.
                                                                                                   ZollTransmitMethod, 
                                                                                               StringDeclarations.
                                                                                                   ZollTransmitMethod
                                                                                           }, 
                                                                                           {
                                                                                               StringDeclarations.
                                                                                                   ZollComPort, 
                                                                                               StringDeclarations.
                                                                                                   ZollComPort
                                                                                           }, 
                                                                                           {
                                                                                               StringDeclarations.
                                                                                                   ZollBaudRate, 
                                                                                               StringDeclarations.
                                                                                                   ZollBaudRate
                                                                                           }, 
                                                                                           {
                                                                                               StringDeclarations.
                                                                                                   ZollDrive, 
                                                                                               StringDeclarations.
                                                                                                   ZollDrive
                                                                                           }, 
                                                                                           {
                                                                                               StringDeclarations.
                                                                                                   ZollMemoryWindow, 
                                                                                               StringDeclarations.
                                                                                                   ZollMemoryWindow
                                                                                           }
                                                                                       };

        /// <summary>
        /// The value settings mapping
        /// </summary>
        private static readonly Dictionary<string, Func<AdminViewModel, string>> ValueSettingsMapping =
            new Dictionary<string, Func<AdminViewModel, string>>
                {
                    {
                        StringDeclarations.KeyServerAddress, // lambda function to get the value based upon the Setting name
                        u =>
                        u.Settings.ServerAddress == null
                            ? string.Empty
                            : u.Settings.ServerAddress
                    },
                    {
                        StringDeclarations.KeyDataTransferPort, 
                        u =>
                        u.Settings.DataTransferPort == null
                            ? string.Empty
                            : u.Settings.DataTransferPort
                    },
                    {
                        StringDeclarations.KeyRealTimePort, 
                        u =>
                        u.Settings.RealTimePort == null
                            ? string.Empty
                            : u.Settings.RealTimePort
                    },
                    {
                        StringDeclarations.KeyUpdateInterval, 
                        u =>
                        u.Settings.UpdateInterval == null
                            ? string.Empty
                            : u.Settings.UpdateInterval
                    },
                    {
                        StringDeclarations.KeyAutoLogoffTimeInMinutes, 
                        u =>
                        u.Settings.AutoLogoffTimeInMinutes == null
                            ? string.Empty
                            : u.Settings.AutoLogoffTimeInMinutes
                    },
                    {
                        StringDeclarations.KeyCADServerAddress, 
                        u =>
                        u.Settings.CADServerAddress == null
                            ? string.Empty
                            : u.Settings.CADServerAddress
                    },
                    {
                        StringDeclarations.KeyCADPort, 
                        u => u.Settings.CADPort == null ? string.Empty : u.Settings.CADPort
                    },
                    {
                        StringDeclarations.KeyCommServerAddress, 
                        u =>
                        u.Settings.CommServerAddress == null
                            ? string.Empty
                            : u.Settings.CommServerAddress
                    },
                };

        /// <summary>
        /// The value settings mapping EKG
        /// </summary>
        private static readonly Dictionary<string, Func<AdminViewModel, string>> ValueSettingsMappingEkg =
            new Dictionary<string, Func<AdminViewModel, string>>
                {
                    {
                        StringDeclarations.PhilipsImportDirectory, 
                        u =>
                        u.Settings.PhilipsImportDirectory == null
                            ? string.Empty
                            : u.Settings.PhilipsImportDirectory
                    },
                    {
                        StringDeclarations.ZollTransmitMethod, 
                        u =>
                        u.Settings.ZollTransmitMethod == null
                            ? string.Empty
                            : u.Settings.ZollTransmitMethod.Display
                    },
                    {
                        StringDeclarations.ZollComPort, 
                        u =>
                        u.Settings.ZollComPort == null
                            ? string.Empty
                            : u.Settings.ZollComPort.Display
                    },
                    {
                        StringDeclarations.ZollBaudRate, 
                        u =>
                        u.Settings.ZollBaudRate == null
                            ? string.Empty
                            : u.Settings.ZollBaudRate
                    },
                    {
                        StringDeclarations.ZollDrive, 
                        u =>
                        u.Settings.ZollDrive == null
                            ? string.Empty
                            : u.Settings.ZollDrive
                    },
                    {
                        StringDeclarations.ZollMemoryWindow, 
                        u =>
                        u.Settings.ZollMemoryWindow == null
                            ? string.Empty
                            : u.Settings.ZollMemoryWindow
                    },
                };

        /// <summary>
        /// Event raised when [restart application].
        /// </summary>
        public event EventHandler RestartApplication;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminController"/> class.
        /// </summary>
        /// <param name="serviceSettingController">The service setting controller.</param>
        /// <param name="configurationService">The configuration service.</param>
        /// <param name="dataStoreService">The data store service.</param>
        /// <param name="messageBoxService">The message box service.</param>
        public AdminController(
            Func<ServiceSettingController> serviceSettingController, 
            IConfigurationService configurationService, 
            IDataStoreService dataStoreService, 
            IMessageBoxService messageBoxService)
        {
            // Kept as a factory, not an instance; it is only invoked when the register-device
            // command runs.
            _serviceSettingController = serviceSettingController;
            // Every read and write of a setting goes through this service, keyed by the setting
            // names in KeySettingsMapping and KeySettingsMappingEkg.
            _configurationService = configurationService;
            this._dataStoreService = dataStoreService;
            // Used for every dialog this controller shows: the log off warning, the path messages,
            // EKG import errors, the running-service notice and the clear-database confirmation.
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Attach view model to controller
        /// </summary>
        /// <param name="adminViewModel">Primary view model</param>
        public void AttachModel(AdminViewModel adminViewModel)
        {
            using (new Tracer("AdminController-AttachModel"))
            {
                // Kept in a field because SetEkgFields, GetConfigurationSettings,
                // OnChangedZollTransmitMethod and ClearDatabase all work on it; UpdateSettings
                // reads both this field and its own argument.
                this._adminViewModel = adminViewModel;
                // Any settings object the view model already held is replaced, so each attach
                // reloads every value from configuration instead of keeping earlier edits.
                this._adminViewModel.Settings = new AdminSetting();
                // DeviceId comes from the shared application context, not from configuration, and
                // neither loading nor saving below touches it.
                _adminViewModel.Settings.DeviceId = OptiMobileContext.Current.DeviceId;
                // Get setting from configuration for model
                GetConfigurationSettings();
                // Runs before the ZollTransmitMethod listener is registered below. Assigning the
                // stored transmit method here therefore does not trigger
                // OnChangedZollTransmitMethod, which would null the Zoll port, baud rate, drive
                // and memory window values just loaded.
                SetEkgFields();

                // Setup action delegates to view model commands
                _adminViewModel.UpdateSettingsCommand =
                    new RelayCommand<AdminViewModel>(UpdateSettings, CanUpdateSettings);

                // All three commands are paired with predicates that return true, so the
                // controller never disables them.
                _adminViewModel.ClearDatabaseCommand = new RelayCommand<AdminViewModel>(
                    ClearDatabase, CanClearDatabase);

                // Handled by RegisterDeviceCommand, which opens the service settings window
                // through the injected factory.
                _adminViewModel.RegisterDeviceCommand = new RelayCommand<AdminViewModel>(
                    RegisterDeviceCommand, CanRegisterDevice);
                // Registered last, once Settings holds its loaded values; from here on a change to
                // ZollTransmitMethod reaches OnChangedZollTransmitMethod. The listener is attached
                // to this particular AdminSetting object, so a Settings object assigned later
                // would not have it.
                AddWeakEventListener(
                    (INotifyPropertyChanged)_adminViewModel.Settings,
                    new PropertyChangedEventHandler(OnChangedZollTransmitMethod), "ZollTransmitMethod");

            }
        }

        /// <summary>
        /// determines whether this instance [can import state data] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can import state data] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanImportStateData(AdminViewModel model)
        {
            return true;
        }

        /// <summary>
        /// Sets the ekg fields.
        /// </summary>
        private void SetEkgFields()
        {
            // Matches a stored configuration string to an entry of a lookup collection by its
            // Display text, ignoring case, so a stored "abc" finds an entry displayed as "ABC".
            // This is the reverse of ValueSettingsMappingEkg, which saves the Display of the
            // chosen entry.
            Func<ObservableCollection<LookupValue>, string, LookupValue> performActionOnEkgRead =
                (collection, configValue) =>
                    {
                        // A null collection gives null rather than an exception.
                        if (collection != null)
                        {
                            // The count test guards the second query, so the result is the first
                            // matching entry, or null when none matches; if two entries share a
                            // Display, only the first is returned.
                            return
                                collection.Where(
                                    c => c.Display.Equals(configValue, StringComparison.InvariantCultureIgnoreCase))
                                    .Count() > 0
                                    ? collection.Where(
                                        c =>
                                        c.Display.Equals(configValue, StringComparison.InvariantCultureIgnoreCase))
                                                        .
                                                        FirstOrDefault()
                                    : null;
                        }

                        return null;
                    };
            // All six visibility flags start false so that only the branch for the current import
            // type turns fields on; an import type other than 2 or 3 leaves every EKG field
            // hidden.
            _adminViewModel.Settings.IsPhilipsImportDirectory = false;
            _adminViewModel.Settings.IsZollBaudRate = false;
            _adminViewModel.Settings.IsZollComPort = false;
            _adminViewModel.Settings.IsZollDrive = false;
            _adminViewModel.Settings.IsZollTransmitMethod = false;
            _adminViewModel.Settings.IsZollMemoryWindow = false;

            // Import type 3 shows and loads only the Philips import directory; the Zoll values
            // stay unset.
            if (OptiMobileContext.Current.EkgImportType == 3)
            {
                _adminViewModel.Settings.IsPhilipsImportDirectory = true;
                // KeySettingsMappingEkg maps each EKG constant to itself, so the constant is also
                // the configuration setting name.
                _adminViewModel.Settings.PhilipsImportDirectory =
                    _configurationService.GetSetting(
                        KeySettingsMappingEkg[StringDeclarations.PhilipsImportDirectory]);
            }

            // Import type 2 shows the transmit method picker and loads all Zoll values, including
            // those whose fields stay hidden for the chosen method.
            if (OptiMobileContext.Current.EkgImportType == 2)
            {
                _adminViewModel.Settings.IsZollTransmitMethod = true;
                // Resolved against the ZollTransmitMethods list; if the stored text matches no
                // entry, the method stays null and none of the dependent fields below become
                // visible.
                _adminViewModel.Settings.ZollTransmitMethod =
                    performActionOnEkgRead(
                        _adminViewModel.Settings.ZollTransmitMethods
                        ,
                        _configurationService.GetSetting(
                            KeySettingsMappingEkg[StringDeclarations.ZollTransmitMethod]));
                // The COM port is resolved the same way against ZollComPorts, while baud rate,
                // drive and memory window below are copied as plain stored strings.
                _adminViewModel.Settings.ZollComPort =
                    performActionOnEkgRead(
                        _adminViewModel.Settings.ZollComPorts,
                        _configurationService.GetSetting(
                            KeySettingsMappingEkg[StringDeclarations.ZollComPort]));
                // Loaded even when the transmit method later hides the baud rate field, so a
                // hidden value can still be present in Settings.
                _adminViewModel.Settings.ZollBaudRate =
                    _configurationService.GetSetting(KeySettingsMappingEkg[StringDeclarations.ZollBaudRate]);
                _adminViewModel.Settings.ZollDrive =
                    _configurationService.GetSetting(KeySettingsMappingEkg[StringDeclarations.ZollDrive]);
                _adminViewModel.Settings.ZollMemoryWindow =
                    _configurationService.GetSetting(
                        KeySettingsMappingEkg[StringDeclarations.ZollMemoryWindow]);

                // Visibility depends on the lookup entry's Value compared as a string, not on its
                // Display text.
                if (_adminViewModel.Settings.ZollTransmitMethod != null)
                {
                    // Values "1" and "3" show COM port and baud rate, "2" shows the drive and "5"
                    // shows the memory window; any other value shows none of them.
                    // OnChangedZollTransmitMethod and UpdateSettings repeat this mapping, so all
                    // three must change together.
                    if (_adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("1") ||
                        _adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("3"))
                    {
                        _adminViewModel.Settings.IsZollComPort = true;
                        _adminViewModel.Settings.IsZollBaudRate = true;
                    }
                    else if (_adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("2"))
                    {
                        _adminViewModel.Settings.IsZollDrive = true;
                    }
                    else if (_adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("5"))
                    {
                        _adminViewModel.Settings.IsZollMemoryWindow = true;
                    }
                }
            }
        }

        /// <summary>
        /// Set the value to null if user changes TransmitMethod
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"></see> instance containing the event data.</param>
        private void OnChangedZollTransmitMethod(object sender, PropertyChangedEventArgs e)
        {
            // Runs on each ZollTransmitMethod change after AttachModel. It first hides every
            // dependent field and discards its value, so switching methods never keeps a port,
            // rate, drive or window from the earlier choice.
            _adminViewModel.Settings.IsZollComPort = false;
            _adminViewModel.Settings.IsZollBaudRate = false;
            _adminViewModel.Settings.IsZollDrive = false;
            _adminViewModel.Settings.IsZollMemoryWindow = false;
            _adminViewModel.Settings.ZollComPort = null;
            _adminViewModel.Settings.ZollBaudRate = null;
            _adminViewModel.Settings.ZollDrive = null;
            _adminViewModel.Settings.ZollMemoryWindow = null;

            // Proceeds only when a method is selected; clearing the selection leaves every
            // dependent field hidden and empty.
            if (_adminViewModel.Settings != null && _adminViewModel.Settings.ZollTransmitMethod != null)
            {
                // Uses the same value-to-field mapping as SetEkgFields and UpdateSettings.
                if (_adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("1") ||
                    _adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("3"))
                {
                    _adminViewModel.Settings.IsZollComPort = true;
                    _adminViewModel.Settings.IsZollBaudRate = true;
                    // ZollBaudRate was set to null above, so this test always passes and the baud
                    // rate is reset to 115200 each time "1" or "3" is selected.
                    if (string.IsNullOrEmpty(_adminViewModel.Settings.ZollBaudRate))
                    {
                        _adminViewModel.Settings.ZollBaudRate = "115200";
                    }
                }
                else if (_adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("2"))
                {
                    // The drive gets no default; the user has to type one, and UpdateSettings
                    // stops with a message if it is left empty.
                    _adminViewModel.Settings.IsZollDrive = true;
                }
                else if (_adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("5"))
                {
                    _adminViewModel.Settings.IsZollMemoryWindow = true;
                    // As with the baud rate, the value was just nulled, so this default is always
                    // applied when "5" is chosen.
                    if (string.IsNullOrEmpty(_adminViewModel.Settings.ZollMemoryWindow))
                    {
                        _adminViewModel.Settings.ZollMemoryWindow = "0x100D0000";
                    }
                }
            }
        }

        /// <summary>
        /// Gets the configuration setting
        /// </summary>
        private void GetConfigurationSettings()
        {
            using (new Tracer("AdminController-GetConfigurationSettings"))
            {
                // Each lookup turns a key constant into its configuration setting name through
                // KeySettingsMapping; a key missing from that dictionary would throw
                // KeyNotFoundException here.
                var serverAddress =
                    _configurationService.GetSetting(KeySettingsMapping[StringDeclarations.KeyServerAddress]);
                var dataTransferPort =
                    _configurationService.GetSetting(
                        KeySettingsMapping[StringDeclarations.KeyDataTransferPort]);
                var realTimePort =
                    _configurationService.GetSetting(
                        KeySettingsMapping[StringDeclarations.KeyRealTimePort]);
                var updateInterval =
                    _configurationService.GetSetting(
                        KeySettingsMapping[StringDeclarations.KeyUpdateInterval]);
                var autoLogoffTimeInMinutes =
                    _configurationService.GetSetting(
                        KeySettingsMapping[StringDeclarations.KeyAutoLogoffTimeInMinutes]);
                var cadServerAddress =
                    _configurationService.GetSetting(
                        KeySettingsMapping[StringDeclarations.KeyCADServerAddress]);
                var cadPort =
                    _configurationService.GetSetting(
                        KeySettingsMapping[StringDeclarations.KeyCADPort]);
                var commServerAddress =
                    _configurationService.GetSetting(
                        KeySettingsMapping[StringDeclarations.KeyCommServerAddress]);
                // The base synchronization URL is loaded for display, but UpdateSettings does not
                // write it, and ValueSettingsMapping has no getter for its key.
                var baseSynchronizationUrl =
                    _configurationService.GetSetting(
                        KeySettingsMapping[StringDeclarations.KeyBaseSynchronizationUrl]);

                // All nine values are fetched before any is assigned, so a failing lookup above
                // leaves Settings with none of them; values are stored as returned, with no format
                // or null check.
                _adminViewModel.Settings.ServerAddress = serverAddress;
                _adminViewModel.Settings.DataTransferPort = dataTransferPort;
                _adminViewModel.Settings.RealTimePort = realTimePort;
                _adminViewModel.Settings.UpdateInterval = updateInterval;
                _adminViewModel.Settings.AutoLogoffTimeInMinutes = autoLogoffTimeInMinutes;
                _adminViewModel.Settings.CADServerAddress = cadServerAddress;
                _adminViewModel.Settings.CADPort = cadPort;
                _adminViewModel.Settings.CommServerAddress = commServerAddress;
                _adminViewModel.Settings.BaseSynchronizationUrl = baseSynchronizationUrl;
            }
        }

        /// <summary>
        /// Updates the admin settings
        /// </summary>
        /// <param name="adminViewModel">Primary view model instance</param>
        private void UpdateSettings(AdminViewModel adminViewModel)
        {
            using (new Tracer("AdminController-UpdateSettings"))
            {
                // Writes one general setting. The key selects the setting name from
                // KeySettingsMapping and a getter from ValueSettingsMapping that turns null into
                // an empty string. The lambda reads the captured UpdateSettings argument, not its
                // own model parameter, and only keys present in both dictionaries may be passed.
                Action<string, AdminViewModel> updateSettingByKey = (key, model) =>
                _configurationService.UpdateSetting(KeySettingsMapping[key], ValueSettingsMapping[key].Invoke(adminViewModel));

                // The EKG version uses the two EKG dictionaries; for the transmit method and COM
                // port it stores the Display text of the selected lookup entry, which SetEkgFields
                // matches back on the next load.
                Action<string, AdminViewModel> updateSettingByKeyEkg =
                    (key, model) =>
                    _configurationService.UpdateSetting(
                        KeySettingsMappingEkg[key], ValueSettingsMappingEkg[key].Invoke(adminViewModel));

                // Update the configuration settings one by one
                updateSettingByKey(StringDeclarations.KeyUpdateInterval, adminViewModel);
                // The update interval above and these three settings go to UpdateSetting before
                // the log off time is checked, so they are passed on even when that check fails;
                // only SaveSettings and the steps after it are skipped then. Server address, both
                // ports and the base URL are loaded but never written here.
                updateSettingByKey(StringDeclarations.KeyCADServerAddress, adminViewModel);
                updateSettingByKey(StringDeclarations.KeyCADPort, adminViewModel);
                updateSettingByKey(StringDeclarations.KeyCommServerAddress, adminViewModel);
                // The Auto Log Off Time cannot exceed 35790, TimerEventArgs will throw an ArgumentOutOfRange Exception of > 35790                
                if (!string.IsNullOrEmpty(_adminViewModel.Settings.AutoLogoffTimeInMinutes) &&
                    _adminViewModel.Settings.AutoLogoffTimeInMinutes.GetDecimal() >= 1 &&
                    _adminViewModel.Settings.AutoLogoffTimeInMinutes.GetDecimal() <= 35790)
                {
                    // Reached only when the log off time lies between 1 and 35790 inclusive: "30"
                    // gets here, while "", "0" or "40000" go to the warning branch. The EKG values
                    // are then written according to the import type.
                    if (OptiMobileContext.Current.EkgImportType == 3)
                    {
                        // IsValidPath trims the directory and adds a trailing backslash, or shows
                        // its own message and returns null when the entry is empty.
                        var validPath = IsValidPath(_adminViewModel.Settings.PhilipsImportDirectory);
                        if (validPath != null)
                        {
                            // The normalized path is put back into Settings before it is written,
                            // so an entry of " C:\Import " is shown and stored as "C:\Import\".
                            _adminViewModel.Settings.PhilipsImportDirectory = validPath;
                            updateSettingByKeyEkg(StringDeclarations.PhilipsImportDirectory, adminViewModel);
                        }
                        else
                        {
                            // Returning here skips the log off time write, SaveSettings, the timer
                            // reset and the success message, so nothing is saved while the
                            // directory is empty.
                            return;
                        }
                    }
                    else if (OptiMobileContext.Current.EkgImportType == 2)
                    {
                        // The transmit method is written first, then only the value belonging to
                        // the chosen method; values of hidden fields are not written.
                        updateSettingByKeyEkg(StringDeclarations.ZollTransmitMethod, adminViewModel);
                        if (_adminViewModel.Settings.ZollTransmitMethod != null)
                        {
                            // Same value-to-field mapping as SetEkgFields: "1" or "3" write port
                            // and baud rate, "2" the drive, "5" the memory window.
                            if (_adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("1") ||
                                _adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("3"))
                            {
                                // The port is stored by its Display text through
                                // ValueSettingsMappingEkg, or as an empty string when none is
                                // selected.
                                updateSettingByKeyEkg(StringDeclarations.ZollComPort, adminViewModel);
                                updateSettingByKeyEkg(StringDeclarations.ZollBaudRate, adminViewModel);
                            }
                            else if (_adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("2"))
                            {
                                // Same normalization and early return as the Philips directory,
                                // applied to the Zoll drive.
                                var validPath = IsValidPath(_adminViewModel.Settings.ZollDrive);
                                if (validPath != null)
                                {
                                    _adminViewModel.Settings.ZollDrive = validPath;
                                    updateSettingByKeyEkg(StringDeclarations.ZollDrive, adminViewModel);
                                }
                                else
                                {
                                    // Skips the save entirely after IsValidPath has shown its
                                    // message for an empty drive.
                                    return;
                                }
                            }
                            else if (_adminViewModel.Settings.ZollTransmitMethod.Value.ToSafeString().Equals("5"))
                            {
                                // Stored as entered; unlike the drive, the memory window gets no
                                // format check before saving.
                                updateSettingByKeyEkg(StringDeclarations.ZollMemoryWindow, adminViewModel);
                            }
                        }
                    }
                    // Written only after the EKG path checks have passed, immediately before the
                    // save.
                    updateSettingByKey(StringDeclarations.KeyAutoLogoffTimeInMinutes, adminViewModel);

                    // Saves everything passed to UpdateSetting in this call, including the four
                    // general settings written before the log off check.
                    _configurationService.SaveSettings();
                    // The timer helper receives the validated log off time as an int, in minutes.
                    AutoLogOffHelper.LogOffTime =
                        _adminViewModel.Settings.AutoLogoffTimeInMinutes.SafeConvert<int>();
                    // Called after LogOffTime is assigned, so the reset uses the new interval.
                    AutoLogOffHelper.ResetLogOffTimerForNewInterval();
                    // Set only on this success path; the warning branch below clears it.
                    _adminViewModel.SaveSettingsMessage = "Application Settings have been updated.";
                    // Only the Philips import type re-runs the monitor import; the Zoll branch
                    // does not.
                    if (OptiMobileContext.Current.EkgImportType == 3)
                    {
                        this.CheckEKGAndInstantiated();
                    }
                    // Reading EKGMonitorImport.Current can throw when EKG support is not set up;
                    // the exception is logged at debug level and the save above stays in place.
                    try
                    {
                        var isEKGReady = EKGMonitorImport.Current.IsEKGMonitorReadyToUse;
                    }
                    catch (Exception exception)
                    {
                        LogManager.GetLogger(LogType.File)
                            .Debug(
                                "The EKGMonitorImport.Current could not be evaluated, no ekg support is enabled.", 
                                exception);
                    }
                }
                else
                {
                    // This is shown when the logoff time is empty, below 1 or above 35790. The
                    // message states the same limits that the condition above checks.
                    _messageBoxService.ShowOk(
                        "Application Settings", 
                        "Please fill valid Auto Log Off Time." + Environment.NewLine + "Min: " + 1 + Environment.NewLine
                        + "Max: " + 35790, CustomDialogIcon.Warning);
                    // Clears earlier success text so the warning is not shown next to a stale
                    // update message.
                    _adminViewModel.SaveSettingsMessage = "";
                }
            }
        }

        /// <summary>
        /// Checks if EKG and instantiated.
        /// </summary>
        private void CheckEKGAndInstantiated()
        {
            try
            {
                // Called only after a successful save with import type 3; a null Current skips the
                // call.
                EKGMonitorImport.Current?.InvokeEKGMonitorImport();
            }
            catch (MonitorConfgiurationException monitorConfgiurationException)
            {
                // Only MonitorConfgiurationException is caught, logged to file and shown with its
                // ErrorMessage; any other exception reaches UpdateSettings after SaveSettings has
                // already run.
                LogManager.GetLogger(LogType.File).Error("EKG Import Failed.", monitorConfgiurationException);
                _messageBoxService.ShowOk("EKG Import", monitorConfgiurationException.ErrorMessage.ToSafeString(), CustomDialogIcon.Information);
            }
        }

        /// <summary>
        /// Determines whether this instance [is valid path] the specified file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>Return the FilePath</returns>
        private string IsValidPath(string filePath)
        {
            try
            {
                // Surrounding whitespace is removed before the checks, so "  D:\ " becomes "D:\".
                filePath = filePath.ToSafeString().Trim();
                if (!string.IsNullOrEmpty(filePath))
                {
                    var charArray = filePath.ToCharArray();
                    // Looks only at the last character: "D:" becomes "D:\", while "D:\data\" is
                    // left as it is.
                    if (charArray[charArray.Length - 1].ToString() != @"\")
                    {
                        filePath += @"\";
                    }
                }
                else
                {
                    // An empty or whitespace-only entry is handled by the ArgumentException
                    // handler below, which shows the enter-drive message and returns null.
                    throw new ArgumentException();
                }
                // The path is only normalized; whether it exists is not checked here.
                return filePath;
            }
            catch (IOException)
            {
                _messageBoxService.ShowOk(
                    "Admin Settings", "Please fill valid path.", CustomDialogIcon.Information);
                // A null result makes UpdateSettings return before saving anything.
                return null;
            }
            catch (ArgumentException)
            {
                _messageBoxService.ShowOk(
                    "Admin Settings", "Please enter Drive.", CustomDialogIcon.Information);
                // Also null, with a message asking for a drive; UpdateSettings stops in the same
                // way.
                return null;
            }
        }

        /// <summary>
        /// Determines whether this instance can update setting the specified view model.
        /// </summary>
        /// <param name="adminViewModel">The view model.</param>
        /// <returns>True or False</returns>
        private bool CanUpdateSettings(AdminViewModel adminViewModel)
        {
            using (new Tracer("AdminController-CanUpdateSettings"))
            {
                return true;
            }
        }

        /// <summary>
        /// Clears all data from database tables.
        /// </summary>
        /// <param name="adminViewModel">AdminViewModel instance</param>
        private void ClearDatabase(AdminViewModel adminViewModel)
        {
            using (new Tracer("AdminController-ClearDatabase"))
            {
                // A null command argument does nothing; after this test the attached
                // _adminViewModel field is used for the message.
                if (adminViewModel != null)
                {
                    // Looks for the Windows service named by the ServiceName app setting; if none
                    // matches, the clear goes ahead without this check.
                    var serv = ServiceController.GetServices().FirstOrDefault(
                        s => s.ServiceName == ConfigurationManager.AppSettings.Get("ServiceName"));
                    if (serv != null)
                    {
                        // Only a Running service blocks the clear; a stopped or pending service
                        // does not.
                        if (serv.Status.Equals(ServiceControllerStatus.Running))
                        {
                            // The user is told to stop the background service first, and no
                            // confirmation is asked.
                            _messageBoxService.ShowMessage(MessageDeclarations.StopWindowsBackgroundService);
                            return;
                        }
                    }

                    // Launch confirmation window
                    var dialogResult = _messageBoxService.ShowYesNo(
                        StringDeclarations.ClearDatabaseConfirmation, 
                        MessageDeclarations.ClearDatabaseMessage, 
                        CustomDialogIcon.Information, 
                        "Yes", 
                        "No");
                    // Any answer other than Yes leaves the database, charts and context untouched.
                    if (dialogResult == CustomDialogResult.Yes)
                    {
                        // Messenger is reset before the charts close.
                        Messenger.Reset();
                        // The flag stays true while the charts close and the restart event runs,
                        // and is set false only after RestartApplication returns.
                        OptiMobileContext.Current.IsChartUploading = true;
                        // Walks from the last index down to zero; ElementAtOrDefault gives a
                        // default pair for an index past the end, and its null key fails the cast
                        // below and is skipped.
                        for (var i = OptiMobileContext.Current.ChartViewModels.Count - 1; i >= 0; i--)
                        {
                            if (OptiMobileContext.Current.ChartViewModels.Count >= i)
                            {
                                var keyValuePair =
                                    OptiMobileContext.Current.ChartViewModels.ElementAtOrDefault(i);
                                // Keys that are not ChartViewModel instances are skipped.
                                var chartViewModel = keyValuePair.Key as ChartViewModel;
                                if (chartViewModel != null)
                                {
                                    chartViewModel.IsInvokeRequired = true;
                                    // Each chart gets IsInvokeRequired set before its Close call.
                                    chartViewModel.Close();
                                }
                            }
                        }

                        // Leave some time for clearing the data
                        System.Threading.Thread.Sleep(2000);

                        // Set after a fixed two-second wait that blocks the calling thread.
                        // Subscribers to RestartApplication then receive
                        // StringDeclarations.ForceRestart as the sender and null event args.
                        _adminViewModel.ClearDatabaseMessage = MessageDeclarations.ClearedDatabaseMessage;

                        // Raise the Restart application event
                        RestartApplication(StringDeclarations.ForceRestart, null);
                        // If a RestartApplication handler throws, this line is not reached and
                        // IsChartUploading stays true.
                        OptiMobileContext.Current.IsChartUploading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether this instance [can clear database] the specified admin view model.
        /// </summary>
        /// <param name="adminViewModel">AdminViewModel instance</param>
        /// <returns>Returns true or false</returns>
        private bool CanClearDatabase(AdminViewModel adminViewModel)
        {
            return true;
        }

        /// <summary>
        /// Registers the device command.
        /// </summary>
        /// <param name="model">The model.</param>
        private void RegisterDeviceCommand(AdminViewModel model)
        {
            // Calls the factory on each run and passes the home view of the attached model; the
            // command argument is not used.
            _serviceSettingController().ShowServiceWindowFromAdmin(this._adminViewModel.HomeViewModel.View);
        }

        /// <summary>
        /// determines whether this instance [can register device] the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can register device] the specified model; otherwise, <c>false</c>.
        /// </returns>
        private bool CanRegisterDevice(AdminViewModel model)
        {
            return true;
        }

        /// <summary>
        /// Method for dispose
        /// </summary>
        /// <param name="disposing">A value indicating whether to dispose managed objects</param>
        protected override void Dispose(bool disposing)
        {
            // Cleanup, including the base Dispose, happens only when disposing is true; a call
            // with false does nothing here.
            if (disposing)
            {
                base.Dispose(disposing);
                // Commands and handlers must not run after Dispose, since they reach these
                // services; the view model reference and the controller factory are not cleared.
                this._configurationService = null;
                this._messageBoxService = null;
                this._dataStoreService = null;
            }
        }
    }
}
