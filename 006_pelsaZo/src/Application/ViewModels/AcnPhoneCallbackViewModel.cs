/*
 * Pairs a view that implements IAcnPhoneCallbackView with two command slots, save and cancel,
 * which are filled in from outside. The constructor does nothing but pass the view to
 * BaseViewModel.
 */
using pelsaZo.Application.Views.Interfaces;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
   public class AcnPhoneCallbackViewModel : BaseViewModel<IAcnPhoneCallbackView>
    {
        #region Command

        /// <summary>
        /// Select changes need to save.
        /// </summary>
        private ICommand saveCommand;
        public ICommand SaveCommand
        {
            get { return this.saveCommand; }
            set { this.saveCommand = value; }
        }

        /// <summary>
        /// Cancel changes  no need to save.
        /// </summary>
        private ICommand cancelCommand;
        /// <summary>
        /// Like SaveCommand, this setter only stores the value and does not notify, so a later
        /// assignment is not seen by an existing binding.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
            set { this.cancelCommand = value; }
        }
        #endregion

        public AcnPhoneCallbackViewModel(IAcnPhoneCallbackView view) : base(view)
        {
        }
    }
}
