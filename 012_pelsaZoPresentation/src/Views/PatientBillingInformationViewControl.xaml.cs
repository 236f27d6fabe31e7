/*
 * Code-behind of a user control whose content all comes from its XAML markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientBillingInformationViewControl.xaml
    /// </summary>
    public partial class PatientBillingInformationViewControl : UserControl
    {
        public PatientBillingInformationViewControl()
        {
            // Builds the element tree from the XAML; without it nothing in the markup would
            // appear.
            InitializeComponent();
        }
    }
}
