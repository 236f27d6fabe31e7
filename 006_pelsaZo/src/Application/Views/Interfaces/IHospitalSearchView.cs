using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Hospital Search window; its callers use only the IView members.
    /// </summary>
    public interface IHospitalSearchView : IView
    {
    }
}
