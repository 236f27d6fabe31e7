/*
 * A title bar control whose left mouse press raises MoveWindow when subscribed, so the host can
 * drag its window. IsFormModal collapses the minimize and restore buttons for modal forms and
 * shows them again otherwise. Double-clicks are not handled.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace pelsaZo.Presentation.UserControls
{
    public partial class CaptionBarHideControl : UserControl
    {
        private bool modalForm = false;

        public event EventHandler MoveWindow;

        /// <summary>
        /// Each assignment updates both buttons, so their visibility always follows the last value
        /// set, even when the same value is set again.
        /// </summary>
        public bool IsFormModal
        {
            get
            {
                return this.modalForm;
            }
            set
            {
                modalForm = value;
                if (modalForm == true)
                {
                    minimizeButton.Visibility = Visibility.Collapsed;
                    restoreButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    minimizeButton.Visibility = Visibility.Visible;
                    restoreButton.Visibility = Visibility.Visible;
                }
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MoveWindow != null)
            {
                MoveWindow(sender, e);
            }
        }
        public CaptionBarHideControl()
        {
            this.InitializeComponent();
        }

    }
}
