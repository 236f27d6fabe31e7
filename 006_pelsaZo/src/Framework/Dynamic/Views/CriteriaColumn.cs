/*
 * Describes one column condition: the table and column, the value to compare, the operator as
 * text, an output flag, and an extra condition, parameter and page id. ExtraProperty holds a
 * sequence of these.
 */
namespace pelsaZo.Framework.Dynamic.Views {
    public class CriteriaColumn {
        public string ColumnName { get; set; }
        public string TableName { get; set; }
        public object CriteriaValue { get; set; }
        public string ComparisonOperator { get; set; }

        public string CriteriaTypeWithOther { get; set; }

        public bool Output { get; set; }

        public string SpecialCondition { get; set;}
        public string SpecialParameter { get; set; }
        public string RelatedPageId { get; set; }
    }
}
