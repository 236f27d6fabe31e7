/*
 * Supplies a view that implements IAcnSeatLocationView with save and cancel command slots, both
 * set from outside. The constructor only forwards the view to BaseViewModel.
 */
using pelsaZo.Application.Views.Interfaces;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class AcnSeatLocationViewModel :BaseViewModel<IAcnSeatLocationView>
    {
        #region Command

        /// <summary>
        /// Select changes need to save.
        /// </summary>
        private ICommand saveCommand;
        /// <summary>
        /// Plain storage with no notification, so the command should be in place before the view
        /// reads it.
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

        public AcnSeatLocationViewModel(IAcnSeatLocationView view) : base(view)
        {
        }
    }
}
