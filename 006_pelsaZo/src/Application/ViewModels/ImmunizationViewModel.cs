using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Immunization popup of the other patient information section.
    /// </summary>
    public class ImmunizationViewModel : BaseViewModel<IImmunizationView>
    {
        private bool isOtherImmunizationEnable;

        public ImmunizationViewModel(IImmunizationView view) : base(view)
        {
        }

        /// <summary>
        /// True while the immunization chosen is "other", whose name is then typed.
        /// </summary>
        public bool IsOtherImmunizationEnable
        {
            get { return isOtherImmunizationEnable; }
            set
            {
                isOtherImmunizationEnable = value;
                RaisePropertyChanged("IsOtherImmunizationEnable");
            }
        }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
