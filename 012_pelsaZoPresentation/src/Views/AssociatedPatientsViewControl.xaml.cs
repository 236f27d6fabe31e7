/*
 * Code-behind for a user control whose content comes entirely from its XAML; the constructor only
 * builds it.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for AssociatedPatientsViewControl.xaml
    /// </summary>
    public partial class AssociatedPatientsViewControl : UserControl
    {
        public AssociatedPatientsViewControl()
        {
            InitializeComponent();
        }        
    }

}
