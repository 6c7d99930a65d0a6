/*
 * Collects InGameScene helpers for tile geometry, particle and projectile spawning, enemy range
 * checks, pausing, sound, and saving and restoring game state. Every particle spawner reuses the
 * tempPosition field as scratch. Each one jitters a base position by random offsets and hands the
 * result to one of three particle systems. Game state passes through a snapshot: CaptureSavedState
 * copies the live level and team into saved fields, ReadData fills the same fields from a binary
 * save stream, and Restart copies them back into the live level and team. WriteSaveFile and
 * WriteSaveData produce the stream that ReadData consumes, so the two must keep the same field
 * order and types.
 */
#region 使用命名空间

using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RendaTro;
using RendaTro.GameModel;
using FENNOMEX.Gfx.ParticleEx;
using System.IO;

#endregion

namespace FENNOMEX.Scene
{
    /// <summary>
    /// InGameScene class
    /// </summary>
    public partial class InGameScene : Screen2
    {
        /// <summary>
        /// Direction of a tile as seen from the house
        /// </summary>
        public Direction6 CalculateDirFromHouse(int tilex, int tiley)
        {
            // Directions are judged against a three-column band centred one column right of
            // House00Pos.X. Example with House00Pos (10,2): the centre is 11, so tile (5,1) gives
            // NorthWest and tile (12,9), in columns 10 to 12, gives North.
            int houseCenterX = level.GameMap.House00Pos.X + 1;

            // Rows 0 to 2 are split only by the side of the centre column. A tile exactly on the
            // centre column in these rows falls through to the band check and gets North.
            if (tiley < 3 && tilex < houseCenterX)
                return Direction6.NorthWest;

            if (tiley < 3 && tilex > houseCenterX)
                return Direction6.NorthEast;

            if (tilex >= houseCenterX - 1 && tilex <= houseCenterX + 1)
                return Direction6.North;

            if (tilex < level.GameMap.House00Pos.X)
            {
                int distX = level.GameMap.House00Pos.X - tilex;

                // Row 3 on the left side still counts as NorthWest; the diagonal test below starts
                // at row 4.
                if (tiley < 4)
                    return Direction6.NorthWest;

                // Left of the house, a 45-degree line starting at row 4 splits West from North.
                // With House00Pos.X 10, tile (4,8) has distX 6 > 8-4 and gives West, while tile
                // (8,9) has distX 2 <= 5 and gives North.
                if (distX > tiley - 4)
                    return Direction6.West;

                return Direction6.North;
            }

            // Only columns at least two right of the centre reach this point. Unlike the left
            // branch, this one tests the row against House00Pos.Y, and tiles that fail the test
            // end at North below.
            if (tiley > level.GameMap.House00Pos.Y)
            {
                int distX = tilex - level.GameMap.House00Pos.X;

                if (tiley < 4)
                    return Direction6.NorthEast;

                // Mirror of the left diagonal. With House00Pos (10,2), tile (16,7) has distX 6 > 3
                // and gives East, while tile (13,9) has distX 3 <= 5 and gives North.
                if (distX > tiley - 4)
                    return Direction6.East;

                return Direction6.North;
            }

            return Direction6.North;
        }

        /// <summary>
        /// Tile position to world position
        /// </summary>
        private Vector3 TileToWorld(Point tilePos)
        {
            return TileToWorld(tilePos.X, tilePos.Y);
        }

        /// <summary>
        /// Tile position to world position
        /// </summary>
        private Vector3 TileToWorld(int tilex, int tiley)
        {
            // Both axes are negated, so growing tile indices move toward negative world X and Z.
            // Tile (2,3) maps to (-2*TileSize, 0, -3*TileSize) on the ground plane Y = 0.
            return new Vector3(-tilex * TileSize, 0f, -tiley * TileSize);
        }

        /// <summary>
        /// Tile position to world position
        /// </summary>
        private void TileToWorld(int tilex, int tiley, ref Vector3 result)
        {
            // Same mapping as the value-returning overload, but written into the caller's vector
            // so no new Vector3 is built.
            result.X = -tilex * TileSize;
            result.Y = 0f;
            result.Z = -tiley * TileSize;
        }

        private void SpawnHealthParticles(Vector3 position, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Each particle gets X within 1.9 of the source, a height of 11 to 12, and Z
                // pushed 10 units from the source plus a small random offset. tempPosition is
                // passed by value, so overwriting it on the next pass leaves particles already
                // added unchanged.
                tempPosition.X = position.X + GameUtilities.RandomFloat(-1.9f, 1.9f);
                tempPosition.Y = GameUtilities.RandomFloat(11f, 12f);
                tempPosition.Z = position.Z + 10f + GameUtilities.RandomFloat(-0.1f, -0.2f);
                mQuickStatusParticleSystem.AddNewHealthParticle(tempPosition);
            }
        }

        private void SpawnAmmoParticles(Vector3 position, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Same spread as the health particles; only the particle kind differs.
                tempPosition.X = position.X + GameUtilities.RandomFloat(-1.9f, 1.9f);
                tempPosition.Y = GameUtilities.RandomFloat(11f, 12f);
                tempPosition.Z = position.Z + 10f + GameUtilities.RandomFloat(-0.1f, -0.2f);
                mQuickStatusParticleSystem.AddNewAmmoParticle(tempPosition);
            }
        }

        private void SpawnIqParticles(Vector3 position, int count)
        {
            for (int i = 0; i < count; i++)
            {
                tempPosition.X = position.X + GameUtilities.RandomFloat(-1.9f, 1.9f);
                tempPosition.Y = GameUtilities.RandomFloat(11f, 12f);
                // Unlike health and ammo particles, IQ particles get no 10-unit Z push and stay
                // near the source's Z.
                tempPosition.Z = position.Z + GameUtilities.RandomFloat(-0.1f, -0.2f);
                mQuickStatusParticleSystem.AddNewIqParticle(tempPosition);
            }
        }

        private void SpawnDollarParticles(Vector3 position, int count)
        {
            // One dollar particle per call, with a wider X spread of up to 2.4 either way and a Z
            // offset between -1.1 and -0.2.
            tempPosition.X = position.X + GameUtilities.RandomFloat(-2.4f, 2.4f);
            tempPosition.Y = GameUtilities.RandomFloat(11f, 12f);
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(-1.1f, -0.2f);
            mQuickStatusParticleSystem.AddNewDollarParticle(tempPosition);
        }

        private void SpawnSmokeBurst(Vector2 position, float radius)
        {
            // The default burst is 30 particles in a square reaching radius units from the centre
            // on each axis.
            SpawnSmokeBurst(position, radius, 30);
        }

        private void SpawnSmokeBurst(Vector2 position, float radius, int count)
        {
            // A radius of 2 becomes the ranges -2..2 on both X and Z.
            SpawnSmokeBurst(position, -radius, radius, -radius, radius, count);
        }

        private void SpawnSmokeBurst(Vector2 position, float minX, float maxX, float minZ, float maxZ, int count)
        {
            for (int i = 0; i < count; i++)
            {
                tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
                // The Vector2's Y holds world Z, and smoke always starts on the ground at height
                // 0.
                tempPosition.Y = 0f;
                tempPosition.Z = position.Y + GameUtilities.RandomFloat(minZ, maxZ);
                mSmokeFirePoisonParticleSystem.AddNewSmokeParticle(tempPosition);
            }
        }

        private void SpawnRedBubbles(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            // The bubble, poison, atomic, attention and fire spawners below share this pattern.
            // Each adds one particle per call, jitters X and Z within the given ranges, fixes Y to
            // height, and differs only in particle kind and target system.
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            mGreenExhalationParticleSystem.AddNewRedBubblesParticle(tempPosition);
        }

        private void SpawnRedBubbles(float x, float height, float z, float minX, float maxX, float minZ, float maxZ)
        {
            // Component form of the previous overload. Its parameter order is x, height, z, while
            // the Vector3 form takes height last.
            tempPosition.X = x + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = z + GameUtilities.RandomFloat(minZ, maxZ);
            mGreenExhalationParticleSystem.AddNewRedBubblesParticle(tempPosition);
        }

        private void SpawnBlueBubbles(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            mGreenExhalationParticleSystem.AddNewBlueBubblesParticle(tempPosition);
        }

        private void SpawnGreenBubbles(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            mGreenExhalationParticleSystem.AddNewGreenBubblesParticle(tempPosition);
        }

        private void SpawnGreenHealthBubbles(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            mGreenExhalationParticleSystem.AddNewGreenHealthBubblesParticle(tempPosition);
        }

        private void SpawnYellowBubbles(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            mGreenExhalationParticleSystem.AddNewYellowBubblesParticle(tempPosition);
        }

        private void SpawnPurpleBubbles(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            mGreenExhalationParticleSystem.AddNewPurpleBubblesParticle(tempPosition);
        }

        private void SpawnGreenPoison(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            mGreenExhalationParticleSystem.AddNewGreenPoisonParticle(tempPosition);
        }

        private void SpawnPurpleExhalation(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            // Goes to mSmokeFirePoisonParticleSystem, unlike the bubble spawners above, which feed
            // mGreenExhalationParticleSystem.
            mSmokeFirePoisonParticleSystem.AddNewPurpleExhalationParticle(tempPosition);
        }

        private void SpawnAtomic(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            mGreenExhalationParticleSystem.AddNewAtomicParticle(tempPosition);
        }

        private void SpawnAttention(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            // Attention particles go to the same system as the health, ammo, IQ and dollar status
            // particles.
            mQuickStatusParticleSystem.AddNewAttentionParticle(tempPosition);
        }

        private void SpawnFire(Vector3 position, float minX, float maxX, float minZ, float maxZ, float height)
        {
            tempPosition.X = position.X + GameUtilities.RandomFloat(minX, maxX);
            tempPosition.Y = height;
            tempPosition.Z = position.Z + GameUtilities.RandomFloat(minZ, maxZ);
            // Fire shares mSmokeFirePoisonParticleSystem with smoke bursts and purple exhalation.
            mSmokeFirePoisonParticleSystem.AddNewFireParticle(tempPosition);
        }

        /// <summary>
        /// Fire projectiles in random directions
        /// </summary>
        private void SpawnProjectiles(Vector3 position, int count, float damage)
        {
            Bullet bullet;

            for (int i = 0; i < count; i++)
            {
                // position is a struct copy, so forcing Y to 0.2 here changes only the launch
                // height, not the caller's vector.
                position.Y = 0.2f;
                // A random angle of 0 to 360 degrees becomes a direction vector in the shared
                // drawPosition field, which is then passed to the pool. Each bullet gets its own
                // angle, and drawPosition is left holding the last one.
                GameUtilities.Vector2FromAngle(MathHelper.ToRadians(GameUtilities.RandomFloat(0f, 360f)), ref drawPosition);
                bullet = bulletPool.FireFromPointRange(position, drawPosition, 0.1f, null, 0.1f, 0.4f);
                // Damage is set on the bullet the pool returns, after firing, so every bullet of
                // one burst carries the same damage.
                bullet.Damage = damage;
            }
        }

        /// <summary>
        /// Open the build menu for the player
        /// </summary>
        private void ShowBuildMenu(Player player)
        {
            // The player is halted before the menu flags are raised, and the selection starts at
            // index 1 on the category level of the menu.
            player.Stop();
            player.IsShowBuildMenu = true;
            player.BuildButSelIndex = 1;
            player.IsInCategoryBuildMenu = true;
        }

        /// <summary>
        /// 过载DoDispose
        /// </summary>
        public override void Dispose()
        {
            // Base disposal runs first, then the background texture, the controller buffers and
            // four InputManager handlers are released. The null checks let disposal run even when
            // the texture or controller was never set.
            base.Dispose();

            if (BackgroundTexture != null)
                BackgroundTexture.Dispose();

            if (Controller != null)
                Controller.ReleaseBuffers();

            InputManager.RemoveMouseWheelUp(selectionEffect);
            InputManager.RemoveMouseWheelDown(ambientEffect);
            InputManager.RemoveThumbRightMoved(ambientSound);
            InputManager.RemoveThumbLeftMoved(alarmSound);
        }

        /// <summary>
        /// 
        /// </summary>
        public bool CanBeBuiledOnTo(int tilex, int tiley)
        {
            // Rejects negative indices, indices at or beyond the map size, and any tile inside the
            // house rectangle. On a 20-tile-wide map, tilex 19 can pass and tilex 20 cannot.
            if (tilex < 0 || tiley < 0)
                return false;

            if (tilex >= level.GameMap.WidthInTiles || tiley >= level.GameMap.HeightInTiles)
                return false;

            if (level.GameMap.HouseRect.Contains(tilex, tiley))
                return false;

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool CanBeBuiledOnTo(Point tilePos)
        {
            return CanBeBuiledOnTo(tilePos.X, tilePos.Y);
        }

        #region public bool IsEnemyInRange(Vector2 pos, float range)

        /// <summary>
        /// 
        /// </summary>
        public bool IsEnemyInRange(Vector2 pos, float range)
        {
            Vector2 tmpPos = Vector2.Zero;

            for (int e = 0; e < enemies.Count; e++)
            {
                // 计算在X-Z层面
                tmpPos.X = enemies[e].DrawPosition.X;
                tmpPos.Y = enemies[e].DrawPosition.Z;

                // Distance is measured in the X-Z plane with a strict less-than, so an enemy
                // exactly range units away does not count. The loop stops at the first match, and
                // an empty enemy list gives false.
                if (Math.Abs(Vector2.Distance(pos, tmpPos)) < range)
                    return true;
            }

            return false;
        }

        #endregion

        public bool IsEnemyInRange(Vector3 pos, float range)
        {
            // Projects the 3D point onto X-Z through the shared drawPosition field, which this
            // call overwrites.
            drawPosition.X = pos.X;
            drawPosition.Y = pos.Z;
            return IsEnemyInRange(drawPosition, range);
        }

        /// <summary>
        /// Returns the first enemy in list order that lies within range, not the nearest one.
        /// Returns null when none does.
        /// </summary>
        public Enemy FirstEnemyInRange(Vector2 pos, float range)
        {
            Vector2 tmpPos = Vector2.Zero;

            for (int e = 0; e < enemies.Count; e++)
            {
                // 计算在X-Z层面
                tmpPos.X = enemies[e].DrawPosition.X;
                tmpPos.Y = enemies[e].DrawPosition.Z;
                if (Math.Abs(Vector2.Distance(pos, tmpPos)) < range)
                    return enemies[e];
            }

            return null;
        }

        #region public void StartPause()

        /// <summary>
        /// 
        /// </summary>
        public void StartPause()
        {
            RefreshScreenTexture();

            for (int p = 0; p < playerTeam.Players.Count; p++)
            {
                // Both the general and the keyboard movement flags are cleared for every player,
                // so no direction held at the moment of pausing stays set while paused or after
                // EndPause.
                playerTeam.Players[p].MoveDown = playerTeam.Players[p].MoveUp = playerTeam.Players[p].MoveLeft = playerTeam.Players[p].MoveRight = false;

                playerTeam.Players[p].MoveLeftKeyboard = playerTeam.Players[p].MoveUpKeyboard = playerTeam.Players[p].MoveRightKeyboard = playerTeam.Players[p].MoveDownKeyboard = false;
            }

            mIsPaused = true;
        }

        #endregion

        #region public void EndPause()

        /// <summary>
        /// 
        /// </summary>
        public void EndPause()
        {
            // Only the flag is reset here. Movement resumes from new input, because StartPause
            // cleared every movement flag.
            mIsPaused = false;
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        void PlayPlayerVoice(Player player)
        {
            if (player.CharacterType.IsFemale)
            {
                // Next(0, 2) yields 0 or 1, so each of the two hurt sounds plays half the time.
                if (GameUtilities.Rand.Next(0, 2) == 0)
                    SoundPlayer.PlaySfx(SfxType.sndHurtGirl1);
                else
                    SoundPlayer.PlaySfx(SfxType.sndHurtGirl2);
            }
            else
            {
                if (GameUtilities.Rand.Next(0, 2) == 0)
                    SoundPlayer.PlaySfx(SfxType.sndHurtBoy1);
                else
                    SoundPlayer.PlaySfx(SfxType.sndHurtBoy2);
            }
        }

        /// <summary>
        /// Play Ambient sounds
        /// </summary>
        public void PlayAmbientSounds(bool dayNight)
        {
            int hackFix = 0;

            if (dayNight == true)
            {
                 // The dynamic day sound plays only when UpdateDynamicTrack returns true for the
                 // day with 18.0; the night branch passes 95.0.
                 if (SoundPlayer.UpdateDynamicTrack(true, 18.0f))
                     SoundPlayer.PlaySfx(SfxType.sndDayDynamic);

                // DayNight sfx
                if (SoundPlayer.MakeShuffle(GameUtilities.Rand.Next(20, 30) + hackFix))
                {
                    // Next(0, 9) gives 0 to 8. Arrows, ghosts, chains and unholiness each have two
                    // cases, so each plays with chance 2/9, and breaking glass plays with chance
                    // 1/9.
                    int rnd = GameUtilities.Rand.Next(0, 9);

                    switch (rnd)
                    {
                    case 0:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientBreakingGlass);
                        hackFix = 10;
                        break;

                    case 1:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientArrows);
                        hackFix = 0;
                        break;

                    case 2:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientGhosts);
                        hackFix = 0;
                        break;

                    case 3:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientChains);
                        hackFix = 0;
                        break;

                    case 4:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientUnholiness);
                        hackFix = 0;
                        break;

                    case 5:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientArrows);
                        hackFix = 0;
                        break;

                    case 6:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientGhosts);
                        hackFix = 0;
                        break;

                    case 7:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientChains);
                        hackFix = 0;
                        break;

                    case 8:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientUnholiness);
                        hackFix = 0;
                        break;
                    }
                }
            }
            else
            {
                // Night dyn track
                if (SoundPlayer.UpdateDynamicTrack(false, 95.0f))
                    SoundPlayer.PlaySfx(SfxType.sndNightDynamic);

                // MakeNightShuffle receives a value from 10 to 14, lower than the 20 to 29 passed
                // to the day shuffle.
                if (SoundPlayer.MakeNightShuffle(GameUtilities.Rand.Next(10, 15)))
                {
                    // Next(0, 4) gives 0 to 3, so wolf and owl each play with chance 1/2.
                    int rnd = GameUtilities.Rand.Next(0, 4);

                    switch (rnd)
                    {
                    case 0:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientWolf);
                        break;

                    case 1:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientRandomOwl);
                        break;

                    case 2:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientWolf);
                        break;

                    case 3:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientRandomOwl);
                        break;

                    case 4:
                        SoundPlayer.PlaySfx(SfxType.sndAmbientWolf);
                        break;
                    }
                }
            }
        }

        #region 过程

        /// <summary>
        /// 过程
        /// </summary>
        void CaptureSavedState()
        {
            // Snapshot of the live state that Restart later applies: the day, the five enemy slots
            // copied element by element, clones of map and team, house hit points and the three
            // totals. Difficulty, guid, start time, big-fat chance, unlock arrays and mansion
            // extensions are not touched here, so Restart uses whatever those saved fields already
            // hold.
            savedDay = level.CurrentDay;

            for (int e = 0; e < 5; e++)
            {
                savedEnemySlots[e] = CurrentDay_EnemySlots[e];
            }

            // Clones rather than references, so play that continues on the live map and team does
            // not change the snapshot.
            CurrentMap = level.GameMap.MakeClone();
            PlayerTeam = playerTeam.MakeClone();

            savedMaxHouseHitPoints = level.MaxHouseHitPoints;
            savedHouseHitPoints = level.HouseHitpoints;
            savedKilledEnemies = level.KilledEnemiesTotal;
            savedCashCollected = level.CashCollectedTotal;
            savedBrainsCollected = level.BrainsCollectedTotal;
        }

        #endregion

        #region 过程

        /// <summary>
        /// 
        /// </summary>
        void SaveGame(bool iAutoSave, int delay)
        {
            // Autosaves always write to the single name in MainGame.FooterText and so replace the
            // previous autosave. Manual saves get a name built from tmp_, the current tick count
            // and a localized string, so each one is a new file.
            if (iAutoSave)
                WriteSaveFile(MainGame.FooterText);
            else
                WriteSaveFile(@"tmp_" + DateTime.Now.Ticks + LocalizedText.GetString(184332016));
        }

        /// <summary>
        /// 
        /// </summary>
        void WriteSaveFile(string iFilename)
        {
            // Saves live in the folder named by MainGame.TitleText.
            string fullName = Path.Combine(MainGame.TitleText, iFilename);

            // Ensure the requred directory and subdirectory exists
            if (!Directory.Exists(MainGame.TitleText))
                Directory.CreateDirectory(MainGame.TitleText);

            // An existing file is deleted first. A failed delete is ignored, and the create below
            // decides the outcome.
            if (File.Exists(fullName))
            {
                try
                {
                    File.Delete(fullName);
                }
                catch {}
            }

            try
            {
                // WriteThrough asks the OS to write through its cache to disk, and 2048 is the
                // buffer size in bytes.
                Stream file = File.Create(fullName, 2048, FileOptions.WriteThrough);
                BinaryWriter br = new BinaryWriter(file);

                WriteSaveData(br);

                // Release the file.
                br.Close();

                // isWarningPhase records the outcome for the on-screen message: false after a full
                // write, true when creating or writing throws.
                isWarningPhase = false;
            }
            catch
            {
                isWarningPhase = true;
            }

            // The message timer is set to 4 on success and on failure alike.
            messageTimer = 4f;
        }

        #endregion

        #region 过程

        /// <summary>
        /// 过程
        /// </summary>
        void WriteSaveData(BinaryWriter br)
        {
            // The field order and types here are the save format. ReadData reads them back in the
            // same order, so any change must be made on both sides. This leading timestamp is
            // discarded on load.
            br.Write(DateTime.Now.Ticks);
            // The guid is stored as a string and parsed back with Guid.Parse.
            br.Write(level.ThisGamesGuid.ToString());
            br.Write((Int32)level.LevelDifficulty);
            br.Write(level.CurrentDay);

            br.Write((Int32)level.GameMap.AreaType);

            // Team info
            br.Write(playerTeam.Brains);
            br.Write(playerTeam.Cash);

            br.Write(playerTeam.ValidPlayerCount);
            // Four character id slots are always written, with -1 filling the slots of missing
            // players, so this part has a fixed size. Players[0] must exist.
            br.Write(playerTeam.Players[0].CharacterType.Id);
            if (playerTeam.Players.Count > 1)
                br.Write(playerTeam.Players[1].CharacterType.Id);
            else
                br.Write(-1);
            if (playerTeam.Players.Count > 2)
                br.Write(playerTeam.Players[2].CharacterType.Id);
            else
                br.Write(-1);
            if (playerTeam.Players.Count > 3)
                br.Write(playerTeam.Players[3].CharacterType.Id);
            else
                br.Write(-1);

            // Level info
            br.Write(level.StartTimestamp.Ticks);

            // Five enemy slots come first, then the big-fat spawn chance, which ReadData reads as
            // a float.
            for (int ee = 0; ee < 5; ee++)
            {
                br.Write(CurrentDay_EnemySlots[ee]);
            }

            br.Write(CurrentDay_EnemyBigFatSlot_SpawnChance);

            // The six unlock arrays are interleaved by index: all six flags for index 0, then
            // those for index 1, up to index 6, giving 42 booleans.
            for (int e = 0; e < 7; e++)
            {
                br.Write(level.BaitsUnLocked[e]);
                br.Write(level.PlantsUnLocked[e]);
                br.Write(level.ExplosivesUnLocked[e]);
                br.Write(level.LightsUnLocked[e]);
                br.Write(level.AmmoUnLocked[e]);
                br.Write(level.HouseUnLocked[e]);
            }

            // Seven mansion extension values follow, and ReadData reads them back as Int32 in this
            // order.
            br.Write(level.MansionExtensionBrainExtractor);
            br.Write(level.MansionExtensionSniper);
            br.Write(level.MansionExtensionGrandMa);
            br.Write(level.MansionExtensionGrandPa);

            br.Write(level.MansionExtensionArmor);
            br.Write(level.MansionExtensionWindWheel);
            br.Write(level.MansionExtensionFertilizer);

            // ReadData reads the max and current house hit points as floats and the three totals
            // as Int32.
            br.Write(level.MaxHouseHitPoints);

            br.Write(level.HouseHitpoints);
            br.Write(level.KilledEnemiesTotal);
            br.Write(level.BrainsCollectedTotal);
            br.Write(level.CashCollectedTotal);

            // Map and team append their own data last. ReadData hands the rest of the stream to
            // the GameMap and Team readers in the same order.
            level.GameMap.WriteToBinaryStream(br);
            playerTeam.WriteToBinaryStream(br);
        }

        #endregion

        #region public void ReadData(BinaryReader br)

        /// <summary>
        /// 
        /// </summary>
        public void ReadData(BinaryReader br)
        {
            // Discards the save timestamp that WriteSaveData writes first.
            br.ReadInt64();

            LevelGuid = Guid.Parse(br.ReadString());
            Difficulty = (LevelDifficulty)br.ReadInt32();
            savedDay = br.ReadInt32();
            // These eight reads skip the slots where WriteSaveData puts area type, brains, cash,
            // valid player count and the four character ids. Team and map data come later from
            // their own streams.
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            br.ReadInt32();
            // The start time is rebuilt from ticks, and the fields that follow fill the saved
            // snapshot that Restart applies.
            LevelStartTime = new DateTime(br.ReadInt64());

            // Enemy slots
            savedEnemySlots = new int[5];
            // A fresh array is allocated for the enemy slots. The unlock arrays below are filled
            // in place and must already hold at least seven entries.
            for (int e = 0; e < 5; e++)
            {
                savedEnemySlots[e] = br.ReadInt32();
            }
            savedBigFatSpawnChance = br.ReadSingle();

            for (int e = 0; e < 7; e++)
            {
                savedBaitsUnlocked[e] = br.ReadBoolean();
                savedPlantsUnlocked[e] = br.ReadBoolean();
                savedExplosivesUnlocked[e] = br.ReadBoolean();
                savedLightsUnlocked[e] = br.ReadBoolean();
                savedAmmoUnlocked[e] = br.ReadBoolean();
                savedHouseUnlocked[e] = br.ReadBoolean();
            }

            savedBrainExtractor = br.ReadInt32();
            savedSniper = br.ReadInt32();
            savedGrandMa = br.ReadInt32();
            savedGrandPa = br.ReadInt32();

            savedArmor = br.ReadInt32();
            savedWindWheel = br.ReadInt32();
            savedFertilizer = br.ReadInt32();

            savedMaxHouseHitPoints = br.ReadSingle();

            savedHouseHitPoints = br.ReadSingle();
            savedKilledEnemies = br.ReadInt32();
            savedBrainsCollected = br.ReadInt32();
            savedCashCollected = br.ReadInt32();

            // Map and team are read as plain data, and the loops below replace entries that carry
            // only ids with the shared definitions from GameAssets.
            CurrentMap = GameMap.ReadFromBinaryStream(br);

            PlayerTeam = Team.ReadFromBinaryStream(br);

            // Map data
            CurrentMap.ScaleMats = new Matrix[CurrentMap.WidthInTiles, CurrentMap.HeightInTiles];

            for (int x = 0; x < CurrentMap.WidthInTiles; x++)
            {
                for (int y = 0; y < CurrentMap.HeightInTiles; y++)
                {
                    // Each tile is replaced by the GameAssets definition with the same Id, and its
                    // scale matrix stretches Y by that tile's YScale.
                    CurrentMap.MapTiles[x, y] = GameAssets.MapTileTypesById[CurrentMap.MapTiles[x, y].Id];

                    CurrentMap.ScaleMats[x, y] = Matrix.CreateScale(1.0f, CurrentMap.MapTiles[x, y].YScale, 1.0f);
                }
            }

            // Player data
            for (int i = 0; i < PlayerTeam.Players.Count; i++)
            {
                // Null player entries are skipped.
                if (PlayerTeam.Players[i] != null)
                {
                    // Character type, shadow scale matrix and each non-null gun are rebuilt from
                    // the definitions keyed by their ids.
                    PlayerTeam.Players[i].CharacterType = GameAssets.CharacterTypesById[PlayerTeam.Players[i].CharacterType.Id];

                    PlayerTeam.Players[i].ShadowScaleMatrix = Matrix.CreateScale(PlayerTeam.Players[i].CharacterType.ShadowScale);

                    for (int k = 0; k < Player.MaxPlayerGuns; k++)
                    {
                        if (PlayerTeam.Players[i].Guns[k] != null)
                        {
                            PlayerTeam.Players[i].Guns[k] = new Gun(PlayerTeam.Players[i].Guns[k].GunId, GameAssets.GunTypesById[PlayerTeam.Players[i].Guns[k].GunId]);
                        }
                    }

                    // Runs after the guns are rebuilt, so the default is chosen from the new Gun
                    // objects.
                    PlayerTeam.Players[i].SetDefaultGun();
                }
            }
        }

        #endregion

        #region public void Restart(int checkController)

        /// <summary>
        /// 
        /// </summary>
        public void Restart(int checkController)
        {
            // Restores the state held in the saved fields, as set by CaptureSavedState or
            // ReadData. Clearing enemies first keeps any of them from carrying over into the
            // restored day.
            enemies.Clear();
            // The team snapshot becomes the live team and a clone of it stays the snapshot, so
            // restarting again without a fresh capture or load brings back the same state.
            playerTeam = PlayerTeam;
            PlayerTeam = playerTeam.MakeClone();

            // A value of -1 skips the controller check. Otherwise, when no player uses the given
            // controller, player 0 takes that controller id and index; for example, players on
            // controllers 0 and 1 with checkController 2 put player 0 on controller 2.
            if (checkController != -1)
            {
                bool needActivePlayer = false;

                for (int p = 0; p < playerTeam.Players.Count; p++)
                {
                    if (playerTeam.Players[p].ControllerId == checkController)
                    {
                        needActivePlayer = true;
                        break;
                    }
                }

                if (!needActivePlayer)
                {
                    playerTeam.Players[0].ControllerId = checkController;
                    playerTeam.Players[0].Index = checkController;
                }
            }

            // The map is swapped the same way as the team, so CurrentMap keeps an untouched clone
            // for a later restart.
            level.GameMap = CurrentMap;
            CurrentMap = CurrentMap.MakeClone();

            // Called only after the restored map is live on the level.
            PickSpawnPositions();

            // Day
            level.CurrentDay = savedDay;

            // Enemies on game start/day
            CurrentDay_EnemySlots = savedEnemySlots;
            // CurrentDay_EnemySlots takes the saved array itself, not a copy, so the level and the
            // snapshot share one array object.
            CurrentDay_EnemyBigFatSlot_SpawnChance = savedBigFatSpawnChance;

            // House health
            level.MaxHouseHitPoints = savedMaxHouseHitPoints;
            level.HouseHitpoints = savedHouseHitPoints;

            // Statistics
            level.SetKilledEnemiesTotal(savedKilledEnemies);
            level.SetBrainsCollectedTotal(savedBrainsCollected);
            level.SetCashCollectedTotal(savedCashCollected);

            // Save file items
            level.LevelDifficulty = Difficulty;
            level.ThisGamesGuid = LevelGuid;
            level.StartTimestamp = LevelStartTime;

            // The unlock arrays are also handed over by reference, so level and snapshot share
            // them from here on.
            level.BaitsUnLocked = savedBaitsUnlocked;
            level.PlantsUnLocked = savedPlantsUnlocked;
            level.ExplosivesUnLocked = savedExplosivesUnlocked;
            level.LightsUnLocked = savedLightsUnlocked;
            level.AmmoUnLocked = savedAmmoUnlocked;
            level.HouseUnLocked = savedHouseUnlocked;

            level.MansionExtensionBrainExtractor = savedBrainExtractor;
            level.MansionExtensionSniper = savedSniper;
            level.MansionExtensionGrandMa = savedGrandMa;
            level.MansionExtensionGrandPa = savedGrandPa;
            level.MansionExtensionArmor = savedArmor;
            level.MansionExtensionWindWheel = savedWindWheel;
            level.MansionExtensionFertilizer = savedFertilizer;

            // Reinit level
            InitLevel(false);

            // Status
            isPaused = false;
            // Status returns to the build phase with the intro skipped, and the day difficulty
            // factors are recomputed after the day has been restored.
            isIntroPlaying = false;
            gameStatus = InGameStatus.BuildStatus;
            UpdateDayDifficultyFactors();

            // Timers (only used on middle of level 40)
            mIsShowGameLevel40EndTimer = -1.0f;
            mIsShowGameLevel40EndTimer_2 = -1.0f;
            mIsShowGameLevel40EndTimer_3 = -1.0f;

            // Non Ai support variables
            mCrazyGeneralOverfly = 0;

            CurrentDayBossSpawnCounter = 0;

            // Runs after InitLevel has rebuilt the level from the restored fields.
            ScatterMansionTiles();

            isEndingLevel = false;
            fadeTimer = 0.0f;

            SoundPlayer.StopWoosh();
            // The frame counter restarts at zero for the restored day.
            frameCounter = 0;

            // The controller is handed the team and level last, after playerTeam and the level's
            // map were replaced above, so it gets the restored objects.
            Controller.SetTeam(playerTeam);

            Controller.SetLevel(level);
        }

        #endregion
    }
}
