/*
 * Holds the state for drawing the level's map scene, and the constructor fills it in a fixed
 * order. It first sets constant matrices, tuning values and the four-slot per-player arrays, then
 * stores the caller's camera, lists, level and team, and loads the two effects. After that it
 * calls BuildBuffers and InitializeScene, captures the device's rasterizer state, and places the
 * flag anchor and the seven flag pole transforms around the level's flag position. The accessors
 * mostly read or replace single fields, except SetLevel, which also reruns InitializeScene for the
 * new level. GetTileTexture chooses a per-direction tile texture from one of three animation
 * columns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

public sealed partial class FlagScene
{
    private static float defaultRadius = 25f;

    private MainGame game;//reference for game
    private FENNOMEX.Scene.InGameScene scene;//reference for screen
    private RendaTro.GameModel.Team team;
    private RendaTro.GameModel.Level level;

    /// <summary>
    /// The constructor stores the caller's list object itself, so enemies the caller adds or
    /// removes are visible here without copying.
    /// </summary>
    private List<RendaTro.GameModel.Enemy> enemies;

    /// <summary>
    /// DecorPositions, DecorSpeeds and DecorTransforms are all created with 15 entries, so an index
    /// that is valid in one is valid in the other two.
    /// </summary>
    private Vector3[] DecorPositions;
    private float[] DecorSpeeds;
    private Matrix[] DecorTransforms;
    private Texture2D[] WaveFrames;
    private Texture2D[] RippleFrames;

    private Texture2D FlagTexture;

    private Matrix RightPostTransform;
    private Matrix RightBaseTransform;
    private Vector3 HighPoint;
    private float AnimationTime;
    private float zoomSpeed;
    private Texture2D BackgroundTexture;
    private Texture2D AreaTexture;
    private Matrix LeftPostTransform;
    private Matrix LeftBaseTransform;
    private Matrix MidMarkerTransform;
    public Vector3 flagAnchor;
    private RendaTro.GameModel.MapTileType chargeTileHigh;
    private RendaTro.GameModel.MapTileType chargeTileMid;
    private RendaTro.GameModel.MapTileType chargeTileLow;
    private RendaTro.GameModel.MapTileType chargeTileEmpty;

    private float panSpeed;
    private float BaseHeight;
    private float zoomStep;
    private float fadeRate;
    private float lightStrength;

    private float shadowAlpha;

    private bool needsRebuild;

    private float cameraDistance;
    private float animationTime;
    private float cameraAngle;
    private float cameraFov;

    private float moveSpeed;
    private float lodDistance;
    private float mapSize;
    private float halfMapSize;
    private float edgeInset;
    private Vector3 mapOrigin;

    private Vector3 itemPosition;
    private VertexPositionColorTexture[] FloorVertices;

    private VertexPositionColorTexture[] WallVertices;
    private VertexPositionColorTexture[] SideVertices;
    private VertexPositionColorTexture[] HighlightVertices;
    private VertexPositionTexture[] BannerVertices;
    private VertexBuffer FloorBuffer;
    private VertexBuffer WallBuffer;
    private VertexBuffer SideBuffer;
    private VertexBuffer HighlightBuffer;
    private VertexBuffer BannerBuffer;

    private IndexBuffer QuadIndexBuffer;

    private short[] QuadIndices;

    private BoundingBox WallBounds;
    private BoundingBox FloorBounds;
    private BoundingBox SideBounds;

    private BulletPool buildings;

    private float buildingScale;
    private Matrix towerTransform;

    private Matrix identityScale;
    private Matrix baseTileMatrix;
    private Matrix tallScale;
    private Matrix flipXTransform;
    private Matrix PoleOffset;
    private Matrix flipZTransform;
    private Matrix quarterTurnY;
    private Matrix threeQuarterTurnY;
    private Matrix tallScaleDouble;
    private Matrix nearUnitScale;
    private Matrix growScale;
    private Matrix flagScaleSmall;
    private Matrix bannerScale;
    private Matrix markerScale;

    private Matrix markerScaleLarge;

    /// <summary>
    /// Has seven entries, and the constructor sets every one of them from the level's FlagRealPos.
    /// </summary>
    private Matrix[] flagPoleTransforms;
    private Matrix chargeMatrix;
    /// <summary>
    /// Each entry scales before it translates, so the -319, 15, 15 offset itself is not scaled.
    /// </summary>
    private Matrix[] flagSegmentTransforms;

    public RasterizerState cullNoneState;
    public RasterizerState cullRasterizer;
    private Texture2D MarkerTexture;

    private Texture2D DoorTexture;

    private Texture2D HatchTexture;

    private Texture2D ArchTexture;
    private Texture2D SignTexture;
    private Texture2D ShadowTexture;
    private Texture2D RailTexture;
    private Texture2D LanternTexture;

    private Texture2D GateTexture;

    private Texture2D LampTexture;
    private Texture2D PillarTexture;
    private Texture2D BeamTexture;
    private Texture2D PlaqueTexture;
    private Texture2D PanelTexture;

    private Texture2D[] StripeTextures;

    private Texture2D LeftPostTexture;
    private Texture2D RightPostTexture;
    private Matrix bannerOffsetScale;
    private Matrix flagPoleScale;

    private Vector3[] outpostPositions;
    private Vector3[] wallPositions;
    private Matrix[] outpostTransforms;

    private Effect mapEffect;
    private ExtendedEffect effect;
    private EffectSource waterEffect;
    private List<RendaTro.GameModel.DroppedItem> droppedItems;
    private List<RendaTro.GameModel.BuildOrder> buildOrders;
    private List<EffectParticle> overlayItems;

    private float frameCounter;
    /// <summary>
    /// GetTileTexture reads the first index as the animation column (0 to 2) and the second as the
    /// Direction6 value cast to int.
    /// </summary>
    private Texture2D[,] SectionTextures;
    private float animationTime2;
    private Texture2D BaseTexture;
    private Texture2D CapTexture;
    private Texture2D TrimTexture;
    private Texture2D LeftFlagTexture;
    private Texture2D RightFlagTexture;
    private Texture2D TopTexture;
    private Texture2D[] CornerTextures;
    private Texture2D[] EdgeTextures;
    private Texture2D OverlayTexture;
    private Texture2D iconHoverTexture;

    private float[] Heights;
    private bool[] CellsEnabled;
    private bool[] FinalCells;
    private Vector3[] CellPositions;
    private SceneCamera navigation;

    private List<RendaTro.GameModel.InGameObject> sceneObjects;
    private Texture2D BorderTexture;

    private float fadeAlpha;
    private float glowAmount;
    private bool isReady = false;
    private bool isAnimating = false;

    /// <summary>
    /// One entry per player slot, with four slots in every per-player array; -1 is the starting
    /// value in each.
    /// </summary>
    public int[] PlayerSlots;
    public Point[] playerTilePositions;
    public Vector2[] uvCoordinates;
    public bool[] enabledSlots;
    public bool isActive = false;
    public float globalAlpha = 1f;
    public float speedMultiplier;
    public bool[] slotStates;
    public bool[] isPlayerMarked;
    public bool[] isOpponentMarked;
    public float rotationSpeed;
    public float offsetX;
    public float offsetY;

    // InGameScene's build and placement code reaches the per-player arrays above under these
    // names. Each returns the array itself, so element writes through it land in that array.
    public Point[] mMapTilePosition => playerTilePositions;
    public Vector2[] mPlaceComicLetterStatus => uvCoordinates;
    public int[] mBuildSelectionIndex => PlayerSlots;
    /// <summary>
    /// mIsPlaceMansionTile returns isOpponentMarked and mIsPlaceMansionDestructor returns
    /// isPlayerMarked, so which array is which follows these bodies, not the field names.
    /// </summary>
    public bool[] mIsPlaceMansionTile => isOpponentMarked;
    public bool[] mIsPlaceMansionDestructor => isPlayerMarked;
    // False while the player is in the build menu or placing a build; it gates the aim guide.
    public bool[] InputEnabled => slotStates;
    // The mouse path writes slot 0 of the same arrays.
    public Vector2[] ClosestTilePosition => uvCoordinates;
    /// <summary>
    /// Shares playerTilePositions with mMapTilePosition, and CurrentlyHover shares enabledSlots, so
    /// the mouse and the other input path overwrite each other's slot 0.
    /// </summary>
    public Point[] ClosestTileVector => playerTilePositions;
    public bool[] CurrentlyHover => enabledSlots;
    // Set false while a building with a cost is being placed and true otherwise; nothing here
    // reads it.
    public bool[] mResetBuildingCostComponetComplete = { true, true, true, true };

    /// <summary>
    /// All three direction fields start at NorthEast, so before any turn they compare equal.
    /// </summary>
    public RendaTro.GameModel.Direction6 facingDirection = RendaTro.GameModel.Direction6.NorthEast;
    public RendaTro.GameModel.Direction6 previousDirection = RendaTro.GameModel.Direction6.NorthEast;
    public RendaTro.GameModel.Direction6 targetDirection = RendaTro.GameModel.Direction6.NorthEast;

    private Vector3 lookTarget;
    private Vector3 currentPosition;
    private Vector2 screenOffset;

    private float currentZoom;
    public bool isVisible;

    private Matrix fortTransform;
    private Matrix gateTransform;
    private Matrix towerBaseTransform;
    private Matrix smallScale;
    private Matrix mediumScale;
    private Matrix standardScale;
    private Matrix altScale;
    private Matrix enlargedScale;
    private Matrix sideScale;
    private Matrix halfScale;
    private Matrix stretchedScale;
    private Matrix halfScaleAlt;
    private Matrix sevenTenthScale;
    private Matrix nineTenthScale;
    private Matrix nineTenthScaleAlt;
    private Matrix thirdScale;
    private Matrix fortyScale;
    private Matrix eightScale;
    private Matrix wideFlatScale;
    private Matrix narrowFlatScale;
    private Matrix seventyScale;
    private Matrix idleTransform;
    private Matrix hoverTransform;
    private Matrix LeftPoleTransform;
    private Matrix TopLampTransform;
    private Matrix LampTransform;
    private Matrix LeftBaseTransformLow;
    private Matrix RightPoleTransformLow;
    private Matrix RightBaseTransformLow;
    private Matrix RightLampTransform;
    private Matrix compactScale;
    private Vector3 anchorPoint;

    private bool[,] walkableGrid;

    /// <summary>
    /// Created empty with room for 300 enemies, so it does not need to grow until it holds more
    /// than that.
    /// </summary>
    private List<RendaTro.GameModel.Enemy> activeEnemies;

    public FlagScene(MainGame mainGame, FENNOMEX.Scene.InGameScene inGameScene, RendaTro.GameModel.Level gameLevel, RendaTro.GameModel.Team gameTeam, BulletPool bulletPool, List<RendaTro.GameModel.Enemy> enemyList, List<RendaTro.GameModel.InGameObject> objectList, float size, List<RendaTro.GameModel.DroppedItem> itemList, List<RendaTro.GameModel.BuildOrder> orderList, SceneCamera camera, int[] slots, List<EffectParticle> particleList)
    {
        // Sets fixed tuning values and constant transforms first, because later steps in this
        // constructor and the buffer and scene setup calls run after them.
        DecorPositions = new Vector3[15];
        DecorSpeeds = new float[15];
        DecorTransforms = new Matrix[15];
        panSpeed = 0.05f;
        BaseHeight = 0.05f;
        zoomStep = 0.032f;
        fadeRate = 0.033f;
        lightStrength = 0.035f;
        shadowAlpha = 0.04f;

        moveSpeed = 10f;
        // The six indices stay zero here; this constructor only sizes the array.
        QuadIndices = new short[6];

        identityScale = Matrix.CreateScale(1f);
        baseTileMatrix = Matrix.CreateScale(1f, 1.2f, 1f);
        tallScale = Matrix.CreateScale(0.8f, 1.9f, 1f);
        // ToRadians(180f) is pi, so each of these is a half turn about its axis; quarterTurnY and
        // threeQuarterTurnY are a quarter and three quarters of a turn about Y.
        flipXTransform = Matrix.CreateRotationX(MathHelper.ToRadians(180f));
        PoleOffset = Matrix.CreateRotationY(MathHelper.ToRadians(180f));
        flipZTransform = Matrix.CreateRotationZ(MathHelper.ToRadians(180f));
        quarterTurnY = Matrix.CreateRotationY(MathHelper.ToRadians(90f));
        threeQuarterTurnY = Matrix.CreateRotationY(MathHelper.ToRadians(270f));
        tallScaleDouble = Matrix.CreateScale(1f, 2f, 1f);
        nearUnitScale = Matrix.CreateScale(0.9f, 0.9f, 1f);
        growScale = Matrix.CreateScale(1.1f, 1.1f, 1.1f);
        flagScaleSmall = Matrix.CreateScale(0.6f, 0.35f, 1f);
        bannerScale = Matrix.CreateScale(2.1f, 2.5f, 1f);
        markerScale = Matrix.CreateScale(0.7f, 0.7f, 1f);
        markerScaleLarge = Matrix.CreateScale(1.3f, 1.3f, 1.3f);

        flagPoleTransforms = new Matrix[7];
        chargeMatrix = Matrix.CreateScale(0.35f, 0.15f, 1f);
        // Multiplying scale by translation applies the scale first in XNA's row-vector order. For
        // example, the first entry maps a vertex at (1, 1, 0) to (5, 2.5, 0) and then to (-314,
        // 17.5, 15).
        flagSegmentTransforms = new Matrix[]
        {
        Matrix.CreateScale(5f, 2.5f, 1f) * Matrix.CreateTranslation(-319f, 15f, 15f),
        Matrix.CreateScale(3f, 1.5f, 1f) * Matrix.CreateTranslation(-319f, 15f, 15f),
        Matrix.CreateScale(3f, 1.5f, 1f) * Matrix.CreateTranslation(-319f, 15f, 15f),
        Matrix.CreateScale(3f, 1.5f, 1f) * Matrix.CreateTranslation(-319f, 15f, 15f)
        };

        StripeTextures = new Texture2D[3];

        bannerOffsetScale = Matrix.CreateScale(0.8f, 1.3f, 1f);
        flagPoleScale = Matrix.CreateScale(2f, 3f, 1f);

        // Both outpostPositions and wallPositions hold ten points each, all with X between -70 and
        // -400.
        outpostPositions = new Vector3[]
        {
            new Vector3(-70f,5f, 0f),
            new Vector3(-110f, 6f, 10f),
            new Vector3(-150f, 16f, 13f),
            new Vector3(-145f, 26f, 19f),
            new Vector3(-230f,20f, 10f),
            new Vector3(-250f ,22f,16f),
            new Vector3(-360f,0f, 0f),
            new Vector3(-190f,3f, 0f),
            new Vector3(-390f ,10f,16f),
            new Vector3(-400f, 12f,19f),
        };
        wallPositions = new Vector3[]
        {
            new Vector3(-80f,5f,  0f),
            new Vector3(-100f, 10f, 10f),
            new Vector3(-130f, 11f, 13f),
             new Vector3(-152f, 26f, 19.3f),
             new Vector3(-170f,8f, 10f),
            new Vector3(-190f ,12f,16f),
            new Vector3(-251f,0f,  0f),
            new Vector3(-288f,3f,  0f),
            new Vector3(-320f ,10f,16f),
            new Vector3(-370f, 18f,19f),
        };
        outpostTransforms = new Matrix[7];

        // Each of the four slots starts with index -1, a zero Point, a zero Vector2, not hovered
        // and not marked.
        PlayerSlots = new int[] { -1, -1, -1, -1 };
        playerTilePositions = new Point[]
        {
        new Point(),
        new Point(),
        new Point(),
        new Point()
        };
        uvCoordinates = new Vector2[]
        {
        new Vector2(),
        new Vector2(),
        new Vector2(),
        new Vector2()
        };
        enabledSlots = new bool[4];
        globalAlpha = 1f;
        // All four slots start true, so through the InputEnabled alias every player begins with
        // input enabled.
        slotStates = new bool[] { true, true, true, true };
        isPlayerMarked = new bool[4];
        isOpponentMarked = new bool[4];

        lookTarget = Vector3.Zero;
        currentPosition = Vector3.Zero;
        screenOffset = Vector2.Zero;

        isVisible = true;

        // Each of these three transforms scales its model about the origin and then moves it to a
        // fixed spot near X -270.
        fortTransform = Matrix.CreateScale(1f, 3f, 1f) * Matrix.CreateTranslation(-268f, 16f, -8f);
        gateTransform = Matrix.CreateScale(0.5f, 1f, 1f) * Matrix.CreateTranslation(-277f, 22f, -17f);
        towerBaseTransform = Matrix.CreateScale(2f, 1.2f, 1f) * Matrix.CreateTranslation(-270f, 18f, -22f);

        smallScale = Matrix.CreateScale(0.1f, 0.1f, 0.1f);
        mediumScale = Matrix.CreateScale(0.55f, 0.55f, 0.4f);
        standardScale = Matrix.CreateScale(0.6f, 0.6f, 0.6f);
        altScale = Matrix.CreateScale(0.6f, 0.6f, 0.6f);
        enlargedScale = Matrix.CreateScale(1.1f, 1.1f, 1.1f);
        sideScale = Matrix.CreateScale(0.6f, 0.6f, 0.6f);
        halfScale = Matrix.CreateScale(0.5f, 0.5f, 0.5f);
        stretchedScale = Matrix.CreateScale(0.6f, 0.7f, 0.7f);
        halfScaleAlt = Matrix.CreateScale(0.5f, 0.5f, 0.5f);
        sevenTenthScale = Matrix.CreateScale(0.7f, 0.7f, 0.7f);
        nineTenthScale = Matrix.CreateScale(0.9f, 0.9f, 0.9f);
        nineTenthScaleAlt = Matrix.CreateScale(0.9f, 0.9f, 0.9f);
        thirdScale = Matrix.CreateScale(0.3f, 0.3f, 0.3f);
        fortyScale = Matrix.CreateScale(0.4f, 0.4f, 0.4f);
        eightScale = Matrix.CreateScale(0.8f, 0.8f, 0.8f);
        wideFlatScale = Matrix.CreateScale(0.6f, 1f, 0.6f);
        narrowFlatScale = Matrix.CreateScale(0.3f, 1f, 0.3f);
        seventyScale = Matrix.CreateScale(0.7f, 0.7f, 0.7f);
        compactScale = Matrix.CreateScale(0.7f);
        anchorPoint = Vector3.Zero;

        // The constructor creates this list and owns it, unlike the lists passed in by the caller.
        activeEnemies = new List<RendaTro.GameModel.Enemy>(300);

        // These references come from the caller and are shared. The scene reads and changes the
        // same camera, lists and slot array the caller holds.
        navigation = camera;
        buildOrders = orderList;
        droppedItems = itemList;
        game = mainGame;
        scene = inGameScene;
        level = gameLevel;
        // Derives the half size and the inset from size. For example, size 100 gives halfMapSize
        // 50, edgeInset 49.9 and mapOrigin (-100, 0, 0).
        mapSize = size;
        halfMapSize = size / 2f;
        edgeInset = halfMapSize - 0.1f;
        mapOrigin = new Vector3(-mapSize, 0f, 0f);

        team = gameTeam;
        buildings = bulletPool;
        enemies = enemyList;

        sceneObjects = objectList;

        overlayItems = particleList;

        // Loads the map effect from content by a key from LocalizedText.byx. ExtendedEffect wraps
        // that same Effect, and a second loaded effect backs waterEffect.
        mapEffect = game.Content.Load<Effect>(LocalizedText.byx(184335261));
        effect = new ExtendedEffect(mapEffect);
        waterEffect = new EffectSource(game.Content.Load<Effect>(LocalizedText.byx(184334972)));

        // These calls come after every field above is set and both effects exist, and before the
        // rasterizer state is captured.
        BuildBuffers();
        InitializeScene();

        // Takes whatever rasterizer state the device has at construction time, and keeps the stock
        // CullNone state beside it for switching.
        cullRasterizer = game.GraphicsDevice.RasterizerState;
        cullNoneState = RasterizerState.CullNone;

        // Turns the flag's map position into world space by multiplying it by 10, negating it and
        // adding small offsets. For example, FlagPos (3, 4) gives the anchor (-37, 26, -44).
        flagAnchor.X = -level.GameMap.FlagPos.X *10f - 7f;
        flagAnchor.Y = 26f;
        flagAnchor.Z = -level.GameMap.FlagPos.Y * 10f - 4f;

        // Looks up the four charge tile types once, by numeric id, in GameAssets.MapTileTypesById.
        chargeTileHigh = GameAssets.MapTileTypesById[6021];
        chargeTileMid = GameAssets.MapTileTypesById[6021];
        chargeTileLow = GameAssets.MapTileTypesById[6023];
        chargeTileEmpty = GameAssets.MapTileTypesById[6024];

        // Poles 0, 1, 5 and 6 are stretched to 1.2 in Y and turned a quarter turn about Y. They
        // then sit in pairs 10 apart in Z, at X+18 and X-12 from FlagRealPos. For example,
        // FlagRealPos X 100 and Z 50 puts pole 0 at (118, 0, 55) and pole 1 at (118, 0, 45).
        Matrix scale = Matrix.CreateScale(1f, 1.2f, 1f);
        Matrix rotation = Matrix.CreateRotationY(MathHelper.ToRadians(90f));
        flagPoleTransforms[0] = scale * rotation * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X + 18f, 0f, level.GameMap.FlagRealPos.Z + 5f);
        flagPoleTransforms[1] = scale * rotation * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X + 18f, 0f, level.GameMap.FlagRealPos.Z - 5f);
        flagPoleTransforms[5] = scale * rotation * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X - 12f, 0f, level.GameMap.FlagRealPos.Z + 5f);
        flagPoleTransforms[6] = scale * rotation * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X - 12f, 0f, level.GameMap.FlagRealPos.Z - 5f);
        // Poles 2 to 4 are not rotated and stand in a row at Z-13, spaced 10 apart in X at +13, +3
        // and -7 from the flag.
        flagPoleTransforms[2] = scale * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X + 13f, 0f, level.GameMap.FlagRealPos.Z - 13f);
        flagPoleTransforms[3] = scale * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X + 3f, 0f, level.GameMap.FlagRealPos.Z - 13f);
        flagPoleTransforms[4] = scale * Matrix.CreateTranslation(level.GameMap.FlagRealPos.X - 7f, 0f, level.GameMap.FlagRealPos.Z - 13f);
    }

    public RendaTro.GameModel.Team GetTeam()
    {
        return team;
    }
    /// <summary>
    /// Only replaces the reference; unlike SetLevel it runs no rebuild.
    /// </summary>
    public void SetTeam(RendaTro.GameModel.Team value)
    {
        team = value;
    }

    public RendaTro.GameModel.Level GetLevel()
    {
        return level;
    }
    /// <summary>
    /// Stores the new level before calling InitializeScene, so the rebuild works from the new
    /// level. The flag anchor and pole transforms set in the constructor are not recalculated here.
    /// </summary>
    public void SetLevel(RendaTro.GameModel.Level value)
    {
        level = value;
        InitializeScene();
    }

    /// <summary>
    /// Returns the size given to the constructor; halfMapSize, edgeInset and mapOrigin were worked
    /// out from it there.
    /// </summary>
    public float GetMapSize()
    {
        return mapSize;
    }

    public float GetCurrentZoom()
    {
        return currentZoom;
    }
    /// <summary>
    /// Stores the value as given, with no clamping.
    /// </summary>
    public void SetCurrentZoom(float value)
    {
        currentZoom = value;
    }
    public Effect GetMapEffectResource()
    {
        return mapEffect;
    }
    /// <summary>
    /// Replaces only the stored Effect field; the ExtendedEffect held in effect is a separate
    /// field, set through SetMapShader.
    /// </summary>
    public void SetMapEffectResource(Effect value)
    {
        mapEffect = value;
    }
    public ExtendedEffect GetMapShader()
    {
        return effect;
    }
    public void SetMapShader(ExtendedEffect value)
    {
        effect = value;
    }

    /// <summary>
    /// Sets the view on both effects. DrawScene sets it again from its camera every frame.
    /// </summary>
    public void UpdateView(Matrix view)
    {
        // Gives both effects the same view matrix so the map and the water pass line up.
        effect.View = view;
        waterEffect.View = view;
    }

    //get the tile texture for a direction in the current animation frame
    public Texture2D GetTileTexture(RendaTro.GameModel.Direction6 direction)
    {
        // Cuts frameCounter down to an integer and takes it modulo 3 to choose a column. For
        // example, 7.8 becomes 7, which gives column 1. C#'s % keeps the sign, so this expects a
        // non-negative counter.
        int x = (int)frameCounter % 3;
        return SectionTextures[x, (int)direction];
    }
}
