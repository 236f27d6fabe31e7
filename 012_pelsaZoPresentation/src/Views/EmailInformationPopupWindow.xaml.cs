using pelsaZo.Application.Views.Interfaces;
using System.Windows;

namespace pelsaZo.Presentation.Views
{
    public partial class EmailInformationPopupWindow : WindowBase, IEmailInformationView
    {
        public EmailInformationPopupWindow()
        {
            InitializeComponent();
            // Sized from the primary screen, so 1920 by 1080 gives 748.8 wide by 259.2 high.
            Height = SystemParameters.PrimaryScreenHeight * 0.24;
            Width = SystemParameters.PrimaryScreenWidth * 0.39;
        }
    }
}
