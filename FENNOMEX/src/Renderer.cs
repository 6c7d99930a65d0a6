using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// MainGame's post-processing step. Render draws the scene target to the window and, when a
/// snapshot is asked for, a scaled copy of it into the given target. The bloom, look, fade and
/// wipe settings the scenes set are kept here for the effect; this source holds no shader, so no
/// effect is applied and the scene is drawn as it is.
/// </summary>
public sealed class Renderer
{
	private MainGame game;
	private SpriteBatch batch;
	private Rectangle screenRect;
	private bool enabled;
	private bool clockRunning;
	private float clockTime;

	// Bloom.
	public float BloomThreshold;
	public float BlurAmount;
	public float BloomIntensity;
	public float BaseIntensity;
	public float BloomSaturation;
	public float BaseSaturation;

	// Look.
	public float VignetteAmount;
	public float VignetteInner;
	public float VignetteOuter;
	public float NoiseAmount;
	public float ScanlineAmount;
	public float Contrast;
	public float Desaturation;

	// The loading scene's intro ramp.
	public float TiltShiftSigma;
	public float BlurMag;
	public float BloomBase;
	public float BloomStrength;
	public float ExposureLevel;

	// Automatic bloom fade in and out.
	public float AutoFadeInOutTotalTime;
	public float AutoFadeStartFromTime;
	public float AutoFadeInTime;
	public float AutoFadeOutTime;
	public float AutoFadeBloomThreshold;
	public float AutoFadeBloomSigma;
	public float AutoFadeBloomBaseIntensity;

	// Wipes, timed by the clock that UpdateClockTime starts.
	public float RectLeftToRight;
	public float RectLeftToRightLoopAcc;
	public float RectLeftToRightLoopAccFw;
	public float RectLeftToRightLoopAccPos;
	public float RectLeftToRightLoopDelay;
	public float RectLeftToRightLoopMaxDelay;
	public float RightRectFadeQuickInterval;
	public float RightRectFadeSlow;
	public float RightRectFadeSlowLoop;
	public float RightRectFadeQuick;
	public float RightRectFadeQuickLoop;
	public float LeftRectFadeStatic;

	public Renderer(MainGame game)
	{
		this.game = game;
	}

	public void Load()
	{
		this.batch = new SpriteBatch(this.game.GraphicsDevice);
	}

	/// <summary>
	/// Turns the effect on or off once new settings are in place.
	/// </summary>
	public void SetEnabled(bool value)
	{
		this.enabled = value;
	}

	/// <summary>
	/// Restarts the wipe clock, running or stopped.
	/// </summary>
	public void UpdateClockTime(bool running)
	{
		this.clockRunning = running;
		this.clockTime = 0f;
	}

	public void Update(float elapsedSeconds)
	{
		if (this.clockRunning)
		{
			this.clockTime += elapsedSeconds;
		}
	}

	/// <summary>
	/// Draws the scene target to the back buffer. With snapshot set, it is first drawn scaled
	/// into snapTarget. The overlay texture is an input of the effect, which is not applied.
	/// </summary>
	public void Render(GameTime gameTime, bool snapshot, RenderTarget2D snapTarget, Texture2D overlay)
	{
		GraphicsDevice device = this.game.GraphicsDevice;
		RenderTarget2D scene = this.game.GetSceneTarget();

		if (snapshot && snapTarget != null)
		{
			device.SetRenderTarget(snapTarget);
			this.batch.Begin();
			this.batch.Draw(scene, new Rectangle(0, 0, snapTarget.Width, snapTarget.Height), Color.White);
			this.batch.End();
		}

		device.SetRenderTarget(null);
		this.screenRect.Width = device.PresentationParameters.BackBufferWidth;
		this.screenRect.Height = device.PresentationParameters.BackBufferHeight;
		this.batch.Begin();
		this.batch.Draw(scene, this.screenRect, Color.White);
		this.batch.End();
	}

	// Other names the in-game scene uses for the settings above.
	public float BloomBlurSigma { get { return BlurAmount; } set { BlurAmount = value; } }
	public float BloomBloomIntensity { get { return BloomIntensity; } set { BloomIntensity = value; } }
	public float BloomBaseIntensity { get { return BaseIntensity; } set { BaseIntensity = value; } }
	public float BloomBaseSaturation { get { return BaseSaturation; } set { BaseSaturation = value; } }
	public float Vignette { get { return VignetteAmount; } set { VignetteAmount = value; } }
	public void ApplyNewSetting(bool value) => SetEnabled(value);
}
