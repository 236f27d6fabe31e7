/*
 * Builds the automated collision control from its XAML; the class adds nothing beyond
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for AutomatedCollisionViewControl.xaml
    /// </summary>
    public partial class AutomatedCollisionViewControl : UserControl
    {
        public AutomatedCollisionViewControl()
        {
            InitializeComponent();
        }
    }
}
