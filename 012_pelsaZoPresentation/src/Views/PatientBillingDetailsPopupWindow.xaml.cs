/*
 * Popup behind IPatientBillingDetailsView, sized as a fixed share of the primary screen when it is
 * constructed.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientBillingDetailsPopupWindow.xaml
    /// </summary>
    public partial class PatientBillingDetailsPopupWindow : WindowBase, IPatientBillingDetailsView
    {
        public PatientBillingDetailsPopupWindow()
        {
            InitializeComponent();
            // These follow InitializeComponent, so the markup's size is replaced; a 1920x1080
            // screen gives 432 by 864.
            Height = SystemParameters.PrimaryScreenHeight * 0.4;
            Width = SystemParameters.PrimaryScreenWidth * 0.45;
        }
    }
}
