/*
 * Holds the bindable state of the other EMS agencies popup: the agencies already on the chart, the
 * search results, the typed text, and the save, cancel and search commands. The two lists are
 * separate collections, and their setters raise a change notification on every assignment.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Other EMS agencies popup: the agencies on the chart, the search list and the typed name.
    /// </summary>
    public class OtherEmsViewModel : BaseViewModel<IOtherEmsView>
    {
        /// <summary>
        /// Both lists start null, so a view bound to them shows nothing until they are assigned.
        /// </summary>
        private ObservableCollection<OtherEmsDetail> otherEmsDetails;
        private ObservableCollection<OtherEmsDetail> searchOtherEmsDetails;
        /// <summary>
        /// Typing changes only this text; the search results change when SearchOtherEmsDetails is
        /// assigned, not from this setter.
        /// </summary>
        private string otherEmsText;

        public OtherEmsViewModel(IOtherEmsView view) : base(view)
        {
        }

        public ObservableCollection<OtherEmsDetail> OtherEmsDetails
        {
            get { return otherEmsDetails; }
            set
            {
                otherEmsDetails = value;
                RaisePropertyChanged("OtherEmsDetails");
            }
        }

        public ObservableCollection<OtherEmsDetail> SearchOtherEmsDetails
        {
            get { return searchOtherEmsDetails; }
            set
            {
                searchOtherEmsDetails = value;
                RaisePropertyChanged("SearchOtherEmsDetails");
            }
        }

        public string OtherEmsText
        {
            get { return otherEmsText; }
            set
            {
                otherEmsText = value;
                RaisePropertyChanged("OtherEmsText");
            }
        }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand SearchOtherEmsCommand { get; set; }
    }
}
