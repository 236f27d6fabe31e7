/*
 * Plain data holders with no logic: ValidationRule keeps a list of ValidationCriteria, while
 * ValidationCriteria and ValidationAction each carry an integer RuleId and the same Operation,
 * WarnMethod and DiffValue settings.
 */
using pelsaZo.Library;
using System.Collections.Generic;

namespace pelsaZo.Application.Controllers
{
    public class ValidationRule
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Nothing initializes this list, so it stays null until a caller assigns one.
        /// </summary>
        public List<ValidationCriteria> Criteria { get; set; }

        public bool AlwaysActive { get; set; }
    }

    public class ValidationCriteria
    {
        public int Id { get; set; }

        public int RuleId { get; set; }

        public int FieldId { get; set; }

        public RuleOperations Operation { get; set; }

        /// <summary>
        /// This is kept as plain text for any operation, because nothing in these classes parses or
        /// converts it.
        /// </summary>
        public string RuleValue { get; set; }

        public string WarnMethod { get; set; }

        public string DiffValue { get; set; }
    }

    public class ValidationAction
    {
        public int Id { get; set; }

        /// <summary>
        /// This defaults to false, so a new action is inactive until it is set.
        /// </summary>
        public bool Active { get; set; }

        public int RuleId { get; set; }

        /// <summary>
        /// Id of the field 
        /// </summary>
        public int FieldId { get; set; }

        public string OnFail { get; set; }

        public int DefineId { get; set; }

        public string DefineLevel { get; set; }

        public string Name { get; set; }

        public RuleOperations Operation { get; set; }

        public string Value { get; set; }

        public string WarnMethod { get; set; }

        public string DiffValue { get; set; }

        public string AltText { get; set; }
    }
}
