using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// ViewModel for ekgEvent.
    /// </summary>
    public class EkgEventViewModel : BaseViewModel<Views.Interfaces.IEkgEventsView>
    {
        /// <summary>
        /// An <see cref="EkgEventModel"/>.
        /// </summary>
        private ObservableCollection<EkgEventModel> _ekgEvents;

        /// <summary>
        /// An <see cref="ObservableCollection{EkgEventModel}"/>.
        /// </summary>
        private ObservableCollection<EkgEventModel> _selectedEvents;

        /// <summary>
        /// An <see cref="string"/>.
        /// </summary>
        private string _windowHeaderTitle;

        /// <summary>
        /// An <see cref="bool"/>.
        /// </summary>
        private bool _selectAll;

        /// <summary>
        /// An <see cref="bool"/>.
        /// </summary>
        private bool _isEkgEventGridVisible = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="EkgEventViewModel" /> class.
        /// </summary>
        /// <param name="view">A <see cref="Views.Interfaces.IEkgEventsView" />.</param>
        public EkgEventViewModel(Views.Interfaces.IEkgEventsView view) : base(view)
        {
        }

        /// <summary>
        /// Gets or sets the ekgEvents.
        /// </summary>
        public ObservableCollection<EkgEventModel> EkgEvents
        {
            // Starts null, since the constructor assigns nothing.
            get
            {
                return this._ekgEvents;
            }

            set
            {
                this._ekgEvents = value;
                this.RaisePropertyChanged("EkgEvents");
            }
        }

        /// <summary>
        /// Gets or sets the selectedEvents.
        /// </summary>
        public ObservableCollection<EkgEventModel> SelectedEvents
        {
            get
            {
                return this._selectedEvents;
            }

            // Replaces the whole selection collection at once. Items added to the existing one
            // notify through the ObservableCollection.
            set
            {
                this._selectedEvents = value;
                this.RaisePropertyChanged("SelectedEvents");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the WindowHeaderTitle.
        /// </summary>
        public string WindowHeaderTitle
        {
            get
            {
                return this._windowHeaderTitle;
            }

            set
            {
                this._windowHeaderTitle = value;
                this.RaisePropertyChanged("WindowHeaderTitle");
            }
        }

        /// <summary>
        /// Gets or sets ImportCommand.
        /// </summary>
        public ICommand Import { get; set; }

        /// <summary>
        /// Gets or sets CancelCommand.
        /// </summary>
        public ICommand Cancel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the OnSelectAll.
        /// </summary>
        public ICommand OnSelectAll { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the IsEkgEventGridVisible.
        /// </summary>
        public bool IsEkgEventGridVisible
        {
            // Starts true, so the event grid shows unless the owner hides it.
            get
            {
                return this._isEkgEventGridVisible;
            }

            set
            {
                this._isEkgEventGridVisible = value;
                this.RaisePropertyChanged("IsEkgEventGridVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the IsSelectedAll.
        /// </summary>
        public bool IsSelectedAll
        {
            get
            {
                return this._selectAll;
            }

            // The notified name comes from a shared constant rather than a literal. Its value must
            // equal the property name for bindings to refresh.
            set
            {
                this._selectAll = value;
                this.RaisePropertyChanged(StringDeclarations.IsSelectedAll);
            }
        }
    }
}
