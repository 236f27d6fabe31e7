/*
 * Chart page view model that takes all its behaviour from DynamicModel.
 */
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    public class ChartPageViewModel : DynamicModel
    {
        public ChartPageViewModel()
        {
        }
    }
}
