/*
 * Closes the defaults window with an animation: the button handler starts the OnProtocolPanelClose
 * storyboard and raises cbedefaultsborder right away, and the window closes only when the
 * storyboard completes.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using System.Windows;
using pelsaZo.Application.Services;
using pelsaZo.Domain;

using System.Windows.Media.Animation;
using System;
using pelsaZo.Application.Views.Interfaces;


namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for CBEDefaults.xaml
    /// </summary>
    public partial class CBEDefaults : Window
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="CBEDefaults"/> class.
        /// </summary>
        public CBEDefaults()
        {
            
            InitializeComponent();
            
        }

        public event EventHandler cbedefaultsborder;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var sb = TryFindResource("OnProtocolPanelClose") as Storyboard;
            // The Completed handler is attached before Begin, so it is the finished animation that
            // calls Close.
            sb.Completed += new EventHandler(sb_Completed);
            sb.Begin();

            // Listeners get the event while the closing animation is still running, with the
            // clicked button as sender.
            if (cbedefaultsborder != null)
            {
                cbedefaultsborder(sender, EventArgs.Empty);
            }
           
        }

        private void sb_Completed(object sender, EventArgs e)
        {           
            Close();
        }
    }
}
