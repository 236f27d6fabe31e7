using System.Windows.Input;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Billing details window of the billing section; its rows and lookups are in the Tables and
    /// Lookups bags.
    /// </summary>
    public class PatientBillingDetailsViewModel : BaseViewModel<IPatientBillingDetailsView>
    {
        public PatientBillingDetailsViewModel(IPatientBillingDetailsView view) : base(view)
        {
        }

        public ICommand SaveCommand { get; set; }

        public ICommand CancelCommand { get; set; }
    }
}
