/*
 * Window behind IDocumentViewerView, opened at half the primary screen's height and two fifths of
 * its width.
 */
using System.Windows;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for DocumentViewerWindow.xaml
    /// </summary>
    public partial class DocumentViewerWindow : WindowBase, IDocumentViewerView
    {
        public DocumentViewerWindow()
        {
            InitializeComponent();
            // These come after InitializeComponent, so they replace XAML sizes; a 1920x1080 screen
            // gives 540 by 768.
            Height = SystemParameters.PrimaryScreenHeight * 0.5;
            Width = SystemParameters.PrimaryScreenWidth * 0.4;
        }
    }
}
