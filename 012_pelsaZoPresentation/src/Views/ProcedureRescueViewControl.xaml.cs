/*
 * Code-behind for the rescue procedure view; its constructor only builds the layout defined in the
 * matching markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureRescueViewControl.xaml
    /// </summary>
    public partial class ProcedureRescueViewControl : UserControl
    {
        public ProcedureRescueViewControl()
        {
            InitializeComponent();
        }
    }
}
