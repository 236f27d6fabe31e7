/*
 * Holds four child view models, two commands, a caption string and four page flags for a toolbox
 * view reached through IToolboxView. The children, the caption and the page flags are bindable
 * slots whose setters store the value and pass the property name to RaisePropertyChanged, while
 * the two command setters only store. Nothing here creates the children or ties a page flag to its
 * child, so outside code must assign both.
 */
namespace pelsaZo.Application.ViewModels
{
    using System.Windows.Input;
    using pelsaZo.Application.Views.Interfaces;
    using pelsaZo.Framework;

    /// <summary>
    /// The four page flags are independent: setting FrequencyLookupPage true does not clear
    /// MedicalReportPage or any other, so keeping only one page on is up to outside code.
    /// </summary>
    public class ToolboxViewModel : ViewModel<IToolboxView>
    {
        private ICommand openPatientSummaryCommand;
        private ICommand importPatientInformationCommand;
        private FrequencyLookupViewModel frequencyLookup;
        private MedicalInfusionCalculatorViewModel medicalInfusionCalculator;
        private  BroselowToolViewModel broselowTool;
        private string openCommandText;
        private MedicalReportViewModel medicalReport;

        private bool frequencyLookupPage;
        private bool medicalReportPage;
        private bool medicalInfusionPage;
        private bool broselowPage;

        /// <summary>
        /// The constructor only forwards the view, so every child view model and command starts
        /// null and every page flag starts false.
        /// </summary>
        public ToolboxViewModel(IToolboxView view) : base(view)
        {
        }

        /// <summary>
        /// Neither command setter raises a notification, so a command assigned after the view has
        /// read the property is reported to no one.
        /// </summary>
        public ICommand OpenPatientSummaryCommand
        {
            get
            {
                return openPatientSummaryCommand;
            }
            set
            {
                openPatientSummaryCommand = value;
            }
        }

        public ICommand ImportPatientInformationCommand
        {
            get
            {
                return importPatientInformationCommand;
            }
            set
            {
                importPatientInformationCommand = value;
            }
        }

        /// <summary>
        /// This caption is separate from both commands; nothing changes it when a command is
        /// assigned.
        /// </summary>
        public string OpenCommandText
        {
            get
            {
                return openCommandText;
            }
            set
            {
                openCommandText = value;
                RaisePropertyChanged("OpenCommandText");
            }
        }

        /// <summary>
        /// Assigning a new child replaces the reference and announces it; the previous child is
        /// neither disposed nor detached here.
        /// </summary>
        public FrequencyLookupViewModel FrequencyLookup
        {
            get
            {
                return frequencyLookup;
            }
            set
            {
                frequencyLookup = value;
                RaisePropertyChanged("FrequencyLookup");
            }
        }

        public MedicalInfusionCalculatorViewModel MedicalInfusionCalculator
        {
            get
            {
                return medicalInfusionCalculator;
            }
            set
            {
                medicalInfusionCalculator = value;
                RaisePropertyChanged("MedicalInfusionCalculator");
            }
        }
        /// <summary>
        /// The notification string uses the property name "BroselowTool", which is what bindings see.
        /// </summary>
        public BroselowToolViewModel BroselowTool
        {
            get
            {
                return broselowTool;
            }
            set
            {
                broselowTool = value;
                RaisePropertyChanged("BroselowTool");

            }
        }

        public MedicalReportViewModel MedicalReport
        {
            get
            {
                return medicalReport;
            }
            set
            {
                medicalReport = value;
                RaisePropertyChanged("MedicalReport");
            }
        }

        /// <summary>
        /// Setting this flag does not create or check FrequencyLookup, so the flag can be true
        /// while the child is still null.
        /// </summary>
        public bool FrequencyLookupPage
        {
            get
            {
                return frequencyLookupPage;
            }
            set
            {
                frequencyLookupPage = value;
                RaisePropertyChanged("FrequencyLookupPage");
            }
        }

        public bool MedicalReportPage
        {
            get
            {
                return medicalReportPage;
            }
            set
            {
                medicalReportPage = value;
                RaisePropertyChanged("MedicalReportPage");
            }
        }

        public bool MedicalInfusionPage
        {
            get
            {
                return medicalInfusionPage;
            }
            set
            {
                medicalInfusionPage = value;
                RaisePropertyChanged("MedicalInfusionPage");
            }
        }

        /// <summary>
        /// Same pattern as the other page flags, with the getter on one line; it starts false.
        /// </summary>
        public bool BroselowPage
        {
            get { return broselowPage; }
            set
            {
                broselowPage = value;
                RaisePropertyChanged("BroselowPage");
            }
        }
    }
}
