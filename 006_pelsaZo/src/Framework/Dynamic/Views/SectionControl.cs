/*
 * Pairs a section id and a visibility path with the list of DynamicControlData for that section's
 * controls. The list starts empty, and none of these properties raise change notification.
 */
using System.Collections.Generic;

namespace pelsaZo.Framework.Dynamic.Views {
    public class SectionControl {
        private string sectionId;
        private List<DynamicControlData> controls;
        public SectionControl() {
            controls = new List<DynamicControlData>();
        }

        private string visibleCollapsedPath;
        public string VisibleCollapsedPath {
            get { return visibleCollapsedPath; }
            set { visibleCollapsedPath = value; }
        }

        public string SectionId {
            get {
                return sectionId;
            }
            set {
                sectionId = value;
            }
        }

        public List<DynamicControlData> Controls {
            get { return controls; }
            // The setter accepts any list, including null.
            set { controls = value; }
        }
    }
}
