/*
 * Code-behind for the drain procedure view; its constructor only builds the layout defined in the
 * matching markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureDrainViewControl.xaml
    /// </summary>
    public partial class ProcedureDrainViewControl : UserControl
    {
        public ProcedureDrainViewControl()
        {
            InitializeComponent();
        }
    }
}
