using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Phone Information window; its callers use only the IView members.
    /// </summary>
    public interface IPhoneInformationView : IView
    {
    }
}
