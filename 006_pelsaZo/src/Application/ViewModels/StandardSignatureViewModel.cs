/*
 * Bindable state for a standard signature form: the section list and selected section, a current
 * view object, three nested signature view models, enable flags and commands for save, lock, clear
 * and delete, grid visibility flags and an acknowledgement check. There is no logic here; each
 * setter only stores its value, and most raise a change notification named after the property.
 * AuthorizedRepresentativeSignatureView, CrewAndVisitingFacilitySignaturesView,
 * FormAckChkVisibility, HeaderText and SectionText raise none, so they must hold their values
 * before a view reads them. The constructor creates Tables, which cannot be replaced from outside.
 */
using pelsaZo.Domain;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    public class StandardSignatureViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Starts null until a list is assigned; it holds object so sections of different types can
        /// share it.
        /// </summary>
        private ObservableCollection<object> standardSignatureSections;
        private LookupValue sectionValue;
        private object currentView;
        private PatientSignatureViewModel patientSignatureView;
        private AuthorizedRepresentativeSignatureViewModel authorizedRepresentativeSignatureView;
        private CrewAndVisitingFacilitySignaturesViewModel crewAndVisitingFacilitySignaturesView;
        /// <summary>
        /// Starts at Visibility.Visible, the enum's zero value, until assigned.
        /// </summary>
        private Visibility formAckChkVisibility;

        private ICommand saveCommand;
        private ICommand lockCommand;
        private ICommand clearCommand;
        private ICommand deleteCommand;

        private bool isClearEnabled;
        private bool isDeleteEnabled;
        private bool isLockEnabled;
        private bool isSaveEnabled;
        /// <summary>
        /// Backs IsSignatureSectionSelectedEnabled, not a visibility property.
        /// </summary>
        private bool isSignatureSectionVisible;
        private bool isGridWithButtonsVisible;
        private bool isGridWithCheckBoxVisible;
        private bool isGridWithComboVisible;
        private bool isSignatureSectionEnabled;
        private bool isAckChecked;


        #endregion

        /// <summary>
        /// The three grid flags are independent; nothing here keeps only one of them true.
        /// </summary>
        public bool ISGridWithButtonsVisible
        {
            get { return isGridWithButtonsVisible; }
            set
            {
                isGridWithButtonsVisible = value;
                RaisePropertyChanged("ISGridWithButtonsVisible");
            }
        }
        public bool ISGridWithCheckBoxVisible
        {
            get { return isGridWithCheckBoxVisible; }
            set
            {
                isGridWithCheckBoxVisible = value;
                RaisePropertyChanged("ISGridWithCheckBoxVisible");
            }
        }
        public bool ISGridWithComboVisible
        {
            get { return isGridWithComboVisible; }
            set
            {
                isGridWithComboVisible = value;
                RaisePropertyChanged("ISGridWithComboVisible");
            }
        }

        public ObservableCollection<object> StandardSignatureSections
        {
            get
            {
                return standardSignatureSections;
            }

            set
            {
                standardSignatureSections = value;
                RaisePropertyChanged("StandardSignatureSections");
            }
        }
       
        /// <summary>
        /// Setting the section only stores and notifies; CurrentView and the flags are not changed
        /// by it.
        /// </summary>
        public LookupValue SectionValue
        {
            get
            {
                return this.sectionValue;
            }

            set
            {
                this.sectionValue = value;
                RaisePropertyChanged("SectionValue");
            }
        }

        /// <summary>
        /// Typed as object, so any view or view model may be assigned; the value is not checked.
        /// </summary>
        public object CurrentView
        {
            get
            {
                return currentView;
            }

            set
            {
                currentView = value;
                RaisePropertyChanged("CurrentView");
            }
        }

        /// <summary>
        /// Dynamic tables created on the fly
        /// </summary>
        public TableDynamicList Tables { get; private set; }

        /// <summary>
        /// Replacing the patient signature model notifies, so views bound to its members rebind to
        /// the new instance.
        /// </summary>
        public PatientSignatureViewModel PatientSignatureView
        {
            get
            {
                return patientSignatureView;
            }

            set
            {
                patientSignatureView = value;
                RaisePropertyChanged("PatientSignatureView");
            }
        }

        /// <summary>
        /// No notification on set, unlike PatientSignatureView, so a bound view keeps the earlier
        /// instance until it rereads the property.
        /// </summary>
        public AuthorizedRepresentativeSignatureViewModel AuthorizedRepresentativeSignatureView
        {
            get
            {
                return authorizedRepresentativeSignatureView;
            }

            set
            {
                authorizedRepresentativeSignatureView = value;
            }
        }

        public CrewAndVisitingFacilitySignaturesViewModel CrewAndVisitingFacilitySignaturesView
        {
            get
            {
                return crewAndVisitingFacilitySignaturesView;
            }

            set
            {
                crewAndVisitingFacilitySignaturesView = value;
            }
        }

        /// <summary>
        /// No notification on set, so the checkbox visibility should be chosen before the view
        /// first reads it.
        /// </summary>
        public Visibility FormAckChkVisibility
        {
            get
            {
                return formAckChkVisibility;
            }

            set
            {
                formAckChkVisibility = value;
            }
        }

        /// <summary>
        /// These flags are separate from the commands below; setting one does not touch the
        /// matching command.
        /// </summary>
        public bool IsClearEnabled
        {
            get
            {
                return isClearEnabled;
            }

            set
            {
                isClearEnabled = value;
                RaisePropertyChanged("IsClearEnabled");
            }
        }

        public bool IsSaveEnabled
        {
            get
            {
                return isSaveEnabled;
            }

            set
            {
                isSaveEnabled = value;
                RaisePropertyChanged("IsSaveEnabled");
            }
        }

        public bool IsDeleteEnabled
        {
            get
            {
                return isDeleteEnabled;
            }

            set
            {
                isDeleteEnabled = value;
                RaisePropertyChanged("IsDeleteEnabled");
            }
        }

        public bool IsLockEnabled
        {
            get
            {
                return isLockEnabled;
            }

            set
            {
                isLockEnabled = value;
                RaisePropertyChanged("IsLockEnabled");
            }
        }

        /// <summary>
        /// Commands are supplied from outside and stay null until assigned; each setter notifies so
        /// a view can pick up a later replacement.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return saveCommand;
            }
            set
            {
                saveCommand = value;
                RaisePropertyChanged("SaveCommand");
            }
        }

        public ICommand LockCommand
        {
            get
            {
                return lockCommand;
            }
            set
            {
                lockCommand = value;
                RaisePropertyChanged("LockCommand");
            }
        }

        public ICommand ClearCommand
        {
            get
            {
                return clearCommand;
            }
            set
            {
                clearCommand = value;
                RaisePropertyChanged("ClearCommand");
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return deleteCommand;
            }
            set
            {
                deleteCommand = value;
                RaisePropertyChanged("DeleteCommand");
            }
        }

        public bool IsSignatureSectionSelectedEnabled
        {
            get { return isSignatureSectionVisible; }
            set
            {
                isSignatureSectionVisible = value;
                RaisePropertyChanged("IsSignatureSectionSelectedEnabled");
            }
        }

        public bool IsSignatureSectionEnabled
        {
            get { return isSignatureSectionEnabled; }
            set
            {
                isSignatureSectionEnabled = value;
                RaisePropertyChanged("IsSignatureSectionEnabled");
            }
        }

        /// <summary>
        /// Plain auto-properties with no notification, so later changes are not announced.
        /// </summary>
        public string HeaderText { get; set; }

        public string SectionText { get; set; }

        /// <summary>
        /// Public field that starts as a no-op, so callers can invoke it without a null check
        /// before anyone replaces it.
        /// </summary>
        public System.Action<string> UpdateHeaderText = (string htmlValue) => { };


        /// <summary>
        /// Stored independently of FormAckChkVisibility; hiding the checkbox does not clear this
        /// value.
        /// </summary>
        public bool IsAckChecked
        {
            get { return isAckChecked; }
            set
            {
                isAckChecked = value;
                RaisePropertyChanged("IsAckChecked");
            }
        }

        /// <summary>
        /// Tables is created only here and its setter is private, so it stays the same instance
        /// from construction on.
        /// </summary>
        public StandardSignatureViewModel()
        {
            Tables = new TableDynamicList();
        }
    }
}
