/*
 * Base for table settings: a table name, a filter map from key to value, the mandatory columns and
 * a lookup string. TableName, FilterCriteria and MandatoryColumns call RaisePropertyChanged on
 * set, but Lookup does not. DynamicTableDefinition extends it with more settings.
 */
using System.Collections.Generic;

namespace pelsaZo.Framework.Dynamic.Views {
    public class TableDefinition : Model
    {
        public string Lookup { get; set; }

        private string tableName;
        /// <summary>
        /// Stays null until assigned.
        /// </summary>
        private Dictionary<string, object> filterCriteria;
        private IEnumerable<MandatoryColumn> mandatoryColumns;

        public Dictionary<string, object> FilterCriteria
        {
            get
            {
                return filterCriteria;
            }
            // Only replacing the whole dictionary notifies. Adding or removing entries in place
            // raises nothing.
            set
            {
                filterCriteria = value;
                RaisePropertyChanged("FilterCriteria");
            }
        }

        public string TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                tableName = value;
                RaisePropertyChanged("TableName");
            }
        }

        public IEnumerable<MandatoryColumn> MandatoryColumns
        {
            get
            {
                return mandatoryColumns;
            }
            // Stored as given. A lazy sequence is evaluated again by each reader that enumerates
            // it.
            set
            {
                mandatoryColumns = value;
                RaisePropertyChanged("MandatoryColumns");
            }
        }
    }
}
