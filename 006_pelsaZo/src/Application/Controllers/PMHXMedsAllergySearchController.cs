/*
 * Runs a modal search dialog in which the user filters a lookup list, moves picked entries into a
 * separate save list, reorders them, and then confirms or cancels. The constructor stores the two
 * shared collections and calls AttachModel. AttachModel binds each view-model command to a method
 * here. It also puts a filter on the search list's default collection view that hides entries
 * already in the save list and, when filter text exists, entries whose name does not match.
 * ShowWindow sets layout flags and button captions from its arguments and the title, then blocks
 * in ShowDialog. In the tree layout, InvokeSearchPMHX walks the node hierarchy, sharing
 * searchText, searchCriteria and nodestoExpand with SearchTextInNode. The save collection passed
 * in is edited in place, and nothing here undoes those edits on cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Forms;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    public class PMHXMedsAllergySearchController : Controller
    {
        #region "Variables"
        /// <summary>
        /// Commands read and write dialog state through this field; among the command methods, only
        /// AddCommand also reads its model argument.
        /// </summary>
        private PMHXMedsAllergySearchViewModel pMHXMedsAllergySearchViewModel;
        /// <summary>
        /// Standard search list given at construction. ToggleICD9ButtonCommand compares the view
        /// model's LookupForSearch to this reference to tell which list is on screen.
        /// </summary>
        private ObservableCollection<object> lookupForSearch;
        /// <summary>
        /// Full ICD list passed to ShowWindow; it may be null when the caller passes none.
        /// </summary>
        private ObservableCollection<object> lookupForSearchIcd9Full;
        /// <summary>
        /// The caller's save collection, edited in place. The filter hides every search entry whose
        /// Id, or Scode in the default-code case, already appears here.
        /// </summary>
        private ObservableCollection<object> lookupToSave;
        /// <summary>
        /// View whose filter drives the list layout. It is replaced whenever the shown list
        /// changes, so refreshes must go through this field rather than a view cached earlier.
        /// </summary>
        private ICollectionView filterLookupValueForSearch;
        /// <summary>
        /// Holds the standard list's view while the ICD10 full list is shown, so the same filter
        /// delegate can be reused; it stays null until the first ICD10 switch.
        /// </summary>
        private ICollectionView filterLookupValueForSearchICD9;
        /// <summary>
        /// Layout requested in ShowWindow, kept so toggling back to the standard list restores the
        /// same tree or list layout.
        /// </summary>
        private bool _icd9LayoutWithTreeView;
        /// <summary>
        /// Set by SelectCommand and DeselectCommand and read only by CancelCommand to decide
        /// whether to ask before closing. AddCommand, UpCommand and DownCommand leave it unchanged.
        /// </summary>
        private bool isRecordModified;
        private IMessageBoxService messageBoxService;
        /// <summary>
        /// When true, Add and Select are enabled only while the save list is empty.
        /// </summary>
        private bool isOpenFromPriorMedication;
        /// <summary>
        /// Caption shown again when toggling back to the standard list; ShowWindow overwrites it
        /// for ICD10.
        /// </summary>
        private string _originalICDContent = "Not Found? Search Full ICD9 List";
        /// <summary>
        /// Along with searchText below, this is set by InvokeSearchPMHX just before each tree walk
        /// and read by SearchTextInNode.
        /// </summary>
        private PMHXMedsAllergySearchViewModel.SearchCriteria searchCriteria = PMHXMedsAllergySearchViewModel.SearchCriteria.Contains;
        private string searchText = String.Empty;

        /// <summary>
        /// Leaf nodes matched during the current tree walk. A later leaf with the same ParentId as
        /// a recorded one skips the match step; InvokeSearchPMHX clears the list after each walk.
        /// </summary>
        List<PmhxXmlNode> nodestoExpand = new List<PmhxXmlNode>();
        #endregion

        #region "Constructor & Overrides"
        /// <summary>
        /// AttachModel runs here, so the commands and the filter exist before ShowWindow is called.
        /// </summary>
        public PMHXMedsAllergySearchController(PMHXMedsAllergySearchViewModel model, ObservableCollection<object> lookupForSearch, ObservableCollection<object> lookupToSave, IMessageBoxService messageBoxService)
        {
            this.pMHXMedsAllergySearchViewModel = model;
            this.lookupForSearch = lookupForSearch;
            this.lookupToSave = lookupToSave;
            this.messageBoxService = messageBoxService;
            AttachModel();
        }

        /// <summary>
        /// Configures the view model for one showing and returns the result of ShowDialog. Example:
        /// isIcd10 true with title "Primary Cause of Injury - Search" shows the toggle button
        /// captioned "Search Default Injury Codes" and keeps that caption for toggling back.
        /// </summary>
        public bool? ShowWindow(IView parentWindow, string displayTitle, bool icd9LayoutWithTreeView = false, bool isIcd9 = false, ObservableCollection<object> lookupForSearchIcd9Full = null, bool isOpenFromPriorMedication = false, bool isIcd10 = false)
        {
            this.isOpenFromPriorMedication = isOpenFromPriorMedication;
            this.lookupForSearchIcd9Full = lookupForSearchIcd9Full;

            pMHXMedsAllergySearchViewModel.DisplayTitle = displayTitle;
            pMHXMedsAllergySearchViewModel.IsVisibleTreeView = icd9LayoutWithTreeView;
            pMHXMedsAllergySearchViewModel.IsVisibleListView = !icd9LayoutWithTreeView;
            this._icd9LayoutWithTreeView = icd9LayoutWithTreeView;
            pMHXMedsAllergySearchViewModel.IsIcd9 = isIcd9;
            pMHXMedsAllergySearchViewModel.IsIcd10 = isIcd10;
            pMHXMedsAllergySearchViewModel.LookupForSearch = lookupForSearch;
            pMHXMedsAllergySearchViewModel.LookupToSave = lookupToSave;
            // Titles are compared exactly, including case. The four titles below hide the Add
            // button; any other title shows it.
            if (displayTitle.Equals("Diagnosis - Search"))
            {
                pMHXMedsAllergySearchViewModel.IsAddButtonVisible = false;
            }
            else if (displayTitle.Equals("Primary Cause of Injury - Search"))
            {
                pMHXMedsAllergySearchViewModel.IsAddButtonVisible = false;
            }
            else if (displayTitle.Equals("Hospital Procedure - Search"))
            {
                pMHXMedsAllergySearchViewModel.IsAddButtonVisible = false;
            }
            else if (displayTitle.Equals("Emergency Department Procedure - Search"))
            {
                pMHXMedsAllergySearchViewModel.IsAddButtonVisible = false;
            }
            else
            {
                pMHXMedsAllergySearchViewModel.IsAddButtonVisible = true;
            }

            // Add starts disabled. OnValueChanged or SearchCommand enables it once the filtered
            // list becomes empty.
            pMHXMedsAllergySearchViewModel.IsAddButtonEnabled = false;
            pMHXMedsAllergySearchViewModel.ICDContent = "Not Found? Search Full ICD9 List";
            if (pMHXMedsAllergySearchViewModel.IsIcd9)
            {
                // In the ICD9 case, the toggle is visible only in the list layout; if neither ICD
                // flag is set, its visibility is left as the view model already had it.
                pMHXMedsAllergySearchViewModel.IsToggleICD9ButtonVisible = pMHXMedsAllergySearchViewModel.IsVisibleListView ? true : false;
            }
            // This block runs after the ICD9 one, so when both flags are true, the ICD10
            // visibility and caption win.
            if (pMHXMedsAllergySearchViewModel.IsIcd10)
            {
                pMHXMedsAllergySearchViewModel.IsToggleICD9ButtonVisible = true;
                if (displayTitle.Equals("Primary Cause of Injury - Search"))
                {
                    pMHXMedsAllergySearchViewModel.ICDContent = "Search Default Injury Codes";
                    _originalICDContent = "Search Default Injury Codes";
                }
                else
                {
                    pMHXMedsAllergySearchViewModel.ICDContent = "Not Found? Search Full ICD10 List";
                    _originalICDContent = "Not Found? Search Full ICD10 List";
                }
            }
            return pMHXMedsAllergySearchViewModel.ShowDialog(parentWindow);
        }

        /// <summary>
        /// Runs on each FilterLookupValue change. It refreshes the filter, then enables Add only
        /// when the list layout shows no rows. Example: typing "ZZZ" with no matching names gives
        /// Count 0, so Add turns on; any match turns it off.
        /// </summary>
        public void OnValueChanged(object source, PropertyChangedEventArgs args)
        {
            this.filterLookupValueForSearch.Refresh();

            if (((this.filterLookupValueForSearch as System.Windows.Data.ListCollectionView).Count == 0) && (this.pMHXMedsAllergySearchViewModel.IsVisibleListView))
            {
                if (this.isOpenFromPriorMedication)
                {
                    // Opened from prior medication, a new custom entry is allowed only while
                    // nothing has been saved yet.
                    this.pMHXMedsAllergySearchViewModel.IsAddButtonEnabled = this.pMHXMedsAllergySearchViewModel.LookupToSave != null && this.pMHXMedsAllergySearchViewModel.LookupToSave.Count() < 1;
                }
                else
                {
                    this.pMHXMedsAllergySearchViewModel.IsAddButtonEnabled = true;
                }
            }
            else
            {
                this.pMHXMedsAllergySearchViewModel.IsAddButtonEnabled = false;
            }
        }

        /// <summary>
        /// Set model and properties from main view model and attach commands from this 
        /// controller to the model.
        /// </summary>	
        private void AttachModel()
        {
            // The Tracer lives for the using block, covering all command and filter setup.
            using (new Tracer("PMHXMedsAllergySearchController-AttachModel"))
            {
                this.isRecordModified = false;
                pMHXMedsAllergySearchViewModel.SearchCommand = new RelayCommand<PMHXMedsAllergySearchViewModel>(model => SearchCommand(model));
                pMHXMedsAllergySearchViewModel.ClearCommand = new RelayCommand<PMHXMedsAllergySearchViewModel>(model => ClearCommand(model));
                pMHXMedsAllergySearchViewModel.AddCommand = new RelayCommand<PMHXMedsAllergySearchViewModel>(model => AddCommand(model));
                pMHXMedsAllergySearchViewModel.SelectCommand = new RelayCommand<PMHXMedsAllergySearchViewModel>(model => SelectCommand(model), model => CanSelect(model));
                pMHXMedsAllergySearchViewModel.DeselectCommand = new RelayCommand<PMHXMedsAllergySearchViewModel>(model => DeselectCommand(model), model => CanDeselect(model));
                pMHXMedsAllergySearchViewModel.SaveCommand = new RelayCommand<PMHXMedsAllergySearchViewModel>(model => SaveCommand(model));
                pMHXMedsAllergySearchViewModel.CancelCommand = new RelayCommand<PMHXMedsAllergySearchViewModel>(model => CancelCommand(model));
                pMHXMedsAllergySearchViewModel.UpCommand = new RelayCommand<PMHXMedsAllergySearchViewModel>(model => UpCommand(model), model => CanUp(model));
                pMHXMedsAllergySearchViewModel.DownCommand = new RelayCommand<PMHXMedsAllergySearchViewModel>(model => DownCommand(model), model => CanDown(model));
                pMHXMedsAllergySearchViewModel.ToggleICD9ButtonCommand= new RelayCommand<PMHXMedsAllergySearchViewModel>(model => ToggleICD9ButtonCommand(model), model => CanToggleICD9ButtonCommand(model));
                // Tree nodes searched by SearchTextInNode in the tree layout.
                pMHXMedsAllergySearchViewModel.Icd9PMHXNodeCollection = OptiMobileContext.Current.PmhxXmlNodeSearchDetails;
                // Only FilterLookupValue changes are routed to OnValueChanged; other property
                // changes do not re-run the filter.
                AddWeakEventListener(pMHXMedsAllergySearchViewModel, OnValueChanged, "FilterLookupValue");
                // GetDefaultView returns the same view for the same collection, so any other
                // binding to lookupForSearch sees this filter too.
                filterLookupValueForSearch = CollectionViewSource.GetDefaultView(lookupForSearch);
                // The filter reads FilterLookupValue on every evaluation, so Refresh is all that
                // is needed after the text changes. The criteria are taken from the upper-cased
                // text before the '%' signs are stripped from its ends; "%ASTH%" yields criteria
                // from that full text and then matches against "ASTH".
                filterLookupValueForSearch.Filter = o =>
                {
                    string searchText = pMHXMedsAllergySearchViewModel.FilterLookupValue.ToUpper();
                    PMHXMedsAllergySearchViewModel.SearchCriteria searchCriteria = PMHXMedsAllergySearchViewModel.SelectedSearchCriteria(searchText);
                    searchText = searchText.Trim('%');

                    // Exact type check; subclasses of OtherEmsDetail take the other branch.
                    if (o.GetType().Equals(typeof(OtherEmsDetail)))
                    {
                        bool isMatchFound = PMHXMedsAllergySearchViewModel.MatchFound(((OtherEmsDetail)o).Name.ToUpper(), searchCriteria, searchText);
                        // Picked entries are found by Id, so an entry already in the save list
                        // stays hidden whatever the filter text.
                        var mobilequery = lookupToSave.Cast<OtherEmsDetail>()
                            .Where(s => s.Id == ((OtherEmsDetail)o).Id);
                           
                        if (!string.IsNullOrEmpty(pMHXMedsAllergySearchViewModel.FilterLookupValue))
                        {
                            // With text present, a row shows only if it is not picked and its name
                            // matches.
                            return (mobilequery.Count() == 0 & isMatchFound);
                        }
                        else
                        {
                            // With empty text, every entry not yet picked is shown.
                            return mobilequery.Count() == 0;
                        }
                    }
                    else
                    {
                        // Every non-OtherEmsDetail entry is treated as BasePMHXMedsAllergy, and
                        // the save list is cast the same way.
                        bool isMatchFound = PMHXMedsAllergySearchViewModel.MatchFound(((BasePMHXMedsAllergy)o).Name.ToUpper(), searchCriteria, searchText);
                        var query = lookupToSave.Cast<BasePMHXMedsAllergy>()
                            .Where(s => s.Id == ((BasePMHXMedsAllergy)o).Id);
                        // This is non-null only when o has Id 0 and the save list also holds an Id
                        // 0 entry. Custom entries made by AddCommand get Id 0, so matching by Id
                        // alone would hide every Id 0 search entry once one custom entry exists.
                        BasePMHXMedsAllergy defaultModifiers = query.Where(S => S.Id == Convert.ToDecimal(0)).FirstOrDefault();

                        // Check whether filtered list is holding default codes
                        if (defaultModifiers != null && (defaultModifiers.Id == 0))
                        {
                            // In that case, entries count as picked by matching Scode instead,
                            // with both o and the save list read as PMHX.
                            query = lookupToSave.Cast<PMHX>().Where(s => s.Scode == ((PMHX)o).Scode);
                        }

                        if (!string.IsNullOrEmpty(pMHXMedsAllergySearchViewModel.FilterLookupValue))
                        {
                            return ((query.Count() == 0) & (isMatchFound));
                        }
                        else
                        {
                            return query.Count() == 0;
                        }
                    }
                };
            }
        }

        public void SearchCommand(PMHXMedsAllergySearchViewModel model)
        {
            // This runs the search, then applies the same Add-button rule as OnValueChanged,
            // based on the refreshed filtered count.
            InvokeSearchPMHX();
            // Unlike OnValueChanged, this does not check IsVisibleListView, so the list view's
            // count decides even in the tree layout.
            if ((this.filterLookupValueForSearch as System.Windows.Data.ListCollectionView).Count == 0)
            {
                if (this.isOpenFromPriorMedication)
                {
                    this.pMHXMedsAllergySearchViewModel.IsAddButtonEnabled = this.pMHXMedsAllergySearchViewModel.LookupToSave != null && this.pMHXMedsAllergySearchViewModel.LookupToSave.Count() < 1;
                }
                else
                {
                    this.pMHXMedsAllergySearchViewModel.IsAddButtonEnabled = true;
                }
            }
            else
            {
                this.pMHXMedsAllergySearchViewModel.IsAddButtonEnabled = false;
            }
        }

        /// <summary>
        /// Switches between the standard lookup list and the full ICD list
        /// </summary>
        private void ToggleICD9ButtonCommand(PMHXMedsAllergySearchViewModel model)
        {
            // The lists are compared by reference: if the view model is not showing the standard
            // list, this switches back to it; otherwise it switches to the full list.
            if (pMHXMedsAllergySearchViewModel.LookupForSearch != this.lookupForSearch)
            {
                pMHXMedsAllergySearchViewModel.IsVisibleTreeView = this._icd9LayoutWithTreeView;
                pMHXMedsAllergySearchViewModel.IsVisibleListView = !this._icd9LayoutWithTreeView;
                // Clearing the text fires OnValueChanged, which refreshes the view that is current
                // before the swap.
                pMHXMedsAllergySearchViewModel.FilterLookupValue = string.Empty;
                pMHXMedsAllergySearchViewModel.LookupForSearch = this.lookupForSearch;
                filterLookupValueForSearch = CollectionViewSource.GetDefaultView(lookupForSearch);
                // For ICD10, the filter built in AttachModel was moved onto
                // filterLookupValueForSearchICD9 when switching to the full list. It is copied back
                // so the standard list keeps the same hide-picked and name-match rules.
                if (filterLookupValueForSearchICD9 != null)
                {
                    filterLookupValueForSearch.Filter = filterLookupValueForSearchICD9.Filter;
                }
                // Restores the caption chosen in ShowWindow, such as "Not Found? Search Full ICD10
                // List".
                pMHXMedsAllergySearchViewModel.ICDContent = this._originalICDContent;
            }
            else
            {
                // For ICD9, only the tree layout is shown for the full list, and the filter and
                // caption stay as they are. A second toggle then finds LookupForSearch differs
                // from the standard list and restores it.
                pMHXMedsAllergySearchViewModel.LookupForSearch =  this.lookupForSearchIcd9Full;
                if (pMHXMedsAllergySearchViewModel.IsIcd10)
                {
                    pMHXMedsAllergySearchViewModel.FilterLookupValue = string.Empty;
                    pMHXMedsAllergySearchViewModel.IsVisibleTreeView = false;
                    pMHXMedsAllergySearchViewModel.IsVisibleListView = true;
                    // IsIcd9 is cleared here and is not set back when returning to the standard
                    // list, so AddCommand later takes its ICD10 branch.
                    pMHXMedsAllergySearchViewModel.IsIcd9 = false;
                    // The standard view is kept, and the full list's view gets the same delegate.
                    // That delegate reads lookupToSave and the view model, so picked entries are
                    // hidden in the full list as well.
                    filterLookupValueForSearchICD9 = filterLookupValueForSearch;
                    filterLookupValueForSearch = CollectionViewSource.GetDefaultView(lookupForSearchIcd9Full);
                    filterLookupValueForSearch.Filter = filterLookupValueForSearchICD9.Filter;
                    pMHXMedsAllergySearchViewModel.ICDContent = "Back to standard list"; 
                }
                else
                {
                    pMHXMedsAllergySearchViewModel.IsVisibleTreeView = true;
                    pMHXMedsAllergySearchViewModel.IsVisibleListView = false;
                }               
            }
        }

        private bool CanToggleICD9ButtonCommand(PMHXMedsAllergySearchViewModel model)
        {
            // The toggle is never disabled by its command; only its visibility limits use.
            return true;
        }

        /// <summary>
        /// Searches lookup data based on search value
        /// </summary>
        void InvokeSearchPMHX()
        {
            // The wait cursor covers the list refresh and the tree walk, and is reset at the end.
            Cursor.Current = Cursors.WaitCursor;
            // Only the list layout needs the filter refreshed; the tree walk below runs in both
            // layouts.
            if (this.pMHXMedsAllergySearchViewModel.IsVisibleListView)
            {
                //This will refresh the list view
                filterLookupValueForSearch.Refresh();
            }

            // Here the '%' signs are trimmed before the criteria are chosen, unlike in the list
            // filter.
            searchText = this.pMHXMedsAllergySearchViewModel.FilterLookupValue.Trim('%');
            searchCriteria = PMHXMedsAllergySearchViewModel.SelectedSearchCriteria(searchText);
            SearchTextInNode(this.pMHXMedsAllergySearchViewModel.Icd9PMHXNodeCollection);
            // Clearing after the walk means each search starts with no remembered matches.
            nodestoExpand.Clear();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Matches search text for icd9 tree view layout
        /// </summary>
        void SearchTextInNode(IEnumerable<PmhxXmlNode> childs)
        {
            // Recursive depth-first walk. A leaf matching non-empty text expands its parent and is
            // recorded; any other node is collapsed and its children are walked. Example: text
            // "ASTH" under group G with leaves "ASTHMA" and "COPD": G is collapsed and walked,
            // ASTHMA matches and expands G, and COPD skips the match step because a recorded leaf
            // shares its ParentId. COPD is then hidden, and G is visible because it is expanded.
            if (childs != null)
            {
                childs.ForEach(c =>
                {
                    if (nodestoExpand.Where(p => p.ParentId.Equals(c.ParentId) && c.IsLeaf).Count() == 0)
                    {
                        if (!string.IsNullOrEmpty(searchText) && c.IsLeaf && PMHXMedsAllergySearchViewModel.MatchFound(c.Name, searchCriteria, searchText))
                        {
                            c.Parent.IsExpanded = true;
                            nodestoExpand.Add(c);
                        }
                        else
                        {
                            c.IsExpanded = false;
                            SearchTextInNode(c.Childs);
                        }
                    }
                    // This runs after the children are walked, so a parent becomes visible once
                    // any child leaf has expanded it; leaves are then overridden by their own name
                    // match.
                    c.IsVisible = (string.IsNullOrEmpty(searchText) || c.IsExpanded);
                    if (c.IsLeaf)
                    {
                        c.IsVisible = PMHXMedsAllergySearchViewModel.MatchFound(c.Name, searchCriteria, searchText);
                    }
                });
            }
        }

        /// <summary>
        /// Clears the search value and selection and refreshes the lists
        /// </summary>
        private void ClearCommand(PMHXMedsAllergySearchViewModel model)
        {
            // Each list property is set to null and back, so it passes through a different value
            // before returning to the same collection; the collections' contents are unchanged.
            pMHXMedsAllergySearchViewModel.LookupToSave = null;
            pMHXMedsAllergySearchViewModel.LookupToSave = this.lookupToSave;
            var tempLookupForSearch = pMHXMedsAllergySearchViewModel.LookupForSearch;
            pMHXMedsAllergySearchViewModel.LookupForSearch = null;
            pMHXMedsAllergySearchViewModel.LookupForSearch = tempLookupForSearch;
            // Clearing the text fires OnValueChanged on the view in use at that moment.
            pMHXMedsAllergySearchViewModel.FilterLookupValue = string.Empty;
            // The view is re-fetched from whichever list is shown, standard or full.
            filterLookupValueForSearch = CollectionViewSource.GetDefaultView(pMHXMedsAllergySearchViewModel.LookupForSearch);
            pMHXMedsAllergySearchViewModel.SelectedLookupItemsForSearch = null;
            filterLookupValueForSearch.Refresh();
            // Runs the tree walk with empty text, which makes the non-leaf tree nodes visible
            // again.
            InvokeSearchPMHX();
        }

        /// <summary>
        /// Adds the search value as a custom entry to the lookup to save list, unless an entry with that name is already there
        /// </summary>
        private void AddCommand(PMHXMedsAllergySearchViewModel model)
        {
            // The dialog title picks the entry type. The allergy duplicate check ignores case and
            // surrounding spaces, so "Peanut " matches an existing "peanut". The other branches
            // ignore case but not spaces, and only the history branch rejects empty or blank text.
            if (model.DisplayTitle == "Allergies - Search")
            {
                Allergy customAllergy = new Allergy();
                customAllergy.Name = model.FilterLookupValue;
                customAllergy.Id = 0;
                customAllergy.AllergyId = 0;
                if (this.lookupToSave.Cast<BasePMHXMedsAllergy>().FirstOrDefault(r => r.Name.ToSafeString().ToLower().Trim().Equals(customAllergy.Name.ToLower().Trim())) == null)
                {
                    this.lookupToSave.Add(customAllergy);
                }
            }
            else if (model.DisplayTitle == "Past Medical History - Search")
            {
                if (string.IsNullOrWhiteSpace(model.FilterLookupValue))
                {
                    return ;
                }
                PMHX customPmhx = new PMHX();
                customPmhx.Name = model.FilterLookupValue;
                // IsIcd9 is tested first. The ICD branches give the custom entry Id -99, and its
                // Icd9Type letter depends on which layout is visible; a plain list gives Id 0.
                if (pMHXMedsAllergySearchViewModel.IsIcd9)
                {
                    customPmhx.Id = new decimal(-99);
                    customPmhx.PmhxId = -99;
                    customPmhx.Icd9Type = pMHXMedsAllergySearchViewModel.IsVisibleTreeView ? "F" : "S";
                }
                else if (pMHXMedsAllergySearchViewModel.IsIcd10)
                {
                    customPmhx.Id = new decimal(-99);
                    customPmhx.PmhxId = -99;
                    customPmhx.Icd9Type = pMHXMedsAllergySearchViewModel.IsVisibleListView ? "T" : "S";
                }
                else
                {
                    customPmhx.Id = 0;
                    customPmhx.PmhxId = 0;
                }
                
                if (this.lookupToSave.Cast<BasePMHXMedsAllergy>().FirstOrDefault(r => r.Name.ToSafeString().ToLower().Equals(customPmhx.Name.ToLower())) == null)
                {
                    this.lookupToSave.Add(customPmhx);
                }
            }
            else if ((model.DisplayTitle == "Medications - Add/Edit") || (model.DisplayTitle == "Medication - Search"))
            {
                Meds customMeds = new Meds();
                customMeds.Name = model.FilterLookupValue;
                customMeds.Id = 0;
                customMeds.MedsId = 0;
                if (this.lookupToSave.Cast<BasePMHXMedsAllergy>().FirstOrDefault(r => r.Name.ToSafeString().ToLower().Equals(customMeds.Name.ToLower())) == null)
                {
                    this.lookupToSave.Add(customMeds);
                }
            }
            else if (model.DisplayTitle == "MOLST - Search")
            {
                // This branch sets only the name.
                PMHX CustMOLST = new PMHX();
                CustMOLST.Name = model.FilterLookupValue;
                if (this.lookupToSave.Cast<BasePMHXMedsAllergy>().FirstOrDefault(r => r.Name.ToSafeString().ToLower().Equals(CustMOLST.Name.ToLower())) == null)
                {
                    this.lookupToSave.Add(CustMOLST);
                }
            }
            else if (model.DisplayTitle == "Other Ems - Search")
            {
                OtherEmsDetail customEms = new OtherEmsDetail();
                customEms.Name = model.FilterLookupValue;
                // Custom Other EMS entries get Scode "s", and the duplicate check reads the save
                // list as OtherEmsDetail.
                customEms.Scode = "s";
                if (this.lookupToSave.Cast<OtherEmsDetail>().FirstOrDefault(r => r.Name.ToSafeString().ToLower().Equals(customEms.Name.ToLower())) == null)
                {
                    this.lookupToSave.Add(customEms);
                }
            }
        }

        /// <summary>
        /// To Select list of lookup to add in listview on right side and selected to save based on condition.
        /// </summary>
        private void SelectCommand(PMHXMedsAllergySearchViewModel model)
        {
            // This is marked as modified even in the tree layout, where nothing is moved.
            this.isRecordModified = true;
            if (this.pMHXMedsAllergySearchViewModel.IsVisibleListView)
            {
                // After the items are added, the refresh lets the filter hide them from the search
                // list, and the cleared selection leaves Select disabled until something new is
                // picked.
                this.lookupToSave.AddRange(this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsForSearch);
                this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsForSearch = null;
                filterLookupValueForSearch.Refresh();
            }         
        }

        /// <summary>
        /// To de select items from listview apply on right side and selected to save items also.
        /// </summary>
        private void DeselectCommand(PMHXMedsAllergySearchViewModel model)
        {
            this.isRecordModified = true;
            // Walks the selection from last to first, removing each item from the save list by
            // reference. The refresh afterwards makes removed entries reappear in the search list.
            for (int i = this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave.Count() - 1; i >= 0; i--)
            {
                this.pMHXMedsAllergySearchViewModel.LookupToSave.Remove(this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave.ElementAt(i));
            }
            pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave = null;
            filterLookupValueForSearch.Refresh();
        }     

        /// <summary>
        /// set to true for Dialog result
        /// </summary>
        private void SaveCommand(PMHXMedsAllergySearchViewModel model)
        {
            // A true dialog result ends ShowDialog; the save list already holds the user's
            // changes.
            pMHXMedsAllergySearchViewModel.SetDialogResult(true);
        }

        /// <summary>
        /// set to false for Dialog result
        /// </summary>
        private void CancelCommand(PMHXMedsAllergySearchViewModel model)
        {
            // Closing asks for confirmation only after a Select or Deselect; answering No keeps
            // the dialog open.
            if (this.isRecordModified)
            {
                if (this.messageBoxService.ShowYesNo(StringDeclarations.WindowClose,
                                                     MessageDeclarations.WindowCancel,
                                                     CustomDialogIcon.Information,
                                                     StringDeclarations.Yes, StringDeclarations.No)
                                                     == CustomDialogResult.Yes)
                {
                    pMHXMedsAllergySearchViewModel.SetDialogResult(false);
                }
            }
            else
            {
                pMHXMedsAllergySearchViewModel.SetDialogResult(false);
            }
        }

        /// <summary>
        /// Select command can enable based on selected items and listview visibility
        /// </summary>
        private bool CanSelect(PMHXMedsAllergySearchViewModel model)
        {
            // In the tree layout, Select is always enabled. In the list layout, it needs at least
            // one highlighted entry, and when opened from prior medication, also an empty save
            // list.
            if(this.pMHXMedsAllergySearchViewModel.IsVisibleListView)
            {
                if (this.isOpenFromPriorMedication && this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsForSearch != null && this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsForSearch.Count() > 0)
                {
                    return this.pMHXMedsAllergySearchViewModel.LookupToSave != null && this.pMHXMedsAllergySearchViewModel.LookupToSave.Count() < 1;
                }
                else
                {
                    return this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsForSearch != null && this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsForSearch.Count() > 0;
                }
            }
            
            return true;
        }

        /// <summary>
        /// de select command can enable based on selected items
        /// </summary>
        private bool CanDeselect(PMHXMedsAllergySearchViewModel model)
        {
            // Deselect needs at least one highlighted entry in the save list.
            return this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave != null && this.pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave.Count() > 0;
        }

        /// <summary>
        /// To Up selected items to save in listview
        /// </summary>
        private void UpCommand(PMHXMedsAllergySearchViewModel model)
        {
            int itemidx = -1;
            // Moves the first selected save entry one place up. CanUp guarantees exactly one
            // selection at index 1 or more; for example, index 2 moves to 1.
            itemidx = (pMHXMedsAllergySearchViewModel.LookupToSave.IndexOf(pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave.FirstOrDefault()));
            pMHXMedsAllergySearchViewModel.LookupToSave.Move(itemidx, itemidx - 1);
        }

        /// <summary>
        /// To Down selected items to save in listview
        /// </summary>
        private void DownCommand(PMHXMedsAllergySearchViewModel model)
        {
            int itemidx = -1;
            // Moves the first selected save entry one place down. CanDown guarantees the index is
            // below the last; for example, index 0 in a three-item list moves to 1.
            itemidx = (pMHXMedsAllergySearchViewModel.LookupToSave.IndexOf(pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave.FirstOrDefault()));
            pMHXMedsAllergySearchViewModel.LookupToSave.Move(itemidx, itemidx + 1);
        }

        /// <summary>
        /// Determines whether Up command is enable
        /// </summary>
        /// <returns>return bool True/False</returns>
        private bool CanUp(PMHXMedsAllergySearchViewModel model)
        {
            // Reordering works on exactly one selected entry; zero or several disable it.
            if (pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave == null || pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave.Count() != 1)
            {
                return false;
            }
            else if (pMHXMedsAllergySearchViewModel.LookupToSave.IndexOf(pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave.FirstOrDefault()) <= 0)
            {
                return false;                
            }
            return true;
        }

        /// <summary>
        /// Determines whether Down command is enable
        /// </summary>
        /// <returns>return bool True/False</returns>
        private bool CanDown(PMHXMedsAllergySearchViewModel model)
        {
            // As with Up, exactly one selected entry is required.
            if (pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave == null || pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave.Count() != 1)
            {
                return false;
            }
            else if (pMHXMedsAllergySearchViewModel.LookupToSave.IndexOf(pMHXMedsAllergySearchViewModel.SelectedLookupItemsToSave.FirstOrDefault()) >= pMHXMedsAllergySearchViewModel.LookupToSave.Count - 1)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
