using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// View Model of Ekg Case.
    /// </summary>
    public class EkgCasesViewModel : BaseViewModel<Views.Interfaces.IEkgCasesView>
    {
        /// <summary>
        /// An <see cref="EkgCaseModel"/>.
        /// </summary>
        private ObservableCollection<EkgCaseModel> _ekgCases;

        /// <summary>
        /// An <see cref="EkgCaseModel"/>.
        /// </summary>
        private EkgCaseModel _selectedCase;

        /// <summary>
        /// An <see cref="bool"/>.
        /// </summary>
        private bool _isZollCopyVisible;

        /// <summary>
        /// An <see cref="bool"/>.
        /// </summary>
        private bool _hideAlreadyImportedEKG;

        /// <summary>
        /// An <see cref="bool"/>.
        /// </summary>
        private bool _importEKGFilterVisibility;

        /// <summary>
        /// An <see cref="string"/>.
        /// </summary>
        private string windowHeaderTitle;

        /// <summary>
        /// Initializes a new instance of the <see cref="EkgCasesViewModel"/> class.
        /// </summary>
        /// <param name="view"> An <see cref="Views.Interfaces.IEkgCasesView"/>.</param>
        public EkgCasesViewModel(Views.Interfaces.IEkgCasesView view) : base(view)
        {
        }

        /// <summary>
        /// Gets or Sets EkgCases.
        /// </summary>
        public ObservableCollection<EkgCaseModel> EkgCases
        {
            // Starts null because the constructor assigns nothing. Bindings get a collection only
            // once the owner sets one.
            get
            {
                return this._ekgCases;
            }

            set
            {
                this._ekgCases = value;
                this.RaisePropertyChanged("EkgCases");
            }
        }

        /// <summary>
        /// Gets or Sets Selected Case.
        /// </summary>
        public EkgCaseModel SelectedCase
        {
            get
            {
                return this._selectedCase;
            }

            // Null clears the selection. The setter notifies either way.
            set
            {
                this._selectedCase = value;
                this.RaisePropertyChanged("SelectedCase");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the WindowHeaderTitle.
        /// </summary>
        public string WindowHeaderTitle
        {
            get
            {
                return this.windowHeaderTitle;
            }

            set
            {
                this.windowHeaderTitle = value;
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
        /// Gets or sets a value indicating whether the OnFilterImportedEKG.
        /// </summary>
        public ICommand OnFilterImportedEKG { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the IsZollCopyVisible.
        /// </summary>
        public bool IsZollCopyVisible
        {
            // All three flags start false, so the copy option and the import filter stay hidden
            // until set.
            get
            {
                return this._isZollCopyVisible;
            }

            set
            {
                this._isZollCopyVisible = value;
                this.RaisePropertyChanged("IsZollCopyVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the ImportEKGFilterVisibility.
        /// </summary>
        public bool ImportEKGFilterVisibility
        {
            get
            {
                return this._importEKGFilterVisibility;
            }

            // Its value is a bool despite the name. A view binding it to Visibility needs a
            // converter.
            set
            {
                this._importEKGFilterVisibility = value;
                this.RaisePropertyChanged("ImportEKGFilterVisibility");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the HideAlreadyImportedEKG.
        /// </summary>
        public bool HideAlreadyImportedEKG
        {
            get
            {
                return this._hideAlreadyImportedEKG;
            }

            // Setting this only stores and notifies. Any filtering of EkgCases happens elsewhere.
            set
            {
                this._hideAlreadyImportedEKG = value;
                this.RaisePropertyChanged("HideAlreadyImportedEKG");
            }
        }
    }
}
