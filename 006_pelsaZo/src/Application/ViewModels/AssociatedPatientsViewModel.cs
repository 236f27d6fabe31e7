/*
 * Holds the state a view binds to for a list of patients: the collection, the chosen item and four
 * commands that are assigned from outside. Patients and SelectedPatient announce each change by
 * name, but the commands do not.
 */
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class AssociatedPatientsViewModel : BaseViewModel
    {
        #region Commands
        
        public ICommand NewPatient { set; get; }
        public ICommand RemovePatient { set; get; }
        public ICommand FocusPatient { set; get; }
        public ICommand MouseDoubleClickCommand { set; get; }
        #endregion
        #region Properties

        private LookupValue selectedPatient;
        /// <summary>
        /// Stays null until Patients is assigned, because no constructor creates it.
        /// </summary>
        private ObservableCollection<LookupValue> patients;

        public LookupValue SelectedPatient
        {
            get { return selectedPatient; }
            set
            {
                selectedPatient = value;
                RaisePropertyChanged("SelectedPatient");
            }
        }

        public ObservableCollection<LookupValue> Patients
        {
            get { return patients; }
            set
            {
                patients = value;
                RaisePropertyChanged("Patients");
            }
        }

        #endregion

    }
}
