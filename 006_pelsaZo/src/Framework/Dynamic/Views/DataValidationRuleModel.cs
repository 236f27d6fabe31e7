/*
 * Bundles a rule's ids, name and fail action with the criteria it tests and one separate
 * ActionRequiredField criterion. The Always flag, level and action id are stored alongside.
 */
using System.Collections.Generic;

namespace pelsaZo.Framework.Dynamic.Views {
    public class DataValidationRuleModel {
        public string BaseRuleId { get; set; }
        public string RuleId { get; set; }
        public string ActionOnFail { get; set;}
        public string RuleName { get;set; }
        public IEnumerable<DataValidationCriteria> RulesCriteriaFields { get; set; }
        public DataValidationCriteria ActionRequiredField { get; set; }

        public bool Always { get; set; }

        public string DefineLevel { get; set; }

        public string ActionId { get; set; }
    }
}
