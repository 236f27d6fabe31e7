/*
 * Code-behind for the extrication procedure view; its constructor only builds the layout defined
 * in the matching markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureExtricationViewControl.xaml
    /// </summary>
    public partial class ProcedureExtricationViewControl : UserControl
    {
        public ProcedureExtricationViewControl()
        {
            InitializeComponent();
        }
    }
}
