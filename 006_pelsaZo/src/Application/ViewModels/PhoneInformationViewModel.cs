/*
 * View model of the phone number popup; it passes its view to the base class and exposes save and
 * cancel commands for others to set.
 */
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Phone number popup of the patient details.
    /// </summary>
    public class PhoneInformationViewModel : BaseViewModel<IPhoneInformationView>
    {
        public PhoneInformationViewModel(IPhoneInformationView view) : base(view)
        {
        }

        /// <summary>
        /// Null until a caller assigns it, since nothing here sets it.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
