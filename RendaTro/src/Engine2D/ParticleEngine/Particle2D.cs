/*
 * A 2D particle with property access: each Update adds elapsed time to its life, ends it on expiry
 * or on falling below -1 with gravity on, and otherwise moves it and blends alpha and scale
 * through start, mid and end keyframes. On death it lowers CurrentSimultaneousParticles on the
 * ParticleEmitter2D that spawned it. ParticleManager2D keeps these in a preallocated pool, reuses
 * dead ones through AddParticle and calls Update only on live ones. Unlike Particle it carries a
 * single texture instead of a frame array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.Engine2D.ParticleEngine
{
    public class Particle2D
    {
        /// <summary>
        /// Position, advanced by Update and read through Pos; the gravity expiry test looks at its
        /// Y.
        /// </summary>
        Vector2 mPos;

        public bool IsEarthGravity
        {
            get { return mIsEarthGravity; }
            set { mIsEarthGravity = value; }
        }

        public float ScaleStart
        {
            get { return mScaleStart; }
            set { mScaleStart = value; }
        }

        public float ScaleMid
        {
            get { return mScaleMid; }
            set { mScaleMid = value; }
        }

        public float ScaleEnd
        {
            get { return mScaleEnd; }
            set { mScaleEnd = value; }
        }

        public float Scale
        {
            get { return mScale; }
            set { mScale = value; }
        }

        public Vector2 Pos
        {
            get { return mPos; }
            set { mPos = value; }
        }

        public Vector2 Velo
        {
            get { return mVelo; }
            set { mVelo = value; }
        }

        public Texture2D Texture
        {
            get { return mTexture; }
            set { mTexture = value; }
        }

        public float MaxLifeTime
        {
            get { return mMaxLifeTime; }
            set { mMaxLifeTime = value; }
        }

        public float LifeTime
        {
            get { return mLifeTime; }
            set { mLifeTime = value; }
        }

        public bool IsAlive
        {
            get { return mIsAlive; }
            set { mIsAlive = value; }
        }

        public ParticleEmitter2D ParticleEmitter
        {
            get { return mParticleEmitter; }
            set { mParticleEmitter = value; }
        }

        public float StartAlpha
        {
            get { return mStartAlpha; }
            set { mStartAlpha = value; }
        }

        public float MidAlpha
        {
            get { return mMidAlpha; }
            set { mMidAlpha = value; }
        }

        public float EndAlpha
        {
            get { return mEndAlpha; }
            set { mEndAlpha = value; }
        }

        public float CurrentAlpha
        {
            get { return mCurrentAlpha; }
            set { mCurrentAlpha = value; }
        }

        public bool IsVerticalUpBillboard
        {
            get { return mIsVerticalUpBillboard; }
            set { mIsVerticalUpBillboard = value; }
        }

        Vector2 mVelo;

        bool mIsEarthGravity = false;

        Texture2D mTexture;

        float mMaxLifeTime;

        float mLifeTime;

        bool mIsAlive;

        ParticleEmitter2D mParticleEmitter;

        float mStartAlpha = 0.4f;
        float mMidAlpha = 1.0f;
        float mEndAlpha;
        float mCurrentAlpha;

        float mScale = 0.2f;
        bool mIsVerticalUpBillboard = true;

        float mScaleStart;
        float mScaleMid;
        float mScaleEnd;

        public void Update(float elapsedGameTimeInSec)
        {
            // Lifetime grows first so the expiry test below already sees this frame's time.
            this.mLifeTime += elapsedGameTimeInSec;

            // Expiry and, for falling particles, dropping below -1 on Y both end the particle and
            // decrement the emitter count.
            if (this.mLifeTime >= this.mMaxLifeTime || (mIsEarthGravity && Pos.Y < -1))
            {
                this.mIsAlive = false;

                if (this.mParticleEmitter != null)
                {
                    // ParticleManager2D updates only live particles, so this runs once per
                    // particle lifetime.
                    mParticleEmitter.CurrentSimultaneousParticles--;
                }
            }
            else
            {
                if (mIsEarthGravity)
                {
                    // Gravity is scaled by elapsed time and builds up in the velocity, so a
                    // falling particle speeds up each frame.
                    this.mVelo.Y += GameUtilities.EarthGravity * elapsedGameTimeInSec;
                }

                
                // The whole velocity is added per call, without scaling by elapsed time.
                this.mPos += this.mVelo;


                // Lies in 0..1 for non-negative times, since the expiry branch already took
                // lifetimes at or past the maximum.
                float lifeTimePercent = this.mLifeTime / this.mMaxLifeTime;


                // alpha
                if (lifeTimePercent <= 0.5f)
                {
                    float lifeTimeBlend = lifeTimePercent / 0.5f;
                    // Example: at 30% of life the blend is 0.6, so alpha is 0.6*mid + 0.4*start;
                    // with mid 0.7 and start 0.1 that is 0.46.
                    this.mCurrentAlpha = (lifeTimeBlend * mMidAlpha) + ((1.0f - lifeTimeBlend) * (mStartAlpha));
                }
                else
                {
                    // Blends over the second half, from mid at 0.5 to end at 1.
                    float lifeTimeBlend = (lifeTimePercent - 0.5f) / 0.5f;
                    // Example: at 75% of life the blend is 0.5, giving the average of mid and end
                    // alpha.
                    this.mCurrentAlpha = (lifeTimeBlend * mEndAlpha) + ((1.0f - lifeTimeBlend) * (mMidAlpha));
                }

                // scale
                if (lifeTimePercent <= 0.5f)
                {
                    float lifeTimeScale = lifeTimePercent / 0.5f;
                    // AddParticle sets start, mid and end scale to the same value, so unless they
                    // are changed afterwards the scale stays constant.
                    this.mScale = (lifeTimeScale * mScaleMid) + ((1.0f - lifeTimeScale) * (mScaleStart));
                }
                else
                {
                    // Same split as alpha; the scale blends from mid to end over the second half.
                    float lifeTimeScale = (lifeTimePercent - 0.5f) / 0.5f;
                    this.mScale = (lifeTimeScale * mScaleEnd) + ((1.0f - lifeTimeScale) * (mScaleMid));
                }

                
            }
        }

        /// <summary>
        /// Returns the one assigned texture whatever the lifetime; there is no frame animation
        /// here.
        /// </summary>
        public Texture2D GetCurrentTexture()
        {
            return mTexture;
        }
    }    
}
