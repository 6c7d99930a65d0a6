/*
 * Runs the enemy life cycle for the in-game scene: placing new enemies, setting their stats by
 * class, and handling their deaths. Each spawn path builds an Enemy and applies one of the
 * Apply*Stats methods or SetEnemyEventZombieAttributes. It also hooks OnDying and OnShoot to this
 * scene and adds the enemy to the enemies list. CreateEventZombieNear is the exception: it returns
 * the enemy and lets the caller choose the list. A death goes through event_EnemyOnDying, which
 * may revive the enemy, spawn split offspring, damage the house, and emit splatter, explosions and
 * rewards. The methods share scratch fields such as tempPosition, spawnPos2D, spawnPos3D,
 * randomPos and spawnRect, plus the base* stat fields, so overlapping calls would overwrite each
 * other's values.
 */
namespace FENNOMEX.Scene
{
	using FENNOMEX.Gfx.ParticleEx;
	using FENNOMEX.Gfx.StaticParticleEx;
	using FENNOMEX.Gfx;
	using RendaTro;
	using RendaTro.GameModel;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using System;

	public partial class InGameScene : GameSceneBase
	{
		// Methods
		public void event_EnemyOnDying(object sender, object data)
		{
			// This is the OnDying handler that every spawn method here subscribes. The sender is
			// cast directly, so it must be an Enemy. KilledEnemiesChecker goes up even when the
			// enemy is revived further down.
			Enemy enemy = (Enemy)sender;
			this.KilledEnemiesChecker++;
			// Enemies with these two type ids count toward mCurrentlyUsedEnemyHand, and that count
			// is released here.
			if ((enemy.EnemyType.Id == 0x15) || (enemy.EnemyType.Id == 0x16))
			{
				this.mCurrentlyUsedEnemyHand--;
			}
			if (enemy.EnemyType.Id == 0x18)
			{
				// A dying type 0x18 enemy splits into a random number of type 0x1a enemies around
				// its position. They go into spawnedSplitEnemies, not directly into enemies, and
				// the alive counter for this type is then lowered.
				for (int offspringAmount = GameUtilities.Rand.Next(1, 5), i = 0; i < offspringAmount; i++)
				{
					this.tempPosition = GameUtilities.RandomPosAroundPoint(enemy.DrawPosition, 5f);
					// Y is pinned to 0.1, the same ground height every spawn method in this class
					// uses.
					this.tempPosition.Y = 0.1f;
					this.spawnedSplitEnemies.Add(this.CreateEventZombieNear(0x1a, this.tempPosition));
				}
				this.aliveType24Count--;
			}
			if (enemy.EnemyType.Id == 0x19)
			{
				// Same split as above for type 0x19, producing type 0x1b offspring and lowering
				// its own alive counter.
				for (int x = GameUtilities.Rand.Next(1, 5), i = 0; i < x; i++)
				{
					this.tempPosition = GameUtilities.RandomPosAroundPoint(enemy.DrawPosition, 5f);
					this.tempPosition.Y = 0.1f;
					this.spawnedSplitEnemies.Add(this.CreateEventZombieNear(0x1b, this.tempPosition));
				}
				this.aliveType25Count--;
			}
			// House damage applies only when the enemy dies while attacking next to the house. It
			// runs before the revive check, so an enemy that comes back as crap still deals it.
			if ((enemy.CurrentAction == EnemyAction.Attacking) && enemy.IsHouseNear)
			{
				float damage;
				int burstIndex;
				// Category picks both the damage multiplier on MaxDamage and the burst index
				// passed to SpawnFireAndSmokeBurst.
				switch (enemy.EnemyType.Category)
				{
					case EnemyClass.WeakEnemy:
						damage = enemy.MaxDamage * 1.3f;
						burstIndex = 4;
						break;

					case EnemyClass.Boss:
						damage = enemy.MaxDamage * 1.5f;
						burstIndex = 4;
						break;

					case EnemyClass.Looter:
						damage = enemy.MaxDamage * 1.2f;
						burstIndex = 4;
						break;

					case EnemyClass.EventEnemey:
						damage = enemy.MaxDamage * 1.2f;
						burstIndex = 2;
						break;

					default:
						damage = enemy.MaxDamage * 0.3f;
						burstIndex = 1;
						break;
				}
				ExplosionEffects.SpawnFireAndSmokeBurst(enemy, this, burstIndex);
				// The fire burst always plays, but hitpoints are lost only in FightStatus. Each
				// armor level removes 20 percent. Example: a Boss with MaxDamage 20 deals 30, and
				// with armor 2 the loss is 30 × 0.6 = 18.
				if (this.gameStatus == InGameStatus.FightStatus)
				{
					this.level.HouseHitpoints -= damage * (1f - (this.level.MansionExtensionArmor * 0.2f));
				}
			}
			// This is the revive branch, taken on the first death of a CanBeCrap type that is not
			// force-exploding. Setting IsCrap sends the next death to the else branch. The enemy
			// returns at 50–90 percent of MaxHealth with speed 2 and IsDying cleared. No splatter,
			// rewards or slot release happen in this case.
			if ((!enemy.IsForceExploding && !enemy.IsCrap) && enemy.EnemyType.CanBeCrap)
			{
				enemy.IsCrap = true;
				enemy.WalkSpeed = 2f;
				enemy.SetHealth((int)(enemy.MaxHealth * GameUtilities.RandomFloat(0.5f, 0.9f)));
				enemy.IsDying = false;
			}
			else
			{
				// Full death: splash particles, ground splatter, optional explosion, special
				// splatter, the spawn slot release, then rewards.
				int numFastSplashParts = 3;
				for (int j = 0; j < 3; j++)
				{
					this.tempPosition = enemy.DrawPosition;
					this.tempPosition.X += GameUtilities.RandomFloat(-1f, 1f);
					this.tempPosition.Y = GameUtilities.RandomFloat(1f, 4f);
					this.tempPosition.Z += GameUtilities.RandomFloat(-1f, 1f);
					this.mFastSplashParticleSystem.AddNewSmallSplashParticle(this.tempPosition, new Vector3(GameUtilities.RandomFloat(-0.4f, 0.4f), GameUtilities.RandomFloat(0.3f, 0.7f), GameUtilities.RandomFloat(-0.1f, -0.2f)));
				}
				// dayElapsedCounter counts only deaths that happen during FightStatus.
				if (this.gameStatus == InGameStatus.FightStatus)
				{
					this.dayElapsedCounter++;
				}
				this.AddGroundSplatterAt(enemy.DrawPosition.X, enemy.DrawPosition.Z, enemy);
				for (int j = 0; j < numFastSplashParts; j++)
				{
					this.tempPosition = enemy.DrawPosition;
					this.tempPosition.X += GameUtilities.RandomFloat(-1f, 1f);
					this.tempPosition.Z += GameUtilities.RandomFloat(-1f, 1f);
					this.mFastSplashParticleSystem.AddNewStandardSplashSmallParticle(this.tempPosition, new Vector3(GameUtilities.RandomFloat(-0.2f, 0.2f), GameUtilities.RandomFloat(-0.3f, 0.3f), GameUtilities.RandomFloat(-0.1f, -0.2f)));
				}
				// Any type with a building or player explode range, or flagged ExplodesIfDead, is
				// exploded on death.
				if (((enemy.EnemyType.ExplodeNearBuildingRange > 0f) || (enemy.EnemyType.ExplodeNearPlayerRange > 0f)) || enemy.EnemyType.ExplodesIfDead)
				{
					ExplosionEffects.ExplodeEnemy(enemy, this, true);
				}
				// Two independent special effects for such types: a 35-out-of-100 roll for one
				// raised particle, then a separately rolled batch of special splatter.
				if (enemy.EnemyType.HasSpecialSplatter && (GameUtilities.Rand.Next(0, 100) < 35))
				{
					this.tempPosition = enemy.DrawPosition;
					this.tempPosition.Y = GameUtilities.RandomFloat(5f, 8f);
					this.mSpecialSplatterParticleSystem.AddSpecialSplatterParticle(this.tempPosition, enemy.EnemyType.ImgAssetSpecialSplatterParticleId);
				}
				if (enemy.EnemyType.HasSpecialSplatter)
				{
					int size = GameUtilities.Rand.Next(0, 5);
					if (size > 0)
					{
						// The rolled count is passed through MainGame.ScaleValue before looping,
						// so the final amount depends on that scaling.
						size = MainGame.ScaleValue(size);
						for (int j = 0; j < size; j++)
						{
							this.AddSpecialSplatter(enemy.DrawPosition);
						}
					}
				}
				int slatterAmount = GameUtilities.Rand.Next(0, 5);
				if (slatterAmount > 0)
				{
					slatterAmount = MainGame.ScaleValue(slatterAmount);
					for (int j = 0; j < slatterAmount; j++)
					{
						this.mSlowSplatterParticleSystem.AddNewSmallSplatterParticle(enemy.DrawPosition);
					}
				}
				// Releases the per-direction slot this enemy held. Elite and stationary spawns set
				// NotAvailable, so their deaths leave the slot counts alone.
				if (enemy.SpawnDirection != SpawnDirection.NotAvailable)
				{
					this.CurrentDay_UsedEnemySlots[(int)enemy.SpawnDirection]--;
				}
				// Rewards come last and use the drop chances and loot bounds written by the stat
				// methods at spawn time.
				this.AwardEnemyRewards(enemy, enemy.DrawPosition, enemy.KilledByPlayer);
				this.ZombieKillSounds();
			}
		}

		/// <summary>
		/// Picks a small or big slow splatter at random. SplatterChecker counts every particle
		/// added, whichever size is chosen.
		/// </summary>
		public void AddSpecialSplatter(Vector3 pos)
		{
			if (GameUtilities.Rand.Next(0, 2) == 0)
			{
				this.mSlowSplatterParticleSystem.AddNewSmallSplatterParticle(pos);
				this.SplatterChecker++;
			}
			else
			{
				this.mSlowSplatterParticleSystem.AddNewBigSplatterParticle(pos);
				this.SplatterChecker++;
			}
		}

		/// <summary>
		/// Same choice as the overload above, with an initial velocity passed through.
		/// </summary>
		public void AddSpecialSplatter(Vector3 pos, Vector3 velocity)
		{
			if (GameUtilities.Rand.Next(0, 2) == 0)
			{
				this.mSlowSplatterParticleSystem.AddNewSmallSplatterParticle(pos, velocity);
				this.SplatterChecker++;
			}
			else
			{
				this.mSlowSplatterParticleSystem.AddNewBigSplatterParticle(pos, velocity);
				this.SplatterChecker++;
			}
		}

		/// <summary>
		/// Uses the fast splash system, picking small or medium at random, and counts each particle
		/// in SplatterChecker.
		/// </summary>
		public void AddStandardSplatterAt(Vector3 pos, Vector3 velocity)
		{
			if (GameUtilities.Rand.Next(0, 2) == 0)
			{
				this.mFastSplashParticleSystem.AddNewStandardSplashSmallParticle(pos, velocity);
				this.SplatterChecker++;
			}
			else
			{
				this.mFastSplashParticleSystem.AddNewStandardSplashMediumParticle(pos, velocity);
				this.SplatterChecker++;
			}
		}

		/// <summary>
		/// Light is read at the enemy's map tile rather than at (x, z), and no splatter is placed
		/// where it is 0.1 or darker. Height is 0.4 plus an entry from the 20-entry
		/// mGroundSlatterYPos table chosen by the counter modulo 20. The particle also gets the
		/// light value, a random variant index and a random value in −1 to 1.
		/// </summary>
		public void AddGroundSplatterAt(float x, float z, Enemy e)
		{
			float lightValue = this.level.GameMap.GetSafeLightValueAt(e.MapTilePositionX, e.MapTilePositionY);
			if (lightValue > 0.1f)
			{
				this.mGroundSplatterStaticParticleSystemEx.AddParticle(new Vector3(x, 0.4f + mGroundSlatterYPos[mGroundYPosCounter % 20], z), lightValue, GameUtilities.Rand.Next(0, 3), GameUtilities.RandomFloat(-1f, 1f));
			}
		}

		/// <summary>
		/// Spawns an attributed explosion at the point, then works in two passes. The first
		/// collects enemies within GameConstants.ExploDamageRange into enemiesInBlast, and the
		/// second pushes each one, crediting owner. Players in range are also pushed, but the flag
		/// passed to them is true only during FightStatus.
		/// </summary>
		private void ApplyExplosionForce(Vector3 mBloodPool, Player owner)
		{
			this.enemiesInBlast.Clear();
			ExplosionEffects.SpawnAttributedExplosion(mBloodPool, GameUtilities.Rand.Next(11, 19), this, owner);
			foreach (Enemy playerEnemy in this.enemies)
			{
				float dis = Math.Abs(Vector3.Distance(mBloodPool, playerEnemy.DrawPosition));
				if (dis < GameConstants.ExploDamageRange)
				{
					this.enemiesInBlast.Add(playerEnemy);
				}
			}
			for (int i = 0; i < this.enemiesInBlast.Count; i++)
			{
				this.enemiesInBlast[i].ApplyPressureForceFrom(mBloodPool, 1f, 1f, owner);
			}

			for (int i = 0; i < this.playerTeam.Players.Count; i++)
			{
				float dist = Math.Abs(Vector3.Distance(mBloodPool, this.playerTeam.Players[i].DrawPosition));
				if (dist < GameConstants.ExploDamageRange)
				{
					this.playerTeam.Players[i].ApplyPressureForceFrom(mBloodPool, this.gameStatus == InGameStatus.FightStatus, 1f, 1f);
				}
			}
		}

		/// <summary>
		/// Scans the 3×3 block of tiles centred on (x, y) for a House tile. Cells off the map are
		/// skipped, so edge tiles are allowed. For example, (0, 0) checks only (0,0), (0,1), (1,0)
		/// and (1,1).
		/// </summary>
		public bool IsNearAHouseTile(int x, int y)
		{
			for (int i = x - 1; i < x + 2; i++)
			{
				for (int j = y - 1; j < y + 2; j++)
				{
					if ((((i >= 0) && (j >= 0)) && (i < this.level.GameMap.WidthInTiles)) && ((j < this.level.GameMap.HeightInTiles) && (this.level.GameMap.MapTiles[i, j].Id == (ushort)MapTile.House)))
					{
						return true;
					}
				}
			}
			return false;
		}

		private float PassThrough(float knockback, Enemy enemy)
		{
			return knockback;
		}

		/// <summary>
		/// Reuses the first dead entry of the Splashes pool, which has MaxSplashes entries. If
		/// every entry is alive, nothing is added. animate selects smoke frames, otherwise blast
		/// frames. Position is offset by half the scaled texture size: a 64-pixel-wide frame at
		/// scale 1.0 moves X by 32. amin and amax bound a random value passed to Reset.
		/// </summary>
		private void AddSplash(Vector3 pos, bool animate, float amin, float amax)
		{
			Texture2D phaserSplash;
			for (int i = 0; i < MaxSplashes; i++)
			{
				if (!this.Splashes[i].IsAlive)
				{
					if (animate)
					{
						phaserSplash = this.SmokeFrames[GameUtilities.Rand.Next(0, 5)];
					}
					else
					{
						phaserSplash = this.BlastFrames[GameUtilities.Rand.Next(0, 5)];
					}
					float scale = GameUtilities.RandomFloat(0.8f, 1.2f);
					this.Splashes[i].Reset((int)pos.X + ((int)((phaserSplash.Width * scale) / 2f)), (int)pos.Y + ((int)((phaserSplash.Height * scale) / 2f)), 0f, GameUtilities.RandomFloat(amin, amax), MathHelper.ToRadians(GameUtilities.RandomRotationDegree()), phaserSplash, GameUtilities.RandomFloat(5.5f, 20f));
					return;
				}
			}
		}

		/// <summary>
		/// Places five enemies of a random special type, each with critter stats, with no
		/// isCountdownEnding check. A position is rerolled while it is within 2 units of another
		/// enemy, on a tile with any light, or within 90 units of houseCenter.
		/// </summary>
		private void SpawnInitialEnemies()
		{
			for (int i = 0; i < 5; i++)
			{
				int direction = GameUtilities.Rand.Next(0, 4);
				switch (direction)
				{
					case 0:
						this.spawnRect = this.level.GameMap.SouthSpawnRectReal;
						break;

					case 1:
						this.spawnRect = this.level.GameMap.WestSpawnRectReal;
						break;

					case 2:
						this.spawnRect = this.level.GameMap.SouthWestSpawnRectReal;
						break;

					case 3:
						this.spawnRect = this.level.GameMap.SouthEastSpawnRectReal;
						break;

					default:
						this.spawnRect = this.level.GameMap.EastSpawnRectReal;
						break;
				}
				int mapX = 0;
				int mapY = 0;
				do
				{
					// The 2D spawn point's Y becomes world Z. The tile coordinates are needed to
					// index LightValues in the loop condition.
					this.spawnPos2D = GameUtilities.RandomPosInBounds(this.spawnRect);
					this.spawnPos3D.X = this.spawnPos2D.X;
					this.spawnPos3D.Y = 0.1f;
					this.spawnPos3D.Z = this.spawnPos2D.Y;
					this.ConvertPosToMapTile(this.spawnPos3D, ref mapX, ref mapY);
				}
				while ((this.IsEnemyInRange(this.spawnPos2D, 2f) || (this.level.GameMap.LightValues[mapX, mapY] > 0f)) || (Vector3.Distance(this.houseCenter, this.spawnPos3D) < 90f));
				Enemy playerEnemy = new Enemy(GameAssets.GetRandomSpecialEnemyType(), this.spawnPos3D, this.level, TileSize, this.enemies, this.houseCenter);
				this.ApplyCritterStats(ref playerEnemy);
				playerEnemy.OnDying += new RendaTro.GameEvent(this.event_EnemyOnDying);
				playerEnemy.OnShoot += new RendaTro.GameEvent(this.event_EnemyOnShoot);
				this.enemies.Add(playerEnemy);
			}
		}

		/// <summary>
		/// Offsets the given point once more by RandomPosAroundPoint and applies event attributes.
		/// It returns the enemy without adding it: AddEnemyNear adds it to enemies, and the death
		/// handler adds it to spawnedSplitEnemies.
		/// </summary>
		private Enemy CreateEventZombieNear(int enemyId, Vector3 spawnEnemyPos)
		{
			this.randomPos = GameUtilities.RandomPosAroundPoint(spawnEnemyPos, 5f);
			this.spawnPos3D.X = this.randomPos.X;
			this.spawnPos3D.Y = 0.1f;
			this.spawnPos3D.Z = this.randomPos.Z;
			Enemy playerEnemy = new Enemy(GameAssets.EnemyTypesById[enemyId], this.spawnPos3D, this.level, TileSize, this.enemies, this.houseCenter);
			playerEnemy.OnDying += new RendaTro.GameEvent(this.event_EnemyOnDying);
			playerEnemy.OnShoot += new RendaTro.GameEvent(this.event_EnemyOnShoot);
			this.SetEnemyEventZombieAttributes(ref playerEnemy);
			return playerEnemy;
		}

		/// <summary>
		/// Adds nothing while isCountdownEnding is set.
		/// </summary>
		private void AddEnemyNear(int enemyTypeId, Vector3 spawnEnemyPos)
		{
			if (!this.isCountdownEnding)
			{
				this.enemies.Add(this.CreateEventZombieNear(enemyTypeId, spawnEnemyPos));
			}
		}

		/// <summary>
		/// Same placement as CreateEventZombieNear, but applies critter stats and adds the enemy
		/// directly, again only while the countdown is not ending.
		/// </summary>
		private void SpawnCritterNear(int enemyId, Vector3 spawnEnemyPos)
		{
			if (!this.isCountdownEnding)
			{
				this.randomPos = GameUtilities.RandomPosAroundPoint(spawnEnemyPos, 5f);
				this.spawnPos3D.X = this.randomPos.X;
				this.spawnPos3D.Y = 0.1f;
				this.spawnPos3D.Z = this.randomPos.Z;
				Enemy playerEnemy = new Enemy(GameAssets.EnemyTypesById[enemyId], this.spawnPos3D, this.level, TileSize, this.enemies, this.houseCenter);
				playerEnemy.OnDying += new RendaTro.GameEvent(this.event_EnemyOnDying);
				playerEnemy.OnShoot += new RendaTro.GameEvent(this.event_EnemyOnShoot);
				this.ApplyCritterStats(ref playerEnemy);
				this.enemies.Add(playerEnemy);
			}
		}

		private void SpawnRandomEnemy(int enemyId)
		{
			if (!this.isCountdownEnding)
			{
				// Casts a random index straight to SpawnDirection, covering the first five enum
				// values.
				SpawnDirection spawnDir = (SpawnDirection)GameUtilities.Rand.Next(0, 5);
				this.SpawnEliteFromDirection(enemyId, spawnDir);
			}
		}

		/// <summary>
		/// Elite spawns reroll while another enemy is within 1 unit. The 90-unit house distance
		/// rule is skipped for Middle, so a Middle elite may appear close to the house. The enemy
		/// holds no direction slot and starts following a random player right away.
		/// </summary>
		private void SpawnEliteFromDirection(int enemyId, SpawnDirection spawnDir)
		{
			if (!this.isCountdownEnding)
			{
				this.spawnRect = this.level.GameMap.GetSpawnRectRealForSpawnDir(spawnDir);
				do
				{
					this.spawnPos2D = GameUtilities.RandomPosInBounds(this.spawnRect);
					this.spawnPos3D.X = this.spawnPos2D.X;
					this.spawnPos3D.Y = 0.1f;
					this.spawnPos3D.Z = this.spawnPos2D.Y;
					this.ConvertPosToMapTile(this.spawnPos3D);
				}
				while ((this.IsEnemyInRange(this.spawnPos3D, 1f) || ((spawnDir != SpawnDirection.Middle) && (Vector3.Distance(this.houseCenter, this.spawnPos3D) < 90f))));
				Enemy playerEnemy = new Enemy(GameAssets.EnemyTypesById[enemyId], this.spawnPos3D, this.level, TileSize, this.enemies, this.houseCenter);
				playerEnemy.SpawnDirection = SpawnDirection.NotAvailable;
				this.ApplyEliteStats(ref playerEnemy);
				playerEnemy.OnDying += new RendaTro.GameEvent(this.event_EnemyOnDying);
				playerEnemy.OnShoot += new RendaTro.GameEvent(this.event_EnemyOnShoot);
				playerEnemy.TriggerFollowPlayer(this.playerTeam.GetRandomPlayer());
				this.enemies.Add(playerEnemy);
			}
		}

		/// <summary>
		/// Has no isCountdownEnding check, and always keeps the 90-unit house distance, even for
		/// Middle.
		/// </summary>
		private void SpawnStationaryFromDirection(int enemyId, SpawnDirection spawnDir)
		{
			this.spawnRect = this.level.GameMap.GetSpawnRectRealForSpawnDir(spawnDir);
			do
			{
				this.spawnPos2D = GameUtilities.RandomPosInBounds(this.spawnRect);
				this.spawnPos3D.X = this.spawnPos2D.X;
				this.spawnPos3D.Y = 0.1f;
				this.spawnPos3D.Z = this.spawnPos2D.Y;
				this.ConvertPosToMapTile(this.spawnPos3D);
			}
			while (this.IsEnemyInRange(this.spawnPos3D, 1f) || (Vector3.Distance(this.houseCenter, this.spawnPos3D) < 90f));
			Enemy playerEnemy = new Enemy(GameAssets.EnemyTypesById[enemyId], this.spawnPos3D, this.level, TileSize, this.enemies, this.houseCenter);
			playerEnemy.SpawnDirection = SpawnDirection.NotAvailable;
			this.ApplyStationaryStats(ref playerEnemy);
			playerEnemy.OnDying += new RendaTro.GameEvent(this.event_EnemyOnDying);
			playerEnemy.OnShoot += new RendaTro.GameEvent(this.event_EnemyOnShoot);
			this.enemies.Add(playerEnemy);
		}

		/// <summary>
		/// Needs 2 units of spacing from other enemies. SpawnDirection is stored so that the death
		/// handler can decrement CurrentDay_UsedEnemySlots for it.
		/// </summary>
		private void SpawnZombieFromDirection(int enemyId, SpawnDirection spawnDir)
		{
			if (!this.isCountdownEnding)
			{
				this.spawnRect = this.level.GameMap.GetSpawnRectRealForSpawnDir(spawnDir);
				do
				{
					this.spawnPos2D = GameUtilities.RandomPosInBounds(this.spawnRect);
					this.spawnPos3D.X = this.spawnPos2D.X;
					this.spawnPos3D.Y = 0.1f;
					this.spawnPos3D.Z = this.spawnPos2D.Y;
					this.ConvertPosToMapTile(this.spawnPos3D);
				}
				while (this.IsEnemyInRange(this.spawnPos3D, 2f) || ((spawnDir != SpawnDirection.Middle) && (Vector3.Distance(this.houseCenter, this.spawnPos3D) < 90f)));
				Enemy playerEnemy = new Enemy(GameAssets.EnemyTypesById[enemyId], this.spawnPos3D, this.level, TileSize, this.enemies, this.houseCenter);
				this.ApplyZombieStats(ref playerEnemy);
				playerEnemy.OnDying += new RendaTro.GameEvent(this.event_EnemyOnDying);
				playerEnemy.OnShoot += new RendaTro.GameEvent(this.event_EnemyOnShoot);
				playerEnemy.SpawnDirection = spawnDir;
				this.enemies.Add(playerEnemy);
			}
		}

		/// <summary>
		/// Only Hard and Easy overwrite the base zombie fields; any other difficulty keeps whatever
		/// values they already hold. These fields persist, and ApplyStationaryStats reads them too.
		/// Health is the base ±10 percent, truncated, then multiplied by the type, level and team
		/// factors. Example: a roll of 600 with factors 1.5, 1 and 1 gives 900.
		/// </summary>
		private void ApplyZombieStats(ref Enemy enemy)
		{
			if (this.level.LevelDifficulty == RendaTro.GameModel.LevelDifficulty.Hard)
			{
				this.baseZombieHealth = 650;
				this.baseZombieMinDamage = 15;
				this.baseZombieMaxDamage = 20;
				this.baseZombieSpeed = 2f;
				this.baseZombieAggroRange = 50f;
				this.baseZombieCoolDown = 1f;
			}
			else if (this.level.LevelDifficulty == RendaTro.GameModel.LevelDifficulty.Easy)
			{
				this.baseZombieHealth = 225;
				this.baseZombieMinDamage = 5;
				this.baseZombieMaxDamage = 10;
				this.baseZombieSpeed = 2f;
				this.baseZombieAggroRange = 50f;
				this.baseZombieCoolDown = 1f;
			}
			enemy.MaxHealth = (int)(enemy.EnemyType.HitpointsFactor * (((int)GameUtilities.RandomFloat(this.baseZombieHealth - (this.baseZombieHealth * 0.1f), this.baseZombieHealth + (this.baseZombieHealth * 0.1f))) * this.level.LevelBasicZombieHealthFactor) * this.playerTeam.DifficultyBasicFactor);
			enemy.SetHealth(enemy.MaxHealth);
			enemy.AttackCoolDownGen = GameUtilities.RandomFloat(this.baseZombieCoolDown - (this.baseZombieCoolDown * 0.2f), this.baseZombieCoolDown + (this.baseZombieCoolDown * 0.2f));
			GameUtilities.Rand.Next(0, MaxSplashes);
			enemy.MinBrains = 1;
			enemy.MaxBrains = 2;
			enemy.MinFlies = 0;
			enemy.MaxFlies = 0;
			enemy.MinMaggots = 0;
			enemy.MaxMaggots = 1;
			enemy.DropChancePowerUp = 0;
			enemy.DropChanceNewGun = 5;
			enemy.DropChanceMoney = 5;
			enemy.DropChanceHealth = 0;
			enemy.DropChanceAmmo = 10;
			// Aggro range varies by ±40 percent, so a base of 50 gives 30 to 70.
			enemy.AggroRange = GameUtilities.RandomFloat(this.baseZombieAggroRange - (this.baseZombieAggroRange * 0.4f), this.baseZombieAggroRange + (this.baseZombieAggroRange * 0.4f));
			enemy.WalkSpeed = (enemy.EnemyType.WalkSpeedFactor * GameUtilities.RandomFloat(this.baseZombieSpeed - (this.baseZombieSpeed * 0.1f), this.baseZombieSpeed + (this.baseZombieSpeed * 0.1f))) * this.level.LevelBasicZombieSpeedFactor;
			enemy.WalkSpeed += GameUtilities.RandomFloat(0f, 2f);
			// The chance of a ×2.8 speed boost grows with the day. Day 5 gives a limit of 15, and
			// day 30 gives 40, which is capped to 35. The roll is drawn up to MaxSplashes.
			int dayLimit = this.level.CurrentDay + 10;
			if (dayLimit > 35)
			{
				dayLimit = 35;
			}
			if (GameUtilities.Rand.Next(0, MaxSplashes) <= dayLimit)
			{
				enemy.WalkSpeed *= 2.8f;
			}
			// The 20 cap is applied after the boost. Example: 3.0 × 2.8 = 8.4 stays, while 9 × 2.8
			// = 25.2 is cut to 20.
			if (enemy.WalkSpeed > 20f)
			{
				enemy.WalkSpeed = 20f;
			}
			enemy.MinDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseZombieMinDamage) * this.level.LevelBasicZombieDamageFactor);
			enemy.MaxDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseZombieMaxDamage) * this.level.LevelBasicZombieDamageFactor);
			enemy.IWillAttackOnlyHouse = GameUtilities.RandomBool5050;
		}

		/// <summary>
		/// Non-event categories scale base event health by LevelBasicEventHealthFactor. EventEnemey
		/// types use a day multiplier instead: 1 up to day 20, 2 for days 21 to 30, and 3 after
		/// that. Example: a roll of 400 on day 25 with unit factors gives 800.
		/// </summary>
		public void SetEnemyEventZombieAttributes(ref Enemy enemy)
		{
			if (enemy.EnemyType.Category != EnemyClass.EventEnemey)
			{
				enemy.MaxHealth = (int)(enemy.EnemyType.HitpointsFactor * (((int)GameUtilities.RandomFloat(this.baseEventHealth - (this.baseEventHealth * 0.1f), this.baseEventHealth + (this.baseEventHealth * 0.1f))) * this.level.LevelBasicEventHealthFactor) * this.playerTeam.DifficultyBasicFactor);
			}
			else
			{
				int levelFactor = 1;
				if (this.level.CurrentDay > 30)
				{
					levelFactor = 3;
				}
				else if (this.level.CurrentDay > 20)
				{
					levelFactor = 2;
				}
				enemy.MaxHealth = (int)(enemy.EnemyType.HitpointsFactor * (((int)GameUtilities.RandomFloat(this.baseEventHealth - (this.baseEventHealth * 0.1f), this.baseEventHealth + (this.baseEventHealth * 0.1f))) * this.playerTeam.DifficultyBasicFactor) * levelFactor);
			}
			enemy.SetHealthToMaxHealth();
			enemy.AttackCoolDownGen = GameUtilities.RandomFloat(this.baseEventCoolDown - (this.baseEventCoolDown * 0.2f), this.baseEventCoolDown + (this.baseEventCoolDown * 0.2f));
			// Loot bounds come from the type factors, with maximums doubled, so a MaxBrainsFactor
			// of 1.5 gives 3. Drop chances turn factors into percentages, so 0.25 becomes 25.
			enemy.MinBrains = (int)(enemy.EnemyType.MinBrainsFactor * 1f);
			enemy.MaxBrains = (int)(enemy.EnemyType.MaxBrainsFactor * 2f);
			enemy.MinFlies = (int)(enemy.EnemyType.MinFliesFactor * 1f);
			enemy.MaxFlies = (int)(enemy.EnemyType.MaxFliesFactor * 2f);
			enemy.MinMaggots = (int)(enemy.EnemyType.MinMaggotFactor * 1f);
			enemy.MaxMaggots = (int)(enemy.EnemyType.MaxMaggotFactor * 2f);
			enemy.DropChancePowerUp = (int)(enemy.EnemyType.DropChancePowerUpFactor * 100f);
			enemy.DropChanceNewGun = (int)(enemy.EnemyType.DropChanceNewGunFactor * 100f);
			enemy.DropChanceMoney = (int)(enemy.EnemyType.DropChanceMoneyFactor * 100f);
			enemy.DropChanceHealth = (int)(enemy.EnemyType.DropChanceHealthFactor * 100f);
			enemy.DropChanceAmmo = (int)(enemy.EnemyType.DropChanceAmmoFactor * 100f);
			enemy.AggroRange = enemy.EnemyType.AggroRangeFactor * GameUtilities.RandomFloat(this.baseEventAggroRange - (this.baseEventAggroRange * 0.4f), this.baseEventAggroRange + (this.baseEventAggroRange * 0.4f));
			enemy.WalkSpeed = (enemy.EnemyType.WalkSpeedFactor * GameUtilities.RandomFloat(this.baseEventSpeed - (this.baseEventSpeed * 0.1f), this.baseEventSpeed + (this.baseEventSpeed * 0.1f))) * this.level.LevelBasicEventSpeedFactor;
			enemy.WalkSpeed += GameUtilities.RandomFloat(0f, 2f);
			// Event walk speed, including the random bonus of up to 2, is capped at 30.
			if (enemy.WalkSpeed > 30f)
			{
				enemy.WalkSpeed = 30f;
			}
			enemy.MinDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseEventMinDamage) * this.level.LevelBasicEventDamageFactor);
			enemy.MaxDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseEventMaxDamage) * this.level.LevelBasicEventDamageFactor);
		}

		/// <summary>
		/// Stationary enemies use the base zombie health scaled by the event health factor and
		/// never walk. Power-up and ammo drop chances are set to MaxSplashes, and the new-gun
		/// chance is set to 50.
		/// </summary>
		private void ApplyStationaryStats(ref Enemy enemy)
		{
			enemy.MaxHealth = (int)(enemy.EnemyType.HitpointsFactor * (((int)GameUtilities.RandomFloat(this.baseZombieHealth - (this.baseZombieHealth * 0.1f), this.baseZombieHealth + (this.baseZombieHealth * 0.1f))) * this.level.LevelBasicEventHealthFactor) * this.playerTeam.DifficultyBasicFactor);
			enemy.SetHealth(enemy.MaxHealth);
			enemy.AttackCoolDownGen = GameUtilities.RandomFloat(this.baseZombieCoolDown - (this.baseZombieCoolDown * 0.2f), this.baseZombieCoolDown + (this.baseZombieCoolDown * 0.2f));
			GameUtilities.Rand.Next(0, MaxSplashes);
			enemy.MinBrains = 1;
			enemy.MaxBrains = 2;
			enemy.MinFlies = 0;
			enemy.MaxFlies = 0;
			enemy.MinMaggots = 0;
			enemy.MaxMaggots = 0;
			enemy.DropChancePowerUp = MaxSplashes;
			enemy.DropChanceNewGun = 50;
			enemy.DropChanceMoney = 0;
			enemy.DropChanceHealth = 0;
			enemy.DropChanceAmmo = MaxSplashes;
			enemy.AggroRange = GameUtilities.RandomFloat(this.baseZombieAggroRange - (this.baseZombieAggroRange * 0.4f), this.baseZombieAggroRange + (this.baseZombieAggroRange * 0.4f));
			enemy.WalkSpeed = 0f;
			enemy.MinDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseZombieMinDamage) * this.level.LevelBasicZombieDamageFactor);
			enemy.MaxDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseZombieMaxDamage) * this.level.LevelBasicZombieDamageFactor);
		}

		/// <summary>
		/// Critters drop no loot and have every drop chance at zero. Health uses
		/// DifficultyCritterFactor, and speed is capped at 22.
		/// </summary>
		private void ApplyCritterStats(ref Enemy enemy)
		{
			enemy.MaxHealth = (int)(enemy.EnemyType.HitpointsFactor * (((int)GameUtilities.RandomFloat(this.baseCritterHealth - (this.baseCritterHealth * 0.1f), this.baseCritterHealth + (this.baseCritterHealth * 0.1f))) * this.level.LevelBasicCritterHealthFactor) * this.playerTeam.DifficultyCritterFactor);
			enemy.SetHealthToMaxHealth();
			enemy.AttackCoolDownGen = GameUtilities.RandomFloat(this.baseCritterCoolDown - (this.baseCritterCoolDown * 0.2f), this.baseCritterCoolDown + (this.baseCritterCoolDown * 0.2f));
			enemy.MinBrains = 0;
			enemy.MaxBrains = 0;
			enemy.MinFlies = 0;
			enemy.MaxFlies = 0;
			enemy.MinMaggots = 0;
			enemy.MaxMaggots = 0;
			enemy.DropChancePowerUp = 0;
			enemy.DropChanceNewGun = 0;
			enemy.DropChanceMoney = 0;
			enemy.DropChanceHealth = 0;
			enemy.DropChanceAmmo = 0;
			enemy.AggroRange = GameUtilities.RandomFloat(this.baseCritterAggroRange - (this.baseCritterAggroRange * 0.4f), this.baseCritterAggroRange + (this.baseCritterAggroRange * 0.4f));
			enemy.WalkSpeed = (enemy.EnemyType.WalkSpeedFactor * GameUtilities.RandomFloat(this.baseCritterSpeed - (this.baseCritterSpeed * 0.1f), this.baseCritterSpeed + (this.baseCritterSpeed * 0.1f))) * this.level.LevelBasicCritterSpeedFactor;
			enemy.WalkSpeed += GameUtilities.RandomFloat(0f, 2f);
			if (enemy.WalkSpeed > 22f)
			{
				enemy.WalkSpeed = 22f;
			}
			enemy.MinDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseCritterMinDamage) * this.level.LevelBasicCritterDamageFactor);
			enemy.MaxDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseCritterMaxDamage) * this.level.LevelBasicCritterDamageFactor);
		}

		private void ApplyEliteStats(ref Enemy enemy)
		{
			// Half the event health factor, truncated, with a floor of 1. For example, 3.0 gives
			// 1, 5.0 gives 2, and 0.8 gives 0, which is raised to 1.
			int eliteFactor = (int)(this.level.LevelBasicEventHealthFactor / 2f);
			if (eliteFactor < 1)
			{
				eliteFactor = 1;
			}
			enemy.MaxHealth = (int)(enemy.EnemyType.HitpointsFactor * (((int)GameUtilities.RandomFloat(this.baseEliteHealth - (this.baseEliteHealth * 0.1f), this.baseEliteHealth + (this.baseEliteHealth * 0.1f)) * eliteFactor) * this.playerTeam.DifficultyBasicFactor));
			enemy.SetHealthToMaxHealth();
			enemy.AttackCoolDownGen = GameUtilities.RandomFloat(this.baseEliteCoolDown - (this.baseEliteCoolDown * 0.2f), this.baseEliteCoolDown + (this.baseEliteCoolDown * 0.2f));
			// For type 0x6c after day 20, this writes JumpChance on the enemy's EnemyType object
			// rather than on the enemy itself.
			if ((enemy.EnemyType.Id == 0x6c) && (this.level.CurrentDay > 20))
			{
				enemy.EnemyType.JumpChance = 20;
			}
			enemy.MinBrains = 0;
			enemy.MaxBrains = 0;
			enemy.MinFlies = 0;
			enemy.MaxFlies = 0;
			enemy.MinMaggots = 0;
			enemy.MaxMaggots = 0;
			enemy.DropChancePowerUp = 0;
			enemy.DropChanceNewGun = 0;
			enemy.DropChanceMoney = 0;
			enemy.DropChanceHealth = 0;
			enemy.DropChanceAmmo = 0;
			enemy.AggroRange = GameUtilities.RandomFloat(this.baseEliteAggroRange - (this.baseEliteAggroRange * 0.4f), this.baseEliteAggroRange + (this.baseEliteAggroRange * 0.4f));
			enemy.WalkSpeed = (enemy.EnemyType.WalkSpeedFactor * GameUtilities.RandomFloat(this.baseEliteSpeed - (this.baseEliteSpeed * 0.1f), this.baseEliteSpeed + (this.baseEliteSpeed * 0.1f))) * this.level.LevelBasicEliteSpeedFactor;
			// Elites get at most 1 of random extra speed and have no speed cap.
			enemy.WalkSpeed += GameUtilities.RandomFloat(0f, 1f);
			enemy.MinDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseEliteMinDamage) * this.level.LevelBasicEliteDamageFactor);
			enemy.MaxDamage = (int)((enemy.EnemyType.AttackDamageFactor * this.baseEliteMaxDamage) * this.level.LevelBasicEliteDamageFactor);
		}

		/// <summary>
		/// Plays one of the hit sounds only when the first roll comes up 0, so a larger chance
		/// value makes the sounds rarer.
		/// </summary>
		public void ZombieHitSounds(int chance)
		{
			if (GameUtilities.Rand.Next(0, chance) == 0)
			{
				int rDomSound = GameUtilities.Rand.Next(1, 4);
				switch (rDomSound)
				{
					case 1:
						SoundPlayer.PlaySfx(RendaTro.GameModel.SfxType.ZombieHit1);
						return;

					case 2:
						SoundPlayer.PlaySfx(RendaTro.GameModel.SfxType.ZombieHit2);
						return;

					case 3:
						SoundPlayer.PlaySfx(RendaTro.GameModel.SfxType.ZombieHit3);
						return;

					case 4:
						SoundPlayer.PlaySfx(RendaTro.GameModel.SfxType.ZombieHit4);
						return;
				}
			}
		}

		public void ZombieKillSounds()
		{
		}


		/// <summary>
		/// World X and Z are negated, divided by TileSize and truncated toward zero to give tile x
		/// and y. With a TileSize of 10, X = −35 gives tile 3. Any coordinate between −TileSize and
		/// +TileSize maps to 0.
		/// </summary>
		public Point ConvertPosToMapTile(Vector3 pos)
		{
			return new Point((int)(-pos.X / TileSize), (int)(-pos.Z / TileSize));
		}

		/// <summary>
		/// The Vector2's Y is read as world Z, matching how the spawn code copies spawnPos2D.Y into
		/// spawnPos3D.Z.
		/// </summary>
		public Point ConvertPosToMapTile(Vector2 pos)
		{
			return new Point((int)(-pos.X / TileSize), (int)(-pos.Y / TileSize));
		}

		/// <summary>
		/// Same conversion, written into two ref ints. SpawnInitialEnemies uses these to index
		/// LightValues.
		/// </summary>
		public void ConvertPosToMapTile(Vector3 pos, ref int tx, ref int ty)
		{
			tx = (int)(-pos.X / TileSize);
			ty = (int)(-pos.Z / TileSize);
		}

		public void ConvertPosToMapTile(Vector3 pos, ref Point tilePos)
		{
			tilePos.X = (int)(-pos.X / TileSize);
			tilePos.Y = (int)(-pos.Z / TileSize);
		}

		/// <summary>
		/// Here y is the world Z coordinate, converted like the other overloads.
		/// </summary>
		public void ConvertPosToMapTile(float x, float y, ref Point tilePos)
		{
			tilePos.X = (int)(-x / TileSize);
			tilePos.Y = (int)(-y / TileSize);
		}

		public void ConvertPosToMapTile(Vector2 pos, ref Point tilePos)
		{
			tilePos.X = (int)(-pos.X / TileSize);
			tilePos.Y = (int)(-pos.Y / TileSize);
		}
	}
}
