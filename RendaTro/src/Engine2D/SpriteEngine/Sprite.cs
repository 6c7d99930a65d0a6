/*
 * Holds a sprite texture with its frame width, animation frame count and animation time. Setting
 * SpriteWidth, AnimationCount or Texture calls Check, which for a sprite with no animation frames
 * replaces the width with the full texture width.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace RendaTro.Engine2D.SpriteEngine
{
    public class Sprite
    {
        int mSpriteWidth;

        public int SpriteWidth
        {
            get { return mSpriteWidth; }
            set { mSpriteWidth = value; Check(); }
        }
        
        int mAnimationCount;

        public int AnimationCount
        {
            get { return mAnimationCount; }
            set { mAnimationCount = value; Check(); }
        }

        float mAnimationTime;

        public float AnimationTime
        {
            get { return mAnimationTime; }
            set { mAnimationTime = value; }
        }
        

        Texture2D mTexture;

        public Texture2D Texture
        {
            get { return mTexture; }
            set { mTexture = value; Check(); }
        }

        public Sprite()
        { 
        }

        /// <summary>
        /// Example: AnimationCount 0 and a 64-pixel-wide texture force SpriteWidth to 64, even
        /// right after 32 was assigned.
        /// </summary>
        public void Check()
        {
            if ((mAnimationCount <= 0) && (mTexture != null))
            {
                mSpriteWidth = mTexture.Width;
            }
        }
    }
}
