/*
 * Draws one frame of the in-game scene. When none of the three pause flags is set, it clears the
 * colour target and sets fog, texture and per-pixel lighting on the shared effect objects. It then
 * draws the fixed prop, ground, sky and sign models, calls Controller.DrawScene and the 3D
 * particle systems, and in build status prints tile costs above marked players. After that it
 * stacks 2D layers in separate sprite batches: character and area cards, then results or the day
 * summary (both return early), otherwise the fight label, HUD, popups, screen particles, per-phase
 * text and headers, and finally splash sprites. Drawing also changes state: several timers count
 * down by dt here, and DrawDayHeader and DrawCountdownHeader overwrite the shared headerPosition2,
 * drawPosition and gearAngle fields.
 */
#region

using RendaTro.Engine2D.ParticleEngine;
using RendaTro.GameModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace FENNOMEX.Scene
{
    public partial class InGameScene : Screen2
    {
        /// <summary>
        /// Runs once per frame. Many branches depend on gameStatus and on the isPaused,
        /// arePlayersSuspended and mIsPaused flags, and the results and day-summary branches return
        /// before the HUD and splashes are drawn.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Header sits 300 px in from the right edge of the game.GetSceneTarget() texture.
            headerPosition.X = game.GetSceneTarget().Width - 300;
            // Milliseconds is only the millisecond part of the TimeSpan, so 16 ms gives dt 0.016
            // and a 1.25 s frame gives 0.25.
            float dt = gameTime.ElapsedGameTime.Milliseconds / 1000.0f;

            // The whole 3D pass, including the clear and the build-cost labels, runs only when
            // none of isPaused, arePlayersSuspended or mIsPaused is set. Otherwise this method
            // clears nothing and draws only 2D layers.
            if (!isPaused && !arePlayersSuspended && !mIsPaused)
            {
                // The light position is set again every frame before any effect reads it, so each
                // SetLightPosition call below gets the same fixed point.
                lightPosition.X = -265.0f;
                lightPosition.Y = 100.0f;
                lightPosition.Z = -40.0f;

                // Only the colour target is cleared here, with Palette.BlackColor.
                game.GraphicsDevice.Clear(ClearOptions.Target, Palette.BlackColor, 1.0f, 0);
                // Blending and depth testing are set before the first model draw, so these states
                // apply to the prop and ground draws below.
                game.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                // SoldierEffect is set up before the first model draw. The sprite index is the
                // integer value of level.GameMap.AreaType, so CloudSprites needs an entry for
                // every area type value. The same index rule applies to ShadowSprites,
                // WaterSprites and FoliageSprites below.
                SoldierEffect.FogEnabled = true;
                SoldierEffect.FogStart = 150;
                SoldierEffect.FogEnd = 400;
                SoldierEffect.FogColor = level.FogColor.ToVector3();
                SoldierEffect.SetDistortionEnabled(false);
                SoldierEffect.SetDistortionScale(0.1f);
                SoldierEffect.SetAmbientColor(Palette.BlackVector);
                SoldierEffect.SetTexture(GameAssets.CloudSprites[(int) level.GameMap.AreaType]);
                SoldierEffect.SetTextureEnabled(true);
                SoldierEffect.SetDiffuseColor(Palette.WhiteVector);
                SoldierEffect.LightingEnabled = true;
                SoldierEffect.SetPerPixelLighting(true);
                SoldierEffect.SetLightRange(CurrentLightDistance);
                SoldierEffect.SetLightPosition(lightPosition);

                // With XNA row-vector matrices the scale applies before the translation. For
                // example, a vertex at (1,1,1) becomes (3,0.5,0.5) and then (-212,12.5,10.5).
                wallWorld = Matrix.CreateScale(3, 0.5f, 0.5f);
                wallWorld *= Matrix.CreateTranslation(new Vector3(-215, 12.0f, 10.0f));

                GameAssets.PropModel.Draw(wallWorld, camera.GetView(), camera.GetProjection());

                ///////////////////////////////////////////////////////////////////////////////////////////////////////////

                AircraftEffect.SetClipEnabled(false);
                // AircraftEffect starts the frame with ShadowSprites and the same fog and light
                // values. Its texture is replaced twice further down, by FoliageSprites and then
                // by ScorePanelTexture.
                AircraftEffect.FogEnabled = true;
                AircraftEffect.FogStart = 150;
                AircraftEffect.FogEnd = 400;
                AircraftEffect.FogColor = level.FogColor.ToVector3();
                AircraftEffect.SetDistortionEnabled(false);
                AircraftEffect.SetDistortionScale(0.1f);
                AircraftEffect.SetAmbientColor(Palette.BlackVector);
                AircraftEffect.SetTexture(GameAssets.ShadowSprites[(int) level.GameMap.AreaType]);
                AircraftEffect.SetTextureEnabled(true);
                AircraftEffect.SetDiffuseColor(Palette.WhiteVector);
                AircraftEffect.LightingEnabled = true;
                AircraftEffect.SetPerPixelLighting(true);
                AircraftEffect.SetLightRange(CurrentLightDistance);
                AircraftEffect.SetLightPosition(lightPosition);

                // HeavyEffect gets the same fog range, light range and light position as the other
                // effects, with WaterSprites as its texture. It is configured before
                // Controller.DrawScene runs.
                HeavyEffect.SetClipEnabled(false);
                HeavyEffect.FogEnabled = true;
                HeavyEffect.FogStart = 150;
                HeavyEffect.FogEnd = 400;
                HeavyEffect.FogColor = level.FogColor.ToVector3();
                HeavyEffect.SetDistortionEnabled(false);
                HeavyEffect.SetDistortionScale(0.1f);
                HeavyEffect.SetAmbientColor(Palette.BlackVector);
                HeavyEffect.SetTexture(GameAssets.WaterSprites[(int) level.GameMap.AreaType]);
                HeavyEffect.SetTextureEnabled(true);
                HeavyEffect.SetDiffuseColor(Palette.WhiteVector);
                HeavyEffect.LightingEnabled = true;
                HeavyEffect.SetPerPixelLighting(true);
                HeavyEffect.SetLightRange(CurrentLightDistance);
                HeavyEffect.SetLightPosition(lightPosition);

                // The blend and depth states are set again just before the ground tiles.
                game.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;


                // draw ground
                Matrix terranWorld = Matrix.CreateScale(1, 0.1f, 0.9f);
                // The three ground tiles are centred at X -95.5, -265 and -425. Their Y offsets
                // (0.025, 0.015, 0.02) differ slightly, so where they overlap they sit at distinct
                // depths.
                terranWorld *= Matrix.CreateTranslation(new Vector3(-95.5f, 0.025f, -98.0f));
                GameAssets.TerrainModel.Draw(terranWorld, camera.GetView(), camera.GetProjection());

                Matrix terranWorld0 = Matrix.CreateScale(0.8f, 0.1f, 0.9f);
                terranWorld0 *= Matrix.CreateTranslation(new Vector3(-265.0f, 0.015f, -195.0f));
                GameAssets.TerrainModel.Draw(terranWorld0, camera.GetView(), camera.GetProjection());

                Matrix terranWorld1 = Matrix.CreateScale(0.8f, 0.1f, 0.9f);
                terranWorld1 *= Matrix.CreateTranslation(new Vector3(-425.0f, 0.02f, -98.0f));
                GameAssets.TerrainModel.Draw(terranWorld1, camera.GetView(), camera.GetProjection());

                // The sky's Z scale comes from SniperGunTime, so its depth changes with that
                // field. The model is tilted -60 degrees about X before it is moved into place.
                Matrix skyWorld = Matrix.CreateScale(1.8f, 1.1f, SniperGunTime);
                skyWorld *= Matrix.CreateRotationX(MathHelper.ToRadians(-60.0f));
                skyWorld *= Matrix.CreateTranslation(new Vector3(-265.0f, 6.8f, -2.0f));
                GameAssets.SkyModel.Draw(skyWorld, camera.GetView(), camera.GetProjection());


                // From here on AircraftEffect uses FoliageSprites instead of ShadowSprites, for
                // the extra ground tile below.
                AircraftEffect.SetTexture(GameAssets.FoliageSprites[(int) level.GameMap.AreaType]);
                AircraftEffect.SetDiffuseColor(Palette.WhiteVector);

                // draw ground ex
                Matrix terranExWorld = Matrix.CreateScale(0.75f, 0.1f, 0.51f);
                terranExWorld *= Matrix.CreateTranslation(new Vector3(-270.0f, 0.0f, -55.0f));
                GameAssets.TerrainModel.Draw(terranExWorld, camera.GetView(), camera.GetProjection());

                // The score-panel overlay is drawn only when Controller.HasAnyPlayer() returns
                // true. It sits 0.005 above the extra ground tile at the same X and Z, and is
                // drawn at alpha 0.2 so the tile beneath shows through.
                if (Controller.HasAnyPlayer())
                {
                    Matrix terranExWorld1 = Matrix.CreateScale(0.75f, 0.1f, 0.51f);
                    terranExWorld1 *= Matrix.CreateTranslation(new Vector3(-270.0f, 0.005f, -55.0f));
                    AircraftEffect.SetTexture(ScorePanelTexture);
                    AircraftEffect.SetTextureEnabled(true);
                    AircraftEffect.SetAlpha(0.2f);
                    GameAssets.TerrainModel.Draw(terranExWorld1, camera.GetView(), camera.GetProjection());
                }

                // Nothing at the top of the frame resets AircraftEffect's alpha. Without this
                // line, the 0.2 from the overlay would carry into later AircraftEffect draws,
                // including the next frame's.
                AircraftEffect.SetAlpha(1.0f);

                VehicleEffect.FogEnabled = true;
                VehicleEffect.FogStart = 150;
                VehicleEffect.FogEnd = 450;
                VehicleEffect.FogColor = level.FogColor.ToVector3();
                // VehicleEffect's fog ends at 450 rather than 400, and its texture index is
                // level.MansionExtensionArmor.
                VehicleEffect.SetTexture(GameAssets.CursorSprites[level.MansionExtensionArmor]);
                VehicleEffect.LightingEnabled = true;
                VehicleEffect.SetPerPixelLighting(true);
                VehicleEffect.SetLightRange(CurrentLightDistance);
                VehicleEffect.SetLightPosition(lightPosition);
                // isDayEnded is read here before the build-status loop further down recomputes it.
                // The sign colour therefore reflects the value left by the previous frame.
                if (isDayEnded)
                {
                    VehicleEffect.SetDiffuseColor(Palette.SoftGreenVector);
                }
                else
                {
                    VehicleEffect.SetDiffuseColor(Palette.WhiteVector);
                }
                // Sign model 1 is used when either grandparent extension count is above zero, and
                // model 0 otherwise. armorWorld is not assigned in this method, so the sign uses
                // whatever matrix that field already holds.
                if ((level.MansionExtensionGrandMa > 0) || (level.MansionExtensionGrandPa > 0))
                {
                    GameAssets.SignModels[1].Draw(armorWorld, camera.GetView(), camera.GetProjection());
                }
                else
                {
                    GameAssets.SignModels[0].Draw(armorWorld, camera.GetView(), camera.GetProjection());
                }
                //////////////////////////////////////////////////////////////////////////
                Controller.DrawScene(dt, camera);

                //////////////////////////////////////////////////////////////////////////
                // draw Particle System

                mSmokeFirePoisonParticleSystem.SetCamera(camera.GetView(), camera.GetProjection());
                // Each particle system gets the current view and projection just before its own
                // Draw. The order of these calls is the order in which the systems reach the
                // target.
                mSmokeFirePoisonParticleSystem.Draw(gameTime);

                mGreenExhalationParticleSystem.SetCamera(camera.GetView(), camera.GetProjection());
                mGreenExhalationParticleSystem.Draw(gameTime);

                mFastSplashParticleSystem.SetCamera(camera.GetView(), camera.GetProjection());
                mFastSplashParticleSystem.Draw(gameTime);

                mQuickStatusParticleSystem.SetCamera(camera.GetView(), camera.GetProjection());
                mQuickStatusParticleSystem.Draw(gameTime);

                mSlowSplatterParticleSystem.SetCamera(camera.GetView(), camera.GetProjection());
                mSlowSplatterParticleSystem.Draw(gameTime);

                mSpecialSplatterParticleSystem.SetCamera(camera.GetView(), camera.GetProjection());
                mSpecialSplatterParticleSystem.Draw(gameTime);

                mGroundSplatterStaticParticleSystemEx.SetCamera(camera.GetView(), camera.GetProjection());
                mGroundSplatterStaticParticleSystemEx.Draw(gameTime);


                mExplosionParticleSystem.SetCamera(camera.GetView(), camera.GetProjection());
                mExplosionParticleSystem.Draw(gameTime);

                mComicLetterParticleSystemEx.SetCamera(camera.GetView(), camera.GetProjection());
                mComicLetterParticleSystemEx.Draw(gameTime);

                //////////////////////////////////////////////////////////////////////////

                SelectionRotation += dt * 3;

                // Cost labels appear only in build status, and only for players that
                // Controller.isOpponentMarked flags by player index.
                if (gameStatus == InGameStatus.BuildStatus)
                {
                    // Reset every build frame, so isDayEnded stays true only while some marked
                    // player still stands on a tile with Id 3000.
                    isDayEnded = false;
                    // Immediate sort mode sends each DrawString to the device as it is called, so
                    // labels later in the loop draw over earlier ones.
                    game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                    for (int pi = 0; pi < playerTeam.Players.Count; ++pi)
                    {
                        Player currPlayer = playerTeam.Players[pi];

                        if (Controller.isOpponentMarked[currPlayer.Index])
                        {
                            // The player's two UV components become world X and Z at a fixed
                            // height of 8. The point is then projected to screen space to place
                            // the label.
                            SplashOffset.X = Controller.uvCoordinates[currPlayer.Index].X;
                            SplashOffset.Y = 8.0f;
                            SplashOffset.Z = Controller.uvCoordinates[currPlayer.Index].Y;
                            Viewport viewPort = game.GraphicsDevice.Viewport;
                            // Viewport.Project takes (source, projection, view, world), so
                            // camera.GetProjection() fills the projection slot and
                            // camera.GetView() the view slot here. This is the reverse of the
                            // order passed to the Draw calls.
                            tempPosition = viewPort.Project(SplashOffset, camera.GetProjection(),
                                                                            camera.GetView(), Matrix.Identity);
                            // The tile coordinates come from Controller.playerTilePositions and
                            // may lie off the map, so both index uses below are guarded by
                            // IsInsideMapBounds.
                            int x = Controller.playerTilePositions[currPlayer.Index].X;
                            int y = Controller.playerTilePositions[currPlayer.Index].Y;
                            if (level.GameMap.IsInsideMapBounds(x, y))
                            {
                                if (level.GameMap.MapTiles[x, y].Id == 3000)
                                {
                                    isDayEnded = true;
                                }
                            }

                            if (level.GameMap.IsInsideMapBounds(x, y))
                            {
                                int cost = 0;
                                if (level.GameMap.MapTiles[x, y].Id == 3000)
                                {
                                    // The cast truncates the missing house hit points, and the
                                    // result is then multiplied by 4. For example, a maximum of
                                    // 100 and a current value of 70 give 30 * 4 = 120.
                                    cost = (int) (level.MaxHouseHitPoints - level.HouseHitpoints);
                                    cost *= 4;
                                }
                                else
                                {
                                    // Scales the tile's cash value by one minus the ratio of
                                    // MapTilesCharges to the tile's Charges, then truncates the
                                    // result to an int.
                                    cost =
                                        (int) (level.GameMap.MapTilesCash[x, y] *
                                               (1.0f -
                                                level.GameMap.MapTilesCharges[x, y] /
                                                level.GameMap.MapTiles[x, y].Charges));

                                    // Takes 90 percent of the cost. The int cast truncates toward
                                    // zero.
                                    cost = (int) (cost * 0.9f);
                                }
                                drawPosition.X = tempPosition.X;
                                drawPosition.Y = tempPosition.Y;
                                // An affordable positive cost is shown in light green, and an
                                // affordable zero cost shows nothing. Any cost above
                                // playerTeam.Cash is shown in red.
                                if (playerTeam.Cash >= cost)
                                {
                                    if (cost > 0)
                                    {
                                        game.GetBatch().DrawString(game.MenuFont, cost + "", drawPosition, Color.LightGreen);
                                    }
                                }
                                else
                                {
                                    game.GetBatch().DrawString(game.MenuFont, cost + "", drawPosition, Color.Red);
                                }
                            }
                        }
                    }
                    // The build-status batch is closed here, before the early return below, so no
                    // batch is left open.
                    game.GetBatch().End();
                }
            }
            // Once the fight intro is playing and fightIntroTimer has gone below zero, all 2D
            // layers are skipped unless isPaused is set. The 3D pass above has already run by this
            // point.
            if ((fightIntroTimer < 0.0f) && isIntroPlaying && !isPaused)
            {
                return;
            }
            //////////////////////////////////////////////////////////////////////////

            if (mIsPaused)
            {
                // The overlay text is shown only while mIsPaused is set and isPaused and
                // arePlayersSuspended are not both set.
                if (!isPaused || !arePlayersSuspended)
                {
                    if (!(fightIntroTimer < 0.0f) || !isIntroPlaying || isPaused)
                    {
                        DrawOverlayText(dt);
                    }
                }
            }
            //////////////////////////////////////////////////////////////////////////
            if (characterTimer > 0.0f)
            {
                // The card's timer counts down here, inside drawing. This branch and the area-card
                // branch are the only places in this method that call ParticleManager.Update.
                DrawCharacterCard(dt);
                characterTimer -= dt;
                game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                // If areaTimer is also positive, ParticleManager.Update runs a second time in the
                // same frame, in the area-card branch below.
                ParticleManager.Update(dt);
                // Walks every slot up to ParticleManager.MaxParticles. Empty (null) slots and dead
                // particles are skipped.
                for (int i = 0; i < ParticleManager.MaxParticles; i++)
                {
                    Particle2D particle = ParticleManager.Particles[i];

                    if (particle != null && particle.IsAlive)
                    {
                        game.GetBatch().Draw(particle.GetCurrentTexture(),
                                        particle.Pos,
                                        null, Palette.WithAlpha(Palette.WhiteColor, particle.CurrentAlpha), 0.0f,
                                        Vector2.Zero, particle.Scale,
                                        SpriteEffects.None, 0.0f);
                    }
                }
                game.GetBatch().End();

                // The particles are cleared in the frame in which the timer crosses zero. For
                // example, characterTimer 0.01 minus dt 0.016 gives -0.006, so ClearParticles runs
                // on that frame.
                if (characterTimer <= 0.0f)
                {
                    ParticleManager.ClearParticles();
                }
            }

            //////////////////////////////////////////////////////////////////////////

            if (areaTimer > 0.0f)
            {
                // Works like the character-card branch, but is driven by areaTimer and
                // DrawAreaCard.
                DrawAreaCard(dt);
                areaTimer -= dt;
                game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                ParticleManager.Update(dt);
                for (int i = 0; i < ParticleManager.MaxParticles; i++)
                {
                    Particle2D particle = ParticleManager.Particles[i];

                    if (particle != null && particle.IsAlive)
                    {
                        game.GetBatch().Draw(particle.GetCurrentTexture(),
                                        particle.Pos,
                                        null, Palette.WithAlpha(Palette.WhiteColor, particle.CurrentAlpha), 0.0f,
                                        Vector2.Zero, particle.Scale,
                                        SpriteEffects.None, 0.0f);
                    }
                }
                game.GetBatch().End();

                if (areaTimer <= 0.0f)
                {
                    ParticleManager.ClearParticles();
                }
            }
            // The day title appears in summary status only after fadeTimer reaches 1, and not
            // while players are suspended.
            if (gameStatus == InGameStatus.SummaryStatus && fadeTimer >= 1.0f && !arePlayersSuspended)
            {
                DrawDayTitle(dt);
            }
            // The results screen draws the screen particles without updating them, then returns.
            // The HUD, phase text and splashes are not drawn that frame.
            if (isPaused)
            {
                DrawResults(dt);
                game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                for (int i = 0; i < ParticleManager.MaxParticles; i++)
                {
                    Particle2D particle = ParticleManager.Particles[i];

                    if (particle != null && particle.IsAlive)
                    {
                        game.GetBatch().Draw(particle.GetCurrentTexture(),
                                        particle.Pos,
                                        null, Palette.WithAlpha(Palette.WhiteColor, particle.CurrentAlpha), 0.0f,
                                        Vector2.Zero, particle.Scale,
                                        SpriteEffects.None, 0.0f);
                    }
                }
                game.GetBatch().End();
                return;
            }
            // The day summary follows the same pattern as the results screen: its particles are
            // drawn without an update, and the method returns early.
            if (arePlayersSuspended)
            {
                DrawDaySummary(dt);
                game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                for (int i = 0; i < ParticleManager.MaxParticles; i++)
                {
                    Particle2D particle = ParticleManager.Particles[i];

                    if (particle != null && particle.IsAlive)
                    {
                        game.GetBatch().Draw(particle.GetCurrentTexture(),
                                        particle.Pos,
                                        null, Palette.WithAlpha(Palette.WhiteColor, particle.CurrentAlpha), 0.0f,
                                        Vector2.Zero, particle.Scale,
                                        SpriteEffects.None, 0.0f);
                    }
                }
                game.GetBatch().End();
                return;
            }
            //////////////////////////////////////////////////////////////////////////
            game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            // The label sits inside the safe area, 40 px from the left and SafeTop + 60 up from
            // the bottom. For example, a target height of 720 with SafeTop 20 gives Y 640.
            if (gameStatus == InGameStatus.FightStatus && !isPaused && !arePlayersSuspended && !mIsPaused)
            {
                var barXPos = game.SafeLeft + 40;
                var barYPos = game.GetTargetHeight() - (game.SafeTop + 60);
                game.DrawLabel(LocalizedText.byx(184331979),
                                                  WaveTexture, GameAssets.TileOverlays[9], null, barXPos,
                                                  barYPos, Palette.ShadowBlack);
            }

            //////////////////////////////////////////////////////////////////////////
            if (!playerTeam.IsDead)
            {
                // The HUD and, further down, the gun info are drawn only while the team is alive.
                // The popup between them does not depend on that.
                DrawHud(dt);
            }

            //////////////////////////////////////////////////////////////////////////
            if (explosionTimer > 0.0f)
            {
                // explosionTimer counts down only while it is positive, so the popup stays up for
                // the timer's starting value in seconds.
                DrawPopup(dt);
                explosionTimer -= dt;
            }
            //////////////////////////////////////////////////////////////////////////
            if (!playerTeam.IsDead)
            {
                DrawPlayerGunInfo(dt);
            }

            ///////////////////////////////////////////////////////////////////////////
            for (int i = 0; i < ParticleManager.MaxParticles; i++)
            {
                // With SpriteSortMode.Immediate, sprites appear in call order, so these particles
                // lie over the HUD, popup and gun info drawn before them.
                Particle2D particle = ParticleManager.Particles[i];

                if (particle != null && particle.IsAlive)
                {
                    game.GetBatch().Draw(particle.GetCurrentTexture(),
                                    particle.Pos,
                                    null, Palette.WithAlpha(Palette.WhiteColor, particle.CurrentAlpha), 0.0f,
                                    Vector2.Zero, particle.Scale,
                                    SpriteEffects.None, 0.0f);
                }
            }
            //////////////////////////////////////////////////////////////////////////
            string msg;
            Vector2 textSize;

            if (gameStatus == InGameStatus.PrepareStatus)
            {
                if (messageTimer > 0.0f)
                {
                    // The message slides 70 px right and 70 px up for each second that
                    // messageTimer falls below 4, and fades as it goes. For example, messageTimer
                    // 2 gives position (440, height - 310) and alpha 0.5.
                    drawPosition.X = 300 + (4.0f - messageTimer) * 70;
                    drawPosition.Y = game.GetTargetHeight() - (170 + (4.0f - messageTimer) * 70);
                    float cc = messageTimer / 4.0f;
                    if (isWarningPhase)
                    {
                        game.GetBatch().DrawString(game.BodyFont, prepareWarning, drawPosition,
                                                                      new Color(255, 77, 22, (int) (255 * cc)));
                    }
                    else
                    {
                        game.GetBatch().DrawString(game.BodyFont, prepareMessage, drawPosition,
                                                                      new Color(66, 255, 66, (int) (255 * cc)));
                    }
                }

                // The countdown shows the truncated seconds left out of 5. For example, fadeTimer
                // 1.3 gives 3.7, shown as 3.
                msg = LocalizedText.byx(184331996) + (int) (5.0f - fadeTimer) + LocalizedText.byx(184331938);
                textSize = game.TitleFont.MeasureString(msg);
                drawPosition.X = (game.GetSceneTarget().Width - textSize.X) / 2;
                drawPosition.Y = (game.GetSceneTarget().Height - textSize.Y) / 2;
                // The text alpha follows fogRenderer.GetProgress(), scaled down over the last two
                // seconds. For example, nn 1 halves it.
                float falpha = fogRenderer.GetProgress();
                float nn = 5.0f - fadeTimer;
                if (nn < 2.0f)
                {
                    falpha = falpha * (nn / 2.0f);
                }
                game.GetBatch().DrawString(game.TitleFont, msg, drawPosition,
                                                              new Color(255, 255, 255, (int) (255 * falpha)));


                //////////////////////////////////////////////////////////////////////////
                drawPosition.X = 500;
                // The day line goes 70 px above the countdown text at a fixed X of 500, with the
                // same alpha.
                drawPosition.Y -= 70;
                msg = LocalizedText.byx(184331953) + level.CurrentDay;

                game.GetBatch().DrawString(game.TitleFont, msg, drawPosition,
                                                              new Color(255, 255, 255, (int) (255 * falpha)));
                //////////////////////////////////////////////////////////////////////////
                DrawDayHeader(dt);
            }

            if (gameStatus == InGameStatus.FightStatus)
            {
                if (fightIntroTimer > 0.0f && isIntroPlaying)
                {
                    // Above 5 the title fades in as the timer falls: 10 gives alpha 0, 7.5 gives
                    // 0.5 and 5 gives 1. Below 5 it fades out, so 2.5 gives 0.5.
                    if (fightIntroTimer >= 5.0f)
                    {
                        var falpha = 1.0f - (fightIntroTimer - 5.0f) / 5.0f;
                        game.GetBatch().DrawString(game.TitleFont, TopLeftLabel, fightTextPosition,
                                                                      new Color(255, 255, 255, (int) (255 * falpha)));
                    }
                    else
                    {
                        var falpha = fightIntroTimer / 5.0f;
                        game.GetBatch().DrawString(game.TitleFont, TopLeftLabel, fightTextPosition,
                                                                      new Color(255, 255, 255, (int) (255 * falpha)));
                    }
                }


                if (mIsShowGameLevel40EndTimer > 0.0f)
                {
                    var falpha = 1.0f;
                    // Above 6 the alpha is 1 - t/8, so 7 gives 0.125. From 6 down to 2 it stays at
                    // 1, and below 2 it is t/2, so 1 gives 0.5. The timer then counts down by dt.
                    if (mIsShowGameLevel40EndTimer > 6.0f)
                        falpha = 1.0f - mIsShowGameLevel40EndTimer/8.0f;
                    else if (mIsShowGameLevel40EndTimer < 2.0f)
                        falpha = mIsShowGameLevel40EndTimer/2.0f;

                    msg = LocalizedText.byx(184331918);

                    textSize = game.TitleFont.MeasureString(msg);
                    drawPosition.X = (game.GetSceneTarget().Width - textSize.X) / 2;
                    drawPosition.Y = 300;

                    game.GetBatch().DrawString(game.TitleFont, msg, drawPosition,
                                                 new Color(255, 255, 255, (int)(255 * falpha)));

                    mIsShowGameLevel40EndTimer -= dt;
                }

                // Uses the same alpha curve as the first end timer, but with BodyFont. HudFrame is
                // drawn 85 px left of and 30 px above the text's start, at the same alpha.
                if (mIsShowGameLevel40EndTimer_2 > 0.0f)
                {
                    var falpha = 1.0f;
                    if (mIsShowGameLevel40EndTimer_2 > 6.0f)
                        falpha = 1.0f - mIsShowGameLevel40EndTimer_2 / 8.0f;
                    else if (mIsShowGameLevel40EndTimer_2 < 2.0f)
                        falpha = mIsShowGameLevel40EndTimer_2 / 2.0f;

                    msg = LocalizedText.byx(184328549);

                    textSize = game.BodyFont.MeasureString(msg);
                    drawPosition.X = (game.GetSceneTarget().Width - textSize.X) / 2;
                    drawPosition.Y = 300;

                    game.GetBatch().DrawString(game.BodyFont, msg, drawPosition,
                                                 new Color(255, 255, 255, (int)(255 * falpha)));

                    drawPosition.X -= 85;
                    drawPosition.Y -= 30;
                    game.GetBatch().Draw(GameAssets.HudFrame, drawPosition, new Color(255, 255, 255, (int)(255 * falpha)));

                    mIsShowGameLevel40EndTimer_2 -= dt;
                }

                // Uses the same curve and layout as the second end timer, with a different
                // message.
                if (mIsShowGameLevel40EndTimer_3 > 0.0f)
                {
                    var falpha = 1.0f;
                    if (mIsShowGameLevel40EndTimer_3 > 6.0f)
                        falpha = 1.0f - mIsShowGameLevel40EndTimer_3/8.0f;
                    else if (mIsShowGameLevel40EndTimer_3 < 2.0f)
                        falpha = mIsShowGameLevel40EndTimer_3/2.0f;

                    msg = LocalizedText.byx(184328483);

                    textSize = game.BodyFont.MeasureString(msg);
                    drawPosition.X = (game.GetSceneTarget().Width - textSize.X)/2;
                    drawPosition.Y = 300;

                    game.GetBatch().DrawString(game.BodyFont, msg, drawPosition,
                                                 new Color(255, 255, 255, (int)(255 * falpha)));

                    drawPosition.X -= 85;
                    drawPosition.Y -= 30;

                    game.GetBatch().Draw(GameAssets.HudFrame, drawPosition, new Color(255, 255, 255, (int)(255 * falpha)));

                    mIsShowGameLevel40EndTimer_3 -= dt;
                }

                // Past fadeTimer 110 the message fades in over one second, stays fully visible
                // from 111 to 113, then fades out. For example, 110.5 and 113.5 both give alpha
                // 0.5.
                if (fadeTimer > 110.0f)
                {
                    var falpha = 1.0f;

                    if (fadeTimer < 111.0f)
                    {
                        falpha = fadeTimer - 110.0f;
                    }
                    else if (fadeTimer > 113.0f)
                    {
                        falpha = 1.0f - (fadeTimer - 113.0f);
                    }

                    msg = LocalizedText.byx(184328681);
                    textSize = game.TitleFont.MeasureString(msg);
                    drawPosition.X = (game.GetSceneTarget().Width - textSize.X) / 2;
                    drawPosition.Y = HeaderLine;

                    game.GetBatch().DrawString(game.TitleFont, msg, drawPosition,
                                                 new Color(255, 255, 255, (int)(255 * falpha)));
                }


                if (isCountdownEnding && !isIntroPlaying)
                {
                    if (fadeTimer < 2.0f)
                    {
                        headerPosition2 = HudOffset;
                    }
                    else if (fadeTimer > 8.0f)
                    {
                        // After fadeTimer 8 the header slides from HudOffset.X toward
                        // game.GetTargetWidth() over two seconds. At fadeTimer 9 it is halfway.
                        headerPosition2.X = MathHelper.Lerp(HudOffset.X,
                                                             game.GetTargetWidth(),
                                                             (fadeTimer - 8.0f)/2);
                    }
                    else
                    {
                        headerPosition2 = HudOffset;
                    }
                }
                else
                {
                    headerPosition2 = HudOffset;
                }
                if (!isIntroPlaying)
                {
                    // DrawCountdownHeader is skipped while the intro plays. When it runs, it sets
                    // headerPosition2 again from the target size and safe area.
                    DrawCountdownHeader(dt);
                }
            }
            if (gameStatus == InGameStatus.BuildStatus)
            {
                // In build status the day header is drawn with its build fade-in, followed by the
                // HUD overload that takes no dt.
                DrawDayHeader(dt);
                DrawHud();
                // A build menu is drawn for each player slot that is non-null and has
                // IsShowBuildMenu set.
                for (int i = 0; i < Team.Players.Count; i++)
                {
                    if (Team.Players[i] != null && Team.Players[i].IsShowBuildMenu)
                    {
                        DrawBuildMenu(playerTeam.Players[i], dt);
                    }
                }
            }
            //////////////////////////////////////////////////////////////////////////
            if (hudBuilt)
            {
                // The footer is drawn only once hudBuilt is set, inside the same batch as the HUD.
                DrawFooter();
            }
            // Closes the main 2D batch. The early returns above all happen while no batch is open,
            // so Begin and End stay paired.
            game.GetBatch().End();

            //////////////////////////////////////////////////////////////////////////

            int sum = Splashes.Length;
            // With a zero origin, each splash rotates and scales about its top-left corner.
            var ori = new Vector2(0.0f, 0.0f);
            game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            var color = Color.White;
            for (var i = 0; i < sum; ++i)
            {
                if (Splashes[i].IsAlive)
                {
                    // Opacity falls from 180 as SplashTime grows toward 1. For example, SplashTime
                    // 0.25 gives 135. The scale is multiplied by SniperGunTime, the same field
                    // that stretches the sky model.
                    color.A = (byte) (180*(1.0f - Splashes[i].SplashTime/1.0f));

                    game.GetBatch().Draw(Splashes[i].SplashTexture,
                                    Splashes[i].SplashPosition, null, color, Splashes[i].SplashRotation, ori,
                                    SniperGunTime * Splashes[i].SplashScale, SpriteEffects.None, 0);
                }
            }
            game.GetBatch().End();
        }

        /// <summary>
        /// Draws the day number, the remaining seconds, the spinning gear sprites and the frame
        /// textures, all anchored to headerPosition2. It overwrites headerPosition2 and
        /// drawPosition, which Draw also uses.
        /// </summary>
        private void DrawDayHeader(float dt)
        {
            // Anchored from the bottom right: 360 + game.SafeLeft in from the right and
            // 74 + game.SafeTop up from the bottom.
            headerPosition2.X = game.GetTargetWidth() - (360 + game.SafeLeft);
            headerPosition2.Y = game.GetTargetHeight() - (74 + game.SafeTop);
            drawPosition = headerPosition2;
            drawPosition.X -= 0;
            drawPosition.Y -= 0;
            // Statuses other than build and prepare keep full opacity.
            var alpha = 1.0f;
            if (gameStatus == InGameStatus.BuildStatus)
            {
                // Fades in over the first four seconds of the build and out over the first four of
                // preparation, clamped to 0..1. For example, fadeTimer 2 gives 0.5 either way.
                alpha = fadeTimer/4.0f;
            }
            else if (gameStatus == InGameStatus.PrepareStatus)
            {
                alpha = 1.0f - fadeTimer/4.0f;
            }
            if (alpha > 1.0f) alpha = 1.0f;
            if (alpha < 0.0f) alpha = 0.0f;
            var aa = Palette.WithAlpha(Color.White, alpha);
            var aaRed = Palette.WithAlpha(Color.Pink, alpha);

            drawPosition.X -= 86;
            drawPosition.Y -= 10;
            game.GetBatch().Draw(DropTexture, drawPosition,
                               aa);
            drawPosition.X = headerPosition2.X + 80;
            drawPosition.Y = headerPosition2.Y - 5;
            game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184331822) + level.CurrentDay, drawPosition, aa);
            drawPosition.X = headerPosition2.X + 65;
            drawPosition.Y = headerPosition2.Y + 15;
            // The remaining time is shown in pink as countdownTotal minus fadeTimer, truncated.
            // For example, 30 - 12.6 gives 17.
            game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184328695) + (int)(countdownTotal - fadeTimer), drawPosition, aaRed);

            // gearAngle advances on every call. DrawCountdownHeader advances the same field, so
            // the gears keep turning across both headers. Both rotated sprites pivot on
            // TileRenderSize and differ only in scale (1.1 and 1.0).
            gearAngle += dt*gearSpeed;
            drawPosition.X = headerPosition2.X + PortraitTexture.Width + 15;
            drawPosition.Y = headerPosition2.Y + 20;

            game.GetBatch().Draw(MarkerShadowTexture, drawPosition, null, aa,
                                         gearAngle,
                                         TileRenderSize, 1.1f, SpriteEffects.None, 0);
            drawPosition.X = headerPosition2.X + PortraitTexture.Width - 17;
            drawPosition.Y = headerPosition2.Y - 10;
            game.GetBatch().Draw(MarkerTexture, drawPosition, aa);
            drawPosition.X = headerPosition2.X - 25;
            drawPosition.Y = headerPosition2.Y + 20;
            game.GetBatch().Draw(SlotTexture, drawPosition, null, aa,
                                         gearAngle,
                                         TileRenderSize, 1.0f, SpriteEffects.None, 0);

            drawPosition.X = headerPosition2.X - 42;
            drawPosition.Y = headerPosition2.Y + 3;
            game.GetBatch().Draw(SlotHighlightTexture, drawPosition, aa);
        }

        /// <summary>
        /// Draws the night countdown header from the same bottom-right anchor as DrawDayHeader. It
        /// adds the portrait bar with a moving frame and a centred title, and it overwrites
        /// headerPosition2, drawPosition and gearAngle.
        /// </summary>
        private void DrawCountdownHeader(float dt)
        {
            headerPosition2.X = game.GetTargetWidth() - (360 + game.SafeLeft);
            headerPosition2.Y = game.GetTargetHeight() - (74 + game.SafeTop);
            drawPosition = headerPosition2;
            drawPosition.X -= 86;
            drawPosition.Y -= 10;

            // Fades in over the first four seconds: fadeTimer 1 gives 0.25. Only the upper bound
            // is clamped here.
            var alpha = fadeTimer/4.0f;

            if (alpha > 1.0f) alpha = 1.0f;
            var aa = Palette.WithAlpha(Color.White, alpha);
            var aaRed = Palette.WithAlpha(Color.Pink, alpha);


            game.GetBatch().Draw(DropTexture, drawPosition,
                               aa);
            game.GetBatch().Draw(PortraitTexture, headerPosition2,
                               aa);
            // While the countdown is not ending and fadeTimer is below nightDuration + 4, the
            // frame moves along the portrait in proportion to elapsed time. For example,
            // nightDuration 60 and fadeTimer 15 put it a quarter of the way along, with 45 shown.
            // Past nightDuration the frame goes beyond the portrait width and the number turns
            // negative, so fadeTimer 62 shows -2.
            if (!isCountdownEnding && nightDuration > (fadeTimer - 4.0f))
            {
                drawPosition.X = headerPosition2.X + PortraitTexture.Width * (fadeTimer / nightDuration);
                drawPosition.Y = headerPosition2.Y;
                game.GetBatch().Draw(PortraitFrameTexture, drawPosition,
                               aa);
                drawPosition.X = headerPosition2.X + 80;
                drawPosition.Y = headerPosition2.Y + 25;
                game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184328695) + (int)(nightDuration - fadeTimer), drawPosition, aaRed);
            }
            else
            {
                drawPosition.X = headerPosition2.X + 80;
                drawPosition.Y = headerPosition2.Y + 25;
                // Once the countdown is ending, or the four extra seconds have passed, a fixed
                // localized label replaces the number.
                game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184328643), drawPosition, aaRed);
            }

            gearAngle += dt*gearSpeed;
            drawPosition.X = headerPosition2.X - 32;
            drawPosition.Y = headerPosition2.Y + 26;

            game.GetBatch().Draw(MarkerShadowTexture, drawPosition, null, aa,
                                         gearAngle,
                                         TileRenderSize, 1.1f, SpriteEffects.None, 0);
            drawPosition.X = headerPosition2.X - 64;
            drawPosition.Y = headerPosition2.Y - 5;
            game.GetBatch().Draw(MarkerTexture, drawPosition, aa);
            drawPosition.X = headerPosition2.X + PortraitTexture.Width + 32;
            drawPosition.Y = headerPosition2.Y + 24;
            game.GetBatch().Draw(SlotTexture, drawPosition, null, aa,
                                         gearAngle,
                                         TileRenderSize, 1.0f, SpriteEffects.None, 0);

            drawPosition.X = headerPosition2.X + PortraitTexture.Width + 16;
            drawPosition.Y = headerPosition2.Y + 11;
            game.GetBatch().Draw(SlotHighlightTexture, drawPosition, aa);
            // labelSize.X is used as the width of labelText, which centres the title within a 220
            // px span. For example, a width of 100 offsets it by 60.
            drawPosition.X = headerPosition2.X + (220 - labelSize.X) / 2;
            drawPosition.Y = headerPosition2.Y - 45;
            game.GetBatch().DrawString(game.TitleFont, labelText, drawPosition, aa);
        }
        /// <summary>
        /// Stores a message, an X offset and a 3-second timer under the player's index. playerIndex
        /// must be valid for all three arrays, and a later call for the same player overwrites the
        /// earlier message and restarts the timer.
        /// </summary>
        public void ShowPlayerDisplayText(int playerIndex, string txt, float xOffset)
        {
            messageOffsetsX[playerIndex] = xOffset;
            messageTimers[playerIndex] = 3.0f;
            messages[playerIndex] = txt;
        }
    }
}
