/*
 * Window behind IPatientNeonatalView, opened at six tenths of the primary screen's height and half
 * its width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientNeonatalViewWindow.xaml
    /// </summary>
    public partial class PatientNeonatalViewWindow : WindowBase, IPatientNeonatalView
    {
        public PatientNeonatalViewWindow()
        {
            InitializeComponent();
            // These are set after InitializeComponent, so XAML sizes are replaced; a 1920x1080
            // screen gives 648 by 960.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.5;
        }
    }
}
