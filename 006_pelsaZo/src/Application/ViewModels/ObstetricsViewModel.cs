
namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Obstetrics section of the chart (secondary survey); its rows and lookups are in the Tables
    /// and Lookups bags.
    /// </summary>
    public class ObstetricsViewModel : BaseViewModel
    {
    }
}
