/*
 * Code-behind of a user control whose content and layout all come from its XAML markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientInformationPMHXMedsAllergyViewControl.xaml
    /// </summary>
    public partial class PatientInformationPMHXMedsAllergyViewControl : UserControl
    {
        public PatientInformationPMHXMedsAllergyViewControl()
        {
            // Builds the element tree from the XAML; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
