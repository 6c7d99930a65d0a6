/*
 * Sets up the flag scene's static content and checks whether the team has any occupied player
 * slot. InitializeScene places six cells and several posts, bases and markers at offsets from the
 * map's flag X position, loads textures from either GameAssets.TextureCache or the content
 * pipeline, builds looping animation frame tables and randomizes fifteen decor items. BuildBuffers
 * creates the shared quad geometry: four-corner vertex arrays scaled by GetMapSize, one six-entry
 * index buffer reused by every quad, and matching GPU vertex buffers, then places pole, base and
 * lamp transforms relative to the flag's X and Z.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RendaTro;
using RendaTro.GameModel;
public sealed partial class FlagScene
{

	/// <summary>
	/// Returns true as soon as one of the first Players.Count entries of PlayerSlots is not -1, so
	/// -1 marks an empty slot. With zero players the loop never runs and the result is false.
	/// PlayerSlots must hold at least as many entries as the team has players.
	/// </summary>
	public bool HasAnyPlayer()
	{
		bool found = false;
		// GetTeam() is called again on every pass, so the bound follows the team's current player
		// count.
		for (int x = 0; x < GetTeam().Players.Count; x++)
		{
			if (PlayerSlots[x] != -1)
			{
				found = true;
				break;
			}
		}
		return found;
	}

	private void InitializeScene()
	{
		// The six cells share one index across Heights, CellsEnabled, FinalCells and
		// CellPositions, so all four arrays must stay the same length.
		Heights = new float[6];
		CellsEnabled = new bool[6];
		// Only cells 4 and 5 are marked final; cells 0 to 3 keep the default false, and every
		// height starts at zero with every cell disabled.
		FinalCells = new bool[6];
		FinalCells[4] = true;
		FinalCells[5] = true;
		CellPositions = new Vector3[6];
		// Each cell's X is an offset from the flag's X, while Y and Z are fixed world values. For
		// example, with the flag at X = 100, cell 2 sits at (118, -0.1, -35.6).
		CellPositions[0] = new Vector3(level.GameMap.FlagRealPos.X + 32.0f, -0.1f, -17.6f);
		CellPositions[1] = new Vector3(level.GameMap.FlagRealPos.X + 20.0f, -0.1f, -18.6f);
		CellPositions[2] = new Vector3(level.GameMap.FlagRealPos.X + 18.0f, -0.1f, -35.6f);
		CellPositions[3] = new Vector3(level.GameMap.FlagRealPos.X + 16.0f, -0.1f, -25.6f);
		CellPositions[4] = new Vector3(level.GameMap.FlagRealPos.X + 26.0f, -0.1f, -21.6f);
		CellPositions[5] = new Vector3(level.GameMap.FlagRealPos.X + 31.0f, -0.1f, -45.6f);
		// XNA multiplies row vectors, so the scale is applied first and the translation second.
		// The marker is stretched about its own origin and then moved into place.
		MidMarkerTransform = Matrix.CreateScale(1.5f, 2.0f, 1.0f) * Matrix.CreateTranslation(new Vector3(level.GameMap.FlagRealPos.X + 22.0f, -0.1f, -10.6f));
		LeftPostTransform = Matrix.CreateScale(1.8f, 3.0f, 1.0f) * Matrix.CreateTranslation(new Vector3(level.GameMap.FlagRealPos.X - 20.0f, -1.0f, -10.5f));
		// PoleOffset sits between the scale and the translation, so it acts on the already scaled
		// base before the base is moved beside its post.
		LeftBaseTransform = Matrix.CreateScale(2.8f, 6.0f, 6.0f) * PoleOffset * Matrix.CreateTranslation(new Vector3(level.GameMap.FlagRealPos.X - 20.0f, 0.037f, -11.5f));
		RightPostTransform = Matrix.CreateScale(2.3f, 4.0f, 1.0f) * Matrix.CreateTranslation(new Vector3(level.GameMap.FlagRealPos.X + 40.0f, 0.0f, -10.5f));
		RightBaseTransform = Matrix.CreateScale(4.3f, 8.0f, 6.0f) * PoleOffset * Matrix.CreateTranslation(new Vector3(level.GameMap.FlagRealPos.X + 40.0f, 0.037f, -11.5f));
		HighPoint = new Vector3(level.GameMap.FlagRealPos.X + 32.0f, 32.0f, -10.7f);
		AnimationTime = 0.0f;


		LeftPostTexture = GameAssets.TextureCache[LocalizedText.Get(184334941)];
		RightPostTexture = GameAssets.TextureCache[LocalizedText.Get(184334889)];
		// Each row x loads its files with suffix x + 1, giving suffixes 1 to 3. Only columns 1 to
		// 7 are filled here, and columns 6 and 7, 2 and 3, and 4 and 5 each share one name prefix.
		SectionTextures = new Texture2D[3, 9];
		for (int x = 0; x < 3; x++)
		{
			SectionTextures[x, 1] = game.Content.Load<Texture2D>(LocalizedText.Get(184334886) + (x + 1));
		}
		for (int x = 0; x < 3; x++)
		{
			SectionTextures[x, 6] = game.Content.Load<Texture2D>(LocalizedText.Get(184334853) + (x + 1));
		}
		for (int x = 0; x < 3; x++)
		{
			SectionTextures[x, 7] = game.Content.Load<Texture2D>(LocalizedText.Get(184334853) + (x + 1));
		}
		for (int x = 0; x < 3; x++)
		{
			SectionTextures[x, 2] = game.Content.Load<Texture2D>(LocalizedText.Get(184335097) + (x + 1));
		}
		for (int x = 0; x < 3; x++)
		{
			SectionTextures[x, 3] = game.Content.Load<Texture2D>(LocalizedText.Get(184335097) + (x + 1));
		}
		for (int x = 0; x < 3; x++)
		{
			SectionTextures[x, 4] = game.Content.Load<Texture2D>(LocalizedText.Get(184335065) + (x + 1));
		}
		for (int x = 0; x < 3; x++)
		{
			SectionTextures[x, 5] = game.Content.Load<Texture2D>(LocalizedText.Get(184335065) + (x + 1));
		}
		CapTexture = GameAssets.TextureCache[LocalizedText.Get(184335035)];
		TrimTexture = GameAssets.TextureCache[LocalizedText.Get(184334986)];

		CornerTextures = new Texture2D[4];
		EdgeTextures = new Texture2D[4];
		// Corner slots 1 and 3 use the same key, as do edge slots 1 and 3, so those pairs end up
		// with the same texture lookup.
		CornerTextures[0] = GameAssets.TextureCache[LocalizedText.Get(184335001)];
		CornerTextures[1] = GameAssets.TextureCache[LocalizedText.Get(184334999)];
		CornerTextures[2] = GameAssets.TextureCache[LocalizedText.Get(184335717)];
		CornerTextures[3] = GameAssets.TextureCache[LocalizedText.Get(184334999)];
		EdgeTextures[0] = GameAssets.TextureCache[LocalizedText.Get(184335731)];
		EdgeTextures[1] = GameAssets.TextureCache[LocalizedText.Get(184335681)];
		EdgeTextures[2] = GameAssets.TextureCache[LocalizedText.Get(184335711)];
		EdgeTextures[3] = GameAssets.TextureCache[LocalizedText.Get(184335681)];
		BaseTexture = GameAssets.TextureCache[LocalizedText.Get(184335661)];
		FlagTexture = GameAssets.TextureCache[LocalizedText.Get(184335679)];
		AreaTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335621));
		BackgroundTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335847));

		LampTexture = GameAssets.TextureCache[LocalizedText.Get(184335811)];
		PillarTexture = GameAssets.TextureCache[LocalizedText.Get(184335838)];
		BeamTexture = GameAssets.TextureCache[LocalizedText.Get(184335789)];
		// StripeTextures is not allocated here, so it must already hold at least three entries.
		// The suffixes run from 3 to 5, not from 1.
		for (int x = 0; x < 3; x++)
		{
			StripeTextures[x] = game.Content.Load<Texture2D>(LocalizedText.Get(184335805) + (x + 3));
		}
		ArchTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335751));
		MarkerTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335463));
		DoorTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335432));
		HatchTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335450));
		SignTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335404));
		PlaqueTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335408));
		PanelTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335364));
		GateTexture = GameAssets.TextureCache[LocalizedText.Get(184335383)];
		ShadowTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335609));
		RailTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335556));
		LanternTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335521));
		OverlayTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184335503));

		// The twenty frames form a rise, hold and fall cycle. Frames 0 to 4 use images 0 to 4.
		// Frames 5 to 15 alternate between images 4 and 3 (5→4, 6→3, and so on). Frames 19 down to
		// 15 repeat images 0 to 4, so the cycle ends on image 0. Index 15 is written twice, and
		// both writes use image 4.
		WaveFrames = new Texture2D[20];
		for (int x = 0; x < 5; x++)
		{
			WaveFrames[x] = game.Content.Load<Texture2D>(LocalizedText.Get(184336234) + x);
		}
		for (int x = 5; x < 16; x++)
		{
			WaveFrames[x] = game.Content.Load<Texture2D>(LocalizedText.Get(184336234) + (3 + x % 2));
		}
		for (int x = 0; x < 5; x++)
		{
			WaveFrames[19 - x] = game.Content.Load<Texture2D>(LocalizedText.Get(184336234) + x);
		}
		BorderTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184336244));
		// Same twenty-step pattern as WaveFrames, built from a different name prefix.
		RippleFrames = new Texture2D[20];
		for (int x = 0; x < 5; x++)
		{
			RippleFrames[x] = game.Content.Load<Texture2D>(LocalizedText.Get(184336220) + x);
		}
		for (int x = 5; x < 16; x++)
		{
			RippleFrames[x] = game.Content.Load<Texture2D>(LocalizedText.Get(184336220) + (3 + x % 2));
		}
		for (int x = 0; x < 5; x++)
		{
			RippleFrames[19 - x] = game.Content.Load<Texture2D>(LocalizedText.Get(184336220) + x);
		}
		LeftFlagTexture = GameAssets.TextureCache[LocalizedText.Get(184336163)];
		RightFlagTexture = GameAssets.TextureCache[LocalizedText.Get(184336183)];
		TopTexture = GameAssets.TextureCache[LocalizedText.Get(184336155)];
		// DecorPositions, DecorSpeeds and DecorTransforms must already hold at least fifteen
		// entries each. X falls anywhere from minus ten times the map width in tiles up to 0. Z
		// steps down by one per item, from 50 to 36, so no two items share a depth.
		for (int x = 0; x < 15; x++)
		{
			DecorPositions[x] = new Vector3(GameUtilities.RandomFloat(-(level.GameMap.WidthInTiles * 10.0f), 0.0f), GameUtilities.RandomFloat(7.0f, 25.0f), 50.0f - x);
			DecorSpeeds[x] = GameUtilities.RandomFloat(7.0f, 11.0f);
			// The scale is uniform, with one random factor between 2.2 and 4.5 for all three axes.
			DecorTransforms[x] = Matrix.CreateScale(GameUtilities.RandomFloat(2.2f,4.5f));
		}
	}

	private void BuildBuffers()
	{
		FloorVertices = new VertexPositionColorTexture[4];
		// The texture corners run opposite to the position corners in X, so vertex 0 at the
		// negative X and negative Z corner samples UV (1,1).
		FloorVertices[0].TextureCoordinate = new Vector2(1.0f, 1.0f);
		FloorVertices[1].TextureCoordinate = new Vector2(0.0f, 1.0f);
		FloorVertices[2].TextureCoordinate = new Vector2(0.0f, 0.0f);
		FloorVertices[3].TextureCoordinate = new Vector2(1.0f, 0.0f);
		// The floor lies flat on Y = 0 and is centered on the origin, with side length
		// GetMapSize(). For example, a size of 40 gives corners from -20 to 20 on X and Z.
		FloorVertices[0].Position = new Vector3(-0.5f * GetMapSize(), 0.0f, -0.5f * GetMapSize());
		FloorVertices[1].Position = new Vector3(0.5f * GetMapSize(), 0.0f, -0.5f * GetMapSize());
		FloorVertices[2].Position = new Vector3(0.5f * GetMapSize(), 0.0f, 0.5f * GetMapSize());
		FloorVertices[3].Position = new Vector3(-0.5f * GetMapSize(), 0.0f, 0.5f * GetMapSize());



		// The box spans -0.5 to 0.5 on X and Z and is 0.01 thick, in unit size and not multiplied
		// by GetMapSize.
		FloorBounds = new BoundingBox(new Vector3(-0.5f, 0.0f, -0.5f), new Vector3(0.5f, 0.01f, 0.5f));

		// The highlight uses the same flat quad as the floor, but every corner is tinted OrangeRed
		// through the vertex color.
		HighlightVertices = new VertexPositionColorTexture[4];
		HighlightVertices[0].TextureCoordinate = new Vector2(1.0f, 1.0f);
		HighlightVertices[1].TextureCoordinate = new Vector2(0.0f, 1.0f);
		HighlightVertices[2].TextureCoordinate = new Vector2(0.0f, 0.0f);
		HighlightVertices[3].TextureCoordinate = new Vector2(1.0f, 0.0f);
		HighlightVertices[0].Position = new Vector3(-0.5f * GetMapSize(), 0.0f, -0.5f * GetMapSize());
		HighlightVertices[1].Position = new Vector3(0.5f * GetMapSize(), 0.0f, -0.5f * GetMapSize());
		HighlightVertices[2].Position = new Vector3(0.5f * GetMapSize(), 0.0f, 0.5f * GetMapSize());
		HighlightVertices[3].Position = new Vector3(-0.5f * GetMapSize(), 0.0f, 0.5f * GetMapSize());
		HighlightVertices[0].Color = Color.OrangeRed;
		HighlightVertices[1].Color = Color.OrangeRed;
		HighlightVertices[2].Color = Color.OrangeRed;
		HighlightVertices[3].Color = Color.OrangeRed;

		BannerVertices = new VertexPositionTexture[4];
		BannerVertices[0].TextureCoordinate = new Vector2(1.0f, 1.0f);
		BannerVertices[1].TextureCoordinate = new Vector2(0.0f, 1.0f);
		BannerVertices[2].TextureCoordinate = new Vector2(0.0f, 0.0f);
		BannerVertices[3].TextureCoordinate = new Vector2(1.0f, 0.0f);
		// The banner stands upright in the XY plane, running from the base at Y = 0 up to Y =
		// GetMapSize(), with Z fixed at 0.
		BannerVertices[0].Position = new Vector3(-0.5f * GetMapSize(), 0.0f * GetMapSize(), 0.0f);
		BannerVertices[1].Position = new Vector3(0.5f * GetMapSize(), 0.0f * GetMapSize(), 0.0f);
		BannerVertices[2].Position = new Vector3(0.5f * GetMapSize(), 1.0f * GetMapSize(), 0.0f);
		BannerVertices[3].Position = new Vector3(-0.5f * GetMapSize(), 1.0f * GetMapSize(), 0.0f);

		WallVertices = new VertexPositionColorTexture[4];
		WallVertices[0].TextureCoordinate = new Vector2(1.0f, 1.0f);
		WallVertices[1].TextureCoordinate = new Vector2(0.0f, 1.0f);
		WallVertices[2].TextureCoordinate = new Vector2(0.0f, 0.0f);
		WallVertices[3].TextureCoordinate = new Vector2(1.0f, 0.0f);
		WallVertices[0].Position = new Vector3(-0.5f * GetMapSize(), 0.0f * GetMapSize(), 0.0f);
		WallVertices[1].Position = new Vector3(0.5f * GetMapSize(), 0.0f * GetMapSize(), 0.0f);
		WallVertices[2].Position = new Vector3(0.5f * GetMapSize(), 1.0f * GetMapSize(), 0.0f);
		WallVertices[3].Position = new Vector3(-0.5f * GetMapSize(), 1.0f * GetMapSize(), 0.0f);

		WallBounds = new BoundingBox(new Vector3(-0.5f, 0.0f, 0.0f), new Vector3(0.5f, 1.0f, 1.0f));

		SideVertices = new VertexPositionColorTexture[4];
		SideVertices[0].TextureCoordinate = new Vector2(1.0f, 1.0f);
		SideVertices[1].TextureCoordinate = new Vector2(0.0f, 1.0f);
		SideVertices[2].TextureCoordinate = new Vector2(0.0f, 0.0f);
		SideVertices[3].TextureCoordinate = new Vector2(1.0f, 0.0f);
		// Unlike the wall, the side quad is centered on the origin in Y, running from -0.5 to 0.5
		// times the map size.
		SideVertices[0].Position = new Vector3(-0.5f * GetMapSize(), -0.5f * GetMapSize(), 0.0f);
		SideVertices[1].Position = new Vector3(0.5f * GetMapSize(), -0.5f * GetMapSize(), 0.0f);
		SideVertices[2].Position = new Vector3(0.5f * GetMapSize(), 0.5f * GetMapSize(), 0.0f);
		SideVertices[3].Position = new Vector3(-0.5f * GetMapSize(), 0.5f * GetMapSize(), 0.0f);

		SideBounds = new BoundingBox(new Vector3(-0.5f, -0.5f, 0.0f), new Vector3(0.5f, 0.5f, 1.0f));

		// The two triangles (0,1,2) and (0,2,3) cover the four corners, and every quad buffer here
		// shares this one pattern. QuadIndices must already exist with at least six entries, and
		// its element type must be 16-bit to match typeof(short).
		QuadIndices[0] = 0;
		QuadIndices[1] = 1;
		QuadIndices[2] = 2;
		QuadIndices[3] = 0;
		QuadIndices[4] = 2;
		QuadIndices[5] = 3;
		// WriteOnly lets the driver place the data for drawing only, so the buffer contents are
		// never read back after SetData.
		QuadIndexBuffer = new IndexBuffer(game.GraphicsDevice, typeof(short),
			6, BufferUsage.WriteOnly);
		QuadIndexBuffer.SetData(QuadIndices);

		FloorBuffer = new VertexBuffer(game.GraphicsDevice, VertexPositionColorTexture.VertexDeclaration,
		FloorVertices.Length, BufferUsage.WriteOnly);
		FloorBuffer.SetData(FloorVertices);

		HighlightBuffer = new VertexBuffer(game.GraphicsDevice, VertexPositionColorTexture.VertexDeclaration,
		HighlightVertices.Length, BufferUsage.WriteOnly);
		HighlightBuffer.SetData(HighlightVertices);

		WallBuffer = new VertexBuffer(game.GraphicsDevice, VertexPositionColorTexture.VertexDeclaration,
		WallVertices.Length, BufferUsage.WriteOnly);
		WallBuffer.SetData(WallVertices);

		SideBuffer = new VertexBuffer(game.GraphicsDevice, VertexPositionColorTexture.VertexDeclaration,
		SideVertices.Length, BufferUsage.WriteOnly);
		SideBuffer.SetData(SideVertices);

		// Banner vertices use VertexPositionTexture, so this buffer needs that type's declaration rather
		// than VertexPositionColorTexture's.
		BannerBuffer = new VertexBuffer(game.GraphicsDevice, VertexPositionTexture.VertexDeclaration,
		BannerVertices.Length, BufferUsage.WriteOnly);
		BannerBuffer.SetData(BannerVertices);
		// These transforms use both the flag's X and its Z, unlike InitializeScene, which fixes Z
		// in world space.
		LeftPoleTransform = Matrix.CreateScale(0.9f, 1.2f, 0.9f) * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X - 2.0f, 0.0f, level.GameMap.FlagRealPos.Z - 4.0f);
		TopLampTransform = Matrix.CreateScale(1.3f, 1.3f, 1.3f) * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X + 4.0f, 9.0f, level.GameMap.FlagRealPos.Z - 4.0f);
		LampTransform = Matrix.CreateScale(1.3f, 1.3f, 1.3f) * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X - 2.0f, 10.0f, level.GameMap.FlagRealPos.Z - 5.0f);
		// The low bases take their height from BaseHeight, so that value must be set before
		// BuildBuffers runs or the bases start at its current value.
		LeftBaseTransformLow = Matrix.CreateScale(0.9f, 0.5f, 0.9f) * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X - 2.0f, BaseHeight, level.GameMap.FlagRealPos.Z - 7.0f);
		RightPoleTransformLow = Matrix.CreateScale(0.9f, 1.5f, 0.9f) * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X - 22.0f, 0.0f, level.GameMap.FlagRealPos.Z - 1.0f);
		RightBaseTransformLow = Matrix.CreateScale(0.9f, 0.5f, 0.9f) * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X - 22.0f, BaseHeight, level.GameMap.FlagRealPos.Z - 5.0f);
		RightLampTransform = Matrix.CreateScale(1.3f, 1.3f, 1.3f) * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X - 22.0f, 9.0f, level.GameMap.FlagRealPos.Z - 1.0f);

	}
}
