using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Pain scale window of the vitals; its rows and lookups are in the Tables and Lookups bags.
    /// </summary>
    public class PainScaleViewModel : BaseViewModel<IPainScaleView>
    {
        public PainScaleViewModel(IPainScaleView view) : base(view)
        {
        }
    }
}
