/*
 * Holds a medical report's text and the command that loads it, ready for binding. Both setters
 * store the value and then call RaisePropertyChanged with the property's name. The text and the
 * command start null until a caller assigns them.
 */
namespace pelsaZo.Application.ViewModels
{
    using pelsaZo.Framework;
    using System.Windows.Controls;
    using System.Windows.Input;
    using pelsaZo.Domain;

    public class MedicalReportViewModel: ViewModel
    {
        private string medicalReportData;
        private ICommand medicalReportLoadCommand;

        public ICommand MedicalReportLoadCommand
        {
            get
            {

                return this.medicalReportLoadCommand;
            }
            set
            {
                this.medicalReportLoadCommand = value;
                this.RaisePropertyChanged("MedicalReportLoadCommand");
            }
        }

        /// <summary>
        /// The report is held as a single string, so replacing the report means assigning a whole
        /// new string.
        /// </summary>
        public string MedicalReportData
        {
            get
            {
                return this.medicalReportData;
            }
            set
            {
                this.medicalReportData = value;
                this.RaisePropertyChanged("MedicalReportData");
            }
        }
    }
}
