/*
 * Draws the in-game HUD each frame: floating messages above players, a cash, brains and house
 * panel, and one portrait card per player. Per-player message timers, the pulse effect and the
 * shared scratch fields drawPosition, BarRect, FaceRect and MessageTextSize are mutated on every
 * call. A sprite batch must already be open on entry, because the first panels draw into it before
 * it is ended. Each portrait card then runs in its own Begin/End pair, and a plain batch is
 * reopened at the end so the batch is again open on return.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : Screen2
    {
        #region Game Logic Section

        private void DrawHud(float dt)
        {
            // Left edge of the first portrait card, before the HUD offset is added.
            int startWidth = 170;

            // Advanced at ten times frame time; nothing else in this method reads it.
            animationTimer += dt * 10;

            drawPosition.X = startWidth;
            drawPosition.Y = 0;

            Viewport viewport = game.GraphicsDevice.Viewport;

            // Live and special string for each character
            for (int i = 0; i < playerTeam.Players.Count; i++)
            {
                Player p = playerTeam.Players[i];
                int index = p.Index;
                // Messages are keyed by the player's own Index, not the loop position, so all
                // per-player arrays must be sized for the largest Index.
                if (messageTimers[index] > 0)
                {
                    // The timer is decremented before the checks below, so on its last frame it
                    // can drop below zero and take the fully transparent branch.
                    messageTimers[index] -= dt;

                    // Projects the player's world position into screen pixels using the camera's
                    // current matrices.
                    AnchorPosition = viewport.Project(p.DrawPositionWithMovementUpDown, camera.GetProjectionMatrix(), camera.GetViewMatrix(), Matrix.Identity);

                    drawPosition.X = AnchorPosition.X - messageOffsetsX[index];

                    if (messages[index] != null)
                    {
                        // Above 3 seconds left the message is opaque, 80 px above the anchor.
                        // Below 3 it fades and rises: at 1.5 s, percent is 0.5 and Y is anchor
                        // minus 105.
                        float percent = 1;
                        drawPosition.Y = AnchorPosition.Y - 80;
                        if (messageTimers[index] < 0)
                        {
                            percent = 0.0f;
                            drawPosition.Y = AnchorPosition.Y - 130;
                        }
                        else if (messageTimers[index] < 3.0f)
                        {
                            percent = messageTimers[index] / 3;
                            drawPosition.Y = AnchorPosition.Y - (80 + (1.0f - percent) * 50);
                        }
                            
                        
                        game.GetSpriteBatch().DrawString(game.mTextFont, messages[index], drawPosition, Palette.ToAlpha(Palette.Red, percent));
                        // A second copy in black is drawn 2 px up and left, on top of the red one.
                        drawPosition -= new Vector2(1.0f, 1.0f) * 2.0f;
                        game.GetSpriteBatch().DrawString(game.mTextFont, messages[index], drawPosition, Palette.ToAlpha(Palette.Black, percent));
                    }
                }
            }

            // Cash
            int mHomeBarXPos = game.HudOffsetX + 5;
            // Every panel and portrait below is positioned relative to these two values derived
            // from the game's HUD offset.
            int mHomeBarYPos = game.HudOffsetY + 15;

            BarRect.X = 30 + mHomeBarXPos;
            BarRect.Y = 12 + mHomeBarYPos;
            BarRect.Width = 130;
            BarRect.Height = 30;

            // Each panel draws a 130x30 background, then a 25x25 icon inside it.
            game.GetSpriteBatch().Draw(GameAssets.ButtonIdle, BarRect, null, Palette.WhiteSmoke);

            BarRect.X = 35 + mHomeBarXPos;
            BarRect.Width = 25;
            BarRect.Y = 15 + mHomeBarYPos;
            BarRect.Height = 25;

            game.GetSpriteBatch().Draw(mCashBarT2D, BarRect, null, Color.White);

            drawPosition.X = 75 + mHomeBarXPos;
            drawPosition.Y = 17 + mHomeBarYPos;

            game.GetSpriteBatch().DrawString(game.mTextFont, Convert.ToString(playerTeam.Cash), drawPosition, Color.White);

            //// Brains       
            BarRect.X = 30 + mHomeBarXPos;
            BarRect.Y = 45 + mHomeBarYPos;
            BarRect.Width = 130;
            BarRect.Height = 30;
            game.GetSpriteBatch().Draw(GameAssets.ButtonIdle, BarRect, null, Palette.WhiteSmoke);
            BarRect.X = 40 + mHomeBarXPos;
            BarRect.Width = 25;
            BarRect.Y = 48 + mHomeBarYPos;
            BarRect.Height = 25;
            game.GetSpriteBatch().Draw(mBrainsBarT2D, BarRect, null, Color.White);

            // Brains as a percentage of the amount needed for the next power-up, clamped to
            // 0..MaxSplashes. For example, 45 brains against 60 gives 75.
            int splashes = (int)((playerTeam.Brains / (float) level.BrainsNextPowerUp) * 100.0f);
            if (splashes < 0)
                splashes = 0;

            if (splashes > MaxSplashes)
                splashes = MaxSplashes;

            drawPosition.X = 90 + mHomeBarXPos;
            drawPosition.Y = 50 + mHomeBarYPos;
            // Advanced once per frame; both the brains and house labels read the same pulse
            // colour.
            pulseEffect.ProceedTime(dt);
            // The label pulses when the percentage is above 97, that is, when the power-up is
            // close.
            if (splashes > 97) {
                game.GetSpriteBatch().DrawString(game.mTextFont, splashes + LocalizedText.Get(184328659),
                    drawPosition, pulseEffect.ReturnColor());
            } else {
                game.GetSpriteBatch().DrawString(game.mTextFont, splashes + LocalizedText.Get(184328659),
                    drawPosition, Color.White);
            }


            BarRect.X = 30 + mHomeBarXPos;
            BarRect.Y = 77 + mHomeBarYPos;
            BarRect.Width = 130;
            BarRect.Height = 30;

            game.GetSpriteBatch().Draw(GameAssets.ButtonIdle, BarRect, null, Palette.WhiteSmoke);
            
            drawPosition.X = 90 + mHomeBarXPos;
            drawPosition.Y = 82 + mHomeBarYPos;
            BarRect.X = 40 + mHomeBarXPos;
            BarRect.Y = 82 + mHomeBarYPos;
            BarRect.Width = 25;
            BarRect.Height = 25;

            game.GetSpriteBatch().Draw(mHomeBarT2D, BarRect, null, Color.White);

            // Remaining house hit points as a whole percentage; below 10 the label pulses.
            int housePercent = (int)(level.HouseHitpoints / level.MaxHouseHitPoints * 100.0f);
            if (housePercent < 10)
            {
                game.GetSpriteBatch().DrawString(game.mTextFont, housePercent + LocalizedText.Get(184328659),
                    drawPosition, pulseEffect.ReturnColor());
            } else {
                game.GetSpriteBatch().DrawString(game.mTextFont, housePercent + LocalizedText.Get(184328659), 
                    drawPosition, Color.White);
            }

            // Ends the batch so that each card can begin its own with different render states.
            game.GetSpriteBatch().End();

            for (int i = 0; i < playerTeam.Players.Count; i++)
            {
                Player p = playerTeam.Players[i];
                // Card frames step 115 px per player, while the face, gauges and text below step
                // 110 px from startWidth.
                int xstart = i * 115;

                BarRect.X = startWidth + xstart + mHomeBarXPos;
                BarRect.Y = 10 + mHomeBarYPos;
                BarRect.Width = 100;
                BarRect.Height = 100;

                // Dead players' cards are drawn through GameAssets.SpriteEffect with point
                // sampling; living players use a plain non-premultiplied batch.
                if (p.IsDead)
                {
                    game.GetSpriteBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, 
                        SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone, 
                        GameAssets.SpriteEffect);                    
                }   
                else
                {
                    game.GetSpriteBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                }                

                game.GetSpriteBatch().Draw(FrameTexture, BarRect, Palette.White);

                drawPosition.X = startWidth + i * 110 + mHomeBarXPos;
                drawPosition.Y = 50 + mHomeBarYPos;

                BarRect.X = (int)drawPosition.X + 20;
                BarRect.Y = 15 + mHomeBarYPos;
                BarRect.Width = 40;
                BarRect.Height = 40;

                if (p.IsDead)
                {
                    game.GetSpriteBatch().Draw(p.CharacterType.SpriteFacePix, BarRect, Color.Gray);

                    
                    // Health is turned into a whole 0..100 percentage to choose an overlay icon; a
                    // null result means no icon is drawn.
                    Texture2D temp = GameAssets.GetHealthIcon((int)(p.CurrentHealth/p.CharacterType.MaxHealth*100.0f));
                    if(temp != null)
                        game.GetSpriteBatch().Draw(temp, BarRect, Palette.Shadow);
                }
                else
                {
                    game.GetSpriteBatch().Draw(p.CharacterType.SpriteFacePix, BarRect, Color.White);
                
                    Texture2D temp = GameAssets.GetHealthIcon((int)(p.CurrentHealth/p.CharacterType.MaxHealth*100.0f));
                    if(temp != null)
                        game.GetSpriteBatch().Draw(temp, BarRect, Palette.White);
                }

                // From here drawPosition tracks the card column, 10 px right of where the face was
                // placed.
                drawPosition.X += 10;
                drawPosition.Y = 7 + mHomeBarYPos;
                
                //Healthbar
                DrawHorizontalGauge((int)drawPosition.X, (int)drawPosition.Y + 75, p.HealthInPercent, 80, 14);

                MessageTextSize.X = drawPosition.X + 30;
                MessageTextSize.Y = drawPosition.Y + 75;
                Color color = Color.Green;

                // At health above 99 the value has three digits, so the text moves 5 px left.
                if(p.CurrentHealth > 99.0f)
                    MessageTextSize.X -= 5;

                // The colour is picked from the health fraction: for example, 0.35 gives Orange,
                // and 0.8 or more keeps Green.
                if(p.HealthInPercent < 0.1f)
                    color = Color.Red;
                else if(p.HealthInPercent < 0.2f)
                    color = Color.OrangeRed;
                else if(p.HealthInPercent < 0.4f)
                    color = Color.Orange;
                else if(p.HealthInPercent < 0.6f)
                    color = Color.Yellow;
                else if(p.HealthInPercent < 0.8f)
                    color = Color.LightGreen;

                game.GetSpriteBatch().DrawString(game.mTextFont,
                    Convert.ToString((int)(p.CurrentHealth)), MessageTextSize, color);

                // The special-ability cooldown is shown as a vertical 25x52 gauge with the
                // ability's icon, to the right of the column.
                DrawVerticalGauge((int)drawPosition.X + 55, (int)drawPosition.Y + 20, p.SpecialAbilityCurrentCoolDownPercent
                    , 25, 52, p.CharacterType.SpecialAbilityIconTexture);

                FaceRect.X = (int)drawPosition.X;
                FaceRect.Y = (int)drawPosition.Y + 60;
                // The gun icon is drawn at half its texture size.
                FaceRect.Width = (int)(p.CurrentGun.GunType.IconSprite.Width * 0.5f);
                FaceRect.Height = (int)(p.CurrentGun.GunType.IconSprite.Height * 0.5f);
                
                game.GetSpriteBatch().Draw(p.CurrentGun.GunType.IconSprite,
                       FaceRect, Color.White);

                // A StartAmmo of -1 marks a gun with no ammo count, so a localized label is shown
                // instead of a number. Otherwise the count is read from AmmoCounts, indexed by the
                // gun's ammo type.
                if (p.CurrentGun.GunType.StartAmmo != -1)
                {
                    drawPosition.X = BarRect.X - 45;
                    drawPosition.Y = drawPosition.Y + 45;

                    game.GetSpriteBatch().DrawString(game.mTextFont,
                        Convert.ToString(p.AmmoCounts[(int)p.CurrentGun.GunType.AmmoType])
                        , drawPosition, Color.White);
                }
                else
                {
                    drawPosition.X = BarRect.X - 45;
                    drawPosition.Y = drawPosition.Y + 45;
                    game.GetSpriteBatch().DrawString(game.mTextFont,
                        LocalizedText.Get(184328619)
                        , drawPosition, Color.White);
                }

                // Write NAME
                drawPosition.X -= 10;
                // The name goes 53 px above the ammo line and 10 px further left.
                drawPosition.Y -= 53;

                game.GetSpriteBatch().DrawString(game.mTextFont,
                          p.CharacterType.Name
                        , drawPosition, Color.White);

                if (p.IsDead)
                {
                    drawPosition.X = BarRect.X - 50;
                    // This Y is absolute and does not include the HUD offset used by the other
                    // elements.
                    drawPosition.Y = 30;
                    game.GetSpriteBatch().DrawString(game.mImpactFont, LocalizedText.Get(184328613), drawPosition
                        , Color.DarkGray);
                    // The revive countdown is shown only while the team as a whole is not flagged
                    // dead.
                    if(!playerTeam.IsDead)
                    {
                        drawPosition.X += 20;
                        drawPosition.Y += 40;
                        game.GetSpriteBatch().DrawString(game.mImpactFontBig, 
                            Convert.ToString((int)p.IsReviveTimer), drawPosition, Color.Red);
                    }
                }
                // Closes this card's batch, so the next card can begin with its own render states.
                game.GetSpriteBatch().End();
            }

            // Reopens a plain batch so a batch is open on return, as it was on entry.
            game.GetSpriteBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
        }

        #endregion
    }
}
