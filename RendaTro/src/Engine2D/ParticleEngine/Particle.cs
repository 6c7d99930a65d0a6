/*
 * A reusable particle whose Update advances its lifetime, applies optional gravity and its
 * velocity, and blends alpha and scale through start, mid and end keyframes. When its life runs
 * out, it marks itself dead and lowers its emitter's CurrentSimultaneousParticles.
 * GetCurrentTexture picks an animation frame from the share of lifetime used.
 * ParticleManager.AddParticle writes the public fields directly whenever it reuses a dead slot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace RendaTro.Engine2D.ParticleEngine
{
    public class Particle
    {
        public int XTile, YTile;

        public Vector3 mPos;

        public Vector3 mVelo;

        /// <summary>
        /// When true, Update adds gravity to the Y velocity each call and also ends the particle
        /// once its Y position drops below -1; AddParticle resets it to false.
        /// </summary>
        public bool mIsEarthGravity = false;

        /// <summary>
        /// Animation frames spread evenly over the lifetime by GetCurrentTexture; AddParticle
        /// always supplies a one-frame array.
        /// </summary>
        public Texture2D[] mTexture;

        public float mMaxLifeTime;

        public float mLifeTime;

        public bool mIsAlive;

        /// <summary>
        /// Emitter whose CurrentSimultaneousParticles is lowered once when this particle dies; null
        /// is allowed and skips that step.
        /// </summary>
        public ParticleEmitter mParticleEmitter;

        public float mStartAlpha = 0.4f;
        public float mMidAlpha = 1.0f;
        public float mEndAlpha;
        public float mCurrentAlpha;

        public float mScale = 0.2f;

        public float mScaleStart;
        public float mScaleMid;
        public float mScaleEnd;

        /// <summary>
        /// Scratch values for Update, overwritten before each use, so they carry nothing between
        /// calls.
        /// </summary>
        float lifeTimePercent;
        float lifeTimeBlend;
        float lifeTimeScale;

        public void Update(float elapsedGameTimeInSec)
        {
            this.mLifeTime += elapsedGameTimeInSec;

            // Expiry and, for falling particles, dropping below -1 on Y both end the particle and
            // decrement the emitter counter.
            if (this.mLifeTime >= this.mMaxLifeTime || (mIsEarthGravity && mPos.Y < -1))
            {
                this.mIsAlive = false;

                if (this.mParticleEmitter != null)
                {
                    mParticleEmitter.CurrentSimultaneousParticles--;
                }
            }
            else
            {
                if (mIsEarthGravity)
                {
                    this.mVelo.Y += GameUtilities.EarthGravity * elapsedGameTimeInSec;
                }

                
                // Velocity is added whole on every call rather than times elapsed time, so it acts
                // as a per-update step while gravity is time-scaled.
                this.mPos += this.mVelo;


                // The first half blends start to mid over 0..0.5; the second blends mid to end
                // over 0.5..1.
                lifeTimePercent = this.mLifeTime / this.mMaxLifeTime;

                // alpha
                if (lifeTimePercent <= 0.5f)
                {
                    lifeTimeBlend = lifeTimePercent / 0.5f;
                    // With the defaults start 0.4 and mid 1.0, a particle a quarter through its
                    // life gets blend 0.5 and alpha 0.5*1.0 + 0.5*0.4 = 0.7.
                    this.mCurrentAlpha = (lifeTimeBlend * mMidAlpha) + ((1.0f - lifeTimeBlend) * (mStartAlpha));
                }
                else
                {
                    lifeTimeBlend = (lifeTimePercent - 0.5f) / 0.5f;
                    this.mCurrentAlpha = (lifeTimeBlend * mEndAlpha) + ((1.0f - lifeTimeBlend) * (mMidAlpha));
                }

                // scale
                if (lifeTimePercent <= 0.5f)
                {
                    lifeTimeScale = lifeTimePercent / 0.5f;
                    // AddParticle sets all three scale keyframes to one value, so the scale only
                    // changes if they are set differently after it returns.
                    this.mScale = (lifeTimeScale * mScaleMid) + ((1.0f - lifeTimeScale) * (mScaleStart));
                }
                else
                {
                    lifeTimeScale = (lifeTimePercent - 0.5f) / 0.5f;
                    this.mScale = (lifeTimeScale * mScaleEnd) + ((1.0f - lifeTimeScale) * (mScaleMid));
                }

                
            }
        }

        public Texture2D GetCurrentTexture()
        {
            // Frame index is frame count times lifetime fraction, truncated: 4 frames at 60% of
            // life gives 2.4, so frame 2.
            int texturNr = (int)(mTexture.Length * (mLifeTime / mMaxLifeTime));

            // At full lifetime the product reaches the count (4 frames at 100% gives 4), so it is
            // clamped to the last frame.
            if (texturNr >= mTexture.Length)
            {
                texturNr = mTexture.Length - 1;
            }

            return mTexture[texturNr];
        }
    }    
}
