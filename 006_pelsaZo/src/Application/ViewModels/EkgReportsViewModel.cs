using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// View Model of Ekg Report.
    /// </summary>
    public class EkgReportsViewModel : BaseViewModel<Views.Interfaces.IEkgReportsView>
    {
        /// <summary>
        /// An <see cref="EkgReportModel"/>.
        /// </summary>
        private ObservableCollection<EkgReportModel> ekgReports;

        /// <summary>
        /// An <see cref="string"/>.
        /// </summary>
        private string windowHeaderTitle;

        /// <summary>
        /// An <see cref="bool"/>.
        /// </summary>
        private bool isEkgReportGridVisible = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="EkgReportsViewModel"/> class.
        /// </summary>
        /// <param name="view"> An <see cref="Views.Interfaces.IEkgReportsView"/>.</param>
        public EkgReportsViewModel(Views.Interfaces.IEkgReportsView view) : base(view)
        {
            // Goes through the property, so EkgReports is never null after construction unless
            // reassigned.
            this.EkgReports = new ObservableCollection<EkgReportModel>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the WindowHeaderTitle.
        /// </summary>
        public string WindowHeaderTitle
        {
            get
            {
                return this.windowHeaderTitle;
            }

            set
            {
                this.windowHeaderTitle = value;
                this.RaisePropertyChanged("WindowHeaderTitle");
            }
        }

        /// <summary>
        /// Gets or sets ImportCommand.
        /// </summary>
        public ICommand Import { get; set; }

        /// <summary>
        /// Gets or sets CancelCommand.
        /// </summary>
        public ICommand Cancel { get; set; }

        /// <summary>
        /// Gets or Sets EkgReports.
        /// </summary>
        public ObservableCollection<EkgReportModel> EkgReports
        {
            get
            {
                return this.ekgReports;
            }

            // Replacing the collection notifies. In-place changes are reported by the
            // ObservableCollection.
            set
            {
                this.ekgReports = value;
                this.RaisePropertyChanged("EkgReports");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the IsEkgReportGridVisible.
        /// </summary>
        public bool IsEkgReportGridVisible
        {
            // Starts true, so the report grid shows until hidden.
            get
            {
                return this.isEkgReportGridVisible;
            }

            set
            {
                this.isEkgReportGridVisible = value;
                this.RaisePropertyChanged("IsEkgReportGridVisible");
            }
        }
    }
}
