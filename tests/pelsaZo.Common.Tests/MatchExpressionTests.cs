/*
 * Checks that MatchExpression returns every match of its pattern and throws ArgumentNullException
 * for a null pattern or an empty input.
 */
using pelsaZo.Common.RegularExpressions;
using System;
using Xunit;

namespace pelsaZo.Common.Tests
{
    public class MatchExpressionTests
    {
        [Fact]
        public void ReturnsEveryMatchAndRefusesEmptyArguments()
        {
            var expression = new MatchExpression(@"\d{2}\.\d{2}\.\d{3}");

            // The trailing 1.2.3 has too few digits per group, so only the two codes are returned.
            Assert.Equal(new[] { "12.34.567", "98.76.543" }, expression.EvaluateAll("eVitals 12.34.567 and 98.76.543; 1.2.3"));
            Assert.Empty(expression.EvaluateAll("no codes"));
            Assert.Throws<ArgumentNullException>(() => expression.EvaluateAll(""));
            Assert.Throws<ArgumentNullException>(() => new MatchExpression(null));
        }
    }
}
