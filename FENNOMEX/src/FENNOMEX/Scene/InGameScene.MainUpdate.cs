/*
 * Advances the in-game scene by one frame. Frame time is turned into seconds, then the code runs
 * input repeat, the 5-second leaderboard record windows, the pulse flags, fades and particle
 * systems, and the day/night phase machine (Countdown, Prepare, Fight, Summary), which is driven
 * by gameStatus and the shared fadeTimer. When the scene is not paused it also moves enemies,
 * players, bullets, power-up fire, dropped items and the deferred enemy lists. State lives in
 * scene fields: countdown timers that reset to a fixed period, and pulse flags that are true for a
 * single frame. Several phase branches return early, which skips every later step, including the
 * final debug label and mLastElapsed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using Microsoft.Xna.Framework.Graphics;
using RendaTro;
using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : GameSceneBase
    {
        /// <summary>
        /// Every timer below takes the same elapsed seconds from this frame, so they all run on
        /// game time; only the blocks guarded by isPaused, mIsPaused or hudBuilt stop while those
        /// flags are set.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // TimeSpan.Milliseconds is the whole-millisecond part of the span, so a 16.7 ms frame
            // gives 16 / 1000 = 0.016 s; it is truncated, not rounded.
            float elapsed = gameTime.ElapsedGameTime.Milliseconds / 1000.0f;

            // p is declared outside the loop because the pulse block and the firing block further
            // down reuse it as their player index.
            int p;
            for (p = 0; p < playerTeam.Players.Count; p++)
            {
                // mPlayerControlTimes is indexed by the player's position in Players, so it needs
                // at least Players.Count entries; it keeps counting down below zero until the next
                // menu step resets it.
                mPlayerControlTimes[p] -= elapsed;
                // A menu step needs three things at once: the repeat delay has run out, that
                // player's build menu is open, and their left stick is deflected on their own
                // controller.
                if (mPlayerControlTimes[p] <= 0f &&
                    playerTeam.Players[p].IsShowBuildMenu && InputManager.IsLeftStickDeflected(playerTeam.Players[p].ControllerId))
                {
                    float Y = InputManager.CurrentGamePads[playerTeam.Players[p].ControllerId].ThumbSticks.Left.Y;

                    // Stick Y below zero sends Left and above zero sends Right, both through
                    // OnKeyUp with true. If Y is exactly 0 while the stick counts as deflected,
                    // nothing is sent, but the delay below is still reset.
                    if (Y < 0f)
                    {
                        this.OnKeyUp(InputAction.Left, playerTeam.Players[p].ControllerId, true);
                    }
                    else if (Y > 0f)
                    {
                        this.OnKeyUp(InputAction.Right, playerTeam.Players[p].ControllerId, true);
                    }
                    // The 0.25 s repeat delay means a held stick steps the build menu at most four
                    // times per second, e.g. a one-second hold moves it four entries.
                    mPlayerControlTimes[p] = 0.25f;
                }
            }
            // sfxCooldown is only decremented while positive, so it stops at a value between zero
            // and minus one frame's time instead of falling further.
            if (sfxCooldown > 0f)
            {
                sfxCooldown -= elapsed;
            }

            // KilledEnemiesChecker gathers kills during a 5-second window. When the window closes,
            // the total is compared with leaderboard slot 0 and then cleared, so the record is the
            // most kills within any single window. Example: 12 kills against a stored 9 stores 12,
            // the current time and a screenshot.
            KilledEnemiesCheckerTimer -= elapsed;
            if (KilledEnemiesCheckerTimer <= 0f)
            {
                // The timer is set back to a full 5 s instead of having 5 added, so the part of a
                // frame that overshot zero is dropped and each window lasts at least 5 s.
                KilledEnemiesCheckerTimer = 5.0f;
                // The comparison is strictly greater, so equalling the stored record keeps the
                // older score, date and screenshot.
                if (KilledEnemiesChecker > SaveStorage.Data.LeaderBoardScores[0])
                {
                    SaveStorage.Data.LeaderBoardScores[0] = KilledEnemiesChecker;
                    SaveStorage.Data.LeaderBoardDates[0] = DateTime.Now;
                    // The screenshot is a new texture the size of BloomTarget. Its pixels are read
                    // into a Color array of Width * Height entries and written into the new
                    // texture, so it holds whatever BloomTarget last received. Both calls need the
                    // array length to match the texture size.
                    SaveStorage.Data.LeaderBoardScreenShots[0] = new Texture2D(GameApp.GraphicsDevice,
                        MainGame.BloomTarget.Width, MainGame.BloomTarget.Height);
                    Microsoft.Xna.Framework.Color[] clrMap = new Microsoft.Xna.Framework.Color[MainGame.BloomTarget.Width *
                        MainGame.BloomTarget.Height];
                    MainGame.BloomTarget.GetData<Microsoft.Xna.Framework.Color>(clrMap);
                    SaveStorage.Data.LeaderBoardScreenShots[0].SetData<Microsoft.Xna.Framework.Color>(clrMap);
                    // The popup is a looked-up text with the new count appended.
                    popupText = TextLookup.Get(184332230) + KilledEnemiesChecker;

                    // Only a record above Max_EnemyHandSlots plays the crowd sound and sets
                    // explosionTimer to 8; a smaller new record still gets saved and shown.
                    if (KilledEnemiesChecker > Max_EnemyHandSlots)
                    {
                        SoundPlayer.Play(SfxType.CrowdsManiac);
                        explosionTimer = 8f;
                    }

                }
                // The counter is cleared whether or not a record was set, so each window starts
                // again from zero.
                KilledEnemiesChecker = 0;
            }

            // Uses the same 5-second window for ExplosionsChecker, stored in leaderboard slot 1.
            ExplosionsCheckerTimer -= elapsed;
            if (ExplosionsCheckerTimer <= 0f)
            {
                ExplosionsCheckerTimer = 5.0f;
                if (ExplosionsChecker > SaveStorage.Data.LeaderBoardScores[1])
                {
                    SaveStorage.Data.LeaderBoardScores[1] = ExplosionsChecker;
                    SaveStorage.Data.LeaderBoardDates[1] = DateTime.Now;
                    SaveStorage.Data.LeaderBoardScreenShots[1] = new Texture2D(GameApp.GraphicsDevice,
                        MainGame.BloomTarget.Width, MainGame.BloomTarget.Height);
                    Microsoft.Xna.Framework.Color[] clrMap2 = new Microsoft.Xna.Framework.Color[MainGame.BloomTarget.Width *
                        MainGame.BloomTarget.Height];
                    MainGame.BloomTarget.GetData<Microsoft.Xna.Framework.Color>(clrMap2);
                    SaveStorage.Data.LeaderBoardScreenShots[1].SetData<Microsoft.Xna.Framework.Color>(clrMap2);
                    popupText = TextLookup.Get(184332220) + ExplosionsChecker;

                    // The extra crowd sound needs 3 or more explosions in the window (greater than
                    // 2).
                    if (ExplosionsChecker > 2)
                    {
                        SoundPlayer.Play(SfxType.CrowdsManiac);
                        explosionTimer = 8f;
                    }

                }
                ExplosionsChecker = 0;
            }

            // Same 5 s window record for bullets in the air, slot 2. The count is read from and
            // reset on bulletPool.
            BulletsInTheAirCheckerTimer -= elapsed;
            if (BulletsInTheAirCheckerTimer <= 0f)
            {
                BulletsInTheAirCheckerTimer = 5.0f;
                if (bulletPool.BulletInTheAirCount > SaveStorage.Data.LeaderBoardScores[2])
                {
                    SaveStorage.Data.LeaderBoardScores[2] = bulletPool.BulletInTheAirCount;
                    SaveStorage.Data.LeaderBoardDates[2] = DateTime.Now;
                    SaveStorage.Data.LeaderBoardScreenShots[2] = new Texture2D(GameApp.GraphicsDevice,
                        MainGame.BloomTarget.Width, MainGame.BloomTarget.Height);
                    Microsoft.Xna.Framework.Color[] clrMap3 = new Microsoft.Xna.Framework.Color[MainGame.BloomTarget.Width *
                        MainGame.BloomTarget.Height];
                    MainGame.BloomTarget.GetData<Microsoft.Xna.Framework.Color>(clrMap3);
                    SaveStorage.Data.LeaderBoardScreenShots[2].SetData<Microsoft.Xna.Framework.Color>(clrMap3);
                    popupText = TextLookup.Get(184332178) + bulletPool.BulletInTheAirCount;

                    // The crowd sound needs 31 or more bullets counted in the window (greater than
                    // 30).
                    if (bulletPool.BulletInTheAirCount > 30)
                    {
                        SoundPlayer.Play(SfxType.CrowdsManiac);
                        explosionTimer = 8f;
                    }

                }
                // The bullet counter is cleared on bulletPool itself, so whatever increments it
                // starts again from zero.
                bulletPool.BulletInTheAirCount = 0;
            }

            // Uses the same 5-second window for SplatterChecker, stored in slot 3; the crowd sound
            // needs more than MaxSplashes.
            SplatterCheckerTimer -= elapsed;
            if (SplatterCheckerTimer <= 0f)
            {
                SplatterCheckerTimer = 5.0f;
                if (SplatterChecker > SaveStorage.Data.LeaderBoardScores[3])
                {
                    SaveStorage.Data.LeaderBoardScores[3] = SplatterChecker;
                    SaveStorage.Data.LeaderBoardDates[3] = DateTime.Now;
                    SaveStorage.Data.LeaderBoardScreenShots[3] = new Texture2D(GameApp.GraphicsDevice,
                        MainGame.BloomTarget.Width, MainGame.BloomTarget.Height);
                    Microsoft.Xna.Framework.Color[] clrMap4 = new Microsoft.Xna.Framework.Color[MainGame.BloomTarget.Width *
                        MainGame.BloomTarget.Height];
                    MainGame.BloomTarget.GetData<Microsoft.Xna.Framework.Color>(clrMap4);
                    SaveStorage.Data.LeaderBoardScreenShots[3].SetData<Microsoft.Xna.Framework.Color>(clrMap4);
                    popupText = TextLookup.Get(184331850) + SplatterChecker;

                    if (SplatterChecker > MaxSplashes)
                    {
                        SoundPlayer.Play(SfxType.CrowdsManiac);
                        explosionTimer = 8f;
                    }

                }
                SplatterChecker = 0;
            }

            // The fly swarm timer only runs during an unpaused fight. In any other phase, or while
            // paused, it is put back to 0, so the full wait starts over after a pause.
            if (gameStatus == InGameStatus.FightStatus && !mIsPaused)
            {
                mFlyStarterTimer += elapsed;
                // The wait shrinks by 5 s for each level of MansionExtensionWindWheel. Example: a
                // value of 2 gives 45 - 10 = 35 s of fight time between swarms. The timer is
                // cleared after each swarm.
                if (mFlyStarterTimer > 45f - level.MansionExtensionWindWheel * 5f)
                {
                    StartFlyZwarm();
                    mFlyStarterTimer = 0f;
                }
            }
            else
            {
                mFlyStarterTimer = 0f;
            }

            // Each pulse flag is cleared at the start of every frame and set only on the frame its
            // timer runs out. Code later in this frame that checks the flag therefore runs once
            // per period: once a second for mGlobalPulse, twice a second for mGlobalFastPulse.
            mGlobalPulse = false;
            mGlobalPulseTimer -= elapsed;
            if (mGlobalPulseTimer <= 0f)
            {
                // Setting the timer back to the period, instead of adding it, lets the pulses
                // drift later by the overshoot of each frame.
                mGlobalPulseTimer = 1.0f;
                mGlobalPulse = true;
            }

            mGlobalFastPulse = false;
            mGlobalFastPulseTimer -= elapsed;
            if (mGlobalFastPulseTimer <= 0f)
            {
                mGlobalFastPulseTimer = 0.5f;
                mGlobalFastPulse = true;
            }

            // FadeAmount moves at 0.5 per second, so a full fade between 0 and 1 takes 2 s.
            // mFadeOut lowers it and isEndingLevel raises it. If both are set, the two changes
            // cancel within the frame.
            if (mFadeOut)
            {
                FadeAmount -= elapsed * 0.5f;
                if (FadeAmount < 0)
                    FadeAmount = 0;
            }
            if (isEndingLevel)
            {
                FadeAmount += elapsed * 0.5f;
                if (FadeAmount > 1)
                    FadeAmount = 1;
            }

            // messageTimer only counts down while positive, so it ends just below zero.
            if (messageTimer > 0f)
            {
                messageTimer -= elapsed;
            }

            // The background layer is updated only while isPaused, the results state set at the
            // end of the game-over sequence below.
            if (isPaused)
            {
                backgroundLayer.Update(elapsed);
            }

            // These particle systems update every frame with the raw GameTime, even while paused,
            // so their effects keep animating under pause and results screens.
            mSmokeFirePoisonParticleSystem.Update(gameTime);
            mGreenExhalationParticleSystem.Update(gameTime);
            mFastSplashParticleSystem.Update(gameTime);
            mQuickStatusParticleSystem.Update(gameTime);
            mSlowSplatterParticleSystem.Update(gameTime);
            mExplosionParticleSystem.Update(gameTime);
            mSpecialSplatterParticleSystem.Update(gameTime);
            
            mGroundSplatterStaticParticleSystemEx.Update(gameTime);
            mComicLetterParticleSystemEx.Update(gameTime);

            // Gamepad movement and build placement run every frame, ahead of the pulse-driven and
            // phase-driven steps.
            UpdateGamePadMovement(elapsed);
            UpdateBuildPlacement(elapsed);

            // The per-player work in this block runs once a second, on the mGlobalPulse frame: the
            // movement speed rule, the bullet-colour bubbles and closing menus for dead players.
            if (mGlobalPulse)
            {
                for (p = 0; p < playerTeam.Players.Count; p++)
                {
                    // Movement speed is bound to the power-up: it is capped at 25 without any of
                    // these power-ups, raised to 35 by the gun-type power-ups, and raised to
                    // 55 by explo. It is only raised when at or below 25, so a higher speed set
                    // elsewhere is kept.
                    if (playerTeam.Players[p].IsPowerUpExplo <= 0f && playerTeam.Players[p].IsPowerUpGun <= 0f &&
                        playerTeam.Players[p].IsPowerUpFlamer <= 0f && playerTeam.Players[p].IsPowerUpNapalm <= 0f &&
                        playerTeam.Players[p].IsPowerUpToxin <= 0f && playerTeam.Players[p].IsPowerUpAtom <= 0f &&
                        playerTeam.Players[p].CharacterType.MovementSpeed > 25f)
                    {
                        playerTeam.Players[p].CharacterType.MovementSpeed = 25f;
                    }
                    else if (playerTeam.Players[p].IsPowerUpGun > 0f || playerTeam.Players[p].IsPowerUpFlamer > 0f ||
                        playerTeam.Players[p].IsPowerUpNapalm > 0f || playerTeam.Players[p].IsPowerUpToxin > 0f || playerTeam.Players[p].IsPowerUpAtom > 0f)
                    {
                        if (playerTeam.Players[p].CharacterType.MovementSpeed <= 25f)
                        {
                            playerTeam.Players[p].CharacterType.MovementSpeed = 35f;
                        }
                    }
                    else if (playerTeam.Players[p].IsPowerUpExplo > 0f && playerTeam.Players[p].CharacterType.MovementSpeed <= 25f)
                    {
                        playerTeam.Players[p].CharacterType.MovementSpeed = 55f;
                    }
                    // Bubble colour follows a priority order: dragon, then yeti, then cobra, so
                    // only one colour can spawn per pulse. Rand.Next(0, 2) returns 0 or 1, which
                    // gives a 50% chance, or about one burst every 2 s.
                    if (playerTeam.Players[p].HasDragonBullets > 0f)
                    {
                        if (GameUtilities.Rand.Next(0, 2) == 0)
                        {
                            Vector3 vecPos = playerTeam.Players[p].DrawPosition;
                            // The bubbles spawn 5 units along Z from the player's draw position.
                            vecPos.Z += 5f;
                            SpawnRedBubbles(vecPos, 0f, 1f, 4f, 7f, 1f);
                        }
                    }
                    else if (playerTeam.Players[p].HasYetiBullets > 0f)
                    {
                        if (GameUtilities.Rand.Next(0, 2) == 0)
                        {
                            Vector3 vecPos2 = playerTeam.Players[p].DrawPosition;
                            vecPos2.Z += 5f;
                            SpawnBlueBubbles(vecPos2, 0f, 1f, 4f, 7f, 1f);
                        }
                    }
                    else if (playerTeam.Players[p].HasCobraBullets > 0f && GameUtilities.Rand.Next(0, 2) == 0)
                    {
                        Vector3 vecPos3 = playerTeam.Players[p].DrawPosition;
                        vecPos3.Z += 5f;
                        SpawnPurpleBubbles(vecPos3, 0f, 1f, 4f, 7f, 1f);
                    }
                    // Dead players have their build menu and placement closed, which can lag the
                    // death by up to one pulse (1 s).
                    if (playerTeam.Players[p].IsDead)
                    {
                        playerTeam.Players[p].IsShowBuildMenu = false;
                        playerTeam.Players[p].IsPlaceBuild = false;
                    }
                }
            }

            // fadeTimer is the clock for every phase below. It only advances while the HUD is not
            // built and mIsPaused is clear, so pausing freezes the countdown, preparation, night
            // and dawn timings.
            if (!hudBuilt && !mIsPaused)
            {
                fadeTimer += elapsed;
            }

            if (IsSceneRunning())
            {
                UpdateNightLighting(elapsed);

                // This check runs on every running frame, so StartPowerUpZwarm is called again
                // each frame for as long as Brains stays at or above BrainsNextPowerUp.
                if (playerTeam.Brains >= level.BrainsNextPowerUp)
                {
                    StartPowerUpZwarm();
                }

                UpdateMapTileTimers(elapsed);

                // Enemy spawn updates run in every phase except Fight.
                if (CurrentGameStatus != InGameStatus.FightStatus)
                {
                    UpdateEnemySpawns(elapsed);
                }

                // Tile cleanup runs on the fast pulse and is handed 0.5, the fast pulse period,
                // rather than this frame's elapsed time.
                if (mGlobalFastPulse)
                {
                    UpdateTileCleanUp(0.5f);
                }

                UpdateGrandMaGun(elapsed);
                UpdateGrandPaGun(elapsed);
                UpdateSniperGun(elapsed);

                // bSoundLaughFound records whether any player holds gun type Id 6 this frame; it
                // decides below whether the MinigunShot loop keeps playing or is stopped.
                bool bSoundLaughFound = false;
                mForceInventorHoleSmokeParticleTimer -= elapsed;
                // Every 1.2 s a burst of red bubbles is spawned at a fixed offset from the map's
                // flag position (26 units along -X, height 10, 1 unit along -Z), with ±3 spread
                // ranges.
                if (mForceInventorHoleSmokeParticleTimer <= 0f)
                {
                    SpawnRedBubbles(level.GameMap.FlagRealPos.X - 26f,
                        10f, level.GameMap.FlagRealPos.Z - 1f,
                         -3f, 3f, -3f, 3f);
                    mForceInventorHoleSmokeParticleTimer = 1.2f;
                }
                
                // The search ends at the first player holding gun Id 6, so several holders still
                // share one sound instance. Both CurrentGun and its GunType are null-checked
                // before Id is read.
                for (int player = 0; player < playerTeam.Players.Count; player++)
                {
                    if (playerTeam.Players[player].CurrentGun != null && playerTeam.Players[player].CurrentGun.GunType != null &&
                        playerTeam.Players[player].CurrentGun.GunType.Id == 6)
                    {
                        // There are three cases. With no instance yet, one is created at volume
                        // 0.3. A live instance that has stopped is resumed. A disposed instance is
                        // replaced. An instance that is already playing is left alone, so the
                        // sound is not restarted every frame.
                        if (SoundInstance1 == null)
                        {
                            SoundInstance1 = SoundPlayer.PlayInstance(SfxType.MinigunShot, 0.3f);
                        }
                        else if (!SoundInstance1.IsDisposed)
                        {
                            if (SoundInstance1.State == SoundState.Stopped)
                            {
                                SoundInstance1.Resume();
                            }
                        }
                        else
                        {
                            SoundInstance1 = SoundPlayer.PlayInstance(SfxType.MinigunShot, 0.3f);
                        }
                        bSoundLaughFound = true;
                        break;
                    }
                }

                // When no one holds gun Id 6, a playing instance is stopped but not released, so
                // the Resume case above can bring it back later.
                if (!bSoundLaughFound)
                {
                    if (SoundInstance1 != null)
                    {
                        if (!SoundInstance1.IsDisposed)
                        {
                            if (SoundInstance1.State == SoundState.Playing)
                            {
                                SoundInstance1.Stop();
                            }
                        }
                    }
                }

                // Pushes the camera view to the controller and to both shader effects each running
                // frame, so they match the camera moved by UpdateCameraPosition in the previous
                // frame.
                Controller.UpdateView(camera.GetViewMatrix());
                SoldierEffect.SetView(camera.GetViewMatrix());
                VehicleEffect.SetView(camera.GetViewMatrix());
            }

            // isPaused marks the results screen. resultsShownTimer is checked before it is
            // incremented, so the buttons appear on the first frame after the timer has passed 8
            // s.
            if (isPaused)
            {
                if (resultsShownTimer > 8f)
                {
                    showButtons = true;
                }
                resultsShownTimer += elapsed;
            }
            else
            {
                if (!mIsPaused)
                {
                    // Player tile effects run every 0.8 s, and tile effects plus tile attacks
                    // every 0.6 s. Both timers are set to 0 rather than reduced by the period, so
                    // each interval lasts at least the period plus part of a frame.
                    tileEffectTimer += elapsed;
                    playerTileEffectTimer += elapsed;
                    if (playerTileEffectTimer > 0.8f)
                    {
                        UpdatePlayerTileEffects();
                        playerTileEffectTimer = 0f;
                    }
                    if (tileEffectTimer > 0.6f)
                    {
                        ApplyTileEffects();
                        UpdateTileAttacks();
                        tileEffectTimer = 0f;
                    }

                    // Game over starts when the whole team is dead or the house has no hitpoints
                    // left. Setting isIntroPlaying makes this branch run once and hands the
                    // following frames to the 10-second fade branch.
                    if (!isIntroPlaying && (playerTeam.IsDead || level.HouseHitpoints <= 0f))
                    {
                        isIntroPlaying = true;
                        fightIntroTimer = 10f;
                        Rectangle screenBounds = new Rectangle(0, 0, GameApp.GetTargetWidth(), GameApp.GetTargetHeight());
                        // Fills 40 screen decorations; tileIndices, tileRotations, tileScales and
                        // tilePositions must hold at least 40 entries. Rand.Next(0, 16) excludes
                        // the upper bound, so indices run 0 to 15. Scales fall between -1 and 1,
                        // and positions fall inside the render target's bounds.
                        for (int tile = 0; tile < 40; tile++)
                        {
                            tileIndices[tile] = GameUtilities.Rand.Next(0, 16);
                            tileRotations[tile] = GameUtilities.RandomFloat(SniperGunTime, 3f);
                            tileScales[tile] = GameUtilities.RandomFloat(-1f, 1f);
                            tilePositions[tile] = GameUtilities.RandomPosInBounds(screenBounds);
                        }
                        // The results timer is set to 8 and every displayed total is zeroed before
                        // the results screen appears.
                        resultsTimer = 8f;
                        displayedDays = 0f;
                        displayedKills = 0f;
                        displayedCash = 0f;
                        displayedBrains = 0f;
                        displayedScore = 0f;
                        SoundPlayer.Play(SfxType.GameOverDrone, 0.2f);
                        SoundPlayer.Play(SfxType.GameOverStinger);
                        // Each player is stopped, and anyone with health above zero is set to -1,
                        // so everyone counts as dead from here on.
                        for (int i = 0; i < playerTeam.Players.Count; i++)
                        {
                            Team.Players[i].Stop();
                            if (Team.Players[i].CurrentHealth > 0f)
                            {
                                Team.Players[i].CurrentHealth = -1f;
                            }
                        }
                    }
                    else if (fightIntroTimer > 0f && isIntroPlaying)
                    {
                        // During the 10 s sequence, desaturation and vignette only increase here,
                        // while bloom intensity and saturation drop at 0.6 per second and are
                        // clamped at 0, so they reach zero after about 1.7 s.
                        GameApp.GetRenderer().Desaturation += elapsed * SniperGunTime;
                        GameApp.GetRenderer().Vignette += elapsed * 0.2f;
                        GameApp.GetRenderer().BloomIntensity -= elapsed * 0.6f;
                        if (GameApp.GetRenderer().BloomIntensity < 0f)
                        {
                            GameApp.GetRenderer().BloomIntensity = 0f;
                        }
                        GameApp.GetRenderer().BloomSaturation -= elapsed * 0.6f;
                        if (GameApp.GetRenderer().BloomSaturation < 0f)
                        {
                            GameApp.GetRenderer().BloomSaturation = 0f;
                        }
                        fightIntroTimer -= elapsed;
                        // introProgress falls from 1 to 0 as the timer runs out, which moves
                        // introRadius from nightBuildRadius towards dayBuildRadius. Example: 5 s
                        // left gives 0.5, the midpoint. buildRadius is only ever raised here,
                        // never lowered.
                        float introProgress = fightIntroTimer / 10f;
                        float introRadius = dayBuildRadius * (1f - introProgress) + introProgress * nightBuildRadius;
                        if (buildRadius < introRadius)
                        {
                            buildRadius = introRadius;
                        }
                    }
                    else if (fightIntroTimer < 0f && isIntroPlaying)
                    {
                        // Once the timer has gone below zero, the results screen is set up: five
                        // random bonus icons, the jingle, and isPaused set, which routes later
                        // frames to the results branch above. Build menus are closed and the
                        // results timers start from 0.
                        StartBlendBloomDeadSummary();
                        for (int i = 0; i < 5; i++)
                        {
                            rankTextures[i] = ItemCatalog.GetRandomBonusIcon();
                        }
                        SoundPlayer.Play(SfxType.ResultsJingle);
                        isPaused = true;
                        showButtons = false;
                        resultsShownTimer = 0f;
                        sceneTimer = 0f;
                        for (int i = 0; i < playerTeam.Players.Count; i++)
                        {
                            playerTeam.Players[i].IsShowBuildMenu = false;
                        }
                    }
                }

                // Live splashes rise by SplashVelo per second along Y and stop after 1 s. This
                // runs even while mIsPaused is set, because it is guarded only by isPaused.
                // Splashes needs MaxSplashes entries.
                for (int i = 0; i < MaxSplashes; i++)
                {
                    if (Splashes[i].IsAlive)
                    {
                        Splashes[i].SplashTime += elapsed;
                        Splashes[i].SplashPosition.Y += Splashes[i].SplashVelo * elapsed;
                        if (Splashes[i].SplashTime > 1f)
                        {
                            Splashes[i].Stop();
                        }
                    }
                }

                // During the countdown, a player's input is switched off while their build menu or
                // build placement is open, and back on otherwise. InputEnabled is indexed by the
                // player's Index, not by p.
                if (gameStatus == InGameStatus.CountdownStatus)
                {
                    for (int i = 0; i < playerTeam.Players.Count; i++)
                    {
                        if (playerTeam.Players[i].IsShowBuildMenu || playerTeam.Players[i].IsPlaceBuild)
                        {
                            Controller.InputEnabled[playerTeam.Players[i].Index] = false;
                        }
                        else
                        {
                            Controller.InputEnabled[playerTeam.Players[i].Index] = true;
                        }
                    }

                    // frameCounter runs from 0 to 8, giving one beep each time fadeTimer passes
                    // 110 + frameCounter. That makes nine beeps, at 110 s through 118 s, one per
                    // second and at most one per frame; after the ninth, frameCounter is 9 and no
                    // more beeps play.
                    if (frameCounter >= 0 && frameCounter <= 8 && fadeTimer > 110f + frameCounter)
                    {
                        SoundPlayer.Play(SfxType.CountdownBeep, 0.2f);
                        frameCounter++;
                    }

                    // Throughout the countdown the music is faded to 0 and stopped each frame,
                    // ambient sounds play, and fog and build radius are held at the area's daytime
                    // values.
                    SoundPlayer.MusicFade = 0d;
                    if (SoundPlayer.CurrentMusic != null && !SoundPlayer.CurrentMusic.IsDisposed)
                    {
                        SoundPlayer.CurrentMusic.Stop();
                    }
                    PlayAmbientSounds(true);
                    level.FogColor = areaFogColors[(int)level.GameMap.AreaType];
                    level.FogColor2 = areaFogColors[(int)level.GameMap.AreaType];
                    buildRadius = dayBuildRadius;
                    // When fadeTimer reaches countdownTotal, the day state is reset and the frame
                    // ends here, so nothing below runs this frame, including the debug label and
                    // mLastElapsed.
                    if (fadeTimer >= countdownTotal)
                    {
                        ResetDayState();
                        return;
                    }
                }
                else if (gameStatus == InGameStatus.PrepareStatus)
                {
                    // After 5 s of preparation the fight begins. Daily enemy slots and the type
                    // 24/25 counters are reset, same-tile timers are cleared, the gong plays, the
                    // day label is measured and the first enemies are spawned. fadeTimer goes back
                    // to 0 before the blend below is computed.
                    if (fadeTimer >= 5f)
                    {
                        ResetDailyEnemySlots();
                        fadeTimer = 0f;
                        gameStatus = InGameStatus.FightStatus;
                        aliveType24Count = 0;
                        aliveType25Count = 0;
                        for (int i = 0; i < playerTeam.Players.Count; i++)
                        {
                            playerTeam.Players[i].OnTheSameMapTileTimer = 0f;
                        }
                        SoundPlayer.Play(SfxType.DayStartGong);
                        labelText = TextLookup.Get(184331822) + level.CurrentDay;
                        labelSize = GameApp.BodyFont.MeasureString(labelText);
                        SpawnInitialEnemies();
                    }
                    // Preparation blends from day to night over 5 s. Example: at 2 s, progress 0.4
                    // puts fog and build radius 40% of the way from the area's day values to the
                    // night values. On the transition frame progress is 0 because fadeTimer was
                    // just reset.
                    float prepareProgress = fadeTimer / 5f;
                    level.FogColor = Colors.Lerp(areaFogColors[(int)level.GameMap.AreaType], nightFogColor, prepareProgress);
                    level.FogColor2 = Colors.Lerp(areaFogColors[(int)level.GameMap.AreaType], nightFogColor2, prepareProgress);
                    buildRadius = dayBuildRadius * (1f - prepareProgress) + prepareProgress * nightBuildRadius;
                    isCountdownEnding = false;
                }
                else if (gameStatus == InGameStatus.FightStatus)
                {
                    if (!mIsPaused)
                    {
                        // While the fight is unpaused, ambient sounds play and the spawn event
                        // timers count down. The two IsStart timers stop near zero, but each
                        // SpawnEventList countdown keeps falling below zero.
                        PlayAmbientSounds(false);
                        ambientTimer -= elapsed;
                        if (ambientTimer <= 0f)
                        {
                            // ambientTimer is simply restarted at 0.3 s here; nothing else in this
                            // method reads it.
                            ambientTimer = 0.3f;
                        }
                        if (IsStartSpawnEventTimer > 0f)
                        {
                            IsStartSpawnEventTimer -= elapsed;
                        }
                        if (IsStartSpawnCritterEventTimer > 0f)
                        {
                            IsStartSpawnCritterEventTimer -= elapsed;
                        }
                        for (int i = 0; i < SpawnEventList.Count; i++)
                        {
                            SpawnEventList[i].Countdown -= elapsed;
                        }

                        // For the first nightDuration seconds of the fight, fog stays at the night
                        // colours. Build radius stays at the night value unless the game-over
                        // sequence is running, since that sequence drives buildRadius itself.
                        if (fadeTimer < nightDuration && !isCountdownEnding)
                        {
                            level.FogColor = nightFogColor;
                            level.FogColor2 = nightFogColor2;
                            if (!isIntroPlaying)
                            {
                                buildRadius = nightBuildRadius;
                            }
                        }
                        else if (!isCountdownEnding && fadeTimer >= nightDuration)
                        {
                            // When the night runs out, the day counter goes up, the gong plays and
                            // LevelCashBoni is recomputed from the new day divided by
                            // Max_EnemyHandSlots. A dead team is held in Fight with fadeTimer at
                            // 30 and the frame ends before dawn starts.
                            level.CurrentDay += 1;
                            SoundPlayer.Play(SfxType.DayStartGong);
                            level.LevelCashBoni = level.CurrentDay / Max_EnemyHandSlots;
                            if (playerTeam.IsDead)
                            {
                                gameStatus = InGameStatus.FightStatus;
                                fadeTimer = 30f;
                                return;
                            }
                            // isCountdownEnding switches the fight to the dawn branch below, with
                            // fadeTimer restarted so that dawn is timed from 0.
                            isCountdownEnding = true;
                            fadeTimer = 0f;
                        }
                        else if (isCountdownEnding)
                        {
                            if (playerTeam.IsDead)
                            {
                                gameStatus = InGameStatus.FightStatus;
                                fadeTimer = 30f;
                                isCountdownEnding = false;
                                return;
                            }
                            // Dawn blends from night back to day over 4 s. Example: 1 s into dawn
                            // gives progress 0.25, so fog and build radius are a quarter of the
                            // way towards daytime.
                            float dawnProgress = fadeTimer / 4f;
                            level.FogColor = Colors.Lerp(nightFogColor, areaFogColors[(int)level.GameMap.AreaType], dawnProgress);
                            level.FogColor2 = Colors.Lerp(nightFogColor2, areaFogColors[(int)level.GameMap.AreaType], dawnProgress);
                            buildRadius = dayBuildRadius * dawnProgress + (1f - dawnProgress) * nightBuildRadius;
                            // Dawn ends early if no enemies are left, and otherwise once fadeTimer
                            // passes 4 s; either way the game moves to Summary.
                            if (enemies.Count <= 0 || fadeTimer > 4f)
                            {
                                // Moving to Summary unpauses the scene, resets the summary state
                                // and plays the day-end bell. The night ambience loop uses the
                                // same create, resume or replace cases as the minigun sound. The
                                // frame then returns.
                                gameStatus = InGameStatus.SummaryStatus;
                                mIsPaused = false;
                                summaryStateResetter.Reset();
                                fadeTimer = 0f;
                                isCountdownEnding = false;
                                SoundPlayer.Play(SfxType.DayEndBell);
                                if (SoundInstance4 == null)
                                {
                                    SoundInstance4 = SoundPlayer.PlayLoop(SfxType.NightAmbience);
                                }
                                else if (!SoundInstance4.IsDisposed)
                                {
                                    if (SoundInstance4.State == SoundState.Stopped)
                                    {
                                        SoundInstance4.Resume();
                                    }
                                }
                                else
                                {
                                    SoundInstance4 = SoundPlayer.PlayLoop(SfxType.NightAmbience);
                                }
                                return;
                            }
                        }
                    }
                }
                else if (gameStatus == InGameStatus.SummaryStatus)
                {
                    // A dead team in Summary is sent back to Fight with fadeTimer at 30, and the
                    // frame ends.
                    if (playerTeam.IsDead)
                    {
                        gameStatus = InGameStatus.FightStatus;
                        fadeTimer = 30f;
                        return;
                    }
                    level.FogColor = areaFogColors[(int)level.GameMap.AreaType];
                    level.FogColor2 = areaFogColors[(int)level.GameMap.AreaType];
                    buildRadius = dayBuildRadius;
                    // After 4 s of summary, the level-end step runs once, because
                    // arePlayersSuspended is set inside it. It refreshes the screen texture,
                    // starts battle music, unlocks an item, and sets isEndingLevel with FadeAmount
                    // 0 so that the fade above climbs to 1 over 2 s.
                    if (fadeTimer >= 4f && !arePlayersSuspended)
                    {
                        RefreshScreenTexture();
                        SoundPlayer.Play(ItemCatalog.BattleMusic);
                        for (int i = 0; i < playerTeam.Players.Count; i++)
                        {
                            // Both gamepad and keyboard movement flags are cleared so that no held
                            // direction carries over while players are suspended.
                            playerTeam.Players[i].MoveDown = playerTeam.Players[i].MoveUp = playerTeam.Players[i].MoveLeft = playerTeam.Players[i].MoveRight = false;
                            playerTeam.Players[i].MoveLeftKeyboard = playerTeam.Players[i].MoveUpKeyboard = playerTeam.Players[i].MoveRightKeyboard = playerTeam.Players[i].MoveDownKeyboard = false;
                        }
                        UnlockRandomItem();
                        arePlayersSuspended = true;
                        mIsPaused = false;
                        ShowContinueButton = false;
                        isEndingLevel = true;
                        FadeAmount = 0f;
                        mFadeOut = false;
                    }
                }

                // Each phase advances its own helper: Fight uses mainStateResetter, Prepare uses
                // fogRenderer, Summary uses summaryStateResetter. The countdown phase returns or
                // falls through without advancing any of them.
                if (!mIsPaused)
                {
                    if (gameStatus == InGameStatus.FightStatus)
                    {
                        mainStateResetter.Advance(elapsed);
                    }
                    else if (gameStatus == InGameStatus.PrepareStatus)
                    {
                        fogRenderer.Advance(elapsed);
                    }
                    else if (gameStatus == InGameStatus.SummaryStatus)
                    {
                        summaryStateResetter.Advance(elapsed);
                    }
                }

                // The world simulation runs only while the scene is unpaused and no HUD is built.
                if (!mIsPaused && !hudBuilt)
                {
                    UpdateEnemies(elapsed);

                    // Enemy attacks and item pickups run one frame in six. The counter climbs from
                    // 0 to 5 over five frames, and on the sixth frame it runs them and goes back
                    // to 0. Pickups are skipped while players are suspended at the level's end.
                    if (mSnowWalkersCounter < 5)
                    {
                        mSnowWalkersCounter++;
                    }
                    else
                    {
                        UpdateEnemyAttacks();
                        if (!arePlayersSuspended)
                        {
                            UpdateItemPickups();
                        }
                        mSnowWalkersCounter = 0;
                    }

                    UpdateSceneEffects(elapsed);
                    UpdatePlayers(elapsed);
                    UpdateCameraPosition();

                    // The bullet pool gets the same truncated seconds value as elapsed, computed
                    // again from GameTime.
                    bulletPool.Update(gameTime.ElapsedGameTime.Milliseconds / 1000.0f);

                    mGunAttackTimer -= elapsed;
                    // Once a second during a fight, each bullet of type
                    // (BulletType)Max_EnemyHandSlots has a 1-in-3000 chance to add enemy 24 next
                    // to itself. The aliveType24Count < 1 check allows this only while the count
                    // is zero; the count is zeroed when Prepare turns into Fight.
                    if (mGunAttackTimer < 0f)
                    {
                        for (int i = 0; i < bulletPool.Bullets.Count; i++)
                        {
                            Bullet bullet = bulletPool.Bullets[i];
                            if (gameStatus == InGameStatus.FightStatus && bullet.Type == (BulletType)Max_EnemyHandSlots)
                            {
                                tempPosition = bullet.Position;
                                if (GameUtilities.Rand.Next(0, 3000) == 0 && aliveType24Count < 1)
                                {
                                    AddEnemyNear(24, tempPosition);
                                    aliveType24Count++;
                                }
                            }
                        }
                        mGunAttackTimer = 1f;
                    }

                    // Bullets are resolved after the pool has moved them, then house smoke is
                    // updated.
                    UpdateBullets();
                    UpdateHouseSmoke(elapsed);
                }

                if (!mIsPaused)
                {
                    // Each player fires at most one kind of shot per frame. The first active
                    // power-up wins, in this order: Mini, GoldenAk47, Atom, Napalm, Toxin, then
                    // Explo (which fires nothing in this method), Flamer, and finally the held
                    // gun. Each branch also needs IsFireGun and an expired GunCoolDown, and sets a
                    // new cooldown.
                    for (p = 0; p < playerTeam.Players.Count; p++)
                    {
                        Player player;
                        player = playerTeam.Players[p];
                        // The Mini power-up fires every 0.065 s, about 15 shots a second, from
                        // within ±3.5 units of the player at height 1. About one shot in five also
                        // adds smoke at the muzzle offset of gun type 8.
                        if (player.IsPowerUpMini > 0f && player.IsFireGun && player.GunCoolDown <= 0f)
                        {
                            tempPosition = player.DrawPosition;
                            tempPosition.Y = 1;

                            tempPosition.X += GameUtilities.RandomFloat(-3.5f, 3.5f);
                            tempPosition.Z += GameUtilities.RandomFloat(-3.5f, 3.5f);

                            Bullet bullet = bulletPool.AddTommyBullet(tempPosition, player.CurrentFreeAimDirection, 0.1f, playerTeam.Players[p]);
                            bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                            if (bullet != null)
                            {
                                bullet.SetBulletCreator(player);
                            }
                            tempPosition.Z -= 0.1f;

                            // Cartridge casings fly opposite to the aim and upward: half the aim
                            // vector, with X and Z mirrored and Y set to 1. Example: an aim of (1,
                            // 0, 0) gives (-0.5, 1, 0).
                            SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                            SplashOffset.X *= -1;
                            SplashOffset.Y = 1;
                            SplashOffset.Z *= -1;
                            mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                            player.GunFlashTime = 0.1f;

                            SoundPlayer.Play(SfxType.TommySoubi);

                            // Recoil is applied only while the player is in gun-forcing mode.
                            if (player.IsGunForcing)
                            {
                                player.DoGunBackForce(TileSize, level, 1f);
                            }
                            player.GunCoolDown = 0.065f;
                            if (GameUtilities.Rand.Next(0, 5) == 0)
                            {
                                tempPosition = player.DrawPosition;
                                tempPosition.X += GameUtilities.RandomFloat(-2.0f, 2.0f);
                                tempPosition.Z += GameUtilities.RandomFloat(-2.0f, 2.0f);
                                tempPosition += player.GetMuzzleFlashOffset(ItemCatalog.GunTypesById[8]);
                                tempPosition.Y = GameUtilities.RandomFloat(2f, 5f);
                                mSmokeFirePoisonParticleSystem.AddNewSmokeParticle(tempPosition);
                            }
                        }
                        else if (player.IsPowerUpGoldenAk47 > 0f && player.IsFireGun && player.GunCoolDown <= 0f)
                        {
                            tempPosition = player.DrawPosition;
                            tempPosition.Y = 1;

                            tempPosition.X += GameUtilities.RandomFloat(-0.5f, 0.5f);
                            tempPosition.Z += GameUtilities.RandomFloat(-0.5f, 0.5f);

                            Bullet bullet = bulletPool.AddAk47Bullet(tempPosition, player.CurrentFreeAimDirection, playerTeam.Players[p].CurrentGun.GunType.Unprecision, playerTeam.Players[p]);
                            bullet.Ricochets = player.IsPowerUpGun > 0f ? 7 : 1;
                            if (bullet != null)
                            {
                                bullet.SetBulletCreator(player);
                            }
                            tempPosition.Z -= 0.1f;

                            SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                            SplashOffset.X *= -1;
                            SplashOffset.Y = 1;
                            SplashOffset.Z *= -1;
                            mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                            player.GunFlashTime = 0.1f;

                            SoundPlayer.Play(SfxType.AkShotSoundAndScratch);

                            if (player.IsGunForcing)
                            {
                                player.DoGunBackForce(TileSize, level, 1f);
                            }
                            player.GunCoolDown = 0.065f;
                        }
                        else if (player.IsPowerUpAtom > 0f && player.IsFireGun && player.GunCoolDown <= 0f)
                        {
                            tempPosition = player.DrawPosition;
                            tempPosition.Y = 1;

                            tempPosition.X += GameUtilities.RandomFloat(-0.5f, 0.5f);
                            tempPosition.Z += GameUtilities.RandomFloat(-0.5f, 0.5f);

                            Bullet bullet = bulletPool.AddAtomicBullet(tempPosition, player.CurrentFreeAimDirection, playerTeam.Players[p].CurrentGun.GunType.Unprecision, playerTeam.Players[p]);
                            if (bullet != null)
                            {
                                bullet.SetBulletCreator(player);
                            }
                            bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                            for (int j = 0; j < 8; j++)
                            {
                                // The swarm call takes a ground-plane direction, so the aim's X
                                // and Z are packed into drawPosition's X and Y. All eight calls
                                // receive the same arguments.
                                drawPosition.X = player.CurrentFreeAimDirection.X;
                                drawPosition.Y = player.CurrentFreeAimDirection.Z;
                                bullet = bulletPool.AddGowlZwarmBullet(tempPosition, drawPosition, 0.3f, player);
                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                if (bullet != null)
                                {
                                    bullet.SetBulletCreator(player);
                                }
                            }
                            tempPosition.Z -= 0.1f;

                            SplashOffset = playerTeam.Players[p].CurrentFreeAimDirection * 0.5f;
                            SplashOffset.X *= -1;
                            SplashOffset.Y = 1;
                            SplashOffset.Z *= -1;
                            mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                            player.GunFlashTime = 0.1f;

                            SoundPlayer.Play(SfxType.TommySoubi);

                            if (player.IsGunForcing)
                            {
                                player.DoGunBackForce(TileSize, level, 1f);
                            }
                            player.GunCoolDown = 1.25f;
                        }
                        else if (player.IsPowerUpNapalm > 0f && player.IsFireGun && player.GunCoolDown <= 0f)
                        {
                            tempPosition = player.DrawPosition;
                            tempPosition.Y = 1;

                            tempPosition.X += GameUtilities.RandomFloat(-0.5f, 0.5f);
                            tempPosition.Z += GameUtilities.RandomFloat(-0.5f, 0.5f);

                            // Napalm passes the aim direction scaled by 12 to AddIceCreamBullet
                            // and fires every 0.08 s.
                            Bullet bullet = bulletPool.AddIceCreamBullet(tempPosition, playerTeam.Players[p].CurrentFreeAimDirection * 12, 
                                playerTeam.Players[p].CurrentGun.GunType.Unprecision, playerTeam.Players[p]);
                            bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                            if (bullet != null)
                            {
                                bullet.SetBulletCreator(player);
                            }
                            tempPosition.Z -= 0.1f;

                            SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                            SplashOffset.X *= -1;
                            SplashOffset.Y = 1;
                            SplashOffset.Z *= -1;
                            mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                            playerTeam.Players[p].GunFlashTime = 0.1f;

                            SoundPlayer.Play(SfxType.TommySoubi);

                            if (player.IsGunForcing)
                            {
                                player.DoGunBackForce(TileSize, level, 1f);
                            }
                            player.GunCoolDown = 0.08f;
                        }
                        else if (player.IsPowerUpToxin > 0f && player.IsFireGun && player.GunCoolDown <= 0f)
                        {
                            tempPosition = player.DrawPosition;
                            tempPosition.Y = 1;

                            tempPosition.X += GameUtilities.RandomFloat(-0.5f, 0.5f);
                            tempPosition.Z += GameUtilities.RandomFloat(-0.5f, 0.5f);

                            // Toxin fires three poison bullets in a staggered row, each at X
                            // offset -1 + 0.3i and Z offset -0.3i, with ±1 jitter on both.
                            // Example: i = 2 lands near X -0.4, Z -0.6. This branch adds no
                            // casing, flash or sound.
                            for (int i = 0; i < 3; i++)
                            {
                                tempPosition = player.DrawPosition;
                                tempPosition.Y = 1;

                                tempPosition.X += 2f + i * 0.3f + GameUtilities.RandomFloat(-1f, 1f);
                                tempPosition.X -= 3f;
    
                                tempPosition.Z -= i * 0.3f + GameUtilities.RandomFloat(-1f, 1f);

                                Bullet bullet = bulletPool.AddPoisonBullet(tempPosition, player.CurrentFreeAimDirection, 
                                    player.CurrentGun.GunType.Unprecision, player, 1.0f, 
                                    0.4f);
                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                            }

                            player.GunCoolDown = 0.1f;
                        }
                        else if (!(player.IsPowerUpExplo > 0f && player.IsFireGun && player.GunCoolDown <= 0f))
                        {
                            // Flamer uses the same three-bullet row and 0.1 s cooldown as Toxin,
                            // with fire bullets.
                            if (player.IsPowerUpFlamer > 0f && player.IsFireGun && player.GunCoolDown <= 0f)
                            {
                                tempPosition = player.DrawPosition;
                                tempPosition.Y = 1;

                                tempPosition.X += GameUtilities.RandomFloat(-0.5f, 0.5f);
                                tempPosition.Z += GameUtilities.RandomFloat(-0.5f, 0.5f);

                                for (int i = 0; i < 3; i++)
                                {
                                    tempPosition = player.DrawPosition;
                                    tempPosition.Y = 1;

                                    tempPosition.X += 2f + i * 0.3f + GameUtilities.RandomFloat(-1f, 1f);
                                    tempPosition.X -= 3f;
    
                                    tempPosition.Z -= i * 0.3f + GameUtilities.RandomFloat(-1f, 1f);

                                    Bullet bullet = bulletPool.AddFireBullet(tempPosition, player.CurrentFreeAimDirection, 
                                        player.CurrentGun.GunType.Unprecision, player, 1.0f, 
                                        0.4f);
                                    bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                }

                                player.GunCoolDown = 0.1f;
                            }
                            else if (playerTeam.Players[p].IsFireGun && playerTeam.Players[p].GunCoolDown <= 0f)
                            {
                                // Gun Id 0 fires without ammo. Any other gun needs a nonzero count
                                // for its AmmoType, and sets the cooldown from its GunType.
                                if(playerTeam.Players[p].CurrentGun.GunType.Id == 0 || playerTeam.Players[p].AmmoCounts[(int)playerTeam.Players[p].CurrentGun.GunType.AmmoType] != 0)
                                {
                                    playerTeam.Players[p].GunCoolDown = playerTeam.Players[p].CurrentGun.GunType.CoolDown;

                                    if(playerTeam.Players[p].CurrentGun.GunType.Id != 0)
                                    {
                                        // Ammo cost per shot: 2 for Ids 4 and 5, 3 for Id
                                        // Max_EnemyHandSlots and Id 7, 1 for the rest. The count
                                        // is clamped at 0. Example: a gun costing 2 with 1 round
                                        // left still fires, and the count ends at 0.
                                        if (playerTeam.Players[p].CurrentGun.GunType.Id == 5 || playerTeam.Players[p].CurrentGun.GunType.Id == 4)
                                        {
                                            playerTeam.Players[p].AmmoCounts[(int)playerTeam.Players[p].CurrentGun.GunType.AmmoType] -= 2;
                                        }
                                        else if (playerTeam.Players[p].CurrentGun.GunType.Id == Max_EnemyHandSlots || playerTeam.Players[p].CurrentGun.GunType.Id == 7)
                                        {
                                            playerTeam.Players[p].AmmoCounts[(int)playerTeam.Players[p].CurrentGun.GunType.AmmoType] -= 3;
                                        }
                                        else
                                        {
                                            playerTeam.Players[p].AmmoCounts[(int)playerTeam.Players[p].CurrentGun.GunType.AmmoType] -= 1;
                                        }
                                        if (playerTeam.Players[p].AmmoCounts[(int)playerTeam.Players[p].CurrentGun.GunType.AmmoType] < 0)
                                        {
                                            playerTeam.Players[p].AmmoCounts[(int)playerTeam.Players[p].CurrentGun.GunType.AmmoType] = 0;
                                        }
                                    }
                                    // Small muzzle smoke is added for every bullet type except
                                    // Homing2 and Homing4, at the muzzle offset with X jittered
                                    // ±1.1 and Y between -0.3 and 3.1.
                                    if (playerTeam.Players[p].CurrentGun.GunType.BulletType != BulletType.Homing2 && playerTeam.Players[p].CurrentGun.GunType.BulletType != BulletType.Homing4)
                                    {
                                        tempPosition = playerTeam.Players[p].DrawPosition + playerTeam.Players[p].GetMuzzleFlashOffset();
                                        tempPosition.X += GameUtilities.RandomFloat(-1.1f, 1.1f);
                                        tempPosition.Y += GameUtilities.RandomFloat(-0.3f, 3.1f);
                                        mSmokeFirePoisonParticleSystem.AddNewSmallMuzzleParticle(tempPosition);
                                    }
                                    // This method creates bullets only for free-aim guns; the ammo
                                    // and cooldown changes above happen either way.
                                    if (player.IsFreeAimGun)
                                    {
                                        // Most cases spawn the bullet at height 1, shifted 3 units
                                        // along -X from the player's draw position.
                                        float gunShiftX = 3.0f;
                                        switch (player.CurrentGun.GunType.Id)
                                        {
                                            // Id 0 fires one rifle bullet and plays the gun's
                                            // sound at default volume, with no casing or flash.
                                            case 0:
                                                tempPosition = player.DrawPosition;
                                                tempPosition.Y = 1;
                                                tempPosition.X -= gunShiftX;
                                                Bullet bullet = bulletPool.AddRifleBullet(tempPosition, player.CurrentFreeAimDirection, 
                                                    player.CurrentGun.GunType.Unprecision, player);
                                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                                bullet.SetBulletCreator(player);
                                                SoundPlayer.Play(player.CurrentGun.GunType.GunSfx);
                                                break;
                                            // Id 1 fires one shotgun bullet, ejects a casing,
                                            // flashes and plays at volume 0.40.
                                            case 1:
                                                tempPosition = player.DrawPosition;
                                                tempPosition.Y = 1;
                                                tempPosition.X -= gunShiftX;
                                                bullet = bulletPool.AddShotgunBullet(tempPosition, player.CurrentFreeAimDirection, 
                                                    player.CurrentGun.GunType.Unprecision, player);
                                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                                bullet.SetBulletCreator(player);
                                                tempPosition.Z -= 0.1f;

                                                SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                                                SplashOffset.X *= -1;
                                                SplashOffset.Y = 1;
                                                SplashOffset.Z *= -1;
                                                mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                                                player.GunFlashTime = 0.1f;

                                                SoundPlayer.Play(player.CurrentGun.GunType.GunSfx, 0.40f);
                                                break;
                                            // Id 2 fires one AK47 bullet with casing and flash at
                                            // volume 0.30.
                                            case 2:
                                                tempPosition = player.DrawPosition;
                                                tempPosition.Y = 1;
                                                tempPosition.X -= gunShiftX;
                                                bullet = bulletPool.AddAk47Bullet(tempPosition, player.CurrentFreeAimDirection, 
                                                    player.CurrentGun.GunType.Unprecision, player);
                                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                                bullet.SetBulletCreator(player);

                                                tempPosition.Z -= 0.1f;

                                                SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                                                SplashOffset.X *= -1;
                                                SplashOffset.Y = 1;
                                                SplashOffset.Z *= -1;
                                                mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                                                player.GunFlashTime = 0.1f;

                                                SoundPlayer.Play(player.CurrentGun.GunType.GunSfx, 0.30f);
                                                break;
                                            // Id 3 ejects the casing first, then fires three
                                            // Shotgun2 pellets from the same point with the same
                                            // arguments, at volume 0.20.
                                            case 3:
                                                tempPosition = player.DrawPosition;
                                                tempPosition.Y = 1;
                                                tempPosition.X -= gunShiftX;
                                                tempPosition.Z -= 0.1f;

                                                SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                                                SplashOffset.X *= -1;
                                                SplashOffset.Y = 1;
                                                SplashOffset.Z *= -1;
                                                mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                                                for (int i = 0; i < 3; i++)
                                                {
                                                    bullet = bulletPool.AddShotgun2Bullet(tempPosition, player.CurrentFreeAimDirection,
                                                        player.CurrentGun.GunType.Unprecision, player);
                                                    bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                                    bullet.SetBulletCreator(player);
                                                }

                                                player.GunFlashTime = 0.1f;

                                                SoundPlayer.Play(player.CurrentGun.GunType.GunSfx, 0.20f);
                                                break;
                                            case 4:
                                                tempPosition = player.DrawPosition;
                                                tempPosition.Y = 1;
                                                tempPosition.X -= gunShiftX;
                                                bullet = bulletPool.AddAk47Bullet(tempPosition, player.CurrentFreeAimDirection,
                                                    player.CurrentGun.GunType.Unprecision, player);
                                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                                bullet.SetBulletCreator(player);
                                                tempPosition.Z -= 0.1f;

                                                SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                                                SplashOffset.X *= -1;
                                                SplashOffset.Y = 1;
                                                SplashOffset.Z *= -1;
                                                mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                                                player.GunFlashTime = 0.1f;

                                                SoundPlayer.Play(player.CurrentGun.GunType.GunSfx, 0.25f);
                                                break;
                                            // Id 5 is laid out like Id 3 but fires six pellets.
                                            case 5:
                                                tempPosition = player.DrawPosition;
                                                tempPosition.Y = 1;
                                                tempPosition.X -= gunShiftX;
                                                tempPosition.Z -= 0.1f;

                                                SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                                                SplashOffset.X *= -1;
                                                SplashOffset.Y = 1;
                                                SplashOffset.Z *= -1;
                                                mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                                                for (int i = 0; i < 6; i++)
                                                {
                                                    bullet = bulletPool.AddShotgun2Bullet(tempPosition, player.CurrentFreeAimDirection,
                                                        player.CurrentGun.GunType.Unprecision, player);
                                                    bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                                    bullet.SetBulletCreator(player);
                                                }

                                                player.GunFlashTime = 0.1f;

                                                SoundPlayer.Play(player.CurrentGun.GunType.GunSfx, 0.20f);
                                                break;
                                            // Id 6 fires a laser bullet straight from the
                                            // unshifted draw position, with no casing and no
                                            // per-shot sound; its sound is the MinigunShot loop
                                            // started above for holders of gun Id 6.
                                            case 6:
                                                bullet = bulletPool.AddLaserGunBullet(player.DrawPosition, player.CurrentFreeAimDirection, player.CurrentGun.GunType.Unprecision,
                                                    player);
                                                bullet.SetBulletCreator(player);
                                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                                break;
                                            // Id 7 spawns its heavy bullet without the X shift;
                                            // the shift is applied only afterwards, to the casing
                                            // position.
                                            case 7:
                                                tempPosition = player.DrawPosition;
                                                tempPosition.Y = 1;
                                                bullet = bulletPool.AddHeavyBullet(tempPosition, player.CurrentFreeAimDirection, 
                                                    player.CurrentGun.GunType.Unprecision, player);
                                                bullet.SetBulletCreator(player);
                                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;

                                                tempPosition.Z -= 0.1f;

                                                SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                                                SplashOffset.X *= -1;
                                                SplashOffset.Y = 1;
                                                SplashOffset.Z *= -1;
                                                tempPosition.X -= gunShiftX;
                                                mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                                                player.GunFlashTime = 0.1f;

                                                SoundPlayer.Play(player.CurrentGun.GunType.GunSfx, 0.15f);
                                                break;
                                            // Id 8 is laid out like Id 7, with volume 0.25.
                                            case 8:
                                                tempPosition = player.DrawPosition;
                                                tempPosition.Y = 1;
                                                bullet = bulletPool.AddHeavyBullet(tempPosition, player.CurrentFreeAimDirection, player.CurrentGun.GunType.Unprecision,
                                                    player);
                                                bullet.SetBulletCreator(player);
                                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;

                                                tempPosition.Z -= 0.1f;

                                                SplashOffset = player.CurrentFreeAimDirection * 0.5f;
                                                SplashOffset.X *= -1;
                                                SplashOffset.Y = 1;
                                                SplashOffset.Z *= -1;
                                                tempPosition.X -= gunShiftX;
                                                mFastSplashParticleSystem.AddNewCartridgeSplashParticle(tempPosition, SplashOffset);
                                                player.GunFlashTime = 0.1f;

                                                SoundPlayer.Play(player.CurrentGun.GunType.GunSfx, 0.25f);
                                                break;
                                            // Any other Id fires a shifted rifle bullet, like Id
                                            // 0.
                                            default:
                                                tempPosition = player.DrawPosition;
                                                tempPosition.Y = 1;
                                                tempPosition.X -= gunShiftX;
                                                bullet = bulletPool.AddRifleBullet(tempPosition, player.CurrentFreeAimDirection, 
                                                    player.CurrentGun.GunType.Unprecision, player);
                                                bullet.SetBulletCreator(player);
                                                bullet.Ricochets = player.IsPowerUpGun > 0f ? 2 : 1;
                                                SoundPlayer.Play(player.CurrentGun.GunType.GunSfx);
                                                break;
                                        }

                                        // Free-aim guns use DoGunBackForce with its default
                                        // strength, unlike the power-up branches, which pass 1.
                                        if (player.IsGunForcing)
                                        {
                                            player.DoGunBackForce(TileSize, level);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Items whose display time has passed ShowTime are gathered during the loop
                    // and removed afterwards, so DroppedItems is not changed while it is being
                    // walked by index.
                    List<DroppedItem> mSolidCrateParticleSlots = new List<DroppedItem>();
                    for (int i = 0; i < DroppedItems.Count; i++)
                    {
                        DroppedItem solidCrateParticle = DroppedItems[i];
                        solidCrateParticle.Update(elapsed);
                        if (solidCrateParticle.DisplayTimer > solidCrateParticle.mItemType.ShowTime)
                        {
                            mSolidCrateParticleSlots.Add(solidCrateParticle);
                        }

                        // Magnetic items are pulled by every living player within 31 units. Ids
                        // below MaxSplashes are pulled unless the item is a power-up and that
                        // player already has one active. Ids above MaxSplashes are pulled only if
                        // CanMagnetItem allows it. An Id equal to MaxSplashes is never pulled.
                        if (solidCrateParticle.mItemType.IsMagnetic)
                        {
                            for (int j = 0; j < playerTeam.Players.Count; j++)
                            {
                                if (!playerTeam.Players[j].IsDead &&
                                    Math.Abs(Vector3.Distance(playerTeam.Players[j].DrawPosition, solidCrateParticle.Position)) < 31f)
                                {
                                    if (solidCrateParticle.mItemType.Id < MaxSplashes)
                                    {
                                        if (!solidCrateParticle.mItemType.IsPowerUp ||
                                            !playerTeam.Players[j].IsAPowerUpActive())
                                        {
                                            // The player-to-item vector is normalised and its X
                                            // and Z are negated, pointing the pull at the player
                                            // on the ground plane; Y is not moved. Speed is 36 +
                                            // 0.1 × distance per second, so at 20 units that is
                                            // 38. When two players are in range, both pulls are
                                            // added.
                                            aimDirection.X = solidCrateParticle.Position.X - playerTeam.Players[j].DrawPosition.X;
                                            aimDirection.Y = solidCrateParticle.Position.Y - playerTeam.Players[j].DrawPosition.Y;
                                            aimDirection.Z = solidCrateParticle.Position.Z - playerTeam.Players[j].DrawPosition.Z;
                                            GameUtilities.FastNormalizeVector(ref aimDirection);
                                            aimDirection.X *= -1;
                                            aimDirection.Z *= -1;
                                            float Distance = (float)
                                                Math.Abs(Vector3.Distance(solidCrateParticle.Position, playerTeam.Players[j].DrawPosition));
                                            solidCrateParticle.Position.X += aimDirection.X * (36 + Distance * 0.1f) * elapsed;
                                            solidCrateParticle.Position.Z += aimDirection.Z * (36 + Distance * 0.1f) * elapsed;
                                        }
                                    }
                                    else if (solidCrateParticle.mItemType.Id > MaxSplashes &&
                                        playerTeam.Players[j].CanMagnetItem(solidCrateParticle.mItemType.Id))
                                    {
                                        aimDirection.X = solidCrateParticle.Position.X - playerTeam.Players[j].DrawPosition.X;
                                        aimDirection.Y = solidCrateParticle.Position.Y - playerTeam.Players[j].DrawPosition.Y;
                                        aimDirection.Z = solidCrateParticle.Position.Z - playerTeam.Players[j].DrawPosition.Z;
                                        GameUtilities.FastNormalizeVector(ref aimDirection);
                                        aimDirection.X *= -1;
                                        aimDirection.Z *= -1;
                                        float Distance = (float)
                                                Math.Abs(Vector3.Distance(solidCrateParticle.Position, playerTeam.Players[j].DrawPosition));
                                        solidCrateParticle.Position.X += aimDirection.X * (36 + Distance * 0.1f) * elapsed;
                                        solidCrateParticle.Position.Z += aimDirection.Z * (36 + Distance * 0.1f) * elapsed;
                                    }
                                }
                            }
                        }
                    }
                    foreach (DroppedItem expiredItem in mSolidCrateParticleSlots)
                    {
                        DroppedItems.Remove(expiredItem);
                    }
                    mSolidCrateParticleSlots.Clear();

                    // The deferred enemy lists are applied only after every update above has run:
                    // dead enemies are removed first, then split-off enemies are added, and both
                    // lists are cleared for the next frame.
                    for (int i = 0; i < deadEnemies.Count; i++)
                    {
                        enemies.Remove(deadEnemies[i]);
                    }
                    deadEnemies.Clear();
                    for (int i = 0; i < spawnedSplitEnemies.Count; i++)
                    {
                        enemies.Add(spawnedSplitEnemies[i]);
                    }
                    spawnedSplitEnemies.Clear();

                    // ParticleManager advances only inside the unpaused block, unlike the particle
                    // systems updated at the top of the frame.
                    ParticleManager.Update(elapsed);
                }
            }

            // Reached only when no phase branch returned early; mLastElapsed then keeps this
            // frame's seconds.
            MainGame.SetDebugLabel(TextLookup.Get(184331833));
            mLastElapsed = elapsed;
        }
    }
}
