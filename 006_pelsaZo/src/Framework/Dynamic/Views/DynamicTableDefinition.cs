/*
 * Extends TableDefinition's name, filter, mandatory columns and lookup with alias, value and text
 * property names, version and page names, and alternate table and column settings. The added
 * properties raise no change notification.
 */
namespace pelsaZo.Framework.Dynamic.Views {
		public class DynamicTableDefinition : TableDefinition {

        public string AliasName { set; get; }

        public bool HasMultipleRowsForCriteria { set; get; }

        public string ValueProperty { get; set; }

        public string TextProperty { get; set; }

        public string Field { get; set; }

        public bool IsAddExtraProperties { get; set; }

        public bool IsSetDefaultValues { get; set; }

        public string VersionProperty { get; set; }

        public string PageName { get; set; }

        public string AlternateTable { get; set; }

        public string AlternateColumn { get; set; }
    }
}
