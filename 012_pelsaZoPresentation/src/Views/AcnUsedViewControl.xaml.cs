using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for AcnUsedViewControl.xaml
    /// </summary>
    public partial class AcnUsedViewControl : UserControl
    {
        public AcnUsedViewControl()
        {
            InitializeComponent();
        }
    }
}
