using RendaTro.GameModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Single line text entry with a blinking caret and a maximum length.
/// Only characters contained in the font are accepted.
/// </summary>
public sealed class TextInputBox : GameScreen
{
	private SpriteFont _spriteFont;
	private string _stringValue;
	private int _textEntryIndex;
	private Vector2 _driverPosition;
	private Vector2 _stringDimensions;
	private Vector2 _spaceCharacter;
	private int _textEntryLengthMaximum = 10;
	/// <summary>
	/// Counts down by gameTime from 1; the caret is shown while it is below 0.5.
	/// </summary>
	private float _cursorFlashTime = 1f;
	private Rectangle _cursorRectangle = new Rectangle();
	private Color _cursorColor = Color.White;
	private Point _textMargin = new Point(5, 5);

	public TextInputBox(ScreenManager screen, Point position, Point size, SpriteFont spriteFont, string stringValue)
		: base(screen, position, size)
	{
		_spriteFont = spriteFont;
		_stringValue = stringValue;
		// stringValue must not be null here. The caret starts after the last character.
		_textEntryIndex = stringValue.Length;
		fadeState.SetProgress(0f);
		// Repeated because the call made by the base constructor ran before font and text were set
		// and returned early.
		RecalculateInternalSizePosition();
	}
	public SpriteFont GetFont()
	{
		return _spriteFont;
	}
	public void SetFont(SpriteFont value)
	{
		_spriteFont = value;
		RecalculateInternalSizePosition();
	}
	public string GetText()
	{
		return _stringValue;
	}
	public void SetText(string value)
	{
		_stringValue = value;
		// Example: with a maximum of 10, "HelloWorld!!" is cut to "HelloWorld" and a caret at 12
		// moves to 10.
		if (_stringValue.Length > _textEntryLengthMaximum)
		{
			_stringValue = _stringValue.Substring(0, _textEntryLengthMaximum);
		}
		if (_textEntryIndex > _stringValue.Length)
		{
			_textEntryIndex = _stringValue.Length;
		}
		RecalculateInternalSizePosition();
	}
	public int GetCaretPosition()
	{
		return _textEntryIndex;
	}
	public void SetCaretPosition(int value)
	{
		_textEntryIndex = value;
		if (_textEntryIndex > _stringValue.Length)
		{
			_textEntryIndex = _stringValue.Length;
		}
	}
	public Color GetCaretColor()
	{
		return _cursorColor;
	}
	public void SetCaretColor(Color value)
	{
		_cursorColor = value;
	}
	public Point GetPadding()
	{
		return _textMargin;
	}
	public void SetPadding(Point value)
	{
		_textMargin = value;
	}
	public int GetMaxLength()
	{
		return _textEntryLengthMaximum;
	}
	public void SetMaxLength(int value)
	{
		_textEntryLengthMaximum = value;
		if (_stringValue.Length > _textEntryLengthMaximum)
		{
			SetText(_stringValue.Substring(0, _textEntryLengthMaximum));
		}
	}
	/// <summary>
	/// Recalculates text measurements and the text position when size or text change.
	/// </summary>
	public override void RecalculateInternalSizePosition()
	{
		base.RecalculateInternalSizePosition();

		if (_stringValue == null || _spriteFont == null)
		{
			return;
		}

		_stringDimensions = _spriteFont.MeasureString(_stringValue);
		// The width of "W" is used for every character when placing the caret. On a proportional
		// font the caret moves in W-wide steps rather than following the drawn glyphs.
		_spaceCharacter = _spriteFont.MeasureString("W");
		_driverPosition = new Vector2(position.X + _textMargin.X, position.Y + _textMargin.Y);
		// Centres one line vertically inside the margins. Example: height 40, margin 5 and line
		// height 20 give 5 + (40 − 10 − 20) / 2 = 10 below the top.
		_driverPosition.Y = _driverPosition.Y + (GetSize().Y - _textMargin.Y * 2 - _spaceCharacter.Y) / 2f;
	}
	/// <summary>
	/// Draws the item, the text and, while focused, the blinking caret.
	/// </summary>
	public override void Draw(float gameTime)
	{
		base.Draw(gameTime);

		if (_stringValue != null && _spriteFont != null)
		{
			screen.GetGame().GetSpriteBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
			screen.GetGame().GetSpriteBatch().DrawString(_spriteFont, _stringValue, _driverPosition, fadeState.GetCurrentColor());

			// With the 1-unit cycle in Update, the 3-pixel caret shows for the second half of each
			// cycle, and only while focused.
			if (_cursorFlashTime < 0.5f && IsFocused())
			{
				_cursorRectangle.X = (int)_driverPosition.X + (int)_spaceCharacter.X * _textEntryIndex;
				_cursorRectangle.Y = (int)_driverPosition.Y;
				_cursorRectangle.Width = 3;
				_cursorRectangle.Height = (int)_spaceCharacter.Y;
				screen.GetGame().GetSpriteBatch().Draw(screen.GetGame().WhiteTexture, _cursorRectangle, _cursorColor);
			}

			screen.GetGame().GetSpriteBatch().End();
		}
	}
	/// <summary>
	/// Advances the color fade and the caret blink cycle.
	/// </summary>
	public override void Update(float gameTime)
	{
		// base.Update is not called, so a sprite entity is not animated for this item.
		fadeState.Advance(gameTime);
		_cursorFlashTime -= gameTime;
		if (_cursorFlashTime <= 0f)
		{
			_cursorFlashTime = 1f;
		}
	}
	/// <summary>
	/// Left empty so text input handlers are not raised; editing goes through OnKeyDown.
	/// </summary>
	public override void OnTextInput(InputAction e, int x)
	{
	}
	/// <summary>
	/// Key Down event, provides for editing the internal entry string.
	/// </summary>
	/// <param name="key">The keyboard's key</param>
	public override void OnKeyDown(Keys key)
	{
		// Key handlers are raised for every key, even while the box is not focused.
		base.OnKeyDown(key);

		if (!IsFocused())
		{
			return;
		}

		if (key == Keys.Left)
		{
			if (_textEntryIndex > 0)
			{
				_textEntryIndex--;
			}
		}
		else if (key == Keys.Right)
		{
			if (_textEntryIndex < _stringValue.Length)
			{
				_textEntryIndex++;
			}
		}
		else if (key == Keys.Delete)
		{
			if (_textEntryIndex < _stringValue.Length)
			{
				_stringValue = _stringValue.Remove(_textEntryIndex, 1);
				SoundPlayer.PlaySfx(SfxType.TextEdit);
			}
		}
		else if (key == Keys.Enter)
		{
			// Enter only moves the caret to the end; the text is unchanged.
			_textEntryIndex = _stringValue.Length;
			SoundPlayer.PlaySfx(SfxType.TextEdit);
		}
		else if (key == Keys.Back)
		{
			if (_textEntryIndex > 0)
			{
				_stringValue = _stringValue.Remove(_textEntryIndex - 1, 1);
				_textEntryIndex--;
				SoundPlayer.PlaySfx(SfxType.TextEdit);
			}
		}
		else
		{
			// At the maximum length every other key plays TextEditMax and is ignored, including
			// keys that would not insert anything.
			if (_stringValue.Length >= _textEntryLengthMaximum)
			{
				SoundPlayer.PlaySfx(SfxType.TextEditMax);
				return;
			}

			// The Keys values of A–Z and D0–D9 equal the ASCII codes of upper-case letters and
			// digits, so letters are always entered in upper case. Space and period are also
			// accepted; any other key is ignored. A character is kept only if the font has a
			// glyph for it.
			char keyChar = (char)key;
			if (key == Keys.OemPeriod)
			{
				keyChar = '.';
			}
			else if (!(key >= Keys.A && key <= Keys.Z) && !(key >= Keys.D0 && key <= Keys.D9) && key != Keys.Space)
			{
				return;
			}

			if (_spriteFont.Characters.Contains(keyChar))
			{
				try
				{
					if (_textEntryIndex == _stringValue.Length)
					{
						_stringValue = _stringValue + keyChar;
						_textEntryIndex++;
					}
					else if (_textEntryIndex == 0)
					{
						_stringValue = keyChar + _stringValue;
						_textEntryIndex++;
					}
					else
					{
						_stringValue = _stringValue.Insert(_textEntryIndex, keyChar.ToString());
						_textEntryIndex++;
					}

					SoundPlayer.PlaySfx(SfxType.TextEdit);
				}
				catch { }
			}
		}
	}
}
