/*
 * Code-behind for the intubation procedure view; its constructor only builds the layout defined in
 * the matching markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureIntubationViewControl.xaml
    /// </summary>
    public partial class ProcedureIntubationViewControl : UserControl
    {
        public ProcedureIntubationViewControl()
        {
            InitializeComponent();
        }
    }
}
