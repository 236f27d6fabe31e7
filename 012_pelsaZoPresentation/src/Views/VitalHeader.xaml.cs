using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for VitalHeader.xaml
    /// </summary>
    public partial class VitalHeader : UserControl
    {
        public VitalHeader()
        {
            InitializeComponent();
        }
    }
}
