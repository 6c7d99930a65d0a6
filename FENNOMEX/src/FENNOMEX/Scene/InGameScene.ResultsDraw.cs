/*
 * Draws the level-results screen and the in-game stats panel, gauges and footer with MonoGame's
 * SpriteBatch. DrawResults opens and closes its own batches: tiles and frame in the first, then
 * backgroundLayer draws between batches, then a second batch holds a framed summary with player
 * slots and five counters (days, kills, cash, brains, total score). Those counters roll up toward
 * level totals on a staggered schedule driven by the falling resultsTimer. The gauges, stats panel
 * and footer issue draws without calling Begin, so the caller must already have a batch begun. All
 * methods reuse the scene's scratch rectangles and vectors (FaceRect, BarRect, DestRect,
 * drawPosition, TooltipPosition, MessageTextSize), so a value left in one holds only until the
 * next method rewrites it.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RendaTro;
using RendaTro.GameModel;
using RendaTro.Engine2D.ParticleEngine;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : Screen2
    {
        #region Update

        /// <summary>
        /// Draws one frame of the results screen and advances its animation state by pElapsedTime.
        /// That state is sceneTimer, resultsTimer, the displayed counters, KillTickTimer,
        /// CashTickTimer, wobblePhase and the particles, all kept in fields so the roll-up
        /// continues across calls.
        /// </summary>
        private void DrawResults(float pElapsedTime)
        {
            game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            // sceneTimer only grows here, so it measures how long this screen has been drawn.
            sceneTimer += pElapsedTime;

            // Fades from 1 toward a floor of 0.2 over ten seconds. For example, sceneTimer 5 gives
            // 0.5, and 9 gives 0.1, which is lifted to 0.2.
            float transparency = 1f - (sceneTimer / 10f);

            transparency = transparency < 0.2f ? 0.2f : transparency;

            // A full-screen fill with Palette.BlackColor, drawn first so the tiles and frame that
            // follow sit on top of it.
            game.GetBatch().Draw(game.WhiteTexture, new Rectangle(0, 0, game.GetTargetWidth(), game.GetTargetHeight()), Palette.BlackColor);

            // FaceRect serves here as a 64×64 source rectangle on the top row of
            // GameAssets.PickupBomb. Its X is picked per tile below.
            FaceRect.Y = 0;
            FaceRect.Width = 64;
            FaceRect.Height = 64;
            // Draws 40 scattered tiles. tileIndices, tilePositions, tileScales and tileRotations
            // are read in parallel and each needs at least 40 entries.
            for (int tileIndex = 0; tileIndex < 40; tileIndex++)
            {
                // A tile index n selects the frame starting at pixel n*64. For example, index 3
                // reads columns 192 to 255.
                FaceRect.X = tileIndices[tileIndex] * 64;
                game.GetBatch().Draw(GameAssets.PickupBomb, tilePositions[tileIndex], FaceRect, Palette.WhiteGhost, tileScales[tileIndex], Vector2.Zero, tileRotations[tileIndex], SpriteEffects.None, 0f);
            }

            // The HUD frame is stretched to four times its texture size and shifted 33 px up and
            // left of the screen origin.
            FaceRect.X = -33;
            FaceRect.Y = -33;
            FaceRect.Width = GameAssets.HudFrame.Width * 4;
            FaceRect.Height = GameAssets.HudFrame.Height * 4;
            game.GetBatch().Draw(GameAssets.HudFrame, FaceRect, Palette.WhiteGhost);

            // The first batch is closed before backgroundLayer.Draw gets the sprite batch. The
            // background layer therefore runs between the two batches, after the tiles and the
            // frame.
            game.GetBatch().End();

            // Gets the batch while no Begin is active, so backgroundLayer can open and close its
            // own batch with its own settings.
            backgroundLayer.Draw(pElapsedTime, game.GetBatch());

            // Starts the header text 130 px right of and 40 px above BasePosition. It then moves
            // down 30 px before TopRightLabel is drawn.
            drawPosition = BasePosition;
            drawPosition.X += 130;
            drawPosition.Y -= 40;

            // resultsTimer falls each frame (see the end of this method), so this factor rises. At
            // resultsTimer 8 it is 0, at 4 it is 0.5, at 0 it is 1, and at -4 it is 1.5. Every
            // ClampAlpha fade on this screen is driven by it.
            float lScaleSq = 1f - resultsTimer / 8f;

            Color shadow = Palette.ClampAlpha(Color.Black, lScaleSq, 0f, .5f);
            Color lBorder = Palette.ClampAlpha(Color.White, lScaleSq, 0f, .50f);
            Color lFinalOverlayColor = Palette.ClampAlpha(Color.White, lScaleSq, 0, 1f);

            elapsedTime += pElapsedTime;

            // Draw score summary box

            game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

                // The summary panel is three pieces that meet edge to edge. The left cap spans
                // 162–230, the badge 230–1020 and the right cap 1020–1088, all 451 px tall from Y
                // 139.
                DestRect.X = 230;
                DestRect.Y = 139;
                DestRect.Width = 790;
                DestRect.Height = 451;
                game.GetBatch().Draw(GameAssets.HudBadge, DestRect, lFinalOverlayColor);

                DestRect.X = 162;
                DestRect.Y = 139;
                DestRect.Width = 68;
                DestRect.Height = 451;
                game.GetBatch().Draw(GameAssets.HudMeter, DestRect, lFinalOverlayColor);

                DestRect.X = 1020;
                DestRect.Y = 139;
                DestRect.Width = 68;
                DestRect.Height = 451;
                // The right cap reuses the left-cap texture mirrored, so the two ends match.
                game.GetBatch().Draw(GameAssets.HudMeter, DestRect, null, lFinalOverlayColor, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);

                shadow = Palette.ClampAlpha(Color.Black, lScaleSq, 0f, .50f);
                Color lScoreBoxTopColor = Palette.ClampAlpha(new Color(44, 44, 44), lScaleSq, 0, 0.8f);

                shadow = Palette.ClampAlpha(Color.Black, lScaleSq, 0f, .50f);
                drawPosition.Y += 30;
                game.GetBatch().DrawString(game.BodyFont, TopRightLabel, drawPosition, Color.White);

                int lScoreStarIndex = 0;
                // Draw star ranking
                BarRect.Y = (int)drawPosition.Y + 5;
                BarRect.Width = 32;
                BarRect.Height = 32;
                // Draws two rows of five 32 px stars at 35 px steps. The left row runs rightward
                // from drawPosition.X-200. The right row runs leftward from drawPosition.X+650
                // with reversed texture order, so the two rows mirror each other. rankTextures
                // needs at least five entries.
                for (lScoreStarIndex = 0; lScoreStarIndex < 5; lScoreStarIndex++)
                {
                    BarRect.X = (int)drawPosition.X - 200 + lScoreStarIndex * 35;
                    game.GetBatch().Draw(rankTextures[lScoreStarIndex], BarRect, Color.DarkGray);

                    BarRect.X = (int)drawPosition.X + 650 - lScoreStarIndex * 35;
                    game.GetBatch().Draw(rankTextures[(5 - 1) - lScoreStarIndex], BarRect, Color.DarkGray);
                }

                int lX = (int)BasePosition.X - 80;

                BarRect.X = (int)BasePosition.X - 100;
                BarRect.Y = (int)BasePosition.Y + 50;
                BarRect.Width = 960 - 20;
                BarRect.Height = 420;

                BarRect.X = lX - 20;
                BarRect.Y = (int)BasePosition.Y + 70;
                BarRect.Width = 960 - 20;
                BarRect.Height = 55;

                Color lContinueOverlayColor = Palette.ClampAlpha(Color.White, lScaleSq, 0, 1f);
                Color lScoreTextShadowColor = Palette.ClampAlpha(Color.Black, lScaleSq, 0, .50f);

                drawPosition.X = BottomLeftPosition.X;
                drawPosition.Y += 47;

                game.GetBatch().DrawString(game.TitleFont, BottomLeftLabel, drawPosition, lContinueOverlayColor);

                // lX sits 80 px left of BasePosition.X and anchors every column below: player
                // slots, stat bars and the score bar.
                drawPosition.X = lX + 10;
                drawPosition.Y = BasePosition.Y + 110;

                game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184328847), drawPosition, lContinueOverlayColor);

                // Four player slots, 160 px apart, starting at lX+160. This loop only paints the
                // slot backgrounds. Contents are drawn in the next loop so they sit on top.
                for (int playerIndex = 0; playerIndex < 4; playerIndex++)
                {
                    BarRect.X = lX + 160 + playerIndex * 160;
                    BarRect.Y = (int)drawPosition.Y - 15;
                    BarRect.Width = 150;
                    BarRect.Height = 75;

                    // The dark backing is 5 px larger than the coloured slot on every side (X -5,
                    // width +10, Y -5, height +10), which gives it a 5 px border.
                    FaceRect.X = lX + 155 + playerIndex * 160;
                    FaceRect.Y = (int)drawPosition.Y - 20;
                    FaceRect.Width = 160;
                    FaceRect.Height = 85;

                    // Each slot is tinted with Palette.TeamColorsFaded[playerIndex], so
                    // Palette.TeamColorsFaded needs at least four entries.
                    Color lStarScoreOverlayColor = Palette.ClampAlpha(Palette.TeamColorsFaded[playerIndex], lScaleSq, 0, .50f);

                    game.GetBatch().Draw(game.WhiteTexture, FaceRect, lScoreTextShadowColor);
                    game.GetBatch().Draw(game.WhiteTexture, BarRect, lStarScoreOverlayColor);
                }
                for (int playerIndex = 0; playerIndex < 4; playerIndex++)
                {
                    // Slots with a player show three character die sprites. Slots past
                    // Players.Count show a text label instead. A null player leaves the slot
                    // empty.
                    if (playerIndex < playerTeam.Players.Count)
                    {
                        Player player = playerTeam.Players[playerIndex];

                        if (player != null)
                        {
                            // MessageTextSize serves here as a sprite position. The three sprites
                            // are offset by (+50, +5) and then (-15, -15), and use rotations 0.2,
                            // 0.4 and 0.1 rad at scale 1.3.
                            MessageTextSize.X = lX + 155 + playerIndex * 160;
                            MessageTextSize.Y = (int)drawPosition.Y - 2;

                            game.GetBatch().Draw(playerTeam.Players[playerIndex].CharacterType.SpriteDie1, MessageTextSize, null, lContinueOverlayColor, 0.2f, Vector2.Zero, 1.3f, SpriteEffects.None, 0);

                            MessageTextSize.X += 50;
                            MessageTextSize.Y += 5;

                            game.GetBatch().Draw(playerTeam.Players[playerIndex].CharacterType.SpriteDie2, MessageTextSize, null, lContinueOverlayColor, 0.4f, Vector2.Zero, 1.3f, SpriteEffects.None, 0);

                            MessageTextSize.X -= 15;
                            MessageTextSize.Y -= 15;

                            game.GetBatch().Draw(playerTeam.Players[playerIndex].CharacterType.SpriteDie3, MessageTextSize, null, lContinueOverlayColor, 0.1f, Vector2.Zero, 1.3f, SpriteEffects.None, 0);
                        }
                    }
                    else
                    {
                        MessageTextSize.X = lX + 165 + playerIndex * 160;
                        MessageTextSize.Y = (int)drawPosition.Y + 10;

                        Color lOverlayColor = lContinueOverlayColor;

                        // Caps the empty-slot label's alpha at 175 so it stays dimmer than
                        // occupied slots even at full fade-in.
                        if (lOverlayColor.A > 175)
                            lOverlayColor.A = 175;

                        game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184328867), MessageTextSize, lOverlayColor);
                    }
                }

                #region ZombieMission

                lContinueOverlayColor = Color.Black;
                lContinueOverlayColor = Palette.ClampAlpha(lContinueOverlayColor, lScaleSq, 0, 0.5f);
                lScoreTextShadowColor = Palette.ClampAlpha(lContinueOverlayColor, lScaleSq, 0, 0.7f);
                Color lScoreBarOverlayColor = Palette.ClampAlpha(Color.Gold, lScaleSq, 0, 1);
                Color lBarShadowColor = Palette.ClampAlpha(Color.White, lScaleSq, 0, 1f);

                // Each stat row is a 625 px label bar at lX+20 joined to a 210 px value bar at
                // lX+645, 835 px wide in all. Rows sit at BasePosition.Y +180, +213, +247 and
                // +283, and the final score bar at +330.
                BarRect.X = lX + 20;
                BarRect.Y = (int)BasePosition.Y + 180;
                BarRect.Width = 625;
                BarRect.Height = 30;
                game.GetBatch().Draw(game.WhiteTexture, BarRect, lContinueOverlayColor);

                BarRect.X = lX + 645;
                BarRect.Y = (int)BasePosition.Y + 180;
                BarRect.Width = 210;
                BarRect.Height = 30;
                game.GetBatch().Draw(game.WhiteTexture, BarRect, lScoreTextShadowColor);

                drawPosition.X = BasePosition.X - 10;
                drawPosition.Y = BasePosition.Y + 140;

                // Values are drawn at BasePosition.X+450. The label text starts at
                // BasePosition.X-10 and moves 30 px right below.
                TooltipPosition.X = BasePosition.X + 450;
                TooltipPosition.Y = BasePosition.Y + 140;

                lFinalOverlayColor = Palette.WithAlpha(Color.Gold, 1);

                MessageTextSize = drawPosition;
                MessageTextSize.X -= 80;

                // The 25×25 row icon is placed 40 px left of the label start, at
                // BasePosition.X-50. Its Y is moved with each row below.
                FaceRect.X = (int)drawPosition.X - 40;
                FaceRect.Y = (int)drawPosition.Y + 5;
                FaceRect.Width = 25;
                FaceRect.Height = 25;

                // The clamp applies only to the colours built after this point. Earlier colours
                // may pass an alpha factor above 1 to Palette.WithAlpha.
                if (lScaleSq > 1)
                    lScaleSq = 1;

                Color lOverlayColor2 = Palette.WithAlpha(Color.White, lScaleSq);
                Color lShadowColor2 = Palette.WithAlpha(Color.Gold, lScaleSq);
                
	            // Each counter starts rolling once resultsTimer drops below its own threshold, so
	            // the rows fill in turn. The thresholds are days <2, kills <0, cash <-2, brains
	            // <-3 and score <-5 seconds.
	            if (resultsTimer < 2f && displayedDays < level.CurrentDay - 1)
	            {
	                // Each frame adds 5% of CurrentDay rather than of the CurrentDay-1 target. For
	                // example, CurrentDay 11 gives a target of 10 and a step of 0.55: after 18
	                // frames the value is 9.9, and the 19th frame overshoots to 10.45, which the
	                // clamp below pulls back to 10.
	                displayedDays += level.CurrentDay * 0.05f;
	                KillTickTimer -= pElapsedTime;
	
	                // KillTickTimer is shared by all five counters. While several roll in the same
	                // frame, each one subtracts pElapsedTime, so the 0.3 s tick sound comes
	                // faster.
	                if (KillTickTimer <= 0)
	                {
	                    SoundPlayer.PlaySfx(SfxType.ScoreRollingByMissionStar);
	                    KillTickTimer = 0.3f;
	                }
	                
	            }
	            // On the frame a counter overshoots, it is set exactly to its target and the stop
	            // sound plays. After that the value equals the target and neither branch runs
	            // again. A target of 0 never rolls or plays the stop sound.
	            if (displayedDays > level.CurrentDay - 1)
	            {
	                displayedDays = level.CurrentDay - 1;
                    SoundPlayer.PlaySfx(SfxType.ScoreRollingByStopped);
	            }
	
                // Puts the days row text at BasePosition.Y+175, inside the first bar at +180, with
                // the icon and value moved by the same 35 px.
                drawPosition.X += 30;
                drawPosition.Y += 35;
                TooltipPosition.Y += 35;
                FaceRect.Y += 35;

                game.GetBatch().Draw(HudTexture, FaceRect, lOverlayColor2);
      
                game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184328859), drawPosition, lOverlayColor2);
                game.GetBatch().DrawString(game.BodyFont, ((int)displayedDays).ToString(), TooltipPosition, lScoreBarOverlayColor);

                // Draw "hit" zombies
                shadow = Color.Gray;
                shadow = Palette.ClampAlpha(shadow, lScaleSq, 0, 0.5f);
                Color lGrayShadowColor = Palette.ClampAlpha(shadow, lScaleSq, 0, 0.7f);

                BarRect.X = lX + 20;
                BarRect.Y = (int)BasePosition.Y + 213;
                BarRect.Width = 625;
                BarRect.Height = 30;
                game.GetBatch().Draw(game.WhiteTexture, BarRect, shadow);

                BarRect.X = lX + 645;
                BarRect.Y = (int)BasePosition.Y + 213;
                BarRect.Width = 210;
                BarRect.Height = 30;
                game.GetBatch().Draw(game.WhiteTexture, BarRect, lGrayShadowColor);

                drawPosition.Y = BasePosition.Y + 205;
                TooltipPosition.Y = BasePosition.Y + 205;

	            // The kills counter rolls the same way, 5% of KilledEnemiesTotal per frame, so it
	            // reaches its target after about 20 frames once resultsTimer goes below 0.
	            if (resultsTimer < 0f && displayedKills < level.KilledEnemiesTotal)
	            {
	                displayedKills += level.KilledEnemiesTotal * 0.05f;
	                KillTickTimer -= pElapsedTime;
	
	                if (KillTickTimer <= 0)
	                {
                        SoundPlayer.PlaySfx(SfxType.ScoreRollingByMissionStar);
	                    KillTickTimer = 0.3f;
	                }
	            }
	            if (displayedKills > level.KilledEnemiesTotal)
	            {
                    SoundPlayer.PlaySfx(SfxType.ScoreRollingByStopped);

	                displayedKills = level.KilledEnemiesTotal;	
	            }

	            drawPosition.Y += 5;
                TooltipPosition.Y += 5;

	            MessageTextSize = drawPosition;
	            MessageTextSize.X -= 80;
	            // FaceRect keeps the X set for the days row, so all row icons share one column.
	            // Only Y follows each row.
	            FaceRect.Y = (int)MessageTextSize.Y + 5;
	
	
                game.GetBatch().Draw(CashIconTexture, FaceRect, lBarShadowColor);

                game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184329568), drawPosition, lBarShadowColor);
                game.GetBatch().DrawString(game.BodyFont, ((int)displayedKills).ToString(), TooltipPosition, lScoreBarOverlayColor);

                lContinueOverlayColor = Palette.BlackColor;
                lContinueOverlayColor = Palette.ClampAlpha(lContinueOverlayColor, lScaleSq, 0, 0.5f);
                lScoreTextShadowColor = Palette.ClampAlpha(lContinueOverlayColor, lScaleSq, 0, 0.7f);

                BarRect.X = lX + 20;
                BarRect.Y = (int)BasePosition.Y + 247;
                BarRect.Width = 625;
                BarRect.Height = 30;
                game.GetBatch().Draw(game.WhiteTexture, BarRect, lContinueOverlayColor);

                BarRect.X = lX + 645;
                BarRect.Y = (int)BasePosition.Y + 247;
                BarRect.Width = 210;
                BarRect.Height = 30;
                game.GetBatch().Draw(game.WhiteTexture, BarRect, lScoreTextShadowColor);

                drawPosition.Y = BasePosition.Y + 270;
                TooltipPosition.Y = BasePosition.Y + 270;

                // Cash rolls after resultsTimer goes below -2, using 5% of CashCollectedTotal per
                // frame and the same shared tick timer.
                if (resultsTimer < -2f && displayedCash < level.CashCollectedTotal)
                {
                    displayedCash += level.CashCollectedTotal * 0.05f;
                    KillTickTimer -= pElapsedTime;

                    if (KillTickTimer <= 0)
                    {
                        SoundPlayer.PlaySfx(SfxType.ScoreRollingByMissionStar);
                        KillTickTimer = 0.3f;
                    }
                }

                if (displayedCash > level.CashCollectedTotal)
                {
                    displayedCash = level.CashCollectedTotal;
                    SoundPlayer.PlaySfx(SfxType.ScoreRollingByStopped);
                }

                // The cash text lands at BasePosition.Y+245, aligned with the bar at +247.
                drawPosition.Y -= 25;
                TooltipPosition.Y -= 25;

                MessageTextSize = drawPosition;
                MessageTextSize.X -= 80;
                FaceRect.Y = (int)MessageTextSize.Y ;

                game.GetBatch().Draw(mCashBarT2D, FaceRect, lBarShadowColor);

                game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184329547), drawPosition, lBarShadowColor);
                game.GetBatch().DrawString(game.BodyFont, ((int)displayedCash).ToString(), TooltipPosition, lScoreBarOverlayColor);

                BarRect.X = lX + 20;
                BarRect.Y = (int)BasePosition.Y + 283;
                BarRect.Width = 625;
                BarRect.Height = 30;

                lFinalOverlayColor = Palette.WithAlpha(Color.Gold, 1);

                game.GetBatch().Draw(game.WhiteTexture, BarRect, shadow);

                BarRect.X = lX + 645;
                BarRect.Y = (int)BasePosition.Y + 283;
                BarRect.Width = 210;
                BarRect.Height = 30;
                game.GetBatch().Draw(game.WhiteTexture, BarRect, lGrayShadowColor);

                drawPosition.Y = BasePosition.Y + 335;
                TooltipPosition.Y = BasePosition.Y + 335;

                // Brains rolls after resultsTimer goes below -3. Its text lands at
                // BasePosition.Y+280 after the 55 px lift below, matching the bar at +283.
                if (resultsTimer < -3f  && displayedBrains < level.BrainsCollectedTotal)
                {
                    displayedBrains += level.BrainsCollectedTotal * 0.05f;
                    KillTickTimer -= pElapsedTime;

                    if (KillTickTimer <= 0)
                    {
                        SoundPlayer.PlaySfx(SfxType.ScoreRollingByMissionStar);
                        KillTickTimer = 0.3f;
                    }
                }
                if (displayedBrains > level.BrainsCollectedTotal)
                {
                    displayedBrains = level.BrainsCollectedTotal;
                    SoundPlayer.PlaySfx(SfxType.ScoreRollingByStopped);
                }

                drawPosition.Y -= 55;
                TooltipPosition.Y -= 55;

                MessageTextSize = drawPosition;
                MessageTextSize.X -= 80;
                FaceRect.Y = (int)MessageTextSize.Y;

                game.GetBatch().Draw(mBrainsBarT2D, FaceRect, lBarShadowColor);

                game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184329556), drawPosition, lBarShadowColor);
                game.GetBatch().DrawString(game.BodyFont, ((int)displayedBrains).ToString(), TooltipPosition, lScoreBarOverlayColor);
                
                lFinalOverlayColor = Color.Gold;
                Color lFinalOverlayShaded = Color.Orange;
                float time = (float)Math.Sin(wobblePhase);
                // wobblePhase advances at 20 radians per second. It is a field, so the phase
                // carries over between frames.
                wobblePhase += pElapsedTime * 20f;

                lFinalOverlayColor = lFinalOverlayShaded;
                lFinalOverlayColor = Palette.ClampAlpha(Color.Orange, lScaleSq, 0, .50f);

                // The total-score bar spans the full 835 px of the stat rows and is 70 px tall.
                // Its alpha fade is capped at 0.5.
                BarRect.X = lX + 20;
                BarRect.Y = (int)BasePosition.Y + 330;
                BarRect.Width = 835;
                BarRect.Height = 70;
                game.GetBatch().Draw(game.WhiteTexture, BarRect, lFinalOverlayColor);

                // The total is recomputed from level.CalculateTotalScore with the current player
                // count each time it is checked. The roll, the clamp and the particle test all
                // compare against that value.
                if (resultsTimer < -5f && displayedScore < level.CalculateTotalScore(playerTeam.Players.Count))
                {
                    displayedScore += level.CalculateTotalScore(playerTeam.Players.Count) * 0.05f;
                    KillTickTimer -= pElapsedTime;

                    if (KillTickTimer <= 0)
                    {
                        SoundPlayer.PlaySfx(SfxType.ScoreRollingByMissionStar);
                        KillTickTimer = 0.3f;
                    }

                }

                if (displayedScore > level.CalculateTotalScore(playerTeam.Players.Count))
                {
                    displayedScore = level.CalculateTotalScore(playerTeam.Players.Count);
                    SoundPlayer.PlaySfx(SfxType.ScoreRollingByStopped);
                }

                TooltipPosition.X = BasePosition.X + 600;
                TooltipPosition.Y = BasePosition.Y + 340;
                drawPosition.Y = (int)BasePosition.Y + 340;

                // Sets BarRect back to the score bar because the particle spawn after the region
                // reads BarRect for its area.
                BarRect.X = lX + 20;
                BarRect.Y = (int)BasePosition.Y + 330;
                BarRect.Width = 835;
                BarRect.Height = 70;
                game.GetBatch().DrawString(game.TitleFont, LocalizedText.byx(184328810), drawPosition, lScoreBarOverlayColor);

                // Moving the value 150 px left puts it at BasePosition.X+450, the same column as
                // the other rows' values.
                TooltipPosition.X -= 150;
                game.GetBatch().DrawString(game.TitleFont, ((int)displayedScore).ToString(), TooltipPosition, lScoreBarOverlayColor);

            #endregion ZombieMission

            // Once the score has finished rolling, about one frame in three spawns a particle,
            // since Rand.Next(0, 3) yields 0, 1 or 2. Each particle appears within the score bar
            // or up to 30 px above it and drifts sideways and upward.
            if (displayedScore >= level.CalculateTotalScore(playerTeam.Players.Count)
                && GameUtilities.Rand.Next(0, 3) == 0)
            {
                ParticleManager.AddParticle(
                    new Vector2(GameUtilities.RandomFloat(BarRect.X,
                                BarRect.Right),
                                GameUtilities.RandomFloat(BarRect.Top - 30, BarRect.Bottom)),
                                new Vector2(GameUtilities.RandomFloat(-1, 1),
                                GameUtilities.RandomFloat(0f, -1)), LaneTexture, 2, null, 1f, 0.5f, 0.1f, GameUtilities.RandomFloat(0.5f, 2));
            }

            // Particles are updated even on frames when none is spawned, so existing ones keep
            // moving after the roll finishes.
            ParticleManager.Update(pElapsedTime);


            CashTickTimer -= pElapsedTime;

            // Plays a random sound every 4 seconds for as long as the results screen is drawn.
            if (CashTickTimer <= 0)
            {
                SoundPlayer.PlayRandomSfx();
                CashTickTimer = 4f;
            }

            // resultsTimer is decreased only after every threshold check, so the counters see the
            // new value on the next frame. Its falling value also drives the rising lScaleSq fade.
            resultsTimer -= pElapsedTime;

            // The two labels sit 400 px apart, at X 270 and 670, 55 px above the bottom safe
            // margin.
            if (showButtons)
            {
                game.DrawLabel(LocalizedText.byx(184329532), FrameTexture2, GameAssets.TileOverlays[10], GameAssets.TileOverlays[5], 670, game.GetTargetHeight() - (game.SafeTop + 55), Palette.ShadowDeep);
                game.DrawLabel(LocalizedText.byx(184329474), WaveTexture, GameAssets.TileOverlays[9], GameAssets.TileOverlays[8], 270, game.GetTargetHeight() - (game.SafeTop + 55), Palette.ShadowDeep);
            }

            game.GetBatch().End();
        }

        /// <summary>
        /// Draws a vertical bar whose fill rises from the bottom in proportion to pValue, with a
        /// 25×25 logo just above the fill. The batch must already be begun. For example, pBarHeight
        /// 100 and pValue 0.3 give a fill 30 px tall starting at pYPos+70.
        /// </summary>
        private void DrawVerticalGauge(int pXPos, int pYPos, float pValue, int pBarWidth, int pBarHeight, Texture2D pLogoT2D)
        {
            FaceRect.X = 0;
            BarRect.X = pXPos;
            FaceRect.Y = 0;
            BarRect.Y = pYPos;
            BarRect.Width = pBarWidth;
            // The background uses BackdropTexture but takes its source size from GroundTexture, so
            // the two textures are expected to match in size.
            FaceRect.Width = GroundTexture.Width;
            BarRect.Height = pBarHeight;
            FaceRect.Height = GroundTexture.Height;

            // The background is lighter once the gauge is full (pValue at least 1).
            if (pValue >= 1)
            {
                game.GetBatch().Draw(BackdropTexture, BarRect, FaceRect, Color.LightGray);
            }
            else
            {
                game.GetBatch().Draw(BackdropTexture, BarRect, FaceRect, Color.Gray);
            }

            FaceRect.X = 0;
            BarRect.X = pXPos;
            BarRect.Width = pBarWidth;
            FaceRect.Width = GroundTexture.Width;
            // The destination and source heights both scale by pValue, and both are moved down by
            // the unfilled amount. The fill shows the bottom part of GroundTexture, bottom-aligned
            // in the bar.
            BarRect.Height = (int)(pBarHeight * pValue);
            FaceRect.Height = (int)(GroundTexture.Height * pValue);
            BarRect.Y = pYPos + (pBarHeight - BarRect.Height);
            FaceRect.Y = GroundTexture.Height - FaceRect.Height;

            if (pValue >= 1)
            {
                // When full, the fill and logo colour follows cos(animationTimer) between
                // LightGray and Yellow, so it pulses as animationTimer changes.
                game.GetBatch().Draw(GroundTexture, BarRect, FaceRect, Palette.LerpColor(Color.LightGray, Color.Yellow, (float)Math.Cos(animationTimer)));

                // BarRect.Y is now the top of the fill, so the logo rides 15 px above the fill
                // level rather than at a fixed height.
                BarRect.Y -= 15;
                BarRect.Width = 25;
                BarRect.Height = 25;

                game.GetBatch().Draw(pLogoT2D, BarRect, null, Palette.LerpColor(Color.LightGray, Color.Yellow, (float)Math.Cos(animationTimer)));

            }
            else
            {
                game.GetBatch().Draw(GroundTexture, BarRect, FaceRect, Color.Gray);

                BarRect.Y -= 15;
                BarRect.Width = 25;
                BarRect.Height = 25;

                game.GetBatch().Draw(pLogoT2D, BarRect, null, Color.Gray);
            }
        }

        /// <summary>
        /// Draws the stats panel inside an open batch. It uses the same three-piece frame as the
        /// results screen, rows of gun, character and enemy icons, localized text placed relative
        /// to ScreenOrigin, three overlapping frame images and a button label.
        /// </summary>
        private void DrawStatsPanel(float pElapsedTime)
        {
            // flashPhase moves between 0 and 1 at 5 units per second and reverses at each end.
            // That gives 0.2 s up and 0.2 s down, a full cycle of 0.4 s, which drives the
            // Orange-to-Red flashing title.
            if (flashingUp == true)
            {
                flashPhase += pElapsedTime * 5f;

                if (flashPhase > 1)
                {
                    flashingUp = false;
                    flashPhase = 1;

                }
            }
            else
            {
                flashPhase -= pElapsedTime * 5f;

                if (flashPhase < 0f)
                {
                    flashingUp = true;
                    flashPhase = 0f;

                }
            }

            // All panel colours take their alpha from FadeAmount rather than from a timer here, so
            // the caller controls the fade.
            Color lOverlayColor = Palette.WithAlpha(Color.White, FadeAmount);
            Color lOverlayColor2 = Palette.WithAlpha(Color.Yellow, FadeAmount);

            Color lOverlayColor3 = Palette.WithAlpha(Color.Red, FadeAmount);

            DestRect.X = 230;
            DestRect.Y = 139;
            DestRect.Width = 790;
            DestRect.Height = 451;
            game.GetBatch().Draw(GameAssets.HudBadge, DestRect, lOverlayColor);

            DestRect.X = 162;
            DestRect.Y = 139;
            DestRect.Width = 68;
            DestRect.Height = 451;
            game.GetBatch().Draw(GameAssets.HudMeter, DestRect, lOverlayColor);

            DestRect.X = 1020;
            DestRect.Y = 139;
            DestRect.Width = 68;
            DestRect.Height = 451;
            game.GetBatch().Draw(GameAssets.HudMeter, DestRect, null, lOverlayColor, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);

            // Gun icons are 80×30 and placed 82 px apart from X 330. The next loop places 40×50
            // character faces 42 px apart from X 500. Both rows are semi-transparent at alpha 155.
            for (int i = 0; i < GameAssets.GunTypes.Count; i++)
            {
                FaceRect.X = 330 + i * (80 + 2);
                FaceRect.Width = 80;
                FaceRect.Height = 30;
                FaceRect.Y = 350;

                game.GetBatch().Draw(GameAssets.GunTypes[i].IconSprite, FaceRect, new Color(255, 255, 255, 155));
            }

            for (int i = 0; i < GameAssets.CharacterTypes.Count; i++)
            {
                FaceRect.X = 500 + i * (40 + 2);
                FaceRect.Width = 40;
                FaceRect.Height = 50;
                FaceRect.Y = 390;

                game.GetBatch().Draw(GameAssets.CharacterTypes[i].SpriteFacePix, FaceRect, new Color(255, 255, 255, 155));
            }

            // Only enemy types from index 10 onward are shown, and index counts the drawn ones, so
            // at most ten appear. For example, with 25 types, types 10–19 are drawn.
            int index = 0;
            for (int i = 0; i < GameAssets.EnemyTypes.Count; i++)
            {
                if (index > 9)
                    break;

                if (i > 9)
                {
                    FaceRect.X = 590 + index * (40 + 2);
                    // Each enemy icon's size follows that type's Scale. A Scale of (1.5, 1) gives
                    // a 60×50 icon.
                    FaceRect.Width = (int)(40f * GameAssets.EnemyTypes[i].Scale.X);
                    FaceRect.Height = (int)(50f * GameAssets.EnemyTypes[i].Scale.Y);
                    FaceRect.Y = 450;

                    game.GetBatch().Draw(GameAssets.EnemyTypes[i].SpriteRunDown0[0], FaceRect, new Color(255, 255, 255, 155));
                    index++;
                }
            }


            drawPosition.X = ScreenOrigin.X + 250;
            drawPosition.Y = ScreenOrigin.Y + 70;

            game.GetBatch().DrawString(game.TitleFont, LocalizedText.byx(184328991), drawPosition, lOverlayColor2);

            drawPosition.X = ScreenOrigin.X + 110;
            drawPosition.Y = ScreenOrigin.Y + 130;

            game.GetBatch().DrawString(game.TitleFont, LocalizedText.byx(184329706), drawPosition, lOverlayColor);

            drawPosition.X = ScreenOrigin.X + 90;
            drawPosition.Y = ScreenOrigin.Y + 180;

            game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184329719), drawPosition, lOverlayColor);

            drawPosition.X = ScreenOrigin.X + 330;
            drawPosition.Y = ScreenOrigin.Y + 250;

            game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184329635), drawPosition, lOverlayColor3);

            drawPosition.X = ScreenOrigin.X + 10;
            drawPosition.Y = ScreenOrigin.Y + 340;

            game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184329602), drawPosition, lOverlayColor3);

            drawPosition.X = ScreenOrigin.X + 10;
            drawPosition.Y = ScreenOrigin.Y + 390;

            game.GetBatch().DrawString(game.BodyFont, LocalizedText.byx(184329320), drawPosition, lOverlayColor3);

            drawPosition.X = ScreenOrigin.X + 130;
            drawPosition.Y = ScreenOrigin.Y + 430;

            game.GetBatch().DrawString(game.TitleFont, LocalizedText.byx(184329334), drawPosition, Palette.LerpColor(Color.Orange, Color.Red, flashPhase));

            // The three 90×100 frame images overlap. They start at ScreenOrigin.X-10, +80 and +40,
            // and the ribbon, drawn last, covers the seam between the other two.
            BarRect.X = (int)ScreenOrigin.X - 10;
            BarRect.Y = (int)ScreenOrigin.Y + 240;
            BarRect.Width = 90;
            BarRect.Height = 100;
            game.GetBatch().Draw(GameAssets.IconFrames[0], BarRect, lOverlayColor);

            BarRect.X = (int)ScreenOrigin.X + 80;
            BarRect.Y = (int)ScreenOrigin.Y + 240;
            game.GetBatch().Draw(GameAssets.CoinFrames[0], BarRect, lOverlayColor);

            BarRect.X = (int)ScreenOrigin.X + 40;
            BarRect.Y = (int)ScreenOrigin.Y + 240;
            BarRect.Width = 90;
            BarRect.Height = 100;
            game.GetBatch().Draw(GameAssets.RibbonFrames[0], BarRect, lOverlayColor);

            game.DrawLabel(LocalizedText.byx(184329300), GameAssets.TileOverlays[8], GameAssets.TileOverlays[9], SelectionTexture, 550, 600, Palette.ShadowBlack);
        }

        /// <summary>
        /// Draws a horizontal bar filled from the left in proportion to pValue. The batch must
        /// already be begun. MenuBackground is drawn with a source rectangle sized from
        /// MenuOverlay, so the two textures are expected to match in size.
        /// </summary>
        private void DrawHorizontalGauge(int pXPos, int pYPos, float pValue, int pBarWidth, int pBarHeight)
        {
            FaceRect.X = 0;
            BarRect.X = pXPos;
            FaceRect.Y = 0;
            BarRect.Y = pYPos;
            BarRect.Width = pBarWidth;
            FaceRect.Width = MenuOverlay.Width;
            BarRect.Height = pBarHeight;
            FaceRect.Height = MenuOverlay.Height;
            game.GetBatch().Draw(MenuBackground, BarRect, FaceRect, Color.White);

            int lOverlayShaderBarWidth = (int)(MenuOverlay.Width * pValue);

            // Clamps the source width to the overlay texture's width, while the destination width
            // below is not clamped. For example, pValue 1.5 on a 200 px bar with a 64 px overlay
            // gives a 300 px destination and a 64 px source.
            lOverlayShaderBarWidth = lOverlayShaderBarWidth > MenuOverlay.Width ? MenuOverlay.Width : lOverlayShaderBarWidth;

            // pValue 0.5 on a 200 px bar with a 64 px overlay gives a 100 px fill showing the left
            // 32 px of the overlay.
            BarRect.Width = (int)(pBarWidth * pValue);
            FaceRect.Width = lOverlayShaderBarWidth;

            BarRect.Height = pBarHeight;
            FaceRect.Height = MenuOverlay.Height;

            game.GetBatch().Draw(MenuOverlay, BarRect, FaceRect, Color.White);

        }

        /// <summary>
        /// Draws the hint text at hintPosition, plus two button labels stacked 35 px apart near the
        /// bottom-left corner. The batch must already be begun.
        /// </summary>
        private void DrawFooter()
        {
            drawPosition.X = headerPosition2.X + 80;
            drawPosition.Y = headerPosition2.Y - 5;

            game.GetBatch().DrawString(game.TitleFont, hintText, hintPosition, Color.White);

            // The labels are placed relative to the safe area: 20 px in from SafeLeft, and 80 px
            // plus SafeTop up from the bottom of the render target.
            int lX = game.SafeLeft + 20;
            int lY = game.GetTargetHeight() - (game.SafeTop + 80);

            game.DrawLabel(LocalizedText.byx(184329263), GameAssets.TileOverlays[5], GameAssets.TileOverlays[10], FrameTexture2, lX, lY, Palette.ShadowBlack);
            game.DrawLabel(LocalizedText.byx(184329227), GameAssets.TileOverlays[8], GameAssets.TileOverlays[9], WaveTexture, lX, lY + 35, Palette.ShadowBlack);
        }

        #endregion Update
    }
}
