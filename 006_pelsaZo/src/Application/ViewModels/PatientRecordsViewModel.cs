using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Domain;
using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Patient records tab of the home screen: the local charts with their check marks and the
    /// open, delete, print, reverse-trip and upload commands. IsSelected checks or clears every chart.
    /// </summary>
    public class PatientRecordsViewModel : ViewModel
    {
        private HomeViewModel baseModel;
        private ObservableCollection<Chart> charts;
        private Chart selectedChart;
        private bool isSelected;
        private bool isOpenButtonEnabled;

        /// <summary>
        /// The home screen that hosts this tab; its window is used for dispatching.
        /// </summary>
        public HomeViewModel BaseModel
        {
            get { return baseModel; }
            set
            {
                baseModel = value;
                RaisePropertyChanged("BaseModel");
            }
        }

        public ObservableCollection<Chart> Charts
        {
            get { return charts; }
            set
            {
                charts = value;
                RaisePropertyChanged("Charts");
            }
        }

        public Chart SelectedChart
        {
            get { return selectedChart; }
            set
            {
                selectedChart = value;
                RaisePropertyChanged("SelectedChart");
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsOpenButtonEnabled
        {
            get { return isOpenButtonEnabled; }
            set
            {
                isOpenButtonEnabled = value;
                RaisePropertyChanged("IsOpenButtonEnabled");
            }
        }

        public ICommand OpenCommand { get; set; }

        public ICommand DeleteCommand { get; set; }

        public ICommand PrintCommand { get; set; }

        public ICommand ReverseTripCommand { get; set; }

        public ICommand UploadCommand { get; set; }

        public ICommand DoubleClickCommand { get; set; }

        public ICommand OpenMessageCommand { get; set; }

        public ICommand UploadCommandSSo { get; set; }
    }
}
