using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Other Ems window; its callers use only the IView members.
    /// </summary>
    public interface IOtherEmsView : IView
    {
    }
}
