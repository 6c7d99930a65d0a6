using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace RendaTro.Engine2D.SpriteEngine
{
    /// <summary>
    /// A sprite entity has thye current state information regarding an instance of
    /// an animated sprite
    /// </summary>
    public class SpriteEntity
    {
        #region Members

        /// <summary>
        /// The shared sprite definition. This class keeps only per-instance playback state, so many
        /// entities can share one Sprite.
        /// </summary>
        private Sprite mSprite;

        private float mCurrentAnimTime = 0.0f;

        private int mCurrentAnimation = 0;

        private bool mIsPlaying = true;

        #endregion

        #region Properties

        public Sprite Sprite
        {
            get { return mSprite; }
            set { mSprite = value; }
        }

        public float CurrentAnimTime
        {
            get { return mCurrentAnimTime; }
            set { mCurrentAnimTime = value; }
        }

        /// <summary>
        /// Needs Sprite to be set first, because the setter reads AnimationCount.
        /// </summary>
        public int CurrentAnimation
        {
            get { return mCurrentAnimation; }
            set 
            { 
                mCurrentAnimation = value;
                // Clamps only at the top end, so negative values pass through. With AnimationCount
                // 0 the clamp gives -1.
                if (mCurrentAnimation > mSprite.AnimationCount - 1)
                {
                    mCurrentAnimation = mSprite.AnimationCount - 1;
                }
            }
        }

        public bool IsPlaying
        {
            get { return mIsPlaying; }
            set { mIsPlaying = value; }
        }

        #endregion

        #region Constructor, Start, and Uwpdate

        /// <summary>
        /// Constructor.  Creates a new instance of the SpriteEntity property and
        /// assigns its sprite. 
        /// </summary>
        /// <param name="sprite">The sprite for the entit</param>
        public SpriteEntity(Sprite sprite)
            : this(sprite, 0.0f, 0, true) { }

        /// <summary>
        /// Constructor.  Creates a new instance of the SpriteEntity property and
        /// assigns its sprite and is-playing flag. 
        /// </summary>
        /// <param name="sprite">Sprite for the entity</param>
        /// <param name="isPlaying">Is it playing during startup</param>
        public SpriteEntity(Sprite sprite, bool isPlaying)
            : this(sprite, 0.0f, 0, isPlaying) { }

        /// <summary>
        /// Constructor.  Creates a new instance of the SpriteEntity property and
        /// assigns its sprite, animation time, and whethor it is playing. 
        /// </summary>
        /// <param name="sprite">THe sprite for the entity</param>
        /// <param name="currentAnimTime">The animation time</param>
        /// <param name="currentAnim">The animation number</param>
        /// <param name="isPlaying">Is it playing right now</param>
        public SpriteEntity(Sprite sprite, float currentAnimTime, int currentAnim, 
            bool isPlaying)
        {
            // Unlike the CurrentAnimation setter, the constructor stores currentAnim without
            // clamping.
            mSprite = sprite;
            mCurrentAnimTime = currentAnimTime;
            mCurrentAnimation = currentAnim;
            mIsPlaying = isPlaying;
        }

        /// <summary>
        /// Convenience overload. The ref overload below fills an existing Rectangle and avoids
        /// creating a new one per call.
        /// </summary>
        public Rectangle GetCurrentSpriteRect()
        {
            Rectangle rect = new Rectangle();

            GetCurrentSpriteRect(ref rect);

            return rect;
        }

        /// <summary>
        /// Frames sit side by side in one horizontal strip, so frame n starts at n * SpriteWidth.
        /// For example, frame 3 with a width of 32 gives X = 96. With AnimationCount &lt;= 0 the
        /// whole texture is one frame.
        /// </summary>
        public void GetCurrentSpriteRect(ref Rectangle r)
        {
            if (mSprite.AnimationCount <= 0)
            {
                r.X = 0;
                r.Y = 0;
                r.Width = mSprite.Texture.Width;
                r.Height = mSprite.Texture.Height;
            }
            else
            {
                r.X = mCurrentAnimation * mSprite.SpriteWidth;
                r.Y = 0;
                r.Width = mSprite.SpriteWidth;
                r.Height = mSprite.Texture.Height;
            }
        }
        /// <summary>
        /// Updates the entities current animation time and animation number
        /// according the the elapsed game time
        /// </summary>
        /// <param name="elapsedTimeInSec">Time since last update</param>
        public void Update(float elapsedTimeInSec)
        {
            mCurrentAnimTime += elapsedTimeInSec;
            // The comparison is strict. Subtracting AnimationTime, rather than setting the time to
            // zero, carries leftover time into the next frame. Only one frame advances per call,
            // so with AnimationTime 0.1 an elapsed 0.35 advances one frame and leaves 0.25. Update
            // does not check IsPlaying, so callers must do that.
            if (mCurrentAnimTime > mSprite.AnimationTime)
            {
                mCurrentAnimTime -= mSprite.AnimationTime;
                mCurrentAnimation++;

                // If we have passed the last animation in the sprite,
                // start back from the first one
                if (mCurrentAnimation > mSprite.AnimationCount - 1)
                {
                    mCurrentAnimation = 0;
                }
            }
        }

        /// <summary>
        /// The sprite entity is started again
        /// Animation 0 is selected, current time is reset to zero and the
        /// Playback state is set to playing
        /// </summary>
        public void Start()
        {
            Start(0);
        }

        /// <summary>
        /// The sprite entity is started again
        /// Animation 0 is selected, current time is reset to zero and the
        /// Playback state is set to playing
        /// </summary>
        /// <param name="animation">Animation Index</param>
        public void Start(int animation)
        {
            // Not clamped against AnimationCount, unlike the CurrentAnimation setter.
            mCurrentAnimation = animation;
            mCurrentAnimTime = 0.0f;
            mIsPlaying = true;
        }
        #endregion
    }
}
