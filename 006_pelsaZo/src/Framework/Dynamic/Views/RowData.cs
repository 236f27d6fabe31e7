/*
 * Stores one grid row's height as a WPF GridLength; LayoutData(int, int) gives each row one star
 * of height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace pelsaZo.Framework.Dynamic.Views {
    public class RowData {

// Public Properties
        public GridLength Height {
 get {
                return height;
            }
            set {
                height = value;
}
        }

        // Private Properties
        private GridLength height;
    }
}
