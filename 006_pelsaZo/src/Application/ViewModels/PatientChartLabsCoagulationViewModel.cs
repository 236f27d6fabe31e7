
namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Coagulation labs page of the chart; its rows and lookups are in the Tables and Lookups bags.
    /// </summary>
    public class PatientChartLabsCoagulationViewModel : BaseViewModel
    {
    }
}
