/*
 * Runs the scene's per-frame map and helper-gun logic. The tile pass walks a window of
 * `level.GameMap` and counts down its per-tile timers. It plays particle effects, spends the
 * charges of special tiles and swaps a tile for another type when its charge runs out. It also
 * places and expires marks and can spawn a type 25 enemy on a marked tile. Three gun routines each
 * count down their own timer and fire at the first enemy in range, shooting from the player or the
 * map flag. A last pass sets player state from the tile each living player stands on.
 */
using System;
using Microsoft.Xna.Framework;
using RendaTro;
using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
	public partial class InGameScene : GameSceneBase
	{
		#region Private stuff

        /// <summary>
        /// Advances every per-tile timer in the window `mXTile1..mXTile2` × `mYTile1..mYTile2` by
        /// `elapsed`. `tempPosition` is a shared scratch field, and each branch refills it with
        /// `TileToWorld` before using it.
        /// </summary>
        private void UpdateMapTileTimers(float elapsed)
        {
            // Nothing ticks while paused or while the players are suspended, so tile charges,
            // marks and spawn timers all hold their values.
            if (isPaused || arePlayersSuspended)
            {
                return;
            }
            // Columns run up to and including `mXTile2`. Rows stop one short of `mYTile2`.
            for (int i = mXTile1; i <= mXTile2; ++i)
            {
                for (int j = mYTile1; j < mYTile2; ++j)
                {
                    // Clamping at zero lets the charge branches below use `<= 0f` as "ready",
                    // without a large negative debt building up.
                    level.GameMap.MapTileTriggerCooldownTimer[i, j] -= elapsed;
                    if (level.GameMap.MapTileTriggerCooldownTimer[i, j] < 0f)
                    {
                        level.GameMap.MapTileTriggerCooldownTimer[i, j] = 0f;
                    }

                    // Only marks above 6 that still have time left decay. When the timer crosses
                    // zero, the mark is cleared to -1. The timer itself is left negative, so this
                    // block skips the tile afterwards, and the 8024 branch sees the cell as free.
                    if (level.GameMap.Marks[i, j] > 6 && level.GameMap.MarksTimer[i, j] > 0f)
                    {
                        level.GameMap.MarksTimer[i, j] -= elapsed;
                        if (level.GameMap.MarksTimer[i, j] < 0f)
                        {
                            level.GameMap.Marks[i, j] = -1;
                        }
                    }

                    // `SpawnTimer` is lowered on every tile with no clamp and is not read in this
                    // method.
                    level.GameMap.SpawnTimer[i, j] -= elapsed;
                    // Each special tile below plays an ambient effect with a fixed chance per
                    // call. For example, `Rand.Next(0, 50) == 0` gives roughly one call in fifty.
                    if (level.GameMap.MapTiles[i, j].Id == 6001)
                    {
                        TileToWorld(i, j, ref tempPosition);

                        if (GameUtilities.Rand.Next(0, 50) == 0)
                        {
                            SpawnRedBubbles(tempPosition, 0, 1f, 4f, 7f, 1f);
                        }

                        if (level.GameMap.MapTileTriggerCooldownTimer[i, j] <= 0f)
                        {
                            // The charge drops about once per second, because the cooldown is
                            // reset to 1. With a fertilizer value of 2, each tick removes between
                            // 0.8−0.44 = 0.36 and 1.2−0.44 = 0.76. Fertilizer values of 6 or more
                            // make the amount negative, so the charge then rises.
                            level.GameMap.MapTilesCharges[i, j] -= GameUtilities.RandomFloat(0.8f, 1.2f) - level.MansionExtensionFertilizer * 0.22f;
                            level.GameMap.MapTileTriggerCooldownTimer[i, j] = 1f;

                            if (level.GameMap.MapTilesCharges[i, j] <= 0f)
                            {
                                // Once the charge is spent, the tile is replaced by the tile type
                                // that `PickMapTileFromIds` returns for this tile's `Remainder`.
                                ExplosionEffects.PlaceMapTile(i, j, GameAssets.PickMapTileFromIds(level.GameMap.MapTiles[i, j].Remainder).Id, level, 0);
                            }
                        }
                    }
                    else if (level.GameMap.MapTiles[i, j].Id == 6004)
                    {
                        TileToWorld(i, j, ref tempPosition);
                        tempPosition.Z -= 4f;
                        if (GameUtilities.Rand.Next(0, 50) == 0)
                        {
                            SpawnBlueBubbles(tempPosition, 0, 1f, 4f, 7f, 4.5f);
                        }

                        // Unlike 6001, this tile and 6003, 6005 and 6006 spend charge only during
                        // `FightStatus`. Their fertilizer factor is 0.2 rather than 0.22.
                        if (level.GameMap.MapTileTriggerCooldownTimer[i, j] <= 0f && gameStatus == InGameStatus.FightStatus)
                        {
                            level.GameMap.MapTilesCharges[i, j] -= (GameUtilities.RandomFloat(0.8f, 1.2f) - level.MansionExtensionFertilizer * 0.2f);
                            level.GameMap.MapTileTriggerCooldownTimer[i, j] = 1f;

                            if (level.GameMap.MapTilesCharges[i, j] <= 0f)
                            {
                                ExplosionEffects.PlaceMapTile(i, j, GameAssets.PickMapTileFromIds(level.GameMap.MapTiles[i, j].Remainder).Id, level, 0);
                            }
                        }
                    }
                    else if (level.GameMap.MapTiles[i, j].Id == 6003)
                    {
                        TileToWorld(i, j, ref tempPosition);
                        tempPosition.Z -= 4f;
                        if (GameUtilities.Rand.Next(0, 50) == 0)
                        {
                            SpawnPurpleBubbles(tempPosition, 0, 1f, 4f, 7f, 4.5f);
                        }

                        if (level.GameMap.MapTileTriggerCooldownTimer[i, j] <= 0f && gameStatus == InGameStatus.FightStatus)
                        {
                            level.GameMap.MapTilesCharges[i, j] -= (GameUtilities.RandomFloat(0.8f, 1.2f) - level.MansionExtensionFertilizer * 0.2f);
                            level.GameMap.MapTileTriggerCooldownTimer[i, j] = 1f;

                            if (level.GameMap.MapTilesCharges[i, j] <= 0f)
                            {
                                ExplosionEffects.PlaceMapTile(i, j, GameAssets.PickMapTileFromIds(level.GameMap.MapTiles[i, j].Remainder).Id, level, 0);
                            }
                        }
                    }
                    else if (level.GameMap.MapTiles[i, j].Id == 6005)
                    {
                        TileToWorld(i, j, ref tempPosition);
                        tempPosition.Z -= 4f;
                        if (GameUtilities.Rand.Next(0, 50) == 0)
                        {
                            SpawnGreenHealthBubbles(tempPosition, -4f, 4f, -4f, 4f, 2.5f);
                        }

                        if (level.GameMap.MapTileTriggerCooldownTimer[i, j] <= 0f && gameStatus == InGameStatus.FightStatus)
                        {
                            level.GameMap.MapTilesCharges[i, j] -= (GameUtilities.RandomFloat(0.8f, 1.2f) - level.MansionExtensionFertilizer * 0.2f);
                            level.GameMap.MapTileTriggerCooldownTimer[i, j] = 1f;

                            if (level.GameMap.MapTilesCharges[i, j] <= 0f)
                            {
                                ExplosionEffects.PlaceMapTile(i, j, GameAssets.PickMapTileFromIds(level.GameMap.MapTiles[i, j].Remainder).Id, level, 0);
                            }
                        }
                    }
                    else if (level.GameMap.MapTiles[i, j].Id == 6006)
                    {
                        TileToWorld(i, j, ref tempPosition);
                        tempPosition.Z -= 4f;
                        if (GameUtilities.Rand.Next(0, 50) == 0)
                        {
                            SpawnYellowBubbles(tempPosition, -4f, 4f, -4f, 4f, 2.5f);
                        }

                        if (level.GameMap.MapTileTriggerCooldownTimer[i, j] <= 0f && gameStatus == InGameStatus.FightStatus)
                        {
                            level.GameMap.MapTilesCharges[i, j] -= (GameUtilities.RandomFloat(0.8f, 1.2f) - level.MansionExtensionFertilizer * 0.2f);
                            level.GameMap.MapTileTriggerCooldownTimer[i, j] = 1f;

                            if (level.GameMap.MapTilesCharges[i, j] <= 0f)
                            {
                                ExplosionEffects.PlaceMapTile(i, j, GameAssets.PickMapTileFromIds(level.GameMap.MapTiles[i, j].Remainder).Id, level, 0);
                            }
                        }
                    }
                    else if (level.GameMap.MapTiles[i, j].Id == 8024)
                    {
                        TileToWorld(i, j, ref tempPosition);
                        tempPosition.Z -= 4f;

                        if (GameUtilities.Rand.Next(0, 40) == 0)
                        {
                            SpawnAtomic(tempPosition, 0, 1f, 4f, 7f, 4.5f);
                        }

                        // When ready, this tile tries to place a mark on itself or one of its
                        // eight neighbours. `Rand.Next(-1, 2)` yields -1, 0 or 1 on each axis.
                        if (level.GameMap.MapTileTriggerCooldownTimer[i, j] <= 0f)
                        {
                            int x = i + GameUtilities.Rand.Next(-1, 2);
                            int y = j + GameUtilities.Rand.Next(-1, 2);

                            // A cell is marked only once its previous mark timer has run out. If
                            // the chosen cell is busy, the cooldown stays at zero and another cell
                            // is tried on the next call.
                            if (level.GameMap.MarksTimer[x, y] <= 0f)
                            {
                                level.GameMap.MarksTimer[x, y] = GameUtilities.RandomFloat(10, 20);
                                // The mark value falls between `Max_EnemyHandSlots` and 11, which
                                // is the same range the type 25 spawn check below accepts. The
                                // marker then rests for 8 to 15 seconds.
                                level.GameMap.Marks[x, y] = GameUtilities.Rand.Next(Max_EnemyHandSlots, 12);

                                level.GameMap.MapTileTriggerCooldownTimer[i, j] = GameUtilities.RandomFloat(8, 15);
                            }
                        }
                    }
                    else if (level.GameMap.MapTiles[i, j].Id == 8025)
                    {
                        TileToWorld(i, j, ref tempPosition);
                        tempPosition.Z -= 4f;
                        if (GameUtilities.Rand.Next(0, 40) == 0)
                        {
                            SpawnGreenPoison(tempPosition, 0, 1f, 4f, 7f, 4.5f);
                        }
                    }
                    else if (level.GameMap.MapTiles[i, j].Id == 4010 || level.GameMap.MapTiles[i, j].Id == 4011)
                    {
                        TileToWorld(i, j, ref tempPosition);
                        if (GameUtilities.Rand.Next(0, 70) == 0)
                        {
                            ExplosionEffects.SpawnElectricalParticle(tempPosition, -2f, 2f, 1f, 9f, 4f, this);
                        }
                    }
                    // This chain is separate from the one above, so tiles 4010 and 4011 get both
                    // the electrical particles and this rare (1 in 500) attention effect.
                    if (level.GameMap.MapTiles[i, j].Id == 5000
                     || level.GameMap.MapTiles[i, j].Id == 5002 || level.GameMap.MapTiles[i, j].Id == 6020
                     || level.GameMap.MapTiles[i, j].Id == 6029 || level.GameMap.MapTiles[i, j].Id == 5006
                     || level.GameMap.MapTiles[i, j].Id == 5005 || level.GameMap.MapTiles[i, j].Id == 7000
                     || level.GameMap.MapTiles[i, j].Id == 4011 || level.GameMap.MapTiles[i, j].Id == 4010)
                    {
                        TileToWorld(i, j, ref tempPosition);
                        tempPosition.Z -= 4f;
                        if (GameUtilities.Rand.Next(0, 500) == 0)
                        {
                            SpawnAttention(tempPosition, -2f, 2f, 1f, 10f, 5f);
                        }
                    }
                    else if (level.GameMap.MapTiles[i, j].Id == 6024 && level.GameMap.ReplaceMapTileIds[i, j] != -1)
                    {
                        // The queued replacement is applied once, and resetting the entry to -1
                        // keeps it from being applied again.
                        level.GameMap.MapTiles[i, j] = GameAssets.MapTileTypesById[level.GameMap.ReplaceMapTileIds[i, j]];
                        level.GameMap.ReplaceMapTileIds[i, j] = -1;
                    }

                    // A tile marked in the `Max_EnemyHandSlots..11` range may spawn a type 25
                    // enemy, with a 1 in 4000 chance, jittered up to ±5 on X and Z. Raising
                    // `aliveType25Count` blocks any further spawns while it stays at one or more.
                    if (level.GameMap.Marks[i, j] >= Max_EnemyHandSlots && level.GameMap.Marks[i, j] <= 11
                        && GameUtilities.Rand.Next(0, 4000) == 0 && aliveType25Count < 1)
                    {
                        TileToWorld(i, j, ref tempPosition);
                        tempPosition.X += GameUtilities.RandomFloat(-5, 5);
                        tempPosition.Z += GameUtilities.RandomFloat(-5, 5);
                        AddEnemyNear(25, tempPosition);
                        aliveType25Count++;
                    }

                    // Lit, marked tiles play an effect picked by mark value. Outside a fight,
                    // marks up to 6 pick purple or green with equal odds (0–1 versus 2–3 from
                    // `Next(0, 4)`). Marks up to 11 play atomic, and marks up to 13 play fire;
                    // above 13 nothing plays. During a fight, a mark of 4 skips the first branch
                    // and plays atomic.
                    if (level.GameMap.LightValues[i, j] > 0.3f && level.GameMap.Marks[i, j] > 0 && GameUtilities.Rand.Next(0, 400) == 0)
                    {
                        TileToWorld(i, j, ref tempPosition);

                        if (CurrentGameStatus != InGameStatus.FightStatus && level.GameMap.Marks[i, j] <= 6)
                        {
                            if (GameUtilities.Rand.Next(0, 4) < 2)
                            {
                                SpawnPurpleExhalation(tempPosition, -2f, 2f, 1f, 9f, 1f);
                            }
                            else
                            {
                                SpawnGreenPoison(tempPosition, -2f, 2f, 1f, 9f, 1f);
                            }
                        }
                        else if (level.GameMap.Marks[i, j] <= 11)
                        {
                            SpawnAtomic(tempPosition, -2f, 2f, 1f, 9f, 1f);
                        }
                        else if (level.GameMap.Marks[i, j] <= 13)
                        {
                            SpawnFire(tempPosition, -2f, 2f, 1f, 9f, 1f);
                        }
                    }

                    // This is a second, weaker check on any lit tile. Only low marks outside a
                    // fight produce anything, a green poison effect with a different vertical
                    // spread.
                    if (level.GameMap.LightValues[i, j] > 0 && level.GameMap.Marks[i, j] > 0 && GameUtilities.Rand.Next(0, 500) == 0)
                    {
                        TileToWorld(i, j, ref tempPosition);

                        if (level.GameMap.Marks[i, j] <= 6 && CurrentGameStatus != InGameStatus.FightStatus)
                        {
                            SpawnGreenPoison(tempPosition, -2f, 2f, -3f, 3f, 1f);
                        }
                    }

                    // These tiles are only checked here, since this loop never lowers their
                    // charges. When empty, they are replaced by a random id taken from `Remainder`
                    // through `PickRandomInt`.
                    switch (level.GameMap.MapTiles[i, j].Id)
                    {
                        case 6027:
                        case 6014:
                        case 6015:
                            if (level.GameMap.MapTilesCharges[i, j] <= 0f)
                            {
                                ExplosionEffects.PlaceMapTile(i, j, GameAssets.PickRandomInt(level.GameMap.MapTiles[i, j].Remainder), level, 0);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The sniper helper fires one bullet at the first enemy, in list order, within 75 units of
        /// `playerPosition`. A `MansionExtensionSniper` of 0 disables it.
        /// </summary>
        private void UpdateSniperGun(float elapsedRoundTime)
        {
            if (isPaused || level.MansionExtensionSniper == 0)
            {
                return;
            }
            // The timer is clamped at zero, so a gun that has been idle fires as soon as a target
            // enters range.
            if (mSniperGunTimer > 0f)
            {
                mSniperGunTimer -= elapsedRoundTime;
                if (mSniperGunTimer < 0f)
                {
                    mSniperGunTimer = 0f;
                }
            }

            if (mSniperGunTimer <= 0f)
            {
                // If no enemy is in range, the timer stays at zero and the search repeats on every
                // call.
                for (int i = 0; i < enemies.Count; ++i)
                {
                    Enemy enemy = enemies[i];
                    float distance = Vector3.Distance(enemy.DrawPosition, playerPosition);

                    if (Math.Abs(distance) < 75)
                    {
                        Vector3 originPos = playerPosition;
                        originPos.Z += 2f;

                        // The aim uses only the X/Z plane: Y is zeroed before normalising, and the
                        // bullet has no gravity, so it flies flat.
                        aimDirection.X = originPos.X - enemies[i].DrawPosition.X;
                        aimDirection.Y = 0;
                        aimDirection.Z = originPos.Z - enemies[i].DrawPosition.Z;
                        GameUtilities.FastNormalizeVector(ref aimDirection);
                        // The difference was taken as origin minus enemy, so negating it makes the
                        // shot point from the player toward the enemy.
                        aimDirection.X *= -1f;
                        aimDirection.Z *= -1f;
                        Bullet newBullet = bulletPool.FireTypeThree(originPos, aimDirection, 0.18f, null);
                        newBullet.IsAffectedByGravity = false;

                        SoundPlayer.PlaySFXOnce(SfxType.Shotgun, 0.2f);
                        Controller.facingDirection = GameUtilities.Direction6FromDirectionV2(aimDirection.X, aimDirection.Z);
                        Controller.offsetY = 0.2f;

                        // Level 2 reloads in `SniperGunTime` minus up to 0.5 seconds. Other levels
                        // take `SniperGunTime` plus up to 2 seconds.
                        if(level.MansionExtensionSniper == 2)
                        {
                            mSniperGunTimer = SniperGunTime + GameUtilities.RandomFloat(-0.5f, 0f);
                        }
                        else
                        {
                            mSniperGunTimer = SniperGunTime + GameUtilities.RandomFloat(0, 2f);
                        }

                        // Stopping after the first target keeps it to one shot per reload.
                        break;
                    }
                }
          }
        }

        /// <summary>
        /// The GrandPa gun fires a burst from the flag's position at the first enemy within 55
        /// units of the flag. A `MansionExtensionGrandPa` of 0 disables it.
        /// </summary>
        private void UpdateGrandPaGun(float elapsedRoundTime)
        {
            if (isPaused || level.MansionExtensionGrandPa == 0)
            {
                return;
            }
            if (mGrandPaGunTimer > 0f)
            {
                mGrandPaGunTimer -= elapsedRoundTime;
                if (mGrandPaGunTimer < 0f)
                {
                    mGrandPaGunTimer = 0f;
                }
            }

            if (mGrandPaGunTimer <= 0f)
            {
                for (int i = 0; i < enemies.Count; ++i)
                {
                    Enemy enemy = enemies[i];
                    float distance = Vector3.Distance(enemy.DrawPosition, level.GameMap.FlagRealPos);

                    if (Math.Abs(distance) < 55f)
                    {
                        Vector3 originPos = level.GameMap.FlagRealPos;
                        originPos.Z += 2f;
                        // Both upgrade levels fire eight bullets.
                        int bullets = 8;

                        if (level.MansionExtensionGrandPa == 2)
                        {
                            bullets = 8;
                        }
                        // Unlike the sniper, this direction keeps its Y component, so the burst
                        // aims straight at the enemy's position in 3D.
                        Vector3 shootDir = Vector3.Normalize(originPos - enemies[i].DrawPosition);
                        shootDir *= -1f;
                        for (int j = 0; j < bullets; ++j)
                        {
                            Bullet newBullet = bulletPool.FireTypeTwoWithRadius(originPos, shootDir, 0.18f, null, 90f, 29);
                            newBullet.IsAffectedByGravity = false;
                        }

                        SoundPlayer.PlaySFXOnce(SfxType.Fireworks);
                        Controller.targetDirection = GameUtilities.Direction6FromDirectionV2(shootDir.X, shootDir.Z);
                        Controller.offsetX = 0.2f;

                        // The next burst waits 2 seconds plus a random value in [-0.2, 3), which
                        // is 1.8 to about 5 seconds.
                        mGrandPaGunTimer = 2f + GameUtilities.RandomFloat(-0.2f, 3f);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Works like the GrandPa gun, sharing the flag origin, the 55-unit range and the timing.
        /// It updates `previousDirection` and `rotationSpeed` on `Controller` instead.
        /// </summary>
        private void UpdateGrandMaGun(float elapsedRoundTime)
        {
            if (isPaused || level.MansionExtensionGrandMa == 0)
            {
                return;
            }
            if (mGrandMaGunTimer > 0f)
            {
                mGrandMaGunTimer -= elapsedRoundTime;
                if (mGrandMaGunTimer < 0f)
                {
                    mGrandMaGunTimer = 0f;
                }
            }

            if (mGrandMaGunTimer <= 0f)
            {
                for (int i = 0; i < enemies.Count; ++i)
                {
                    Enemy enemy = enemies[i];
                    float distance = Vector3.Distance(enemy.DrawPosition, level.GameMap.FlagRealPos);

                    if (Math.Abs(distance) < 55f)
                    {
                            Vector3 originPos = level.GameMap.FlagRealPos;
                        originPos.Z += 2f;
                        // Level 1 fires four bullets per burst, and level 2 fires eight.
                        int bullets = 4;

                        if (level.MansionExtensionGrandMa == 2)
                        {
                            bullets = 8;
                        }

                        Vector3 shootDir = Vector3.Normalize(originPos - enemies[i].DrawPosition);
                        shootDir *= -1f;
                        for (int j = 0; j < bullets; ++j)
                        {
                            Bullet newBullet = bulletPool.FireTypeTwoWithRadius(originPos, shootDir, 0.18f, null, 90f, 29);
                            newBullet.IsAffectedByGravity = false;
                        }
                        SoundPlayer.PlaySFXOnce(SfxType.Fireworks);
                        Controller.previousDirection = GameUtilities.Direction6FromDirectionV2(shootDir.X, shootDir.Z);
                        Controller.rotationSpeed = 0.2f;      
               

                        // The reload uses the same 1.8 to about 5 second window as the GrandPa
                        // gun.
                        mGrandMaGunTimer = 2f + GameUtilities.RandomFloat(-0.2f, 3f);

                        break;
                    }
                }
            }          
        }

        /// <summary>
        /// Sets each living player's per-tile state from the tile under them. This runs on every
        /// call, so healing and bullet activations repeat each frame the player stays on the tile.
        /// </summary>
        private void UpdatePlayerTileEffects()
        {
            if (isPaused)
            {
                return;
            }
            int x, y;
            Vector3 playerPos;
            Point hexLocation = default(Point);
            for (int i = 0; i < playerTeam.Players.Count; ++i)
            {
                Player player = playerTeam.Players[i];
                if (player.IsDead)
                {
                    continue;
                }

                // Players default to `IsGunForcing = true`, and each special tile below clears it.
                // `IsOnGuaranaPlant` is also reset each pass, so it stays true only while the
                // player is on a 6006 tile.
                player.IsGunForcing = true;
                playerPos = player.DrawPosition;
                // The player position is shifted back by half a tile before conversion. This makes
                // tile lookup follow the player's centre rather than a corner.
                playerPos.X -= TileSizeD2;
                playerPos.Z -= TileSizeD2;
                ConvertPosToMapTile(playerPos, ref hexLocation);
                x = hexLocation.X;
                y = hexLocation.Y;
                player.IsOnGuaranaPlant = false;
                bool flag = false;

                // Row and column 0 fail this check, as does any position off the map. In those
                // cases `HasFortification` keeps whatever value it had before.
                if (x > 0 && x < level.GameMap.WidthInTiles
                    && y > 0 && y < level.GameMap.HeightInTiles)
                {
                    if (level.GameMap.MapTiles[x, y].Id == 6001 && !player.IsJumping)
                    {
                        player.ActivateDragonBullets(10f);
                        player.StopCobraBullets();
                        player.StopYetiBullets();
                        player.IsGunForcing = false;
                    }
                    else if (level.GameMap.MapTiles[x, y].Id == 6027 || level.GameMap.MapTiles[x, y].Id == 6014
                        || level.GameMap.MapTiles[x, y].Id == 6015)
                    {
                        // Standing on 6027, 6014 or 6015 grants fortification. A jumping player
                        // leaves `flag` false and so loses it.
                        if (!player.IsJumping)
                        {
                            flag = true;
                            player.IsGunForcing = false;
                        }
                    }
                    else if (level.GameMap.MapTiles[x, y].Id == 6003 && !player.IsJumping)
                    {

                        player.StopDragonBullets();
                        player.ActivateCobraBullets(10f);
                        player.StopYetiBullets();
                        player.IsGunForcing = false;
                    }
                    else if (level.GameMap.MapTiles[x, y].Id == 6004 && !player.IsJumping)
                    {
                        player.StopDragonBullets();
                        player.StopCobraBullets();
                        player.ActivateYetiBullets(10f);
                        player.IsGunForcing = false;
                    }
                    else if (level.GameMap.MapTiles[x, y].Id == 6005 && !player.IsJumping)
                    {
                        player.IsGunForcing = false;
                        if (!player.IsMaxHealth)
                        {
                            // A player who is not at full health heals each call: by 70 during the
                            // intro status and by 10 otherwise.
                            if (gameStatus == InGameStatus.IntroStatus)
                            {
                                player.CurrentHealth += 70;
                            }
                            else
                            {
                                player.CurrentHealth += 10;
                            }
                            SpawnHealthParticles(player.DrawPosition, 3);
                        }
                    }
                    else if (level.GameMap.MapTiles[x, y].Id == 6006 && !player.IsJumping)
                    {
                        player.IsGunForcing = false;
                        // The guarana flag is set only while the special ability is still cooling
                        // down.
                        if (level.GameMap.MapTiles[x, y].Id == 6006 && !player.IsJumping && player.SpecialAbilityCurrentCoolDown > 0)
                        {
                            player.IsOnGuaranaPlant = true;
                        }
                    }
                    // Fortification is reassigned on every in-bounds pass, so it is true only on
                    // the frames the player stands, without jumping, on a fortification tile.
                    if (!flag)
                    {
                        player.HasFortification = false;
                    }
                    else
                    {
                        player.HasFortification = true;
                    }
                }
            }
        }
		#endregion
	}
}
