/*
 * Backs a splash screen with a status message and a progress value, each raising a change notice
 * so the view refreshes while start-up work reports progress, plus a cancel command.
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class SplashViewModel : ViewModel<ISplashView>
    {
        string statusMessage;
        ICommand cancelCommand;
        public SplashViewModel(ISplashView view)
            : base(view)
        {

        }

        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }
        }

        int progressValue;
        public int ProgressValue
        {
            get { return progressValue; }
            set
            {
                progressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            // Raises no change notice, so a command assigned after the view has bound will not
            // reach it.
            set
            {
                cancelCommand = value;
            }
        }
    }
}
