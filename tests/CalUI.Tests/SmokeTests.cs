using Xunit;

namespace CalUI.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Placeholder()
        {
            Assert.True(true);
        }
    }
}
