/*
 * Keeps settings, unlocks, high scores and per-player data in the static Data object. These are
 * saved to a binary file beside the executable, with up to four player pictures as separate PNG
 * files. Load rebuilds Data from the file, or writes a default file when it is missing or
 * unreadable; LoadTextures fills the picture slots afterwards. WriteTo and ReadFrom must list the
 * fields in exactly the same order and types, since the file carries no field tags.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

static class SaveStorage
{
	private static IAsyncResult areAsyncResult;
	private static object isAsyncResult;

	private static String SettingsFileName = "Settings.dat";
	private static String SettingsFilePath = Path.Combine(AppContext.BaseDirectory, SettingsFileName);

	public static SaveData Data = new SaveData ();

	public static StorageDevice StorageDevice = null;

	// Load settings from file.
	public static void Load()
	{
		Data = new SaveData ();

		try 
		{
		if (File.Exists(SettingsFilePath))
		{
			using BinaryReader settingsFile = new BinaryReader(File.Open(SettingsFilePath, FileMode.Open));

			ReadFrom(settingsFile);

			settingsFile.Close();
		}
		else
		{
			MainGame.Log("Settings file does not exist, creating...");

				Data = new SaveData();
			
			Save();
		}

		// Picture slots are cleared after reading; LoadTextures fills them from the PNG files.
		for (Int32 ctr = 0; ctr < 4; ctr++)
			Data.hPlayerTexture[ctr] = null;
		}
		catch (Exception e)
		{
			// Any read failure, including a file shorter than ReadFrom expects, discards the
			// partial data and overwrites the file with defaults.
			MainGame.LogMessage("Error while parsing the settings file: " + e.Message);

			Data = new SaveData();
			
			Save();
		}

		if (Data.GetPlayerName() == null)
			Data.SetPlayerName("Player1");

	}

	// Load textures from HD device.
	public static void LoadTextures()
	{
		StorageContainer container = null;

		try
		{
			for (Int32 ctr = 0; ctr < 4; ctr++)
			{
				String PlayerFileName = Path.Combine(AppContext.BaseDirectory, "PlayerPicture" + ctr + ".png");

				// A missing file leaves its slot unchanged. An exception ends the loop, so later
				// slots stay unloaded.
				if (File.Exists(PlayerFileName))
				{
					FileStream fs = File.Open(PlayerFileName, FileMode.Open);

					Data.hPlayerTexture[ctr] = Texture2D.FromStream(MainGame.Device, fs);

					fs.Close();
				}
			}
		}
		catch
		{
			if (container != null && !container.IsDisposed)
			{
				container.Dispose();
			}
		}
	}

	// Save settings to file.
	public static void Save()
	{
		try
		{
			using BinaryWriter settingsFile = new BinaryWriter(File.Open(SettingsFilePath, FileMode.Create));

			WriteTo(settingsFile);

			settingsFile.Close();

			for (Int32 ctr = 0; ctr < 4; ctr++)
			{
				String PlayerFileName = Path.Combine(AppContext.BaseDirectory, "PlayerPicture" + ctr + ".png");

				// Each old picture is deleted first, so a slot with no texture leaves no file.
				// Textures are written as 256 by 256 PNGs.
				if (File.Exists(PlayerFileName))
					File.Delete(PlayerFileName);

				if (Data.hPlayerTexture[ctr] != null)
				{
					FileStream fs = File.Create(PlayerFileName);
					Data.hPlayerTexture[ctr].SaveAsPng(fs, 256, 256);
					fs.Close();
				}
			}

		}
		catch (Exception e)
		{
			MainGame.LogMessage("Error saving the settings file: " + e.Message);
		}
	}

	// Write settings to file.
	public static void WriteTo(BinaryWriter o)
	{
		o.Write(Data.GamepadConnected);
		o.Write(Data.MusicOn);
		o.Write(Data.SoundOn);
		o.Write(Data.MaxMusicLevel);
		o.Write(Data.MaxSoundLevel);
		o.Write(Data.Fullscreen);
		o.Write((int)Data.AimCursor);
		o.Write(Data.ResolutionIndex);
		o.Write(Data.GetPlayerName());
		o.Write(Data.HintsEnabled);
		o.Write(Data.UnlockDesert);
		o.Write(Data.UnlockPirate);
		o.Write(Data.UnlockSnow);
		o.Write(Data.UnlockPunker);
		o.Write(Data.UnlockElsaFrost);
		o.Write(Data.UnlockIceman);
		o.Write(Data.UnlockSoldier);
		o.Write(Data.UnlockHalloween);

		// High scores are written as 8 groups of 4 entries, with the second array index as the
		// outer loop. Each entry is a string, the date as Int64 ticks, and four Int32 values.
		for (Int32 ctr = 0; ctr < 8; ctr++)
			for (Int32 ctr2 = 0; ctr2 < 4; ctr2++)
			{
				o.Write(Data.HSName[ctr2, ctr]);
				o.Write(Data.UTC[ctr2, ctr].Ticks);
				o.Write(Data.HSScore[ctr2, ctr]);
				o.Write(Data.HSWave[ctr2, ctr]);
				o.Write(Data.HSKills[ctr2, ctr]);
				o.Write(Data.HSZKills[ctr2, ctr]);
			}

		for (Int32 ctr = 0; ctr < 4; ctr++)
		{
			o.Write(Data.playerColors[ctr]);
			o.Write(Data.WearableUnlocked[ctr].Ticks);
		}

	}

	// Read settings from file.
	public static void ReadFrom(BinaryReader i)
	{
		Data.GamepadConnected = i.ReadBoolean();
		Data.MusicOn = i.ReadBoolean();
		Data.SoundOn = i.ReadBoolean();
		Data.MaxMusicLevel = i.ReadSingle();
		Data.MaxSoundLevel = i.ReadSingle();
		Data.Fullscreen = i.ReadBoolean();
		Data.AimCursor = (CursorKind)i.ReadInt32();
		Data.ResolutionIndex = i.ReadInt32();
		Data.SetPlayerName(i.ReadString());
		Data.HintsEnabled = i.ReadBoolean();
		Data.UnlockDesert = i.ReadBoolean();
		Data.UnlockPirate = i.ReadBoolean();
		Data.UnlockSnow = i.ReadBoolean();
		Data.UnlockPunker = i.ReadBoolean();
		Data.UnlockElsaFrost = i.ReadBoolean();
		Data.UnlockIceman = i.ReadBoolean();
		Data.UnlockSoldier = i.ReadBoolean();
		Data.UnlockHalloween = i.ReadBoolean();

		for (Int32 ctr = 0; ctr < 8; ctr++)
			for (Int32 ctr2 = 0; ctr2 < 4; ctr2++)
			{
				Data.HSName[ctr2, ctr] = i.ReadString();
				// Dates are rebuilt from raw ticks, so their DateTimeKind is Unspecified.
				Data.UTC[ctr2, ctr] = new DateTime(i.ReadInt64());
				Data.HSScore[ctr2, ctr] = i.ReadInt32();
				Data.HSWave[ctr2, ctr] = i.ReadInt32();
				Data.HSKills[ctr2, ctr] = i.ReadInt32();
				Data.HSZKills[ctr2, ctr] = i.ReadInt32();
			}

		for (Int32 ctr = 0; ctr < 4; ctr++)
		{
			Data.playerColors[ctr] = i.ReadInt32();
			Data.WearableUnlocked[ctr] = new DateTime(i.ReadInt64());
		}


	}


}
