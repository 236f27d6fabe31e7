/*
 * Code-behind for the obstetrics user control, limited to building its XAML-defined content when
 * constructed; it declares no other members.
 */
using pelsaZo.Application.Services;
using pelsaZo.Application.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SecondarySurveyObstetricsViewControl.xaml
    /// </summary>
    public partial class SecondarySurveyObstetricsViewControl : UserControl
    {
        public SecondarySurveyObstetricsViewControl()
        {
            InitializeComponent();
        }
    }

}
