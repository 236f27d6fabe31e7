/*
 * Tree node view model whose collection, expansion, visibility and parent setters raise change
 * notifications; Parent links let expanding a node open every node above it.
 */
using System.Collections.ObjectModel;
using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    public class PmhxXmlNode : ViewModel
    {
        private ObservableCollection<PmhxXmlNode> childs;
        /// <summary>
        /// These auto-properties raise no change notification, so later changes to them will not
        /// reach a bound view.
        /// </summary>
        public string Name { get; set; }
        public decimal Value { get; set; }
        public decimal ParentId { get; set; }
        public string Scode { get; set; }
        public decimal Hidden { get; set; }
        public bool IsLeaf { get; set; }

        public ObservableCollection<PmhxXmlNode> Childs
        {
            get { return childs; }
            set
            {
                // Only replacing the whole collection is announced here; adding or removing
                // children relies on the collection's own events.
                childs = value;
                RaisePropertyChanged("Childs");
            }
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");

                // Expanding an entry sets every ancestor to expanded so the entry can be seen.
                // Collapsing changes no ancestor or child. The walk runs even when the parent is
                // already expanded.
                if (isExpanded && Parent != null)
                {
                    PmhxXmlNode root = Parent;
                    while (root != null)
                    {
                        // This re-enters the setter, which walks its own ancestors again, so a
                        // node three levels below the top sets the top node four times.
                        root.IsExpanded = true;
                        root = root.Parent;
                    }
                }
            }
        }

        private bool isVisible = true;
        public bool IsVisible
        {
            get { return isVisible;  }
            set
            {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        private PmhxXmlNode parent;
        public PmhxXmlNode Parent
        {
            get { return parent; }
            set
            {
                // Setting Parent does not add this node to the parent's Childs; callers keep both
                // links in step.
                parent = value;
                RaisePropertyChanged("Parent");
            }
        }
    }
}
