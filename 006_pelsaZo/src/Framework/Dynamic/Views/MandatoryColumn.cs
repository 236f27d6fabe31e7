/*
 * Names a required column and value, with the path and value of another column it may depend on.
 * TableDefinition carries these.
 */
namespace pelsaZo.Framework.Dynamic.Views {
    public class MandatoryColumn {
        public string ColumnName { get; set; }
        public string Value { get; set; }

        public string DependentColumnPath { get; set; }
        public string DependentColumnValue { get; set; }
    }
}
