/*
 * Groups pages under a display name, with expanded, selected, visible and highlight state for a
 * navigation list. SetHighlightStatus takes the highest IsHighlight among pages whose level is
 * above zero and whose IsVisible and IsVisibleByConfiguration are both true. It gives 0 when no
 * page qualifies.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace pelsaZo.Framework.Dynamic.Views {
    public class PageGroup : Model {
        private string displayName;
        private ObservableCollection<Page> pages;
        /// <summary>
        /// Groups start hidden, whereas pages start visible.
        /// </summary>
        private bool isVisible;
        private bool isExpanded;
        private int isHighlight;
        private bool isSelected;

        /// <summary>
        /// Pages starts as an empty collection, but Tables stays null until assigned.
        /// </summary>
        public PageGroup() {
            pages = new ObservableCollection<Page>();
        }

        public string DisplayName {
            get { return displayName; }
            set {
                displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        public ObservableCollection<Page> Pages {
            get { return pages; }
            // Replaces the whole collection. Setting null makes SetHighlightStatus throw.
            set { pages = value; RaisePropertyChanged("Pages"); }
        }

        public ObservableCollection<DynamicTableDefinition> Tables { get; set; }

        public bool IsVisible {
            get { return isVisible; }
            set {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public bool IsExpanded {
            get { return isExpanded; }
            set { isExpanded = value; RaisePropertyChanged("IsExpanded"); }
        }

        public int IsHighlight {
            get { return isHighlight; }
            set { isHighlight = value; RaisePropertyChanged("IsHighlight"); }
        }

        /// <summary>
        /// Pages with levels 2 (visible), 3 (hidden by configuration) and 0 give 2. It must be
        /// called again after page levels or visibility change, because nothing here listens for
        /// those changes.
        /// </summary>
        internal void SetHighlightStatus() {
            IsHighlight = Pages.Where(p => p.IsHighlight > 0 && p.IsVisible && p.IsVisibleByConfiguration)
                               .OrderByDescending(d => d.IsHighlight).Select(r => r.IsHighlight).FirstOrDefault();
        }

        public bool IsSelected {
            get { return isSelected; }
            set {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public string PageGroupId { get; set; }
    }
}
