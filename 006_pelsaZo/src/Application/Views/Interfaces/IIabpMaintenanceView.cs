using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Iabp Maintenance window; its callers use only the IView members.
    /// </summary>
    public interface IIabpMaintenanceView : IView
    {
    }
}
