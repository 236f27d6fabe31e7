/*
 * Code-behind for the crew user control; it does nothing beyond building the XAML-defined content
 * in the constructor.
 */
using pelsaZo.Application.Services;
using pelsaZo.Application.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for CrewViewControl.xaml
    /// </summary>
    public partial class CrewViewControl : UserControl
    {
        public CrewViewControl()
        {
            InitializeComponent();
            
        }
    }

}
