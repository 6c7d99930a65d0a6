/*
 * Defines a two-state screen control that draws a base image, adds an active image while on and
 * flips its state on a left click or Fire. Constructors pick the visuals: a sprite pair, a base
 * texture with optional overlay, or textures with a text label. SetActive raises activeChanged
 * only when the value really changes. Subscribers attach through a lock-free delegate swap.
 */
using RendaTro.Engine2D.SpriteEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class Toggle : GameScreen
{
	/// <summary>
	/// Invoked with the control, the new state and 0 whenever SetActive changes the state.
	/// </summary>
	private ObjectHandler activeChanged;

	private SpriteEntity activeSprite;

	private Texture2D activeTexture;

	private Texture2D pressedTexture;

	private bool active;

	private string text;

	private SpriteFont font;

	private Vector2 textSize;

	private Vector2 textPosition;

	private bool centerText;

	public Toggle(ScreenManager manager, Point position, Point size, Texture2D texture, Sprite activeSprite, bool active)
		: base(manager, position, size)
	{
		this.activeSprite = new SpriteEntity(activeSprite);
		SetSpriteEntity(null);
		this.texture = texture;
		this.active = active;
		RecalculateInternalSizePosition();
		// Layout runs after the size recalculation so the label is placed against the current
		// bounds.
		UpdateTextLayout();
	}

	public Toggle(ScreenManager manager, Point position, Point size, Texture2D texture, Texture2D activeTexture, Texture2D pressedTexture, bool active, string text, SpriteFont font)
		: base(manager, position, size)
	{
		this.activeTexture = activeTexture;
		SetSpriteEntity(null);
		this.texture = texture;
		this.pressedTexture = pressedTexture;
		this.active = active;
		this.text = text;
		this.font = font;
		SetCenterText(false);
		RecalculateInternalSizePosition();
		UpdateTextLayout();
	}

	public Toggle(ScreenManager manager, Point position, Point size, Texture2D texture, Texture2D overlayTexture, Sprite activeSprite, bool active)
		: base(manager, position, size)
	{
		this.activeSprite = new SpriteEntity(activeSprite);
		SetSpriteEntity(null);
		this.texture = texture;
		this.overlayTexture = overlayTexture;
		this.active = active;
		RecalculateInternalSizePosition();
		UpdateTextLayout();
	}

	public Toggle(ScreenManager manager, Point position, Point size, Texture2D texture, Texture2D overlayTexture, Sprite activeSprite, bool active, object tag)
		: base(manager, position, size)
	{
		this.activeSprite = new SpriteEntity(activeSprite);
		SetSpriteEntity(null);
		this.texture = texture;
		this.overlayTexture = overlayTexture;
		this.active = active;
		this.tag = tag;
		RecalculateInternalSizePosition();
		UpdateTextLayout();
	}

	public Toggle(ScreenManager manager, Point position, Point size, Sprite sprite, Sprite activeSprite, bool active)
		: base(manager, position, size)
	{
		this.activeSprite = new SpriteEntity(activeSprite);
		spriteEntity = new SpriteEntity(sprite);
		this.active = active;
		RecalculateInternalSizePosition();
		UpdateTextLayout();
	}

	public void SubscribeActiveChanged(ObjectHandler handler)
	{
		ObjectHandler current = activeChanged;
		ObjectHandler previous;
		do
		{
			previous = current;
			ObjectHandler combined = (ObjectHandler)System.Delegate.Combine(previous, handler);
			// The swap retries when another thread replaced the delegate between the read and the
			// exchange, so no handler is lost.
			current = System.Threading.Interlocked.CompareExchange(ref activeChanged, combined, previous);
		}
		while (current != (object)previous);
	}

	public void UnsubscribeActiveChanged(ObjectHandler handler)
	{
		ObjectHandler current = activeChanged;
		ObjectHandler previous;
		do
		{
			previous = current;
			ObjectHandler removed = (ObjectHandler)System.Delegate.Remove(previous, handler);
			// The same retry loop as subscribing, so removing a handler cannot undo a concurrent
			// add.
			current = System.Threading.Interlocked.CompareExchange(ref activeChanged, removed, previous);
		}
		while (current != (object)previous);
	}

	public bool GetCenterText()
	{
		return centerText;
	}

	public void SetCenterText(bool value)
	{
		centerText = value;
		UpdateTextLayout();
	}

	public bool GetActive()
	{
		return active;
	}

	public void SetActive(bool value)
	{
		bool wasActive = active;
		active = value;
		// Setting the same value again raises nothing.
		if (wasActive != active && activeChanged != null)
		{
			activeChanged(this, value, 0);
		}
	}

	private void UpdateTextLayout()
	{
		if (text != null && font != null && !GetCenterText())
		{
			textSize = font.MeasureString(text);
			// An uncentered label sits left of the control with a 15-pixel gap, level with its
			// top. With bounds.X 200 and a label 80 wide, X becomes 105.
			textPosition.X = bounds.X - (textSize.X + 15f);
			textPosition.Y = bounds.Y;
		}
		else if (text != null && font != null && GetCenterText())
		{
			textSize = font.MeasureString(text);
			// A centered label gets equal space on each side within size on both axes.
			textPosition.X = bounds.X + (size.X - textSize.X) / 2f;
			textPosition.Y = bounds.Y + (size.Y - textSize.Y) / 2f;
		}
	}

	public override void RecalculateInternalSizePosition()
	{
		base.RecalculateInternalSizePosition();
	}

	public override void Draw(float elapsed)
	{
		screen.GetGame().GetSpriteBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
		if (spriteEntity != null)
		{
			// Only the current frame rectangle of the base sprite is drawn, scaled to bounds.
			screen.GetGame().GetSpriteBatch().Draw(spriteEntity.Sprite.Texture, bounds, spriteEntity.GetCurrentSpriteRect(), fadeState.GetColor());
		}
		else if (texture != null)
		{
			screen.GetGame().GetSpriteBatch().Draw(texture, bounds, fadeState.GetColor());
			if (overlayTexture != null)
			{
				screen.GetGame().GetSpriteBatch().Draw(overlayTexture, bounds, fadeState.GetColor());
			}
		}
		if (active)
		{
			if (activeSprite != null)
			{
				// The active sprite is drawn as its whole texture, not a frame rectangle, layered
				// over the base image.
				screen.GetGame().GetSpriteBatch().Draw(activeSprite.Sprite.Texture, bounds, fadeState.GetColor());
			}
			else if (activeTexture != null)
			{
				screen.GetGame().GetSpriteBatch().Draw(activeTexture, bounds, fadeState.GetColor());
			}
		}
		// The pressed image shows while the control has focus, whatever its active state.
		if (pressedTexture != null && IsFocused())
		{
			screen.GetGame().GetSpriteBatch().Draw(pressedTexture, bounds, fadeState.GetColor());
		}
		if (text != null && font != null)
		{
			// The label is drawn last, in white, so it stays above every image layer.
			screen.GetGame().GetSpriteBatch().DrawString(font, text, textPosition, Color.White);
		}
		screen.GetGame().GetSpriteBatch().End();
	}

	public override void Update(float elapsed)
	{
		fadeState.Advance(elapsed);
	}

	public override void OnTextInput(InputAction input, int player)
	{
		if ((input == InputAction.MouseLeft && IsVisible()) || (input == InputAction.Fire && IsVisible()))
		{
			// The control becomes the current screen and takes focus before its state flips, so
			// the handlers run once it already has focus.
			screen.SetCurrentScreen(this);
			SetFocused(true);
			SetActive(GetActive() ? false : true);
		}
	}

	// Other names the menus use.
	public bool IsChecked() => GetActive();
	public void SetChecked(bool value) => SetActive(value);
	/// <summary>
	/// This adds to the existing handlers rather than replacing them. Use UnsubscribeActiveChanged
	/// to remove one.
	/// </summary>
	public void SetToggledHandler(ObjectHandler handler) => SubscribeActiveChanged(handler);
}
