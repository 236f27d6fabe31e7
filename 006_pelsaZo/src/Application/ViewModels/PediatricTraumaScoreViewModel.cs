using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Pediatric trauma score window of the vitals; its rows and lookups are in the Tables and
    /// Lookups bags.
    /// </summary>
    public class PediatricTraumaScoreViewModel : BaseViewModel<IPediatricTraumaScoreView>
    {
        public PediatricTraumaScoreViewModel(IPediatricTraumaScoreView view) : base(view)
        {
        }
    }
}
