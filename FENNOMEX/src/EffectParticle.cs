using Microsoft.Xna.Framework;

/// <summary>
/// A small unit flying across the sky band behind the map (InGameScene spawns them, FlagScene
/// draws them outside the fight): it moves along X at a steady speed and animates as it goes.
/// </summary>
public class EffectParticle
{
    /// <summary>
    /// Animation frames per second; FlagScene shows frame (int)Rotation % 4.
    /// </summary>
    const float FramesPerSecond = 8f;

    /// <summary>
    /// Which sprite set it uses: 0 or 1.
    /// </summary>
    public int Kind;

    public Vector3 mPosition;

    /// <summary>
    /// The animation clock, counted in frames.
    /// </summary>
    public float Rotation;

    /// <summary>
    /// The speed along X in units per second; FlagScene mirrors the sprite when it is positive.
    /// </summary>
    public float Alpha;

    public EffectParticle(int kind, Vector3 position, float speedX)
    {
        Kind = kind;
        mPosition = position;
        Alpha = speedX;
    }

    /// <summary>
    /// mPosition under the name FlagScene reads.
    /// </summary>
    public Vector3 Position
    {
        get { return mPosition; }
        set { mPosition = value; }
    }

    public void Update(float elapsed)
    {
        mPosition.X += Alpha * elapsed;
        Rotation += FramesPerSecond * elapsed;
    }
}
