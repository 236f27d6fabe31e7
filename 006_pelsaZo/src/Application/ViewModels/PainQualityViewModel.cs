/*
 * Binds an IPainQualityView to a view model that adds nothing to its base class.
 */
using pelsaZo.Framework;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    public class PainQualityViewModel : BaseViewModel<IPainQualityView>
    {
        public PainQualityViewModel(IPainQualityView view): base(view)
        {

        }
    }
}
