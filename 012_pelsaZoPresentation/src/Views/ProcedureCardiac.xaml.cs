/*
 * Code-behind for the ProcedureCardiac user control. Its constructor only loads the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureCardiacViewControl.xaml
    /// </summary>
    
    public partial class ProcedureCardiac : UserControl
    {
        public ProcedureCardiac()
        {
            InitializeComponent();
        }
    }
}
