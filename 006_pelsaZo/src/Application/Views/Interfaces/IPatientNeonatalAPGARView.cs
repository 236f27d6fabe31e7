using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Patient Neonatal APGAR window; its callers use only the IView members.
    /// </summary>
    public interface IPatientNeonatalAPGARView : IView
    {
    }
}
