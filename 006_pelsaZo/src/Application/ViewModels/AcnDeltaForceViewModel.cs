/*
 * Gives a view that implements IAcnDeltaForceView a save command slot and a cancel command slot,
 * both assigned from outside the class. The constructor only hands the view to BaseViewModel.
 */
using pelsaZo.Application.Views.Interfaces;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
   public class AcnDeltaForceViewModel : BaseViewModel<IAcnDeltaForceView>
    {
        #region Command

        /// <summary>
        /// Select changes need to save.
        /// </summary>
        private ICommand saveCommand;
        /// <summary>
        /// The setter raises no change notification, so assign the command before the view binds to
        /// it.
        /// </summary>
        public ICommand SaveCommand
        {
            get { return this.saveCommand; }
            set { this.saveCommand = value; }
        }

        /// <summary>
        /// Cancel changes  no need to save.
        /// </summary>
        private ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get { return this.cancelCommand; }
            set { this.cancelCommand = value; }
        }
        #endregion

        public AcnDeltaForceViewModel(IAcnDeltaForceView view) : base(view)
        {

        }
    }
}
