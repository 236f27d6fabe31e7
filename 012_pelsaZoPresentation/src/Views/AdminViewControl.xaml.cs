using System.Windows.Controls;
using System.Windows.Threading;
using pelsaZo.Domain;
using pelsaZo.Synchronization;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for AdminViewControl.xaml
    /// </summary>
    public partial class AdminViewControl : UserControl
    {
        /// <summary>
        /// The markup has an Update button and Messageblock status text, with no handlers attached.
        /// </summary>
        public AdminViewControl()
        {
            InitializeComponent();
        }
    }
}
