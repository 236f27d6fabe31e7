/*
 * Holds the protocol panel's state for binding and has no logic of its own: each property is a
 * field whose setter stores the value and raises change notification under the property's name. A
 * setter raises even when the new value equals the old one, so assigning the same collection again
 * still makes bound controls re-read it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Protocol panel of the chart: the protocol categories and protocols of the service, the path of
    /// protocols followed so far (Procedures, each with its Protocols), the chosen protocol, and the
    /// recurring commands whose reminders colour the protocol button.
    /// </summary>
    public class ProtocolControlViewModel : BaseViewModel
    {
        private ObservableCollection<ProtocolViewModel> protocolCategories;
        private ObservableCollection<ProtocolViewModel> protocolsPerCategory;
        private ProtocolViewModel selectedProtocolPerCategory;
        private ProtocolViewModel selectedProtocol;
        private ObservableCollection<ProtocolViewModel> procedures;
        private ObservableCollection<RecurringProtocolCommandViewModel> recurringCommands;
        private ObservableCollection<RecurringProtocolCommandViewModel> displayRecurringCommands;
        private bool isNeedtoStartProtocolTimer;

        /// <summary>
        /// Replacing a collection raises this property. Adding to or removing from the current
        /// collection raises only that collection's own CollectionChanged event, not this property.
        /// </summary>
        public ObservableCollection<ProtocolViewModel> ProtocolCategories
        {
            get { return protocolCategories; }
            set
            {
                protocolCategories = value;
                // The string passed to RaisePropertyChanged must match the property name exactly,
                // or bound controls miss the change; a rename must update both.
                RaisePropertyChanged("ProtocolCategories");
            }
        }

        public ObservableCollection<ProtocolViewModel> ProtocolsPerCategory
        {
            get { return protocolsPerCategory; }
            set
            {
                protocolsPerCategory = value;
                RaisePropertyChanged("ProtocolsPerCategory");
            }
        }

        public ProtocolViewModel SelectedProtocolPerCategory
        {
            get { return selectedProtocolPerCategory; }
            set
            {
                selectedProtocolPerCategory = value;
                RaisePropertyChanged("SelectedProtocolPerCategory");
            }
        }

        public ProtocolViewModel SelectedProtocol
        {
            get { return selectedProtocol; }
            set
            {
                selectedProtocol = value;
                RaisePropertyChanged("SelectedProtocol");
            }
        }

        public ObservableCollection<ProtocolViewModel> Procedures
        {
            get { return procedures; }
            set
            {
                procedures = value;
                RaisePropertyChanged("Procedures");
            }
        }

        public ObservableCollection<RecurringProtocolCommandViewModel> RecurringCommands
        {
            get { return recurringCommands; }
            set
            {
                recurringCommands = value;
                RaisePropertyChanged("RecurringCommands");
            }
        }

        public ObservableCollection<RecurringProtocolCommandViewModel> DisplayRecurringCommands
        {
            get { return displayRecurringCommands; }
            set
            {
                displayRecurringCommands = value;
                RaisePropertyChanged("DisplayRecurringCommands");
            }
        }

        /// <summary>
        /// True while a recurring command is due, so the chart checks the reminders each second.
        /// </summary>
        public bool IsNeedtoStartProtocolTimer
        {
            get { return isNeedtoStartProtocolTimer; }
            set
            {
                isNeedtoStartProtocolTimer = value;
                RaisePropertyChanged("IsNeedtoStartProtocolTimer");
            }
        }

        /// <summary>
        /// The command is assigned from outside; nothing here sets or runs it.
        /// </summary>
        public ICommand OnChangeProtocolOld { get; set; }
    }
}
