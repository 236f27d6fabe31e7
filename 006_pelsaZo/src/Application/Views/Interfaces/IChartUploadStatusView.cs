using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Chart Upload Status window; its callers use only the IView members.
    /// </summary>
    public interface IChartUploadStatusView : IView
    {
    }
}
