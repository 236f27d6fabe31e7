using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Prior-to-arrival lab entry window of the labs section; its row and lookups are in the Tables
    /// and Lookups bags.
    /// </summary>
    public class PatientChartLabViewModel : BaseViewModel<IPatientChartLabView>
    {
        public PatientChartLabViewModel(IPatientChartLabView view) : base(view)
        {
        }
    }
}
