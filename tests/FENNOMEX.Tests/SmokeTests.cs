using RendaTro.GameModel;
using Xunit;

namespace FENNOMEX.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void LevelBuilds()
        {
            Assert.NotNull(new Level());
        }
    }
}
