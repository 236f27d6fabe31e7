/*
 * Holds the bindable state for a follow-up screen: lists of comment and external report records
 * with their current selections, commands for creating, opening, deleting and searching, and the
 * text, visibility and enablement values for trauma registry and patient identification fields.
 * The class has no logic of its own, so every value is assigned by outside code and read back by
 * bindings. Most data setters raise a change notification under their own name on every
 * assignment, with no equality check. Command setters raise none, so commands must be assigned
 * before a view binds to them. Collections stay null until assigned.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Domain;
using pelsaZo.Database;
using pelsaZo.Application.Views;
using pelsaZo.Common;
using System.Collections.Generic;
using meldaRel;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Derives its change notification from BaseViewModel through RaisePropertyChanged. There is no
    /// constructor, so every field keeps its default until a caller sets the matching property.
    /// </summary>
    public class FollowupViewModel : BaseViewModel
    {
        #region "Private Variables"
        /// <summary>
        /// Backing list for CollectionCommentData. It stays null until a whole collection is
        /// assigned, so anything that enumerates it first must allow for null.
        /// </summary>
        ObservableCollection<FollowupCommentData> _collectionCommentData = null;
        /// <summary>
        /// Backing list for CollectionExternalReportData, null until assigned, the same as the
        /// comment list.
        /// </summary>
        ObservableCollection<ExternalReportData> _collectionExternalReportData = null;
        /// <summary>
        /// Command fields start null and have no notifying setter, so a control that bound while
        /// one was null keeps that null even after a command is assigned later.
        /// </summary>
        ICommand _newExtRptCommand = null;
        ICommand _newCmtCommand = null;
        ICommand _openExtRptCommand = null;
        ICommand _mouseDoubleClickCommand = null;
        ICommand _mouseDoubleClickCmtCommand = null;
        /// <summary>
        /// Single-item selections are held apart from the untyped multi-item selections further
        /// down; nothing here keeps the two in step.
        /// </summary>
        ExternalReportData _selectedExternalReportData = null;
        FollowupCommentData _selectedCommentData = null;
        /// <summary>
        /// Kept separately from _selectedCommentData, and no code here links the two comment
        /// selections, so each must be set on its own.
        /// </summary>
        FollowupCommentData _selectedFollowupCommentData = null;
        ICommand _deleteExtRptCommand = null;
        ICommand _deleteCommentCommand = null;        
        ICommand _openCommentCommand = null;
        /// <summary>
        /// Typed as IEnumerable&lt;object&gt;, so consumers have to cast each item to
        /// ExternalReportData or FollowupCommentData themselves.
        /// </summary>
        IEnumerable<object> _selectedExternalReportEnumerable = null;
        IEnumerable<object> _selectedCommentEnumerable = null;
        #region "National Trauma Registry"
        /// <summary>
        /// These search commands, like the ones above, are reached only through setters that raise
        /// no notification.
        /// </summary>
        ICommand _searchCauseOfInjury=null;
        ICommand _searchEDProcedure=null;
        ICommand _searchHospProcedure=null;
        ICommand _searchDiagnosis = null;
        ICommand _searchHospDiagnosis = null;
        /// <summary>
        /// Each search area pairs a results list with a chosen-details list and a text value. For
        /// cause of injury the results list, the codes list and the chosen list are three separate
        /// instances.
        /// </summary>
        ObservableCollection<PMHX> _searchCauseofInjuryDetails;
        ObservableCollection<PMHX> _searchCauseofInjuryCodesDetails;
        ObservableCollection<PMHX> _causeofInjuryDetails;        
        string _causeOfInjuryText;
        string _primaryDignosisText;
        string _secondaryDignosisText;
        /// <summary>
        /// Explicitly false, which is also the default for a bool, so the visibility starts off
        /// either way.
        /// </summary>
        bool _isRetiredInfoVisible = false;
        string _prid;
        string _patientName;
        string _dispatchId;
        string _dispatchIdLabel;
        string _localId;
        string _localIdLabel;
        string _injuryCause;
        bool _isICDVisible;
        bool _isPrimaryInjuryVisible;
        bool _isPrimaryDignosisVisible = false;
        bool _isDignosisVisible = false;
        /// <summary>
        /// Nullable, so each of these three has a third state, null, which it keeps until a value
        /// is assigned.
        /// </summary>
        private bool? _isAdmissionDtDisabled;
        private bool? _isDischargeDtDisabled;
        private bool? _isAdmissionETDtDisabled;       
        string _vehicalMakeText;
        string _vehicalModelText;
        ICommand _searchPrimaryDignosis;
        ICommand _searchCommandMake;
        ICommand _searchCommandModel;
        /// <summary>
        /// Diagnosis lists: search results, primary, secondary and a combined list, each replaced
        /// as a whole through its property.
        /// </summary>
        ObservableCollection<PMHX> _dignosisSearchDetails;
        ObservableCollection<PMHX> _primaryDignosis;
        ObservableCollection<PMHX> _secondaryDignosis;
        ObservableCollection<PMHX> _allDignosis;
        private bool _isControlEnable;
        private bool _isTraigeVisble;
        private bool _isTraumaCodeVisible;
        private bool _isILResVisible;
        private bool _isMortalityNumberEnable;
        /// <summary>
        /// These backing fields have no underscore prefix, unlike the rest, but they are used the
        /// same way through the properties below.
        /// </summary>
        private ObservableCollection<PMHX> searchHospitalProcedureDetails;
        private ObservableCollection<PMHX> searchHospitalDiagnosisDetails;
        private ObservableCollection<PMHX> hospitalProcedureDetails;
        private ObservableCollection<PMHX> hospitalDiagnosisDetails;
        private string hospitalProcedureText;
        private ObservableCollection<PMHX> searchEDProcedureDetails;
        private ObservableCollection<PMHX> eDProcedureDetails;
        private string eDProcedureText;
        private ObservableCollection<PMHX> diagnosisDetails;
        private ObservableCollection<PMHX> searchDiagnosisCodesDetails;
        private string diagnosisText;
        private string hospDiagnosisText;
        #endregion
        #endregion "Private Variables"

        #region "Public Properties"
        #region "NPPED"
        /// <summary>
        /// Plain get and set with no notification, like every command property in this class.
        /// </summary>
        public ICommand SearchPrimaryDignosis
        {
            get { return _searchPrimaryDignosis; }
            set { _searchPrimaryDignosis = value; }
        }
        public ICommand SearchCommandMake
        {
            get { return _searchCommandMake; }
            set { _searchCommandMake = value; }
        }
       
        public ICommand SearchCommandModel
        {
            get { return _searchCommandModel; }
            set { _searchCommandModel = value; }
        }

        public string PrimaryDignosisText
        {
            get { return _primaryDignosisText; }
            // Raises the notification after storing the value, so a listener that reads the
            // property back sees the new text.
            set { _primaryDignosisText = value; RaisePropertyChanged("PrimaryDignosisText"); }
        }
        public bool IsRetiredInfoVisible
        {
            get { return _isRetiredInfoVisible; }
            set { _isRetiredInfoVisible = value; RaisePropertyChanged("IsRetiredInfoVisible"); }
        }
        public string SecondaryDignosisText
        {
            get { return _secondaryDignosisText; }
            set { _secondaryDignosisText = value; RaisePropertyChanged("SecondaryDignosisText"); }
        }
        /// <summary>
        /// Reading returns the stored nullable value as it is, including null if it was never set.
        /// </summary>
        public bool? IsAdmissionDtDisabled
        {
            get { return _isAdmissionDtDisabled; }
            set
            {
                _isAdmissionDtDisabled = value;


                // Notifies under the name IsAdmissionEnabled rather than this property's own name,
                // so listeners keyed on IsAdmissionEnabled are told about the change, while a
                // binding keyed on IsAdmissionDtDisabled receives no notification from this
                // setter.
                RaisePropertyChanged("IsAdmissionEnabled");
            }
        }
        public bool? IsDischargeDtDisabled
        {
            get { return _isDischargeDtDisabled; }
            set
            {
                _isDischargeDtDisabled = value;


                // Uses the same pattern as the admission value: the notification goes out under
                // IsDischargeEnabled, not under IsDischargeDtDisabled.
                RaisePropertyChanged("IsDischargeEnabled");
            }
        }
        public bool? IsAdmissionETDtDisabled
        {
            get { return _isAdmissionETDtDisabled; }
            set
            {
                _isAdmissionETDtDisabled = value;
                // Again notifies under a different name, IsAdmissionETEnabled, so only listeners
                // keyed on that name refresh.
                RaisePropertyChanged("IsAdmissionETEnabled");
            }
        }

        /// <summary>
        /// Both the property name and the raised name use the ISICDVisible casing, and a binding
        /// path has to match that exactly.
        /// </summary>
        public bool ISICDVisible
        {
            get { return _isICDVisible; }
            set { _isICDVisible = value; RaisePropertyChanged("ISICDVisible"); }
        }

        public bool ISPrimaryInjuryVisible
        {
            get { return _isPrimaryInjuryVisible; }
            set { _isPrimaryInjuryVisible = value; RaisePropertyChanged("ISPrimaryInjuryVisible"); }
        }

        public string VehicalModelText
        {
            get { return _vehicalModelText; }
            set { _vehicalModelText = value; RaisePropertyChanged("VehicalModelText"); }
        }
      public string VehicalMakeText
        {
            get { return _vehicalMakeText; }
                set { _vehicalMakeText = value; RaisePropertyChanged("VehicalMakeText"); }
        }
        /// <summary>
        /// Identification values are plain strings with no format checks; any value, including null
        /// or empty, is stored and announced.
        /// </summary>
        public string PRID
        {
            get { return _prid; }
            set { _prid = value; RaisePropertyChanged("PRID"); }
        }

        public string PatientName
        {
            get { return _patientName; }
            set { _patientName = value; RaisePropertyChanged("PatientName"); }
        }

        public string DispatchID
        {
            get { return _dispatchId; }
            set { _dispatchId = value; RaisePropertyChanged("DispatchID"); }
        }

        /// <summary>
        /// The label is held apart from the value, so a caller has to set both DispatchIDLabel and
        /// DispatchID for the view to show a complete pair.
        /// </summary>
        public string DispatchIDLabel
        {
            get { return _dispatchIdLabel; }
            set { _dispatchIdLabel = value; RaisePropertyChanged("DispatchIDLabel"); }
        }

        public string LocalID
        {
            get { return _localId; }
            set { _localId = value; RaisePropertyChanged("LocalID"); }
        }

        public string LocalIDLabel
        {
            get { return _localIdLabel; }
            set { _localIdLabel = value; RaisePropertyChanged("LocalIDLabel"); }
        }
        #endregion "NPPED"

        #region "Comments"
        /// <summary>
        /// Comment commands are set from outside and never replaced here; a binding reads whatever
        /// instance was stored when it first looked.
        /// </summary>
        public ICommand NewCmtCommand
        {
            get { return _newCmtCommand; }
            set { _newCmtCommand = value; }
        }

        public ICommand MouseDoubleClickCmtCommand
        {
            get { return _mouseDoubleClickCmtCommand; }
            set { _mouseDoubleClickCmtCommand = value; }
        }

        public ICommand DeleteCommentCommand
        {
            get { return _deleteCommentCommand; }
            set { _deleteCommentCommand = value; }
        }

        public ICommand OpenCommentCommand
        {
            get { return _openCommentCommand; }
            set { _openCommentCommand = value; }
        }
        #endregion "Comments"

		#region "External Report"

        /// <summary>
        /// External report commands follow the same pattern as the comment commands, with no
        /// notification and no null check.
        /// </summary>
        public ICommand NewExtRptCommand
        {
            get { return _newExtRptCommand; }
            set { _newExtRptCommand = value; }
        }

        public ICommand OpenExtRptCommand
        {
            get { return _openExtRptCommand; }
            set { _openExtRptCommand = value; }
        }

        public ICommand MouseDoubleClickCommand
        {
            get { return _mouseDoubleClickCommand; }
            set { _mouseDoubleClickCommand = value; }
        }
		
		public ICommand DeleteExtRptCommand
        {
            get { return _deleteExtRptCommand; }
            set { _deleteExtRptCommand = value; }
        }
        /// <summary>
        /// Setting null is allowed and is announced like any other value, which is how a cleared
        /// selection reaches bound controls.
        /// </summary>
        public ExternalReportData SelectedExternalReportData
        {
            get { return _selectedExternalReportData; }
            set { _selectedExternalReportData = value; RaisePropertyChanged("SelectedExternalReportData"); }
        }

        /// <summary>
        /// Announces its own name only, so code that also depends on SelectedFollowupCommentData is
        /// not told about this change.
        /// </summary>
        public FollowupCommentData SelectedCommentData
        {
            get { return _selectedCommentData; }
            set { _selectedCommentData = value; RaisePropertyChanged("SelectedCommentData"); }
        }
        public FollowupCommentData SelectedFollowupCommentData
        {
            get { return _selectedFollowupCommentData; }
            set { _selectedFollowupCommentData = value; RaisePropertyChanged("SelectedFollowupCommentData"); }
        }
        /// <summary>
        /// Each assignment replaces the whole sequence reference and raises a notification. Changes
        /// inside the sequence are not seen through this setter.
        /// </summary>
        public IEnumerable<object> SelectedExternalReportEnumerable
        {
            get { return _selectedExternalReportEnumerable; }
            set { _selectedExternalReportEnumerable = value; RaisePropertyChanged("SelectedExternalReportEnumerable"); }
        }

        /// <summary>
        /// Works the same way as the external report selection: the items are untyped and the
        /// reference is replaced as a whole.
        /// </summary>
        public IEnumerable<object> SelectedCommentEnumerable
        {
            get { return _selectedCommentEnumerable; }
            set { _selectedCommentEnumerable = value; RaisePropertyChanged("SelectedCommentEnumerable"); }
        }

        /// <summary>
        /// Assigning a new collection raises a notification here. Adding or removing items on the
        /// existing instance relies on ObservableCollection's own collection-changed events
        /// instead.
        /// </summary>
        public ObservableCollection<ExternalReportData> CollectionExternalReportData
        {
            get { return _collectionExternalReportData; }
            set { _collectionExternalReportData = value; RaisePropertyChanged("CollectionExternalReportData"); }
        }

        /// <summary>
        /// Setting null empties any bound list, because the notification still fires and the
        /// binding then reads null.
        /// </summary>
        public ObservableCollection<FollowupCommentData> CollectionCommentData
        {
            get { return _collectionCommentData; }
            set { _collectionCommentData = value; RaisePropertyChanged("CollectionCommentData"); }
        }
		#endregion "External Report"

        #region "National Trauma Registry Properties"
        /// <summary>
        /// Stored and announced without any link to CauseOfInjuryText or the cause of injury lists.
        /// </summary>
        public string InjuryCause
        {
            get { return _injuryCause; }
            set { _injuryCause = value; RaisePropertyChanged("InjuryCause"); }
        }
        /// <summary>
        /// Replacing the instance is the only change this setter reports; edits to the list's items
        /// come from the collection's own events.
        /// </summary>
        public ObservableCollection<PMHX> DignosisSearchDetails
        {
            get { return _dignosisSearchDetails; }
            set
            {
                _dignosisSearchDetails = value;
                
                RaisePropertyChanged("DignosisSearchDetails");
            }
        }
        
        /// <summary>
        /// Primary and secondary diagnosis lists are independent instances, and nothing here stops
        /// the same item from appearing in both.
        /// </summary>
        public ObservableCollection<PMHX> PrimaryDignosis
        {
            get { return _primaryDignosis; }
            set
            {
                _primaryDignosis = value;
                RaisePropertyChanged("PrimaryDignosis");
            }
        }
        /// <summary>
        /// Not derived from PrimaryDignosis or SecondaryDignosis; it holds whatever collection a
        /// caller assigns.
        /// </summary>
        public ObservableCollection<PMHX> AllDignosis
        {
            get { return _allDignosis; }
            set
            {
                _allDignosis = value;
                RaisePropertyChanged("AllDignosis");
            }
        }
        public ObservableCollection<PMHX> SecondaryDignosis
        {
            get { return _secondaryDignosis; }
            set
            {
                _secondaryDignosis = value;
                RaisePropertyChanged("SecondaryDignosis");
            }
        }

        /// <summary>
        /// Visibility values default to false, so the related controls stay hidden until a caller
        /// turns them on.
        /// </summary>
        public bool IsPrimaryDignosisVisible
        {
            get { return _isPrimaryDignosisVisible; }
            set { _isPrimaryDignosisVisible = value; RaisePropertyChanged("IsPrimaryDignosisVisible"); }
        }
        public bool IsDignosisVisible
        {
            get { return _isDignosisVisible; }
            set { _isDignosisVisible = value; RaisePropertyChanged("IsDignosisVisible"); }
        }
        /// <summary>
        /// Defaults to false, so anything bound to this value starts disabled.
        /// </summary>
        public bool IsControlEnable
        {
            get { return _isControlEnable; }
            set { _isControlEnable = value; RaisePropertyChanged("IsControlEnable"); }
        }
        /// <summary>
        /// The property is spelled IsTraigeVisible while its field is _isTraigeVisble, and the
        /// raised name matches the property, so bindings must use the property spelling.
        /// </summary>
        public bool IsTraigeVisible
        {
            get { return _isTraigeVisble; }
            set { _isTraigeVisble = value; RaisePropertyChanged("IsTraigeVisible"); }
        }
        public bool IsTraumaCodeVisible
        {
            get { return _isTraumaCodeVisible; }
            set { _isTraumaCodeVisible = value; RaisePropertyChanged("IsTraumaCodeVisible"); }
        }
        public bool IsILResVisible
        {
            get { return _isILResVisible; }
            set { _isILResVisible = value; RaisePropertyChanged("IsILResVisible"); }
        }

        /// <summary>
        /// Defaults to false and is set the same way as the other flags; no rule here ties it to
        /// any other value.
        /// </summary>
        public bool IsMortalityNumberEnable
        {
            get { return _isMortalityNumberEnable; }
            set { _isMortalityNumberEnable = value; RaisePropertyChanged("IsMortalityNumberEnable"); }
        }
        
        #region "CauseofInjury"
        /// <summary>
        /// Search commands for cause of injury, emergency department procedures and hospital
        /// procedures, each assigned from outside without notification.
        /// </summary>
        public ICommand SearchCauseOfInjury
        {
            get { return _searchCauseOfInjury; }
            set { _searchCauseOfInjury = value; }
        }
        public ICommand SearchEDProcedure
        {
            get { return _searchEDProcedure; }
            set { _searchEDProcedure = value; }
        }
        public ICommand SearchHospProcedure
        {
            get { return _searchHospProcedure; }
            set { _searchHospProcedure = value; }
        }
        /// <summary>
        /// Results list for the cause of injury search, held apart from the codes list and the
        /// chosen list below.
        /// </summary>
        public ObservableCollection<PMHX> SearchCauseofInjuryDetails
        {
            get { return _searchCauseofInjuryDetails; }
            set
            {
                _searchCauseofInjuryDetails = value;

                RaisePropertyChanged("SearchCauseofInjuryDetails");
            }
        }
        /// <summary>
        /// A third PMHX list for cause of injury, separate from both the results and the chosen
        /// details.
        /// </summary>
        public ObservableCollection<PMHX> SearchCauseofInjuryCodesDetails
        {
            get { return _searchCauseofInjuryCodesDetails; }
            set
            {
                _searchCauseofInjuryCodesDetails = value;

                RaisePropertyChanged("SearchCauseofInjuryCodesDetails");
            }
        }
        /// <summary>
        /// Chosen cause of injury entries; replacing this list does not change the search result
        /// lists.
        /// </summary>
        public ObservableCollection<PMHX> CauseofInjuryDetails
        {
            get { return _causeofInjuryDetails; }
            set
            {
                _causeofInjuryDetails = value;
                RaisePropertyChanged("CauseofInjuryDetails");
            }
        }
        /// <summary>
        /// Free text stored as given; nothing here keeps it in step with CauseofInjuryDetails.
        /// </summary>
        public string CauseOfInjuryText
        {
            get { return _causeOfInjuryText; }
            set { _causeOfInjuryText = value; RaisePropertyChanged("CauseOfInjuryText"); }
        }
        #endregion
        #region "Procedure, Diagnosis"
        /// <summary>
        /// Hospital procedure search results, kept apart from the chosen hospital procedures in
        /// HospitalProcedureDetails.
        /// </summary>
        public ObservableCollection<PMHX> SearchHospitalProcedureDetails
        {
            get { return searchHospitalProcedureDetails; }
            set
            {
                searchHospitalProcedureDetails = value;

                RaisePropertyChanged("SearchHospitalProcedureDetails");
            }
        }
        public ObservableCollection<PMHX> SearchHospitalDiagnosisDetails
        {
            get { return searchHospitalDiagnosisDetails; }
            set
            {
                searchHospitalDiagnosisDetails = value;

                RaisePropertyChanged("SearchHospitalDiagnosisDetails");
            }
        }

        /// <summary>
        /// Chosen hospital procedures, assigned as a whole collection.
        /// </summary>
        public ObservableCollection<PMHX> HospitalProcedureDetails
        {
            get { return hospitalProcedureDetails; }
            set
            {
                hospitalProcedureDetails = value;
                RaisePropertyChanged("HospitalProcedureDetails");
            }
        }
        public ObservableCollection<PMHX> HospitalDiagnosisDetails
        {
            get { return hospitalDiagnosisDetails; }
            set
            {
                hospitalDiagnosisDetails = value;
                RaisePropertyChanged("HospitalDiagnosisDetails");
            }
        }
        /// <summary>
        /// Free text for hospital procedures with no validation or trimming.
        /// </summary>
        public string HospitalProcedureText
        {
            get { return hospitalProcedureText; }
            set { hospitalProcedureText = value; RaisePropertyChanged("HospitalProcedureText"); }
        }
        /// <summary>
        /// Emergency department procedure search results, separate from the chosen list
        /// EDProcedureDetails.
        /// </summary>
        public ObservableCollection<PMHX> SearchEDProcedureDetails
        {
            get { return searchEDProcedureDetails; }
            set
            {
                searchEDProcedureDetails = value;

                RaisePropertyChanged("SearchEDProcedureDetails");
            }
        }
       
        /// <summary>
        /// Chosen emergency department procedures; each assignment raises a notification even when
        /// the same instance is assigned again.
        /// </summary>
        public ObservableCollection<PMHX> EDProcedureDetails
        {
            get { return eDProcedureDetails; }
            set
            {
                eDProcedureDetails = value;
                RaisePropertyChanged("EDProcedureDetails");
            }
        }
        public string EDProcedureText
        {
            get { return eDProcedureText; }
            set { eDProcedureText = value; RaisePropertyChanged("EDProcedureText"); }
        }
        /// <summary>
        /// Diagnosis code search results that feed DiagnosisDetails, a separate list from
        /// DignosisSearchDetails.
        /// </summary>
        public ObservableCollection<PMHX> SearchDiagnosisCodesDetails
        {
            get { return searchDiagnosisCodesDetails; }
            set
            {
                searchDiagnosisCodesDetails = value;
                
                RaisePropertyChanged("SearchDiagnosisCodesDetails");
            }
        }
        /// <summary>
        /// Chosen diagnoses. The setter has the same store-then-notify order as the other
        /// collection properties.
        /// </summary>
        public ObservableCollection<PMHX> DiagnosisDetails
        {
            get { return diagnosisDetails; }
            set
            {
                diagnosisDetails= value;
                RaisePropertyChanged("DiagnosisDetails");
            }
        }
        public string DiagnosisText
        {
            get { return diagnosisText; }
            set { diagnosisText = value; RaisePropertyChanged("DiagnosisText"); }
        }
        /// <summary>
        /// Hospital diagnosis text is separate from DiagnosisText, so each must be set on its own.
        /// </summary>
        public string HospDiagnosisText
        {
            get { return hospDiagnosisText; }
            set { hospDiagnosisText = value; RaisePropertyChanged("HospDiagnosisText"); }
        }
        /// <summary>
        /// Diagnosis search command, with a plain setter and no notification like the other
        /// commands.
        /// </summary>
        public ICommand SearchDiagnosis
        {
            get { return _searchDiagnosis; }
            set { _searchDiagnosis = value; }
        }
        /// <summary>
        /// Hospital diagnosis search command, assigned from outside the same way as the other
        /// search commands.
        /// </summary>
        public ICommand SearchHospDiagnosis
        {
            get { return _searchHospDiagnosis; }
            set { _searchHospDiagnosis = value; }
        }
        #endregion
        #endregion
        #endregion "Public Properties"
    }
}
