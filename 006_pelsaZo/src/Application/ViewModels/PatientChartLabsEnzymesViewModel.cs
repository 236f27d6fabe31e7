
namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Cardiac enzymes labs page of the chart; its rows and lookups are in the Tables and Lookups
    /// bags.
    /// </summary>
    public class PatientChartLabsEnzymesViewModel : BaseViewModel
    {
    }
}
