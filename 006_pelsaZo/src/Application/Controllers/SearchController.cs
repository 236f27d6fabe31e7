/*
 * Runs a pick dialog over two collections the caller owns: lookupForSearch is shown through its
 * filtered default collection view, and lookupToSave is changed in place by the select, deselect,
 * add and move commands. The filter hides items already picked and items whose name does not match
 * the typed text, so each change to the picks or the text refreshes the view. Items are compared
 * as LookupValue or BasePMHXMedsAllergy, anything else only by its string. isRecordModified
 * records whether the picks changed, so that cancel asks for confirmation only then.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// A two-list pick dialog (MOLST, vehicle manufacturer, make and model): the left list holds
    /// what can be picked, filtered by the typed text, the right list what is picked. Save returns
    /// true; the caller reads the picked items from the collection it handed in.
    /// </summary>
    public class SearchController : Controller
    {
        #region "Variables"
        private readonly SearchViewModel searchViewModel;
        private readonly ObservableCollection<object> lookupForSearch;
        private readonly ObservableCollection<object> lookupToSave;
        private readonly IMessageBoxService messageBoxService;
        /// <summary>
        /// The default view of lookupForSearch; in WPF it is shared by every binding to that
        /// collection, so the filter set on it applies to all of them.
        /// </summary>
        private ICollectionView filterLookupValueForSearch;
        /// <summary>
        /// Set by add, select and deselect; moving an item does not set it.
        /// </summary>
        private bool isRecordModified;
        #endregion

        #region "Constructor"
        public SearchController(SearchViewModel model, ObservableCollection<object> lookupForSearch, ObservableCollection<object> lookupToSave, IMessageBoxService messageBoxService)
        {
            this.searchViewModel = model;
            this.lookupForSearch = lookupForSearch;
            this.lookupToSave = lookupToSave;
            this.messageBoxService = messageBoxService;
            // Runs in the constructor so the commands exist before ShowWindow.
            AttachModel();
        }
        #endregion

        /// <summary>
        /// Returns true on Save and false on a confirmed Cancel; Add starts disabled until
        /// SearchCommand enables it.
        /// </summary>
        public bool? ShowWindow(IView parentWindow, string displayTitle, bool icd9LayoutWithTreeView, bool isIcd9)
        {
            searchViewModel.DisplayTitle = displayTitle;
            searchViewModel.IsVisibleTreeView = icd9LayoutWithTreeView;
            searchViewModel.IsVisibleListView = !icd9LayoutWithTreeView;
            searchViewModel.IsIcd9 = isIcd9;
            searchViewModel.IsToggleICD9ButtonVisible = false;
            searchViewModel.IsAddButtonVisible = true;
            searchViewModel.IsAddButtonEnabled = false;
            searchViewModel.LookupForSearch = lookupForSearch;
            searchViewModel.LookupToSave = lookupToSave;
            return searchViewModel.ShowDialog(parentWindow);
        }

        /// <summary>
        /// The name an item is searched and compared by.
        /// </summary>
        internal static string ItemName(object item)
        {
            var lookupValue = item as LookupValue;
            if (lookupValue != null)
            {
                return lookupValue.Display.ToSafeString();
            }
            var pmhxMedsAllergy = item as BasePMHXMedsAllergy;
            return pmhxMedsAllergy != null ? pmhxMedsAllergy.Name.ToSafeString() : item.ToSafeString();
        }

        /// <summary>
        /// True when the item is already on the picked list: the same value, or for an entry
        /// without a value the same name.
        /// </summary>
        private bool IsPicked(object item)
        {
            var lookupValue = item as LookupValue;
            if (lookupValue != null)
            {
                // A LookupValue with a value is matched by value; one without a value, such as one
                // made by Add, by its display name, ignoring case.
                return lookupToSave.OfType<LookupValue>().Any(s => lookupValue.Value != null ? lookupValue.Value.Compare(s.Value) : string.Equals(s.Display, lookupValue.Display, StringComparison.OrdinalIgnoreCase));
            }
            var pmhxMedsAllergy = item as BasePMHXMedsAllergy;
            // Same id is required, and when the id is 0 the names must match too, so two entries
            // with id 0 and different names count as different.
            return pmhxMedsAllergy != null && lookupToSave.OfType<BasePMHXMedsAllergy>().Any(s => s.Id == pmhxMedsAllergy.Id && (s.Id != 0 || string.Equals(s.Name, pmhxMedsAllergy.Name, StringComparison.OrdinalIgnoreCase)));
        }

        private void OnValueChanged(object source, PropertyChangedEventArgs args)
        {
            // Refresh first: SearchCommand counts the filtered view, which must reflect the new
            // text.
            filterLookupValueForSearch.Refresh();
            SearchCommand(searchViewModel);
        }

        /// <summary>
        /// Set the commands of this controller on the model; the left list hides what is picked and
        /// what does not match the typed text.
        /// </summary>
        private void AttachModel()
        {
            using (new Tracer("SearchController-AttachModel"))
            {
                isRecordModified = false;
                searchViewModel.SearchCommand = new RelayCommand<SearchViewModel>(SearchCommand);
                searchViewModel.ClearCommand = new RelayCommand<SearchViewModel>(ClearCommand);
                searchViewModel.AddCommand = new RelayCommand<SearchViewModel>(AddCommand);
                searchViewModel.SelectCommand = new RelayCommand<SearchViewModel>(SelectCommand, CanSelect);
                searchViewModel.DeselectCommand = new RelayCommand<SearchViewModel>(DeselectCommand, CanDeselect);
                searchViewModel.SaveCommand = new RelayCommand<SearchViewModel>(model => searchViewModel.SetDialogResult(true));
                searchViewModel.CancelCommand = new RelayCommand<SearchViewModel>(CancelCommand);
                searchViewModel.UpCommand = new RelayCommand<SearchViewModel>(model => MoveSelected(-1), model => CanMove(-1));
                searchViewModel.DownCommand = new RelayCommand<SearchViewModel>(model => MoveSelected(1), model => CanMove(1));
                searchViewModel.Icd9PMHXNodeCollection = OptiMobileContext.Current.PmhxXmlNodeSearchDetails;
                // Only changes to FilterLookupValue call OnValueChanged.
                AddWeakEventListener(searchViewModel, OnValueChanged, "FilterLookupValue");
                filterLookupValueForSearch = CollectionViewSource.GetDefaultView(lookupForSearch);
                filterLookupValueForSearch.Filter = o =>
                {
                    if (IsPicked(o))
                    {
                        return false;
                    }
                    string searchText = searchViewModel.FilterLookupValue.ToSafeString().ToUpper();
                    if (string.IsNullOrEmpty(searchText))
                    {
                        return true;
                    }
                    // The criteria are chosen from the raw upper-cased text, which may carry '%';
                    // matching then uses the text with '%' trimmed from both ends.
                    SearchViewModel.SearchCriteria searchCriteria = SearchViewModel.SelectedSearchCriteria(searchText);
                    return SearchViewModel.MatchFound(ItemName(o).ToUpper(), searchCriteria, searchText.Trim('%'));
                };
            }
        }

        /// <summary>
        /// Add is offered only when nothing on the left list matches the typed text.
        /// </summary>
        private void SearchCommand(SearchViewModel model)
        {
            // Picked items are hidden too, so text matching only picked items gives a count of 0
            // and enables Add; AddCommand then rejects a name that is already picked.
            searchViewModel.IsAddButtonEnabled = searchViewModel.IsVisibleListView
                && !string.IsNullOrWhiteSpace(searchViewModel.FilterLookupValue)
                && (filterLookupValueForSearch as ListCollectionView).Count == 0;
        }

        private void ClearCommand(SearchViewModel model)
        {
            searchViewModel.FilterLookupValue = string.Empty;
            searchViewModel.SelectedLookupItemsForSearch = null;
            filterLookupValueForSearch.Refresh();
        }

        /// <summary>
        /// Adds the typed text as an entry of its own, unless an entry of that name is picked.
        /// </summary>
        private void AddCommand(SearchViewModel model)
        {
            string name = searchViewModel.FilterLookupValue.ToSafeString().Trim();
            // Rejects blank text and a name already picked, compared ignoring case.
            if (string.IsNullOrEmpty(name) || lookupToSave.Any(o => string.Equals(ItemName(o), name, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            isRecordModified = true;
            // The new entry follows the type of the first item of either list; a LookupValue is
            // made with only a display name and no value.
            if (lookupForSearch.FirstOrDefault() is BasePMHXMedsAllergy || lookupToSave.FirstOrDefault() is BasePMHXMedsAllergy)
            {
                lookupToSave.Add(new PMHX { Name = name });
            }
            else
            {
                lookupToSave.Add(new LookupValue { Display = name });
            }
            // Clearing the text raises OnValueChanged, which refreshes the filter and disables Add
            // again.
            searchViewModel.FilterLookupValue = string.Empty;
        }

        private void SelectCommand(SearchViewModel model)
        {
            isRecordModified = true;
            // The selection is copied before the picks change; the refresh then hides the picked
            // items from the left list.
            lookupToSave.AddRange(searchViewModel.SelectedLookupItemsForSearch.ToList());
            searchViewModel.SelectedLookupItemsForSearch = null;
            filterLookupValueForSearch.Refresh();
        }

        private void DeselectCommand(SearchViewModel model)
        {
            isRecordModified = true;
            // Copied first so the selection is not read while items are removed; after the
            // refresh, removed items show on the left again if they match the text.
            searchViewModel.SelectedLookupItemsToSave.ToList().ForEach(o => lookupToSave.Remove(o));
            searchViewModel.SelectedLookupItemsToSave = null;
            filterLookupValueForSearch.Refresh();
        }

        /// <summary>
        /// A cancel after picks asks before they are dropped.
        /// </summary>
        private void CancelCommand(SearchViewModel model)
        {
            // Short-circuits: with no change made, the dialog closes without asking.
            if (!isRecordModified || messageBoxService.ShowYesNo(StringDeclarations.WindowClose, MessageDeclarations.WindowCancel,
                    CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
            {
                searchViewModel.SetDialogResult(false);
            }
        }

        private bool CanSelect(SearchViewModel model)
        {
            // Picking is offered only in the list layout, not the tree layout.
            return searchViewModel.IsVisibleListView && searchViewModel.SelectedLookupItemsForSearch != null && searchViewModel.SelectedLookupItemsForSearch.Any();
        }

        private bool CanDeselect(SearchViewModel model)
        {
            return searchViewModel.SelectedLookupItemsToSave != null && searchViewModel.SelectedLookupItemsToSave.Any();
        }

        /// <summary>
        /// One picked item moves one place up (-1) or down (+1).
        /// </summary>
        private void MoveSelected(int step)
        {
            // CanMove guarantees exactly one selected item and a target inside the list; e.g. with
            // three items, Up on index 0 is disabled and Down moves it to index 1.
            int index = lookupToSave.IndexOf(searchViewModel.SelectedLookupItemsToSave.First());
            lookupToSave.Move(index, index + step);
        }

        private bool CanMove(int step)
        {
            if (searchViewModel.SelectedLookupItemsToSave == null || searchViewModel.SelectedLookupItemsToSave.Count() != 1)
            {
                return false;
            }
            int target = lookupToSave.IndexOf(searchViewModel.SelectedLookupItemsToSave.First()) + step;
            return target >= 0 && target < lookupToSave.Count;
        }
    }
}
