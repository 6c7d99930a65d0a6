/*
 * Shows a loading screen while a target scene loads, then plays a short transition before the
 * player can continue into that scene. Each Draw advances GameAssets' staged loading by one step.
 * Once that reports complete, Draw starts a background thread, once only, to run the target
 * scene's Load. Update polls the target's IsSceneLoaded, then enters story mode and counts
 * m_StartStoryTime down from BlendOverTime, easing the renderer's post-processing and spawning
 * snow. At zero, DrawAfterBloom draws the story page, and OnKeyPressed accepts Fire, Start or Back
 * to switch to the loaded scene.
 */
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using RendaTro;
using RendaTro.GameModel;
using RendaTro.Engine2D.ParticleEngine;

namespace FENNOMEX.Scene
{
    public class LoadingScene : Screen2
    {
        /// <summary>
        /// Length of the transition in seconds. Update resets m_StartStoryTime to this when the
        /// story starts, and Draw divides the remaining time by it to size the letterbox bars.
        /// </summary>
        public const float BlendOverTime = 5;

        /// <summary>
        /// Background thread that runs StartLoading; m_Loading ensures it is created at most once.
        /// </summary>
        Thread m_Loader;

        /// <summary>
        /// Scene that is loaded in the background and switched to once the player confirms. Update
        /// calls IsSceneLoaded on it every frame, so the constructor must receive a non-null scene.
        /// </summary>
        Screen2 m_ToLoad;

        // Scene intro stuff.
        Texture2D m_Loadtex;
        Rectangle m_BGDest;
        Rectangle m_BGSrc;

        Rectangle m_DrawLoadingBarDest;
        Rectangle m_DrawLoadingBarSrc;
        Rectangle m_DrawLoadingFillDest;
        Rectangle m_DrawLoadingFillSrc;

        Texture2D m_LoadBar;
        Texture2D m_LoadFill;
        Texture2D m_BG;

        Vector2 m_LoadingPos;
        Vector2 m_StoryPos;
        Vector2 m_LoadingSongPos;
        Vector2 m_PressEnterPos;
        Vector2 m_SongTitlePos;
        Vector2 m_DebugTextPos;
        Vector2 m_DebugTextSize;

        // Story params.
        bool m_FinishedLoading;
        /// <summary>
        /// Becomes true once the target scene reports loaded and is never reset. From then on, Draw
        /// shows the snow and story text instead of the progress bar.
        /// </summary>
        bool m_PlayStory;
        /// <summary>
        /// Emitter for the story page; it is null until Update starts the story.
        /// </summary>
        ParticleEmitter m_PageManager;

        public static Texture2D USFlag;

        float m_AlphaStory;
        /// <summary>
        /// Set when the loader thread starts, so Draw never starts a second one.
        /// </summary>
        bool m_Loading;
        /// <summary>
        /// Seconds spent in DrawStory; drives the fade-in and the delay before random sounds.
        /// </summary>
        float m_StoryOpacity;

        int m_CurrentStoryPage;
        Rectangle m_StoryBounds;

        public float mSpawnSoundTimer;
        public int mPlaySong;

        string m_LoadingText = LocalizedText.Get(184334653);
        string m_StoryText = LocalizedText.Get(184334607);
        string m_LoadingSongText = LocalizedText.Get(184334822);
        string m_PressEnterText = LocalizedText.Get(184334811);

        float m_LoadScale = 1.0f;
        /// <summary>
        /// Remaining transition time in seconds. Update replaces the initial 5 with BlendOverTime
        /// when the story starts, then counts it down. At or below zero it is the condition for
        /// DrawStory and for accepting input.
        /// </summary>
        float m_StartStoryTime = 5f;

        private int[] startLetters = new int[] { 17, 18, 21, 22, 83, 84, 85, 86 };

        public ParticleManager2D m_ParticleSnow = new ParticleManager2D(100);

        /// <summary>
        /// Scratch rectangle reused by many draw calls; each use sets the fields it needs before
        /// drawing.
        /// </summary>
        Rectangle m_SplashRect = new Rectangle();

        /// <summary>
        /// Stores the scene to load and loads the textures the loading screen draws.
        /// GameAssets.SpareTexture goes through game.Content rather than this scene's
        /// contentManager.
        /// </summary>
        public LoadingScene(MainGame game, Screen2 sceneToLoad)
            : base(game)
        {
            m_ToLoad = sceneToLoad;

            GameAssets.SpareTexture = game.Content.Load<Texture2D>("Misc/MusicByTitle");

            m_Loadtex = contentManager.Load<Texture2D>("GUI/emitterbg");
            m_LoadBar = contentManager.Load<Texture2D>("GUI/loadbar");
            m_LoadFill = contentManager.Load<Texture2D>("GUI/loadfill");
            m_BG = contentManager.Load<Texture2D>("GUI/buildnotice");
        }

        public static float currentWtfTimer = 0;
		public static Texture2D currentWtf = null;
        public static float currentCurrentX = 100;
        public static float currentCurrentY = 400;
        /// <summary>
        /// Computes the layout once. The background and texts are centred on the target size, and
        /// the two status messages share one spot because only one of them shows at a time.
        /// </summary>
        public override void Initialize()
        {
            GameAssets.InitializeBasics(game.Content);

            GameUtilities.CreateRectangleFromTexture(m_Loadtex, ref m_BGSrc);
            m_BGDest = m_BGSrc;
            game.CenterRect(ref m_BGDest);

            GameUtilities.VerticalAndHorizontalCenterTextInRect(
                game.GetTargetWidth(),
                game.GetTargetHeight(),
                m_LoadingText,
                game.TitleFont,
                ref m_LoadingPos);
            GameUtilities.VerticalAndHorizontalCenterTextInRect(
                game.GetTargetWidth(),
                game.GetTargetHeight(),
                m_StoryText,
                game.TitleFont,
                ref m_StoryPos);
            GameUtilities.VerticalAndHorizontalCenterTextInRect(
                game.GetTargetWidth(),
                game.GetTargetHeight(),
                m_LoadingSongText,
                game.TitleFont,
                ref m_LoadingSongPos);
            // Overrides the centred Y; on a 720-pixel target this is 144, the same Y the
            // press-enter text gets below.
            m_LoadingSongPos.Y = game.GetTargetHeight() * 0.2f;
            GameUtilities.VerticalAndHorizontalCenterTextInRect(
                game.GetTargetWidth(),
                game.GetTargetHeight(),
                m_PressEnterText,
                game.TitleFont,
                ref m_PressEnterPos);
            m_PressEnterPos.Y = game.GetTargetHeight() * 0.2f;

            GameUtilities.CreateRectangleFromTexture(m_LoadBar, ref m_DrawLoadingBarSrc);
            m_DrawLoadingBarDest = m_DrawLoadingBarSrc;
            GameUtilities.ScaleRect(ref m_DrawLoadingBarDest, m_LoadScale);

            game.CenterRect(ref m_DrawLoadingBarDest);
            // The bar keeps its centred X and sits 60 pixels below the loading text.
            m_DrawLoadingBarDest.Y = (int)m_LoadingPos.Y + 60;

            // The fill starts with zero width; Draw widens its source and destination together
            // each frame.
            m_DrawLoadingFillSrc = new Rectangle(0, 0, 0, m_LoadFill.Height);
            m_DrawLoadingFillDest = m_DrawLoadingBarDest;

            USFlag = game.Content.Load<Texture2D>("Scenes/USFlag");

            // Anchor for the credit image: 390 pixels from the right edge and SafeTop + 100 above
            // the bottom. Draw places the image 50 pixels higher.
            m_SongTitlePos = new Vector2(game.GetTargetWidth() - 390, game.GetTargetHeight() - (game.SafeTop + 100));
        }

        public override void Draw(GameTime gameTime)
        {
            // Milliseconds is the whole-millisecond component of the TimeSpan, so a 16.7 ms frame
            // gives 0.016.
            float elapsedSec = gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
            // Loads one more stage of GameAssets each frame on the render thread, so the bar's
            // progress advances between frames.
            GameAssets.LoadNextStage(game.Content);

            // The target scene's own loading begins only after the basic assets are done.
            if (GameAssets.LoadComplete && !m_Loading)
            {
                m_Loader = new Thread(new ThreadStart(StartLoading));
                m_Loader.Start();
                m_Loading = true;
            }

            game.GraphicsDevice.Clear(Palette.Black);
            game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            game.GetBatch().Draw(m_Loadtex, m_BGDest, m_BGSrc, Palette.White);

            m_SplashRect.X = 150;
            m_SplashRect.Y = 260;
            m_SplashRect.Width = USFlag.Width;
            m_SplashRect.Height = USFlag.Height;
            game.GetBatch().Draw(USFlag, m_SplashRect, null, Palette.White);

            m_SplashRect.X = (int)m_SongTitlePos.X;
            m_SplashRect.Y = (int)m_SongTitlePos.Y - 50;
            m_SplashRect.Width = 250;
            m_SplashRect.Height = 70;
            game.GetBatch().Draw(GameAssets.SpareTexture, m_SplashRect, ColorScheme.AllWhite);

            float currentTime = 0.0f;
            Color currentColor = Color.White;
            if (!m_PlayStory)
            {
                if (!m_PlayStory || (m_PlayStory && currentTime > 0.0f))
                {
                    // Below 80% progress the dimmed loading message shows; from 80% on, the
                    // press-enter message replaces it at the same position.
                    if (GameAssets.GetLoadProgress() < 0.8f)
                    {
                        game.GetBatch().DrawString(
                            game.TitleFont, m_LoadingSongText,
                            m_LoadingSongPos, Palette.Dim);
                    }
                    else
                    {
                        // Plays the sound only on the first frame past 80%.
                        if (!m_FinishedLoading)
                        {
                            SoundPlayer.PlaySfx(SfxType.BUILDSTAR);
                            m_FinishedLoading = true;
                        }

                        game.GetBatch().DrawString(
                            game.TitleFont,
                            m_PressEnterText,
                            m_PressEnterPos,
                            Palette.Highlight);
                    }

                    // Draw the image above and the progress bar.
                    game.GetBatch().DrawString(
                        game.TitleFont, m_LoadingText,
                        m_LoadingPos, currentColor);
                    game.GetBatch().Draw(m_LoadBar, m_DrawLoadingBarDest, m_DrawLoadingBarSrc, currentColor);

                    // Source and destination widths change together, so the fill is cropped from
                    // its left edge rather than stretched. For example, a 400-pixel fill at 0.5
                    // progress and scale 1 shows its left 200 pixels. The destination keeps the
                    // bar's X and Y copied in Initialize.
                    m_DrawLoadingFillDest.Width = m_DrawLoadingFillSrc.Width = (int)(m_LoadFill.Width * GameAssets.GetLoadProgress() * m_LoadScale);
                    game.GetBatch().Draw(m_LoadFill, m_DrawLoadingFillDest, m_DrawLoadingFillSrc, currentColor);
                    // The last loaded file name is centred 45 pixels below the fill, on a backdrop
                    // padded 8 pixels left and right and 2 pixels above and below.
                    m_DebugTextSize = game.ErrorFont.MeasureString(GameAssets.LastLoadedFileName);
                    m_DebugTextPos.X = (game.GetTargetWidth() - m_DebugTextSize.X) / 2f;
                    m_DebugTextPos.Y = m_DrawLoadingFillDest.Y + 45;

                    m_SplashRect.X = (int)m_DebugTextPos.X - 8;
                    m_SplashRect.Y = (int)m_DebugTextPos.Y - 2;
                    m_SplashRect.Width = (int)m_DebugTextSize.X + 16;
                    m_SplashRect.Height = (int)m_DebugTextSize.Y + 4;
                    game.GetBatch().Draw(game.WhiteTexture, m_SplashRect, Palette.Shadow);
                    game.GetBatch().DrawString(game.ErrorFont, GameAssets.LastLoadedFileName, m_DebugTextPos, Palette.Shadow);

                    // Drawing again 2 pixels up and left in white, over the first draw, gives a
                    // drop shadow.
                    m_DebugTextPos.X -= 2;
                    m_DebugTextPos.Y -= 2;

                    game.GetBatch().DrawString(game.ErrorFont, GameAssets.LastLoadedFileName, m_DebugTextPos, Palette.White);
                }
            }
            else
            {
                // Story mode replaces the progress display with snow and the story text; DrawSnow
                // draws into the batch already begun above.
                DrawSnow(elapsedSec);
                game.GetBatch().DrawString(
                       game.TitleFont, m_StoryText, m_StoryPos, Palette.Highlight);
            }

            // Moves the scratch rectangle to the top-left for the top letterbox bar.
            m_SplashRect.X = m_SplashRect.Y = 0;

            // Scale for the letterbox bars: 1 while loading, then the remaining fraction of the
            // transition, so the bars shrink away as m_StartStoryTime runs down.
            float alphaHack = 1.0f;
            if (m_PlayStory)
            {
                alphaHack = m_StartStoryTime / BlendOverTime;
            }

            // Draw bars
            m_SplashRect.Width = game.GetTargetWidth();
            // On a 720-pixel target, the top bar is 72 pixels tall while loading and 36 pixels
            // tall halfway through the transition (alphaHack 0.5).
            m_SplashRect.Height = (int)(game.GetTargetHeight() * (0.1f * alphaHack));
            game.GetBatch().Draw(game.WhiteTexture, m_SplashRect, Palette.Black);

            // The bottom bar reuses this height, and its top moves down with it: 720 × 0.9 = 648
            // while loading, 720 × 0.95 = 684 at alphaHack 0.5. It therefore stays flush with the
            // bottom edge.
            m_SplashRect.Y = (int)(game.GetTargetHeight() * (0.9f + 0.1f * (1.0f - alphaHack)));
            game.GetBatch().Draw(game.WhiteTexture, m_SplashRect, Palette.Black);

            game.GetBatch().End();
        }

        /// <summary>
        /// Draws the story page only once the transition countdown has finished.
        /// </summary>
        public override void DrawAfterBloom(GameTime gameTime)
        {
            float elapsedSec = gameTime.ElapsedGameTime.Milliseconds / 1000.0f;

            float currentTime = m_StartStoryTime;

            if (m_PlayStory && currentTime <= 0)
            {
                DrawStory(elapsedSec);
            }
        }

        /// <summary>
        /// Draws the story page: a dark red backing and splash background fading in, the page
        /// emitter, the notice image and the continue label. It is called only from DrawAfterBloom
        /// after the countdown, by which point Update has created m_PageManager.
        /// </summary>
        public void DrawStory(float elapsedSec)
        {
            Rectangle srcRect = Rectangle.Empty;

            // With a fade factor of m_StoryOpacity / 4, the layers reach full strength after 4
            // seconds on the page.
            m_StoryOpacity += elapsedSec;

            // This creates a gradual start to the background effect
            Color currentColor = Palette.Fade(Color.White, m_StoryOpacity / 4.0f);

            // This creates a gradual start to the blood spatter effect
            Color currentColor2 = Palette.Fade(Color.White, m_StoryOpacity / 4.0f);
            // Caps the splash layers' alpha at 205 of 255, so they never become fully opaque.
            if (currentColor2.A > 205) currentColor2.A = 205;

            game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            srcRect.X = 0;
            srcRect.Y = 0;
            // srcRect serves as the destination covering the whole window client area.
            srcRect.Width = game.Window.ClientBounds.Width;
            srcRect.Height = game.Window.ClientBounds.Height;

            // The continue label is centred horizontally on the measured width and placed at 90%
            // of the window height.
            Vector2 continueMsgSize = game.ErrorFont.MeasureString(LocalizedText.Get(184334392));
            int continueMsgPositionX = (int)((game.Window.ClientBounds.Width - continueMsgSize.X) / 2f);
            int continueMsgPositionY = (int)(game.Window.ClientBounds.Height * 0.9f);

            m_SplashRect.X = 0;
            // The backing rectangle reaches 25 pixels past both the top and the bottom of the
            // window.
            m_SplashRect.Y = srcRect.Y - 25;
            m_SplashRect.Width = game.Window.ClientBounds.Width;
            m_SplashRect.Height = srcRect.Height + 50;

            game.GetBatch().Draw(
                game.WhiteTexture,
                m_SplashRect,
                new Color(71, 1, 1, (int)currentColor2.A));

            game.GetBatch().Draw(GameAssets.SplashBackground, m_SplashRect, currentColor2);

            // The batch is ended around the page emitter's Update and Draw, which receive the
            // batch themselves, and begun again afterwards.
            game.GetBatch().End();

            m_PageManager.Update(elapsedSec);
            m_PageManager.Draw(elapsedSec, game.GetBatch());

            game.GetBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            game.GetBatch().Draw(m_BG, srcRect, currentColor);

            // After 6 seconds on the page, each frame has a 1 in 120 chance of a random sound,
            // because Next's upper bound is exclusive. At 60 frames per second that averages about
            // one sound every two seconds.
            if (m_StoryOpacity > 6.0f && GameUtilities.Rand.Next(0, 120) == 0)
            {
                SoundPlayer.PlayRandomSfx();
            }

            game.DrawLabel(
                LocalizedText.Get(184334361),
                GameAssets.TileOverlays[5],
                GameAssets.TileOverlays[10],
                GameAssets.MenuIcons[4],
                continueMsgPositionX, continueMsgPositionY, Palette.AlmostBlack);

            game.GetBatch().End();
        }

        /// <summary>
        /// Draws each live snow particle at its position, scale and faded alpha, flipped
        /// horizontally, skipping null and dead slots. The caller must have begun the batch.
        /// </summary>
        private void DrawSnow(float elapsedSec)
        {
            // Compositing particles!
            foreach (Particle2D particle in m_ParticleSnow.Particles)
            {
                if (particle == null || !particle.IsAlive)
                {
                    continue;
                }

                game.GetBatch().Draw(particle.GetCurrentTexture(),
                                               particle.Pos,
                                               null,
                                               Palette.Fade(Palette.White, particle.CurrentAlpha),
                                               0.0f,
                                               Vector2.Zero,
                                               particle.Scale,
                                               SpriteEffects.FlipHorizontally,
                                               0.0f);
            }
        }

        /// <summary>
        /// Next(0, 4) gives 0 to 3, so each call has a 1 in 4 chance of adding one particle with a
        /// random item icon at a random point in the whole target area. At 60 updates per second
        /// that is about 15 particles a second.
        /// </summary>
        private void AddParticles(float elapsedTime)
        {
            int finalChance = GameUtilities.Rand.Next(0, 4);
            if (finalChance == 0)
            {
                m_SplashRect.X = 0;
                m_SplashRect.Y = 0;
                m_SplashRect.Width = game.GetTargetWidth();
                m_SplashRect.Height = game.GetTargetHeight();
                m_ParticleSnow.AddParticle(
                    GameUtilities.RandomPosInBounds(m_SplashRect),
                    new Vector2(
                        GameUtilities.RandomFloat(-0.01f, 0.01f),
                        GameUtilities.RandomFloat(0.1f, 0.2f)),
                        GameAssets.GetRandomItemIcon(),
                    GameUtilities.RandomFloat(5.0f, 10.0f),
                    null,
                    0.1f,
                    0.9f,
                    0f,
                    GameUtilities.RandomFloat(0.7f, 1.3f));
            }
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSec = gameTime.ElapsedGameTime.Milliseconds / 1000.0f;

            // On the first frame the target reports loaded, this enters story mode, restarts the
            // countdown at BlendOverTime and creates the page emitter. It then returns, so
            // counting down starts on the next frame.
            if (m_ToLoad.IsSceneLoaded() && !m_PlayStory)
            {
                mPlaySong = 0;

                m_PlayStory = true;
                m_StartStoryTime = BlendOverTime;
                m_PageManager = new ParticleEmitter(GameAssets.LogoFrames, 1.0f, 5.0f, 2.0f, 7, new Vector2(0.0f, 1.0f), new Vector2(0.0f, 2.0f), new Vector2(0.0f, 3.6f), new Vector2(0.0f, 1.2f), new Rectangle(-200, -200, game.GetTargetWidth() + 400, game.GetTargetHeight() + 400), new Rectangle(-200, -200, game.GetTargetWidth() + 400, game.GetTargetHeight() + 400));
                return;
            }
            else if (m_PlayStory && m_StartStoryTime <= 0) return;

            if (m_PlayStory)
            {
                // The countdown may step just below zero on the last frame; the checks above, in
                // DrawAfterBloom and in OnKeyPressed all treat that as finished.
                m_StartStoryTime -= elapsedSec;

                // Eases the settings linearly with the elapsed fraction 1 − m_StartStoryTime / 5
                // (5 equals BlendOverTime). At the start, TiltShiftSigma, BlurMag, BloomBase,
                // BloomStrength and ExposureLevel are 1.5, 0.25, 1, 0.8 and 1. Halfway through
                // they are 4, 0.125, 0.5, 0.4 and 0.5, and at zero they are 6.5, 0, 0, 0 and 0.
                game.GetRenderer().TiltShiftSigma = 1.5f + 5.0f * (1.0f - (m_StartStoryTime / 5.0f));
                game.GetRenderer().BlurMag = 0.25f - 0.25f * (1.0f - (m_StartStoryTime / 5.0f));
                game.GetRenderer().BloomBase = 1.0f - 1.0f * (1.0f - (m_StartStoryTime / 5.0f));
                game.GetRenderer().BloomStrength = 0.8f - 0.8f * (1.0f - (m_StartStoryTime / 5.0f));
                game.GetRenderer().ExposureLevel = 1.0f - 1.0f * (1.0f - (m_StartStoryTime / 5.0f));

                m_ParticleSnow.Update(elapsedSec);

                AddParticles(elapsedSec);
            }
        }

        /// <summary>
        /// Fire, Start and Back switch to the loaded scene only after the countdown has ended.
        /// Earlier presses and other keys do nothing here, and the base handler always runs.
        /// </summary>
        public override void OnKeyPressed(InputAction key, int controllerId, bool isGamePad)
        {
            if (m_PlayStory && m_StartStoryTime <= 0.0f)
            {
                switch (key)
                {
                    case InputAction.Fire:
                    case InputAction.Start:
                    case InputAction.Back:
                        game.SetScene(m_ToLoad);
                        break;
                    default:
                        break;
                }
            }

            base.OnKeyPressed(key, controllerId, isGamePad);
        }

        /// <summary>
        /// Runs on m_Loader's thread. The main thread learns the scene is loaded only by polling
        /// IsSceneLoaded in Update.
        /// </summary>
        private void StartLoading()
        {
            m_ToLoad.Load();
        }
    }
}
