using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The NPP history window; its callers use only the IView members.
    /// </summary>
    public interface INPPHistoryView : IView
    {
    }
}
