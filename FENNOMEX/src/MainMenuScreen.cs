/*
 * Runs the game's front-end menu. Load fetches textures and builds the logo emitter. Initialize
 * reads save headers and builds every control, then each frame Update moves the animations and
 * controls and Draw paints a shared background before the view chosen by `state` and the
 * `showingCredits`/`showingHighScores` flags. Controls live in the shared collection from
 * game.GetScreens(): each Show* method adds its group with AddFirst, and the hide paths call
 * Deactivate or Clear. Focus changes come back through OnFocusChanged, which moves the cursor
 * sprite, and OnKeyUp routes input by view. A new game leaves the menu through a TeamSelectScene,
 * a loaded save through an InGameScene.
 */
using FENNOMEX.Scene;
using RendaTro;
using RendaTro.Engine2D.ParticleEngine;
using RendaTro.GameModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

public sealed partial class MainMenuScreen : Screen2
{
    /// <summary>
    /// The menu's screens. Main is the name the in-game scene uses for MainMenu when it returns
    /// to the menu.
    /// </summary>
    public enum ScreenState
    {
        MainMenu,
        /// <summary>
        /// Since Main has the same underlying value as MainMenu, comparisons against either name
        /// match the same state, and a switch cannot list both as separate cases.
        /// </summary>
        Main = MainMenu,
        Options,
        LevelSelect,
        LoadGame,
        Help
    }

    /// <summary>
    /// Kept so that Dispose can pass the same delegate instance to RemoveChangedHandler that
    /// CreateControls registered with AddChangedHandler.
    /// </summary>
    private ObjectHandler focusChangedHandler;
    private Texture2D backgroundTexture;
    private Texture2D titleTexture;
    private Texture2D levelSelectBackground;
    private Texture2D fogTexture;
    private Texture2D tabTexture;
    private Texture2D sliderKnobTexture;
    private Texture2D sliderTrackTexture;
    private Texture2D sliderFillTexture;
    private Texture2D checkBoxOffTexture;
    private Texture2D checkBoxOnTexture;
    private Texture2D checkBoxFocusTexture;
    private Texture2D directionOffTexture;
    private Texture2D directionOnTexture;
    private Texture2D lineOffTexture;
    private Texture2D lineOnTexture;
    private Texture2D crosshairOffTexture;
    private Texture2D crosshairOnTexture;
    private Texture2D tableLeftTexture;
    private Texture2D tableCellTexture;
    private Texture2D tableRightTexture;
    private Texture2D lockTexture;
    private Texture2D levelIconTexture;
    /// <summary>
    /// Rotation angles in radians for the spinning glow sprites; Draw and DrawCredits add 1 per
    /// second here and 2 per second to fastRotation, so fastRotation turns twice as fast.
    /// </summary>
    private float slowRotation;
    private float fastRotation;
    private RendaTro.Engine2D.SpriteEngine.SpriteEntity cursorEntity;
    private Texture2D nextKeyTexture;
    private Texture2D backKeyTexture;
    private Texture2D textBoxTexture;
    private Texture2D difficultyButtonTexture;
    private Texture2D helpImage1;
    private Texture2D helpImage3;
    private Texture2D helpImage4;
    /// <summary>
    /// Shared scratch rectangle that almost every drawing helper overwrites. Callers must not
    /// expect it to survive a helper call, except where DrawHighScores sets its width and height on
    /// purpose before calling DrawSlotSummary.
    /// </summary>
    private Rectangle destRect;
    /// <summary>
    /// Second scratch rectangle. Despite its name, DrawBar and the table helpers also use it as a
    /// destination rectangle for the left and right end caps.
    /// </summary>
    private Rectangle sourceRect;
    private Rectangle backgroundDestRect;
    private Rectangle backgroundSourceRect;
    private Rectangle titleDestRect;
    private Rectangle fogArea;
    private Rectangle levelPanelRect;
    private Rectangle levelSelectRect;
    private Rectangle optionsPanelRect;
    private Rectangle titleSourceRect;
    private Vector2 hintPos;
    /// <summary>
    /// Cursor sprite position for the main menu, the options panel and the high-score tabs;
    /// OnFocusChanged sets it whenever focus moves.
    /// </summary>
    private Vector2 cursorPos;
    /// <summary>
    /// Cursor position on the level-select screen, set by SetSelectedLevel and by the LevelSelect
    /// branch of OnFocusChanged; Draw draws the sprite 50 px left and 15 px below it.
    /// </summary>
    private Vector2 levelCursorPos;
    /// <summary>
    /// Scratch text position reused by every draw routine; each routine sets it before use.
    /// </summary>
    private Vector2 textPos;
    private Vector2 headerPos;
    private Vector2 creditsTitlePos;
    /// <summary>
    /// Fraction in [0, 1) that sets how far the fog texture has scrolled; Update adds fogSpeed *
    /// elapsed and subtracts 1 once it passes 1.
    /// </summary>
    private float fogOffset;
    private Texture2D underlineTexture;
    private Texture2D overlayTexture;
    private Texture2D panelSideTexture;
    private Texture2D panelCenterTexture;
    private Texture2D helpPictureB;
    private Texture2D helpPictureA;
    /// <summary>
    /// Random-walk value kept in [0, 0.1] by Draw; DrawCredits adds it to the overlay alpha so the
    /// overlay shimmers slightly.
    /// </summary>
    private float flicker;
    /// <summary>
    /// Chooses the high-score view: 0 to 3 index the first dimension of the SaveStorage.Data
    /// high-score arrays, and 4 selects the per-slot summary page.
    /// </summary>
    private int selectedTable;
    private ParticleEmitter logoEmitter;
    /// <summary>
    /// While this or showingHighScores is set, `state` stays MainMenu, because ShowMainMenu(false)
    /// does not change it; that is why Draw tests these flags together with the state.
    /// </summary>
    private bool showingCredits;
    private bool showingHighScores;
    /// <summary>
    /// True while ShowOptions copies saved values into the controls, so OnFullScreenToggled and
    /// OnResolutionChanged do not call ApplyResolution for those programmatic changes.
    /// </summary>
    private bool updatingOptions;
    private IAsyncResult containerResult;
    private Vector2 highScoresTitleSize;
    /// <summary>
    /// True while the easy/normal/hard dialog is shown over the level-select screen; it changes
    /// drawing, focus handling and the Back handling in OnKeyUp.
    /// </summary>
    private bool choosingDifficulty;
    private TextInputBox nameBox;
    private UIButton optionsAcceptButton;
    private UIButton optionsCancelButton;
    private ScreenState state;
    private UIButton playButton;
    private UIButton highScoresButton;
    private UIButton creditsButton;
    private UIButton exitButton;
    private UIButton helpButton;
    private UIButton optionsButton;
    private UIButton loadButton;
    private UIButton allScoresTab;
    private UIButton scoresTab1;
    private UIButton scoresTab2;
    private UIButton scoresTab3;
    private UIButton scoresTab4;
    private VolumeSlider soundSlider;
    private VolumeSlider musicSlider;
    private Toggle audioToggle;
    private Toggle hintsToggle;
    private Toggle lineCursorToggle;
    private Toggle directionCursorToggle;
    private Toggle crosshairCursorToggle;
    public UIButton StartButton;
    private Toggle fullScreenToggle;
    private UIButton easyButton;
    private UIButton normalButton;
    private UIButton hardButton;
    private VolumeSlider resolutionSlider;
    /// <summary>
    /// Holds the four level UIButtons, typed as GameScreen. Each button's tag is its LevelType
    /// index, which OnFocusChanged casts back to int.
    /// </summary>
    private GameScreen[] levelButtons;
    /// <summary>
    /// Index 0 to 3 into levelButtons. StartNewGame also casts it to AreaType to choose the level
    /// area.
    /// </summary>
    private int selectedLevel;
    private int helpPage;
    /// <summary>
    /// Player index captured when a difficulty button is pressed and handed to the TeamSelectScene.
    /// </summary>
    private int controllerIndex;
    private InGameScene inGameScene;
    private bool deleteFailed;
    /// <summary>
    /// Seconds left for the delete-result message. OnKeyUp sets it to 4 after a delete attempt, and
    /// Draw fades and moves the text while counting down to 0.
    /// </summary>
    private float deleteMessageTime;
    /// <summary>
    /// Grows by 6 per second in Draw; taking its integer part modulo 6 picks one of six charge-icon
    /// frames, one full cycle per second.
    /// </summary>
    private float chargeAnimTime;
    /// <summary>
    /// Index of the save shown in the first of the 13 visible rows on the load-game list.
    /// </summary>
    private int firstVisibleSave;
    /// <summary>
    /// Shared countdown that limits left-stick navigation to one step every 0.25 s across all four
    /// pads.
    /// </summary>
    private float stickRepeatDelay;
    private LevelDifficulty chosenDifficulty;
    /// <summary>
    /// loadTeam, loadLevel and loadSlot are set by LoadSelectedSave just before LoadSavedGame
    /// passes them to InGameScene.
    /// </summary>
    private Team loadTeam;
    private Level loadLevel;
    private int loadSlot;
    /// <summary>
    /// Centre of the 256x256 source region drawn from GameAssets.ButtonHover, so the rotated glow
    /// sprites spin about their middle.
    /// </summary>
    private Vector2 spinOrigin = new Vector2(128f);
    /// <summary>
    /// Sprite entities whose animation Update advances each frame outside the credits view; Load
    /// adds the cursor entity.
    /// </summary>
    private List<RendaTro.Engine2D.SpriteEngine.SpriteEntity> animatedEntities = new List<RendaTro.Engine2D.SpriteEngine.SpriteEntity>(10);
    /// <summary>
    /// Fog scroll speed in texture fractions per second; at 0.4 the fog wraps once every 2.5
    /// seconds.
    /// </summary>
    private float fogSpeed = 0.4f;
    /// <summary>
    /// Capacity matches the 40-enemy cap in UpdateScrollingEnemies.
    /// </summary>
    private List<ScrollingEnemy> scrollingEnemies = new List<ScrollingEnemy>(40);
    private string creditsTitle = LocalizedText.Get(184345640);
    private string creditsFooter = LocalizedText.Get(184345854);
    private string highScoresTitle = LocalizedText.Get(184345820);
    /// <summary>
    /// -1 means no save is selected; SetSelectedSaveIndex sets -1 only when the list is empty.
    /// </summary>
    private int selectedSave = -1;
    private List<SaveEntry> saveEntries = new List<SaveEntry>();
    private ParticleManager2D particles = new ParticleManager2D(100);
    private string deleteFailedText = LocalizedText.Get(184345778);
    private string deleteDoneText = LocalizedText.Get(184345750);
    /// <summary>
    /// Buffer for enemies that left the screen, so UpdateScrollingEnemies does not remove from
    /// scrollingEnemies while looping over it.
    /// </summary>
    private List<ScrollingEnemy> removedEnemies = new List<ScrollingEnemy>(10);

    public MainMenuScreen(MainGame mainGame) : base(mainGame)
    {
    }

    public int GetSelectedLevelIndex()
    {
        return selectedLevel;
    }

    /// <summary>
    /// Wraps out-of-range indexes instead of rejecting them: with four buttons, -1 becomes 3 and 4
    /// becomes 0. It then focuses that button and moves the level cursor to the button's top-left
    /// corner.
    /// </summary>
    public void SetSelectedLevel(int index)
    {
        if (index < 0)
        {
            selectedLevel = levelButtons.Length - 1;
        }
        else if (index >= levelButtons.Length)
        {
            selectedLevel = 0;
        }
        else
        {
            selectedLevel = index;
        }
        game.GetScreens().Focus(levelButtons[selectedLevel]);
        levelCursorPos.X = levelButtons[selectedLevel].GetPosition().X;
        levelCursorPos.Y = levelButtons[selectedLevel].GetPosition().Y;
    }

    public ScreenState GetScreenState()
    {
        return state;
    }

    public void SetScreenState(ScreenState newState)
    {
        state = newState;
    }

    /// <summary>
    /// Takes the name from the signed-in gamer at playerIndex. DisplayName is preferred and
    /// Gamertag is the fallback, and both pass through SafeNameString.
    /// </summary>
    public void ApplyGamerName(int playerIndex)
    {
        try
        {
            MainGame.CurrentGamer = Gamer.SignedInGamers[playerIndex];
            if (MainGame.CurrentGamer != null)
            {
                if (MainGame.CurrentGamer.DisplayName != null)
                {
                    SaveStorage.Data.SetPlayerName(GameUtilities.SafeNameString(MainGame.CurrentGamer.DisplayName));
                }
                else
                {
                    SaveStorage.Data.SetPlayerName(GameUtilities.SafeNameString(MainGame.CurrentGamer.Gamertag));
                }
            }
        }
        catch
        {
            // Any exception while reading the gamer, such as an index with no gamer at it, stores
            // the localized default name instead.
            SaveStorage.Data.SetPlayerName(LocalizedText.Get(184348062));
        }
        // Also covers a null gamer, or a sanitized name that comes back null, so GetPlayerName
        // never stays null after this method.
        if (SaveStorage.Data.GetPlayerName() == null)
        {
            SaveStorage.Data.SetPlayerName(LocalizedText.Get(184348062));
        }
    }

    public override void Load()
    {
        game.SetOverlayVisible(true);
        // Sets a default name early, because Initialize and CreateControls read the player name to
        // fill the name box.
        if (SaveStorage.Data.GetPlayerName() == null)
        {
            SaveStorage.Data.SetPlayerName(LocalizedText.Get(184348062));
        }
        panelSideTexture = GameAssets.HudBar;
        panelCenterTexture = GameAssets.HudIcon;
        underlineTexture = GameAssets.TextureCache[LocalizedText.Get(184331281)];
        helpPictureB = contentManager.Load<Texture2D>(LocalizedText.Get(184346484));
        helpPictureA = contentManager.Load<Texture2D>(LocalizedText.Get(184346436));
        directionOffTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346452));
        directionOnTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346428));
        lineOffTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346396));
        lineOnTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346597));
        crosshairOffTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346566));
        crosshairOnTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346528));
        tableLeftTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346498));
        tableCellTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346519));
        tableRightTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346238));
        levelIconTexture = GameAssets.TextureCache[LocalizedText.Get(184331427)];
        overlayTexture = GameAssets.TextureCache[LocalizedText.Get(184349250)];
        lockTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184325222));
        checkBoxOnTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346180));
        checkBoxOffTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346158));
        checkBoxFocusTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346122));
        sliderKnobTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346132));
        sliderTrackTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346364));
        sliderFillTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346308));
        backgroundTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184334775));
        fogTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346283));
        titleTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184346291));
        levelSelectBackground = contentManager.Load<Texture2D>(LocalizedText.Get(184346267));
        tabTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184342880));
        textBoxTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184342857));
        game.Content.Load<Texture2D>(LocalizedText.Get(184330873));
        difficultyButtonTexture = game.Content.Load<Texture2D>(LocalizedText.Get(184342880));
        helpImage1 = game.Content.Load<Texture2D>(LocalizedText.Get(184342866));
        game.Content.Load<Texture2D>(LocalizedText.Get(184342847));
        helpImage3 = game.Content.Load<Texture2D>(LocalizedText.Get(184342812));
        helpImage4 = game.Content.Load<Texture2D>(LocalizedText.Get(184343015));
        contentManager.Load<Texture2D>(LocalizedText.Get(184342978));
        nextKeyTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184331573));
        backKeyTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184331553));
        // Wraps the loaded cursor sprite in an entity and registers it in animatedEntities, so
        // Update advances its frames and Draw uses GetCurrentSpriteRect for the current frame.
        animatedEntities.Add(cursorEntity = new RendaTro.Engine2D.SpriteEngine.SpriteEntity(contentManager.Load<RendaTro.Engine2D.SpriteEngine.Sprite>(LocalizedText.Get(184342998))));
        // Both bounding rectangles reach 200 px beyond every edge of the target area. For a
        // 1280x720 target that gives Rectangle(-200, -200, 1680, 1120).
        logoEmitter = new ParticleEmitter(GameAssets.LogoFrames, 1f, 5f, 2f, 7, new Vector2(0f, 1f), new Vector2(0f, 2f), new Vector2(0f, 3.6f), new Vector2(0f, 1.2f), new Rectangle(-200, -200, game.GetTargetWidth() + 400, game.GetTargetHeight() + 400), new Rectangle(-200, -200, game.GetTargetWidth() + 400, game.GetTargetHeight() + 400));
        Thread.Sleep(1000);
        ApplyGamerName(0);
        // Set last, so the screen reports as loaded only after every texture, the emitter and the
        // player name are in place.
        isLoaded = true;
    }

    /// <summary>
    /// Needs Load to have run first: it measures titleTexture, backgroundTexture and fogTexture,
    /// and CreateControls uses the slider, checkbox and tab textures.
    /// </summary>
    public override void Initialize()
    {
        ApplyMenuAudioPreset();
        try
        {
            // Reads a fixed binary header from every file in the MainGame.TitleText directory. The
            // layout is ticks as Int64, a GUID string, difficulty, level, area, progress, score
            // and turns as Int32, then four Int32 portrait indices.
            string[] files = Directory.GetFiles(MainGame.TitleText);
            saveEntries = new List<SaveEntry>(files.Length);
            for (int i = 0; i < files.Length; i++)
            {
                BinaryReader reader = new BinaryReader(File.Open(files[i], FileMode.Open, FileAccess.Read));
                DateTime savedAt = new DateTime(reader.ReadInt64());
                Guid id = Guid.Parse(reader.ReadString());
                LevelDifficulty difficulty = (LevelDifficulty)reader.ReadInt32();
                int level = reader.ReadInt32();
                AreaType area = (AreaType)reader.ReadInt32();
                int progress = reader.ReadInt32();
                int score = reader.ReadInt32();
                int turns = reader.ReadInt32();
                List<int> portraits = new List<int>(4);
                portraits.Add(reader.ReadInt32());
                portraits.Add(reader.ReadInt32());
                portraits.Add(reader.ReadInt32());
                portraits.Add(reader.ReadInt32());
                reader.Close();
                // Inserting at index 0 reverses directory order, so the file listed last by
                // GetFiles appears first in the list.
                saveEntries.Insert(0, new SaveEntry(Path.GetFileName(files[i]), savedAt, level, area, progress, score, turns, difficulty, id, portraits));
            }
            // Selection starts at 0 even when no file was found; SetSelectedSaveIndex turns it
            // into -1 on the next move because the list is empty.
            selectedSave = 0;
        }
        catch
        {
        }
        // Measures and centres the title first; the fixed values set a few lines below replace
        // this X, Y and size.
        GameUtilities.CreateRectangleFromTexture(titleTexture, ref titleDestRect);
        titleDestRect.Y = 30;
        game.CenterRectHorizontally(ref titleDestRect);
        GameUtilities.CreateRectangleFromTexture(backgroundTexture, ref backgroundSourceRect);
        backgroundDestRect = backgroundSourceRect;
        // Background source covers the whole texture, and the destination is the same size centred
        // on the target area.
        game.CenterRect(ref backgroundDestRect);
        GameUtilities.CreateRectangleFromTexture(titleTexture, ref titleSourceRect);
        highScoresTitleSize = game.TitleFont.MeasureString(highScoresTitle);
        // Final title placement at the texture's native size; Draw still sets X and Y again before
        // each draw.
        titleDestRect.X = 95;
        titleDestRect.Y = 90;
        titleDestRect.Width = titleTexture.Width;
        titleDestRect.Height = titleTexture.Height;
        // Fog strip at (25, 25), as wide as the fog texture and as tall as the target height; Draw
        // uses only its X, width and height.
        fogArea = new Rectangle(25, 25, fogTexture.Width, game.GetTargetHeight());
        // Only X and Y of this rectangle matter: CreateControls derives the level button row from
        // them. For a 1280-wide target X is 640 - 420 = 220.
        levelPanelRect = new Rectangle(game.GetTargetWidth() / 2 - 420, 120, 26, 450);
        levelSelectRect = new Rectangle(50, 50, 1090, 550);
        optionsPanelRect = new Rectangle(game.GetTargetWidth() / 2 - 350, 120, 26, 450);
        // Hint box anchor measured in from the bottom-right corner, adjusted by the safe-area
        // margins. For a 1280x720 target with SafeLeft 64 and SafeTop 36, it is (946, 609).
        hintPos = new Vector2(game.GetTargetWidth() - (270 + game.SafeLeft), game.GetTargetHeight() - (75 + game.SafeTop));
        // Centres the credits title horizontally using its measured width in TitleFont, 100 px
        // from the top.
        creditsTitlePos = new Vector2((game.GetTargetWidth() - game.TitleFont.MeasureString(creditsTitle).X) / 2f, 100f);
        // Must follow the rectangle setup above, because the level buttons are placed relative to
        // levelPanelRect.
        CreateControls();
        SoundPlayer.PlayMusicRepeating(GameAssets.MenuMusic, true);
        // Volumes come from saved settings clamped to [0, 1], so an out-of-range saved value
        // cannot reach the audio APIs.
        SoundEffect.MasterVolume = GameUtilities.SafeRange01(SaveStorage.Data.SfxVolume);
        MediaPlayer.Volume = GameUtilities.SafeRange01(SaveStorage.Data.MusicVolume);
        game.SetPostProcessing(true);
        game.GetScreens().Focus(playButton);
        isInitialized = true;
        ShowMainMenu(true);
    }

    /// <summary>
    /// Opens the storage container synchronously by waiting on the async handle before
    /// EndOpenContainer. It then keeps only files whose names start with one of two prefixes and
    /// reads the same header layout as Initialize.
    /// </summary>
    private void LoadSavesFromContainer()
    {
        try
        {
            containerResult = MainGame.SaveDevice.BeginOpenContainer(SaveData.ContainerName, null, null);
            containerResult.AsyncWaitHandle.WaitOne();
            StorageContainer container = MainGame.SaveDevice.EndOpenContainer(containerResult);
            containerResult.AsyncWaitHandle.Close();
            string[] fileNames = container.GetFileNames();
            saveEntries = new List<SaveEntry>(fileNames.Length);
            for (int i = 0; i < fileNames.Length; i++)
            {
                if (fileNames[i].StartsWith(LocalizedText.Get(184342969)) || fileNames[i].StartsWith(LocalizedText.Get(184332004)))
                {
                    BinaryReader reader = new BinaryReader(container.OpenFile(fileNames[i], FileMode.Open, FileAccess.Read));
                    DateTime savedAt = new DateTime(reader.ReadInt64());
                    // Same GUID field as in Initialize, parsed here with the Guid string
                    // constructor instead of Guid.Parse.
                    Guid id = new Guid(reader.ReadString());
                    LevelDifficulty difficulty = (LevelDifficulty)reader.ReadInt32();
                    int level = reader.ReadInt32();
                    AreaType area = (AreaType)reader.ReadInt32();
                    int progress = reader.ReadInt32();
                    int score = reader.ReadInt32();
                    int turns = reader.ReadInt32();
                    List<int> portraits = new List<int>(4);
                    portraits.Add(reader.ReadInt32());
                    portraits.Add(reader.ReadInt32());
                    portraits.Add(reader.ReadInt32());
                    portraits.Add(reader.ReadInt32());
                    reader.Close();
                    saveEntries.Insert(0, new SaveEntry(Path.GetFileName(fileNames[i]), savedAt, level, area, progress, score, turns, difficulty, id, portraits));
                }
            }
            selectedSave = 0;
            // The container is disposed only when the whole read succeeds; the catch path below
            // does not reach this line.
            if (container != null && !container.IsDisposed)
            {
                container.Dispose();
            }
        }
        catch
        {
            saveEntries = new List<SaveEntry>(1);
        }
    }

    private void CreateControls()
    {
        // Main buttons share one 550-wide column centred on the target. For a 1280-wide target
        // buttonX = 640 - 275 = 365.
        int buttonWidth = 550;
        int buttonX = game.GetTargetWidth() / 2 - buttonWidth / 2;
        int optionsX = game.GetTargetWidth() / 2 + 30;
        // StartButton is a public alias of the play button, so outside code can refer to the same
        // control.
        StartButton = playButton = new UIButton(game.GetScreens(), new Point(buttonX, 185), new Point(buttonWidth, 75), game.TitleFont, LocalizedText.Get(184342964));
        loadButton = new UIButton(game.GetScreens(), new Point(buttonX, 270), new Point(buttonWidth, 75), game.TitleFont, LocalizedText.Get(184342937));
        highScoresButton = new UIButton(game.GetScreens(), new Point(buttonX, 370), new Point(buttonWidth, 75), game.TitleFont, LocalizedText.Get(184342638));
        // The vertical positions do not follow creation order: help sits at Y 320, between load at
        // 270 and high scores at 370.
        helpButton = new UIButton(game.GetScreens(), new Point(buttonX, 320), new Point(buttonWidth, 75), game.TitleFont, LocalizedText.Get(184342654));
        creditsButton = new UIButton(game.GetScreens(), new Point(buttonX, 420), new Point(buttonWidth, 75), game.TitleFont, LocalizedText.Get(184342592));
        optionsButton = new UIButton(game.GetScreens(), new Point(buttonX, 470), new Point(buttonWidth, 75), game.TitleFont, LocalizedText.Get(184342622));
        exitButton = new UIButton(game.GetScreens(), new Point(buttonX, 520), new Point(buttonWidth, 75), game.TitleFont, LocalizedText.Get(184329300));
        // Each main button gets a ProgressHandler; the handlers act only on InputAction.Fire or
        // MouseLeft.
        exitButton.SetClickHandler(new ProgressHandler(OnExitPressed));
        helpButton.SetClickHandler(new ProgressHandler(OnHelpPressed));
        loadButton.SetClickHandler(new ProgressHandler(OnLoadGamePressed));
        playButton.SetClickHandler(new ProgressHandler(OnNewGamePressed));
        optionsButton.SetClickHandler(new ProgressHandler(OnOptionsPressed));
        creditsButton.SetClickHandler(new ProgressHandler(OnCreditsPressed));
        highScoresButton.SetClickHandler(new ProgressHandler(OnHighScoresPressed));
        // Five high-score tabs share one row at Y 115. They are created here but only join the
        // active controls when OnHighScoresPressed runs.
        allScoresTab = new UIButton(game.GetScreens(), new Point(150, 115), new Point(200, 38), game.SmallFont, LocalizedText.Get(184342572));
        scoresTab1 = new UIButton(game.GetScreens(), new Point(360, 115), new Point(170, 38), game.SmallFont, LocalizedText.Get(184342576));
        scoresTab2 = new UIButton(game.GetScreens(), new Point(550, 115), new Point(170, 38), game.SmallFont, LocalizedText.Get(184342543));
        scoresTab3 = new UIButton(game.GetScreens(), new Point(730, 115), new Point(170, 38), game.SmallFont, LocalizedText.Get(184342558));
        scoresTab4 = new UIButton(game.GetScreens(), new Point(930, 115), new Point(170, 38), game.SmallFont, LocalizedText.Get(184342765));
        scoresTab4.SetTexture(tabTexture);
        scoresTab3.SetTexture(tabTexture);
        scoresTab2.SetTexture(tabTexture);
        scoresTab1.SetTexture(tabTexture);
        allScoresTab.SetTexture(tabTexture);
        allScoresTab.SetColor(Palette.TabColor());
        scoresTab1.SetColor(Palette.TabColor());
        scoresTab2.SetColor(Palette.TabColor());
        scoresTab3.SetColor(Palette.TabColor());
        scoresTab4.SetColor(Palette.TabColor());
        allScoresTab.SetClickHandler(new ProgressHandler(OnAllScoresTab));
        scoresTab1.SetClickHandler(new ProgressHandler(OnScoresTab1));
        scoresTab2.SetClickHandler(new ProgressHandler(OnScoresTab2));
        scoresTab3.SetClickHandler(new ProgressHandler(OnScoresTab3));
        scoresTab4.SetClickHandler(new ProgressHandler(OnScoresTab4));
        // Shifts the whole options column 30 px up; each option's Y below is written as offsetY
        // plus its own offset.
        int offsetY = -30;
        optionsAcceptButton = new UIButton(game.GetScreens(), new Point(optionsX - 100, offsetY + 545), new Point(140, 35), game.BodyFont, LocalizedText.Get(184342780));
        optionsCancelButton = new UIButton(game.GetScreens(), new Point(optionsX - 100, offsetY + 585), new Point(140, 35), game.BodyFont, LocalizedText.Get(184342728));
        optionsAcceptButton.SetClickHandler(new ProgressHandler(OnOptionsAccept));
        optionsCancelButton.SetClickHandler(new ProgressHandler(OnOptionsCancel));
        // Sliders start at 0. ShowOptions loads the saved volumes each time the panel opens.
        soundSlider = new VolumeSlider(game.GetScreens(), new Point(optionsX, offsetY + 285), new Point(129, 32), sliderTrackTexture, sliderKnobTexture, sliderFillTexture, 0f, LocalizedText.Get(184342725), game.BodyFont);
        musicSlider = new VolumeSlider(game.GetScreens(), new Point(optionsX, offsetY + 250), new Point(129, 32), sliderTrackTexture, sliderKnobTexture, sliderFillTexture, 0f, LocalizedText.Get(184342742), game.BodyFont);
        soundSlider.SetValueChangedHandler(new ProgressHandler(OnSoundVolumeChanged));
        musicSlider.SetValueChangedHandler(new ProgressHandler(OnMusicVolumeChanged));
        // Audio toggle starts from the saved AudioEnabled flag, and OnAudioToggled writes changes
        // straight back to it.
        audioToggle = new Toggle(game.GetScreens(), new Point(optionsX, offsetY + 210), new Point(32, 32), checkBoxOffTexture, checkBoxOnTexture, checkBoxFocusTexture, SaveStorage.Data.AudioEnabled, LocalizedText.Get(184342695), game.BodyFont);
        audioToggle.SetToggledHandler(new ObjectHandler(OnAudioToggled));
        fullScreenToggle = new Toggle(game.GetScreens(), new Point(optionsX, offsetY + 325), new Point(32, 32), checkBoxOffTexture, checkBoxOnTexture, checkBoxFocusTexture, SaveStorage.Data.FullScreen, LocalizedText.Get(184342710), game.BodyFont);
        fullScreenToggle.SetToggledHandler(new ObjectHandler(OnFullScreenToggled));
        // Starts at 0.8, which the step formula ceil(10 * (1 - value)) turns into resolution step
        // 2. ShowOptions replaces this with the saved step.
        resolutionSlider = new VolumeSlider(game.GetScreens(), new Point(optionsX, offsetY + 360), new Point(129, 32), sliderTrackTexture, sliderKnobTexture, sliderFillTexture, 0.8f, LocalizedText.Get(184342663), game.BodyFont);
        resolutionSlider.SetValueChangedHandler(new ProgressHandler(OnResolutionChanged));
        hintsToggle = new Toggle(game.GetScreens(), new Point(optionsX, offsetY + 415), new Point(32, 32), checkBoxOffTexture, checkBoxOnTexture, checkBoxFocusTexture, SaveStorage.Data.HintsEnabled, LocalizedText.Get(184343401), game.BodyFont);
        // Uses an empty string when no player name is stored, so the text box never gets null
        // here.
        nameBox = new TextInputBox(game.GetScreens(), new Point(optionsX, offsetY + 500), new Point(151, 35), game.TooltipFont, SaveStorage.Data.GetPlayerName() ?? string.Empty);
        nameBox.SetTexture(textBoxTexture);
        // The three cursor-style toggles sit side by side 40 px apart; only the first has a label
        // and font, the other two pass null for both.
        directionCursorToggle = new Toggle(game.GetScreens(), new Point(optionsX, offsetY + 450), new Point(32, 32), directionOffTexture, directionOnTexture, checkBoxFocusTexture, SaveStorage.Data.HintsEnabled, LocalizedText.Get(184343418), game.BodyFont);
        lineCursorToggle = new Toggle(game.GetScreens(), new Point(optionsX + 40, offsetY + 450), new Point(32, 32), lineOffTexture, lineOnTexture, checkBoxFocusTexture, SaveStorage.Data.HintsEnabled, null, null);
        crosshairCursorToggle = new Toggle(game.GetScreens(), new Point(optionsX + 80, offsetY + 450), new Point(32, 32), crosshairOffTexture, crosshairOnTexture, checkBoxFocusTexture, SaveStorage.Data.HintsEnabled, null, null);
        // Whatever state was passed to the constructors, these calls leave exactly the direction
        // style checked. SetCursorKind below then applies the saved choice.
        directionCursorToggle.SetChecked(true);
        lineCursorToggle.SetChecked(false);
        crosshairCursorToggle.SetChecked(false);
        // Tags let the shared OnCursorToggled handler tell which cursor style a toggle stands for.
        directionCursorToggle.SetTag(CursorKind.Direction);
        lineCursorToggle.SetTag(CursorKind.Line);
        crosshairCursorToggle.SetTag(CursorKind.Crosshair);
        directionCursorToggle.SetToggledHandler(new ObjectHandler(OnCursorToggled));
        lineCursorToggle.SetToggledHandler(new ObjectHandler(OnCursorToggled));
        crosshairCursorToggle.SetToggledHandler(new ObjectHandler(OnCursorToggled));
        // One focus-change handler serves all views. Its reference is stored for Dispose.
        game.GetScreens().AddChangedHandler(focusChangedHandler = new ObjectHandler(OnFocusChanged));
        game.GetScreens().Focus(playButton);
        hintsToggle.SetColor(Palette.TabColor());
        fullScreenToggle.SetColor(Palette.TabColor());
        audioToggle.SetColor(Palette.TabColor());
        soundSlider.SetColor(Palette.TabColor());
        musicSlider.SetColor(Palette.TabColor());
        lineCursorToggle.SetColor(Palette.TabColor());
        crosshairCursorToggle.SetColor(Palette.TabColor());
        directionCursorToggle.SetColor(Palette.TabColor());
        SetCursorKind(SaveStorage.Data.Cursor);
        // Without an audio device the audio toggle and both volume sliders are disabled;
        // ShowOptions repeats this each time the panel opens.
        if (!SoundPlayer.IsAvailable)
        {
            audioToggle.SetEnabled(false);
            soundSlider.SetEnabled(false);
            musicSlider.SetEnabled(false);
        }
        // Lock flags are read only here, when the click handlers are assigned. A locked level gets
        // OnLockedLevelPressed and every other level gets OnLevelPressed.
        levelButtons = new GameScreen[4];
        int levelX = levelPanelRect.X + 40;
        int levelY = levelPanelRect.Y + 75;
        for (int i = 0; i < 4; i++)
        {
            // The loop spaces buttons 150 px apart, but the SetPosition and SetSize calls after
            // the loop replace those positions and sizes.
            levelButtons[i] = new UIButton(game.GetScreens(), new Point(levelX + 150 * i, levelY), new Point(150, 140), game.TitleFont, string.Empty);
            levelButtons[i].SetTexture(GameAssets.TitleFrames[i]);
            // Tag is the loop index as LevelType; OnFocusChanged casts it to int to find the
            // selected level.
            levelButtons[i].SetTag((LevelType)i);
            levelButtons[i].SetColor(Palette.LevelColor());
            if (i == 1 && SaveStorage.Data.Level2Locked)
            {
                levelButtons[i].SetClickHandler(new ProgressHandler(OnLockedLevelPressed));
            }
            else if (i == 2 && SaveStorage.Data.Level3Locked)
            {
                levelButtons[i].SetClickHandler(new ProgressHandler(OnLockedLevelPressed));
            }
            else if (i == 3 && SaveStorage.Data.Level4Locked)
            {
                levelButtons[i].SetClickHandler(new ProgressHandler(OnLockedLevelPressed));
            }
            else
            {
                levelButtons[i].SetClickHandler(new ProgressHandler(OnLevelPressed));
            }
        }
        levelButtons[0].SetPosition(new Point(185, levelY - 45));
        levelButtons[1].SetPosition(new Point(385, levelY - 40));
        levelButtons[2].SetPosition(new Point(600, levelY + 90));
        levelButtons[3].SetPosition(new Point(800, levelY + 5));
        levelButtons[0].SetSize(new Point(130, 80));
        levelButtons[1].SetSize(new Point(130, 80));
        levelButtons[2].SetSize(new Point(130, 80));
        levelButtons[3].SetSize(new Point(130, 80));
        // Focuses level button 0 and moves the level cursor there, so the cursor has a valid
        // position before level select opens. Focus then goes back to the play button.
        SetSelectedLevel(0);
        game.GetScreens().Focus(playButton);
        // Difficulty buttons form a 400-wide column centred horizontally, at Y 300, 350 and 400.
        easyButton = new UIButton(game.GetScreens(), new Point((game.GetTargetWidth() - 400) / 2, 300), new Point(400, 45), game.BodyFont, LocalizedText.Get(184343369));
        normalButton = new UIButton(game.GetScreens(), new Point(easyButton.GetPosition().X, 350), new Point(400, 45), game.BodyFont, LocalizedText.Get(184343390));
        hardButton = new UIButton(game.GetScreens(), new Point(easyButton.GetPosition().X, 400), new Point(400, 45), game.BodyFont, LocalizedText.Get(184343333));
        easyButton.SetTexture(difficultyButtonTexture);
        normalButton.SetTexture(difficultyButtonTexture);
        hardButton.SetTexture(difficultyButtonTexture);
        easyButton.SetColor(Palette.EasyColor());
        normalButton.SetColor(Palette.NormalColor());
        hardButton.SetColor(Palette.HardColor());
        // All three share one handler, which tells them apart by comparing the sender.
        easyButton.SetClickHandler(new ProgressHandler(OnDifficultyPressed));
        normalButton.SetClickHandler(new ProgressHandler(OnDifficultyPressed));
        hardButton.SetClickHandler(new ProgressHandler(OnDifficultyPressed));
        easyButton.SetHighlighted(false);
        normalButton.SetHighlighted(false);
        hardButton.SetHighlighted(false);
        // Adds the main buttons to the active controls, sets state to MainMenu and focuses the
        // play button.
        ShowMainMenu(true);
    }

    private void OnHighScoresPressed(GameScreen sender, object input, int playerIndex)
    {
        InputAction action = (InputAction)input;
        if (action == InputAction.Fire || action == InputAction.MouseLeft)
        {
            // The main buttons are deactivated and the five tabs added. `state` stays MainMenu,
            // which keeps OnFocusChanged moving the cursor to the focused tab's text.
            showingHighScores = true;
            ShowMainMenu(false);
            game.GetScreens().GetControls().AddFirst(allScoresTab);
            game.GetScreens().GetControls().AddFirst(scoresTab1);
            game.GetScreens().GetControls().AddFirst(scoresTab2);
            game.GetScreens().GetControls().AddFirst(scoresTab3);
            game.GetScreens().GetControls().AddFirst(scoresTab4);
            scoresTab4.SetHighlighted(false);
            scoresTab3.SetHighlighted(false);
            scoresTab2.SetHighlighted(false);
            scoresTab1.SetHighlighted(false);
            allScoresTab.SetHighlighted(false);
            game.GetScreens().Focus(allScoresTab);
            // 4 selects the per-slot summary page, matching the focused "all" tab.
            selectedTable = 4;
        }
    }

    /// <summary>
    /// Sets the credits flag only; OnKeyUp clears it again on the next input of any kind.
    /// </summary>
    private void OnCreditsPressed(GameScreen sender, object input, int playerIndex)
    {
        InputAction action = (InputAction)input;
        if (action == InputAction.Fire || action == InputAction.MouseLeft)
        {
            showingCredits = true;
            ShowMainMenu(false);
        }
    }

    /// <summary>
    /// Makes the three cursor toggles act as radio buttons. Checking one unchecks the other two by
    /// tag; unchecking the only checked toggle checks it again, so one style stays selected.
    /// </summary>
    private void OnCursorToggled(object sender, object value, int playerIndex)
    {
        if ((bool)value)
        {
            UncheckOtherCursors((CursorKind)((Toggle)sender).GetTag());
        }
        else if (!crosshairCursorToggle.IsChecked() && !lineCursorToggle.IsChecked() && !directionCursorToggle.IsChecked())
        {
            ((Toggle)sender).SetChecked(true);
        }
        SoundPlayer.Play(SfxType.MenuSelect);
    }

    /// <summary>
    /// Unchecks the other two and checks the toggle for kind. A CursorKind outside the three cases
    /// leaves all three unchecked.
    /// </summary>
    private void SetCursorKind(CursorKind kind)
    {
        UncheckOtherCursors(kind);
        switch (kind)
        {
            case CursorKind.Crosshair:
                crosshairCursorToggle.SetChecked(true);
                return;
            case CursorKind.Line:
                lineCursorToggle.SetChecked(true);
                return;
            case CursorKind.Direction:
                directionCursorToggle.SetChecked(true);
                return;
        }
    }

    private void UncheckOtherCursors(CursorKind kind)
    {
        if (kind != CursorKind.Crosshair)
        {
            crosshairCursorToggle.SetChecked(false);
        }
        if (kind != CursorKind.Line)
        {
            lineCursorToggle.SetChecked(false);
        }
        if (kind != CursorKind.Direction)
        {
            directionCursorToggle.SetChecked(false);
        }
    }

    /// <summary>
    /// Ignores the event unless the toggle is among the active controls, so changes made before the
    /// options panel is shown do nothing.
    /// </summary>
    private void OnAudioToggled(object sender, object value, int playerIndex)
    {
        if (!game.GetScreens().GetControls().Contains(audioToggle))
        {
            return;
        }
        // With audio available, unchecking stops the music and checking restarts menu music only
        // if playback is stopped.
        if (SoundPlayer.IsAvailable)
        {
            if (!audioToggle.IsChecked())
            {
                MediaPlayer.Stop();
            }
            else if (MediaPlayer.State == MediaState.Stopped)
            {
                MediaPlayer.Play(GameAssets.MenuMusic);
            }
            // Sound-effect volume follows the slider, but values under 0.1 count as silence. For
            // example, 0.08 gives 0 and 0.6 gives 0.6, and an unchecked toggle forces 0.
            float volume = GameUtilities.SafeRange01(soundSlider.GetValue() < 0.1f ? 0f : soundSlider.GetValue());
            SoundEffect.MasterVolume = GameUtilities.SafeRange01(!audioToggle.IsChecked() ? 0f : volume);
            // AudioEnabled is written to saved data right here, not in OnOptionsAccept.
            SaveStorage.Data.AudioEnabled = audioToggle.IsChecked();
            bool audioOn = audioToggle.IsChecked();
            musicSlider.SetEnabled(audioOn);
            soundSlider.SetEnabled(audioOn);
            return;
        }
        // Without an audio device the toggle is forced back to unchecked.
        audioToggle.SetChecked(false);
    }

    /// <summary>
    /// Applies the display mode at once unless ShowOptions is filling the controls. The step is
    /// ceil(10 * (1 - slider)): slider 1 gives step 0, 0.5 gives 5 and 0 gives 10.
    /// </summary>
    private void OnFullScreenToggled(object sender, object value, int playerIndex)
    {
        if (!updatingOptions)
        {
            game.ApplyResolution(fullScreenToggle.IsChecked(), (int)Math.Ceiling(10f * (1f - resolutionSlider.GetValue())));
        }
        // The resolution slider works only in windowed mode.
        resolutionSlider.SetEnabled(!fullScreenToggle.IsChecked());
    }

    /// <summary>
    /// Skips changes made while the slider is not an active control.
    /// </summary>
    private void OnMusicVolumeChanged(GameScreen sender, object value, int playerIndex)
    {
        if (!game.GetScreens().GetControls().Contains(musicSlider))
        {
            return;
        }
        if (SoundPlayer.IsAvailable)
        {
            // Values below 0.04 snap to 0, and the snapped value is written back so the slider
            // shows true silence. For example, 0.03 becomes 0.
            float volume = GameUtilities.SafeRange01(musicSlider.GetValue() < 0.04f ? 0f : musicSlider.GetValue());
            MediaPlayer.Volume = volume;
            musicSlider.SetValue(volume);
        }
    }

    private void OnSoundVolumeChanged(GameScreen sender, object value, int playerIndex)
    {
        if (!game.GetScreens().GetControls().Contains(soundSlider))
        {
            return;
        }
        if (SoundPlayer.IsAvailable)
        {
            // Applies the same 0.04 snap as music, then forces 0 while the audio toggle is
            // unchecked, and plays a tick so the new level can be heard.
            float volume = GameUtilities.SafeRange01(soundSlider.GetValue() < 0.04f ? 0f : soundSlider.GetValue());
            SoundEffect.MasterVolume = volume = GameUtilities.SafeRange01(!audioToggle.IsChecked() ? 0f : volume);
            SoundPlayer.Play(SfxType.Tick);
            // Writes the effective volume back, so the slider shows 0 while audio is off.
            soundSlider.SetValue(volume);
        }
    }

    private void OnResolutionChanged(GameScreen sender, object value, int playerIndex)
    {
        if (!updatingOptions)
        {
            game.ApplyResolution(fullScreenToggle.IsChecked(), (int)Math.Ceiling(10f * (1f - resolutionSlider.GetValue())));
        }
    }

    /// <summary>
    /// Leaves the panel without saving. The display mode is applied again only if the live
    /// full-screen state or the slider's step differs from the saved values, and both volumes
    /// return to their saved levels.
    /// </summary>
    private void OnOptionsCancel(GameScreen sender, object input, int playerIndex)
    {
        InputAction action = (InputAction)input;
        if (action == InputAction.Fire || action == InputAction.MouseLeft)
        {
            if (game.GetGraphics().IsFullScreen != SaveStorage.Data.FullScreen || SaveStorage.Data.ResolutionStep != (int)Math.Ceiling(10f * (1f - resolutionSlider.GetValue())))
            {
                game.ApplyResolution(SaveStorage.Data.FullScreen, SaveStorage.Data.ResolutionStep);
            }
            SoundEffect.MasterVolume = GameUtilities.SafeRange01(SaveStorage.Data.SfxVolume);
            MediaPlayer.Volume = GameUtilities.SafeRange01(SaveStorage.Data.MusicVolume);
            ShowOptions(false);
            ShowMainMenu(true);
            game.GetScreens().Focus(optionsButton);
        }
    }

    /// <summary>
    /// Saves the panel's values and returns to the main menu. Full-screen comes from the live
    /// graphics device, not the toggle, so it records the mode actually in use.
    /// </summary>
    private void OnOptionsAccept(GameScreen sender, object input, int playerIndex)
    {
        InputAction action = (InputAction)input;
        if (action == InputAction.Fire || action == InputAction.MouseLeft)
        {
            ShowOptions(false);
            ShowMainMenu(true);
            SaveStorage.Data.FullScreen = game.GetGraphics().IsFullScreen;
            // Same step mapping as when the mode was applied: 10 * (1 - 0.75) = 2.5 gives 3.
            SaveStorage.Data.ResolutionStep = (int)Math.Ceiling(10f * (1f - resolutionSlider.GetValue()));
            // The name is sanitized by SafeNameString before storage, just like gamer names in
            // ApplyGamerName.
            SaveStorage.Data.SetPlayerName(GameUtilities.SafeNameString(nameBox.GetText()));
            // Saved volumes snap to 0 below 0.05, a slightly higher cutoff than the 0.04 used
            // live. A slider at 0.045 plays at 0.045 but is saved as 0.
            SaveStorage.Data.SfxVolume = soundSlider.GetValue() < 0.05f ? 0f : soundSlider.GetValue();
            SaveStorage.Data.MusicVolume = musicSlider.GetValue() < 0.05f ? 0f : musicSlider.GetValue();
            SaveStorage.Data.AudioEnabled = audioToggle.IsChecked();
            SaveStorage.Data.HintsEnabled = hintsToggle.IsChecked();
            SoundEffect.MasterVolume = GameUtilities.SafeRange01(SaveStorage.Data.SfxVolume);
            MediaPlayer.Volume = GameUtilities.SafeRange01(SaveStorage.Data.MusicVolume);
            // Checks in the order line, direction, crosshair. Because OnCursorToggled keeps one
            // toggle checked, exactly one branch normally applies.
            if (lineCursorToggle.IsChecked())
            {
                SaveStorage.Data.Cursor = CursorKind.Line;
            }
            else if (directionCursorToggle.IsChecked())
            {
                SaveStorage.Data.Cursor = CursorKind.Direction;
            }
            else if (crosshairCursorToggle.IsChecked())
            {
                SaveStorage.Data.Cursor = CursorKind.Crosshair;
            }
            game.GetScreens().Focus(optionsButton);
        }
    }

    /// <summary>
    /// Tab handlers only change which table DrawHighScores renders. They ignore the input type, so
    /// any action the tab passes on switches the table.
    /// </summary>
    private void OnAllScoresTab(GameScreen sender, object input, int playerIndex)
    {
        selectedTable = 4;
    }

    /// <summary>
    /// The first numbered tab maps to index 0 of the high-score arrays, so the header shows
    /// selectedTable + 1.
    /// </summary>
    private void OnScoresTab1(GameScreen sender, object input, int playerIndex)
    {
        selectedTable = 0;
    }

    private void OnScoresTab2(GameScreen sender, object input, int playerIndex)
    {
        selectedTable = 1;
    }

    private void OnScoresTab3(GameScreen sender, object input, int playerIndex)
    {
        selectedTable = 2;
    }

    private void OnScoresTab4(GameScreen sender, object input, int playerIndex)
    {
        selectedTable = 3;
    }

    private void OnOptionsPressed(GameScreen sender, object input, int playerIndex)
    {
        InputAction action = (InputAction)input;
        if (action == InputAction.Fire || action == InputAction.MouseLeft)
        {
            SoundPlayer.Play(SfxType.MenuSelect);
            // Deactivates the main buttons before ShowOptions adds the options controls and
            // reloads their values from saved data.
            ShowMainMenu(false);
            ShowOptions(true);
        }
    }

    private void OnNewGamePressed(GameScreen sender, object input, int playerIndex)
    {
        InputAction action = (InputAction)input;
        if (action == InputAction.Fire || action == InputAction.MouseLeft)
        {
            SoundPlayer.Play(SfxType.MenuSelect);
            ShowMainMenu(false);
            // The second argument of ShowLevelSelect is not read by it.
            ShowLevelSelect(true, false);
        }
    }

    private void OnLoadGamePressed(GameScreen sender, object input, int playerIndex)
    {
        InputAction action = (InputAction)input;
        if (action == InputAction.Fire || action == InputAction.MouseLeft)
        {
            SoundPlayer.Play(SfxType.MenuSelect);
            ShowMainMenu(false);
            ShowLoadGame(true);
        }
    }

    /// <summary>
    /// Reloads from the storage container only when saveEntries is null; otherwise it keeps the
    /// list Initialize read. It then switches the view to LoadGame.
    /// </summary>
    private void ShowLoadGame(bool show)
    {
        if (saveEntries == null)
        {
            LoadSavesFromContainer();
        }
        state = ScreenState.LoadGame;
    }

    /// <summary>
    /// Showing adds the four level buttons, clears their highlights and focuses the first. Hiding
    /// only deactivates the active controls.
    /// </summary>
    private void ShowLevelSelect(bool show, bool unused)
    {
        if (show)
        {
            choosingDifficulty = false;
            state = ScreenState.LevelSelect;
            for (int i = 0; i < levelButtons.Length; i++)
            {
                game.GetScreens().GetControls().AddFirst(levelButtons[i]);
            }
            levelButtons[3].SetHighlighted(false);
            levelButtons[2].SetHighlighted(false);
            levelButtons[1].SetHighlighted(false);
            levelButtons[0].SetHighlighted(false);
            game.GetScreens().Focus(levelButtons[0]);
            return;
        }
        game.GetScreens().Deactivate();
    }

    /// <summary>
    /// Deactivates the level buttons, adds the three difficulty buttons, and resets their highlight
    /// and fade progress to 0. Normal is focused as the default choice.
    /// </summary>
    private void ShowDifficultySelect()
    {
        game.GetScreens().Deactivate();
        game.GetScreens().GetControls().AddFirst(easyButton);
        game.GetScreens().GetControls().AddFirst(normalButton);
        game.GetScreens().GetControls().AddFirst(hardButton);
        hardButton.SetHighlighted(false);
        normalButton.SetHighlighted(false);
        easyButton.SetHighlighted(false);
        hardButton.GetFadeState().SetProgress(0f);
        normalButton.GetFadeState().SetProgress(0f);
        easyButton.GetFadeState().SetProgress(0f);
        game.GetScreens().Focus(normalButton);
    }

    /// <summary>
    /// Adds every options control, then copies the saved values into them while updatingOptions
    /// blocks the resolution handlers. The slider value is 1 - step / 10, so saved step 3 shows as
    /// 0.7.
    /// </summary>
    private void ShowOptions(bool show)
    {
        if (show)
        {
            updatingOptions = true;
            game.GetScreens().GetControls().AddFirst(audioToggle);
            game.GetScreens().GetControls().AddFirst(musicSlider);
            game.GetScreens().GetControls().AddFirst(soundSlider);
            game.GetScreens().GetControls().AddFirst(fullScreenToggle);
            game.GetScreens().GetControls().AddFirst(resolutionSlider);
            game.GetScreens().GetControls().AddFirst(hintsToggle);
            game.GetScreens().GetControls().AddFirst(crosshairCursorToggle);
            game.GetScreens().GetControls().AddFirst(lineCursorToggle);
            game.GetScreens().GetControls().AddFirst(directionCursorToggle);
            game.GetScreens().GetControls().AddFirst(nameBox);
            game.GetScreens().GetControls().AddFirst(optionsAcceptButton);
            game.GetScreens().GetControls().AddFirst(optionsCancelButton);
            musicSlider.SetValue(SaveStorage.Data.MusicVolume);
            soundSlider.SetValue(SaveStorage.Data.SfxVolume);
            // Volume sliders follow the audio toggle, which is not reloaded here and keeps its
            // last state.
            bool audioOn = audioToggle.IsChecked();
            musicSlider.SetEnabled(audioOn);
            soundSlider.SetEnabled(audioOn);
            fullScreenToggle.SetChecked(SaveStorage.Data.FullScreen);
            resolutionSlider.SetValue(1f - SaveStorage.Data.ResolutionStep / 10f);
            resolutionSlider.SetEnabled(!fullScreenToggle.IsChecked());
            nameBox.SetText(SaveStorage.Data.GetPlayerName());
            hintsToggle.SetChecked(SaveStorage.Data.HintsEnabled);
            SetCursorKind(SaveStorage.Data.Cursor);
            // The no-audio override comes after the saved values are applied, so it wins over a
            // saved AudioEnabled of true.
            if (!SoundPlayer.IsAvailable)
            {
                audioToggle.SetEnabled(false);
                audioToggle.SetChecked(false);
                soundSlider.SetEnabled(false);
                musicSlider.SetEnabled(false);
            }
            state = ScreenState.Options;
            // Accept starts focused and highlighted, so confirming straight away keeps the current
            // settings.
            game.GetScreens().Focus(optionsAcceptButton);
            optionsAcceptButton.SetHighlighted(true);
            optionsCancelButton.SetHighlighted(false);
            updatingOptions = false;
            return;
        }
        // Hiding only deactivates; callers then call ShowMainMenu(true) to put the main buttons
        // back.
        game.GetScreens().Deactivate();
    }

    /// <summary>
    /// Showing resets choosingDifficulty and the state, adds the seven main buttons, clears their
    /// highlights and focuses Play. Callers that return from a sub-view then focus the button that
    /// opened it.
    /// </summary>
    private void ShowMainMenu(bool show)
    {
        if (show)
        {
            choosingDifficulty = false;
            state = ScreenState.MainMenu;
            game.GetScreens().GetControls().AddFirst(playButton);
            game.GetScreens().GetControls().AddFirst(loadButton);
            game.GetScreens().GetControls().AddFirst(helpButton);
            game.GetScreens().GetControls().AddFirst(highScoresButton);
            game.GetScreens().GetControls().AddFirst(creditsButton);
            game.GetScreens().GetControls().AddFirst(optionsButton);
            game.GetScreens().GetControls().AddFirst(exitButton);
            exitButton.SetHighlighted(false);
            optionsButton.SetHighlighted(false);
            creditsButton.SetHighlighted(false);
            highScoresButton.SetHighlighted(false);
            helpButton.SetHighlighted(false);
            playButton.SetHighlighted(false);
            loadButton.SetHighlighted(false);
            game.GetScreens().Focus(playButton);
            return;
        }
        game.GetScreens().Deactivate();
    }

    /// <summary>
    /// Runs on every focus change in the shared control collection and moves the cursor for the
    /// current view. During high scores and credits `state` is still MainMenu, so the tabs use the
    /// first branch.
    /// </summary>
    private void OnFocusChanged(object sender, object input, int playerIndex)
    {
        if (state == ScreenState.MainMenu)
        {
            // In the main menu state the sender is cast to UIButton. Buttons with empty text, such
            // as the level buttons, are skipped so the cursor stays put.
            UIButton button = (UIButton)sender;
            if (button.Text.Equals(string.Empty))
            {
                return;
            }
            // The cursor sits 64 px left of the button's text and 10 px lower.
            cursorPos.X = button.TextPos.X - 64f;
            cursorPos.Y = button.TextPos.Y + 10f;
            SoundPlayer.Play(SfxType.MenuMove, 0.2f);
            return;
        }
        if (state == ScreenState.Options)
        {
            cursorPos.X = ((GameScreen)sender).GetPosition().X - 64;
            cursorPos.Y = ((GameScreen)sender).GetPosition().Y;
            SoundPlayer.Play(SfxType.MenuMove, 0.2f);
            return;
        }
        if (state == ScreenState.LevelSelect)
        {
            if (choosingDifficulty)
            {
                // GetType().Equals matches UIButton exactly; a subclass of UIButton would not
                // count here.
                if (sender.GetType().Equals(typeof(UIButton)))
                {
                    levelCursorPos = game.GetScreens().GetFocused().GetPositionVector();
                }
            }
            else if (sender.GetType().Equals(typeof(UIButton)))
            {
                // The focused level button's tag gives the level index, and the cursor snaps to
                // that button's top-left corner.
                selectedLevel = (int)game.GetScreens().GetFocused().GetTag();
                levelCursorPos.X = levelButtons[selectedLevel].GetPosition().X;
                levelCursorPos.Y = levelButtons[selectedLevel].GetPosition().Y;
            }
            else
            {
                // Other control types get the cursor at 12 px left of and 15 px above their
                // position.
                levelCursorPos.X = ((GameScreen)sender).GetPosition().X - 12;
                levelCursorPos.Y = ((GameScreen)sender).GetPosition().Y - 15;
            }
            SoundPlayer.Play(SfxType.MenuMove);
        }
    }

    private void OnHelpPressed(GameScreen sender, object input, int playerIndex)
    {
        InputAction action = (InputAction)input;
        if (action == InputAction.Fire || action == InputAction.MouseLeft)
        {
            ShowMainMenu(false);
            // Help always opens on the first page; OnKeyUp advances through pages 0 to 6.
            helpPage = 0;
            state = ScreenState.Help;
        }
    }

    private void OnExitPressed(GameScreen sender, object input, int playerIndex)
    {
        InputAction action = (InputAction)input;
        if (action == InputAction.Fire || action == InputAction.MouseLeft)
        {
            SoundPlayer.Play(SfxType.MenuSelect);
            game.Exit();
        }
    }

    /// <summary>
    /// Clears every control before switching scenes. The new level takes chosenDifficulty and
    /// selectedLevel cast to AreaType, and the scene is switched only if the TeamSelectScene
    /// reports it loaded.
    /// </summary>
    private void StartNewGame()
    {
        game.GetScreens().Deactivate();
        game.GetScreens().GetControls().Clear();
        TeamSelectScene teamSelect = new TeamSelectScene(game, LevelFactory.CreateLevel(chosenDifficulty, (AreaType)selectedLevel, game.GraphicsDevice, game.Content), controllerIndex);
        teamSelect.Load();
        if (teamSelect != null && teamSelect.IsSceneLoaded())
        {
            game.SetScene(teamSelect);
        }
        Thread.Sleep(20);
    }

    /// <summary>
    /// Builds an InGameScene from the staged team, level and slot plus the selected entry's file
    /// name. The scene is switched only when the level loads and the constructor finished;
    /// otherwise an error sound plays.
    /// </summary>
    private void LoadSavedGame()
    {
        game.GetScreens().Deactivate();
        game.GetScreens().GetControls().Clear();
        // Callers check that selectedSave is not -1 before calling this.
        SaveEntry entry = saveEntries[selectedSave];
        try
        {
            inGameScene = new InGameScene(game, loadTeam, loadLevel, entry.fileName, loadSlot);
            if (inGameScene.CannotLoadLevel)
            {
                SoundPlayer.Play(SfxType.Error, 0.3f);
            }
            else
            {
                if (inGameScene != null && inGameScene.IsFinishedConstructor)
                {
                    SoundPlayer.Play(SfxType.LevelStart);
                    game.SetScene(inGameScene);
                }
                Thread.Sleep(20);
            }
        }
        catch
        {
            SoundPlayer.Play(SfxType.Error, 0.3f);
        }
    }

    /// <summary>
    /// Draws in layers: background, charge icon and scrolling enemies, then fog and the view's
    /// panels, then the logo particles, then the controls. After that come the view overlays, the
    /// delete message, and finally the high-score tabs with their small cursor.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
        // ElapsedGameTime.Milliseconds is only the millisecond part of the TimeSpan (0 to 999), so
        // a 1.2 s frame counts as 0.2 s.
        float elapsed = gameTime.ElapsedGameTime.Milliseconds / 1000f;
        SpriteBatch batch = game.GetBatch();
        game.GraphicsDevice.Clear(Palette.Background);
        batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
        batch.Draw(backgroundTexture, backgroundDestRect, backgroundSourceRect, Palette.Plain);
        chargeAnimTime += elapsed * 6f;
        // For example, after 2.5 s chargeAnimTime is 15, and 15 % 6 selects frame 3.
        Texture2D chargeIcon = GameAssets.ChargeIcons[(int)chargeAnimTime % 6];
        destRect = new Rectangle(150, 260, chargeIcon.Width, chargeIcon.Height);
        batch.Draw(chargeIcon, destRect, null, Palette.Plain);
        DrawScrollingEnemies(elapsed);
        batch.End();
        batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
        // Fog scrolls downward and wraps. With fogOffset 0.25 and a 720 px area, the top 75% of
        // the texture is drawn at Y 180 with height 540.
        destRect.X = fogArea.X;
        destRect.Width = fogArea.Width;
        destRect.Y = (int)(fogOffset * fogArea.Height);
        destRect.Height = fogArea.Height - destRect.Y;
        sourceRect.X = sourceRect.Y = 0;
        sourceRect.Width = destRect.Width;
        sourceRect.Height = (int)(fogTexture.Height * (1f - fogOffset));
        batch.Draw(fogTexture, destRect, sourceRect, Palette.Plain);
        // The wrap pass fills the gap above with the rest of the texture. In the same example, the
        // bottom 25% is drawn into Y 0 to 180.
        if (destRect.Y > 0)
        {
            destRect.Y = 0;
            destRect.Height = fogArea.Height - destRect.Height;
            sourceRect.Y = sourceRect.Height;
            sourceRect.Height = fogTexture.Height - sourceRect.Height;
            batch.Draw(fogTexture, destRect, sourceRect, Palette.Plain);
        }
        // The title and the main panel only show on the plain main menu, not while high scores or
        // credits cover it.
        if (state == ScreenState.MainMenu && !showingHighScores && !showingCredits)
        {
            titleDestRect.X = 100;
            titleDestRect.Y = 70;
            batch.Draw(titleTexture, titleDestRect, titleSourceRect, Palette.Plain);
        }
        if (state == ScreenState.MainMenu && !showingHighScores && !showingCredits)
        {
            // The panel is a 440 px centre piece flanked by 68 px side strips; the right strip is
            // the left texture flipped horizontally.
            destRect = new Rectangle(435, 150, 440, 481);
            batch.Draw(panelCenterTexture, destRect, Palette.Panel);
            destRect = new Rectangle(368, 149, 68, 482);
            batch.Draw(panelSideTexture, destRect, Palette.Panel);
            destRect = new Rectangle(850, 149, 68, 482);
            batch.Draw(panelSideTexture, destRect, null, Palette.Panel, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        }
        else if (state == ScreenState.Options)
        {
            destRect = new Rectangle(435, 150, 440, 481);
            batch.Draw(panelCenterTexture, destRect, Palette.Panel);
            destRect = new Rectangle(368, 149, 68, 482);
            batch.Draw(panelSideTexture, destRect, Palette.Panel);
            destRect = new Rectangle(850, 149, 68, 482);
            batch.Draw(panelSideTexture, destRect, null, Palette.Panel, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
            textPos = new Vector2(435f, 470f);
            batch.DrawString(game.BodyFont, LocalizedText.Get(184343306), textPos, Color.White);
        }
        else if (state == ScreenState.LevelSelect)
        {
            // While the difficulty dialog is up, the level map is tinted gray and a smaller
            // three-piece panel is drawn around the difficulty buttons, 31 to 32 px above the easy
            // button.
            if (!choosingDifficulty)
            {
                batch.Draw(levelSelectBackground, levelSelectRect, ColorScheme.Muted);
            }
            else
            {
                batch.Draw(levelSelectBackground, levelSelectRect, Color.Gray);
                destRect = new Rectangle(470, easyButton.GetPosition().Y - 31, 320, 221);
                batch.Draw(panelCenterTexture, destRect, Palette.Panel);
                destRect = new Rectangle(405, easyButton.GetPosition().Y - 32, 68, 222);
                batch.Draw(panelSideTexture, destRect, Palette.Panel);
                destRect = new Rectangle(790, easyButton.GetPosition().Y - 32, 68, 222);
                batch.Draw(panelSideTexture, destRect, null, Palette.Panel, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
            }
        }
        batch.End();
        logoEmitter.Draw(elapsed, batch);
        batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
        batch.End();
        batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
        if (state == ScreenState.MainMenu && !showingCredits && !showingHighScores)
        {
            textPos.X = playButton.GetPosition().X + 50;
            textPos.Y = playButton.GetPosition().Y + 60;
            batch.DrawString(game.BodyFont, LocalizedText.Get(184343324), textPos, Color.LightSalmon);
        }
        batch.End();
        // While high scores show, controls are drawn later, after the table, so the tabs appear
        // above it.
        if (!showingHighScores)
        {
            game.GetScreens().DrawScreens(gameTime);
        }
        batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
        if (state == ScreenState.MainMenu && !showingHighScores && !showingCredits)
        {
            // Main menu cursor plus two control hints at fixed positions near the bottom.
            batch.Draw(cursorEntity.Sprite.Texture, cursorPos, cursorEntity.GetCurrentSpriteRect(), ColorScheme.Text);
            game.DrawLabel(LocalizedText.Get(184343527), GameAssets.TileOverlays[5], GameAssets.MenuIcons[3], GameAssets.MenuIcons[4], 390, 630, Palette.Label);
            game.DrawLabel(LocalizedText.Get(184343498), GameAssets.MenuIcons[0], GameAssets.TileOverlays[20], null, 660, 630, Palette.Label);
        }
        else if (state == ScreenState.Options)
        {
            // The options view spins two copies of the glow sprite, a shadow 4 px down-right and a
            // tinted one on top, both turning at the slow rate.
            slowRotation += 1f * elapsed;
            fastRotation += 2f * elapsed;
            sourceRect = new Rectangle(0, 0, 256, 256);
            destRect = new Rectangle(optionsPanelRect.X + 134, optionsPanelRect.Y + 94, 64, 64);
            batch.Draw(GameAssets.ButtonHover, destRect, sourceRect, Palette.GlowShadow, slowRotation, spinOrigin, SpriteEffects.None, 0f);
            destRect.X = optionsPanelRect.X + 130;
            destRect.Y = optionsPanelRect.Y + 90;
            batch.Draw(GameAssets.ButtonHover, destRect, sourceRect, Palette.Selection, slowRotation, spinOrigin, SpriteEffects.None, 0f);
            batch.Draw(cursorEntity.Sprite.Texture, cursorPos, cursorEntity.GetCurrentSpriteRect(), ColorScheme.Text);
            textPos.X = optionsPanelRect.X + 230;
            textPos.Y = optionsPanelRect.Y - 25;
            batch.DrawString(game.TitleFont, LocalizedText.Get(184342622), textPos, ColorScheme.Text);
            game.DrawLabel(LocalizedText.Get(184343527), GameAssets.TileOverlays[5], GameAssets.MenuIcons[3], GameAssets.MenuIcons[4], 390, 630, Palette.Label);
            game.DrawLabel(LocalizedText.Get(184343498), GameAssets.MenuIcons[0], GameAssets.TileOverlays[20], null, 660, 630, Palette.Label);
            textPos.X += 10f;
            textPos.Y += 50f;
            batch.DrawString(game.SmallFont, MainGame.VersionString, textPos, ColorScheme.Text);
        }
        else if (state == ScreenState.LoadGame)
        {
            // Flicker takes a random step of at most ±0.002 per frame and is clamped to [0, 0.1].
            flicker = MathHelper.Clamp(flicker + GameUtilities.RandomFloat(-0.002f, 0.002f), 0f, 0.1f);
            DrawLoadGame(elapsed);
        }
        else if (state == ScreenState.Help)
        {
            DrawHelp(elapsed);
        }
        else if (state == ScreenState.LevelSelect)
        {
            // Lock icons cover each locked level button, 20 px in and 5 px down, only while the
            // difficulty dialog is closed.
            if (SaveStorage.Data.Level3Locked && !choosingDifficulty)
            {
                destRect = new Rectangle(levelButtons[2].GetPosition().X + 20, levelButtons[2].GetPosition().Y + 5, 95, 75);
                batch.Draw(lockTexture, destRect, ColorScheme.Text);
            }
            if (SaveStorage.Data.Level2Locked && !choosingDifficulty)
            {
                destRect = new Rectangle(levelButtons[1].GetPosition().X + 20, levelButtons[1].GetPosition().Y + 5, 95, 75);
                batch.Draw(lockTexture, destRect, ColorScheme.Text);
            }
            if (SaveStorage.Data.Level4Locked && !choosingDifficulty)
            {
                destRect = new Rectangle(levelButtons[3].GetPosition().X + 20, levelButtons[3].GetPosition().Y + 5, 95, 75);
                batch.Draw(lockTexture, destRect, ColorScheme.Text);
            }
            // Guards the cursor draw; selectedLevel is normally 0 to 3.
            if (selectedLevel < 4)
            {
                textPos.X = levelCursorPos.X - 50f;
                textPos.Y = levelCursorPos.Y + 15f;
                batch.Draw(cursorEntity.Sprite.Texture, textPos, cursorEntity.GetCurrentSpriteRect(), ColorScheme.Text);
            }
            // The title, underline and hint labels change between level choice and difficulty
            // choice; the third hint label changes its text.
            if (!choosingDifficulty)
            {
                textPos.X = levelSelectRect.X + 380;
                textPos.Y = levelSelectRect.Y - 44;
                batch.DrawString(game.TitleFont, LocalizedText.Get(184343518), textPos, ColorScheme.Text);
                destRect = new Rectangle((int)textPos.X - 100, (int)textPos.Y + 40, 590, 40);
                batch.Draw(underlineTexture, destRect, Color.White);
                game.DrawLabel(LocalizedText.Get(184325344), GameAssets.TileOverlays[8], GameAssets.TileOverlays[9], backKeyTexture, 250, 600, Palette.Label);
                game.DrawLabel(LocalizedText.Get(184325360), GameAssets.MenuIcons[0], GameAssets.TileOverlays[20], null, 490, 600, Palette.Label);
                game.DrawLabel(LocalizedText.Get(184334361), GameAssets.TileOverlays[5], GameAssets.MenuIcons[3], GameAssets.MenuIcons[4], 790, 600, Palette.Label);
            }
            else
            {
                textPos.X = levelSelectRect.X + 280;
                textPos.Y = 200f;
                batch.DrawString(game.TitleFont, LocalizedText.Get(184343456), textPos, ColorScheme.Text);
                destRect = new Rectangle((int)textPos.X - 80, (int)textPos.Y + 40, 700, 40);
                batch.Draw(underlineTexture, destRect, Color.White);
                game.DrawLabel(LocalizedText.Get(184325344), GameAssets.TileOverlays[8], GameAssets.TileOverlays[9], backKeyTexture, 250, 600, Palette.Label);
                game.DrawLabel(LocalizedText.Get(184325360), GameAssets.MenuIcons[0], GameAssets.TileOverlays[20], null, 490, 600, Palette.Label);
                game.DrawLabel(LocalizedText.Get(184325319), GameAssets.TileOverlays[5], GameAssets.MenuIcons[3], GameAssets.MenuIcons[4], 790, 600, Palette.Label);
            }
        }
        if (showingHighScores)
        {
            flicker = MathHelper.Clamp(flicker + GameUtilities.RandomFloat(-0.002f, 0.002f), 0f, 0.1f);
            DrawHighScores(gameTime);
        }
        else if (showingCredits)
        {
            flicker = MathHelper.Clamp(flicker + GameUtilities.RandomFloat(-0.002f, 0.002f), 0f, 0.1f);
            DrawCredits(elapsed);
        }
        // The delete message drifts up and to the right by 70 px per second while fading. One
        // second in (time left 3) it is at (570, 430) with alpha 0.75.
        if (deleteMessageTime > 0f)
        {
            textPos.X = 500f + (4f - deleteMessageTime) * 70f;
            textPos.Y = 500f - (4f - deleteMessageTime) * 70f;
            float alpha = deleteMessageTime / 4f;
            if (deleteFailed)
            {
                batch.DrawString(game.BodyFont, deleteFailedText, textPos, new Color(255, 77, 22, (int)(255f * alpha)));
            }
            else
            {
                batch.DrawString(game.BodyFont, deleteDoneText, textPos, new Color(66, 255, 66, (int)(255f * alpha)));
            }
            // Counts down here in Draw, so the message lasts about four seconds of drawn frames.
            deleteMessageTime -= elapsed;
        }
        // A fixed box over the hint position appears on the main menu state, which also holds
        // during high scores and credits.
        if (state == ScreenState.MainMenu)
        {
            destRect = new Rectangle((int)hintPos.X, (int)hintPos.Y - 50, 250, 70);
            batch.Draw(GameAssets.SpareTexture, destRect, ColorScheme.Text);
        }
        batch.End();
        // High-score tabs are drawn after the table. The cursor follows the focused tab, shifted
        // 36 px right and 20 px up, at 0.6 scale and rotated 0.5 radians.
        if (showingHighScores)
        {
            game.GetScreens().DrawScreens(gameTime);
            textPos = cursorPos;
            textPos.X += 36f;
            textPos.Y -= 20f;
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            batch.Draw(cursorEntity.Sprite.Texture, textPos, cursorEntity.GetCurrentSpriteRect(), ColorScheme.Text, 0.5f, Vector2.Zero, 0.6f, SpriteEffects.None, 0f);
            batch.End();
        }
    }

    /// <summary>
    /// Draws the shared panel and title, then the current help page 0 to 6; a helpPage outside that
    /// range shows only the panel and labels.
    /// </summary>
    private void DrawHelp(float elapsed)
    {
        SpriteBatch batch = game.GetBatch();
        textPos = new Vector2(550f, 10f);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184343432), textPos, ColorScheme.Text);
        destRect = new Rectangle((int)textPos.X - 200, (int)textPos.Y + 30, 590, 40);
        batch.Draw(underlineTexture, destRect, Color.White);
        destRect = new Rectangle(198, 70, 880, 510);
        batch.Draw(panelCenterTexture, destRect, Palette.HelpPanel);
        destRect = new Rectangle(130, 68, 68, 511);
        batch.Draw(panelSideTexture, destRect, Palette.HelpPanel);
        destRect = new Rectangle(1078, 68, 68, 511);
        batch.Draw(panelSideTexture, destRect, null, Palette.HelpPanel, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        switch (helpPage)
        {
            case 0:
                textPos = new Vector2(430f, 100f);
                batch.DrawString(game.BodyFont, LocalizedText.Get(184343450), textPos, ColorScheme.Text);
                destRect = new Rectangle(180, 150, 350, 350);
                batch.Draw(helpPictureA, destRect, ColorScheme.Text);
                textPos = new Vector2(560f, 150f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343160), textPos, ColorScheme.Text);
                textPos = new Vector2(560f, 170f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343126), textPos, ColorScheme.Text);
                textPos = new Vector2(560f, 200f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343079), textPos, ColorScheme.Text);
                textPos = new Vector2(560f, 220f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343061), textPos, ColorScheme.Text);
                textPos = new Vector2(560f, 260f);
                batch.DrawString(game.BodyFont, LocalizedText.Get(184343271), textPos, ColorScheme.Warning);
                textPos = new Vector2(560f, 310f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343258), textPos, ColorScheme.Positive);
                textPos = new Vector2(560f, 330f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343230), textPos, ColorScheme.Positive);
                textPos = new Vector2(560f, 360f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343197), textPos, Color.LightSeaGreen);
                textPos = new Vector2(560f, 380f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343887), textPos, Color.LightSeaGreen);
                textPos = new Vector2(560f, 410f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343844), textPos, Color.LightSkyBlue);
                textPos = new Vector2(560f, 430f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343829), textPos, Color.LightSkyBlue);
                break;
            case 1:
                textPos = new Vector2(410f, 100f);
                batch.DrawString(game.BodyFont, LocalizedText.Get(184344013), textPos, ColorScheme.Text);
                destRect = new Rectangle(180, 150, 350, 350);
                batch.Draw(helpPictureB, destRect, ColorScheme.Text);
                textPos = new Vector2(560f, 150f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343981), textPos, ColorScheme.Text);
                textPos = new Vector2(560f, 180f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343952), textPos, ColorScheme.Text);
                textPos = new Vector2(560f, 210f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343619), textPos, ColorScheme.Text);
                textPos = new Vector2(560f, 260f);
                batch.DrawString(game.BodyFont, LocalizedText.Get(184343609), textPos, ColorScheme.Warning);
                textPos = new Vector2(560f, 300f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343577), textPos, Color.Pink);
                textPos = new Vector2(560f, 330f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343800), textPos, Color.LightSkyBlue);
                textPos = new Vector2(560f, 360f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343746), textPos, ColorScheme.Positive);
                textPos = new Vector2(560f, 390f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184343732), textPos, Color.PeachPuff);
                textPos = new Vector2(560f, 440f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184344423), textPos, Color.Gold);
                textPos = new Vector2(560f, 410f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184344363), textPos, Color.PeachPuff);
                break;
            case 2:
                textPos = new Vector2(500f, 100f);
                batch.DrawString(game.BodyFont, LocalizedText.Get(184344334), textPos, ColorScheme.Text);
                // One row per gun type, 26 px apart from Y 150: icon at X 210, name at 360 and
                // help text at 540.
                for (int i = 0; i < GameAssets.GunTypes.Count; i++)
                {
                    textPos = new Vector2(360f, 150 + i * 26);
                    batch.DrawString(game.ErrorFont, GameAssets.GunTypes[i].DisplayName, textPos, ColorScheme.Text);
                    destRect = new Rectangle(210, 150 + i * 26, 100, 22);
                    batch.Draw(GameAssets.GunTypes[i].IconSprite, destRect, ColorScheme.Text);
                    textPos = new Vector2(540f, 150 + i * 26);
                    batch.DrawString(game.ErrorFont, GameAssets.GunTypes[i].DisplayHelp, textPos, ColorScheme.Muted);
                }
                // The power-up heading goes 30 px below the last gun row; with no gun types it
                // goes 30 px below the page title.
                textPos.X = 460f;
                textPos.Y += 30f;
                batch.DrawString(game.BodyFont, LocalizedText.Get(184344342), textPos, ColorScheme.Text);
                textPos.Y += 30f;
                int row = 0;
                int column = 0;
                // Power-ups fill columns of four, each column 450 px wide. The fifth power-up
                // starts column 1 at row 0, so its name goes to (690, 430).
                for (int i = 0; i < GameAssets.ItemTypes.Count; i++)
                {
                    if (GameAssets.ItemTypes[i].IsPowerUp)
                    {
                        textPos = new Vector2(240 + column * 450, 430 + row * 26);
                        batch.DrawString(game.ErrorFont, GameAssets.ItemTypes[i].Name, textPos, ColorScheme.Text);
                        destRect = new Rectangle(210 + column * 450, 430 + row * 26, 25, 25);
                        batch.Draw(GameAssets.ItemTypes[i].Sprite, destRect, ColorScheme.Text);
                        row++;
                        if (row == 4)
                        {
                            row = 0;
                            column++;
                        }
                    }
                }
                break;
            case 3:
                textPos = new Vector2(520f, 100f);
                batch.DrawString(game.BodyFont, LocalizedText.Get(184344563), textPos, ColorScheme.Text);
                textPos = new Vector2(200f, 180f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184344519), textPos, ColorScheme.Text);
                destRect = new Rectangle(460, 150, 80, 80);
                // Each row of enemy pictures uses the first frame of a fixed enemy type's run-down
                // animation, scaled to the size given here.
                batch.Draw(GameAssets.EnemyTypesById[0].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(540, 150, 80, 80);
                batch.Draw(GameAssets.EnemyTypesById[1].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(620, 150, 80, 80);
                batch.Draw(GameAssets.EnemyTypesById[2].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(700, 150, 80, 80);
                batch.Draw(GameAssets.EnemyTypesById[3].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(780, 150, 80, 80);
                batch.Draw(GameAssets.EnemyTypesById[17].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(860, 150, 80, 80);
                batch.Draw(GameAssets.EnemyTypesById[18].SpriteRunDown0[0], destRect, ColorScheme.Text);
                textPos = new Vector2(200f, 250f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184331802), textPos, ColorScheme.Text);
                destRect = new Rectangle(460, 245, 40, 40);
                batch.Draw(GameAssets.EnemyTypesById[4].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(540, 245, 40, 40);
                batch.Draw(GameAssets.EnemyTypesById[6].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(620, 245, 40, 40);
                batch.Draw(GameAssets.EnemyTypesById[9].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(700, 245, 40, 40);
                batch.Draw(GameAssets.EnemyTypesById[10].SpriteRunDown0[0], destRect, ColorScheme.Text);
                textPos = new Vector2(200f, 340f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184344494), textPos, ColorScheme.Text);
                destRect = new Rectangle(460, 300, 120, 120);
                batch.Draw(GameAssets.EnemyTypesById[7].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(570, 300, 120, 120);
                batch.Draw(GameAssets.EnemyTypesById[8].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(680, 305, 90, 90);
                batch.Draw(GameAssets.EnemyTypesById[11].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(780, 300, 110, 110);
                batch.Draw(GameAssets.EnemyTypesById[12].SpriteRunDown0[0], destRect, ColorScheme.Text);
                textPos = new Vector2(200f, 450f);
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184344498), textPos, ColorScheme.Text);
                destRect = new Rectangle(460, 430, 90, 90);
                batch.Draw(GameAssets.EnemyTypesById[108].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(570, 430, 70, 70);
                batch.Draw(GameAssets.EnemyTypesById[200].SpriteRunDown0[0], destRect, ColorScheme.Text);
                destRect = new Rectangle(680, 435, 90, 90);
                batch.Draw(GameAssets.EnemyTypesById[106].SpriteRunDown0[0], destRect, ColorScheme.Text);
                textPos.X = 900f;
                batch.DrawString(game.ErrorFont, LocalizedText.Get(184344472), textPos, ColorScheme.Text);
                break;
            case 4:
                textPos = new Vector2(400f, 100f);
                batch.DrawString(game.BodyFont, LocalizedText.Get(184344160), textPos, ColorScheme.Text);
                destRect = new Rectangle(200, 150, 400, 400);
                batch.Draw(helpImage1, destRect, ColorScheme.Text);
                destRect = new Rectangle(650, 150, 400, 400);
                batch.Draw(helpImage3, destRect, ColorScheme.Text);
                break;
            case 5:
                textPos = new Vector2(440f, 100f);
                batch.DrawString(game.BodyFont, LocalizedText.Get(184344142), textPos, ColorScheme.Text);
                destRect = new Rectangle(200, 150, 400, 400);
                batch.Draw(helpImage1, destRect, ColorScheme.Text);
                destRect = new Rectangle(650, 150, 400, 400);
                batch.Draw(helpImage4, destRect, ColorScheme.Text);
                break;
            case 6:
                textPos = new Vector2(440f, 100f);
                batch.DrawString(game.BodyFont, LocalizedText.Get(184344106), textPos, ColorScheme.Text);
                // Characters 0 to 4 go in the left column and the rest in the right, re-indexed
                // from 0 with i - 5, in rows 75 px apart from Y 150.
                for (int i = 0; i < GameAssets.CharacterTypes.Count; i++)
                {
                    if (i < 5)
                    {
                        destRect = new Rectangle(210, 150 + i * 75, 70, 70);
                        batch.Draw(GameAssets.CharacterTypes[i].SpriteFacePix, destRect, ColorScheme.Text);
                        textPos = new Vector2(290f, 150 + i * 75);
                        batch.DrawString(game.BodyFont, GameAssets.CharacterTypes[i].Name, textPos, Palette.Plain);
                        textPos = new Vector2(290f, 180 + i * 75);
                        batch.DrawString(game.ErrorFont, GameAssets.CharacterTypes[i].Description, textPos, Palette.Plain);
                    }
                    else
                    {
                        destRect = new Rectangle(650, 150 + (i - 5) * 75, 70, 70);
                        batch.Draw(GameAssets.CharacterTypes[i].SpriteFacePix, destRect, ColorScheme.Text);
                        textPos = new Vector2(735f, 150 + (i - 5) * 75);
                        batch.DrawString(game.BodyFont, GameAssets.CharacterTypes[i].Name, textPos, Palette.Plain);
                        textPos = new Vector2(735f, 180 + (i - 5) * 75);
                        batch.DrawString(game.ErrorFont, GameAssets.CharacterTypes[i].Description, textPos, Palette.Plain);
                    }
                }
                break;
        }
        game.DrawLabel(LocalizedText.Get(184325344), GameAssets.TileOverlays[9], GameAssets.TileOverlays[8], backKeyTexture, 350, 600, Palette.Label);
        game.DrawLabel(LocalizedText.Get(184344114), GameAssets.TileOverlays[10], GameAssets.TileOverlays[5], nextKeyTexture, 710, 600, Palette.Label);
    }

    /// <summary>
    /// Draws the shared panel, then either one numbered table (selectedTable 0 to 3) with eight
    /// ranked rows, or the four-slot summary (selectedTable 4). Tab controls are drawn later by
    /// Draw.
    /// </summary>
    private void DrawHighScores(GameTime gameTime)
    {
        SpriteBatch batch = game.GetBatch();
        destRect = new Rectangle(190, 151, 900, 449);
        batch.Draw(panelCenterTexture, destRect, Palette.Panel);
        destRect = new Rectangle(130, 150, 68, 449);
        batch.Draw(panelSideTexture, destRect, Palette.Panel);
        destRect = new Rectangle(1070, 150, 68, 449);
        batch.Draw(panelSideTexture, destRect, null, Palette.Panel, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        if (selectedTable != 4)
        {
            // Centres a 1000-wide by 400-high table area. For 1280x720, left is 190 and top is
            // 210.
            int left = (game.GetTargetWidth() - 1000) / 2 + 50;
            int top = (game.GetTargetHeight() - 400) / 2 + 50;
            textPos.X = (game.GetTargetWidth() - highScoresTitleSize.X) / 2f;
            textPos.Y = top;
            DrawBar(left, (int)textPos.Y, 895, 40);
            headerPos = textPos;
            headerPos.X -= 90f;
            headerPos.Y -= 4f;
            // The header text joins two localized parts around the one-based table number.
            batch.DrawString(game.BodyFont, LocalizedText.Get(184344067) + (selectedTable + 1) + LocalizedText.Get(184344300), headerPos, Color.White);
            int rowY = top + 25;
            DrawHighScoreHeader(left, rowY);
            // Eight rows from top + 53, 28 px apart, each taking its name, date, waves, kills,
            // deaths and points from the same [table, rank] cell.
            rowY = top + 53;
            for (int rank = 0; rank < 8; rank++)
            {
                DrawHighScoreRowBackground(left, rowY, rank);
                DrawHighScoreRow(left, rowY, rank, SaveStorage.Data.HighScoreNames[selectedTable, rank], SaveStorage.Data.HighScoreDates[selectedTable, rank], SaveStorage.Data.HighScoreWaves[selectedTable, rank], SaveStorage.Data.HighScoreKills[selectedTable, rank], SaveStorage.Data.HighScoreDeaths[selectedTable, rank], SaveStorage.Data.HighScorePoints[selectedTable, rank]);
                rowY += 28;
            }
            textPos = new Vector2(left, rowY + 12);
            batch.DrawString(game.ErrorFont, LocalizedText.Get(184344314), textPos, Color.Gold);
            textPos.X = left;
            textPos.Y += 20f;
            batch.DrawString(game.ErrorFont, LocalizedText.Get(184344285), textPos, Color.Gold);
        }
        else
        {
            int top = (game.GetTargetHeight() - 400) / 2 + 50;
            textPos.X = (game.GetTargetWidth() - highScoresTitleSize.X) / 2f;
            textPos.Y = top;
            headerPos = textPos;
            headerPos.X -= 90f;
            headerPos.Y -= 24f;
            batch.DrawString(game.BodyFont, LocalizedText.Get(184344208), headerPos, Color.White);
            textPos = new Vector2(220f, headerPos.Y + 30f);
            batch.DrawString(game.BodyFont, LocalizedText.Get(184340848), textPos, Color.LightGray);
            // Width and height are set once here because DrawSlotSummary changes only X and Y, so
            // all four thumbnails are drawn at 230x230.
            destRect.Width = 230;
            destRect.Height = 230;
            // Each call passes the slot index, four X positions (thumbnail, score bar, score text,
            // date) and the id of that slot's label.
            DrawSlotSummary(0, 160, 170, 180, 180, 184340768);
            DrawSlotSummary(1, 400, 410, 430, 430, 184340786);
            DrawSlotSummary(2, 635, 640, 650, 650, 184340740);
            DrawSlotSummary(3, 875, 880, 910, 890, 184340968);
        }
        if (selectedTable == 4)
        {
            textPos = new Vector2(200f, 515f);
            batch.DrawString(game.SmallFont, LocalizedText.Get(184340984), textPos, Color.LightGray);
        }
        game.DrawLabel(LocalizedText.Get(184325344), GameAssets.TileOverlays[9], GameAssets.TileOverlays[8], backKeyTexture, 430, 600, Palette.Label);
        game.DrawLabel(LocalizedText.Get(184340913), GameAssets.MenuIcons[0], GameAssets.TileOverlays[20], backKeyTexture, 670, 600, Palette.Label);
    }

    /// <summary>
    /// Draws one slot summary. It uses the slot's thumbnail if present, otherwise a pickup texture.
    /// Below come a score bar and the label plus score, and above the slot's short date.
    /// </summary>
    private void DrawSlotSummary(int slot, int imageX, int barX, int scoreX, int dateX, int labelId)
    {
        SpriteBatch batch = game.GetBatch();
        destRect.X = imageX;
        destRect.Y = 260;
        if (SaveStorage.Data.SlotThumbnails[slot] != null)
        {
            batch.Draw(SaveStorage.Data.SlotThumbnails[slot], destRect, Palette.Plain);
        }
        else
        {
            batch.Draw(GameAssets.PickupAmmo, destRect, Palette.Plain);
        }
        sourceRect = new Rectangle(barX, 435, 210, 30);
        batch.Draw(game.WhiteTexture, sourceRect, Palette.Selection);
        textPos = new Vector2(scoreX, 440f);
        batch.DrawString(game.SmallFont, LocalizedText.Get(labelId) + SaveStorage.Data.SlotScores[slot], textPos, Color.Red);
        // Any exception while fetching or formatting the date skips only the date; everything else
        // has already been drawn.
        try
        {
            textPos = new Vector2(dateX, 280f);
            batch.DrawString(game.BodyFont, SaveStorage.Data.SlotDates[slot].ToShortDateString(), textPos, Color.LightGray);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Draws the table header as alternating dark and light cells 45, 250, 200, 100, 150 and 150 px
    /// wide. The total, 895 px, matches the width DrawBar is given, and end caps sit 25 px outside
    /// both edges.
    /// </summary>
    private void DrawHighScoreHeader(int x, int y)
    {
        SpriteBatch batch = game.GetBatch();
        textPos = new Vector2(x, y);
        destRect = new Rectangle((int)textPos.X, (int)textPos.Y + 3, 45, 28);
        // sourceRect serves as the destination of the 25 px left cap, just left of x.
        sourceRect = new Rectangle(x - 25, y + 3, 25, 28);
        batch.Draw(tableLeftTexture, sourceRect, Palette.HeaderDark);
        batch.Draw(tableCellTexture, destRect, Palette.HeaderDark);
        textPos.X += 45f;
        destRect.X = (int)textPos.X;
        destRect.Width = 250;
        batch.Draw(tableCellTexture, destRect, Palette.HeaderLight);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184340878), textPos, Color.White);
        textPos.X += 250f;
        destRect.X = (int)textPos.X;
        destRect.Width = 200;
        batch.Draw(tableCellTexture, destRect, Palette.HeaderDark);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184340889), textPos, Color.White);
        textPos.X += 200f;
        destRect.X = (int)textPos.X;
        destRect.Width = 100;
        batch.Draw(tableCellTexture, destRect, Palette.HeaderLight);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184340885), textPos, Color.White);
        textPos.X += 100f;
        destRect.X = (int)textPos.X;
        destRect.Width = 150;
        batch.Draw(tableCellTexture, destRect, Palette.HeaderDark);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184340576), textPos, Color.White);
        textPos.X += 150f;
        destRect.X = (int)textPos.X;
        destRect.Width = 150;
        // The right cap goes at x + 895, the right edge of the last cell.
        sourceRect.X = (int)textPos.X + 150;
        batch.Draw(tableCellTexture, destRect, Palette.HeaderLight);
        batch.Draw(tableRightTexture, sourceRect, Palette.HeaderLight);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184340604), textPos, Color.White);
    }

    /// <summary>
    /// Writes rank, name, points, waves, kills and deaths at the same X offsets as the header
    /// cells, so text lines up with the backgrounds. The date parameter is not drawn.
    /// </summary>
    private void DrawHighScoreRow(int x, int y, int rank, string name, DateTime date, int waves, int kills, int deaths, int points)
    {
        SpriteBatch batch = game.GetBatch();
        textPos = new Vector2(x, y);
        batch.DrawString(game.BodyFont, (rank + 1).ToString(), textPos, Color.White);
        textPos.X += 45f;
        batch.DrawString(game.BodyFont, name, textPos, Color.White);
        textPos.X += 250f;
        batch.DrawString(game.BodyFont, points.ToString(), textPos, Color.White);
        textPos.X += 200f;
        batch.DrawString(game.BodyFont, waves.ToString(), textPos, Color.White);
        textPos.X += 100f;
        batch.DrawString(game.BodyFont, kills.ToString(), textPos, Color.White);
        textPos.X += 150f;
        batch.DrawString(game.BodyFont, deaths.ToString(), textPos, Color.White);
    }

    /// <summary>
    /// Here sourceRect is the destination and destRect the source region: end caps go at x - 25 and
    /// x + width, and the 25x25 corner of the cell texture is stretched across the bar.
    /// </summary>
    private void DrawBar(int x, int y, int width, int height)
    {
        SpriteBatch batch = game.GetBatch();
        sourceRect = new Rectangle(x - 25, y, 25, 28);
        batch.Draw(tableLeftTexture, sourceRect, Palette.TitleBar);
        sourceRect.X = x + width;
        batch.Draw(tableRightTexture, sourceRect, Palette.TitleBar);
        sourceRect = new Rectangle(x, y, width, 28);
        destRect = new Rectangle(0, 0, 25, 25);
        batch.Draw(tableCellTexture, sourceRect, destRect, Palette.TitleBar);
    }

    /// <summary>
    /// Row colours fade by rank / 10, from 0 at rank 0 to 0.7 at rank 7, so even the last row stops
    /// short of the full target colour.
    /// </summary>
    private void DrawHighScoreRowBackground(int x, int y, int rank)
    {
        SpriteBatch batch = game.GetBatch();
        Color dark = Palette.Blend(Palette.RowDarkFrom, Palette.RowDarkTo, rank / 10f);
        Color light = Palette.Blend(Palette.RowLightFrom, Palette.RowLightTo, rank / 10f);
        textPos = new Vector2(x, y);
        destRect = new Rectangle((int)textPos.X, (int)textPos.Y + 3, 45, 28);
        sourceRect = new Rectangle(x - 25, y + 3, 25, 28);
        batch.Draw(tableLeftTexture, sourceRect, dark);
        batch.Draw(tableCellTexture, destRect, dark);
        textPos.X += 45f;
        destRect.X = (int)textPos.X;
        destRect.Width = 250;
        batch.Draw(tableCellTexture, destRect, light);
        textPos.X += 250f;
        destRect.X = (int)textPos.X;
        destRect.Width = 200;
        batch.Draw(tableCellTexture, destRect, dark);
        textPos.X += 200f;
        destRect.X = (int)textPos.X;
        destRect.Width = 100;
        batch.Draw(tableCellTexture, destRect, light);
        textPos.X += 100f;
        destRect.X = (int)textPos.X;
        destRect.Width = 150;
        batch.Draw(tableCellTexture, destRect, dark);
        textPos.X += 150f;
        destRect.X = (int)textPos.X;
        destRect.Width = 150;
        batch.Draw(tableCellTexture, destRect, light);
        sourceRect.X = (int)textPos.X + 150;
        batch.Draw(tableRightTexture, sourceRect, light);
    }

    /// <summary>
    /// Draws the load-game page: title, panel, column bands and headers, then up to 13 save rows
    /// from firstVisibleSave, or a message when there are none. Footer hints and the total save
    /// count come last.
    /// </summary>
    private void DrawLoadGame(float elapsed)
    {
        SpriteBatch batch = game.GetBatch();
        textPos = new Vector2(420f, 70f);
        batch.DrawString(game.TitleFont, LocalizedText.Get(184342937), textPos, ColorScheme.Text);
        destRect = new Rectangle((int)textPos.X - 100, (int)textPos.Y + 40, 590, 40);
        batch.Draw(underlineTexture, destRect, Color.White);
        destRect = new Rectangle(198, 140, 900, 470);
        batch.Draw(panelCenterTexture, destRect, Palette.HelpPanel);
        destRect = new Rectangle(130, 139, 68, 471);
        batch.Draw(panelSideTexture, destRect, Palette.HelpPanel);
        destRect = new Rectangle(1098, 139, 68, 471);
        batch.Draw(panelSideTexture, destRect, null, Palette.HelpPanel, 0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0f);
        // Alternating light and dark bands from X 180 mark the columns behind the rows, all 380 px
        // tall starting at Y 185.
        destRect = new Rectangle(180, 185, 50, 380);
        batch.Draw(game.WhiteTexture, destRect, Palette.ColumnLight);
        destRect.X = 230;
        destRect.Width = 80;
        batch.Draw(game.WhiteTexture, destRect, Palette.ColumnDark);
        destRect.X = 310;
        destRect.Width = 120;
        batch.Draw(game.WhiteTexture, destRect, Palette.ColumnLight);
        destRect.X = 430;
        destRect.Width = 100;
        batch.Draw(game.WhiteTexture, destRect, Palette.ColumnDark);
        destRect.X = 530;
        destRect.Width = 140;
        batch.Draw(game.WhiteTexture, destRect, Palette.ColumnLight);
        destRect.X = 670;
        destRect.Width = 230;
        batch.Draw(game.WhiteTexture, destRect, Palette.ColumnDark);
        destRect.X = 900;
        destRect.Width = 230;
        batch.Draw(game.WhiteTexture, destRect, Palette.ColumnLight);
        textPos.Y = 165f;
        textPos.X = 910f;
        batch.DrawString(game.SmallFont, LocalizedText.Get(184340552), textPos, ColorScheme.Text);
        textPos.X = 700f;
        batch.DrawString(game.SmallFont, LocalizedText.Get(184340547), textPos, ColorScheme.Text);
        textPos.X = 570f;
        batch.DrawString(game.SmallFont, LocalizedText.Get(184340563), textPos, ColorScheme.Text);
        textPos.X = 420f;
        batch.DrawString(game.SmallFont, LocalizedText.Get(184340526), textPos, ColorScheme.Text);
        textPos.X = 330f;
        batch.DrawString(game.SmallFont, LocalizedText.Get(184340543), textPos, ColorScheme.Text);
        textPos.X = 235f;
        batch.DrawString(game.SmallFont, LocalizedText.Get(184340490), textPos, ColorScheme.Text);
        if (saveEntries != null && saveEntries.Count > 0)
        {
            // Row and index advance together: row picks the screen slot (Y = 182 + row * 29) and
            // index picks the save, so the window shows saves firstVisibleSave to firstVisibleSave
            // + 12.
            for (int row = 0, index = firstVisibleSave; row < 13; row++, index++)
            {
                if (index < saveEntries.Count)
                {
                    // Rows whose file name contains the prefix string, ignoring case, get an extra
                    // background and marker; the selection tint is drawn over that background.
                    bool matchesPrefix = saveEntries[index].fileName.IndexOf(LocalizedText.Get(184342969), StringComparison.OrdinalIgnoreCase) != -1;
                    if (matchesPrefix)
                    {
                        destRect = new Rectangle(180, 182 + row * 29, 950, 31);
                        batch.Draw(game.WhiteTexture, destRect, Palette.SavedRow);
                    }
                    if (selectedSave == index)
                    {
                        destRect = new Rectangle(180, 182 + row * 29, 950, 31);
                        batch.Draw(game.WhiteTexture, destRect, Palette.Selection);
                    }
                    SaveEntry entry = saveEntries[index];
                    textPos.Y = 185 + row * 29;
                    if (matchesPrefix)
                    {
                        textPos.X = 175f;
                        batch.DrawString(game.SmallFont, LocalizedText.Get(184340484), textPos, ColorScheme.Text);
                    }
                    textPos.X = 185f;
                    batch.DrawString(game.SmallFont, (index + 1) + LocalizedText.Get(184329048), textPos, ColorScheme.Text);
                    textPos.X += 80f;
                    batch.DrawString(game.SmallFont, entry.level.ToString(), textPos, ColorScheme.Text);
                    // The level icon is drawn 30 px left of the level number.
                    destRect = new Rectangle((int)textPos.X - 30, (int)textPos.Y, 25, 25);
                    batch.Draw(levelIconTexture, destRect, Palette.Plain);
                    textPos.X = 310f;
                    for (int i = 0; i < entry.portraitIndices.Count; i++)
                    {
                        destRect.X = (int)textPos.X + i * 28;
                        destRect.Width = 25;
                        destRect.Height = 25;
                        // A portrait index of -1 is an empty team slot and is skipped; other
                        // values index CharacterTypesById.
                        if (entry.portraitIndices[i] != -1)
                        {
                            batch.Draw(GameAssets.CharacterTypesById[entry.portraitIndices[i]].SpriteFacePix, destRect, null, Palette.Plain);
                        }
                    }
                    textPos.X = 435f;
                    // Easy shows in the positive colour, Normal in light gray, and any other
                    // difficulty in the warning colour.
                    Color difficultyColor = ColorScheme.Warning;
                    if (entry.difficulty == LevelDifficulty.Easy)
                    {
                        difficultyColor = ColorScheme.Positive;
                    }
                    else if (entry.difficulty == LevelDifficulty.Normal)
                    {
                        difficultyColor = Color.LightGray;
                    }
                    batch.DrawString(game.SmallFont, entry.difficulty.ToString(), textPos, difficultyColor);
                    textPos.X = 530f;
                    batch.DrawString(game.SmallFont, LocalizedText.Get(184340508), textPos, ColorScheme.Highlight);
                    textPos.X = 555f;
                    batch.DrawString(game.SmallFont, entry.score.ToString(), textPos, ColorScheme.Text);
                    textPos.X = 675f;
                    batch.DrawString(game.SmallFont, entry.savedAt.ToShortDateString() + LocalizedText.Get(184340502) + entry.savedAt.ToShortTimeString(), textPos, ColorScheme.Text);
                    // Areas not listed below keep the positive colour.
                    Color areaColor = ColorScheme.Positive;
                    if (entry.area == AreaType.Suburbs)
                    {
                        areaColor = ColorScheme.Alert;
                    }
                    else if (entry.area == AreaType.Forest)
                    {
                        areaColor = ColorScheme.Highlight;
                    }
                    else if (entry.area == AreaType.Wasteland)
                    {
                        areaColor = ColorScheme.Muted;
                    }
                    else if (entry.area == AreaType.Downtown)
                    {
                        areaColor = ColorScheme.Positive;
                    }
                    textPos.X = 905f;
                    batch.DrawString(game.SmallFont, entry.area.ToString(), textPos, areaColor);
                }
            }
        }
        else
        {
            textPos = new Vector2(500f, 320f);
            batch.DrawString(game.SmallFont, LocalizedText.Get(184340704), textPos, ColorScheme.Text);
        }
        textPos = new Vector2(840f, 580f);
        batch.DrawString(game.SmallFont, LocalizedText.Get(184340683), textPos, Color.Gold);
        textPos = new Vector2(240f, 580f);
        batch.DrawString(game.SmallFont, LocalizedText.Get(184340690) + saveEntries.Count, textPos, Color.LightGray);
        // Hint labels sit 55 px above the bottom safe-area margin.
        int labelY = game.GetTargetHeight() - (game.SafeTop + 55);
        game.DrawLabel(LocalizedText.Get(184325344), backKeyTexture, GameAssets.TileOverlays[9], GameAssets.TileOverlays[8], 250, labelY, Palette.Label);
        game.DrawLabel(LocalizedText.Get(184334361), nextKeyTexture, GameAssets.TileOverlays[10], null, 510, labelY, Palette.Label);
        game.DrawLabel(LocalizedText.Get(184340913), GameAssets.MenuIcons[0], GameAssets.TileOverlays[20], null, 680, labelY, Palette.Label);
        game.DrawLabel(LocalizedText.Get(184340667), GameAssets.MenuIcons[6], GameAssets.TileOverlays[7], null, 860, labelY, Palette.Label);
    }

    /// <summary>
    /// Credits overlay: a fading full-screen layer, three spinning glow pairs, the centred title,
    /// two columns of localized lines, and a footer near the bottom safe margin.
    /// </summary>
    private void DrawCredits(float elapsed)
    {
        SpriteBatch batch = game.GetBatch();
        destRect = new Rectangle(0, 0, game.GetTargetWidth(), game.GetTargetHeight());
        // Overlay alpha is flicker + 0.23, so it moves within 0.23 to 0.33.
        batch.Draw(overlayTexture, destRect, Palette.Fade(Palette.Plain, flicker + 0.23f));
        slowRotation += 1f * elapsed;
        fastRotation += 2f * elapsed;
        sourceRect = new Rectangle(0, 0, 256, 256);
        // Because the origin is the centre of the 256 px source, the destination X and Y are the
        // rotation centre, and each sprite is drawn at 512 px or 256 px. Every shadow is offset 5
        // px down-right and drawn before its tinted copy.
        destRect = new Rectangle(205, 105, 512, 512);
        batch.Draw(GameAssets.ButtonHover, destRect, sourceRect, Palette.SpinShadow, slowRotation, spinOrigin, SpriteEffects.None, 0f);
        destRect.X = 200;
        destRect.Y = 100;
        batch.Draw(GameAssets.ButtonHover, destRect, sourceRect, Palette.SpinTint, slowRotation, spinOrigin, SpriteEffects.None, 0f);
        destRect = new Rectangle(405, 205, 512, 512);
        batch.Draw(GameAssets.ButtonHover, destRect, sourceRect, Palette.SpinShadow, fastRotation, spinOrigin, SpriteEffects.None, 0f);
        destRect.X = 400;
        destRect.Y = 200;
        batch.Draw(GameAssets.ButtonHover, destRect, sourceRect, Palette.SpinTint, fastRotation, spinOrigin, SpriteEffects.None, 0f);
        destRect = new Rectangle(game.GetTargetWidth() - 100, 77, 256, 256);
        batch.Draw(GameAssets.ButtonHover, destRect, sourceRect, Palette.SpinShadow, fastRotation, spinOrigin, SpriteEffects.None, 0f);
        destRect.X -= 5;
        destRect.Y -= 5;
        batch.Draw(GameAssets.ButtonHover, destRect, sourceRect, Palette.SpinTint, fastRotation, spinOrigin, SpriteEffects.None, 0f);
        batch.DrawString(game.TitleFont, creditsTitle, creditsTitlePos, ColorScheme.Text);
        textPos = new Vector2(200f, creditsTitlePos.Y + 100f);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184340616), textPos, ColorScheme.Text);
        textPos = new Vector2(200f, creditsTitlePos.Y + 150f);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184340630), textPos, ColorScheme.Text);
        textPos = new Vector2(200f, creditsTitlePos.Y + 200f);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184341362), textPos, ColorScheme.Text);
        textPos = new Vector2(200f, creditsTitlePos.Y + 300f);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184341314), textPos, ColorScheme.Text);
        textPos = new Vector2(260f, creditsTitlePos.Y + 250f);
        batch.DrawString(game.ErrorFont, LocalizedText.Get(184341334), textPos, ColorScheme.Text);
        textPos = new Vector2(700f, creditsTitlePos.Y + 100f);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184341271), textPos, ColorScheme.Text);
        textPos = new Vector2(700f, creditsTitlePos.Y + 150f);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184341502), textPos, ColorScheme.Text);
        textPos = new Vector2(700f, creditsTitlePos.Y + 200f);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184341446), textPos, ColorScheme.Text);
        textPos = new Vector2(700f, creditsTitlePos.Y + 300f);
        batch.DrawString(game.BodyFont, LocalizedText.Get(184341432), textPos, ColorScheme.Text);
        destRect = new Rectangle(420, game.GetTargetHeight() - (game.SafeTop + 40), 320, 30);
        batch.Draw(GameAssets.ButtonIdle, destRect, null, Palette.Label);
        textPos = new Vector2(430f, game.GetTargetHeight() - (game.SafeTop + 35));
        batch.DrawString(game.ErrorFont, creditsFooter, textPos, ColorScheme.Text);
    }

    /// <summary>
    /// Polls the left stick of all four pads and turns stick deflection into directional input. It
    /// then updates particles, fog, the logo emitter, sprite animations and controls, except where
    /// the credits view skips them.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        float elapsed = gameTime.ElapsedGameTime.Milliseconds / 1000f;
        stickRepeatDelay -= elapsed;
        for (int player = 0; player < 4; player++)
        {
            // One shared delay covers every pad, so after any pad moves, all pads wait 0.25 s.
            if (stickRepeatDelay <= 0f && InputManager.IsLeftStickDeflected(player))
            {
                float stickX = InputManager.CurrentGamePads[player].ThumbSticks.Left.X;
                float stickY = InputManager.CurrentGamePads[player].ThumbSticks.Left.Y;
                // X and Y are handled separately, so a diagonal push sends both a horizontal and a
                // vertical action in the same tick.
                if (stickX < 0f)
                {
                    OnKeyUp(InputAction.Left, player, true);
                }
                else if (stickX > 0f)
                {
                    OnKeyUp(InputAction.Right, player, true);
                }
                if (stickY < 0f)
                {
                    OnKeyUp(InputAction.Down, player, true);
                }
                else if (stickY > 0f)
                {
                    OnKeyUp(InputAction.Up, player, true);
                }
                stickRepeatDelay = 0.25f;
            }
        }
        particles.Update(elapsed);
        // In credits only the fog and logo keep moving. The controls are not updated and the
        // cursor animation pauses.
        if (showingCredits)
        {
            fogOffset += fogSpeed * elapsed;
            if (fogOffset > 1f)
            {
                fogOffset--;
            }
            logoEmitter.Update(elapsed);
            if (showingHighScores)
            {
                game.GetScreens().UpdateScreens(gameTime);
            }
        }
        else
        {
            game.GetScreens().UpdateScreens(gameTime);
            foreach (RendaTro.Engine2D.SpriteEngine.SpriteEntity entity in animatedEntities)
            {
                entity.Update(elapsed);
            }
            fogOffset += fogSpeed * elapsed;
            if (fogOffset > 1f)
            {
                fogOffset--;
            }
            logoEmitter.Update(elapsed);
        }
        // Background enemies keep moving in every view.
        UpdateScrollingEnemies(elapsed);
    }

    /// <summary>
    /// Scales window coordinates to the game's target resolution before hit-testing, so hover areas
    /// line up with what Draw shows.
    /// </summary>
    public override void OnMouseMove(int x, int y)
    {
        int scaledX = (int)(x * game.GetWidthRatio());
        int scaledY = (int)(y * game.GetHeightRatio());
        game.GetScreens().HandleMouse(scaledX, scaledY);
        Rectangle scrollUpArea = new Rectangle(180, 148, 950, 24);
        Rectangle scrollDownArea = new Rectangle(180, 550, 950, 24);
        if (state == ScreenState.LoadGame)
        {
            // Hovering a visible row selects it. Rows are hit-tested from Y 172, 29 px apart and
            // 32 px tall.
            for (int row = 0, index = firstVisibleSave; row < 13; row++, index++)
            {
                if (index < saveEntries.Count)
                {
                    destRect = new Rectangle(180, 172 + row * 29, 950, 32);
                    if (destRect.Contains(scaledX, scaledY))
                    {
                        SetSelectedSaveIndex(index);
                    }
                }
            }
            // Each mouse-move event inside the strip above or below the list moves the selection
            // one step and scrolls the window when the selection leaves it.
            if (scrollUpArea.Contains(scaledX, scaledY))
            {
                SetSelectedSaveIndex(GetSelectedSaveIndex() - 1);
                if (GetSelectedSaveIndex() < firstVisibleSave)
                {
                    firstVisibleSave = GetSelectedSaveIndex();
                }
            }
            if (scrollDownArea.Contains(scaledX, scaledY))
            {
                SetSelectedSaveIndex(GetSelectedSaveIndex() + 1);
                if (GetSelectedSaveIndex() > firstVisibleSave + 12)
                {
                    firstVisibleSave++;
                }
            }
        }
    }

    /// <summary>
    /// Raw key presses go straight to the control collection; directional and confirm actions come
    /// through OnKeyUp instead.
    /// </summary>
    public override void OnKeyDown2(Keys key, int playerIndex, bool repeated)
    {
        game.GetScreens().HandleKey(key, playerIndex, repeated);
    }

    /// <summary>
    /// Routes one input action by view. Credits close on any input, and the other views handle
    /// their own navigation, confirm and back actions; main-menu and difficulty screens forward
    /// actions to the focused control.
    /// </summary>
    public override void OnKeyUp(InputAction action, int playerIndex, bool repeated)
    {
        if (showingCredits)
        {
            showingCredits = false;
            ShowMainMenu(true);
            game.GetScreens().Focus(creditsButton);
            return;
        }
        if (showingHighScores)
        {
            // Moving between tabs also fires the newly focused tab, so the table changes as focus
            // moves instead of waiting for a confirm press.
            if (action == InputAction.Left || action == InputAction.Up)
            {
                game.GetScreens().FocusPrevious();
                game.GetScreens().GetFocused().OnTextInput(InputAction.Fire, 0);
                return;
            }
            if (action == InputAction.Right || action == InputAction.Down)
            {
                game.GetScreens().FocusNext();
                game.GetScreens().GetFocused().OnTextInput(InputAction.Fire, 0);
                return;
            }
            if (action == InputAction.Back || action == InputAction.Jump)
            {
                // Leaving high scores clears every control, including the tabs, before the main
                // buttons are added back, and focus returns to the high-scores button.
                showingHighScores = false;
                game.GetScreens().GetControls().Clear();
                ShowMainMenu(true);
                game.GetScreens().Focus(highScoresButton);
                return;
            }
            game.GetScreens().HandleInput(action, playerIndex);
            return;
        }
        if (state == ScreenState.Help)
        {
            if (action == InputAction.Back || action == InputAction.Jump)
            {
                ShowMainMenu(true);
                game.GetScreens().Focus(helpButton);
                return;
            }
            if (action == InputAction.Start || action == InputAction.Fire)
            {
                // Fire or Start advances the page, going from page 6 back to 0.
                helpPage++;
                if (helpPage > 6)
                {
                    helpPage = 0;
                }
            }
        }
        else if (state == ScreenState.MainMenu)
        {
            // Left and Right are not forwarded, so horizontal input does nothing in the vertical
            // main menu.
            if (action != InputAction.Left && action != InputAction.Right)
            {
                game.GetScreens().HandleInput(action, playerIndex);
            }
        }
        else if (state == ScreenState.Options)
        {
            // Down from the hints toggle jumps straight to the direction toggle, the first of the
            // three cursor styles.
            if (game.GetScreens().GetFocused() == hintsToggle && action == InputAction.Down)
            {
                game.GetScreens().Focus(directionCursorToggle);
                return;
            }
            if (IsCursorToggleFocused())
            {
                if (action == InputAction.Up)
                {
                    // Up and Down repeat the focus move until focus lands outside the three cursor
                    // toggles, so vertical moves step over the row in one press.
                    do
                    {
                        game.GetScreens().FocusPrevious();
                    }
                    while (IsCursorToggleFocused());
                    return;
                }
                if (action == InputAction.Down)
                {
                    do
                    {
                        game.GetScreens().FocusNext();
                    }
                    while (IsCursorToggleFocused());
                    return;
                }
                // Right moves focus to the previous control and Left to the next. If that leaves
                // the cursor row, focus goes back, so horizontal moves stay within the three
                // toggles.
                if (action == InputAction.Right)
                {
                    GameScreen previous = game.GetScreens().GetFocused();
                    game.GetScreens().FocusPrevious();
                    if (!IsCursorToggleFocused())
                    {
                        game.GetScreens().Focus(previous);
                    }
                }
                else if (action == InputAction.Left)
                {
                    GameScreen previous = game.GetScreens().GetFocused();
                    game.GetScreens().FocusNext();
                    if (!IsCursorToggleFocused())
                    {
                        game.GetScreens().Focus(previous);
                    }
                }
                else
                {
                    game.GetScreens().HandleInput(action, playerIndex);
                }
            }
            else
            {
                game.GetScreens().HandleInput(action, playerIndex);
            }
        }
        else if (state == ScreenState.LoadGame)
        {
            if (action == InputAction.Up)
            {
                // Moving up scrolls the window so the selection stays the top visible row.
                SetSelectedSaveIndex(GetSelectedSaveIndex() - 1);
                if (GetSelectedSaveIndex() < firstVisibleSave)
                {
                    firstVisibleSave = GetSelectedSaveIndex();
                }
            }
            else if (action == InputAction.F5 || action == InputAction.Y)
            {
                // Deletes the selected file from the MainMenu.TitleText directory, then removes
                // its entry. The selection moves to the new last entry if it fell off the end, and
                // never below 0.
                if (saveEntries.Count > 0 && selectedSave >= 0 && selectedSave < saveEntries.Count)
                {
                    SaveEntry entry = saveEntries[selectedSave];
                    try
                    {
                        File.Delete(Path.Combine(MainGame.TitleText, entry.fileName));
                        deleteFailed = false;
                        saveEntries.Remove(entry);
                        if (selectedSave >= saveEntries.Count)
                        {
                            selectedSave = saveEntries.Count - 1;
                            if (selectedSave < 0)
                            {
                                selectedSave = 0;
                            }
                        }
                        if (firstVisibleSave > selectedSave)
                        {
                            firstVisibleSave = selectedSave;
                        }
                    }
                    catch
                    {
                        // On any failure the entry stays in the list and the red message is shown
                        // instead.
                        deleteFailed = true;
                    }
                    deleteMessageTime = 4f;
                }
            }
            else if (action == InputAction.Down)
            {
                SetSelectedSaveIndex(GetSelectedSaveIndex() + 1);
                // The window holds 13 rows. With firstVisibleSave 0, selecting index 13 moves the
                // window down to start at 1.
                if (GetSelectedSaveIndex() > firstVisibleSave + 12)
                {
                    firstVisibleSave++;
                }
            }
            else if (action == InputAction.Start || action == InputAction.Fire || action == InputAction.MouseLeft || action == InputAction.MouseRight)
            {
                LoadSelectedSave(playerIndex);
            }
            else if (action == InputAction.Back || action == InputAction.Jump)
            {
                ShowMainMenu(true);
            }
        }
        else if (state == ScreenState.LevelSelect)
        {
            if (choosingDifficulty)
            {
                // In the difficulty dialog only Back (not Jump) returns to the main menu; Left and
                // Right are ignored.
                if (action == InputAction.Back)
                {
                    game.GetScreens().Deactivate();
                    ShowMainMenu(true);
                    return;
                }
                if (action != InputAction.Left && action != InputAction.Right)
                {
                    game.GetScreens().HandleInput(action, playerIndex);
                }
            }
            else
            {
                if (action == InputAction.Left)
                {
                    // Left and Right cycle through the four levels, wrapping from 0 to 3 and from
                    // 3 to 0.
                    if (GetSelectedLevelIndex() == 0)
                    {
                        SetSelectedLevel(3);
                        return;
                    }
                    SetSelectedLevel(GetSelectedLevelIndex() - 1);
                    return;
                }
                if (action == InputAction.Right)
                {
                    if (GetSelectedLevelIndex() == 3)
                    {
                        SetSelectedLevel(0);
                        return;
                    }
                    SetSelectedLevel(GetSelectedLevelIndex() + 1);
                    return;
                }
                if (action == InputAction.Back || action == InputAction.Jump)
                {
                    ShowLevelSelect(false, false);
                    ShowMainMenu(true);
                    state = ScreenState.MainMenu;
                    return;
                }
                // Confirm actions go to the focused level button, whose handler opens the
                // difficulty dialog or plays the locked sound.
                if (action == InputAction.Fire || action == InputAction.Start || action == InputAction.MouseLeft || action == InputAction.MouseRight)
                {
                    game.GetScreens().HandleInput(action, playerIndex);
                }
            }
        }
    }

    private bool IsCursorToggleFocused()
    {
        GameScreen focused = game.GetScreens().GetFocused();
        return focused == lineCursorToggle || focused == directionCursorToggle || focused == crosshairCursorToggle;
    }

    private int GetSelectedSaveIndex()
    {
        return selectedSave;
    }

    /// <summary>
    /// Clamps the index to the list: an empty list gives -1, a negative index gives 0, and an index
    /// past the end gives the last entry.
    /// </summary>
    private void SetSelectedSaveIndex(int index)
    {
        if (saveEntries.Count == 0)
        {
            selectedSave = -1;
            return;
        }
        if (index < 0)
        {
            selectedSave = 0;
            return;
        }
        if (index >= saveEntries.Count)
        {
            selectedSave = saveEntries.Count - 1;
            return;
        }
        selectedSave = index;
    }

    private void OnLockedLevelPressed(GameScreen sender, object input, int playerIndex)
    {
        SoundPlayer.Play(SfxType.Error, 0.3f);
    }

    /// <summary>
    /// Runs for any action the button passes on, without the Fire/MouseLeft check the main menu
    /// handlers use.
    /// </summary>
    private void OnLevelPressed(GameScreen sender, object input, int playerIndex)
    {
        SoundPlayer.Play(SfxType.MenuSelect);
        choosingDifficulty = true;
        ShowDifficultySelect();
    }

    private void OnDifficultyPressed(GameScreen sender, object input, int playerIndex)
    {
        game.GetScreens().Deactivate();
        LevelDifficulty difficulty;
        // Difficulty comes from which button sent the event; any sender other than easy or normal
        // counts as Hard.
        if (sender == easyButton)
        {
            difficulty = LevelDifficulty.Easy;
        }
        else if (sender == normalButton)
        {
            difficulty = LevelDifficulty.Normal;
        }
        else
        {
            difficulty = LevelDifficulty.Hard;
        }
        chosenDifficulty = difficulty;
        // The pressing player's index becomes the controller for the new game's team selection.
        controllerIndex = playerIndex;
        StartNewGame();
    }

    /// <summary>
    /// Sets up the objects LoadSavedGame needs: a level from the factory overload that takes no
    /// difficulty, a team with one player of the first character type, and the pressing player's
    /// index as the slot. It then loads the selected save, or plays an error sound if none is
    /// selected.
    /// </summary>
    private void LoadSelectedSave(int playerIndex)
    {
        SoundPlayer.Play(SfxType.MenuSelect);
        game.GetScreens().Deactivate();
        loadLevel = LevelFactory.CreateLevel(game.GraphicsDevice, game.Content);
        loadTeam = new Team(new List<Player>(4), 22000, 50, true, false);
        loadTeam.Players.Add(new Player(GameAssets.CharacterTypes[0], -1, false));
        loadSlot = playerIndex;
        try
        {
            if (selectedSave != -1)
            {
                LoadSavedGame();
            }
            else
            {
                SoundPlayer.Play(SfxType.Error, 0.3f);
            }
        }
        catch
        {
            SoundPlayer.Play(SfxType.Error, 0.3f);
        }
    }

    /// <summary>
    /// Unregisters the focus handler, so later focus changes in the shared control collection no
    /// longer reach this screen.
    /// </summary>
    public override void Dispose()
    {
        game.GetScreens().RemoveChangedHandler(focusChangedHandler);
        base.Dispose();
    }

    /// <summary>
    /// Adds an enemy with a one-in-ten chance per update while fewer than 40 exist, moves each by
    /// speed * elapsed, and removes enemies that have left the screen in their direction of travel.
    /// </summary>
    private void UpdateScrollingEnemies(float elapsed)
    {
        if (scrollingEnemies.Count < 40 && GameUtilities.Rand.Next(0, 10) == 0)
        {
            SpawnScrollingEnemy();
        }
        for (int i = 0; i < scrollingEnemies.Count; i++)
        {
            scrollingEnemies[i].x += scrollingEnemies[i].speed * elapsed;
            // Left-movers leave past X = -100, and right-movers past the target width + 50.
            if (scrollingEnemies[i].x < -100f && scrollingEnemies[i].speed < 0f)
            {
                removedEnemies.Add(scrollingEnemies[i]);
            }
            if (scrollingEnemies[i].x > game.GetTargetWidth() + 50 && scrollingEnemies[i].speed > 0f)
            {
                removedEnemies.Add(scrollingEnemies[i]);
            }
        }
        // Removal waits until after the loop, because removing inside the index loop would shift
        // later enemies and skip one.
        foreach (ScrollingEnemy enemy in removedEnemies)
        {
            scrollingEnemies.Remove(enemy);
        }
        removedEnemies.Clear();
    }

    /// <summary>
    /// Spawns on either side with equal chance. Left-side enemies start 50 to 110 px off screen
    /// with positive speed 40 to 110, and right-side ones start 20 to 100 px past the right edge
    /// with negative speed -110 to -40, so each crosses toward the other side.
    /// </summary>
    private void SpawnScrollingEnemy()
    {
        if (GameUtilities.Rand.Next(0, 2) == 0)
        {
            scrollingEnemies.Add(new ScrollingEnemy(GameUtilities.RandomFloat(-110f, -50f), GameUtilities.RandomFloat(40f, 110f), GameUtilities.RandomFloat(0f, 1f), GameAssets.GetRandomEnemyType()));
            return;
        }
        scrollingEnemies.Add(new ScrollingEnemy(GameUtilities.RandomFloat(game.GetTargetWidth() + 20, game.GetTargetWidth() + 100), GameUtilities.RandomFloat(-110f, -40f), GameUtilities.RandomFloat(0f, 1f), GameAssets.GetRandomEnemyType()));
    }

    /// <summary>
    /// Moves each enemy's bob phase at 6 radians per second, here in Draw. The sprite bobs up to 6
    /// px around 80 px above the bottom, and left-moving enemies are drawn flipped horizontally.
    /// </summary>
    private void DrawScrollingEnemies(float elapsed)
    {
        SpriteBatch batch = game.GetBatch();
        for (int i = 0; i < scrollingEnemies.Count; i++)
        {
            scrollingEnemies[i].wavePhase += elapsed * 6f;
            textPos.X = scrollingEnemies[i].x;
            textPos.Y = game.GetTargetHeight() - 80f + 6f * (float)Math.Sin(scrollingEnemies[i].wavePhase);
            if (scrollingEnemies[i].speed > 0f)
            {
                batch.Draw(scrollingEnemies[i].enemy.SpriteRunRight0[0], textPos, Color.White);
            }
            else
            {
                batch.Draw(scrollingEnemies[i].enemy.SpriteRunRight0[0], textPos, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
            }
        }
    }

    /// <summary>
    /// Sets the renderer's bloom, saturation, vignette, noise, scanline and contrast values, then
    /// enables the renderer and post-processing. Initialize calls this first.
    /// </summary>
    public void ApplyMenuAudioPreset()
    {
        game.GetRenderer().BloomThreshold = 0.25f;
        game.GetRenderer().BlurAmount = 1.2f;
        game.GetRenderer().BloomIntensity = 1.2f;
        game.GetRenderer().BaseIntensity = 1f;
        game.GetRenderer().BloomSaturation = 1.3f;
        game.GetRenderer().BaseSaturation = 1.1f;
        game.GetRenderer().VignetteAmount = 0.125f;
        game.GetRenderer().VignetteInner = 0.75f;
        game.GetRenderer().VignetteOuter = 0.75f;
        game.GetRenderer().NoiseAmount = 0.5f;
        game.GetRenderer().ScanlineAmount = 0.5f;
        game.GetRenderer().Contrast = 0.4f;
        game.GetRenderer().SetEnabled(true);
        game.SetPostProcessing(true);
    }

    /// <summary>
    /// Same renderer setup with lower bloom intensity, base intensity and both saturations, and a
    /// slightly higher bloom threshold and blur; the vignette, noise, scanline and contrast values
    /// match the menu preset.
    /// </summary>
    public void ApplyGameAudioPreset()
    {
        game.GetRenderer().BloomThreshold = 0.35f;
        game.GetRenderer().BlurAmount = 1.4f;
        game.GetRenderer().BloomIntensity = 0.2f;
        game.GetRenderer().BaseIntensity = 0.2f;
        game.GetRenderer().BloomSaturation = 0.3f;
        game.GetRenderer().BaseSaturation = 0.1f;
        game.GetRenderer().VignetteAmount = 0.125f;
        game.GetRenderer().VignetteInner = 0.75f;
        game.GetRenderer().VignetteOuter = 0.75f;
        game.GetRenderer().NoiseAmount = 0.5f;
        game.GetRenderer().ScanlineAmount = 0.5f;
        game.GetRenderer().Contrast = 0.4f;
        game.GetRenderer().SetEnabled(true);
        game.SetPostProcessing(true);
    }

    /// <summary>
    /// One background enemy. x is its horizontal position, speed its signed velocity in px per
    /// second (the sign sets direction and facing), and wavePhase drives the vertical bob.
    /// </summary>
    public sealed class ScrollingEnemy
    {
        public float x;
        public float speed;
        public float layer;
        public EnemyType enemy;
        public float startDelay;
        public float wavePhase;

        public ScrollingEnemy(float x, float speed, float layer, EnemyType enemy)
        {
            this.x = x;
            this.speed = speed;
            this.layer = layer;
            this.enemy = enemy;
        }
    }

    /// <summary>
    /// Header fields read from one save file, plus its file name. portraitIndices holds four
    /// character ids, where -1 marks an empty slot.
    /// </summary>
    private sealed class SaveEntry
    {
        public string fileName;
        public DateTime savedAt;
        public int level;
        public AreaType area;
        public int progress;
        public int score;
        public int turns;
        public Guid id;
        public LevelDifficulty difficulty;
        public List<int> portraitIndices;

        public SaveEntry(string fileName, DateTime savedAt, int level, AreaType area, int progress, int score, int turns, LevelDifficulty difficulty, Guid id, List<int> portraitIndices)
        {
            this.fileName = fileName;
            this.savedAt = savedAt;
            this.level = level;
            this.area = area;
            this.progress = progress;
            this.score = score;
            this.turns = turns;
            this.difficulty = difficulty;
            this.id = id;
            this.portraitIndices = portraitIndices;
        }
    }
}
