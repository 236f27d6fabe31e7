using System;
using System.Collections.Generic;
using pelsaZo.Application.Controllers;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Application.Helpers
{
    /// <summary>
    /// Class DataRuleValidators which validates all the data validations
    /// </summary>
    public static class DataRuleValidators
    {
        /// <summary>
        /// The comparison check fields.
        /// </summary>
        public static Dictionary<string, ValidationField> ComparisonFields = new Dictionary<string, ValidationField>();

        /// <summary>
        /// Logic for validating strings for like operator
        /// </summary>
        /// <param name="validatingString">Table data to be validated</param>
        /// <param name="validationAction">Validation Action</param>
        public static bool LikeOperatorValidator(string validatingString, ValidationAction validationAction)
        {
            // A plain substring match is the result unless the pattern holds a wildcard token
            // below.
            var isValidData = validatingString.Contains(validationAction.Value);
            if (validationAction.Value.Contains("[d]") || validationAction.Value.Contains("[c]") || validationAction.Value.Contains("[a]") || validationAction.Value.Contains("[%]") || validationAction.Value.Contains("%") || validationAction.Value.Contains("_"))
            {
                // Tokens become regex classes: "[d]" a digit, "[c]" a letter, "[a]" a letter or
                // digit, "_" one letter or digit; "%" and "[%]" match any run. Other regex
                // characters in the value are not escaped, so they keep their regex meaning.
                // Example: "[d][d]-[c]" becomes "^[0-9][0-9]-[a-zA-Z]$".
                var prepareData = "^" + validationAction.Value.Replace("[d]", "[0-9]")
                      .Replace("[c]", "[a-zA-Z]")
                      .Replace("[a]", "[0-9a-zA-Z]")
                      .Replace("[%]", ".*")
                      .Replace("%", ".*")
                      .Replace("_", "[0-9a-zA-Z]");
                // The pattern is anchored at both ends, so "[d][d]" rejects "123"; a trailing
                // "%" matches any run up to the end, so "12%" accepts "123".
                prepareData += "$";
                // Case-sensitive, unlike the not-like check.
                isValidData = System.Text.RegularExpressions.Regex.IsMatch(validatingString, prepareData);
            }

            return isValidData;
        }

        /// <summary>
        /// Logic for validating strings for not like operator
        /// </summary>
        /// <param name="validatingString">Validation String</param>
        /// <param name="validationAction">Validation Action</param>
        public static bool NotLikeOperatorValidator(string validatingString, ValidationAction validationAction)
        {
            // Without "_" or "%" this is only a case-sensitive substring test.
            var isValidData = !validatingString.Contains(validationAction.Value);
            if (!validationAction.Value.Contains("_") && !validationAction.Value.Contains("%"))
            {
                return isValidData;
            }
            // The value is escaped first, so only "_" (any one character) and "%" (any run) act as
            // wildcards. The pattern is unanchored, so "a_c" rejects any string that contains
            // "abc" anywhere, ignoring case.
            var prepareData =
                System.Text.RegularExpressions.Regex.Escape(validationAction.Value).Replace("_", ".").Replace("%", ".*");
            isValidData = !System.Text.RegularExpressions.Regex.IsMatch(validatingString, prepareData, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            return isValidData;
        }

        /// <summary>
        ///  Logic to validate greater than , Lesser than , greater than or equal & lesser than or equal operators
        /// </summary>
        /// <param name="dataType">DataType of the validating object</param>
        /// <param name="validatingObject">Validating object</param>
        /// <param name="validationAction">Validation Action</param>
        /// <returns>System.Boolean.</returns>
        public static bool LtGtOperatorsValidators(DataType dataType, object validatingObject, ValidationAction validationAction, Dictionary<string, TableRow> tables)
        {
            // Every non-date type is compared as a decimal; only Date goes to the date comparison.
            if (dataType != DataType.Date)
            {
                return ComparisonOperatorValidators(validatingObject, validationAction);
            }
            return DateComparisonOperatorValidators(validatingObject, validationAction, tables);
        }

        /// <summary>
        /// Comparison or relational operatos validators
        /// </summary>
        /// <param name="validatingObject">Validating object</param>
        /// <param name="validationAction">Validation Action</param>
        /// <returns>System.Boolean.</returns>
        private static bool ComparisonOperatorValidators(object validatingObject, ValidationAction validationAction)
        {
            // Both sides go through GetDecimal, so input it cannot read is compared as whatever
            // GetDecimal returns for it.
            var ruleValue = validationAction.Value.GetDecimal();
            var enteredValue = validatingObject.GetDecimal();
            switch (validationAction.Operation)
            {
                case RuleOperations.LessThen:
                    return enteredValue < ruleValue;
                case RuleOperations.LessThenEqual:
                    return enteredValue <= ruleValue;
                case RuleOperations.GreaterThen:
                    return enteredValue > ruleValue;
                case RuleOperations.GreaterThenEqual:
                    return enteredValue >= ruleValue;
                // Operations other than the four ordering ones never pass here, including Minus.
                default:
                    return false;
            }
        }

        /// <summary>
        /// COmparison date operator validators
        /// </summary>
        /// <param name="validatingObject">Validating object</param>
        /// <param name="validationAction">Validation Action</param>
        /// <returns>System.Boolean.</returns>
        private static bool DateComparisonOperatorValidators(object validatingObject, ValidationAction validationAction, Dictionary<string, TableRow> tables)
        {
            // A literal date in the rule value takes precedence over a field reference.
            if (DateTime.TryParse(validatingObject.ToSafeString(), out var dateTime) && DateTime.TryParse(validationAction.Value, out var comparisonDate))
            {
                return CompareDateValidation(validationAction.Operation, dateTime, comparisonDate);
            }
            // Otherwise the rule value is taken as a key into ComparisonFields, and the other
            // field's current value is read from the tables passed in.
            if (DateTime.TryParse(validatingObject.ToSafeString(), out dateTime))
            {
                // The indexer throws KeyNotFoundException if the value is neither a date nor a
                // registered key, or if the table is absent.
                var comparisonField = ComparisonFields[validationAction.Value];
                if (DateTime.TryParse(tables[comparisonField.TableName][comparisonField.ColumnName].ToSafeString(), out comparisonDate))
                {
                    return CompareDateValidation(validationAction.Operation, dateTime, comparisonDate);
                }
            }
            // Fails when the entered value is not a date or the referenced field has no parsable
            // date.
            return false;
        }

        /// <summary>
        /// Comparison operated for date string
        /// </summary>
        /// <param name="operation">Comparison  operation</param>
        /// <param name="valueToBeCompared">Value to be compared.</param>
        /// <param name="comparisonValue">Comparison value</param>
        /// <param name="diffValue">The diff value, default value:0</param>
        /// <returns>System.Boolean.</returns>
        /// <exception cref="ArgumentOutOfRangeException">operation - null</exception>
        private static bool CompareDateValidation(RuleOperations operation, DateTime valueToBeCompared, DateTime comparisonValue, double diffValue = 0)
        {
            // Unknown operations throw here, where the decimal path returns false.
            switch (operation)
            {
                case RuleOperations.LessThen:
                    return valueToBeCompared < comparisonValue;
                case RuleOperations.LessThenEqual:
                    return valueToBeCompared <= comparisonValue;
                case RuleOperations.GreaterThen:
                    return valueToBeCompared > comparisonValue;
                case RuleOperations.GreaterThenEqual:
                    return valueToBeCompared >= comparisonValue;
                case RuleOperations.Minus:
                    // Minus passes only when the entered time is less than diffValue minutes after
                    // the comparison time. With the default 0, 10:05 against 10:00 gives 5 and
                    // fails, while any earlier time passes.
                    return valueToBeCompared.Subtract(comparisonValue).TotalMinutes.ToSafeString().GetDouble() < diffValue;
                default:
                    throw new ArgumentOutOfRangeException(nameof(operation), operation, null);
            }
        }
    }
}
