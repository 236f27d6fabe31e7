/*
 * Code-behind for the ProcedureChildbirth user control. Its constructor only calls
 * InitializeComponent to build the XAML-defined content.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureChildbirthViewControl.xaml
    /// </summary>
    
    public partial class ProcedureChildbirth : UserControl
    {
        public ProcedureChildbirth()
        {
            InitializeComponent();
        }
    }
}
