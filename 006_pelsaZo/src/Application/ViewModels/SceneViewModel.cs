using pelsaZo.Domain;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// The scene view model.
    /// </summary>
    public class SceneViewModel : BaseViewModel
    {
        #region "Private Variables"

        /// <summary>
        /// The _other agencies.
        /// </summary>
        private string _otherAgencies;

        /// <summary>
        /// The _disaster.
        /// </summary>
        private string _disaster;

        /// <summary>
        /// The _first unit scene.
        /// </summary>
        private string _firstUnitScene;

        /// <summary>
        /// The _is_ visible_other_agencies.
        /// </summary>
        private bool _isVisibleOtherAgencies;

        /// <summary>
        /// The _is_ visible_disaster.
        /// </summary>
        private bool _isVisibleDisaster;

        /// <summary>
        /// The _is_ visible_level_ofcare_per_protocol.
        /// </summary>
        private bool _isVisibleLevelofCarePerProtocol;

        /// <summary>
        /// The _is_ visible_patients_at_scene.
        /// </summary>
        private bool _isVisiblePatientsAtScene;

        private bool _isVisibleRsq911MissionCode;

        /// <summary>
        /// The is law enforcement visible.
        /// </summary>
        private bool _isLawEnforcementVisible;

        /// <summary>
        /// The is fire incident visible.
        /// </summary>
        private bool _isFireIncidentVisible;

        /// <summary>
        /// The _collection other ems.
        /// </summary>
        private ObservableCollection<OtherEmsDetail> _collectionOtherEms;

        /// <summary>
        /// The _selected other ems detail.
        /// </summary>
        private OtherEmsDetail _selectedOtherEmsDetail;

        /// <summary>
        /// The _selected other ems enumerable.
        /// </summary>
        private System.Collections.Generic.IEnumerable<object> _selectedOtherEmsEnumerable;
        #endregion "Private Variables"

        #region "Public Properties"

        /// <summary>
        /// Gets or sets the selected other ems enumerable.
        /// </summary>
        public System.Collections.Generic.IEnumerable<object> SelectedOtherEmsEnumerable
        {
            // This holds whatever the view assigns and starts null. Items are typed object, so
            // readers must cast before use.
            get
            {
                return this._selectedOtherEmsEnumerable;
            }

            // Replacing the reference notifies. Changes inside the same enumerable raise nothing.
            set
            {
                this._selectedOtherEmsEnumerable = value;
                this.RaisePropertyChanged("SelectedOtherEmsEnumerable");
            }
        }

        /// <summary>
        /// Gets or sets the collection other ems.
        /// </summary>
        public ObservableCollection<OtherEmsDetail> CollectionOtherEms
        {
            get
            {
                return this._collectionOtherEms;
            }

            // Reassigning the collection notifies through here. Item adds and removes on the same
            // instance are reported by ObservableCollection itself.
            set
            {
                this._collectionOtherEms = value;
                this.RaisePropertyChanged("CollectionOtherEms");
            }
        }

        /// <summary>
        /// Gets or sets the selected other ems detail.
        /// </summary>
        public OtherEmsDetail SelectedOtherEmsDetail
        {
            get
            {
                return this._selectedOtherEmsDetail;
            }

            // This is independent of SelectedOtherEmsEnumerable. Setting one does not update the
            // other, and null clears the single selection.
            set
            {
                this._selectedOtherEmsDetail = value;
                this.RaisePropertyChanged("SelectedOtherEmsDetail");
            }
        }

        /// <summary>
        /// Gets or sets the new other ems command.
        /// </summary>
        public ICommand NewOtherEmsCommand { get; set; }

        /// <summary>
        /// Gets or sets the open other ems command.
        /// </summary>
        public ICommand OpenOtherEmsCommand { get; set; }

        /// <summary>
        /// Gets or sets the mouse double click ems command.
        /// </summary>
        public ICommand MouseDoubleClickEmsCommand { get; set; }

        /// <summary>
        /// Gets or sets the delete other ems command.
        /// </summary>
        public ICommand DeleteOtherEmsCommand { get; set; }

        /// <summary>
        /// Gets or sets the is visible_other_agencies.
        /// </summary>
        public bool IsVisibleOtherAgencies
        {
            get
            {
                return this._isVisibleOtherAgencies;
            }

            // Each visibility flag starts false, so its section is hidden until a caller sets it.
            set
            {
                this._isVisibleOtherAgencies = value;
                this.RaisePropertyChanged("IsVisibleOtherAgencies");
            }
        }

        /// <summary>
        /// Gets or sets the is visible_disaster.
        /// </summary>
        public bool IsVisibleDisaster
        {
            get
            {
                return this._isVisibleDisaster;
            }

            // This controls visibility only. The disaster value itself is kept in a separate
            // field.
            set
            {
                this._isVisibleDisaster = value;
                this.RaisePropertyChanged("IsVisibleDisaster");
            }
        }

        /// <summary>
        /// Gets or sets the is visible_level_ofcare_per_protocol.
        /// </summary>
        public bool IsVisibleLevelofCarePerProtocol
        {
            get
            {
                return this._isVisibleLevelofCarePerProtocol;
            }
            // This notifies on every set, even when the value is unchanged.
            set
            {
                this._isVisibleLevelofCarePerProtocol = value;
                this.RaisePropertyChanged("IsVisibleLevelofCarePerProtocol");
            }
        }

        /// <summary>
        /// Gets or sets the is visible_patients_at_scene.
        /// </summary>
        public bool IsVisiblePatientsAtScene
        {
            get
            {
                return this._isVisiblePatientsAtScene;
            }
            set
            {
                this._isVisiblePatientsAtScene = value;
                this.RaisePropertyChanged("IsVisiblePatientsAtScene");
            }
        }

        /// <summary>
        /// Gets or sets the is visible_rsq_911_mission_code.
        /// </summary>
        public bool IsVisibleRsq911MissionCode
        {
            get
            {
                return this._isVisibleRsq911MissionCode;
            }

            // Like the other flags, this starts false, so the section stays hidden until set.
            set
            {
                this._isVisibleRsq911MissionCode = value;
                this.RaisePropertyChanged("IsVisibleRsq911MissionCode");
            }
        }
        #endregion
    }
}
