/*
 * Code-behind of a WPF user control whose constructor only loads its XAML-declared content.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ReferringEMSViewControl.xaml
    /// </summary>
    public partial class ReferringEMSViewControl : UserControl
    {
        public ReferringEMSViewControl()
        {
            // Without this call, the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
