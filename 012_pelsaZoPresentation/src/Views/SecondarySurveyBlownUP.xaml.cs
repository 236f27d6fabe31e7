using System.Diagnostics.CodeAnalysis;
using System.Windows;
using log4net;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SecondarySurveyBlownUP.xaml
    /// </summary>
    public partial class SecondarySurveyBlownUP 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecondarySurveyBlownUP"/> class.
        /// </summary>
        public SecondarySurveyBlownUP()
        {
            InitializeComponent();
            // Sized from the primary screen: a 1920x1080 primary gives about 680 high by 1114
            // wide.
            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight * 0.63;
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth * 0.58;

        }
    }
}
