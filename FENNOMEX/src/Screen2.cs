/*
 * Serves as the base for screens, also reachable through the global alias GameSceneBase. Each
 * instance creates its own content loader, tracks whether it has been loaded and initialized, and
 * exposes virtual draw, update and input hooks that do nothing by default. Initialize calls Load
 * first if needed, and Dispose releases the loader's content.
 */
global using GameSceneBase = Screen2;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

public class Screen2
{
    public static readonly Rectangle DefaultBounds = new Rectangle(0, 0, 1280, 720);
    /// <summary>
    /// Static, so every screen shares one dictionary; 10 is only its starting capacity.
    /// </summary>
    public static Dictionary<string, Screen2> Screens = new Dictionary<string, Screen2>(10);
    protected ContentLoader contentManager;
    protected MainGame game;
    protected bool isLoaded;
    protected bool isInitialized;

    public Screen2(MainGame mainGame)
    {
        game = mainGame;
        contentManager = new ContentLoader(mainGame.Services, MainGame.ContentDirectory);
        contentManager.RootDirectory = LocalizedText.byx(184334639);
    }

    public virtual void Load()
    {
        // The base only sets the flag, so repeated calls change nothing.
        if (!isLoaded)
        {
            isLoaded = true;
        }
    }

    public virtual void Initialize()
    {
        // Lets callers call Initialize without a prior Load.
        if (!isLoaded)
        {
            Load();
        }
        isInitialized = true;
    }

    public virtual void Dispose()
    {
        // Content is unloaded before the loader itself is disposed; neither may be used
        // afterwards.
        contentManager.Unload();
        contentManager.Dispose();
    }

    public virtual void Draw(GameTime gameTime)
    {
        game.GraphicsDevice.Clear(Palette.LightBlueTint);
    }

    public virtual void DrawAfterBloom(GameTime gameTime)
    {
    }

    public virtual void Update(GameTime gameTime)
    {
    }

    public virtual void OnKeyPressed(InputAction key, int playerIndex, bool repeated)
    {
    }

    public virtual void OnKeyDown(InputAction key, int playerIndex, bool repeated)
    {
    }

    public virtual void OnKeyUp(InputAction key, int playerIndex, bool repeated)
    {
    }

    public virtual void OnMouseMove(int x, int y)
    {
    }

    /// <summary>
    /// Raw key presses, also used for text entry.
    /// </summary>
    public virtual void OnKeyDown2(Keys key, int playerIndex, bool repeated)
    {
    }

    /// <summary>
    /// Whether SetScene may dispose this screen when it is replaced.
    /// </summary>
    public virtual bool CanDispose()
    {
        return true;
    }

    public bool IsSceneLoaded()
    {
        return isLoaded;
    }

    /// <summary>
    /// The game, under the name the in-game pieces use.
    /// </summary>
    protected MainGame GameApp
    {
        get { return game; }
    }
}
