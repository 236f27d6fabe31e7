/*
 * Popup window, sized from the primary screen, that shows an HTML preview for IToolboxView.
 * Closing it only hides it, so the same instance can be shown again. When KeyboardAppearance is
 * false, it also calls KeyboardClosing(true).
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using System.ComponentModel;
using System.Windows;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ToolboxPopupWindow.xaml
    /// </summary>
    public partial class ToolboxPopupWindow : WindowBase, IToolboxView
    {
        #region Constructor

        public ToolboxPopupWindow()
        {
            InitializeComponent();
            // On a 1920x1080 primary screen this gives 777.6 x 1420.8 units.
            this.Height = SystemParameters.PrimaryScreenHeight * .72;
            this.Width = SystemParameters.PrimaryScreenWidth * 0.74;
           
        }

        #endregion

        #region Methods
        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling the close and then hiding keeps the window object usable for later Show
            // calls.
            e.Cancel = true;
            this.Hide();

            if(!this.KeyboardAppearance)
            {
                this.KeyboardClosing(true);
            }
        }

        void IToolboxView.LoadHtmlValue(string htmlValue)
        {
            // Null or empty HTML is ignored, so the browser keeps showing the previous content.
            if (!string.IsNullOrEmpty(htmlValue))
            {
                this.PreviewBrowser.NavigateToString(htmlValue);
            }
        }

        #endregion
    }
}
