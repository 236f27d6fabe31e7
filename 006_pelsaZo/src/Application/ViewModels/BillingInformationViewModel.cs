/*
 * Keeps the bound state of a billing-information screen: a collection of patient billing details
 * with the chosen entry, three bool flags and six commands assigned from outside. Data properties
 * and flags pass their own names to RaisePropertyChanged when set, while the command properties
 * only store the value. The backing fields sit at the end of the class.
 */
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class BillingInformationViewModel : BaseViewModel
    {
        private ICommand saveCommand;
        private ICommand cancelCommand;

        /// <summary>
        /// Notifies under the exact casing "ISShowNPPHistory", and a binding must use that spelling
        /// to receive the change.
        /// </summary>
        public bool ISShowNPPHistory
        {
            get { return isShowNPPHistory; }
            set
            {
                isShowNPPHistory = value;
                RaisePropertyChanged("ISShowNPPHistory");
            }
        }

        public PatientBillingDetails SelectedPatientBillingInformation
        {
            get { return selectedPatientBillingInformation; }
            set
            {
                selectedPatientBillingInformation = value;
                RaisePropertyChanged("SelectedPatientBillingInformation");
            }
        }

        /// <summary>
        /// As with every command property here, the setter raises no change notification, so a
        /// bound view sees only the command present when it reads the property.
        /// </summary>
        public ICommand SaveCommand
        {
            get { return saveCommand; }
            set
            {
                saveCommand = value;
            }
        }
        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            set
            {
                cancelCommand = value;
            }
        }
        /// <summary>
        /// MouseDoubleClickCommand is stored like the others, and nothing in this class invokes any
        /// command.
        /// </summary>
        public ICommand MouseDoubleClickCommand
        {
            get { return mouseDoubleClickCommand; }
            set
            {
                mouseDoubleClickCommand = value;
            }
        }

        public ICommand NppHistoryCommand
        {
            get { return nppHistoryCommand; }
            set
            {
                nppHistoryCommand = value;
            }
        }
        public ICommand NewBillingInformationCommand
        {
            get { return newBillingInformationCommand; }
            set
            {
                newBillingInformationCommand = value;
            }
        }

        /// <summary>
        /// No constructor creates this collection, so it stays null until assigned; the selection
        /// likewise starts null.
        /// </summary>
        public ObservableCollection<PatientBillingDetails> PatientBillingInformation
        {
            get { return patientBillingInformation; }
            set
            {
                patientBillingInformation = value;
                RaisePropertyChanged("PatientBillingInformation");
            }
        }

        /// <summary>
        /// The property and its backing field have different names: OpenBillingInformationCommand
        /// stores into openEditBillingInformationCommand.
        /// </summary>
        public ICommand OpenBillingInformationCommand
        {
            get { return openEditBillingInformationCommand; }
            set
            {
                openEditBillingInformationCommand = value;
            }
        }

        public ICommand DeleteBillingInformationCommand
        {
            get { return deleteBillingInformationCommand; }
            set
            {
                deleteBillingInformationCommand = value;
            }
        }

        /// <summary>
        /// IsNppVisible, IsPrimaryPayMethodVisible and ISShowNPPHistory all start false, the
        /// default for bool, until something assigns them.
        /// </summary>
        public bool IsNppVisible
        {
            get { return isNppVisible; }
            set
            {
                isNppVisible = value;
                RaisePropertyChanged("IsNppVisible");
            }
        }

        public bool IsPrimaryPayMethodVisible
        {
            get { return isPrimaryPayMethodVisible; }
            set
            {
                isPrimaryPayMethodVisible = value;
                RaisePropertyChanged("IsPrimaryPayMethodVisible");
            }
        }

        private ICommand newBillingInformationCommand;
        private ICommand openEditBillingInformationCommand;
        private ICommand deleteBillingInformationCommand;
        private ICommand mouseDoubleClickCommand;
        private ICommand nppHistoryCommand;
        private ObservableCollection<PatientBillingDetails> patientBillingInformation;
        private PatientBillingDetails selectedPatientBillingInformation;
        private bool isNppVisible;
        private bool isPrimaryPayMethodVisible;
        private bool isShowNPPHistory;
    }

}
