
namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Drains and tubes section of the chart.
    /// </summary>
    public class DrainsTubesViewModel : BaseViewModel
    {
        private bool isCappedCheck;

        public bool IsCappedCheck
        {
            get { return isCappedCheck; }
            set
            {
                isCappedCheck = value;
                RaisePropertyChanged("IsCappedCheck");
            }
        }
    }
}
