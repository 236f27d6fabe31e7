using pelsaZo.Application.Views.Interfaces;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// The other compliant view model.
    /// </summary>
    public class OtherComplientViewModel : BaseViewModel<IOtherComplaintView>
    {
        #region "Private Variables"

        /// <summary>
        /// The save command.
        /// </summary>
        private ICommand saveCommand;

        /// <summary>
        /// The cancel command.
        /// </summary>
        private ICommand cancelCommand;
        #endregion

        private bool isVisibleDurationComplaint;


        #region "Constructor"

        /// <summary>
        /// The view is handed to the base class, and nothing else is set up here, so both commands
        /// start null.
        /// </summary>
        public OtherComplientViewModel(IOtherComplaintView view) : base(view)
        {

        }
        #endregion

        #region "Public Properties"

        /// <summary>
        /// Gets or sets the save command.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return saveCommand;
            }

            // This has no notification, so it must be assigned before the view binds.
            set
            {
                saveCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand;
            }

            set
            {
                cancelCommand = value;
            }
        }

        /// <summary>
        /// This name is all upper case, and the string passed to RaisePropertyChanged must match it
        /// exactly.
        /// </summary>
        public bool ISVISIBLEDURATIONOFCOMPLAINT
        {
            get { return isVisibleDurationComplaint; }
            set { isVisibleDurationComplaint = value; RaisePropertyChanged("ISVISIBLEDURATIONOFCOMPLAINT"); }
        }

        #endregion
    }
}
