/*
 * Code-behind of a user control whose whole content is built from its XAML markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for OtherPatientInformationViewControl.xaml
    /// </summary>
    public partial class OtherPatientInformationViewControl : UserControl
    {
        public OtherPatientInformationViewControl()
        {
            // Builds the control's element tree from the XAML; without this call the control would
            // be empty.
            InitializeComponent();
        }
    }
}
