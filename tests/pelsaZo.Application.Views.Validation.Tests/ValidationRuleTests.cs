/*
 * Calls the rules' static Validate methods directly with strings. Each call passes the text and a
 * limit; the range-checked rules also take a minimum and a maximum. Each fact groups the rules by
 * kind: whole numbers, decimals and times, free text, and formatted identifiers such as SSNs,
 * phone numbers, dates, e-mail, ZIP codes and USNG grid references. The accepted and refused pairs
 * pin down each rule's pattern, so a change to a rule shows up here.
 */
using pelsaZo.Application.Views.ValidationRules;
using Xunit;

namespace pelsaZo.Application.Views.Validation.Tests
{
    /// <summary>
    /// The rules' value checks (the TextBox key and text checks need a WPF window).
    /// Every rule leaves an empty field to the caller: an empty value passes.
    /// </summary>
    public class ValidationRuleTests
    {
        [Fact]
        public void WholeNumbersKeepTheirLengthAndRange()
        {
            Assert.True(NumericValidationRule.Validate("120", 3, 20, 300));
            Assert.True(NumericValidationRule.Validate("", 3, 20, 300));
            // A 0,0 range is not enforced: 999 passes with both bounds zero, so only the length of
            // 3 limits it.
            Assert.True(NumericValidationRule.Validate("999", 3, 0, 0));
            // 1200 is four digits, past the length of 3, while 301 fits the length but lies above
            // the maximum of 300.
            Assert.False(NumericValidationRule.Validate("1200", 3, 20, 300));
            Assert.False(NumericValidationRule.Validate("301", 3, 20, 300));
            // Without a range only the length and the digits are checked. A letter fails, and a
            // single space is refused rather than treated as empty.
            Assert.False(NumericValidationRule.Validate("12a", 3));
            Assert.False(NumericValidationRule.Validate(" ", 3));

            Assert.True(NegativeNumericValidationRule.Validate("-40", 3, -50, 50));
            Assert.False(NegativeNumericValidationRule.Validate("-60", 3, -50, 50));
            // A doubled minus sign is refused even though -4 would lie within -50 to 50.
            Assert.False(NegativeNumericValidationRule.Validate("--4", 3, -50, 50));

            // The percentage rule requires the trailing percent sign; the bare number fails.
            Assert.True(NumericPercentageRule.Validate("95%", 4));
            Assert.False(NumericPercentageRule.Validate("95", 4));
        }

        [Fact]
        public void DecimalsKeepTheirShapeAndRange()
        {
            Assert.True(FixedDecimalValidationRule.Validate("98.6", 5, 80, 110));
            Assert.True(FixedDecimalValidationRule.Validate("", 5, 80, 110));
            // 120.5 has a valid shape but lies above the maximum of 110; 9.8.6 fails on its second
            // point, whatever the range.
            Assert.False(FixedDecimalValidationRule.Validate("120.5", 5, 80, 110));
            Assert.False(FixedDecimalValidationRule.Validate("9.8.6", 5, 80, 110));
            Assert.True(AnyPositionDecimalValidationRule.Validate("1.25", 5));
            Assert.True(FourDecPrecValidationRule.Validate("0.0125", 6));
            // Here 3 cannot be a total length, because 12.125 is six characters. The two values
            // differ only in a fourth decimal place, and that one is refused.
            Assert.True(VariableDecimalValidationRule.Validate("12.125", 3));
            Assert.False(VariableDecimalValidationRule.Validate("12.1255", 3));
            Assert.True(NegativeDecimalValidationRule.Validate("-2.5", 3, -10, 10));
            // -12.5 has a valid shape but falls outside -10 to 10; in the same way, -277.0365
            // fails the GPS range of -180 to 180.
            Assert.False(NegativeDecimalValidationRule.Validate("-12.5", 3, -10, 10));
            Assert.True(GPSValidationRule.Validate("-77.0365", 4, -180, 180));
            Assert.False(GPSValidationRule.Validate("-277.0365", 4, -180, 180));
            // The time needs a colon between hours and minutes; a point in its place fails.
            Assert.True(FixedColonValidationRule.Validate("12:30", 5));
            Assert.False(FixedColonValidationRule.Validate("12.30", 5));
            // The bounds are written as four-digit hhmm values, so 2359 is the latest time allowed
            // and 25:30 falls past it.
            Assert.True(FixedColonValidationRule.Validate("12:30", 5, 100, 2359));
            Assert.False(FixedColonValidationRule.Validate("25:30", 5, 0, 2359));
        }

        [Fact]
        public void TextRulesAllowOnlyTheirCharacters()
        {
            // Plain alphanumeric allows spaces and points beside letters and digits, but not an
            // underscore. A 13-character value fails the length of 10.
            Assert.True(AlphanumericValidationRule.Validate("Unit 12.A", 10));
            Assert.True(AlphanumericValidationRule.Validate("", 10));
            Assert.False(AlphanumericValidationRule.Validate("Unit_12", 10));
            Assert.False(AlphanumericValidationRule.Validate("Unit 12 North", 10));
            // Each variant adds its own characters: an underscore, a forward slash, or a set that
            // includes an ampersand and a hash. The special-character rule still refuses an angle
            // bracket.
            Assert.True(AlphanumericWithUnderscoreValidationRule.Validate("Unit_12", 10));
            Assert.False(AlphanumericWithUnderscoreValidationRule.Validate("Unit/12", 10));
            Assert.True(AlphanumericWithForwardSlashValidationRule.Validate("Unit/12", 10));
            Assert.True(AlphanumericWithSpecialCharacterValidationRule.Validate("A&B #1", 10));
            Assert.False(AlphanumericWithSpecialCharacterValidationRule.Validate("A<B", 10));
            // These two rules live in the global ValidationRules namespace, hence global::. The
            // at-and-underscore rule allows points too but refuses a hyphen.
            Assert.True(global::ValidationRules.AlphanumericWithAtAndUnderscoreValidationRule.Validate("a_b@c.d", 10));
            Assert.False(global::ValidationRules.AlphanumericWithAtAndUnderscoreValidationRule.Validate("a-b", 10));
            Assert.True(global::ValidationRules.AlphanumericWithSomeSpecialCharectersValidationRule.Validate("", 10));
            // The blood pressure rule takes one reading or the letter P, not a slash-separated
            // pair.
            Assert.True(BloodPressureValidationRule.Validate("120", 3));
            Assert.True(BloodPressureValidationRule.Validate("P", 3));
            Assert.False(BloodPressureValidationRule.Validate("120/80", 3));
        }

        [Fact]
        public void FormattedIdentifiersFollowTheirPatterns()
        {
            // The SSN rule needs the dashed 3-2-4 grouping; the same nine digits without dashes
            // fail.
            Assert.True(SSNValidationRule.Validate("123-45-6789"));
            Assert.True(SSNValidationRule.Validate(""));
            Assert.False(SSNValidationRule.Validate("123456789"));
            // A number written with an area code may carry an x extension; a seven-digit number
            // without an area code fails.
            Assert.True(PhoneNumberValidationRule.Validate("(410) 555-1234 x12"));
            Assert.False(PhoneNumberValidationRule.Validate("555-1234"));
            // The call-back check takes ten bare digits and refuses a number whose first digit is
            // 1.
            Assert.True(PhoneNumberValidationRule.ValidateCallBackPhoneNumber("4105551234"));
            Assert.False(PhoneNumberValidationRule.ValidateCallBackPhoneNumber("1105551234"));
            // ReFormatPhoneNumber rewrites a dashed ten-digit number with an extension into the
            // parenthesised form, and returns an empty string for a number it cannot place, such
            // as seven digits.
            Assert.Equal("(410) 555-1234 x55", PhoneNumberValidationRule.ReFormatPhoneNumber("410-555-1234x55"));
            Assert.Equal("", PhoneNumberValidationRule.ReFormatPhoneNumber("555-1234"));
            // Dates must be month/day/year with slashes (13 cannot be a month); the year-first
            // form fails.
            Assert.True(DateValidationRule.Validate("12/13/2026"));
            Assert.False(DateValidationRule.Validate("2026-12-13"));
            // ValidateText checks the text alone, while Validate also takes a length. An address
            // with nothing after the at sign fails.
            Assert.True(EmailValidationRule.ValidateText("crew.chief@station-12.org"));
            Assert.False(EmailValidationRule.Validate("crew.chief@", 50));
            // The default ZIP type accepts the five-plus-four form and refuses four digits.
            Assert.True(ZipCodeValidationRule.ValidateText("21201-1234"));
            Assert.False(ZipCodeValidationRule.ValidateText("2120"));
            // Canadian codes must be upper case. ZipCodeType.All accepts the Canadian form but
            // refuses letters alone.
            Assert.True(ZipCodeValidationRule.ValidateText("K1A 0B1", ZipCodeType.Canada));
            Assert.False(ZipCodeValidationRule.ValidateText("k1a 0b1", ZipCodeType.Canada));
            Assert.True(ZipCodeValidationRule.ValidateText("K1A 0B1", ZipCodeType.All));
            Assert.False(ZipCodeValidationRule.ValidateText("abcde", ZipCodeType.All));

            string message;
            // The out message names the failed part. A zone number of 61 is over the 1 to 60
            // limit, and O in the letter position is one of the two excluded letters.
            Assert.True(USNGValidationRule.Validate("18SUJ2337106519", out message));
            Assert.False(USNGValidationRule.Validate("61SUJ2337106519", out message));
            Assert.Equal("Number must be between 1 and 60, inclusive.", message);
            Assert.False(USNGValidationRule.Validate("18SOJ2337106519", out message));
            Assert.Equal("Letter must be between A and Z, excluding I and O", message);
        }
    }
}
