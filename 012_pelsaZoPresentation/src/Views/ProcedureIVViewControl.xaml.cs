/*
 * Code-behind for the IV procedure view; its constructor only builds the layout defined in the
 * matching markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureIVViewControl.xaml
    /// </summary>
    public partial class ProcedureIVViewControl : UserControl
    {
        public ProcedureIVViewControl()
        {
            InitializeComponent();
        }
    }
}
