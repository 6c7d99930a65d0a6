/*
 * Tracks a fade-in, hold and fade-out envelope in seconds. Advance accumulates elapsed time and
 * recomputes progress, which rises from 0 to 1, holds at 1, then falls back toward 0. IsRunning
 * turns false once elapsed time reaches the total, and Reset restarts the envelope. Key and tag
 * only carry caller data.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

public sealed class TimedEffect
{
    private float elapsedTime;
    private float progress;

    private string key;
    private object tag;
    private float fadeInTime, holdTime, fadeOutTime;
    private float fadeOutStart;
    private float totalTime;

    /// <summary>
    /// Fade-out start and total length are computed once here. Changing the three times later would
    /// not update them.
    /// </summary>
    public TimedEffect(string name, float timeToBlendIn, float durationInSeconds, float blendOutDuration, object gameModel)
    {
        tag = gameModel;
        elapsedTime = 0;
        progress = 0;
        key = name;
        fadeInTime = timeToBlendIn;
        holdTime = durationInSeconds;
        fadeOutTime = blendOutDuration;
        fadeOutStart = fadeInTime + holdTime;
        totalTime = fadeInTime + holdTime + fadeOutTime;
    }

    public TimedEffect(float timeToBlendIn, float durationInSeconds, float blendOutDuration)
        : this(null, timeToBlendIn, durationInSeconds, blendOutDuration, null)
    {
    }

    /// <summary>
    /// The object argument is stored as the tag, and the key stays null.
    /// </summary>
    public TimedEffect(object name, float timeToBlendIn, float durationInSeconds, float blendOutDuration)
        : this(null, timeToBlendIn, durationInSeconds, blendOutDuration, name)
    {
    }

    public string GetKey()
    {
        return key;
    }

    public void SetKey(string value)
    {
        key = value;
    }

    public object GetTag()
    {
        return tag;
    }

    public void SetTag(object value)
    {
        tag = value;
    }

    public float GetFadeInTime()
    {
        return fadeInTime;
    }

    public float GetHoldTime()
    {
        return holdTime;
    }

    public float GetFadeOutTime()
    {
        return fadeOutTime;
    }

    public float GetProgress()
    {
        return progress;
    }

    public bool IsRunning()
    {
        if (elapsedTime >= totalTime)
        {
            return false;
        }
        return true;
    }

    public void Reset()
    {
        elapsedTime = 0;
        progress = 0;
    }

    public void Advance(float deltaTime)
    {
        elapsedTime += deltaTime;
        // With fade-in 1, hold 2 and fade-out 1: elapsed 0.5 gives progress 0.5, elapsed 2 gives
        // 1, elapsed 3.5 gives 0.5, and anything past 4 gives 0. A zero fade-in skips the division
        // because elapsed time is never below 0 there.
        if (elapsedTime > totalTime)
        {
            progress = 0;
        }
        else if (elapsedTime < GetFadeInTime())
        {
            progress = elapsedTime / GetFadeInTime();
        }
        else if (elapsedTime >= fadeOutStart)
        {
            progress = 1 - (elapsedTime - fadeOutStart) / fadeOutTime;
        }
        else
        {
            progress = 1;
        }
    }
}
