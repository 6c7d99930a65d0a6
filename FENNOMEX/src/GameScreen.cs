using RendaTro.Engine2D.SpriteEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Base item from which all onscreen items derive. Holds placement, graphics,
/// color fading and the handlers for keyboard and text input.
/// </summary>
public class GameScreen
{
	protected ScreenManager screen;
	protected Point position;
	private Vector2 positionVector;
	protected Point size;
	protected SpriteEntity spriteEntity;
	protected Texture2D texture;
	protected Texture2D overlayTexture;
	protected bool selected;
	protected Rectangle bounds;
	protected bool focused;
	protected object tag;
	protected object userData;
	private ProgressHandler textInputHandler;
	private ProgressHandler keyHandler;
	protected bool visible = true;
	/// <summary>
	/// The fade state comes from Palette.CreateDefaultStyle and is driven by focus changes.
	/// </summary>
	protected ButtonStyle fadeState = Palette.CreateDefaultStyle();
	protected bool enabled = true;
	protected Color tint = new Color(100, 100, 100);

	public GameScreen(ScreenManager screen, Point position, Point size)
	{
		this.screen = screen;
		// SetPosition and SetSize call the virtual RecalculateInternalSizePosition. An override
		// therefore runs here before the derived constructor has set its own fields, and it must
		// tolerate them being unset.
		SetPosition(position);
		SetSize(size);
		SetSpriteEntity(null);
		SetSelected(true);

		focused = false;
		RecalculateInternalSizePosition();
	}
	public virtual bool CanFocus()
	{
		return true;
	}
	public bool IsEnabled()
	{
		return enabled;
	}
	public void SetEnabled(bool value)
	{
		enabled = value;
	}
	/// <summary>
	/// Determines if the item will draw itself
	/// </summary>
	public bool IsVisible()
	{
		return visible;
	}
	/// <summary>
	/// Determines if the item will draw itself
	/// </summary>
	public void SetVisible(bool value)
	{
		visible = value;
	}
	/// <summary>
	/// The placement of the item.
	/// </summary>
	public Point GetPosition()
	{
		return position;
	}
	/// <summary>
	/// The placement of the item.
	/// </summary>
	public void SetPosition(Point value)
	{
		// positionVector is kept in step with position for callers that need a Vector2.
		position = value;
		positionVector.X = position.X;
		positionVector.Y = position.Y;

		RecalculateInternalSizePosition();
	}
	/// <summary>
	/// The placement of the item as a vector.
	/// </summary>
	public Vector2 GetPositionVector()
	{
		return positionVector;
	}
	/// <summary>
	/// Dimensions of the item.
	/// </summary>
	public Point GetSize()
	{
		return size;
	}
	/// <summary>
	/// Dimensions of the item.
	/// </summary>
	public void SetSize(Point value)
	{
		size = value;
		RecalculateInternalSizePosition();
	}
	/// <summary>
	/// An animated entity drawn instead of the texture.
	/// </summary>
	public SpriteEntity GetSpriteEntity()
	{
		return spriteEntity;
	}
	/// <summary>
	/// An animated entity drawn instead of the texture.
	/// </summary>
	public void SetSpriteEntity(SpriteEntity value)
	{
		spriteEntity = value;
	}
	/// <summary>
	/// The visible texture of the item.
	/// </summary>
	public Texture2D GetTexture()
	{
		return texture;
	}
	/// <summary>
	/// The visible texture of the item.
	/// </summary>
	public void SetTexture(Texture2D value)
	{
		texture = value;
	}
	public bool IsSelected()
	{
		return selected;
	}
	public void SetSelected(bool value)
	{
		selected = value;
	}
	/// <summary>
	/// An object used for identifying specific items in a collection.
	/// </summary>
	public object GetTag()
	{
		return tag;
	}
	/// <summary>
	/// An object used for identifying specific items in a collection.
	/// </summary>
	public void SetTag(object value)
	{
		tag = value;
	}
	/// <summary>
	/// An object used for storing extra data.
	/// </summary>
	public object GetUserData()
	{
		return userData;
	}
	/// <summary>
	/// An object used for storing extra data.
	/// </summary>
	public void SetUserData(object value)
	{
		userData = value;
	}
	public Color GetTint()
	{
		return tint;
	}
	public void SetTint(Color value)
	{
		tint = value;
	}
	/// <summary>
	/// Results of boundary calculations, ideal for limiting draw operations.
	/// </summary>
	public Rectangle GetBounds()
	{
		return bounds;
	}
	/// <summary>
	/// Whether the item has the input focus.
	/// </summary>
	public bool IsFocused()
	{
		return focused;
	}
	/// <summary>
	/// Sets the input focus and starts the fade towards or away from the focus color.
	/// </summary>
	public void SetFocused(bool value)
	{
		// Only a change of focus starts a fade. Gaining focus fades towards the end color and
		// losing it fades back; setting the current value again does nothing.
		if (!focused)
		{
			if (value)
			{
				focused = value;
				fadeState.Start();
				return;
			}
		}
		if (focused && !value)
		{
			focused = value;
			fadeState.StartReverse();
		}
	}
	/// <summary>
	/// Controls the color fade of the item.
	/// </summary>
	public ButtonStyle GetFadeState()
	{
		return fadeState;
	}
	/// <summary>
	/// Controls the color fade of the item.
	/// </summary>
	public void SetFadeState(ButtonStyle value)
	{
		fadeState = value;
	}
	/// <summary>
	/// Lock-free add and remove, as for progress handlers: the swap is retried until no other
	/// thread changed the field in between.
	/// </summary>
	public void AddTextInputHandler(ProgressHandler value)
	{
		ProgressHandler h = textInputHandler;
		ProgressHandler i;
		do
		{
			i = h;
			var j = (ProgressHandler)System.Delegate.Combine(i, value);
			h = System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref textInputHandler, j, i);
		} while (h != (object)i);
	}
	public void RemoveTextInputHandler(ProgressHandler value)
	{
		ProgressHandler h = textInputHandler;
		ProgressHandler i;
		do
		{
			i = h;
			var j = (ProgressHandler)System.Delegate.Remove(i, value);
			h = System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref textInputHandler, j, i);
		} while (h != (object)i);
	}
	public void AddKeyHandler(ProgressHandler value)
	{
		ProgressHandler h = keyHandler;
		ProgressHandler i;
		do
		{
			i = h;
			var j = (ProgressHandler)System.Delegate.Combine(i, value);
			h = System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref keyHandler, j, i);
		} while (h != (object)i);
	}
	public void RemoveKeyHandler(ProgressHandler value)
	{
		ProgressHandler h = keyHandler;
		ProgressHandler i;
		do
		{
			i = h;
			var j = (ProgressHandler)System.Delegate.Remove(i, value);
			h = System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref keyHandler, j, i);
		} while (h != (object)i);
	}
	/// <summary>
	/// Called when the parent dispatches text input to the item.
	/// </summary>
	public virtual void OnTextInput(InputAction e, int x)
	{
		// Handlers receive the item, the action and x unchanged.
		if (textInputHandler != null)
		{
			textInputHandler(this, e, x);
		}
	}
	/// <summary>
	/// Called when the parent dispatches a key press to the item.
	/// </summary>
	public virtual void OnKeyDown(Keys key)
	{
		if (keyHandler != null)
		{
			// Key handlers receive 0 as the third argument.
			keyHandler(this, key, 0);
		}
	}
	/// <summary>
	/// Tests whether the point lies within the item.
	/// </summary>
	public virtual bool ContainsPoint(int mouseX, int mouseY)
	{
		// Rectangle.Contains includes the left and top edges and excludes the right and bottom
		// ones.
		return bounds.Contains(mouseX, mouseY);
	}
	/// <summary>
	/// Recalculates the bounds from position and size.
	/// </summary>
	public virtual void RecalculateInternalSizePosition()
	{
		// size holds width and height, not a corner point.
		bounds = new Rectangle(position.X, position.Y, size.X,
			size.Y);
	}
	/// <summary>
	/// Called once per refresh cycle.
	/// </summary>
	public virtual void Draw(float gameTime)
	{
		// A sprite entity takes precedence over the texture, and the overlay is only drawn
		// together with the texture. Each path runs its own Begin and End, so Draw must not be
		// called while the same SpriteBatch is inside a Begin.
		if (spriteEntity != null)
		{
			// NonPremultiplied blending expects textures whose colors are not premultiplied by
			// alpha.
			screen.GetGame().GetSpriteBatch().Begin(
								SpriteSortMode.Immediate,
								BlendState.NonPremultiplied);
			screen.GetGame().GetSpriteBatch().Draw(
				spriteEntity.Sprite.Texture,
				bounds,
				spriteEntity.GetCurrentSpriteRect(),
				fadeState.GetCurrentColor());
			screen.GetGame().GetSpriteBatch().End();
		}
		else if (texture != null)
		{
			screen.GetGame().GetSpriteBatch().Begin(
								SpriteSortMode.Immediate,
								BlendState.NonPremultiplied);
			screen.GetGame().GetSpriteBatch().Draw(
				texture,
				bounds,
				fadeState.GetCurrentColor());

			if (overlayTexture != null)
			{
				// Immediate sort mode draws in call order, so the overlay appears on top of the
				// texture.
				screen.GetGame().GetSpriteBatch().Draw(
					overlayTexture,
					bounds,
					fadeState.GetCurrentColor());
			}
			screen.GetGame().GetSpriteBatch().End();
		}

	}
	/// <summary>
	/// Called once per refresh cycle.
	/// </summary>
	public virtual void Update(float gameTime)
	{
		// Only the sprite animation advances here. The fade state is advanced by derived items
		// such as TextInputBox.
		if (spriteEntity != null)
		{
			spriteEntity.Update(gameTime);
		}
	}
	/// <summary>
	/// Other names the menus use: a click handler is a text input handler, since OnTextInput
	/// passes every action on to it.
	/// </summary>
	public void SetClickHandler(ProgressHandler value) => AddTextInputHandler(value);
	public void SetHighlighted(bool value) => SetFocused(value);
	public void SetColor(ButtonStyle value) => SetFadeState(value);
}
