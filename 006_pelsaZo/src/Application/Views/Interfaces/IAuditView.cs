using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Audit window; its callers use only the IView members.
    /// </summary>
    public interface IAuditView : IView
    {
    }
}
