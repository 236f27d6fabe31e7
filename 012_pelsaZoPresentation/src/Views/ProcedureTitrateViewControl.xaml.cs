/*
 * Code-behind for the titration procedure view, holding nothing beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using pelsaZo.Domain;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureTitrateViewControl.xaml
    /// </summary>
    public partial class ProcedureTitrateViewControl : UserControl
    {
        public ProcedureTitrateViewControl()
        {
            // Builds the elements declared in the XAML; named elements cannot be used before this
            // runs.
            InitializeComponent();
        }
    }
}
