using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RendaTro;
using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
	public partial class InGameScene : GameSceneBase
	{
		#region Method

		/// <summary>
		/// Runs one spawning pass and is meant to be called repeatedly, each call rolling fresh
		/// odds. The stages run in this order: per-direction melee slots, the day-40 scripted
		/// events (Easy and Medium only), the rare Hard-only drops after day 30, the boss windows
		/// keyed to fadeTimer, random ranged, roaming, flying and offscreen spawns, and then the
		/// spawn-event queue with its deferred removal.
		/// </summary>
		private void UpdateSpawning(float pDeltaTime)
		{
			int tIndex1, tIndex2, tIndex3;
			// tIndex1_2 is reused for two things: first as the running X offset of the day-40
			// overfly line, then as the day-based scale for the flying launch.
			float tIndex1_1, tIndex1_2;
			int tIndex1_3, tIndex1_4;
			Player tPlayer;

			// Normal Zombies
			for (tIndex1 = 0; tIndex1 < 5; tIndex1++)
			{
				// Each of the five directions has a cap taken from CurrentDay_EnemySlots, and Hard
				// raises it by one. For example, a cap of 3 on Hard becomes 4.
				tIndex2 = CurrentDay_EnemySlots[tIndex1];
				if (level.LevelDifficulty == LevelDifficulty.Hard)
					tIndex2++;
				// While the used count is below the cap, a coin flip decides whether this
				// direction adds one melee enemy in this call. Each direction therefore adds at
				// most one enemy per call, and it stops once the used count reaches the cap. The
				// loop index is cast straight to SpawnDirection, so directions 0 to 4 are the slot
				// indices.
				if (CurrentDay_UsedEnemySlots[tIndex1] < tIndex2 && GameUtilities.Rand.Next(0, 2) == 0)
				{
					SpawnZombieFromDirection(GameAssets.GetRandomMeleeEnemyId(), (SpawnDirection)tIndex1);
					CurrentDay_UsedEnemySlots[tIndex1]++;
				}
			}

			// Handle boss list event
			{
				if (level.CurrentDay == 40 && this.fadeTimer > 30.0f && this.fadeTimer < 33.0f)
				{
					// The <= 0 check stops the timer from being re-armed and Sfx0 from replaying
					// on every call during the three-second window while the timer is still
					// positive. Nothing is armed if the whole team is dead.
					if (mIsShowGameLevel40EndTimer <= 0.0f && !playerTeam.IsDead)
					{
						if (level.LevelDifficulty == LevelDifficulty.Easy || level.LevelDifficulty == LevelDifficulty.Medium)
						{
							mIsShowGameLevel40EndTimer = 8.0f;

							SoundPlayer.Play(SfxType.Sfx0);
						}
					}
				}
			}

			// Handle special day 40 event
			if (level.CurrentDay == 40)
			{
				if (this.fadeTimer > 30.0f)
				{
					if (level.LevelDifficulty == LevelDifficulty.Easy || level.LevelDifficulty == LevelDifficulty.Medium)
					{
						// Create random zombies from hell, based on daytime
						if (GameUtilities.Rand.Next(0, 6) == 0)
						{
							// Rand.Next(0, 5) returns 0 to 4, and both 3 and 4 fall to default. So
							// 205 is picked 2 times in 5, and 202, 203 and 204 are each picked 1
							// time in 5. The whole roll only happens on 1 call in 6.
							switch (GameUtilities.Rand.Next(0, 5))
							{
								case 0: this.SpawnRandomEnemy(202); break;
								case 1: this.SpawnRandomEnemy(203); break;
								case 2: this.SpawnRandomEnemy(204); break;
								default: this.SpawnRandomEnemy(205); break;
							}
						}

						// Spawn random basketballs
						if (GameUtilities.Rand.Next(0, 3) == 0)
							this.SpawnRandomEnemy(22);
					}
				}
			}

			// Handle crazy day 40 event
			if (level.CurrentDay == 40 && this.fadeTimer > 60.0f)
			{
				// mCrazyGeneralOverfly is a stage counter. At 0, the line drop runs once after
				// fadeTimer passes 60 and sets it to 1. At 1, the player-centred drop runs once
				// after 80 and sets it to 2. Because the second stage tests <= 1, a call where
				// fadeTimer is already above 80 while the counter is 0 runs both stages back to
				// back.
				if (this.mCrazyGeneralOverfly <= 0)
				{
					if (level.LevelDifficulty == LevelDifficulty.Easy || level.LevelDifficulty == LevelDifficulty.Medium)
					{
						SoundPlayer.Play(SfxType.Sfx87);

						tIndex1_1 = GameUtilities.RandomFloat(-20.0f, -70.0f);

						// The eight objects form a line along X. The line starts at -150 and each
						// object adds a random step, so with steps of -20 and -25 the first two
						// land at -170 and -195. Every object shares a random base Z with ±10
						// jitter, and Y sits between 29 and 30.
						tIndex1_2 = -150.0f;
						for (tIndex1_3 = 0; tIndex1_3 < 8.0f; tIndex1_3++)
						{
							tempPosition.Y = GameUtilities.RandomFloat(29.0f, 30.0f);
							tempPosition.Z = tIndex1_1 + GameUtilities.RandomFloat(-10.0f, 10.0f);

							tIndex1_2 += GameUtilities.RandomFloat(-12.0f, -35.0f);
							tempPosition.X = tIndex1_2;

							this.LaunchObjectInRange(1, tempPosition, -2.0f, -2.5f);
						}

						this.mIsShowGameLevel40EndTimer_2 = 8.0f;
						this.mCrazyGeneralOverfly = 1;
					}
				}
				if (this.fadeTimer > 80.0f)
				{
					if (this.mCrazyGeneralOverfly <= 1)
					{
						if (level.LevelDifficulty == LevelDifficulty.Easy || level.LevelDifficulty == LevelDifficulty.Medium)
						{
							// Picks a random player as the centre, so at least one player is
							// expected.
							tPlayer = playerTeam.Players[GameUtilities.Rand.Next(0, playerTeam.Players.Count)];

							for (tIndex1_3 = 0; tIndex1_3 < Max_EnemyHandSlots; tIndex1_3++)
							{
								// Rejection sampling redraws a point within ±27 in X and Z of the
								// player, 100 to 110 above them, until the map accepts its X,Z.
								// There is no retry limit, so the loop relies on valid ground
								// existing within that square around the player.
								while (true)
								{
									tempPosition = tPlayer.DrawPosition;
									tempPosition.X += GameUtilities.RandomFloat(-27.0f, 27.0f);
									tempPosition.Z += GameUtilities.RandomFloat(-27.0f, 27.0f);
									tempPosition.Y += GameUtilities.RandomFloat(100.0f, 110.0f);
									if (level.GameMap.IsValidEnemyPosition(tempPosition.X, tempPosition.Z))
										break;
								}
								// Type 2 objects start high and get a downward Y speed between -30
								// and -33.
								this.LaunchObjectInRange(2, tempPosition, -30.0f, -33.0f);
							}

							this.mIsShowGameLevel40EndTimer_3 = 8.0f;
							this.mCrazyGeneralOverfly = 2;
						}
					}
				}
				// No stage counter guards this block, so from fadeTimer 90 on, each call has a 1
				// in 2 chance of one more drop near a random player.
				if (this.fadeTimer > 90.0f)
				{
					if (GameUtilities.Rand.Next(0, 2) == 0)
					{
						if (level.LevelDifficulty == LevelDifficulty.Easy || level.LevelDifficulty == LevelDifficulty.Medium)
						{
							tPlayer = playerTeam.Players[GameUtilities.Rand.Next(0, playerTeam.Players.Count)];
							while (true)
							{
								tempPosition = tPlayer.DrawPosition;
								tempPosition.X += GameUtilities.RandomFloat(-27.0f, 27.0f);
								tempPosition.Z += GameUtilities.RandomFloat(-27.0f, 27.0f);
								tempPosition.Y += GameUtilities.RandomFloat(100.0f, 110.0f);
								if (level.GameMap.IsValidEnemyPosition(tempPosition.X, tempPosition.Z))
									break;
							}

							this.LaunchObjectInRange(2, tempPosition, -30.0f, -33.0f);
						}
					}
				}
			}

			// Handle special death master events
			if (level.CurrentDay > 30)
			{
				// After day 30, each call has a 1 in 3000 chance of three type 2 drops around one
				// random player, and this happens only on Hard.
				if (GameUtilities.Rand.Next(0, 3000) == 0)
				{
					if (level.LevelDifficulty == LevelDifficulty.Hard)
					{
						tPlayer = playerTeam.Players[GameUtilities.Rand.Next(0, playerTeam.Players.Count)];

						for (tIndex1_3 = 0; tIndex1_3 < 3; tIndex1_3++)
						{
							while (true)
							{
								tempPosition = tPlayer.DrawPosition;
								tempPosition.X += GameUtilities.RandomFloat(-27.0f, 27.0f);
								tempPosition.Z += GameUtilities.RandomFloat(-27.0f, 27.0f);
								tempPosition.Y += GameUtilities.RandomFloat(100.0f, 110.0f);
								if (level.GameMap.IsValidEnemyPosition(tempPosition.X, tempPosition.Z))
									break;
							}

							this.LaunchObjectInRange(2, tempPosition, -30.0f, -33.0f);
						}
					}
				}
			}

			// Handle boss spawn for day
			if (this.CurrentDayBossSpawnCounter < 1 && this.fadeTimer > 1.0f && this.fadeTimer < 30.0f)
			{
				// The first boss window is fadeTimer between 1 and 30 while no boss has spawned
				// yet. The odds grow with time: at fadeTimer 5.7 the cast gives 5, so 5 of the 25
				// draws (20%) pass, and from 25 onward every draw passes. The boss tier depends on
				// the day: up to Max_EnemyHandSlots gives 202, up to 20 gives 203, up to 30 gives
				// 204, and later days give 205.
				if (GameUtilities.Rand.Next(0, 25) < (int)this.fadeTimer)
				{
					if (level.CurrentDay <= Max_EnemyHandSlots)
						this.SpawnRandomEnemy(202);
					else if (level.CurrentDay <= 20)
						this.SpawnRandomEnemy(203);
					else if (level.CurrentDay <= 30)
						this.SpawnRandomEnemy(204);
					else
						this.SpawnRandomEnemy(205);
					// The counter limits each window to one boss. Each later window accepts only
					// counters below its own limit.
					this.CurrentDayBossSpawnCounter++;
				}
			}

			// The second window (fadeTimer 35 to 45) only opens on days above Max_EnemyHandSlots
			// and only if fewer than two bosses have spawned. At fadeTimer 35 the odds are 35 in
			// 40, so it almost always fires early in the window.
			if (this.CurrentDayBossSpawnCounter < 2 && this.fadeTimer > 35.0f && this.fadeTimer < 45.0f)
			{
				if (level.CurrentDay > Max_EnemyHandSlots)
				{
					if (GameUtilities.Rand.Next(0, 40) < (int)this.fadeTimer)
					{
						if (level.CurrentDay <= Max_EnemyHandSlots)
							this.SpawnRandomEnemy(202);
						else if (level.CurrentDay <= 20)
							this.SpawnRandomEnemy(203);
						else if (level.CurrentDay <= 30)
							this.SpawnRandomEnemy(204);
						else
							this.SpawnRandomEnemy(205);
						this.CurrentDayBossSpawnCounter++;
					}
				}
			}

			// The third window (fadeTimer 35 to 65) is for days above 20. Its odds are fadeTimer
			// in 60, for example 35 in 60 at the window's start. It overlaps the second window, so
			// on such days both can fire in the same call and take the counter from 1 to 3.
			if (CurrentDayBossSpawnCounter < 3 && this.fadeTimer > 35.0f && this.fadeTimer < 65.0f)
			{
				if (level.CurrentDay > 20)
				{
					if (GameUtilities.Rand.Next(0, 60) < (int)this.fadeTimer)
					{
						if (level.CurrentDay <= Max_EnemyHandSlots)
							this.SpawnRandomEnemy(202);
						else if (level.CurrentDay <= 20)
							this.SpawnRandomEnemy(203);
						else if (level.CurrentDay <= 30)
							this.SpawnRandomEnemy(204);
						else
							this.SpawnRandomEnemy(205);
						this.CurrentDayBossSpawnCounter++;
					}
				}
			}

			// Handle spawn day big boss
			tIndex3 = level.CurrentDay * 2;
			// The divisor is the spawn chance minus twice the day, with a floor of 15. For
			// example, a chance of 100 on day 10 gives 1 in 80 per call, while day 45 would give
			// 10 and is raised to 1 in 15. The floor also keeps the argument to Rand.Next
			// positive.
			tIndex3 = (int)CurrentDay_EnemyBigFatSlot_SpawnChance - tIndex3;
			if (tIndex3 < 15)
				tIndex3 = 15;
			if (GameUtilities.Rand.Next(0, tIndex3) == 0)
				this.SpawnRandomEnemy(GameAssets.GetRandomRangedEnemyId());

			// Handle random spawn enemy from nowhere
			if (level.CurrentDay > 15)
			{
				// After day 15, enemy 35 can appear from any direction with odds of 1 in (20000
				// minus the day), for example 1 in 19980 on day 20.
				if (GameUtilities.Rand.Next(0, 20000 - level.CurrentDay) == 0)
				{
					SpawnZombieFromDirection(35, SpawnDirection.Anywhere);
				}
			}

			// Handle random fat & flying enemies
			tIndex3 = level.CurrentDay * 2;
			// Uses the same divisor formula and floor as the ranged spawn, but with the flying
			// spawn chance.
			tIndex3 = (int)CurrentDay_EnemyFlyingSlot_SpawnChance - tIndex3;
			if (tIndex3 < 15)
				tIndex3 = 15;
			if (GameUtilities.Rand.Next(0, tIndex3) == 0)
			{
				tPlayer = playerTeam.Players.ElementAt<Player>(GameUtilities.Rand.Next(0, Team.Players.Count));
				// The scale is chosen by day: below Max_EnemyHandSlots it is 1, below 15 it is 2,
				// below 20 it is 3, and otherwise 4. It widens the X/Z spread to ±(17 + scale),
				// sets roughly how many objects launch, and is passed to LaunchObject, where it
				// deepens the fall speed.
				tIndex1_2 = 1.0f;
				if (level.CurrentDay < Max_EnemyHandSlots)
					tIndex1_2 = 1.0f;
				else if (level.CurrentDay < 15)
					tIndex1_2 = 2.0f;
				else if (level.CurrentDay < 20)
					tIndex1_2 = 3.0f;
				else if (level.CurrentDay >= 20)
					tIndex1_2 = 4.0f;

				if (level.CurrentDay > Max_EnemyHandSlots)
				{
					switch (GameUtilities.Rand.Next(0, 2))
					{
						case 0:
							// The loop bound is redrawn on every check. With scale 2, each bound
							// is between 2 and 3, so iterations 0 and 1 always run and iteration 2
							// runs whenever the draw is above 2.
							for (tIndex1_3 = 0; tIndex1_3 < GameUtilities.RandomFloat(tIndex1_2, tIndex1_2 + 1.0f); tIndex1_3++)
							{
								while (true)
								{
									tempPosition = tPlayer.DrawPosition;
									tempPosition.X += GameUtilities.RandomFloat(-17.0f - tIndex1_2, 17.0f + tIndex1_2);
									tempPosition.Z += GameUtilities.RandomFloat(-17.0f - tIndex1_2, 17.0f + tIndex1_2);
									tempPosition.Y += GameUtilities.RandomFloat(-13.0f, 13.0f);
									if (level.GameMap.IsValidEnemyPosition(tempPosition.X, tempPosition.Z))
										break;
								}
								// The Y offset computed above is not kept, because LaunchObject
								// replaces Y with the type's own start height.
								this.LaunchObject(0, tempPosition, tIndex1_2);
							}
							break;
						case 1:
							for (tIndex1_4 = 0; tIndex1_4 < GameUtilities.RandomFloat(tIndex1_2, tIndex1_2 + 1.0f); tIndex1_4++)
							{
								// The offscreen branch launches the same varying number of
								// objects, all from the far left edge. Its type id is
								// Max_EnemyHandSlots.
								this.LaunchOffscreenObject(Max_EnemyHandSlots);
							}
							break;
					}
				}
				else
				{
					// Days at or below Max_EnemyHandSlots always get exactly one object near the
					// player and never the offscreen option.
					while (true)
					{
						tempPosition = tPlayer.DrawPosition;
						tempPosition.X += GameUtilities.RandomFloat(-17.0f - tIndex1_2, 17.0f + tIndex1_2);
						tempPosition.Z += GameUtilities.RandomFloat(-17.0f - tIndex1_2, 17.0f + tIndex1_2);
						tempPosition.Y += GameUtilities.RandomFloat(-13.0f, 13.0f);
						if (level.GameMap.IsValidEnemyPosition(tempPosition.X, tempPosition.Z))
							break;
					}

					this.LaunchObject(0, tempPosition, tIndex1_2);
				}
			}

			// Spawn events
			if (this.IsStartSpawnCritterEventTimer <= 0.0f)
			{
				SpawnEvent tSpawnEvent;

				// When the critter timer has run down, a boss event is picked for the day. A null
				// result means nothing is queued on this call.
				tSpawnEvent = GameAssets.PickBossSpawnEventForDay(level.CurrentDay);
				if (tSpawnEvent != null)
				{
					ExplosionEffects.StartSpawnCritterTimer(tSpawnEvent.Id, this);
					this.SpawnEventList.Add(new ActiveSpawn(tSpawnEvent, tSpawnEvent.WaveTime, 0));
				}
			}
			if (this.IsStartSpawnEventTimer <= 0.0f)
			{
				SpawnEvent tSpawnEvent;

				// The previous event's id is handed to the picker, and the picked id is then
				// stored so it is handed over on the next pick.
				tSpawnEvent = GameAssets.PickSpawnEventForDay(level.CurrentDay, lastUsedSpawnEventID);
				if (tSpawnEvent != null)
				{
					lastUsedSpawnEventID = tSpawnEvent.Id;
					ExplosionEffects.StartSpawnEventTimer(tSpawnEvent.Id, this);
					this.SpawnEventList.Add(new ActiveSpawn(tSpawnEvent, tSpawnEvent.WaveTime, 0));
				}
			}
			// Each queued event whose Countdown is at or below zero fires one wave and restarts
			// its countdown from WaveTime. It is marked for removal once RepeatCount reaches
			// WaveCount, so a WaveCount of 3 fires three waves and is then dropped.
			for (tIndex1 = 0; tIndex1 < SpawnEventList.Count; tIndex1++)
			{
				if (SpawnEventList[tIndex1].Countdown <= 0.0f)
				{
					SpawnZombieWave(SpawnEventList[tIndex1].ItemEvent);
					SpawnEventList[tIndex1].Countdown = SpawnEventList[tIndex1].ItemEvent.WaveTime;

					SpawnEventList[tIndex1].RepeatCount++;
					if (SpawnEventList[tIndex1].RepeatCount >= SpawnEventList[tIndex1].ItemEvent.WaveCount)
						this.DelayedRemoveNewEventList.Add(SpawnEventList[tIndex1]);
				}
			}

			// Clear event..
			for (tIndex1 = 0; tIndex1 < DelayedRemoveNewEventList.Count; tIndex1++)
			{
				// Removal is deferred to this second loop because removing inside the index loop
				// above would shift later entries down and skip one of them.
				SpawnEventList.Remove(DelayedRemoveNewEventList[tIndex1]);
			}
			// The list is cleared so that each call starts with an empty removal list and does not
			// try to remove old entries again.
			DelayedRemoveNewEventList.Clear();
		}
		void LaunchObjectInRange(int pType, Vector3 pPos, float pSpeedIncrease, float pSpeedIncrease2)
		{
			// tempPosition is a shared scratch field, so callers that build their position in it
			// lose nothing when it is reassigned here.
			tempPosition = pPos;

			InGameObjectType ct;

			ct = GameAssets.ObjectTypesById[pType];

			// The object drifts sideways by up to ±1 and falls at a speed between the two given
			// values. Z speed is always 0.
			ct.Velocity = new Vector3(
				GameUtilities.RandomFloat(-1, 1),
				GameUtilities.RandomFloat(pSpeedIncrease, pSpeedIncrease2),
				0.0f
				);

			this.GameObjects.Add(new InGameObject(ct, tempPosition));
		}
		void LaunchObject(int pType, Vector3 pPos, float pSpeedIncrease)
		{
			tempPosition = pPos;

			InGameObjectType ct;

			ct = GameAssets.ObjectTypesById[pType];

			// The fall speed spans from -14 down to -14 - (scale + 8). For example, scale 4 gives
			// -26 to -14, so later days can fall faster.
			ct.Velocity = new Vector3(
				GameUtilities.RandomFloat(-5, 5),
				GameUtilities.RandomFloat(-14.0f - (pSpeedIncrease + 8), -14.0f),
				0.0f
				);
			// Y is reset to the type's YStart plus up to 10% more. For example, a YStart of 50
			// gives 50 to 55.
			tempPosition.Y = ct.YStart + GameUtilities.RandomFloat(0.0f, 0.1f * ct.YStart);

			this.GameObjects.Add(new InGameObject(ct, tempPosition));
		}
		void LaunchOffscreenObject(int pType)
		{
			// Offscreen objects always start at X -500, with Y between 16 and 31 and Z between -50
			// and -5. They move only along X.
			Vector3 tTempPos = new Vector3(
				-500,
				GameUtilities.RandomFloat(16.0f, 31.0f),
				GameUtilities.RandomFloat(-50.0f, -05.0f)
				);
			InGameObjectType ct;

			ct = GameAssets.ObjectTypesById[pType];

			ct.Velocity = new Vector3(
				GameUtilities.RandomFloat(16, 13),
				0.0f,
				0.0f
				);

			this.GameObjects.Add(new InGameObject(ct, tTempPos));
		}
		/// <summary>
		/// 
		/// When this event triggers, enemies will spawn !
		/// 
		/// </summary>
		void SpawnZombieWave(SpawnEvent tEvent)
		{
			// Counts placement attempts for one enemy and is reset before each enemy.
			int tSpawnCount = 0;

			// The event has up to five groups, and each group is enabled only when its type id is
			// above -1. A null event spawns nothing.
			if (tEvent != null)
			{
				// First Type
				if (tEvent.ZombieTypeId1 > -1)
				{
					// Random.Next excludes its upper bound, so a min of 2 and max of 5 gives 2 to
					// 4 enemies, and min equal to max gives exactly min. It throws if min is
					// greater than max.
					int tSpawnRepeatCount = GameUtilities.Rand.Next(tEvent.ZombieTypeCountMin1, tEvent.ZombieTypeCountMax1);
					// A region of None is replaced by a random direction from 0 to 4, the same
					// range the melee slots use.
					SpawnDirection tChosenDir = tEvent.SpawnRegion1;
					if (tChosenDir == SpawnDirection.None)
						tChosenDir = (SpawnDirection)GameUtilities.Rand.Next(0, 5); // All directions
					var tAreaBounds = level.GameMap.GetSpawnRectRealForSpawnDir(tChosenDir);

					// Don't spawn near the house
					do
					{
						// Picks the group's anchor point inside the area. The 2D point's Y is the
						// world Z, as the copy into vTempPos3 shows. The loop redraws only while
						// the tile is blocked (value >= 1) and the point is also within 90 of the
						// house, so it stops once either condition fails.
						vTempPos1 = GameUtilities.RandomPosInBounds(tAreaBounds);

						// Don't spawn on water
						ConvertPosToMapTile(vTempPos1, ref vTempPoint_1);
						vTempPos3.X = vTempPos1.X;
						vTempPos3.Z = vTempPos1.Y;
						vTempPos3.Y = 0.0f;
					} while (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) >= 1.0f &&
						Vector3.Distance(houseCenter, vTempPos3) < 90.0f);

					// For each enemy, a point is drawn within 10 × SpawnRadiusFactor1 of the
					// anchor. It must be on an open tile, at least 90 from the house unless the
					// region is Anywhere, and accepted by IsValidEnemyPosition. After
					// Max_EnemyHandSlots failed checks, the next draw is used without being
					// checked, so the enemy still spawns.
					for (int i = 0; i < tSpawnRepeatCount; i++)
					{
						// Random spawn pos
						tSpawnCount = 0;
						while (true)
						{
							vTempPos2 = GameUtilities.RandomPosAroundPoint(vTempPos1, 10.0f * tEvent.SpawnRadiusFactor1);
							ConvertPosToMapTile(vTempPos2, ref vTempPoint_1);

							vTempPos5 = new Vector3(vTempPos2.X, 0.0f, vTempPos2.Y);

							tSpawnCount++;
							if (tSpawnCount > Max_EnemyHandSlots)
								break;

							// Check map
							if (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) < 1.0f &&
								(tChosenDir == SpawnDirection.Anywhere || Vector3.Distance(houseCenter, vTempPos5) >= 90.0f) &&
								level.GameMap.IsValidEnemyPosition(vTempPos5.X, vTempPos5.Z))
								break;
						}

						// Each enemy is built at the chosen ground point with Y 0 and subscribed
						// to the scene's dying and shooting handlers. It then gets the event
						// attributes and is added to enemies. If the group's aggro flag is set, it
						// starts following a random player.
						Enemy tSpawnEnemy = new Enemy(GameAssets.EnemyTypesById[tEvent.ZombieTypeId1],
							vTempPos5, level, TileSize, enemies, houseCenter);
						tSpawnEnemy.SpawnDirection = SpawnDirection.None;
						tSpawnEnemy.OnDying += new GameEvent(event_EnemyOnDying);
						tSpawnEnemy.OnShoot += new GameEvent(event_EnemyOnShoot);
						SetEnemyEventZombieAttributes(ref tSpawnEnemy);
						this.enemies.Add(tSpawnEnemy);
						if (tEvent.IsStartAggroPlayer1)
							tSpawnEnemy.TriggerFollowPlayer(this.playerTeam.GetRandomPlayer());
					}
				}

				// Second Type
				if (tEvent.ZombieTypeId2 > -1)
				{
					// Groups two to five repeat group one's steps, each reading its own numbered
					// count, region, radius, type and aggro fields.
					int tSpawnRepeatCount = GameUtilities.Rand.Next(tEvent.ZombieTypeCountMin2, tEvent.ZombieTypeCountMax2);
					SpawnDirection tChosenDir = tEvent.SpawnRegion2;
					if (tChosenDir == SpawnDirection.None)
						tChosenDir = (SpawnDirection)GameUtilities.Rand.Next(0, 5); // All directions
					var tAreaBounds = level.GameMap.GetSpawnRectRealForSpawnDir(tChosenDir);

					// Random spawn position around chosen area
					vTempPos1 = GameUtilities.RandomPosInBounds(tAreaBounds);

					// Don't spawn near the house
					do
					{
						vTempPos1 = GameUtilities.RandomPosInBounds(tAreaBounds);

						// Don't spawn on water
						ConvertPosToMapTile(vTempPos1, ref vTempPoint_1);
						vTempPos3.X = vTempPos1.X;
						vTempPos3.Z = vTempPos1.Y;
						vTempPos3.Y = 0.0f;
					} while (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) >= 1.0f &&
						Vector3.Distance(houseCenter, vTempPos3) < 90.0f);

					for (int i = 0; i < tSpawnRepeatCount; i++)
					{
						// Random spawn pos
						tSpawnCount = 0;
						while (true)
						{
							vTempPos2 = GameUtilities.RandomPosAroundPoint(vTempPos1, 10.0f * tEvent.SpawnRadiusFactor2);
							ConvertPosToMapTile(vTempPos2, ref vTempPoint_1);

							vTempPos5 = new Vector3(vTempPos2.X, 0.0f, vTempPos2.Y);

							tSpawnCount++;
							if (tSpawnCount > Max_EnemyHandSlots)
								break;

							// Check map
							// Don't spawn on water
							if (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) < 1.0f &&
								(tChosenDir == SpawnDirection.Anywhere || Vector3.Distance(houseCenter, vTempPos5) >= 90.0f) &&
								level.GameMap.IsValidEnemyPosition(vTempPos5.X, vTempPos5.Z))
								break;
						}

						// Spawn !
						vTempPos5 = new Vector3(vTempPos2.X, 0.0f, vTempPos2.Y);
						Enemy tSpawnEnemy = new Enemy(GameAssets.EnemyTypesById[tEvent.ZombieTypeId2],
							vTempPos5, level, TileSize, enemies, houseCenter);
						tSpawnEnemy.SpawnDirection = SpawnDirection.None;
						tSpawnEnemy.OnDying += new GameEvent(event_EnemyOnDying);
						tSpawnEnemy.OnShoot += new GameEvent(event_EnemyOnShoot);
						SetEnemyEventZombieAttributes(ref tSpawnEnemy);
						this.enemies.Add(tSpawnEnemy);
						if (tEvent.IsStartAggroPlayer2)
							tSpawnEnemy.TriggerFollowPlayer(this.playerTeam.GetRandomPlayer());
					}
				}

				// Third Type
				if (tEvent.ZombieTypeId3 > -1)
				{
					// This is the third group, which uses the fields numbered 3.
					int tSpawnRepeatCount = GameUtilities.Rand.Next(tEvent.ZombieTypeCountMin3, tEvent.ZombieTypeCountMax3);
					SpawnDirection tChosenDir = tEvent.SpawnRegion3;
					if (tChosenDir == SpawnDirection.None)
						tChosenDir = (SpawnDirection)GameUtilities.Rand.Next(0, 5); // All directions
					var tAreaBounds = level.GameMap.GetSpawnRectRealForSpawnDir(tChosenDir);

					// Random spawn position around chosen area
					vTempPos1 = GameUtilities.RandomPosInBounds(tAreaBounds);

					// Don't spawn near the house
					do
					{
						vTempPos1 = GameUtilities.RandomPosInBounds(tAreaBounds);

						// Don't spawn on water
						ConvertPosToMapTile(vTempPos1, ref vTempPoint_1);
						vTempPos3.X = vTempPos1.X;
						vTempPos3.Z = vTempPos1.Y;
						vTempPos3.Y = 0.0f;
					} while (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) >= 1.0f &&
						Vector3.Distance(houseCenter, vTempPos3) < 90.0f);

					for (int i = 0; i < tSpawnRepeatCount; i++)
					{
						// Random spawn pos
						tSpawnCount = 0;
						while (true)
						{
							vTempPos2 = GameUtilities.RandomPosAroundPoint(vTempPos1, 10.0f * tEvent.SpawnRadiusFactor3);
							ConvertPosToMapTile(vTempPos2, ref vTempPoint_1);

							vTempPos5 = new Vector3(vTempPos2.X, 0.0f, vTempPos2.Y);

							tSpawnCount++;
							if (tSpawnCount > Max_EnemyHandSlots)
								break;

							// Check map
							// Don't spawn on water
							if (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) < 1.0f &&
								(tChosenDir == SpawnDirection.Anywhere || Vector3.Distance(houseCenter, vTempPos5) >= 90.0f) && 
								level.GameMap.IsValidEnemyPosition(vTempPos5.X, vTempPos5.Z))
								break;
						}

						// Spawn !
						Enemy tSpawnEnemy = new Enemy(GameAssets.EnemyTypesById[tEvent.ZombieTypeId3],
							vTempPos5, level, TileSize, enemies, houseCenter);
						tSpawnEnemy.SpawnDirection = SpawnDirection.None;
						tSpawnEnemy.OnDying += new GameEvent(event_EnemyOnDying);
						tSpawnEnemy.OnShoot += new GameEvent(event_EnemyOnShoot);
						SetEnemyEventZombieAttributes(ref tSpawnEnemy);
						this.enemies.Add(tSpawnEnemy);
						if (tEvent.IsStartAggroPlayer3)
							tSpawnEnemy.TriggerFollowPlayer(this.playerTeam.GetRandomPlayer());
					}
				}

				// Fourth Type
				if (tEvent.ZombieTypeId4 > -1)
				{
					// This is the fourth group, which uses the fields numbered 4.
					int tSpawnRepeatCount = GameUtilities.Rand.Next(tEvent.ZombieTypeCountMin4, tEvent.ZombieTypeCountMax4);
					SpawnDirection tChosenDir = tEvent.SpawnRegion4;
					if (tChosenDir == SpawnDirection.None)
						tChosenDir = (SpawnDirection)GameUtilities.Rand.Next(0, 5); // All directions
					var tAreaBounds = level.GameMap.GetSpawnRectRealForSpawnDir(tChosenDir);

					// Random spawn position around chosen area
					vTempPos1 = GameUtilities.RandomPosInBounds(tAreaBounds);

					// Don't spawn near the house
					do
					{
						vTempPos1 = GameUtilities.RandomPosInBounds(tAreaBounds);

						// Don't spawn on water
						ConvertPosToMapTile(vTempPos1, ref vTempPoint_1);
						vTempPos3.X = vTempPos1.X;
						vTempPos3.Z = vTempPos1.Y;
						vTempPos3.Y = 0.0f;
					} while (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) >= 1.0f &&
						Vector3.Distance(houseCenter, vTempPos3) < 90.0f);

					for (int i = 0; i < tSpawnRepeatCount; i++)
					{
						// Random spawn pos
						tSpawnCount = 0;
						while (true)
						{
							vTempPos2 = GameUtilities.RandomPosAroundPoint(vTempPos1, 10.0f * tEvent.SpawnRadiusFactor4);
							ConvertPosToMapTile(vTempPos2, ref vTempPoint_1);

							// Check map
							vTempPos5 = new Vector3(vTempPos2.X, 0.0f, vTempPos2.Y);

							tSpawnCount++;
							if (tSpawnCount > Max_EnemyHandSlots)
								break;

							// Don't spawn on water
							if (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) < 1.0f &&
								(tChosenDir == SpawnDirection.Anywhere || Vector3.Distance(houseCenter, vTempPos5) >= 90.0f) &&
								level.GameMap.IsValidEnemyPosition(vTempPos5.X, vTempPos5.Z))
								break;
						}

						// Spawn !
						Enemy tSpawnEnemy = new Enemy(GameAssets.EnemyTypesById[tEvent.ZombieTypeId4],
							vTempPos5, level, TileSize, enemies, houseCenter);
						tSpawnEnemy.SpawnDirection = SpawnDirection.None;
						tSpawnEnemy.OnDying += new GameEvent(event_EnemyOnDying);
						tSpawnEnemy.OnShoot += new GameEvent(event_EnemyOnShoot);
						SetEnemyEventZombieAttributes(ref tSpawnEnemy);
						this.enemies.Add(tSpawnEnemy);
						if (tEvent.IsStartAggroPlayer4)
							tSpawnEnemy.TriggerFollowPlayer(this.playerTeam.GetRandomPlayer());
					}
				}

				// Fifth Type
				if (tEvent.ZombieTypeId5 > -1)
				{
					// This is the fifth and last group. Once it finishes, the wave is complete.
					int tSpawnRepeatCount = GameUtilities.Rand.Next(tEvent.ZombieTypeCountMin5, tEvent.ZombieTypeCountMax5);
					SpawnDirection tChosenDir = tEvent.SpawnRegion5;
					if (tChosenDir == SpawnDirection.None)
						tChosenDir = (SpawnDirection)GameUtilities.Rand.Next(0, 5); // All directions
					var tAreaBounds = level.GameMap.GetSpawnRectRealForSpawnDir(tChosenDir);

					// Random spawn position around chosen area
					vTempPos1 = GameUtilities.RandomPosInBounds(tAreaBounds);

					// Don't spawn near the house
					do
					{
						vTempPos1 = GameUtilities.RandomPosInBounds(tAreaBounds);

						// Don't spawn on water
						ConvertPosToMapTile(vTempPos1, ref vTempPoint_1);
						vTempPos3.X = vTempPos1.X;
						vTempPos3.Z = vTempPos1.Y;
						vTempPos3.Y = 0.0f;
					} while (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) >= 1.0f &&
						Vector3.Distance(houseCenter, vTempPos3) < 90.0f);

					for (int i = 0; i < tSpawnRepeatCount; i++)
					{
						// Random spawn pos
						tSpawnCount = 0;
						while (true)
						{
							vTempPos2 = GameUtilities.RandomPosAroundPoint(vTempPos1, 10.0f * tEvent.SpawnRadiusFactor5);
							ConvertPosToMapTile(vTempPos2, ref vTempPoint_1);

							// Check map
							vTempPos5 = new Vector3(vTempPos2.X, 0.0f, vTempPos2.Y);

							tSpawnCount++;
							if (tSpawnCount > Max_EnemyHandSlots)
								break;

							// Don't spawn on water
							if (level.GameMap.GetBlockValueWithoutVegetationAt(vTempPoint_1.X, vTempPoint_1.Y) < 1.0f &&
								(tChosenDir == SpawnDirection.Anywhere || Vector3.Distance(houseCenter, vTempPos5) >= 90.0f) &&
								level.GameMap.IsValidEnemyPosition(vTempPos5.X, vTempPos5.Z))
								break;
						}

						// Spawn !
						Enemy tSpawnEnemy = new Enemy(GameAssets.EnemyTypesById[tEvent.ZombieTypeId5],
							vTempPos5, level, TileSize, enemies, houseCenter);
						tSpawnEnemy.SpawnDirection = SpawnDirection.None;
						tSpawnEnemy.OnDying += new GameEvent(event_EnemyOnDying);
						tSpawnEnemy.OnShoot += new GameEvent(event_EnemyOnShoot);
						SetEnemyEventZombieAttributes(ref tSpawnEnemy);
						this.enemies.Add(tSpawnEnemy);
						if (tEvent.IsStartAggroPlayer5)
							tSpawnEnemy.TriggerFollowPlayer(this.playerTeam.GetRandomPlayer());
					}
				}
			}
		}
		void SpawnSmallSplatter(Vector3 pPos)
		{
			// Projects the world point into screen space with the current camera, so the splash is
			// placed in screen coordinates around where the object appears.
			vTempPos4 = ScreenViewport.Project(pPos, camera.GetProjectionMatrix(), camera.GetViewMatrix(), IdentityMatrix);

			// A small splash is scattered within 30 of the projected point.
			AddSplash(GameUtilities.RandomPosAroundPoint(vTempPos4, 30.0f), false, 0.4f, 0.5f);
		}
		void SpawnLargeSplatter(Vector3 pPos)
		{
			vTempPos4 = ScreenViewport.Project(pPos, camera.GetProjectionMatrix(), camera.GetViewMatrix(), IdentityMatrix);

			// A large splash is scattered more widely, within 50, and uses NewCrapSplatterTime.
			AddSplash(GameUtilities.RandomPosAroundPoint(vTempPos4, 50.0f), true, NewCrapSplatterTime, 0.9f);
		}
		void RefreshScreenTexture()
		{
			// The previous texture is disposed before it is replaced, so its graphics memory is
			// released instead of left until finalization.
			if (BackgroundTexture != null && !BackgroundTexture.IsDisposed)
				BackgroundTexture.Dispose();

			BackgroundTexture = new Texture2D(GameApp.GraphicsDevice, GameApp.GetScreenTexture().Width, GameApp.GetScreenTexture().Height);
			// The pixel buffer holds width × height entries, for example 921600 for a 1280×720
			// screen. This count matches the texture, as GetData and SetData require.
			int tMaskPixels = GameApp.GetScreenTexture().Width * GameApp.GetScreenTexture().Height;
			Color[] tMaskPixels2 = new Color[tMaskPixels];
			GameApp.GetScreenTexture().GetData<Color>(tMaskPixels2);
			BackgroundTexture.SetData<Color>(tMaskPixels2);
		}

		#endregion

		public bool IsSceneRunning()
		{
			// The scene counts as running only when all three pause flags are clear.
			if (mIsPaused || this.isPaused || this.arePlayersSuspended)
				return false;

			return true;
		}
		public void event_EnemyOnShoot(object sender, object data)
		{
			// The sender must be an Enemy, because the cast throws for anything else.
			Enemy tEnemy = (Enemy)sender;

			// Check if a player is near the enemy
			for (int tIndex1 = 0; tIndex1 < playerTeam.Players.Count; tIndex1++)
			{
				Player tPlayer = playerTeam.Players[tIndex1];
				// Players are checked in list order, and the first one within 40 units is shot at.
				// The return means each event fires at most one bullet, and no bullet is fired
				// when no player is in range.
				if (Vector3.Distance(tPlayer.DrawPosition, tEnemy.DrawPosition) < 40.0f)
				{
					// Shoot and return
					bulletPool.FireEnemyBullet(
						tEnemy,
						tPlayer, tEnemy.EnemyType.BulletTypes[GameUtilities.Rand.Next(0, tEnemy.EnemyType.BulletTypes.Length)]
						);

					// The bullet type is drawn at random from the enemy's BulletTypes, so that
					// array is expected to be non-empty.
					return;
				}
			}
		}
	}
}
