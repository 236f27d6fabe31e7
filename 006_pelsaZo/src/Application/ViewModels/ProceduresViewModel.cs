/*
 * Holds the procedure currently chosen in a list and raises a change notice whenever it is
 * replaced, so bound views can react.
 */
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    public class ProceduresViewModel : BaseViewModel
    {
        private LookupValue selectedProcedure;
        public LookupValue SelectedProcedure
        {
            get
            {
                return selectedProcedure;
            }
            set
            {
                selectedProcedure = value;
                RaisePropertyChanged("SelectedProcedure");
            }
        }
    }
}
