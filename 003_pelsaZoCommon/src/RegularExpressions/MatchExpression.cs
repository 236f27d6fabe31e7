/*
 * Compiles one pattern at construction, then returns the text of every match it finds in a given
 * string, in order of position.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace pelsaZo.Common.RegularExpressions
{
    public class MatchExpression
    {
        private Regex RegularExpression { get; set; }

        public MatchExpression(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                throw new ArgumentNullException("expression");
            }

            // The Regex constructor throws ArgumentException for an invalid pattern, so a bad
            // expression fails here rather than on evaluation.
            RegularExpression = new Regex(expression);
        }

        public List<string> EvaluateAll(string input)
        {
            // An empty string throws too, instead of giving an empty list.
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentNullException("input");
            }

            var matches = RegularExpression.Matches(input);

            List<string> results = new List<string>();

            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    results.Add(match.Value);
                }
            }

            return results;
        }
    }
}
