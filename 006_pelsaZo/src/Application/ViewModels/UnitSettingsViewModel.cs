/*
 * Holds the selections for a unit's settings screen (unit, base, unit type, shift, monitor, serial
 * number and four crew slots) and tells bound views about each change through RaisePropertyChanged
 * from the ViewModel base. The option lists and the clear command are plain members that the owner
 * fills in. Every selection goes through a setter that raises a notification named after its
 * property. The constructor registers one validation rule per crew slot with DataErrorSupport.
 * Each rule returns no error text; instead it keeps the four crew selections distinct by clearing
 * any other slot that holds the same entry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using pelsaZo.Domain;
using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    public class UnitSettingsViewModel : ViewModel
    {
        #region Private Variables

        /// <summary>
        /// Within this class each selection field is written only through its property, so every
        /// change is followed by a notification.
        /// </summary>
        private LookupValue _selectedUnit;
        private LookupValue _selectedBase;
        private LookupValue _selectedUnitType;
        private LookupValue _selectedShift;
        private LookupValue _selectedMonitor;
        /// <summary>
        /// The four crew fields are kept apart by the Validate methods below, and null marks an
        /// empty slot.
        /// </summary>
        private LookupValue _selectedCrew1User;
        private LookupValue _selectedCrew2User;
        private LookupValue _selectedCrew3User;
        private LookupValue _selectedCrew4User;
        /// <summary>
        /// Supplied from outside through ClearSettingsCommand; this class never creates or runs it.
        /// </summary>
        private ICommand _clearSettingsCommand;
        private string _serialNumber;
        /// <summary>
        /// Starts as Visibility.Visible, the zero value of the enum, until a value is assigned.
        /// </summary>
        private Visibility _monitorSelectionVisibility;

        #endregion Private Variables

        #region Constructor

        public UnitSettingsViewModel()
        {
            // The strings are the crew property names, the same ones their setters pass to
            // RaisePropertyChanged. AddValidationRule returns an object that accepts further
            // rules, which lets the four registrations chain.
            DataErrorSupport.AddValidationRule("SelectedCrew1User", ValidateCrew1User)
                .AddValidationRule("SelectedCrew2User", ValidateCrew2User)
                .AddValidationRule("SelectedCrew3User", ValidateCrew3User)
                .AddValidationRule("SelectedCrew4User", ValidateCrew4User);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Unit List
        /// </summary>
        public IEnumerable<LookupValue> Units { get; set; }

        /// <summary>
        /// Base List
        /// </summary>
        public IEnumerable<LookupValue> Bases { get; set; }

        /// <summary>
        /// Unit Type List
        /// </summary>
        public IEnumerable<LookupValue> UnitTypes { get; set; }

        /// <summary>
        /// Shift List
        /// </summary>
        public IEnumerable<LookupValue> Shifts { get; set; }

        /// <summary>
        /// Monitor List
        /// </summary>
        public IEnumerable<LookupValue> Monitors { get; set; }

        /// <summary>
        /// Visibility of the monitor picker, for binding from the view.
        /// </summary>
        public Visibility MonitorSelectionVisibility
        {
            get => _monitorSelectionVisibility;

            set
            {
                _monitorSelectionVisibility = value;
                RaisePropertyChanged("MonitorSelectionVisibility");
            }
        }

        /// <summary>
        ///  Crew1 User List
        /// </summary>
        public IEnumerable<LookupValue> Crew1Users { get; set; }

        /// <summary>
        /// Crew2 User List
        /// </summary>
        public IEnumerable<LookupValue> Crew2Users { get; set; }

        /// <summary>
        /// Crew3 User List
        /// </summary>
        public IEnumerable<LookupValue> Crew3Users { get; set; }

        /// <summary>
        /// Crew4 User List
        /// </summary>
        public IEnumerable<LookupValue> Crew4Users { get; set; }

        /// <summary>
        /// Selected Unit
        /// </summary>
        public LookupValue SelectedUnit
        {
            get => _selectedUnit;

            // Like every notifying setter here, this stores the value and raises PropertyChanged
            // without comparing it to the old one, so assigning the same value still notifies.
            set
            {
                _selectedUnit = value;
                RaisePropertyChanged("SelectedUnit");
            }
        }

        /// <summary>
        /// Selected Base
        /// </summary>
        public LookupValue SelectedBase
        {
            get => _selectedBase;

            set
            {
                _selectedBase = value;
                RaisePropertyChanged("SelectedBase");
            }
        }

        /// <summary>
        /// Selected Unit Type
        /// </summary>
        public LookupValue SelectedUnitType
        {
            get => _selectedUnitType;

            set
            {
                _selectedUnitType = value;
                RaisePropertyChanged("SelectedUnitType");
            }
        }

        /// <summary>
        /// Selected Shift
        /// </summary>
        public LookupValue SelectedShift
        {
            get => _selectedShift;

            set
            {
                _selectedShift = value;
                RaisePropertyChanged("SelectedShift");
            }
        }

        /// <summary>
        /// Selected Monitor
        /// </summary>
        public LookupValue SelectedMonitor
        {
            get => _selectedMonitor;

            set
            {
                _selectedMonitor = value;
                RaisePropertyChanged("SelectedMonitor");
            }
        }

        /// <summary>
        /// Selected Crew1 User
        /// </summary>
        public LookupValue SelectedCrew1User
        {
            get => _selectedCrew1User;

            set
            {
                // The notification name matches the validation rule registered in the constructor
                // for this slot.
                _selectedCrew1User = value;
                RaisePropertyChanged("SelectedCrew1User");
            }
        }

        /// <summary>
        /// Selected Crew2 User
        /// </summary>
        public LookupValue SelectedCrew2User
        {
            get => _selectedCrew2User;

            set
            {
                _selectedCrew2User = value;
                RaisePropertyChanged("SelectedCrew2User");
            }
        }

        /// <summary>
        /// Selected Crew3 User
        /// </summary>
        public LookupValue SelectedCrew3User
        {
            get => _selectedCrew3User;

            set
            {
                _selectedCrew3User = value;
                RaisePropertyChanged("SelectedCrew3User");
            }
        }

        /// <summary>
        /// Selected Crew4 User
        /// </summary>
        public LookupValue SelectedCrew4User
        {
            get => _selectedCrew4User;

            set
            {
                _selectedCrew4User = value;
                RaisePropertyChanged("SelectedCrew4User");
            }
        }

        /// <summary>
        /// Get or Sets SerialNumber string
        /// </summary>
        public string SerialNumber
        {
            get => _serialNumber;

            set
            {
                _serialNumber = value;
                RaisePropertyChanged("SerialNumber");
            }
        }

        /// <summary>
        /// Clear Settings Command
        /// </summary>
        public ICommand ClearSettingsCommand
        {
            get => _clearSettingsCommand;

            // Unlike the other setters, this raises no change notification, so a binding sees a
            // new command only when it reads the property again; assign it before the view binds.
            set
            {
                _clearSettingsCommand = value;
            }
        }

        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Validates the Crew1 User
        /// </summary>
        /// <returns></returns>
        private string ValidateCrew1User()
        {
            // A null slot never conflicts with anything. This early return also ends the chain
            // when another rule has just cleared this slot to null.
            if (this.SelectedCrew1User == null)
            {
                return string.Empty;
            }

            // The comparison uses ==, so whether two entries count as the same user depends on
            // LookupValue's equality, which is reference equality unless the type overloads the
            // operator.
            if (this.SelectedCrew1User == this.SelectedCrew2User)
            {
                // Setting through the property raises a notification for SelectedCrew2User; if
                // that runs its rule, the rule sees null and returns at once. Example: crew 3
                // holds user A and crew 1 is then set to A, so crew 3 is cleared and crew 1 keeps
                // A, meaning the slot being validated wins.
                this.SelectedCrew2User = null;
            }

            if (this.SelectedCrew1User == this.SelectedCrew3User)
            {
                this.SelectedCrew3User = null;
            }

            if (this.SelectedCrew1User == this.SelectedCrew4User)
            {
                this.SelectedCrew4User = null;
            }

            // Always returns an empty message, so this rule never reports an error and only
            // repairs the other slots.
            return string.Empty;
        }

        /// <summary>
        /// Validates the Crew2 User
        /// </summary>
        /// <returns></returns>
        private string ValidateCrew2User()
        {
            // Same rule as ValidateCrew1User, applied to slot 2: an empty slot needs no check, and
            // any other slot holding the same entry is cleared so slot 2 keeps it.
            if (this.SelectedCrew2User == null)
            {
                return string.Empty;
            }

            if (this.SelectedCrew2User == this.SelectedCrew1User)
            {
                this.SelectedCrew1User = null;
            }

            if (this.SelectedCrew2User == this.SelectedCrew3User)
            {
                this.SelectedCrew3User = null;
            }

            if (this.SelectedCrew2User == this.SelectedCrew4User)
            {
                this.SelectedCrew4User = null;
            }

            return string.Empty;
        }

        /// <summary>
        /// Validates the Crew3 User
        /// </summary>
        /// <returns></returns>
        private string ValidateCrew3User()
        {
            // Same rule applied to slot 3: an empty slot returns at once, and slots 1, 2 and 4 are
            // cleared when they hold the same entry.
            if (this.SelectedCrew3User == null)
            {
                return string.Empty;
            }

            if (this.SelectedCrew3User == this.SelectedCrew1User)
            {
                this.SelectedCrew1User = null;
            }

            if (this.SelectedCrew3User == this.SelectedCrew2User)
            {
                this.SelectedCrew2User = null;
            }

            if (this.SelectedCrew3User == this.SelectedCrew4User)
            {
                this.SelectedCrew4User = null;
            }

            return string.Empty;
        }

        /// <summary>
        /// Validates the Crew4 User
        /// </summary>
        /// <returns></returns>
        private string ValidateCrew4User()
        {
            // Same rule applied to slot 4: an empty slot returns at once, and slots 1 to 3 lose a
            // matching entry while slot 4 keeps it.
            if (this.SelectedCrew4User == null)
            {
                return string.Empty;
            }

            if (this.SelectedCrew4User == this.SelectedCrew1User)
            {
                this.SelectedCrew1User = null;
            }

            if (this.SelectedCrew4User == this.SelectedCrew2User)
            {
                this.SelectedCrew2User = null;
            }

            if (this.SelectedCrew4User == this.SelectedCrew3User)
            {
                this.SelectedCrew3User = null;
            }

            return string.Empty;
        }

        #endregion Private Methods
    }
}
