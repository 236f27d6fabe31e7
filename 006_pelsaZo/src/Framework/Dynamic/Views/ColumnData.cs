/*
 * Stores one grid column's width as a WPF GridLength; LayoutData(int, int) gives each column one
 * star of width.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace pelsaZo.Framework.Dynamic.Views {
    public class ColumnData {

// Public Properties
        public GridLength Width {
 get {
                return width;
            }
            set {
                width = value;
}
        }

        // Private Properties
        private GridLength width;
    }
}
