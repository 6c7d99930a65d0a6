using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Horizontal slider for a value from 0 to 1, with its label to the left as Toggle places it.
/// Left and Right move the value in steps of 0.1; holding the left mouse button on the track
/// sets it from the pointer. A disabled slider ignores input.
/// </summary>
public sealed class VolumeSlider : GameScreen
{
	private ProgressHandler valueChanged;

	private Texture2D knobTexture;

	private Texture2D fillTexture;

	private float value;

	private string text;

	private SpriteFont font;

	private Vector2 textPosition;

	private Rectangle fillRect;

	private Rectangle knobRect;

	public VolumeSlider(ScreenManager manager, Point position, Point size, Texture2D trackTexture, Texture2D knobTexture, Texture2D fillTexture, float value, string text, SpriteFont font)
		: base(manager, position, size)
	{
		this.texture = trackTexture;
		this.knobTexture = knobTexture;
		this.fillTexture = fillTexture;
		this.value = MathHelper.Clamp(value, 0f, 1f);
		this.text = text;
		this.font = font;
		RecalculateInternalSizePosition();
	}

	public float GetValue()
	{
		return value;
	}

	/// <summary>
	/// Clamps to 0..1; the handler runs only when the value actually changes, and receives the
	/// new value.
	/// </summary>
	public void SetValue(float newValue)
	{
		newValue = MathHelper.Clamp(newValue, 0f, 1f);
		if (newValue == value)
		{
			return;
		}
		value = newValue;
		RecalculateInternalSizePosition();
		if (valueChanged != null)
		{
			valueChanged(this, value, 0);
		}
	}

	public void SetValueChangedHandler(ProgressHandler handler)
	{
		valueChanged = handler;
	}

	/// <summary>
	/// The label's right edge sits 15 px before the track, aligned to its top; the knob is a
	/// square of the track's height centred on the value.
	/// </summary>
	public override void RecalculateInternalSizePosition()
	{
		base.RecalculateInternalSizePosition();

		fillRect = new Rectangle(bounds.X, bounds.Y, (int)(bounds.Width * value), bounds.Height);
		knobRect = new Rectangle(bounds.X + (int)(bounds.Width * value) - bounds.Height / 2, bounds.Y, bounds.Height, bounds.Height);

		if (text != null && font != null)
		{
			textPosition.X = bounds.X - (font.MeasureString(text).X + 15f);
			textPosition.Y = bounds.Y;
		}
	}

	public override void Draw(float elapsed)
	{
		SpriteBatch batch = screen.GetGame().GetSpriteBatch();
		batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
		if (texture != null)
		{
			batch.Draw(texture, bounds, fadeState.GetCurrentColor());
		}
		if (fillTexture != null)
		{
			batch.Draw(fillTexture, fillRect, fadeState.GetCurrentColor());
		}
		if (knobTexture != null)
		{
			batch.Draw(knobTexture, knobRect, fadeState.GetCurrentColor());
		}
		if (text != null && font != null)
		{
			batch.DrawString(font, text, textPosition, Color.White);
		}
		batch.End();
	}

	/// <summary>
	/// Advances the fade and follows the mouse while the left button is held on the focused
	/// track. The pointer is scaled from window to scene-target pixels first.
	/// </summary>
	public override void Update(float elapsed)
	{
		fadeState.Advance(elapsed);

		if (enabled && IsFocused() && InputManager.CurrentMouse.LeftButton == ButtonState.Pressed)
		{
			int x = (int)(InputManager.MousePosition.X * screen.GetGame().GetWidthRatio());
			int y = (int)(InputManager.MousePosition.Y * screen.GetGame().GetHeightRatio());
			if (ContainsPoint(x, y))
			{
				SetValue((x - bounds.X) / (float)bounds.Width);
			}
		}
	}

	public override void OnTextInput(InputAction input, int player)
	{
		if (!enabled)
		{
			return;
		}
		if (input == InputAction.Left)
		{
			SetValue(value - 0.1f);
		}
		else if (input == InputAction.Right)
		{
			SetValue(value + 0.1f);
		}
	}
}
