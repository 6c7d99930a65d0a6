using Microsoft.Xna.Framework;

/// <summary>
/// Color based animation, e.g. cross-fades and color cycling between two colors.
/// </summary>
public sealed class ButtonStyle
{
	/// <summary>
	/// Progress 0 gives the from color and progress 1 the to color.
	/// </summary>
	private Color _fromColor;
	private Color _toColor;
	private float _progress;
	private float _speed;
	private float _velocity;
	private bool _pingPong;

	/// <param name="startColor">Color at progress 0</param>
	/// <param name="endColor">Color at progress 1</param>
	/// <param name="progress">Initial progress</param>
	/// <param name="speed">Progress change per time unit</param>
	public ButtonStyle(Color startColor, Color endColor, float progress, float speed)
	{
		SetFromColor(startColor);
		SetToColor(endColor);
		_progress = progress;
		_speed = speed;
	}

	public bool IsPingPong()
	{
		return _pingPong;
	}
	public void SetPingPong(bool value)
	{
		this._pingPong = value;
	}

	public Color GetFromColor()
	{
		return _fromColor;
	}
	public void SetFromColor(Color value)
	{
		_fromColor = value;
	}

	public Color GetToColor()
	{
		return _toColor;
	}
	public void SetToColor(Color value)
	{
		_toColor = value;
	}

	public float GetProgress()
	{
		return _progress;
	}
	public void SetProgress(float value)
	{
		_progress = value;
	}

	public float GetSpeed()
	{
		return _speed;
	}
	public void SetSpeed(float value)
	{
		_speed = value;
	}

	public float GetVelocity()
	{
		return _velocity;
	}
	public void SetVelocity(float value)
	{
		_velocity = value;
	}

	/// <summary>
	/// Fade from start color to end color
	/// </summary>
	public void Start()
	{
		// Start and StartReverse clear ping-pong, so the fade stops at the end it moves towards.
		_velocity = _speed;
		_pingPong = false;
	}
	/// <summary>
	/// Fade from end color to start color
	/// </summary>
	public void StartReverse()
	{
		_velocity = -_speed;
		_pingPong = false;
	}
	/// <summary>
	/// Fade back and forth between start color and end color
	/// </summary>
	public void StartPingPong()
	{
		_velocity = _speed;
		_pingPong = true;
	}
	/// <summary>
	/// Called during Update events. Advances the progress between the two colors.
	/// </summary>
	public void Advance(float gameTime)
	{
		// Velocity 0 leaves progress unchanged. Example: speed 2, progress 0.8 and gameTime 0.3
		// give 1.4, clamped to 1. Velocity then becomes 0, or −2 with ping-pong, which turns the
		// fade around.
		if (_velocity > 0f)
		{
			_progress += _velocity * gameTime;
			if (_progress > 1f && !_pingPong)
			{
				_progress = 1f;
				_velocity = 0f;
			}
			else if (_progress > 1f && _pingPong)
			{
				_progress = 1f;
				_velocity = -_speed;
			}
		}
		else if (_velocity < 0f)
		{
			_progress += _velocity * gameTime;
			if (_progress < 0f && !_pingPong)
			{
				_progress = 0f;
				_velocity = 0f;
			}
			else if (_progress < 0f && _pingPong)
			{
				_progress = 0f;
				_velocity = _speed;
			}
		}
	}
	/// <summary>
	/// The color at the current progress.
	/// </summary>
	public Color GetCurrentColor()
	{
		return Palette.LerpColor(_fromColor, _toColor, _progress);
	}
	// Other names the scenes use.
	public Color GetColor() => GetCurrentColor();
	public Color ReturnColor() => GetCurrentColor();
	public void ProceedTime(float gameTime) => Advance(gameTime);
	/// <summary>
	/// Restarts the fade back and forth, as the in-game pulse uses it.
	/// </summary>
	public void Reset() => StartPingPong();
}
