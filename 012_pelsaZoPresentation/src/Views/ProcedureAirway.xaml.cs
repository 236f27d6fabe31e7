using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureAirwayViewControl.xaml
    /// </summary>
    
    public partial class ProcedureAirway : UserControl
    {
        /// <summary>
        /// Loads ProcedureAirwayViewControl.xaml, whose x:Class names this type despite the
        /// different file name.
        /// </summary>
        public ProcedureAirway()
        {
            InitializeComponent();
        }
    }
}
