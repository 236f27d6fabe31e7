/*
 * Holds one data-validation rule result: the rule and its path, the page, field, table and column
 * it applies to, and the action and correction settings tied to it. Properties with a backing
 * field call RaisePropertyChanged from Model on every set, so a bound view follows changes to the
 * rule, path, highlight, correction flag, rule name, failure action and alt text.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Class for Data Validation Summary
    /// </summary>
    public class DataValidationSummaryModel : Model
    {
        /// <summary>
        /// These backing fields serve the notifying properties. Each setter raises its notification
        /// even when the new value equals the old one.
        /// </summary>
        private string rule;
        private string path;
        private int highlightId;
        private string require_Correction;
        private string ruleName;
        private string on_Fail;
        private string alt_text;

        public string Rule
        {
            get { return rule; }
            set { rule = value; RaisePropertyChanged("Rule"); }
        }
        public string Path
        {
            get { return path; }
            set { path = value; RaisePropertyChanged("Path"); }
        }
        public int HighlightId
        {
            get { return highlightId; }
            set { highlightId = value; RaisePropertyChanged("HighlightId"); }
        }
        /// <summary>
        /// The auto-properties from here on raise no PropertyChanged, so a bound view only sees
        /// their values when it next reads them, not when they change.
        /// </summary>
        public string PageId { get; set; }
        public string PageGroupId { get; set; }
        public int FieldId { get; set; }
        public string FieldName { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public string Code_Table { get; set; }
        public string Data_Type { get; set; }
        public string Com_Operator { get; set; }
        public string RuleId { get; set; }
        public string ActionId { get; set; }
        public string Require_Correction
        {
            get { return require_Correction; }
            set { require_Correction = value; RaisePropertyChanged("Require_Correction"); }
        }
        public string RuleName
        {
            get { return ruleName; }
            set { ruleName = value; RaisePropertyChanged("RuleName"); }
        }
        public string On_Fail
        {
            get { return on_Fail; }
            set { on_Fail = value; RaisePropertyChanged("On_Fail"); }
        }
        public string DefineLevel { get; set; }
        public string Where_Clause { get; set; }

        /// <summary>
        /// The property is named AltText and notifies under "AltText", while its field keeps the
        /// name alt_text.
        /// </summary>
        public string AltText
        {
            get { return alt_text; }
            set { alt_text = value; RaisePropertyChanged("AltText"); }
        }
    }
}
