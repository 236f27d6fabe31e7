/*
 * Sizes this IAcnDeltaForceView popup as a fraction of the primary screen once its markup is
 * loaded.
 */
#region

using System.Windows;
using pelsaZo.Application.Views.Interfaces;

#endregion

namespace pelsaZo.Presentation.Views
{
    public partial class AcnDeltaForcePopupWindow : WindowBase, IAcnDeltaForceView
    {
        public AcnDeltaForcePopupWindow()
        {
            InitializeComponent();
            // On a 1920 by 1080 primary screen this gives 421.2 high by 576 wide.
            Height = SystemParameters.PrimaryScreenHeight * 0.39;
            Width = SystemParameters.PrimaryScreenWidth * 0.30;
        }
    }
}
