using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Menu button: its texture, if any, with the label centred in its bounds, both tinted by the
/// fade state. Every action dispatched to it goes on to the click handlers, which pick the
/// actions they answer.
/// </summary>
public sealed class UIButton : GameScreen
{
	private SpriteFont font;

	public string Text;

	/// <summary>
	/// Top-left corner of the centred label.
	/// </summary>
	public Vector2 TextPos;

	public UIButton(ScreenManager screen, Point position, Point size, SpriteFont font, string text)
		: base(screen, position, size)
	{
		this.font = font;
		Text = text;
		// Repeated because the call made by the base constructor ran before font and text were
		// set and returned early.
		RecalculateInternalSizePosition();
	}
	/// <summary>
	/// Centres the label in the bounds whenever position or size change.
	/// </summary>
	public override void RecalculateInternalSizePosition()
	{
		base.RecalculateInternalSizePosition();

		if (Text == null || font == null)
		{
			return;
		}

		Vector2 textSize = font.MeasureString(Text);
		TextPos.X = bounds.X + (size.X - textSize.X) / 2f;
		TextPos.Y = bounds.Y + (size.Y - textSize.Y) / 2f;
	}
	/// <summary>
	/// Draws the texture through the base class, then the label in the same fade color.
	/// </summary>
	public override void Draw(float gameTime)
	{
		base.Draw(gameTime);

		if (!string.IsNullOrEmpty(Text) && font != null)
		{
			screen.GetGame().GetSpriteBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
			screen.GetGame().GetSpriteBatch().DrawString(font, Text, TextPos, fadeState.GetCurrentColor());
			screen.GetGame().GetSpriteBatch().End();
		}
	}
	/// <summary>
	/// Advances the color fade started by focus changes.
	/// </summary>
	public override void Update(float gameTime)
	{
		base.Update(gameTime);
		fadeState.Advance(gameTime);
	}
}
