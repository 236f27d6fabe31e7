/*
 * Code-behind of a user control whose whole content is defined in its XAML.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ReferringReceivingViewControl.xaml
    /// </summary>
    public partial class ReferringReceivingViewControl : UserControl
    {
        public ReferringReceivingViewControl()
        {
            // Builds the element tree from the XAML; without it the control would be empty.
            InitializeComponent();
        }
    }
}
