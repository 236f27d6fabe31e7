using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// The DataValidationSummary ViewModel.
    /// </summary>
    public class DataValidationSummaryViewModel : BaseViewModel<Views.Interfaces.IDataValidationSummaryView>
    {
        /// <summary>
        /// An <see cref="ObservableCollection{DataValidationSummaryModel}"/>.
        /// </summary>
        private ObservableCollection<DataValidationSummaryModel> _validationRules;

        /// <summary>
        /// An <see cref="List{ValidationSummaryRecord}"/>.
        /// </summary>
        private List<ValidationSummaryRecord> _validationSummaryResult;

        /// <summary>
        /// An <see cref="CollectionView"/>.
        /// </summary>
        private CollectionView _validationRulesBind;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataValidationSummaryViewModel"/> class.
        /// </summary>
        /// <param name="view">A <see cref="Views.Interfaces.IDataValidationSummaryView"/>.</param>
        public DataValidationSummaryViewModel(Views.Interfaces.IDataValidationSummaryView view) : base(view)
        {
            // Starts empty rather than null, so a binding to ValidationRules never sees null.
            this.ValidationRules = new ObservableCollection<DataValidationSummaryModel>();
        }

        /// <summary>
        /// Gets or sets the ValidationRules.
        /// <see cref="ObservableCollection{DataValidationSummaryModel}"/>.
        /// </summary>
        public ObservableCollection<DataValidationSummaryModel> ValidationRules
        {
            // The setter notifies on replacement. Adding to or removing from the current
            // collection is reported by the ObservableCollection.
            get
            {
                return _validationRules;
            }

            set
            {
                _validationRules = value;
                RaisePropertyChanged("ValidationRules");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the JumpToPageCommand.
        /// <see cref="ICommand"/>.
        /// </summary>
        public ICommand JumpToPageCommand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ValidationSummaryResult.
        /// <see cref="List{ValidationSummaryRecord}"/>.
        /// </summary>
        public List<ValidationSummaryRecord> ValidationSummaryResult
        {
            // A List raises no change events. Edits made in place stay invisible to bindings until
            // a new list is assigned here.
            get
            {
                return _validationSummaryResult;
            }

            set
            {
                _validationSummaryResult = value;
                RaisePropertyChanged("ValidationSummaryResult");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the ValidationRulesBind.
        /// <see cref="CollectionView"/>.
        /// </summary>
        public CollectionView ValidationRulesBind
        {
            // Starts null. Bindings to this view show nothing until a CollectionView is assigned.
            get
            {
                return _validationRulesBind;
            }

            set
            {
                _validationRulesBind = value;
                RaisePropertyChanged("ValidationRulesBind");
            }
        }
    }
}
