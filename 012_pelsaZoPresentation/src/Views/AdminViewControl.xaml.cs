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
        /// The markup holds the settings fields, the Update, Clear Database and Register Device
        /// buttons and the Messageblock status text, bound to the AdminViewModel; no handlers.
        /// </summary>
        public AdminViewControl()
        {
            InitializeComponent();
        }
    }
}
