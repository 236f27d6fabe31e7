using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Patient Chart IV window; its callers use only the IView members.
    /// </summary>
    public interface IPatientChartIVView : IView
    {
    }
}
