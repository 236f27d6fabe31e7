using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Ekg Import Attachment window; its callers use only the IView members.
    /// </summary>
    public interface IEkgImportAttachmentView : IView
    {
    }
}
