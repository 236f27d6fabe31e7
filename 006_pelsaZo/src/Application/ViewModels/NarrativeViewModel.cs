using System.Windows.Input;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Narrative section of the chart. The narrative is editable unless a pertinent-negative code
    /// is chosen. Its tables and lookups are kept by name, as on the times screen.
    /// </summary>
    public class NarrativeViewModel : BaseViewModel
    {
        private bool isPRNEGATIVEApplied;
        private bool isNarrativeEnabled;
        private bool isEnabledNameTextBox = true;

        public NarrativeViewModel()
        {
            Lookups = new LookupDynamicList();
            Tables = new TableDynamicList();
        }

        public bool IsPRNEGATIVEApplied
        {
            get { return isPRNEGATIVEApplied; }
            set
            {
                isPRNEGATIVEApplied = value;
                RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }

        public bool IsNarrativeEnabled
        {
            get { return isNarrativeEnabled; }
            set
            {
                isNarrativeEnabled = value;
                RaisePropertyChanged("IsNarrativeEnabled");
            }
        }

        /// <summary>
        /// Starts true; nothing on this screen locks the narrative text box.
        /// </summary>
        public bool IsEnabledNameTextBox
        {
            get { return isEnabledNameTextBox; }
            set
            {
                isEnabledNameTextBox = value;
                RaisePropertyChanged("IsEnabledNameTextBox");
            }
        }

        public ICommand SaveCommand { get; set; }

        public new LookupDynamicList Lookups { get; private set; }

        public new TableDynamicList Tables { get; private set; }
    }
}
