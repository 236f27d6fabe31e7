/*
 * Models one page of a dynamic screen: display and breadcrumb text, visibility, layout and
 * sections, the tables it uses, and a highlight level driven by failed validations. Failed
 * controls are kept in a dictionary from control id to level. Adding a control raises IsHighlight
 * to the larger of the two levels, and removing one recomputes the highest remaining level. This
 * class does not update its group; PageGroup.SetHighlightStatus reads IsHighlight when called.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace pelsaZo.Framework.Dynamic.Views {
    public class Page : Model, ILayout {
        private string breadcrumbText;
        private string displayName;
        private LayoutData layoutData;
        private Dictionary<string, object> sections;
        private bool isChecked;
        private bool isEnabled;
        private int isHighlight;
        /// <summary>
        /// Pages start visible on both flags. PageGroup counts a page's highlight only when both
        /// flags are true.
        /// </summary>
        private bool isVisible = true;
        private bool isVisibleByConfiguration = true;
        /// <summary>
        /// Maps control id to that control's highlight level. It is the source IsHighlight is
        /// recomputed from on removal.
        /// </summary>
        private Dictionary<string, int> _failedValidationControls = new Dictionary<string, int>();
        /// <summary>
        /// Only HighlightProperties is given a value. LayoutData, Sections and Tables stay null
        /// until assigned.
        /// </summary>
        public Page() {
            HighlightProperties = string.Empty;
        }

        public string PageGroupId { get; set; }

        public bool IsDynamic { get; set; }

        public bool IsVisible {
            get {
                return isVisible;
            }
            // Unlike IsVisibleByConfiguration, this setter raises no notification, so a bound view
            // does not see the change on its own.
            set {
                isVisible = value;
            }
        }

        public bool IsVisibleByConfiguration {
            get {
                return isVisibleByConfiguration;
            }
            set {
                isVisibleByConfiguration = value;
                RaisePropertyChanged("IsVisibleByConfiguration");
            }
        }

        public string BreadcrumbText {
            get { return breadcrumbText; }
            set {
                breadcrumbText = value;
                RaisePropertyChanged("BreadcrumbText");
            }
        }

        public string DisplayName {
            get { return displayName; }
            set {
                displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        public System.Windows.Input.ICommand ChangeSectionCommand { get; set; }

        public LayoutData LayoutData {
            get { return layoutData; }
            set {
                layoutData = value;
                RaisePropertyChanged("LayoutData");
            }
        }

        public Dictionary<string, object> Sections {
            get { return sections; }
            // Raises no notification, unlike LayoutData.
            set {
                sections = value;
            }
        }

        public ObservableCollection<DynamicTableDefinition> Tables { get; set; }

        public bool IsChecked {
            get { return isChecked; }
            set {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public bool IsEnabled {
            get { return isEnabled; }
            set {
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public int IsHighlight {
            get { return isHighlight; }
            set {
                isHighlight = value;
                RaisePropertyChanged("IsHighlight");
            }
        }

        /// <summary>
        /// The indexer overwrites an existing id rather than throwing. The new level only ever
        /// raises IsHighlight. With the page at 2, adding a control at 1 keeps 2, and adding at 3
        /// gives 3. Re-adding a control at a lower level keeps the old, higher value until a
        /// removal recomputes it.
        /// </summary>
        public void AddFailedValidationControl(string controlId, int highlightLevel) {
            _failedValidationControls[controlId] = highlightLevel;
            IsHighlight = isHighlight > highlightLevel ? isHighlight : highlightLevel;
        }

        /// <summary>
        /// Removing an unknown id does nothing, but the level is still recomputed. With {A: 2, B:
        /// 3}, removing B gives 2; removing the last control gives 0. This overwrites any value set
        /// directly on IsHighlight.
        /// </summary>
        public void RemoveFailedValidationControl(string controlId) {
            _failedValidationControls.Remove(controlId);
            IsHighlight = _failedValidationControls.Any() ? _failedValidationControls.Values.OrderByDescending(x => x).First() : 0;
        }

        public string HighlightProperties { get; set; }

        public string VisibleCollapsedPropertyPath { get; set; }
        public string PageId { get; set; }
    }
}
