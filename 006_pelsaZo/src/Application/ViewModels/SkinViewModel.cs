/*
 * Holds bindable state for a skin assessment section: four command slots, two flags that raise
 * change notifications, and a collection of filtered lookup values.
 */
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Views;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class SkinViewModel : BaseViewModel
    {

        private bool isPrnegativeApplied;
        private bool isAsseseementListVisible;

        public ICommand DefaultSkinCommand { get; set; }

        public ICommand PresentSkinAssessmentCommand { get; set; }

        public ICommand NotPresentSkinAssessmentCommand { get; set; }

        public ICommand SkinAssessmentViewChangedCommand { get; set; }

        public bool IsPRNEGATIVEApplied
        {
            get { return isPrnegativeApplied; }
            set
            {
                isPrnegativeApplied = value;
                RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }

        /// <summary>
        /// The property name and the notification string match exactly as spelled, so bindings must
        /// use ISASSESEEMENTLISTVISIBLE.
        /// </summary>
        public bool ISASSESEEMENTLISTVISIBLE
        {
            get { return isAsseseementListVisible; }
            set
            {
                isAsseseementListVisible = value;
                RaisePropertyChanged("ISASSESEEMENTLISTVISIBLE");
            }
        }
        public ObservableCollection<FilteredLookupValue> PERTINENTSKINASSESSMENT
        {
            get { return pertinentSkinAssessment; }
            // The setter raises no notification, so swapping in a new collection is not reported
            // to bindings; adding to the existing collection is reported by the collection itself.
            set
            {
                pertinentSkinAssessment = value;
            }
        }
        /// <summary>
        /// Starts as an empty collection, so readers never get null unless null is assigned.
        /// </summary>
        private ObservableCollection<FilteredLookupValue> pertinentSkinAssessment = new ObservableCollection<FilteredLookupValue>();
    }
}
