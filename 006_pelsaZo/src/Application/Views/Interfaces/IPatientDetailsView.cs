using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Patient Details window; its callers use only the IView members.
    /// </summary>
    public interface IPatientDetailsView : IView
    {
    }
}
