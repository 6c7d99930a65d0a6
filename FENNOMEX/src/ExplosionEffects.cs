/*
 * Applies explosion gameplay and visuals to a tile map and to the enemies and players in an
 * InGameScene. Blast methods push every enemy and player within GameConstants.ExploDamageRange of
 * a point, then call the spawn helpers for particles, smoke, splatter and shard bullets fired
 * through scene.BulletManager. Tile methods rewrite the parallel per-tile arrays of level.GameMap
 * (type, charges, cash, builder, trigger counter, clean-up time, scale matrix), and each one
 * finishes with UpdateBulletHitBox so the tile's hit box matches its new type. Every method is
 * static, and the static scratch vectors are overwritten by whichever method runs next, so a value
 * in them is only meaningful inside the method that just wrote it.
 */
using Microsoft.Xna.Framework;
using RendaTro;
using RendaTro.GameModel;
using FENNOMEX.Scene;

public sealed class ExplosionEffects
{
    /// <summary>
    /// Shared static scratch vectors. tempPosition, particleDirection and angleDirection are
    /// written by many methods, so a caller must read any value it needs from them before calling
    /// another method of this class.
    /// </summary>
    static Vector3 scratchDirection = Vector3.Zero;
    static Vector3 tempPosition = Vector3.Zero;
    static Vector3 spareVector = Vector3.Zero;
    static Vector2 spareVector2 = Vector2.Zero;
    static Vector2 angleDirection = Vector2.Zero;
    static Vector3 particleDirection = Vector3.Zero;

    /// <summary>
    /// Copies the tile type's BoundingBox into BulletHitBox[x, y], offset by (-10x, 0, -10y). For
    /// example, tile (2, 3) gets the type's box shifted by -20 on X and -30 on Z, and Y is
    /// unchanged. It reads MapTiles[x, y], so the tile must already hold its new type.
    /// </summary>
    public static void UpdateBulletHitBox(int x, int y, Level level)
    {
        Vector3 moveDelta = new Vector3(-x * 10f, 0, -y * 10f);
        level.GameMap.BulletHitBox[x, y].Min.X = level.GameMap.MapTiles[x, y].BoundingBox.Min.X + moveDelta.X;
        level.GameMap.BulletHitBox[x, y].Min.Y = level.GameMap.MapTiles[x, y].BoundingBox.Min.Y + moveDelta.Y;
        level.GameMap.BulletHitBox[x, y].Min.Z = level.GameMap.MapTiles[x, y].BoundingBox.Min.Z + moveDelta.Z;
        level.GameMap.BulletHitBox[x, y].Max.X = level.GameMap.MapTiles[x, y].BoundingBox.Max.X + moveDelta.X;
        level.GameMap.BulletHitBox[x, y].Max.Y = level.GameMap.MapTiles[x, y].BoundingBox.Max.Y + moveDelta.Y;
        level.GameMap.BulletHitBox[x, y].Max.Z = level.GameMap.MapTiles[x, y].BoundingBox.Max.Z + moveDelta.Z;
    }

    /// <summary>
    /// Replaces a tile with the type new_scrap and resets the tile's per-tile state from that
    /// type's defaults. The builder index is set to -1 and the cash to the given value. Callers
    /// here pass a value picked from the old tile's Remainder list, with cash 0.
    /// </summary>
    public static void PlaceMapTile(int x, int y, int new_scrap, Level level, int cash)
    {
        level.GameMap.MapTiles[x, y] = GameAssets.MapTileTypesById[new_scrap];
        level.GameMap.MapTilesCharges[x, y] = GameAssets.MapTileTypesById[new_scrap].Charges;
        level.GameMap.MapTilesCash[x, y] = cash;
        level.GameMap.BuildByPlayerIndex[x, y] = -1;
        level.GameMap.MapTilesTriggerCounter[x, y] = GameAssets.MapTileTypesById[new_scrap].TriggerCounter;


        // Clean-up time is only written when the new type has a positive one. For a type with
        // zero, whatever timer the tile already had is kept.
        if (level.GameMap.MapTiles[x, y].CleanUpTime > 0)
        {
            level.GameMap.CurrentCleanUpTime[x, y] = level.GameMap.MapTiles[x, y].CleanUpTime;
        }

        level.GameMap.ScaleMats[x, y] = Matrix.CreateScale(1f, level.GameMap.MapTiles[x, y].YScale, 1f);

        // Runs last because the hit box is derived from the tile type stored above.
        UpdateBulletHitBox(x, y, level);
    }
    /// <summary>
    /// Builds a tile for a player. It records the player's Index as the builder and copies charges,
    /// clean-up time and trigger counter from the type without the positive-only check that
    /// PlaceMapTile uses. After the hit box is updated, up to three level bonuses adjust the
    /// starting charges.
    /// </summary>
    public static void BuildTileForPlayer(int x, int y, Player targetPlayer, int new_id, Level level, int cash)
    {

        // Generate Mapinfo
        MapTileType mapTileType = GameAssets.MapTileTypesById[new_id];

        // Save into array
        level.GameMap.MapTiles[x, y] = mapTileType;
        level.GameMap.MapTilesCharges[x, y] = mapTileType.Charges;

        level.GameMap.BuildByPlayerIndex[x, y] = targetPlayer.Index;
        level.GameMap.MapTilesCash[x, y] = cash;
        level.GameMap.CurrentCleanUpTime[x, y] = mapTileType.CleanUpTime;
        level.GameMap.MapTilesTriggerCounter[x, y] = mapTileType.TriggerCounter;

        // Scale mat for position
        level.GameMap.ScaleMats[x, y] = Matrix.CreateScale(1, level.GameMap.MapTiles[x, y].YScale, 1);

        UpdateBulletHitBox(x, y, level);

        // Bonus
        if (mapTileType.Id == 6027 || mapTileType.Id == 6014 || mapTileType.Id == 6015)
        {
            if (level.MansionExtensionGrandPa > 0)
            {
                level.GameMap.MapTilesCharges[x, y] = mapTileType.Charges * 3;
            }
        }
        if (mapTileType.BaitRadius > 0)
        {
            if (level.MansionExtensionGrandMa > 0)
            {
                level.GameMap.MapTilesCharges[x, y] = mapTileType.Charges * 2;
            }
        }

        // Adds 2 on top of whatever the earlier bonuses left, so a listed type with base 4 and
        // this extension starts with 6 charges.
        if (level.MansionExtensionSniper > 0)
        {
            if (mapTileType.Id == 5000 ||
                mapTileType.Id == 5002 ||
                mapTileType.Id == 5005 ||
                mapTileType.Id == 5006)
            {
                level.GameMap.MapTilesCharges[x, y] += 2;
            }
        }
    }

    /// <summary>
    /// Resets a tile to type 6042 and zeroes its cash, charges and trigger counter, with builder
    /// -1. CurrentCleanUpTime is not touched. The targetPlayer argument is not read.
    /// </summary>
    public static void ClearMapTile(int x, int y, Player targetPlayer, Level level)
    {
        level.GameMap.MapTiles[x, y] = GameAssets.MapTileTypesById[6042];

        level.GameMap.MapTilesCash[x, y] = 0;
        level.GameMap.MapTilesCharges[x, y] = 0;
        level.GameMap.BuildByPlayerIndex[x, y] = -1;
        level.GameMap.MapTilesTriggerCounter[x, y] = 0;

        level.GameMap.ScaleMats[x, y] = Matrix.CreateScale(1, level.GameMap.MapTiles[x, y].YScale, 1);

        UpdateBulletHitBox(x, y, level);
    }

    /// <summary>
    /// Restores a tile's charges to full when the team can pay. Only tile types with positive
    /// Charges qualify, otherwise the method returns false with no change.
    /// </summary>
    public static bool TryRepairTile(int x, int y, Player targetPlayer, Level level, Team team)
    {
        // Barritade have charges
        if (level.GameMap.MapTiles[x, y].Charges > 0)
        {
            // The cost is the tile's cash scaled by the fraction of charges lost, then discounted
            // by 10%. MapTilesCharges holds floats, so the ratio is a float division. For example,
            // cash 100 with 5 of 10 charges left gives 100 × 0.5 = 50, then 45.
            int costToFix = (int)(level.GameMap.MapTilesCash[x, y] * (1f - level.GameMap.MapTilesCharges[x, y] / level.GameMap.MapTiles[x, y].Charges));
            costToFix = (int)(costToFix * 0.9f);
            // A tile at full charge costs 0 and is rejected. Cash is taken only when the team
            // holds at least the cost, and then charges go back to the type's maximum.
            if (team.Cash >= costToFix && costToFix > 0)
            {
                // Fix
                team.Cash -= costToFix;
                level.GameMap.MapTilesCharges[x, y] = level.GameMap.MapTiles[x, y].Charges;

                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Swaps a tile for a type picked from its current type's Remainder ids. Only the type,
    /// clean-up time, charges, scale and hit box change; cash, builder and trigger counter keep
    /// their earlier values.
    /// </summary>
    public static void ConvertToRemainderTile(int x, int y, Level level)
    {
        // Generate Mapinfo
        MapTileType mapTileType = GameAssets.PickMapTileFromIds(level.GameMap.MapTiles[x, y].Remainder);
        // Save into array
        level.GameMap.MapTiles[x, y] = mapTileType;
        // Unlike PlaceMapTile, this copies the clean-up time even when it is zero.
        level.GameMap.CurrentCleanUpTime[x, y] = level.GameMap.MapTiles[x, y].CleanUpTime;
        level.GameMap.MapTilesCharges[x, y] = mapTileType.Charges;

        level.GameMap.ScaleMats[x, y] = Matrix.CreateScale(1, level.GameMap.MapTiles[x, y].YScale, 1);

        UpdateBulletHitBox(x, y, level);
    }

    /// <summary>
    /// Arms the scene's spawn-event timer at 20. A repeated call resets the timer to 20 and does
    /// not add to it. The x argument is not read.
    /// </summary>
    public static void StartSpawnEventTimer(int x, InGameScene gameScene)
    {
        gameScene.IsStartSpawnEventTimer = 20;
    }

    /// <summary>
    /// Same as the previous method but for the critter timer, set to 35 on each call.
    /// </summary>
    public static void StartSpawnCritterTimer(int x, InGameScene gameScene)
    {
        gameScene.IsStartSpawnCritterEventTimer = 35;
    }

    /// <summary>
    /// Full blast at tile (x, y). It pushes nearby enemies and players with force values 180 and
    /// 70, spawns explosion visuals at ground height, and replaces the tile with one of its
    /// Remainder types. It then marks the surrounding area and the centre tile.
    /// </summary>
    public static void ExplodeAt(int x, int y, Vector3 pos, InGameScene gameScene)
    {
        // Explode zombies
        for (int i = 0; i < gameScene.EnemyList.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(pos, gameScene.EnemyList[i].DrawPosition));
            // The test is strict, so a target exactly at ExploDamageRange is not pushed. The enemy
            // push passes a null owner, so no player is credited.
            if (d < GameConstants.ExploDamageRange)
            {
                // Force!
                gameScene.EnemyList[i].ApplyPressureForceFrom(pos, 180f, 70f, null);
                // Only after the push: an enemy still above zero health plays hit sounds on a
                // one-in-five roll.
                if (gameScene.EnemyList[i].CurrentHealth > 0 && GameUtilities.Rand.Next(0, 5) == 0)
                {
                    gameScene.ZombieHitSounds(2);
                    SoundPlayer.PlaySound(SfxType.ZombieBeeingHit);
                }
            }
        }

        // Explode players
        for (int i = 0; i < gameScene.Team.Players.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(pos, gameScene.Team.Players[i].DrawPosition));
            if (d < GameConstants.ExploDamageRange)
            {
                // Players take the push with a flag that is true only while the scene is in
                // FightStatus.
                gameScene.Team.Players[i].ApplyPressureForceFrom(pos, 180f, 70f, gameScene.CurrentGameStatus == InGameStatus.FightStatus);
            }
        }

        // Remove Trap
        {
            Vector3 smokePos = pos;
            smokePos.Y = 0.2f;

            SpawnExplosionParticles(smokePos, 30, 16, gameScene);
            // The Remainder list is read from the old tile while the argument is evaluated, before
            // PlaceMapTile overwrites MapTiles[x, y].
            PlaceMapTile(x, y, GameAssets.PickRandomInt(gameScene.Level.GameMap.MapTiles[x, y].Remainder), gameScene.Level, 0);
            ScatterMarks(x, y, gameScene.Level, 30, 30, 45);
            // Written after ScatterMarks so the centre tile always ends with a mark and a short
            // 1–2 timer, overriding whatever the scatter rolled there.
            gameScene.Level.GameMap.Marks[x, y] = (byte)GameUtilities.Rand.Next(12, 14);
            gameScene.Level.GameMap.MarksTimer[x, y] = GameUtilities.RandomFloat(1.0f, 2.0f);

        }

    }

    /// <summary>
    /// Scatters marks within 3 tiles, a 7×7 square clipped to the map.
    /// </summary>
    public static void ScatterMarks(int x, int y, Level level, int chance, float from, float to)
    {
        ScatterMarksInArea(x, y, level, chance, 3, from, to);
    }

    /// <summary>
    /// Visits every tile in the (2·range+1)² square around (x, y). Tiles off the map are skipped by
    /// the bounds check, so edges and corners get fewer tiles. Each tile that passes the mark-value
    /// test gets an independent roll against chance, and a hit sets a new mark and a timer drawn
    /// from [from, to].
    /// </summary>
    public static void ScatterMarksInArea(int x, int y, Level level, int chance, int range, float from, float to)
    {
        // Blood
        for (int _x = x - range; _x <= x + range; _x++)
        {
            for (int _y = y - range; _y <= y + range; _y++)
            {
                if (_x >= 0 && _y >= 0 && _x < level.GameMap.WidthInTiles && _y < level.GameMap.HeightInTiles)
                {
                    // Only tiles whose current mark value passes this range test are eligible.
                    // Other tiles keep their mark untouched.
                    if (level.GameMap.Marks[_x, _y] > 6 ||
                        level.GameMap.Marks[_x, _y] < 0)
                    {
                        int r = GameUtilities.Rand.Next(0, 100);
                        // A larger chance means more hits. chance 0 only hits when the roll is 0,
                        // and 100 or more always hits.
                        if (chance >= r)
                        {
                            level.GameMap.MarksTimer[_x, _y] = GameUtilities.RandomFloat(from, to);
                            level.GameMap.Marks[_x, _y] = (byte)GameUtilities.Rand.Next(12, 14);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same sweep as ScatterMarksInArea, but with two independent rolls per eligible tile. The
    /// first roll picks a mark from Rand.Next(10, 12). Only if it misses does a second roll with
    /// the same chance pick from Rand.Next(12, 14). A tile can therefore get at most one new mark.
    /// </summary>
    public static void ScatterMixedMarksInArea(int x, int y, Level level, int chance, int range, float from, float to)
    {
        // Blood
        for (int _x = x - range; _x <= x + range; _x++)
        {
            for (int _y = y - range; _y <= y + range; _y++)
            {
                if (_x >= 0 && _y >= 0 && _x < level.GameMap.WidthInTiles && _y < level.GameMap.HeightInTiles)
                {
                    if (level.GameMap.Marks[_x, _y] > 6 ||
                        level.GameMap.Marks[_x, _y] < 0)
                    {
                        int r = GameUtilities.Rand.Next(0, 100);
                        if (chance >= r)
                        {
                            level.GameMap.MarksTimer[_x, _y] = GameUtilities.RandomFloat(from, to);
                            level.GameMap.Marks[_x, _y] = (byte)GameUtilities.Rand.Next(10, 12);
                        }
                        else
                        {
                            r = GameUtilities.Rand.Next(0, 100);
                            if (chance >= r)
                            {
                                level.GameMap.MarksTimer[_x, _y] = GameUtilities.RandomFloat(from, to);
                                level.GameMap.Marks[_x, _y] = (byte)GameUtilities.Rand.Next(12, 14);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawns particleCount explosion particles, fires shard bullets and adds smoke. It also bumps
    /// scene.ExplosionsChecker once per call.
    /// </summary>
    public static void SpawnExplosionParticles(Vector3 destination, int particleCount, int shardCount, InGameScene scene)
    {
        scene.ExplosionsChecker++;
        int particles = 0;
        int shards = 0;
        while (particles < particleCount)
        {
            // Each particle gets a random horizontal direction. The direction is also stored in
            // the static particleDirection, which the shard branch reads.
            scene.mExplosionParticleSystem.AddNewExplosionParticle(destination, particleDirection = new Vector3(GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f), 0, GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f)));

            // shards advances in step with particles, so the number of shards fired is
            // min(particleCount, shardCount). For example, 30 and 16 fire 16 shards; 4 and 16 fire
            // 4.
            if (shards < shardCount)
            {
                // Fire that shard
                particleDirection = Vector3.Normalize(particleDirection);
                particleDirection.Y = 0.0f;

                // destination is a local copy, so lowering it to 0.2 here only affects later
                // particles in this call. The first particle uses the caller's height.
                destination.Y = 0.2f;

                // The shard heads along a fresh random angle, independent of the particle's
                // direction.
                GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0, 360)), ref angleDirection);
                scene.BulletManager.FireRandomTypeSeventeenToNineteen(destination, angleDirection, 0.1f, null);
            }

            particles++;
            shards++;
        }

        // Smoke count is half the particle count, using integer division: 30 gives 15, and 1 gives
        // none. Each puff drifts upward from within ±9 on X and Z and 0–5 above destination, whose
        // Y may already be 0.2.
        int smokeCount = particleCount / 2;
        for (int i = 0; i < smokeCount; i++)
        {
            tempPosition.X = destination.X + GameUtilities.RandomFloat(-9, 9);
            tempPosition.Y = destination.Y + GameUtilities.RandomFloat(0.0f, 5);
            tempPosition.Z = destination.Z + GameUtilities.RandomFloat(-9, 9);
            scene.mSmokeFirePoisonParticleSystem.AddNewDriftingSmokeParticle(tempPosition, new Vector3(0, 0.15f, 0));
        }
    }

    /// <summary>
    /// Same sequence as ExplodeAt but with stronger pushes (260 and 80). It spawns only 4 explosion
    /// particles, and so 4 shards and 2 smoke puffs. Its marks use the mixed scatter with a 35–45
    /// timer.
    /// </summary>
    public static void ApplyLargeBlastDamage(int x, int y, Vector3 pos, InGameScene gameScene)
    {
        // Explode zombies
        for (int i = 0; i < gameScene.EnemyList.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(pos, gameScene.EnemyList[i].DrawPosition));
            if (d < GameConstants.ExploDamageRange)
            {
                // Force!
                gameScene.EnemyList[i].ApplyPressureForceFrom(pos, 260f, 80f, null);
                if (gameScene.EnemyList[i].CurrentHealth > 0 && GameUtilities.Rand.Next(0, 5) == 0)
                {
                    gameScene.ZombieHitSounds(2);
                    SoundPlayer.PlaySound(SfxType.ZombieBeeingHit);
                }
            }
        }

        // Explode players
        for (int i = 0; i < gameScene.Team.Players.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(pos, gameScene.Team.Players[i].DrawPosition));
            if (d < GameConstants.ExploDamageRange)
            {
                gameScene.Team.Players[i].ApplyPressureForceFrom(pos, 260f, 80f, gameScene.CurrentGameStatus == InGameStatus.FightStatus);
            }
        }

        tempPosition = pos;
        tempPosition.Y = 0.2f;
        // tempPosition is passed by value, so SpawnExplosionParticles overwriting it does not
        // change the argument.
        SpawnExplosionParticles(tempPosition, 4, 16, gameScene);

        // As in ExplodeAt, the old tile's Remainder list is read before the tile is replaced.
        PlaceMapTile(x, y, GameAssets.PickRandomInt(gameScene.Level.GameMap.MapTiles[x, y].Remainder), gameScene.Level, 0);
        ScatterMixedMarksInArea(x, y, gameScene.Level, 30, 3, 35.0f, 45.0f);
        gameScene.Level.GameMap.Marks[x, y] = (byte)GameUtilities.Rand.Next(12, 14);
        gameScene.Level.GameMap.MarksTimer[x, y] = GameUtilities.RandomFloat(1.0f, 2.0f);
    }

    /// <summary>
    /// Spawns 4 fire particles and 4 smoke-plus-splash particles around the enemy, then a splatter
    /// burst. xp is passed as that burst's smoke count with zero splatters.
    /// </summary>
    public static void SpawnFireAndSmokeBurst(Enemy targetEnemy, InGameScene scene, int xp)
    {
        SoundPlayer.PlaySound(SfxType.Explo_small1, 0.2f);

        for (int i = 0; i < 4; i++)
        {
            tempPosition.X = targetEnemy.DrawPosition.X + GameUtilities.RandomFloat(-5, 5);
            tempPosition.Y = targetEnemy.DrawPosition.Y + GameUtilities.RandomFloat(0.0f, 5);
            tempPosition.Z = targetEnemy.DrawPosition.Z + GameUtilities.RandomFloat(-5, 5);
            scene.mSmokeFirePoisonParticleSystem.AddNewFireParticle(tempPosition);
        }

        for (int i = 0; i < 4; i++)
        {
            tempPosition.X = targetEnemy.DrawPosition.X + GameUtilities.RandomFloat(-5, 5);
            tempPosition.Y = targetEnemy.DrawPosition.Y + GameUtilities.RandomFloat(0.0f, 5);
            tempPosition.Z = targetEnemy.DrawPosition.Z + GameUtilities.RandomFloat(-5, 5);
            scene.mSmokeFirePoisonParticleSystem.AddNewSmokeParticle(tempPosition);

            scene.mFastSplashParticleSystem.AddNewStandardSplashMediumParticle(tempPosition, new Vector3(GameUtilities.RandomFloat(-0.2f, 0.2f), GameUtilities.RandomFloat(0.1f, 0.3f), GameUtilities.RandomFloat(-0.2f, 0.2f)));
        }

        // Uses the position of the last smoke particle, not the enemy's position, as the burst
        // centre.
        SpawnSplatterBurst(tempPosition, xp, 0, scene);
    }

    /// <summary>
    /// Splatter burst with 4 smoke and 15–19 splatters, then a weak push (1, 1) on enemies in range
    /// with no owner.
    /// </summary>
    public static void ExplodeAndSplatter(Vector3 pos, InGameScene scene)
    {
        SpawnSplatterBurst(pos, 4, GameUtilities.Rand.Next(15, 20), scene);
        SoundPlayer.PlaySound(SfxType.Explo_small1, 0.2f);

        // Explode zombies
        for (int i = 0; i < scene.EnemyList.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(pos, scene.EnemyList[i].DrawPosition));
            if (d < GameConstants.ExploDamageRange)
            {
                scene.EnemyList[i].ApplyPressureForceFrom(pos, 1, 1f, null);
            }
        }

        // Explode players
        for (int i = 0; i < scene.Team.Players.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(pos, scene.Team.Players[i].DrawPosition));
            if (d < GameConstants.ExploDamageRange)
            {
                // This player overload takes the fight-status flag first, then the two scale
                // factors.
                scene.Team.Players[i].ApplyPressureForceFrom(pos, scene.CurrentGameStatus == InGameStatus.FightStatus, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Only players are pushed here. The range and the force scale with the enemy type's radius
    /// factor, and the damage with its damage factor. The splatter count is 10 ×
    /// ExplodingParticleCountFactor, truncated to int.
    /// </summary>
    public static void ExplodeEnemy(Enemy explodingEnemy, InGameScene scene, bool big)
    {
        tempPosition = explodingEnemy.DrawPosition;
        tempPosition.Y = 3.0f;
        SpawnSplatterBurst(explodingEnemy.DrawPosition, 10, (int)(10 * explodingEnemy.EnemyType.ExplodingParticleCountFactor), scene);
        SoundPlayer.PlaySound(SfxType.Explo_small1, 0.2f);

        // Explode players
        for (int i = 0; i < scene.Team.Players.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(explodingEnemy.DrawPosition, scene.Team.Players[i].DrawPosition));
            // For example, with a radius factor of 1.5, players within 1.5 × ExploDamageRange are
            // pushed.
            if (d < GameConstants.ExploDamageRange * explodingEnemy.EnemyType.ExplodingForceRadiusFactor)
            {
                scene.Team.Players[i].ApplyPressureForceFrom(explodingEnemy.DrawPosition, scene.CurrentGameStatus == InGameStatus.FightStatus, explodingEnemy.EnemyType.ExplodingForceRadiusFactor, explodingEnemy.EnemyType.ExplodingForceDamageFactor);
            }
        }

        // Tiles are only damaged for a big explosion.
        if (big)
            DestroyNearbyTiles(explodingEnemy, scene);
    }

    /// <summary>
    /// Damages tiles in a square around the enemy's tile, then adds drifting smoke. By default the
    /// square is 3×3. A positive building range takes precedence over a player range, and either
    /// one sets the half-width to (int)(range × 0.6). For example, range 10 gives 6, a 13×13
    /// square.
    /// </summary>
    public static void DestroyNearbyTiles(Enemy explodingEnemy, InGameScene scene)
    {
        Level myLevel = scene.Level;

        int lowX = explodingEnemy.MapTilePositionX - 1;
        int highX = explodingEnemy.MapTilePositionX + 1;
        int lowY = explodingEnemy.MapTilePositionY - 1;
        int highY = explodingEnemy.MapTilePositionY + 1;

        if (explodingEnemy.EnemyType.ExplodeNearBuildingRange > 0)
        {
            lowX = explodingEnemy.MapTilePositionX - (int)(explodingEnemy.EnemyType.ExplodeNearBuildingRange * 6f / 10f);
            highX = explodingEnemy.MapTilePositionX + (int)(explodingEnemy.EnemyType.ExplodeNearBuildingRange * 6f / 10f);
            lowY = explodingEnemy.MapTilePositionY - (int)(explodingEnemy.EnemyType.ExplodeNearBuildingRange * 6f / 10f);
            highY = explodingEnemy.MapTilePositionY + (int)(explodingEnemy.EnemyType.ExplodeNearBuildingRange * 6f / 10f);
        }
        else if (explodingEnemy.EnemyType.ExplodeNearPlayerRange > 0)
        {
            lowX = explodingEnemy.MapTilePositionX - (int)(explodingEnemy.EnemyType.ExplodeNearPlayerRange * 6f / 10f);
            highX = explodingEnemy.MapTilePositionX + (int)(explodingEnemy.EnemyType.ExplodeNearPlayerRange * 6f / 10f);
            lowY = explodingEnemy.MapTilePositionY - (int)(explodingEnemy.EnemyType.ExplodeNearPlayerRange * 6f / 10f);
            highY = explodingEnemy.MapTilePositionY + (int)(explodingEnemy.EnemyType.ExplodeNearPlayerRange * 6f / 10f);
        }

        // Clamps the square to the map, so the loops never index outside the tile arrays.
        if (lowX < 0)
            lowX = 0;
        if (highX >= myLevel.GameMap.WidthInTiles)
            highX = myLevel.GameMap.WidthInTiles - 1;
        if (lowY < 0)
            lowY = 0;
        if (highY >= myLevel.GameMap.HeightInTiles)
            highY = myLevel.GameMap.HeightInTiles - 1;

        // Destroy Civil structs
        for (int x = lowX; x <= highX; x++)
        {
            for (int y = lowY; y <= highY; y++)
            {
                // Only tile types with a positive explosion factor and positive maximum charges
                // take damage.
                if (myLevel.GameMap.MapTiles[x, y].ExplosionEffectFactor > 0 && myLevel.GameMap.MapTiles[x, y].Charges > 0)
                {
                    // Ignore Flag and Walls
                    if (myLevel.GameMap.MapTiles[x, y].Remainder.Length != 1 || myLevel.GameMap.MapTiles[x, y].Remainder[0] > 0)
                    {
                        // Compute the damage
                        float damage = myLevel.GameMap.MapTiles[x, y].Charges *
                                       myLevel.GameMap.MapTiles[x, y].ExplosionEffectFactor;

                        myLevel.GameMap.MapTilesCharges[x, y] -= damage;
                        if (myLevel.GameMap.MapTilesCharges[x, y] <= 0)
                        {
                            // When charges reach zero or below, the tile becomes one of its
                            // Remainder types, with cash reset to 0.
                            PlaceMapTile(x, y, GameAssets.PickRandomInt(myLevel.GameMap.MapTiles[x, y].Remainder), myLevel, 0);
                        }
                    }
                }
            }
        }

        // The smoke count goes through MainGame.ScaleValue. The puffs spread ±19 on X and Z, wider
        // than the other smoke helpers.
        int t = MainGame.ScaleValue(10);
        // Explode SpecialSmoke
        for (int i = 0; i < t; i++)
        {
            tempPosition.X = explodingEnemy.DrawPosition.X + GameUtilities.RandomFloat(-19, 19);
            tempPosition.Y = explodingEnemy.DrawPosition.Y + GameUtilities.RandomFloat(0.0f, 5);
            tempPosition.Z = explodingEnemy.DrawPosition.Z + GameUtilities.RandomFloat(-19, 19);
            scene.mSmokeFirePoisonParticleSystem.AddNewDriftingSmokeParticle(tempPosition, new Vector3(0, 0.15f, 0));
        }
    }

    /// <summary>
    /// The smokeCount passed in is run through MainGame.ScaleValue, and both smoke loops use the
    /// scaled value. The first loop adds drifting smoke with random velocity. The second adds smoke
    /// with a fixed upward drift plus a splash particle at the same point.
    /// </summary>
    public static void SpawnSplatterBurst(Vector3 destination, int smokeCount, int splatterCount, InGameScene scene)
    {
        smokeCount = MainGame.ScaleValue(smokeCount);
        for (int i = 0; i < smokeCount; i++)
        {
            tempPosition.X = destination.X + GameUtilities.RandomFloat(-5, 5);
            tempPosition.Y = destination.Y + GameUtilities.RandomFloat(1, 5);
            tempPosition.Z = destination.Z + GameUtilities.RandomFloat(-5, 5);
            scene.mSmokeFirePoisonParticleSystem.AddNewDriftingSmokeParticle(tempPosition, new Vector3(GameUtilities.RandomFloat(-0.2f, 0.2f), GameUtilities.RandomFloat(0.1f, 0.6f), GameUtilities.RandomFloat(-0.2f, 0.2f)));
        }

        for (int i = 0; i < smokeCount; i++)
        {
            tempPosition.X = destination.X + GameUtilities.RandomFloat(-5, 5);
            tempPosition.Y = destination.Y + GameUtilities.RandomFloat(1, 5);
            tempPosition.Z = destination.Z + GameUtilities.RandomFloat(-5, 5);
            scene.mSmokeFirePoisonParticleSystem.AddNewDriftingSmokeParticle(tempPosition, new Vector3(0, 0.15f, 0));
            scene.mFastSplashParticleSystem.AddNewStandardSplashMediumParticle(tempPosition, new Vector3(GameUtilities.RandomFloat(-0.2f, 0.2f), GameUtilities.RandomFloat(0.1f, 0.6f), GameUtilities.RandomFloat(-0.2f, 0.2f)));
        }

        int splatters = 0;
        int shards = 0;
        // Each splatter adds one remains particle and fires one shard. shards stays equal to
        // splatters, so the inner test always holds. splatterCount 0 adds neither.
        while (splatters < splatterCount)
        {
            scene.mSlowSplatterParticleSystem.AddNewRemainsSplatterParticle(destination);

            if (shards < splatterCount)
            {
                particleDirection = Vector3.Normalize(particleDirection);
                particleDirection.Y = 0.0f;

                // The first remains particle uses the caller's height; the later particles and
                // every shard start from 0.2.
                destination.Y = 0.2f;

                GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0, 360)), ref angleDirection);
                scene.BulletManager.FireRandomTypeTwentyTwoToTwentyFour(destination, angleDirection, 0.1f, null);
            }

            splatters++;
            shards++;
        }
    }

    /// <summary>
    /// Smaller owner-credited blast. Enemies are pushed with force values 70 and 14 and credited to
    /// owner. It spawns 11–18 attributed explosion particles at ground level and marks a 3×3 area
    /// with a 10–15 timer. Unlike the other tile-position blasts, the tile itself is not replaced.
    /// </summary>
    public static void ApplyBlastWithOwner(int x, int y, Vector3 pos, InGameScene gameScene, Player owner)
    {
        // Explode zombies
        for (int i = 0; i < gameScene.EnemyList.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(pos, gameScene.EnemyList[i].DrawPosition));
            if (d < GameConstants.ExploDamageRange)
            {
                // Force!
                gameScene.EnemyList[i].ApplyPressureForceFrom(pos, 70f, 14f, owner);
                if (gameScene.EnemyList[i].CurrentHealth > 0 && GameUtilities.Rand.Next(0, 5) == 0)
                {
                    gameScene.ZombieHitSounds(2);
                    SoundPlayer.PlaySound(SfxType.ZombieBeeingHit);
                }
            }
        }

        // Explode players
        for (int i = 0; i < gameScene.Team.Players.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(pos, gameScene.Team.Players[i].DrawPosition));
            if (d < GameConstants.ExploDamageRange)
            {
                gameScene.Team.Players[i].ApplyPressureForceFrom(pos, 70f, 14f, gameScene.CurrentGameStatus == InGameStatus.FightStatus);
            }
        }

        tempPosition = pos;
        tempPosition.Y = 0.2f;
        SpawnAttributedExplosion(tempPosition, GameUtilities.Rand.Next(11, 19), gameScene, owner);
        ScatterMixedMarksInArea(x, y, gameScene.Level, 20, 1, 10.0f, 15.0f);
    }

    /// <summary>
    /// Spawns an attributed explosion and plays a sound, then pushes enemies in range with force
    /// (1, 1) credited to owner. Players are pushed with factors 1 and 1.
    /// </summary>
    public static void ExplodeWithCredit(Vector3 destination, InGameScene scene, Player owner, int particleCount)
    {
        SpawnAttributedExplosion(destination, particleCount, scene, owner);
        SoundPlayer.PlaySound(SfxType.Explo_small1, 0.2f);

        // foreach over EnemyList: if ApplyPressureForceFrom adds or removes enemies from that list
        // during the loop, enumeration throws.
        foreach (var enemyToList in scene.EnemyList)
        {
            float distance = System.Math.Abs(Vector3.Distance(destination, enemyToList.DrawPosition));
            if (distance < GameConstants.ExploDamageRange)
            {
                enemyToList.ApplyPressureForceFrom(destination, 1, 1f, owner);
            }
        }

        for (int i = 0; i < scene.Team.Players.Count; i++)
        {
            float d = System.Math.Abs(Vector3.Distance(destination, scene.Team.Players[i].DrawPosition));
            if (d < GameConstants.ExploDamageRange)
            {
                scene.Team.Players[i].ApplyPressureForceFrom(destination, scene.CurrentGameStatus == InGameStatus.FightStatus, 1, 1);
            }
        }
    }

    /// <summary>
    /// Like SpawnExplosionParticles, but every particle fires a shard, so particleCount shards in
    /// all, with no separate cap. Each shard is credited to owner. It also plays the small
    /// explosion sound itself.
    /// </summary>
    public static void SpawnAttributedExplosion(Vector3 destination, int particleCount, InGameScene scene, Player owner)
    {
        scene.ExplosionsChecker++;
        int particles = 0;
        while (particles < particleCount)
        {
            scene.mExplosionParticleSystem.AddNewExplosionParticle(destination, particleDirection = new Vector3(GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f), 0, GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f)));

            particleDirection = Vector3.Normalize(particleDirection);
            particleDirection.Y = 0.0f;

            destination.Y = 0.2f;

            GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0, 360)), ref angleDirection);
            Bullet shard = scene.BulletManager.FireRandomTypeSeventeenToNineteen(destination, angleDirection, 0.1f, owner);
            // FireRandomTypeSeventeenToNineteen can return null. The owner is only written back
            // onto a returned bullet.
            if (shard != null)
            {
                shard.PlayerOwner = owner;
            }

            particles++;
        }

        int smokeCount = particleCount / 2;
        for (int i = 0; i < smokeCount; i++)
        {
            tempPosition.X = destination.X + GameUtilities.RandomFloat(-9, 9);
            tempPosition.Y = destination.Y + GameUtilities.RandomFloat(0.0f, 5);
            tempPosition.Z = destination.Z + GameUtilities.RandomFloat(-9, 9);
            scene.mSmokeFirePoisonParticleSystem.AddNewDriftingSmokeParticle(tempPosition, new Vector3(0, 0.15f, 0));
        }

        SoundPlayer.PlaySound(SfxType.Explo_small1, 0.2f);
    }

    /// <summary>
    /// Poison explosion with 5 particles and 3–5 shard rolls, so at most 5 shards.
    /// </summary>
    public static void ExplodeSmall(Vector3 destination, InGameScene scene, float shardSpread, Player owner)
    {
        SpawnPoisonExplosion(destination, 5, GameUtilities.Rand.Next(3, 6), scene, shardSpread, owner);
        SoundPlayer.PlaySound(SfxType.Explo_small1, 0.2f);
    }

    /// <summary>
    /// Poison explosion with 30 particles and 11–24 shard rolls. Since the particles outnumber the
    /// rolls, the roll sets the shard count.
    /// </summary>
    public static void ExplodeLarge(Vector3 destination, InGameScene scene, float shardSpread, Player owner)
    {
        SpawnPoisonExplosion(destination, 30, GameUtilities.Rand.Next(11, 25), scene, shardSpread, owner);
        SoundPlayer.PlaySound(SfxType.Explo_small1, 0.2f);
    }

    /// <summary>
    /// Poison explosion with 3 particles. The shard roll of 3–4 is capped at 3 by the particle
    /// count.
    /// </summary>
    public static void ExplodeMedium(Vector3 destination, InGameScene scene, float shardSpread, Player owner)
    {
        SpawnPoisonExplosion(destination, 3, GameUtilities.Rand.Next(3, 5), scene, shardSpread, owner);
        SoundPlayer.PlaySound(SfxType.Explo_small1, 0.2f);
    }

    /// <summary>
    /// Adds particleCount poison particles and fires min(particleCount, shardCount) shards. The
    /// splutters counter moves in step with the loop counter.
    /// </summary>
    public static void SpawnPoisonExplosion(Vector3 destination, int particleCount, int shardCount, InGameScene scene, float shardSpread, Player owner)
    {
        scene.ExplosionsChecker++;
        int shards = 0;
        int splutters = 0;
        while (shards < particleCount)
        {
            scene.mExplosionParticleSystem.AddNewPoisonExplosionParticle(destination, particleDirection = new Vector3(GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f), 0, GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f)));

            if (splutters < shardCount)
            {
                // Fire that shard
                particleDirection = Vector3.Normalize(particleDirection);
                particleDirection.Y = 0.0f;

                // Each shard starts at a random point within ±14 of destination on X and Z, at
                // height 0.2. destination itself is never changed here.
                tempPosition.X = destination.X + GameUtilities.RandomFloat(-14, 14f);
                tempPosition.Y = 0.2f;
                tempPosition.Z = destination.Z + GameUtilities.RandomFloat(-14, 14f);

                GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0, 360)), ref angleDirection);

                // The shard flies along the particle's own normalised direction. Its last argument
                // is shardSpread lowered by a random 2–15: for example, shardSpread 30 gives
                // 15–28. The owner is set on the returned bullet only when it is not null.
                Bullet shard = scene.BulletManager.FireWithSpeed(tempPosition, particleDirection, 0.1f, null, 0.002f, 0.003f, shardSpread + GameUtilities.RandomFloat(-15f, -2f));
                if (shard != null)
                {
                    shard.PlayerOwner = owner;
                }
            }


            shards++;
            splutters++;
        }
    }


    /// <summary>
    /// Frozen explosion with 11–14 particles before scaling.
    /// </summary>
    public static void ExplodeRandomSize(Vector3 destination, InGameScene scene)
    {
        SpawnFrozenExplosion(destination, GameUtilities.Rand.Next(11, 15), scene);
    }

    /// <summary>
    /// Fires particleCount shards from destination at height 0.2, each along a random angle, with
    /// range arguments 0.1 and 0.4. No particles are spawned.
    /// </summary>
    public static void SpawnBulletSpray(Vector3 destination, int particleCount, InGameScene scene)
    {
        for (int i = 0; i < particleCount; i++)
        {
            {
                scratchDirection = new Vector3(GameUtilities.RandomFloat(-0.25f, 0.25f), 0, GameUtilities.RandomFloat(-0.25f, 0.25f));
                scratchDirection = Vector3.Normalize(scratchDirection);
                scratchDirection = Vector3.Normalize(scratchDirection);

                scratchDirection.Y = 0.0f;

                destination.Y = 0.2f;

                GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0, 360)), ref angleDirection);
                scene.BulletManager.FireFromPointRange(destination, angleDirection, 0.1f, null, 0.1f, 0.4f);
            }
        }
    }

    /// <summary>
    /// Fires shards in the same pattern as SpawnBulletSpray, writing its direction into the shared
    /// particleDirection.
    /// </summary>
    public static void SpawnBulletSprayWithSpeed(Vector3 destination, int particleCount, float speed, InGameScene scene)
    {
        for (int i = 0; i < particleCount; i++)
        {
            {
                particleDirection = new Vector3(GameUtilities.RandomFloat(-0.25f, 0.25f), 0, GameUtilities.RandomFloat(-0.25f, 0.25f));
                particleDirection = Vector3.Normalize(particleDirection);
                particleDirection = Vector3.Normalize(particleDirection);

                particleDirection.Y = 0.0f;

                destination.Y = 0.2f;

                GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0, 360)), ref angleDirection);
                scene.BulletManager.FireFromPointRange(destination, angleDirection, 0.1f, null, 0.1f, 0.4f);
            }
        }
    }

    /// <summary>
    /// The particle count is scaled by MainGame.ScaleValue. Each iteration adds a frozen particle
    /// and fires a scaled shard along a random horizontal angle.
    /// </summary>
    public static void SpawnFrozenExplosion(Vector3 destination, int particleCount, InGameScene scene)
    {
        scene.ExplosionsChecker++;
        int max = MainGame.ScaleValue(particleCount);
        for (int i = 0; i < max; i++)
        {
            scene.mExplosionParticleSystem.AddNewFrozenExplosionParticle(destination, particleDirection = new Vector3(GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f), 0, GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f)));
            particleDirection = Vector3.Normalize(particleDirection);

            // destination wanders: each iteration adds up to ±2 on X and Z to the previous
            // position. After 10 iterations the origin can have drifted up to ±20. The first
            // particle still uses the caller's height.
            destination.Y = 0.2f;
            destination.X = destination.X + GameUtilities.RandomFloat(-2, 2f);
            destination.Z = destination.Z + GameUtilities.RandomFloat(-2, 2f);

            GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0, 360)), ref angleDirection);
            // Converts the 2D angle vector into a horizontal 3D direction, with Y carried into Z.
            tempPosition.X = angleDirection.X;
            tempPosition.Y = 0;
            tempPosition.Z = angleDirection.Y;

            scene.BulletManager.FireScaled(destination, tempPosition, 0.1f, null, 0.01f, 2f);
        }
    }

    /// <summary>
    /// Same wandering pattern as SpawnFrozenExplosion but unscaled, with poison particles and aimed
    /// shots (0.02, 5) instead of scaled ones.
    /// </summary>
    public static void SpawnPoisonExplosionRing(Vector3 destination, int particleCount, InGameScene scene)
    {
        scene.ExplosionsChecker++;
        for (int i = 0; i < particleCount; i++)
        {
            scene.mExplosionParticleSystem.AddNewPoisonExplosionParticle(destination, particleDirection = new Vector3(GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f), 0, GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f)));
            particleDirection = Vector3.Normalize(particleDirection);

            destination.Y = 0.2f;
            destination.X = destination.X + GameUtilities.RandomFloat(-2, 2f);
            destination.Z = destination.Z + GameUtilities.RandomFloat(-2, 2f);

            GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0, 360)), ref angleDirection);
            tempPosition.X = angleDirection.X;
            tempPosition.Y = 0;
            tempPosition.Z = angleDirection.Y;

            scene.BulletManager.FireAimed(destination, tempPosition, 0.1f, null, 0.02f, 5f);
        }
    }

    /// <summary>
    /// Spawns a splatter set at the starting point first, before any wandering. Then it fires
    /// shardCount shards from an origin that drifts up to ±2 per shard, each along a random
    /// horizontal direction.
    /// </summary>
    public static void SpawnBulletRing(Vector3 destination, int shardCount, InGameScene scene)
    {
        scene.ExplosionsChecker++;
        SpawnSplatterSet(destination, scene);
        for (int i = 0; i < shardCount; i++)
        {
            destination.Y = 0.2f;
            destination.X = destination.X + GameUtilities.RandomFloat(-2, 2f);
            destination.Z = destination.Z + GameUtilities.RandomFloat(-2, 2f);

            GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0, 360)), ref angleDirection);
            tempPosition.X = angleDirection.X;
            tempPosition.Y = 0;
            tempPosition.Z = angleDirection.Y;

            scene.BulletManager.FireRandomTypeTwentyEight(destination, tempPosition, 0.1f);
        }
    }

    /// <summary>
    /// Splatter set of 6 special, 6 standard and 20 remains particles, each count scaled.
    /// </summary>
    public static void SpawnSplatterSet(Vector3 destination, InGameScene scene)
    {
        SpawnSplatters(destination, 6, 6, 20, scene);
    }

    /// <summary>
    /// Three loops, each with its count passed through MainGame.ScaleValue. Special and standard
    /// splatters land within ±3 on X and Z and 0–8 above destination. Remains stay tighter, within
    /// ±1. tempPosition is reset to destination on each iteration, so offsets do not accumulate.
    /// </summary>
    public static void SpawnSplatters(Vector3 destination, int specialCount, int standardCount, int remainsCount, InGameScene scene)
    {
        int t = MainGame.ScaleValue(specialCount);
        for (int i = 0; i < t; i++)
        {
            tempPosition = destination;
            tempPosition.X += GameUtilities.RandomFloat(-3, 3);
            tempPosition.Y += GameUtilities.RandomFloat(0, 8f);
            tempPosition.Z += GameUtilities.RandomFloat(-3, 3);
            scene.AddSpecialSplatter(tempPosition);
        }

        t = MainGame.ScaleValue(standardCount);
        for (int i = 0; i < t; i++)
        {
            tempPosition = destination;
            tempPosition.X += GameUtilities.RandomFloat(-3, 3);
            tempPosition.Y += GameUtilities.RandomFloat(0, 8f);
            tempPosition.Z += GameUtilities.RandomFloat(-3, 3);
            scene.AddStandardSplatterAt(tempPosition, new Vector3(GameUtilities.RandomFloat(-0.3f, 0.3f), GameUtilities.RandomFloat(-0f, 0.7f), GameUtilities.RandomFloat(-0.3f, 0.3f)));
        }

        t = MainGame.ScaleValue(remainsCount);
        for (int i = 0; i < t; i++)
        {
            scene.mSlowSplatterParticleSystem.AddNewRemainsSplatterParticle(new Vector3(destination.X + GameUtilities.RandomFloat(-1, 1), destination.Y + GameUtilities.RandomFloat(0, 8f), destination.Z + GameUtilities.RandomFloat(-1, 1)));
        }
    }

    /// <summary>
    /// Explosion that sends shards away from the flag. It then pushes enemies in range with force
    /// (1, 1) credited to tp, and pushes players with factors 1 and 1.
    /// </summary>
    public static void ExplodeWithPlayerSplatter(Vector3 destination, Player tp, InGameScene scene)
    {
        ExplodeTowardFlag(destination, 15, 3, scene);
        {
            foreach (var enemyToList in scene.EnemyList)
            {
                float distance = System.Math.Abs(Vector3.Distance(destination, enemyToList.DrawPosition));
                if (distance < GameConstants.ExploDamageRange)
                {
                    enemyToList.ApplyPressureForceFrom(destination, 1, 1f, tp);
                }
            }

            for (int i = 0; i < scene.Team.Players.Count; i++)
            {
                float d = System.Math.Abs(Vector3.Distance(destination, scene.Team.Players[i].DrawPosition));
                if (d < GameConstants.ExploDamageRange)
                {
                    scene.Team.Players[i].ApplyPressureForceFrom(destination, scene.CurrentGameStatus == InGameStatus.FightStatus, 1, 1);
                }
            }
        }
    }

    /// <summary>
    /// Both the explosion particle count and the smoke count come from MainGame.ScaleValue(5), not
    /// from particleCount. shardCount sets how many flag-relative shards are fired.
    /// </summary>
    public static void ExplodeTowardFlag(Vector3 destination, int particleCount, int shardCount, InGameScene scene)
    {
        scene.ExplosionsChecker++;
        int max = MainGame.ScaleValue(5);
        int shards = 0;
        while (shards < max)
        {
            scene.mExplosionParticleSystem.AddNewExplosionParticle(destination, particleDirection = new Vector3(GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f), 0, GameUtilities.RandomFloat(-0.25f, 0.25f) * GameUtilities.RandomFloat(0.8f, 1.2f)));
            shards++;
        }

        for (int i = 0; i < max; i++)
        {
            tempPosition.X = destination.X + GameUtilities.RandomFloat(-9, 9);
            tempPosition.Y = destination.Y + GameUtilities.RandomFloat(0.0f, 5);
            tempPosition.Z = destination.Z + GameUtilities.RandomFloat(-9, 9);
            scene.mSmokeFirePoisonParticleSystem.AddNewDriftingSmokeParticle(tempPosition, new Vector3(0, 0.15f, 0));
        }

        // The unit vector from destination toward the flag's position.
        Vector3 diffvector = scene.Level.GameMap.FlagRealPos - destination;
        diffvector.Normalize();

        for (int i = 0; i < shardCount; i++)
        {
            tempPosition = destination;
            tempPosition.X = tempPosition.X + GameUtilities.RandomFloat(-5, 5);
            tempPosition.Y = 0.5f;
            tempPosition.Z = tempPosition.Z + GameUtilities.RandomFloat(-5, 5);

            // Negating X and Z points the shard away from the flag on the ground plane, and Y
            // keeps its sign. Jitter of ±0.1 is added after negation, so the direction is no
            // longer exactly unit length.
            Vector3 helper = diffvector;
            helper.X *= -1;
            helper.Z *= -1;
            helper.X = helper.X + GameUtilities.RandomFloat(-0.1f, 0.1f);
            helper.Z = helper.Z + GameUtilities.RandomFloat(-0.1f, 0.1f);
            scene.BulletManager.FireTypeFive(tempPosition, helper, 0.1f, null);
        }

        SoundPlayer.PlaySound(SfxType.Explo_small1, 0.2f);
    }

    /// <summary>
    /// Spawns MainGame.ScaleValue(5) electrical particles, each around a point within ±4 on X and Z
    /// and 0–2 above destination.
    /// </summary>
    public static void SpawnSplatterWave(Vector3 destination, InGameScene scene)
    {
        int t = MainGame.ScaleValue(5);
        for (int i = 0; i < t; i++)
        {
            tempPosition = destination;
            tempPosition.X += GameUtilities.RandomFloat(-4, 4);
            tempPosition.Y += GameUtilities.RandomFloat(0, 2);
            tempPosition.Z += GameUtilities.RandomFloat(-4, 4);

            // tempPosition is passed by value, so SpawnElectricalParticle can overwrite the shared
            // field without losing its argument.
            SpawnElectricalParticle(tempPosition, -2f, 2f, 1f, 9f, 4f, scene);
        }
    }

    /// <summary>
    /// Places one electrical particle at destination offset by X in [lowX, highX] and Z in [lowZ,
    /// highZ]. height is an absolute Y, not an offset. With SpawnSplatterWave's values (-2 to 2 on
    /// X, 1 to 9 on Z, height 4), the particles always land on the +Z side of their point.
    /// </summary>
    public static void SpawnElectricalParticle(Vector3 destination, float lowX, float highX, float lowZ, float highZ, float height, InGameScene scene)
    {
        tempPosition.X = destination.X + GameUtilities.RandomFloat(lowX, highX);
        tempPosition.Y = height;
        tempPosition.Z = destination.Z + GameUtilities.RandomFloat(lowZ, highZ);

        scene.mQuickStatusParticleSystem.AddNewElectricalParticle(tempPosition);
    }
}
