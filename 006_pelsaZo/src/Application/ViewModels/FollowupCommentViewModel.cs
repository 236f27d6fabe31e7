/*
 * Exposes three commands and four visibility flags for a follow-up comment view. The command
 * setters only store the value and raise no change notification, so the commands should be
 * assigned before the view reads them. Each flag setter stores its value and then raises a change
 * under the property's own name. Owning code uses the flags to show or hide the save, cancel,
 * close and keypad controls independently.
 */
using pelsaZo.Application.Views.Interfaces;
using System;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class FollowupCommentViewModel : BaseViewModel<IFollowupCommentView>
    {
        private ICommand saveCommand;
        private ICommand cancelCommand;
        private ICommand closeCommand;

        private Boolean isCancelVisible;
        private Boolean isSaveVisible;
        private Boolean isKeyPadVisible;
        private Boolean isCloseVisible;

        public FollowupCommentViewModel(IFollowupCommentView view)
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

        public ICommand CloseCommand
        {
            get { return closeCommand; }
            set { closeCommand = value; }
        }

        public Boolean IsCancelVisible
        {
            get
            {
                return isCancelVisible;
            }
            set
            {
                // The notification is raised after the field is updated and on every set, even
                // when the value is unchanged, so listeners always read the new value.
                isCancelVisible = value;
                RaisePropertyChanged("IsCancelVisible");
            }
        }

        public Boolean IsSaveVisible
        {
            get
            {
                return isSaveVisible;
            }
            set
            {
                isSaveVisible = value;
                RaisePropertyChanged("IsSaveVisible");
            }
        }

        public Boolean IsKeyPadVisible
        {
            get
            {
                return isKeyPadVisible;
            }
            set
            {
                isKeyPadVisible = value;
                RaisePropertyChanged("IsKeyPadVisible");
            }
        }

        public Boolean IsCloseVisible
        {
            get
            {
                return isCloseVisible;
            }
            set
            {
                isCloseVisible = value;
                RaisePropertyChanged("IsCloseVisible");
            }
        }
    }
}
