/*
 * Holds the state of one splash sprite: position, time, scale, rotation, texture, velocity and an
 * alive flag. Reset fills every field and marks the splash alive, so one instance can be reused.
 * Stop zeroes the time and marks it dead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using RendaTro;

namespace FENNOMEX.Scene
{
    public class ScreenSplash
    {
        public const float MaxSplashTime = 1.0f;
        public Vector2 SplashPosition;
        public float SplashTime;
        /// <summary>
        /// Scale used before the first Reset, which overwrites it.
        /// </summary>
        public float SplashScale = 0.5f;
        public float SplashRotation;
        public Texture2D SplashTexture;
        public bool IsAlive;
        public float SplashVelo;

        public ScreenSplash()
        {
        }

        /// <summary>
        /// Converts the integer x and y to floats for SplashPosition.
        /// </summary>
        public void Reset(int x, int y, float splashTime, float splashScale, float splashRotation, Texture2D splashTexture, float splashvelo)
        {
            SplashPosition.X = x;
            SplashPosition.Y = y;
            SplashTime = splashTime;
            SplashScale = splashScale;
            SplashRotation = splashRotation;
            SplashTexture = splashTexture;
            SplashVelo = splashvelo;
            IsAlive = true;
        }

        public void Stop()
        {
            SplashTime = 0;
            IsAlive = false;
        }
    }
}
