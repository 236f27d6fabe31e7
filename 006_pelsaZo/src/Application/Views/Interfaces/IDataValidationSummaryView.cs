using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// The Data Validation Summary window; its callers use only the IView members.
    /// </summary>
    public interface IDataValidationSummaryView : IView
    {
    }
}
