using System;
using RendaTro.GameModel;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// The settings, unlocks, high-score tables and record slots that SaveStorage writes to and reads
/// from Settings.dat. The fields are named as SaveStorage writes them; the properties below give
/// the names the menus and scenes use.
/// </summary>
public sealed class SaveData
{
	/// <summary>
	/// The storage container the saved games would be read from. The saves live in the folder
	/// named by MainGame.TitleText.
	/// </summary>
	public static String ContainerName
	{
		get { return MainGame.TitleText; }
	}

	// Kept in Settings.dat, in SaveStorage.WriteTo order.
	public Boolean GamepadConnected;
	public Boolean MusicOn = true;
	public Boolean SoundOn = true;
	public Single MaxMusicLevel = 1f;
	public Single MaxSoundLevel = 1f;
	public Boolean Fullscreen;
	public CursorKind AimCursor = CursorKind.Direction;
	public Int32 ResolutionIndex = 2;
	private String playerName = "Player1";
	public Boolean HintsEnabled = true;

	/// <summary>
	/// Content still to be unlocked; each flag is cleared when its day is reached.
	/// </summary>
	public Boolean UnlockDesert = true;
	public Boolean UnlockPirate = true;
	public Boolean UnlockSnow = true;
	public Boolean UnlockPunker = true;
	public Boolean UnlockElsaFrost = true;
	public Boolean UnlockIceman = true;
	public Boolean UnlockSoldier = true;
	public Boolean UnlockHalloween = true;

	/// <summary>
	/// Four tables of eight ranks, indexed [table, rank]. Names start empty, because the writer
	/// cannot write a null string.
	/// </summary>
	public String[,] HSName = new String[4, 8];
	public DateTime[,] UTC = new DateTime[4, 8];
	public Int32[,] HSScore = new Int32[4, 8];
	public Int32[,] HSWave = new Int32[4, 8];
	public Int32[,] HSKills = new Int32[4, 8];
	public Int32[,] HSZKills = new Int32[4, 8];

	/// <summary>
	/// The four record slots: the best value, when it was set, and the snapshot taken then. The
	/// snapshots are saved as PlayerPicture0..3.png, not in Settings.dat.
	/// </summary>
	public Int32[] playerColors = new Int32[4];
	public DateTime[] WearableUnlocked = new DateTime[4];
	public Texture2D[] hPlayerTexture = new Texture2D[4];

	// Not in Settings.dat: nothing in the game sets it.
	public Boolean BossSlot4;

	public SaveData()
	{
		for (Int32 table = 0; table < 4; table++)
			for (Int32 rank = 0; rank < 8; rank++)
				HSName[table, rank] = String.Empty;
	}

	/// <summary>
	/// The player name, stored in the file's name slot. It starts as the name SaveStorage falls
	/// back to, because the writer cannot write a null string.
	/// </summary>
	public String GetPlayerName()
	{
		return playerName;
	}

	public void SetPlayerName(String value)
	{
		playerName = value;
	}

	/// <summary>
	/// Enters the team's result into the table for its number of players, if it beats a rank
	/// there; the lower ranks move down one place. The game is checked at every new day, so its
	/// row (dated with the level's start) is replaced by the better result, not entered twice.
	/// </summary>
	public void DoCheck(Team team, Level level)
	{
		Int32 table = team.Players.Count - 1;
		Int32 points = level.CalculateTotalScore(team.Players.Count);
		Int32 last = 7;
		for (Int32 rank = 0; rank < 8; rank++)
			if (HSScore[table, rank] > 0 && UTC[table, rank] == level.StartTimestamp)
				last = rank;
		for (Int32 rank = 0; rank <= last; rank++)
		{
			if (points > HSScore[table, rank])
			{
				for (Int32 lower = last; lower > rank; lower--)
				{
					HSName[table, lower] = HSName[table, lower - 1];
					UTC[table, lower] = UTC[table, lower - 1];
					HSScore[table, lower] = HSScore[table, lower - 1];
					HSWave[table, lower] = HSWave[table, lower - 1];
					HSKills[table, lower] = HSKills[table, lower - 1];
					HSZKills[table, lower] = HSZKills[table, lower - 1];
				}

				HSName[table, rank] = GetPlayerName() ?? String.Empty;
				UTC[table, rank] = level.StartTimestamp;
				HSScore[table, rank] = points;
				HSWave[table, rank] = level.CurrentDay;
				HSKills[table, rank] = level.KilledEnemiesTotal;
				HSZKills[table, rank] = team.Players.FindAll(p => p.IsDead).Count;
				return;
			}
		}
	}

	// Other names the game uses for the values above.
	public SaveData Settings => this;
	public String GetResolution() => GetPlayerName();
	public void SetResolution(String value) => SetPlayerName(value);
	public Boolean AudioEnabled { get { return MusicOn; } set { MusicOn = value; } }
	public Single MusicVolume { get { return MaxMusicLevel; } set { MaxMusicLevel = value; } }
	public Single SfxVolume { get { return MaxSoundLevel; } set { MaxSoundLevel = value; } }
	public Single SoundVolume { get { return MaxSoundLevel; } set { MaxSoundLevel = value; } }
	public Boolean FullScreen { get { return Fullscreen; } set { Fullscreen = value; } }
	public CursorKind Cursor { get { return AimCursor; } set { AimCursor = value; } }
	public Int32 ResolutionStep { get { return ResolutionIndex; } set { ResolutionIndex = value; } }
	public String[,] HighScoreNames => HSName;
	public DateTime[,] HighScoreDates => UTC;
	public Int32[,] HighScorePoints => HSScore;
	public Int32[,] HighScoreWaves => HSWave;
	public Int32[,] HighScoreKills => HSKills;
	public Int32[,] HighScoreDeaths => HSZKills;
	public Int32[] SlotScores => playerColors;
	public Int32[] LeaderBoardScores => playerColors;
	public DateTime[] SlotDates => WearableUnlocked;
	public DateTime[] LeaderBoardDates => WearableUnlocked;
	public Texture2D[] SlotThumbnails => hPlayerTexture;
	public Texture2D[] LeaderBoardScreenShots => hPlayerTexture;

	/// <summary>
	/// The level-select locks of the areas that DoCheckUnlock frees: levels 2, 3 and 4 are areas
	/// 1, 2 and 3, the Desert, Snow and Halloween of the unlock flags.
	/// </summary>
	public Boolean Level2Locked => UnlockDesert;
	public Boolean Level3Locked => UnlockSnow;
	public Boolean Level4Locked => UnlockHalloween;

	/// <summary>
	/// The team-select locks of the characters that DoCheckUnlock frees: characters 2, 3, 4, 8
	/// and 9 are the Pirate, Punker, Soldier, ElsaFrost and Iceman of the unlock flags.
	/// </summary>
	public Boolean BossSlot1 { get { return UnlockPirate; } set { UnlockPirate = value; } }
	public Boolean BossSlot2 { get { return UnlockPunker; } set { UnlockPunker = value; } }
	public Boolean BossSlot3 { get { return UnlockSoldier; } set { UnlockSoldier = value; } }
	public Boolean BossSlot5 { get { return UnlockElsaFrost; } set { UnlockElsaFrost = value; } }
	public Boolean BossSlot6 { get { return UnlockIceman; } set { UnlockIceman = value; } }
}
