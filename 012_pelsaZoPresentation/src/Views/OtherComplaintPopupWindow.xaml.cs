/*
 * Popup window code-behind that loads its XAML and sizes itself to 43% of the primary screen's
 * height and 39% of its width.
 */
using System.Windows;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using log4net;

namespace pelsaZo.Presentation.Views
{
    public partial class OtherComplaintPopupWindow : WindowBase, IOtherComplaintView
    {
        #region ctor
      public OtherComplaintPopupWindow() {
          InitializeComponent();
          Height=SystemParameters.PrimaryScreenHeight * 0.43;
          Width = SystemParameters.PrimaryScreenWidth *0.39;
      }
        #endregion
    }
}
