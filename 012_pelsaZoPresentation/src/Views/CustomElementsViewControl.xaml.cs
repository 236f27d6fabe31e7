/*
 * Loads the markup for CustomElementsViewControl; this code-behind holds no logic beyond
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    ///     Interaction logic for CustomElementsViewControl.xaml
    /// </summary>
    public partial class CustomElementsViewControl : UserControl
    {
        public CustomElementsViewControl()
        {
            this.InitializeComponent();
        }
    }
}
