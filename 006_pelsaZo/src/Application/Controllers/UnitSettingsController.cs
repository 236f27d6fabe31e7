/*
 * Binds a unit-settings view model to the configuration store. When a model is attached, the
 * lookup lists are loaded from the unit setting service, the saved IDs are read from configuration
 * and matched against those lists, and only after that is a change listener attached. From then
 * on, every property change on the model writes all nine selections back to configuration and
 * saves them. Each selection is stored as a decimal ID, and 0 means nothing is selected. The same
 * configuration keys are read back by the crew and unit/base getters for callers that do not hold
 * the model.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using pelsaZo.Common.Logger;
using pelsaZo.Wrappers;

namespace pelsaZo.Application.Controllers
{
    public class UnitSettingsController : Controller
    {
        private UnitSettingsViewModel _model;
        private IUnitSettingService _unitSettingService;
        private IConfigurationService _configurationService;
        /// <summary>
        /// Maps each view-model property name to its configuration key. SaveConfigSetting looks up
        /// this dictionary and ValueSettingsMapping with the same literal key, so a new setting
        /// needs an entry in both or the lookup throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> KeySettingsMapping = new Dictionary<string, string>
        {
            { "SelectedUnit", "UnitId"},
            { "SelectedBase","BaseId"},
            { "SelectedUnitType","UnitTypeId"},
            { "SelectedShift","ShiftId"},
            { "SelectedMonitor","Monitor"},
            { "SelectedCrew1User","Crew1UserId"},
            { "SelectedCrew2User","Crew2UserId"},
            { "SelectedCrew3User","Crew3UserId"},
            { "SelectedCrew4User","Crew4UserId"}
        };

        /// <summary>
        /// Each entry reads one selected lookup's value as a decimal, or zero when the selection is
        /// null, so a cleared selection is persisted as "0".
        /// </summary>
        private readonly Dictionary<string, System.Func<UnitSettingsViewModel, decimal>> ValueSettingsMapping = new Dictionary<string, System.Func<UnitSettingsViewModel, decimal>>
        {
            { "SelectedUnit", u => u.SelectedUnit == null ? decimal.Zero : u.SelectedUnit.Value.GetDecimal()},
            { "SelectedBase", u => u.SelectedBase == null ? decimal.Zero : u.SelectedBase.Value.GetDecimal()},
            { "SelectedUnitType", u => u.SelectedUnitType == null ? decimal.Zero : u.SelectedUnitType.Value.GetDecimal()},
            { "SelectedShift", u => u.SelectedShift == null ? decimal.Zero : u.SelectedShift.Value.GetDecimal()},
            { "SelectedMonitor", u => u.SelectedMonitor == null ? decimal.Zero : u.SelectedMonitor.Value.GetDecimal()},
            { "SelectedCrew1User", u => u.SelectedCrew1User == null ? decimal.Zero : u.SelectedCrew1User.Value.GetDecimal()},
            { "SelectedCrew2User", u => u.SelectedCrew2User == null ? decimal.Zero : u.SelectedCrew2User.Value.GetDecimal()},
            { "SelectedCrew3User", u => u.SelectedCrew3User == null ? decimal.Zero : u.SelectedCrew3User.Value.GetDecimal()},
            { "SelectedCrew4User", u => u.SelectedCrew4User == null ? decimal.Zero : u.SelectedCrew4User.Value.GetDecimal()}
        };
        /// <summary>
        /// Filled once per AttachModel call; each crew slot gets its own list instance built from
        /// this same array.
        /// </summary>
        private LookupValue[] users;

        /// <summary>
        /// The user service is accepted but not kept; users are fetched through the unit setting
        /// service instead.
        /// </summary>
        public UnitSettingsController(IUserService userService, IUnitSettingService unitSettingService, IConfigurationService configurationService)
        {
            _unitSettingService = unitSettingService;
            _configurationService = configurationService;
        }

        /// <summary>
        /// The order matters: the lookup lists must be filled before GetConfigurationSettings
        /// searches them, and the change listener is added last, so restoring the saved selections
        /// does not trigger this controller's save handler.
        /// </summary>
        public void AttachModel(UnitSettingsViewModel model)
        {
            using (new Tracer("UnitSettingsController-AttachModel"))
            {
                users = _unitSettingService.GetAllUsers().ToArray();
                _model = model;
                _model.Crew1Users = new List<LookupValue>(users);
                _model.Crew2Users = new List<LookupValue>(users);
                _model.Crew3Users = new List<LookupValue>(users);
                _model.Crew4Users = new List<LookupValue>(users);
                _model.Units = _unitSettingService.GetAllUnits();
                _model.Bases = _unitSettingService.GetAllBases();
                _model.UnitTypes = _unitSettingService.GetAllUnitType();
                _model.Shifts = _unitSettingService.GetAllShifts();
                _model.Monitors = _unitSettingService.GetAllMonitors();
                TrySetMonitorSelectionVisible(model);
                GetConfigurationSettings();

                _model.ClearSettingsCommand = new RelayCommand<UnitSettingsViewModel>(ClearAllUnitSettings);
                AddWeakEventListener(_model, HandleChangesInModel);
            }
        }

        /// <summary>
        /// Hides the monitor picker when the EKG monitor is not ready, when no monitor has a
        /// non-blank value, or when any step throws.
        /// </summary>
        public void TrySetMonitorSelectionVisible(UnitSettingsViewModel model)
        {
            if (model == null)
                return;
            try
            {
                if (!OptiMobileContext.Current.IsEKGMonitorReadyToUse)
                {
                    model.MonitorSelectionVisibility = Visibility.Hidden;
                    return;
                }

                // If Monitors is null, Count() lifts to a null int, and null > 0 is false, so the
                // result is Hidden.
                model.MonitorSelectionVisibility = model.Monitors?.Where(m => !string.IsNullOrWhiteSpace(m.Value.ToString())).Count() > 0 ? Visibility.Visible : Visibility.Hidden;
            }
            catch
            {
                model.MonitorSelectionVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Restores the saved selections into the model. A missing or unparsable setting becomes 0,
        /// which selects nothing unless a lookup item itself has value 0.
        /// </summary>
        private void GetConfigurationSettings()
        {
            var savedUnit = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedUnit"]));
            var savedBase = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedBase"]));
            var savedUnitType = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedUnitType"]));
            var savedShift = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedShift"]));
            var savedCrew1User = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedCrew1User"]));
            var savedCrew2User = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedCrew2User"]));
            var savedCrew3User = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedCrew3User"]));
            var savedCrew4User = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedCrew4User"]));
            var savedMonitor = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedMonitor"]));
            var savedMonitorSerialNumber = _configurationService.GetSetting("SerialNumber");

            bool shouldpersisttoconfig = false;

            // With no saved unit type, the staff default column of the services table is used, and
            // the flag makes sure that default is written back to configuration.
            if (savedUnitType == Decimal.Zero)
            {
                savedUnitType = _unitSettingService.GetTableRow(TableStringDeclarations.SERVICES)[ColumnStringDeclarations.STAFF_DEFAULT].GetDecimal();
                shouldpersisttoconfig = true;
            }

            // FirstOrDefault leaves a selection null when no item's value equals the saved ID, for
            // example when a saved unit is no longer in the list.
            _model.SelectedUnit = _model.Units.Where(b => b.Value.GetDecimal() == savedUnit).FirstOrDefault();
            _model.SelectedBase = _model.Bases.Where(b => b.Value.GetDecimal() == savedBase).FirstOrDefault();
            _model.SelectedUnitType = _model.UnitTypes.Where(b => b.Value.GetDecimal() == savedUnitType).FirstOrDefault();
            _model.SelectedShift = _model.Shifts.Where(b => b.Value.GetDecimal() == savedShift).FirstOrDefault();
            _model.SelectedMonitor = _model.Monitors.Where(b => b.Value.GetDecimal() == savedMonitor).FirstOrDefault();
            _model.SelectedCrew1User = _model.Crew1Users.Where(b => b.Value.GetDecimal() == savedCrew1User ).FirstOrDefault();
            _model.SelectedCrew2User = _model.Crew2Users.Where(b => b.Value.GetDecimal() == savedCrew2User).FirstOrDefault();
            _model.SelectedCrew3User = _model.Crew3Users.Where(b => b.Value.GetDecimal() == savedCrew3User).FirstOrDefault();
            _model.SelectedCrew4User = _model.Crew4Users.Where(b => b.Value.GetDecimal() == savedCrew4User).FirstOrDefault();
            // A saved monitor ID above zero loads that monitor's serial number and forces a save,
            // so the stored serial is refreshed.
            if (savedMonitor > Decimal.Zero)
            {
                _model.SerialNumber = _unitSettingService.GetMonitorSerialNumber(savedMonitor.ToString());
                shouldpersisttoconfig = true;
            }

            // Saving only happens when a default or a monitor serial was applied; otherwise
            // configuration is left untouched.
            if (shouldpersisttoconfig)
                SaveConfigSetting();
        }

        /// <summary>
        /// Parses with the current culture and falls back to 0 on failure: "12" gives 12, while
        /// "abc", "" or null give 0, because TryParse leaves the out value at zero.
        /// </summary>
        public static decimal GetConfigurationValue(string value)
        {
            decimal returnValue;
            decimal.TryParse(value, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// Reacts to any property change, whatever its name, by rewriting every setting.
        /// </summary>
        private void HandleChangesInModel(object source, PropertyChangedEventArgs args)
        {
            SaveConfigSetting();
        }

        /// <summary>
        /// Writes all nine selection IDs, then the monitor serial and the current service ID, and
        /// only then calls SaveSettings. The UpdateSetting calls stage the values, and SaveSettings
        /// must come last to persist them.
        /// </summary>
        private void SaveConfigSetting()
        {
            using (new Tracer("UnitSettingsController-SaveConfigSetting"))
            {
                // Both dictionary lookups use the same key, so the value written for
                // "SelectedBase" goes under "BaseId". For example, a selected base with value 7 is
                // stored as "7", and no selection is stored as "0".
                System.Action<string, UnitSettingsViewModel> ModelDataMapLambda = (key,model) =>
                {
                    this._configurationService.UpdateSetting(KeySettingsMapping[key], ValueSettingsMapping[key](model).ToString());
                };

                ModelDataMapLambda("SelectedUnit", _model);
                ModelDataMapLambda("SelectedBase", _model);
                ModelDataMapLambda("SelectedUnitType", _model);
                ModelDataMapLambda("SelectedShift", _model);
                ModelDataMapLambda("SelectedMonitor", _model);
                ModelDataMapLambda("SelectedCrew1User", _model);
                ModelDataMapLambda("SelectedCrew2User", _model);
                ModelDataMapLambda("SelectedCrew3User", _model);
                ModelDataMapLambda("SelectedCrew4User", _model);

                var monitorSerialNumber = string.Empty;
                var tempMonitor = _model.SelectedMonitor?.Value.ToString();
                // A null monitor selection or a value of "0" counts as no monitor, so an empty
                // serial is written and pushed to the EKG import.
                if (!string.IsNullOrEmpty(tempMonitor) && tempMonitor != "0")
                {
                    monitorSerialNumber = _unitSettingService.GetMonitorSerialNumber(tempMonitor);
                }
                // The EKG import gets the new serial before it is written to configuration, so
                // both hold the same value after a save.
                TrySetEkgMonitorSerialNumber(monitorSerialNumber);

                _configurationService.UpdateSetting("SerialNumber", monitorSerialNumber);
                _configurationService.UpdateSetting("ServiceID", ApplicationController.GetCurrentServiceID());
                _configurationService.SaveSettings();
            }
        }

        /// <summary>
        /// Nulls every selection and then saves explicitly, so configuration ends up holding zeros
        /// and an empty serial whether or not the property setters raise change events.
        /// </summary>
        private void ClearAllUnitSettings(UnitSettingsViewModel model)
        {
            if (model == null)
                return;

            model.SelectedUnit = null;
            model.SelectedBase = null;
            model.SelectedUnitType = null;
            model.SelectedShift = null;
            model.SelectedCrew1User = null;
            model.SelectedCrew2User = null;
            model.SelectedCrew3User = null;
            model.SelectedCrew4User = null;
            model.SelectedMonitor = null;
            SaveConfigSetting();
            TrySetEkgMonitorSerialNumber(string.Empty);
        }

        /// <summary>
        /// Failures here are only logged at debug level and never reach the caller, so a missing or
        /// failing EKG import does not stop a settings save.
        /// </summary>
        public void TrySetEkgMonitorSerialNumber(string monitorSerialNumber)
        {
            try
            {
                EKGMonitorImport.Current.MonitorSerialNumber = monitorSerialNumber;
            }
            catch (System.Exception ex)
            {
                LogManager.GetLogger(LogType.FILE).Debug("Monitor Serial Number could not be set", ex);
            }
        }

        /// <summary>
        /// Reads from configuration, not from the model, so it returns the last saved values in
        /// crew 1 to 4 order at indexes 0 to 3. An unset crew slot is 0.
        /// </summary>
        public decimal[] GetAllCrewMembers()
        {
            var crewmembers = new decimal[4];
            var crew1 = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedCrew1User"]));
            var crew2 = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedCrew2User"]));
            var crew3 = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedCrew3User"]));
            var crew4 = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedCrew4User"]));

            crewmembers[0] = crew1;
            crewmembers[1] = crew2;
            crewmembers[2] = crew3;
            crewmembers[3] = crew4;
            return crewmembers;
        }

        /// <summary>
        /// Returns the saved unit ID at index 0 and the base ID at index 1, both read from
        /// configuration, with 0 for any value that is missing or cannot be parsed.
        /// </summary>
        public decimal[] GetUnitAndBaseValue()
        {
            var unitbasevalue = new decimal[2];
            var unit = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedUnit"]));
            var @base = GetConfigurationValue(_configurationService.GetSetting(KeySettingsMapping["SelectedBase"]));

            unitbasevalue[0] = unit;
            unitbasevalue[1] = @base;
            return unitbasevalue;
        }
    }
}
