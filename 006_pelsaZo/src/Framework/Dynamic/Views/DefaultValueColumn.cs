/*
 * Describes a default value for one table column. The Depend* fields name another table and column
 * and a value for the blank case, and IsDependTableColumn flags that they are in use.
 */
namespace pelsaZo.Framework.Dynamic.Views {
    public class DefaultValueColumn {

        public string TableName { get; set; }

        public string ColumnName { get; set; }

        public bool IsDependTableColumn { get; set; }

        public object DefaultValue { get; set; }

        public string DependTableName { get; set; }

        public string DependColumnName { get; set; }

        public string DependBlankConditionalValue { get; set; }

        public string DefaultValueStyle { get; set; }
    }
}
