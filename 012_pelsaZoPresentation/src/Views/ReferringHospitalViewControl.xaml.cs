/*
 * Code-behind of a user control whose whole content is defined in its XAML.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ReferringHospitalViewControl.xaml
    /// </summary>
    public partial class ReferringHospitalViewControl : UserControl
    {
        public ReferringHospitalViewControl()
        {
            // Builds the element tree from the XAML; without it the control would be empty.
            InitializeComponent();
        }
    }
}
