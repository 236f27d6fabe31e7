using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Email Information window; its callers use only the IView members.
    /// </summary>
    public interface IEmailInformationView : IView
    {
    }
}
