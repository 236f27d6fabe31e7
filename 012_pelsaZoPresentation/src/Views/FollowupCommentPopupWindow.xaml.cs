/*
 * Popup window code-behind that loads its XAML and sizes itself to 45% of the primary screen's
 * height and 54% of its width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for FollowupCommentPopupWindow.xaml
    /// </summary>
    public partial class FollowupCommentPopupWindow : WindowBase, IFollowupCommentView
    {
        public FollowupCommentPopupWindow()
        {
            InitializeComponent();
            Height = SystemParameters.PrimaryScreenHeight * 0.45;
            Width = SystemParameters.PrimaryScreenWidth * 0.54;
        }
    }
}
