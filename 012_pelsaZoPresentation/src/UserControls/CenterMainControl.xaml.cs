using System.Windows.Controls;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for CenterMainControl.xaml
    /// </summary>
    public partial class CenterMainControl : UserControl
    {
        /// <summary>
        /// Layout comes entirely from the XAML grid; there is no behaviour here.
        /// </summary>
        public CenterMainControl()
        {
            InitializeComponent();
        }
    }
}
