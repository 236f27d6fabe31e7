using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for PageControl.xaml
    /// </summary>
    public partial class PageControl : UserControl
    {
        /// <summary>
        /// Only loads its XAML, which holds an empty Grid.
        /// </summary>
        public PageControl()
        {
            InitializeComponent();
        }
    }
}
