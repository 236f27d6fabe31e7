using System.Collections.Generic;
using System.Windows;
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SecondarySurveyViewWindow.xaml: the injury/assessment survey. The
    /// body diagram is the HumanBodyAssessment control, which this window's interface members
    /// hand on to.
    /// </summary>
    public partial class SecondarySurveyViewWindow : WindowBase, ISecondarySurveyView
    {
        public SecondarySurveyViewWindow()
        {
            InitializeComponent();
            Height = SystemParameters.PrimaryScreenHeight * 0.85;
            Width = SystemParameters.PrimaryScreenWidth * 0.8;
        }

        public List<IAdorner> SubBodyParts
        {
            get { return humanBodyAssessment.SubBodyParts; }
        }

        public void OnBurnAssessmentTypeChanged(bool isTBSA)
        {
            humanBodyAssessment.OnBurnAssessmentTypeChanged(isTBSA);
        }

        public void ResetHumanBody()
        {
            humanBodyAssessment.ResetHumanBody();
        }
    }
}
