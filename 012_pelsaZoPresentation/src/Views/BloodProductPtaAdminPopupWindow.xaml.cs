/*
 * Builds the blood product PTA admin popup from its XAML and sizes it to half the primary screen's
 * width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for BloodProductPtaAdminPopupWindow.xaml
    /// </summary>
    public partial class BloodProductPtaAdminPopupWindow : WindowBase, IBloodProductPtaAdminView
    {
        public BloodProductPtaAdminPopupWindow()
        {
            InitializeComponent();
            // 60% of the primary screen height: 648 on a 1080-high screen.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.5;
        }
    }
}
