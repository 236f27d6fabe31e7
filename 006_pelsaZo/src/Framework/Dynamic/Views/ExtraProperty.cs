/*
 * Describes an extra named property: its data type as text, a default value, the table and column
 * it maps to, and the CriteriaColumn conditions attached to it.
 */
using System.Collections.Generic;

namespace pelsaZo.Framework.Dynamic.Views {
    public class ExtraProperty {
        public string Name { get; set; }

        public string PropertyDataType { get; set; }

        public object DefaultValue { get; set; }

        public IEnumerable<CriteriaColumn> CriteriaColumns {
            get;
            set;
        }

        public string PropertyTableName {
            get; set;
        }
        public string PropertyColumnName {
            get;set;
        }
    }
}
