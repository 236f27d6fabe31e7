/*
 * Holds the bindable state of the prior-to-arrival medication popup: the typed text, the search
 * results, the medication entries, two route labels, two yes/no flags and five commands. Setters
 * store the value and raise a change notification every time.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Prior-to-arrival medication popup: the medication typed or searched, and the IV route toggle.
    /// </summary>
    public class PatientChartPtaMedsViewModel : BaseViewModel<IPatientChartMedsView>
    {
        private string medsIVText;
        private ObservableCollection<Meds> medsIVSearchDetails;
        /// <summary>
        /// Typed as object, so this list can hold entries of any type, unlike the search results,
        /// which are Meds.
        /// </summary>
        private ObservableCollection<object> medsIVDetails;
        /// <summary>
        /// Both labels start null, so the view shows no label text until they are assigned.
        /// </summary>
        private string ivRouteLabel;
        private string ivRouteToggleLabel;
        /// <summary>
        /// The yes and no flags are separate fields. Nothing here keeps them from both being true
        /// or both false, so whoever sets one must also set the other.
        /// </summary>
        private bool isCheckedYes;
        private bool isCheckedNo;

        public PatientChartPtaMedsViewModel(IPatientChartMedsView view) : base(view)
        {
        }

        public string MedsIVText
        {
            get { return medsIVText; }
            set
            {
                medsIVText = value;
                RaisePropertyChanged("MedsIVText");
            }
        }

        public ObservableCollection<Meds> MedsIVSearchDetails
        {
            get { return medsIVSearchDetails; }
            set
            {
                medsIVSearchDetails = value;
                RaisePropertyChanged("MedsIVSearchDetails");
            }
        }

        public ObservableCollection<object> MedsIVDetails
        {
            get { return medsIVDetails; }
            set
            {
                medsIVDetails = value;
                RaisePropertyChanged("MedsIVDetails");
            }
        }

        public string IVRouteLabel
        {
            get { return ivRouteLabel; }
            set
            {
                ivRouteLabel = value;
                RaisePropertyChanged("IVRouteLabel");
            }
        }

        public string IVRouteToggleLabel
        {
            get { return ivRouteToggleLabel; }
            set
            {
                ivRouteToggleLabel = value;
                RaisePropertyChanged("IVRouteToggleLabel");
            }
        }

        public bool IsCheckedYes
        {
            get { return isCheckedYes; }
            set
            {
                isCheckedYes = value;
                RaisePropertyChanged("IsCheckedYes");
            }
        }

        public bool IsCheckedNo
        {
            get { return isCheckedNo; }
            set
            {
                isCheckedNo = value;
                RaisePropertyChanged("IsCheckedNo");
            }
        }

        /// <summary>
        /// The five commands are plain auto-properties that raise no notification, so they need
        /// assigning before the view binds.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand SearchCommand { get; set; }

        public ICommand ToggleCommand { get; set; }

        public ICommand DripCommand { get; set; }
    }
}
