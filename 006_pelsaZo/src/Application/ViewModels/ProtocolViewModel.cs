/*
 * Holds one protocol node for binding and has no logic: each setter stores the value and raises
 * change notification under the property's name, even when the value is unchanged. Category and
 * Protocols point to other ProtocolViewModel instances, so nodes link into a tree.
 */
using System.Collections.ObjectModel;
using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// One node of a protocol flow chart: a category, a protocol (with its category) or a followed
    /// step (with the protocols chosen in it). GuidNo identifies the flow chart, ProcessId the pass
    /// through it.
    /// </summary>
    public class ProtocolViewModel : ViewModel
    {
        private decimal id;
        private string name;
        /// <summary>
        /// GuidNo and ProcessId are typed object, so they hold whatever key type the loading code
        /// supplies. Compare them by value, because == on object compares references.
        /// </summary>
        private object guidNo;
        private object processId;
        private ProtocolViewModel category;
        private ObservableCollection<ProtocolViewModel> protocols;
        /// <summary>
        /// The flag is only stored; nothing here derives it from the contents of Protocols.
        /// </summary>
        private bool protocolsSelectionMade;

        public decimal Id
        {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        public object GuidNo
        {
            get { return guidNo; }
            set
            {
                guidNo = value;
                RaisePropertyChanged("GuidNo");
            }
        }

        public object ProcessId
        {
            get { return processId; }
            set
            {
                processId = value;
                RaisePropertyChanged("ProcessId");
            }
        }

        public ProtocolViewModel Category
        {
            get { return category; }
            set
            {
                category = value;
                RaisePropertyChanged("Category");
            }
        }

        public ObservableCollection<ProtocolViewModel> Protocols
        {
            get { return protocols; }
            set
            {
                protocols = value;
                RaisePropertyChanged("Protocols");
            }
        }

        public bool ProtocolsSelectionMade
        {
            get { return protocolsSelectionMade; }
            set
            {
                protocolsSelectionMade = value;
                RaisePropertyChanged("ProtocolsSelectionMade");
            }
        }
    }
}
