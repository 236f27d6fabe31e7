/*
 * Backs a lookup picker that has a search list and a save list, each with its own selection, plus
 * tree and list visibility flags, an ICD node collection and add and ICD toggle buttons. Two
 * static helpers interpret search text. SelectedSearchCriteria reads % markers at the ends of raw
 * text to choose starts-with, ends-with or contains, and MatchFound tests one node's text against
 * search text under that choice. SelectedSearchCriteria does not return the text with its %
 * removed, and MatchFound compares the search text as given, so a caller must strip the markers
 * itself or they are matched literally. Data properties notify on set; the command properties,
 * IsIcd9 and IsIcd10 do not.
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{

    /// <summary>
    /// View model for searching PMHX, medication and allergy lookups.
    /// </summary>
    public class PMHXMedsAllergySearchViewModel : ViewModel<IPMHXMedsAllergySearchView>
    {

        #region SearchCriteria

        /// <summary>
        /// Criteria used to match the search text.
        /// </summary>
        public enum SearchCriteria
        {
            /// <summary>
            /// StartsWith.
            /// </summary>
            StartsWith = 0,

            /// <summary>
            /// EndsWith.
            /// </summary>
            EndsWith = 1,

            /// <summary>
            /// Contains.
            /// </summary>
            Contains = 2
        }

        #endregion

        /// <summary>
        /// Application.Views.ViewModels.PMHXMedsAllergySearchViewModel.MatchFound(System.String,
        /// pelsaZo.Application.Views.ViewModels.PMHXMedsAllergySearchViewModel.SearchCriteria,
        /// System.String)
        /// </summary>
        public static bool MatchFound(string nodeText, SearchCriteria criteria, string searchText)
        {
            // Stays false for any value outside the three named criteria, so an undefined enum
            // value never matches.
            bool isMatched = false;
            switch (criteria)
            {
                case SearchCriteria.StartsWith:
                    // nodeText is trimmed directly, so it must not be null; the search text goes
                    // through ToSafeString before it is trimmed. Both sides are trimmed and
                    // compared ignoring case under the invariant culture, so " asthma" and "ASTH"
                    // match here.
                    isMatched = nodeText.Trim().StartsWith(System.ObjectExtensions.ToSafeString(searchText).Trim(), System.StringComparison.InvariantCultureIgnoreCase);
                    break;
                case SearchCriteria.EndsWith:
                    // Example: the node "Penicillin allergy" ends with the search "ALLERGY" when
                    // case is ignored, so this returns true.
                    isMatched = nodeText.Trim().EndsWith(System.ObjectExtensions.ToSafeString(searchText).Trim(), System.StringComparison.InvariantCultureIgnoreCase);
                    break;
                case SearchCriteria.Contains:
                    // IndexOf returns the first position or -1, so any position, including 0,
                    // counts as a match. For example, "Asthma" contains "sth" at index 1.
                    isMatched = nodeText.Trim().IndexOf(System.ObjectExtensions.ToSafeString(searchText).Trim(), System.StringComparison.InvariantCultureIgnoreCase) >= 0;
                    break;
            }

            return isMatched;
        }

        /// <summary>
        /// Application.Views.ViewModels.PMHXMedsAllergySearchViewModel.SelectedSearchCriteria(System.String).
        /// </summary>
        public static SearchCriteria SelectedSearchCriteria(string searchText)
        {
            // Uppercasing does not change the outcome, which depends only on '%' at either end.
            // searchText must not be null, since ToUpper is called on it directly.
            searchText = searchText.ToUpper();
            // Text with no % falls through both branches and keeps this default, so plain text
            // gives a starts-with search.
            SearchCriteria criteria = SearchCriteria.StartsWith;
            if (searchText.StartsWith("%"))
            {
                // TrimStart removes every leading %, not just one, so "%%ABC" is treated the same
                // as "%ABC".
                searchText = searchText.TrimStart('%');
                // Checked after the leading % is removed, so a lone "%" or "%%" becomes empty,
                // fails this test and yields EndsWith rather than Contains.
                if (searchText.EndsWith("%"))
                {
                    searchText = searchText.TrimEnd('%');
                    // Example: "%abc%" is uppercased to "%ABC%", loses its leading % to give
                    // "ABC%", still ends with % and so becomes Contains.
                    criteria = SearchCriteria.Contains;
                }
                else
                {
                    criteria = SearchCriteria.EndsWith;
                }

            }
            else if (searchText.EndsWith("%"))
            {
                // A trailing % alone chooses the same criteria as no marker at all; the trimmed
                // text is local and is discarded on return.
                searchText = searchText.TrimEnd('%');
                criteria = SearchCriteria.StartsWith;
            }
            return criteria;
        }

        /// <summary>
        /// The lists come in pairs: LookupForSearch goes with SelectedLookupItemsForSearch, and
        /// LookupToSave goes with SelectedLookupItemsToSave. Each selection is an IEnumerable that
        /// is replaced as a whole when set.
        /// </summary>
        private ObservableCollection<object> lookupForSearch;
        private IEnumerable<object> selectedLookupItemsForSearch;
        private ObservableCollection<object> lookupToSave;
        private IEnumerable<object> selectedLookupItemsToSave;
        private bool isVisibleTreeView;
        private bool isVisibleListView;
        /// <summary>
        /// Starts as an empty string rather than null, so reading the filter before any set gives
        /// "".
        /// </summary>
        private string filterLookupValue = string.Empty;
        private ICommand searchCommand;
        private ICommand clearCommand;
        private ICommand selectCommand;
        private ICommand deselectCommand;
        private ICommand saveCommand;
        private ICommand cancelCommand;
        private ICommand upCommand;
        private ICommand downCommand;

        private ICommand addCommand;
        private bool isAddButtonEnabled;
        private bool isAddButtonVisible;
        private ObservableCollection<PmhxXmlNode> icd9PMHXNodeCollection;
        private string iCDContent;
        private bool isToggleICD9ButtonVisible;

        public PMHXMedsAllergySearchViewModel(IPMHXMedsAllergySearchView view):base(view)
        {

        }

        #region Public Properties

        public ObservableCollection<object> LookupForSearch
        {
            get { return this.lookupForSearch; }
            set
            {
                lookupForSearch = value;
                RaisePropertyChanged("LookupForSearch");
            }
        }

        public IEnumerable<object> SelectedLookupItemsForSearch
        {
            get { return this.selectedLookupItemsForSearch; }
            set
            {
                selectedLookupItemsForSearch = value;
                RaisePropertyChanged("SelectedLookupItemsForSearch");
            }
        }

        public ObservableCollection<object> LookupToSave
        {
            get { return this.lookupToSave; }
            set
            {
                lookupToSave = value;
                RaisePropertyChanged("LookupToSave");
            }
        }

        public IEnumerable<object> SelectedLookupItemsToSave
        {
            get { return this.selectedLookupItemsToSave; }
            set
            {
                selectedLookupItemsToSave = value;
                RaisePropertyChanged("SelectedLookupItemsToSave");
            }
        }

        public bool IsVisibleTreeView
        {
            get { return this.isVisibleTreeView; }
            set
            {
                isVisibleTreeView = value;
                RaisePropertyChanged("IsVisibleTreeView");
            }
        }

        public bool IsVisibleListView
        {
            get { return this.isVisibleListView; }
            set
            {
                isVisibleListView = value;
                RaisePropertyChanged("IsVisibleListView");
            }
        }


        public string FilterLookupValue
        {
            get
            {
                return filterLookupValue;
            }
            set
            {
                filterLookupValue = value;
               RaisePropertyChanged("FilterLookupValue");
            }
        }

        /// <summary>
        /// This and the other command properties store the value without raising a change
        /// notification, so they should be assigned before the view binds.
        /// </summary>
        public ICommand SearchCommand
        {
            get { return searchCommand; }
            set { searchCommand = value; }
        }

        public ICommand ClearCommand
        {
            get { return clearCommand; }
            set { clearCommand = value; }
        }

        public ICommand SelectCommand
        {
            get { return selectCommand; }
            set { selectCommand = value; }
        }

        public ICommand DeselectCommand
        {
            get { return deselectCommand; }
            set { deselectCommand = value; }
        }

        public ICommand SaveCommand
        {
            get { return saveCommand; }
            set { saveCommand = value; }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
            set { cancelCommand = value; }
        }

      
        public ICommand UpCommand
        {
            get { return upCommand; }
            set { upCommand = value; }
        }

     
        public ICommand DownCommand
        {
            get { return downCommand; }
            set { downCommand = value; }
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the ICD9 toggle command.
        /// </summary>
        public ICommand ToggleICD9ButtonCommand { get; set; }

        /// <summary>
        /// Gets or sets the PMHX node collection.
        /// </summary>
        public ObservableCollection<PmhxXmlNode> Icd9PMHXNodeCollection
        {
            get
            {
                return icd9PMHXNodeCollection;
            }
            // Replacing the node collection raises a notification; changes made inside the
            // existing collection are reported by the collection itself.
            set
            {
                icd9PMHXNodeCollection = value;
                RaisePropertyChanged("Icd9PMHXNodeCollection");
            }
        }

        /// <summary>
        /// Gets or sets the add command.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return addCommand;
            }
            set
            {
                addCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether add button is enabled.
        /// </summary>
        public bool IsAddButtonEnabled
        {
            get
            {
                return isAddButtonEnabled;
            }
            set
            {
                isAddButtonEnabled = value;
                RaisePropertyChanged("IsAddButtonEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether add button is visible.
        /// </summary>
        public bool IsAddButtonVisible
        {
            get
            {
                return isAddButtonVisible;
            }

            set
            {
                isAddButtonVisible = value;
                RaisePropertyChanged("IsAddButtonVisible");
            }
        }

        /// <summary>
        /// Holds text only; nothing in this class sets it from IsIcd9 or IsIcd10.
        /// </summary>
        public string ICDContent
        {
            get
            {
                return iCDContent;
            }

            set
            {
                iCDContent = value;
                RaisePropertyChanged("ICDContent");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether toggle icd9 button is visible.
        /// </summary>
        public bool IsToggleICD9ButtonVisible
        {
            get
            {
                return isToggleICD9ButtonVisible;
            }
            set
            {
                isToggleICD9ButtonVisible = value;
                RaisePropertyChanged("IsToggleICD9ButtonVisible");
            }
        }

        #endregion
        /// <summary>
        /// Plain auto-properties with no notification; nothing here stops both from being true, or
        /// both false, at once.
        /// </summary>
        public bool IsIcd9 { get; set; }
        public bool IsIcd10 { get; set; }
        #endregion
    }
}
