using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Physician window; its callers use only the IView members.
    /// </summary>
    public interface IPhysicianView : IView
    {
    }
}
