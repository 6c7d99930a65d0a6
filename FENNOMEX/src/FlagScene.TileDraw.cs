/*
 * Draws FlagScene's board as textured quads: animated cell sprites with a dark base, floating
 * dropped items, each map tile's walls, corners, charge bar, smoke and player markers, plus floor
 * layers and ground marks, and it also disposes the scene's buffers. Every draw goes through the
 * shared effect in the same order: set World and the second texture, call ApplyChanges, apply pass
 * 0, then draw one quad (4 vertices, 2 triangles) from whichever vertex buffer is bound. The
 * scratch fields idleTransform, hoverTransform, lookTarget and currentPosition are overwritten
 * before each use and carry nothing between calls. Effect state (diffuse color, intensity, clip,
 * fog, alpha compare) and the rasterizer state persist across draws, so each method leaves some of
 * it reset for later callers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using RendaTro;
using RendaTro.GameModel;
using FENNOMEX.Scene;

public sealed partial class FlagScene
{
    /// <summary>
    /// Draws the cell sprite at 0.8 scale, then a dark quad from FloorBuffer at BaseHeight and 2
    /// units toward -Z, then advances the cell's height. The sprite frame is (int)Heights[index] %
    /// 19. Height grows by elapsed * 11 per call, so at elapsed 0.05 it gains 0.55. Once it reaches
    /// 19 it resets to 0 and the cell is disabled. A cell at height 0 has a 1-in-90 chance per call
    /// of being enabled again.
    /// </summary>
    private void DrawAnimatedSprite(int index, float elapsed)
    {
        idleTransform = Matrix.CreateScale(0.8f, 0.8f, 1.0f) * Matrix.CreateTranslation(CellPositions[index]);
        effect.World = idleTransform;
        effect.SetSpecular(FinalCells[index]);
        effect.SetSecondTexture(WaveFrames[(int)(Heights[index]) % 19]);

        if (scene.CurrentGameStatus == InGameStatus.PrepareStatus)
        {
            // Fades the sprite during the prepare phase: at a status time of 0 the intensity is
            // 1.0, at 5 it is 0.5, and at 10 it is 0.
            effect.SetDiffuseIntensity(1.0f - scene.CurrentGameStatusTime / 10.0f);
        }
        else
        {
            effect.SetDiffuseIntensity(1.0f);
        }

        effect.ApplyChanges();
        effect.GetCurrentTechnique().Passes[0].Apply();
        // This first quad uses whatever vertex buffer was bound on entry, because FloorBuffer is
        // only bound for the second quad.
        game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

        // lookTarget starts as a copy of the cell position. It is then dropped to BaseHeight and
        // moved 2 back, which places the flattened dark quad under the sprite.
        lookTarget = CellPositions[index];
        game.GraphicsDevice.SetVertexBuffer(FloorBuffer);
        lookTarget.Y = BaseHeight;
        lookTarget.Z -= 2;
        idleTransform = Matrix.CreateScale(0.9f, 0.5f, 0.4f) * Matrix.CreateTranslation(lookTarget);
        effect.World = idleTransform;
        effect.SetDiffuseColor(Palette.BlackVector);
        // The dark quad's intensity is capped at 0.7, but a lower intensity left over from the
        // prepare-phase fade is kept.
        if (effect.GetDiffuseIntensity() > 0.7f)
        {
            effect.SetDiffuseIntensity(0.7f);
        }
        effect.SetVertexColorEnabled(true);
        effect.ApplyChanges();
        effect.GetCurrentTechnique().Passes[0].Apply();
        game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

        // Leaves WallBuffer bound and the effect at white diffuse, full intensity, with specular
        // and vertex color off.
        game.GraphicsDevice.SetVertexBuffer(WallBuffer);
        effect.SetVertexColorEnabled(false);
        effect.SetSpecular(false);
        effect.SetDiffuseIntensity(1.0f);

        effect.SetDiffuseColor(Palette.WhiteVector);
        // Checks the height cap before the re-enable roll, so a cell that just wrapped to 0 can be
        // re-enabled on the same call.
        if ((int)(Heights[index]) >= 19)
        {
            Heights[index] = 0;
            CellsEnabled[index] = false;
        }
        if ((int)(Heights[index]) == 0 && GameUtilities.Rand.Next(0, 90) == 0)
        {
            CellsEnabled[index] = true;
        }
        if (CellsEnabled[index])
        {
            Heights[index] += elapsed * 11;
        }
    }

    /// <summary>
    /// Walks team.Players in list order and returns the PlayerSlots entry of the first player whose
    /// tile position equals (tileX, tileY), with that player's Index in playerIndex. With no match
    /// it returns -1, and playerIndex holds the last player checked, or -1 if the team is empty.
    /// </summary>
    private int FindPlayerTileIndex(int tileX, int tileY, ref int playerIndex)
    {
        int slot = -1;
        playerIndex = -1;
        for (int i = 0; i < team.Players.Count; i++)
        {
            playerIndex = team.Players[i].Index;
            if (playerTilePositions[playerIndex].X == tileX && playerTilePositions[playerIndex].Y == tileY)
            {
                slot = PlayerSlots[playerIndex];
                return slot;
            }
        }
        return slot;
    }

    /// <summary>
    /// Draws each dropped item as one quad and returns the number drawn, which always equals
    /// droppedItems.Count. Each item is shaded by its tile's light value, pulses its emissive
    /// color, fades out after its blend-out start and bobs vertically. Afterwards the emissive
    /// color goes back to white and WallBuffer stays bound.
    /// </summary>
    private int DrawDroppedItems()
    {
        int drawCount = 0;
        game.GraphicsDevice.SetVertexBuffer(WallBuffer);
        effect.SetDiffuseColor(Palette.WhiteVector);
        game.GraphicsDevice.SetVertexBuffer(WallBuffer);
        for (int itemIndex = 0; itemIndex < droppedItems.Count; itemIndex++)
        {
            DroppedItem item = droppedItems[itemIndex];

            float lightValue = 0;
            // Uses the same strict bounds as DrawMapTile, so an item on row or column 0, or off
            // the map, gets a light value of 0 and renders black.
            if (item.TilePosition.X > 0 && item.TilePosition.Y > 0 && item.TilePosition.X < level.GameMap.WidthInTiles && item.TilePosition.Y < level.GameMap.HeightInTiles)
            {
                lightValue = level.GameMap.LightValues[item.TilePosition.X, item.TilePosition.Y];
            }
            effect.SetDiffuseColor(new Color(lightValue, lightValue, lightValue).ToVector3());

            // The blend amount is a sine of cameraFov plus the item's timer, so it swings between
            // -1 and 1. Each item has its own phase because its DisplayTimer differs.
            effect.SetEmissiveColor(Palette.LerpVector(Palette.TintSunflower, Palette.TintSlate, (float)Math.Sin(cameraFov + item.DisplayTimer)));
            if (item.DisplayTimer > item.ShowBlendOutStartTime)
            {
                // The elapsed fade time is divided by ShowBlendOutEndTime itself, not by the gap
                // between start and end. With a start of 5 and an end of 2, a timer of 6 gives 0.5
                // and a timer of 7 gives 0.
                effect.SetDiffuseIntensity(1.0f - (item.DisplayTimer - item.ShowBlendOutStartTime) / item.ShowBlendOutEndTime);
            }
            else
            {
                effect.SetDiffuseIntensity(1.0f);
            }

            itemPosition = item.Position;
            // Raises the item by 1 + 2·sin(...), so its height offset ranges from -1 to 3 around
            // item.Position.
            itemPosition.Y += 1 + 2 * (float)Math.Sin(cameraFov * 0.5f + item.DisplayTimer);

            idleTransform = Matrix.CreateScale(droppedItems[itemIndex].mItemType.Scale) * Matrix.CreateTranslation(itemPosition);
            effect.World = idleTransform;
            effect.SetSecondTexture(droppedItems[itemIndex].mItemType.Sprite);
            effect.ApplyChanges();
            effect.GetCurrentTechnique().Passes[0].Apply();
            game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
            drawCount++;
        }
        effect.SetEmissiveColor(Palette.WhiteVector);
        return drawCount;
    }

    /// <summary>
    /// Draws one map tile and returns a partial draw count: the marker quads and the first quad of
    /// each smoke pair are not counted. Only interior tiles, with 0 &lt; tileX &lt; width and 0
    /// &lt; tileY &lt; height, draw anything. A non-null overrideTile replaces the map's tile and
    /// shows the selection cursor. Otherwise battery tiles take a charge-level variant. Dummy tiles
    /// return 0 right after the markers. The diffuse tint chosen below (light value, or red/green
    /// for marked players) stays on every later quad of the call except the charge bar.
    /// </summary>
    private int DrawMapTile(int tileX, int tileY, MapTileType overrideTile, bool flagA, bool flagB)
    {
        int drawCount = 0;
        MapTileType tileType;
        bool clipEnabled = false;
        HasAnyPlayer();

        // Row 0, column 0 and any coordinate at or beyond the map size skip all drawing. They
        // still reach the clip reset at the end and return 0.
        if (tileX > 0 && tileY > 0 && tileX < level.GameMap.WidthInTiles && tileY < level.GameMap.HeightInTiles)
        {
            #region 绘制当前位置
            if (scene.CurrentGameStatus == InGameStatus.GameRunningStatus)
            {
                // The cursor stack is a coin quad at (-10·tileX, lodDistance, -10·tileY + 2.4) and
                // two half-scale overlays 6 higher, offset -4 and +3 in X. For tile (3, 2) the
                // coin sits at X -30, Z -17.6, and the overlays at X -34 and -27, Z -17.8.
                if (overrideTile != null) //用于显示选择菜单光标的位置
                {
                    idleTransform = Matrix.CreateTranslation(tileX * -10, lodDistance, tileY * -10 + 2.4f);
                    effect.SetSecondTexture(GameAssets.PickupCoin);
                    effect.SetDiffuseIntensity(1.0f);
                    effect.World = idleTransform;
                    effect.SetDiffuseColor(Palette.WhiteVector);
                    effect.ApplyChanges();
                    effect.GetCurrentTechnique().Passes[0].Apply();
                    game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                    idleTransform = Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(tileX * -10 - 4, lodDistance + 6, tileY * -10 + 2.2f);
                    effect.SetSecondTexture(GameAssets.TileOverlays[5]);
                    effect.World = idleTransform;
                    effect.ApplyChanges();
                    effect.GetCurrentTechnique().Passes[0].Apply();
                    game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                    idleTransform = Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(tileX * -10 + 3, lodDistance + 6, tileY * -10 + 2.2f);
                    effect.SetSecondTexture(GameAssets.TileOverlays[20]);
                    effect.World = idleTransform;
                    effect.ApplyChanges();
                    effect.GetCurrentTechnique().Passes[0].Apply();
                    game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                }
                else
                {
                    // Draws the same three-quad stack once for every player, in list order, who is
                    // marked or opponent-marked and stands on this tile. Two such players on one
                    // tile draw it twice.
                    for (int i = 0; i < team.Players.Count; i++)
                    {
                        if (isPlayerMarked[team.Players[i].Index] || isOpponentMarked[team.Players[i].Index])
                        {
                            if (tileX == playerTilePositions[team.Players[i].Index].X && tileY == playerTilePositions[team.Players[i].Index].Y)
                            {
                                idleTransform = Matrix.CreateTranslation(tileX * -10, lodDistance, tileY * -10 + 2.4f);
                                effect.SetSecondTexture(GameAssets.PickupCoin);
                                effect.World = idleTransform;
                                effect.SetDiffuseColor(Palette.WhiteVector);
                                effect.ApplyChanges();
                                effect.GetCurrentTechnique().Passes[0].Apply();
                                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                                idleTransform = Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(tileX * -10 - 4, lodDistance + 6, tileY * -10 + 2.2f);
                                effect.SetSecondTexture(GameAssets.TileOverlays[5]);
                                effect.World = idleTransform;
                                effect.ApplyChanges();
                                effect.GetCurrentTechnique().Passes[0].Apply();
                                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                                idleTransform = Matrix.CreateScale(0.5f) * Matrix.CreateTranslation(tileX * -10 + 3, lodDistance + 6, tileY * -10 + 2.2f);
                                effect.SetSecondTexture(GameAssets.TileOverlays[20]);
                                effect.World = idleTransform;
                                effect.ApplyChanges();
                                effect.GetCurrentTechnique().Passes[0].Apply();
                                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                            }
                        }
                    }
                }
            }
            #endregion
            // Tiles with a light value of 0 or below are drawn without fog, and lit tiles with
            // fog. A SpriteUpMiddle or charge-bar draw later in this call forces fog back on
            // either way.
            float lightValue = level.GameMap.LightValues[tileX, tileY];
            if (lightValue <= 0)
            {
                effect.FogEnabled = false;
            }
            else
            {
                effect.FogEnabled = true;
            }

            #region 绘制方块下半部分
            // Position and scale come from matrices the map precomputes per tile. An override tile
            // is scaled only in Y by its YScale, and clipping is turned off for it.
            idleTransform = level.GameMap.TranslationMat[tileX, tileY];
            Matrix scaleMatrix;
            if (overrideTile != null)
            {
                tileType = overrideTile;
                effect.SetClipEnabled(false);
                scaleMatrix = Matrix.CreateScale(1, tileType.YScale, 1);
            }
            else
            {
                tileType = level.GameMap.MapTiles[tileX, tileY];
                effect.SetClipEnabled(clipEnabled);
                scaleMatrix = level.GameMap.ScaleMats[tileX, tileY];
            }

            //如果是电池
            if (overrideTile == null && tileType.Id == MapTileType._6020)
            {
                // The ratio of current charge to capacity picks the variant. A ratio of 0.25 gives
                // chargeTileEmpty, 0.4 gives chargeTileLow, 0.6 gives chargeTileMid and 0.8 gives
                // chargeTileHigh. At 0.9 and above the map's own tile type is kept.
                float temp = level.GameMap.MapTilesCharges[tileX, tileY] / tileType.Charges;
                if (temp < 0.15f)
                {
                    tileType = chargeTileEmpty;
                }
                else if (temp < 0.3f)
                {
                    tileType = chargeTileEmpty;
                }
                else if (temp < 0.5f)
                {
                    tileType = chargeTileLow;
                }
                else if (temp < 0.7f)
                {
                    tileType = chargeTileMid;
                }
                else if (temp < 0.9f)
                {
                    tileType = chargeTileHigh;
                }
            }
            // Returns before the clip and rasterizer resets at the end of the method, so whatever
            // clip value was set just above stays in effect.
            if (tileType.IsDummy)
            {
                return 0;
            }
            // Every sprite array on a tile type is indexed by the map's AreaType. This holds here
            // and for the wall and corner sprites below.
            effect.SetSecondTexture(tileType.Sprite[(int)level.GameMap.AreaType]);

            effect.World = idleTransform;
            // The light value becomes a gray diffuse color. A marked player on this tile overrides
            // it with red, and an opponent mark with green. A player mark wins over an opponent
            // mark for the same player, and the last matching player in the list sets the final
            // color.
            effect.SetDiffuseColor(new Color(lightValue, lightValue, lightValue).ToVector3());


            // Here isPlayerMarked and playerTilePositions are indexed by Players[i].Index, the
            // same as in the marker block above.
            if (scene.CurrentGameStatus == InGameStatus.GameRunningStatus)
            {
                for (int i = 0; i < team.Players.Count; i++)
                {
                    int playerIndex = team.Players[i].Index;
                    if (isPlayerMarked[playerIndex] || isOpponentMarked[playerIndex])
                    {
                        if (tileX == playerTilePositions[playerIndex].X && tileY == playerTilePositions[playerIndex].Y)
                        {
                            if (isPlayerMarked[playerIndex])
                            {
                                effect.SetDiffuseColor(Palette.RedVector);
                            }
                            else if (isOpponentMarked[playerIndex])
                            {
                                effect.SetDiffuseColor(Palette.GreenVector);
                            }
                            effect.SetClipEnabled(false);
                        }
                    }
                }
            }
            effect.ApplyChanges();
            #region 拉上踏板

            // Smoke sprite positions come from lookTarget, which is set to this tile's translation
            // here. The four smoke frames cycle with animationTime.
            lookTarget = level.GameMap.TranslationMat[tileX, tileY].Translation;
            // Draws one animated smoke quad at height 2.5, 1 unit toward -Z from the tile. frame
            // is animationTime modulo 4, truncated, so an animationTime of 6.7 gives frame 2.
            if (tileType.Id == MapTileType._8020)
            {
                int frame = (int)(animationTime % 4);
                currentPosition.X = lookTarget.X;
                currentPosition.Y = 2.5f;
                currentPosition.Z = lookTarget.Z - 1;
                hoverTransform = markerScaleLarge * Matrix.CreateTranslation(currentPosition);
                effect.World = hoverTransform;
                effect.SetSecondTexture(GameAssets.SmokeSprites[frame]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                drawCount++;
            }
            #endregion
            else if (tileType.Id == MapTileType._8021 || tileType.Id == MapTileType._8024 || tileType.Id == MapTileType._8025 || tileType.Id == MapTileType._8026)
            {
                // These four tile ids get two smoke quads with the same frame, at Z -1 and Z +4
                // from the tile, but only one is counted.
                int frame = (int)(animationTime % 4);
                currentPosition.X = lookTarget.X;
                currentPosition.Y = 2.5f;
                currentPosition.Z = lookTarget.Z - 1;
                hoverTransform = markerScaleLarge * Matrix.CreateTranslation(currentPosition);
                effect.World = hoverTransform;
                effect.SetSecondTexture(GameAssets.SmokeSprites[frame]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                currentPosition.Z = lookTarget.Z + 4;
                hoverTransform = markerScaleLarge * Matrix.CreateTranslation(currentPosition);
                effect.World = hoverTransform;
                effect.SetSecondTexture(GameAssets.SmokeSprites[frame]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                drawCount++;
            }


            else if (tileType.Id == MapTileType._8022 || tileType.Id == MapTileType._8023)

            {
                // Draws three rising smoke quads: (Y 2.5, Z -3), (Y 4.5, Z +1) and (Y 6.5, Z +5)
                // relative to the tile. The count grows by 2.
                int frame = (int)(animationTime % 4);
                currentPosition.X = lookTarget.X;
                currentPosition.Y = 5.5f;
                currentPosition.Y = 2.5f;
                currentPosition.Z = lookTarget.Z - 3;
                hoverTransform = markerScaleLarge * Matrix.CreateTranslation(currentPosition);
                effect.World = hoverTransform;
                effect.SetSecondTexture(GameAssets.SmokeSprites[frame]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

                currentPosition.Z = lookTarget.Z + 1;
                currentPosition.Y = 4.5f;
                hoverTransform = markerScaleLarge * Matrix.CreateTranslation(currentPosition);
                effect.World = hoverTransform;
                effect.SetSecondTexture(GameAssets.SmokeSprites[frame]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                drawCount++;

                currentPosition.Z = lookTarget.Z + 5;
                currentPosition.Y = 6.5f;
                hoverTransform = markerScaleLarge * Matrix.CreateTranslation(currentPosition);
                effect.World = hoverTransform;
                effect.SetSecondTexture(GameAssets.SmokeSprites[frame]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                drawCount++;

            }
            #region 绘制里墙
            // The inner wall uses the tile's scale matrix and sits edgeInset toward -Z from the
            // tile origin at -mapSize·tile.
            if (tileType.SpriteUp != null)
            {
                lookTarget.X = -tileX * mapSize;
                lookTarget.Y = 0;
                lookTarget.Z = -tileY * mapSize - edgeInset;
                idleTransform = scaleMatrix * Matrix.CreateTranslation(lookTarget);
                effect.World = idleTransform;
                effect.SetSecondTexture(tileType.SpriteUp[(int)level.GameMap.AreaType]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                drawCount++;
            }

            // The middle wall lands exactly at Z = -tileY·mapSize because the two halfMapSize
            // terms cancel. After it, fog is forced on and the alpha test is set to Greater, and
            // both stay that way for the rest of the call and beyond.
            if (tileType.SpriteUpMiddle != null)
            {
                lookTarget.X = -tileX * mapSize;
                lookTarget.Y = 0;
                lookTarget.Z = -tileY * mapSize - halfMapSize + halfMapSize;
                idleTransform = scaleMatrix * Matrix.CreateTranslation(lookTarget);
                effect.World = idleTransform;
                effect.SetSecondTexture(tileType.SpriteUpMiddle[(int)level.GameMap.AreaType]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                drawCount++;
                effect.FogEnabled = true;
                effect.SetAlphaCompareFunction(CompareFunction.Greater);
            }
            // Shows a charge bar 10 units up only while the game is running, the tile type has a
            // positive capacity and isVisible is set. A ratio of 0.42 truncates to 42, which
            // selects GetHealthBarFrame(42). The diffuse color is saved and restored so that the
            // walls after it keep the light or mark tint.
            if (scene.CurrentGameStatus == InGameStatus.GameRunningStatus && tileType.Charges > 0 && isVisible)
            {
                int percentage = (int)(100 * (level.GameMap.MapTilesCharges[tileX, tileY] / tileType.Charges));
                lookTarget.X = -tileX * mapSize;
                lookTarget.Y = 10;
                lookTarget.Z = -tileY * mapSize - halfMapSize + halfMapSize - 1;
                idleTransform = chargeMatrix * Matrix.CreateTranslation(lookTarget);

                Vector3 previousColor = effect.GetDiffuseColor();
                effect.SetDiffuseColor(Palette.WhiteVector);
                effect.World = idleTransform;
                effect.SetSecondTexture(GameAssets.GetHealthBarFrame(percentage));
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                drawCount++;
                effect.SetDiffuseColor(previousColor);
                effect.FogEnabled = true;
                effect.SetAlphaCompareFunction(CompareFunction.Greater);
            }
            #endregion




            #region 绘制里墙背面

            // The back wall is drawn one mapSize further toward +Z than the inner wall. It is
            // skipped on row 1, the first row this method draws.
            if (tileY != 1 && tileType.SpriteUp_Back != null)
            {
                lookTarget.X = -tileX * mapSize;
                lookTarget.Y = 0;
                lookTarget.Z = -tileY * mapSize - edgeInset + mapSize;
                idleTransform = scaleMatrix * Matrix.CreateTranslation(lookTarget);
                effect.World = idleTransform;
                effect.SetSecondTexture(tileType.SpriteUp_Back[(int)level.GameMap.AreaType]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                drawCount++;
            }
            #endregion

            #region 绘制角落墙
            #region upleft
            // Corner walls are rotated quads, drawn with culling switched to cullNoneState. The
            // CullMode check avoids reassigning the state when culling is already off. The left
            // corner is shifted +edgeInset in X and the right corner -edgeInset.
            if (tileType.SpriteUpLeft != null)
            {
                if (game.GraphicsDevice.RasterizerState.CullMode != CullMode.None)
                {
                    game.GraphicsDevice.RasterizerState = cullNoneState;
                }
                lookTarget.X = -tileX * mapSize + edgeInset;
                lookTarget.Y = 0;
                lookTarget.Z = -tileY * mapSize;
                idleTransform = scaleMatrix * threeQuarterTurnY * Matrix.CreateTranslation(lookTarget);
                effect.World = idleTransform;
                effect.SetSecondTexture(tileType.SpriteUpLeft[(int)level.GameMap.AreaType]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                drawCount++;
            }
            #endregion

            #region upright
            if (tileType.SpriteUpRight != null)
            {
                if (game.GraphicsDevice.RasterizerState.CullMode != CullMode.None)
                {
                    game.GraphicsDevice.RasterizerState = cullNoneState;
                }
                lookTarget.X = -tileX * mapSize - edgeInset;
                lookTarget.Y = 0;
                lookTarget.Z = -tileY * mapSize;
                idleTransform = scaleMatrix * quarterTurnY * Matrix.CreateTranslation(lookTarget);
                effect.World = idleTransform;
                effect.SetSecondTexture(tileType.SpriteUpRight[(int)level.GameMap.AreaType]);
                effect.ApplyChanges();
                effect.GetCurrentTechnique().Passes[0].Apply();
                game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                drawCount++;
            }
            #endregion

            // Restores cullRasterizer for every interior, non-dummy tile, even when no corner was
            // drawn.
            game.GraphicsDevice.RasterizerState = cullRasterizer;
            #endregion
            #endregion
        }
        // clipEnabled is never changed from false here, so every call that reaches this line
        // leaves clipping off.
        effect.SetClipEnabled(clipEnabled);
        return drawCount;
    }

    /// <summary>
    /// Draws up to three floor-level layers of the map tile with baseTileMatrix, using the effect's
    /// current diffuse color. SpriteUp sits at BaseHeight + 0.02, one mapSize toward -Z.
    /// SpriteUpMiddle sits at + 0.04, half a mapSize toward -Z. SpriteUp_Back sits at BaseHeight on
    /// the tile's own Z. There is no bounds check, so the coordinates must index MapTiles.
    /// </summary>
    private void DrawTileLayers(int tileX, int tileY, float brightness)
    {
        MapTileType tileType = level.GameMap.MapTiles[tileX, tileY];
        if (tileType.SpriteUp != null)
        {
            lookTarget.X = -tileX * mapSize;
            lookTarget.Y = BaseHeight + 0.02f;
            lookTarget.Z = -tileY * mapSize - mapSize;
            idleTransform = baseTileMatrix * Matrix.CreateTranslation(lookTarget);
            effect.World = idleTransform;
            effect.SetSecondTexture(tileType.SpriteUp[(int)level.GameMap.AreaType]);
            effect.ApplyChanges();
            effect.GetCurrentTechnique().Passes[0].Apply();
            game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
        }
        if (tileType.SpriteUpMiddle != null)
        {
            lookTarget.X = -tileX * mapSize;
            lookTarget.Y = BaseHeight + 0.04f;
            lookTarget.Z = -tileY * mapSize - halfMapSize;
            idleTransform = baseTileMatrix * Matrix.CreateTranslation(lookTarget);
            effect.World = idleTransform;
            effect.SetSecondTexture(tileType.SpriteUpMiddle[(int)level.GameMap.AreaType]);
            effect.ApplyChanges();
            effect.GetCurrentTechnique().Passes[0].Apply();
            game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

        }

        if (tileType.SpriteUp_Back != null)
        {
            lookTarget.X = -tileX * mapSize;
            lookTarget.Y = BaseHeight;
            lookTarget.Z = -tileY * mapSize;
            idleTransform = baseTileMatrix * Matrix.CreateTranslation(lookTarget);
            effect.World = idleTransform;
            effect.SetSecondTexture(tileType.SpriteUp_Back[(int)level.GameMap.AreaType]);
            effect.ApplyChanges();
            effect.GetCurrentTechnique().Passes[0].Apply();
            game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

        }
    }

    /// <summary>
    /// While the game is running, draws a ground marker for each player standing on this tile. A
    /// player mark uses LeftPostTexture, and an opponent mark uses RightPostTexture only when the
    /// player is not also player-marked. Each marker is raised by 0.01 per list position, so player
    /// 0 sits at 0.36 and player 2 at 0.38. A Marks value of 10 or more then draws
    /// EffectSprites[value] at 0.36. All quads are tinted gray by brightness, and there is no
    /// bounds check.
    /// </summary>
    private void DrawTileMarks(int tileX, int tileY, float brightness)
    {
        if (scene.CurrentGameStatus == InGameStatus.GameRunningStatus)
        {
            for (int i = 0; i < team.Players.Count; i++)
            {
                int playerIndex = team.Players[i].Index;
                if (isPlayerMarked[playerIndex] && tileX == playerTilePositions[playerIndex].X && tileY == playerTilePositions[playerIndex].Y)
                {
                    lookTarget.X = -10 * tileX;
                    lookTarget.Y = 0.36f + i * 0.01f;
                    lookTarget.Z = -10 * tileY;
                    idleTransform = Matrix.CreateTranslation(lookTarget);
                    effect.World = idleTransform;
                    effect.SetSecondTexture(LeftPostTexture);
                    effect.SetDiffuseColor(new Color(brightness, brightness, brightness).ToVector3());
                    effect.ApplyChanges();
                    effect.GetCurrentTechnique().Passes[0].Apply();
                    game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                }
                else if (isOpponentMarked[playerIndex] && tileX == playerTilePositions[playerIndex].X && tileY == playerTilePositions[playerIndex].Y)
                {
                    lookTarget.X = -10 * tileX;
                    lookTarget.Y = 0.36f + i * 0.01f;
                    lookTarget.Z = -10 * tileY;
                    idleTransform = Matrix.CreateTranslation(lookTarget);
                    effect.World = idleTransform;
                    effect.SetDiffuseColor(new Color(brightness, brightness, brightness).ToVector3());
                    effect.SetSecondTexture(RightPostTexture);
                    effect.ApplyChanges();
                    effect.GetCurrentTechnique().Passes[0].Apply();
                    game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
                }
            }
        }
        if (level.GameMap.Marks[tileX, tileY] >= 10)
        {
            lookTarget.X = -10 * tileX;
            lookTarget.Y = 0.36f;
            lookTarget.Z = -10 * tileY;
            idleTransform = Matrix.CreateTranslation(lookTarget);
            effect.World = idleTransform;
            effect.SetDiffuseColor(new Color(brightness, brightness, brightness).ToVector3());
            effect.SetSecondTexture(GameAssets.EffectSprites[level.GameMap.Marks[tileX, tileY]]);
            effect.ApplyChanges();
            effect.GetCurrentTechnique().Passes[0].Apply();
            game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
        }
    }

    /// <summary>
    /// SafeDispose receives each field by value, so the fields still reference the disposed buffers
    /// afterwards.
    /// </summary>
    public void ReleaseBuffers()
    {
        GameUtilities.SafeDispose(QuadIndexBuffer);
        GameUtilities.SafeDispose(FloorBuffer);
        GameUtilities.SafeDispose(WallBuffer);
        GameUtilities.SafeDispose(SideBuffer);
        GameUtilities.SafeDispose(HighlightBuffer);
        GameUtilities.SafeDispose(BannerBuffer);
    }
}
