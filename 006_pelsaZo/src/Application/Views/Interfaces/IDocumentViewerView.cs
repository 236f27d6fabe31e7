using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Document Viewer window; its callers use only the IView members.
    /// </summary>
    public interface IDocumentViewerView : IView
    {
    }
}
