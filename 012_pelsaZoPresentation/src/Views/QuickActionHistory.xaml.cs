using System.Windows;
using pelsaZo.Framework;
using pelsaZo.Application.Views.Interfaces;
using log4net;
using System.Windows.Controls;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for QuickActionHistory.xaml
    /// </summary>
    public partial class QuickActionHistory : WindowBase, IQuickActionHistory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QuickActionHistory"/> class.
        /// </summary>
        public QuickActionHistory()
        {
            // The sizes below are set after the XAML loads, so they override any Height or Width
            // declared there.
            InitializeComponent();
            // Sized from the primary screen, whichever monitor the window opens on. A 1920x1080
            // primary gives about 562 by 749 units.
            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight * 0.52;
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth * 0.39;
        }
    }
}
