using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Neonatal details window of the patient information; its rows and lookups are in the Tables
    /// and Lookups bags.
    /// </summary>
    public class PatientNeonatalViewModel : BaseViewModel<IPatientNeonatalView>
    {
        public PatientNeonatalViewModel(IPatientNeonatalView view) : base(view)
        {
        }
    }
}
