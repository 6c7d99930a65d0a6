/*
 * Runs the in-game scene's updates: keeping the camera over the team, rescaling difficulty factors
 * from day-indexed tables, dotting extra tiles around the mansion, unlocking one build item, and
 * turning stick and d-pad input into movement flags and a build cursor. It also resets daily
 * counters before saving, ticks tile cleanup timers, moves ambient particles across the map edge,
 * runs player effects and sounds, and lets enemies strike attackable tiles. All of these read and
 * write the shared level, playerTeam and GameUtilities.Rand. The Controller arrays are indexed by
 * each player's Index rather than by their position in playerTeam.Players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RendaTro;
using RendaTro.GameModel;
using FENNOMEX.Gfx.ParticleEx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Enemy = RendaTro.GameModel.Enemy;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : GameSceneBase
    {
        /// <summary>
        /// Keeps the camera a fixed offset from the team centre at a fixed height, looking at the
        /// ground below that centre.
        /// </summary>
        private void UpdateCameraPosition()
        {
            Vector3 centerPos;
            centerPos = playerTeam.CalcTeamCenterPosition();
            camera.SetPosition(centerPos - CameraOffset);
            // Only the height is overridden, so the Y part of CameraOffset has no effect on the
            // final position.
            camera.SetPosition(new Vector3(camera.Position.X, CameraHeight, camera.Position.Z));
            Vector3 lookPos;
            lookPos = centerPos;
            lookPos.Y = 0;
            // LookAt must come after the height override because it reads camera.Position. The
            // target is the team centre dropped to Y = 0, so the camera aims at the ground under
            // the team. CalculateCam_View runs last to rebuild the view from this state.
            camera.LookAt(game.GraphicsDevice.Viewport, camera.Position, lookPos, Vector3.Up);
            camera.CalculateCam_View();
        }
        /// <summary>
        /// Fills the level's basic health and speed factors for the current day from per-difficulty
        /// tables. Up to day 40 each table is indexed directly by CurrentDay, so every table needs
        /// at least 41 entries and a negative day would throw. After day 40 the day-40 entry is
        /// extended linearly. LevelDifficulty.Normal reads the easy* tables, Dense reads the hard*
        /// tables, and any other value reads the normal* tables.
        /// </summary>
        private void UpdateDayDifficultyFactors()
        {
            #region base
            if (level.CurrentDay <= 40)
            {
                if (level.LevelDifficulty == LevelDifficulty.Normal)
                {
                    level.LevelBasicEventHealthFactor = easyEventHealthFactors[level.CurrentDay];
                    level.LevelBasicEventSpeedFactor = easyEventSpeedFactors[level.CurrentDay];
                    level.LevelBasicCritterSpeedFactor = easyCritterSpeedFactors[level.CurrentDay];
                    level.LevelBasicZombieSpeedFactor = easyZombieSpeedFactors[level.CurrentDay];
                    // Critter and zombie speed are floored at 2 in every branch, even when a table
                    // entry is lower. Health and event speed have no floor.
                    if (level.LevelBasicCritterSpeedFactor < 2)
                    {
                        level.LevelBasicCritterSpeedFactor = 2;
                    }
                    if (level.LevelBasicZombieSpeedFactor < 2)
                    {
                        level.LevelBasicZombieSpeedFactor = 2;
                    }
                }
                else if(level.LevelDifficulty == LevelDifficulty.Dense)
                {
                    level.LevelBasicEventHealthFactor = hardEventHealthFactors[level.CurrentDay];
                    level.LevelBasicEventSpeedFactor = hardEventSpeedFactors[level.CurrentDay];
                    level.LevelBasicCritterSpeedFactor = hardCritterSpeedFactors[level.CurrentDay];
                    level.LevelBasicZombieSpeedFactor = hardZombieSpeedFactors[level.CurrentDay];
                    if (level.LevelBasicCritterSpeedFactor < 2)
                    {
                        level.LevelBasicCritterSpeedFactor = 2;
                    }
                    if (level.LevelBasicZombieSpeedFactor < 2)
                    {
                        level.LevelBasicZombieSpeedFactor = 2;
                    }
                }
                else 
                {
                    level.LevelBasicEventHealthFactor = normalEventHealthFactors[level.CurrentDay];
                    level.LevelBasicEventSpeedFactor = normalEventSpeedFactors[level.CurrentDay];
                    level.LevelBasicCritterSpeedFactor = normalCritterSpeedFactors[level.CurrentDay];
                    level.LevelBasicZombieSpeedFactor = normalZombieSpeedFactors[level.CurrentDay];
                    if (level.LevelBasicCritterSpeedFactor < 2)
                    {
                        level.LevelBasicCritterSpeedFactor = 2;
                    }
                    if (level.LevelBasicZombieSpeedFactor < 2)
                    {
                        level.LevelBasicZombieSpeedFactor = 2;
                    }
                }
            }
            else
            {
                if (level.LevelDifficulty == LevelDifficulty.Normal)
                {
                    // Past day 40 the increment uses the whole day count, not the days beyond 40.
                    // On day 41 health becomes the day-40 entry plus 18.45, critter speed plus
                    // 0.82 and zombie speed plus 10.25. LevelBasicEventSpeedFactor is not assigned
                    // in this branch, so it keeps whatever value it last held.
                    level.LevelBasicEventHealthFactor = easyEventHealthFactors[40] + level.CurrentDay * 0.45f;
                    level.LevelBasicCritterSpeedFactor = easyCritterSpeedFactors[40] + level.CurrentDay * 0.02f;
                    level.LevelBasicZombieSpeedFactor = easyZombieSpeedFactors[40] + level.CurrentDay * 0.25f;
                    if (level.LevelBasicCritterSpeedFactor < 2)
                    {
                        level.LevelBasicCritterSpeedFactor = 2;
                    }
                    if (level.LevelBasicZombieSpeedFactor < 2)
                    {
                        level.LevelBasicZombieSpeedFactor = 2;
                    }
                }
                else if (level.LevelDifficulty == LevelDifficulty.Dense)
                {
                    level.LevelBasicEventHealthFactor = hardEventHealthFactors[40] + level.CurrentDay * 0.45f;
                    level.LevelBasicCritterSpeedFactor = hardCritterSpeedFactors[40] + level.CurrentDay * 0.02f;
                    level.LevelBasicZombieSpeedFactor = hardZombieSpeedFactors[40] + level.CurrentDay * 0.25f;
                    if (level.LevelBasicCritterSpeedFactor < 2)
                    {
                        level.LevelBasicCritterSpeedFactor = 2;
                    }
                    if (level.LevelBasicZombieSpeedFactor < 2)
                    {
                        level.LevelBasicZombieSpeedFactor = 2;
                    }
                }
                else
                {
                    level.LevelBasicEventHealthFactor = normalEventHealthFactors[40] + level.CurrentDay * 0.45f;
                    level.LevelBasicCritterSpeedFactor = normalCritterSpeedFactors[40] + level.CurrentDay * 0.02f;
                    level.LevelBasicZombieSpeedFactor = normalZombieSpeedFactors[40] + level.CurrentDay * 0.25f;
                    if (level.LevelBasicCritterSpeedFactor < 2)
                    {
                        level.LevelBasicCritterSpeedFactor = 2;
                    }
                    if (level.LevelBasicZombieSpeedFactor < 2)
                    {
                        level.LevelBasicZombieSpeedFactor = 2;
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Counts the special tiles inside MansionRect. If fewer than 14 exist, it stamps random
        /// 3x3 patches onto basic tiles around random points in the mansion.
        /// </summary>
        private void ScatterMansionTiles()
        {
            int amountNonDirt = 0;
            // Right and Bottom are exclusive here, so only tiles inside the rectangle are counted.
            for (int i = level.GameMap.MansionRect.X; i < level.GameMap.MansionRect.Right; i++)
            {
                for (int j = level.GameMap.MansionRect.Y; j < level.GameMap.MansionRect.Bottom; j++)
                {
                    if (GameAssets.IsSpecialTile(level.GameMap.MapTiles[i,j]))
                    {
                        amountNonDirt++;
                    }
                }
            }
            int iNeeded = 14;
            if (amountNonDirt < iNeeded)
            {
                // The deficit is negative, and integer division truncates toward zero before the
                // increment and the clamp. With 0 special tiles, (0 - 14) / 4 is -3, incremented
                // to -2 and clamped to 1. With 12 tiles, -2 / 4 is 0, incremented to 1. The result
                // is the number of patches attempted.
                int iFactor = (amountNonDirt - iNeeded) / 4;
                iFactor++;
                if (iFactor < 0)
                {
                    iFactor = 1;
                }
                for (int i = 0; i < iFactor; i++)
                {
                    // Up to five random points inside the mansion are tried. The first that lands
                    // on a basic tile is used; if all five miss, this patch is skipped without
                    // further retries.
                    int iRetry = 0;
                    Point tmpPoint;
                    bool doStuff = false;
                    do
                    {
                        iRetry++;
                        tmpPoint = GameUtilities.RandomPointInBounds(level.GameMap.MansionRect);
                        if (GameAssets.IsBasicTile(level.GameMap.MapTiles[tmpPoint.X, tmpPoint.Y]))
                        {
                            doStuff = true;
                            break;
                        }
                    } while (iRetry < 5);
                    if (doStuff)
                    {
                        // The 3x3 block around the chosen point can reach past the mansion edge,
                        // so each cell is checked against the map bounds. Only basic tiles are
                        // replaced, so tiles that are already special stay as they are.
                        for (int xP = tmpPoint.X - 1; xP < tmpPoint.X + 2; xP++)
                        {
                            for (int yP = tmpPoint.Y - 1; yP < tmpPoint.Y + 2; yP++)
                            {
                                if (level.GameMap.IsInsideMapBounds(xP, yP) && GameAssets.IsBasicTile(level.GameMap.MapTiles[xP, yP]))
                                {
                                    // A cell changes only when this draw is above zero, so not
                                    // every basic cell in the block is replaced.
                                    if (GameUtilities.Rand.Next(0, 5) > 0)
                                    {
                                        level.GameMap.MapTiles[xP, yP] = GameAssets.MapTileTypesById[GameUtilities.Rand.Next(1333, 1336)];
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlocks at most one build item whose first possible day has been reached, then fills the
        /// result banner. A random draw picks which category is tried first at each index. The loop
        /// walks item indices 0 to 6 and tries every category at an index before moving on, so a
        /// lower index wins over category order. For example, in case 0 with plant 0 already
        /// unlocked and bait 0 and plant 3 both eligible, bait 0 is unlocked.
        /// </summary>
        private void UnlockRandomItem()
        {
            bool doNotify = false;

            switch (GameUtilities.Rand.Next(0, 4))
            {
                // Order here is plants, baits, explosives, lights. BuildButtonIndices rows are 0
                // for baits, 1 for plants, 2 for explosives and 3 for lights, and the column is
                // the item index plus one. Explosives are gated by
                // TurretsUnLockLogic_FirstPossiblyDay at the same index. Each inner break leaves
                // the for loop only.
                case 0:
                    for (int i = 0; i < 7; i++)
                    {
                        if (level.PlantsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.PlantsUnLocked[i])
                        {
                            level.PlantsUnLocked[i] = true;
                            unlockedStuffId = BuildButtonIndices[1, i + 1];
                            doNotify = true;
                            break;
                        }
                        if (level.BaitsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.BaitsUnLocked[i])
                        {
                            level.BaitsUnLocked[i] = true;
                            unlockedStuffId = BuildButtonIndices[0, i + 1];
                            doNotify = true;
                            break;
                        }
                        if (level.TurretsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.ExplosivesUnLocked[i]) 
                        {
                            if (!doNotify)
                            {
                                level.ExplosivesUnLocked[i] = true;
                                unlockedStuffId = BuildButtonIndices[2, i + 1];
                                doNotify = true;
                                break;
                            }
                        }
                        if (level.LightsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.LightsUnLocked[i])
                        {
                            if (!doNotify)
                            {
                                level.LightsUnLocked[i] = true;
                                unlockedStuffId = BuildButtonIndices[3, i + 1];
                                doNotify = true;
                                break;
                            }
                        }
                    }
                    break;
                // Order here is explosives, plants, baits, lights.
                case 1:
                    for (int i = 0; i < 7; i++)
                    {
                        if (level.TurretsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.ExplosivesUnLocked[i])
                        {
                            level.ExplosivesUnLocked[i] = true;
                            unlockedStuffId = BuildButtonIndices[2, i + 1];
                            doNotify = true;
                            break;
                        }
                        if (level.PlantsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.PlantsUnLocked[i])
                        {
                            if (!doNotify)
                            {
                                level.PlantsUnLocked[i] = true;
                                unlockedStuffId = BuildButtonIndices[1, i + 1];
                                doNotify = true;
                                break;
                            }
                        }
                        if (level.BaitsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.BaitsUnLocked[i])
                        {
                            level.BaitsUnLocked[i] = true;
                            unlockedStuffId = BuildButtonIndices[0, i + 1];
                            doNotify = true;
                            break;
                        }
                        if (level.LightsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.LightsUnLocked[i])
                        {
                            if (!doNotify)
                            {
                                level.LightsUnLocked[i] = true;
                                unlockedStuffId = BuildButtonIndices[3, i + 1];
                                doNotify = true;
                                break;
                            }
                        }
                    }
                    break;
                // Order here is lights, explosives, plants, baits.
                case 2:
                    for (int i = 0; i < 7; i++)
                    {
                        if (level.LightsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.LightsUnLocked[i])
                        {
                            level.LightsUnLocked[i] = true;
                            unlockedStuffId = BuildButtonIndices[3, i + 1];
                            doNotify = true;
                            break;
                        }
                        if (level.TurretsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.ExplosivesUnLocked[i])
                        {
                            if (!doNotify)
                            {
                                level.ExplosivesUnLocked[i] = true;
                                unlockedStuffId = BuildButtonIndices[2, i + 1];
                                doNotify = true;
                                break;
                            }
                        }
                        if (level.PlantsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.PlantsUnLocked[i])
                        {
                            if (!doNotify)
                            {
                                level.PlantsUnLocked[i] = true;
                                unlockedStuffId = BuildButtonIndices[1, i + 1];
                                doNotify = true;
                                break;
                            }
                        }
                        if (level.BaitsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.BaitsUnLocked[i])
                        {
                            level.BaitsUnLocked[i] = true;
                            unlockedStuffId = BuildButtonIndices[0, i + 1];
                            doNotify = true;
                            break;
                        }
                    }
                    break;
                // Order here is baits, explosives, plants, lights.
                case 3:
                    for (int i = 0; i < 7; i++)
                    {
                        if (level.BaitsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.BaitsUnLocked[i])
                        {
                            level.BaitsUnLocked[i] = true;
                            unlockedStuffId = BuildButtonIndices[0, i + 1];
                            doNotify = true;
                            break;
                        }
                        if (level.TurretsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.ExplosivesUnLocked[i])
                        {
                            if (!doNotify)
                            {
                                level.ExplosivesUnLocked[i] = true;
                                unlockedStuffId = BuildButtonIndices[2, i + 1];
                                doNotify = true;
                                break;
                            }
                        }
                        if (level.PlantsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.PlantsUnLocked[i])
                        {
                            if (!doNotify)
                            {
                                level.PlantsUnLocked[i] = true;
                                unlockedStuffId = BuildButtonIndices[1, i + 1];
                                doNotify = true;
                                break;
                            }
                        }
                        if (level.LightsUnLockLogic_FirstPossiblyDay[i] <= level.CurrentDay && !level.LightsUnLocked[i])
                        {
                            level.LightsUnLocked[i] = true;
                            unlockedStuffId = BuildButtonIndices[3, i + 1];
                            doNotify = true;
                            break;
                        }
                    }
                    break;
                default:
                    break;
            }
            // unlockedStuffId is only assigned when something unlocked, so the banner lookup is
            // guarded by doNotify. Otherwise ResultsTimer is set to -1 and the banner fields are
            // left alone.
            if (doNotify)
            {
                ResultsTimer = 10;
                BuildStuffType tmpBuildStuffType = GameAssets.BuildStuffTypesById[unlockedStuffId];
                bannerText = tmpBuildStuffType.DisplayText;
                bannerIcon = tmpBuildStuffType.Sprite;
            }
            else
            {
                ResultsTimer = -1;
            }
        }
        /// <summary>
        /// Turns each player's left stick into the four boolean move flags. While the HUD flag or
        /// mIsPaused is set, nothing is touched and the flags keep their last values.
        /// </summary>
        private void UpdateGamePadMovement(float elapsed)
        {
            if (hudBuilt)
            {
                return;
            }
            if (mIsPaused)
            {
                return;
            }
            Player player;
            for (int i = 0; i < playerTeam.Players.Count; i++)
            {
                player = playerTeam.Players[i];
                // Players who are placing a build or have the build menu open get all flags
                // cleared in the else branch, so no stick movement carries over while building.
                if (!player.IsPlaceBuild && !player.IsShowBuildMenu)
                {
                    int iControllerUseIndex = player.ControllerId;
                    // A negative ControllerId matches neither branch, so that player's flags are
                    // not touched here. A dead player holding the stick also matches neither
                    // branch and keeps the old flags.
                    if (iControllerUseIndex>=0 && InputManager.IsLeftStickDeflected(iControllerUseIndex) && !player.IsDead)
                    {
                        float xVal, yVal;
                        xVal = InputManager.CurrentGamePads[iControllerUseIndex].ThumbSticks.Left.X;
                        yVal = InputManager.CurrentGamePads[iControllerUseIndex].ThumbSticks.Left.Y;
                        // Flags are cleared first and each axis needs more than 0.2 deflection. A
                        // diagonal sets two flags, while a push of (0.5, -0.1) sets only
                        // MoveRight.
                        player.MoveUp = player.MoveDown = player.MoveLeft = player.MoveRight = false;
                        if (yVal > 0.2f)
                        {
                            player.MoveUp = true;
                        }
                        else if (yVal < -0.2f)
                        {
                            player.MoveDown = true;
                        }
                        if (xVal < -0.2f)
                        {
                            player.MoveLeft = true;
                        }
                        else if (xVal > 0.2f)
                        {
                            player.MoveRight = true;
                        }
                    }
                    else if (iControllerUseIndex >= 0 && !InputManager.IsLeftStickDeflected(iControllerUseIndex))
                    {
                        player.MoveUp = player.MoveDown = player.MoveLeft = player.MoveRight = false;
                    }
                }
                else
                {
                    if (player != null)
                    {
                        if (player.IsPlaceBuild || player.IsShowBuildMenu)
                        {
                            player.MoveUp = player.MoveDown = player.MoveLeft = player.MoveRight = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Moves each placing player's build cursor one step per d-pad direction and keeps it on
        /// map tiles inside the mansion. The cursor lives in Controller.uvCoordinates and its tile
        /// in Controller.playerTilePositions. Each move is probed with integer coordinates against
        /// the map bounds, then applied, then undone if the new tile leaves MansionRect. This only
        /// runs during InGameStatus.Game, with neither the HUD flag nor the pause flag set.
        /// </summary>
        private void UpdateBuildPlacement(float elapsed)
        {
            if (hudBuilt)
            {
                return;
            }
            if (mIsPaused)
            {
                return;
            }
            if (CurrentGameStatus != InGameStatus.Game)
            {
                return;
            }
            Player player;
            for (int i = 0; i < playerTeam.Players.Count; i++)
            {
                player = playerTeam.Players[i];
                if (player.IsPlaceBuild)
                {
                    int iControllerUseIndex = player.ControllerId;
                    // drawPosition is a single scene field, so with several placing players it
                    // ends up holding the last one's cursor.
                    drawPosition = Controller.uvCoordinates[player.Index];
                    Point tmpMapTile = Point.Zero;
                    // Down subtracts from Y, up adds to Y, left adds to X and right subtracts from
                    // X. The four checks are separate ifs, so a diagonal press moves on both axes
                    // in one frame.
                    if (iControllerUseIndex >= 0 && InputManager.IsDPadDown(iControllerUseIndex))
                    {
                        ConvertPosToMapTile((int)Controller.uvCoordinates[player.Index].X, (int)Controller.uvCoordinates[player.Index].Y - 1, ref tmpMapTile);
                        if (level.GameMap.IsInsideMapBounds(tmpMapTile))
                        {
                            Controller.uvCoordinates[player.Index].Y -= 1;
                            Controller.playerTilePositions[player.Index] = ConvertPosToMapTile(Controller.uvCoordinates[player.Index]);
                            Rectangle mansion = level.GameMap.MansionRect;
                            // The step is undone when the tile row reaches MansionRect.Bottom,
                            // keeping the row below Bottom.
                            if (mansion.Bottom <= Controller.playerTilePositions[player.Index].Y)
                            {
                                Controller.uvCoordinates[player.Index].Y += 1;
                                Controller.playerTilePositions[player.Index] = ConvertPosToMapTile(Controller.uvCoordinates[player.Index]);
                            }
                        }
                    }
                    if (iControllerUseIndex >= 0 && InputManager.IsDPadUp(iControllerUseIndex))
                    {
                        ConvertPosToMapTile((int)Controller.uvCoordinates[player.Index].X, (int)Controller.uvCoordinates[player.Index].Y + 1, ref tmpMapTile);
                        // Besides the map bounds, the probed tile row must be above 0. The step is
                        // undone if the tile row falls below MansionRect.Y.
                        if (level.GameMap.IsInsideMapBounds(tmpMapTile) && tmpMapTile.Y > 0)
                        {
                            Controller.uvCoordinates[player.Index].Y += 1;
                            Controller.playerTilePositions[player.Index] = ConvertPosToMapTile(Controller.uvCoordinates[player.Index]);
                            if (level.GameMap.MansionRect.Y > Controller.playerTilePositions[player.Index].Y)
                            {
                                Controller.uvCoordinates[player.Index].Y -= 1;
                                Controller.playerTilePositions[player.Index] = ConvertPosToMapTile(Controller.uvCoordinates[player.Index]);
                            }
                        }
                    }
                    if (iControllerUseIndex >= 0 && InputManager.IsDPadLeft(iControllerUseIndex))
                    {
                        ConvertPosToMapTile((int)Controller.uvCoordinates[player.Index].X + 1, (int)Controller.uvCoordinates[player.Index].Y, ref tmpMapTile);
                        if (level.GameMap.IsInsideMapBounds(tmpMapTile))
                        {
                            Controller.uvCoordinates[player.Index].X += 1;
                            Controller.playerTilePositions[player.Index] = ConvertPosToMapTile(Controller.uvCoordinates[player.Index]);
                            Rectangle mansion = level.GameMap.MansionRect;
                            // The step is undone when the tile column falls left of
                            // MansionRect.Left.
                            if (mansion.Left > Controller.playerTilePositions[player.Index].X)
                            {
                                Controller.uvCoordinates[player.Index].X -= 1;
                                Controller.playerTilePositions[player.Index] = ConvertPosToMapTile(Controller.uvCoordinates[player.Index]);
                            }
                        }
                    }
                    if (iControllerUseIndex >= 0 && InputManager.IsDPadRight(iControllerUseIndex))
                    {
                        ConvertPosToMapTile((int)Controller.uvCoordinates[player.Index].X - 1, (int)Controller.uvCoordinates[player.Index].Y, ref tmpMapTile);
                        if (level.GameMap.IsInsideMapBounds(tmpMapTile))
                        {
                            Controller.uvCoordinates[player.Index].X -= 1;
                            Controller.playerTilePositions[player.Index] = ConvertPosToMapTile(Controller.uvCoordinates[player.Index]);
                            // Right < X + 1 means X >= Right, so the column stays at most Right -
                            // 1. Together the four undo checks hold the cursor tile within
                            // MansionRect's half-open bounds.
                            if (level.GameMap.MansionRect.Right < (Controller.playerTilePositions[player.Index].X + 1))
                            {
                                Controller.uvCoordinates[player.Index].X += 1;
                                Controller.playerTilePositions[player.Index] = ConvertPosToMapTile(Controller.uvCoordinates[player.Index]);
                            }
                        }
                    }
                    // The slot is re-evaluated every frame, even without a press, so it follows
                    // changes to the tile under a still cursor.
                    if (CanBeBuiledOnTo(Controller.playerTilePositions[player.Index]))
                    {
                        Controller.enabledSlots[player.Index] = true;
                    }
                    else
                    {
                        Controller.enabledSlots[player.Index] = false;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the scene to PrepareStatus for a new day and saves. Per-day counters on the
        /// level and on every player are zeroed, per-player Controller state is reset, and the
        /// build menu and placement are closed. The save runs last so it records the reset values.
        /// It uses the first player's controller, so at least one player must exist or Players[0]
        /// throws.
        /// </summary>
        private void ResetDayState()
        {
            dayElapsedCounter = 0;
            CurrentGameStatus = InGameStatus.PrepareStatus;

            // The loop sound may be missing or already disposed. Checking both avoids calling Stop
            // on a disposed instance.
            if (SoundPlayer.sfx_GameLoop != null && !SoundPlayer.sfx_GameLoop.IsDisposed)
            {
                SoundPlayer.sfx_GameLoop.Stop();
            }
            ResetTimers();
            mainStateResetter.Reset();
            fogRenderer.Reset();


            fadeTimer = 0;
            IsBonusPhase = false;
            isDayEnded = false;
            level.CashCollected_ThisDay = 0;
            level.BrainsCollected_ThisDay = 0;
            level.KilledEnemies_ThisDay = 0;


            // Controller bookkeeping is keyed by player.Index, not by the loop counter, so players
            // keep their own slots whatever their order in the list.
            for (int i = 0; i < playerTeam.Players.Count; i++)
            {
                Controller.slotStates[playerTeam.Players[i].Index] = true;
                Controller.isPlayerMarked[playerTeam.Players[i].Index] = false;
                Controller.isOpponentMarked[playerTeam.Players[i].Index] = false;

                Controller.PlayerSlots[playerTeam.Players[i].Index] = -1;
                playerTeam.Players[i].IsShowBuildMenu = false;
                playerTeam.Players[i].IsPlaceBuild = false;

                playerTeam.Players[i].KilledEnemies_ThisDay = 0;
                playerTeam.Players[i].Cash_ThisDay = 0;
                playerTeam.Players[i].Brains_ThisDay = 0;
            }
            SaveGame(true, playerTeam.Players[0].ControllerId);
        }
        /// <summary>
        /// Counts down cleanup timers for tiles in the mansion area. When one runs out, the tile is
        /// replaced with a random entry from its Remainder list. The loops use &lt;= on Right and
        /// Bottom, so the column at Right and the row at Bottom are visited too, and
        /// CurrentCleanUpTime must be large enough to index them.
        /// </summary>
        private void UpdateTileCleanUp(float elapsed)
        {
            int i0 = level.GameMap.MansionRect.X;
            int j0 = level.GameMap.MansionRect.Y;
            int i1, j1;
            i1 = level.GameMap.MansionRect.Right;
            j1 = level.GameMap.MansionRect.Bottom;

            for (int a = i0; a <= i1; a++)
            {
                for (int b = j0; b <= j1; b++)
                {
                    // Only timers still above zero are touched, so replacement fires once, on the
                    // frame a timer crosses zero. For example, a timer of 0.02 with elapsed 0.033
                    // becomes -0.013 and the tile is replaced; later frames skip it.
                    if (level.GameMap.CurrentCleanUpTime[a, b] > 0)
                    {
                        level.GameMap.CurrentCleanUpTime[a, b] -= elapsed;
                        if (level.GameMap.CurrentCleanUpTime[a,b] <= 0)
                        {
                            // A Remainder holding only -1 is excluded, so such tiles stay as they
                            // are when their timer ends. Any other list is sampled by
                            // PickRandomInt and placed through ExplosionEffects.PlaceMapTile.
                            if (level.GameMap.MapTiles[a, b].Remainder.Length != 1 || level.GameMap.MapTiles[a, b].Remainder[0] != -1)
                            {
                                ExplosionEffects.PlaceMapTile(a, b, GameAssets.PickRandomInt(level.GameMap.MapTiles[a, b].Remainder), Level, 0);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Spawns and moves the ambient PlacedUnits particles and plays occasional slime sounds.
        /// New units are only added during InGameStatus.Game, but existing ones keep updating and
        /// being culled in any status.
        /// </summary>
        private void UpdateEnemySpawns(float elapsed)
        {
            if (CurrentGameStatus == InGameStatus.Game)
            {
                if (PlacedUnits.Count < Max_EnemyHandSlots)
                {
                    int rndtmp = GameUtilities.Rand.Next(0, 500);
                    // The spawn chance shrinks as units accumulate: with 3 present, the draw must
                    // be below 7. With 10 or more, the threshold is zero or below, so a draw
                    // starting at 0 never passes, whatever Max_EnemyHandSlots is.
                    if (rndtmp < (10 - PlacedUnits.Count))
                    {
                        // A coin flip picks the side. One side starts at X = -1 with a negative
                        // final argument; the other starts at EnemySafeRectReal.Left with a
                        // positive one. Height is drawn from 30 to 40, and Z lies between
                        // EnemySafeRectReal.Top and -50.
                        if (GameUtilities.Rand.Next(0, 2) == 0)
                        {
                            PlacedUnits.Add(new EffectParticle(GameUtilities.Rand.Next(0, 2), new Vector3(-1, GameUtilities.RandomFloat(30.0f,40.0f), GameUtilities.RandomFloat(level.GameMap.EnemySafeRectReal.Top,-50)), GameUtilities.RandomFloat(-35.0f,-30.0f)));
                        }
                        else
                        {
                            PlacedUnits.Add(new EffectParticle(GameUtilities.Rand.Next(0, 2), new Vector3(level.GameMap.EnemySafeRectReal.Left, GameUtilities.RandomFloat(30.0f, 40.0f), GameUtilities.RandomFloat(level.GameMap.EnemySafeRectReal.Top, -50)), GameUtilities.RandomFloat(30.0f, 35.0f)));
                        }
                    }
                }
            }

            // Removals are gathered in enemiesToRemove and applied after the loop, because
            // removing from PlacedUnits while indexing it would skip the next element. The list is
            // reused, so it is cleared first.
            enemiesToRemove.Clear();
            for (int i = 0; i < PlacedUnits.Count; i++)
            {
                PlacedUnits[i].Update(elapsed);

                // A unit is kept only while X stays between EnemySafeRectReal.Left and 0. Once
                // past either end, it is removed after this frame's update.
                if (PlacedUnits[i].mPosition.X > 0)
                {
                    enemiesToRemove.Add(PlacedUnits[i]);
                }
                else if (PlacedUnits[i].mPosition.X < level.GameMap.EnemySafeRectReal.Left)
                {
                    enemiesToRemove.Add(PlacedUnits[i]);
                }
                // Within 100 units of the team camera, each unit rarely triggers a slime sound.
                // The nested draws pick Slime1 first, then split the rest between Slime2 and
                // Slime3.
                if (Vector3.Distance(playerTeam.CameraPosition, PlacedUnits[i].mPosition) < 100)
                {
                    if (GameUtilities.Rand.Next(0, 1000) == 0)
                    {
                        if (GameUtilities.Rand.Next(0, 3) == 0)
                        {
                            SoundPlayer.TriggerSfx(SfxType.Slime1);
                        }
                        else if (GameUtilities.Rand.Next(0, 2) == 0)
                        {
                            SoundPlayer.TriggerSfx(SfxType.Slime2);
                        }
                        else
                        {
                            SoundPlayer.TriggerSfx(SfxType.Slime3);
                        }
                    }
                }
            }
            foreach (EffectParticle tmpResult in enemiesToRemove)
            {
                PlacedUnits.Remove(tmpResult);
            }
        }
        /// <summary>
        /// Runs each player's own update, then adds idle and power-up particles, sounds, burning,
        /// aura shots and revival on top. Nothing runs while isPaused is set.
        /// </summary>
        private void UpdatePlayers(float elapsed)
        {
            if (isPaused)
            {
                return;
            }

            #region players
            Vector3 tmpPos;
            Player player;
            for (int i = 0; i < playerTeam.Players.Count; i++)
            {
                player = playerTeam.Players[i];
                player.Update(elapsed, level, TileSize, playerTeam);
                // When mDidNothingTime exceeds 5, a rare draw adds a comic letter particle 13 to
                // 17 units high, shifted by up to -4 in X from the player.
                if (player.mDidNothingTime > 5.0f && GameUtilities.Rand.Next(0, 300) == 0)
                {
                    tempPosition = player.DrawPosition;
                    tempPosition.Y = GameUtilities.RandomFloat(13, 17);
                    tempPosition.X += GameUtilities.RandomFloat(-4.0f, 0.0f);
                    SplashOffset = new Vector3(0, GameUtilities.RandomFloat(1.0f,2.0f), 0);
                    mComicLetterParticleSystemEx.AddNewPointPointPointParticle(tempPosition, SplashOffset);

                }
                if (player.IsAPowerUpActive() || player.IsRageTime > 0)
                {
                    // sfxCooldown is a single scene field, so one rage sound covers the whole team
                    // until the cooldown, set to 10 here, runs out.
                    if (sfxCooldown <= 0)
                    {
                        SoundPlayer.TriggerSfx(SfxType.MonsterRage, 0.5f);
                        sfxCooldown = 10;
                    }
                }
                if (player.IsAPowerUpActive() && GameUtilities.Rand.Next(0, 200) == 0)
                {
                    tempPosition = player.DrawPosition;
                    tempPosition.Y = GameUtilities.RandomFloat(18, 22);
                    tempPosition.X += GameUtilities.RandomFloat(-4.0f, 0.0f);
                    SplashOffset = new Vector3(0, GameUtilities.RandomFloat(1.0f, 2.0f), 0);
                    switch (GameUtilities.Rand.Next(0,3))
                    {
                        case 0:
                            mComicLetterParticleSystemEx.AddNewYeahParticle(tempPosition, SplashOffset);
                            break;
                        case 1:
                            mComicLetterParticleSystemEx.AddNewBlawParticle(tempPosition, SplashOffset);
                            break;
                        case 2:
                            mComicLetterParticleSystemEx.AddNewWTFParticle(tempPosition, SplashOffset);
                            break;
                    }
                }


                // A dead player whose revive timer has run out comes back with half of MaxHealth
                // and 3 of immunity, and the team pays MaxHealth in cash. The return ends the
                // whole method, not just this player's turn, so players later in the list skip the
                // rest of their update this frame.
                if (player.IsReviveTimer <= 0 && player.IsDead)
                {
                    player.CurrentHealth = player.CharacterType.MaxHealth / 2;
                    player.ImmunityTimer = 3;
                    playerTeam.Cash -= player.CharacterType.MaxHealth;
                    return;
                }

                // Burning deals damage every frame through DoFlameDamage, while fire particles
                // only appear on a rare draw.
                if (player.BurningTime > 0 && !player.IsDead)
                {
                    if (GameUtilities.Rand.Next(0, 90) == 0)
                    {
                        tmpPos = player.DrawPosition;
                        tmpPos.X += GameUtilities.RandomFloat(-1.1f, 1.1f);
                        tmpPos.Y += GameUtilities.RandomFloat(2.3f, 7.1f);
                        mSmokeFirePoisonParticleSystem.AddNewFireParticle(tmpPos);
                    }
                    player.DoFlameDamage(elapsed);
                }

                // The aura fires a random-direction bullet whenever its spawn timer runs out, then
                // resets the timer to 0.05. That is about 20 shots per second; at elapsed near
                // 0.0167 it is one shot every third frame. Both timers only count down while
                // IsHolyAuraTime is above zero.
                if (player.IsHolyAuraTime > 0 && !player.IsDead)
                {
                    player.IsHolyAuraTime -= elapsed;
                    player.IsHolyAuraSpawnTime -= elapsed;
                    if (player.IsHolyAuraSpawnTime <= 0)
                    {
                        bulletPool.FireRandomDirectionTypeTwenty(player.DrawPosition, player);
                        player.IsHolyAuraSpawnTime = 0.05f;
                    }
                }

                // Footsteps alternate Walking1 and Walking2 every 0.55 seconds through
                // footstepToggle, which all players share. An unstoppable player plays Running
                // every 0.39 seconds instead, without flipping the toggle.
                if (playerTeam.Players[i].IsMoving && playerTeam.Players[i].IsMovingSoundTimer <= 0)
                {
                    if (playerTeam.Players[i].IsUnstoppableTime > 0)
                    {
                        SoundPlayer.TriggerSfx(SfxType.Running);
                        playerTeam.Players[i].IsMovingSoundTimer = 0.39f;
                    }
                    else if (footstepToggle)
                    {
                        footstepToggle = false;
                        SoundPlayer.TriggerSfx(SfxType.Walking1);
                        playerTeam.Players[i].IsMovingSoundTimer = 0.55f;
                    }
                    else
                    {
                        footstepToggle = true;
                        SoundPlayer.TriggerSfx(SfxType.Walking2);
                        playerTeam.Players[i].IsMovingSoundTimer = 0.55f;
                    }
                }
                // The timer is clamped at zero, so a player who starts moving plays a sound on
                // that frame.
                playerTeam.Players[i].IsMovingSoundTimer -= elapsed;
                if (playerTeam.Players[i].IsMovingSoundTimer < 0)
                {
                    playerTeam.Players[i].IsMovingSoundTimer = 0;
                }
            }
            #endregion
        }
        /// <summary>
        /// Lets enemies hit attackable map tiles. Every tile of the map is scanned, and every enemy
        /// is tested against each attackable one, so the cost grows with width times height times
        /// enemy count.
        /// </summary>
        private void UpdateTileAttacks()
        {
            int maxI = level.GameMap.WidthInTiles;
            int maxJ = level.GameMap.HeightInTiles;

            Enemy currentEnemy;
            Vector3 baseTilePos = Vector3.Zero;

            for (int i = 0; i < maxI; i++)
            {
                for (int j = 0; j < maxJ; j++)
                {
                    if (level.GameMap.MapTiles[i, j].IsAttackable)
                    {
                        TileToWorld(i, j, ref baseTilePos);
                        for (int e = 0; e < enemies.Count; e++)
                        {
                            currentEnemy = enemies[e];
                            // Ordinary tiles, with BaitRadius 0 or below, are attacked only by
                            // enemies that are not bored, not in the Event category and have
                            // IsAttacksMapTiles set. The enemy must also be within 17 units and
                            // win a draw of 0 from Next(0, 20). Bored or Event enemies near such a
                            // tile fall to the else-if, which fails, so they do nothing.
                            if (level.GameMap.MapTiles[i, j].BaitRadius <= 0 && currentEnemy.CurrentAction != EnemyAction.Bored && currentEnemy.EnemyType.Category != EnemyClass.Event)
                            {
                                float fDist = Math.Abs(Vector3.Distance(currentEnemy.DrawPosition, baseTilePos));
                                if (currentEnemy.IsAttacksMapTiles && fDist < 17 && (GameUtilities.Rand.Next(0, 20)==0))
                                {
                                    currentEnemy.TriggerAttackTile(i, j);
                                }
                            }
                            else if (level.GameMap.MapTiles[i, j].BaitRadius > 0)
                            {
                                float fDist = Math.Abs(Vector3.Distance(currentEnemy.DrawPosition, baseTilePos));
                                if (fDist <= (level.GameMap.MapTiles[i, j].BaitRadius) && GameUtilities.Rand.Next(0, Max_EnemyHandSlots) < 9)
                                {
                                    currentEnemy.TriggerAttackTile(i, j);
                                }
                            }
                        }
                    }
                }
            }
        }
   }
}
