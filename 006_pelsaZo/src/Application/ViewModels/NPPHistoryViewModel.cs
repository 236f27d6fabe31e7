namespace pelsaZo.Application.ViewModels
{
    using System.Data;
    using pelsaZo.Application.Views.Interfaces;
    using W = System.Windows;

    /// <summary>
    /// The npp history view model.
    /// </summary>
    public class NPPHistoryViewModel : BaseViewModel<INPPHistoryView>
    {
        #region "Private Fields"

        /// <summary>
        /// The npp history information.
        /// </summary>
        private DataTable nppHistoryInformation = null;
        #endregion

        #region "Constructor"


        /// <summary>
        /// All view wiring is left to the base class.
        /// </summary>
        public NPPHistoryViewModel(INPPHistoryView view) : base(view)
        {

        }
        #endregion

        #region "Public Properties"

        /// <summary>
        /// Gets or sets the npp history information.
        /// </summary>
        public DataTable NPPHistoryInformation
        {
            get
            {
                return nppHistoryInformation;
            }

            // Only replacing the table raises a notification here. Row edits inside the same
            // DataTable rely on the table's own change events to refresh a bound grid.
            set
            {
                nppHistoryInformation = value;
                RaisePropertyChanged("NPPHistoryInformation");
            }
        }

        #endregion
    }
}
