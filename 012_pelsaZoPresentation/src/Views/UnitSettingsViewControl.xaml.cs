/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for UnitSettingsViewControl.xaml
    /// </summary>
    public partial class UnitSettingsViewControl : UserControl
    {
        public UnitSettingsViewControl()
        {
            InitializeComponent();
        }
    }
}
