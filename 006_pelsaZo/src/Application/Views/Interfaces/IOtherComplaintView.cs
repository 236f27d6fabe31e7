using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Other Complaint window; its callers use only the IView members.
    /// </summary>
    public interface IOtherComplaintView : IView
    {
    }
}
