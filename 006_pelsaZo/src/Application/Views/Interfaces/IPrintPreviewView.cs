using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Print Preview window; its callers use only the IView members.
    /// </summary>
    public interface IPrintPreviewView : IView
    {
    }
}
