using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Service Setting window; its callers use only the IView members.
    /// </summary>
    public interface IServiceSettingView : IView
    {
    }
}
