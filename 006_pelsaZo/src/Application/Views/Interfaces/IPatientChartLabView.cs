using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Patient Chart Lab window; its callers use only the IView members.
    /// </summary>
    public interface IPatientChartLabView : IView
    {
    }
}
