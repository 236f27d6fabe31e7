/*
 * Bindable state for a progress display: status text and an integer progress value that announce
 * each change, plus a cancel command supplied by the owner.
 */
using pelsaZo.Framework;
using pelsaZo.Application.Views.Interfaces;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class ProgressBarViewModel : ViewModel<IProgressBarView>
    {
        private string statusMessage;

        private ICommand cancelCommand;
        private int progressValue;

        public ProgressBarViewModel(IProgressBarView view)
            : base(view)
        {
        }

        public string StatusMessage
        {
            get
            {
                return statusMessage;
            }

            set
            {
                statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }
        }

        /// <summary>
        /// No range is enforced; any int, including negatives, is stored and announced.
        /// </summary>
        public int ProgressValue
        {
            get
            {
                return progressValue;
            }

            set
            {
                progressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            // This setter raises no change notification, so the command should be assigned before
            // the view reads it.
            set { cancelCommand = value; }
        }
    }
}
