/*
 * Checks Level's score and difficulty tables, how it clamps house hitpoints, and the order in
 * which it unlocks builds. Each test uses a new Level. Player totals are read back through
 * PlayerTests.NewPlayer.
 */
using System.Linq;
using RendaTro;
using RendaTro.GameModel;
using Xunit;

namespace FENNOMEX.Tests
{
    public class LevelTests
    {
        [Theory]
        [InlineData(LevelDifficulty.Easy, 0.75f, -30, 30, 450, 400)]
        [InlineData(LevelDifficulty.Normal, 1f, 0, 0, 900, 800)]
        [InlineData(LevelDifficulty.Hard, 1.5f, 30, -30, 1350, 1200)]
        public void ScoreAndTablesFollowTheDifficulty(LevelDifficulty difficulty, float factor, int timeAdd, int dayTimeAdd, int score, int scoreLastDay)
        {
            // On day 3 with 100 brains, 200 cash and 300 kills, the Normal total of 900 matches
            // those sums plus 100 per day. Easy's 450 and Hard's 1350 are half and one and a half
            // times that.
            Level level = new Level { LevelDifficulty = difficulty, CurrentDay = 3 };
            Player p = PlayerTests.NewPlayer();

            // Each Add call also adds to the player's own counters, which the next asserts read.
            level.AddBrainsCollectedTotal(100, p);
            level.AddCashCollectedTotal(200, p);
            level.AddKilledEnemies(300, p);

            Assert.Equal(score, level.CalculateTotalScore(1));
            Assert.Equal(scoreLastDay, level.CalculateTotalScoreLastDay(1));
            Assert.Equal(new[] { 100, 200, 300 }, new[] { p.Brains_Total, p.Cash_Total, p.KilledEnemies_ThisDay });
            Assert.Equal(factor, level.LevelDifficultyHealthFactor);
            Assert.Equal(factor, level.LevelDifficultyDamageFactor);
            Assert.Equal(timeAdd, level.LevelDifficultyTimeAdd);
            Assert.Equal(dayTimeAdd, level.LevelDifficultyDayTimeAdd);
        }

        [Fact]
        public void HouseHitpointsStayBetweenZeroAndMax()
        {
            Level level = new Level { MaxHouseHitPoints = 500f };

            // The setter clamps: values over MaxHouseHitPoints become the maximum and negative
            // values become 0.
            level.HouseHitpoints = 800f;
            Assert.Equal(500f, level.HouseHitpoints);
            level.HouseHitpoints = -5f;
            Assert.Equal(0f, level.HouseHitpoints);
        }

        [Fact]
        public void UnlockNextBuildOpensOneLockedSlotAtATimeLowestFirstUntilAllAreOpen()
        {
            // A fixed seed makes the order of unlocks the same on every run.
            GameUtilities.Rand = new System.Random(7);
            Level level = new Level();
            // The five groups of unlocked flags are read through the level's own arrays, so counts
            // taken here see each unlock.
            bool[][] builds = { level.PlantsUnLocked, level.ExplosivesUnLocked, level.LightsUnLocked, level.AmmoUnLocked, level.BaitsUnLocked };
            int locked = builds.Sum(b => b.Count(open => !open));

            for (int call = 1; call <= 26; call++)
            {
                level.UnlockNextBuild();
                // Each call opens exactly one slot. After 26 calls the count reaches zero, so 26
                // slots start locked.
                Assert.Equal(locked - call, builds.Sum(b => b.Count(open => !open)));
                if (call == 3)
                {
                    // By the third call, slot 0 of every group is open.
                    Assert.All(builds, b => Assert.True(b[0]));
                }
            }

            Assert.True(level.IsAllBuildUnlocked());
            // One more call once everything is unlocked must not throw.
            level.UnlockNextBuild();
        }
    }
}
