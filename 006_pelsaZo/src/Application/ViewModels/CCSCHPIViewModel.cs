/*
 * Holds bindable state for a complaint screen: three vehicle text fields with their search
 * commands, a list of other complaints with its selection and commands, a complaint length, and
 * eight boolean visibility flags. Every data property raises a property-change notification under
 * its exact public name, including the all-capital flag names. Command properties are plain
 * storage that is assigned from outside. The flags only store booleans, and nothing here derives
 * one flag from another or from the complaint data.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using pelsaZo.Framework;
using pelsaZo.Domain;
using pelsaZo.Application.Views.Interfaces;
using System.Windows.Input;
using pelsaZo.Application.Views;
using System.Windows.Threading;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Derives from the non-generic BaseViewModel and declares no constructor, so it is created
    /// without a view reference.
    /// </summary>
    public class CCSCHPIViewModel : BaseViewModel
    {
        #region Commands

        
        private ICommand searchCommand;
        /// <summary>
        /// Exposed as SearchCommandMfg, though its backing field is named searchCommand.
        /// </summary>
        public ICommand SearchCommandMfg
        {
            get { return searchCommand; }
            set
            { searchCommand = value; }
        }

        private ICommand searchCommandMake;
        public ICommand SearchCommandMake
        {
            get { return searchCommandMake; }
            set
            { searchCommandMake = value; }
        }

        private ICommand searchCommandModel;
        public ICommand SearchCommandModel
        {
            get { return searchCommandModel; }
            set
            { searchCommandModel = value; }
        }

        private ICommand deleteOtherComplaintCommand;
        /// <summary>
        /// The delete, new, open and double-click commands for the other-complaint list carry no
        /// notification, so they should be set before the view binds.
        /// </summary>
        public ICommand DeleteOtherComplaintCommand
        {
            get { return this.deleteOtherComplaintCommand; }
            set { this.deleteOtherComplaintCommand = value; }
        }
        #endregion

        #region commands implementation

        private ICommand newOtherComplaintCommand;
        /// <summary>
        /// Until something assigns it from outside, this command property is null, as are the other
        /// command properties.
        /// </summary>
        public ICommand NewOtherComplaintCommand
        {
            get { return this.newOtherComplaintCommand; }
            set { this.newOtherComplaintCommand = value; }
        }

        private ICommand openOtherComplaintCommand;
        public ICommand OpenOtherComplaintCommand
        {
            get { return this.openOtherComplaintCommand; }
            set { this.openOtherComplaintCommand = value; }
        }

        private ICommand mouseDoubleClickOtherComplaintCommand;
        public ICommand MouseDoubleClickOtherComplaintCommand
        {
            get { return this.mouseDoubleClickOtherComplaintCommand; }
            set { this.mouseDoubleClickOtherComplaintCommand = value; }
        }

        #endregion

        #region Properties
        private bool isVisibleDurationComplaint;
        /// <summary>
        /// Each visibility flag notifies under its upper-case property name, and a binding path
        /// must spell it identically, because notification is matched by that exact string.
        /// </summary>
        public bool ISVISIBLEDURATIONOFCOMPLAINT
        {
            get
            {
                return isVisibleDurationComplaint;
            }
            set
            {
                isVisibleDurationComplaint = value;
                RaisePropertyChanged("ISVISIBLEDURATIONOFCOMPLAINT");
            }
        }

        private bool isVisibleAssessment;
        /// <summary>
        /// This flag and the others start false, the bool default, until something assigns them.
        /// </summary>
        public bool ISVISIBLEALSASSESSMENT
        {
            get
            {
                return isVisibleAssessment;
            }
            set
            {
                isVisibleAssessment = value;
                RaisePropertyChanged("ISVISIBLEALSASSESSMENT");
            }
        }

        private bool isVisibleRuleOut;
        public bool ISVISIBLERULEOUT
        {
            get
            {
                return isVisibleRuleOut;
            }
            set
            {
                isVisibleRuleOut = value;
                RaisePropertyChanged("ISVISIBLERULEOUT");
            }
        }

        private bool isVisibleSecComplaint;
        public bool ISVISIBLESECCOMPLAINT
        {
            get
            {
                return isVisibleSecComplaint;
            }
            set
            {
                isVisibleSecComplaint = value;
                RaisePropertyChanged("ISVISIBLESECCOMPLAINT");
            }
        }

        private bool isVisibleOtherComplaint;
        public bool ISVISIBLEOTHERCOMPLAINT
        {
            get
            {
                return isVisibleOtherComplaint;
            }
            set
            {
                isVisibleOtherComplaint = value;
                RaisePropertyChanged("ISVISIBLEOTHERCOMPLAINT");
            }
        }

        private bool isVisibleInstructionGiven;
        public bool ISVISIBLEINSTRUCTIONGIVEN
        {
            get
            {
                return isVisibleInstructionGiven;
            }
            set
            {
                isVisibleInstructionGiven = value;
                RaisePropertyChanged("ISVISIBLEINSTRUCTIONGIVEN");
            }
        }

        private bool isVisibleInstructionsAsPerNemsis3;
        /// <summary>
        /// The digit is part of both the property name and the notification string, so a binding
        /// path must include it too.
        /// </summary>
        public bool ISVISIBLEINSTRUCTIONSASPERNEMSIS3
        {
            get
            {
                return isVisibleInstructionsAsPerNemsis3;
            }
            set
            {
                isVisibleInstructionsAsPerNemsis3 = value;
                RaisePropertyChanged("ISVISIBLEINSTRUCTIONSASPERNEMSIS3");
            }
        }

        private bool isVisibleAnatomicLocation;
        /// <summary>
        /// Unlike the other flags, this one uses mixed case, so binding paths must write
        /// ISVisibleAnatomicLocation with that casing.
        /// </summary>
        public bool ISVisibleAnatomicLocation
        {
            get
            {
                return isVisibleAnatomicLocation;
            }
            set
            {
                isVisibleAnatomicLocation = value;
                RaisePropertyChanged("ISVisibleAnatomicLocation");
            }
        }

        private string vehicalMfgText;
        /// <summary>
        /// The vehicle text setters store the value and notify without an equality check, so
        /// repeating the same text still triggers a refresh.
        /// </summary>
        public string VehicalMfgText
        {
            get { return vehicalMfgText; }
            set {
                vehicalMfgText = value;
                RaisePropertyChanged("VehicalMfgText");                    
            }
        }
        private string vehicalModelText;
        public string VehicalModelText
        {
            get { return vehicalModelText; }
            set { vehicalModelText = value; RaisePropertyChanged("VehicalModelText"); }
        }

        private int complaintLength;
        /// <summary>
        /// Stored and notified as given; nothing here ties it to the complaint collection or limits
        /// negative values.
        /// </summary>
        public int ComplaintLength
        {
            get { return complaintLength; }
            set { complaintLength = value; RaisePropertyChanged("ComplaintLength"); }
        }

        private string vehicalMakeText;
        public string VehicalMakeText
        {
            get { return vehicalMakeText; }
            set {
                vehicalMakeText = value;
                RaisePropertyChanged("VehicalMakeText");                    
            }
        }

        private ObservableCollection<CCSCHPIComplaint> collectionOtherComplaint;
        /// <summary>
        /// Replacing the complaint list notifies CollectionOtherComplaint, while changes inside the
        /// current ObservableCollection are raised by the collection itself.
        /// </summary>
        public ObservableCollection<CCSCHPIComplaint> CollectionOtherComplaint
        {
            get { return this.collectionOtherComplaint; }
            set
            {
                this.collectionOtherComplaint = value;
                this.RaisePropertyChanged("CollectionOtherComplaint");
            }
        }

        private CCSCHPIComplaint selectedOtherComplaintDetail;
        /// <summary>
        /// The single selected complaint is kept apart from SelectedOtherComplaintEnumerable and is
        /// not synchronized with it here.
        /// </summary>
        public CCSCHPIComplaint SelectedOtherComplaintDetail
        {
            get { return this.selectedOtherComplaintDetail; }
            set
            {
                this.selectedOtherComplaintDetail = value;
                this.RaisePropertyChanged("SelectedOtherComplaintDetail");
            }
        }

        private IEnumerable<object> selectedOtherComplaintEnumerable;
        /// <summary>
        /// Holds the selection as an IEnumerable&lt;object&gt;, so elements must be cast back to
        /// CCSCHPIComplaint before use.
        /// </summary>
        public IEnumerable<object> SelectedOtherComplaintEnumerable
        {
            get
            {
                return selectedOtherComplaintEnumerable;
            }
            set
            {
                selectedOtherComplaintEnumerable = value;
                RaisePropertyChanged("SelectedOtherComplaintEnumerable");
            }
        }

        #endregion

    }
}
