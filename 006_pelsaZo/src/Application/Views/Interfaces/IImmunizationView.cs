using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Immunization window; its callers use only the IView members.
    /// </summary>
    public interface IImmunizationView : IView
    {
    }
}
