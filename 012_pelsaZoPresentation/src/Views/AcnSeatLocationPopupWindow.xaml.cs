/*
 * Sizes this IAcnSeatLocationView popup as a fraction of the primary screen once its markup is
 * loaded.
 */
using pelsaZo.Application.Views.Interfaces;
using System.Windows;

namespace pelsaZo.Presentation.Views
{
    public partial class AcnSeatLocationPopupWindow : WindowBase, IAcnSeatLocationView
    {
        public AcnSeatLocationPopupWindow()
        {
            InitializeComponent();
            // On a 1920 by 1080 primary screen this gives 464.4 high by 748.8 wide.
            Height = SystemParameters.PrimaryScreenHeight * 0.43;
            Width = SystemParameters.PrimaryScreenWidth * 0.39;
        }
    }
}
