/*
 * Pairs a shared object type, loaded through the content pipeline with a runtime-only bounding box
 * and sprite frames, with per-instance state. Each instance copies its starting velocity from the
 * type, moves by velocity times elapsed seconds in Update, and advances an animation counter at
 * the type's AnimSpeed frames per second. GetCurrentTexture maps that counter to a sprite frame
 * and wraps it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace RendaTro.GameModel
{
    public class InGameObjectType
    {
        public int Id { get; set; }
        public string Name { get; set; }

        string mImgAssets;

        public float Width { get; set; }
        public float Height { get; set; }
        public float Deep { get; set; }
        public float AnimSpeed { get; set; }
        public Vector3 Scale { get; set; }

        public Vector3 ShadowOffset { get; set; }
        public Vector3 ShadowScale { get; set; }

        BoundingBox mBoundingBox;

        public Vector3 Velocity { get; set; }
        public float YStart { get; set; }

        public string ImgAssets
        {
            get { return mImgAssets; }
            set { mImgAssets = value; }
        }

        [ContentSerializerIgnore]
        public BoundingBox BoundingBox
        {
            get { return mBoundingBox; }
            set { mBoundingBox = value; }
        }

        Texture2D[] mSprites;

        [ContentSerializerIgnore]
        public Texture2D[] Sprites
        {
            get { return mSprites; }
            set { mSprites = value; }
        }
    }

    public class InGameObject
    {
        /// <summary>
        /// Fractional frame position; Update only increases it and GetCurrentTexture resets it.
        /// </summary>
        float mCurrentMoveAnimCounter;

        public InGameObjectType InGameObjectType;
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Scale;

        public Vector3 ShadowOffset;
        public Vector3 ShadowScale;

        public InGameObject(InGameObjectType igoType, Vector3 pos)
        {
            this.InGameObjectType = igoType;
            this.Position = pos;
            this.Velocity = igoType.Velocity;
        }

        public void Update(float elapsedTimeInSec)
        {
            mCurrentMoveAnimCounter += elapsedTimeInSec * this.InGameObjectType.AnimSpeed;
            Position += Velocity * elapsedTimeInSec;
        }

        public Texture2D GetCurrentTexture()
        {
            // Once the counter passes the last frame it goes back to 0, dropping any fraction:
            // with 4 sprites a counter of 4.3 restarts at frame 0. Sprites needs at least one
            // texture, or index 0 is out of range.
            if ((int)mCurrentMoveAnimCounter > InGameObjectType.Sprites.Length - 1)
            {
                mCurrentMoveAnimCounter = 0;
            }
            return InGameObjectType.Sprites[(int)mCurrentMoveAnimCounter];
        }
    }
}
