/*
 * Draws the between-days summary screens of the in-game scene and a simple title overlay.
 * DrawDaySummary runs once per frame inside a single immediate-mode sprite batch. It picks one of
 * four layouts: a debug stats panel, an animated day tally with count-up numbers and a results
 * banner, a final totals screen with sparkles, or a per-player breakdown table. Scene fields such
 * as ElapsedTime, the Displayed* counters, the tick timers and ResultsStarted carry the animation
 * from one frame to the next, and ElapsedTime is advanced only after everything is drawn.
 * DrawOverlayText is a separate two-pass draw of the background followed by two text lines.
 */
using System;


using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;

using RendaTro;

using RendaTro.Engine2D.ParticleEngine;

using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : GameSceneBase
    {
        #region Stats Methods

        /// <summary>
        /// Chooses a layout from the debug flags, IsBonusPhase, the current day and the difficulty.
        /// It then draws the continue button if one of the layouts has enabled it, and adds
        /// deltaSeconds to ElapsedTime. Callers must keep calling it every frame so the fades,
        /// count-ups and timers keep moving.
        /// </summary>
        void DrawDaySummary(float deltaSeconds)
        {
            float StartingY = 0.0f;
            float Spacer = 0.0f;

            // Immediate sorting sends sprites out in call order, so each bar drawn before its text
            // ends up beneath that text. NonPremultiplied blending lets the faded colours show
            // through as partial transparency.
            GameApp.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            GameApp.GetBatch().Draw(BackgroundTexture, Vector2.Zero, Colors.White);

            // Centres a 900x600 panel on the render target. For example, a 1280x720 target gives
            // an origin of (190, 60). Text positions below are offsets from this origin, but the
            // frame pieces use fixed screen coordinates.
            ScreenOrigin.X = (GameApp.GetTargetWidth() - 900) / 2f;
            ScreenOrigin.Y = (GameApp.GetTargetHeight() - 600) / 2f;

            // The debug panel replaces every other layout, and the continue button is not drawn on
            // that path.
            if (level.CurrentDay >= MainGame.BuildNumber &&
                MainGame.IsDebugBuild)
            {
                DrawStatsPanel(deltaSeconds);
            }
            else
            {
                // The other three layouts are the animated day tally (not bonus phase), the final
                // totals (bonus phase, past day 40 and not Casual), and the per-player table
                // (every other bonus-phase case).
                if (IsBonusPhase == false)
                {
                    Color drawColor;

                    drawColor = Colors.CalcColor(Color.White, FadeAmount);

                    drawPosition = BasePosition;
                    drawPosition.X += 130;
                    drawPosition.Y -= 40;

                    // The frame is three pieces side by side in absolute pixels: the badge spans x
                    // 230..1020, and the meters fill 162..230 and 1020..1088, so the edges meet
                    // exactly.
                    DestRect.X = 230;
                    DestRect.Y = 139;
                    DestRect.Width = 790;
                    DestRect.Height = 451;
                    GameApp.GetBatch().Draw(ItemCatalog.HudBadge, DestRect, drawColor);


                    DestRect.X = 162;
                    DestRect.Y = 139;
                    DestRect.Width = 68;
                    DestRect.Height = 451;
                    GameApp.GetBatch().Draw(ItemCatalog.HudMeter, DestRect, drawColor);


                    DestRect.X = 1020;
                    DestRect.Y = 139;
                    DestRect.Width = 68;
                    DestRect.Height = 451;
                    // The right-hand meter reuses the same texture flipped horizontally, so it
                    // mirrors the left one.
                    GameApp.GetBatch().Draw(ItemCatalog.HudMeter, DestRect, null, drawColor, 0,
                        Vector2.Zero, SpriteEffects.FlipHorizontally, 0.0f);

                    // title info
                    drawPosition.X = ScreenOrigin.X + 200.0f;
                    drawPosition.Y = ScreenOrigin.Y + 60.0f;
                    // The title wraps two looked-up strings around CurrentDay - 1, so the number
                    // shown is one less than the level's current day.
                    GameApp.GetBatch().DrawString(GameApp.TitleFont, TextLookup.GetString(184331822) + (level.CurrentDay - 1) + TextLookup.GetString(184329064),
                       drawPosition, drawColor);


                    // Draw stats
                    drawPosition.X = ScreenOrigin.X + 110;
                    // Y moves from origin+60 to origin+154, which becomes the first row's line.
                    // Each later row builds on this running value.
                    drawPosition.Y += 94;

                    // toUseColor1 is shared by all three rows. When the kills row is still fading
                    // in, the cash and brains labels and icons take on that same partial fade in
                    // the same frame.
                    Color toUseColor1 = Colors.White;
                    Color toUseColor2 = Colors.Yellow;
                    Color toUseColor3 = Color.Orange;
                    Color toUseColor4 = Color.Yellow;
                    BrainsTint = new Color(1, 1, 1);
                    CashTint = new Color(1, 1, 77);

                    KillTint = BrainsTint;
                    // Caps the background-bar fade at 0.25, so the bars stay faint behind the text
                    // once they have faded in.
                    float maxFadeOut = 0.25f;

                    // The row appears only once ElapsedTime passes its delay. Before that, nothing
                    // for this row is drawn and drawPosition is not advanced.
                    if (KillBarDelay < ElapsedTime)
                    {
                        // Progress through the fade. For example, with delay 1, duration 2 and
                        // ElapsedTime 1.5, it gives 0.25. The text keeps fading until this reaches
                        // 1.
                        float Num1FadeInPercent = ((ElapsedTime - KillBarDelay) / KillBarDuration);

                        if (Num1FadeInPercent < 1.0f)
                            toUseColor1 = Colors.CalcColor(Colors.White, Num1FadeInPercent);

                        // Clamps the bar fade. With the numbers above, 0.25 stays 0.25, and at
                        // ElapsedTime 3 the value 1.0 is cut to 0.25.
                        if (Num1FadeInPercent > maxFadeOut)
                        {
                            StartingY = maxFadeOut;
                        }
                        else
                        {
                            StartingY = Num1FadeInPercent;
                        }

                        Color grayOutColor = Colors.CalcColor(toUseColor1, StartingY);

                        // Draw kills background bar
                        BarRect.X = (int)ScreenOrigin.X + 35;
                        BarRect.Y = (int)(drawPosition.Y);
                        BarRect.Width = 800;
                        BarRect.Height = 45;

                        GameApp.GetBatch().Draw(GameApp.WhiteTexture,
                           BarRect, null, grayOutColor);


                        GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.GetString(184329063), drawPosition,
                            toUseColor1);

                        drawPosition.X = ScreenOrigin.X + 520.0f;
                        // Shows the counter truncated to an int, a separator string, the all-time
                        // total and a suffix string. The counter is cast, so fractional steps
                        // never appear on screen.
                        GameApp.GetBatch().DrawString(GameApp.BodyFont, "" + (int)DisplayedKills + TextLookup.GetString(184329039) +
                            level.KilledEnemiesTotal + TextLookup.GetString(184329048), drawPosition,
                            toUseColor2);

                        // check if this number is "live" yet...
                        if (level.KilledEnemies_ThisDay > DisplayedKills)
                        {
                            // Each frame adds 1% of the target, so the count-up takes about 100
                            // frames whatever the size. For example, 250 kills rise by 2.5 per
                            // frame. When the figure is 0, the loop never starts.
                            DisplayedKills += level.KilledEnemies_ThisDay * 0.01f;

                            // Throttles the rising-number sound to at most once every 0.3 seconds
                            // of frame time, instead of once per frame.
                            KillTickTimer -= deltaSeconds;
                            if (KillTickTimer <= 0.0f)
                            {
                                SoundPlayer.PlaySoundEffect_NonLooping(SfxType.UIMenu_NumberGoingUp);
                                KillTickTimer = 0.3f;
                            }

                            // live stuff, make sure we don't go beyond max
                            if (DisplayedKills >= level.KilledEnemies_ThisDay)
                            {
                                DisplayedKills = level.KilledEnemies_ThisDay;
                                SoundPlayer.PlaySoundEffect_NonLooping(SfxType.UIMenu_NumberRest);
                            }
                        }


                        BarRect.X = (int)ScreenOrigin.X + 55;
                        BarRect.Y = (int)drawPosition.Y;
                        BarRect.Width = 44;
                        BarRect.Height = 44;

                        GameApp.GetBatch().Draw(CashIconTexture,
                           BarRect, null, toUseColor1);

                        // In this layout only the kills row sets the continue flag, so the button
                        // needs both KillBarDelay and 8 seconds to have passed.
                        if (ElapsedTime > 8f)
                        {
                            ShowContinueButton = true;
                        }
                    }

                    // End Enemy Kills

                    // Begin Cash
                    if (CashBarDelay < ElapsedTime)
                    {
                        float Num2FadeInPercent = ((ElapsedTime - CashBarDelay) / CashBarDuration);

                        if (Num2FadeInPercent > maxFadeOut)
                        {
                            StartingY = maxFadeOut;
                        }
                        else
                        {
                            StartingY = Num2FadeInPercent;
                        }

                        Color toDrawColor2 = Colors.CalcColor(toUseColor1, StartingY);

                        // Draw cash background bar
                        BarRect.X = (int)ScreenOrigin.X + 35;
                        // The bar sits 50 below the kills line, and only then is drawPosition
                        // advanced by the same 50. The bar and the cash text therefore share the
                        // second row.
                        BarRect.Y = (int)drawPosition.Y + 50;
                        BarRect.Width = 800;
                        BarRect.Height = 45;

                        GameApp.GetBatch().Draw(GameApp.WhiteTexture,
                           BarRect, null, toDrawColor2);

                        //Draw Cash Text
                        drawPosition.X = ScreenOrigin.X + 110;
                        drawPosition.Y += 50;

                        GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.GetString(184329040), drawPosition,
                            toUseColor1);


                        drawPosition.X = ScreenOrigin.X + 520;
                        // The cash value uses the same count-up scheme as kills, with its own
                        // displayed counter and tick timer.
                        GameApp.GetBatch().DrawString(GameApp.BodyFont, "" + (int)DisplayedCash + TextLookup.GetString(184329039) + level.CashCollectedTotal + TextLookup.GetString(184329048), drawPosition,
                            toUseColor4);

                        if (level.CashCollected_ThisDay > DisplayedCash)
                        {
                            DisplayedCash += level.CashCollected_ThisDay * 0.01f;

                            CashTickTimer -= deltaSeconds;
                            if (CashTickTimer <= 0.0f)
                            {
                                SoundPlayer.PlaySoundEffect_NonLooping(SfxType.UIMenu_NumberGoingUp);
                                CashTickTimer = 0.3f;
                            }

                            if (DisplayedCash >= level.CashCollected_ThisDay)
                            {
                                DisplayedCash = level.CashCollected_ThisDay;
                                SoundPlayer.PlaySoundEffect_NonLooping(SfxType.UIMenu_NumberRest);
                            }
                        }


                        // The cash and brains icons are 38 square, while the kills icon is 44. All
                        // icons sit at origin+55 on their row's line.
                        BarRect.X = (int)ScreenOrigin.X + 55;
                        BarRect.Y = (int)drawPosition.Y;
                        BarRect.Width = 38;
                        BarRect.Height = 38;

                        GameApp.GetBatch().Draw(mCashBarT2D,
                           BarRect, null, toUseColor1);
                    }

                    // - begin brains
                    if (BrainsBarDelay < ElapsedTime)
                    {
                        float Num3FadeInPercent = (ElapsedTime - BrainsBarDelay) / BrainsBarDuration;

                        if (Num3FadeInPercent > maxFadeOut)
                        {
                            StartingY = maxFadeOut;
                        }
                        else
                        {
                            StartingY = Num3FadeInPercent;
                        }

                        Color brainsBarColor = Colors.CalcColor(toUseColor1, StartingY);

                        // Draw brains background bar
                        BarRect.X = (int)ScreenOrigin.X + 35;
                        // With all rows shown and an origin Y of 60, drawPosition.Y is 264 here,
                        // so this bar covers y 314..359.
                        BarRect.Y = (int)drawPosition.Y + 50;
                        BarRect.Width = 800;
                        BarRect.Height = 45;

                        GameApp.GetBatch().Draw(GameApp.WhiteTexture,
                           BarRect, null, brainsBarColor);

                        // Spacer is captured before the +55 step. With every row shown it is
                        // origin+419, which puts the totals bar below at origin+304. If this block
                        // has not run this frame, Spacer stays 0 and the totals bar is placed at y
                        // -115.
                        Spacer = (int)drawPosition.Y + 215;

                        //Draw Brains Text
                        drawPosition.X = ScreenOrigin.X + 110;
                        drawPosition.Y += 55;

                        GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.GetString(184328997), drawPosition,
                             toUseColor1);

                        drawPosition.X = ScreenOrigin.X + 520;
                        // toUseColor3 (orange) marks the brains value, and its suffix uses a
                        // different lookup string from the other two rows.
                        GameApp.GetBatch().DrawString(GameApp.BodyFont, "" + (int)DisplayedBrains + TextLookup.GetString(184329039)
                            + level.BrainsCollectedTotal + TextLookup.GetString(184328971)
                            , drawPosition, toUseColor3);

                        // gotta animate it

                        if (level.BrainsCollected_ThisDay > DisplayedBrains)
                        {
                            DisplayedBrains += level.BrainsCollected_ThisDay * 0.01f;

                            BrainsTickTimer -= deltaSeconds;
                            if (BrainsTickTimer <= 0.0f)
                            {
                                SoundPlayer.PlaySoundEffect_NonLooping(SfxType.UIMenu_NumberGoingUp);
                                BrainsTickTimer = 0.3f;
                            }

                            if (DisplayedBrains >= level.BrainsCollected_ThisDay)
                            {
                                DisplayedBrains = level.BrainsCollected_ThisDay;
                                SoundPlayer.PlaySoundEffect_NonLooping(SfxType.UIMenu_NumberRest);
                            }
                        }

                        BarRect.X = (int)ScreenOrigin.X + 55;
                        BarRect.Y = (int)drawPosition.Y;
                        BarRect.Width = 38;
                        BarRect.Height = 38;

                        GameApp.GetBatch().Draw(mBrainsBarT2D,
                           BarRect, null, toUseColor1);
                    }


                    // - total bar

                    if (ResultsDelay < ElapsedTime)
                    {
                        // The totals fade works like the rows. Its tint comes from plain white
                        // rather than toUseColor1, so it does not inherit the kills fade.
                        float Num4FadeInPercent = ((ElapsedTime - ResultsDelay) / ResultsDuration);

                        if (Num4FadeInPercent > maxFadeOut)
                        {
                            StartingY = maxFadeOut;
                        }
                        else
                        {
                            StartingY = Num4FadeInPercent;
                        }

                        Color totalBarColor = Colors.CalcColor(Colors.White, StartingY);

                        // Draw total background bar
                        BarRect.X = (int)ScreenOrigin.X + 35;
                        BarRect.Y = (int)Spacer - 115;
                        BarRect.Width = 800;
                        // The totals bar is 122 high, so it covers the banner area and not just
                        // one text line.
                        BarRect.Height = 122;

                        GameApp.GetBatch().Draw(GameApp.WhiteTexture,
                           BarRect, null, totalBarColor);

                        // Draw Total Score

                        if (ResultsTimer > -1.0f)
                        {
                            if (ResultsStarted == false)
                            {
                                SoundPlayer.PlaySoundEffect_NonLooping(SfxType.ZombieGame_FireworkBurst_1);
                                ResultsTimer = 4.0f;
                                ResultsStarted = true;
                            }

                            if (ResultsStarted == true)
                            {
                                // The banner is centred vertically 50 below the top of the totals
                                // bar.
                                DrawBanner(
                                    deltaSeconds, BarRect.Y + 50.0f);
                            }
                        }
                        else
                        {
                            // Once ResultsTimer is at or below -1, the footer lines replace the
                            // banner at fixed screen coordinates. The second line is offset 190
                            // right and 55 down.
                            drawPosition.X = 360;
                            drawPosition.Y = 380;

                            GameApp.GetBatch().DrawString(GameApp.BodyFont,
                                FooterText, drawPosition, Colors.CalcColor(Colors.White, 1.0f));

                            drawPosition.X += 190;
                            drawPosition.Y += 55;

                            GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.GetString(184328964), drawPosition,
                                Colors.CalcColor(Colors.White, 1.0f));
                        }
                    }
                }
                else if (level.CurrentDay > 40 && level.LevelDifficulty !=
                    LevelDifficulty.Casual)
                {
                    // fadein is fixed at 1, so the sparkle particles below always get 1.0, 0.5 and
                    // 0.1 for those arguments.
                    float fadein = 1.0f;

                    Color drawColor = Colors.CalcColor(Color.White, FadeAmount);
                    Color drawColor2 = Colors.CalcColor(Color.Yellow, FadeAmount);
                    Color drawColor3 = Colors.CalcColor(Color.Red, FadeAmount);

                    // Next(0, 200) returns 0..199, so the noise effect has a 1-in-200 chance each
                    // frame. At 60 frames per second that is about once every 3.3 seconds on
                    // average.
                    if (GameUtilities.Rand.Next(0, 200) == 0)
                    {
                        SoundPlayer.PlaySoundEffect_NonLooping(SfxType.Title_AddingRandomNoise);
                    }

                    DestRect.X = 230;
                    DestRect.Y = 139;
                    DestRect.Width = 790;
                    DestRect.Height = 451;
                    GameApp.GetBatch().Draw(ItemCatalog.HudBadge, DestRect, drawColor);
                    
                    DestRect.X = 162;
                    DestRect.Y = 139;
                    DestRect.Width = 68;
                    DestRect.Height = 451;
                    GameApp.GetBatch().Draw(ItemCatalog.HudMeter, DestRect, drawColor);
                    
                    
                    DestRect.X = 1020;
                    DestRect.Y = 139;
                    DestRect.Width = 68;
                    DestRect.Height = 451;
                    GameApp.GetBatch().Draw(ItemCatalog.HudMeter, DestRect, null, drawColor, 0,
                        Vector2.Zero, SpriteEffects.FlipHorizontally, 0.0f);
                    
                    // This rectangle is never drawn. It only marks the sparkle spawn area below, x
                    // 230..1050 and y 100..550.
                    DestRect.X = 230;
                    DestRect.Y = 100;
                    DestRect.Width = 820;
                    DestRect.Height = 450;


                    drawPosition.X = ScreenOrigin.X + 250.0f;
                    drawPosition.Y = ScreenOrigin.Y + 70.0f;
                    GameApp.GetBatch().DrawString(GameApp.TitleFont, TextLookup.GetString(184328991),
                       drawPosition, drawColor2);


                    drawPosition.X = ScreenOrigin.X + 20.0f;
                    drawPosition.Y = ScreenOrigin.Y + 130;
                    GameApp.GetBatch().DrawString(GameApp.TitleFont, TextLookup.GetString(184329186),
                       drawPosition, drawColor3);

                    // The three icons share a 90x100 size and overlap. The frame sits at -10, the
                    // coin at +80 and the ribbon at +40, and the ribbon is drawn last, so it
                    // covers both.
                    BarRect.X = (int)ScreenOrigin.X - 10;
                    BarRect.Y = (int)ScreenOrigin.Y + 200;
                    BarRect.Width = 90;
                    BarRect.Height = 100;
                    GameApp.GetBatch().Draw(ItemCatalog.IconFrames[0], BarRect, drawColor);

                    BarRect.X = (int)ScreenOrigin.X + 80;
                    BarRect.Y = (int)ScreenOrigin.Y + 200;
                    GameApp.GetBatch().Draw(ItemCatalog.CoinFrames[0], BarRect, drawColor);

                    BarRect.X = (int)ScreenOrigin.X + 40;
                    BarRect.Y = (int)ScreenOrigin.Y + 200;
                    BarRect.Width = 90;
                    BarRect.Height = 100;
                    GameApp.GetBatch().Draw(ItemCatalog.RibbonFrames[0], BarRect, drawColor);

                    drawPosition.X = ScreenOrigin.X + 160;
                    drawPosition.Y = ScreenOrigin.Y + 200;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.GetString(184329156), drawPosition, drawColor);

                    // The value column uses absolute X 810 while the labels follow ScreenOrigin,
                    // so the gap between them changes with the target size.
                    drawPosition.X = 810;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, "" + level.KilledEnemiesTotal, drawPosition, drawColor);

                    drawPosition.X = ScreenOrigin.X + 160;
                    drawPosition.Y = ScreenOrigin.Y + 240;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.GetString(184329120), drawPosition, drawColor);

                    drawPosition.X = 810;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, "" + level.CashCollectedTotal, drawPosition, drawColor);

                    drawPosition.X = ScreenOrigin.X + 160;
                    drawPosition.Y = ScreenOrigin.Y + 280;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.GetString(184329100), drawPosition, drawColor);

                    drawPosition.X = 810;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, "" + level.BrainsCollectedTotal, drawPosition, drawColor);

                    // Totals

                    drawPosition.X = ScreenOrigin.X + 40;
                    drawPosition.Y = ScreenOrigin.Y + 330;
                    GameApp.GetBatch().DrawString(GameApp.TitleFont, TextLookup.GetString(184328810), drawPosition, drawColor2);

                    drawPosition.X = 600;
                    // The total score is worked out each frame from the level, using the current
                    // number of players.
                    GameApp.GetBatch().DrawString(GameApp.TitleFont, "" + level.CalculateTotalScore(playerTeam.Players.Count), drawPosition, drawColor2);

                    // Enter to advance
                    drawPosition.X = ScreenOrigin.X + 70;
                    drawPosition.Y = ScreenOrigin.Y + 400;
                    GameApp.GetBatch().DrawString(GameApp.SmallFont, TextLookup.GetString(184328829), drawPosition, drawColor);

                    // Do sparkles...

                     if (GameUtilities.Rand.Next(0, 2) == 0)
                     {
                         ParticleManager.AddParticle(new Vector2(
                            GameUtilities.RandomFloat(DestRect.X, DestRect.Right), GameUtilities.RandomFloat(DestRect.Top,
                            DestRect.Bottom)),
                            new Vector2(GameUtilities.RandomFloat(-1.0f, 1.0f),
                             GameUtilities.RandomFloat(0.0f, -1.0f)),
                            LaneTexture, 2.0f,
                            null, fadein * 1.0f,
                            fadein * 0.5f,
                            fadein * 0.1f, GameUtilities.RandomFloat(0.5f, 2.0f));
                     }
                }
                else
                {
                    Color drawColor = Colors.CalcColor(Color.White, FadeAmount);

                    // Row fades grow linearly with time. At 2 seconds the value is 0.25, and it
                    // passes 1 after 8 seconds, which is when the continue button appears.
                    float fadePercent = ElapsedTime / 8.0f;

                    DestRect.X = 230;
                    DestRect.Y = 139;
                    DestRect.Width = 790;
                    DestRect.Height = 451;
                    GameApp.GetBatch().Draw(ItemCatalog.HudBadge, DestRect, drawColor);

                    DestRect.X = 162;
                    DestRect.Y = 139;
                    DestRect.Width = 68;
                    DestRect.Height = 451;
                    GameApp.GetBatch().Draw(ItemCatalog.HudMeter, DestRect, drawColor);


                    DestRect.X = 1020;
                    DestRect.Y = 139;
                    DestRect.Width = 68;
                    DestRect.Height = 451;
                    GameApp.GetBatch().Draw(ItemCatalog.HudMeter, DestRect, null, drawColor, 0,
                        Vector2.Zero, SpriteEffects.FlipHorizontally, 0.0f);

                    drawPosition.X = ScreenOrigin.X + 150.0f;
                    drawPosition.Y = ScreenOrigin.Y + 70.0f;
                    GameApp.GetBatch().DrawString(GameApp.TitleFont, TextLookup.GetString(184331822) + (level.CurrentDay - 1) + TextLookup.GetString(184328752),
                       drawPosition, drawColor);

                    // Both column headers use fixed screen X positions (420 and 720) at y 182 and
                    // the same looked-up string.
                    drawPosition.X = 420;
                    drawPosition.Y = 182;
                    GameApp.GetBatch().DrawString(GameApp.SmallFont, TextLookup.GetString(184328708), drawPosition,
                        drawColor);

                    // Draw column for this day

                    drawPosition.X = 720;
                    GameApp.GetBatch().DrawString(GameApp.SmallFont, TextLookup.GetString(184328708), drawPosition,
                        drawColor);

                    Color drawNumberBackground2;

                    // Draw each player row
                    for (int i = 0; i < 4; i++)
                    {
                        BarRect.X = (int)ScreenOrigin.X + 35;
                        // Rows are 70 apart but 67 high, which leaves a 3-pixel gap. For example,
                        // row 2 starts at origin+280.
                        BarRect.Y = (int)ScreenOrigin.Y + 140 + (i * 70);
                        BarRect.Width = 800;
                        BarRect.Height = 67;

                        // Active players get their own colour from PlayerColors by index, and
                        // empty slots get dark grey. PlayerColors must have at least as many
                        // entries as there are players.
                        if (i < playerTeam.Players.Count)
                        {
                            drawNumberBackground2 =
                                Colors.CalcColor(Colors.PlayerColors[i], fadePercent, 0.0f, 0.3f);
                        }
                        else
                        {
                            drawNumberBackground2 =
                                Colors.CalcColor(Colors.DarkGray, fadePercent, 0.0f, 0.4f);
                        }

                        GameApp.GetBatch().Draw(GameApp.WhiteTexture, BarRect, drawNumberBackground2);

                        if (i < playerTeam.Players.Count)
                        {
                            FaceRect.X = (int)ScreenOrigin.X + 40;
                            // The chained assignment puts the face square and the kills line at
                            // the same Y, origin+148+i*70.
                            drawPosition.Y = FaceRect.Y = (int)ScreenOrigin.Y + 148 + (i * 70);
                            FaceRect.Width = 50;
                            FaceRect.Height = 50;

                            Color drawPlayerClearNum =
                                Colors.CalcColor(Colors.White, fadePercent, 0.0f, 1.0f);

                            // Draw player face square
                            GameApp.GetBatch().Draw(playerTeam.Players[i].CharacterType.SpriteFacePix, FaceRect, null, drawPlayerClearNum, 0f, Vector2.Zero, SpriteEffects.None, 0f);

                            // Kills row
                            drawPosition.X = ScreenOrigin.X + 125;
                            GameApp.GetBatch().DrawString(GameApp.SmallFont, TextLookup.GetString(184328939),
                                drawPosition, drawColor);

                            drawPosition.X = ScreenOrigin.X + 280;
                            GameApp.GetBatch().DrawString(GameApp.SmallFont,
                                "" + playerTeam.Players[i].KilledEnemies_ThisDay + TextLookup.GetString(184328954) +
                                playerTeam.Players[i].KilledEnemies_Total + TextLookup.GetString(184329048), drawPosition, drawColor);

                            drawPosition.X = ScreenOrigin.X + 550;
                            // Shows the player's share of the team's kills for today, then for all
                            // time, each wrapped in looked-up strings.
                            GameApp.GetBatch().DrawString(GameApp.SmallFont,
                                "" + GameUtilities.CalcSafePercent(playerTeam.Players[i].KilledEnemies_ThisDay,
                                level.KilledEnemies_ThisDay) + TextLookup.GetString(184328946) +
                                GameUtilities.CalcSafePercent(playerTeam.Players[i].KilledEnemies_Total, level.KilledEnemiesTotal) + TextLookup.GetString(184328908)
                                , drawPosition, drawColor);

                            // Brains row //
                            drawPosition.Y = ScreenOrigin.Y + 150 + (i * 70) + 40;

                            drawPosition.X = ScreenOrigin.X + 125;
                            GameApp.GetBatch().DrawString(GameApp.SmallFont, TextLookup.GetString(184328901),
                                drawPosition, drawColor);

                            drawPosition.X = ScreenOrigin.X + 280;
                            GameApp.GetBatch().DrawString(GameApp.SmallFont,
                                "" + playerTeam.Players[i].Brains_ThisDay + TextLookup.GetString(184328954) +
                                playerTeam.Players[i].Brains_Total + TextLookup.GetString(184329048), drawPosition, drawColor);

                            drawPosition.X = ScreenOrigin.X + 550;
                            GameApp.GetBatch().DrawString(GameApp.SmallFont,
                                "" + GameUtilities.CalcSafePercent(playerTeam.Players[i].Brains_ThisDay,
                                level.BrainsCollected_ThisDay) + TextLookup.GetString(184328946) +
                                GameUtilities.CalcSafePercent(playerTeam.Players[i].Brains_Total, level.BrainsCollectedTotal) + TextLookup.GetString(184328908)
                                , drawPosition, drawColor);


                            // Cash row
                            drawPosition.Y = ScreenOrigin.Y + 150 + (i * 70) + 20;

                            drawPosition.X = ScreenOrigin.X + 125;
                            GameApp.GetBatch().DrawString(GameApp.SmallFont, TextLookup.GetString(184328917),
                                drawPosition, drawColor);

                            drawPosition.X = ScreenOrigin.X + 280;
                            GameApp.GetBatch().DrawString(GameApp.SmallFont,
                                "" + playerTeam.Players[i].Cash_ThisDay + TextLookup.GetString(184328954) +
                                playerTeam.Players[i].Cash_Total + TextLookup.GetString(184329048), drawPosition, drawColor);

                            drawPosition.X = ScreenOrigin.X + 550;
                            GameApp.GetBatch().DrawString(GameApp.SmallFont,
                                "" + GameUtilities.CalcSafePercent(playerTeam.Players[i].Cash_ThisDay,
                                level.CashCollected_ThisDay) + TextLookup.GetString(184328946) + GameUtilities.CalcSafePercent(playerTeam.Players[i].Cash_Total,
                                level.CashCollectedTotal) + TextLookup.GetString(184328908)
                                , drawPosition, drawColor);
                        }
                        else
                        {
                            // Empty slots show one line of title-font text, roughly centred in the
                            // row.
                            drawPosition.X = ScreenOrigin.X + 350;
                            drawPosition.Y = ScreenOrigin.Y + 145 + (i * 70);

                            Color drawPlayerClearStr =
                                Colors.CalcColor(Colors.White, fadePercent, 0.0f, 0.7f);


                            // Draw inactive player text
                            GameApp.GetBatch().DrawString(GameApp.TitleFont,
                                TextLookup.GetString(184328867), drawPosition, drawPlayerClearStr);
                        }
                    }

                    // The button becomes available at the same moment fadePercent reaches 1.
                    if (ElapsedTime > 8)
                    {
                        ShowContinueButton = true;
                    
                    }
                }

                // The button is shared by all three non-debug layouts, which only differ in when
                // they set the flag. It is drawn at fixed coordinates (530, 520).
                if (ShowContinueButton == true)
                {
                    GameApp.DrawLabel(TextLookup.GetString(184328880), ItemCatalog.TileOverlays[5],
                        ItemCatalog.TileOverlays[10], FrameTexture2, 530, 520, Colors.MenuTint);
                }
            }

            // Ends the single batch opened above, which must be paired with that Begin.
            GameApp.GetBatch().End();

            // at end...
            ElapsedTime += deltaSeconds;
        }


        /// <summary>
        /// Draws a plain title screen. The first batch opaquely overwrites the target with the
        /// background, then a second batch blends the title and subtitle text on top at their
        /// stored positions.
        /// </summary>
        void DrawOverlayText(float deltaSeconds)
        {
            GameApp.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            GameApp.GetBatch().Draw(BackgroundTexture, Vector2.Zero, Colors.White);
            GameApp.GetBatch().End();

            // A new Begin is needed because a batch keeps one blend state until End. The text
            // needs NonPremultiplied blending so its glyph edges blend smoothly.
            GameApp.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            GameApp.GetBatch().DrawString(GameApp.TitleFont, TitleText2, TitlePosition, Color.White);
            GameApp.GetBatch().DrawString(GameApp.TitleFont, SubtitleText2, SubtitlePosition, Color.White);
            GameApp.GetBatch().End();
        }

        #endregion
    }
}
