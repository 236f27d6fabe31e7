/*
 * A title bar control that leaves window handling to its host. A left mouse press raises
 * MoveWindow, and a double-click toggles the restore button and raises HeaderDblClick; each event
 * is raised only when subscribed. IsFormModal collapses the minimize and restore buttons for modal
 * forms and shows them again otherwise.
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
    public partial class CaptionBarControl : UserControl
    {
        private bool modalForm = false;

        public event EventHandler MoveWindow;
        public event EventHandler HeaderDblClick;
        /// <summary>
        /// Collapsed rather than Hidden, so the buttons also give up their layout space while the
        /// form is modal.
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

        public CaptionBarControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The toggle is flipped before notifying, so handlers see the new checked state; a
            // null IsChecked stays null.
            restoreButton.IsChecked = !restoreButton.IsChecked;

            if (HeaderDblClick != null)
            {
                HeaderDblClick(sender, e);
            }
        }

    }
}
