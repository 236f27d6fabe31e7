/*
 * Describes a grid layout as lists of row heights and column widths, plus an optional list of
 * child SectionData.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace pelsaZo.Framework.Dynamic.Views {
    public class LayoutData {
        private List<RowData> rows;
        private List<ColumnData> columns;
        private List<SectionData> sectionsData;

        /// <summary>
        /// Rows and columns start as empty lists, but SectionsData stays null until it is assigned.
        /// </summary>
        public LayoutData() {
            rows = new List<RowData>();
            columns = new List<ColumnData>();
        }

        /// <summary>
        /// Every row and column gets one star, so space is shared evenly. For example, (2, 3) gives
        /// two columns each half the width and three rows each a third of the height. Zero or
        /// negative counts leave a list empty, which makes SectionData.IsParentSectionData true.
        /// </summary>
        public LayoutData(int noOfColumns, int noOfRows)
            : this() {
            for (int i = 0; i < noOfColumns; i++) {
                columns.Add(new ColumnData { Width = new GridLength(1, GridUnitType.Star) });
            }

            for (int i = 0; i < noOfRows; i++) {
                rows.Add(new RowData { Height = new GridLength(1, GridUnitType.Star) });
            }
        }

        /// <summary>
        /// The setters accept any list, including null, without a check.
        /// </summary>
        public List<RowData> Rows {
            get { return rows; }
            set { rows = value; }
        }
        public List<ColumnData> Columns {
            get { return columns; }
            set { columns = value; }
        }

        public List<SectionData> SectionsData {
            get { return sectionsData; }
            set { sectionsData = value; }
        }
    }
}
