/*
 * Runs the character select screen, where up to four controllers each move a cursor over a two-row
 * grid of ten character cards, confirm a character for their player, and then start a game or
 * return to the main menu. The constructor seeds the team with the opening device's player, Load
 * fetches textures and fifteen drifting enemy sprites, Initialize lays out the card grid, and
 * Update and Draw run each frame. Cursor state lives in selectionMatrix and is shared by the input
 * handlers and Draw, while confirmed characters live on the team's players. Cards whose BossSlot
 * flag is set in the save data are drawn with a lock and can't be picked.
 */
using FENNOMEX.Scene;
using RendaTro;
using RendaTro.Engine2D.SpriteEngine;
using RendaTro.GameModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

public sealed class TeamSelectScene : Screen2
{
    /// <summary>
    /// Scratch rectangle. Initialize centers it, but Draw overwrites it for each banner and
    /// side-panel piece every frame.
    /// </summary>
    private Rectangle winBoxRect;
    private Rectangle scrollingOverlayClouds2Rect;
    private Rectangle scrollingOverlayCrossingRect;
    private Rectangle scrollingOverlayTombsRect;
    private Rectangle scrollingOverlayHolsRect;
    private Rectangle innerWindowRect;
    private Rectangle scrollingOverlayClouds3Rect;
    private Rectangle scrollingOverlayCloudsRect;
    private Rectangle scrollingBackgroundSourceRect;
    private Rectangle scrollingOverlayDestRect;
    private Rectangle scrollingOverlaySourceRect;
    private Rectangle scrollingOverlayCurvyRect;
    private Rectangle scrollingOverlayRabbitsRect;
    private Vector2 selectCharTextPos;
    /// <summary>
    /// Screen rectangles of the ten cards, indexed row * 5 + column. This is the same index that
    /// selectionMatrix columns and character ids use.
    /// </summary>
    private Rectangle[] rectCharSelect;
    private Texture2D pressSomethingTexture;
    private Texture2D ShadowTexture;
    private Texture2D lockedCardTexture;
    private Texture2D[] controllerTextures;
    /// <summary>
    /// Scratch position reused throughout Draw for the title, the lock icons and the cursor icons.
    /// </summary>
    private Vector2 StarsOrigin;
    private Texture2D plankWoodTexture;
    private Texture2D nineGrassTexture;
    private Texture2D innerWindowTexture;
    private Texture2D scrollingOverlayTexture;
    /// <summary>
    /// Parallel arrays for the fifteen drifting sprites: position, velocity in pixels per second,
    /// and an index into enemyTexture. StarsColor holds the matching tint.
    /// </summary>
    private Vector2[] StarsPos;
    private Vector2[] StarsVelocity;
    private int[] StarsId;
    private Level level;
    private Team team;
    private float StarsRot;
    private Texture2D signScrollTexture;
    private Texture2D signScrollBottomTexture;
    /// <summary>
    /// Scroll phase as a fraction of the strip width. Update advances it and wraps it above 1, and
    /// Draw splits the texture at this fraction.
    /// </summary>
    private float scrollingBackgroundX;
    private float scrollingOverlayX;
    /// <summary>
    /// Seconds left before the next stick move is accepted. It is shared by all gamepads.
    /// </summary>
    private float arrowTimer;
    /// <summary>
    /// Both Y values are 0. On respawn, Update draws the X speed between the two X values, so
    /// sprites move right at 38 to 61 pixels per second.
    /// </summary>
    private Vector2 overlayXMin = new Vector2(38f, 0f);
    private Vector2 overlayXMax = new Vector2(61f, 0f);
    private Rectangle scrollingOverlayTopRect = Rectangle.Empty;
    private Rectangle iconSourceRect = new Rectangle(0, 0, 128, 128);
    private Rectangle largeIconSourceRect = new Rectangle(0, 0, 256, 256);
    private string selectCharText = StringConstants.CharacterSelect;
    private List<SpriteEntity> ScrollingSprites = new List<SpriteEntity>(10);
    private Texture2D[] enemyTexture = new Texture2D[3];
    private Color[] StarsColor = new Color[15];
    private Vector2 StarsCenter = new Vector2(16f, 16f);
    /// <summary>
    /// Tint for cards that no player has chosen. Chosen cards are drawn in plain white.
    /// </summary>
    private Color deselected = new Color(222, 222, 222);
    /// <summary>
    /// Scroll speeds in strip widths per second. At 0.02 the plank layer loops in 50 seconds, and
    /// at 0.03 the grass layer loops in about 33.
    /// </summary>
    private float overlayBackScrollSpeed = 0.02f;
    private float overlayScrollSpeed = 0.03f;
    /// <summary>
    /// One row per controller index 0 to 3 and one column per card. A cell at or above 0 marks that
    /// controller's cursor and -1 means none. Readers take the first marked cell in a row as the
    /// cursor.
    /// </summary>
    private int[,] selectionMatrix = new int[4, 10];

    /// <summary>
    /// Starts the team with a single player for the device that opened this screen, on character 0,
    /// with that device's cursor on card 0.
    /// </summary>
    public TeamSelectScene(MainGame game, Level lvl, int devicePlayerIndex) : base(game)
    {
        this.level = lvl;
        team = new RendaTro.GameModel.Team(new List<RendaTro.GameModel.Player>(4), 0, 0, true, false);

        SetInputMatrix(devicePlayerIndex, 0);
        // This reset covers every row, including the one SetInputMatrix just set, so the device's
        // cell is marked again afterwards. It also assumes CharacterTypes.Count is at most 10, the
        // matrix width.
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < GameAssets.CharacterTypes.Count; j++)
            {
                selectionMatrix[i, j] = -1;
            }
        }
        selectionMatrix[devicePlayerIndex, 0] = 0;

        team.Players.Add(new RendaTro.GameModel.Player(GameAssets.CharacterTypes[0], devicePlayerIndex, false));
    }

    /// <summary>
    /// sets the input matrix to say that playerIndex has selected characterIndex
    /// </summary>
    /// <param name="playerIndex"></param>
    /// <param name="characterIndex"></param>
    private void SetInputMatrix(int playerIndex, int characterIndex)
    {
        // Clearing the whole row first leaves the controller with a single marked cell.
        for (int j = 0; j < GameAssets.CharacterTypes.Count; j++)
        {
            selectionMatrix[playerIndex, j] = -1;
        }
        selectionMatrix[playerIndex, characterIndex] = 0;
    }

    public override void Load()
    {
        this.pressSomethingTexture = GameAssets.TextureCache[UberStrings.CoopSignMatString];
        this.plankWoodTexture = contentManager.Load<Texture2D>(UberStrings.ScreenBackgroundPath + UberStrings.PlankWoodPath);
        nineGrassTexture = contentManager.Load<Texture2D>(UberStrings.ScreenBackgroundPath + UberStrings.NineGrassPath);
        innerWindowTexture = contentManager.Load<Texture2D>(UberStrings.ScreenBackgroundPath + UberStrings.CharacterSelectWindowInnerPath);
        scrollingOverlayTexture = contentManager.Load<Texture2D>(UberStrings.CharacterSelectOverlayPath);
        lockedCardTexture = contentManager.Load<Texture2D>(UberStrings.CharacterSelectLockedPath);
        //Load enemy textures
        for (int i = 0; i < 3; i++)
        {
            // Enemy texture paths end in 3, 4 and 5, giving the three sprites the drifters pick
            // from.
            this.enemyTexture[i] = contentManager.Load<Texture2D>(UberStrings.CharacterSelectEnemyPath + (i + 3));
        }

        this.signScrollTexture = GameAssets.HudBar;
        signScrollBottomTexture = GameAssets.HudIcon;

        controllerTextures = new Texture2D[4];
        controllerTextures[0] = GameAssets.TextureCache[UberStrings.ControllerOneIcon];
        controllerTextures[1] = GameAssets.TextureCache[UberStrings.ControllerTwoIcon];
        controllerTextures[2] = GameAssets.TextureCache[UberStrings.ControllerThreeIcon];
        controllerTextures[3] = GameAssets.TextureCache[UberStrings.ControllerFourIcon];
        this.ShadowTexture = GameAssets.TextureCache[UberStrings.SelectionRingIcon];

        // The inner window spans the full width from 100 pixels above the vertical middle. For
        // example, a 720-pixel-tall target gives y 260 and height 460.
        innerWindowRect = new Rectangle(0, game.GetTargetHeight() / 2 - 100, game.GetTargetWidth(), game.GetTargetHeight() / 2 + 100);

        // Source rectangle covering the whole inner window texture, which Draw stretches over
        // innerWindowRect.
        scrollingOverlayClouds3Rect = new Rectangle(0, 0, innerWindowTexture.Width, innerWindowTexture.Height);

        scrollingOverlayClouds2Rect = new Rectangle(0, 0, game.GetTargetWidth(), (int)(game.GetTargetHeight() * 0.8f));

        scrollingOverlayCrossingRect = new Rectangle(0, 0, plankWoodTexture.Width, plankWoodTexture.Height);

        scrollingOverlayTombsRect = new Rectangle(0, 0, game.GetTargetWidth(), (int)(game.GetTargetHeight() * 0.8f));

        scrollingOverlayHolsRect = new Rectangle(0, 0, nineGrassTexture.Width, nineGrassTexture.Height);

        //Load stars positions,velocity,id and color
        this.StarsPos = new Vector2[15];
        this.StarsVelocity = new Vector2[15];
        this.StarsId = new int[15];
        // Drifting sprites start anywhere in the top 70% of the target.
        Rectangle starBounds = new Rectangle(0, 0, game.GetTargetWidth(), (int)(game.GetTargetHeight() * 0.7f));

        for (int i = 0; i < 15; i++)
        {
            this.StarsPos[i] = GameUtilities.RandomPosInBounds(starBounds);

            this.StarsVelocity[i] = GameUtilities.RandomVector2(overlayXMin, overlayXMax);

            // Index into the three enemy textures loaded above.
            this.StarsId[i] = GameUtilities.Rand.Next(0, 3);

            this.StarsColor[i] = GameUtilities.RandomColorAlpha(Palette.White, 0.7f, 0.9f);
        }

        base.Load();
    }

    public override void Initialize()
    {
        // Removes screen entities left from the previous scene before this one lays itself out.
        game.GetScreens().GetEntities().Clear();

        int wWindow = game.GetTargetWidth();
        int hWindow = game.GetTargetHeight();

        this.winBoxRect = new Rectangle();
        // Centers an 800 x 550 box. Draw reassigns this rectangle before every use, so this
        // placement is never drawn.
        winBoxRect.X = (int)((float)(wWindow - 800) / 2);
        winBoxRect.Y = (int)((float)(hWindow - 550) / 2);
        winBoxRect.Width = 800;
        winBoxRect.Height = 550;

        this.scrollingOverlayCurvyRect = new Rectangle();
        // Destination strip for the scrolling plank background, inset 25 pixels from the left and
        // 85% of the target height.
        this.scrollingOverlayCurvyRect.X = 25;
        this.scrollingOverlayCurvyRect.Y = 0;
        this.scrollingOverlayCurvyRect.Width = game.GetTargetWidth();
        this.scrollingOverlayCurvyRect.Height = (int)(game.GetTargetHeight() * 0.85f);

        this.scrollingOverlayRabbitsRect = new Rectangle();
        // Destination strip for the scrolling grass layer, at full target height.
        this.scrollingOverlayRabbitsRect.X = 25;
        this.scrollingOverlayRabbitsRect.Y = 0;
        this.scrollingOverlayRabbitsRect.Width = game.GetTargetWidth();
        this.scrollingOverlayRabbitsRect.Height = (int)(game.GetTargetHeight() * 1f);

        // Ten slots are filled below and selectionMatrix has ten columns, so this layout needs
        // exactly ten character types.
        this.rectCharSelect = new Rectangle[GameAssets.CharacterTypes.Count];

        // Left margin that centers a 1060-pixel layout. For example, a 1280-wide target gives 110,
        // so the first card starts at x 170.
        int width = (wWindow - 1060) / 2;
        
        // Cards are 174 x 177 in two rows of five, placed 185 pixels apart horizontally and 207
        // vertically. Because index = row * 5 + column, Up and Down can move by 5.
        rectCharSelect[0] = new Rectangle(width + 60, 175, 174, 177);
        rectCharSelect[1] = new Rectangle(width + 60 + 185, 175, 174, 177);
        rectCharSelect[2] = new Rectangle(width + 60 + 370, 175, 174, 177);
        rectCharSelect[3] = new Rectangle(width + 60 + 555, 175, 174, 177);
        rectCharSelect[4] = new Rectangle(width + 60 + 740, 175, 174, 177);
        rectCharSelect[5] = new Rectangle(width + 60, 175 + 207, 174, 177);
        rectCharSelect[6] = new Rectangle(width + 60 + 185, 175 + 207, 174, 177);
        rectCharSelect[7] = new Rectangle(width + 60 + 370, 175 + 207, 174, 177);
        rectCharSelect[8] = new Rectangle(width + 60 + 555, 175 + 207, 174, 177);
        rectCharSelect[9] = new Rectangle(width + 60 + 740, 175 + 207, 174, 177);

        // Centered title position from the title font. Draw places the title, banner and side
        // panels relative to it.
        selectCharTextPos = GameUtilities.HCenteredText(selectCharText, game.TitleFont, game.GetTargetWidth(), 90);

        ApplyHudSettings();

        base.Initialize();
    }

    /// <summary>
    /// gets a new time for all of the timers
    /// </summary>
    public void ApplyHudSettings()
    {
        // Pushes this screen's timing and fade values into the shared renderer, then restarts its
        // clock with UpdateClockTime(true) and enables post-processing.
        game.GetRenderer().RectLeftToRight = 0.25f;

        game.GetRenderer().RectLeftToRightLoopAcc = 1.2f;
        game.GetRenderer().RectLeftToRightLoopAccFw = 1.2f;
        game.GetRenderer().RectLeftToRightLoopAccPos = 1.0f;

        game.GetRenderer().RectLeftToRightLoopDelay = 1.3f;
        game.GetRenderer().RectLeftToRightLoopMaxDelay = 1.1f;

        game.GetRenderer().RightRectFadeQuickInterval = 0.125f;

        game.GetRenderer().RightRectFadeSlow = 0.75f;
        game.GetRenderer().RightRectFadeSlowLoop = 0.75f;

        game.GetRenderer().RightRectFadeQuick = 0.5f;
        game.GetRenderer().RightRectFadeQuickLoop = 0.5f;

        game.GetRenderer().LeftRectFadeStatic = 0.4f;
        game.GetRenderer().UpdateClockTime(true);
        game.SetPostProcessing(true);
    }

    /// <summary>
    /// draws all of the game
    /// </summary>
    /// <param name="gameTime"></param>
    public override void Draw(GameTime gameTime)
    {
        game.GraphicsDevice
            .Clear(Palette.RemoveChecker2);

        // Despite the name, this value is in seconds. Only the Milliseconds component of the
        // elapsed time is used, so whole seconds of a very long frame are dropped.
        float milliseconds = gameTime.ElapsedGameTime.Milliseconds / 1000f;
        
        // Immediate mode draws each sprite as it is called, so call order is the layering: planks,
        // window, grass, then drifters.
        game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

        this.scrollingOverlayCloudsRect.Y = this.scrollingOverlayCurvyRect.Y;
        this.scrollingOverlayCloudsRect.Height = this.scrollingOverlayCurvyRect.Height;
        // The plank layer scrolls right by splitting the texture at scrollingBackgroundX: its left
        // (1 - x) part is stretched from x * width to the right edge. For example, width 1280 and
        // x 0.25 give a destination starting at 320, 960 wide, that samples the left 75% of the
        // texture.
        this.scrollingOverlayCloudsRect.X = (int)(this.scrollingBackgroundX * scrollingOverlayCurvyRect.Width);
        this.scrollingOverlayCloudsRect.Width = this.scrollingOverlayCurvyRect.Width - this.scrollingOverlayCloudsRect.X;
        this.scrollingBackgroundSourceRect.X = this.scrollingBackgroundSourceRect.Y = 0;
        this.scrollingBackgroundSourceRect.Height = this.plankWoodTexture.Height;
        this.scrollingBackgroundSourceRect.Width = (int)(plankWoodTexture.Width * (1f - this.scrollingBackgroundX));
        game.GetBatch().Draw(this.plankWoodTexture, this.scrollingOverlayCloudsRect, this.scrollingBackgroundSourceRect, Palette.Opaque);

        // Fills the gap on the left with the rest of the texture. In the example above, the
        // destination is 0 to 320 and the source runs from the 75% mark to the end, so the two
        // draws meet at the split.
        if (this.scrollingOverlayCloudsRect.X > 0)
        {
            this.scrollingOverlayCloudsRect.X = 0;
            this.scrollingOverlayCloudsRect.Width = this.scrollingOverlayCurvyRect.Width - this.scrollingOverlayCloudsRect.Width;
            this.scrollingBackgroundSourceRect.X = this.scrollingBackgroundSourceRect.Width;
            this.scrollingBackgroundSourceRect.Width = this.plankWoodTexture.Width - this.scrollingBackgroundSourceRect.Width;
            game.GetBatch().Draw(this.plankWoodTexture, this.scrollingOverlayCloudsRect, this.scrollingBackgroundSourceRect, Palette.Opaque);
        }

        // The whole inner window texture is stretched over innerWindowRect and tinted with the
        // frame color.
        game.GetBatch().Draw(this.innerWindowTexture, this.innerWindowRect, new Rectangle?(this.scrollingOverlayClouds3Rect), ColorScheme.WindowFrameColor);

        this.scrollingOverlayDestRect.Y = this.scrollingOverlayRabbitsRect.Y;
        this.scrollingOverlayDestRect.Height = this.scrollingOverlayRabbitsRect.Height;
        // Same wrap-around split as the plank layer, driven by scrollingOverlayX and the grass
        // texture.
        this.scrollingOverlayDestRect.X = (int)(this.scrollingOverlayX * scrollingOverlayRabbitsRect.Width);
        this.scrollingOverlayDestRect.Width = this.scrollingOverlayRabbitsRect.Width - this.scrollingOverlayDestRect.X;
        this.scrollingOverlaySourceRect.X = this.scrollingOverlaySourceRect.Y = 0;
        this.scrollingOverlaySourceRect.Height = this.nineGrassTexture.Height;
        this.scrollingOverlaySourceRect.Width = (int)((nineGrassTexture.Width * (1f - this.scrollingOverlayX)));
        game.GetBatch().Draw(this.nineGrassTexture, this.scrollingOverlayDestRect, this.scrollingOverlaySourceRect, ColorScheme.WindowFrameColor2);

        if (this.scrollingOverlayDestRect.X > 0)
        {
            this.scrollingOverlayDestRect.X = 0;
            this.scrollingOverlayDestRect.Width = this.scrollingOverlayRabbitsRect.Width - this.scrollingOverlayDestRect.Width;
            this.scrollingOverlaySourceRect.X = this.scrollingOverlaySourceRect.Width;
            this.scrollingOverlaySourceRect.Width = this.nineGrassTexture.Width - this.scrollingOverlaySourceRect.Width;
            game.GetBatch().Draw(this.nineGrassTexture, this.scrollingOverlayDestRect, this.scrollingOverlaySourceRect, ColorScheme.WindowFrameColor2);
        }

        // Each drifter draws the enemy texture chosen by its StarsId, at its current position and
        // tint.
        for (int m = 0; m < 15; m++)
        {
            game.GetBatch().Draw(this.enemyTexture[this.StarsId[m]], this.StarsPos[m], this.StarsColor[m]);
        }

        game.GetBatch().End();
        game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
        
        // The grass layer's destination is reset here to cover the whole target for the static
        // overlay.
        this.scrollingOverlayDestRect.X = 0;
        this.scrollingOverlayDestRect.Y = 0;
        this.scrollingOverlayDestRect.Width = game.GetSceneTarget().Width;
        this.scrollingOverlayDestRect.Height = game.GetTargetHeight();

        game.GetBatch().Draw(this.scrollingOverlayTexture, this.scrollingOverlayDestRect, ColorScheme.WindowFrameColor2);

        // The title text sits 20 pixels above the computed centered position.
        this.StarsOrigin = this.selectCharTextPos;
        this.StarsOrigin.Y -= 20f;
        game.GetBatch().DrawString(
            game.TitleFont, 
            selectCharText,
            this.StarsOrigin, 
            ColorScheme.WindowFrameColor);

        // Each panel piece is placed relative to the title position, reusing winBoxRect. This
        // first one is a 590 x 40 banner just below the title.
        this.winBoxRect.X = (int)this.selectCharTextPos.X - 50;
        this.winBoxRect.Y = (int)this.selectCharTextPos.Y + 20;
        this.winBoxRect.Width = 590;
        this.winBoxRect.Height = 40;
        game.GetBatch().Draw(this.pressSomethingTexture, this.winBoxRect, Palette.Opaque);

        this.winBoxRect.X = (int)this.selectCharTextPos.X - 250;
        this.winBoxRect.Y = (int)this.selectCharTextPos.Y + 50;
        this.winBoxRect.Width = 1000;
        this.winBoxRect.Height = 470;
        // Large bottom panel, 1000 x 470, starting 250 pixels left of the title.
        game.GetBatch().Draw(this.signScrollBottomTexture, this.winBoxRect, Palette.DefaultColor);

        this.winBoxRect.X = (int)this.selectCharTextPos.X - 268;
        this.winBoxRect.Y = (int)this.selectCharTextPos.Y + 48;
        this.winBoxRect.Width = 68;
        this.winBoxRect.Height = 471;
        // Left side bar, 68 pixels wide, ending at title x - 200 so it overlaps the panel's left
        // edge.
        game.GetBatch().Draw(this.signScrollTexture, this.winBoxRect, Palette.DefaultColor);

        this.winBoxRect.X = (int)this.selectCharTextPos.X + 690;
        this.winBoxRect.Y = (int)this.selectCharTextPos.Y + 48;
        this.winBoxRect.Width = 68;
        this.winBoxRect.Height = 471;
        // Right side bar, drawn with the same texture flipped horizontally so it mirrors the left
        // one.
        game.GetBatch().Draw(this.signScrollTexture, this.winBoxRect, null, Palette.DefaultColor, 
            0f, Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally, 0f);

        game.GetBatch().End();

        game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

        Color deselected;
        int i;
        int j;

        // A card is tinted white once any player's character Id equals its index, otherwise light
        // grey. This relies on CharacterType.Id matching the position in CharacterTypes.
        for (i = 0; i < GameAssets.CharacterTypes.Count; i++)
        {
            deselected = this.deselected;
            for (j = 0; j < this.team.Players.Count; j++)
            {
                if (this.team.Players[j] != null)
                {
                    if (this.team.Players[j].CharacterType.Id == i)
                    {
                        deselected = Color.White;
                    }
                }
            }

            // Each BossSlot flag maps to one card: 1 to card 2, 2 to 3, 3 to 4, 4 to 7, 5 to 8 and
            // 6 to 9. A flagged card is drawn untinted and gets the lock icon below, and cards 0,
            // 1, 5 and 6 never lock.
            if ((SaveStorage.Data.BossSlot1) && (i == 2)
                || (SaveStorage.Data.BossSlot2) && (i == 3)
                || (SaveStorage.Data.BossSlot5) && (i == 8)
                || (SaveStorage.Data.BossSlot4) && (i == 7)
                || (SaveStorage.Data.BossSlot3) && (i == 4)
                || (SaveStorage.Data.BossSlot6) && (i == 9))
            {
                game.GetBatch().Draw(GameAssets.CharacterTypes[i].SpriteIdCardPix, rectCharSelect[i], Palette.White);
            }
            else
            {
                game.GetBatch().Draw(GameAssets.CharacterTypes[i].SpriteIdCardPix, rectCharSelect[i], deselected);
            }

            if ((SaveStorage.Data.BossSlot1 && 2 == i)
                || (SaveStorage.Data.BossSlot2 && 3 == i)
                || (SaveStorage.Data.BossSlot3 && 4 == i)
                || (SaveStorage.Data.BossSlot4 && 7 == i)
                || (SaveStorage.Data.BossSlot5 && 8 == i)
                || (SaveStorage.Data.BossSlot6 && 9 == i))
            {
                // The lock icon sits 60 pixels in and 27 down from the card's corner.
                this.StarsOrigin.X = rectCharSelect[i].X + 60;
                this.StarsOrigin.Y = rectCharSelect[i].Y + 27;
                game.GetBatch().Draw(this.lockedCardTexture, this.StarsOrigin, ColorScheme.WindowFrameColor);
            }
        }

        int z = 0;
        // The selection rings spin at 6 radians per second of frame time.
        this.StarsRot += (milliseconds * 6f);

        for (i = 0; i < GameAssets.CharacterTypes.Count; i++)
        {
            j = 0;
            z = 0;
            for (int w = 0; w < this.team.Players.Count; w++)
            {
                // selectionMatrix is indexed by ControllerId, so every player's id must be 0 to 3.
                if (selectionMatrix[this.team.Players[w].ControllerId, i] != -1) //if any player has selected index
                {
                    // z shifts each further cursor on the same card 48 pixels right, so several
                    // controllers on one card line up instead of overlapping. For example, the
                    // third cursor sits at card x + 128.
                    this.StarsOrigin.X = rectCharSelect[i].X + 32 + z;
                    this.StarsOrigin.Y = rectCharSelect[i].Y + 128;

                    game.GetBatch().Draw(
                        this.controllerTextures[this.team.Players[w].ControllerId],
                        this.StarsOrigin, 
                        null,
                        ColorScheme.WindowFrameColor,
                        0f,
                        this.StarsCenter,
                        1.5f,
                        SpriteEffects.None,
                        0f);

                    // The ring is drawn after the controller icon, around the same center, rotated
                    // by StarsRot.
                    game.GetBatch().Draw(
                        this.ShadowTexture, 
                        this.StarsOrigin, null,
                        ColorScheme.WindowFrameColor,
                        this.StarsRot,
                        this.StarsCenter,
                        1.7f,
                        SpriteEffects.None,
                        0f);

                    j++;
                    z += 48;
                }
            }
        }

        // Each player's confirmed character gets a large controller icon and a 160 x 20 bar in
        // that controller's player color near the card's bottom.
        for (i = 0; i < this.team.Players.Count; i++)
        {
            if (this.team.Players[i] != null)
            {
                this.StarsOrigin.X = rectCharSelect[this.team.Players[i].CharacterType.Id].X + 100;
                this.StarsOrigin.Y = rectCharSelect[this.team.Players[i].CharacterType.Id].Y + 40;

                game.GetBatch().Draw(this.controllerTextures[this.team.Players[i].ControllerId], this.StarsOrigin, null, Palette.DefaultColorAlpha, 0f, Vector2.Zero, 2.1f, SpriteEffects.None, 0f);

                // scrollingOverlayCloudsRect can be reused as scratch here because the plank draw
                // recomputes it at the start of every frame.
                this.scrollingOverlayCloudsRect.X = rectCharSelect[this.team.Players[i].CharacterType.Id].X + 5;
                this.scrollingOverlayCloudsRect.Y = rectCharSelect[this.team.Players[i].CharacterType.Id].Y + 140;
                this.scrollingOverlayCloudsRect.Width = 160;
                this.scrollingOverlayCloudsRect.Height = 20;

                game.GetBatch().Draw(game.WhiteTexture, this.scrollingOverlayCloudsRect, null, Palette.PlayerColors[this.team.Players[i].ControllerId]);
            }
        }

        game.GetBatch().End();

        // Menu screen entities are drawn between the cards and the hint labels, outside any batch
        // opened here.
        game.GetScreens().DrawScreens(gameTime);

        game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
        // Button hint labels sit along y 600 at fixed x positions.
        game.DrawLabel(UberStrings.CharacterSelectHint1, GameAssets.TileOverlays[8], GameAssets.TileOverlays[9], GameAssets.MenuIcons[9], 200, 600, Palette.Default);
        game.DrawLabel(UberStrings.CharacterSelectHint2, GameAssets.MenuIcons[0], GameAssets.TileOverlays[20], null, 410, 600, Palette.Default);
        game.DrawLabel(UberStrings.CharacterSelectHint3, GameAssets.TileOverlays[5], GameAssets.MenuIcons[3], null, 700, 600, Palette.Default);
        game.DrawLabel(UberStrings.CharacterSelectHint4, GameAssets.TileOverlays[10], GameAssets.MenuIcons[4], null, 890, 600, Palette.Default);
        game.GetBatch().End();
    }

    private void UpdateGotoPreviousMenu()
    {
        // Clears this scene's screens and entities, loads the main menu before making it current,
        // and focuses its start button.
        game.GetScreens().ClearScreens();
        game.GetScreens().GetEntities().Clear();
        MainMenuScreen menuScreen = new MainMenuScreen(game);
        menuScreen.Load();
        game.SetScene(menuScreen);
        game.GetScreens().SetCurrentScreen(menuScreen.StartButton);
    }
    
    private void UpdateNewGame()
    {
        // Hands the team and level to a new game scene. The switch happens only if that scene
        // reports its constructor finished; otherwise this screen stays active.
        game.GetScreens().GetEntities().Clear();
        InGameScene oOTTGame = new InGameScene(
            game, 
            this.team, 
            this.level,
            null, 
            -1);

        if ((oOTTGame != null) && oOTTGame.IsFinishedConstructor)
        {
            game.SetScene(oOTTGame);
        }
    }

    public override void Update(GameTime gameTime)
    {
        // Seconds from the Milliseconds component, as in Draw.
        float milliseconds = gameTime.ElapsedGameTime.Milliseconds / 1000f;

        arrowTimer -= milliseconds;

        // Gamepad index i is also the selectionMatrix row. Once any pad moves, arrowTimer resets
        // to 0.25 s, which also blocks later pads in the same frame.
        for (int i = 0; i < 4; i++)
        {
            if (arrowTimer <= 0f && InputManager.IsLeftStickDeflected(i))
            {
                GamePadThumbSticks t = InputManager.CurrentGamePads[i].ThumbSticks;
                float time2 = t.Left.X;
                float time = InputManager.CurrentGamePads[i].ThumbSticks.Left.Y;

                // Horizontal moves step one card, wrapping 9 to 0 and 0 to 9. GetNextCharacter
                // clears the old cell, so each branch must write the new one.
                if (time2 < 0f)
                {
                    // If the row has no cursor, GetNextCharacter gives -1, so left lands on 9,
                    // right on 0, and up or down on 4.
                    int tIndex = GetNextCharacter(i);
                    tIndex--;
                    if (tIndex < 0)
                        tIndex = 9;
                    selectionMatrix[i, tIndex] = 0;
                }
                else if (time2 > 0f)
                {
                    int tIndex = GetNextCharacter(i);
                    tIndex++;
                    if (tIndex > 9)
                        tIndex = 0;
                    selectionMatrix[i, tIndex] = 0;
                }
                
                // Stick Y is positive when pushed up, so down moves +5 to the other row and up
                // moves -5, both wrapping mod 10. The vertical step runs on the cursor the
                // horizontal step already moved; for example, a down-right push from card 4 goes 4
                // to 5, then 5 + 5 wraps to 0.
                if (time < 0f)
                {
                    int tIndex = GetNextCharacter(i);
                    tIndex += 5;
                    if (tIndex > 9)
                    {
                        tIndex -= 10;
                    }
                    selectionMatrix[i, tIndex] = 0;
                }
                else if (time > 0f)
                {
                    int tIndex = GetNextCharacter(i);
                    tIndex -= 5;
                    if (tIndex < 0)
                    {
                        tIndex += 10;
                    }
                    selectionMatrix[i, tIndex] = 0;
                }
                this.arrowTimer = 0.25f;
            }
        }
        game.GetScreens().UpdateScreens(gameTime);
        foreach (SpriteEntity e in this.ScrollingSprites)
        {
            e.Update(milliseconds);
        }
        // The scroll phase wraps by subtracting 1, which keeps the remainder. For example, 0.995 +
        // 0.02 * 0.5 = 1.005 becomes 0.005.
        this.scrollingBackgroundX += this.overlayBackScrollSpeed * milliseconds;
        if (this.scrollingBackgroundX > 1f)
        {
            this.scrollingBackgroundX -= 1f;
        }
        this.scrollingOverlayX += this.overlayScrollSpeed * milliseconds;
        if (this.scrollingOverlayX > 1f)
        {
            this.scrollingOverlayX -= 1f;
        }

        int i2;

        for (i2 = 0; i2 < 15; i2++)
        {
            // Drifters move by velocity times frame seconds. Once past the right edge they respawn
            // at x -500, so they stay off-screen for a while. Each gets a new height in the top
            // 70%, a new X speed (the Y speed is kept), a new texture and a new tint.
            this.StarsPos[i2] += this.StarsVelocity[i2] * milliseconds;
            if (this.StarsPos[i2].X > game.GetTargetWidth())
            {
                this.StarsPos[i2].X = -500f;
                this.StarsPos[i2].Y = GameUtilities.RandomFloat(0f, game.GetTargetHeight() * 0.7f);
                
                this.StarsVelocity[i2].X = GameUtilities.RandomFloat(overlayXMin.X, overlayXMax.X);

                this.StarsId[i2] = GameUtilities.Rand.Next(0, 3);

                this.StarsColor[i2] = GameUtilities.RandomColorAlpha(ColorScheme.WindowFrameColor, 0.7f, 0.9f);
            }
        }
    }

    /// <summary>
    /// handles any player button presses that we care about
    /// </summary>
    /// <param name="key"></param>
    /// <param name="deviceIndex"></param>
    /// <param name="isHeld"></param>
    public override void OnKeyPressed(InputAction key, int deviceIndex, bool isHeld)
    {
        // Any input from a device without a player joins a new player on the first free card, and
        // GetOpenCharacter returns null when every card is taken or locked. The new player's
        // selectionMatrix row stays all -1 until they move.
        if (team.GetPlayerForControllerId(deviceIndex) == null)
        {
            team.Players.Add(new RendaTro.GameModel.Player(GetOpenCharacter(), deviceIndex, true));
        }
        // Mouse buttons go to the screen entities and also to the handling below, so a left click
        // also confirms this device's cursor.
        if (key == InputAction.MouseLeft || key == InputAction.MouseRight)
        {
            game.GetScreens().HandleKey(key, deviceIndex);
        }
        // Reads the device's cursor without clearing it and tries to assign that character. With
        // no cursor the index is -1, and an existing player is left unchanged.
        if (key == InputAction.Fire || key == InputAction.X || key == InputAction.MouseLeft)
        {
            int x = GetInputMatrixIndex(deviceIndex);
            SetFromInputMatrix(x, deviceIndex);
        }
        else if (key == InputAction.Start)
        {
            if (HaveAllPlayersSelected())
            {
                // Starting cash is added to the team's current cash by difficulty: 2500 on Easy,
                // 1500 on Normal and 1000 on Hard. Any other difficulty adds nothing.
                switch (level.LevelDifficulty)
                {
                    case LevelDifficulty.Easy:
                        team.Cash += 2500;
                        break;
                    case LevelDifficulty.Normal:
                        team.Cash += 1500;
                        break;
                    case LevelDifficulty.Hard:
                        team.Cash += 1000;
                        break;
                }
                team.Brains = 0;
                // Every player gets gun types 0 and 3, and NextWeapon is called once.
                for (int p = 0; p < team.Players.Count; p++)
                {
                    game.GetScreens().GetEntities().Clear();
                    team.Players[p].AddNewGun(new Gun(GameAssets.GunTypes[0].Id, GameAssets.GunTypes[0]));
                    team.Players[p].AddNewGun(new Gun(GameAssets.GunTypes[3].Id, GameAssets.GunTypes[3]));
                    team.Players[p].NextWeapon();
                }
                // Start and Back both return here, before the base handler runs.
                UpdateNewGame();
                return;
            }
        }
        else if (key == InputAction.Back || key == InputAction.Jump)
        {
            game.GetScreens().GetEntities().Clear();
            UpdateGotoPreviousMenu();
            return;
        }

        // move the player around their selection matrix
        else if (key == InputAction.Right)
        {
            // Directional actions use the same wrap rules as the stick in Update, but without the
            // arrowTimer delay.
            int tmpIndex = GetNextCharacter(deviceIndex);
            tmpIndex++;
            if (tmpIndex > 9)
                tmpIndex = 0;
            selectionMatrix[deviceIndex, tmpIndex] = 0;
        }
        else if (key == InputAction.Left)
        {
            int tmpIndex = GetNextCharacter(deviceIndex);
            tmpIndex--;
            if (tmpIndex < 0)
                tmpIndex = 9;
            selectionMatrix[deviceIndex, tmpIndex] = 0;
        }
        else if (key == InputAction.Up)
        {
            int tmpIndex = GetNextCharacter(deviceIndex);
            tmpIndex -= 5;
            if (tmpIndex < 0)
                tmpIndex += 10;
            selectionMatrix[deviceIndex, tmpIndex] = 0;
        }
        else if (key == InputAction.Down)
        {
            int tmpIndex = GetNextCharacter(deviceIndex);
            tmpIndex += 5;
            if (tmpIndex > 9)
                tmpIndex -= 10;
            selectionMatrix[deviceIndex, tmpIndex] = 0;
        }
        // Confirm and movement actions fall through to the base handler.
        base.OnKeyPressed(key, deviceIndex, isHeld);
    }

    /// <summary>
    /// finds the next open character
    /// </summary>
    /// <returns></returns>
    private RendaTro.GameModel.CharacterType GetOpenCharacter()
    {
        // Scans cards 0 to 9 and returns, looked up by id, the first one that is neither locked by
        // its BossSlot flag nor held by a player; null if none. For example, with players on 0 and
        // 1 and BossSlot1 set, card 2 is skipped and 3 is returned unless BossSlot2 is set.
        bool passWins = false;
        for (int i = 0; i < 10; i++)
        {
            if (i == 2 && SaveStorage.Data.BossSlot1)
            {
                passWins = true;
            }
            else if (i == 3 && SaveStorage.Data.BossSlot2)
            {
                passWins = true;
            }
            else if (i == 4 && SaveStorage.Data.BossSlot3)
            {
                passWins = true;
            }
            else if (i == 7 && SaveStorage.Data.BossSlot4)
            {
                passWins = true;
            }
            else if (i == 8 && SaveStorage.Data.BossSlot5)
            {
                passWins = true;
            }
            else if (i == 9 && SaveStorage.Data.BossSlot6)
            {
                passWins = true;
            }
            else
            {
                passWins = false;
                for (int j = 0; j < this.team.Players.Count; j++)
                {
                    if (this.team.Players[j].CharacterType.Id == i)
                    {
                        passWins = true;
                        break;
                    }
                }
            }
            if (!passWins)
            {
                return GameAssets.CharacterTypesById[i];
            }
        }
        return null;
    }

    /// <summary>
    /// sets a controller to character class at slotIndex in list of players
    /// </summary>
    /// <param name="characterIndex"></param>
    /// <param name="controllerIndex"></param>
    private void SetFromInputMatrix(int characterIndex, int controllerIndex)
    {
        // If any player already holds this character, including the caller, the request fails with
        // the negative sound. So re-confirming your own card also sounds negative.
        for (int i = 0; i < this.team.Players.Count; i++)
        {
            if (this.team.Players[i].CharacterType.Id == characterIndex)
            {
                SoundPlayer.PlayCrossFading(SfxType.Negative, 0.3f);
                return;
            }
        }

        RendaTro.GameModel.Player player = this.team.GetPlayerForControllerId(controllerIndex);
        
        // Locked cards, by the same BossSlot mapping Draw uses, are refused with the same sound.
        if (player != null && characterIndex > -1)
        {
            if (SaveStorage.Data.BossSlot1 && 2 == characterIndex)
            {
                SoundPlayer.PlayCrossFading(SfxType.Negative, 0.3f);
                return;
            }
            else if (SaveStorage.Data.BossSlot2 && 3 == characterIndex)
            {
                SoundPlayer.PlayCrossFading(SfxType.Negative, 0.3f);
                return;
            }
            else if (SaveStorage.Data.BossSlot3 && 4 == characterIndex)
            {
                SoundPlayer.PlayCrossFading(SfxType.Negative, 0.3f);
                return;
            }
            else if (SaveStorage.Data.BossSlot4 && 7 == characterIndex)
            {
                SoundPlayer.PlayCrossFading(SfxType.Negative, 0.3f);
                return;
            }
            else if (SaveStorage.Data.BossSlot5 && 8 == characterIndex)
            {
                SoundPlayer.PlayCrossFading(SfxType.Negative, 0.3f);
                return;
            }
            else if (SaveStorage.Data.BossSlot6 && 9 == characterIndex)
            {
                SoundPlayer.PlayCrossFading(SfxType.Negative, 0.3f);
                return;
            }
            if (player == null)
            {
                this.team.Players.Add(player = new RendaTro.GameModel.Player(this.GetOpenCharacter(), controllerIndex, true));
            }
            // The character is looked up by index here but compared by Id above, so the two must
            // match.
            player.SetCharacterType(GameAssets.CharacterTypes[characterIndex]);
            return;
        }
        // A device with no cursor and no player joins on the first free card.
        if (characterIndex == -1 && player == null)
        {
            team.Players.Add(new RendaTro.GameModel.Player(GetOpenCharacter(), controllerIndex, true));
        }
    }

    /// <summary>
    /// returns the current character class at slotIndex in list of players
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private int GetInputMatrixIndex(int index)
    {
        // Returns the first marked column in the row without changing it, or -1 when the row is
        // empty.
        for (int i = 0; i < GameAssets.CharacterTypes.Count; i++)
        {
            if (selectionMatrix[index, i] >= 0)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// returns the current character class at slotIndex in list of players and sets that class to -1
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private int GetNextCharacter(int index)
    {
        // Works like GetInputMatrixIndex but clears the cell it finds, leaving the row empty.
        // Callers mark the new cell right after.
        int result = -1;
        for (int i = 0; i < GameAssets.CharacterTypes.Count; i++)
        {
            if (selectionMatrix[index, i] >= 0)
            {
                result = i;
                selectionMatrix[index, i] = -1;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// returns whether all currently playing players have selected a character
    /// </summary>
    /// <returns></returns>
    private bool HaveAllPlayersSelected()
    {
        // Returns true unconditionally, so Start never waits on players.
        return true;
    }

    /// <summary>
    /// handles mouse movement
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public override void OnMouseMove(int x, int y)
    {
        // Mouse coordinates are scaled by the width and height ratios into render-target space,
        // where rectCharSelect is laid out.
        int nx = (int)(x * game.GetWidthRatio());
        int ny = (int)(y * game.GetHeightRatio());

        game.GetScreens().HandleMouse(nx, ny);

        // Only controller 0's row follows the mouse.
        bool hasFound = false;
        int min = 0;

        // The hovered card gets the cursor, and any other cell at 0 is cleared with its index kept
        // in min. For example, with the cursor on 6 and the mouse over 3, card 3 is marked and 6
        // is cleared.
        for (int i = 0; i < 10; i++)
        {
            if (this.rectCharSelect[i].Contains(nx, ny))
            {
                selectionMatrix[0, i] = 0;
                hasFound = true;
            }
            else if (selectionMatrix[0, i] == 0)
            {
                min = i;
                selectionMatrix[0, i] = -1;
            }
        }

        // If the mouse is over no card, the cursor goes back to the cell just cleared (min), or to
        // 0 if the row had none.
        if (!hasFound)
        {
            selectionMatrix[0, min] = 0;
        }
    }

    public override void Dispose()
    {
        base.Dispose();
    }
}
