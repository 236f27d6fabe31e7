/*
 * Holds the state of a selection popup: the source list or table, the display and value member
 * names, the selected value(s), the selection mode and visibility flags. Setting List or Table
 * replaces Items with a new CollectionViewSource over that sequence. DisplayTable filters Table by
 * the current search text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using pelsaZo.Domain;

namespace pelsaZo.UserControlModel
{
    public class MultipleSelectPopupDataContext : UserControlModelBase
    {

        IEnumerable _list;

        public IEnumerable List
        {
            get { return _list; }
            set
            {
                // Items is rebuilt here, not updated. Whichever of List or Table was set last is
                // the one Items shows.
                this.Items = new CollectionViewSource() {Source = value};

                _list = value;
            }
        }

        public CollectionViewSource Items { get; set; }

        public String DisplayMember { get; set; }

        public String ValueMember { get; set; }

        public Object Value { get; set; }

        public Object Values { get; set; }

        public SelectionMode SelectionType { get; set; }

        public Boolean IsEditable { get; set; }

        public Boolean IsMultiline { get; set; }

        public Object Title { get; set; }

        IEnumerable<MultiSelectionTable> _table;

        public IEnumerable<MultiSelectionTable> Table
        {
            get { return _table; }
            set
            {
                this.Items = new CollectionViewSource() { Source = value };

                _table = value;
            }
        }

        public Visibility IsOtherVisible { get; set; }

        public Visibility IsSecondaryVisible { get; set; }

        public Visibility IsPrimaryVisible { get; set; }

        public Visibility IsNotPresentVisible { get; set; }


        public IEnumerable<MultiSelectionTable> DisplayTable
        {
            get {
                // Null or empty criteria return the whole Table unfiltered.
                if (!String.IsNullOrEmpty(SearchCriteria))
                    {
                    // Both sides are upper-cased, so the match ignores case. For example, the
                    // criteria "ab" keeps a row named "Cab".
                    return Table.Where(r => r.Name.ToUpper().Contains(this.SearchCriteria.ToUpper()));
                    }
                return Table;
            }

        }

        string _searchCriteria;
        public string SearchCriteria
        {
            get { return _searchCriteria; }
            set { _searchCriteria = value;
            // This notifies DisplayTable rather than SearchCriteria, so bound views re-read the
            // filtered rows after each change.
            OnPropertyChanged("DisplayTable");
            
            }
        }

    }
}
