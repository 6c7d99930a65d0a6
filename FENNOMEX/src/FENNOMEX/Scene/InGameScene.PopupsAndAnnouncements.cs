/*
 * Draws the in-game overlays for one scene: a bottom popup, a results banner, gun pickup boxes
 * over players, an info card, character and area title cards, the HUD legend with a fading status
 * message, and the day title. Most of them fade in and out from a countdown timer with the same
 * shape: rising over the timer's 10 to 8 range, full from 8 to 2, and falling from 2 to 0. All
 * methods reuse the shared scratch fields BarRect, drawPosition, MessageTextSize and
 * TooltipPosition, rewriting them before each use, so no value carries over between methods.
 * DrawCharacterCard, DrawAreaCard and DrawDayTitle begin and end their own sprite batch. The other
 * draw methods draw into a batch the caller has already begun.
 */
namespace FENNOMEX.Scene
{
	using System;
	using RendaTro;
	using RendaTro.GameModel;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Media;
	using RendaTro.Engine2D.ParticleEngine;

    public partial class InGameScene : GameSceneBase
    {
        /// <summary>
        /// Draws popupText in a box centred horizontally near the bottom of the screen, with its
        /// opacity taken from explosionTimer. Nothing here advances explosionTimer, so the fade
        /// depends on the caller changing it.
        /// </summary>
        private void DrawPopup(float elapsed)
        {
            if (popupText == null)
            {
                return;
            }

            // TooltipPosition is only scratch storage here: it holds the measured text size, not a
            // position.
            TooltipPosition = GameApp.BodyFont.MeasureString(popupText);

            // Centres the box on the text width and adds 5 px of padding on each side. For
            // example, with a 1280 px target and 200 px of text, X is 540 and Width is 210.
            BarRect.X = (int)(GameApp.GetTargetWidth() - TooltipPosition.X) / 2;
            BarRect.Y = GameApp.GetTargetHeight() - (174 + GameApp.SafeTop);
            BarRect.Width = (int)TooltipPosition.X + 10;
            BarRect.Height = (int)TooltipPosition.Y + 10;

            float alpha = 1f;

            // Above 8 the popup fades in: timer 9 gives alpha 0.5 and timer 10 gives 0. Below 2 it
            // fades out, so timer 1 gives 0.5. Between 2 and 8 alpha stays at 1.
            if (explosionTimer > 8f)
            {
                alpha = 1f - (explosionTimer - 8f) / 2f;
            }
            else if (explosionTimer < 2f)
            {
                alpha = explosionTimer / 2f;
            }

            // Clamps alpha to zero because the formula goes negative once the timer passes 10.
            alpha = alpha < 0f ? 0f : alpha;

            // The background passes 0.5 as the last argument to Colors.ClampAlpha, while the text
            // below uses the plain alpha.
            GameApp.GetBatch().Draw(this.mGunInfoBackT2D, BarRect, Colors.ClampAlpha(Colors.WhiteColor, alpha, 0f, 0.5f));

            drawPosition.X = BarRect.X + 5;
            drawPosition.Y = BarRect.Y + 5;
            GameApp.GetBatch().DrawString(GameApp.BodyFont, popupText, drawPosition, Colors.WithAlpha(Colors.WhiteColor, alpha));
        }

        /// <summary>
        /// Draws the results banner at vertical position top while ResultsTimer is non-negative.
        /// The method counts the timer down and holds it at 0 once it gets there, so the banner
        /// stays up until something sets ResultsTimer negative.
        /// </summary>
        private void DrawBanner(float elapsed, float top)
        {
            // PulseTimer runs three times faster than real time. Because it wraps at 2, one
            // yellow-to-dark-red-and-back cycle takes about 0.67 s.
            PulseTimer += elapsed * 3f;

            if (ResultsTimer >= 0f)
            {
                ResultsTimer -= elapsed;

                if (ResultsTimer < 0f)
                {
                    ResultsTimer = 0f;
                }

                BarRect.Height = 70;

                float alpha = 1f;

                // Fades in while the timer is above 8. Below 2 alpha is set to 1, so the banner
                // does not fade out at the end of the countdown.
                if (ResultsTimer > 8f)
                {
                    alpha = 1f - (ResultsTimer - 8f) / 2f;
                }
                else if (ResultsTimer < 2f)
                {
                    alpha = 1f;
                }

                alpha = alpha < 0f ? 0f : alpha;

                Microsoft.Xna.Framework.Color color;

                // The text pulses only at full opacity, which means once ResultsTimer is 8 or
                // less. While fading in, it is plain white with the faded alpha.
                if (alpha >= 1f)
                {
                    if (PulseTimer >= 2f)
                        PulseTimer = 0f;

                    float pulse = 0f;

                    // Turns PulseTimer's 0 to 2 range into a triangle wave. For example, 0.5 gives
                    // 0.5, 1.5 gives 0.5 and 1.9 gives 0.1.
                    if (PulseTimer < 1f)
                        pulse = PulseTimer;
                    else
                        pulse = 1f - (PulseTimer - 1f);

                    color = Colors.LerpColor(Microsoft.Xna.Framework.Color.Yellow, Microsoft.Xna.Framework.Color.DarkRed, pulse);
                }
                else
                {
                    color = Colors.WithAlpha(Colors.WhiteColor, alpha);
                }

                MessageTextSize = GameApp.BodyFont.MeasureString(bannerText);

                // The width is the text width plus 50, plus the icon width and 10 more when there
                // is an icon. With 300 px of text and a 40 px icon, the banner is 400 wide.
                BarRect.Width = (int)MessageTextSize.X + 50;

                if (bannerIcon != null)
                {
                    BarRect.Width += bannerIcon.Width + 10;
                }

                // Centres the banner and then moves it 20 px left. For example, a 1280 px target
                // and a 400 px banner give X = 420.
                BarRect.X = (GameApp.GetTargetWidth() - BarRect.Width) / 2 - 20;
                BarRect.Y = BarRect.Y = (int)top;

                GameApp.GetBatch().Draw(this.mGunInfoBackT2D, BarRect, Colors.ClampAlpha(Colors.WhiteColor, alpha, 0f, 0.5f));

                drawPosition.X = BarRect.X + 10;

                if (bannerIcon != null)
                {
                    // Centres the icon vertically inside the 70 px bar. The text after it starts
                    // 20 px beyond the icon's right edge.
                    drawPosition.Y = BarRect.Y + (BarRect.Height - bannerIcon.Height) / 2;
                    GameApp.GetBatch().Draw(bannerIcon, drawPosition, Colors.ClampAlpha(Colors.WhiteColor, alpha, 0f, 1f));

                    drawPosition.X += bannerIcon.Width;
                }

                drawPosition.X += 20f;
                drawPosition.Y = BarRect.Y + 10;
                GameApp.GetBatch().DrawString(GameApp.BodyFont, bannerText, drawPosition, color);

                // FooterText goes 40 px above the bar and 10 px left of it, using the same pulsing
                // or faded colour as the banner text.
                drawPosition.X = BarRect.X - 10;
                drawPosition.Y = BarRect.Y - 40;

                GameApp.GetBatch().DrawString(GameApp.BodyFont, FooterText, drawPosition, color);

                // Next(0, 3) returns 0 about one call in three. A particle then spawns at a random
                // point inside the bar, drifts sideways in the range -1 to 1 with a Y velocity
                // from -1 to 0, and has its three 1, 0.5 and 0.1 values scaled by alpha so they
                // vanish as the banner fades.
                if (RendaTro.GameUtilities.Rand.Next(0, 3) == 0)
                {
                    ParticleManager.AddParticle(new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(BarRect.X, BarRect.Right), RendaTro.GameUtilities.RandomFloat(BarRect.Top, BarRect.Bottom)),
                        new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(-1f, 1f), RendaTro.GameUtilities.RandomFloat(0f, -1f)), LaneTexture, 2f, null, 1f * alpha,
                        0.5f * alpha, 0.1f * alpha, RendaTro.GameUtilities.RandomFloat(0.5f, 2f));
                }
            }
        }

        /// <summary>
        /// For each player whose playerActive flag is set, counts down that player's timer and
        /// draws a gun info box above the player's on-screen position. playerActive, playerTimers
        /// and playerGunIndex are all indexed by Player.Index, not by the loop position.
        /// </summary>
        private void DrawPlayerGunInfo(float elapsed)
        {
            for (int i = 0; i < playerTeam.Players.Count; i++)
            {
                if (playerActive[playerTeam.Players[i].Index])
                {
                    playerTimers[playerTeam.Players[i].Index] -= elapsed;
                    // The gun is looked up by the id stored for this player in playerGunIndex.
                    RendaTro.GameModel.GunType gun = ItemCatalog.GunTypesById[playerGunIndex[playerTeam.Players[i].Index]];

                    MessageTextSize = GameApp.BodyFont.MeasureString(gun.DisplayName);

                    // Projects the player's world DrawPosition to screen coordinates through the
                    // camera's projection and view matrices, so the box follows the player as the
                    // camera moves.
                    AnchorPosition = GameApp.GraphicsDevice.Viewport.Project(playerTeam.Players[i].DrawPosition, camera.GetProjection(), camera.GetView(), Microsoft.Xna.Framework.Matrix.Identity);

                    // The 300 by 105 box sits 135 px left of and 180 px above the projected point.
                    BarRect.X = (int)AnchorPosition.X - 135;
                    BarRect.Y = (int)AnchorPosition.Y - 180;
                    BarRect.Width = 300;
                    BarRect.Height = 105;

                    float alpha = 1f;

                    if (playerTimers[playerTeam.Players[i].Index] > 8f)
                    {
                        alpha = 1f - (playerTimers[playerTeam.Players[i].Index] - 8f) / 2f;
                    }
                    else if (playerTimers[playerTeam.Players[i].Index] < 2f)
                    {
                        alpha = playerTimers[playerTeam.Players[i].Index] / 2f;
                    }
                    alpha = alpha < 0f ? 0f : alpha;

                    GameApp.GetBatch().Draw(this.mGunInfoBackT2D, BarRect, Colors.ClampAlpha(Colors.WhiteColor, alpha, 0, 0.5f));

                    drawPosition.X = BarRect.X + 45;
                    drawPosition.Y = BarRect.Y + 05;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.byx(184328296), drawPosition, Colors.WithAlpha(Colors.WhiteColor, alpha));

                    drawPosition.X = BarRect.X + 80;
                    drawPosition.Y = BarRect.Y + 35;

                    GameApp.GetBatch().Draw(gun.IconSprite, drawPosition, Colors.WithAlpha(Colors.WhiteColor, alpha));

                    // Centres the gun name inside the fixed 300 px width. For example, a 120 px
                    // name starts 90 px from the box's left edge.
                    int gunNameWidth = (300 - (int)MessageTextSize.X) / 2;
                    drawPosition.X = BarRect.X + gunNameWidth;
                    drawPosition.Y = BarRect.Y + 65;

                    GameApp.GetBatch().DrawString(GameApp.BodyFont, gun.DisplayName ?? string.Empty, drawPosition, Colors.WithAlpha(Colors.WhiteColor, alpha));

                    // Deactivation happens after this frame's drawing, so the final frame, drawn
                    // with alpha 0, still appears before the player drops out of the loop.
                    if (playerTimers[playerTeam.Players[i].Index] <= 0f)
                    {
                        playerActive[playerTeam.Players[i].Index] = false;
                    }

                    drawPosition.X -= 65;
                    drawPosition.Y = BarRect.Y - 35;

                    TooltipPosition.X = TooltipPosition.Y = 0f;

                    if (RendaTro.GameUtilities.Rand.Next(0, 3) == 0)
                    {
                        ParticleManager.AddParticle(new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(BarRect.X, BarRect.Right), RendaTro.GameUtilities.RandomFloat(BarRect.Top, BarRect.Bottom)),
                            new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(-1f, 1f), RendaTro.GameUtilities.RandomFloat(0f, -1f)),
                            this.LaneTexture, 2f, null, 1f * alpha, 0.5f * alpha, 0.1f * alpha, RendaTro.GameUtilities.RandomFloat(0.5f, 2f));
                    }
                }
            }
        }

        /// <summary>
        /// Draws a fixed 256 by 128 card with a 36 px strip near its bottom and an icon overlapping
        /// its top-left corner, then up to four text lines in MenuFont. It draws nothing, not even
        /// the background, when line1 is null.
        /// </summary>
        private void DrawInfoCard(Microsoft.Xna.Framework.Vector2 position, string line1, string line2, string line3, string line4, Microsoft.Xna.Framework.Color color, Microsoft.Xna.Framework.Color color2, Microsoft.Xna.Framework.Color color3, Microsoft.Xna.Framework.Color color4)
        {
            if (line1 == null)
            {
                return;
            }

            MessageTextSize = GameApp.MenuFont.MeasureString(line1);
            int maxWidth = (int)MessageTextSize.X;

            if (line2 != null)
            {
                TooltipPosition = GameApp.MenuFont.MeasureString(line2);

                if (maxWidth < (int)TooltipPosition.X)
                {
                    maxWidth = (int)TooltipPosition.X;
                }
            }

            if (line3 != null)
            {
                LabelPosition = GameApp.MenuFont.MeasureString(line3);

                if (maxWidth < (int)LabelPosition.X)
                {
                    maxWidth = (int)LabelPosition.X;
                }
            }

            if (line4 != null)
            {
                iconPos = GameApp.MenuFont.MeasureString(line4);

                if (maxWidth < (int)iconPos.X)
                {
                    maxWidth = (int)iconPos.X;
                }
            }

            // The card is offset 24 px right and down from position. Its size does not depend on
            // the measured text.
            BarRect.X = (int)position.X + 24;
            BarRect.Y = (int)position.Y + 24;
            BarRect.Width = 256;
            BarRect.Height = 128;
            GameApp.GetBatch().Draw(this.BannerTexture, BarRect, Colors.WhiteColor);
            FaceRect.X = BarRect.X;
            FaceRect.Y = BarRect.Y + 100;
            FaceRect.Width = BarRect.Width;
            FaceRect.Height = 36;
            GameApp.GetBatch().Draw(ItemCatalog.ToolbarTop, FaceRect, Colors.WhiteColor);
            iconPos.X = BarRect.X - 10;
            iconPos.Y = BarRect.Y - 10;
            GameApp.GetBatch().Draw(this.mIIconT2D, iconPos, Microsoft.Xna.Framework.Color.White);

            // The branches only handle lines filled in order. If line2 is null, only line1 is
            // drawn, whatever line3 and line4 hold.
            if (line1 != null && line2 != null && line3 != null && line4 != null)
            {
                // Each line starts at position.Y + 47 plus the heights of the lines above it. With
                // 20 px lines and position.Y = 100, the lines land at 147, 167, 187 and 207.
                drawPosition.X = position.X + 12f + 24f;
                drawPosition.Y = position.Y + 15f + 32f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line1, drawPosition, color);
                drawPosition.X = position.X + 12f + 24f;
                drawPosition.Y = position.Y + 15f + MessageTextSize.Y + 32f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line2, drawPosition, color2);
                drawPosition.X = position.X + 12f + 24f;
                drawPosition.Y = position.Y + 15f + MessageTextSize.Y + TooltipPosition.Y + 32f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line3, drawPosition, color3);
                drawPosition.X = position.X + 12f + 24f;
                drawPosition.Y = position.Y + 15f + MessageTextSize.Y + TooltipPosition.Y + LabelPosition.Y + 32f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line4, drawPosition, color4);
                return;
            }
            if (line1 != null && line2 != null && line3 != null)
            {
                drawPosition.X = position.X + 12f + 24f;
                drawPosition.Y = position.Y + 15f + 32f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line1, drawPosition, color);
                drawPosition.X = position.X + 12f + 24f;
                drawPosition.Y = position.Y + 15f + MessageTextSize.Y + 32f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line2, drawPosition, color2);
                drawPosition.X = position.X + 12f + 24f;
                drawPosition.Y = position.Y + 15f + MessageTextSize.Y + TooltipPosition.Y + 32f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line3, drawPosition, color3);
                return;
            }

            if (line1 != null && line2 != null)
            {
                drawPosition.X = position.X + 12f + 24f;
                drawPosition.Y = position.Y + 15f + 32f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line1, drawPosition, color);
                drawPosition.X = position.X + 12f + 24f;
                drawPosition.Y = position.Y + 15f + MessageTextSize.Y + 32f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line2, drawPosition, color2);
                return;
            }

            if (line1 != null)
            {
                // A lone line is placed 1 px further right and at a fixed 65 px down, instead of
                // the 47 px used when there are several lines.
                drawPosition.X = position.X + 13f + 24f;
                drawPosition.Y = position.Y + 15f + 50f;
                GameApp.GetBatch().DrawString(GameApp.MenuFont, line1, drawPosition, color);
            }
        }

        /// <summary>
        /// Draws a centred 500 by 200 card with a heading, the face sprite of CharacterKind and its
        /// name, fading on characterTimer. About one call in 200 also plays a random sound effect.
        /// </summary>
        private void DrawCharacterCard(float elapsed)
        {
            if (RendaTro.GameUtilities.Rand.Next(0, 200) == 0)
            {
                SoundPlayer.PlayRandomSfx();
            }

            // This method opens and closes its own sprite batch. The caller must not have a batch
            // already begun on GameApp.GetBatch().
            GameApp.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            BarRect.X = (GameApp.GetTargetWidth() - 500) / 2;
            BarRect.Y = (GameApp.GetTargetHeight() - 200) / 2;
            BarRect.Width = 500;
            BarRect.Height = 200;

            float alpha = 1.0f;

            if (this.characterTimer > 8.0f)
            {
                alpha = 1.0f - (this.characterTimer - 8.0f) / 2;
            }
            else if (this.characterTimer < 2.0f)
            {
                alpha = this.characterTimer / 2f;
            }

            // Both colours are built before alpha is clamped, so Colors.ClampAlpha receives the raw
            // value. For example, with characterTimer above 10, alpha is negative. The clamp only
            // affects the particle tint.
            Microsoft.Xna.Framework.Color color = Colors.ClampAlpha(Colors.WhiteColor, alpha, 0f, 1f);
            Microsoft.Xna.Framework.Color color2 = Colors.ClampAlpha(Colors.WhiteColor, alpha, 0f, 0.5f);
            alpha = alpha < 0f ? 0f : alpha;

            GameApp.GetBatch().Draw(this.mGunInfoBackT2D, BarRect,  color2);

            if (RendaTro.GameUtilities.Rand.Next(0, 3) == 0)
            {
                ParticleManager.AddParticle(new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(BarRect.X, BarRect.Right), RendaTro.GameUtilities.RandomFloat(BarRect.Top, BarRect.Bottom)),
                    new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(-1f, 1f), RendaTro.GameUtilities.RandomFloat(0f, -1f)),
                    this.LaneTexture, 2f, null, 1f * alpha, 0.5f * alpha, 0.1f * alpha, RendaTro.GameUtilities.RandomFloat(0.5f, 2f));
            }

            drawPosition.X = BarRect.X + 10;
            drawPosition.Y = BarRect.Y + 10;
            GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.byx(184328314), drawPosition, color);

            // The face square is placed 50 px in from the card's corner, and both its sides equal
            // MaxSplashes.
            BarRect.X += 50;
            BarRect.Y += 50;
            BarRect.Width = MaxSplashes;
            BarRect.Height = MaxSplashes;
            GameApp.GetBatch().Draw(CharacterKind.SpriteFacePix, BarRect, color);

            // The name starts 130 px right of the face square's left edge, in TitleFont.
            drawPosition.X = BarRect.X + 130;
            drawPosition.Y = BarRect.Y + 30;

            GameApp.GetBatch().DrawString(GameApp.TitleFont, CharacterKind.Name ?? string.Empty, drawPosition, color);
            GameApp.GetBatch().End();
        }

        /// <summary>
        /// Draws a 450 by 180 area card with a heading in ErrorRed, then a marker image and label
        /// for the current Area, fading on areaTimer. It begins and ends its own sprite batch like
        /// DrawCharacterCard.
        /// </summary>
        private void DrawAreaCard(float elapsed)
        {
            if (RendaTro.GameUtilities.Rand.Next(0, 200) == 0)
            {
                SoundPlayer.PlayRandomSfx();
            }

            GameApp.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            // The card is centred as if it were 200 tall, so the 180 px card sits 10 px above the
            // true centre.
            BarRect.X = (GameApp.GetTargetWidth() - 450) / 2;
            BarRect.Y = (GameApp.GetTargetHeight() - 200) / 2;
            BarRect.Width = 450;
            BarRect.Height = 180;

            float alpha = 1f;

            if (areaTimer > 8f)
            {
                alpha = 1f - (areaTimer - 8f) / 2f;
            }
            else if (areaTimer < 2f)
            {
                alpha = areaTimer / 2f;
            }

            // The colours are built from the unclamped alpha. The clamp on the next line changes
            // only the particle values.
            Microsoft.Xna.Framework.Color color = Colors.ClampAlpha(Colors.WhiteColor, alpha, 0f, 1f);
            Microsoft.Xna.Framework.Color color2 = Colors.ClampAlpha(Colors.ErrorRed, alpha, 0f, 1f);
            Microsoft.Xna.Framework.Color color3 = Colors.ClampAlpha(Colors.WhiteColor, alpha, 0f, 0.5f);
            alpha = alpha < 0f ? 0f : alpha;

            GameApp.GetBatch().Draw(this.mGunInfoBackT2D, BarRect,color3);
            drawPosition.X = BarRect.X + 45;
            drawPosition.Y = BarRect.Y + 30;
            GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.byx(184328280), drawPosition, color2);

            if (RendaTro.GameUtilities.Rand.Next(0, 3) == 0)
            {
                ParticleManager.AddParticle(new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(BarRect.X, BarRect.Right), RendaTro.GameUtilities.RandomFloat(BarRect.Top, BarRect.Bottom)),
                    new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(-1f, 1f), RendaTro.GameUtilities.RandomFloat(0f, -1f)),
                    this.LaneTexture, 2f, null, 1f * alpha, 0.5f * alpha, 0.1f * alpha, RendaTro.GameUtilities.RandomFloat(0.5f, 2f));
            }

            // The marker is a 150 by 50 rectangle placed 50 px right of and 80 px below the card's
            // corner.
            BarRect.X += 50;
            BarRect.Y += 80;
            BarRect.Width = 150;
            BarRect.Height = 50;

            // Each area uses its own MarkerFrames slot, 0 to 2. Its label is offset from the
            // heading position by 170 px right and 60 px down, which is 215 and 90 from the card's
            // corner. Any other Area value draws no marker or label.
            switch (this.Area)
            {
                case RendaTro.GameModel.AreaType.Ruins:
                    GameApp.GetBatch().Draw(this.MarkerFrames[0], BarRect, color);
                    drawPosition.X += 170;
                    drawPosition.Y += 60;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.byx(184328225), drawPosition, color);
                    break;
                case RendaTro.GameModel.AreaType.Forest:
                    GameApp.GetBatch().Draw(this.MarkerFrames[1], BarRect, color);
                    drawPosition.X += 170;
                    drawPosition.Y += 60;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.byx(184328255), drawPosition, color);
                    break;
                case RendaTro.GameModel.AreaType.SkyBridge:
                    GameApp.GetBatch().Draw(this.MarkerFrames[2], BarRect, color);
                    drawPosition.X += 170;
                    drawPosition.Y += 60;
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, TextLookup.byx(184328204), drawPosition, color);
                    break;
            }

            GameApp.GetBatch().End();
        }

        /// <summary>
        /// Draws the controls legend panel only while hudBuilt is false, then the fading status
        /// message whenever messageTimer is positive.
        /// </summary>
        private void DrawHud()
        {
            if (!hudBuilt)
            {
                int x = GameApp.SafeLeft + 20;
                // The 400 by 185 panel sits 200 px above the bottom, plus SafeTop. Its five labels
                // are stacked 35 px apart, starting 5 px below the panel's top.
                int y = GameApp.GetTargetHeight() - (GameApp.SafeTop + 200);
                BarRect.X = GameApp.SafeLeft + 10;
                BarRect.Y = y;
                BarRect.Width = 400;
                BarRect.Height = 185;

                GameApp.GetBatch().Draw(ItemCatalog.ButtonIdle, BarRect, Colors.GreyLow);
                GameApp.DrawLabel(TextLookup.byx(184328199), ItemCatalog.TileOverlays[24], null, ItemCatalog.MenuIcons[24], x, y + 5, Colors.ShadowBlack);
                GameApp.DrawLabel(TextLookup.byx(184328428), ItemCatalog.TileOverlays[6], null, PauseTexture, x, y + 40, Colors.ShadowBlack);
                GameApp.DrawLabel(TextLookup.byx(184328393), null, null, SelectionTexture, x, y + 75, Colors.ShadowBlack);
                GameApp.DrawLabel(TextLookup.byx(184328415), null, ItemCatalog.TileOverlays[10], FrameTexture2, x, y + 110, Colors.ShadowBlack);
                GameApp.DrawLabel(TextLookup.byx(184328382), ItemCatalog.TileOverlays[9], WaveTexture, null, x, y + 145, Colors.ShadowBlack);
            }

            // The message moves 70 px right and 70 px up for each unit messageTimer drops below 4,
            // and fades linearly. At 4 it is at (300, height - 170) and fully opaque. At 2 it is
            // at (440, height - 310) with alpha 0.5. Nothing here decrements messageTimer.
            if (messageTimer > 0f)
            {
                drawPosition.X = 300 + (4f - messageTimer) * 70;
                drawPosition.Y = GameApp.GetTargetHeight() - (170 + (4f - messageTimer) * 70);
                float alpha = messageTimer / 4f;

                // isWarningPhase selects failureMessage in orange-red. Otherwise successMessage is
                // drawn in green.
                if (isWarningPhase)
                {
                    GameApp.GetBatch().DrawString(GameApp.BodyFont, failureMessage, drawPosition, new Microsoft.Xna.Framework.Color(255, 77, 22, (int)(255f * alpha)));
                    return;
                }
                GameApp.GetBatch().DrawString(GameApp.BodyFont, successMessage, drawPosition, new Microsoft.Xna.Framework.Color(66, 255, 66, (int)(255f * alpha)));
            }
        }

        public void DrawEasyAndNormalEnd()
        {
        }

        /// <summary>
        /// Plays a random sound effect at intervals and shows the day title centred on screen,
        /// fading on fadeTimer, inside its own sprite batch.
        /// </summary>
        private void DrawDayTitle(float elapsed)
        {
            sfxTimer -= elapsed;

            if (sfxTimer <= 0f)
            {
                // Picks one of seven effects with equal odds, then waits a random 0.4 to 0.9
                // seconds before the next one.
                switch (RendaTro.GameUtilities.Rand.Next(0, 7))
                {
                    case 0:
                        SoundPlayer.PlaySfx(SfxType.Polichinela_45);
                        break;
                    case 1:
                        SoundPlayer.PlaySfx(SfxType.Fire5x0);
                        break;
                    case 2:
                        SoundPlayer.PlaySfx(SfxType.OprichnikShoot);
                        break;
                    case 3:
                        SoundPlayer.PlaySfx(SfxType.SfxDoorLok2);
                        break;
                    case 4:
                        SoundPlayer.PlaySfx(SfxType.Gasp1);
                        break;
                    case 5:
                        SoundPlayer.PlaySfx(SfxType.Sabre2);
                        break;
                    default:
                        SoundPlayer.PlaySfx(SfxType.GunClipIn1);
                        break;
                }

                sfxTimer = 0.4f + RendaTro.GameUtilities.RandomFloat(0f, 0.5f);
            }

            GameApp.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            float alpha = 1f;

            // The title stays invisible while fadeTimer is below 1. It fades in between 1 and 2,
            // holds from 2 to 3, and fades out to zero at 4.
            if (fadeTimer < 2f)
            {
                alpha = fadeTimer - 1f;
            }
            else if (fadeTimer > 3f)
            {
                alpha = 1f - (fadeTimer - 3f);
            }

            // End must still be called before returning because Begin has already run.
            if (alpha <= 0f)
            {
                GameApp.GetBatch().End();
                return;
            }

            Microsoft.Xna.Framework.Color color = Colors.WithAlpha(Microsoft.Xna.Framework.Color.White, alpha);
            // The number shown is CurrentDay - 1, placed between two looked-up strings.
            string text = TextLookup.byx(184331822) + (this.level.CurrentDay - 1) + TextLookup.byx(184328327);

            // Adds four particles per call in a fixed screen region from 200 to 1000 on X and 200
            // to 450 on Y. Because Update is inside the loop, the particle manager advances four
            // times per call, each time by the full elapsed value.
            for (int i = 0; i < 4; i++)
            {
                ParticleManager.AddParticle(new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(200f, 1000f), RendaTro.GameUtilities.RandomFloat(200f, 450f)),
                    new Microsoft.Xna.Framework.Vector2(RendaTro.GameUtilities.RandomFloat(-0.5f, 0.5f), RendaTro.GameUtilities.RandomFloat(-0.5f, 0.5f)),
                    this.LaneTexture, 0.5f, null, 1f, 0.5f, 0.1f, RendaTro.GameUtilities.RandomFloat(0.5f, 2f));

                ParticleManager.Update(elapsed);
            }

            MessageTextSize = GameApp.TitleFont.MeasureString(text);
            drawPosition.X = (GameApp.GetTargetWidth() - MessageTextSize.X) / 2f;
            // Centres the title on both axes and then raises it 50 px.
            drawPosition.Y = (GameApp.GetTargetHeight() - MessageTextSize.Y) / 2f - 50;

            GameApp.GetBatch().DrawString(GameApp.TitleFont, text, drawPosition, color);
            GameApp.GetBatch().End();
        }

        /// <summary>
        /// Clears the round-ending and results-started flags and sets the displayed kill, cash and
        /// brains values, their tick timers and ElapsedTime back to zero.
        /// </summary>
        private void ResetTimers()
        {
            this.isRoundEnding = false;
            this.ResultsStarted = false;
            this.DisplayedKills = 0f;
            this.DisplayedCash = 0f;
            this.DisplayedBrains = 0f;
            this.KillTickTimer = 0f;
            this.CashTickTimer = 0f;
            this.BrainsTickTimer = 0f;
            this.ElapsedTime = 0f;
        }
    }
}
