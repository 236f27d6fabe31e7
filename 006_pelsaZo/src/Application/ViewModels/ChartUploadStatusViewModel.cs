/*
 * Exposes a status message, a progress value, a show-image flag and a cancel command for the view
 * that shows upload status; the constructor only hands the view to the base class.
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class ChartUploadStatusViewModel : ViewModel<IChartUploadStatusView>
    {
        string statusMessage;
        ICommand cancelCommand;
        int progressValue;
        private bool isShowImage;

        public ChartUploadStatusViewModel(IChartUploadStatusView view)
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

        /// <summary>
        /// Takes any int without clamping; the range is left to the caller and the bound control.
        /// </summary>
        public int ProgressValue
        {
            get { return progressValue; }
            set 
            {
                progressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// Assigned from outside and raises no change notification, so set it before the view
        /// binds.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            set { cancelCommand = value; }
        }

        public bool IsShowImage
        {
            get { return isShowImage; }
            set { isShowImage = value; RaisePropertyChanged("IsShowImage"); }
        }
    }
}
