/*
 * Draws one player's build menu and the timed message banner for the in-game scene, all through
 * the shared sprite batch. DrawBuildMenu anchors the menu to the player's projected screen
 * position in single player, or to a fixed per-player anchor in multiplayer. It then draws either
 * the category cards or the eight item slots of the current category, followed by a rotating
 * selection marker, the selected slot's price and a tooltip card from DrawInfoCard.
 * GetUpgradeLabel turns a house-extension level into its slot label. DrawMessageBanner counts
 * BannerTimer down, fades and pulses the banner, and sometimes spawns particles. Both draw methods
 * overwrite shared scene fields such as drawPosition, LabelPosition, BarRect, FaceRect,
 * AnchorPosition, TooltipPosition and CurrentItemId, so after a call those fields hold whatever
 * was drawn last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RendaTro;
using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : Screen2
    {
        /// <summary>
        /// Draws the whole build menu of one player for this frame through game.GetSpriteBatch(),
        /// without beginning or ending that batch itself. Category mode shows cards; purchase mode
        /// shows the items of player.CurrentBuildCategoryId, and both end with the selection marker
        /// and a tooltip card.
        /// </summary>
        private void DrawBuildMenu(Player player, float effectAlpha)
        {
            // determine position of this portion
            int maxHouseHitPoints = (int)level.MaxHouseHitPoints;
            int houseHitPoints = (int)level.HouseHitpoints;
            // A local copy of the selected slot, so it can be remapped from 0 to 8 in category
            // mode without touching player.BuildButSelIndex. That remap sends the marker to the
            // card drawn at SlotOrigins[8].
            int indexPlayerBuildIndex = player.BuildButSelIndex;
            // Stays null unless the second purchase pass draws a price for the selected slot; the
            // price is then drawn again on a black backing after the selection marker.
            string moneyString = null;
            Vector2 moneyPos=Vector2.Zero;
            Color moneyColor = Color.White;
            Vector2 backingDrawPosition;
            // The viewport is only used in single player, to project the player's world position
            // to screen pixels.
            Viewport viewport = game.GraphicsDevice.Viewport;

            // for single player
            if (playerTeam.ValidPlayerCount <= 1)
            {
                // Projects with the camera's projection and view matrices and an identity world
                // matrix, giving screen X and Y in pixels and depth in Z; only X and Y are used
                // below.
                AnchorPosition = viewport.Project(player.DrawPositionWithMovementUpDown, camera.GetProjectionMatrix(),
                        camera.GetViewMatrix(), Matrix.Identity); 
                // Keeps the anchor no higher than 430 px on screen. A player projected at Y 300
                // still gets the menu laid out as if at 430, because everything below is placed at
                // offsets from this anchor.
                if (AnchorPosition.Y < 430f) AnchorPosition.Y = 430;
                // The backing sits relative to slot 0's origin plus the anchor. With
                // SlotOrigins[0] at (200,300) and an anchor of (640,430), it lands at (645,445).
                backingDrawPosition.X = SlotOrigins[0].X + AnchorPosition.X-195;
                backingDrawPosition.Y = SlotOrigins[0].Y + AnchorPosition.Y-285; 
            }
            // for multi player
            else
            {
                // In multiplayer each player index needs an entry in PlayerAnchors, and the menu
                // stays at that fixed spot whatever the camera does.
                backingDrawPosition.X = PlayerAnchors[player.Index].X - 112;
                backingDrawPosition.Y = PlayerAnchors[player.Index].Y - 182;
                // The anchor is also copied into AnchorPosition, because the slot, tooltip and
                // marker positions below all read AnchorPosition in both modes.
                AnchorPosition.X = PlayerAnchors[player.Index].X;
                AnchorPosition.Y = PlayerAnchors[player.Index].Y;
            }
            // drawPosition here only serves to derive the tooltip position. Both slot loops
            // overwrite it before drawing anything.
            drawPosition.X = (SlotOrigins[0].X + AnchorPosition.X)-(50);
            drawPosition.Y = (SlotOrigins[0].Y + AnchorPosition.Y)-(50);
            
            // define the general positions for the tooltip part...
            this.TooltipPosition.X = drawPosition.X -150;
            // The tooltip card goes 150 px left of and 20 px below that point. DrawMessageBanner
            // zeroes TooltipPosition, but it is set again here on every call before DrawInfoCard
            // reads it.
            this.TooltipPosition.Y = drawPosition.Y + 20;

            // backing for the build mnu
            LabelPosition.X = backingDrawPosition.X;
            // LabelPosition is a scratch position reused all through this method; here it puts the
            // build icon 20 px above the backing.
            LabelPosition.Y = backingDrawPosition.Y-20;
            game.GetSpriteBatch().Draw(BuildIconTexture, LabelPosition, null, Palette.White);
            
            // category selected mark
            if (player.IsInCategoryBuildMenu)
            {
                // In category mode the player's character face is drawn as an 85 by 85 square, 85
                // px right of and 117 px below the backing.
                BarRect.X = (int)backingDrawPosition.X + 85;
                BarRect.Y = (int)backingDrawPosition.Y + 117;

                BarRect.Width = BarRect.Height = 85;
                game.GetSpriteBatch().Draw(player.CharacterType.SpriteFacePix, BarRect, null, Color.White);
            }
            int i;
            
            // in category selection menu
            if (player.IsInCategoryBuildMenu)
            {
                // Category mode draws eight cards. Position 0 takes both its origin and its
                // texture from index 8, so SlotOrigins and CardTextures need at least nine
                // entries.
                for (i = 0; i < 8; i++)
                {
                    // j picks the card texture. It equals i for cards 1 to 7 and is set to 8 for
                    // the first card.
                    var j = i;
                    if (i == 0)
                    {
                        // Each position is origin plus anchor minus ReferenceResolutionHalf. With
                        // SlotOrigins[8] at (10,20), an anchor of (640,430) and a half resolution
                        // of (640,360), the card lands at (10,90).
                        drawPosition.X = (SlotOrigins[8].X + AnchorPosition.X)-ReferenceResolutionHalf.X;
                        drawPosition.Y = (SlotOrigins[8].Y + AnchorPosition.Y)-ReferenceResolutionHalf.Y;
                        j = 8;
                    }
                    else
                    {
                        drawPosition.X = (SlotOrigins[i].X + AnchorPosition.X) - ReferenceResolutionHalf.X;
                        drawPosition.Y = (SlotOrigins[i].Y + AnchorPosition.Y) - ReferenceResolutionHalf.Y;
                    }
                    game.GetSpriteBatch().Draw(CardTextures[j], drawPosition, Palette.White);
                }
            }
            else // in purchase turret menu
            {
                // First purchase pass: draws each slot's icon and its affordability, lock or
                // extension overlays. The prices come in the second pass.
                for (i = 0; i < 8; i++)
                {
                    // The position is recomputed for every slot, so any shift made to drawPosition
                    // inside an iteration affects only that slot.
                    drawPosition.X = (SlotOrigins[i].X + AnchorPosition.X)-ReferenceResolutionHalf.X;
                    drawPosition.Y = (SlotOrigins[i].Y + AnchorPosition.Y)-ReferenceResolutionHalf.Y;

                    // get the map position for turret type
                    CurrentItemId = BuildButtonIndices[player.CurrentBuildCategoryId, i];

                    // Slot 0 counts as unlocked in every category. Slots 1 to 7 read their
                    // category's unlock array at i - 1, so category 2 slot 3 reads
                    // ExplosivesUnLocked[2]. A category id outside 0 to 5 matches no branch and
                    // gets the locked drawing.
                    if (CurrentItemId > -1)
                    {
                        // if map position valid and isn't locked
                        if ((player.CurrentBuildCategoryId == 0 && ((i >= 1 && i < 8 && level.BaitsUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 1 && ((i >= 1 && i < 8 && level.PlantsUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 2 && ((i >= 1 && i < 8 && level.ExplosivesUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 3 && ((i >= 1 && i < 8 && level.LightsUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 4 && ((i >= 1 && i < 8 && level.AmmoUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 5 && ((i >= 1 && i < 8 && level.HouseUnLocked[i - 1]) || i == 0)))
                        {
                            // The item sprite goes down first, so the red tint, the out-of-ammo
                            // text and the extension overlays all land on top of it.
                            game.GetSpriteBatch().Draw(GameAssets.BuildStuffTypesById[CurrentItemId].Sprite, drawPosition, Palette.White);
                            drawPosition.Y -= 0;

                            // can't afford
                            bool outOfAmmo = false;
                            // Ids 60 to 69 are ammo, converted to an AmmoType by subtracting 60,
                            // so id 63 becomes AmmoType 3. If the cost already exceeds the team's
                            // cash, || skips CanBuyAmmoType, and outOfAmmo stays false so no text
                            // is drawn.
                            if (GameAssets.BuildStuffTypesById[CurrentItemId].Cost > playerTeam.Cash ||
                                (CurrentItemId >= 60 && CurrentItemId < 70 && !player.CanBuyAmmoType((AmmoType)(CurrentItemId - 60), ref outOfAmmo)))
                            {
                                // The faded red overlay marks a slot that cannot be bought now,
                                // either for lack of cash or because the ammo type can't be
                                // bought.
                                game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.FadedRed);
                                if (CurrentItemId >= 60 && CurrentItemId < 70)
                                {
                                    if (outOfAmmo)
                                    {
                                        // The text is shifted 6 px left and 16 px down from the
                                        // slot's corner. The shift lasts only for this slot, since
                                        // the next iteration recomputes drawPosition.
                                        drawPosition.X -= 6;
                                        drawPosition.Y += 16;
                                        game.GetSpriteBatch().DrawString(game.HUDOutlineFont, "Out Of Ammo", drawPosition, Palette.White);
                                    }
                                }
                            }

                            // mansion improvements
                            if (CurrentItemId == 70 && this.level.MansionExtensionGrandMa == 1) // ma was bought
                            {
                                // Ids 70 to 76 are house extensions. Each draws its upgrade text
                                // in black at +15,+10 and then in white at +14,+9, so the white
                                // copy sits over a one-pixel shadow. When the level field equals
                                // the value tested for that id, the slot is first darkened in
                                // black and then covered by ExtensionOverlayTexture.
                                game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.Black);
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                // The label comes from the level's current extension value, not
                                // from the item. A GrandMa value of 1 shows "+ 10% power", and
                                // values outside 1 to 3 give string.Empty.
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(level.MansionExtensionGrandMa), LabelPosition, Palette.Black);
                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(level.MansionExtensionGrandMa), LabelPosition, Palette.White);
                                // The overlay is drawn after both text copies, so it covers the
                                // label as well as the sprite.
                                game.GetSpriteBatch().Draw(this.ExtensionOverlayTexture, drawPosition, Palette.White);
                            }
                            else if (CurrentItemId == 70)
                            {
                                // While the extension field is not 1, the slot shows only the two
                                // label copies and no dark overlay.
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(level.MansionExtensionGrandMa), LabelPosition, Palette.Black);
                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(level.MansionExtensionGrandMa), LabelPosition, Palette.White);
                            
                            }
                            // grampy bought
                            else if (CurrentItemId == 71 && this.level.MansionExtensionGrandPa == 1) 
                            {
                                // Id 71 tests MansionExtensionGrandPa against 1, the same test as
                                // id 70, and uses the same darken, label and overlay order.
                                game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.Black);
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionGrandPa), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionGrandPa), LabelPosition, Palette.White);
                                // As with id 70, the overlay is submitted last so it covers the
                                // outlined label.
                                game.GetSpriteBatch().Draw(this.ExtensionOverlayTexture, drawPosition, Palette.White);
                            
                            }
                            else if (CurrentItemId == 71)
                            {

                                // While MansionExtensionGrandPa is not 1, only the label pair is
                                // drawn over the sprite.
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionGrandPa), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionGrandPa), LabelPosition, Palette.White);
                            }
                            // wind wheel bought
                            else if (CurrentItemId == 72 && this.level.MansionExtensionWindWheel == 3) 
                            {
                                // Id 72 counts as bought at MansionExtensionWindWheel 3, whose
                                // label is "+ 10% speed".
                                game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.Black);
                                // This branch also draws the label once in HUDFont at the
                                // unshifted slot corner, before the outlined pair.
                                game.GetSpriteBatch().DrawString(game.HUDFont, this.GetUpgradeLabel(this.level.MansionExtensionWindWheel), drawPosition, Palette.Black);
                                
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionWindWheel), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionWindWheel), LabelPosition, Palette.White);
                                // The overlay is again last, over all three text draws.
                                game.GetSpriteBatch().Draw(this.ExtensionOverlayTexture, drawPosition, Palette.White);
                            }
                            else if (CurrentItemId == 72)
                            {

                                // While the wind wheel is not at 3, only the outlined label pair
                                // is drawn.
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionWindWheel), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionWindWheel), LabelPosition, Palette.White);

                            }

                            // sniper bought
                            else if (CurrentItemId == 73 && this.level.MansionExtensionSniper == 1)
                            {
                                // Id 73 counts as bought at MansionExtensionSniper 1, so its label
                                // is "+ 10% power".
                                game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.Black);
                                // Like the wind wheel, the sniper branch adds one HUDFont copy of
                                // the label at the slot corner.
                                game.GetSpriteBatch().DrawString(game.HUDFont, this.GetUpgradeLabel(this.level.MansionExtensionSniper), drawPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionSniper), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionSniper), LabelPosition, Palette.White);
                                game.GetSpriteBatch().Draw(this.ExtensionOverlayTexture, drawPosition, Palette.White);
                            }
                            else if (CurrentItemId == 73)
                            {
                                // While the sniper field is not 1, only the outlined label pair is
                                // drawn.
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionSniper), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionSniper), LabelPosition, Palette.White);

                            }

                            // brain extractor bought
                            else if (CurrentItemId == 74 && this.level.MansionExtensionBrainExtractor == 3)
                            {
                                // Id 74 counts as bought at MansionExtensionBrainExtractor 3,
                                // whose label is "+ 10% speed".
                                game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.Black);
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionBrainExtractor), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionBrainExtractor), LabelPosition, Palette.White);
                                game.GetSpriteBatch().Draw(this.ExtensionOverlayTexture, drawPosition, Palette.White);
                            }
                            else if (CurrentItemId == 74)
                            {
                                // While the brain extractor field is not 3, the slot keeps its
                                // plain look with just the label pair.
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionBrainExtractor), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionBrainExtractor), LabelPosition, Palette.White);

                            }
                            // fertilizer bought
                            else if (CurrentItemId == 75 && this.level.MansionExtensionFertilizer == 3) 
                            {
                                // Id 75 counts as bought at MansionExtensionFertilizer 3, which
                                // also maps to "+ 10% speed".
                                game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.Black);
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionFertilizer), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionFertilizer), LabelPosition, Palette.White);
                                game.GetSpriteBatch().Draw(this.ExtensionOverlayTexture, drawPosition, Palette.White);
                            }
                            else if (CurrentItemId == 75)
                            {
                                // While the fertilizer field is not 3, only the label pair is
                                // drawn.
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionFertilizer), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionFertilizer), LabelPosition, Palette.White);

                            }
                            // armor bought
                            else if (CurrentItemId == 76 && this.level.MansionExtensionArmor == 2) 
                            {
                                // Id 76 counts as bought at MansionExtensionArmor 2, whose label
                                // is "+ 1 clip".
                                game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.Black);
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionArmor), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionArmor), LabelPosition, Palette.White);
                                game.GetSpriteBatch().Draw(this.ExtensionOverlayTexture, drawPosition, Palette.White);
                            }
                            else if (CurrentItemId == 76)
                            {
                                // While the armor field is not 2, only the label pair is drawn.
                                LabelPosition = drawPosition;
                                LabelPosition.X += 15;
                                LabelPosition.Y += 10;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionArmor), LabelPosition, Palette.Black);

                                LabelPosition = drawPosition;
                                LabelPosition.X += 14;
                                LabelPosition.Y += 9;
                                game.GetSpriteBatch().DrawString(game.HUDOutlineFont, this.GetUpgradeLabel(this.level.MansionExtensionArmor), LabelPosition, Palette.White);

                            }
                        }
                        else
                        {
                            // A locked item still shows its sprite, tinted faded red and topped by
                            // IconTexture. The second pass draws no price for it, because it
                            // repeats the same unlock test.
                            game.GetSpriteBatch().Draw(GameAssets.BuildStuffTypesById[CurrentItemId].Sprite, drawPosition, Palette.White);
                            game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.FadedRed);
                            game.GetSpriteBatch().Draw(IconTexture, drawPosition, Palette.White);
                            drawPosition.Y -= 0;
                        }
                    }
                    else if (CurrentItemId == -1)
                    {
                        // -1 in BuildButtonIndices marks a blocked slot.
                        game.GetSpriteBatch().Draw(BlockedSlotTexture, drawPosition, Palette.White);
                    }
                    else
                    {
                        // Any id below -1 falls through to the empty-slot texture.
                        game.GetSpriteBatch().Draw(EmptySlotTexture, drawPosition, Palette.White);
                    }
                }

                // Second purchase pass. Prices are submitted only after every slot's icon, so no
                // later slot's sprite can cover an earlier slot's price.
                for (i = 0; i < 8; i++)
                {
                    drawPosition.X = (SlotOrigins[i].X + AnchorPosition.X) - ReferenceResolutionHalf.X;
                    drawPosition.Y = (SlotOrigins[i].Y + AnchorPosition.Y) - ReferenceResolutionHalf.Y;

                    // The id is looked up again, because the first pass left CurrentItemId at slot
                    // 7's value.
                    CurrentItemId = BuildButtonIndices[player.CurrentBuildCategoryId, i];

                    if (CurrentItemId > -1)
                    {
                        // This unlock test matches the first pass. Slot 0 always counts as
                        // unlocked, and slots 1 to 7 read their category array at i - 1.
                        if ((player.CurrentBuildCategoryId == 0 && ((i >= 1 && i < 8 && level.BaitsUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 1 && ((i >= 1 && i < 8 && level.PlantsUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 2 && ((i >= 1 && i < 8 && level.ExplosivesUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 3 && ((i >= 1 && i < 8 && level.LightsUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 4 && ((i >= 1 && i < 8 && level.AmmoUnLocked[i - 1]) || i == 0))
                            || (player.CurrentBuildCategoryId == 5 && ((i >= 1 && i < 8 && level.HouseUnLocked[i - 1]) || i == 0)))
                        {
                            // Both flags stay false for non-ammo items, because only ids 60 to 69
                            // call CanBuyAmmoType.
                            bool outOfAmmo = false;
                            bool canBuyAmmo = false;
                            if (CurrentItemId >= 60 && CurrentItemId < 70)
                            {
                                canBuyAmmo = player.CanBuyAmmoType((AmmoType)(CurrentItemId - 60), ref outOfAmmo);
                            }

                            // Ammo that can't be bought for a reason other than being out of ammo
                            // gets the lock overlay and no price. Out-of-ammo items and all other
                            // items go on to the cost checks.
                            if (!outOfAmmo && CurrentItemId >= 60 && CurrentItemId < 70 && !canBuyAmmo)
                            {
                                game.GetSpriteBatch().Draw(mBuildCoolDownTexture, drawPosition, Palette.LockedTint);
                                game.GetSpriteBatch().Draw(AmmoLockTexture, drawPosition, Palette.White);
                                drawPosition.X -= 0;
                                // The 25 px drop applies only to this slot, since the next
                                // iteration recomputes drawPosition.
                                drawPosition.Y += 25;
                            }
                            // just flat out don't have cash for it.
                            else if (GameAssets.BuildStuffTypesById[CurrentItemId].Cost > playerTeam.Cash)
                            {
                                // An unaffordable price is drawn in red, 10 px above the slot's
                                // corner.
                                drawPosition.Y -= 10;
                                // Cost strings shorter than four characters move 15 px right, so
                                // "50" sits further in than "1500".
                                if (GameAssets.BuildStuffTypesById[CurrentItemId].CostString.Length < 4)
                                {
                                    drawPosition.X += 15;
                                }
                                game.GetSpriteBatch().DrawString(game.HUDFont, GameAssets.BuildStuffTypesById[CurrentItemId].CostString,
                                drawPosition, Color.Red);

                                // Only the selected slot's price, colour and final position are
                                // kept for the highlighted redraw after the marker.
                                if (i == indexPlayerBuildIndex)
                                {
                                    moneyString = GameAssets.BuildStuffTypesById[CurrentItemId].CostString;
                                    moneyPos = drawPosition;
                                    moneyColor = Color.Red;
                                }
                            }
                            else if (GameAssets.BuildStuffTypesById[CurrentItemId].Cost <= playerTeam.Cash)
                            {
                                drawPosition.Y -= 10;
                                // Ids from 70 up get a 90 px shadow bar and are shifted 10 px
                                // left. Cheaper item types use a 70 px bar.
                                if (CurrentItemId >= 70)
                                {
                                    drawPosition.X -= 10;
                                    // The shadow bar starts Max_EnemyHandSlots px left of the text
                                    // and is 20 px tall, and it is drawn before the text so it
                                    // sits behind it.
                                    BarRect.X = (int)drawPosition.X - Max_EnemyHandSlots;
                                    BarRect.Y = (int)drawPosition.Y;
                                    BarRect.Width = 90;
                                    BarRect.Height = 20;

                                    game.GetSpriteBatch().Draw(game.PixelTexture, BarRect, Palette.ShadowBlack);

                                    if (GameAssets.BuildStuffTypesById[CurrentItemId].CostString.Length < 4)
                                    {
                                        drawPosition.X += 15;
                                    }
                                    game.GetSpriteBatch().DrawString(game.HUDFont, GameAssets.BuildStuffTypesById[CurrentItemId].CostString,
                                    drawPosition, Color.Green);

                                    // Same selected-slot capture as the red case, but green.
                                    if (i == indexPlayerBuildIndex)
                                    {
                                        moneyString = GameAssets.BuildStuffTypesById[CurrentItemId].CostString;
                                        moneyPos = drawPosition;
                                        moneyColor = Color.Green;
                                    }
                                }
                                else
                                {
                                    // Ids below 70 get the 70 px shadow bar at the same offset,
                                    // with no leftward shift.
                                    BarRect.X = (int)drawPosition.X - Max_EnemyHandSlots;
                                    BarRect.Y = (int)drawPosition.Y;
                                    BarRect.Width = 70;
                                    BarRect.Height = 20;

                                    game.GetSpriteBatch().Draw(game.PixelTexture, BarRect, Palette.ShadowBlack);	
                                    if (GameAssets.BuildStuffTypesById[CurrentItemId].CostString.Length < 4)
                                    {
                                        drawPosition.X += 15;
                                    }
                                    game.GetSpriteBatch().DrawString(game.HUDFont, GameAssets.BuildStuffTypesById[CurrentItemId].CostString,
                                    drawPosition, Color.Green);

                                    // The selected slot's green price is remembered for the
                                    // highlighted redraw.
                                    if (i == indexPlayerBuildIndex)
                                    {
                                        moneyString = GameAssets.BuildStuffTypesById[CurrentItemId].CostString;
                                        moneyPos = drawPosition;
                                        moneyColor = Color.Green;
                                    }
                                }
                            }
                            else if (!outOfAmmo)
                            {
                                if (canBuyAmmo)
                                {
                                    drawPosition.Y -= 10;
                                    if (GameAssets.BuildStuffTypesById[CurrentItemId].CostString.Length < 4)
                                    {
                                        drawPosition.X += 15;
                                    }
                                    game.GetSpriteBatch().DrawString(game.HUDOutlineFont, GameAssets.BuildStuffTypesById[CurrentItemId].CostString,
                                    drawPosition, Color.Green);

                                    if (i == indexPlayerBuildIndex)
                                    {
                                        moneyString = GameAssets.BuildStuffTypesById[CurrentItemId].CostString;
                                        moneyPos = drawPosition; 
                                        moneyColor = Color.Green;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // In category mode the first card sits at SlotOrigins[8], so selection index 0 is
            // remapped to 8 to keep the marker over it.
            if (indexPlayerBuildIndex == 0 && player.IsInCategoryBuildMenu)
            {
                indexPlayerBuildIndex = 8;
            }

            // The marker is positioned from the selected slot's origin plus the anchor, with fixed
            // offsets of 98 and 152 px.
            drawPosition.X = (SlotOrigins[indexPlayerBuildIndex].X + AnchorPosition.X)-98;
            drawPosition.Y = (SlotOrigins[indexPlayerBuildIndex].Y + AnchorPosition.Y)-152;
            // Adding SelectionOrigin compensates for the draw call pivoting on that origin. With
            // an origin of (50,50) the position moves by 49 px on each axis, and the marker then
            // rotates by SelectionRotation at 1.4 times its size.
            drawPosition.X += SelectionOrigin.X-1;
            drawPosition.Y += SelectionOrigin.Y-1;
            game.GetSpriteBatch().Draw(mBuildSelTexture, drawPosition, null, Palette.White, SelectionRotation, SelectionOrigin, 1.4f, SpriteEffects.None, 0);

            // draw money amount
            if (moneyString != null)
            {
                // The black backing runs 15 px per character by 30 px, starting 4 px left of and 2
                // px above the text. A four-character price gets a 60 px backing.
                game.GetSpriteBatch().Draw(game.PixelTexture, new Rectangle((int)moneyPos.X - 4, (int)moneyPos.Y - 2, moneyString.Length * 15, 30), Palette.Black);
                game.GetSpriteBatch().DrawString(game.HUDFont, moneyString, moneyPos, moneyColor);
            }

            string buildMenuTitle;
            string buildMenuInfoLine0;
            string buildMenuInfoLine1;
            string buildMenuInfoLine2;
            Color buildMenuInfoColor0;
            Color buildMenuInfoColor1;
            Color buildMenuInfoColor2;
            Color buildMenuInfoColor3;
            
            // In category mode the card shows four white lines from the category tooltip arrays,
            // indexed by category id, and the method returns before the item tooltip lookup.
            if (player.IsInCategoryBuildMenu)
            {
                buildMenuTitle = CategoryTooltipLines1[player.CurrentBuildCategoryId];
                buildMenuInfoLine0 = CategoryTooltipLines2[player.CurrentBuildCategoryId];
                buildMenuInfoLine1 = CategoryTooltipLines3[player.CurrentBuildCategoryId];
                buildMenuInfoLine2 = CategoryTooltipLines4[player.CurrentBuildCategoryId];
                buildMenuInfoColor0 = Color.White;
                buildMenuInfoColor1 = Color.White;
                buildMenuInfoColor2 = Color.White;
                buildMenuInfoColor3 = Color.White;
                DrawInfoCard(this.TooltipPosition,
                    buildMenuTitle, 
                    buildMenuInfoLine0, 
                    buildMenuInfoLine1, 
                    buildMenuInfoLine2, 
                    buildMenuInfoColor0,
                    buildMenuInfoColor1,
                    buildMenuInfoColor2,
                    buildMenuInfoColor3);
                return;
            }

            // CurrentItemId holds the id of the last slot drawn, slot 7, not the selected one, so
            // the selected slot is looked up again and only a real item gets its tooltip card.
            int mapId = BuildButtonIndices[player.CurrentBuildCategoryId, player.BuildButSelIndex];
            // A blocked or empty selected slot (id -1 or lower) gets no tooltip card in purchase
            // mode.
            if (mapId > -1)
            {
                // Each item supplies its own four tooltip lines and four colours, which
                // DrawInfoCard receives in the same order.
                buildMenuTitle = GameAssets.BuildStuffTypesById[mapId].ToolTipLine1;
                buildMenuInfoLine0 = GameAssets.BuildStuffTypesById[mapId].ToolTipLine2;
                buildMenuInfoLine1 = GameAssets.BuildStuffTypesById[mapId].ToolTipLine3;
                buildMenuInfoLine2 = GameAssets.BuildStuffTypesById[mapId].ToolTipLine4;
                buildMenuInfoColor0 = GameAssets.BuildStuffTypesById[mapId].ToolTipColor1;
                buildMenuInfoColor1 = GameAssets.BuildStuffTypesById[mapId].ToolTipColor2;
                buildMenuInfoColor2 = GameAssets.BuildStuffTypesById[mapId].ToolTipColor3;
                buildMenuInfoColor3 = GameAssets.BuildStuffTypesById[mapId].ToolTipColor4;
                DrawInfoCard(this.TooltipPosition,
                    buildMenuTitle,
                    buildMenuInfoLine0,
                    buildMenuInfoLine1,
                    buildMenuInfoLine2,
                    buildMenuInfoColor0,
                    buildMenuInfoColor1,
                    buildMenuInfoColor2,
                    buildMenuInfoColor3);
            }
        }

        /// <summary>
        /// Maps an extension level to its slot label: 1 gives "+ 10% power", 2 gives "+ 1 clip", 3
        /// gives "+ 10% speed", and any other value gives string.Empty.
        /// </summary>
        private string GetUpgradeLabel(int number)
        {
            switch (number)
            {
                case 1:
                    return "+ 10% power";
                case 2:
                    return "+ 1 clip";
                case 3:
                    return "+ 10% speed";
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// Draws the centred message banner at height y and counts BannerTimer down by elapsed on
        /// every call, so calling it more than once a frame makes the banner run faster.
        /// </summary>
        private void DrawMessageBanner(float elapsed, float y)
        {
            BannerTimer -= elapsed;
            BarRect.Height = 60; 
            float flashAlpha = 1f;
            if (BannerTimer > 8f)
            {
                // The banner fades in while the timer is above 8. At 9.5 alpha is 1 - 1.5 / 2 =
                // 0.25, at 10 it reaches 0, and above 10 it would go negative.
                flashAlpha = 1f - (BannerTimer - 8f) / 2f;
            }
            else if (BannerTimer < 2f)
            {
                flashAlpha = 1f;
            }
            // Negative alpha from a timer above 10 is clamped to 0.
            flashAlpha = (flashAlpha) < 0 ? 0 : flashAlpha;
            Color textDimColor;
            if (flashAlpha >= 1f)
            {
                // PulseTimer is reset to 0 once it reaches 2. It is not advanced in this method,
                // so the pulse only moves if it grows elsewhere.
                if (this.PulseTimer >= 2f)
                {
                    this.PulseTimer = 0f;
                }
                float flashAlpha1 = 0f;
                // The pulse is a triangle wave over 2 units, rising from 0 to 1 and falling back.
                // A PulseTimer of 1.5 gives 0.5, halfway between yellow and dark red.
                if (this.PulseTimer < 1f) flashAlpha1 = this.PulseTimer;
                else
                {
                    flashAlpha1 = 1f - (this.PulseTimer - 1f);
                }
                textDimColor = Palette.LerpColor(Color.Yellow, Color.DarkRed, flashAlpha1);
            }
            else
            {
                // While fading in, the text is tinted from white by flashAlpha instead of pulsing.
                textDimColor = Palette.LerpColor(Palette.White, flashAlpha);
            }
            // The bar width follows the banner text: measured width plus 45, plus the icon's width
            // and Max_EnemyHandSlots when an icon is set.
            MessageTextSize = game.HUDFont.MeasureString(BannerText);

            BarRect.Width = (int)MessageTextSize.X+45;
            BarRect.Height = 40;
            if (BannerIcon != null)
            {
                BarRect.Width += (BannerIcon.Width + Max_EnemyHandSlots);
            }
            // The bar is centred in the window, then shifted Max_EnemyHandSlots px left. A 1280 px
            // window and a 400 px bar give X = 440 before that shift.
            BarRect.X = (game.GetWindowWidth() - BarRect.Width) / 2 - Max_EnemyHandSlots;
            BarRect.Y = (int)y;

            // The backing's tint also follows flashAlpha, so it fades in along with the text.
            game.GetSpriteBatch().Draw(mGunInfoBackT2D, BarRect, 
                Palette.LerpColor(Palette.White, flashAlpha,0,.5f));
            // Five coin sprites, 25 by 15 px, sit at fixed X positions from 400 to 800 in steps of
            // 100 and 5 px above y, whatever the bar's width or position. They share the text's
            // pulsing tint.
            FaceRect.X = 400;
            FaceRect.Y = (int)y - 5;
            FaceRect.Width = 25;
            FaceRect.Height = 15;
            game.GetSpriteBatch().Draw(GameAssets.PickupCoin,
                FaceRect,
                textDimColor);
            FaceRect.X = 500;
            FaceRect.Y = (int)y - 5;
            FaceRect.Width = 25;
            FaceRect.Height = 15;
            game.GetSpriteBatch().Draw(GameAssets.PickupCoin,
                FaceRect,
                textDimColor);
            FaceRect.X = 600;
            FaceRect.Y = (int)y - 5;
            FaceRect.Width = 25;
            FaceRect.Height = 15;
            game.GetSpriteBatch().Draw(GameAssets.PickupCoin,
                FaceRect,
                textDimColor);
            FaceRect.X = 700;
            FaceRect.Y = (int)y - 5;
            FaceRect.Width = 25;
            FaceRect.Height = 15;
            game.GetSpriteBatch().Draw(GameAssets.PickupCoin,
                FaceRect,
                textDimColor);
            FaceRect.X = 800;
            FaceRect.Y = (int)y - 5;
            FaceRect.Width = 25;
            FaceRect.Height = 15;
            game.GetSpriteBatch().Draw(GameAssets.PickupCoin,
                FaceRect,
                textDimColor);
            drawPosition.X = BarRect.X + 40;
            if (BannerIcon != null)
            {
                // The icon is first centred vertically in the 40 px bar from its texture height,
                // then drawn as a 35 by 35 square 15 px lower and Max_EnemyHandSlots px left.
                drawPosition.Y = BarRect.Y + (BarRect.Height - BannerIcon.Height) / 2;
                FaceRect.X = (int)drawPosition.X - Max_EnemyHandSlots;
                FaceRect.Y = (int)drawPosition.Y + 15;
                FaceRect.Width = 35;
                FaceRect.Height = 35;


                game.GetSpriteBatch().Draw(BannerIcon, FaceRect,
                    Palette.LerpColor(Palette.White, flashAlpha, 0, 1));
                // The text start moves right by the icon's texture width, not by the 35 px drawn
                // width.
                drawPosition.X += BannerIcon.Width ;
            }
            drawPosition.X-=5;
            // The text starts 5 px left of that point and Max_EnemyHandSlots px below the bar top,
            // in the same colour as the coins.
            drawPosition.Y = BarRect.Y + Max_EnemyHandSlots;
            game.GetSpriteBatch().DrawString(game.HUDFont, BannerText,
                    drawPosition, textDimColor);
            drawPosition.X = BarRect.X + (BarRect.Width - (int)BannerOffset.X) / 2;

            drawPosition.Y = BarRect.Y - 30;
            drawPosition.X -= 75;
            drawPosition.Y = BarRect.Y - 35;
            // Resets the shared TooltipPosition. DrawBuildMenu sets it again before its own
            // tooltip draw, so the order of these calls doesn't change the tooltip.
            TooltipPosition.X = TooltipPosition.Y = 0;
            
            // Rand.Next(0, 3) returns 0, 1 or 2, so about one call in three spawns a particle at a
            // random point inside the bar.
            if (GameUtilities.Rand.Next(0, 3) == 0)
            {
                // Three of the particle's arguments are scaled by flashAlpha, so they are 0 while
                // the banner is fully faded out.
                ParticleManager.AddParticle(new Vector2(GameUtilities.RandomFloat(BarRect.X, BarRect.Right), GameUtilities.RandomFloat(BarRect.Top, BarRect.Bottom)),
                    new Vector2(GameUtilities.RandomFloat(-1, 1), GameUtilities.RandomFloat(0, -1)),
                    LaneTexture,
                    2F,
                    null,
                    1F*flashAlpha,
                    0.5F*flashAlpha,
                    0.1F*flashAlpha,
                    GameUtilities.RandomFloat(0.5f, 2f));
            }
        }


    }
}
