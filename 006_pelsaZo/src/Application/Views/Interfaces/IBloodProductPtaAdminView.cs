using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Blood Product Pta Admin window; its callers use only the IView members.
    /// </summary>
    public interface IBloodProductPtaAdminView : IView
    {
    }
}
