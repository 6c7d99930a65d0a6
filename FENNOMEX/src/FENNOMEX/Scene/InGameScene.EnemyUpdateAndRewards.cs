/*
 * Runs the per-frame enemy simulation for the in-game scene, hands out rewards for kills, unlocks
 * new areas and characters by day, and picks spawn positions. UpdateEnemies works in passes over
 * the shared enemies list: level-end burning and removal when not fighting, then status particles,
 * child spawning and building-triggered explosions, then collecting dead enemies into deadEnemies,
 * and finally each enemy's own Update and the once-per-second spawning tick. Several scene fields
 * are scratch state reused across these methods, such as tempPosition and effectPosition. Timers
 * such as splatterTimer and fightTickTimer count down by frame time and are refilled when they
 * expire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FENNOMEX.Gfx;
using FENNOMEX.Gfx.ParticleEx;
using RendaTro;
using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : GameSceneBase
    {
        /// <summary>
        /// Frame update for all enemies; time is the elapsed frame time, and every timer below
        /// counts down by it. Dead enemies are added to deadEnemies here but are not taken out of
        /// enemies in this method.
        /// </summary>
        private void UpdateEnemies(float time)
        {
            // Returning early while paused freezes every timer in this method as well as all enemy
            // updates.
            if (isPaused) return;

            splatterTimer -= time;

            // Level-end phase: runs whenever the scene is out of the fight state or its countdown
            // is ending, and burns down every enemy that is still alive.
            if (gameStatus != InGameStatus.FightStatus || isCountdownEnding)
            {
                for (int i = 0; i < enemies.Count; i++)
                {
                    Enemy e = enemies[i];
                    if (!e.IsDying && !e.IsDead)
                    {
                        e.LevelEndBurningTimer -= time;
                        // Emits one fire particle per enemy every 0.1 to 0.2 seconds, with the
                        // interval re-rolled after each particle.
                        if (e.LevelEndBurningTimer < 0)
                        {                            
                            tempPosition = e.DrawPosition;
                            tempPosition.X += GameUtilities.RandomFloat(-1.1F, 1.1F);
                            tempPosition.Y += GameUtilities.RandomFloat(-0.3F, 3.1F);
                            mSmokeFirePoisonParticleSystem.AddNewFireParticle(tempPosition);
                            e.LevelEndBurningTimer = GameUtilities.RandomFloat(0.1F, 0.2F);                        
                        }

                        // Health is sampled before the burn damage so the code can tell whether
                        // this frame's damage is the one that killed the enemy.
                        float oldHealth = e.CurrentHealth;

                        // Enemies outside the map bounds or on a tile with no light are queued and
                        // then handed to deadEnemies below. The bounds checks come first, so the
                        // LightValues index is only read for on-map tiles.
                        if (e.MapTilePositionX < 0 || e.MapTilePositionY < 0 || 
                            e.MapTilePositionX >= level.GameMap.WidthInTiles || e.MapTilePositionY >= level.GameMap.HeightInTiles
                            || level.GameMap.LightValues[e.MapTilePositionX, e.MapTilePositionY] <= 0)
                            enemiesToRemove2.Add(e);

                        e.DoFireEndLevelDamage(time);
                        // Only the frame where health crosses from positive to zero or below
                        // counts. That frame plays a kill sound with a 1 in 40 chance.
                        if (oldHealth > 0 && e.CurrentHealth <= 0)
                        {
                            if (GameUtilities.Rand.Next(0, 40) == 0)
                                ZombieKillSounds();
                        }
                    }
                }

                foreach (Enemy e in enemiesToRemove2)
                    deadEnemies.Add(e);

            }

            // Effects pass, run every unpaused frame in any game state. Most effects here are
            // gated on the light of the enemy's tile, so enemies in darkness show no particles.
            for (int i = 0; i < enemies.Count; i++)
            {                   
                Enemy e = enemies[i];

                float lightValue = 0;

                // Casting IdleSound to int and comparing with -1 filters out types with no idle
                // sound. IdleSoundChance works as a percentage: with a chance of 25, only rolls 0
                // to 24 out of 0 to 99 pass. The tile must also be brighter than 0.6.
                if ((int)e.EnemyType.IdleSound != -1 && e.IdleSoundTimer <= 0 &&
                    e.EnemyType.IdleSoundChance > GameUtilities.Rand.Next(0, 100) &&
                    level.GameMap.GetSafeLightValueAt(e.MapTilePositionX, e.MapTilePositionY) > 0.6F)
                {
                    // Outside the fight state the cue is skipped, but the timer is still refilled
                    // below, so the roll is used up silently.
                    if (this.CurrentGameStatus == Scene.InGameStatus.FightStatus)
                        SoundPlayer.PlayCue(e.EnemyType.IdleSound);
                    e.IdleSoundTimer = e.EnemyType.IdleSoundNextChanceTime;
                }

                // lightValue stays 0 for enemies off the map, which switches off every light-gated
                // effect below for them.
                if (e.MapTilePositionX >= 0 && e.MapTilePositionY >= 0 &&
                    e.MapTilePositionX < level.GameMap.WidthInTiles && e.MapTilePositionY < level.GameMap.HeightInTiles)                    
                    lightValue = level.GameMap.LightValues[e.MapTilePositionX, e.MapTilePositionY];
                
                // All enemies flagged IsCrap share one splatterTimer. It is only refilled at the
                // end of the method, so on the frame it expires every such enemy on a tile
                // brighter than 0.3 splashes at once.
                if (e.IsCrap && splatterTimer <= 0 && lightValue > 0.3F)
                {
                    // ScaleValue(5) sets the splash particle count, so it can differ from a
                    // literal 5.
                    int max = MainGame.ScaleValue(5);
                    for (int c = 0; c < max; c++)
                    {
                        effectPosition.X = e.DrawPosition.X + GameUtilities.RandomFloat(-2, 2);
                        effectPosition.Y = 1;
                        effectPosition.Z = e.DrawPosition.Z + GameUtilities.RandomFloat(-1, -4);
                        mFastSplashParticleSystem.AddNewStandardSplashSmallParticle(effectPosition, new Vector3(GameUtilities.RandomFloat(-0.2F, 0.2F), GameUtilities.RandomFloat(0.2F, 0.4F), GameUtilities.RandomFloat(-0.1F, -0.2F)));
                    }
                    // A ground splatter is added with a 50 percent chance on top of the splash.
                    if (GameUtilities.Rand.Next(0, 2) == 0)
                        AddGroundSplatterAt(e.DrawPosition.X, e.DrawPosition.Z, e);
                }

                // Frozen particles are paced by FrozenNextDamageTimer, which is refilled with the
                // same NewCrapSplatterTime interval used for splatter.
                if (e.IsFrozenTime > 0 && lightValue > 0.3F && e.FrozenNextDamageTimer <= 0)
                {
                    effectPosition.X = e.DrawPosition.X + GameUtilities.RandomFloat(-2, 2);
                    effectPosition.Y = 1;
                    effectPosition.Z = e.DrawPosition.Z + GameUtilities.RandomFloat(-1, -4);
                    mQuickStatusParticleSystem.AddNewFrozenParticle(effectPosition);
                    e.FrozenNextDamageTimer = NewCrapSplatterTime;
                }

                // Poison splatter particles repeat at most every 0.8 seconds per enemy, and only
                // on tiles brighter than 0.3.
                if (e.IsPoisonTime > 0 && lightValue > 0.3F && e.PoisonNextDamageTimer <= 0)
                {
                    effectPosition.X = e.DrawPosition.X + GameUtilities.RandomFloat(-2, 2);
                    effectPosition.Y = 1;
                    effectPosition.Z = e.DrawPosition.Z + GameUtilities.RandomFloat(-1, -4);
                    mSlowSplatterParticleSystem.AddNewPoisonSplatterParticle(effectPosition);
                    e.PoisonNextDamageTimer = 0.8F;
                }

                // Burning enemies are skipped once dying or dead, so flame damage cannot land on
                // an enemy already marked for removal.
                if (e.BurningTime > 0 && e.BurningNextDamageTimer <= 0 && !e.IsDying && !e.IsDead)
                {
                    if (lightValue > 0)
                    {
                        tempPosition = e.DrawPosition;
                        tempPosition.X += GameUtilities.RandomFloat(-1.1F, 1.1F);
                        tempPosition.Y += GameUtilities.RandomFloat(2.5F, 7.5F);
                        mSmokeFirePoisonParticleSystem.AddNewFireParticle(tempPosition);
                    }

                    // Flame damage depends on BurningTime and the timer checks only; the light
                    // test above gates just the fire particle, so an enemy on a dark tile still
                    // takes flame damage here.
                    e.DoFlameDamage(time);
                }

                // Disoriented particles appear at most every 0.4 seconds per enemy, above its head
                // (Y offset 5.3 to 9.1).
                if (e.DisorientedTime > 0 && e.DisorientedTime > 0 && e.DisorientedNextDamageTimer <= 0 && lightValue > 0.3F)
                {
                    tempPosition = e.DrawPosition;
                    tempPosition.X += GameUtilities.RandomFloat(-1.1F, 1.1F);
                    tempPosition.Y += GameUtilities.RandomFloat(5.3F, 9.1F);
                    mQuickStatusParticleSystem.AddNewDisorientedParticle(tempPosition);
                    e.DisorientedNextDamageTimer = 0.4F;
                }

                // && binds tighter than ||, so this holds either while digging on a tile brighter
                // than 0.1, or while digging at any light for enemy type 31.
                if (e.IsDiggingOutOfEarthTimer > 0 && lightValue > 0.1F || e.IsDiggingOutOfEarthTimer > 0 && e.EnemyType.Id == 31)
                {
                    // Dirt particles are thrown with a 1 in 5 chance per frame to keep the stream
                    // sparse.
                    if (GameUtilities.Rand.Next(0, 5) == 0)
                    {
                        tempPosition = e.DrawPosition;
                        tempPosition.X += GameUtilities.RandomFloat(-3.1F, 3.1F);
                        tempPosition.Y += GameUtilities.RandomFloat(0, 2);
                        tempPosition.Z += GameUtilities.RandomFloat(-3.1F, 3.1F);
                        mFastSplashParticleSystem.AddNewGroundParticle(tempPosition, new Vector3(GameUtilities.RandomFloat(-0.2F, 0.2F), GameUtilities.RandomFloat(2, 5), GameUtilities.RandomFloat(-0.04F, -0.12F)));
                    }
                }

                // The timer counts down even when CanSpawnOtherEnemy is false. If the flag later
                // turns true with the timer already negative, the first check runs on that frame.
                e.SpawnOtherEnemyTimer -= time;
                if (e.CanSpawnOtherEnemy && e.SpawnOtherEnemyTimer <= 0)
                {
                    // SpawnChancePerSec is a percentage rolled at most once per second. Whether or
                    // not the roll succeeds, the timer is set back to 1 second. The child appears
                    // at ground level within 5 units on X and Z.
                    if (GameUtilities.Rand.Next(0, 100) < e.EnemyType.SpawnChancePerSec)
                    {
                        tempPosition.X = e.DrawPosition.X + GameUtilities.RandomFloat(-5, 5);
                        tempPosition.Y = 0.0f;
                        tempPosition.Z = e.DrawPosition.Z + GameUtilities.RandomFloat(-5, 5);
                        SpawnCritterNear(e.GetSpawnOtherEnemyId, tempPosition);
                    }
                    e.SpawnOtherEnemyTimer = 1;
                }

                // Enemies with an ExplodeNearBuildingRange check for nearby trigger tiles once per
                // second, and only after they finish digging out of the earth.
                if (e.EnemyType.ExplodeNearBuildingRange > 0 && e.IsDiggingOutOfEarthTimer <= 0)
                {
                    if (e.CheckExplodeNearBuildingTimer <= 0)
                    {
                        e.CheckExplodeNearBuildingTimer = 1;
                        // The range is divided by 10 and truncated to get a tile radius. xstart to
                        // ystart bounds the X loop and xend to yend bounds the Y loop. Example:
                        // range 35 gives radius 3, so at tile (10, 20) the box is X 7 to 13 and Y
                        // 17 to 23.
                        int xstart = e.MapTilePositionX - (int)(e.EnemyType.ExplodeNearBuildingRange / 10);
                        int ystart = e.MapTilePositionX + (int)(e.EnemyType.ExplodeNearBuildingRange / 10);
                        int xend = e.MapTilePositionY - (int)(e.EnemyType.ExplodeNearBuildingRange / 10);
                        int yend = e.MapTilePositionY + (int)(e.EnemyType.ExplodeNearBuildingRange / 10);

                        // Each bound is clamped on the side that can leave the map: starts at 0
                        // and ends at the last tile. This keeps the MapTiles index in range for
                        // enemies near an edge.
                        if (xstart < 0) xstart = 0;
                        if (ystart >= level.GameMap.WidthInTiles) ystart = level.GameMap.WidthInTiles - 1;
                        if (xend < 0) xend = 0;
                        if (yend >= level.GameMap.HeightInTiles) yend = level.GameMap.HeightInTiles - 1;

                        for (int x = xstart; x <= ystart; x++)
                            for (int y = xend; y <= yend; y++)
                            {
                                // The kill and the three fire-explosion particles run once for
                                // each trigger tile inside the box, not once per enemy.
                                if (level.GameMap.MapTiles[x, y].CanTriggerExplosion)
                                {
                                    e.IsForceExploding = true;
                                    e.DoDamageKill(null);
                                    int max = 3;
                                    for (int c = 0; c < max; c++)
                                    {
                                        tempPosition.X = e.DrawPosition.X + GameUtilities.RandomFloat(-9, 9);
                                        tempPosition.Y = e.DrawPosition.Y + GameUtilities.RandomFloat(0, 5);
                                        tempPosition.Z = e.DrawPosition.Z + GameUtilities.RandomFloat(-9, 9);
                                        mSmokeFirePoisonParticleSystem.ShootOutNewFireExplosionParticle(tempPosition, new Vector3(0, GameUtilities.RandomFloat(0.05F, 0.1F), 0));
                                    }
                                }
                            }
                    }
                    else
                    {
                        e.CheckExplodeNearBuildingTimer -= time;
                    }
                }

            }

            // Collection pass: each enemy marked IsDead this frame is counted and moved to
            // deadEnemies. TankBoss enemies are left out of the killed-enemies count.
            List<Enemy> newlyDead = new List<Enemy>(30);

            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i].IsDead)
                {
                    if (enemies[i].EnemyType.Category != EnemyClass.TankBoss)
                        level.AddKilledEnemies(1, enemies[i].KilledByPlayer);

                    newlyDead.Add(enemies[i]);
                }
            }
                                                
            foreach (Enemy e in newlyDead)
            {
                // Every dead enemy leaves a ground splatter, in any game state.
                AddGroundSplatterAt(e.DrawPosition.X, e.DrawPosition.Z, e);

                if (gameStatus == InGameStatus.FightStatus)
                {
                    // Maggots and flies spawn only during the fight state. Rand.Next's upper bound
                    // is exclusive, so the +1 makes MaxMaggots reachable. With Min 0 and Max 2,
                    // the amount is 0, 1 or 2.
                    if (e.MaxMaggots > 0)
                    {
                        int amount = GameUtilities.Rand.Next(e.MinMaggots, e.MaxMaggots + 1);
                        if (amount > 0)
                        {
                            for (int x = 0; x < amount; x++)
                            {
                                // Each maggot picks critter type 4 or 9 with equal chance.
                                if (GameUtilities.Rand.Next(0, 2) == 0)
                                    SpawnCritterNear(4, e.DrawPosition);
                                else
                                    SpawnCritterNear(9, e.DrawPosition);                            
                            }
                        }
                    }
                    // Flies use the same inclusive range rule with critter type 6.
                    if (e.MaxFlies > 0)
                    {
                        int amount = GameUtilities.Rand.Next(e.MinFlies, e.MaxFlies + 1);
                        if (amount > 0)
                        {
                            for (int x = 0; x < amount; x++)
                                SpawnCritterNear(6, e.DrawPosition);
                        }
                    }
                }

                deadEnemies.Add(e);
            }
            newlyDead.Clear();

            // Each enemy runs its own update last, after the effects and death collection above
            // have read its state for this frame.
            for (int index = 0; index < enemies.Count; index++)
            {
                Enemy e = enemies[index];

                e.Update(playerTeam, level, time);

                // Enemy types 202 to 205 give off a purple particle with a 1 in 10 chance per
                // frame.
                if (e.EnemyType.Id >= 202 && e.EnemyType.Id <= 205)
                {
                    if (GameUtilities.Rand.Next(0, 10) == 0)
                    {
                        Vector3 pos2 = e.DrawPosition;
                        pos2.X += GameUtilities.RandomFloat(-5, 5);
                        pos2.Y += GameUtilities.RandomFloat(2, 10);
                        pos2.Z += GameUtilities.RandomFloat(-4, 2);
                        mSmokeFirePoisonParticleSystem.AddNewPurpleBioHazardParticle(pos2);
                    }
                }
            }

            // fightTickTimer keeps counting down outside the fight state, so the first spawning
            // tick of a fight runs on its first frame. After that, spawning runs once per second.
            fightTickTimer -= time;
            if (gameStatus == InGameStatus.FightStatus && fightTickTimer <= 0)
            {
                UpdateSpawning(time);
                fightTickTimer = 1;
            }

            // Refilled only after all enemies have been processed, so every enemy saw the same
            // expired timer during this frame.
            if (splatterTimer <= 0)
                splatterTimer = NewCrapSplatterTime;
        }

        /// <summary>
        /// Passes the current team and level to SaveStorage.Data.DoCheck.
        /// </summary>
        public void DoCheckScore()
        {
            SaveStorage.Data.DoCheck(playerTeam, level);
        }

        /// <summary>
        /// Unlocks at most one item per call. It takes the first day threshold reached whose unlock
        /// flag is still set, clears that flag so it never fires again, and starts a 10-second area
        /// or character timer. On day 13 with the Desert and Pirate flags both set, only Desert
        /// unlocks, and Pirate waits for the next call.
        /// </summary>
        public void DoCheckUnlock()
        {

            if (level.CurrentDay >= 4 && SaveStorage.Data.UnlockDesert)
            {
                SoundPlayer.PlayCue(SfxType.NewContent);
                SaveStorage.Data.UnlockDesert = false;
                areaTimer = 10;
                Area = AreaType.Desert;
            }
            else if (level.CurrentDay >= 7 && SaveStorage.Data.UnlockPirate)
            {
                SoundPlayer.PlayCue(SfxType.NewContent);
                SaveStorage.Data.UnlockPirate = false;
                characterTimer = 10;
                CharacterKind = GameAssets.CharacterTypesById[2];
            }
            else if (level.CurrentDay >= 13 && SaveStorage.Data.UnlockSnow)
            {
                SoundPlayer.PlayCue(SfxType.NewContent);
                SaveStorage.Data.UnlockSnow = false;
                areaTimer = 10;
                Area = AreaType.Snow;
            }
            else if (level.CurrentDay >= 17 && SaveStorage.Data.UnlockPunker)
            {
                SoundPlayer.PlayCue(SfxType.NewContent);
                SaveStorage.Data.UnlockPunker = false;
                characterTimer = 10;
                CharacterKind = GameAssets.CharacterTypesById[3];
            }
            else if (level.CurrentDay >= 23 && SaveStorage.Data.UnlockElsaFrost)
            {
                SoundPlayer.PlayCue(SfxType.NewContent);
                SaveStorage.Data.UnlockElsaFrost = false;
                characterTimer = 10;
                CharacterKind = GameAssets.CharacterTypesById[8];
            }
            else if (level.CurrentDay >= 31 && SaveStorage.Data.UnlockIceman)
            {
                SoundPlayer.PlayCue(SfxType.NewContent);
                SaveStorage.Data.UnlockIceman = false;
                characterTimer = 10;
                CharacterKind = GameAssets.CharacterTypesById[9];
            }
            else if (level.CurrentDay >= 35 && SaveStorage.Data.UnlockSoldier)
            {
                SoundPlayer.PlayCue(SfxType.NewContent);
                SaveStorage.Data.UnlockSoldier = false;
                characterTimer = 10;
                CharacterKind = GameAssets.CharacterTypesById[4];
            }
            else if (level.CurrentDay >= 40 && SaveStorage.Data.UnlockHalloween)
            {
                SoundPlayer.PlayCue(SfxType.NewContent);
                SaveStorage.Data.UnlockHalloween = false;
                areaTimer = 10;
                Area = AreaType.Halloween;
            }

        }

        /// <summary>
        /// Pays out for one kill: cash by category, rare item drops, power-ups, ammo, gun drops and
        /// brains. killedBy may be null; cash and brains are still credited then, but no dollar
        /// particles appear.
        /// </summary>
        private void AwardEnemyRewards(Enemy e, Vector3 pos, Player killedBy)
        {
            
            int cash;
            // Categories not listed here pay no cash and have no rare drop roll. The later drop
            // rules still apply to them.
            switch (e.EnemyType.Category)
            {
                case EnemyClass.TankBoss:
                    // Each category has a fixed base pay plus LevelCashBoni. The dollar particles
                    // appear 7 units along Z from the killer, not at the enemy.
                    cash = 7 + level.LevelCashBoni;
                    playerTeam.Cash += cash;
                    level.AddCashCollectedTotal(cash, killedBy);
                
                    if (killedBy != null)
                    {
                        tempPosition = killedBy.DrawPosition;
                        tempPosition.Z += 7;
                        SpawnDollarParticles(tempPosition, 3);
                    }

                    break;
                case EnemyClass.Normal:
                    cash = 20 + level.LevelCashBoni;
                    playerTeam.Cash += cash;
                    level.AddCashCollectedTotal(cash, killedBy);
                    
                    if (killedBy != null)
                    {
                        tempPosition = killedBy.DrawPosition;
                        tempPosition.Z += 7;
                        SpawnDollarParticles(tempPosition, 3);
                    }

                    // Item 99 is rolled first and item 98 only if it fails, so at most one of them
                    // drops. For a Normal enemy that is 1 in 1700, otherwise 1 in 280.
                    if (GameUtilities.Rand.Next(0, 1700) == 0)
                        DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[99], GameUtilities.RandomPosAroundVector3XZ(pos, 8)));
                    else if (GameUtilities.Rand.Next(0, 280) == 0)
                        DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[98], GameUtilities.RandomPosAroundVector3XZ(pos, 8)));
                    break;
                case EnemyClass.Big:
                    cash = 24 + level.LevelCashBoni;
                    playerTeam.Cash += cash;
                    level.AddCashCollectedTotal(cash, killedBy);
                    
                    if (killedBy != null)
                    {
                        tempPosition = killedBy.DrawPosition;
                        tempPosition.Z += 7;
                        SpawnDollarParticles(tempPosition, 5);
                    }

                    if (GameUtilities.Rand.Next(0, 700) == 0)
                        DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[99], GameUtilities.RandomPosAroundVector3XZ(pos, 8)));
                    else if (GameUtilities.Rand.Next(0, 80) == 0)
                        DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[98], GameUtilities.RandomPosAroundVector3XZ(pos, 8)));
                    break;
                case EnemyClass.Spider:
                    cash = 20 + level.LevelCashBoni;
                    playerTeam.Cash += cash;
                    level.AddCashCollectedTotal(cash, killedBy);
                    
                    if (killedBy != null)
                    {
                        tempPosition = killedBy.DrawPosition;
                        tempPosition.Z += 7;
                        SpawnDollarParticles(tempPosition, 5);
                    }

                    if (GameUtilities.Rand.Next(0, 1000) == 0)
                        DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[99], GameUtilities.RandomPosAroundVector3XZ(pos, 8)));
                    else if (GameUtilities.Rand.Next(0, 100) == 0)
                        DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[98], GameUtilities.RandomPosAroundVector3XZ(pos, 8)));
                    break;
            }

            // Power-ups drop only when DropChancePowerUp is exactly 100, or for enemy types 202 to
            // 205. The pool depends on the day: before day 10, items 55 or 48; after day 25, one
            // of 56, 57, 58 or 49; days 10 to 25 inclusive, one of 56, 57 or 58.
            if (e.DropChancePowerUp == 100 || (e.EnemyType.Id >= 202 && e.EnemyType.Id <= 205))
	        {
                if (level.CurrentDay < 10)
                {
                    switch (GameUtilities.Rand.Next(0, 2))
                    {
                        case 0:
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[55], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                            break;
                        case 1:
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[48], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                            break;
                    }
                }
                else if (level.CurrentDay > 25)
                {
                    switch (GameUtilities.Rand.Next(0, 4))
                    {
                        case 0:
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[56], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                            break;
                        case 1:
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[57], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                            break;
                        case 2:
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[58], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                            break;
                        case 3:
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[49], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                            break;
                    }
                }
                else
                {
                    switch (GameUtilities.Rand.Next(0, 3))
                    {
                        case 0:
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[56], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                            break;
                        case 1:
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[57], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                            break;
                        case 2:
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[58], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                            break;
                    }
                }
	        }

            // Next(0, 101) yields 0 to 100, so a DropChanceAmmo of 100 passes on 100 of 101
            // values. A second roll at the same chance chooses item 34 over item 35. The extra 1
            // in 20 roll for item 51 happens only when ammo drops.
            if (GameUtilities.Rand.Next(0, 101) < e.DropChanceAmmo)
            {
                if (GameUtilities.Rand.Next(0, 101) < e.DropChanceAmmo)
                    DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[34], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                else
                    DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[35], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));

                if (GameUtilities.Rand.Next(0, 20) == 0)
                    DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[51], GameUtilities.RandomPosAroundVector3XZ(pos, 8)));
            }

            // Gun drops: each gun with a start day that has been reached may drop while
            // HasEveryOneGun is false for its id. The drop uses item id 100 plus the gun id.
            for (int xc = 0; xc < GameAssets.GunTypes.Count; xc++)
            {
                GunType current = GameAssets.GunTypes[xc];
                if (current.LevelStartDropDay != -1 && current.LevelStartDropDay <= level.CurrentDay)
                {
                    // team has not every gun
                    if (!playerTeam.HasEveryOneGun(current.Id))
                    {
                        // The chance grows by about 2 percent for each day since the gun's start
                        // day, counting that day itself. It is truncated to an int and compared to
                        // a roll of 0 to 99. Five days in gives about 10 percent, and from fifty
                        // days on the drop is certain.
                        int chance = (int)(100 * (0.02f * (level.CurrentDay - current.LevelStartDropDay + 1)));
                        if(chance > GameUtilities.Rand.Next(0, 100))
                            DroppedItems.Add(new DroppedItem(GameAssets.ItemTypesById[100 + current.Id], GameUtilities.RandomPosAroundVector3XZ(pos, 2)));
                    }
                }
            }

            // Brains are rolled with an inclusive upper bound. MansionExtensionBrainExtractor is
            // added to the team's brains on every kill, but only the rolled amount is recorded in
            // the brains-collected total.
            int brainsToAdd = GameUtilities.Rand.Next(e.MinBrains, e.MaxBrains + 1);
            playerTeam.Brains += brainsToAdd;
            playerTeam.Brains += level.MansionExtensionBrainExtractor;
            level.AddBrainsCollectedTotal(brainsToAdd, killedBy);

            // Three small splash particles rise at the flag position as feedback for the reward,
            // whoever made the kill.
            for (int xa = 0; xa < 3; xa++)
            {
                tempPosition.X = flagPosition.X + GameUtilities.RandomFloat(-2.4F, 2.4F);
                tempPosition.Y = GameUtilities.RandomFloat(5, 11);
                tempPosition.Z = flagPosition.Z + GameUtilities.RandomFloat(-1.1F, -0.2F);
                mFastSplashParticleSystem.AddNewStandardSplashSmallParticle(tempPosition, new Vector3(GameUtilities.RandomFloat(-0.012F, 0.012F), GameUtilities.RandomFloat(0.05F, 0.1F), GameUtilities.RandomFloat(-0.01F, 0.01F)));
            }
        }        
        
        /// <summary>
        /// Fills 60 local slots, each with a random mob index from 0 to 7 and a ground position.
        /// </summary>
        private void PickSpawnPositions()
        {
            int count = 60;
            int[] mobs = new int[count];
            Vector3[] positions = new Vector3[count];
            for (int x = 0; x < count; x++)
            {
                mobs[x] = GameUtilities.Rand.Next(0, 8);
                positions[x] = new Vector3();
                // Rejection sampling: positions are redrawn until one falls at Z of -20 or below,
                // outside MansionRectReal, and within 120 units of houseCenter. The loop has no
                // exit other than finding such a point.
                while (true)
                {
                    positions[x].X = GameUtilities.RandomFloat(-500, 0);
                    positions[x].Y = 0;
                    positions[x].Z = GameUtilities.RandomFloat(-200, 0);

                    if ((int)positions[x].Z <= -20)
                    {
                        if (!level.GameMap.MansionRectReal.Contains((int)positions[x].X, (int)positions[x].Z) && System.Math.Abs(Vector3.Distance(positions[x], houseCenter)) <= 120)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the five per-day used-slot counters. Through day 13, each call also raises all
        /// five slot limits by one, so the limits stop growing after that day.
        /// </summary>
        private void ResetDailyEnemySlots()
        {
            for (int x = 0; x < 5; x++)
                CurrentDay_UsedEnemySlots[x] = 0;

            if (level.CurrentDay <= 13)
            {
                for (int x = 0; x <= 4; x++)
                    CurrentDay_EnemySlots[x]++;
            }
        }
    }
}
