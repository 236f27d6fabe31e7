/*
 * Holds bindable state for an injury assessment screen: an assessment list, its groups, a detail
 * list, the selected group and assessment, and visibility and selection flags. Each collection and
 * selection setter stores the value and then raises a change notification under the property's own
 * name. These notifications report that a collection was replaced; edits inside an existing
 * collection are reported by the collection itself. The five commands and TotalAssessments are
 * plain auto-properties that raise nothing. Setting SelectedInjuryAssessmentGroup does not change
 * InjuryAssessmentDetails anywhere in this class.
 */
using pelsaZo.Domain;
using pelsaZo.Framework;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    public class InjuryAssessmentViewModel : ViewModel
    {
        private ObservableCollection<InjuryAssessment> injuryAssessments;
        private ObservableCollection<InjuryAssessmentGroups> injuryAssessmentsGroups;
        private ObservableCollection<InjuryAssessment> injuryAssessmentDetails;
        private InjuryAssessmentGroups selectedInjuryAssessmentGroup;
        private InjuryAssessment selectedInjuryAssessment;

        public ICommand NewAssessmentCommand { get; set; }
        public ICommand AddEditAssessmentCommand { get; set; }
        public ICommand DeleteAssessmentCommand { get; set; }
        public ICommand CopyAssessmentCommand { get; set; }
        public ICommand DoubleClickCommand { get; set; }
        /// <summary>
        /// Raises no notification, so a bound count keeps showing whatever value was present when
        /// the binding last read it.
        /// </summary>
        public int TotalAssessments { get; set; }
        public ObservableCollection<InjuryAssessment> InjuryAssessments
        {
            get { return injuryAssessments; }
            set
            {
                injuryAssessments = value;
                RaisePropertyChanged("InjuryAssessments");
            }
        }

        public ObservableCollection<InjuryAssessmentGroups> InjuryAssessmentsGroups
        {
            get { return injuryAssessmentsGroups; }
            set
            {
                injuryAssessmentsGroups = value;
                RaisePropertyChanged("InjuryAssessmentsGroups");
            }
        }

        public ObservableCollection<InjuryAssessment> InjuryAssessmentDetails
        {
            get { return injuryAssessmentDetails; }
            set
            {
                injuryAssessmentDetails = value;
                RaisePropertyChanged("InjuryAssessmentDetails");
            }
        }

        public InjuryAssessmentGroups SelectedInjuryAssessmentGroup
        {
            get { return selectedInjuryAssessmentGroup; }
            set
            {
                selectedInjuryAssessmentGroup = value;
                RaisePropertyChanged("SelectedInjuryAssessmentGroup");
            }
        }

        public InjuryAssessment SelectedInjuryAssessment
        {
            get { return selectedInjuryAssessment; }
            set
            {
                selectedInjuryAssessment = value;
                RaisePropertyChanged("SelectedInjuryAssessment");
            }
        }


        bool isSelected;
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                // The notification name comes from the StringDeclarations constant rather than a
                // literal, so a binding updates only if its path matches that constant's value.
                RaisePropertyChanged(StringDeclarations.IsSelected);
            }
        }


        private bool isPrnegativeApplied;
        private bool isAssessmentVisible;

        /// <summary>
        /// Same name and store-then-notify pattern as the flag in SkinViewModel, but the two
        /// classes hold separate fields.
        /// </summary>
        public bool IsPRNEGATIVEApplied
        {
            get { return isPrnegativeApplied; }
            set
            {
                isPrnegativeApplied = value;
                RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }
        public bool IsAssessmentVisible
        {
            get { return isAssessmentVisible; }
            set
            {
                isAssessmentVisible = value;
                RaisePropertyChanged("IsAssessmentVisible");
            }
        }
    }
}
