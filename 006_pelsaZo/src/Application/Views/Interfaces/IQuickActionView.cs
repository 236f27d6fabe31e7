using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// the interface for the pediatric quick action view model
    /// </summary>
    public interface IQuickActionView : IView
    {
        /// <summary>
        /// Updates the view with the weights calulated
        /// </summary>
        /// <param name="model">Quick action View model containing the details of the pediatric data</param>
        void UpdateView(QuickActionViewModel model);
    }
}
