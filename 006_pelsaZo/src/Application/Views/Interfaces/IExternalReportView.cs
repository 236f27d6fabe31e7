using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The External Report window; its callers use only the IView members.
    /// </summary>
    public interface IExternalReportView : IView
    {
    }
}
