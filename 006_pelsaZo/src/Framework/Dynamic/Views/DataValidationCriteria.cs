/*
 * Describes one validation condition on a table column, with a typed operator, the comparison
 * value and difference value as objects, multi-select and code-table details, and nested
 * conditions of the same type. DataValidationRuleModel groups these into rules.
 */
using System.Collections.Generic;

namespace pelsaZo.Framework.Dynamic.Views {
    public class DataValidationCriteria {

        /// <summary>
        /// Starts with an empty nested list and empty text rather than null, so callers can add
        /// conditions or read Custom_Where without a null check.
        /// </summary>
        public DataValidationCriteria() {
            Custom_Where_Conditions = new List<DataValidationCriteria>();
            Custom_Where = string.Empty;
        }
        public int FieldId { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public DataValidationCompareOperator CompOperator { get; set; }

        public string CompOperatorDatabase { get; set; }

        public object CompValue { get; set; }

        public object DiffValue { get; set; }

        public string PrIdorPtIdColumnName { get; set; }

        public string CompValueDataType { get; set; }

        public bool Result { get; set; }

        public bool IsMultiSelectTableColumn { get; set; }
        public string MultiSelectTableName { get; set; }
        public string MultiSelectColumnName { get; set; }
        public string Code_Table { get; set; }
        public string Data_Type { get; set; }
        public string Custom_Where { get; set; }

        /// <summary>
        /// Child conditions are this same type, so criteria can nest to any depth.
        /// </summary>
        public List<DataValidationCriteria> Custom_Where_Conditions { get; set; }

        public string AltText { get; set; }

        public string DefineLevel { get; set; }

        public string ActionId { get; set; }
    }
}
