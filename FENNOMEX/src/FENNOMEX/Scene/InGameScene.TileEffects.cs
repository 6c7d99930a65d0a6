/*
 * Applies the per-call effects of map tiles on enemies and then on players. Each living entity is
 * mapped to the tile under its draw position, and that tile's damage, trigger, burn and
 * poison-mark rules are applied through per-tile arrays on level.GameMap: MapTilesCharges,
 * MapTileTriggerCooldownTimer, SpawnTimer, Marks and MarksTimer. A charge reaching zero or below
 * replaces the tile with one drawn from its Remainder. This code sets the cooldown and spawn
 * timers but never counts them down; a timer at zero or below counts as ready. UpdateHouseSmoke
 * separately emits fire and smoke particles from the house's hit points on a 0.65 second timer.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RendaTro;
using RendaTro.GameModel;
using FENNOMEX.Gfx.ParticleEx;

namespace FENNOMEX.Scene
{
 public partial class InGameScene : GameSceneBase
 {
  /// <summary>
  /// Enemies are handled before players, so tiles that enemies trigger or drain in this call
  /// already show their new charges, cooldowns and marks when the players are checked. Fields
  /// tempPosition and effectPosition are shared scratch vectors that each step overwrites before
  /// use.
  /// </summary>
  private void ApplyTileEffects()
         {
          // A paused call returns before anything runs, so no charges, timers, marks or health
          // change.
          if (isPaused)
           return;
             
          // These scratch values are reused for every enemy and player; ptr is filled by reference
          // on each conversion.
          int mapX, mapZ;
          Vector3 testPos;
          Point ptr = new Point();
          float damage;

          // Entities that are dead or dying are skipped, so they neither take damage nor use up
          // tile charges.
          for (int enemyIndex = 0; enemyIndex < enemies.Count; enemyIndex++)
           {
            Enemy enemy = enemies[enemyIndex];
            if ((!enemy.IsDead) && (!enemy.IsDying))
             {
              // Light is read at the enemy's own MapTilePosition and not at the offset tile found
              // below. It only decides whether blood splatter is drawn.
              float lightIntensity = level.GameMap.GetSafeLightValueAt(enemy.MapTilePositionX, enemy.MapTilePositionY);

              // position on tile
              testPos = enemy.DrawPosition;
              // The draw position is moved back by TileSizeD2 on X and Z before conversion, so the
              // tile chosen is the one under that shifted point.
              testPos.X -= TileSizeD2;
              testPos.Z -= TileSizeD2;

              ConvertPosToMapTile(testPos, ref ptr);
              mapX = ptr.X;
              mapZ = ptr.Y;

              // Column 0 and row 0 are skipped, as is anything at or beyond the width or height;
              // an enemy outside this range gets no tile effects this call.
              if ((mapX > 0) && (mapX < level.GameMap.WidthInTiles) &&
                     (mapZ > 0) && (mapZ < level.GameMap.HeightInTiles))
               {
                 // get the damage to Enemy according to map tile id.
                 damage = PassThrough(level.GameMap.GetDamageValueAt(mapX, mapZ, false), enemy);
                 // Damage is the tile value read as if not jumping, then passed through
                 // PassThrough with this enemy. Zero or negative means this tile deals no damage
                 // to it.
                 if (damage > 0.0f)
                  {
                   enemy.DoDamage(damage, null);

                   // A boss takes the damage but does not use up the tile's charge, so a boss
                   // alone never wears a damage tile out.
                   if (enemy.EnemyType.Category != EnemyClass.Boss)
                    {
                     // reduce damage charges of affected map tile.
                     level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;
                    }

                   // This check runs for bosses too, so a tile whose charge is already zero or
                   // below is still replaced when a boss stands on it.
                   if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                    {
                     // convert at end of damage to remainder tile
                     ExplosionEffects.PlaceMapTile(mapX, mapZ,
                      GameAssets.PickRandomInt(
                      level.GameMap.MapTiles[mapX, mapZ].Remainder),
                      level, 0);
                    }

                   // With light at or below 0.1 the damage still applies; only the splatter and
                   // the chance of a sound are dropped.
                   if (lightIntensity > 0.1f)
                    {
                     effectPosition.X = enemy.DrawPosition.X + GameUtilities.RandomFloat(-2, 2);
                     effectPosition.Y = GameUtilities.RandomFloat(0.5f, 3);
                     effectPosition.Z = enemy.DrawPosition.Z + GameUtilities.RandomFloat(-1.0f, 0);
                     
                     // The particle count goes through MainGame.ScaleValue, unlike the fixed six
                     // used for players.
                     int numParticles = MainGame.ScaleValue(6);
                     for (int i=0; i < numParticles; i++)
                      {
                       AddStandardSplatterAt(effectPosition, new Vector3(GameUtilities.RandomFloat(-0.2f, 0.2f), GameUtilities.RandomFloat(-0.3f, 0.3f), GameUtilities.RandomFloat(-0.1f, -0.2f)));
                      }
                     
                     // Rand.Next(0, 40) returns 0 to 39, giving a 1 in 40 chance, after which the
                     // sound player must also allow the request.
                     if (GameUtilities.Rand.Next(0, 40) == 0)
                      {
                       if (SoundPlayer.InGameSfxRequestsAllowed(SfxType.ZombieKill, 0.25f))
                        ZombieKillSounds();
                      }
                    }
                  }


                 // explode tiles
                 if (((level.GameMap.MapTiles[mapX, mapZ].Id == 5000) ||
                  (level.GameMap.MapTiles[mapX, mapZ].Id == 5002)) &&
                  (level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] <= 0.0f) &&
                  (enemy.EnemyType.Category != EnemyClass.Boss))
                  {
                   // This is the first branch of an else-if chain, so at most one trigger or burn
                   // rule fires per enemy per call. Ids 5000 and 5002 need a ready cooldown and a
                   // non-boss enemy.
                   Vector3 pos = TileToWorld(mapX, mapZ);
                   ApplyExplosionForce(pos, null);
                   // Rand.Next(12, 14) yields 12 or 13, which places the tile in the 12 to 13 mark
                   // band handled by the fire branch of the poison code below.
                   level.GameMap.Marks[mapX, mapZ] = GameUtilities.Rand.Next(12, 14);
                   level.GameMap.MarksTimer[mapX, mapZ] = GameUtilities.RandomFloat(1.0f, 2.0f);
                   level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;
                   // The two-second cooldown stops this tile from triggering again until something
                   // brings the timer back to zero or below.
                   level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] = 2.0f;

                   if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                    {
                     // convert at end of damage to remainder tile
                     ExplosionEffects.PlaceMapTile(mapX, mapZ,
                      GameAssets.PickRandomInt(level.GameMap.MapTiles[mapX, mapZ].Remainder),
                      level, 0);
                    }
                  }
                 // explode tiles
                 else if (((level.GameMap.MapTiles[mapX, mapZ].Id == 5006) ||
                  (level.GameMap.MapTiles[mapX, mapZ].Id == 5005)) &&
                  (level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] <= 0.0f) &&
                  (enemy.EnemyType.Category != EnemyClass.Boss))
                  {
                   // Ids 5006 and 5005 follow the same pattern as 5000 and 5002, but call
                   // ExplodeWithPlayerSplatter in place of ApplyExplosionForce.
                   Vector3 pos = TileToWorld(mapX, mapZ);
                   level.GameMap.Marks[mapX, mapZ] = GameUtilities.Rand.Next(12, 14);
                   level.GameMap.MarksTimer[mapX, mapZ] = GameUtilities.RandomFloat(1.0f, 2.0f);

                   ExplosionEffects.ExplodeWithPlayerSplatter(pos, null, this);

                   level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;
                   level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] = 2.0f;
                   if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                    {
                     // convert at end of damage to remainder tile
                     ExplosionEffects.PlaceMapTile(mapX, mapZ,
                       GameAssets.PickRandomInt(level.GameMap.MapTiles[mapX, mapZ].Remainder), level, 0);
                    }
                  }
                 else if (((level.GameMap.MapTiles[mapX, mapZ].Id == 4010) ||
                  (level.GameMap.MapTiles[mapX, mapZ].Id == 4011)) &&
                  (level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] <= 0.0f))
                  {
                   // This branch has no boss check, so bosses can trigger ids 4010 and 4011. It
                   // sets a shorter one-second cooldown than the other triggers.
                   Vector3 pos = TileToWorld(mapX, mapZ);
                   level.GameMap.Marks[mapX, mapZ] = GameUtilities.Rand.Next(12, 14);
                   level.GameMap.MarksTimer[mapX, mapZ] = GameUtilities.RandomFloat(1.0f, 2.0f);
                   level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;

                   level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] = 1.0f;
                   if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                    {
                     // convert at end of damage to remainder tile
                     ExplosionEffects.PlaceMapTile(mapX, mapZ,
                       GameAssets.PickRandomInt(
                       level.GameMap.MapTiles[mapX, mapZ].Remainder),
                       level, 0);

                     // The splatter wave is spawned only when this trigger uses up the tile's last
                     // charge, after the tile has been replaced.
                     ExplosionEffects.SpawnSplatterWave(pos, this);
                    }
                  }
                 else if (((level.GameMap.MapTiles[mapX, mapZ].Id == 6029) ||
                  (level.GameMap.MapTiles[mapX, mapZ].Id == 6020)) &&
                  (level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] <= 0.0f) &&
                  (enemy.EnemyType.Category != EnemyClass.Boss))
                  {
                   Vector3 pos = TileToWorld(mapX, mapZ);

                   // Ids 6029 and 6020 leave Marks and MarksTimer unchanged, unlike the other
                   // trigger branches.
                   ExplosionEffects.ExplodeRandomSize(pos, this);

                   level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;
                   level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] = 2.0f;
                   if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                    {
                     // convert at end of damage to remainder tile
                     ExplosionEffects.PlaceMapTile(mapX, mapZ,
                       GameAssets.PickRandomInt(
                       level.GameMap.MapTiles[mapX, mapZ].Remainder),
                       level, 0);
                    }
                  }
                 // burn tiles
                 else if (((level.GameMap.MapTiles[mapX, mapZ].Id == 4010) ||
                  (level.GameMap.MapTiles[mapX, mapZ].Id == 4011)) &&
                  (enemy.EnemyType.Category != EnemyClass.Boss) &&
                  (level.GameMap.SpawnTimer[mapX, mapZ] <= 0.0f))
                  {
                   // Because the earlier branch also matches 4010 and 4011 whenever the cooldown
                   // is ready, this burn branch is reached only while that cooldown is above zero,
                   // for non-boss enemies with a ready spawn timer.
                   level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;

                   if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                    {
                     
                     if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                      {
                       ExplosionEffects.PlaceMapTile(mapX, mapZ,
                        GameAssets.PickRandomInt(level.GameMap.MapTiles[mapX, mapZ].Remainder), level, 0);
                      }
                    }
                   else
                    {
                     // Setting SpawnTimer only while charges remain holds this burn off until the
                     // timer is back at zero or below. The same timer also gates the poison code
                     // below.
                     level.GameMap.SpawnTimer[mapX, mapZ] = 1.0f;
                    }

                   // The enemy burns for 4 seconds, with its first burn damage timer set to 0.6
                   // seconds.
                   enemy.BurningTime = 4.0f;
                   enemy.BurningNextDamageTimer = 0.6f;
                   tempPosition.X = enemy.DrawPosition.X + GameUtilities.RandomFloat(-3, 3);
                   tempPosition.Y = enemy.DrawPosition.Y;
                   tempPosition.Z = enemy.DrawPosition.Z + GameUtilities.RandomFloat(-3, 3);
                   // The push comes from a random point up to 3 units off on X and Z at the
                   // enemy's height.
                   enemy.ApplyPressureForceFrom(tempPosition, 1.0f, 1.0f, null);
                  }


                 // mark player and enemy tile poison damage
                 if ((level.GameMap.Marks[mapX, mapZ] > -1) && (level.GameMap.SpawnTimer[mapX, mapZ] <= 0.0f))
                  {
                   // Marks at -1 or below mean no mark. For enemies only marks above 6 act: 7 to
                   // 11 give poison damage and 12 to 13 give fire, while 0 to 6 and anything above
                   // 13 do nothing.
                   if (level.GameMap.Marks[mapX, mapZ] > 6)
                    {
                     if (level.GameMap.Marks[mapX, mapZ] <= 11)
                      {
                       // Enemies with AtomicImunity set ignore the 7 to 11 band entirely, with no
                       // damage, sound or particles.
                       if (enemy.EnemyType.AtomicImunity == false)
                        {
                         tempPosition.X = enemy.DrawPosition.X + GameUtilities.RandomFloat(-4, 4);
                         tempPosition.Y = enemy.DrawPosition.Y;
                         tempPosition.Z = enemy.DrawPosition.Z + GameUtilities.RandomFloat(-4, 4);

                         effectPosition.X = enemy.DrawPosition.X + GameUtilities.RandomFloat(-2, 2);
                         effectPosition.Y = GameUtilities.RandomFloat(0.5f, 3);
                         effectPosition.Z = enemy.DrawPosition.Z + GameUtilities.RandomFloat(-1.0f, 0);



                         // Below monsters take more damage from poison.
                         if ((enemy.EnemyType.Category.ToString() != Defines.EnemyCategoryBelow) &&
                          (enemy.EnemyType.Category.ToString() != Defines.EnemyCategoryBelow2))
                          {
                           // The damage is a random value between a tenth and a fifth of
                           // MaxHealth; with MaxHealth 100 that is 10 to 20.
                           enemy.DoDamage(GameUtilities.RandomFloat(enemy.MaxHealth / 10.0f, enemy.MaxHealth / 10.0f * 2.0f), null);
                          }
                         else
                          {
                           // Here the range is half to all of MaxHealth, so a MaxHealth of 100
                           // gives 50 to 100.
                           enemy.DoDamage(GameUtilities.RandomFloat(enemy.MaxHealth / 2.0f, enemy.MaxHealth / 2.0f * 2.0f), null);
                          }

                         // Rand.Next(0, 6) == 0 is a 1 in 6 chance. This branch sets no timer, so
                         // an enemy on the mark is hit again on every call.
                         if (GameUtilities.Rand.Next(0, 6) == 0)
                          {
                           SoundPlayer.PlaySound(SfxType.ZombieHurt);
                          }



                         // The same scaled count sets both the poison splatter and the atomic
                         // particle loops.
                         int j = MainGame.ScaleValue(4);
                         for (int i = 0; i < j; i++)
                          {
                           mSlowSplatterParticleSystem.AddNewPoisonSplatterParticle(effectPosition);
                          }

                         for (int i = 0; i < j; i++)
                          {
                           tempPosition.X = enemy.DrawPosition.X + GameUtilities.RandomFloat(-4, 4);
                           tempPosition.Y = enemy.DrawPosition.Y;
                           tempPosition.Z = enemy.DrawPosition.Z + GameUtilities.RandomFloat(-4, 4);

                           // Each atomic particle starts at its own random point up to 4 units off
                           // on X and Z; tempPosition is recomputed inside the loop for this
                           // reason.
                           SpawnAtomic(
                            tempPosition,
                            -2.0f, 2.0f,
                            1.0f, 9.0f,
                            1.0f);
                          }
                        }
                      }
                     else if (level.GameMap.Marks[mapX, mapZ] <= 13)
                      {
                       // The 12 to 13 band ignores AtomicImunity, so immune enemies still take
                       // fire damage here.
                       tempPosition.X = enemy.DrawPosition.X + GameUtilities.RandomFloat(-4, 4);
                       tempPosition.Y = enemy.DrawPosition.Y;
                       tempPosition.Z = enemy.DrawPosition.Z + GameUtilities.RandomFloat(-4, 4);

                       int l;
                       effectPosition.X = enemy.DrawPosition.X + GameUtilities.RandomFloat(-2, 2);
                       effectPosition.Y = GameUtilities.RandomFloat(0.5f, 3);
                       effectPosition.Z = enemy.DrawPosition.Z + GameUtilities.RandomFloat(-1.0f, 0);

                       if ((enemy.EnemyType.Category.ToString() != Defines.EnemyCategoryBelow) &&
                         (enemy.EnemyType.Category.ToString() != Defines.EnemyCategoryBelow2))
                        {
                         enemy.DoDamage(GameUtilities.RandomFloat(enemy.MaxHealth / 10.0f, enemy.MaxHealth / 10.0f * 2.0f), null);
                        }
                       else
                        {
                         // In this fire band the range is a quarter to a half of MaxHealth, so
                         // MaxHealth 100 gives 25 to 50.
                         enemy.DoDamage(GameUtilities.RandomFloat(enemy.MaxHealth / 4.0f, enemy.MaxHealth / 4.0f * 2.0f), null);
                        }

                       // BurningTime is set to 10 seconds on each call the enemy stays on the
                       // mark, so it stays topped up.
                       enemy.BurningTime = 10.0f;

                       if (GameUtilities.Rand.Next(0, 6) == 0)
                        {
                         SoundPlayer.PlaySound(SfxType.ZombieHurt);
                        }

                       // The fire count is a fixed 8 and is not passed through
                       // MainGame.ScaleValue.
                       l = 8;
                       for (int i = 0; i < l; i++)
                        {
                         tempPosition.X = enemy.DrawPosition.X + GameUtilities.RandomFloat(-4, 4);
                         tempPosition.Y = enemy.DrawPosition.Y;
                         tempPosition.Z = enemy.DrawPosition.Z + GameUtilities.RandomFloat(-4, 4);

                         SpawnFire(tempPosition, -2.0f, 2.0f, 1.0f, 9.0f, 1.0f);
                        }
                      }
                    }
                  }
               }
             }
           }

          // When players are suspended the method stops after the enemy pass, so enemy effects
          // still apply.
          if (arePlayersSuspended)
           return;

          // Players use the same half-tile offset and tile conversion as enemies.
          for (int playerIndex = 0; playerIndex < playerTeam.Players.Count; playerIndex++)
           {
            Player player = playerTeam.Players[playerIndex];
            if (!player.IsDead)
             {
              // position on tile
              testPos = player.DrawPosition;
              testPos.X -= TileSizeD2;
              testPos.Z -= TileSizeD2;

              ConvertPosToMapTile(testPos, ref ptr);
              mapX = ptr.X;
              mapZ = ptr.Y;

              // The player's jumping state is passed to the damage lookup, whereas enemies are
              // always read as not jumping.
              damage = level.GameMap.GetDamageValueAt(mapX, mapZ, player.IsJumping);
            
              if (damage > 0.0f)
               {
                // Difficulty scales only this tile damage: a raw value of 10 becomes 5 on Easy and
                // 18 on Hard.
                if (level.LevelDifficulty == LevelDifficulty.Easy)
                 {
                  damage *= 0.5f;
                 }
                else if (level.LevelDifficulty == LevelDifficulty.Hard)
                 {
                  damage *= 1.8f;
                 }

                player.CurrentHealth -= damage;

                // Every damaging hit on a player uses one charge, with no exemption like the one
                // for bosses.
                level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;

                if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                 {
                  // The player path replaces the tile through PickMapTileFromIds instead of
                  // PlaceMapTile. It also copies the new tile's clean-up time, scale and bullet hit
                  // box, so those arrays stay in step.
                  level.GameMap.MapTiles[mapX, mapZ] = GameAssets.PickMapTileFromIds(level.GameMap.MapTiles[mapX, mapZ].Remainder);
                  level.GameMap.CurrentCleanUpTime[mapX, mapZ] = level.GameMap.MapTiles[mapX, mapZ].CleanUpTime;
                  level.GameMap.ScaleMats[mapX, mapZ] = Matrix.CreateScale(1, level.GameMap.MapTiles[mapX, mapZ].YScale, 1);
                  ExplosionEffects.UpdateBulletHitBox(mapX, mapZ, level);
                 }

                // Splatter is drawn whatever the light level, and six particles are always used,
                // not scaled.
                effectPosition.X = player.DrawPosition.X + GameUtilities.RandomFloat(-2, 2);
                effectPosition.Y = GameUtilities.RandomFloat(0.5f, 3);
                effectPosition.Z = player.DrawPosition.Z + GameUtilities.RandomFloat(-1.0f, 0);
                for (int i = 0, n = 6; i < n; i++)
                 {
                  AddStandardSplatterAt(effectPosition, new Vector3(GameUtilities.RandomFloat(-0.2f, 0.2f), GameUtilities.RandomFloat(-0.3f, 0.3f), GameUtilities.RandomFloat(-0.1f, -0.2f)));
                 }

                // There is a 1 in 6 chance of a voice line for each call the player takes tile
                // damage.
                if (GameUtilities.Rand.Next(0, 6) == 0)
                 {
                  PlayPlayerVoice(player);
                 }
               }




              // explode tiles
              if (((level.GameMap.MapTiles[mapX, mapZ].Id == 5000) ||
               (level.GameMap.MapTiles[mapX, mapZ].Id == 5002)) &&
               (level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] <= 0.0f) &&
               (player.IsJumping == false))
               {
                // Ids 5000 and 5002 trigger for players only while they are not jumping; players
                // do not set Marks or MarksTimer here.
                Vector3 pos = TileToWorld(mapX, mapZ);

                ApplyExplosionForce(pos, null);

                level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] = 2.0f;
                   
                level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;
                if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                 {
                  // convert at end of damage to remainder tile
                  ExplosionEffects.PlaceMapTile(mapX, mapZ,
                   GameAssets.PickRandomInt(level.GameMap.MapTiles[mapX, mapZ].Remainder),
                   level, 0);
                 }
               }
              // explode tiles
              else if (((level.GameMap.MapTiles[mapX, mapZ].Id == 5006) ||
               (level.GameMap.MapTiles[mapX, mapZ].Id == 5005)) &&
               (level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] <= 0.0f) &&
               (player.IsJumping == false))
               {
                Vector3 pos = TileToWorld(mapX, mapZ);
                // As with 5000 and 5002, a jumping player does not set off 5005 or 5006.
                ExplosionEffects.ExplodeWithPlayerSplatter(pos, null, this);

                level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] = 2.0f;

                level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;
                if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                 {
                  // convert at end of damage to remainder tile
                  ExplosionEffects.PlaceMapTile(mapX, mapZ,
                   GameAssets.PickRandomInt(level.GameMap.MapTiles[mapX, mapZ].Remainder),
                   level, 0);
                 }
               }
              else if (((level.GameMap.MapTiles[mapX, mapZ].Id == 6029) ||
               (level.GameMap.MapTiles[mapX, mapZ].Id == 6020)) &&
               (level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] <= 0.0f))
               {
                // Ids 6029 and 6020 have no jumping check, so a jumping player still sets them
                // off.
                Vector3 pos = TileToWorld(mapX, mapZ);

                ExplosionEffects.ExplodeRandomSize(pos, this);
                level.GameMap.MapTileTriggerCooldownTimer[mapX, mapZ] = 2.0f;
                level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;
                if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                 {
                  // convert at end of damage to remainder tile
                  ExplosionEffects.PlaceMapTile(mapX, mapZ,
                   GameAssets.PickRandomInt(
                   level.GameMap.MapTiles[mapX, mapZ].Remainder),
                   level, 0);
                 }
               }
              // burn tiles
              else if (((level.GameMap.MapTiles[mapX, mapZ].Id == 4010) ||
               (level.GameMap.MapTiles[mapX, mapZ].Id == 4011)) &&
               (level.GameMap.SpawnTimer[mapX, mapZ] <= 0.0f))
               {
                // For players, 4010 and 4011 have no earlier trigger branch, so they burn whenever
                // the spawn timer is ready, whatever the trigger cooldown.
                level.GameMap.MapTilesCharges[mapX, mapZ] -= 1.0f;

                if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                 {
                  if (level.GameMap.MapTilesCharges[mapX, mapZ] <= 0.0f)
                   {
                    // convert at end of damage to remainder tile
                    ExplosionEffects.PlaceMapTile(mapX, mapZ,
                     GameAssets.PickRandomInt(level.GameMap.MapTiles[mapX, mapZ].Remainder),
                     level, 0);
                   }
                 }
                else
                 {
                  level.GameMap.SpawnTimer[mapX, mapZ] = 1.0f;
                 }


                 
                // The player burns for 3 seconds and Jumping is set to 3.
                player.BurningTime = 3.0f;
                player.Jumping = 3.0f;
                tempPosition.X = player.DrawPosition.X + GameUtilities.RandomFloat(-3, 3);
                tempPosition.Y = player.DrawPosition.Y;
                tempPosition.Z = player.DrawPosition.Z + GameUtilities.RandomFloat(-3, 3);
                // The player is pushed from a random point up to 3 units off on X and Z at the
                // player's height.
                player.ApplyPressureForceFrom(tempPosition, false, 1.0f, 1.0f);
               }




              // mark player and enemy tile poison damage
              if ((level.GameMap.Marks[mapX, mapZ] > -1) && (level.GameMap.SpawnTimer[mapX, mapZ] <= 0.0f))
               {
                // Any mark at 0 or above pushes the player, draws splatter and may play a voice
                // line before the band checks below, so marks above 13 still have these effects.
                tempPosition.X = player.DrawPosition.X + GameUtilities.RandomFloat(-4, 4);
                tempPosition.Y = player.DrawPosition.Y;
                tempPosition.Z = player.DrawPosition.Z + GameUtilities.RandomFloat(-4, 4);
                player.ApplyPressureForceFrom(tempPosition, false, 1.0f, 1.0f);


                effectPosition.X = player.DrawPosition.X + GameUtilities.RandomFloat(-2, 2);
                effectPosition.Y = GameUtilities.RandomFloat(0.5f, 3);
                effectPosition.Z = player.DrawPosition.Z + GameUtilities.RandomFloat(-1.0f, 0);
                // j starts as the scaled count of 3; only the 0 to 6 band changes it, so the 7 to
                // 13 bands loop with this smaller count.
                int j = MainGame.ScaleValue(3);
                for (int i = 0; i < j; i++)
                 {
                  mSlowSplatterParticleSystem.AddNewPoisonSplatterParticle(effectPosition);
                 }

                if (GameUtilities.Rand.Next(0, 6) == 0)
                 {
                  PlayPlayerVoice(player);
                 }


                // initial hit at standing on tile with poison
                if (level.GameMap.Marks[mapX, mapZ] <= 6)
                 {
                  // For marks 0 to 6 the player loses a tenth to a fifth of
                  // CharacterType.MaxHealth; MaxHealth 100 gives 10 to 20.
                  player.CurrentHealth -= GameUtilities.RandomFloat(player.CharacterType.MaxHealth / 10.0f, player.CharacterType.MaxHealth / 10.0f * 2.0f);
                  j = MainGame.ScaleValue(8);
                  for (int i = 0; i < j; i++)
                   {
                    tempPosition.X = player.DrawPosition.X + GameUtilities.RandomFloat(-4, 4);
                    tempPosition.Y = player.DrawPosition.Y;
                    tempPosition.Z = player.DrawPosition.Z + GameUtilities.RandomFloat(-4, 4);

                    SpawnGreenPoison(
                     tempPosition, -2.0f, 2.0f, 1.0f, 9.0f, 1.0f
                     );
                   }

                  // Only this band sets SpawnTimer, so the first hit of marks 0 to 6 cannot
                  // repeat, nor can any poison effect on this tile, until the timer is ready
                  // again.
                  level.GameMap.SpawnTimer[mapX, mapZ] = 1.0f;
                 }
                else if (level.GameMap.Marks[mapX, mapZ] <= 11)
                 {
                  // Marks 7 to 11 take a twentieth to a tenth of MaxHealth, so MaxHealth 100 gives
                  // 5 to 10. They set no timer, so this repeats on every call.
                  player.CurrentHealth -= GameUtilities.RandomFloat(player.CharacterType.MaxHealth / 20.0f, player.CharacterType.MaxHealth / 20.0f * 2.0f);
                  for (int i = 0; i < j; i++)
                   {
                    mSlowSplatterParticleSystem.AddNewPoisonSplatterParticle(effectPosition);
                   }

                  for (int i = 0; i < j; i++)
                   {
                    tempPosition.X = player.DrawPosition.X + GameUtilities.RandomFloat(-4, 4);
                    tempPosition.Y = player.DrawPosition.Y;
                    tempPosition.Z = player.DrawPosition.Z + GameUtilities.RandomFloat(-4, 4);

                    SpawnAtomic(tempPosition,
                     -2.0f, 2.0f,
                     1.0f, 9.0f,
                     1.0f);
                   }
                 }
                else if (level.GameMap.Marks[mapX, mapZ] <= 13)
                 {
                  // Marks 12 to 13 deal the same 5 to 10 per 100 MaxHealth as the band above, but
                  // spawn fire in place of atomic particles.
                  player.CurrentHealth -= GameUtilities.RandomFloat(player.CharacterType.MaxHealth / 20.0f, player.CharacterType.MaxHealth / 20.0f * 2.0f);
                  for (int i = 0; i < j; i++)
                   {
                    tempPosition.X = player.DrawPosition.X + GameUtilities.RandomFloat(-4, 4);
                    tempPosition.Y = player.DrawPosition.Y;
                    tempPosition.Z = player.DrawPosition.Z + GameUtilities.RandomFloat(-4, 4);

                    SpawnFire(tempPosition,
                     -2.0f, 2.0f,
                     1.0f, 9.0f,
                     1.0f);
                   }

                  // BurningTime is reset to 10 seconds on each call the player stands here.
                  player.BurningTime = 10.0f;                  
                 }

               }
             }
           }
        }

  /// <summary>
  /// Spawns fire and smoke particles on the house according to its damage.
  /// </summary>
  /// <param name="dt">Elapsed time</param>
  private void UpdateHouseSmoke(float dt)
   {
    // A paused call returns before the timer is counted down, so pausing does not use up the smoke
    // interval.
    if (isPaused)
     return;

    // The timer counts down on every call, but particles are added only once it reaches zero or
    // below.
    smokeTimer -= dt;

    // updated every 0.65 seconds
    float damage = (1.0f - (level.HouseHitpoints / level.MaxHouseHitPoints));
    // The fraction of lost hit points picks how many fire points are used; 30 of 100 left gives
    // 0.7 and steps of 7.
    int steps = (int)(10.0f * damage);
    // Full damage would give 10, so steps is capped at 9, which means handSlotPositions needs at
    // least nine entries. Hit points above the maximum give a negative count and no fire.
    steps = steps > 9 ? 9 : steps;

    if (smokeTimer <= 0)
     {

      for (int i = 0; i < steps; i++)
       {
        // Each fire point starts from its own slot position plus a small random offset, one
        // particle per slot per interval.
        tempPosition = handSlotPositions[i];

        tempPosition.X += GameUtilities.RandomFloat(-1.1f, 1.1f);
        tempPosition.Y += GameUtilities.RandomFloat(-1.3f, 1.1f);
        tempPosition.Z += GameUtilities.RandomFloat(-1.1f, 0.1f);

        mSmokeFirePoisonParticleSystem.AddNewFireParticle(tempPosition);
       }


      // The two smoke sources are added only while MainGame.FrameRate is above 30; fire particles
      // are added at any frame rate.
      if (MainGame.FrameRate > 30)
       {
        tempPosition.X = Controller.flagAnchor.X + GameUtilities.RandomFloat(-3.0f, 3.0f);
        tempPosition.Y = Controller.flagAnchor.Y + 10;
        tempPosition.Z = Controller.flagAnchor.Z + GameUtilities.RandomFloat(-2.0f, 0.0f);
        mSmokeFirePoisonParticleSystem.AddNewSmokeParticle(tempPosition);
       }

      if (MainGame.FrameRate > 30)
       {
        // This second smoke source sits at fixed world X and Z values with a random height of 7 to
        // 12, independent of the house damage.
        tempPosition.X = -235 + GameUtilities.RandomFloat(-5.0f, 5.0f);
        tempPosition.Y = GameUtilities.RandomFloat(7.0f, 12.0f);
        tempPosition.Z = -10 + GameUtilities.RandomFloat(-2.0f, 0.0f);
        mSmokeFirePoisonParticleSystem.AddNewSmokeParticle(tempPosition);
       }

      // The timer is reset to 0.65 rather than having the overshoot carried over, so each interval
      // starts from the call that fired.
      smokeTimer = 0.65f;
     }
   }
 }
}
