/*
 * Collects validation rules keyed by property name, each a function returning an error text or an
 * empty string, and answers IDataErrorInfo queries by running them. Rules stored under the empty
 * name are global: they run for every property query and for Error. Add and remove calls treat a
 * null member name as the empty name, and adding returns the same instance so calls can be
 * chained.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace pelsaZo.Framework
{
    public class DataErrorSupport : IDataErrorInfo
    {
        private readonly Dictionary<string, List<Func<string>>> validationRules;
        private readonly List<Func<string>> validationRuleList;

        public DataErrorSupport()
        {
            validationRuleList = new List<Func<string>>();
            validationRules = new Dictionary<string, List<Func<string>>>();
        }

        public string Error
        {
            get
            {
                return this[String.Empty];
            }
        }

        public string this[string columnName]
        {
            get
            {
                columnName = columnName ?? String.Empty;

                string error = String.Empty;

                // A null or empty name asks about the whole object, so only the global rules run,
                // or validationRuleList when no global entry exists.
                if (String.IsNullOrEmpty(columnName))
                {
                    error = ExecuteValidationRules(
                        validationRules.ContainsKey(String.Empty) ? validationRules[String.Empty] : this.validationRuleList,
                        columnName);
                }
                else
                {
                    // Go through the specific validation rules for this property.

                    List<Func<string>> propertyRules = new List<Func<string>>();
                    // Property rules are collected first and global ones after, so property
                    // messages come first. Example: a Name rule returning Required plus a global
                    // rule returning an empty string give just Required.
                    if (validationRules.ContainsKey(columnName))
                    {
                        propertyRules.AddRange(validationRules[columnName]);
                    }

                    // Go through the global rules for any error.
                    if (validationRules.ContainsKey(String.Empty))
                    {
                        propertyRules.AddRange(validationRules[String.Empty]);
                    }

                    error = ExecuteValidationRules(propertyRules, columnName);
                }

                return error;
            }
        }

        private static string ExecuteValidationRules(
            IEnumerable<Func<string>> validationRules,
            string memberName)
        {
            // Every rule is invoked, null and empty results are dropped, and the remaining
            // messages are joined with Environment.NewLine by the Join extension.
            IEnumerable<string> errors = validationRules
            .Select(r => r.Invoke())
            .Where(e => !String.IsNullOrEmpty(e));

            return errors.Join(Environment.NewLine);
        }

        public DataErrorSupport AddValidationRule(string memberName, IEnumerable<Func<string>> validationRule)
        {
            memberName = memberName ?? String.Empty;

            List<Func<string>> rules = new List<Func<string>>();
            // A new name gets a fresh list stored under it; for an existing name the rules are
            // appended, so adding the same rule twice makes it run twice.
            if (validationRules.ContainsKey(memberName))
            {
                rules = validationRules[memberName];
            }
            else
            {
                validationRules.Add(memberName, rules);
            }

            rules.AddRange(validationRule);

            return this;
        }

        public DataErrorSupport AddValidationRule(string memberName, Func<string> validationRule)
        {
            // A null rule is ignored rather than stored.
            return validationRule != null
            ? AddValidationRule(memberName, new[] { validationRule })
            : this;
        }

        public void RemoveValidationRule(string memberName, Func<string> validationRule)
        {
            if (validationRule == null)
            {
                return;
            }

            memberName = memberName ?? String.Empty;

            List<Func<string>> rules = new List<Func<string>>();
            if (validationRules.ContainsKey(memberName))
            {
                rules = validationRules[memberName];
            }
            else
            {
                validationRules.Add(memberName, rules);
            }

            // Delegates compare equal by target and method, so an equal delegate finds the stored
            // rule; List.Remove drops only the first match.
            if (rules.Contains(validationRule))
            {
                rules.Remove(validationRule);
            }
        }
    }
}
