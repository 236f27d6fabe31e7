/*
 * Code-behind for the ventilator procedure view, holding nothing beyond loading its XAML markup.
 */
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using pelsaZo.Domain;
using pelsaZo.Library;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureVentilatorViewControl.xaml
    /// </summary>
    public partial class ProcedureVentilatorViewControl : UserControl
    {
        public ProcedureVentilatorViewControl()
        {
            // Builds the elements declared in the XAML; named elements cannot be used before this
            // runs.
            InitializeComponent();
        }
    }
}
