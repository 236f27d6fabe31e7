using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;
using pelsaZo.Framework;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// The Search View Model.
    /// </summary>
    public class SearchViewModel : ViewModel<ISearchView>
    {
        /// <summary>
        /// An <see cref="ObservableCollection{Lookup}" />.
        /// </summary>
        private ObservableCollection<object> lookupForSearch;

        /// <summary>
        /// An <see cref="IEnumerable{Lookup}" />.
        /// </summary>
        private IEnumerable<object> selectedLookupItemsForSearch;

        /// <summary>
        /// An <see cref="ObservableCollection{Lookup}" />.
        /// </summary>
        private ObservableCollection<object> lookupToSave;

        /// <summary>
        /// An <see cref="IEnumerable{Lookup}" />.
        /// </summary>
        private IEnumerable<object> selectedLookupItemsToSave;

        /// <summary>
        /// The isVisible flag for tree view.
        /// </summary>
        private bool isVisibleTreeView;

        /// <summary>
        /// The isVisible flag for list view.
        /// </summary>
        private bool isVisibleListView;

        /// <summary>
        /// A <see cref="string" />.
        /// </summary>
        private string filterLookupValue = string.Empty;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand searchCommand;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand clearCommand;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand selectCommand;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand deselectCommand;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand saveCommand;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand cancelCommand;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand upCommand;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand downCommand;

        /// <summary>
        /// An <see cref="ICommand" />.
        /// </summary>
        private ICommand addCommand;

        /// <summary>
        /// The add button enabled flag.
        /// </summary>
        private bool isAddButtonEnabled;

        /// <summary>
        /// The add button visible flag.
        /// </summary>
        private bool isAddButtonVisible;

        /// <summary>
        /// A PMHx Collection.
        /// </summary>
        private ObservableCollection<PmhxXmlNode> icd9PMHXNodeCollection;

        /// <summary>
        /// The ICD-10 visible flag.
        /// </summary>
        private bool isToggleICD9ButtonVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchViewModel" /> class.
        /// </summary>
        /// <param name="view">A <see cref="ISearchView" />.</param>
        public SearchViewModel(ISearchView view) : base(view)
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="ObservableCollection{Lookup}" />.
        /// </summary>
        public ObservableCollection<object> LookupForSearch
        {
            // Starts null, because the constructor assigns no collection. Bindings see null until
            // the owner sets one.
            get
            {
                return this.lookupForSearch;
            }

            set
            {
                this.lookupForSearch = value;
                // The name passed to RaisePropertyChanged must match the property name exactly, or
                // bound controls are not refreshed. Keep the two in step when renaming.
                this.RaisePropertyChanged("LookupForSearch");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IEnumerable{Lookup}" />.
        /// </summary>
        public IEnumerable<object> SelectedLookupItemsForSearch
        {
            // Replacing the selection raises a notification. Changes made inside the same sequence
            // raise none, because IEnumerable carries no change events.
            get
            {
                return this.selectedLookupItemsForSearch;
            }

            set
            {
                this.selectedLookupItemsForSearch = value;
                this.RaisePropertyChanged("SelectedLookupItemsForSearch");
            }
        }

        /// <summary>
        /// Gets or Sets the <see cref="ObservableCollection{Lookup}" />.
        /// </summary>
        public ObservableCollection<object> LookupToSave
        {
            // Starts null like LookupForSearch. Items added to an assigned ObservableCollection
            // notify on their own, but swapping the collection goes through this setter.
            get
            {
                return this.lookupToSave;
            }

            set
            {
                this.lookupToSave = value;
                this.RaisePropertyChanged("LookupToSave");
            }
        }

        /// <summary>
        /// Gets or Sets the <see cref="IEnumerable{Lookup}" />.
        /// </summary>
        public IEnumerable<object> SelectedLookupItemsToSave
        {
            get
            {
                return this.selectedLookupItemsToSave;
            }

            set
            {
                this.selectedLookupItemsToSave = value;
                this.RaisePropertyChanged("SelectedLookupItemsToSave");
            }
        }

        /// <summary>
        /// Gets or sets the isVisible flag for tree view.
        /// </summary>
        public bool IsVisibleTreeView
        {
            get
            {
                return this.isVisibleTreeView;
            }

            set
            {
                // Tree and list visibility are separate flags. Nothing here keeps them exclusive,
                // so whoever sets one must set the other too.
                this.isVisibleTreeView = value;
                this.RaisePropertyChanged("IsVisibleTreeView");
            }
        }

        /// <summary>
        /// Gets or sets the isVisible flag for list view.
        /// </summary>
        public bool IsVisibleListView
        {
            get
            {
                return this.isVisibleListView;
            }

            set
            {
                this.isVisibleListView = value;
                this.RaisePropertyChanged("IsVisibleListView");
            }
        }

        /// <summary>
        /// Gets or sets the Filter Lookup text box value.
        /// </summary>
        public string FilterLookupValue
        {
            get
            {
                return this.filterLookupValue;
            }

            // Starts as an empty string rather than null. The setter stores null as given.
            set
            {
                this.filterLookupValue = value;
                this.RaisePropertyChanged("FilterLookupValue");
            }
        }

        /// <summary>
        /// Gets or sets Search Command.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return this.searchCommand;
            }

            // Command setters raise no change notification. A command assigned after the view has
            // bound is not picked up, so assign commands before binding.
            set
            {
                this.searchCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets Clear Command.
        /// </summary>
        public ICommand ClearCommand
        {
            get
            {
                return this.clearCommand;
            }

            set
            {
                this.clearCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the Select command.
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return this.selectCommand;
            }

            set
            {
                this.selectCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the Deselect command.
        /// </summary>
        public ICommand DeselectCommand
        {
            get
            {
                return this.deselectCommand;
            }

            set
            {
                this.deselectCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the Save command.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return this.saveCommand;
            }

            set
            {
                this.saveCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets Cancel Command.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return this.cancelCommand;
            }

            set
            {
                this.cancelCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets Up Command.
        /// </summary>
        public ICommand UpCommand
        {
            get
            {
                return this.upCommand;
            }

            set
            {
                this.upCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets Down Command.
        /// </summary>
        public ICommand DownCommand
        {
            get
            {
                return this.downCommand;
            }

            set
            {
                this.downCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets ToggleICD9ButtonCommand Command.
        /// </summary>
        public ICommand ToggleICD9ButtonCommand { get; set; }

        /// <summary>
        /// Gets or sets PMHxNodeCollection.
        /// </summary>
        public ObservableCollection<PmhxXmlNode> Icd9PMHXNodeCollection
        {
            get
            {
                return this.icd9PMHXNodeCollection;
            }

            // Replacing the collection notifies, and edits inside it are reported by the
            // ObservableCollection itself. It starts null.
            set
            {
                this.icd9PMHXNodeCollection = value;
                this.RaisePropertyChanged("Icd9PMHXNodeCollection");
            }
        }

        /// <summary>
        /// Gets or sets Add Command.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return this.addCommand;
            }

            set
            {
                this.addCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsAddButtonEnabled.
        /// </summary>
        public bool IsAddButtonEnabled
        {
            get
            {
                return this.isAddButtonEnabled;
            }

            // Enabled and visible are separate flags, so the Add button can be shown while
            // disabled.
            set
            {
                this.isAddButtonEnabled = value;
                this.RaisePropertyChanged("IsAddButtonEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsAddButtonVisible.
        /// </summary>
        public bool IsAddButtonVisible
        {
            get
            {
                return this.isAddButtonVisible;
            }

            set
            {
                this.isAddButtonVisible = value;
                this.RaisePropertyChanged("IsAddButtonVisible");
            }
        }

        /// <summary>
        /// Gets or sets isToggleICD9ButtonVisible value for Visibility.
        /// </summary>
        public bool IsToggleICD9ButtonVisible
        {
            get
            {
                return this.isToggleICD9ButtonVisible;
            }

            set
            {
                this.isToggleICD9ButtonVisible = value;
                this.RaisePropertyChanged("IsToggleICD9ButtonVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsIcd9.
        /// </summary>
        public bool IsIcd9 { get; set; }

        /// <summary>
        /// The search string used to match PMHx Node.
        /// </summary>
        /// <param name="nodeText">Node text string<see cref="string"/>.</param>
        /// <param name="criteria">criteria for search<see cref="SearchViewModel.SearchCriteria"/>.</param>
        /// <param name="searchText">search text for matching nodes<see cref="string"/>.</param>
        /// <returns>A boolean value to match the words.</returns>
        public static bool MatchFound(string nodeText, SearchViewModel.SearchCriteria criteria, string searchText)
        {
            // Stays false for any criteria value outside the three enum members.
            bool found = false;

            // A null nodeText throws NullReferenceException at Trim in every branch.
            switch (criteria)
            {
                case SearchCriteria.StartsWith:
                    // Both sides are trimmed before comparing, so surrounding spaces never affect
                    // a match. Example: node "  Asthma " with text "ast" matches under StartsWith,
                    // ignoring case.
                    found = nodeText.Trim().StartsWith(searchText.ToSafeString().Trim(), System.StringComparison.InvariantCultureIgnoreCase);
                    break;

                case SearchCriteria.EndsWith:
                    found = nodeText.Trim().EndsWith(searchText.ToSafeString().Trim(), System.StringComparison.InvariantCultureIgnoreCase);
                    break;

                case SearchCriteria.Contains:
                    found = nodeText.Trim().IndexOf(searchText.ToSafeString().Trim(), System.StringComparison.InvariantCultureIgnoreCase) >= 0;
                    break;
            }

            return found;
        }

        /// <summary>
        /// The search string used to match PMHx Node.
        /// </summary>
        /// <param name="searchText">search text string<see cref="SearchViewModel.SearchCriteria"/>.</param>
        /// <returns>A <see cref="SearchViewModel.SearchCriteria"/>.</returns>
        public static SearchCriteria SelectedSearchCriteria(string searchText)
        {
            // A null searchText throws here before any wildcard check.
            searchText = searchText.ToUpper();
            // Text with no % at either end keeps this default.
            SearchCriteria criteria = SearchCriteria.StartsWith;
            // Wildcard rules: "%ASTH" gives EndsWith, "ASTH%" gives StartsWith, "%ASTH%" gives
            // Contains, and "ASTH" gives StartsWith.
            if (searchText.StartsWith("%"))
            {
                // TrimStart removes every leading %, so "%" or "%%" leaves an empty string. That
                // string no longer ends with %, so the result is EndsWith.
                searchText = searchText.TrimStart('%');
                if (searchText.EndsWith("%"))
                {
                    searchText = searchText.TrimEnd('%');
                    criteria = SearchCriteria.Contains;
                }
                else
                {
                    criteria = SearchCriteria.EndsWith;
                }
            }
            else if (searchText.EndsWith("%"))
            {
                searchText = searchText.TrimEnd('%');
                criteria = SearchCriteria.StartsWith;
            }

            // Only the criteria is returned. The trimmed searchText is a local copy and does not
            // reach the caller.
            return criteria;
        }

        /// <summary>
        /// An Search Criteria.
        /// </summary>
        public enum SearchCriteria
        {
            /// <summary>
            /// Member order fixes the underlying values (StartsWith 0, EndsWith 1, Contains 2).
            /// Reordering changes any integer form that is stored or compared.
            /// </summary>
            StartsWith,
            EndsWith,
            Contains,
        }
    }
}
