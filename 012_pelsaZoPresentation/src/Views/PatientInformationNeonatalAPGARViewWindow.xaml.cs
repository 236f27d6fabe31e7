/*
 * Code-behind window that builds its XAML content and implements IPatientNeonatalAPGARView. Its
 * only member here, IsWithinCurrentProcess, is a settable flag with no logic in this class.
 */
#region

using pelsaZo.Application.Views.Interfaces;

#endregion

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for PatientInformationNeonatalAPGARViewWindow.xaml
    /// </summary>
    public partial class PatientInformationNeonatalAPGARViewWindow : WindowBase, IPatientNeonatalAPGARView
    {
        public PatientInformationNeonatalAPGARViewWindow()
        {
            InitializeComponent();
        }
        #region IPatientNeonatalAPGARView Members

        public bool IsWithinCurrentProcess { get; set; }

        #endregion
    }
}
