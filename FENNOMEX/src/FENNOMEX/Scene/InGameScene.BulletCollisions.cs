/*
 * Resolves bullet hits for one frame of the in-game scene in three passes over the bullet pool.
 * The first pass tests each active bullet against living enemies. If the bullet hit no enemy, it
 * tests other players, but only for team-attack bullets. If it has still hit nothing, it tests
 * blocked map tiles. Hits apply damage, status timers, particles, map marks and explosions, and
 * queue pool indices in mBulletsToRemove. The second pass retires bullets that sank below the
 * ground, and the third plays impact effects once for each inactive bullet flagged with
 * IsInputtedInEnemyAdd. Queued indices are deactivated only after each pass, so a bullet hit by
 * several targets within one pass still finishes that pass.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RendaTro;
using RendaTro.GameModel;
using FENNOMEX;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : GameSceneBase
    {
        /// <summary>
        /// Returns nothing; every result is written onto bullets, enemies, players, the map arrays
        /// and the particle systems. The scratch fields mBulletBoundingSphere, tempPosition,
        /// m_TilePosCalc, mSplashPos and SplashOffset are overwritten per bullet or per effect and
        /// carry no meaning from one bullet to the next, so any new code that reads them must set
        /// them first.
        /// </summary>
        private void UpdateBullets()
        {
            // Counted once, before any pass runs. All three loops walk indices 0 to numBullets -
            // 1, and the indices queued in mBulletsToRemove are positions in this same list, so
            // the pool order must not change while this method runs.
            int numBullets = bulletPool.Bullets.Count;

            // mBulletsToRemove holds indices into bulletPool.Bullets, not bullet references. One
            // index can be added more than once in a frame, for example once per player it
            // touches. Deactivating an already inactive bullet again has no extra effect, so
            // duplicates do no harm.
            mBulletsToRemove.Clear();

            // Foreach thru all bullets to see which one collided with stuff
            Bullet bullet;
            // First pass: collision tests. Order matters here, because enemies are tested first,
            // players only when no enemy was touched, and map tiles only when neither was touched,
            // so one bullet registers against at most one kind of target per frame.
            for (int i = 0; i < numBullets; i++)
            {
                // Set by any contact with an enemy, a player or a blocked tile, including enemies
                // that let bullets through. It gates the player and map tests and decides, at the
                // end of the pass, whether a still-active bullet gets its GenerationProgress
                // cooldown.
                bool collisionWithSomething = false;

                // Bullet is read from the list by index and changed in place. Range, IsActive and
                // GenerationProgress written below therefore stay on the pooled bullet.
                bullet = bulletPool.Bullets[i];

                // A bullet whose GenerationProgress is above zero is skipped by all collision
                // tests this frame. A bullet that hits something and stays active has
                // GenerationProgress raised at the end of this pass, so it cannot register again
                // while that value stays above zero.
                if (bullet.IsActive && bullet.GenerationProgress <= 0)
                {
                    // The sphere is rebuilt for every bullet, so the radius and center never carry
                    // over from the previous one.
                    mBulletBoundingSphere.Center = Vector3.Zero;
                    // Radius comes from the per-type table indexed by the BulletType value, so
                    // each bullet type has its own hit size regardless of how it is drawn.
                    mBulletBoundingSphere.Radius = GameAssets.ObjectBoundingSpheres[(int)bullet.BulletType].Radius;
                    // The sphere starts at the origin and is moved by a translation to the
                    // bullet's position. For a radius of 0.5 and a bullet at (10, 1, 4), the
                    // result is a sphere of radius 0.5 centered at (10, 1, 4). This one sphere is
                    // used for the enemy, player and blocked-tile tests that follow.
                    mBulletBoundingSphere=mBulletBoundingSphere.Transform(Matrix.CreateTranslation(bullet.Position));

                    // Count of poison splatter particles added per enemy hit by venom and acid
                    // bullets. It is taken from MainGame.ScaleValue(5) rather than a fixed 5.
                    var randBCount = MainGame.ScaleValue(5);

                    // Check for collision with Enemies
                    if (bullet.BulletType != BulletType.ElectricityAmmoAttackSparks && bullet.BulletType != BulletType.ElectricityAmmoAttackCircle && bullet.BulletType != BulletType.MoneyLaserBlue
                        && bullet.BulletType != BulletType.InkBubble && bullet.BulletType != BulletType.InkBucket && bullet.BulletType != BulletType.InkBlob)
                    {
                        // Light level at the enemy's map tile, read for every enemy before the
                        // dead check. Above 0.2 it allows the extra blood splashes and wall
                        // splatter, and above 0.1 it allows the floor splatter, so hits on enemies
                        // standing in dark tiles leave fewer marks. Bullets of the electricity,
                        // MoneyLaserBlue, InkBubble, InkBucket and InkBlob types never enter this
                        // loop and so never hit enemies.
                        float mapLightValue;
                        // Enemies are tested in list order. The loop breaks after a hit only once
                        // the bullet has been deactivated. Bullets that survive a hit
                        // (pass-through counters not yet used up, explosives not yet old enough,
                        // IceBlast, or any bullet against an enemy that lets bullets through) can
                        // therefore hit several enemies in one frame.
                        for (int n = 0; n < enemies.Count; n++)
                        {
                            mapLightValue = level.GameMap.GetSafeLightValueAt(enemies[n].MapTilePositionX, enemies[n].MapTilePositionY);

                            // Check for collision between bullet and enemy
                            if (!enemies[n].IsDead && !enemies[n].IsDying) // check if enemy is about to die or is dying already
                            {
                                // Box-versus-sphere test between the enemy's transformed bounding
                                // box and the bullet sphere built above. Touching counts as a hit
                                // even when the bullet is moving away.
                                BoundingBox enemyBB = enemies[n].TransformedBoundingBox;

                                if (enemyBB.Intersects(mBulletBoundingSphere))
                                {
                                    // Marked before the LetBulletsThrough check, so a pass-through
                                    // enemy still counts as a collision. The bullet then skips the
                                    // player and map tests and gets the GenerationProgress
                                    // cooldown at the end.
                                    collisionWithSomething = true;

                                    // Enemies that let bullets through skip all status effects,
                                    // explosions and hit counting below. Only fire and IceBlast
                                    // bullets affect them, through the two else-if branches after
                                    // this block. They still receive shock, damage, splatter and
                                    // the attack trigger further down, and the bullet is never
                                    // used up on them.
                                    if (!enemies[n].EnemyType.LetBulletsThrough)
                                    {
                                        // Fire bullets stack burning time. An enemy already
                                        // burning for 3 seconds ends with 8 to 13. One not burning
                                        // gets a fresh 5 to 10.
                                        if (BulletType.Molotov == bullet.BulletType ||
                                            BulletType.FlameSword == bullet.BulletType ||
                                            BulletType.FlameThrower == bullet.BulletType)
                                        {
                                            // Burn the boys
                                            if (enemies[n].BurningTime > 0) enemies[n].BurningTime += RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                            else enemies[n].BurningTime = RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                        }
                                        // Check for special bullet types
                                        if (bullet.IsFreezeBullet())
                                        {
                                            // Freeze time follows the same stacking rule as
                                            // burning: 5 to 10 seconds are added when the enemy is
                                            // already frozen, otherwise the timer is set to that
                                            // amount.
                                            if (enemies[n].IsFrozenTime > 0) enemies[n].IsFrozenTime += RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                            else enemies[n].IsFrozenTime = RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                        }
                                        // Burn bullets use the same rule as the fire types above.
                                        // A Molotov, FlameSword or FlameThrower that also reports
                                        // IsBurnBullet would run both blocks on one hit.
                                        if (bullet.IsBurnBullet())
                                        {
                                            if (enemies[n].BurningTime > 0) enemies[n].BurningTime += RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                            else enemies[n].BurningTime = RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                        }
                                        // Infection bullets stack poison time like freezing and
                                        // burning. When Rand.Next(0, 5) returns 0, they also set
                                        // off a small explosion at the bullet, which is passed the
                                        // bullet's owner.
                                        if (bullet.IsInfectionBullet())
                                        {
                                            if (enemies[n].IsPoisonTime > 0) enemies[n].IsPoisonTime += RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                            else enemies[n].IsPoisonTime = RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                            // Roll made again for every infected enemy the bullet
                                            // touches, so a pass-through infection bullet can
                                            // trigger several small explosions in one frame.
                                            if (RendaTro.GameUtilities.Rand.Next(0, 5) == 0)
                                            {
                                                ExplosionEffects.ExplodeSmall(bullet.Position, this, 8.0f, bullet.PlayerOwner);
                                            }
                                        }
                                        // Unlike the stacking rules above, InkFlamethrower
                                        // replaces the burning time outright with 12 to 20. An
                                        // enemy already burning for 25 seconds drops to that
                                        // range.
                                        if (bullet.BulletType == BulletType.InkFlamethrower)   // flame thrower
                                        {
                                            enemies[n].BurningTime = RendaTro.GameUtilities.RandomFloat(12f, 20f);
                                        }
                                        // Explosive types detonate on an enemy only once
                                        // bullet.Age has reached the type's GameAssets.ObjectArmor
                                        // entry. A younger explosive touching an enemy makes no
                                        // blast here, and the explosive branch of the removal
                                        // chain below leaves it active.
                                        if (bullet.BulletType == BulletType.RocketLauncher && bullet.Age >= GameAssets.ObjectArmor[(int)BulletType.RocketLauncher])
                                        {
                                            // Six explosion particles in total from two loops of
                                            // three. Each is scattered up to 4 units in X and Z
                                            // around the bullet, at an absolute height of 2 to 4,
                                            // with a small random horizontal drift and no vertical
                                            // speed.
                                            for (int k = 0; k < 3; k++)
                                            {
                                                // tempPosition is a shared scratch vector, so it is
                                                // reset from the bullet position before every offset
                                                // is applied.
                                                tempPosition = bullet.Position;
                                                tempPosition.X += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                                                tempPosition.Y = RendaTro.GameUtilities.RandomFloat(2f, 4f);
                                                tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                                                mExplosionParticleSystem.AddNewExplosionParticle(tempPosition, new Vector3(RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f), 0, RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f)));
                                            }
                                            for (int k = 0; k < 3; k++)
                                            {
                                                tempPosition = bullet.Position;
                                                tempPosition.X += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                                                tempPosition.Y = RendaTro.GameUtilities.RandomFloat(2f, 4f);
                                                tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                                                mExplosionParticleSystem.AddNewExplosionParticle(tempPosition, new Vector3(RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f), 0, RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f)));
                                            }

                                            // The rocket also sets the enemy on fire, stacking
                                            // onto existing burning time like the fire bullets.
                                            if (enemies[n].BurningTime > 0) enemies[n].BurningTime += RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                            else enemies[n].BurningTime= RendaTro.GameUtilities.RandomFloat(5f, 10f);

                                            // Shrapnel burst: a projectile count from
                                            // Rand.Next(22, 33) with 17 as the last argument,
                                            // spawned at the bullet position.
                                            SpawnProjectiles(bullet.Position, RendaTro.GameUtilities.Rand.Next(22, 33), 17f);

                                            // Writes a mark value from Rand.Next(12, 14) and a
                                            // timer of 2 to 3 seconds into the map's Marks and
                                            // MarksTimer arrays at the bullet's tile.
                                            // IsInsideMapBounds guards the array indices when the
                                            // rocket is outside the map grid.
                                            for (int k = 0; k < 3; k++)
                                            {
                                                m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                                                if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                                                {
                                                    level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(12, 14);
                                                    level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(2f, 3f);
                                                }
                                            }

                                            // Both fire explosion sounds start together on every
                                            // detonating rocket hit.
                                            SoundPlayer.StartSfx(SfxType.ExplosionFire1);
                                            SoundPlayer.StartSfx(SfxType.ExplosionFire2);
                                        }
                                        // Each remaining explosive type has its own blast call,
                                        // all gated by the same age rule. InkRainBolt passes 35
                                        // where Granade and ChemicalBomb pass Max_EnemyHandSlots,
                                        // and each passes bullet.PlayerOwner along.
                                        if (bullet.BulletType == BulletType.InkRainBolt && bullet.Age >= GameAssets.ObjectArmor[(int)BulletType.InkRainBolt])
                                        {
                                            ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, 35);
                                        }
                                        if (bullet.BulletType == BulletType.SpawnHandsBullet && bullet.Age >= GameAssets.ObjectArmor[(int)BulletType.SpawnHandsBullet])
                                        {
                                            // SpawnHandsBullet uses the large explosion with 22 as
                                            // its size argument, the same call LongPoisonSword
                                            // uses when it is used up.
                                            ExplosionEffects.ExplodeLarge(bullet.Position, this, 22f, bullet.PlayerOwner);
                                        }
                                        if (bullet.BulletType == BulletType.Granade && bullet.Age >= GameAssets.ObjectArmor[(int)BulletType.Granade])
                                        {
                                            ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, Max_EnemyHandSlots);
                                        }
                                        if (bullet.BulletType == BulletType.IntenseDirtyInk && bullet.Age >= GameAssets.ObjectArmor[(int)BulletType.IntenseDirtyInk])
                                        {
                                            // IntenseDirtyInk blasts by tile rather than by
                                            // radius. The bullet position is converted to map tile
                                            // coordinates and handed over together with the world
                                            // position and the owner.
                                            m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                                            ExplosionEffects.ApplyBlastWithOwner(m_TilePosCalc.X, m_TilePosCalc.Y, bullet.Position, this, bullet.PlayerOwner);
                                        }
                                        if (bullet.BulletType == BulletType.ChemicalBomb && bullet.Age >= GameAssets.ObjectArmor[(int)BulletType.ChemicalBomb])
                                        {
                                            ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, Max_EnemyHandSlots);
                                        }
                                        // From here, exactly one branch decides whether the bullet
                                        // survives this enemy. Pass-through types count hits in
                                        // bullet.Range. Each hit while Range is at or below the
                                        // limit adds one, and the first hit above the limit
                                        // deactivates the bullet and queues its index. From Range
                                        // 0, a Shuriken with limit 1 survives two hits and is
                                        // removed on the third.
                                        if (bullet.BulletType == BulletType.Shuriken)
                                        {
                                            // Range is shared with the player and map branches, so
                                            // hits on any kind of target use up the same count.
                                            if (bullet.Range <= 1) bullet.Range++;
                                            else
                                            {
                                                // IsActive is cleared right away, not only queued.
                                                // This is what lets the check at the end of the
                                                // enemy loop break out, so no later enemy in the
                                                // list is hit by this bullet.
                                                bullet.IsActive = false;
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (bullet.BulletType == BulletType.Molotov || bullet.BulletType == BulletType.FlameSword || bullet.BulletType == BulletType.FlameThrower)
                                        {
                                            // Fire bullets have limit 5. From Range 0 they pass
                                            // through six enemies and are removed on the seventh
                                            // hit.
                                            if (bullet.Range <= 5)
                                            {
                                                bullet.Range++;
                                            }
                                            else
                                            {
                                                bullet.IsActive = false;
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (bullet.BulletType == BulletType.VenomBlob)
                                        {
                                            // VenomBlob uses the same limit of 5 as the fire
                                            // bullets.
                                            if (bullet.Range <= 5)
                                            {
                                                bullet.Range++;
                                            }
                                            else
                                            {
                                                bullet.IsActive = false;
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (bullet.BulletType == BulletType.Sword)
                                        {
                                            // Sword also has limit 5 against enemies. It is tested
                                            // separately from the long sword types because those
                                            // add a finishing effect when used up.
                                            if (bullet.Range <= 5)
                                            {
                                                bullet.Range++;
                                            }
                                            else
                                            {
                                                bullet.IsActive = false;
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (bullet.BulletType == BulletType.LongFlameSword || bullet.BulletType == BulletType.LongSword || bullet.BulletType == BulletType.LongPoisonSword)
                                        {
                                            // The long swords count hits with limit 5 as well. On
                                            // the hit that uses them up, each type leaves its own
                                            // finishing effect before it is deactivated.
                                            if (bullet.Range <= 5)
                                            {
                                                bullet.Range++;
                                            }
                                            else
                                            {
                                                // LongSword adds an explosion particle and a mark on
                                                // the bullet's tile. The mark is written only when
                                                // that tile's MarksTimer has run down to zero or
                                                // below, so an existing live mark is kept, and the
                                                // break ends the inner loop once the mark is placed.
                                                if (bullet.BulletType == BulletType.LongSword)
                                                {
                                                    // tempPosition is not reset in this branch, so the
                                                    // particle appears wherever the scratch vector was
                                                    // last set.
                                                    mExplosionParticleSystem.AddNewExplosionParticle(tempPosition);
                                                    m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                                                    if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                                                    {
                                                        for (int x = m_TilePosCalc.X - 1; x < m_TilePosCalc.X + 2; x++)
                                                        {
                                                            for (int y = m_TilePosCalc.Y - 1; y < m_TilePosCalc.Y + 2; y++)
                                                            {
                                                                if (level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] <= 0)
                                                                {
                                                                    level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(12, 14);
                                                                    level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(3f, 6f);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // LongFlameSword follows the LongSword pattern but
                                                // draws its mark value from
                                                // Rand.Next(Max_EnemyHandSlots, 12) instead of
                                                // Rand.Next(12, 14).
                                                if (bullet.BulletType == BulletType.LongFlameSword)
                                                {
                                                    mExplosionParticleSystem.AddNewExplosionParticle(tempPosition);
                                                    m_TilePosCalc = ConvertPosToMapTile(bullet.Position);   
                                                    if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                                                    {
                                                        for (int x = m_TilePosCalc.X - 1; x < m_TilePosCalc.X + 2; x++)
                                                        {
                                                            for (int y = m_TilePosCalc.Y - 1; y < m_TilePosCalc.Y + 2; y++)
                                                            {
                                                                if (level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] <= 0)
                                                                {
                                                                    level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(Max_EnemyHandSlots, 12);
                                                                    level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(3f, 6f);
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // LongPoisonSword leaves no tile mark here. It adds
                                                // a poison explosion particle and a large explosion
                                                // with size 22, passed the bullet's owner.
                                                if (bullet.BulletType == BulletType.LongPoisonSword)
                                                {
                                                    mExplosionParticleSystem.AddNewPoisonExplosionParticle(tempPosition,Vector3.Zero);
                                                    m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                                                    m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                                                    ExplosionEffects.ExplodeLarge(bullet.Position, this, 22f, bullet.PlayerOwner);
                                                }

                                                // Reached for all three long sword types once their
                                                // limit is exceeded, after whichever finishing
                                                // effect applied.
                                                bullet.IsActive = false;
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (bullet.BulletType == BulletType.BulletInk)
                                        {
                                            // BulletInk counts enemy hits with limit 5 like the
                                            // other ink and fire types.
                                            if (bullet.Range <= 5)
                                            {
                                                bullet.Range++;
                                            }
                                            else
                                            {
                                                bullet.IsActive = false;
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (enemies[n].EnemyType.Id != 24 &&
                                                (
                                                 bullet.BulletType == BulletType.AcidBlob ||
                                                 bullet.BulletType == BulletType.BulletAcid ||
                                                 bullet.BulletType == BulletType.Venom)
                                               )
                                        {
                                            // Acid and venom bullets count hits with limit 3
                                            // except against enemy type Id 24. Against that type
                                            // this branch is skipped and none of the following
                                            // branches match, so the bullet falls to the final
                                            // else and is removed. The blood and damage blocks
                                            // below also skip this pairing, so such a bullet is
                                            // spent without dealing damage.
                                            if (bullet.Range <= 3)
                                            {
                                                bullet.Range++;
                                            }
                                            else
                                            {
                                                bullet.IsActive = false;
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (bullet.BulletType == BulletType.SawedOffShotgun || bullet.BulletType == BulletType.Pistols)
                                        {
                                            // Shotgun and pistol bullets have limit 3. From Range
                                            // 0 they survive four hits and are removed on the
                                            // fifth.
                                            if (bullet.Range <= 3)
                                            {
                                                bullet.Range++;
                                            }
                                            else
                                            {
                                                bullet.IsActive = false;
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (bullet.BulletType == BulletType.IceBlast)
                                        {
                                            // IceBlast is never used up by an enemy hit; it only
                                            // lengthens freezing. An already frozen enemy gains 1
                                            // to 2 seconds, capped at 10, so 9.5 plus 1.5 ends at
                                            // 10.0. An unfrozen one is set to 3 to 4 seconds.
                                            if (enemies[n].IsFrozenTime > 0)
                                            {
                                                enemies[n].IsFrozenTime += RendaTro.GameUtilities.RandomFloat(1.0f, 2.0f);
                                                if (enemies[n].IsFrozenTime > 10.0f)
                                                {
                                                    enemies[n].IsFrozenTime = 10.0f;
                                                }
                                            }
                                            else
                                            {
                                                enemies[n].IsFrozenTime = RendaTro.GameUtilities.RandomFloat(3.0f, 4.0f);
                                            }
                                        }
                                        else if (bullet.BulletType == BulletType.Granade ||
                                                 bullet.BulletType == BulletType.InkRainBolt ||
                                                 bullet.BulletType == BulletType.RocketLauncher ||
                                                 bullet.BulletType == BulletType.IntenseDirtyInk ||
                                                 bullet.BulletType == BulletType.ChemicalBomb ||
                                                 bullet.BulletType == BulletType.SpawnHandsBullet
                                                )
                                        {
                                            // Explosives old enough to detonate are deactivated and
                                            // added for removal, so the break below stops the enemy
                                            // loop and the bullet explodes only once on contact.
                                            if (bullet.Age >= GameAssets.ObjectArmor[(int)bullet.BulletType])
                                            {
                                                bullet.IsActive = false;
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else // delete all other bullets 
                                        {
                                            // Any bullet type not named in the branches above is
                                            // used up by its first enemy hit.
                                            bullet.IsActive = false;
                                            mBulletsToRemove.Add(i);
                                        }
                                    }
                                    else if (bullet.BulletType == BulletType.Molotov || bullet.BulletType == BulletType.FlameSword || bullet.BulletType == BulletType.FlameThrower)
                                    {
                                        // Against enemies that let bullets through, fire bullets
                                        // still stack burning time. No hit is counted, so the
                                        // bullet carries on.
                                        if (enemies[n].BurningTime > 0) enemies[n].BurningTime += RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                        else enemies[n].BurningTime = RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                    }
                                    else if (BulletType.IceBlast == bullet.BulletType)
                                    {
                                        // Against pass-through enemies, IceBlast only raises
                                        // freezing to a fresh 5 to 10 second roll and never
                                        // shortens it: with 7 seconds left, a roll of 6 leaves 7
                                        // and a roll of 9 sets 9. Range grows here with no limit
                                        // check.
                                        float freeze = RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                        if(enemies[n].IsFrozenTime<freeze){
                                            enemies[n].IsFrozenTime=freeze;
                                        }
                                        bullet.Range++;
                                    }

                                    // Check if we need to trigger an enemy attack
                                    if (bullet.ActivateAttackTileEnable)
                                    {
                                        // Every enemy hit, pass-through or not, may redirect the
                                        // enemy. A bullet carrying an attack tile takes precedence
                                        // over following the owner, and each redirect happens only
                                        // when Rand.Next(0, Max_EnemyHandSlots) returns more than
                                        // 2.
                                        if (RendaTro.GameUtilities.Rand.Next(0, Max_EnemyHandSlots) > 2)
                                        {
                                            enemies[n].TriggerAttackTile(bullet.ActivateAttackTileX, bullet.ActivateAttackTileY);
                                        }
                                    }
                                    else if (bullet.PlayerOwner != null)
                                    {
                                        if (RendaTro.GameUtilities.Rand.Next(0, Max_EnemyHandSlots) > 2)
                                        {
                                            enemies[n].TriggerFollowPlayer(bullet.PlayerOwner);
                                        }
                                    }
                                    // NOW delete/register the hit..
                                    bool playBulletCriticalEffect=false;
                                    if (RendaTro.GameUtilities.Rand.Next(0, 20) == 0) // BULLET CRITICAL CHANCE! 1/20 chance
                                    {
                                        playBulletCriticalEffect = true;
                                    }
                                    // Enemy emits blood
                                    if (enemies[n].EnemyType.Id != 24 ||
                                        (bullet.BulletType != BulletType.AcidBlob && bullet.BulletType != BulletType.BulletAcid && bullet.BulletType != BulletType.Venom))
                                    {
                                        // The blood splash is skipped for IceBlast and while the
                                        // enemy's SplatterTimer is above zero. It sits halfway
                                        // between bullet and enemy at height 2: a bullet at (10,
                                        // 1, 4) and an enemy drawn at (12, 3, 6) give (11, 2, 5)
                                        // after Y is forced to 2.
                                        if (bullet.BulletType != BulletType.IceBlast && enemies[n].SplatterTimer <= 0)
                                        {
                                            mSplashPos = (bullet.Position + enemies[n].DrawPosition)/2f;
                                            mSplashPos.Y = 2;

                                            mFastSplashParticleSystem.AddNewStandardSplashMediumParticle(mSplashPos, new Vector3(RendaTro.GameUtilities.RandomFloat(-0.4f, 0.4f),
                                                                                                 RendaTro.GameUtilities.RandomFloat(-0.3f, 0.3f),
                                                                                                 RendaTro.GameUtilities.RandomFloat(-0.3f, -0.7f)));

                                            // Venom and acid bullets add randBCount slow poison
                                            // splatter particles at the same splash point.
                                            if (bullet.BulletType == BulletType.VenomBlob || bullet.BulletType == BulletType.AcidBlob ||
                                                bullet.BulletType == BulletType.BulletAcid || bullet.BulletType == BulletType.Venom)
                                            {
                                                for (int n2 = 0; n2 < randBCount; n2++)
                                                {
                                                    mSlowSplatterParticleSystem.AddNewPoisonSplatterParticle(mSplashPos);
                                                }
                                            }
                                            if (mapLightValue > 0.2f)
                                            {
                                                // Wall splatter is a per-type chance. A
                                                // RandomFloat(0, 1) roll is compared with the bullet
                                                // type's ObjectCooldowns entry, so larger entries
                                                // make wall splatter more frequent.
                                                if (RendaTro.GameUtilities.RandomFloat(0f, 1f) < GameAssets.ObjectCooldowns[(int)bullet.BulletType])
                                                {
                                                    // The splatter count comes from Rand.Next(1, 3).
                                                    // Here tempPosition holds a direction built from the
                                                    // bullet direction scaled by 0.3 plus jitter, with a
                                                    // height of 7.3 to 13.5, and is passed to
                                                    // AddSpecialSplatter alongside a point just in front
                                                    // of the enemy.
                                                    var randBloodSplatterWallCount = RendaTro.GameUtilities.Rand.Next(1, 3);
                                                    for (int n2 = 0; n2 < randBloodSplatterWallCount; n2++)
                                                    {
                                                        tempPosition.X = bullet.Direction.X * 0.3f + RendaTro.GameUtilities.RandomFloat(-1f, 1f);
                                                        tempPosition.Y = RendaTro.GameUtilities.RandomFloat(7.3f, 13.5f);
                                                        tempPosition.Z = bullet.Direction.Z * 0.3f + RendaTro.GameUtilities.RandomFloat(-1f, 1f);
                                                        SplashOffset = enemies[n].DrawPosition;
                                                        SplashOffset.Z -= 0.1f;
                                                        AddSpecialSplatter(SplashOffset, tempPosition);
                                                    }
                                                }

                                                // Four more splash particles start up to 5 units
                                                // left or right of the enemy at a height of 4.3 to
                                                // 9.5. They move along the bullet's direction scaled
                                                // by 0.3 with slight jitter, so the spray follows
                                                // the shot.
                                                for (int n2 = 0; n2 < 4; n2++)
                                                {
                                                    tempPosition.X = bullet.Direction.X * 0.3f + RendaTro.GameUtilities.RandomFloat(-0.05f, 0.05f);
                                                    tempPosition.Y = 2f;
                                                    tempPosition.Z = bullet.Direction.Z * 0.3f + RendaTro.GameUtilities.RandomFloat(-0.05f, 0.05f);

                                                    SplashOffset = enemies[n].DrawPosition;
                                                    SplashOffset.X += RendaTro.GameUtilities.RandomFloat(-5f, 5f);
                                                    SplashOffset.Y = RendaTro.GameUtilities.RandomFloat(4.3f, 9.5f);
                                                    SplashOffset.Z -= 0.1f;

                                                    mFastSplashParticleSystem.AddNewStandardSplashMediumParticle(SplashOffset, tempPosition);
                                                }
                                            }
                                        }
                                    }

                                    float damage;

                                    // Shock is applied on every enemy hit, even when the damage
                                    // block below is skipped (IceBlast, or acid and venom against
                                    // type Id 24). The timer is 2 seconds, the value comes from
                                    // the type's ObjectHitChances entry, and the factor from the
                                    // enemy type's ForceFactor.
                                    enemies[n].ShockTimer = 2.0f;
                                    enemies[n].ShockValue = GameAssets.ObjectHitChances[(int)bullet.BulletType];
                                    enemies[n].ShockFactor = enemies[n].EnemyType.ForceFactor;

                                    if (enemies[n].EnemyType.Id != 24 ||
                                        (bullet.BulletType != BulletType.AcidBlob && bullet.BulletType != BulletType.BulletAcid && bullet.BulletType != BulletType.Venom))
                                    {
                                        // IceBlast deals no damage to enemies in this method; it
                                        // only freezes and shocks.
                                        if (bullet.BulletType != BulletType.IceBlast)
                                        {
                                            if (bullet.PlayerOwner != null)  // if player (bullet owner)
                                            {
                                                // Damage is 2 × (type hit points + roll from
                                                // Rand.Next(0, damage value)), times 4 during the
                                                // owner's rage, times bullet.Power, times 2 on a
                                                // critical. With hit points 3 and a roll of 2 that
                                                // is 10; rage makes it 40, a Power of 1.5 makes it
                                                // 60, and a critical makes it 120, before
                                                // PassThrough adjusts it.
                                                damage = (bullet.PlayerOwner.IsRageTime > 0 ? 4f : 1f) * 
                                                    (2 * (GameAssets.ObjectHitPoints[(int)bullet.BulletType] + RendaTro.GameUtilities.Rand.Next(0, GameAssets.ObjectDamageValues[(int)bullet.BulletType])));
                                                damage *= bullet.Power;
                                                if (playBulletCriticalEffect)
                                                {
                                                    damage *= 2f;
                                                }

                                                // PassThrough gets the final multiplied figure and
                                                // the enemy, and its result is what DoDamage applies
                                                // together with the owner.
                                                damage = PassThrough(damage, enemies[n]);
                                                enemies[n].DoDamage(damage, bullet.PlayerOwner);
                                            }
                                            else
                                            {
                                                // Ownerless bullets use the same formula without the
                                                // rage factor, and DoDamage receives a null owner.
                                                damage = 2 * (GameAssets.ObjectHitPoints[(int)bullet.BulletType] + RendaTro.GameUtilities.Rand.Next(0, GameAssets.ObjectDamageValues[(int)bullet.BulletType]));
                                                damage *= bullet.Power;
                                                if (playBulletCriticalEffect)
                                                {
                                                    damage *= 2f;
                                                }

                                                damage = PassThrough(damage, enemies[n]);
                                                enemies[n].DoDamage(damage, bullet.PlayerOwner);
                                            }

                                            // if enemy is alive enemy bleeds a little if hit
                                            if (enemies[n].CurrentHealth > 0)
                                            {
                                                // The hit sounds play only when Rand.Next(0, 5)
                                                // returns 0, so not every hit is heard.
                                                if (RendaTro.GameUtilities.Rand.Next(0, 5) == 0)
                                                {
                                                    ZombieHitSounds(2);
                                                    SoundPlayer.StartSfx(SfxType.NewHit1);
                                                }
                                                if (RendaTro.GameUtilities.Rand.Next(0, 1) == 0 && bullet.PlayerOwner != null)
                                                {
                                                    // The knockback pushes the enemy away from the
                                                    // owner's draw position. Its strength is 3 × type
                                                    // hit points × ObjectVisibility entry × the enemy
                                                    // type's ForceFactor; for example 3 × 3 × 0.5 × 2
                                                    // gives 9. Ownerless bullets never push.
                                                    enemies[n].ApplyBulletHitForce(bullet.PlayerOwner.DrawPosition, 3.0f * GameAssets.ObjectHitPoints[(int)bullet.BulletType] * GameAssets.ObjectVisibility[(int)bullet.BulletType] * enemies[n].EnemyType.ForceFactor);
                                                }
                                            }

                                            // Floor splatter needs a light level above 0.1 and an
                                            // expired SplatterTimer, and is large on a critical
                                            // hit. Setting SplatterTimer to 0.5 also stops the
                                            // blood splash above on further hits while the timer
                                            // stays above zero.
                                            if (mapLightValue > 0.1f && enemies[n].SplatterTimer <= 0)
                                            {
                                                if (playBulletCriticalEffect)
                                                {
                                                    SpawnLargeSplatter(enemies[n].DrawPosition);
                                                }
                                                else
                                                {
                                                    SpawnSmallSplatter(enemies[n].DrawPosition);
                                                }

                                                enemies[n].SplatterTimer = 0.5f;
                                            }
                                        }
                                    }

                                    // Breaks out only once the bullet has been deactivated in the
                                    // removal chain. Surviving bullets keep testing the remaining
                                    // enemies with the same sphere.
                                    if (!bullet.IsActive)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }// end enemies bullet collisions

                    // Team attack bullets can hit the other players
                    if (!collisionWithSomething && bullet.IsActive && bullet.IsReadyTeamAttackBullet)
                    {
                        // Only bullets that touched no enemy, are still active and are flagged
                        // IsReadyTeamAttackBullet reach this loop. The loop has no break, so one
                        // bullet can hit several players in one frame and have its index queued
                        // more than once.
                        for (int n = 0; n < playerTeam.Players.Count; n++)
                        {
                            if (!playerTeam.Players[n].IsDead)
                            {
                                // The owner is never hit by its own bullet. A bullet with no owner
                                // can hit any living player.
                                if (bullet.PlayerOwner == null || (bullet.PlayerOwner != null&&playerTeam.Players[n].Index != bullet.PlayerOwner.Index))
                                {
                                    if (playerTeam.Players[n].TransformedBoundingBox.Intersects(mBulletBoundingSphere))
                                    {
                                        collisionWithSomething = true;
                                        Player p = playerTeam.Players[n];
                                        
                                        // Fire bullets set a player's burning time to 5 to 10
                                        // seconds, replacing any remaining time instead of
                                        // stacking it.
                                        if (bullet.BulletType == BulletType.Molotov || bullet.BulletType == BulletType.FlameSword || bullet.BulletType == BulletType.FlameThrower)
                                        {
                                            p.BurningTime = RendaTro.GameUtilities.RandomFloat(5f, 10f);
                                        }
                                        // Explosives detonate on players without the age check
                                        // used against enemies. A rocket here adds three explosion
                                        // particles, a tile mark, 8 to 15 seconds of burning,
                                        // shrapnel and both fire sounds.
                                        if (bullet.BulletType == BulletType.RocketLauncher)
                                        {
                                            for (int k = 0; k < 3; k++)
                                            {
                                                tempPosition = bullet.Position;
                                                tempPosition.X += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                                                tempPosition.Y = RendaTro.GameUtilities.RandomFloat(2f, 4f);
                                                tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                                                mExplosionParticleSystem.AddNewExplosionParticle(tempPosition, new Vector3(RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f), 0, RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f)));
                                            }
                                            for (int k = 0; k < 3; k++)
                                            {
                                                m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                                                if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                                                {
                                                    level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(12, 14);
                                                    level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(2f, 3f);
                                                }
                                            }
                                            p.BurningTime = RendaTro.GameUtilities.RandomFloat(8f, 15f);
                                            SpawnProjectiles(bullet.Position, RendaTro.GameUtilities.Rand.Next(22, 33), 17f);
                                            SoundPlayer.StartSfx(SfxType.ExplosionFire1);
                                            SoundPlayer.StartSfx(SfxType.ExplosionFire2);
                                        }
                                        if (bullet.BulletType == BulletType.InkRainBolt)
                                        {
                                            ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, Max_EnemyHandSlots);
                                        }
                                        if (bullet.BulletType == BulletType.SpawnHandsBullet)
                                        {
                                            ExplosionEffects.ExplodeLarge(bullet.Position, this, 22f, bullet.PlayerOwner);
                                        }
                                        if (bullet.BulletType == BulletType.Granade)
                                        {
                                            ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, Max_EnemyHandSlots);
                                        }
                                        if (bullet.BulletType == BulletType.IntenseDirtyInk)
                                        {
                                            m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                                            ExplosionEffects.ApplyBlastWithOwner(m_TilePosCalc.X, m_TilePosCalc.Y, bullet.Position, this, bullet.PlayerOwner);
                                        }
                                        if (bullet.BulletType == BulletType.ChemicalBomb)
                                        {
                                            ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, Max_EnemyHandSlots);
                                        }

                                        // The removal chain on player hits only queues the index
                                        // and leaves IsActive set until the removal loop after
                                        // this pass. Sword, LongFlameSword, LongSword,
                                        // LongPoisonSword and IceBlast are never queued here, and
                                        // Range is the same counter used against enemies.
                                        if (bullet.BulletType == BulletType.Shuriken)
                                        {
                                            if (bullet.Range <= 1) bullet.Range++;
                                            else
                                            {
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (bullet.BulletType == BulletType.Molotov || bullet.BulletType == BulletType.FlameSword || bullet.BulletType == BulletType.FlameThrower)
                                        {
                                            if (bullet.Range <= 5)
                                            {
                                                bullet.Range++;
                                            }
                                            else
                                            {
                                                mBulletsToRemove.Add(i);
                                            }
                                        }
                                        else if (bullet.BulletType != BulletType.Sword && bullet.BulletType != BulletType.LongFlameSword &&
                                                 bullet.BulletType != BulletType.LongSword && bullet.BulletType != BulletType.LongPoisonSword)
                                        {
                                            // SwordImpact is counted only on players and map tiles
                                            // here, with limit 2. From Range 0 it survives three
                                            // hits.
                                            if (bullet.BulletType == BulletType.SwordImpact)
                                            {
                                                if (bullet.Range <= 2)
                                                {
                                                    bullet.Range++;
                                                }
                                                else
                                                {
                                                    mBulletsToRemove.Add(i);
                                                }
                                            }
                                            else if (bullet.BulletType == BulletType.AcidBlob || bullet.BulletType == BulletType.BulletAcid || bullet.BulletType == BulletType.Venom)
                                            {
                                                if (bullet.Range <= 3)
                                                {
                                                    bullet.Range++;
                                                }
                                                else
                                                {
                                                    mBulletsToRemove.Add(i);
                                                }
                                            }
                                            else if (bullet.BulletType == BulletType.SawedOffShotgun || bullet.BulletType == BulletType.Pistols)
                                            {
                                                if (bullet.Range <= 3)
                                                {
                                                    bullet.Range++;
                                                }
                                                else
                                                {
                                                    mBulletsToRemove.Add(i);
                                                }
                                            }
                                            else if (bullet.BulletType != BulletType.IceBlast)
                                            {
                                                mBulletsToRemove.Add(i);
                                            }
                                        }

                                        // Every player hit shocks the player for 1 second, with
                                        // the value from the type's ObjectHitChances entry,
                                        // including hits that deal no damage.
                                        playerTeam.Players[n].ShockTimer = 1.0f;
                                        playerTeam.Players[n].ShockValue = GameAssets.ObjectHitChances[(int)bullet.BulletType];
                                        
                                        float damage;
                                        // BulletInk heals instead of hurting. The rolled amount,
                                        // times 4 during the owner's rage, is multiplied by
                                        // NewCrapSplatterTime and added to CurrentHealth. Power
                                        // and difficulty do not apply to it.
                                        if (bullet.BulletType == BulletType.BulletInk)
                                        {
                                            damage = (bullet.PlayerOwner.IsRageTime > 0 ? 4f : 1f) * 
                                                      (2 * (GameAssets.ObjectHitPoints[(int)bullet.BulletType] + RendaTro.GameUtilities.Rand.Next(0, GameAssets.ObjectDamageValues[(int)bullet.BulletType])));

                                            playerTeam.Players[n].CurrentHealth += damage * NewCrapSplatterTime;
                                            SpawnHealthParticles(playerTeam.Players[n].DrawPositionWithMovementUpDown, 2);
                                        }
                                        else if (bullet.BulletType != BulletType.IceBlast && bullet.BulletType != BulletType.Sword)
                                        {
                                            mSplashPos = (bullet.Position + playerTeam.Players[n].DrawPosition) / 2f;
                                            mSplashPos.Y = 2;

                                            // Five splash particles are added, plus five poison
                                            // splatter particles for venom and acid types, only
                                            // while the player's SplatterTimer is zero or below.
                                            if (playerTeam.Players[n].SplatterTimer <= 0)
                                            {
                                                int randFinalCount = 5;
                                                for (int randGenCount = 0; randGenCount < randFinalCount; randGenCount++)
                                                {
                                                    mFastSplashParticleSystem.AddNewStandardSplashMediumParticle(mSplashPos,
                                                                                                              new Vector3(RendaTro.GameUtilities.RandomFloat(-0.4f, 0.4f),
                                                                                                                               RendaTro.GameUtilities.RandomFloat(-0.3f, 0.3f),
                                                                                                                               RendaTro.GameUtilities.RandomFloat(-0.3f, -0.7f)));
                                                }

                                                if (bullet.BulletType == BulletType.VenomBlob || bullet.BulletType == BulletType.AcidBlob ||
                                                    bullet.BulletType == BulletType.BulletAcid || bullet.BulletType == BulletType.Venom)
                                                {
                                                    for (int randGenCount = 0; randGenCount < randFinalCount; randGenCount++)
                                                    {
                                                        mSlowSplatterParticleSystem.AddNewPoisonSplatterParticle(mSplashPos);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                MainGame.ScaleValue(5);
                                            }

                                            // Player damage uses the enemy formula without the
                                            // critical multiplier and without PassThrough, and is
                                            // then scaled by difficulty.
                                            if (bullet.PlayerOwner != null)  // if player... 
                                            {
                                                damage = (bullet.PlayerOwner.IsRageTime > 0 ? 4f : 1f)  * 
                                                         (2 * (GameAssets.ObjectHitPoints[(int)bullet.BulletType] + RendaTro.GameUtilities.Rand.Next(0, GameAssets.ObjectDamageValues[(int)bullet.BulletType])));
                                                damage *= bullet.Power;
                                            }
                                            else // enemy bullet
                                            {
                                                damage = 2 * (GameAssets.ObjectHitPoints[(int)bullet.BulletType] + RendaTro.GameUtilities.Rand.Next(0, GameAssets.ObjectDamageValues[(int)bullet.BulletType]));
                                                damage *= bullet.Power;
                                            }
                                            // Difficulty Damage Factor
                                            if (level.LevelDifficulty == LevelDifficulty.Easy)
                                            {
                                                // Difficulty scales only the damage players receive.
                                                // A raw 20 becomes 1 on Easy, 3 on Medium and 7 on
                                                // Hard; any other LevelDifficulty value leaves it at
                                                // 20.
                                                damage *= 0.05f;
                                            }
                                            else if (level.LevelDifficulty == LevelDifficulty.Medium)
                                            {
                                                damage *= 0.15f;
                                            }
                                            else if (level.LevelDifficulty == LevelDifficulty.Hard)
                                            {
                                                damage *= 0.35f;
                                            }
                                            // end difficulty

                                            playerTeam.Players[n].CurrentHealth -= damage;

                                            Viewport cameraWorldViewPort = GameApp.GraphicsDevice.Viewport;
                                            cameraWorldViewPort.Project(playerTeam.Players[n].DrawPosition, camera.GetProjectionMatrix(), camera.GetViewMatrix(), Matrix.Identity);

                                            // SplatterTimer is set to 0.75 after a player hit,
                                            // which holds back both the splash particles and the
                                            // small splatter on further hits while it stays above
                                            // zero.
                                            if (playerTeam.Players[n].SplatterTimer <= 0)
                                            {
                                                if (bullet.BulletType != BulletType.BulletInk)
                                                {
                                                    SpawnSmallSplatter(playerTeam.Players[n].DrawPosition);
                                                }
                                                playerTeam.Players[n].SplatterTimer = 0.75f;
                                            }
                                        }
                                    }// end check bullet hit player
                                } // end check if player not bullet owner
                            } // end check player is alive
                        } // end foreach
                    }

                    // Bullets can hit explosive map objects
                    if (!collisionWithSomething && bullet.IsActive &&
                        bullet.BulletType != BulletType.IceBlast && bullet.BulletType != BulletType.AcidBlob && bullet.BulletType != BulletType.BulletAcid &&
                        bullet.BulletType != BulletType.Venom && bullet.BulletType != BulletType.Sword && bullet.BulletType != BulletType.BulletInk &&
                        bullet.BulletType != BulletType.InkBubble && bullet.BulletType != BulletType.InkBucket && bullet.BulletType != BulletType.InkBlob &&
                        bullet.BulletType != BulletType.VomitThrowerAmmoFire && bullet.BulletType != BulletType.VomitThrowerAmmoPoison && bullet.BulletType != BulletType.VomitThrowerAmmoVomit &&
                        bullet.BulletType != BulletType.ElectricityAmmoAttackSparks && bullet.BulletType != BulletType.ElectricityAmmoAttackCircle && bullet.BulletType != BulletType.MoneyLaserBlue)
                    {
                        // Reached only by active bullets that hit nothing else and are not among
                        // the excluded ice, acid, venom, sword, ink, vomit, electricity and
                        // MoneyLaserBlue types. goAgain restarts the scan from the first entry
                        // after an explosive tile is taken out of blockedTiles, because RemoveAt
                        // shifts the later entries and the loop index would no longer line up.
                        bool goAgain;
                        do
                        {
                            goAgain = false;
                            // Each blocked tile has its own hit box in BulletHitBox, tested
                            // against the bullet sphere. Plain tiles do not stop the scan, so
                            // every intersecting plain tile in the list gets the bullet effects
                            // below.
                            for (int d = 0; d < blockedTiles.Count; d++)
                            {
                                MapTileType mapTile = level.GameMap.MapTiles[blockedTiles[d].X, blockedTiles[d].Y];
                                BoundingBox objectHitBox = level.GameMap.BulletHitBox[blockedTiles[d].X, blockedTiles[d].Y]; 
                                if (objectHitBox.Intersects(mBulletBoundingSphere))
                                {
                                    collisionWithSomething = true;
                                    // Tiles with Id 8016, 8017 or 8018 take a hit off their
                                    // MapTilesTriggerCounter and go off only when it reaches zero
                                    // or below. With a counter of 3, the first two hits leave 2
                                    // and 1 and the third sets it off.
                                    if (mapTile.Id == 8016)
                                    {
                                        level.GameMap.MapTilesTriggerCounter[blockedTiles[d].X, blockedTiles[d].Y] -= 1;
                                        if (level.GameMap.MapTilesTriggerCounter[blockedTiles[d].X, blockedTiles[d].Y] > 0)
                                        {
                                            // A tile that is not yet used up ends the scan with
                                            // goAgain still false. The bullet gets no type effects
                                            // and is not queued; it stays active and only receives
                                            // the GenerationProgress cooldown at the end of the
                                            // pass.
                                            break;
                                        }
                                        // The tile's world position goes into tempPosition. The
                                        // tile is replaced by its remainder tile before the
                                        // explosion and marks use that position and the tile
                                        // coordinates.
                                        TileToWorld(blockedTiles[d].X, blockedTiles[d].Y, ref tempPosition);

                                        ExplosionEffects.ConvertToRemainderTile(blockedTiles[d].X, blockedTiles[d].Y, level);
                                        // This blast passes a null owner and Max_EnemyHandSlots.
                                        // The marks are scattered with the arguments 50, 1, 15 and
                                        // 20 around the tile.
                                        ExplosionEffects.ExplodeWithCredit(tempPosition, this, null, Max_EnemyHandSlots);
                                        ExplosionEffects.ScatterMarksInArea(blockedTiles[d].X, blockedTiles[d].Y, level, 50, 1, 15f, 20f);
                                        // The tile leaves blockedTiles so it can never be hit or
                                        // set off again. The bullet itself is neither deactivated
                                        // nor queued and goes through the rescan.
                                        goAgain = true;
                                        blockedTiles.RemoveAt(d);
                                        break;
                                    }
                                    if (mapTile.Id == 8017)
                                    {
                                        level.GameMap.MapTilesTriggerCounter[blockedTiles[d].X, blockedTiles[d].Y] -= 1;
                                        if (level.GameMap.MapTilesTriggerCounter[blockedTiles[d].X, blockedTiles[d].Y] > 0)
                                        {
                                            break;
                                        }
                                        TileToWorld(blockedTiles[d].X, blockedTiles[d].Y, ref tempPosition);

                                        ExplosionEffects.ConvertToRemainderTile(blockedTiles[d].X, blockedTiles[d].Y, level);
                                        // This tile type goes off as a large explosion with size
                                        // 50 and no owner, and scatters no marks.
                                        ExplosionEffects.ExplodeLarge(tempPosition, this, 50f, null);
                                        goAgain = true;
                                        blockedTiles.RemoveAt(d);
                                        break;
                                    }
                                    if (mapTile.Id == 8018)
                                    {
                                        level.GameMap.MapTilesTriggerCounter[blockedTiles[d].X, blockedTiles[d].Y] -= 1;
                                        if (level.GameMap.MapTilesTriggerCounter[blockedTiles[d].X, blockedTiles[d].Y] > 0)
                                        {
                                            break;
                                        }
                                        TileToWorld(blockedTiles[d].X, blockedTiles[d].Y, ref tempPosition);

                                        ExplosionEffects.ConvertToRemainderTile(blockedTiles[d].X, blockedTiles[d].Y, level);
                                        // This tile type spawns explosion particles with the
                                        // arguments 4 and 16 and scatters mixed marks with 90, 1,
                                        // 20 and 25 instead of making a damaging explosion call.
                                        ExplosionEffects.SpawnExplosionParticles(tempPosition, 4, 16, this);
                                        ExplosionEffects.ScatterMixedMarksInArea(blockedTiles[d].X, blockedTiles[d].Y, level, 90, 1, 20f, 25f);
                                        goAgain = true;
                                        blockedTiles.RemoveAt(d);
                                        break;
                                    }
                                    // Other blocked tiles trigger the bullet's own impact effects.
                                    // Explosives go off here without the age check used against
                                    // enemies, and the rocket leaves no tile mark in this branch.
                                    if (bullet.BulletType == BulletType.RocketLauncher)
                                    {
                                        for (int k = 0; k < 3; k++)
                                        {
                                            tempPosition = bullet.Position;
                                            tempPosition.X += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                                            tempPosition.Y = RendaTro.GameUtilities.RandomFloat(2f, 4f);
                                            tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                                            mExplosionParticleSystem.AddNewExplosionParticle(tempPosition, new Vector3(RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f), 0, RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f)));
                                        }
                                        SpawnProjectiles(bullet.Position, RendaTro.GameUtilities.Rand.Next(22, 33), 17f);
                                        SoundPlayer.StartSfx(SfxType.ExplosionFire1);
                                        SoundPlayer.StartSfx(SfxType.ExplosionFire2);
                                    }
                                    if (bullet.BulletType == BulletType.InkRainBolt)
                                    {
                                        ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, 35);
                                    }
                                    if (bullet.BulletType == BulletType.SpawnHandsBullet)
                                    {
                                        ExplosionEffects.ExplodeLarge(bullet.Position, this, 22f, bullet.PlayerOwner);
                                    }
                                    if (bullet.BulletType == BulletType.Granade)
                                    {
                                        ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, Max_EnemyHandSlots);
                                    }
                                    if (bullet.BulletType == BulletType.IntenseDirtyInk)
                                    {
                                        m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                                        ExplosionEffects.ApplyBlastWithOwner(m_TilePosCalc.X, m_TilePosCalc.Y, bullet.Position, this, bullet.PlayerOwner);
                                    }
                                    if (bullet.BulletType == BulletType.ChemicalBomb)
                                    {
                                        ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, Max_EnemyHandSlots);
                                    }

                                    // The hit counting mirrors the player branch and uses the same
                                    // Range counter. Types without a counter here, including the
                                    // long swords, fall to the final else and are queued on their
                                    // first blocked-tile hit.
                                    if (bullet.BulletType == BulletType.Shuriken)
                                    {
                                        if (bullet.Range <= 1) bullet.Range++;
                                        else
                                        {
                                            mBulletsToRemove.Add(i);
                                        }
                                    }
                                    else if (bullet.BulletType == BulletType.Molotov || bullet.BulletType == BulletType.FlameSword || bullet.BulletType == BulletType.FlameThrower)
                                    {
                                        if (bullet.Range <= 5)
                                        {
                                            bullet.Range++;
                                        }
                                        else
                                        {
                                            mBulletsToRemove.Add(i);
                                        }
                                    }
                                    else if (bullet.BulletType == BulletType.Sword)
                                    {
                                        if (bullet.Range <= 5)
                                        {
                                            bullet.Range++;
                                        }
                                        else
                                        {
                                            mBulletsToRemove.Add(i);
                                        }
                                    }
                                    else if (bullet.BulletType == BulletType.AcidBlob || bullet.BulletType == BulletType.BulletAcid || bullet.BulletType == BulletType.Venom)
                                    {
                                        if (bullet.Range <= 3)
                                        {
                                            bullet.Range++;
                                        }
                                        else
                                        {
                                            mBulletsToRemove.Add(i);
                                        }
                                    }
                                    else if (bullet.BulletType == BulletType.SawedOffShotgun || bullet.BulletType == BulletType.Pistols)
                                    {
                                        if (bullet.Range <= 3)
                                        {
                                            bullet.Range++;
                                        }
                                        else
                                        {
                                            mBulletsToRemove.Add(i);
                                        }
                                    }
                                    else
                                    {
                                        mBulletsToRemove.Add(i);
                                    }
                                }
                            }
                        } while (goAgain);
                    }

                    // A bullet still active after any hit gets the type's ObjectSpawnRates entry
                    // as its GenerationProgress, which keeps it out of the collision tests while
                    // that stays above zero. Bullets queued by the player or map branches are
                    // still active at this point, so they receive it too, just before the removal
                    // loop deactivates them.
                    if (bullet.IsActive)
                    {
                        if (collisionWithSomething)
                        {
                            bullet.GenerationProgress = GameAssets.ObjectSpawnRates[(int)bullet.BulletType];
                        }
                    }
                }// end if still active
            } // end foreach bullet

            // Queued indices are deactivated only now, so during the pass a queued bullet kept
            // testing further players and tiles. Duplicate indices deactivate the same bullet
            // again with no further effect.
            for (int i = 0; i < mBulletsToRemove.Count; i++)
            {
                bulletPool.Bullets[mBulletsToRemove[i]].IsActive = false;
            }
            mBulletsToRemove.Clear();

            // Check if bullets fall to the ground
            for (int i = 0; i < numBullets; i++)
            {
                // Second pass: bullets that dropped below height 0. Bullets deactivated in the
                // first pass are skipped, because IsActive is already false.
                bullet = bulletPool.Bullets[i];
                if (bullet.IsActive && bullet.Position.Y < 0)
                {
                    // A rocket reaching the ground adds three explosion particles and a larger
                    // shrapnel burst than on a hit, with the count from Rand.Next(28, 40), spawned
                    // at height 1 instead of at the bullet.
                    if (bullet.BulletType == BulletType.RocketLauncher)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            tempPosition = bullet.Position;
                            tempPosition.X += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                            tempPosition.Y = RendaTro.GameUtilities.RandomFloat(2f, 4f);
                            tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                            mExplosionParticleSystem.AddNewExplosionParticle(tempPosition, new Vector3(RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f), 0, RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f)));
                        }
                        tempPosition = bullet.Position;
                        tempPosition.Y = 1;
                        SpawnProjectiles(tempPosition, RendaTro.GameUtilities.Rand.Next(28, 40), 17f);
                        SoundPlayer.StartSfx(SfxType.ExplosionFire1);
                        SoundPlayer.StartSfx(SfxType.ExplosionFire2);
                    }
                    else if (bullet.BulletType == BulletType.BlowtorchAmmo)
                    {
                        // Blowtorch ammo leaves MainGame.ScaleValue(5) small impact particles, and
                        // plays a fall sound when Rand.Next(0, 4) returns 0.
                        int impactCount = MainGame.ScaleValue(5);
                        for (int k = 0; k < impactCount; k++)
                        {
                            mSmokeFirePoisonParticleSystem.AddNewSmallImpactParticle(bullet.Position);
                        }
                        if (RendaTro.GameUtilities.Rand.Next(0, 4) == 0) SoundPlayer.StartSfx(SfxType.BulletFireFall);
                    }
                    else if (bullet.BulletType == BulletType.ElectricityAmmoAttackSparks || bullet.BulletType == BulletType.ElectricityAmmoAttackCircle || bullet.BulletType == BulletType.MoneyLaserBlue)
                    {
                        // Electricity and MoneyLaserBlue bullets end in a splatter burst with the
                        // arguments 4 and 2 instead of impact particles.
                        ExplosionEffects.SpawnSplatterBurst(bullet.Position, 4, 2, this);
                        if (RendaTro.GameUtilities.Rand.Next(0, 4) == 0) SoundPlayer.StartSfx(SfxType.BulletFireFall);
                    }
                    else if (bullet.BulletType == BulletType.Shuriken)
                    {
                        int impactCount = MainGame.ScaleValue(5);
                        for (int k = 0; k < impactCount; k++)
                        {
                            mSmokeFirePoisonParticleSystem.AddNewSmallImpactParticle(bullet.Position);
                        }
                        if (RendaTro.GameUtilities.Rand.Next(0, 4) == 0) SoundPlayer.StartSfx(SfxType.BulletFireFall);
                    }

                    // Every bullet below the ground is queued, whatever its type and whether or
                    // not it had an effect above.
                    mBulletsToRemove.Add(i);
                }
            }// end foreach bullet

            // Deactivation again waits until the whole scan is done, the same deferred pattern as
            // after the first pass.
            for (int i = 0; i < mBulletsToRemove.Count; i++)
            {
                bulletPool.Bullets[mBulletsToRemove[i]].IsActive = false;
            }
            mBulletsToRemove.Clear();

            // Impact effects of bullets that were removed
            for (int i = 0; i < numBullets; i++)
            {
                // Third pass: every inactive bullet still flagged IsInputtedInEnemyAdd gets its
                // type's finishing effects. This covers bullets removed by either pass above, and
                // any inactive bullet that still carries the flag, because the flag is cleared
                // only here.
                bullet = bulletPool.Bullets[i];
                if (!bullet.IsActive && bullet.IsInputtedInEnemyAdd)
                {
                    // The grenade's finishing blast passes a null owner, unlike the other
                    // explosive types in this pass.
                    if (bullet.BulletType == BulletType.Granade)
                    {
                        ExplosionEffects.ExplodeWithCredit(bullet.Position, this, null, Max_EnemyHandSlots);
                    }
                    if (bullet.BulletType == BulletType.IntenseDirtyInk)
                    {
                        m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                        ExplosionEffects.ApplyBlastWithOwner(m_TilePosCalc.X, m_TilePosCalc.Y, bullet.Position, this, bullet.PlayerOwner);
                    }
                    if (bullet.BulletType == BulletType.SpawnHandsBullet)
                    {
                        ExplosionEffects.ExplodeLarge(bullet.Position, this, 22f, bullet.PlayerOwner);
                    }
                    // The long swords' finishing marks here are written whatever the tile's
                    // current MarksTimer, unlike the timer check made when they are used up on an
                    // enemy. Each stays inside the bounds check.
                    if (bullet.BulletType == BulletType.LongSword)
                    {
                        mExplosionParticleSystem.AddNewExplosionParticle(tempPosition);
                        m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                        if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                        {
                            level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(12, 14);
                            level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(3f, 6f);
                        }
                    }
                    if (bullet.BulletType == BulletType.LongFlameSword)
                    {
                        mExplosionParticleSystem.AddNewExplosionParticle(tempPosition);
                        m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                        if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                        {
                            level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(Max_EnemyHandSlots, 12);
                            level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(3f, 6f);
                        }
                    }
                    if (bullet.BulletType == BulletType.LongPoisonSword)
                    {
                        mExplosionParticleSystem.AddNewPoisonExplosionParticle(tempPosition,Vector3.Zero);
                        m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                        m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                        if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                        {
                            level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(12, 14);
                            level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(3f, 6f);
                        }
                    }
                    if (bullet.BulletType == BulletType.InkRainBolt)
                    {
                        ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, 35);
                    }
                    if (bullet.BulletType == BulletType.ChemicalBomb)
                    {
                        ExplosionEffects.ExplodeWithCredit(bullet.Position, this, bullet.PlayerOwner, Max_EnemyHandSlots);
                    }
                    // A finished rocket adds three explosion particles, shrapnel with a count from
                    // Rand.Next(28, 40), a bounds-checked tile mark lasting 2 to 3 seconds, and
                    // both fire sounds.
                    if (bullet.BulletType == BulletType.RocketLauncher)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            tempPosition = bullet.Position;
                            tempPosition.X += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                            tempPosition.Y = RendaTro.GameUtilities.RandomFloat(2f, 4f);
                            tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-4f, 4f);
                            mExplosionParticleSystem.AddNewExplosionParticle(tempPosition, new Vector3(RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f), 0, RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f) * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f)));
                        }
                        SpawnProjectiles(bullet.Position, RendaTro.GameUtilities.Rand.Next(28, 40), 17f);

                        for (int k = 0; k < 3; k++)
                        {
                            m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                            if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                            {
                                level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(12, 14);
                                level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(2f, 3f);
                            }
                        }
                        SoundPlayer.StartSfx(SfxType.ExplosionFire1);
                        SoundPlayer.StartSfx(SfxType.ExplosionFire2);
                    }
                    // InkFlamethrower leaves a burn mark lasting 2 to 8 seconds only when
                    // Rand.Next(0, 11) returns 0.
                    if (bullet.BulletType == BulletType.InkFlamethrower && RendaTro.GameUtilities.Rand.Next(0, 11) == 0)
                    {
                        m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                        if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                        {
                            level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(12, 14);
                            level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(2f, 8f);
                        }
                    }
                    if (bullet.BulletType == BulletType.Molotov || bullet.BulletType == BulletType.FlameSword || bullet.BulletType == BulletType.FlameThrower)
                    {
                        // Fire bullets leave a mark lasting 3 to 6 seconds when Rand.Next(0, 6)
                        // returns 0, and only on tiles inside the map.
                        if (RendaTro.GameUtilities.Rand.Next(0, 6) == 0)
                        {
                            m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                            if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                            {
                                level.GameMap.Marks[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.Rand.Next(12, 14);
                                level.GameMap.MarksTimer[m_TilePosCalc.X, m_TilePosCalc.Y] = RendaTro.GameUtilities.RandomFloat(3f, 6f);
                            }
                        }
                    }
                    // A finished VenomBlob sets off a medium explosion with size 11 when
                    // Rand.Next(0, 30) returns 0. The bounds check here gates the explosion
                    // itself, not a map write.
                    if (bullet.BulletType == BulletType.VenomBlob && RendaTro.GameUtilities.Rand.Next(0, 30) == 0)
                    {
                        m_TilePosCalc = ConvertPosToMapTile(bullet.Position);
                        if (level.GameMap.IsInsideMapBounds(m_TilePosCalc))
                        {
                            ExplosionEffects.ExplodeMedium(bullet.Position, this, 11f, bullet.PlayerOwner);
                        }
                    }
                    // Infection bullets may end in a small explosion, rolled against
                    // Max_EnemyHandSlots rather than the 1-in-5 roll used on enemy hits.
                    if (bullet.IsInfectionBullet() && RendaTro.GameUtilities.Rand.Next(0, Max_EnemyHandSlots) == 0)
                    {
                        ExplosionEffects.ExplodeSmall(bullet.Position, this, 8.0f, bullet.PlayerOwner);
                    }
                    // Generic impact particles and the fall sound are skipped for ink, sword,
                    // fire, venom, acid, pistol and ice types. Every other type gets them,
                    // including explosives that already made their own effects above.
                    if (bullet.BulletType != BulletType.BulletInk && bullet.BulletType != BulletType.Sword && bullet.BulletType != BulletType.VenomBlob &&
                        bullet.BulletType != BulletType.Pistols && bullet.BulletType != BulletType.Molotov && bullet.BulletType != BulletType.FlameSword &&
                        bullet.BulletType != BulletType.FlameThrower && bullet.BulletType != BulletType.AcidBlob && bullet.BulletType != BulletType.BulletAcid &&
                        bullet.BulletType != BulletType.Venom && bullet.BulletType != BulletType.IceBlast && bullet.BulletType != BulletType.InkFlamethrower)
                    {
                        // The particle count comes from MainGame.ScaleValue(5), the same scaled
                        // count used for the ground impacts in the second pass.
                        int impactCount = MainGame.ScaleValue(5);
                        for (int k = 0; k < impactCount; k++)
                        {
                            mSmokeFirePoisonParticleSystem.AddNewSmallImpactParticle(bullet.Position);
                        }
                        if (RendaTro.GameUtilities.Rand.Next(0, 4) == 0)
                        {
                            SoundPlayer.StartSfx(SfxType.BulletFireFall);
                        }
                    }

                    // Clearing the flag makes these effects play once per bullet. Without it, an
                    // inactive pooled bullet would replay them on every later call.
                    bullet.IsInputtedInEnemyAdd = false;
                }
            }// end foreach bullet

            for (int i = 0; i < mBulletsToRemove.Count; i++)
            {
                bulletPool.Bullets[mBulletsToRemove[i]].IsActive = false;
            }
            mBulletsToRemove.Clear();
        }
    }
}
