/*
 * Window behind IEkgImportAttachmentView, sized as a share of the primary screen when it is built.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for EkgImportAttachmentWindow.xaml
    /// </summary>
    public partial class EkgImportAttachmentWindow : WindowBase, IEkgImportAttachmentView
    {
        public EkgImportAttachmentWindow()
        {
            InitializeComponent();
            // These are set after InitializeComponent, so XAML sizes are replaced; a 1920x1080
            // screen gives a 648 by 1152 window.
            Height = SystemParameters.PrimaryScreenHeight * 0.6;
            Width = SystemParameters.PrimaryScreenWidth * 0.6;
        }
    }
}
