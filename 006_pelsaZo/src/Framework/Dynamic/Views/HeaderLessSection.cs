/*
 * Wraps a SectionData for display without a header. LayoutData and Sections read and write
 * straight through to the wrapped object, so a change made here is seen by the SectionData and by
 * any other wrapper over it. Each setter also raises this wrapper's own notification.
 * SectionData.SectionView creates this class when the header is empty.
 */
using System.Collections.Generic;

namespace pelsaZo.Framework.Dynamic.Views {
    public class HeaderLessSection : Model, ILayout {
        private SectionData sectionDataObject;
        /// <summary>
        /// The argument is not checked. A null here makes every later property access throw
        /// NullReferenceException.
        /// </summary>
        public HeaderLessSection(SectionData sectionData) {
            sectionDataObject = sectionData;
        }

        public SectionData SectionData {
            get {
                return sectionDataObject;
            }
        }

        public LayoutData LayoutData {
            get {
                return sectionDataObject.LayoutData;
            }
            set {
                // SectionData's own LayoutData setter also raises, so listeners on either object
                // are told.
                sectionDataObject.LayoutData = value;
                RaisePropertyChanged("LayoutData");
            }
        }

        public Dictionary<string, object> Sections {
            get { return sectionDataObject.Sections; }
            set {
                // SectionData.Sections raises nothing itself, so only listeners on this wrapper
                // hear about the change.
                sectionDataObject.Sections = value;
                RaisePropertyChanged("Sections");
            }
        }
    }
}
