/*
 * Renders one frame of the level scene through a single shared effect. Every element is a textured
 * quad whose placement comes from a World matrix. DrawScene first advances its animation counters
 * by tf and rebuilds a tile visibility grid when the navigation point has moved far enough. It
 * then draws in a fixed order: lit floor tiles, tile layers, map tiles, fixed scenery and banners,
 * drifting decor, portraits, players with their icons and guns, scene objects, enemies and their
 * shadows, overlay items, bullets, muzzle flashes and aim cursors. Effect settings carry over from
 * one draw to the next, so each block depends on the color, intensity, mirror and vertex-color
 * flags left by the block before it, and resets only what it changes. Every counter grows with tf,
 * so calling the method twice in one frame would run all animations twice as fast.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FENNOMEX.Scene;
using RendaTro;
using RendaTro.GameModel;

public sealed partial class FlagScene
{
	/// <summary>
	/// Draws the whole scene as seen from cam. tf scales every counter increment below, so each
	/// factor is a rate per unit of tf. The camera supplies the frustum used to cull tiles, scene
	/// objects and enemies, and the projection and view given to both effects.
	/// </summary>
	public void DrawScene(float tf, SceneCamera cam)
	{
		// lodDistance counts down 10 per unit of tf and wraps back to 12 once it falls below 2,
		// giving a sawtooth between 2 and 12. With tf = 0.5 it goes 12, 7, 2, and then, because 2
		// - 5 = -3 is below 2, back to 12.
		lodDistance -= tf * 10f;
		if (lodDistance < 2f)
		{
			lodDistance = 12f;
		}

		// These counters only ever grow and are read later as animation phases. buildingScale
		// feeds (int)buildingScale % 6 for the charge icon frame and Math.Sin for pulsing icon and
		// bullet scales. cameraFov feeds Math.Sin for emissive flicker, and animationTime feeds %
		// 4 for the smoke frames.
		frameCounter += tf * 20f;
		buildingScale += tf * 6f;
		cameraFov += tf * 14f;
		animationTime2 += tf * 10f;
		cameraAngle += tf * 10f;
		animationTime += tf * 11f;
		zoomSpeed += tf * 4f;

		// Used only when placing each map tile's FloorBounds for the visibility test: the bounds
		// are scaled by 10 before being moved to the tile's position.
		Matrix scaleBigMatrix = Matrix.CreateScale(10f);

		// One frustum, one box and one min/max pair serve every visibility test in this method
		// (tiles, scene objects, enemies); each test overwrites Min and Max before calling
		// Intersects.
		BoundingFrustum boundingFrustum = cam.GetBoundingFrustum();
		var boundingBox = new BoundingBox();
		var min = new Vector3();
		var max = new Vector3();
		Vector3 shadowPosition;

		float distCamDiff = 0;
		// distCamDiff is how far the navigation position now is from anchorPoint, the position
		// recorded the last time the visibility grid was rebuilt.
		Vector3.Distance(ref navigation.Position, ref anchorPoint, out distCamDiff);

		// The grid is rebuilt on first use or after navigation has moved more than 5 units since
		// the last rebuild. Between rebuilds the old grid stays in use, so a camera that only
		// turns without moving keeps the previous tile visibility.
		if (walkableGrid == null ||
		    distCamDiff > 5f)
		{
			if (walkableGrid == null)
			{
				// Allocated once with the map's width and height; later rebuilds overwrite the
				// same array, which keeps the dimensions of the map it was created for.
				walkableGrid = new bool[level.GameMap.WidthInTiles, level.GameMap.HeightInTiles];
			}

			// Records where this rebuild happened, so the next rebuild waits for another move of
			// more than 5 units from here.
			anchorPoint = navigation.GetPosition();
			for (int xPos = 0; xPos < level.GameMap.WidthInTiles; xPos++)
			{
				for (int yPos = 0; yPos < level.GameMap.HeightInTiles; yPos++)
				{
					// idleTransform is a shared scratch matrix reused by nearly every draw below.
					// Tile (x, y) lies at -x·GetMapSize() on X and -y·GetMapSize() on Z after the
					// 10x scale. For example, if GetMapSize() returned 20, tile (3, 2) would be
					// tested at X = -60, Z = -40. The skull and portrait positions later use the
					// same negative-axis layout with mapSize.
					idleTransform = scaleBigMatrix * Matrix.CreateTranslation(-xPos * GetMapSize(),
						0f, -yPos * GetMapSize());

					// Only the two corners are transformed. With a scale and a translation and no
					// rotation, the box stays axis-aligned, so these points are still its min and
					// max.
					min = Vector3.Transform(FloorBounds.Min, idleTransform);
					max = Vector3.Transform(FloorBounds.Max, idleTransform);

					boundingBox.Min = min;
					boundingBox.Max = max;

					// Every cell is written on each rebuild, so tiles that have left the frustum
					// are cleared as well as new ones set.
					if (boundingFrustum.Intersects(boundingBox))
					{
						walkableGrid[xPos, yPos] = true;
					}
					else
					{
						walkableGrid[xPos, yPos] = false;
					}
				}
			}
		}

		// Every draw below uses this index buffer with DrawIndexedPrimitives(TriangleList, 0, 0,
		// 4, 0, 2): four vertices and two triangles, one quad per call, read from whichever vertex
		// buffer is bound at that moment.
		game.GraphicsDevice.Indices = QuadIndexBuffer;
		var portraitPosition = Vector3.Zero;

		level.ClearColor = Color.LightBlue;

		// Clipping is enabled only while currentZoom is positive, with the zoom as its offset. The
		// main effect's clipping is switched off again just before the tile passes.
		effect.SetClipEnabled(currentZoom > 0f);
		effect.SetClipOffset(currentZoom);
		// Both effects fade geometry into the level's FogColor between 129 and 340 units from the
		// camera.
		effect.FogStart = 129f;
		effect.FogEnd = 340f;
		effect.FogEnabled = true;
		effect.FogColor = level.FogColor.ToVector3();
		effect.Projection = cam.GetProjection();
		effect.View = cam.GetView();
		// The effect's alpha test is set to pass values greater than the reference 100. Lighting
		// starts off and is enabled later only for quads that carry a damage texture.
		effect.SetAlphaCompareFunction(CompareFunction.Greater);
		effect.SetAlphaReference(100);
		effect.SetLightingFlag(false);

		// The water effect gets its camera, fog and per-pixel lighting setup here. Its fog is
		// switched off again before the tile passes.
		waterEffect.SetClipEnabled(currentZoom > 0f);
		waterEffect.FogStart = 129f;
		waterEffect.FogEnd = 340f;
		waterEffect.FogEnabled = true;
		waterEffect.FogColor = level.FogColor.ToVector3();
		waterEffect.Projection = cam.GetProjection();
		waterEffect.View = cam.GetView();
		waterEffect.SetDistortionEnabled(false);
		waterEffect.SetDistortionScale(0.1f);
		waterEffect.SetAmbientColor(Palette.DarkShadowVector);
		waterEffect.SetTextureEnabled(true);
		waterEffect.SetDiffuseColor(Palette.WhiteVector);
		waterEffect.LightingEnabled = true;
		waterEffect.SetPerPixelLighting(true);

		// Non-premultiplied blending and the default depth state apply until the scene-object
		// shadows and the bullet section change the depth state.
		game.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
		game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

		game.GraphicsDevice.SetVertexBuffer(FloorBuffer);

		// Copies of the scene's current tile window. Every tile pass walks mXTile1..mXTile2
		// inclusively and indexes walkableGrid with it, so that range must lie inside the map.
		int mXTile1 = scene.mXTile1;
		int mXTile2 = scene.mXTile2;
		int mYTile1 = scene.mYTile1;
		int mYTile2 = scene.mYTile2;

		float lightValue = 0;
		// The first two tile passes cover rows from 0 up to, but not including, HeightInTiles - 8,
		// so the last eight rows never reach DrawTileMarks or DrawTileLayers. For a 40-row map
		// that is rows 0 to 31.
		int ytÄ = level.GameMap.HeightInTiles - 8;

		// Clipping and lighting are forced off for the tile passes whatever the zoom, and the
		// water effect's fog is disabled.
		effect.SetClipEnabled(false);
		effect.SetLighting(false);
		waterEffect.FogEnabled = false;
		// First pass: each visible tile with a positive light value gets DrawTileMarks with that
		// value. Tiles whose light is 0 or below are skipped.
		for (int xPos = mXTile1; xPos <= mXTile2; xPos++)
		{
			for (int yPos = 0; yPos < ytÄ; yPos++)
			{
				if (!walkableGrid[xPos, yPos])
				{
					continue;
				}
				if (xPos >= mXTile1 ||
				    xPos <= mXTile2 ||
				    yPos >= mYTile1 ||
				    yPos <= mYTile2)
				{
					lightValue = level.GameMap.LightValues[xPos, yPos];
					if (lightValue > 0)
					{
						DrawTileMarks(xPos, yPos, lightValue);
					}
				}
			}
		}

		// Second pass over the same tiles draws DrawTileLayers with a dark diffuse at 0.6
		// intensity and vertex colors on. These settings are undone right after the loop.
		effect.SetDiffuseColor(Palette.DarkShadowVector);
		effect.SetVertexColorEnabled(true);
		effect.SetSpecular(false);
		effect.SetDiffuseIntensity(0.6f);

		game.GraphicsDevice.SetVertexBuffer(FloorBuffer);

		for (int xPos = mXTile1; xPos <= mXTile2; xPos++)
		{
			for (int yPos = 0; yPos < ytÄ; yPos++)
			{
				if (!walkableGrid[xPos, yPos])
				{
					continue;
				}
				if (xPos >= mXTile1 ||
				    xPos <= mXTile2 ||
				    yPos >= mYTile1 ||
				    yPos <= mYTile2)
				{
					lightValue = level.GameMap.LightValues[xPos, yPos];
					if (lightValue > 0)
					{
						DrawTileLayers(xPos, yPos, lightValue);
					}
				}
			}
		}

		// Restores a white diffuse at full intensity with vertex colors off before the map tiles
		// are drawn on the wall buffer.
		effect.SetVertexColorEnabled(false);
		effect.SetDiffuseColor(Palette.WhiteVector);
		effect.SetDiffuseIntensity(1f);

		game.GraphicsDevice.SetVertexBuffer(WallBuffer);

		effect.SetLighting(false);

		// Third pass walks rows from mYTile1 up to, but not including, mYTile2.
		// FindPlayerTileIndex returns a tile index and fills secondDecoTile. A typed tile is drawn
		// only when secondDecoTile is above -1, its slot in enabledSlots is on, and the index is
		// not -1. Otherwise DrawMapTile gets null and false.
		for (int xPos = mXTile1; xPos <= mXTile2; xPos++)
		{
			for (int yPos = mYTile1; yPos < mYTile2; yPos++)
			{
				if (!walkableGrid[xPos, yPos])
				{
					continue;
				}
				int secondDecoTile = -1;
				int getedTileIndex = FindPlayerTileIndex(xPos, yPos, ref secondDecoTile);
				// isInMansion is true for tiles inside the map's MansionRect that IsNearAHouseTile
				// does not report. It is passed to every DrawMapTile call for this tile.
				bool isInMansion = level.GameMap.MansionRect.Contains(xPos, yPos) && !scene.IsNearAHouseTile(xPos, yPos);

				if (secondDecoTile > -1 && enabledSlots[secondDecoTile] && getedTileIndex != -1)
				{
					// Each index selects a MapTileTypesById key: for example, index 40 draws type
					// 5000 and index 0 draws type 6005. Indices 54 and 60 both map to 8023.
					// Indices 42, 43 and 44 draw nothing. Any index not listed falls through to
					// the plain draw with no type.
					if (getedTileIndex == 61)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6024], true, isInMansion);
					}
					else if (getedTileIndex == 40)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[5000], true, isInMansion);
					}
					else if (getedTileIndex == 30)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[2002], true, isInMansion);
					}
					else if (getedTileIndex == 32)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[4010], true, isInMansion);
					}
					else if (getedTileIndex == 31)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[4000], true, isInMansion);
					}
					else if (getedTileIndex == 33)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[4013], true, isInMansion);
					}
					else if (getedTileIndex == 20)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6027], true, isInMansion);
					}
					else if (getedTileIndex == 21)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6014], true, isInMansion);
					}
					else if (getedTileIndex == 22)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6015], true, isInMansion);
					}
					else if (getedTileIndex == 0)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6005], true, isInMansion);
					}
					else if (getedTileIndex == 1)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6006], true, isInMansion);
					}
					else if (getedTileIndex == 14)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6020], true, isInMansion);
					}
					else if (getedTileIndex == 10)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6001], true, isInMansion);
					}
					else if (getedTileIndex == 12)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6003], true, isInMansion);
					}
					else if (getedTileIndex == 11)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6004], true, isInMansion);
					}
					else if (getedTileIndex == 13)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[6029], true, isInMansion);
					}
					else if (getedTileIndex == 23)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[4004], true, isInMansion);
					}
					else if (getedTileIndex == 24)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[4005], true, isInMansion);
					}
					else if (getedTileIndex == 45)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[5002], true, isInMansion);
					}
					else if (getedTileIndex == 46)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[5005], true, isInMansion);
					}
					else if (getedTileIndex == 41)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[5006], true, isInMansion);
					}
					else if (getedTileIndex == 42 || getedTileIndex == 43 || getedTileIndex == 44)
					{
						// nothing is drawn for these tiles
					}
					else if (getedTileIndex == 47)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8017], true, isInMansion);
					}
					else if (getedTileIndex == 48)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8018], true, isInMansion);
					}
					else if (getedTileIndex == 49)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8016], true, isInMansion);
					}
					else if (getedTileIndex == 50)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8020], true, isInMansion);
					}
					else if (getedTileIndex == 51)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8021], true, isInMansion);
					}
					else if (getedTileIndex == 52)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8022], true, isInMansion);
					}
					else if (getedTileIndex == 53)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8025], true, isInMansion);
					}
					else if (getedTileIndex == 54)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8023], true, isInMansion);
					}
					else if (getedTileIndex == 55)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8024], true, isInMansion);
					}
					else if (getedTileIndex == 57)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8026], true, isInMansion);
					}
					else if (getedTileIndex == 60)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[8023], true, isInMansion);
					}
					else if (getedTileIndex == 25)
					{
						DrawMapTile(xPos, yPos, GameAssets.MapTileTypesById[4001], true, isInMansion);
					}
					else
					{
						DrawMapTile(xPos, yPos, null, false, isInMansion);
					}
				}
				else
				{
					DrawMapTile(xPos, yPos, null, false, isInMansion);
				}
			}
		}
		// Dropped items are drawn between the map tiles and the fixed scenery, so they inherit the
		// effect state the tile passes left.
		DrawDroppedItems();

		game.GraphicsDevice.SetVertexBuffer(WallBuffer);
		// From here the fixed scenery quads use DayNightColorV3 as their diffuse color, so they
		// follow the tint the scene supplies. MidMarkerTransform places the first one with
		// BaseTexture.
		effect.SetDiffuseColor(scene.DayNightColorV3);
		effect.World = MidMarkerTransform;
		effect.SetSecondTexture(BaseTexture);
		effect.SetDiffuseIntensity(1f);
		// Every draw in this method follows the same order: change World, texture and color, call
		// ApplyChanges, apply pass 0, then issue DrawIndexedPrimitives.
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		// Each offsets array holds one transform per area type and is indexed by
		// (int)level.GameMap.AreaType, so AreaType must be 0 to 3. In this first set all four
		// glyph quads sit at X -319 with different sizes and heights.
		var offsets = new Matrix[4];
		offsets[0] = Matrix.CreateScale(5f, 2.5f, 1f) * Matrix.CreateTranslation(-319, 17, 15);
		offsets[1] = Matrix.CreateScale(3.5f, 2.1f, 1f) * Matrix.CreateTranslation(-319, 13, 8);
		offsets[2] = Matrix.CreateScale(3f, 1.5f, 1f) * Matrix.CreateTranslation(-319, 15, 15);
		offsets[3] = Matrix.CreateScale(3f, 1.5f, 1f) * Matrix.CreateTranslation(-319, 19, 15);

		// flagSegmentTransforms receives a newly built array on every call. The arrays built after
		// it stay local to this call.
		flagSegmentTransforms = offsets;

		effect.World = flagSegmentTransforms[(int) level.GameMap.AreaType];
		// The glyph texture, the shop banner and the credits banners are also picked by AreaType,
		// so each of those asset arrays needs an entry for every area type in use.
		effect.SetSecondTexture(GameAssets.FontGlyphs[(int) level.GameMap.AreaType]);
		effect.SetDiffuseIntensity(1f);
		effect.SetDiffuseColor(scene.DayNightColorV3);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		offsets = new Matrix[4];
		offsets[0] = Matrix.CreateScale(5f, 2.5f, 1f) * Matrix.CreateTranslation(-200, 25, 15);
		offsets[1] = Matrix.CreateScale(3.5f, 2f, 1f) * Matrix.CreateTranslation(-200, 25, 15);
		offsets[2] = Matrix.CreateScale(3f, 1.5f, 1f) * Matrix.CreateTranslation(-200, 25, 15);
		offsets[3] = Matrix.CreateScale(3f, 1.5f, 1f) * Matrix.CreateTranslation(-200, 25, 15);

		effect.World = offsets[(int) level.GameMap.AreaType];
		effect.SetSecondTexture(GameAssets.ShopBanners[(int) level.GameMap.AreaType]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		offsets = new Matrix[4];
		// All four entries of this array, and of the two arrays that follow, are identical. The
		// credits banners therefore sit at the same place in every area, and only their texture
		// changes with AreaType.
		offsets[0] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-320, 0, -125);
		offsets[1] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-320, 0, -125);
		offsets[2] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-320, 0, -125);
		offsets[3] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-320, 0, -125);

		effect.World = offsets[(int) level.GameMap.AreaType];
		effect.SetSecondTexture(GameAssets.CreditsBanners[(int) level.GameMap.AreaType]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		offsets = new Matrix[4];
		offsets[0] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-180, 0, -65);
		offsets[1] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-180, 0, -65);
		offsets[2] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-180, 0, -65);
		offsets[3] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-180, 0, -65);

		effect.World = offsets[(int) level.GameMap.AreaType];
		effect.SetSecondTexture(GameAssets.CreditsBanners[(int) level.GameMap.AreaType]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		offsets = new Matrix[4];
		offsets[0] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-350, 0, -45);
		offsets[1] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-350, 0, -45);
		offsets[2] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-350, 0, -45);
		offsets[3] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-350, 0, -45);

		effect.World = offsets[(int) level.GameMap.AreaType];
		effect.SetSecondTexture(GameAssets.CreditsBanners[(int) level.GameMap.AreaType]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		// Ground quads under the three credits banners go on the floor buffer at Y 0.1, each 4
		// units further along -Z than its banner (-125 to -129, -65 to -69, -45 to -49). They are
		// drawn with vertex colors and a dark diffuse at 0.7 intensity.
		var groundOffsets = new Matrix[4];
		groundOffsets[0] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-320, 0.1f, -129);
		groundOffsets[1] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-320, 0.1f, -129);
		groundOffsets[2] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-320, 0.1f, -129);
		groundOffsets[3] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-320, 0.1f, -129);
		var groundOffsets2 = new Matrix[4];
		groundOffsets2[0] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-180, 0.1f, -69);
		groundOffsets2[1] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-180, 0.1f, -69);
		groundOffsets2[2] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-180, 0.1f, -69);
		groundOffsets2[3] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-180, 0.1f, -69);
		var groundOffsets3 = new Matrix[4];
		groundOffsets3[0] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-350, 0.1f, -49);
		groundOffsets3[1] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-350, 0.1f, -49);
		groundOffsets3[2] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-350, 0.1f, -49);
		groundOffsets3[3] = Matrix.CreateScale(2.5f, 1.5f, 1f) * Matrix.CreateTranslation(-350, 0.1f, -49);
		game.GraphicsDevice.SetVertexBuffer(FloorBuffer);

		effect.SetVertexColorEnabled(true);
		effect.World = groundOffsets[(int) level.GameMap.AreaType];
		effect.SetDiffuseIntensity(0.7f);
		effect.SetDiffuseColor(Palette.DarkShadowVector);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		effect.World = groundOffsets2[(int) level.GameMap.AreaType];
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		effect.World = groundOffsets3[(int) level.GameMap.AreaType];
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		effect.SetVertexColorEnabled(false);

		effect.SetDiffuseIntensity(1f);
		effect.SetDiffuseColor(Palette.WhiteVector);
		game.GraphicsDevice.SetVertexBuffer(WallBuffer);

		// The left post shows AreaTexture once MansionExtensionSniper is above 0, and
		// BackgroundTexture otherwise.
		effect.World = LeftPostTransform;
		if (level.MansionExtensionSniper > 0)
		{
			effect.SetSecondTexture(AreaTexture);
		}
		else
		{
			effect.SetSecondTexture(BackgroundTexture);
		}
		effect.SetDiffuseIntensity(1f);
		effect.SetDiffuseColor(scene.DayNightColorV3);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		effect.World = RightPostTransform;
		// MansionExtensionWindWheel indexes PlayerRunSprites and PlayerIdleSprites directly, so
		// level 0 is a valid frame here. The portrait extensions below subtract 1 instead.
		effect.SetSecondTexture(GameAssets.PlayerRunSprites[level.MansionExtensionWindWheel]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		game.GraphicsDevice.SetVertexBuffer(SideBuffer);
		// AnimationTime, distinct from animationTime, grows 2 per unit of tf. It drives the Z spin
		// of this quad, the half-rate spin of the two key quads, and the Y spin of the ground quad
		// under the right base.
		AnimationTime += tf * 2f;
		idleTransform = Matrix.CreateScale(1.7f) * Matrix.CreateRotationZ(AnimationTime) *
		                Matrix.CreateTranslation(HighPoint);
		effect.World = idleTransform;
		effect.SetSecondTexture(GameAssets.PlayerIdleSprites[level.MansionExtensionWindWheel]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		game.GraphicsDevice.SetVertexBuffer(SideBuffer);

		// Two key quads at fixed height 3. The first is 3 units right of HighPoint and 1 back in
		// Z; the second is 7 units further right. Both spin at half the rate of the quad above.
		itemPosition = HighPoint;
		itemPosition.X += 3f;
		itemPosition.Y = 3f;
		itemPosition.Z -= 1f;
		idleTransform = compactScale * Matrix.CreateRotationZ(AnimationTime * 0.5f) *
		                Matrix.CreateTranslation(itemPosition);
		effect.World = idleTransform;
		effect.SetSecondTexture(GameAssets.PickupKey);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		itemPosition.X += 7f;

		idleTransform = compactScale * Matrix.CreateRotationZ(AnimationTime * 0.5f) *
		                Matrix.CreateTranslation(itemPosition);
		effect.World = idleTransform;
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		// A wide quad (100 by 6) at (-50, 14, 60) is drawn with fog off, which stays off for the
		// rest of the method. Its tint follows game status: DayNightColorV3 while fighting, white
		// outside fight and prepare. In the prepare phase it blends from PrepareStart to
		// PrepareEnd over the first 5 time units, so time 2.5 gives the midpoint.
		idleTransform = Matrix.CreateScale(100f, 6f, 1f) * Matrix.CreateTranslation(-50f, 14f, 60f);
		effect.World = idleTransform;
		effect.FogEnabled = false;

		if (scene.CurrentGameStatus == InGameStatus.FightStatus)
		{
			effect.SetDiffuseColor(scene.DayNightColorV3);
		}
		else if (scene.CurrentGameStatus == InGameStatus.PrepareStatus)
		{
			effect.SetDiffuseColor(Palette.Lerp(Palette.PrepareStart, Palette.PrepareEnd,
				scene.CurrentGameStatusTime / 5f).ToVector3());
		}
		else
		{
			effect.SetDiffuseColor(Palette.WhiteVector);
		}

		effect.SetSecondTexture(GameAssets.PickupHealth);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		// flag2DTop is the height of the plaque or panel quad. While fighting it rises linearly
		// from 0 to defaultRadius during the first 10 time units and falls back during the last 10
		// before NightTime. With NightTime 120, time 4 gives 0.4 of defaultRadius and time 115
		// gives 0.5.
		float flag2DTop = defaultRadius;
		if (scene.CurrentGameStatus == InGameStatus.FightStatus)
		{
			if (scene.CurrentGameStatusTime < 10f)
			{
				flag2DTop = defaultRadius * (scene.CurrentGameStatusTime / 10f);
			}
			else if (scene.CurrentGameStatusTime > scene.NightTime - 10f)
			{
				flag2DTop = defaultRadius * ((scene.NightTime - scene.CurrentGameStatusTime) / 10f);
			}

			idleTransform = Matrix.CreateScale(2f) *
			                Matrix.CreateTranslation(level.GameMap.FlagRealPos.X + 20f, flag2DTop, 70f);
			effect.World = idleTransform;
			effect.FogEnabled = false;
			effect.SetSecondTexture(PlaqueTexture);
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		}
		else
		{
			// Outside a fight the panel texture is used instead. In the prepare phase the height
			// falls from defaultRadius as time goes from 0 to 10, so time 2.5 gives 0.75. In the
			// summary phase it rises over the same 10 units, and in the night phase it stays at
			// defaultRadius.
			if (scene.CurrentGameStatus != InGameStatus.NightStatus)
			{
				if (scene.CurrentGameStatus == InGameStatus.PrepareStatus)
				{
					flag2DTop = defaultRadius * ((10f - scene.CurrentGameStatusTime) / 10f);
				}
				else if (scene.CurrentGameStatus == InGameStatus.SummaryStatus)
				{
					flag2DTop = defaultRadius * (scene.CurrentGameStatusTime / 10f);
				}
			}

			idleTransform = Matrix.CreateScale(2f) *
			                Matrix.CreateTranslation(level.GameMap.FlagRealPos.X + 20f, flag2DTop, 70f);
			effect.World = idleTransform;
			effect.SetSecondTexture(PanelTexture);
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		}

		// The base quads on the floor buffer get a dark diffuse at 0.7 intensity.
		// SetSpecular(true) is on for the left and right bases and the rotating ground quad, and
		// off again before the low bases.
		game.GraphicsDevice.SetVertexBuffer(FloorBuffer);

		effect.World = LeftBaseTransform;
		effect.SetDiffuseColor(Palette.DarkShadowVector);
		effect.SetDiffuseIntensity(0.7f);
		effect.SetSpecular(true);
		effect.SetSecondTexture(BackgroundTexture);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		effect.World = RightBaseTransform;
		effect.SetSecondTexture(GameAssets.PlayerRunSprites[level.MansionExtensionWindWheel]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		// The ground quad is scaled 3 by 3 in X and Z, passed through PoleOffset and spun about Y
		// by AnimationTime. It is placed 10 units left of and 24 back from HighPoint at Y 0.041,
		// just above the floor.
		idleTransform = Matrix.CreateScale(3f, 1f, 3f) * PoleOffset *
		                Matrix.CreateRotationY(AnimationTime) *
		                Matrix.CreateTranslation(HighPoint.X - 10f, 0.041f, HighPoint.Z - 24f);
		effect.World = idleTransform;
		effect.SetSecondTexture(GameAssets.PlayerIdleSprites[level.MansionExtensionWindWheel]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		effect.SetSpecular(false);

		// The two low bases use ThrowerSprites and CrawlerSprites, indexed by
		// MansionExtensionFertilizer and MansionExtensionBrainExtractor. Vertex colors stay on
		// from here until after the right one is drawn.
		effect.World = LeftBaseTransformLow;
		effect.SetSecondTexture(GameAssets.ThrowerSprites[level.MansionExtensionFertilizer]);
		effect.SetVertexColorEnabled(true);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		effect.World = RightBaseTransformLow;
		effect.SetSecondTexture(GameAssets.CrawlerSprites[level.MansionExtensionBrainExtractor]);
		effect.SetVertexColorEnabled(true);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		effect.SetVertexColorEnabled(false);

		game.GraphicsDevice.SetVertexBuffer(WallBuffer);
		effect.SetDiffuseColor(scene.DayNightColorV3);
		effect.SetDiffuseIntensity(1f);
		// Fifteen decor quads drift along +X, each at its own DecorSpeeds rate. Once a position
		// passes 0 it jumps back to -WidthInTiles·10, so on a 40-tile map it restarts at -400.
		// DecorPositions, DecorSpeeds and DecorTransforms need at least 15 entries, and the
		// textures cycle through the three StripeTextures by index modulo 3.
		for (int ycloud = 0; ycloud < 15; ycloud++)
		{
			DecorPositions[ycloud].X += DecorSpeeds[ycloud] * tf;
			if (DecorPositions[ycloud].X > 0f)
			{
				DecorPositions[ycloud].X = -level.GameMap.WidthInTiles * 10f;
			}

			game.GraphicsDevice.SetVertexBuffer(WallBuffer);
			idleTransform = DecorTransforms[ycloud] * Matrix.CreateTranslation(DecorPositions[ycloud]);
			effect.World = idleTransform;
			effect.SetSecondTexture(StripeTextures[ycloud % 3]);
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		}

		effect.FogEnabled = false;
		effect.SetVertexColorEnabled(false);
		effect.SetDiffuseColor(Palette.WhiteVector);
		effect.SetDiffuseIntensity(1f);
		game.GraphicsDevice.SetVertexBuffer(WallBuffer);

		// The ChargeIcons frame is (int)buildingScale % 6. Since buildingScale grows 6 per unit of
		// tf, the six frames cycle once per unit.
		effect.World = fortTransform;
		effect.SetSecondTexture(GameAssets.ChargeIcons[(int) buildingScale % 6]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		effect.World = gateTransform;
		effect.SetSecondTexture(FlagTexture);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		effect.World = towerBaseTransform;
		effect.SetSecondTexture(SignTexture);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		effect.World = RightPoleTransformLow;
		effect.SetSecondTexture(GameAssets.CrawlerSprites[level.MansionExtensionBrainExtractor]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		// smokeFrame is (int)(animationTime % 4). animationTime grows 11 per unit of tf, so the
		// four frames repeat about every 0.36 units, and all three lamp quads show the same frame.
		int smokeFrame = (int) (animationTime % 4f);
		effect.World = RightLampTransform;
		effect.SetSecondTexture(GameAssets.SmokeSprites[smokeFrame]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		effect.World = LeftPoleTransform;
		effect.SetSecondTexture(GameAssets.ThrowerSprites[level.MansionExtensionFertilizer]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		effect.World = LampTransform;
		effect.SetSecondTexture(GameAssets.SmokeSprites[smokeFrame]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		effect.World = TopLampTransform;
		effect.SetSecondTexture(GameAssets.SmokeSprites[smokeFrame]);
		effect.ApplyChanges();
		effect.GetCurrentTechnique().Passes[0].Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		// The anchor tile is (27, 1) in the map's negative-axis layout. Its X and Z are reused for
		// the two quads below and for the three portrait positions.
		int xPosSkull = 27;
		int yPosSkull = 1;
		// During fight and summary, an overlay quad is placed 22 units right of the tile and a
		// border quad 11 units left of it. Both sit 9 units beyond the tile's half-size offset on
		// Z.
		if (scene.CurrentGameStatus == InGameStatus.FightStatus ||
		    scene.CurrentGameStatus == InGameStatus.SummaryStatus)
		{
			lookTarget.X = -xPosSkull * mapSize + 22f;
			lookTarget.Y = 5f;
			lookTarget.Z = -yPosSkull * mapSize - halfMapSize + 9f;
			idleTransform = Matrix.CreateScale(0.5f, 0.5f, 1f) * Matrix.CreateTranslation(lookTarget);
			effect.World = idleTransform;
			effect.SetSecondTexture(OverlayTexture);
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			currentPosition.X = -xPosSkull * mapSize - 11f;
			currentPosition.Y = 0f;
			currentPosition.Z = -yPosSkull * mapSize - halfMapSize + 9f;
			idleTransform = Matrix.CreateScale(1.2f, 1.2f, 1f) * Matrix.CreateTranslation(currentPosition);
			effect.World = idleTransform;
			effect.SetSecondTexture(BorderTexture);
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

			// About once in 350 frames during a fight with a living team, every enemy within 15
			// units of the overlay point (Y lowered to 0) plays bossSkull, and every enemy within
			// 15 of the border point plays Crusher. Several enemies in range produce several plays
			// in the same frame.
			if (scene.CurrentGameStatus == InGameStatus.FightStatus && !team.IsDead &&
			    GameUtilities.Rand.Next(0, 350) == 0)
			{
				lookTarget.Y = 0f;
				for (int ai = 0; ai < enemies.Count; ++ai)
				{
					if (Math.Abs(Vector3.Distance(enemies[ai].DrawPosition, lookTarget)) < 15f)
					{
						SoundPlayer.Play(SfxType.bossSkull);
					}
					if (Math.Abs(Vector3.Distance(enemies[ai].DrawPosition, currentPosition)) < 15f)
					{
						SoundPlayer.Play(SfxType.Crusher);
					}
				}
			}
		}
		else
		{
			// Outside fight and summary, the six animated sprites are drawn first. Then come two
			// ripple animations at fixed spots, each followed by a flattened dark shadow on the
			// floor buffer.
			for (int i = 0; i < 6; i++)
			{
				DrawAnimatedSprite(i, tf);
			}
			lookTarget.X = -291f;
			lookTarget.Y = 0f;
			lookTarget.Z = -18.55f;
			idleTransform = Matrix.CreateScale(1.2f, 1.2f, 1f) * Matrix.CreateTranslation(lookTarget);
			effect.World = idleTransform;

			if (scene.CurrentGameStatus == InGameStatus.PrepareStatus)
			{
				// In the prepare phase the ripple fades from full to nothing over the first 10
				// time units; time 4 gives intensity 0.6.
				effect.SetDiffuseIntensity(1f - scene.CurrentGameStatusTime / 10f);
			}
			else
			{
				effect.SetDiffuseIntensity(1f);
			}

			effect.SetSpecular(false);
			effect.SetSecondTexture(RippleFrames[(int) fadeAlpha % 19]);
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

			//Shadow
			lookTarget.X = -291f;
			lookTarget.Y = 0.03f;
			lookTarget.Z = -18.6f;
			idleTransform = Matrix.CreateScale(1.2f, 1.2f, 0.8f) * Matrix.CreateTranslation(lookTarget);
			effect.World = idleTransform;
			effect.SetDiffuseColor(Palette.DarkShadowVector);
			// The shadow keeps the ripple's intensity but never exceeds 0.7, so it fades together
			// with the ripple during the prepare phase.
			if (effect.GetDiffuseIntensity() > 0.7f)
			{
				effect.SetDiffuseIntensity(0.7f);
			}
			effect.SetVertexColorEnabled(true);
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.SetVertexBuffer(FloorBuffer);
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			game.GraphicsDevice.SetVertexBuffer(WallBuffer);

			lookTarget.X = -299f;
			lookTarget.Y = 0f;
			lookTarget.Z = -19f;
			idleTransform = Matrix.CreateScale(1f, 1f, 1f) * Matrix.CreateTranslation(lookTarget);
			effect.World = idleTransform;
			effect.SetDiffuseColor(Palette.WhiteVector);

			if (scene.CurrentGameStatus == InGameStatus.PrepareStatus)
			{
				effect.SetDiffuseIntensity(1f - scene.CurrentGameStatusTime / 10f);
			}
			else
			{
				effect.SetDiffuseIntensity(1f);
			}
			effect.SetVertexColorEnabled(false);
			effect.SetSpecular(true);
			effect.SetSecondTexture(RippleFrames[(int) glowAmount % 19]);
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

			//Shadow
			lookTarget.X = -299f;
			lookTarget.Y = BaseHeight;
			lookTarget.Z = -21.6f;
			idleTransform = Matrix.CreateScale(1f, 1f, 0.5f) * Matrix.CreateTranslation(lookTarget);
			effect.World = idleTransform;
			effect.SetDiffuseColor(Palette.DarkShadowVector);
			if (effect.GetDiffuseIntensity() > 0.7f)
			{
				effect.SetDiffuseIntensity(0.7f);
			}
			effect.SetVertexColorEnabled(true);
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.SetVertexBuffer(FloorBuffer);
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			game.GraphicsDevice.SetVertexBuffer(WallBuffer);
			effect.SetVertexColorEnabled(false);
			effect.SetSpecular(false);
			// fadeAlpha and glowAmount each select one of 19 RippleFrames. A counter resting at
			// frame 0 starts with a 1-in-90 chance per frame. It then advances 11 frames per unit
			// of tf, and on reaching 19 it returns to 0 and stops, so one play lasts about 19/11 ≈
			// 1.7 units. The two counters start independently.
			if ((int) fadeAlpha >= 19)
			{
				fadeAlpha = 0f;
				isReady = false;
			}
			if ((int) fadeAlpha == 0 &&
			    GameUtilities.Rand.Next(0, 90) == 0)
			{
				isReady = true;
			}
			if (isReady)
			{
				fadeAlpha += tf * 11f;
			}
			if ((int) glowAmount >= 19)
			{
				glowAmount = 0f;
				isAnimating = false;
			}
			if ((int) glowAmount == 0 &&
			    GameUtilities.Rand.Next(0, 90) == 0)
			{
				isAnimating = true;
			}
			if (isAnimating)
			{
				glowAmount += tf * 11f;
			}

			// cameraDistance holds the status time of the last Crusher play from here. A new play
			// needs a 1-in-1000 roll and at least 20 more time units since that one.
			if (GameUtilities.Rand.Next(0, 1000) == 0 && scene.CurrentGameStatusTime > cameraDistance + 20f)
			{
				cameraDistance = scene.CurrentGameStatusTime;
				SoundPlayer.Play(SfxType.Crusher);
			}
			effect.SetSpecular(false);
			effect.SetDiffuseIntensity(1f);
		}

		// Portrait section. Each mansion extension level above 0 picks frame level - 1 from one of
		// three arrays chosen by facing direction, so level N needs at least N entries in each
		// array.
		effect.SetDiffuseColor(Palette.WhiteVector);
		effect.SetDiffuseIntensity(1f);

		if (GetLevel().MansionExtensionGrandMa > 0)
		{
			portraitPosition.X = -xPosSkull * mapSize - 2.8f;
			portraitPosition.Y = 34f;
			portraitPosition.Z = -yPosSkull * mapSize - halfMapSize + 1f;
			idleTransform = tallScale * Matrix.CreateTranslation(portraitPosition);
			effect.SetDiffuseIntensity(1f);
			effect.World = idleTransform;
			Texture2D grandMaTexture;
			// DownLeft and DownRight use PortraitFrames; the four sideways and upward diagonal
			// directions use BadgeFrames. Any other value, such as Up or None, uses IconFrames.
			switch (previousDirection)
			{
				case Direction6.DownLeft:
				case Direction6.DownRight:
					grandMaTexture = GameAssets.PortraitFrames[level.MansionExtensionGrandMa - 1];
					break;
				case Direction6.UpLeft:
				case Direction6.UpRight:
				case Direction6.Left:
				case Direction6.Right:
					grandMaTexture = GameAssets.BadgeFrames[level.MansionExtensionGrandMa - 1];
					break;
				default:
					grandMaTexture = GameAssets.IconFrames[level.MansionExtensionGrandMa - 1];
					break;
			}
			// Left-facing directions pass true to SetSpecular, the same call that takes a player's
			// IsNeedMirrorTexture result elsewhere.
			if (previousDirection == Direction6.UpLeft || previousDirection == Direction6.DownLeft ||
			    previousDirection == Direction6.Left)
			{
				effect.SetSpecular(true);
			}
			else
			{
				effect.SetSpecular(false);
			}
			effect.SetSecondTexture(grandMaTexture);
			effect.ApplyChanges();
			// This portrait applies every pass of the technique, while all other draws apply only
			// pass 0.
			foreach (EffectPass portraitPass in effect.GetCurrentTechnique().Passes)
			{
				portraitPass.Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			}
			// rotationSpeed acts as a countdown. While it is positive it loses tf each frame, and
			// a muzzle sprite from GunTypesById[3] is drawn beside the portrait. For DownLeft the
			// sprite sits at portrait Y + 5.4 - 7, X + 2 and Z - 1.4 - 1, which is Y 32.4 for the
			// portrait at 34.
			if (rotationSpeed > 0f)
			{
				rotationSpeed -= tf;
				itemPosition = portraitPosition;
				itemPosition.Y += 5.4f;
				itemPosition.Z -= 1.4f;
				switch (previousDirection)
				{
					case Direction6.DownLeft:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleDownLeft);
						itemPosition.Y -= 7f;
						itemPosition.X += 2f;
						itemPosition.Z -= 1f;
						break;
					case Direction6.DownRight:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleDownRight);
						itemPosition.Y -= 7f;
						itemPosition.X -= 2f;
						itemPosition.Z -= 1f;
						break;
					case Direction6.UpLeft:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleLeft);
						itemPosition.Y -= 5f;
						itemPosition.X += 5f;
						itemPosition.Z -= 1f;
						break;
					case Direction6.UpRight:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleRight);
						itemPosition.Y -= 5f;
						itemPosition.X -= 5f;
						itemPosition.Z -= 1f;
						break;
					default:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleDown);
						itemPosition.Y -= 7f;
						itemPosition.X -= 2f;
						break;
				}
				idleTransform = Matrix.CreateScale(0.5f, 0.5f, 1f) * Matrix.CreateTranslation(itemPosition);
				effect.World = idleTransform;
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			}
			effect.SetSpecular(false);
		}

		// Same scheme as the portrait above, with targetDirection choosing among RibbonFrames,
		// ShieldFrames and BannerFrames, and offsetX as the muzzle countdown. This one applies
		// only pass 0.
		if (level.MansionExtensionGrandPa > 0)
		{
			portraitPosition.X = -xPosSkull * mapSize + 3.8f;
			portraitPosition.Y = 35f;
			portraitPosition.Z = -yPosSkull * mapSize - halfMapSize + 0f;
			idleTransform = tallScale * Matrix.CreateTranslation(portraitPosition);
			effect.SetDiffuseIntensity(1f);
			effect.World = idleTransform;
			Texture2D grandPaTexture;
			switch (targetDirection)
			{
				case Direction6.DownLeft:
				case Direction6.DownRight:
					grandPaTexture = GameAssets.RibbonFrames[level.MansionExtensionGrandPa - 1];
					break;
				case Direction6.UpLeft:
				case Direction6.UpRight:
				case Direction6.Left:
				case Direction6.Right:
					grandPaTexture = GameAssets.ShieldFrames[level.MansionExtensionGrandPa - 1];
					break;
				default:
					grandPaTexture = GameAssets.BannerFrames[level.MansionExtensionGrandPa - 1];
					break;
			}
			effect.SetSecondTexture(grandPaTexture);
			if (targetDirection == Direction6.UpLeft || targetDirection == Direction6.DownLeft ||
			    targetDirection == Direction6.Left)
			{
				effect.SetSpecular(true);
			}
			else
			{
				effect.SetSpecular(false);
			}
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			if (offsetX > 0f)
			{
				offsetX -= tf;
				itemPosition = portraitPosition;
				itemPosition.Y += 5.4f;
				itemPosition.Z -= 1.4f;
				switch (targetDirection)
				{
					case Direction6.DownLeft:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleDownLeft);
						itemPosition.Y -= 7f;
						itemPosition.X += 2f;
						itemPosition.Z -= 1f;
						break;
					case Direction6.DownRight:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleDownRight);
						itemPosition.Y -= 7f;
						itemPosition.X -= 2f;
						itemPosition.Z -= 1f;
						break;
					case Direction6.UpLeft:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleLeft);
						itemPosition.Y -= 5f;
						itemPosition.X += 5f;
						itemPosition.Z -= 1f;
						break;
					case Direction6.UpRight:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleRight);
						itemPosition.Y -= 5f;
						itemPosition.X -= 5f;
						itemPosition.Z -= 1f;
						break;
					default:
						effect.SetSecondTexture(GameAssets.GunTypesById[3].SpriteMuzzleDown);
						itemPosition.Y -= 7f;
						itemPosition.X -= 2f;
						break;
				}
				idleTransform = Matrix.CreateScale(0.5f, 0.5f, 1f) * Matrix.CreateTranslation(itemPosition);
				effect.World = idleTransform;
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			}
			effect.SetSpecular(false);
		}

		// Third portrait, keyed by facingDirection, with offsetY as its countdown and
		// GunTypesById[7] for the muzzle. The muzzle sits 3.4 back in Z and gets 8 added to Y
		// after the direction offset, so DownLeft lands at Y 25 - 7 + 8 = 26.
		if (level.MansionExtensionSniper > 0)
		{
			portraitPosition.X = -xPosSkull * mapSize - 16.8f;
			portraitPosition.Y = 25f;
			portraitPosition.Z = -yPosSkull * mapSize - halfMapSize + 10f;
			idleTransform = tallScale * Matrix.CreateTranslation(portraitPosition);
			effect.SetDiffuseIntensity(1f);
			effect.World = idleTransform;
			Texture2D sniperTexture;
			switch (facingDirection)
			{
				case Direction6.DownLeft:
				case Direction6.DownRight:
					sniperTexture = GameAssets.KeyFrames[level.MansionExtensionSniper - 1];
					break;
				case Direction6.UpLeft:
				case Direction6.UpRight:
				case Direction6.Left:
				case Direction6.Right:
					sniperTexture = GameAssets.CoinFrames[level.MansionExtensionSniper - 1];
					break;
				default:
					sniperTexture = GameAssets.LockFrames[level.MansionExtensionSniper - 1];
					break;
			}
			effect.SetSecondTexture(sniperTexture);
			if (facingDirection == Direction6.UpLeft || facingDirection == Direction6.DownLeft ||
			    facingDirection == Direction6.Left)
			{
				effect.SetSpecular(true);
			}
			else
			{
				effect.SetSpecular(false);
			}
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			if (offsetY > 0f)
			{
				offsetY -= tf;
				itemPosition = portraitPosition;
				itemPosition.Z -= 3.4f;
				switch (facingDirection)
				{
					case Direction6.DownLeft:
						effect.SetSecondTexture(GameAssets.GunTypesById[7].SpriteMuzzleDownLeft);
						itemPosition.Y -= 7f;
						itemPosition.X += 2f;
						break;
					case Direction6.DownRight:
						effect.SetSecondTexture(GameAssets.GunTypesById[7].SpriteMuzzleDownRight);
						itemPosition.Y -= 7f;
						itemPosition.X -= 2f;
						break;
					case Direction6.UpLeft:
						effect.SetSecondTexture(GameAssets.GunTypesById[7].SpriteMuzzleLeft);
						itemPosition.Y -= 5f;
						itemPosition.X += 5f;
						break;
					case Direction6.UpRight:
						effect.SetSecondTexture(GameAssets.GunTypesById[7].SpriteMuzzleRight);
						itemPosition.Y -= 5f;
						itemPosition.X -= 5f;
						break;
					default:
						effect.SetSecondTexture(GameAssets.GunTypesById[7].SpriteMuzzleDown);
						itemPosition.Y -= 7f;
						itemPosition.X -= 2f;
						break;
				}
				itemPosition.Y += 8f;
				idleTransform = Matrix.CreateScale(0.5f, 0.5f, 1f) * Matrix.CreateTranslation(itemPosition);
				effect.World = idleTransform;
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			}
			effect.SetSpecular(false);
		}

		// Three fixed flag quads, at Y 28 to 30 around X -270, share one pass object. White
		// diffuse at full intensity is restored after each.
		effect.World = identityScale * Matrix.CreateTranslation(-270f, 28f, -17f);
		effect.SetSecondTexture(TopTexture);
		effect.ApplyChanges();
		EffectPass flagPass = effect.GetCurrentTechnique().Passes[0];
		flagPass.Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		effect.SetDiffuseColor(Palette.WhiteVector);
		effect.SetDiffuseIntensity(1f);

		effect.World = identityScale * Matrix.CreateTranslation(-260f, 30f, -20f);
		effect.SetSecondTexture(LeftFlagTexture);
		effect.ApplyChanges();
		flagPass.Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		effect.SetDiffuseColor(Palette.WhiteVector);
		effect.SetDiffuseIntensity(1f);

		effect.World = identityScale * Matrix.CreateTranslation(-280f, 30f, -20f);
		effect.SetSecondTexture(RightFlagTexture);
		effect.ApplyChanges();
		flagPass.Apply();
		game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

		// players
		for (int i = 0; i < team.Players.Count; i++)
		{
			game.GraphicsDevice.SetVertexBuffer(WallBuffer);
			// Living players get a body quad, an optional aura, status icons, a gun quad and a
			// floor shadow. Players at 0 health or below get only CapTexture and a flattened
			// shadow.
			Player player = team.Players[i];
			if (player.CurrentHealth > 0f)
			{
				// A jumping player is drawn at DrawPosition raised by JumpingY; otherwise the
				// bobbing DrawPositionWithMovementUpDown is used. The aura and every icon below
				// follow the same rule.
				if (player.IsJumping)
				{
					lookTarget = player.DrawPosition;
					lookTarget.Y += player.JumpingY;
				}
				else
				{
					lookTarget = player.DrawPositionWithMovementUpDown;
				}
				idleTransform = player.CharacterType.ScaleMatrix * Matrix.CreateTranslation(lookTarget);
				effect.World = idleTransform;
				effect.SetSecondTexture(player.GetCurrentTexture());
				effect.SetSpecular(player.IsNeedMirrorTexture());
				// The body glow follows a priority order: immunity, then any of the six weapon
				// power-ups, then the gun power-up, rage and unstoppable. Each sets alpha and an
				// emissive color that pulse with Math.Sin(cameraFov). cameraFov grows 14 per unit
				// of tf, so one full swing takes about 2π/14 ≈ 0.45 units. The fallback sets alpha
				// to 0 with white emissive.
				if (player.ImmunityTimer > 0f)
				{
					effect.SetAlpha(0.15f + (float) Math.Sin(cameraFov));
					effect.SetEmissiveColor(Palette.Lerp(Palette.Immunity, Palette.Immunity,
						(float) Math.Sin(cameraFov)));
					effect.SetDiffuseColor(Palette.WhiteVector);
				}
				else if (player.IsPowerUpAtom > 0f || player.IsPowerUpMini > 0f ||
				         player.IsPowerUpNapalm > 0f ||
				         player.IsPowerUpFlamer > 0f || player.IsPowerUpToxin > 0f ||
				         player.IsPowerUpExplo > 0f)
				{
					effect.SetAlpha(0.15f + (float) Math.Sin(cameraFov));
					effect.SetEmissiveColor(Palette.Lerp(Palette.PowerUpA, Palette.PowerUpB,
						(float) Math.Sin(cameraFov)));
					effect.SetDiffuseColor(Palette.WhiteVector);
				}
				else if (player.IsPowerUpGun > 0f)
				{
					effect.SetAlpha(0.1f);
					effect.SetEmissiveColor(Palette.Lerp(Palette.GunPowerA, Palette.GunPowerB,
						(float) Math.Sin(cameraFov)));
					effect.SetDiffuseColor(Palette.WhiteVector);
				}
				else if (player.IsRageTime > 0f)
				{
					effect.SetAlpha(0.1f);
					effect.SetEmissiveColor(Palette.Lerp(Palette.RageA, Palette.RageB,
						(float) Math.Sin(cameraFov)));
					effect.SetDiffuseColor(Palette.WhiteVector);
				}
				else if (player.IsUnstoppableTime > 0f)
				{
					effect.SetAlpha(0.1f);
					effect.SetEmissiveColor(Palette.Lerp(Palette.UnstoppableA, Palette.UnstoppableB,
						(float) Math.Sin(cameraFov)));
					effect.SetDiffuseColor(Palette.WhiteVector);
				}
				else
				{
					effect.SetAlpha(0f);
					effect.SetDiffuseColor(Palette.WhiteVector);
					effect.SetEmissiveColor(Palette.WhiteVector);
				}

				effect.SetDiffuseIntensity(1f);

				// A damage texture index above -1 binds ProgressIcons[index] as the primary
				// texture and enables lighting for this quad. Lighting is switched off again right
				// after the draw.
				int gunDmgIndex = player.GetCurrentDamageTextureId();
				if (gunDmgIndex > -1)
				{
					effect.SetTexture(GameAssets.ProgressIcons[gunDmgIndex]);
					effect.SetLighting(true);
				}
				else
				{
					effect.SetLighting(false);
				}

				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

				effect.SetSpecular(false);
				effect.SetLighting(false);

				//Draw Holy Aura
				if (player.IsHolyAuraTime > 0f)
				{
					// While IsHolyAuraTime is positive, LampTexture is drawn 13 above and 1 left
					// of the bobbing position at flagScaleSmall.
					lookTarget = player.DrawPositionWithMovementUpDown;
					lookTarget.Y += 13f;
					lookTarget.X -= 1f;
					if (player.IsJumping)
					{
						lookTarget.Y += player.JumpingY;
					}
					idleTransform = flagScaleSmall * Matrix.CreateTranslation(lookTarget);
					effect.World = idleTransform;
					effect.SetSecondTexture(LampTexture);
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
				}
				//END Draw Holy Aura
				int extra = 0;
				// extra counts the status icons about to be drawn. The first icon starts at X +
				// extra, and each drawn icon moves the next one 4 units left. With rage and the
				// gun power-up active (extra 2), the icons sit at X + 2 and X - 2.
				extra += player.IsRageTime > 0f ? 1 : 0;
				extra += player.IsUnstoppableTime > 0f ? 1 : 0;
				extra += player.HasFortification ? 1 : 0;
				extra += player.IsPowerUpGun > 0f ? 1 : 0;
				extra += player.HasCobraBullets > 0f ? 1 : 0;
				extra += player.HasDragonBullets > 0f ? 1 : 0;
				extra += player.HasYetiBullets > 0f ? 1 : 0;

				int currentExtra = 0;
				float iconX = player.DrawPositionWithMovementUpDown.X + 1f * extra;
				if (player.IsRageTime > 0f)
				{
					// The rage icon sits at +18 Y, two above the other icons at +16, and it is the
					// only icon with no Z stagger.
					lookTarget = player.DrawPositionWithMovementUpDown;
					lookTarget.Y += 18f;
					lookTarget.X = iconX;
					if (player.IsJumping)
					{
						lookTarget.Y += player.JumpingY;
					}
					idleTransform = markerScale * Matrix.CreateTranslation(lookTarget);
					effect.World = idleTransform;
					effect.SetSecondTexture(PillarTexture);
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

					iconX -= 4f;
					currentExtra++;
				}

				if (player.IsUnstoppableTime > 0f)
				{
					lookTarget = player.DrawPositionWithMovementUpDown;
					lookTarget.Y += 16f;
					lookTarget.X = iconX;
					// currentExtra % 2 pushes every second icon 0.1 along Z, so neighboring icons
					// do not share a depth.
					lookTarget.Z += currentExtra % 2 * 0.1f;
					if (player.IsJumping)
					{
						lookTarget.Y += player.JumpingY;
					}
					idleTransform = markerScale * Matrix.CreateTranslation(lookTarget);
					effect.World = idleTransform;
					effect.SetSecondTexture(BeamTexture);
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

					iconX -= 4f;
					currentExtra++;
				}

				if (player.HasFortification)
				{
					lookTarget = player.DrawPositionWithMovementUpDown;
					lookTarget.Z += currentExtra % 2 * 0.1f;
					lookTarget.Y += 16f;
					lookTarget.X = iconX;
					if (player.IsJumping)
					{
						lookTarget.Y += player.JumpingY;
					}
					idleTransform = markerScale * Matrix.CreateTranslation(lookTarget);
					effect.World = idleTransform;
					effect.SetSecondTexture(GameAssets.PickupShield);
					// The shield tint runs from orange at 0 to light green at 1. The ratio is the
					// remaining charges on the player's current tile over that tile's Charges. Off
					// the map the ratio stays 0, giving orange.
					int tileX = player.CurrentXTilePosition;
					int tileY = player.CurrentYTilePosition;
					float life = 0;
					if (level.GameMap.IsInsideMapBounds(tileX, tileY))
					{
						life = level.GameMap.MapTilesCharges[tileX, tileY] /
						       level.GameMap.MapTiles[tileX, tileY].Charges;
					}
					effect.SetDiffuseColor(Palette.LerpColor(Color.Orange, Color.LightGreen, life).ToVector3());
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

					iconX -= 4f;
					currentExtra++;
				}
				if (player.IsPowerUpGun > 0f)
				{
					lookTarget = player.DrawPositionWithMovementUpDown;
					lookTarget.Y += 16f;
					lookTarget.X = iconX;
					lookTarget.Z += currentExtra % 2 * 0.1f;
					if (player.IsJumping)
					{
						lookTarget.Y += player.JumpingY;
					}
					// The gun, cobra, dragon and yeti icons pulse between scale 0.4 and 0.8 with
					// Math.Sin(buildingScale).
					idleTransform = Matrix.CreateScale(0.6f + (float) Math.Sin(buildingScale) * 0.2f) *
					                Matrix.CreateTranslation(lookTarget);
					effect.World = idleTransform;
					effect.SetSecondTexture(GameAssets.PauseOverlay);
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

					iconX -= 4f;
					currentExtra++;
				}

				if (player.HasCobraBullets > 0f)
				{
					lookTarget = player.DrawPositionWithMovementUpDown;
					lookTarget.Y += 16f;
					lookTarget.X = iconX;
					lookTarget.Z += currentExtra % 2 * 0.1f;
					if (player.IsJumping)
					{
						lookTarget.Y += player.JumpingY;
					}
					idleTransform = Matrix.CreateScale(0.6f + (float) Math.Sin(buildingScale) * 0.2f) *
					                Matrix.CreateTranslation(lookTarget);
					effect.World = idleTransform;
					effect.SetSecondTexture(GameAssets.PanelFrame);
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

					iconX -= 4f;
					currentExtra++;
				}

				if (player.HasDragonBullets > 0f)
				{
					lookTarget = player.DrawPositionWithMovementUpDown;
					lookTarget.Y += 16f;
					lookTarget.X = iconX;
					lookTarget.Z += currentExtra % 2 * 0.1f;
					if (player.IsJumping)
					{
						lookTarget.Y += player.JumpingY;
					}
					idleTransform = Matrix.CreateScale(0.6f + (float) Math.Sin(buildingScale) * 0.2f) *
					                Matrix.CreateTranslation(lookTarget);
					effect.World = idleTransform;
					effect.SetSecondTexture(GameAssets.PanelLarge);
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

					iconX -= 4f;
					currentExtra++;
				}

				if (player.HasYetiBullets > 0f)
				{
					lookTarget = player.DrawPositionWithMovementUpDown;
					lookTarget.Y += 16f;
					lookTarget.X = iconX;
					lookTarget.Z += currentExtra % 2 * 0.1f;
					if (player.IsJumping)
					{
						lookTarget.Y += player.JumpingY;
					}
					idleTransform = Matrix.CreateScale(0.6f + (float) Math.Sin(buildingScale) * 0.2f) *
					                Matrix.CreateTranslation(lookTarget);
					effect.World = idleTransform;
					effect.SetSecondTexture(GameAssets.PanelSmall);
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

					iconX -= 4f;
					currentExtra++;
				}

				// Emissive and diffuse go back to white before the gun quad. Alpha is left as the
				// body set it unless the gun power-up sets its own below.
				effect.SetEmissiveColor(Palette.WhiteVector);
				effect.SetDiffuseColor(Palette.WhiteVector);

				effect.SetSpecular(player.IsNeedMirrorTexture());

				// Gun position is DrawPositionGun plus JumpingY while jumping, otherwise the
				// bobbing gun position, then nudged by direction. For example, Left moves it 5
				// right, 2 up and 1 back in Z, and Up only moves it 4 back in Z. Directions
				// without a case, such as None, leave it unchanged.
				if (player.IsJumping)
				{
					itemPosition = player.DrawPositionGun;
					itemPosition.Y += player.JumpingY;
				}
				else
				{
					itemPosition = player.DrawPositionWithMovementUpDownGun;
				}
				if (player.IsPowerUpGun > 0f)
				{
					effect.SetAlpha(0.15f + (float) Math.Sin(cameraFov));
					effect.SetEmissiveColor(Palette.Lerp(Palette.GunGlowA, Palette.GunGlowB, (float) Math.Sin(cameraFov)));
					effect.SetDiffuseColor(Palette.WhiteVector);
				}

				switch (player.Direction6)
				{
					case Direction6.Up:
						itemPosition.Z -= 4f;
						break;
					case Direction6.UpLeft:
						itemPosition.X += 2f;
						itemPosition.Y += 1f;
						break;
					case Direction6.UpRight:
						itemPosition.X -= 2f;
						itemPosition.Y += 1f;
						break;
					case Direction6.DownLeft:
						itemPosition.X += 1f;
						itemPosition.Y -= 2f;
						itemPosition.Z -= 2f;
						break;
					case Direction6.DownRight:
						itemPosition.X -= 1f;
						itemPosition.Y -= 2f;
						itemPosition.Z -= 2f;
						break;
					case Direction6.Left:
						itemPosition.X += 5f;
						itemPosition.Y += 2f;
						itemPosition.Z -= 1f;
						break;
					case Direction6.Right:
						itemPosition.X -= 5f;
						itemPosition.Y += 2f;
						itemPosition.Z -= 1f;
						break;
				}

				idleTransform = player.GetGunScaleMatrix() *
				                Matrix.CreateTranslation(itemPosition);

				effect.World = idleTransform;
				// Weapon power-ups replace the gun sprite with a per-direction frame, checked in
				// the order Mini, GoldenAk47, Napalm, Toxin, Explo, Flamer, Atom. Only GoldenAk47
				// adds the pulsing glow here.
				if (player.IsPowerUpMini > 0f)
				{
					effect.SetSecondTexture(GameAssets.GetHeroFrame(player.Direction));
				}
				else if (player.IsPowerUpGoldenAk47 > 0f)
				{
					effect.SetSecondTexture(GameAssets.GetScoutFrame(player.Direction));
					effect.SetAlpha(0.15f + (float) Math.Sin(cameraFov));
					effect.SetEmissiveColor(Palette.Lerp(Palette.GunGlowA, Palette.GunGlowB,
						(float) Math.Sin(cameraFov)));
					effect.SetDiffuseColor(Palette.WhiteVector);
				}
				else if (player.IsPowerUpNapalm > 0f)
				{
					effect.SetSecondTexture(GameAssets.GetZombieFrame(player.Direction));
				}
				else if (player.IsPowerUpToxin > 0f)
				{
					effect.SetSecondTexture(GameAssets.GetSoldierFrame(player.Direction));
				}
				else if (player.IsPowerUpExplo > 0f)
				{
					effect.SetSecondTexture(GameAssets.GetBossFrame(player.Direction));
				}
				else if (player.IsPowerUpFlamer > 0f)
				{
					effect.SetSecondTexture(GameAssets.GetCivilianFrame(player.Direction));
				}
				else if (player.IsPowerUpAtom > 0f)
				{
					effect.SetSecondTexture(GameAssets.GetGuardFrame(player.Direction));
				}
				else
				{
					effect.SetSecondTexture(player.GetCurrentGunTexture());
				}

				// The gun quad is skipped when no texture was found. For gun type 6 with no
				// power-up and a direction set, a second quad from GetTileTexture is drawn 0.1
				// lower in Z at the same scale.
				if (effect.GetSecondTexture() != null)
				{
					effect.SetLighting(false);
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

					if (!player.IsAPowerUpActive() &&
					    player.CurrentGun.GunType.Id == 6 &&
					    player.Direction6 != Direction6.None)
					{
						effect.SetSpecular(player.IsNeedMirrorTexture());
						itemPosition.Z -= 0.1f;
						idleTransform = player.GetGunScaleMatrix() *
						                Matrix.CreateTranslation(itemPosition);

						effect.World = idleTransform;
						effect.SetSecondTexture(GetTileTexture(player.Direction6));
						effect.ApplyChanges();
						effect.GetCurrentTechnique().Passes[0].Apply();
						game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
					}
				}
				effect.SetSpecular(false);

				game.GraphicsDevice.SetVertexBuffer(FloorBuffer);
				effect.SetAlpha(0f);

				// Shadow X and Z come from the bobbing position plus the character's ShadowOffset.
				// Y is the player's Y but never below lightStrength, so grounded players' shadows
				// rest at lightStrength.
				shadowPosition = player.DrawPositionWithMovementUpDown +
				                 player.CharacterType.ShadowOffset;
				shadowPosition.Y = player.DrawPositionWithMovementUpDown.Y <= lightStrength
					? lightStrength
					: player.DrawPositionWithMovementUpDown.Y;
				idleTransform = player.ShadowScaleMatrix *
				                Matrix.CreateTranslation(shadowPosition);

				effect.World = idleTransform;
				effect.SetVertexColorEnabled(true);
				effect.SetSpecular(player.IsNeedMirrorTexture());
				effect.SetSecondTexture(player.GetCurrentShadowTexture());
				effect.SetDiffuseColor(Palette.DarkShadowVector);
				effect.SetDiffuseIntensity(0.7f);
				game.GraphicsDevice.SetVertexBuffer(FloorBuffer);
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			}
			else
			{
				// A fallen player shows CapTexture at DrawPosition, unmirrored and unlit, with a
				// white diffuse at full intensity.
				game.GraphicsDevice.SetVertexBuffer(WallBuffer);
				lookTarget = player.DrawPosition;
				idleTransform = player.CharacterType.ScaleMatrix *
				                Matrix.CreateTranslation(lookTarget);

				effect.World = idleTransform;
				effect.SetSecondTexture(CapTexture);
				effect.SetSpecular(false);
				effect.SetDiffuseIntensity(1f);
				effect.SetDiffuseColor(Palette.WhiteVector);
				effect.SetLighting(false);
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

				//Shadow
				shadowPosition = player.DrawPositionWithMovementUpDown;
				// The fallen player's shadow is pressed to BaseHeight, moved 1 back in Z, squashed
				// to 0.4 in Y and passed through PoleOffset.
				shadowPosition.Y = BaseHeight;
				shadowPosition.Z = shadowPosition.Z - 1f;
				idleTransform = player.ShadowScaleMatrix *
				                Matrix.CreateScale(1f, 0.4f, 1f) *
				                PoleOffset *
				                Matrix.CreateTranslation(shadowPosition);

				effect.World = idleTransform;
				effect.SetDiffuseColor(Palette.DarkShadowVector);
				effect.SetDiffuseIntensity(0.7f);
				game.GraphicsDevice.SetVertexBuffer(FloorBuffer);
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			}

			// The mirror and vertex-color flags are cleared after each player, so the next player
			// starts from the same state.
			effect.SetSpecular(false);
			effect.SetVertexColorEnabled(false);
		}

		effect.SetEmissiveColor(Palette.WhiteVector);

		var tilePoint = new Point();

		for (int p = 0; p < sceneObjects.Count; p++)
		{
			InGameObject sceneObject = sceneObjects[p];

			// Null objects and objects without a type are skipped.
			if (sceneObject == null || sceneObject.InGameObjectType == null)
			{
				continue;
			}

			// Objects whose type Id is 1 stand upright; every other type is tilted 20 degrees
			// about Z. The frustum test transforms FloorBounds with the same matrix.
			if (sceneObject.InGameObjectType.Id == 1)
			{
				idleTransform = Matrix.CreateScale(sceneObject.InGameObjectType.Scale) *
				                Matrix.CreateTranslation(sceneObject.Position);
			}
			else
			{
				idleTransform = Matrix.CreateScale(sceneObject.InGameObjectType.Scale) *
				                Matrix.CreateRotationZ(MathHelper.ToRadians(20f)) *
				                Matrix.CreateTranslation(sceneObject.Position);
			}

			min = Vector3.Transform(FloorBounds.Min, idleTransform);
			max = Vector3.Transform(FloorBounds.Max, idleTransform);

			boundingBox.Min = min;
			boundingBox.Max = max;

			if (boundingFrustum.Intersects(boundingBox))
			{
				// Visible objects draw their current texture on the wall buffer with vertex colors
				// off and a white diffuse.
				game.GraphicsDevice.SetVertexBuffer(WallBuffer);
				effect.World = idleTransform;
				effect.SetVertexColorEnabled(false);
				effect.SetSecondTexture(sceneObject.GetCurrentTexture());
				effect.SetDiffuseIntensity(1f);
				effect.SetDiffuseColor(Palette.WhiteVector);
				effect.World = idleTransform;
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

				// ground shadow
				game.GraphicsDevice.DepthStencilState = DepthStencilState.None;
				// The object's shadow is drawn with depth testing off, then the depth state is set
				// back to Default. Height above 0 moves the shadow back in Z by half the height
				// and enlarges it by 0.05 per unit. An object at Y 4 gets its shadow 2 units
				// further back and 0.2 larger on each axis. Negative heights count as 0.
				float yObjPos = sceneObject.Position.Y > 0f ? sceneObject.Position.Y : 0f;
				itemPosition = sceneObject.Position + sceneObject.InGameObjectType.ShadowOffset;
				itemPosition.Z -= yObjPos / 2f;
				itemPosition.Y = BaseHeight + 0.2f;
				idleTransform = Matrix.CreateScale(sceneObject.InGameObjectType.ShadowScale + new Vector3(yObjPos * 0.05f)) *
				                Matrix.CreateTranslation(itemPosition);

				effect.World = idleTransform;
				effect.SetVertexColorEnabled(true);
				effect.SetDiffuseColor(Palette.ObjectShadow);
				effect.SetDiffuseIntensity(0.5f);
				game.GraphicsDevice.SetVertexBuffer(FloorBuffer);
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
				game.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
			}
		}

		game.GraphicsDevice.SetVertexBuffer(WallBuffer);
		// activeEnemies is rebuilt on every call with the living enemies that pass the visibility
		// checks. Only those enemies get shadows in the pass after this loop.
		activeEnemies.Clear();
		for (int x = 0; x < enemies.Count; x++)
		{
			Enemy enemy = enemies[x];

			// Draw position priority: jumping (DrawPosition raised by JumpingY), then IsCrap at
			// DrawPosition, then digging out at DigOutPosition, otherwise the bobbing position.
			if (enemy.IsJumping)
			{
				lookTarget = enemy.DrawPosition;
				lookTarget.Y += enemy.JumpingY;
				idleTransform = enemy.ScaleMat *
				                Matrix.CreateTranslation(lookTarget);
			}
			else if (enemy.IsCrap)
			{
				idleTransform = enemy.ScaleMat *
				                Matrix.CreateTranslation(enemy.DrawPosition);
			}
			else if (enemy.IsDiggingOutOfEarthTimer > 0f)
			{
				idleTransform = enemy.ScaleMat *
				                Matrix.CreateTranslation(enemy.DigOutPosition);
			}
			else
			{
				idleTransform = enemy.ScaleMat *
				                Matrix.CreateTranslation(enemy.DrawPositionWithMovementUpDown);
			}
			// Enemy culling uses WallBounds, while tiles and objects use FloorBounds.
			min = Vector3.Transform(WallBounds.Min, idleTransform);
			max = Vector3.Transform(WallBounds.Max, idleTransform);

			boundingBox.Min = min;
			boundingBox.Max = max;

			// currentTile is the light value of the enemy's tile, or 0 off the map. An enemy is
			// drawn only if its box meets the frustum, its tile is on the map and that light is
			// positive. The light also becomes its gray diffuse, so an enemy on a tile lit at 0.5
			// is drawn at about half brightness.
			float currentTile = 0;
			if (level.GameMap.IsInsideMapBounds(enemy.CurrentXTilePosition, enemy.CurrentYTilePosition))
			{
				currentTile = level.GameMap.LightValues[
					enemy.CurrentXTilePosition,
					enemy.CurrentYTilePosition];
			}

			if (boundingFrustum.Intersects(boundingBox) &&
			    level.GameMap.IsInsideMapBounds(enemy.CurrentXTilePosition, enemy.CurrentYTilePosition) &&
			    currentTile > 0f)
			{
				effect.World = idleTransform;
				effect.SetSecondTexture(enemy.GetCurrentTexture());
				effect.SetVertexColorEnabled(false);
				effect.SetSpecular(enemy.IsNeedMirrorTexture());
				// A dying enemy's blood frame is (int)(IsDyingTime / 0.1), capped at 6, and is set
				// as the normal texture; IsDyingTime 0.35 gives frame 3. Dead enemies use frame 6.
				// Both set lookTarget to DrawPosition at Y 0.1.
				if (enemy.IsDying)
				{
					int bloodFrame = (int) (enemy.IsDyingTime / 0.1f);
					if (bloodFrame > 6)
					{
						bloodFrame = 6;
					}
					lookTarget = enemy.DrawPosition;
					lookTarget.Y = 0.1f;
					idleTransform = enemy.ScaleMat *
					                Matrix.CreateTranslation(lookTarget);
					effect.SetNormalTexture(GameAssets.RunFrames[bloodFrame]);
					effect.SetFogParam(true);
				}
				else if (enemy.IsDead)
				{
					lookTarget = enemy.DrawPosition;
					lookTarget.Y = 0.1f;
					idleTransform = enemy.ScaleMat *
					                Matrix.CreateTranslation(lookTarget);

					effect.SetNormalTexture(GameAssets.RunFrames[6]);
					effect.SetFogParam(true);
				}
				else
				{
					effect.SetFogParam(false);
				}

				int gunDmgIndex = enemy.GetCurrentDamageTextureId();
				if (gunDmgIndex > -1)
				{
					effect.SetTexture(GameAssets.ProgressIcons[gunDmgIndex]);
					effect.SetLighting(true);
				}
				else
				{
					effect.SetLighting(false);
				}

				effect.SetDiffuseColor(new Color(currentTile, currentTile, currentTile).ToVector3());
				// The emissive tint follows a priority order: frozen, burning, poison, otherwise
				// white. Each tint pulses with Math.Sin(cameraFov).
				if (enemy.IsFrozenTime > 0f)
				{
					effect.SetEmissiveColor(Palette.Lerp(Palette.FrozenA, Palette.FrozenB,
						(float) Math.Sin(cameraFov)));
				}
				else if (enemy.BurningTime > 0f)
				{
					effect.SetEmissiveColor(Palette.Lerp(Palette.BurningA, Palette.BurningB,
						(float) Math.Sin(cameraFov)));
				}
				else if (enemy.IsPoisonTime > 0f)
				{
					effect.SetEmissiveColor(Palette.Lerp(Palette.PoisonA, Palette.PoisonB,
						(float) Math.Sin(cameraFov)));
				}
				else
				{
					effect.SetEmissiveColor(Palette.WhiteVector);
				}

				if (!enemy.IsDying && !enemy.IsDead)
				{
					activeEnemies.Add(enemy);
				}
				// Dying and dead enemies are drawn once, as a death sprite placed 0.13 back in Z
				// from lookTarget. Its scale grows 0.08 per die frame, with the frame capped at 7,
				// and uses +0.48 once the enemy is dead. Living enemies are drawn with their own
				// texture.
				if (enemy.IsDying || enemy.IsDead)
				{
					if (enemy.IsDying)
					{
						int dieFrameId = (int) (enemy.IsDyingTime / 0.1f);
						if (dieFrameId > 7)
						{
							dieFrameId = 7;
						}
						itemPosition.X = enemy.EnemyType.Scale.X + dieFrameId * 0.08f;
						itemPosition.Y = enemy.EnemyType.Scale.Y + dieFrameId * 0.08f;
						itemPosition.Z = enemy.EnemyType.Scale.Z + dieFrameId * 0.08f;

						currentPosition = lookTarget;
						currentPosition.Z -= 0.13f;
						idleTransform = Matrix.CreateScale(itemPosition) *
						                Matrix.CreateTranslation(currentPosition);
						effect.SetSecondTexture(GameAssets.WalkFrames[dieFrameId]);
					}
					else if (enemy.IsDead)
					{
						itemPosition.X = enemy.EnemyType.Scale.X + 0.48f;
						itemPosition.Y = enemy.EnemyType.Scale.Y + 0.48f;
						itemPosition.Z = enemy.EnemyType.Scale.Z + 0.48f;

						currentPosition = lookTarget;
						currentPosition.Z -= 0.13f;
						idleTransform = Matrix.CreateScale(itemPosition) *
						                Matrix.CreateTranslation(currentPosition);
						effect.SetSecondTexture(GameAssets.WalkFrames[7]);
					}
					effect.SetDiffuseIntensity(1f);
					effect.SetFogParam(true);
					effect.SetLighting(false);
					effect.World = idleTransform;
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
				}
				else
				{
					effect.SetDiffuseIntensity(1f);
					effect.SetFogParam(false);
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
				}
			}
		}
		// Shadow pass for the enemies collected above, using a dark diffuse and emissive at 0.7
		// intensity with vertex colors, on the floor buffer. IsCrap enemies cast from
		// DrawPosition, the rest from the bobbing position, both offset by the type's
		// ShadowOffset.
		effect.SetLighting(false);
		effect.SetDiffuseColor(Palette.DarkShadowVector);
		effect.SetDiffuseIntensity(0.7f);
		effect.SetVertexColorEnabled(true);
		effect.SetEmissiveColor(Palette.DarkShadowVector);
		game.GraphicsDevice.SetVertexBuffer(FloorBuffer);
		for (int x = 0; x < activeEnemies.Count; x++)
		{
			Enemy enemy = activeEnemies[x];
			effect.SetSpecular(enemy.IsNeedMirrorTexture());
			effect.SetFogParam(false);

			if (!enemy.IsCrap)
			{
				shadowPosition = enemy.DrawPositionWithMovementUpDown + enemy.EnemyType.ShadowOffset;
			}
			else
			{
				shadowPosition = enemy.DrawPosition + enemy.EnemyType.ShadowOffset;
			}

			// Each shadow gets its own height: shadowAlpha plus 0.03 per list position, so the
			// third shadow sits 0.06 above the first.
			shadowPosition.Y = shadowAlpha + x * 0.03f;

			idleTransform = enemy.ShadowScaleMatrix *
			                Matrix.CreateTranslation(shadowPosition);

			effect.World = idleTransform;
			effect.SetSecondTexture(enemy.GetCurrentShadowTexture());
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		}
		// Resets the enemy-shadow state so later quads start white, unlit, unmirrored and with the
		// fog parameter off.
		effect.SetVertexColorEnabled(false);
		effect.SetEmissiveColor(Palette.WhiteVector);
		effect.SetFogParam(false);
		effect.SetLighting(false);
		effect.SetDiffuseIntensity(1f);
		effect.SetSpecular(false);

		// Overlay items are drawn only outside fights. Kind 0 uses CornerTextures and Kind 1 uses
		// EdgeTextures, at frame (int)Rotation % 4. A positive Alpha turns SetSpecular on for that
		// item.
		if (scene.CurrentGameStatus != InGameStatus.FightStatus)
		{
			for (int x = 0; x < overlayItems.Count; x++)
			{
				effect.SetDiffuseIntensity(1f);
				game.GraphicsDevice.SetVertexBuffer(WallBuffer);
				EffectParticle rec = overlayItems[x];

				idleTransform = nearUnitScale *
				                Matrix.CreateTranslation(rec.Position);
				effect.World = idleTransform;
				int animationTexturesId = (int) rec.Rotation % 4;
				if (rec.Kind == 0)
				{
					effect.SetSecondTexture(CornerTextures[animationTexturesId]);
				}
				else if (rec.Kind == 1)
				{
					effect.SetSecondTexture(EdgeTextures[animationTexturesId]);
				}
				if (rec.Alpha > 0f)
				{
					effect.SetSpecular(true);
				}
				else
				{
					effect.SetSpecular(false);
				}

				// Items are lit by their map tile's light value; positions off the map count as
				// fully lit (1).
				scene.ConvertPosToMapTile(rec.Position, ref tilePoint);
				float recLight;
				if (tilePoint.X < 0 || tilePoint.Y < 0 || tilePoint.X >= level.GameMap.WidthInTiles ||
				    tilePoint.Y >= level.GameMap.HeightInTiles)
				{
					recLight = 1f;
				}
				else
				{
					recLight = level.GameMap.LightValues[tilePoint.X, tilePoint.Y];
				}
				effect.SetDiffuseColor(new Color(recLight, recLight, recLight).ToVector3());

				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

				// Each item also gets a dark floor shadow at Y 0.035 through growScale and
				// PoleOffset.
				game.GraphicsDevice.SetVertexBuffer(FloorBuffer);
				lookTarget = rec.Position;
				lookTarget.Y = 0.035f;
				idleTransform = growScale * PoleOffset * Matrix.CreateTranslation(lookTarget);
				effect.World = idleTransform;
				effect.SetDiffuseColor(Palette.DarkShadowVector);
				effect.SetDiffuseIntensity(0.7f);
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			}
		}

		effect.SetSpecular(false);
		// Depth testing stays off until the end of the method, so bullets, muzzle flashes and aim
		// cursors are drawn over earlier geometry in draw order. It is set back to Default near
		// the start of the next call.
		game.GraphicsDevice.DepthStencilState = DepthStencilState.None;
		effect.SetDiffuseColor(Palette.WhiteVector);
		effect.SetDiffuseIntensity(1f);
		game.GraphicsDevice.SetVertexBuffer(FloorBuffer);

		Vector3 bulletPosition = Vector3.Zero;
		for (int k = 0; k < buildings.Bullets.Count; k++)
		{
			Bullet bullet3D = buildings.Bullets[k];

			if (!bullet3D.IsActive || bullet3D.Frame < GameAssets.ObjectFrameCounts[(int) bullet3D.Type])
			{
				continue;
			}

			// Most types take their diffuse intensity from Life as a fade. For the 0.3 fade used
			// by fire, lightning, flame, spark and bolt, intensity rises as Life/0.3 below 0.3 and
			// falls as 0.3/Life above it. Life 0.15 and Life 0.6 both give 0.5, and exactly 0.3
			// gives 1.
			if (bullet3D.Type == BulletType.FireBullet)
			{
				float alpha;
				if (bullet3D.Life < 0.3f)
				{
					alpha = bullet3D.Life / 0.3f;
				}
				else if (bullet3D.Life > 0.3f)
				{
					alpha = 0.3f / bullet3D.Life;
				}
				else
				{
					alpha = 1f;
				}
				effect.SetDiffuseIntensity(alpha);

				// Directional bullets turn about Y by the negated angle that
				// GameUtilities.DegreeFromDirection gives for the X/Z direction, converted to
				// radians.
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				float angleRotate = GameUtilities.DegreeFromDirection(screenOffset);
				idleTransform = wideFlatScale * Matrix.CreateRotationY(MathHelper.ToRadians(-angleRotate)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Lightning)
			{
				float alpha;
				if (bullet3D.Life < 0.3f)
				{
					alpha = bullet3D.Life / 0.3f;
				}
				else if (bullet3D.Life > 0.3f)
				{
					alpha = 0.3f / bullet3D.Life;
				}
				else
				{
					alpha = 1f;
				}
				effect.SetDiffuseIntensity(alpha);

				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				float angleRotate = GameUtilities.DegreeFromDirection(screenOffset);
				idleTransform = narrowFlatScale * Matrix.CreateRotationY(MathHelper.ToRadians(-angleRotate)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Flame)
			{
				float alpha;
				if (bullet3D.Life < 0.3f)
				{
					alpha = bullet3D.Life / 0.3f;
				}
				else if (bullet3D.Life > 0.3f)
				{
					alpha = 0.3f / bullet3D.Life;
				}
				else
				{
					alpha = 1f;
				}
				effect.SetDiffuseIntensity(alpha);

				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				float angleRotate = GameUtilities.DegreeFromDirection(screenOffset);
				idleTransform = wideFlatScale * Matrix.CreateRotationY(MathHelper.ToRadians(-angleRotate)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType._357SilverStar ||
			         bullet3D.Type == BulletType._357Silver ||
			         bullet3D.Type == BulletType._357SilverFlare)
			{
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				// Silver bullets pulse in size with Math.Sin(buildingScale) and grow by 0.01 per
				// unit of Life. Intensity rises over the first 0.5 and is then 7/Life capped at 1,
				// so it stays full until Life 7 and halves at Life 14.
				Matrix pulseScale = Matrix.CreateScale(0.9f + bullet3D.Life * 0.01f + 0.1f * (float) Math.Sin(buildingScale));
				float alpha;
				if (bullet3D.Life < 0.5f)
				{
					alpha = bullet3D.Life / 0.5f;
				}
				else
				{
					alpha = 7f / bullet3D.Life;
				}
				alpha = alpha > 1f ? 1f : alpha;
				effect.SetDiffuseIntensity(alpha);
				idleTransform = pulseScale * Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.ToxinCloud)
			{
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				// Toxin clouds spin at half their Life, grow slowly and cap intensity at 0.8.
				// Above Life 0.5 intensity is 1.9/Life, so Life 5 gives 0.38.
				float spin = bullet3D.Life * 0.5f;
				Matrix cloudScale = Matrix.CreateScale(0.9f + bullet3D.Life * 0.01f);
				float alpha;
				if (bullet3D.Life < 0.5f)
				{
					alpha = bullet3D.Life / 0.5f;
				}
				else
				{
					alpha = 1.9f / bullet3D.Life;
				}
				alpha = alpha > 0.8f ? 0.8f : alpha;
				effect.SetDiffuseIntensity(alpha);
				idleTransform = cloudScale * Matrix.CreateRotationY(spin) * Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Explosion)
			{
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				// Explosions rise to full by Life 0.5, hold full between 0.5 and 0.6, then fall as
				// 0.6/Life, which is 0.3 at Life 2.
				float alpha;
				if (bullet3D.Life < 0.5f)
				{
					alpha = bullet3D.Life / 0.5f;
				}
				else if (bullet3D.Life > 0.6f)
				{
					alpha = 0.6f / bullet3D.Life;
				}
				else
				{
					alpha = 1f;
				}
				effect.SetDiffuseIntensity(alpha);
				idleTransform = eightScale * Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.SawBlade)
			{
				effect.SetDiffuseIntensity(1f);
				bulletPosition = bullet3D.Position;
				// Saw blades spin by Life radians about Y; the fast kind spins ten times as fast.
				float spin = bullet3D.Life;
				idleTransform = seventyScale * Matrix.CreateRotationY(spin) * Matrix.CreateTranslation(bulletPosition);
			}
			else if (bullet3D.Type == BulletType.SawBladeFast)
			{
				effect.SetDiffuseIntensity(1f);
				bulletPosition = bullet3D.Position;
				float spin = bullet3D.Life * 10f;
				idleTransform = seventyScale * Matrix.CreateRotationY(spin) * Matrix.CreateTranslation(bulletPosition);
			}
			else if (bullet3D.Type == BulletType.Shuriken)
			{
				effect.SetDiffuseIntensity(1f);
				bulletPosition = bullet3D.Position;
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				float spin = bullet3D.Life;
				idleTransform = sevenTenthScale * Matrix.CreateRotationY(spin) * Matrix.CreateTranslation(bulletPosition);
			}
			else if (bullet3D.Type == BulletType.Boomerang ||
			         bullet3D.Type == BulletType.BoomerangFlare ||
			         bullet3D.Type == BulletType.BoomerangBullet)
			{
				effect.SetDiffuseIntensity(1f);
				bulletPosition = bullet3D.Position;
				float spin = bullet3D.Life * 3f;
				idleTransform = enlargedScale * Matrix.CreateRotationY(spin) * Matrix.CreateTranslation(bulletPosition);
			}
			else if (bullet3D.Type == BulletType.BulletLaser ||
			         bullet3D.Type == BulletType.BulletLaserFlare ||
			         bullet3D.Type == BulletType.BulletLaserBullet)
			{
				float alpha;
				if (bullet3D.Life < 0.5f)
				{
					alpha = bullet3D.Life / 0.5f;
				}
				else if (bullet3D.Life > 0.6f)
				{
					alpha = 0.6f / bullet3D.Life;
				}
				else
				{
					alpha = 1f;
				}
				effect.SetDiffuseIntensity(alpha);
				// Lasers, arrows, grenades, sparks, smoke, beams, mist and discs turn about Y by
				// their stored RotationAngle, converted from degrees.
				idleTransform = standardScale * Matrix.CreateRotationY(MathHelper.ToRadians(bullet3D.RotationAngle)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Arrow)
			{
				effect.SetDiffuseIntensity(1f);
				idleTransform = sideScale * Matrix.CreateRotationY(MathHelper.ToRadians(bullet3D.RotationAngle)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.ToxinGrenade ||
			         bullet3D.Type == BulletType.ToxinGrenadeFlare ||
			         bullet3D.Type == BulletType.ToxinGrenadeBullet)
			{
				effect.SetDiffuseIntensity(1f);
				idleTransform = thirdScale * Matrix.CreateRotationY(MathHelper.ToRadians(bullet3D.RotationAngle)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Spark)
			{
				float alpha;
				if (bullet3D.Life < 0.3f)
				{
					alpha = bullet3D.Life / 0.3f;
				}
				else if (bullet3D.Life > 0.3f)
				{
					alpha = 0.3f / bullet3D.Life;
				}
				else
				{
					alpha = 1f;
				}
				effect.SetDiffuseIntensity(alpha);
				idleTransform = thirdScale * Matrix.CreateRotationY(MathHelper.ToRadians(bullet3D.RotationAngle)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.NapalmGrenade ||
			         bullet3D.Type == BulletType.NapalmGrenadeFlare ||
			         bullet3D.Type == BulletType.NapalmGrenadeBullet)
			{
				effect.SetDiffuseIntensity(1f);
				idleTransform = fortyScale * Matrix.CreateRotationY(MathHelper.ToRadians(bullet3D.RotationAngle)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Smoke ||
			         bullet3D.Type == BulletType.SmokeFlare ||
			         bullet3D.Type == BulletType.SmokeBullet)
			{
				towerTransform = Matrix.CreateScale(0.7f + bullet3D.Life * 0.01f);
				// Smoke intensity is 1.5 minus Life/MaxLife, capped at 0.8. Halfway through it
				// would be 1.0 and is capped to 0.8; at Life equal to MaxLife it is 0.5.
				float alpha = 1.5f - bullet3D.Life / bullet3D.MaxLife;
				alpha = alpha > 0.8f ? 0.8f : alpha;
				effect.SetDiffuseIntensity(alpha);
				idleTransform = towerTransform * Matrix.CreateRotationY(MathHelper.ToRadians(bullet3D.RotationAngle)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Beam)
			{
				float alpha;
				if (bullet3D.Life < 0.3f)
				{
					alpha = bullet3D.Life / 0.3f;
				}
				else if (bullet3D.Life > 0.4f)
				{
					// Beams use the 0.3 fade-in, hold full up to Life 0.4, then fall as 0.4/Life.
					alpha = 0.4f / bullet3D.Life;
				}
				else
				{
					alpha = 1f;
				}
				effect.SetDiffuseIntensity(alpha);
				idleTransform = nineTenthScaleAlt * Matrix.CreateRotationY(MathHelper.ToRadians(bullet3D.RotationAngle)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Mist)
			{
				// Mist intensity is 0.65 minus Life/MaxLife, with a floor of 0.35. At a fifth of
				// MaxLife it is 0.45; from 0.3 of MaxLife onward it stays at 0.35.
				float alpha = 0.65f - bullet3D.Life / bullet3D.MaxLife;
				alpha = alpha < 0.35f ? 0.35f : alpha;
				effect.SetDiffuseIntensity(alpha);
				idleTransform = nineTenthScale * Matrix.CreateRotationY(MathHelper.ToRadians(bullet3D.RotationAngle)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Spear)
			{
				effect.SetDiffuseIntensity(1f);
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				float angleRotate = GameUtilities.DegreeFromDirection(screenOffset);
				idleTransform = halfScale * Matrix.CreateRotationY(MathHelper.ToRadians(-angleRotate)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Disc ||
			         bullet3D.Type == BulletType.DiscFlare ||
			         bullet3D.Type == BulletType.DiscBullet)
			{
				effect.SetDiffuseIntensity(1f);
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				idleTransform = altScale * Matrix.CreateRotationY(MathHelper.ToRadians(bullet3D.RotationAngle)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Bolt)
			{
				float alpha;
				if (bullet3D.Life < 0.3f)
				{
					alpha = bullet3D.Life / 0.3f;
				}
				else if (bullet3D.Life > 0.3f)
				{
					alpha = 0.3f / bullet3D.Life;
				}
				else
				{
					alpha = 1f;
				}
				effect.SetDiffuseIntensity(alpha);
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				float angleRotate = GameUtilities.DegreeFromDirection(screenOffset);
				idleTransform = halfScale * Matrix.CreateRotationY(MathHelper.ToRadians(-angleRotate)) *
				                Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Tornado)
			{
				// Tornadoes spin about Y by Life radians at stretchedScale and full intensity.
				float spin = bullet3D.Life;
				effect.SetDiffuseIntensity(1f);
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				idleTransform = stretchedScale * Matrix.CreateRotationY(spin) * Matrix.CreateTranslation(bullet3D.Position);
			}
			else if (bullet3D.Type == BulletType.Star)
			{
				effect.SetDiffuseIntensity(1f);
				screenOffset.X = bullet3D.Direction.X;
				screenOffset.Y = bullet3D.Direction.Z;
				// Stars use RotationAngle directly as radians and add 9 per unit of tf to it here,
				// so drawing a star also changes the bullet's rotation state.
				idleTransform = halfScaleAlt * Matrix.CreateRotationY(bullet3D.RotationAngle) *
				                Matrix.CreateTranslation(bullet3D.Position);
				bullet3D.RotationAngle += 9f * tf;
			}
			else
			{
				// Any other type fades in over the first 0.08 of Life, then stays full, drawn at
				// smallScale without rotation.
				float alpha;
				if (bullet3D.Life < 0.08f)
				{
					alpha = bullet3D.Life / 0.08f;
				}
				else
				{
					alpha = 1f;
				}
				effect.SetDiffuseIntensity(alpha);
				bulletPosition = bullet3D.Position;
				idleTransform = smallScale * Matrix.CreateTranslation(bulletPosition);
			}
			// The texture comes from GetBulletTexture for the type, after the branch above has set
			// World and intensity.
			effect.World = idleTransform;
			effect.SetSecondTexture(GameAssets.GetBulletTexture(bullet3D.Type));
			effect.ApplyChanges();
			effect.GetCurrentTechnique().Passes[0].Apply();
			game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
		}

		game.GraphicsDevice.SetVertexBuffer(WallBuffer);
		for (int k = 0; k < team.Players.Count; k++)
		{
			Player player = team.Players[k];
			// Muzzle flashes are drawn for players with GunFlashTime left and a direction. A gun
			// that does not fire FireBullet draws its normal flash and moves on when the gun
			// power-up is active or no power-up is. Otherwise GoldenAk47 borrows gun type 2's
			// flash and Mini or Napalm borrow gun type 8's; every other case draws nothing.
			if (player.GunFlashTime > 0f && player.Direction != Direction6.None)
			{
				if (player.CurrentGun.GunType.BulletType != BulletType.FireBullet)
				{
					if (player.IsPowerUpGun > 0f || !player.IsAPowerUpActive())
					{
						itemPosition = player.DrawPositionWithMovementUpDown +
						               player.GetMuzzleFlashOffset();
						// The flash sits 0.4 back in Z and is raised by JumpingY.
						itemPosition.Z -= 0.4f;
						itemPosition.Y += player.JumpingY;
						idleTransform = Matrix.CreateScale(0.5f, 0.5f, 1f) *
						                Matrix.CreateTranslation(itemPosition);

						effect.World = idleTransform;
						effect.SetSecondTexture(player.GetMuzzleFlashTexture());
						effect.ApplyChanges();
						effect.GetCurrentTechnique().Passes[0].Apply();
						game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
						continue;
					}
				}
				bool enoughtBullets = false;
				if (player.IsPowerUpGoldenAk47 > 0f)
				{
					itemPosition = player.DrawPositionWithMovementUpDown +
					               player.GetMuzzleFlashOffset(GameAssets.GunTypesById[2]);
					itemPosition.Z -= 0.4f;
					itemPosition.Y += player.JumpingY;
					idleTransform = Matrix.CreateScale(0.5f, 0.5f, 1f) *
					                Matrix.CreateTranslation(itemPosition);

					effect.World = idleTransform;
					effect.SetSecondTexture(player.GetMuzzleFlashTexture(GameAssets.GunTypesById[2]));
					enoughtBullets = true;
				}
				else if (player.IsPowerUpMini > 0f || player.IsPowerUpNapalm > 0f)
				{
					itemPosition = player.DrawPositionWithMovementUpDown +
					               player.GetMuzzleFlashOffset(GameAssets.GunTypesById[8]);
					itemPosition.Z -= 0.4f;
					itemPosition.Y += player.JumpingY;
					idleTransform = Matrix.CreateScale(0.5f, 0.5f, 1f) *
					                Matrix.CreateTranslation(itemPosition);

					effect.World = idleTransform;
					effect.SetSecondTexture(player.GetMuzzleFlashTexture(GameAssets.GunTypesById[8]));
					enoughtBullets = true;
				}
				if (enoughtBullets)
				{
					effect.ApplyChanges();
					effect.GetCurrentTechnique().Passes[0].Apply();
					game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
				}
			}
		}

		// Aim cursors use HighlightBuffer and are drawn only for players whose slot is on in
		// slotStates and who are alive, on the ground and not firing.
		game.GraphicsDevice.SetVertexBuffer(HighlightBuffer);

		// aim lines
		for (int k = 0; k < team.Players.Count; k++)
		{
			Player player = team.Players[k];
			if (slotStates[player.Index] &&
			    player.CurrentHealth > 0f &&
			    !player.IsJumping &&
			    !player.IsFireGun)
			{
				// The cursor sits 18 units along the free-aim direction at Y 0.8; the crosshair
				// goes 3 units further, to 21.
				Vector3 aimPosition = player.DrawPosition;
				aimPosition += player.CurrentFreeAimDirection * 18f;
				aimPosition.Y = 0.8f;
				// currentDir is the aim angle in degrees from the X and Z components. The cursor
				// turns about Y by its negation, as the directional bullets do.
				float currentDir = GameUtilities.DegreeFromDirection(new Vector2(player.CurrentFreeAimDirection.X,
					player.CurrentFreeAimDirection.Z));

				effect.World = idleTransform;

				// SaveStorage.Data.AimCursor chooses DoorTexture, HatchTexture or MarkerTexture,
				// and the crosshair is drawn smaller (0.45 by 0.45 by 0.95). In each case
				// hoverTransform places a second copy 1.5 higher and 0.8 further along Z.
				if (SaveStorage.Data.AimCursor == CursorKind.Direction)
				{
					effect.SetSecondTexture(DoorTexture);
					idleTransform = Matrix.CreateScale(1f, 1f, 2f) *
					                Matrix.CreateRotationY(MathHelper.ToRadians(-currentDir)) *
					                Matrix.CreateTranslation(aimPosition);
					aimPosition.Z += 0.8f;
					aimPosition.Y += 1.5f;
					hoverTransform = Matrix.CreateScale(1f, 1f, 2f) * Matrix.CreateRotationY(MathHelper.ToRadians(-currentDir)) *
					                 Matrix.CreateTranslation(aimPosition);
				}
				else if (SaveStorage.Data.AimCursor == CursorKind.Line)
				{
					effect.SetSecondTexture(HatchTexture);
					idleTransform = Matrix.CreateScale(1f, 1f, 2f) * Matrix.CreateRotationY(MathHelper.ToRadians(-currentDir)) *
					                Matrix.CreateTranslation(aimPosition);
					aimPosition.Z += 0.8f;
					aimPosition.Y += 1.5f;
					hoverTransform = Matrix.CreateScale(1f, 1f, 2f) * Matrix.CreateRotationY(MathHelper.ToRadians(-currentDir)) *
					                 Matrix.CreateTranslation(aimPosition);
				}
				else if (SaveStorage.Data.AimCursor == CursorKind.Crosshair)
				{
					effect.SetSecondTexture(MarkerTexture);
					aimPosition += player.CurrentFreeAimDirection * 3f;
					idleTransform = Matrix.CreateScale(0.45f, 0.45f, 0.95f) *
					                Matrix.CreateRotationY(MathHelper.ToRadians(-currentDir)) *
					                Matrix.CreateTranslation(aimPosition);

					aimPosition.Z += 0.8f;
					aimPosition.Y += 1.5f;
					hoverTransform = Matrix.CreateScale(0.45f, 0.45f, 0.95f) *
					                 Matrix.CreateRotationY(MathHelper.ToRadians(-currentDir)) *
					                 Matrix.CreateTranslation(aimPosition);
				}

				// The dark copy is drawn first at 0.8 intensity, then the raised copy in white at
				// full intensity.
				effect.World = idleTransform;
				effect.SetDiffuseColor(Palette.DarkShadowVector);
				effect.SetDiffuseIntensity(0.8f);
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

				effect.SetDiffuseIntensity(1f);
				effect.World = hoverTransform;
				effect.SetDiffuseColor(Palette.WhiteVector);
				effect.ApplyChanges();
				effect.GetCurrentTechnique().Passes[0].Apply();
				game.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
			}
		}
		// Leaves a white diffuse at full intensity as the effect state after the call.
		effect.SetDiffuseIntensity(1f);
		effect.SetDiffuseColor(Palette.WhiteVector);
	}
}
