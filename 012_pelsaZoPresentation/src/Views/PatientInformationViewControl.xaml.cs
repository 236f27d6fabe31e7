/*
 * Code-behind for a user control whose layout and bindings all come from XAML; the constructor
 * only loads it.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientInformationViewControl.xaml
    /// </summary>
    public partial class PatientInformationViewControl : UserControl
    {
        public PatientInformationViewControl()
        {
            InitializeComponent();
        }
    }
}
