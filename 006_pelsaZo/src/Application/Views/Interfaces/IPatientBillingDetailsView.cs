using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Patient Billing Details window; its callers use only the IView members.
    /// </summary>
    public interface IPatientBillingDetailsView : IView
    {
    }
}
