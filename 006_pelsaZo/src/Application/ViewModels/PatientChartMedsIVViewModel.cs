/*
 * Three parallel grids share one row type. Each grid has its own list, selected row, enumerable
 * selection and four commands (new, open, delete, double-click). While nothing is assigned, the
 * enumerable getters build a fresh zero- or one-item sequence from the single selection each time
 * they are read. The setters on the lists, selections and flags raise a change notification; the
 * enumerables and commands do not.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Prior-to-arrival medications, IVs and blood products section of the chart: the three lists,
    /// their selections and the commands that add, open and delete entries. Open and delete act on one
    /// selected row; a view that binds the grids' selected items sets the Selected...Enumerable lists,
    /// otherwise they follow the single selection.
    /// </summary>
    public class PatientChartMedsIVViewModel : BaseViewModel
    {
        /// <summary>
        /// All three lists start null and share one row type, so a row's list, not its type, tells
        /// which grid it belongs to.
        /// </summary>
        private ObservableCollection<PatientChartMedsIV> collectionIV;
        private ObservableCollection<PatientChartMedsIV> collectionMeds;
        private ObservableCollection<PatientChartMedsIV> collectionBloodProductAdmin;
        private PatientChartMedsIV selectedPatientChartIV;
        private PatientChartMedsIV selectedPatientChartMeds;
        private PatientChartMedsIV selectedBloodProducts;
        /// <summary>
        /// The four visibility flags start false, so their columns stay hidden until set.
        /// </summary>
        private bool isDoseUnitVisible;
        private bool isPerformedByVisible;
        private bool isOutcomeVisible;
        private bool isBloodAdminVisible;

        public ObservableCollection<PatientChartMedsIV> CollectionIV
        {
            get { return collectionIV; }
            set
            {
                collectionIV = value;
                RaisePropertyChanged("CollectionIV");
            }
        }

        public ObservableCollection<PatientChartMedsIV> CollectionMeds
        {
            get { return collectionMeds; }
            set
            {
                collectionMeds = value;
                RaisePropertyChanged("CollectionMeds");
            }
        }

        public ObservableCollection<PatientChartMedsIV> CollectionBloodProductAdmin
        {
            get { return collectionBloodProductAdmin; }
            set
            {
                collectionBloodProductAdmin = value;
                RaisePropertyChanged("CollectionBloodProductAdmin");
            }
        }

        public PatientChartMedsIV SelectedPatientChartIV
        {
            get { return selectedPatientChartIV; }
            set
            {
                selectedPatientChartIV = value;
                RaisePropertyChanged("SelectedPatientChartIV");
            }
        }

        public PatientChartMedsIV SelectedPatientChartMeds
        {
            get { return selectedPatientChartMeds; }
            set
            {
                selectedPatientChartMeds = value;
                RaisePropertyChanged("SelectedPatientChartMeds");
            }
        }

        public PatientChartMedsIV SelectedBloodProducts
        {
            get { return selectedBloodProducts; }
            set
            {
                selectedBloodProducts = value;
                RaisePropertyChanged("SelectedBloodProducts");
            }
        }

        public bool IsDoseUnitVisible
        {
            get { return isDoseUnitVisible; }
            set
            {
                isDoseUnitVisible = value;
                RaisePropertyChanged("IsDoseUnitVisible");
            }
        }

        public bool IsPerformedByVisible
        {
            get { return isPerformedByVisible; }
            set
            {
                isPerformedByVisible = value;
                RaisePropertyChanged("IsPerformedByVisible");
            }
        }

        public bool IsOutcomeVisible
        {
            get { return isOutcomeVisible; }
            set
            {
                isOutcomeVisible = value;
                RaisePropertyChanged("IsOutcomeVisible");
            }
        }

        public bool IsBloodAdminVisible
        {
            get { return isBloodAdminVisible; }
            set
            {
                isBloodAdminVisible = value;
                RaisePropertyChanged("IsBloodAdminVisible");
            }
        }

        /// <summary>
        /// Each grid has four commands. All are plain auto-properties that must be assigned before
        /// the view binds, since a later assignment raises no notification.
        /// </summary>
        public ICommand NewIVPatientChartCommand { get; set; }

        public ICommand OpenIVPatientChartCommand { get; set; }

        public ICommand DeleteIVPatientChartCommand { get; set; }

        public ICommand MouseDoubleClickCommand { get; set; }

        public ICommand NewMedsPatientChartCommand { get; set; }

        public ICommand OpenMedsPatientChartCommand { get; set; }

        public ICommand DeleteMedsPatientChartCommand { get; set; }

        public ICommand MouseDoubleMedsClickCommand { get; set; }

        public ICommand NewBloodProductAdminPtaCommand { get; set; }

        public ICommand OpenBloodProductAdminPtaCommand { get; set; }

        public ICommand DeleteBloodProductAdminPtaCommand { get; set; }

        public ICommand MouseDoubleBloodProductClickCommand { get; set; }

        /// <summary>
        /// Once assigned, a sequence is kept until it is replaced, even after the single selection
        /// changes; assigning null brings back the fallback to the single selection.
        /// </summary>
        private IEnumerable<object> selectedPatientChartIVEnumerable;
        private IEnumerable<object> selectedPatientChartMedsEnumerable;
        private IEnumerable<object> selectedBloodProductAdminEnumerable;

        public IEnumerable<object> SelectedPatientChartIVEnumerable
        {
            // Example: with nothing assigned and SelectedPatientChartIV holding row R, the getter
            // returns a new one-item sequence containing R; with no selection it returns an empty
            // one. Setting a selection does not announce this property, so a binding to it
            // refreshes only when it reads again.
            get { return selectedPatientChartIVEnumerable ?? Selection(SelectedPatientChartIV); }
            set { selectedPatientChartIVEnumerable = value; }
        }

        public IEnumerable<object> SelectedPatientChartMedsEnumerable
        {
            get { return selectedPatientChartMedsEnumerable ?? Selection(SelectedPatientChartMeds); }
            set { selectedPatientChartMedsEnumerable = value; }
        }

        public IEnumerable<object> SelectedBloodProductAdminEnumerable
        {
            get { return selectedBloodProductAdminEnumerable ?? Selection(SelectedBloodProducts); }
            set { selectedBloodProductAdminEnumerable = value; }
        }

        /// <summary>
        /// Wraps one selection as a sequence, so open and delete can iterate their targets the same
        /// way for one row or many. Null gives an empty sequence; anything else gives a new
        /// one-element array.
        /// </summary>
        private static IEnumerable<object> Selection(object selected)
        {
            // Enumerable.Empty returns a shared empty sequence, so no array is allocated when
            // nothing is selected.
            return selected == null ? Enumerable.Empty<object>() : new[] { selected };
        }
    }
}
