/*
 * Adds a header text and a visibility path to the headerless wrapper, both stored on the wrapped
 * SectionData. SectionData.SectionView chooses this class when the header is not null or empty.
 */
namespace pelsaZo.Framework.Dynamic.Views {
    public class HeaderSection : HeaderLessSection {
        public HeaderSection(SectionData data)
            : base(data) {
        }

        public string SectionHeader {
            get {
                return SectionData.SectionHeader;
            }
            set {
                // SectionData raises its own SectionHeader notification here as well, so both
                // objects notify.
                SectionData.SectionHeader = value;
                this.RaisePropertyChanged("SectionHeader");
            }
        }

        public string VisibleCollapsedPath {
            get {
                return SectionData.SectionVisibleCollapsedPath;
            }
            set {
                // Maps to SectionVisibleCollapsedPath, which raises nothing on SectionData; only
                // this wrapper notifies.
                SectionData.SectionVisibleCollapsedPath = value;
                this.RaisePropertyChanged("VisibleCollapsedPath");
            }
        }
    }
}
