using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Intra-aortic balloon pump maintenance window of the critical care procedure; its row and
    /// lookups are in the Tables and Lookups bags.
    /// </summary>
    public class IabpMaintenanceViewModel : BaseViewModel<IIabpMaintenanceView>
    {
        public IabpMaintenanceViewModel(IIabpMaintenanceView view) : base(view)
        {
        }
    }
}
