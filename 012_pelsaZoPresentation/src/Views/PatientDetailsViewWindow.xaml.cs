/*
 * Window behind IPatientDetailsView, one of the largest here at most of the primary screen's
 * height.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientDetailsViewWindow.xaml
    /// </summary>
    public partial class PatientDetailsViewWindow : WindowBase, IPatientDetailsView
    {
        public PatientDetailsViewWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent and replace any markup size; a 1920x1080 screen
            // gives 918 by 1420.8.
            Height = SystemParameters.PrimaryScreenHeight * 0.85;
            Width = SystemParameters.PrimaryScreenWidth * 0.74;
        }
    }
}
