using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureLabViewControl.xaml
    /// </summary>
    public partial class ProcedureLabControl : UserControl
    {
        public ProcedureLabControl()
        {
            // Builds the lab results screen from its XAML before its elements are used.
            InitializeComponent();
        }
    }
}
