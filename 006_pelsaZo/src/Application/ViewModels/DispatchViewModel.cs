/*
 * Holds the state the dispatch tab binds to: the unit and base lists with their chosen entries,
 * the call list with its chosen call, and the CAD status text. Each setter stores the value and
 * then raises a change notice under the property's name, without comparing it to the old value, so
 * assigning the same value again still refreshes bindings. The two commands are plain
 * auto-properties with no change notice, so a command assigned after the view has read it is not
 * picked up.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using pelsaZo.Domain;
using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Dispatch tab of the home screen: the CAD calls for the chosen unit and base, the CAD
    /// connection status and the commands that refresh the list and start a chart from a call.
    /// </summary>
    public class DispatchViewModel : ViewModel
    {
        private string cadStatus;
        /// <summary>
        /// Units and Bases have no initial value and stay null until a list is assigned.
        /// </summary>
        private ObservableCollection<LookupValue> units;
        private ObservableCollection<LookupValue> bases;
        private LookupValue selectedUnit;
        private LookupValue selectedBase;
        /// <summary>
        /// Initialised here rather than left null, so a view that binds before any refresh gets an
        /// empty list of calls.
        /// </summary>
        private ObservableCollection<DispatchCallDetails> dispatchCalls = new ObservableCollection<DispatchCallDetails>();
        private DispatchCallDetails selectedDispatchCallDetail;

        public string CADStatus
        {
            get { return cadStatus; }
            set
            {
                cadStatus = value;
                // The name is passed as a string literal, so renaming the property without
                // changing this string leaves bindings to the new name without updates.
                RaisePropertyChanged("CADStatus");
            }
        }

        public ObservableCollection<LookupValue> Units
        {
            get { return units; }
            set
            {
                units = value;
                RaisePropertyChanged("Units");
            }
        }

        public ObservableCollection<LookupValue> Bases
        {
            get { return bases; }
            set
            {
                bases = value;
                RaisePropertyChanged("Bases");
            }
        }

        public LookupValue SelectedUnit
        {
            get { return selectedUnit; }
            set
            {
                selectedUnit = value;
                RaisePropertyChanged("SelectedUnit");
            }
        }

        public LookupValue SelectedBase
        {
            get { return selectedBase; }
            set
            {
                selectedBase = value;
                RaisePropertyChanged("SelectedBase");
            }
        }

        /// <summary>
        /// Created here: the controller only clears and refills it.
        /// </summary>
        public ObservableCollection<DispatchCallDetails> DispatchCalls
        {
            get { return dispatchCalls; }
            set
            {
                dispatchCalls = value;
                RaisePropertyChanged("DispatchCalls");
            }
        }

        public DispatchCallDetails SelectedDispatchCallDetail
        {
            get { return selectedDispatchCallDetail; }
            set
            {
                selectedDispatchCallDetail = value;
                RaisePropertyChanged("SelectedDispatchCallDetail");
            }
        }

        public ICommand RefreshCommand { get; set; }

        public ICommand CreateChartCommand { get; set; }
    }
}
