/*
 * Describes one section of a layout. It holds its grid placement (Row, Column and spans), header
 * and id, visibility and pertinent-negative paths, a data source, its own LayoutData and a
 * dictionary of child sections. SectionView builds a new HeaderLessSection or HeaderSection over
 * this object on each read, depending on whether the header is empty. The wrappers read and write
 * this object's state directly.
 */
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Framework.Dynamic.Views {
    public class SectionData : Model, ILayout {
        private LayoutData layoutData;
        private Dictionary<string, object> sections;

        /// <summary>
        /// True only when a layout exists and has no rows or no columns. A new LayoutData() gives
        /// true, LayoutData(2, 1) gives false, and a null layout gives false.
        /// </summary>
        public bool IsParentSectionData {
            get {
                return (layoutData != null && (layoutData.Rows.Count == 0 || layoutData.Columns.Count == 0));
            }
        }

        private int row;
        private int column;
        private int columnSpan;
        private int rowSpan;
        private string sectionId;
        private string sectionHeader;
        private string visibleCollapsedPath;
        private string isPertinentNegative;
        private object dataSource;

        public object DataSource {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// The path, pertinent-negative text, data source and Sections raise no notification,
        /// unlike the header, id, layout and placement.
        /// </summary>
        public string SectionVisibleCollapsedPath {
            get {
                return visibleCollapsedPath;
            }
            set {
                visibleCollapsedPath = value;
            }
        }

        public string SectionIsPertinentNegative {
            get {
                return isPertinentNegative;
            }
            set {
                isPertinentNegative = value;
            }
        }

        public string SectionHeader {
            get {
                return sectionHeader;
            }
            set {
                sectionHeader = value;
                RaisePropertyChanged("SectionHeader");
            }
        }

        public string SectionId {
            get {
                return sectionId;
            }
            set {
                sectionId = value;
                RaisePropertyChanged("SectionId");
            }
        }

        public LayoutData LayoutData {
            get { return layoutData; }
            set { layoutData = value; RaisePropertyChanged("LayoutData"); }
        }

        public Dictionary<string, object> Sections {
            get { return sections; }
            set {
                sections = value;
            }
        }

        /// <summary>
        /// Returns the entry stored under the empty-string key, or null when no such key exists. It
        /// throws if Sections was never assigned.
        /// </summary>
        public object DefaultSection {
            get {
                if (sections.Keys.Contains(string.Empty))
                    return sections[string.Empty];
                return null;
            }
        }

        /// <summary>
        /// Placement values are not checked against the layout's row or column counts, and they all
        /// start at 0.
        /// </summary>
        public int Row {
            get {
                return row;
            }
            set {
                row = value;
                RaisePropertyChanged("Row");
            }
        }
        public int Column {
            get {
                return column;
            }
            set {
                column = value;
                RaisePropertyChanged("Column");
            }
        }
        public int ColumnSpan {
            get {
                return columnSpan;
            }
            set {
                columnSpan = value;
                RaisePropertyChanged("ColumnSpan");
            }
        }
        public int RowSpan {
            get {
                return rowSpan;
            }
            set {
                rowSpan = value;
                RaisePropertyChanged("RowSpan");
            }
        }

        /// <summary>
        /// A null or empty header gives a HeaderLessSection. Each read creates a new wrapper, so
        /// two reads return different objects that share this SectionData.
        /// </summary>
        public object SectionView {
            get {
                if (string.IsNullOrEmpty(sectionHeader)) {
                    return new HeaderLessSection(this);
                }
                else {
                    return new HeaderSection(this);
                }
            }
        }
    }
}
