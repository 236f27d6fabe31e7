using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Vitals window; its callers use only the IView members.
    /// </summary>
    public interface IVitalsView : IView
    {
    }
}
