/*
 * Resets a level for a new round, exposes scene state through properties, reacts to player events
 * and builds the per-tile light map in GameMap.LightValues. InitLevel clears the round's
 * collections, places and re-subscribes players, rebuilds the blocked-tile cache and brightness
 * grid, then runs UpdateNightLighting once with zero elapsed time and applies the bloom setup.
 * UpdateNightLighting picks light distance, ring falloff and tint from the game status and
 * fadeTimer, zeroes an inner region, spreads square rings of light from the house tile, then adds
 * light around players through AddLightInRadius. ApplyWindowLight adds more light around the house
 * through the same helper, and the player event handlers show text or, on death, spawn effects and
 * start a revive timer.
 */
using System.Collections.Generic;
using RendaTro;
using RendaTro.GameModel;
using Microsoft.Xna.Framework;
using GameUtilities = RendaTro.GameUtilities;
using MathHelper = Microsoft.Xna.Framework.MathHelper;
using Point = Microsoft.Xna.Framework.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace FENNOMEX.Scene
{
	public partial class InGameScene : GameSceneBase
	{
		/// <summary>
		/// Spends team cash at 4 per missing hit point, then passes every tile of the mansion
		/// rectangle to TryRepairTile. Example: max 100, current 70 gives cost 120; with 200 cash,
		/// 120 is spent and hit points return to 100; with 50 cash, cash drops to 0 and 12 points
		/// are added. When cost is 0 or less, cash and hit points are unchanged but tiles are still
		/// visited.
		/// </summary>
		private void RepairMansion(Player player)
		{
			SoundPlayer.PlaySfx(SfxType.MansionRepair, 0.3f);
			// The difference is cast to int before scaling, so any fractional part is dropped.
			int cost = (int)(this.level.MaxHouseHitPoints - this.level.HouseHitpoints);
			cost *= 4;
			if (cost > this.playerTeam.Cash)
			{
				// Integer division drops the remainder, yet all cash is taken: 50 cash repairs 12
				// points.
				int repairAmount = this.playerTeam.Cash / 4;
				this.playerTeam.Cash = 0;
				this.level.HouseHitpoints += repairAmount;
			}
			else if (cost > 0)
			{
				this.playerTeam.Cash -= cost;
				this.level.HouseHitpoints = this.level.MaxHouseHitPoints;
			}
			// Both loops use <=, so columns Left through Right and rows Top through Bottom are all
			// visited.
			for (int x = this.level.GameMap.MansionRect.Left; x <= this.level.GameMap.MansionRect.Right; x++)
			{
				for (int y = this.level.GameMap.MansionRect.Top; y <= this.level.GameMap.MansionRect.Bottom; y++)
				{
					ExplosionEffects.TryRepairTile(x, y, player, this.level, this.playerTeam);
				}
			}
		}

		/// <summary>
		/// Whichever branch runs, IsShowBuildMenu and IsPlaceBuild end false, the player mark is
		/// cleared and the slot is set to -1. The category menu is reset to index 1 unless only the
		/// opponent mark was set.
		/// </summary>
		private void ResetBuildMenu(Player player)
		{
			player.IsShowBuildMenu = true;
			if (this.Controller.isPlayerMarked[player.Index])
			{
				this.Controller.isPlayerMarked[player.Index] = false;
				player.IsInCategoryBuildMenu = true;
				player.BuildButSelIndex = 1;
			}
			if (this.Controller.isOpponentMarked[player.Index])
			{
				this.Controller.isOpponentMarked[player.Index] = false;
				player.IsShowBuildMenu = false;
			}
			else
			{
				player.IsInCategoryBuildMenu = true;
				player.IsShowBuildMenu = false;
				player.BuildButSelIndex = 1;
			}
			player.IsPlaceBuild = false;
			this.Controller.isPlayerMarked[player.Index] = false;
			this.Controller.PlayerSlots[player.Index] = -1;
		}

		public Level Level
		{
			get
			{
				return this.level;
			}
		}

		public List<Enemy> EnemyList
		{
			get
			{
				return this.enemies;
			}
		}

		public List<InGameObject> InGameObjectList
		{
			get
			{
				return this.GameObjects;
			}
		}

		public BulletPool BulletManager
		{
			get
			{
				return this.bulletPool;
			}
		}

		/// <summary>
		/// Returns nightDuration, not the running fadeTimer.
		/// </summary>
		public float NightTime
		{
			get
			{
				return this.nightDuration;
			}
		}

		public Vector3 HousePositionV3
		{
			get
			{
				return this.houseCenter;
			}
			set
			{
				this.houseCenter = value;
			}
		}

		public Team Team
		{
			get
			{
				return this.playerTeam;
			}
			set
			{
				this.playerTeam = value;
			}
		}

		public InGameStatus CurrentGameStatus
		{
			get
			{
				return this.gameStatus;
			}
			set
			{
				this.gameStatus = value;
			}
		}

		/// <summary>
		/// Exposes fadeTimer, the value UpdateNightLighting compares with 112 and 120 in fight
		/// status and divides by 5 in prepare status.
		/// </summary>
		public float CurrentGameStatusTime
		{
			get
			{
				return this.fadeTimer;
			}
		}

		public int PlayerCount
		{
			get
			{
				return this.playerTeam.Players.Count;
			}
		}

		/// <summary>
		/// Resets per-round state; when newPlayerPos is true players are also moved next to the map
		/// start position.
		/// </summary>
		public void InitLevel(bool newPlayerPos)
		{
			SoundPlayer.PauseAllSfx();
			this.pulseEffect.Reset();
			this.isRoundEnding = false;
			this.ResultsStarted = false;
			this.IsBonusPhase = false;
			this.flagPosition = new Vector3(this.level.GameMap.FlagRealPos.X - 26f, 0f, this.level.GameMap.FlagRealPos.Z - 1f);
			// Hides build menus and marks every player inactive before the new round begins.
			for (int i = 0; i < this.Team.Players.Count; i++)
			{
				this.Team.Players[i].IsShowBuildMenu = false;
				this.Team.Players[i].IsPlaceBuild = false;
				this.playerActive[this.Team.Players[i].Index] = false;
			}
			if (this.Controller != null)
			{
				// Clears all four controller slots to -1, the same empty value ResetBuildMenu and
				// HandlePlayerDeath use.
				this.Controller.PlayerSlots[0] = this.Controller.PlayerSlots[1] = this.Controller.PlayerSlots[2] = this.Controller.PlayerSlots[3] = -1;
			}
			if (this.enemies != null)
			{
				this.enemies.Clear();
			}
			if (this.GameObjects != null)
			{
				this.GameObjects.Clear();
			}
			if (this.DroppedItems != null)
			{
				this.DroppedItems.Clear();
			}
			this.PlacedUnits.Clear();
			this.BuildOrders.Clear();
			if (this.bulletPool != null)
			{
				this.bulletPool.ResetAll();
			}
			// Rebuilds the list of tiles whose map tile has a bounding box from the current map.
			this.CacheBlockedTiles();
			for (int k = 0; k < this.playerTeam.Players.Count; k++)
			{
				if (newPlayerPos)
				{
					// Start tile coordinates are negated and scaled by TileSize, and each later
					// player is placed 10 units further along negative X. Example: StartPos (3, 4)
					// puts player 1 at X = -3 * TileSize - 10 and Z = -4 * TileSize - 5.
					this.playerTeam.Players[k].Position = new Vector3(-this.level.GameMap.StartPos.X * InGameScene.TileSize + k * -10f, 0f, -this.level.GameMap.StartPos.Y * InGameScene.TileSize - 5f);
				}
				this.playerTeam.Players[k].IsFreeAimGun = true;
				// These events route to the handlers below, so death, gun change, low ammo, low
				// health and special ready all show feedback for that player.
				this.playerTeam.Players[k].OnDead += this.HandlePlayerDeath;
				this.playerTeam.Players[k].OnGunChanged += this.ShowGunNameText;
				this.playerTeam.Players[k].OnLowAmmo += this.ShowLowAmmoText;
				this.playerTeam.Players[k].OnLowHealth += this.ShowLowHealthText;
				this.playerTeam.Players[k].OnSpecialReady += this.ShowSpecialReadyText;
				this.playerTeam.Players[k].CurrentFreeAimDirection = new Vector3(0f, 0f, -1f);
				this.playerTeam.Players[k].Direction6 = Direction6.Right;
			}
			if (this.playerTeam.Players[0] != null)
			{
				// Aims the first player from the mouse offset relative to the screen center, with
				// screen Y mapped onto world Z and world Y kept at 0.
				this.tempPosition.X = InputManager.MousePosition.X - GameApp.GetScreenCenter().X;
				this.tempPosition.Y = 0f;
				this.tempPosition.Z = InputManager.MousePosition.Y - GameApp.GetScreenCenter().Y;
				GameUtilities.FastNormalizeVector(ref this.tempPosition);
				this.playerTeam.Players[0].PlayerAimDirection = this.tempPosition;
				this.playerTeam.Players[0].CheckDirection();
			}
			// The house center sits 8 units along Z from the flag position and is what
			// HousePositionV3 returns.
			this.houseCenter = this.level.GameMap.FlagRealPos;
			this.houseCenter.Z = this.houseCenter.Z + 8f;
			Vector3 v = new Vector3(0f, 0f, -6f);
			// Ten hand slot positions are built from houseCenter plus each stored offset plus a
			// further -6 on Z.
			for (int l = 0; l < 10; l++)
			{
				this.handSlotPositions[l] = this.houseCenter + this.handSlotOffsets[l] + v;
			}
			// All 100 screen splashes are replaced with fresh instances.
			for (int m = 0; m < 100; m++)
			{
				this.Splashes[m] = new ScreenSplash();
			}
			// A zero timer makes UpdateNightLighting recompute at once; with elapsed 0 it then
			// sets the timer to 1.
			this.lightTimer = 0f;
			this.UpdateNightLighting(0f);
			// Sized to the current map, so a map of a different size gets a matching grid; every
			// entry starts at 0.
			this.tileBrightness = new float[this.level.GameMap.WidthInTiles, this.level.GameMap.HeightInTiles];
			for (int j2 = 0; j2 < this.level.GameMap.WidthInTiles; j2++)
			{
				for (int k2 = 0; k2 < this.level.GameMap.HeightInTiles; k2++)
				{
					this.tileBrightness[j2, k2] = 0f;
				}
			}
			this.fogRenderer.Reset();
			this.playerPosition = new Vector3(this.level.GameMap.FlagRealPos.X - 20f, -1f, -5.5f);
			this.StartBlendBloom();
		}

		/// <summary>
		/// Sets the same bloom and auto-fade values as StartBlendBloomDeadSummary, applies them and
		/// resets the viewport.
		/// </summary>
		public void StartBlendBloom()
		{
			GameApp.GetBloomSettings().BloomThreshold = 0.5f;
			GameApp.GetBloomSettings().BloomBlurSigma = 1.2f;
			GameApp.GetBloomSettings().BloomBaseIntensity = 1.1f;
			GameApp.GetBloomSettings().BloomBaseSaturation = 1f;
			GameApp.GetBloomSettings().BloomBloomIntensity = 1f;
			GameApp.GetBloomSettings().AutoFadeInOutTotalTime = 1.5f;
			GameApp.GetBloomSettings().AutoFadeStartFromTime = 0.25f;
			GameApp.GetBloomSettings().AutoFadeInTime = 0.6f;
			GameApp.GetBloomSettings().AutoFadeOutTime = 0.55f;
			GameApp.GetBloomSettings().AutoFadeBloomThreshold = 0.5f;
			GameApp.GetBloomSettings().AutoFadeBloomSigma = 0.5f;
			GameApp.GetBloomSettings().AutoFadeBloomBaseIntensity = 0.75f;
			GameApp.GetBloomSettings().ApplyNewSetting(true);
			GameApp.ResetViewport(true);
		}

		public void StartBlendBloomDeadSummary()
		{
			GameApp.GetBloomSettings().BloomThreshold = 0.5f;
			GameApp.GetBloomSettings().BloomBlurSigma = 1.2f;
			GameApp.GetBloomSettings().BloomBaseIntensity = 1.1f;
			GameApp.GetBloomSettings().BloomBaseSaturation = 1f;
			GameApp.GetBloomSettings().BloomBloomIntensity = 1f;
			GameApp.GetBloomSettings().AutoFadeInOutTotalTime = 1.5f;
			GameApp.GetBloomSettings().AutoFadeStartFromTime = 0.25f;
			GameApp.GetBloomSettings().AutoFadeInTime = 0.6f;
			GameApp.GetBloomSettings().AutoFadeOutTime = 0.55f;
			GameApp.GetBloomSettings().AutoFadeBloomThreshold = 0.5f;
			GameApp.GetBloomSettings().AutoFadeBloomSigma = 0.5f;
			GameApp.GetBloomSettings().AutoFadeBloomBaseIntensity = 0.75f;
			GameApp.GetBloomSettings().ApplyNewSetting(true);
			GameApp.ResetViewport(true);
		}

		/// <summary>
		/// Collects the coordinates of every tile with a bounding box, column by column.
		/// </summary>
		private void CacheBlockedTiles()
		{
			this.blockedTiles.Clear();
			for (int i = 0; i < this.level.GameMap.WidthInTiles; i++)
			{
				for (int j = 0; j < this.level.GameMap.HeightInTiles; j++)
				{
					if (this.level.GameMap.MapTiles[i, j].HasBoundingBox)
					{
						this.blockedTiles.Add(new Point(i, j));
					}
				}
			}
		}

		/// <summary>
		/// The args object is cast to Gun; half the measured text width is passed where the other
		/// messages pass a fixed 70.
		/// </summary>
		private void ShowGunNameText(object sender, object args)
		{
			Player player = (Player)sender;
			Gun gun = (Gun)args;
			float width = GameApp.SmallFont.MeasureString(gun.GunType.DisplayName).X;
			this.ShowPlayerDisplayText(player.Index, gun.GunType.DisplayName, width / 2f);
		}

		private void ShowLowAmmoText(object sender, object args)
		{
			Player player = (Player)sender;
			this.ShowPlayerDisplayText(player.Index, TextLookup.Get(184333833), 70f);
		}

		private void ShowSpecialReadyText(object sender, object args)
		{
			Player player = (Player)sender;
			this.ShowPlayerDisplayText(player.Index, TextLookup.Get(184333848), 70f);
		}

		private void ShowLowHealthText(object sender, object args)
		{
			Player player = (Player)sender;
			this.ShowPlayerDisplayText(player.Index, TextLookup.Get(184334060), 70f);
		}

		private void ShowPlayerHintText(object sender, object args)
		{
			Player player = (Player)sender;
			this.ShowPlayerDisplayText(player.Index, TextLookup.Get(184334077), 70f);
		}

		/// <summary>
		/// Always spawns the comic text particle above the player at a random height of 18 to 22
		/// before deciding what else happens.
		/// </summary>
		private void HandlePlayerDeath(object sender, object args)
		{
			Player player = (Player)sender;
			this.tempPosition = player.DrawPosition;
			this.tempPosition.Y = GameUtilities.RandomFloat(18f, 22f);
			this.tempPosition.X = this.tempPosition.X + GameUtilities.RandomFloat(-4f, 0f);
			this.SplashOffset = new Vector3(0f, GameUtilities.RandomFloat(1f, 2f), 0f);
			this.mComicLetterParticleSystemEx.AddNewAhhParticle(this.tempPosition, this.SplashOffset);
			// Deaths during summary, setup or prepare status only restore health to 1 and skip the
			// revive timer, effects and death sound.
			if (this.gameStatus == InGameStatus.SummaryStatus || this.gameStatus == InGameStatus.SetupStatus || this.gameStatus == InGameStatus.PrepareStatus)
			{
				player.CurrentHealth = 1f;
				return;
			}
			// A player who dies while placing a building has the slot released and both marks
			// cleared, so the build does not stay pending.
			if (player.IsPlaceBuild)
			{
				this.Controller.slotStates[player.Index] = true;
				player.IsShowBuildMenu = false;
				player.IsPlaceBuild = false;
				this.Controller.PlayerSlots[player.Index] = -1;
				this.Controller.isPlayerMarked[player.Index] = false;
				this.Controller.isOpponentMarked[player.Index] = false;
			}
			player.IsReviveTimer = 20f;
			// Twelve splash particles, each with an even chance of medium or small size, since
			// Rand.Next(0, 2) returns 0 or 1.
			for (int i = 0; i < 12; i++)
			{
				this.tempPosition = player.DrawPosition;
				this.tempPosition.X = this.tempPosition.X + GameUtilities.RandomFloat(-6f, 6f);
				this.tempPosition.Y = this.tempPosition.Y + GameUtilities.RandomFloat(6f, 12f);
				this.tempPosition.Z = this.tempPosition.Z + GameUtilities.RandomFloat(-6f, 6f);
				if (GameUtilities.Rand.Next(0, 2) == 0)
				{
					this.mFastSplashParticleSystem.AddNewStandardSplashMediumParticle(this.tempPosition, new Vector3(GameUtilities.RandomFloat(-0.6f, 0.6f), GameUtilities.RandomFloat(0.6f, 0.9f), GameUtilities.RandomFloat(-0.3f, -0.7f)));
				}
				else
				{
					this.mFastSplashParticleSystem.AddNewStandardSplashSmallParticle(this.tempPosition, new Vector3(GameUtilities.RandomFloat(-0.6f, 0.6f), GameUtilities.RandomFloat(0.6f, 0.9f), GameUtilities.RandomFloat(-0.3f, -0.7f)));
				}
			}
			// Splatter and the credited explosion use tempPosition as left by the last particle
			// pass, a random offset around the player.
			ExplosionEffects.SpawnSplatterSet(this.tempPosition, this);
			ExplosionEffects.ExplodeWithCredit(this.tempPosition, this, player, 10);
			if (player.CharacterType.IsFemale)
			{
				SoundPlayer.PlaySfx(SfxType.FemaleDeath);
				return;
			}
			SoundPlayer.PlaySfx(SfxType.MaleDeath);
		}

		/// <summary>
		/// Lighting is recomputed at most once per second. In between, the timer just counts down by
		/// elapsed.
		/// </summary>
		private void UpdateNightLighting(float elapsed)
		{
			// Only a timer at or below zero triggers a recompute; otherwise only the final
			// countdown runs.
			if (this.lightTimer <= 0f)
			{
				// minX and maxX skip 5 columns on each side. Rows start at 0 and leave out the last
				// 4.
				int minX = 5;
				int maxX = this.level.GameMap.WidthInTiles - 5;
				int minY = 0;
				int maxY = this.level.GameMap.HeightInTiles - 5;
				this.LightDistanceDay = 25000f;
				this.LightDistanceNight = 10200f;
				float light = 0f;
				float lightStep = 0f;
				// Fight status has three cases: before 112 without countdown ending is full night,
				// from 112 it blends toward day, and countdown ending before 112 is full day.
				if (this.gameStatus == InGameStatus.FightStatus)
				{
					if (this.CurrentGameStatusTime < 112f && !this.isCountdownEnding)
					{
						this.CurrentLightDistance = this.LightDistanceNight;
						light = 1f;
						lightStep = 0.1f;
						this.DayNightColorV3 = this.NightColorV3;
					}
					else if (this.CurrentGameStatusTime >= 112f)
					{
						// r runs from 1 at 112 to 0 at 120, so 116 gives r 0.5, halfway between
						// night and day distance. SmoothStep clamps r, so times past 120 stay at
						// day values.
						float r = (120f - this.CurrentGameStatusTime) / 8f;
						this.CurrentLightDistance = MathHelper.SmoothStep(this.LightDistanceDay, this.LightDistanceNight, r);
						light = 1f;
						lightStep = MathHelper.SmoothStep(0.05f, 0.1f, r);
						this.DayNightColorV3 = Colors.Blend(this.DayColor, this.NightColor, r).ToVector3();
					}
					else if (this.isCountdownEnding)
					{
						this.CurrentLightDistance = this.LightDistanceDay;
						light = 1f;
						lightStep = 0.05f;
						this.DayNightColorV3 = this.DayColorV3;
					}
				}
				else if (this.gameStatus == InGameStatus.SummaryStatus)
				{
					this.CurrentLightDistance = this.LightDistanceDay;
					light = 1f;
					lightStep = 0.05f;
					this.DayNightColorV3 = this.DayColorV3;
				}
				else if (this.gameStatus == InGameStatus.PrepareStatus)
				{
					// fadeTimer / 5 moves from day at 0 to night at 5, while the ring step falls
					// from 0.07 to 0.05.
					this.CurrentLightDistance = MathHelper.SmoothStep(this.LightDistanceDay, this.LightDistanceNight, this.fadeTimer / 5f);
					light = 1f;
					lightStep = MathHelper.SmoothStep(0.07f, 0.05f, this.fadeTimer / 5f);
					this.DayNightColorV3 = Colors.Blend(this.DayColor, this.NightColor, this.fadeTimer / 5f).ToVector3();
				}
				else
				{
					this.CurrentLightDistance = this.LightDistanceDay;
					light = 1f;
					lightStep = 0.05f;
					this.DayNightColorV3 = this.DayColorV3;
				}
				// maxX and maxY are inclusive, so columns 5 through Width - 5 and rows 0 through
				// Height - 5 are reset.
				for (int i = minX; i <= maxX; i++)
				{
					for (int j = minY; j <= maxY; j++)
					{
						this.level.GameMap.LightValues[i, j] = 0f;
					}
				}
				int house00Pos_X2 = this.level.GameMap.House00Pos.X;
				int house00Pos_Y2 = this.level.GameMap.House00Pos.Y;
				// The house tile is the brightest point at 1, and the rings below spread outward
				// from it.
				this.level.GameMap.LightValues[house00Pos_X2, house00Pos_Y2] = 1f;
				int ringMinX = house00Pos_X2 - 1;
				int ringMaxX = house00Pos_X2 + 1;
				int ringMinY = house00Pos_Y2 - 1;
				int ringMaxY = house00Pos_Y2 + 1;
				// Light spreads outward in square rings, one step per pass, and fills only tiles
				// that are still 0. Each ring is dimmer by lightStep. Example: with step 0.1, ring 1
				// gets 0.9 and ring 9 gets 0.1; ring 10 would get about 0, which is not above
				// zero, so it stays 0.
				for (int k = 0; k < 11; k++)
				{
					// With step 0.05 all 11 rings stay lit, ending at 0.45 on the outermost ring,
					// so light reaches 11 tiles out instead of 9.
					light -= lightStep;
					for (int l = ringMinX; l <= ringMaxX; l++)
					{
						for (int m = ringMinY; m <= ringMaxY; m++)
						{
							// The zero check keeps tiles already set by an inner ring from being
							// overwritten by the dimmer outer ring.
							if (this.level.GameMap.IsInsideMapBounds(l, m) && light > 0f && this.level.GameMap.LightValues[l, m] == 0f)
							{
								this.level.GameMap.LightValues[l, m] = light;
							}
						}
					}
					ringMinX--;
					ringMaxX++;
					ringMinY--;
					ringMaxY++;
				}
				// Player light is added after the rings, so it stacks on top of the house light
				// instead of replacing it.
				this.UpdatePlayerLights();
				this.lightTimer = 1f;
				return;
			}
			this.lightTimer -= elapsed;
		}

		private void UpdatePlayerLights()
		{
			// Each player adds 1 to every tile within buildRadius; where two players overlap,
			// those tiles gain 2.
			for (int i = 0; i < this.playerTeam.Players.Count; i++)
			{
				this.AddLightInRadius(this.playerTeam.Players[i].CurrentXTilePosition, this.playerTeam.Players[i].CurrentYTilePosition, (int)this.buildRadius, 1f);
			}
		}

		private void ApplyLightAtTile(Point tile, int radius, float light)
		{
			this.AddLightInRadius(tile.X, tile.Y, radius, light);
		}

		/// <summary>
		/// Adds light to the tiles within radius of tileX, tileY. A radius of 0 lights one tile. A
		/// radius greater than 0 lights a (2 radius + 1) by (2 radius + 1) square. A negative radius
		/// does nothing.
		/// </summary>
		private void AddLightInRadius(int tileX, int tileY, int radius, float light)
		{
			// Tiles outside the map are skipped by IsMapTilePointValid, so a square near an edge
			// is clipped, not shifted.
			if (radius == 0)
			{
				if (this.level.IsMapTilePointValid(tileX, tileY))
				{
					this.level.GameMap.LightValues[tileX, tileY] += light;
				}
				return;
			}
			if (radius > 0)
			{
				int minX = tileX - radius;
				int minY = tileY - radius;
				// The upper bounds are exclusive, so radius 2 at (10, 10) covers x and y from 8 to
				// 12, 25 tiles.
				int maxX = tileX + radius + 1;
				int maxY = tileY + radius + 1;
				int x = minX;
				while (x < maxX)
				{
					int y = minY;
					while (y < maxY)
					{
						if (this.level.IsMapTilePointValid(x, y))
						{
							this.level.GameMap.LightValues[x, y] += light;
						}
						y++;
					}
					x++;
				}
			}
		}

		/// <summary>
		/// Also sets CurrentLightDistance, but here fight and summary status both use night
		/// distance, unlike UpdateNightLighting.
		/// </summary>
		private void ApplyWindowLight()
		{
			Vector2 tilePos = Vector2.Zero;
			Vector2 housePos = Vector2.Zero;
			if (this.gameStatus == InGameStatus.FightStatus || this.gameStatus == InGameStatus.SummaryStatus)
			{
				this.CurrentLightDistance = this.LightDistanceNight;
			}
			else if (this.gameStatus == InGameStatus.PrepareStatus)
			{
				this.CurrentLightDistance = MathHelper.SmoothStep(this.LightDistanceDay, this.LightDistanceNight, this.fadeTimer / 5f);
			}
			else
			{
				this.CurrentLightDistance = this.LightDistanceDay;
			}
			// maxX and maxY are exclusive, so the base box spans House00Pos X - 8 to X + 10 and Y
			// - 1 to Y + 7.
			int minX = this.level.GameMap.House00Pos.X - 8;
			int minY = this.level.GameMap.House00Pos.Y - 1;
			int maxX = this.level.GameMap.House00Pos.X + 11;
			int maxY = this.level.GameMap.House00Pos.Y + 8;
			float baseLight = 0f;
			if (this.level.MansionExtensionWindWheel > 0)
			{
				// Each wind wheel level raises base light by 0.11 and widens the box by one tile
				// left, right and down. Example: level 2 gives 0.82 and X from - 10 to + 12.
				baseLight = 0.6f + this.level.MansionExtensionWindWheel * 0.11f;
				minX -= this.level.MansionExtensionWindWheel;
				maxX += this.level.MansionExtensionWindWheel;
				maxY += this.level.MansionExtensionWindWheel;
			}
			else
			{
				baseLight = 0.6f;
			}
			housePos.X = this.level.GameMap.House00Pos.X;
			housePos.Y = this.level.GameMap.House00Pos.Y;
			int x = minX;
			while (x < maxX)
			{
				int y = minY;
				while (y < maxY)
				{
					if (x >= 0 && y >= 0 && x < this.level.GameMap.WidthInTiles && y < this.level.GameMap.HeightInTiles)
					{
						tilePos.X = x;
						tilePos.Y = y;
						float distance = Vector2.Distance(tilePos, housePos);
						// Light drops by 0.002 per tile of distance from the house tile: at
						// distance 10 with no wind wheel, 0.6 becomes 0.58.
						float light = baseLight - distance * 0.002f;
						// Each box tile spreads its value over a square of lightRadius, so
						// neighbouring squares overlap and tiles inside the box gain light from
						// many centers.
						this.AddLightInRadius(x, y, (int)this.lightRadius, light);
					}
					y++;
				}
				x++;
			}
		}
	}
}
