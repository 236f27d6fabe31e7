/*
 * Holds the bindable state of the other patient information section. Each of the immunization and
 * physician grids has its own list, selected row, and new, open, delete and double-click commands;
 * the section also has an enabled flag and the reason visibility flag. The two grids are kept
 * apart, and replacing a list does not clear that grid's selection, which stays as last set.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Other patient information section of the chart: immunizations and physicians with their
    /// commands, and the immunization status reason.
    /// </summary>
    public class OtherPatientInfoViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the immunization rows; SelectedImmunization is the row chosen in this grid.
        /// </summary>
        private ObservableCollection<OtherPatientInfoImmunization> patientDetails;
        private OtherPatientInfoImmunization selectedImmunization;
        private ObservableCollection<OtherPatientInfoPhysician> physicianDetails;
        private OtherPatientInfoPhysician selectedPhysician;
        private bool isEnabled;
        /// <summary>
        /// Starts false, so the reason field stays hidden until the flag is set.
        /// </summary>
        private bool _isvisiblereason;

        public ObservableCollection<OtherPatientInfoImmunization> PatientDetails
        {
            get { return patientDetails; }
            set
            {
                patientDetails = value;
                RaisePropertyChanged("PatientDetails");
            }
        }

        public OtherPatientInfoImmunization SelectedImmunization
        {
            get { return selectedImmunization; }
            set
            {
                selectedImmunization = value;
                RaisePropertyChanged("SelectedImmunization");
            }
        }

        public ObservableCollection<OtherPatientInfoPhysician> PhysicianDetails
        {
            get { return physicianDetails; }
            set
            {
                physicianDetails = value;
                RaisePropertyChanged("PhysicianDetails");
            }
        }

        public OtherPatientInfoPhysician SelectedPhysician
        {
            get { return selectedPhysician; }
            set
            {
                selectedPhysician = value;
                RaisePropertyChanged("SelectedPhysician");
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// True while the immunization status asks for the reason it is incomplete.
        /// </summary>
        public bool ISVISIBLEREASON
        {
            get { return _isvisiblereason; }
            set
            {
                _isvisiblereason = value;
                RaisePropertyChanged("ISVISIBLEREASON");
            }
        }

        /// <summary>
        /// The four immunization commands and the four physician commands below are separate
        /// properties. Each must be assigned, and none raises a change notification.
        /// </summary>
        public ICommand NewImmunizationCommand { get; set; }

        public ICommand OpenEditImmunizationCommand { get; set; }

        public ICommand DeleteImmunizationCommand { get; set; }

        public ICommand MouseDoubleClickCommand { get; set; }

        public ICommand NewPhysicianCommand { get; set; }

        public ICommand OpenEditPhysicianCommand { get; set; }

        public ICommand DeletePhysicianCommand { get; set; }

        public ICommand MouseDoubleClickCommandPhysician { get; set; }
    }
}
