using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Medication Search window; its callers use only the IView members.
    /// </summary>
    public interface IMedicationSearchView : IView
    {
    }
}
