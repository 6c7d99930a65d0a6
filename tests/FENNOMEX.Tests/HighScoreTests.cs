using System.Collections.Generic;
using RendaTro.GameModel;
using Xunit;

namespace FENNOMEX.Tests
{
    public class HighScoreTests
    {
        [Fact]
        public void AResultThatBeatsARankEntersItsTeamSizesTableThereAndPushesTheRestDown()
        {
            // The scene's DoCheckScore at each new day: SaveStorage.Data.DoCheck(team, level).
            SaveData data = new SaveData();
            data.SetPlayerName("Anna");
            for (int rank = 0; rank < 8; rank++)
            {
                data.HSScore[2, rank] = 800 - rank * 100;
                data.HSName[2, rank] = "R" + rank;
                data.HSWave[2, rank] = rank;
            }
            Player alive = PlayerTests.NewPlayer(0), dead = PlayerTests.NewPlayer(1), alsoDead = PlayerTests.NewPlayer(2);
            dead.CurrentHealth = 0f;
            alsoDead.CurrentHealth = 0f;
            Team team = new Team(new List<Player> { alive, dead, alsoDead }, 0, 0, false, false);
            Level level = new Level { LevelDifficulty = LevelDifficulty.Normal, CurrentDay = 4 };
            level.AddKilledEnemies(250, alive);
            // Three players: table 2. 250 kills + day 4 * 100 = 650 on Normal, between 700 (rank 1)
            // and 600 (rank 2).

            data.DoCheck(team, level);

            Assert.Equal(new[] { 800, 700, 650, 600, 500, 400, 300, 200 }, Row(data.HSScore));
            Assert.Equal(new[] { "R0", "R1", "Anna", "R2", "R3", "R4", "R5", "R6" }, Row(data.HSName));
            Assert.Equal(new[] { 0, 1, 4, 2, 3, 4, 5, 6 }, Row(data.HSWave));
            Assert.Equal((250, 2), (data.HSKills[2, 2], data.HSZKills[2, 2]));
            Assert.Equal(0, data.HSScore[1, 0] + data.HSScore[3, 0]);

            // Day 1 with 100 kills: 200, only equal to the last rank, so it is not entered.
            Level tied = new Level { LevelDifficulty = LevelDifficulty.Normal };
            tied.AddKilledEnemies(100, alive);
            data.DoCheck(team, tied);
            Assert.Equal(("R6", 200), (data.HSName[2, 7], data.HSScore[2, 7]));

            // The same game checked again on a later day moves its own row up, not in twice.
            level.CurrentDay = 6;
            data.DoCheck(team, level);
            Assert.Equal(new[] { 850, 800, 700, 600, 500, 400, 300, 200 }, Row(data.HSScore));
            Assert.Equal(new[] { "Anna", "R0", "R1", "R2", "R3", "R4", "R5", "R6" }, Row(data.HSName));
        }

        static T[] Row<T>(T[,] table)
        {
            T[] row = new T[8];
            for (int rank = 0; rank < 8; rank++)
            {
                row[rank] = table[2, rank];
            }
            return row;
        }
    }
}
