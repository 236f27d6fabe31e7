/*
 * Code-behind for the drains and tubes user control; the constructor builds the XAML content and
 * nothing else is defined.
 */
using pelsaZo.Application.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SecondarySurveyDrainandTubesViewControl.xaml
    /// </summary>
    public partial class SecondarySurveyDrainandTubesViewControl : UserControl
    {
        public SecondarySurveyDrainandTubesViewControl()
        {
            InitializeComponent();
        }
    }

}
