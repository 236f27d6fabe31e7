/*
 * Holds the e-mail popup's view and two commands; the constructor passes the view to the base
 * class, and both commands stay null until something assigns them.
 */
using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// E-mail address popup of the patient details.
    /// </summary>
    public class EmailInformationViewModel : BaseViewModel<IEmailInformationView>
    {
        public EmailInformationViewModel(IEmailInformationView view) : base(view)
        {
        }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
