using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Sedation window; its callers use only the IView members.
    /// </summary>
    public interface ISedationView : IView
    {
    }
}
