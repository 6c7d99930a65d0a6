/*
 * Handles the release of a key or button during play by testing the scene's states in a fixed
 * order: quit prompt, end-of-day screens, pause screen and toggle, build-phase menus and tile
 * placement, then power-up explosions, special abilities, movement release and weapon switching.
 * Many matches return at once and other keys fall through, so this order decides what a key does.
 * State is shared through scene fields such as hudBuilt, arePlayersSuspended, isPaused and
 * gameStatus, and through Controller arrays indexed by Player.Index that the build menu fills and
 * a later click reads back. Team cash, house hit points and mansion extensions change directly
 * here.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using RendaTro;
using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : Screen2
    {
        #region KeyUp

        /// <summary>
        /// Called with the released action, the controller id it came from and whether it came from
        /// a gamepad. Many matches end with a return, so a key handled by an earlier state never
        /// reaches later ones. Keys that no branch consumes run on to the explosion, ability,
        /// movement and weapon code at the end, and that code can run in the build phase too.
        /// </summary>
        public override void OnKeyUp(InputAction key, int controllerId, bool isGamePad)
        {
            #region Quit Confirmation

            // While the quit prompt is up, every key is swallowed here. Back or Jump close the
            // prompt, Fire or Start leave through ReturnToMainMenu, and any other key only
            // returns. Movement keys released now never reach their own handlers, which is why the
            // movement flags are cleared when the prompt opens further down.
            if (hudBuilt == true)
            {
                switch (key)
                {
                    case InputAction.Back:
                    case InputAction.Jump:
                    hudBuilt = false;
                    return;

                    case InputAction.Fire:
                    case InputAction.Start:
                    ReturnToMainMenu();
                    break;
                }
                return;
            }

            #endregion Quit Confirmation

            #region Game Over and Day Summary

            // The end-of-day screens form a four-step sequence driven by IsBonusPhase and
            // ShowContinueButton. Each step returns, so one key release advances at most one step.
            // A key that no step accepts, such as Jump while the continue button is shown, falls
            // out of this block and is still handled by the per-player code below.
            if (arePlayersSuspended == true)
            {
                if (IsBonusPhase == false && ShowContinueButton == true)
                {
                    // Step one: with the day's totals showing, only Start or Fire move on to the
                    // bonus phase, restarting its fade and elapsed timers from zero.
                    if (key == InputAction.Start || key == InputAction.Fire)
                    {
                        IsBonusPhase = true;
                        FadeAmount = 0f;
                        ElapsedTime = 0f;
                        return;
                    }
                }

                if (IsBonusPhase == false && ShowContinueButton == false)
                {
                    // On a debug build whose current day has reached MainGame.BuildNumber, the
                    // listed keys exit the game instead of completing the tally. Any other key
                    // just returns, so the screen cannot be advanced in that case.
                    if (level.CurrentDay >= MainGame.BuildNumber && MainGame.IsDebugBuild)
                    {
                        switch (key)
                        {
                            case InputAction.Jump:
                            case InputAction.F5:
                            case InputAction.Back:
                            game.Exit();
                            break;

                            case InputAction.Y:
                            case InputAction.Start:
                            game.Exit();
                            break;
                        }
                        return;
                    }

                    // Step two: any key completes the tally. ElapsedTime is set to 8, the continue
                    // button is shown, and the displayed kills, cash and brains take the day's
                    // totals at once.
                    ElapsedTime = 8f;
                    ShowContinueButton = true;
                    DisplayedKills = level.KilledEnemies_ThisDay;
                    DisplayedCash = level.CashCollected_ThisDay;
                    DisplayedBrains = level.BrainsCollected_ThisDay;
                    SoundPlayer.play_soundfx(SfxType.ScoreTally);
                    return;
                }

                // Step three: any key during the bonus phase, before its continue button is shown,
                // sets FadeAmount to 0 and ElapsedTime to 8 and plays the tally sound.
                // ShowContinueButton is not changed here.
                if (IsBonusPhase == true && ShowContinueButton == false)
                {
                    FadeAmount = 0f;
                    ElapsedTime = 8f;
                    SoundPlayer.play_soundfx(SfxType.ScoreTally);
                    return;
                }

                // Step four: Start or Fire on the finished bonus screen either ends the campaign
                // or starts the next build phase.
                if (IsBonusPhase == true && ShowContinueButton == true &&
                    (key == InputAction.Start || key == InputAction.Fire))
                {
                    // Past day 40 on any difficulty except Hard, the game is won. A fresh main
                    // menu is loaded, input is reinitialised, the scene is switched and the
                    // victory sound plays. On day 41 in Hard this test fails and play continues
                    // with another day.
                    if (level.CurrentDay > 40 && level.LevelDifficulty != RendaTro.GameModel.LevelDifficulty.Hard)
                    {
                        MainMenuScreen menu = new MainMenuScreen(game);
                        menu.Load();
                        InputManager.Initialize();
                        game.SetScene(menu);
                        menu.SetScreenState(MainMenuScreen.ScreenState.Main);
                        SoundPlayer.play_soundfx(SfxType.Victory);
                        return;
                    }

                    // Entering the build phase resets the state the finished day left behind. This
                    // covers the day difficulty factors, the three end timers set to -1, the boss
                    // spawn counter, all sound effects, the suspended flag and both summary flags.
                    // isDayStarting is raised and the fade and frame counters are zeroed. The
                    // unlock, score and tile-scatter calls run only after those flags are cleared.
                    gameStatus = InGameStatus.BuildStatus;
                    mCrazyGeneralOverfly = 0;
                    UpdateDayDifficultyFactors();
                    mIsShowGameLevel40EndTimer = -1f;
                    mIsShowGameLevel40EndTimer_2 = -1f;
                    mIsShowGameLevel40EndTimer_3 = -1f;
                    CurrentDayBossSpawnCounter = 0;
                    SoundPlayer.stop_all_soundfx();
                    arePlayersSuspended = false;
                    isDayStarting = true;
                    fadeTimer = 0f;
                    frameCounter = 0;
                    ShowContinueButton = false;
                    IsBonusPhase = false;
                    DoCheckUnlock();
                    DoCheckScore();
                    ScatterMansionTiles();
                    return;
                }
            }
            else if (key == InputAction.Start || key == InputAction.Fire || key == InputAction.Jump || key == InputAction.X)
            {
                // Outside the suspended screens, a confirm key on the plain day summary moves
                // fadeTimer straight to 3.9 once fadeTimer has reached 1. A press before that
                // point falls through unchanged.
                if (gameStatus == InGameStatus.SummaryStatus && fadeTimer >= 1.0f &&
                    arePlayersSuspended == false)
                {
                    fadeTimer = 3.9f;
                    return;
                }
            }

            #endregion Game Over and Day Summary

            #region Keyboard or joystick control related inputs

            // Gamepad input goes to the player bound to that controller id, and mouse or keyboard
            // input goes to the team's mouse-keyboard player. If no player matches, the key is
            // dropped here and nothing below runs for it.
            Player curPlayer = null;

            if (isGamePad == true)
            {
                curPlayer = playerTeam.GetPlayerForControllerId(controllerId);
            }
            else
            {
                curPlayer = playerTeam.MouseKeyboardPlayer;
            }

            if (curPlayer == null)
                return;

            #region Paused Menu

            // isPaused drives the pause screen. The Back toggle further down tests mIsPaused, a
            // separate field.
            if (isPaused == true)
            {
                if (showButtons == true)
                {
                    // With the pause buttons shown, Back or Jump abandon the game for a newly
                    // loaded main menu, with input reinitialised before the scene switch.
                    if (key == InputAction.Back || key == InputAction.Jump)
                    {
                        MainMenuScreen load = new MainMenuScreen(game);
                        load.Load();
                        InputManager.Initialize();
                        game.SetScene(load);
                        load.SetScreenState(MainMenuScreen.ScreenState.Main);
                        return;
                    }

                    if (key == InputAction.Start || key == InputAction.Fire)
                    {
                        // Start or Fire reload a saved state from the file whose path joins
                        // MainGame.TitleText and MainGame.FooterText. The using blocks close the
                        // reader and stream before Restart(-1) runs. Any exception, whether from
                        // opening the file or from ReadData, is caught and only plays a sound, and
                        // the key then falls through to the code below.
                        try
                        {
                            string statespathfile = Path.Combine(MainGame.TitleText, MainGame.FooterText);
                            using (Stream stateFile = File.Open(statespathfile, FileMode.Open, FileAccess.Read))
                            using (BinaryReader breader = new BinaryReader(stateFile))
                            {
                                ReadData(breader);
                            }

                            Restart(-1);
                            return;
                        }
                        catch
                        {
                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                        }
                    }
                }
                else
                {
                    // Without the buttons, any key fills in the end results at once.
                    // resultsShownTimer goes to 7.99, resultsTimer goes to 0, and the totals are
                    // copied from the level. These lowercase displayed fields are distinct from
                    // the DisplayedKills, DisplayedCash and DisplayedBrains used on the day
                    // summary.
                    resultsShownTimer = 7.99f;
                    // The day count shown is one less than CurrentDay, so with CurrentDay at 12
                    // the display shows 11.
                    displayedDays = level.CurrentDay - 1;
                    displayedKills = level.KilledEnemiesTotal;
                    displayedCash = level.CashCollectedTotal;
                    displayedBrains = level.BrainsCollectedTotal;
                    // The level computes the score, given the number of players in the team.
                    displayedScore = level.CalculateTotalScore(playerTeam.Players.Count);
                    resultsTimer = 0f;
                }
            }

            #endregion Paused Menu

            #region Other general buttons

            // Back during the fight phase, while the team is alive, toggles pause through
            // StartPause or EndPause depending on mIsPaused. There is no return, so Back continues
            // on to the later checks.
            if (key == InputAction.Back && gameStatus == InGameStatus.FightStatus && playerTeam.IsDead == false)
            {
                if (mIsPaused == false)
                {
                    StartPause();
                }
                else
                {
                    EndPause();
                }
            }
            #endregion

            // Build-phase handling. The Build toggle and the repair key are checked first. After
            // them, only one branch of the chain runs per key: opening the menu with MouseRight or
            // X, placement mode, the open build menu, or the idle state with the day-start, quit
            // and save keys.
            if (gameStatus == InGameStatus.BuildStatus)
            {

                #region Build Button to Toggle Building Menu

                // The Build key toggles the menu only while the player is not placing. Opening
                // goes through ShowBuildMenu with the menu sound, and closing just clears the
                // flag. The chain below then sees the same key in the new state, and in both the
                // open-menu and idle branches Build has no action.
                if (key == InputAction.Build && curPlayer.IsPlaceBuild == false)
                {
                    if (curPlayer.IsShowBuildMenu == true)
                    {
                        curPlayer.IsShowBuildMenu = false;
                    }
                    else
                    {
                        ShowBuildMenu(curPlayer);
                        SoundPlayer.play_soundfx(SfxType.MoveMenu);
                    }
                }

                // Z or a left stick click repair the mansion for this player in every build-phase
                // state, including while a menu is open or a tile is being placed.
                if (key == InputAction.Z || key == InputAction.LeftStick)
                {
                    RepairMansion(curPlayer);
                }
                #endregion

                // Opening the menu with MouseRight or X requires both the menu and placement to be
                // closed. This is the head of the chain, so the same press does not reach the menu
                // branch in this call.
                if (curPlayer.IsShowBuildMenu == false && curPlayer.IsPlaceBuild == false &&
                    (key == InputAction.MouseRight || key == InputAction.X))
                {
                    ShowBuildMenu(curPlayer);
                    SoundPlayer.play_soundfx(SfxType.MoveMenu);
                }

                #region Placing the Building on the map

                else if (curPlayer.IsPlaceBuild == true)
                {
                    // In placement mode, X or Build cancel placement through ResetBuildMenu
                    // without returning, so the key still reaches the code after the build phase.
                    if (key == InputAction.X || key == InputAction.Build)
                    {
                        ResetBuildMenu(curPlayer);
                    }
                    else if (key == InputAction.Y)
                    {
                        // Y saves the game for this controller during placement and returns at
                        // once.
                        SaveGame(false, controllerId);
                        return;
                    }
                    else if (key == InputAction.MouseLeft || key == InputAction.Fire
                        || key == InputAction.RightFire)
                    {
                        // Destructor mode, chosen at category index 7, clears a tile instead of
                        // building one. It is tested before mansion-tile mode, so if both flags
                        // are set the destructor is used.
                        if (Controller.mIsPlaceMansionDestructor[curPlayer.Index] == true)
                        {
                            // A target tile whose Id is 3000 is left alone without any sound. The
                            // && stops at IsInsideMapBounds, so MapTiles is only indexed with
                            // in-bounds coordinates.
                            if (level.GameMap.IsInsideMapBounds(
                                Controller.mMapTilePosition[curPlayer.Index].X,
                                Controller.mMapTilePosition[curPlayer.Index].Y) == true &&
                                level.GameMap.MapTiles[Controller.mMapTilePosition[curPlayer.Index].X,
                                                       Controller.mMapTilePosition[curPlayer.Index].Y].Id == 3000)
                            {
                                return;
                            }

                            // Clearing is refused with the error sound outside MansionRect, on row
                            // 0, or next to a house tile. Rectangle.Contains includes the left and
                            // top edges but not the right and bottom, so a rect at X 2 with Width
                            // 10 accepts columns 2 to 11.
                            if (level.GameMap.MansionRect.Contains(
                                    Controller.mMapTilePosition[curPlayer.Index].X,
                                    Controller.mMapTilePosition[curPlayer.Index].Y) == false ||
                                Controller.mMapTilePosition[curPlayer.Index].Y < 1 ||
                                IsNearAHouseTile(Controller.mMapTilePosition[curPlayer.Index].X,
                                                 Controller.mMapTilePosition[curPlayer.Index].Y))
                            {
                                SoundPlayer.play_soundfx(SfxType.MoveError);
                                return;
                            }

                            // The tile at the cursor is cleared for this player. A smoke burst of
                            // 5 follows at the stored cursor position, then the blocked-tile cache
                            // is rebuilt before returning.
                            ExplosionEffects.ClearMapTile(Controller.mMapTilePosition[curPlayer.Index].X,
                                                          Controller.mMapTilePosition[curPlayer.Index].Y,
                                                          curPlayer, level);
                            SoundPlayer.play_soundfx(SfxType.sound_effect26, 0.2f);

                            SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                            -1f, 7f, -1f, 12f, 5);
                            CacheBlockedTiles();
                            return;
                        }

                        // Mansion-tile mode, chosen at category index 6. Coordinates outside the
                        // map do nothing, and every path through this block returns.
                        if (Controller.mIsPlaceMansionTile[curPlayer.Index] == true)
                        {
                            if (level.GameMap.IsInsideMapBounds(
                                Controller.mMapTilePosition[curPlayer.Index].X,
                                Controller.mMapTilePosition[curPlayer.Index].Y) == true)
                            {
                                if (level.GameMap.MapTiles[Controller.mMapTilePosition[curPlayer.Index].X,
                                                           Controller.mMapTilePosition[curPlayer.Index].Y]
                                    .Id == 3000)
                                {
                                    // Clicking a tile with Id 3000 repairs the house at 4 per
                                    // missing hit point. With MaxHouseHitPoints 100 and
                                    // HouseHitpoints 70 the cost is 120, so a team with 200 cash
                                    // keeps 80 and the house goes to full. At full health the cost
                                    // is 0 and only the error sound plays.
                                    int cost = (int)(level.MaxHouseHitPoints - level.HouseHitpoints);
                                    cost *= 4;
                                    // If the team cannot pay in full, all cash is spent and
                                    // HouseHitpoints goes up by Cash / 4 with integer division,
                                    // as in RepairMansion. 50 cash gives +12 and leaves 0 cash.
                                    if (cost > playerTeam.Cash)
                                    {
                                        int nSegments = playerTeam.Cash / 4;
                                        playerTeam.Cash = 0;
                                        level.HouseHitpoints += nSegments;
                                    }
                                    else if (cost > 0)
                                    {
                                        playerTeam.Cash -= cost;
                                        level.HouseHitpoints = level.MaxHouseHitPoints;
                                        SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                                    }
                                    else
                                        SoundPlayer.play_soundfx(SfxType.MoveError);
                                    return;
                                }

                                // Any other tile needs a spot inside MansionRect with Y of at
                                // least 2 and no neighbouring house tile. This is one row stricter
                                // than clearing, which accepts Y of 1.
                                if (level.GameMap.MansionRect.Contains(
                                        Controller.mMapTilePosition[curPlayer.Index].X,
                                        Controller.mMapTilePosition[curPlayer.Index].Y) == false ||
                                    Controller.mMapTilePosition[curPlayer.Index].Y < 2 ||
                                    IsNearAHouseTile(Controller.mMapTilePosition[curPlayer.Index].X,
                                                     Controller.mMapTilePosition[curPlayer.Index].Y))
                                {
                                    SoundPlayer.play_soundfx(SfxType.MoveError);
                                }
                                else
                                {
                                    // TryRepairTile receives the player, level and team and
                                    // reports whether it succeeded. Only on success do the smoke
                                    // burst and the build sound play, and a failure plays the
                                    // error sound.
                                    if (ExplosionEffects.TryRepairTile(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                       Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                       curPlayer, level, playerTeam) == true)
                                    {
                                        SpawnSmokeBurst(
                                            Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                            -1f, 7f, -1f, 12f, Max_EnemyHandSlots);
                                        SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                                    }
                                    else
                                        SoundPlayer.play_soundfx(SfxType.MoveError);
                                }
                            }
                            return;
                        }

                        // Normal building: the slot the sub-menu stored when placement began
                        // selects the build type, and that type's Cost is what each branch below
                        // charges.
                        int slot = Controller.mBuildSelectionIndex[curPlayer.Index];
                        BuildStuffType gunTypes = GameAssets.BuildStuffTypesById[slot];

                        Rectangle rect = level.GameMap.MansionRect;
                        // A build needs the cursor inside MansionRect with Y of at least 2, since
                        // the Y > 1 test covers Y > 0. The tile must not need an explosion to
                        // overbuild, and there must be no neighbouring house tile. MapTiles is
                        // read only after Contains passes, because && stops at the first false
                        // test.
                        if (rect.Contains(
                                      Controller.mMapTilePosition[curPlayer.Index].X,
                                      Controller.mMapTilePosition[curPlayer.Index].Y) == true
                             &&
                                  Controller.mMapTilePosition[curPlayer.Index].Y > 0 &&
                                   Controller.mMapTilePosition[curPlayer.Index].Y > 1 &&
                                level.GameMap.MapTiles[Controller.mMapTilePosition[curPlayer.Index].X,
                                                       Controller.mMapTilePosition[curPlayer.Index].Y]
                                    .NeedExplosionToOverbuild == false && IsNearAHouseTile(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                                   Controller.mMapTilePosition[curPlayer.Index].Y) == false)
                        {
                            // cost stays -1 unless one of the branches below builds, and the check
                            // after the chain uses that to report a failed build.
                            int cost = -1;
                            if (slot == Max_EnemyHandSlots)
                            {
                                // The chained assignment stores gunTypes.Cost in cost and then
                                // subtracts it from Cash, so Cost 150 and Cash 400 leave Cash at
                                // 250 and cost at 150. Each branch passes its own tile id and the
                                // same cost to BuildTileForPlayer, then spawns smoke at the cursor
                                // and plays the build sound.
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1771, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 11)
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1774, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 12)
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1773, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 13)
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x178D, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 14)
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1784, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 20 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                // From slot 20 onward, a branch is taken only when Cash minus Cost
                                // is 0 or more. With Cash 90 and Cost 100 the test fails, no later
                                // branch matches, and cost stays -1.
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x178B, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 21 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x177E, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 22 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x177F, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 30 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x7d0, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 31 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                // Slots 31 to 33 draw the tile id at random from a small range
                                // with Rand.Next, so repeated builds of the same item can produce
                                // different tile ids.
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, RendaTro.GameUtilities.Rand.Next(0xfa0, 0xfa3),
                                                                    level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 32 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, RendaTro.GameUtilities.Rand.Next(0xfaa, 0xfac),
                                                                    level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 33 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, RendaTro.GameUtilities.Rand.Next(0xfac, 0xfaf),
                                                                    level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 40 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1388, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 41 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x138E, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 45 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x138A, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 46 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x138D, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 4);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 47 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F51, level, gunTypes.Cost);
                                // Slots 47 to 57, and slots 0 and 1 further down, spawn a smoke
                                // burst of 30 instead of 4.
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 48 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F52, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 49 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F50, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 50 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F54, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 51 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F55, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 52 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F56, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 53 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F59, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 54 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F57, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 55 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F58, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 57 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1F5A, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 0 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1775, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }
                            else if (slot == 1 && (playerTeam.Cash - gunTypes.Cost >= 0))
                            {
                                playerTeam.Cash -= cost = gunTypes.Cost;
                                ExplosionEffects.BuildTileForPlayer(Controller.mMapTilePosition[curPlayer.Index].X,
                                                                    Controller.mMapTilePosition[curPlayer.Index].Y,
                                                                    curPlayer, 0x1776, level, gunTypes.Cost);
                                SpawnSmokeBurst(Controller.mPlaceComicLetterStatus[curPlayer.Index],
                                        -1f, 7f, -1f, 12f, 30);
                                SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                            }

                            // When no branch ran, because the slot has no branch here or the team
                            // could not afford it, placement is cancelled with the error sound.
                            if (cost == -1)
                            {
                                ResetBuildMenu(curPlayer);
                                SoundPlayer.play_soundfx(SfxType.MoveError);
                            }

                            if (playerTeam.Cash - cost < 0)
                            {
                                ResetBuildMenu(curPlayer);
                                SoundPlayer.play_soundfx(SfxType.MoveError);
                            }
                        }
                        else if (level.GameMap.MansionRect.Contains(
                                    Controller.mMapTilePosition[curPlayer.Index].X,
                                    Controller.mMapTilePosition[curPlayer.Index].Y) == false ||
                                Controller.mMapTilePosition[curPlayer.Index].Y <= 1 ||
                                level.GameMap.MapTiles[Controller.mMapTilePosition[curPlayer.Index].X,
                                                       Controller.mMapTilePosition[curPlayer.Index].Y].
                                    NeedExplosionToOverbuild == false)
                        {
                            // Reached when the build test failed. The error sound plays for a
                            // cursor outside MansionRect, on rows 0 or 1, or on a tile that does
                            // not need an explosion, which after the failed test means a spot next
                            // to a house tile. A spot that is otherwise valid but whose tile needs
                            // an explosion to overbuild gets no sound.
                            SoundPlayer.play_soundfx(SfxType.MoveError);
                        }

                        // The blocked-tile cache is rebuilt after each fire-key placement attempt
                        // that gets this far, whether or not anything was built. The key is not
                        // consumed, so it still reaches the explosion and ability checks below.
                        CacheBlockedTiles();
                    }
                    else if (key == InputAction.Back || key == InputAction.MouseRight
                        || key == InputAction.LeftFire)
                    {
                        // Back, MouseRight or LeftFire cancel placement and return.
                        if (curPlayer.IsPlaceBuild == true)
                        {
                            ResetBuildMenu(curPlayer);
                        }
                        return;
                    }
                }

                #endregion

                #region Build Menu

                else if (curPlayer.IsShowBuildMenu == true)
                {
                    // BarRect is recomputed on each key release while the menu is open. It sits 30
                    // right of and 275 above the first slot origin shifted by AnchorPosition, at
                    // 30 by 30. The chained assignment sets Height and copies it into Width.
                    BarRect.X = (int)(SlotOrigins[0].X + AnchorPosition.X + 30f);
                    BarRect.Y = (int)(SlotOrigins[0].Y + AnchorPosition.Y - 275f);
                    BarRect.Width =
                        BarRect.Height = 30;

                    #region Main Build Menu
                    // Category level of the menu, where BuildButSelIndex picks a category button
                    // or one of the two tile tools.
                    if (curPlayer.IsInCategoryBuildMenu == true)
                    {
                        // Back, MouseRight or X close the menu and set this player's reset flag in
                        // Controller.
                        if (key == InputAction.Back || key == InputAction.MouseRight || key == InputAction.X)
                        {
                            curPlayer.IsShowBuildMenu = false;
                            Controller.mResetBuildingCostComponetComplete[curPlayer.Index] = true;
                            return;
                        }
                        else if (key == InputAction.Fire || key == InputAction.MouseLeft
                            || key == InputAction.RightFire)
                        {
                            // Index 0, and any index other than 6 or 7, open the item sub-menu
                            // with the play sound and leave BuildButSelIndex as it is.
                            if (curPlayer.BuildButSelIndex == 0)
                            {
                                SoundPlayer.play_soundfx(SfxType.MoveMenu);
                                curPlayer.IsInCategoryBuildMenu = false;
                            }
                            else if (curPlayer.BuildButSelIndex == 6)
                            {
                                // Index 6 enters mansion-tile placement. The destructor flag is
                                // cleared so the click handling takes the tile branch, the reset
                                // flag is set and the pre-build position is saved. The cursor
                                // starts at the player's X and at 10 less than the player's Z.
                                SoundPlayer.play_soundfx(SfxType.MenuSelect);

                                curPlayer.IsShowBuildMenu = false;
                                Controller.mIsPlaceMansionDestructor[curPlayer.Index] = false;
                                Controller.mIsPlaceMansionTile[curPlayer.Index] = true;
                                Controller.mResetBuildingCostComponetComplete[curPlayer.Index] = true;
                                curPlayer.IsPlaceBuild = true;
                                curPlayer.PreBuildMousePosV3 = curPlayer.DrawPosition;
                                Controller.mPlaceComicLetterStatus[curPlayer.Index] = new Vector2(
                                    curPlayer.DrawPosition.X,
                                    curPlayer.DrawPosition.Z - 10f);
                                return;
                            }
                            else if (curPlayer.BuildButSelIndex == 7)
                            {
                                curPlayer.IsShowBuildMenu = false;
                                // Index 7 enters destructor placement the same way but leaves the
                                // mansion-tile flag untouched. Clicks test the destructor flag
                                // first, so that flag decides the mode.
                                Controller.mIsPlaceMansionDestructor[curPlayer.Index] = true;
                                Controller.mResetBuildingCostComponetComplete[curPlayer.Index] = true;
                                curPlayer.IsPlaceBuild = true;
                                curPlayer.PreBuildMousePosV3 = curPlayer.DrawPosition;
                                Controller.mPlaceComicLetterStatus[curPlayer.Index] = new Vector2(
                                    curPlayer.DrawPosition.X,
                                    curPlayer.DrawPosition.Z - 10f);
                                return;
                            }
                            else
                            {
                                SoundPlayer.play_soundfx(SfxType.MoveMenu);
                                curPlayer.IsInCategoryBuildMenu = false;
                            }
                        }
                        else if (key == InputAction.Left)
                        {
                            // Left wraps from the first entry to 8: stepping left from 1 gives 0,
                            // which is replaced by 8, so Left can never select index 0. Right has
                            // no bound in this method.
                            curPlayer.BuildButSelIndex -= 1;
                            if (curPlayer.BuildButSelIndex == 0)
                            {
                                curPlayer.BuildButSelIndex = 8;
                            }
                            SoundPlayer.play_soundfx(SfxType.MoveMenu);
                        }
                        else if (key == InputAction.Right)
                        {
                            curPlayer.BuildButSelIndex += 1;
                            SoundPlayer.play_soundfx(SfxType.MoveMenu);
                        }
                    }
                    #endregion

                    #region Sub Build Menu
                    else if (curPlayer.IsInCategoryBuildMenu == false)
                    {
                        // Sub-menu level. Back or MouseRight return to the categories with the
                        // selection reset to 1. X also returns to the categories but keeps the
                        // current index and ends the handling.
                        if (key == InputAction.Back || key == InputAction.MouseRight)
                        {
                            curPlayer.IsInCategoryBuildMenu = true;
                            curPlayer.BuildButSelIndex = 1;
                        }
                        else if (key == InputAction.X)
                        {
                            curPlayer.IsInCategoryBuildMenu = true;
                            return;
                        }
                        else if (key == InputAction.Fire || key == InputAction.MouseLeft
                            || key == InputAction.RightFire)
                        {
                            // BuildButtonIndices maps the category and button to a build slot. A
                            // slot of -2 only plays the error sound, and -1 returns to the
                            // categories at index 1.
                            int slot = BuildButtonIndices[curPlayer.CurrentBuildCategoryId, curPlayer.BuildButSelIndex];

                            if (slot == -2)
                            {
                                SoundPlayer.play_soundfx(SfxType.MoveError);
                            }
                            else if (slot == -1)
                            {
                                SoundPlayer.play_soundfx(SfxType.MoveMenu);
                                curPlayer.IsInCategoryBuildMenu = true;
                                curPlayer.BuildButSelIndex = 1;
                            }
                            else
                            {
                                // Items costing more than the team's cash are refused here with
                                // the error sound. Whenever this block is entered, the Cash checks
                                // in each branch below hold.
                                if (GameAssets.BuildStuffTypesById[slot].Cost <= playerTeam.Cash)
                                {
                                    int cost = GameAssets.BuildStuffTypesById[slot].Cost;
                                    // Slots 60 to 64 buy ammo for AmmoCounts index slot minus 60.
                                    // If IsAmmoLimitReached reports that index as full, nothing is
                                    // charged and a refusal sound plays. A purchase adds
                                    // MaxSplashes plus 25 per wind wheel, so two wind wheels give
                                    // MaxSplashes + 50, then CheckAmmoMaxLimits runs.
                                    if (slot == 60 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (curPlayer.IsAmmoLimitReached(0) == false)
                                        {
                                            playerTeam.Cash -= cost;
                                            curPlayer.AmmoCounts[0] += MaxSplashes + level.MansionExtensionWindWheel * 25;
                                            curPlayer.CheckAmmoMaxLimits();
                                            SoundPlayer.play_soundfx(SfxType.AmmoPickup, 0.9f);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 62 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (curPlayer.IsAmmoLimitReached(2) == false)
                                        {
                                            playerTeam.Cash -= cost;
                                            curPlayer.AmmoCounts[2] += MaxSplashes + level.MansionExtensionWindWheel * 25;
                                            curPlayer.CheckAmmoMaxLimits();
                                            SoundPlayer.play_soundfx(SfxType.AmmoPickup, 0.9f);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 63 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (curPlayer.IsAmmoLimitReached(3) == false)
                                        {
                                            playerTeam.Cash -= cost;
                                            curPlayer.AmmoCounts[3] += MaxSplashes + level.MansionExtensionWindWheel * 25;
                                            curPlayer.CheckAmmoMaxLimits();
                                            SoundPlayer.play_soundfx(SfxType.AmmoPickup, 0.9f);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 61 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (curPlayer.IsAmmoLimitReached(1) == false)
                                        {
                                            playerTeam.Cash -= cost;
                                            // Slot 61 adds 20 per wind wheel instead of 25, so two
                                            // wind wheels give MaxSplashes + 40.
                                            curPlayer.AmmoCounts[1] += MaxSplashes + level.MansionExtensionWindWheel * 20;
                                            curPlayer.CheckAmmoMaxLimits();
                                            SoundPlayer.play_soundfx(SfxType.AmmoPickup, 0.9f);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 64 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (curPlayer.IsAmmoLimitReached(4) == false)
                                        {
                                            playerTeam.Cash -= cost;
                                            curPlayer.AmmoCounts[4] += MaxSplashes + level.MansionExtensionWindWheel * 25;
                                            curPlayer.CheckAmmoMaxLimits();
                                            SoundPlayer.play_soundfx(SfxType.AmmoPickup, 0.9f);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 70 && (playerTeam.Cash - cost >= 0))
                                    {
                                        // Slots 70 to 76 buy mansion extensions, charged only
                                        // while below their cap. GrandMa, GrandPa and Sniper stop
                                        // at 1, WindWheel, BrainExtractor and Fertilizer at 3, and
                                        // Armor at 2. A purchase at the cap costs nothing and
                                        // plays the refusal sound.
                                        if (level.MansionExtensionGrandMa <= 0)
                                        {
                                            level.MansionExtensionGrandMa += 1;
                                            playerTeam.Cash -= cost;
                                            SoundPlayer.play_soundfx(SfxType.PowerUp);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 71 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (level.MansionExtensionGrandPa <= 0)
                                        {
                                            level.MansionExtensionGrandPa += 1;
                                            playerTeam.Cash -= cost;
                                            SoundPlayer.play_soundfx(SfxType.PowerUp);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 72 && (playerTeam.Cash - cost >= 0))
                                    {
                                        // The WindWheel level set here feeds the ammo amounts
                                        // above, adding 25 or 20 per level.
                                        if (level.MansionExtensionWindWheel <= 2)
                                        {
                                            level.MansionExtensionWindWheel += 1;
                                            playerTeam.Cash -= cost;
                                            SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 73 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (level.MansionExtensionSniper <= 0)
                                        {
                                            level.MansionExtensionSniper += 1;
                                            playerTeam.Cash -= cost;
                                            SoundPlayer.play_soundfx(SfxType.PowerUp);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 74 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (level.MansionExtensionBrainExtractor <= 2)
                                        {
                                            level.MansionExtensionBrainExtractor += 1;
                                            playerTeam.Cash -= cost;
                                            SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 75 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (level.MansionExtensionFertilizer <= 2)
                                        {
                                            level.MansionExtensionFertilizer += 1;
                                            playerTeam.Cash -= cost;
                                            SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (slot == 76 && (playerTeam.Cash - cost >= 0))
                                    {
                                        if (level.MansionExtensionArmor <= 1)
                                        {
                                            level.MansionExtensionArmor += 1;
                                            playerTeam.Cash -= cost;
                                            SoundPlayer.play_soundfx(SfxType.sound_effect15, 0.3f);
                                        }
                                        else
                                        {
                                            SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                        }
                                    }
                                    else if (
                                        ((curPlayer.CurrentBuildCategoryId == 0) &&
                                         ((curPlayer.BuildButSelIndex >= 1) &&
                                          (curPlayer.BuildButSelIndex < 8) &&
                                          (level.BaitsUnLocked[curPlayer.BuildButSelIndex - 1]) ||
                                          curPlayer.BuildButSelIndex == 0))
                                        ||
                                        ((curPlayer.CurrentBuildCategoryId == 1) &&
                                         ((curPlayer.BuildButSelIndex >= 1) &&
                                          (curPlayer.BuildButSelIndex < 8) &&
                                          (level.PlantsUnLocked[curPlayer.BuildButSelIndex - 1]) ||
                                          curPlayer.BuildButSelIndex == 0))
                                        ||
                                        ((curPlayer.CurrentBuildCategoryId == 2) &&
                                         ((curPlayer.BuildButSelIndex >= 1) &&
                                          (curPlayer.BuildButSelIndex < 8) &&
                                          (level.ExplosivesUnLocked[curPlayer.BuildButSelIndex - 1]) ||
                                          curPlayer.BuildButSelIndex == 0))
                                        ||
                                        ((curPlayer.CurrentBuildCategoryId == 3) &&
                                         ((curPlayer.BuildButSelIndex >= 1) &&
                                          (curPlayer.BuildButSelIndex < 8) &&
                                          (level.LightsUnLocked[curPlayer.BuildButSelIndex - 1]) ||
                                          curPlayer.BuildButSelIndex == 0))
                                        )
                                    {
                                        // Any other slot is a placeable item whose button must be
                                        // unlocked. Because && binds tighter than ||, each clause
                                        // reads: category k, and either index 0 or index 1 to 7
                                        // with the unlock flag at index minus 1. For example,
                                        // category 2 with index 3 checks ExplosivesUnLocked[2].
                                        // The range tests run before the array read, index 0
                                        // always passes, and index 8 or a category above 3 never
                                        // does.
                                        SoundPlayer.play_soundfx(SfxType.MenuSelect);

                                        curPlayer.IsShowBuildMenu = false;
                                        curPlayer.IsPlaceBuild = true;
                                        curPlayer.PreBuildMousePosV3 = curPlayer.DrawPosition;
                                        // Regular items start placement with the reset flag false,
                                        // whereas the tile and destructor tools set it true. The
                                        // slot is stored in mBuildSelectionIndex, where the click
                                        // handling reads it back.
                                        Controller.mResetBuildingCostComponetComplete[curPlayer.Index] = false;
                                        Controller.mBuildSelectionIndex[curPlayer.Index] = slot;
                                        // The cursor starts at the X and Z of the player looked up
                                        // by controllerId. mMapTilePosition is seeded from that
                                        // point through ConvertPosToMapTile, so the first click
                                        // already has a tile to test.
                                        Controller.mPlaceComicLetterStatus[curPlayer.Index] = new Vector2(
                                            playerTeam.GetPlayerForControllerId(controllerId).DrawPosition.X,
                                            playerTeam.GetPlayerForControllerId(controllerId).DrawPosition.Z);
                                        Controller.mMapTilePosition[curPlayer.Index] =
                                            ConvertPosToMapTile(
                                                Controller.mPlaceComicLetterStatus[curPlayer.Index]);
                                        // The menu is left at category level, so reopening it
                                        // starts from the categories.
                                        curPlayer.IsInCategoryBuildMenu = true;
                                    }
                                    else
                                    {
                                        // A locked button plays the refusal sound and charges
                                        // nothing.
                                        SoundPlayer.play_soundfx(SfxType.sound_effect5, 0.3f);
                                    }
                                }
                                else
                                {
                                    SoundPlayer.play_soundfx(SfxType.MoveError);
                                }
                            }
                        }
                        else if (key == InputAction.Left)
                        {
                            // Left and Right move within the sub-menu, with no wrap applied in
                            // this method.
                            curPlayer.BuildButSelIndex -= 1;
                            SoundPlayer.play_soundfx(SfxType.MoveMenu);
                        }
                        else if (key == InputAction.Right)
                        {
                            curPlayer.BuildButSelIndex += 1;
                            SoundPlayer.play_soundfx(SfxType.MoveMenu);
                        }
                    }
                    #endregion
                }
                #endregion

                #region Start Day, Quit Prompt and Save Buttons

                else if (curPlayer.IsShowBuildMenu == false && curPlayer.IsPlaceBuild == false)
                {
                    // In the idle build state, Start begins the day through ResetDayState and Back
                    // opens the quit prompt. Both work only once areaTimer and characterTimer are
                    // at 0 or below.
                    if (key == InputAction.Start && areaTimer <= 0 && characterTimer <= 0)
                    {
                        ResetDayState();
                    }
                    else
                    {
                        if (key == InputAction.Back && areaTimer <= 0 && characterTimer <= 0)
                        {
                            // Setting hudBuilt shows the quit prompt, which the first check of
                            // this method then handles.
                            hudBuilt = true;
                            for (int i = 0; i < playerTeam.Players.Count; i++)
                            {
                                // Every player's pad and keyboard movement flags are cleared,
                                // because while the prompt is up the key releases that would clear
                                // them are swallowed at the top of this method.
                                playerTeam.Players[i].MoveDown
                                    = playerTeam.Players[i].MoveUp
                                    = playerTeam.Players[i].MoveLeft
                                    = playerTeam.Players[i].MoveRight = false;

                                playerTeam.Players[i].MoveLeftKeyboard
                                    = playerTeam.Players[i].MoveUpKeyboard
                                    = playerTeam.Players[i].MoveRightKeyboard
                                    = playerTeam.Players[i].MoveDownKeyboard = false;
                            }
                            return;
                        }

                        // F5 saves for the first player's controller id, whichever controller
                        // pressed it.
                        if (key == InputAction.F5)
                        {
                            SaveGame(false, playerTeam.Players[0].ControllerId);
                            return;
                        }
                    }
                }
                #endregion
            }

            // While this player's explosive power-up is active, each fire key release that gets
            // this far, in any phase, spawns a boom particle and an explosion credited to this
            // player at its position.
            if (curPlayer.IsPowerUpExplo > 0.0f)
            {
                if (key == InputAction.MouseRight || key == InputAction.MouseLeft
                    || key == InputAction.LeftFire || key == InputAction.RightFire
                    || key == InputAction.Fire)
                {
                    // The particle replaces the player's Y with a random height of 18 to 22 and is
                    // shifted 0 to 4 units toward negative X. Its offset is random only in Y,
                    // between 1 and 2.
                    tempPosition = curPlayer.DrawPosition;
                    tempPosition.Y = RendaTro.GameUtilities.RandomFloat(18.0f, 22.0f);
                    tempPosition.X += RendaTro.GameUtilities.RandomFloat(-4.0f, 0.0f);
                    SplashOffset = new Vector3(0, RendaTro.GameUtilities.RandomFloat(1.0f, 2.0f), 0);
                    mComicLetterParticleSystemEx.AddNewBoomParticle(tempPosition, SplashOffset);

                    ExplosionEffects.ExplodeWithCredit(curPlayer.DrawPosition, this, curPlayer, Max_EnemyHandSlots);
                }
            }

            #region special ability fire

            // MouseRight and LeftFire trigger the special ability in any game status. X does so
            // only outside the build phase, where X belongs to the build menu.
            if (key == InputAction.MouseRight ||
                (key == InputAction.X && CurrentGameStatus != InGameStatus.BuildStatus) ||
                 key == InputAction.LeftFire)
            {
                // The ability fires only for a living player whose cooldown is at 0 or below. Once
                // past this test, the cooldown is reset after the switch, even for an ability with
                // no case here.
                if (curPlayer.IsDead == false && curPlayer.SpecialAbilityCurrentCoolDown <= 0)
                {
                    switch (curPlayer.CharacterType.SpecialAbility)
                    {
                        case SpecialAbility.GoldenAk47:
                        curPlayer.DoPowerUpGoldenAk47Special();
                        SoundPlayer.play_soundfx(SfxType.AK47_reload);
                        break;

                        case SpecialAbility.Rage:
                        curPlayer.DoRage();
                        SoundPlayer.play_soundfx(SfxType.AK47_reload);
                        break;

                        case SpecialAbility.Heal:
                        curPlayer.DoHolyAura();
                        SoundPlayer.play_soundfx(SfxType.PowerUp);
                        break;

                        case SpecialAbility.FireBlast:
                        bulletPool.AddNewFireBlast(curPlayer.DrawPosition, curPlayer.CurrentFreeAimDirection,
                                                  curPlayer);
                        SoundPlayer.play_soundfx(SfxType.Gun_reload);
                        ZombieHitSounds(5);
                        break;

                        case SpecialAbility.Surround:
                        bulletPool.AddNewFireSurround(curPlayer.DrawPosition, curPlayer.CurrentFreeAimDirection,
                                                     curPlayer);
                        SoundPlayer.play_soundfx(SfxType.Gun_reload);
                        break;

                        case SpecialAbility.PoisonPropaganda:
                        // PoisonPropaganda fires Max_EnemyHandSlots poison shots along the current
                        // aim, each with X and Z nudged by up to 0.4 either way.
                        for (int i = 0; i < Max_EnemyHandSlots; i++)
                        {
                            tempPosition = curPlayer.CurrentFreeAimDirection;
                            tempPosition.X += RendaTro.GameUtilities.RandomFloat(-0.4f, 0.4f);
                            tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-0.4f, 0.4f);

                            bulletPool.AddNewPoisonSurround(curPlayer.DrawPosition, tempPosition, curPlayer);
                        }

                        SoundPlayer.play_soundfx(SfxType.Gun_reload);
                        break;

                        case SpecialAbility.ImplosionPoison:
                        bulletPool.AddNewImplosionSurround(curPlayer.DrawPosition, curPlayer.CurrentFreeAimDirection,
                                                          curPlayer);
                        SoundPlayer.play_soundfx(SfxType.Gun_reload);
                        break;

                        case SpecialAbility.TerrorFromAbove:
                        // TerrorFromAbove launches 15 shots from random points within 4 units of
                        // the player in X and Z. Each heads opposite to the aim direction, and
                        // this case plays no sound of its own.
                        for (int i = 0; i < 15; i++)
                        {
                            tempPosition = curPlayer.DrawPosition;
                            tempPosition.X += RendaTro.GameUtilities.RandomFloat(-4.0f, 4.0f);
                            tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-4.0f, 4.0f);

                            Vector3 direction = -curPlayer.CurrentFreeAimDirection;
                            bulletPool.AddNewBoomStickStrayUnSoundComplete(tempPosition, direction, curPlayer);
                        }
                        break;

                        case SpecialAbility.MassiveFire:
                        #region MassiveFire

                        // Three poison explosion particles appear 2 to 5 units above random points
                        // within 4 units of the player. Each drifts sideways by at most 0.3 in X
                        // and Z.
                        for (int i = 0; i < 3; i++)
                        {
                            tempPosition = curPlayer.DrawPosition;
                            tempPosition.X += RendaTro.GameUtilities.RandomFloat(-4.0f, 4.0f);
                            tempPosition.Y += RendaTro.GameUtilities.RandomFloat(2.0f, 5.0f);
                            tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-4.0f, 4.0f);

                            mExplosionParticleSystem.AddNewPoisonExplosionParticle(
                                tempPosition,
                                new Vector3(
                                    RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f)
                                    * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f)
                                    , 0, RendaTro.GameUtilities.RandomFloat(-0.25f, 0.25f)
                                    * RendaTro.GameUtilities.RandomFloat(0.8f, 1.2f)));
                        }

                        // Seventeen shots, i from 0 to 16, step 0.25 at a time around a diamond
                        // where |X| + |Z| is about 1. Sample directions are i 0 (0, 0, 0.99), i 4
                        // (-1, 0, -0.01), i 8 (0, 0, -1), i 12 (1, 0, 0) and i 16 (0, 0, 1), so
                        // the first and last both point along positive Z. Midway vectors are
                        // shorter, such as i 2 at (-0.5, 0, 0.49).
                        for (int i = 0; i <= 16; i++)
                        {
                            var TempVector = Vector3.Zero;

                            tempPosition = curPlayer.DrawPosition;
                            tempPosition.X += RendaTro.GameUtilities.RandomFloat(-3.0f, 3.0f);
                            tempPosition.Z += RendaTro.GameUtilities.RandomFloat(-3.0f, 3.0f);

                            if (i <= 4)
                            {
                                TempVector = new Vector3(
                                    0.0f - i * 0.25f,
                                    0,
                                    0.99f - i * 0.25f);
                            }
                            else if (i <= 8)
                            {
                                TempVector = new Vector3(
                                    -1.0f + (i - 4) * 0.25f,
                                    0,
                                    0.0f - (i - 4) * 0.25f);
                            }
                            else if (i <= 12)
                            {
                                TempVector = new Vector3(
                                    0.0f + (i - 8) * 0.25f,
                                    0,
                                    -1.0f + (i - 8) * 0.25f);
                            }
                            else if (i <= 16)
                            {
                                TempVector = new Vector3(
                                    1.0f - (i - 12) * 0.25f,
                                    0,
                                    0.0f + (i - 12) * 0.25f);
                            }

                            bulletPool.AddNewBoomStickStray(tempPosition, TempVector, curPlayer);
                        }

                        // The sound is chosen by casting a random integer from Rand.Next(25, 28)
                        // to SfxType.
                        SoundPlayer.play_soundfx((SfxType)RendaTro.GameUtilities.Rand.Next(25, 28));

                        #endregion
                        break;
                    }
                    // Activate the special abilities according to the character the player is using.
                    curPlayer.SpecialAbilityCurrentCoolDown = curPlayer.CharacterType.SpecialAbilityCoolDown;
                }
            }

            #endregion

            #region Turning off the move player keys and switching guns

            // Movement release and weapon switching are skipped while paused or while the build
            // menu is open, where Left and Right drive the menu selection. During the intro every
            // remaining key is ignored, but this check comes after the ability code and does not
            // block abilities.
            if (curPlayer.IsShowBuildMenu == false && isPaused == false)
            {
                if (isIntroPlaying == true)
                {
                    return;
                }

                // Releasing an arrow key clears only the keyboard movement flag, and the pad
                // movement flags are not touched here.
                if (key == InputAction.Left)
                {
                    curPlayer.MoveLeftKeyboard = false;
                }
                else if (key == InputAction.Right)
                {
                    curPlayer.MoveRightKeyboard = false;
                }
                else if (key == InputAction.Up)
                {
                    curPlayer.MoveUpKeyboard = false;
                }
                else if (key == InputAction.Down)
                {
                    curPlayer.MoveDownKeyboard = false;
                }

                // LeftShoulder, or Y in the fight phase, steps to the next weapon, and
                // RightShoulder steps to the previous one. The change sound plays only when the
                // switch call returns true.
                if (key == InputAction.LeftShoulder || (key == InputAction.Y && CurrentGameStatus == InGameStatus.FightStatus))
                {
                    if (curPlayer.NextWeapon() == true)
                    {
                        SoundPlayer.play_soundfx(SfxType.Gun_change);
                    }
                }
                else if (key == InputAction.RightShoulder)
                {
                    if (curPlayer.PreviousWeapon() == true)
                    {
                        SoundPlayer.play_soundfx(SfxType.Gun_change);
                    }
                }
            }

            #endregion

            #endregion Keyboard or joystick control related inputs
        }

        #endregion KeyUp
    }
}
