using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The PMHX, medications and allergy search window; its callers use only the IView members.
    /// </summary>
    public interface IPMHXMedsAllergySearchView : IView
    {
    }
}
