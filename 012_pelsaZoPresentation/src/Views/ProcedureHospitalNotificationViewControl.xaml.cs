/*
 * Code-behind for the hospital notification procedure view; its constructor only builds the layout
 * defined in the matching markup file.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProcedureHospitalNotificationViewControl.xaml
    /// </summary>
    public partial class ProcedureHospitalNotificationViewControl : UserControl
    {
        public ProcedureHospitalNotificationViewControl()
        {
            InitializeComponent();
        }
    }
}
