/*
 * Code-behind for a user control whose layout and bindings all come from XAML; the constructor
 * only loads it.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureWoundCareViewControl.xaml
    /// </summary>
    public partial class ProcedureWoundCareViewControl : UserControl
    {
        public ProcedureWoundCareViewControl()
        {
            InitializeComponent();
        }
    }
}
