/*
 * Holds the extremities section's two flags and its pertinent-negative list for binding. Each
 * setter raises a change notice under its literal property name without comparing values. The
 * default command is a plain auto-property with no change notice.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Extremities assessment section of the chart, with the pertinent-negative list when the
    /// service applies pertinent negatives.
    /// </summary>
    public class ExtremitiesViewModel : BaseViewModel
    {
        private bool isPRNEGATIVEApplied;
        /// <summary>
        /// Both flags default to false until they are assigned.
        /// </summary>
        private bool _isasseseementlistvisible;
        /// <summary>
        /// Typed as object, so the list accepts entries of any kind; it starts empty, so the bound
        /// list never sees null.
        /// </summary>
        private ObservableCollection<object> _pertinentextremitiesassessment = new ObservableCollection<object>();

        public bool IsPRNEGATIVEApplied
        {
            get { return isPRNEGATIVEApplied; }
            set
            {
                isPRNEGATIVEApplied = value;
                RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }

        public bool ISASSESEEMENTLISTVISIBLE
        {
            get { return _isasseseementlistvisible; }
            set
            {
                _isasseseementlistvisible = value;
                RaisePropertyChanged("ISASSESEEMENTLISTVISIBLE");
            }
        }

        /// <summary>
        /// Created here: the controller only adds to it.
        /// </summary>
        public ObservableCollection<object> PERTINENTEXTREMITIESASSESSMENT
        {
            get { return _pertinentextremitiesassessment; }
            set
            {
                _pertinentextremitiesassessment = value;
                RaisePropertyChanged("PERTINENTEXTREMITIESASSESSMENT");
            }
        }

        public ICommand DefaultExtremitiesCommand { get; set; }
    }
}
