/*
 * Round-trips SaveData through SaveStorage's Settings.dat file. One test fills a SaveData, hands
 * it to SaveStorage.Data, calls Save then Load, and compares what comes back field by field. The
 * other test saves the defaults and checks that they load back. The constructor and Dispose delete
 * the file around each test, and Dispose resets the static SaveStorage.Data so no test sees
 * another's values.
 */
using System;
using System.IO;
using Xunit;

namespace FENNOMEX.Tests
{
    /// <summary>
    /// SaveStorage writes Settings.dat beside the executable, here the test binary; each test
    /// removes the file it made.
    /// </summary>
    public class SettingsFileTests : IDisposable
    {
        /// <summary>
        /// AppContext.BaseDirectory is the folder of the running test binary.
        /// </summary>
        static readonly string SettingsPath = Path.Combine(AppContext.BaseDirectory, "Settings.dat");

        public SettingsFileTests()
        {
            // File.Delete does nothing when the file is absent, so a first run starts without
            // error.
            File.Delete(SettingsPath);
        }

        public void Dispose()
        {
            File.Delete(SettingsPath);
            SaveStorage.Data = new SaveData();
        }

        [Fact]
        public void SettingsAndHighScoreTablesSurviveSaveAndLoad()
        {
            // Most fields are set away from their defaults so a field that failed to load would
            // show. SoundOn, UnlockDesert and UnlockSoldier are left alone and expected true,
            // which checks untouched defaults too.
            SaveData saved = new SaveData { MusicOn = false, MaxMusicLevel = 0.3f, MaxSoundLevel = 0.6f, Fullscreen = true, AimCursor = CursorKind.Line, ResolutionIndex = 7, HintsEnabled = false, UnlockPirate = false, UnlockHalloween = false };
            saved.SetPlayerName("Anna");
            // Entries sit at varied row and column positions in the two-dimensional tables, so
            // swapped indices would fail the comparison.
            saved.HSName[3, 0] = "Bo";
            saved.HSScore[3, 0] = 900;
            saved.HSWave[0, 7] = 12;
            saved.HSKills[2, 5] = 345;
            saved.HSZKills[1, 6] = 2;
            saved.UTC[0, 1] = new DateTime(2011, 5, 4, 3, 2, 1);
            saved.playerColors[2] = 1234;
            saved.WearableUnlocked[3] = new DateTime(2012, 1, 2);
            SaveStorage.Data = saved;

            SaveStorage.Save();
            SaveStorage.Load();

            SaveData loaded = SaveStorage.Data;
            // Load replaces SaveStorage.Data with a new object, so the values compared below must
            // have come from the file.
            Assert.NotSame(saved, loaded);
            Assert.Equal((false, true, 0.3f, 0.6f, true, CursorKind.Line, 7, "Anna"),
                (loaded.MusicOn, loaded.SoundOn, loaded.MaxMusicLevel, loaded.MaxSoundLevel, loaded.Fullscreen, loaded.AimCursor, loaded.ResolutionIndex, loaded.GetPlayerName()));
            Assert.Equal((false, true, false, true, false), (loaded.HintsEnabled, loaded.UnlockDesert, loaded.UnlockPirate, loaded.UnlockSoldier, loaded.UnlockHalloween));
            // Assert.Equal compares the arrays element by element, so every table cell is checked,
            // not just the ones set above.
            Assert.Equal(saved.HSName, loaded.HSName);
            Assert.Equal(saved.HSScore, loaded.HSScore);
            Assert.Equal(saved.HSWave, loaded.HSWave);
            Assert.Equal(saved.HSKills, loaded.HSKills);
            Assert.Equal(saved.HSZKills, loaded.HSZKills);
            Assert.Equal(saved.UTC, loaded.UTC);
            Assert.Equal(saved.playerColors, loaded.playerColors);
            Assert.Equal(saved.WearableUnlocked, loaded.WearableUnlocked);
        }

        [Fact]
        public void TheDefaultsThatReplaceAMissingOrUnreadableFileSaveWholeAndLoadBack()
        {
            // Load replaces a missing or unreadable file by saving a fresh SaveData; its player
            // name once started null, which BinaryWriter cannot write, cutting the file short.
            SaveStorage.Data = new SaveData();

            SaveStorage.Save();
            SaveStorage.Load();

            // The loaded high-score names must match a fresh SaveData's, and the default player
            // name "Player1" must survive the trip.
            Assert.Equal(new SaveData().HSName, SaveStorage.Data.HSName);
            Assert.Equal((true, "Player1"), (SaveStorage.Data.MusicOn, SaveStorage.Data.GetPlayerName()));
        }
    }
}
