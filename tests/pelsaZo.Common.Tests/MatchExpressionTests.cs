using Xunit;

namespace pelsaZo.Common.Tests
{
    public class MatchExpressionTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
