using RendaTro;
using RendaTro.GameModel;
using Xunit;

// GameUtilities.Rand is one shared Random, which is not safe to use from parallel tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENNOMEX.Tests
{
    public class GameUtilitiesTests
    {
        [Theory]
        [InlineData(Direction6.Up)]
        [InlineData(Direction6.Down)]
        [InlineData(Direction6.Left)]
        [InlineData(Direction6.Right)]
        [InlineData(Direction6.UpLeft)]
        [InlineData(Direction6.UpRight)]
        [InlineData(Direction6.DownLeft)]
        [InlineData(Direction6.DownRight)]
        public void AimingAlongADirectionsVelocityGivesThatDirectionAndTheMirrorGoesBack(Direction6 dir)
        {
            var velocity = GameUtilities.Velocity3FromDirection(dir, 1f);

            // Velocities lie in the X–Z plane, so X and Z give the direction back.
            Assert.Equal(dir, GameUtilities.Direction6FromDirectionV2(velocity.X, velocity.Z));
            // Mirroring a direction must exactly negate its velocity.
            Assert.Equal(-velocity, GameUtilities.Velocity3FromDirection(GameUtilities.MirrorDirection(dir), 1f));
        }

        [Theory]
        [InlineData(2f, 3f, 66)]
        [InlineData(5f, 0f, 0)]
        public void SafePercentTruncatesAndSurvivesAZeroDivisor(float part, float whole, int percent)
        {
            // 2 of 3 is 66.67 percent, truncated to 66; a zero divisor gives 0 instead of throwing
            // or returning infinity.
            Assert.Equal(percent, GameUtilities.CalcSafePercent(part, whole));
        }

        [Fact]
        public void SafeNameStringKeepsOnlyPrintableCharactersUpToLowerZ()
        {
            // The newline, é and the characters above 'z' ('{', '}', '~') are removed; space and
            // ':' are kept.
            Assert.Equal("a b:z", GameUtilities.SafeNameString("a b\u00e9\n:{z}~"));
        }
    }
}
