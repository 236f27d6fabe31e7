/*
 * Backs a support form. It exposes contact options, the support details being edited, a
 * confirmation message and commands to submit, clear fields and launch a support session, all
 * assigned from outside. The options, details and message raise change notices. The command
 * setters and SubmitButtonEnabled raise none, so changes made after binding are not seen by the
 * view.
 */
using System.Collections.Generic;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class SupportViewModel : ViewModel
    {
        IEnumerable<PreferredContactOption> preferredContactOptions;

        Support supportDetail;
        string confirmationMessage;
        ICommand submitTicketCommand;
        ICommand clearFieldsCommand;
        ICommand launchSupportSessionCommand;

        public SupportViewModel()
        {
            // The submit button starts enabled; because this auto-property raises no notice,
            // disabling it later will not update a bound control.
            SubmitButtonEnabled = true;
        }

        public IEnumerable<PreferredContactOption> PreferredContactOptions
        {
            get { return preferredContactOptions; }
            set
            {
                preferredContactOptions = value;
                RaisePropertyChanged("PreferredContactOptions");
            }
        }

        public Support SupportDetail
        {
            get { return supportDetail; }
            set
            {
                supportDetail = value;
                RaisePropertyChanged("SupportDetail");
            }
        }

        public bool SubmitButtonEnabled { get; set; }

        /// <summary>
        /// Setting this raises a change notice, so a message assigned after submitting shows in the
        /// form at once.
        /// </summary>
        public string ConfirmationMessage
        {
            get { return confirmationMessage; }
            set
            {
                confirmationMessage = value;
                RaisePropertyChanged("ConfirmationMessage");
            }
        }

        public ICommand SubmitTicketCommand
        {
            get { return submitTicketCommand; }
            set { submitTicketCommand = value; }
        }

        public ICommand ClearFieldsCommand
        {
            get { return clearFieldsCommand; }
            set { clearFieldsCommand = value; }
        }

        public ICommand LaunchSupportSessionCommand
        {
            get { return launchSupportSessionCommand; }
            set { launchSupportSessionCommand = value; }
        }
    }
}
