/*
 * Holds the bindable state for an external report view: save and cancel commands that outside code
 * assigns through plain setters, and a visibility flag for the other-registry section. Only the
 * flag announces changes, through RaisePropertyChanged.
 */
using pelsaZo.Application.Views.Interfaces;
using System;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class ExternalReportViewModel : BaseViewModel<IExternalReportView>
    {
        private ICommand saveCommand;
        private ICommand cancelCommand;

        private Boolean isOtherRegistryVisible;

        public ExternalReportViewModel(IExternalReportView view)
            : base(view)
        {
        }

        public ICommand SaveCommand
        {
            get { return saveCommand; }
            set { saveCommand = value; }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            set { cancelCommand = value; }
        }

        public Boolean IsOtherRegistryVisible
        {
            get
            {
                return isOtherRegistryVisible;
            }
            set
            {
                isOtherRegistryVisible = value;
                // The string must match the property name exactly, or bound controls will not
                // refresh.
                RaisePropertyChanged("IsOtherRegistryVisible");
            }
        }
    }
}
