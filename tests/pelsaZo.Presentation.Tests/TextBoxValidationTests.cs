using pelsaZo.Presentation.Services;
using Xunit;

namespace pelsaZo.Presentation.Tests
{
    /// <summary>
    /// TextBoxValidation's value check: each TextValidationType is joined to its 018 rule (a value
    /// its rule accepts and a neighbour's rule refuses), and a paste is checked as the text it
    /// leaves in the box.
    /// </summary>
    public class TextBoxValidationTests
    {
        [Theory]
        [InlineData(TextValidationType.Numeric, "120", "1.5")]
        [InlineData(TextValidationType.NumericVital, "72", "7a")]
        [InlineData(TextValidationType.NumericSSN, "123-45-6789", "123456789")]
        [InlineData(TextValidationType.Decimal, "98.625", "-1.5")]
        [InlineData(TextValidationType.NegativeDecimal, "-1.5", "1.5555")]
        [InlineData(TextValidationType.DecimalFixedLength, "98.6", "98.6.1")]
        [InlineData(TextValidationType.Gps, "-77.0365", "77,0365")]
        public void EachTypeUsesItsRule(TextValidationType type, string valid, string invalid)
        {
            Assert.True(TextBoxValidation.IsValid(type, valid, 5));
            Assert.False(TextBoxValidation.IsValid(type, invalid, 5));
            Assert.True(TextBoxValidation.IsValid(TextValidationType.None, invalid, 5));
        }

        [Fact]
        public void APasteIsCheckedAsTheResultingText()
        {
            Assert.Equal("1x45", TextBoxValidation.ReplaceText("12345", 1, 2, "x"));
            Assert.Equal("1234", TextBoxValidation.ReplaceText("12", 2, 0, "34"));
            Assert.False(TextBoxValidation.IsValid(TextValidationType.Numeric, TextBoxValidation.ReplaceText("12", 2, 0, "34"), 3));
            Assert.True(TextBoxValidation.IsValid(TextValidationType.Numeric, TextBoxValidation.ReplaceText("12", 0, 2, "34"), 3));
        }
    }
}
