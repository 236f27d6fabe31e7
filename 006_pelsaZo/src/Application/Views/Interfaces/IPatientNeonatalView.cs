using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Patient Neonatal window; its callers use only the IView members.
    /// </summary>
    public interface IPatientNeonatalView : IView
    {
    }
}
