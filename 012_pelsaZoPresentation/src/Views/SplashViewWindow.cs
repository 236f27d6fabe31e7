using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application.Views.Interfaces;
namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SplashViewWindow.xaml
    /// </summary>
    public partial class SplashViewWindow : Window, ISplashView
    {
        public SplashViewWindow()
        {
            InitializeComponent();
           
            // Sized at 40% of the primary screen's height and 58% of its width, e.g. 432 by about
            // 1114 on a 1920x1080 screen.
            Height = SystemParameters.PrimaryScreenHeight * .40;
            Width = SystemParameters.PrimaryScreenWidth * .58;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is with in same process.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is with in same process; otherwise, <c>false</c>.
        /// </value>
        public bool IsWithinSameProcess { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is window size changed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is window size changed; otherwise, <c>false</c>.
        /// </value>
        public bool IsWindowSizeChanged { get; set; }
    }
}
