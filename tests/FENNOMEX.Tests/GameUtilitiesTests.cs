/*
 * Checks GameUtilities helpers: converting between six-way directions and ground velocities, safe
 * percentages, signed 2D angles, random positions kept inside bounds, and name filtering.
 */
using Microsoft.Xna.Framework;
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
            // Unit speed, so the velocity's X and Z are the ground-plane components.
            var velocity = GameUtilities.Velocity3FromDirection(dir, 1f);

            Assert.Equal(dir, GameUtilities.Direction6FromDirectionV2(velocity.X, velocity.Z));
            // The mirrored direction's velocity must be the exact negation, so mirroring gives the
            // opposite direction.
            Assert.Equal(-velocity, GameUtilities.Velocity3FromDirection(GameUtilities.MirrorDirection(dir), 1f));
        }

        [Theory]
        [InlineData(2f, 3f, 66)]
        [InlineData(5f, 0f, 0)]
        public void SafePercentTruncatesAndSurvivesAZeroDivisor(float part, float whole, int percent)
        {
            // With 2 and 3 the ratio is about 66.67, which must give 66, not 67; with 0 as the
            // whole the result must be 0.
            Assert.Equal(percent, GameUtilities.CalcSafePercent(part, whole));
        }

        [Fact]
        public void OppositeVectorsArePiApartWithTheSignOfTheRightVectorsSide()
        {
            // The third vector picks the sign: (1, 1) gives +π and (-1, 1) gives -π, each compared
            // to 5 decimal places.
            Assert.Equal(System.Math.PI, GameUtilities.GetSignedAngleBetween2DVectors(new Vector2(1f, 0f), new Vector2(-1f, 0f), new Vector2(1f, 1f)), 5);
            Assert.Equal(-System.Math.PI, GameUtilities.GetSignedAngleBetween2DVectors(new Vector2(1f, 0f), new Vector2(-1f, 0f), new Vector2(-1f, 1f)), 5);
        }

        [Fact]
        public void PositionsAroundACentreNearTheEdgeStayOnTheGroundInsideTheBounds()
        {
            // The bounds' X runs 0 to 10 and their Top to Bottom 5 to 15 on the ground's Z; the
            // centre lies on the bounds' corner, so most draws fall outside before the clamp.
            Rectangle bounds = new Rectangle(0, 5, 10, 10);
            Vector3 center = new Vector3(0f, 0f, 5f);
            // Positions are random, so 100 rounds make an out-of-bounds result likely to show.
            for (int i = 0; i < 100; i++)
            {
                foreach (Vector3 pos in new[] { GameUtilities.RandomPosAroundPoint_InsideBounds(center, 3f, bounds), GameUtilities.RandomPosAroundPoint_InsideBounds_MinDistance(center, 3f, bounds, 1f) })
                {
                    Assert.InRange(pos.X, 0f, 10f);
                    // Y stays at ground level, allowing a 0.01 tolerance.
                    Assert.InRange(pos.Y, 0f, 0.01f);
                    Assert.InRange(pos.Z, 5f, 15f);
                }
            }
        }

        [Fact]
        public void SafeNameStringKeepsOnlyPrintableCharactersUpToLowerZ()
        {
            // é, the newline, the braces and the tilde are dropped; the space and colon stay.
            Assert.Equal("a b:z", GameUtilities.SafeNameString("a b\u00e9\n:{z}~"));
        }
    }
}
