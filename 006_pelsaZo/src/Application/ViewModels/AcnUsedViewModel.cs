/*
 * Holds the bindable state for three related lists: phone details, delta-force details and seat
 * locations. Each list has an ObservableCollection, a single selected item and a separate
 * IEnumerable<object> selection, and all of these raise property-change notifications under their
 * own property names. Three vehicle text fields sit alongside them with three matching search
 * commands. Each list also has new, open, double-click and delete command slots. The command
 * properties are plain storage with no notification and no logic, so whatever assigns them decides
 * their behavior.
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
   public class AcnUsedViewModel :BaseViewModel
    {
        #region Commands

        
        private ICommand searchCommand;
        /// <summary>
        /// Exposed as SearchCommandMfg but backed by the field searchCommand, while the other two
        /// search commands each have a field that matches their property name.
        /// </summary>
        public ICommand SearchCommandMfg
        {
            get { return searchCommand;}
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

        /// <summary>
        /// The four phone-list commands are set from outside, and because no command setter
        /// notifies, they need to be in place before the view binds.
        /// </summary>
        private ICommand newAcnPhoneCommand;
        public ICommand NewAcnPhoneCommand
        {
            get { return this.newAcnPhoneCommand; }
            set { this.newAcnPhoneCommand = value; }
        }

        private ICommand openAcnPhoneCommand;
        public ICommand OpenAcnPhoneCommand
        {
            get { return this.openAcnPhoneCommand; }
            set { this.openAcnPhoneCommand = value; }
        }

        private ICommand mouseDoubleClickCommand;
        public ICommand MouseDoubleClickCommand
        {
            get { return this.mouseDoubleClickCommand; }
            set { this.mouseDoubleClickCommand = value; }
        }

        private ICommand deleteAcnPhoneCommand;
        public ICommand DeleteAcnPhoneCommand
        {
            get { return this.deleteAcnPhoneCommand; }
            set { this.deleteAcnPhoneCommand = value; }
        }

        #endregion

        #region Properties

        private string vehicalMfgText;
        /// <summary>
        /// Each text setter stores the value and raises a notification with no equality check, so
        /// assigning the same string still refreshes bindings, and null is stored as given.
        /// </summary>
        public string VehicalMfgText
        {
            get { return vehicalMfgText; }
            set { vehicalMfgText = value; RaisePropertyChanged("VehicalMfgText"); }
        }

        private string vehicalModelText;
        public string VehicalModelText
        {
            get { return vehicalModelText; }
            set { vehicalModelText = value; RaisePropertyChanged("VehicalModelText"); }
        }

        private string vehicalMakeText;
        public string VehicalMakeText
        {
            get { return vehicalMakeText; }
            set { vehicalMakeText = value; RaisePropertyChanged("VehicalMakeText"); }
        }

        private ObservableCollection<AcnPhoneDetail> collectionPhone;
        /// <summary>
        /// Replacing the collection raises CollectionPhone. Adding or removing items on the current
        /// instance is reported by ObservableCollection itself, not by this setter.
        /// </summary>
        public ObservableCollection<AcnPhoneDetail> CollectionPhone
        {
            get { return this.collectionPhone; }
            set
            {
                this.collectionPhone = value;
                this.RaisePropertyChanged("CollectionPhone");
            }
        }

        private AcnPhoneDetail selectedAcnPhoneDetail;
        /// <summary>
        /// Tracks one selected phone record, stored apart from SelectedAcnPhoneEnumerable; nothing
        /// here keeps the two in step.
        /// </summary>
        public AcnPhoneDetail SelectedAcnPhoneDetail
        {
            get { return this.selectedAcnPhoneDetail; }
            set
            {
                this.selectedAcnPhoneDetail = value;
                this.RaisePropertyChanged("SelectedAcnPhoneDetail");
            }
        }

        private IEnumerable<object> selectedAcnPhoneEnumerable;
        /// <summary>
        /// Holds the selection as an untyped sequence of objects, so consumers must cast each
        /// element back to AcnPhoneDetail to use it as one.
        /// </summary>
        public IEnumerable<object> SelectedAcnPhoneEnumerable
        {
            get
            { 
                return selectedAcnPhoneEnumerable; 
            }
            set
            { 
                selectedAcnPhoneEnumerable = value;
                RaisePropertyChanged("SelectedAcnPhoneEnumerable");
            }
        }

        #endregion

        #region commands implementation

        /// <summary>
        /// The delta-force commands mirror the phone-list set of new, open, double-click and
        /// delete, and each is plain storage without notification.
        /// </summary>
        private ICommand newAcnDeltaCommand;
        public ICommand NewAcnDeltaCommand
        {
            get { return this.newAcnDeltaCommand; }
            set { this.newAcnDeltaCommand = value; }
        }

        private ICommand openAcnDeltaCommand;
        public ICommand OpenAcnDeltaCommand
        {
            get { return this.openAcnDeltaCommand; }
            set { this.openAcnDeltaCommand = value; }
        }

        private ICommand mouseDoubleClickDeltaCommand;
        public ICommand MouseDoubleClickDeltaCommand
        {
            get { return this.mouseDoubleClickDeltaCommand; }
            set { this.mouseDoubleClickDeltaCommand = value; }
        }

        private ICommand deleteAcnDeltaCommand;
        public ICommand DeleteAcnDeltaCommand
        {
            get { return this.deleteAcnDeltaCommand; }
            set { this.deleteAcnDeltaCommand = value; }
        }

        ////////////////////////////////////
        //
        //      Seat Location
        //
        //////////////////////////////////
        private ICommand newAcnSeatLocationCommand;
        /// <summary>
        /// The seat-location commands follow the same four-command layout as the phone and
        /// delta-force lists.
        /// </summary>
        public ICommand NewAcnSeatLocationCommand
        {
            get { return this.newAcnSeatLocationCommand; }
            set { this.newAcnSeatLocationCommand = value; }
        }

        private ICommand openAcnSeatLocationCommand;
        public ICommand OpenAcnSeatLocationCommand
        {
            get { return this.openAcnSeatLocationCommand; }
            set { this.openAcnSeatLocationCommand = value; }
        }

        private ICommand mouseDoubleClickAcnSeatLocationCommand;
        public ICommand MouseDoubleClickAcnSeatLocationCommand
        {
            get { return this.mouseDoubleClickAcnSeatLocationCommand; }
            set { this.mouseDoubleClickAcnSeatLocationCommand = value; }
        }

        private ICommand deleteAcnSeatLocationCommand;
        public ICommand DeleteAcnSeatLocationCommand
        {
            get { return this.deleteAcnSeatLocationCommand; }
            set { this.deleteAcnSeatLocationCommand = value; }
        }
        #endregion

        #region commands implementation

        private ObservableCollection<AcnDeltaDetail> collectionDeltaForce;
        /// <summary>
        /// Replacing the delta-force collection notifies CollectionDeltaForce. The string passed to
        /// RaisePropertyChanged must match the property name exactly, or bound controls will not
        /// refresh.
        /// </summary>
        public ObservableCollection<AcnDeltaDetail> CollectionDeltaForce
        {
            get { return this.collectionDeltaForce; }
            set
            {
                this.collectionDeltaForce = value;
                this.RaisePropertyChanged("CollectionDeltaForce");
            }
        }

        private AcnDeltaDetail selectedAcnDeltaVForce;
        /// <summary>
        /// Backed by selectedAcnDeltaVForce but notifies as SelectedDeltaVForceDetail, the public
        /// name that a binding has to use.
        /// </summary>
        public AcnDeltaDetail SelectedDeltaVForceDetail
        {
            get { return this.selectedAcnDeltaVForce; }
            set
            {
                this.selectedAcnDeltaVForce = value;
                this.RaisePropertyChanged("SelectedDeltaVForceDetail");
            }
        }
        //////// Seat Location
        
        /// <summary>
        /// Holds a collection of Seat Group.
        /// </summary>
        private ObservableCollection<AcnSeatLocation> collectionSeatGroup;
        /// <summary>
        /// Seat locations use the same replace-and-notify pattern, and a null assignment is stored
        /// and notified like any other value.
        /// </summary>
        public ObservableCollection<AcnSeatLocation> CollectionSeatGroup
        {
            get { return this.collectionSeatGroup; }
            set
            {
                this.collectionSeatGroup = value;
                this.RaisePropertyChanged("CollectionSeatGroup");
            }
        }

        private AcnSeatLocation selectedAcnSeatLocation;
        /// <summary>
        /// The single selected seat location notifies under SelectedAcnSeatLocationDetail and is
        /// not derived from SelectedAcnSeatLocationEnumerable.
        /// </summary>
        public AcnSeatLocation SelectedAcnSeatLocationDetail
        {
            get { return this.selectedAcnSeatLocation; }
            set
            {
                this.selectedAcnSeatLocation = value;
                this.RaisePropertyChanged("SelectedAcnSeatLocationDetail");
            }
        }

        private IEnumerable<object> selectedAcnDeltaEnumerable;
        /// <summary>
        /// The delta-force selection is kept as an IEnumerable&lt;object&gt;, like the phone
        /// selection, and is separate from SelectedDeltaVForceDetail.
        /// </summary>
        public IEnumerable<object> SelectedAcnDeltaEnumerable
        {
            get
            {
                return selectedAcnDeltaEnumerable;
            }
            set
            {
                selectedAcnDeltaEnumerable = value;
                RaisePropertyChanged("SelectedAcnDeltaEnumerable");
            }
        }

        private IEnumerable<object> selectedAcnSeatLocationEnumerable;
        /// <summary>
        /// Notifies under SelectedAcnSeatLocationEnumerable, its exact public name, so a binding to
        /// this property refreshes whenever a new sequence is assigned.
        /// </summary>
        public IEnumerable<object> SelectedAcnSeatLocationEnumerable
        {
              get
            {
                return selectedAcnSeatLocationEnumerable;
            }
            set
            {
                selectedAcnSeatLocationEnumerable = value;
                RaisePropertyChanged("SelectedAcnSeatLocationEnumerable");
            }
        }

        #endregion

    }
}
