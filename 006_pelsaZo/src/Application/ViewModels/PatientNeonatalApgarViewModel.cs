using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Neonatal APGAR score window of the patient information; its rows and lookups are in the
    /// Tables and Lookups bags.
    /// </summary>
    public class PatientNeonatalApgarViewModel : BaseViewModel<IPatientNeonatalAPGARView>
    {
        public PatientNeonatalApgarViewModel(IPatientNeonatalAPGARView view) : base(view)
        {
        }
    }
}
