/*
 * Code-behind for the medical consult procedure view; its constructor only builds the layout
 * defined in the matching markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureMedicalConsultViewControl.xaml
    /// </summary>
    public partial class ProcedureMedicalConsult : UserControl
    {
        public ProcedureMedicalConsult()
        {
            InitializeComponent();
        }
    }
}
