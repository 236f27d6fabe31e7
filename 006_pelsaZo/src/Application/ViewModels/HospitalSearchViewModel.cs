/*
 * Holds the search popup's bound state: the list header, the typed search text and the chosen
 * state, county and hospital, plus the search, clear and select-and-close commands. Every setter
 * stores the value and raises a change notice under its literal property name, without comparing
 * it to the old value. The view is passed to the base class through the constructor. The commands
 * are plain auto-properties with no change notice.
 */
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Hospital or EMS agency search popup, filtered by state, county and typed text.
    /// </summary>
    public class HospitalSearchViewModel : BaseViewModel<IHospitalSearchView>
    {
        private string listBoxHeader;
        private string hospitalSearchedText;
        /// <summary>
        /// All three selections and both strings are null until assigned, so any code that reads
        /// them must allow for no choice having been made yet.
        /// </summary>
        private LookupValue selectedState;
        private LookupValue selectedCounty;
        private LookupValue selectedHospital;

        public HospitalSearchViewModel(IHospitalSearchView view) : base(view)
        {
        }

        public string ListBoxHeader
        {
            get { return listBoxHeader; }
            set
            {
                listBoxHeader = value;
                RaisePropertyChanged("ListBoxHeader");
            }
        }

        public string HospitalSearchedText
        {
            get { return hospitalSearchedText; }
            set
            {
                hospitalSearchedText = value;
                RaisePropertyChanged("HospitalSearchedText");
            }
        }

        public LookupValue SelectedState
        {
            get { return selectedState; }
            set
            {
                selectedState = value;
                RaisePropertyChanged("SelectedState");
            }
        }

        public LookupValue SelectedCounty
        {
            get { return selectedCounty; }
            set
            {
                selectedCounty = value;
                RaisePropertyChanged("SelectedCounty");
            }
        }

        public LookupValue SelectedHospital
        {
            get { return selectedHospital; }
            set
            {
                selectedHospital = value;
                RaisePropertyChanged("SelectedHospital");
            }
        }

        public ICommand SearchCommand { get; set; }

        public ICommand ClearCommand { get; set; }

        public ICommand SelectCloseCommand { get; set; }
    }
}
