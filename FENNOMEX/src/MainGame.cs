/*
 * Hosts the game on XNA. The MainGame constructor opens the log file, creates the content loader,
 * loads saved settings and applies the stored resolution and volumes, then sends input callbacks
 * to the current scene. Each frame, Update polls input, updates the scene and renderer, and arms a
 * snapshot every five seconds of unpaused in-game time. Draw renders the scene into a fixed-size
 * off-screen target. That target is either passed to the renderer for post-processing or stretched
 * onto the back buffer. An exception in Update or Draw sets HasFailed, and from then on Draw only
 * prints that exception. ScreenManager keeps a linked list of GameScreen controls and one focused
 * control, and moves focus by key or mouse hover.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RendaTro;
using FENNOMEX.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Keys = Microsoft.Xna.Framework.Input.Keys;

/// <summary>
/// Owns the graphics device manager, the current Screen2 scene, the renderer, the ScreenManager and
/// the shared fonts and textures. Scenes reach all of these through the getters and alias members
/// at the end of the class.
/// </summary>
public sealed class MainGame : Game 
{
	// Constructors
	public MainGame()
	{
		// XNA requires the GraphicsDeviceManager to be created in the Game constructor so that it
		// can register itself as the game's graphics service before Initialize runs.
		this.graphics = new GraphicsDeviceManager(this);
		this.graphics.PreferMultiSampling = false;
		this.graphics.GraphicsProfile = GraphicsProfile.Reach;

		// Create writer instance.
		try
		{
			// File.Create overwrites any existing log. If creating it or writing the first lines
			// throws, the catch opens a log under a second file name instead, so logWriter is set
			// before any later call to Log.
			MainGame.logWriter = new StreamWriter(File.Create(LocalizedText.Get(184338535)));
			MainGame.Log(LocalizedText.Get(184338549) + MainGame.StartDirectory);
			MainGame.Log(LocalizedText.Get(184338526) + MainGame.ContentDirectory);
		}
		catch
		{
			MainGame.logWriter = new StreamWriter(File.Create(LocalizedText.Get(184338479)));
		}

		MainGame.Log(LocalizedText.Get(184338494));

		// Create a content loader for all the game's content.
		this.Content = new ContentLoader(base.Services, MainGame.ContentDirectory);
		MainGame.Log(LocalizedText.Get(184338448));

		// Set the root directory for the content.
		this.Content.RootDirectory = LocalizedText.Get(184334639);

        // With vertical sync and a fixed time step on, XNA calls Update at the target step (1/60 s
        // by default) and presents frames in time with the monitor refresh.
        this.graphics.SynchronizeWithVerticalRetrace = true;
		this.IsFixedTimeStep = true;

		// Set window title
		this.Window.Title = LocalizedText.Get(184338684);

		// Sets the window form reference.
		this.window = this.Window;
		// Every time the client size changes, EnsureWindowOnScreen pulls the window back if its
		// top-left corner has gone negative.
		this.window.ClientSizeChanged += new EventHandler<EventArgs>(this.EnsureWindowOnScreen);

		// Load must run before anything reads SaveStorage.Data; the resolution, full-screen and
		// volume values below all come from it.
		SaveStorage.Load();

		// If no resolution is stored yet, a default is written into the save data before it is
		// used.
		if (SaveStorage.Data.GetResolution() == null)
		{
			SaveStorage.Data.SetResolution(LocalizedText.Get(184348062));
		}

		// Set resolution according to prefs.
		this.ApplyResolution(SaveStorage.Data.FullScreen, SaveStorage.Data.ResolutionIndex);

		// ApplyResolution has already called ApplyChanges, so this viewport describes the new back
		// buffer. Its title-safe area is turned into width and height fractions.
		Viewport tdsContainer = this.graphics.GraphicsDevice.Viewport;
		float studioWidthRatio = (tdsContainer.TitleSafeArea.Width / (float)this.graphics.GraphicsDevice.Viewport.Width);
		float studioHeightRatio = (graphics.GraphicsDevice.Viewport.TitleSafeArea.Height / (float)this.graphics.GraphicsDevice.Viewport.Height);

		// The padding is measured in design-resolution units, not device pixels. For example, a
		// safe width ratio of 0.9 gives (1280 - 1152) / 2 = 64, so SafeLeft is 64 and SafeRight is
		// 1216.
		int xPadding = (int)((MainGame.DesignResolution.X - MainGame.DesignResolution.X * studioWidthRatio) / 2f);
		int yPadding = (int)((MainGame.DesignResolution.Y - MainGame.DesignResolution.Y * studioHeightRatio) / 2f);

		this.SafeRight = MainGame.DesignResolution.X - xPadding;
		this.SafeLeft = xPadding;

		this.SafeTop = yPadding;
		this.SafeBottom = MainGame.DesignResolution.Y - yPadding;

		SoundPlayer.Refresh();

		// SoundEffect.MasterVolume only accepts values from 0 to 1, so the stored volumes go
		// through SafeRange01 before they are assigned.
		SoundEffect.MasterVolume = GameUtilities.SafeRange01(SaveStorage.Data.SoundVolume);
		MediaPlayer.Volume = GameUtilities.SafeRange01(SaveStorage.Data.MusicVolume);

		// These handlers are registered here, before the first Update polls input. Each one passes
		// the event to the matching scene method and does nothing while scene is null.
		InputManager.AddButtonReleased(new KeyPressHandler(this.MainGame_OnKeyPressed));
		InputManager.AddButtonPressed(new KeyPressHandler(this.MainGame_OnKeyDown));
		InputManager.AddButtonReleasedAny(new KeyPressHandler(this.MainGame_OnKeyUp));
		InputManager.AddKeyPressed(new KeyHandler(this.MainGame_OnKey));
		InputManager.AddMouseMoved(new PairHandler(this.OnMouseMove));

		// Post-processing starts on, so Draw sends the scene target through renderer.Render unless
		// a scene turns it off.
		this.SetPostProcessing(true);
	}

	// Load/Save
	public static int BuildNumber = 6;
	public static bool IsDebugBuild = true;
	/// <summary>
	/// Built from the executing assembly's version number, with a localized prefix.
	/// </summary>
	public static string VersionString = LocalizedText.Get(184339051) + typeof(MainGame).Assembly.GetName().Version.ToString();
	public static readonly string TitleText = LocalizedText.Get(184339071);
	public static readonly string FooterText = LocalizedText.Get(184339008);

	/// <summary>
	/// The widescreen scene target in SetUpGraphics is created at this same 1280x720 size.
	/// </summary>
	public static Point DesignResolution = new Point(1280, 720);
	/// <summary>
	/// Static initializers run in textual order, so DesignResolution is already set here. The float
	/// cast avoids integer division: 1280 / 720 gives 1 in integers, but about 1.778 as a float.
	/// </summary>
	public static float DesignAspectRatio = DesignResolution.X / (float)MainGame.DesignResolution.Y;

	/// <summary>
	/// The folder holding the entry assembly's module. ContentDirectory, declared after it, depends
	/// on it already being set.
	/// </summary>
	public static string StartDirectory = Path.GetDirectoryName(typeof(MainGame).Assembly.EntryPoint.Module.FullyQualifiedName);
	public static string ContentDirectory = Path.Combine(MainGame.StartDirectory, LocalizedText.Get(184338984));

	public static double TotalSeconds = 0.0;
	/// <summary>
	/// Update sets this flag and Draw clears it, but only on the post-processing path, after
	/// passing it to renderer.Render.
	/// </summary>
	public static bool PendingSnapshot = false;
	public static float SnapshotCountdown = 0.0f;
	public static bool ForceRedraw = false;
	/// <summary>
	/// Draw sets this from the measured frame rate each frame. ScaleValue uses it to reduce effect
	/// counts when frames run slow.
	/// </summary>
	public static float FrameScale = 1f;

	private static string debugLabel = null;
	private static SpriteFont debugFont = null;
	private static Vector2 debugPosition1 = new Vector2(20f, 240f);
	private static Vector2 debugPosition2 = new Vector2(20f, 200f);
	private static Vector2 debugPosition3 = new Vector2(20f, 222f);
	private static Vector2 debugPosition4 = new Vector2(20f, 261f);
	private static Vector2 debugPosition5 = new Vector2(20f, 281f);

	public static SignedInGamer CurrentGamer = null;

	// Sizes of the window as a fraction of the monitor.
	public float[] ResolutionScales = new float[] { 0.99f, 0.95f, 0.9f, 0.85f, 0.8f, 0.75f, 0.7f, 0.65f, 0.6f, 0.55f, 0.5f, 0.45f };

	/// <summary>
	/// This rectangle is reused by Draw to stretch the scene target. X and Y stay 0, and Width and
	/// Height are set to the back buffer size each time.
	/// </summary>
	private Rectangle rsBound = new Rectangle(0, 0, 1, 1);

	private List<DisplayMode> resolutions = new List<DisplayMode>(20);

	/// <summary>
	/// WindowSize is the monitor's current display mode; ScaledWindowSize is that size multiplied
	/// by the chosen ResolutionScales entry.
	/// </summary>
	public Point WindowSize;
	public Point ScaledWindowSize;

	/// <summary>
	/// A 256x256 target created in LoadContent and passed to renderer.Render on every
	/// post-processed frame.
	/// </summary>
	public static RenderTarget2D BloomTarget;
	public static StorageDevice SaveDevice;

	private GraphicsDeviceManager graphics;

	// Fonts.
	public SpriteFont TitleFont;
	public SpriteFont BodyFont;
	public SpriteFont MenuFont;
	public SpriteFont ErrorFont;
	public SpriteFont HudFont;
	public SpriteFont TooltipFont;

	private SpriteBatch spriteBatch;
	private ScreenManager screens;
	/// <summary>
	/// Half the back buffer size, recomputed by ApplyResolution after every mode change.
	/// </summary>
	private Vector2 center;

	// Textures.
	public static Texture2D WhitePixel;
	public Texture2D WhiteTexture;
	public Texture2D BlackTexture;

	public static GraphicsDevice Device;

	private Texture2D overlayTexture;
	private bool overlayVisible;

	public static int FrameRate;
	public static int UpdateRate;
	public static int FrameCounter;
	public static float SmoothedDelta;
	public static int ScaledValue;

	private string frameScaleText;
	private Screen2 scene;
	private Renderer renderer;
	private bool postProcessing;
	private float audioTimer;

	public int SafeLeft;
	public int SafeRight;
	public int SafeTop;
	public int SafeBottom;

	public bool ShowSafeAreaOverlay;

	/// <summary>
	/// Set by the catch blocks in Update and Draw. Nothing in this class sets it back to false, so
	/// the error screen stays until exit.
	/// </summary>
	public bool HasFailed;
	public Exception FailureException;

	private GameWindow window;
	/// <summary>
	/// A fixed-size off-screen target the scene draws into. ApplyResolution disposes it, and
	/// SetUpGraphics recreates it the next time it is needed.
	/// </summary>
	private RenderTarget2D sceneTarget;
	/// <summary>
	/// Declared with new, so it hides Game.Content. base.Content is still the default
	/// ContentManager, and LoadContent uses that one for music.
	/// </summary>
	public new ContentLoader Content;
	/// <summary>
	/// Opened in the constructor and closed in OnExiting. Log can only write while it is open.
	/// </summary>
	private static StreamWriter logWriter;
	/// <summary>
	/// rScreen and timeScreenPos are scratch values that DrawLabelWithIcons reuses on every call.
	/// </summary>
	private Rectangle rScreen;
	private Vector2 timeScreenPos;

	public GraphicsDeviceManager GetGraphics()
	{
		return this.graphics;
	}

	public SpriteBatch GetBatch()
	{
		return this.spriteBatch;
	}

	public ScreenManager GetScreens()
	{
		return this.screens;
	}

	public Vector2 GetCenter()
	{
		return this.center;
	}

	public Texture2D GetOverlayTexture()
	{
		return this.overlayTexture;
	}

	public bool IsOverlayVisible()
	{
		return this.overlayVisible;
	}

	public void SetOverlayVisible(bool value)
	{
		this.overlayVisible = value;
	}

	/// <summary>
	/// Multiplies by FrameScale, truncates, and never returns less than 1. For example, 10 at scale
	/// 0.2 gives 2, and 3 at 0.2 gives 0.6, which truncates to 0 and is raised to 1. The result is
	/// also stored in the static ScaledValue.
	/// </summary>
	public static int ScaleValue(int value)
	{
		MainGame.ScaledValue = (int)(value * MainGame.FrameScale);

		if (MainGame.ScaledValue < 1)
		{
			MainGame.ScaledValue = 1;
		}

		return MainGame.ScaledValue;
	}

	public Screen2 GetScene()
	{
		return this.scene;
	}

	/// <summary>
	/// The old scene is disposed only when it reports CanDispose. newScene must not be null, and
	/// its Initialize runs before this returns, so it is ready for the next Update.
	/// </summary>
	public void SetScene(Screen2 newScene)
	{
		if (this.scene != null && this.scene.CanDispose())
		{
			this.scene.Dispose();
		}

		this.scene = newScene;
		this.scene.Initialize();
	}

	public Renderer GetRenderer()
	{
		return this.renderer;
	}

	public void SetRenderer(Renderer newRenderer)
	{
		this.renderer = newRenderer;
	}

	public bool IsPostProcessing()
	{
		return this.postProcessing;
	}

	public void SetPostProcessing(bool value)
	{
		this.postProcessing = value;
	}

	public GameWindow GetWinForm()
	{
		return this.window;
	}

	public static string GetDebugLabel()
	{
		return MainGame.debugLabel;
	}

	public static void SetDebugLabel(string value)
	{
		MainGame.debugLabel = value;
	}

	public RenderTarget2D GetSceneTarget()
	{
		return this.sceneTarget;
	}

	/// <summary>
	/// Only valid once SetUpGraphics has created sceneTarget, which happens in Initialize.
	/// </summary>
	public int GetTargetWidth()
	{
		return this.sceneTarget.Width;
	}

	public int GetTargetHeight()
	{
		return this.sceneTarget.Height;
	}

	// If resolution aspect ratio is above about 1.4 then we are widescreen.
	public bool IsWideScreen()
	{
		// Uses the back buffer's aspect ratio. For example, 1920x1080 (1.778) and 1280x800 (1.6)
		// count as widescreen, while 1280x1024 (1.25) and 1024x768 (1.333) do not.
		if ((GraphicsDevice.PresentationParameters.BackBufferWidth / (float) GraphicsDevice.PresentationParameters.BackBufferHeight) > 1.399f)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Writes a line to the debug log.
	/// </summary>
	/// <param name="info"></param>
	public static void Log(string info)
	{
		logWriter.WriteLine(LocalizedText.Get(184338831) + DateTime.Now.ToShortTimeString() + LocalizedText.Get(184338823) + info);
		logWriter.Flush();
	}
	/// <summary>
	/// Writes an exception to the debug log.
	/// </summary>
	/// <param name="e"></param>
	public static void LogException(Exception e)
	{
		Log(LocalizedText.Get(184338847) + e.Message + LocalizedText.Get(184338540) + e.StackTrace);
	}
	/// <summary>
	/// Writes a message to the debug log.
	/// </summary>
	/// <param name="info"></param>
	public static void LogMessage(string info)
	{
		Log(LocalizedText.Get(184338847) + info);
	}

	// 1st level key events.
	private void MainGame_OnKey(Keys key, int modifier, bool isPressed)
	{
		if (this.scene != null)
		{
			this.scene.OnKeyDown2(key, modifier, isPressed);
		}
	}

	private void OnMouseMove(int x, int y)
	{
		if (this.scene != null)
		{
			this.scene.OnMouseMove(x, y);
		}
	}

	// Keeps the window from moving past the top left of the screen.
	private void EnsureWindowOnScreen(object o, EventArgs e)
	{
		// Only negative coordinates are changed. For example, (-30, 50) becomes (0, 50); a window
		// past the right or bottom edge stays where it is.
		int x = this.window.Position.X >= 0 ? this.window.Position.X : 0;
		int y = this.window.Position.Y < 0 ? 0 : this.window.Position.Y;
		this.window.Position = new Point(x, y);
	}

	private void MainGame_OnKeyPressed(InputAction key, int modifier, bool isPressed)
	{
		if (this.scene != null)
		{
			this.scene.OnKeyPressed(key, modifier, isPressed);
		}
	}

	private void MainGame_OnKeyDown(InputAction key, int modifier, bool isPressed)
	{
		if (this.scene != null)
		{
			this.scene.OnKeyDown(key, modifier, isPressed);
		}
	}

	private void MainGame_OnKeyUp(InputAction key, int modifier, bool isPressed)
	{
		if (this.scene != null)
		{
			this.scene.OnKeyUp(key, modifier, isPressed);
		}
	}

	protected override void Initialize()
	{
		// SetUpGraphics creates the scene target when it is missing or disposed, and the loop
		// repeats until a live target exists.
		do
		{
			this.SetUpGraphics();
		}
		while (this.sceneTarget == null || (sceneTarget.IsDisposed)); //this also is a fail safe

		// XNA's base.Initialize calls LoadContent, so the fonts, ScreenManager and renderer
		// already exist when the first scene initializes below.
		base.Initialize();

		// Continue setup.
		MainGame.Device = base.GraphicsDevice;

		// Set current scene to first.
		this.SetScene(new LoadingScene(this, new MainMenuScreen(this)));

		// Write startup success.
		MainGame.Log(LocalizedText.Get(184338630));

		// Write debug info.
		MainGame.Log(MainGame.VersionString ?? string.Empty);
		MainGame.Log(LocalizedText.Get(184338616) + GraphicsAdapter.DefaultAdapter.Description + LocalizedText.Get(184338614) + GraphicsAdapter.DefaultAdapter.Description);

		MainGame.Log(LocalizedText.Get(184338574) + GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width + LocalizedText.Get(184338577) + GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height + LocalizedText.Get(184340502) + GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format);

		// Reads sceneTarget, so it must come after the SetUpGraphics loop above.
		MainGame.Log(LocalizedText.Get(184339305) + this.GetTargetWidth() + LocalizedText.Get(184338577) + this.GetTargetHeight() + LocalizedText.Get(184340502) + this.sceneTarget.Format);
	}

	protected override void LoadContent()
	{
		this.spriteBatch = new SpriteBatch(base.GraphicsDevice);
		this.MenuFont = this.Content.Load<SpriteFont>(LocalizedText.Get(184339325));
		this.TitleFont = this.Content.Load<SpriteFont>(LocalizedText.Get(184339271));
		this.BodyFont = this.Content.Load<SpriteFont>(LocalizedText.Get(184339233));
		// The render target passed to renderer.Render as its bloom input on each post-processed
		// frame.
		MainGame.BloomTarget = new RenderTarget2D(this.graphics.GraphicsDevice, 256, 256);
		this.HudFont = this.Content.Load<SpriteFont>(LocalizedText.Get(184339211));
		this.ErrorFont = this.Content.Load<SpriteFont>(LocalizedText.Get(184339219));
		// 1x1 textures filled with a single color, used to draw solid rectangles by stretching.
		// WhitePixel is a static reference to the same white texture.
		this.WhiteTexture = new Texture2D(this.graphics.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
		MainGame.WhitePixel = this.WhiteTexture;
		this.WhiteTexture.SetData<Color>(new[] { Color.White });
		this.BlackTexture = new Texture2D(this.graphics.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
		this.BlackTexture.SetData<Color>(new[] { Color.Black });
		this.overlayTexture = this.Content.Load<Texture2D>(LocalizedText.Get(184339431));
		this.TooltipFont = MainGame.debugFont = this.Content.Load<SpriteFont>(LocalizedText.Get(184339404));
		this.TooltipFont = this.Content.Load<SpriteFont>(LocalizedText.Get(184339404));

		// Load the music tracks.
		try
		{
			if (SoundPlayer.IsAvailable)
			{
				// This clears the root of the hidden base ContentManager only. The ContentLoader
				// that loaded the fonts above keeps its own root.
				base.Content.RootDirectory = string.Empty;
				GameAssets.MenuMusic = base.Content.Load<Song>(LocalizedText.Get(184339411));
				GameAssets.BattleMusic = base.Content.Load<Song>(LocalizedText.Get(184339363));
			}
		}
		catch
		{

		}

		// The ScreenManager and renderer are created after the fonts and textures, and
		// renderer.Load runs last of all.
		this.screens = new ScreenManager(this);
		this.renderer = new Renderer(this);
		this.renderer.Load();
	}

	protected override void UnloadContent()
	{
	}

	protected override void Update(GameTime gameTime)
	{
		if (!this.HasFailed)
		{
			try
			{
				// Update game time variables.
				MainGame.TotalSeconds = gameTime.TotalGameTime.TotalSeconds;
				// Only the Milliseconds part of the elapsed time is used. At 60 Hz this is 16 ms,
				// giving 0.016 s and an UpdateRate of (int)62.5 = 62.
				float elapsedSeconds = gameTime.ElapsedGameTime.Milliseconds / 1000f;

				// Calculate frame rate.
				MainGame.UpdateRate = (int)(1f / elapsedSeconds);

				// Poll input from the window.
				InputManager.PollInput(this);

				// Update the current scene.
				if (this.scene != null)
				{
					this.scene.Update(gameTime);

					// If current scene is in game;
					if (this.scene.GetType().Equals(typeof(InGameScene)))
					{
						// Cast to in game scene.
						InGameScene inGameScene = (InGameScene)this.scene;

						// The countdown keeps falling while the game is paused, so a snapshot is
						// armed on the first unpaused frame after it passes zero. It then restarts
						// at five seconds.
						MainGame.SnapshotCountdown -= elapsedSeconds;
						if (MainGame.SnapshotCountdown <= 0 && !inGameScene.mIsPaused)
						{
							MainGame.PendingSnapshot = true;
							MainGame.SnapshotCountdown = 5.0f;
						}
					}
				}

				// audioTimer adds up elapsed update time, and SoundPlayer.Refresh is called on any
				// update where that sum is above one second.
				this.audioTimer += elapsedSeconds;
				if (this.audioTimer > 1f)
				{
					SoundPlayer.Refresh();
				}

				// Update renderer.
				this.renderer.Update(elapsedSeconds);
			}
			catch (Exception ex)
			{
				// Any exception in the steps above stops scene and renderer updates for good.
				// base.Update still runs after this.
				this.HasFailed = true;
				this.FailureException = ex;
			}
		}

		base.Update(gameTime);
	}

	protected override void Draw(GameTime gameTime)
	{
		if (!this.HasFailed)
		{
			try
			{
				// Negative values are raised to zero; positive values are left unchanged.
				if (MainGame.SmoothedDelta <= 0.0f)
				{
					MainGame.SmoothedDelta = 0.0f;
				}

				// Calculate frames per second.
				MainGame.FrameRate = (int)(1.0f / (gameTime.ElapsedGameTime.Milliseconds / 1000.0f));

				// Scale down effects when the frame rate drops.
				if (MainGame.FrameRate < 40)
				{
					MainGame.FrameScale = 0.2f;
				}
				else if (MainGame.FrameRate < 45)
				{
					MainGame.FrameScale = 0.3f;
				}
				else if (MainGame.FrameRate < 50)
				{
					MainGame.FrameScale = 0.5f;
				}
				else if (MainGame.FrameRate < 55)
				{
					MainGame.FrameScale = 0.7f;
				}
				else
				{
					MainGame.FrameScale = 1.0f;
				}

				this.frameScaleText = MainGame.FrameScale + string.Empty;

				// If there is a scene being processed.
				if (this.scene != null)
				{
					// Use the scene target as the render target.
					do
					{
						this.SetUpGraphics();
					}
					while (this.sceneTarget == null || (sceneTarget.IsDisposed));

					// Set render target.
					this.graphics.GraphicsDevice.SetRenderTarget(this.sceneTarget);

					// Clear screen and draw scene.
					this.graphics.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
					this.scene.Draw(gameTime);

					// Draw padding
					if (this.ShowSafeAreaOverlay)
					{
						this.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
						Rectangle topPadding = new Rectangle(0, 0, this.GetTargetWidth(), (int)(this.GetTargetHeight() * 0.1f)); // Top
						Rectangle bottomPadding = new Rectangle(0, (int)(this.GetTargetHeight() * 0.9f), this.GetTargetWidth(), this.GetTargetHeight()); // Bottom
						Rectangle leftPadding = new Rectangle(0, 0, (int)(this.GetTargetWidth() * 0.1f), this.GetTargetHeight()); // Left
						Rectangle rightPadding = new Rectangle((int)(this.GetTargetWidth() * 0.9f), 0, this.GetTargetWidth(), this.GetTargetHeight()); // Right

						this.GetBatch().Draw(this.WhiteTexture, topPadding, ColorScheme.Backdrop);
						this.GetBatch().Draw(this.WhiteTexture, leftPadding, ColorScheme.Backdrop);
						this.GetBatch().Draw(this.WhiteTexture, rightPadding, ColorScheme.Backdrop);
						this.GetBatch().Draw(this.WhiteTexture, bottomPadding, ColorScheme.Backdrop);

						this.GetBatch().End();
					}

					// Render post processing if applicable.
					if (this.postProcessing)
					{
						// Perform draw sequence.
						this.renderer.Render(gameTime, MainGame.PendingSnapshot, MainGame.BloomTarget, GameAssets.ToolbarBottom);

						// Flag has drawn effect.
						if (MainGame.PendingSnapshot)
						{
							MainGame.PendingSnapshot = false;
						}

						// Draw on top of the processed image.
						this.scene.DrawAfterBloom(gameTime);
					}
					else
					{
						// Post processing is off, draw render target to screen.
						this.graphics.GraphicsDevice.SetRenderTarget(null);
						this.rsBound.Width = base.GraphicsDevice.PresentationParameters.BackBufferWidth;
						this.rsBound.Height = base.GraphicsDevice.PresentationParameters.BackBufferHeight;
						this.GetBatch().Begin();
						this.GetBatch().Draw(this.sceneTarget, this.rsBound, ColorScheme.Normal);
						this.GetBatch().End();
					}
				}
				else
				{
					// scene is null, we're not loaded properly, just show a red screen
					base.GraphicsDevice.Clear(Color.Red);
				}

				// Draw overlay on top of everything.
				if (this.overlayVisible)
				{
					this.GetBatch().Begin();
					// The overlay texture is drawn at the mouse position, after the scene and any
					// post-processing.
					this.GetBatch().Draw(this.overlayTexture, InputManager.MousePosition, ColorScheme.Normal);
					this.GetBatch().End();
				}

				base.Draw(gameTime);
				// base.Draw draws any registered game components before the info log.
				this.DrawInfoLog();
			}
			catch (Exception ex)
			{
				// The exception is logged first. If the exact scene type is LoadingScene, the
				// stored resolution is applied again and the thread sleeps one second before
				// HasFailed is set.
				LogException(ex);

				if (this.scene.GetType().Equals(typeof(LoadingScene)))
				{
					this.ApplyResolution(SaveStorage.Data.FullScreen, SaveStorage.Data.ResolutionIndex);
					Thread.Sleep(1000);
				}

				this.HasFailed = true;
				this.FailureException = ex;
			}
		}
		else
		{
			// draws exception
			base.GraphicsDevice.Clear(Color.Black);
			spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.NonPremultiplied);
			// Error screen: the message in yellow at (100, 100) and the stack trace in gray 30
			// pixels below, both passed through SafeNameString.
			spriteBatch.DrawString(ErrorFont, GameUtilities.SafeNameString(this.FailureException.Message), new Vector2(100f, 100f), Color.Yellow);
			spriteBatch.DrawString(ErrorFont, GameUtilities.SafeNameString(this.FailureException.StackTrace), new Vector2(100f, 130f), Color.LightGray);
			spriteBatch.End();
		}
	}

	private void DrawInfoLog()
	{
		this.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
		spriteBatch.End();

		// Draw debug label if active.
		if (debugLabel != null && debugFont != null)
		{
			this.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
			this.GetBatch().End();
		}
	}

	/// <summary>
	/// The width is always 1280. The height is 720 when the back buffer is widescreen and 1024
	/// otherwise. The viewport is set after binding the target so that it covers the whole target
	/// and keeps the device's current depth range.
	/// </summary>
	private void SetUpGraphics()
	{
		if (this.sceneTarget == null || this.sceneTarget.IsDisposed)
		{
			if (this.IsWideScreen())
			{
				this.sceneTarget = new RenderTarget2D(this.graphics.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
			}
			else
			{
				this.sceneTarget = new RenderTarget2D(this.graphics.GraphicsDevice, 1280, 1024, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
			}
		}

		base.GraphicsDevice.SetRenderTarget(this.sceneTarget);

		Viewport v = new Viewport();
		v.X = 0;
		v.Y = 0;
		v.Width = this.sceneTarget.Width;
		v.Height = this.sceneTarget.Height;

		v.MinDepth = base.GraphicsDevice.Viewport.MinDepth;
		v.MaxDepth = base.GraphicsDevice.Viewport.MaxDepth;

		base.GraphicsDevice.Viewport = v;
	}

	/// <summary>
	/// For example, on a 1920x1080 monitor, windowed mode with index 2 requests 1728x972, while
	/// full-screen mode requests 1920x1080. After ApplyChanges the scene target is disposed so it
	/// is rebuilt to match the new mode. The center is then recomputed, here to (864, 486).
	/// </summary>
	public void ApplyResolution(bool useFullScreen, int i)
	{
		// Size comes from the default adapter's current display mode, whichever monitor holds the
		// window.
		DisplayMode screen = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;

		this.WindowSize.X = screen.Width;
		this.WindowSize.Y = screen.Height;
		this.ScaledWindowSize.X = (int)((this.ResolutionScales[i] * this.WindowSize.X));
		this.ScaledWindowSize.Y = (int)((this.ResolutionScales[i] * this.WindowSize.Y));

		// Update window with preferred.
		if (useFullScreen)
		{
			this.graphics.PreferredBackBufferWidth = this.WindowSize.X;
			this.graphics.PreferredBackBufferHeight = this.WindowSize.Y;
			this.graphics.IsFullScreen = true;
		}
		else
		{
			this.graphics.PreferredBackBufferWidth = this.ScaledWindowSize.X;
			this.graphics.PreferredBackBufferHeight = this.ScaledWindowSize.Y;
			this.graphics.IsFullScreen = false;
		}

		// Apply graphics changes.
		this.graphics.GraphicsProfile = GraphicsProfile.Reach;
		this.graphics.ApplyChanges();

		GameUtilities.SafeDispose(this.sceneTarget);
		this.center.X = this.graphics.GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
		this.center.Y = this.graphics.GraphicsDevice.PresentationParameters.BackBufferHeight / 2;
	}

	// Centers a rectangle based on the render target size and rectangle size.
	public void CenterRect(ref Rectangle r)
	{
		// Centers against the scene target's size, not the window's, so the rectangle is in
		// render-target coordinates.
		GameUtilities.CreateCenteredRect(this.GetTargetWidth(), this.GetTargetHeight(), ref r);
	}

	public void CenterRectHorizontally(ref Rectangle r)
	{
		GameUtilities.CreateHorizontalCenteredRect(this.GetTargetWidth(), ref r);
	}

	/// <summary>
	/// Only X and Width are scaled; Y and Height are copied unchanged. For example, X 100 and Width
	/// 200 with offset 0.5 give X 50 and Width 100.
	/// </summary>
	public void ScaleRect(Rectangle r, ref Rectangle o, float offset)
	{
		o.X = (int)(r.X * offset);
		o.Width = (int)(r.Width * offset);
		o.Y = r.Y;
		o.Height = r.Height;
	}

	/// <summary>
	/// Settings are saved before base.OnExiting runs. The writer is closed last so that the second
	/// message is still written; any Log call after this cannot write.
	/// </summary>
	protected override void OnExiting(object sender, ExitingEventArgs e)
	{
		Log(LocalizedText.Get(184339378));

		SaveStorage.Save();

		base.OnExiting(sender, e);
		Log(LocalizedText.Get(184339352));

		// Close write stream.
		logWriter.Close();
	}

	/// <summary>
	/// Returns a viewport covering the whole scene target with depth 0 to 1, without changing the
	/// device's viewport.
	/// </summary>
	public Viewport GetViewport()
	{
		return new Viewport
		{
			X = 0,
			Y = 0,
			Width = this.sceneTarget.Width,
			Height = this.sceneTarget.Height,
			MinDepth = 0,
			MaxDepth = 1
		};
	}

	/// <summary>
	/// This only calls spriteBatch.Draw, so the caller must have a Begin open. The background is
	/// the text width plus 30 per icon plus 15, and 35 tall. For example, 100 pixels of text with
	/// two icons gives 175. Icons are 28x28 at 32-pixel steps from x + 5, and the text follows two
	/// pixels after the last icon.
	/// </summary>
	public void DrawLabelWithIcons(string text, Texture2D icon1, Texture2D icon2, Texture2D icon3, int x, int y, Color bloomColor, Color bgColor)
	{
		int textLength = (int)this.ErrorFont.MeasureString(text).X;
		int sizeLength = textLength;
		sizeLength += (icon1 == null) ? 0 : 30;
		sizeLength += (icon2 == null) ? 0 : 30;
		sizeLength += (icon3 == null) ? 0 : 30;

		// Draw text background if it has color.
		if (bgColor.A > 0)
		{
			this.rScreen.X = x;
			this.rScreen.Y = y;
			this.rScreen.Width = (sizeLength + 15);
			this.rScreen.Height = 35;
			this.spriteBatch.Draw(GameAssets.ButtonIdle, this.rScreen, bgColor);
		}

		// Arrange icons.
		int loc = x + 5;
		this.rScreen.Y = y + 3;
		this.rScreen.Width = 28;
		this.rScreen.Height = 28;

		if (icon1 != null)
		{
			this.rScreen.X = loc;
			this.spriteBatch.Draw(icon1, this.rScreen, bloomColor);
			loc += 32;
		}

		if (icon2 != null)
		{
			this.rScreen.X = loc;
			this.spriteBatch.Draw(icon2, this.rScreen, bloomColor);
			loc += 32;
		}

		if (icon3 != null)
		{
			this.rScreen.X = loc;
			this.spriteBatch.Draw(icon3, this.rScreen, bloomColor);
			loc += 32;
		}

		// Draw text.
		if (text != null)
		{
			this.timeScreenPos.X = loc + 2;
			this.timeScreenPos.Y = y + 6;
			this.spriteBatch.DrawString(this.ErrorFont, text, this.timeScreenPos, bloomColor);
		}
	}

	public void DrawLabel(string text, Texture2D icon1, Texture2D icon2, Texture2D icon3, int x, int y, Color c)
	{
		// Pass default transparent color
		this.DrawLabelWithIcons(text, icon1, icon2, icon3, x, y, c, Palette.Transparent);
	}

	public float GetWidthRatio()
	{
		// Converts window pixels to scene-target pixels. For example, a 1280-wide target in a
		// 1920-wide client gives 0.667, so a mouse x of 960 maps to 640.
		return sceneTarget.Width / (float)this.window.ClientBounds.Width;
	}

	public float GetHeightRatio()
	{
		return sceneTarget.Height / (float)this.window.ClientBounds.Height;
	}

	// Other names the scenes use for the members above.
	public SpriteBatch GetSpriteBatch() => this.GetBatch();
	public RenderTarget2D GetScreenTexture() => this.GetSceneTarget();
	public Renderer GetBloomSettings() => this.GetRenderer();
	public void ResetViewport(bool value) => this.SetPostProcessing(value);
	public Vector2 GetScreenCenter() => this.GetCenter();
	public ScreenManager GetScreenManager() => this.GetScreens();
	public GraphicsDevice GetGraphicsDevice() => this.GraphicsDevice;
	public void ChangeScreen(Screen2 newScene) => this.SetScene(newScene);
	public int GetScreenWidth() => this.GetTargetWidth();
	public int GetWindowWidth() => this.GetTargetWidth();
	public int GetScreenHeight() => this.GetTargetHeight();
	public ContentLoader mContent => this.Content;
	public Texture2D PixelTexture => this.WhiteTexture;
	/// <summary>
	/// The HUD margins: the left and top title-safe padding.
	/// </summary>
	public int HudOffsetX => this.SafeLeft;
	public int HudOffsetY => this.SafeTop;
	public SpriteFont HUDFont => this.HudFont;
	public SpriteFont mTextFont => this.HudFont;
	public SpriteFont monoFontSmall => this.HudFont;
	public SpriteFont HUDOutlineFont => this.MenuFont;
	public SpriteFont SmallFont => this.TooltipFont;
	public SpriteFont mImpactFont => this.BodyFont;
	public SpriteFont mImpactFontBig => this.TitleFont;

	/// <summary>
	/// Applies the stored display mode: full screen or the stored window size.
	/// </summary>
	public void ApplySettings(SaveData settings)
	{
		this.ApplyResolution(settings.FullScreen, settings.ResolutionIndex);
	}

	/// <summary>
	/// The button texture that the in-game labels are centred across.
	/// </summary>
	public Texture2D GetBackButtonT2D()
	{
		return GameAssets.ButtonIdle;
	}
}


/// <summary>
/// Keeps a linked list of GameScreen controls, with one focused control, plus the last mouse
/// position that HandleMouse saw. Mouse clicks in HandleKey are checked against that saved
/// position.
/// </summary>
public sealed class ScreenManager 
{
	private ObjectHandler changeActiveElementEvent;
	private MainGame game;
	private LinkedList<GameScreen> elementMenu;
	private GameScreen activeElement;
	private int mosXPos;
	private int mosYPos;

	public ScreenManager(MainGame game)
	{
		this.elementMenu = new LinkedList<GameScreen>();
		this.game = game;
	}

	// Events.
	public void AddChangedHandler(ObjectHandler action)
	{
		// A lock-free swap. It builds the combined delegate from the value it read, and stores it
		// only if the field still holds that value; otherwise it retries with the newer value.
		// This way concurrent adds and removes are not lost.
		ObjectHandler current = this.changeActiveElementEvent;
		ObjectHandler temp;
		do
		{
			temp = current;
			ObjectHandler newEvent = (ObjectHandler)Delegate.Combine(temp, action);
			current = Interlocked.CompareExchange(ref this.changeActiveElementEvent, newEvent, temp);
		}
		while (current != temp);
	}
	public void RemoveChangedHandler(ObjectHandler action)
	{
		ObjectHandler current = this.changeActiveElementEvent;
		ObjectHandler temp;
		do
		{
			temp = current;
			ObjectHandler newEvent = (ObjectHandler)Delegate.Remove(temp, action);
			current = Interlocked.CompareExchange(ref this.changeActiveElementEvent, newEvent, temp);
		}
		while (current != temp);
	}

	// Game.
	public MainGame GetGame()
	{
		return this.game;
	}

	// Element menu list.
	public LinkedList<GameScreen> GetScreenList()
	{
		return this.elementMenu;
	}

	// Current active element.
	public GameScreen GetCurrentScreen()
	{
		return this.activeElement;
	}

	/// <summary>
	/// Does nothing if the control is already focused or cannot take focus, so element must not be
	/// null. Focus is set before the change event fires, so handlers see the new control through
	/// GetCurrentScreen.
	/// </summary>
	public void SetCurrentScreen(GameScreen element)
	{
		if (this.activeElement == element || !element.CanFocus()) // If currently active element, or element not focusable; leave.
		{
			return;
		}

		// If an active element exists, set Is Active to false.
		if (this.activeElement != null && this.activeElement != element)
		{
			this.activeElement.SetFocused(false);
		}

		// Set element to active.
		if (!element.IsFocused())
		{
			element.SetFocused(true);
		}

		this.activeElement = element;

		// Action event.
		if (this.changeActiveElementEvent != null)
		{
			this.changeActiveElementEvent(element, null, 0);
		}
	}

	public void DrawScreens(GameTime gameTime)
	{
		float elapsedSeconds = gameTime.ElapsedGameTime.Milliseconds / 1000f;
		// Controls are visited in list order, and hidden ones are skipped. Adding to or removing
		// from the list during this loop makes the LinkedList enumerator throw.
		foreach (GameScreen element in this.elementMenu)
		{
			if (element.IsVisible())
			{
				element.Draw(elapsedSeconds);
			}
		}
	}

	public void UpdateScreens(GameTime gameTime)
	{
		float elapsedSeconds = gameTime.ElapsedGameTime.Milliseconds / 1000f;
		foreach (GameScreen element in this.elementMenu)
		{
			if (element.IsVisible())
			{
				element.Update(elapsedSeconds);
			}
		}
	}

	public void SelectPreviousScreen()
	{
		// If no object is currently highlighted.
		if (this.activeElement == null)
		{
			// Highlight first element in the menu.
			this.SetCurrentScreen(this.elementMenu.First.Value);
			return;
		}

		// Find current object.
		LinkedListNode<GameScreen> node = this.elementMenu.Find(this.activeElement);

		// If it has a previous object.
		if (node != null && node.Previous != null)
		{
			// Set that as the current object.
			this.SetCurrentScreen(node.Previous.Value);
		}
		else if (node != null && node.Previous == null)
		{
			// No more object to go backwards to, so use the last one in list.
			this.SetCurrentScreen(this.elementMenu.Last.Value);
		}
		else
		{
			// Current menu not found.
			this.SetCurrentScreen(this.elementMenu.First.Value);
		}
	}

	public void SelectNextScreen()
	{
		// If no object is currently highlighted.
		if (this.activeElement == null)
		{
			// Highlight first element in the menu.
			this.SetCurrentScreen(this.elementMenu.First.Value);
			return;
		}

		// Find current object.
		LinkedListNode<GameScreen> node = this.elementMenu.Find(this.GetCurrentScreen());

		// If it has a next object.
		if (node != null && node.Next != null)
		{
			// Set that as the current object.
			this.SetCurrentScreen(node.Next.Value);
		}
		else if (node != null && node.Next == null)
		{
			// No more object to go forward to, so use the first one in list.
			this.SetCurrentScreen(this.elementMenu.First.Value);
		}
		else
		{
			// Current menu not found.
			this.SetCurrentScreen(this.elementMenu.First.Value);
		}
	}

	public void HandleKey(InputAction key, int modifier)
	{
		if (key == InputAction.Up)
		{
			this.SelectNextScreen();
		}
		else if (key == InputAction.Down)
		{
			this.SelectPreviousScreen();
		}
		else
		{
			// Mouse input will check mouse hover.
			if (key == InputAction.MouseLeft || key == InputAction.MouseRight)
			{
				// A click reaches the focused control only when the last position from HandleMouse
				// lies inside it. Any other action goes to the focused control whatever the mouse
				// position.
				if (this.game.GetScreens().activeElement != null && this.game.GetScreens().activeElement.ContainsPoint(this.mosXPos, this.mosYPos))
				{
					this.activeElement.OnTextInput(key, modifier); // Perform normal key input on highlighted object.
					return;
				}
			}
			else
			{
				if (this.activeElement != null)
				{
					this.activeElement.OnTextInput(key, modifier);
				}
			}
		}
	}

	public void HandleMouse(int x, int y)
	{
		// Set mouse position for other controls to work.
		this.mosXPos = x;
		this.mosYPos = y;

		// Looks if mouse is hovering over a button in the menu.
		foreach (GameScreen element in this.elementMenu)
		{
			// Check if mouse is over the element and it supports the mouse. Then set it active.
			if (element.ContainsPoint(x, y) && element.IsSelected())
			{
				this.SetCurrentScreen(element);
				break;
			}
		}
	}

	public void ClearScreens()
	{
		// Focus is dropped without calling SetFocused(false) on the old control and without
		// raising the change event.
		this.activeElement = null;
		this.elementMenu.Clear();
	}

	public void HandleKey(Keys k, int modifier, bool isPressed)
	{
		// Only the key is passed on; modifier and isPressed are ignored.
		if (this.activeElement != null)
		{
			this.activeElement.OnKeyDown(k);
		}
	}

	// Other names the menus use for the members above.
	public LinkedList<GameScreen> GetControls() => this.GetScreenList();
	public LinkedList<GameScreen> GetEntities() => this.GetScreenList();
	public LinkedList<GameScreen> GetScreens() => this.GetScreenList();
	public void SetFocus(GameScreen element) => this.SetCurrentScreen(element);
	public GameScreen GetFocused() => this.GetCurrentScreen();
	public void Focus(GameScreen element) => this.SetCurrentScreen(element);
	public void Deactivate() => this.ClearScreens();
	public void HandleInput(InputAction key, int modifier) => this.HandleKey(key, modifier);

	/// <summary>
	/// Controls are added with AddFirst, so the list runs opposite to the screen order: the next
	/// control on screen is the previous node, as HandleKey already does for Up and Down.
	/// </summary>
	public void FocusNext() => this.SelectPreviousScreen();
	public void FocusPrevious() => this.SelectNextScreen();
}
