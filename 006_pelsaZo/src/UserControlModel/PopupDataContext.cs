using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using pelsaZo.Domain;
namespace pelsaZo.UserControlModel
{
    /// <summary>
    /// Datacontext class that hold the view related information for a control.
    /// </summary>
    public class PopupDataContext : UserControlModelBase
    {
        #region Data Members

        private string _filterValue = string.Empty;
        private IEnumerable _list;
        private object selectedValue;

        #endregion

        #region Properties

        /// <summary>
        /// Sets and gets the List
        /// </summary>
        public IEnumerable List
        {
            get { return _list; }
            set {  
                // Items is rebuilt whenever the list is assigned, so a filter handler attached
                // earlier stays on the old view source and a filter typed before must be set
                // again.
                Items = new CollectionViewSource { Source = value };
                _list = value;
            }
        }

        /// <summary>
        /// Gets the Icollection view.
        /// </summary>
        public CollectionViewSource Items { get; set; }

        /// <summary>
        /// Gets or sets the display member.
        /// </summary>
        public string DisplayMember { get; set; }

        /// <summary>
        /// Gets or sets the value member.
        /// </summary>
        public string ValueMember { get; set; }

        /// <summary>
        /// Sets or Gets the value
        /// </summary>
        public object Value
        {
            get { return selectedValue; }
            set
            {
                // Reference comparison for objects; boxed value types never compare equal, so
                // assigning the same number again still raises the change notification.
                if (selectedValue != value)
                {
                    selectedValue = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Sets or gets the filter value to filter the items.
        /// </summary>
        public string FilterValue
        {
            get { return _filterValue; }
            set
            {
                _filterValue = value;
                // An empty filter does not remove the handler: the one already attached stays and
                // runs with an empty pattern, which matches every item.
                if (!string.IsNullOrEmpty(value))
                {
                    AddFilter();
                }

                // Items must be set (List assigned) before FilterValue is set, otherwise this
                // throws.
                Items.View.Refresh();
            }
        }

        /// <summary>
        /// Sets or gets the selection type (single, multiple)
        /// </summary>
        public SelectionMode SelectionType { get; set; }
        
        /// <summary>
        /// Sets or gets the value that indicates whether a value can be edited in the Edit box.
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Sets or gets the value that indicates whether multiple loines are allowed.
        /// </summary>
        public bool IsMultiline { get; set; }

        /// <summary>
        /// Sets or gets the title of the Item
        /// </summary>
        public object Title {
            get;
            set;
        }       
        #endregion

        #region Methods
        /// <summary>
        /// Adds a filter to the CollectionView
        /// </summary>
        private void AddFilter()
        {
            // Removing first keeps exactly one subscription, however many times the filter text
            // changes.
            Items.Filter -= Filter;
            Items.Filter += Filter;
        }

        /// <summary>
        /// Filter the items
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event argument</param>
        private void Filter(object sender, FilterEventArgs e)
        {
            var item = e.Item as LookupValue;
            // Items that are not LookupValue are always hidden while a filter is attached.
            if (item == null)
            {
                e.Accepted = false;
                return;
            }

            // The filter text is escaped, so characters such as "(" or "[" in typed text are
            // matched literally.
            e.Accepted = Regex.IsMatch(item.Display, Regex.Escape(_filterValue), RegexOptions.IgnoreCase);
        }

        #endregion
    }
}
