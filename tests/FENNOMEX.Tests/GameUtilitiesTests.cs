using RendaTro;
using Xunit;

// GameUtilities.Rand is one shared Random, which is not safe to use from parallel tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENNOMEX.Tests
{
    public class GameUtilitiesTests
    {
        [Theory]
        [InlineData(2f, 3f, 66)]
        [InlineData(5f, 0f, 0)]
        public void SafePercentTruncatesAndSurvivesAZeroDivisor(float part, float whole, int percent)
        {
            Assert.Equal(percent, GameUtilities.CalcSafePercent(part, whole));
        }

        [Fact]
        public void SafeNameStringKeepsOnlyPrintableCharactersUpToLowerZ()
        {
            Assert.Equal("a b:z", GameUtilities.SafeNameString("a b\u00e9\n:{z}~"));
        }
    }
}
