/*
 * Feeds 2D particles into a ParticleManager2D at ParticlesPerSec: each Update converts elapsed
 * time into a particle count, spawns its whole part and keeps the fraction for the next call. Each
 * spawn lands at a random integer point in a square of side ParticleStartRadius around Position
 * and gets a random integer velocity from the min to the max vector, both included, plus this
 * emitter's texture, max lifetime, alpha keyframes and scale. Dying particles report back by
 * lowering CurrentSimultaneousParticles, and IsAlive switches spawning on and off.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.Engine2D.ParticleEngine
{
    public class ParticleEmitter2D
    {

        /// <summary>
        /// Spawn centre in 2D; SetPosition and the Position property both overwrite it.
        /// </summary>
        Vector2 mPosition; 

        public Texture2D Texture
        {
            get { return mTexture; }
            set { mTexture = value; }
        }


        public Vector2 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }


        public float ParticleStartRadius
        {
            get { return mParticleStartRadius; }
            set { mParticleStartRadius = value; }
        }


        public Vector2 ParticleStartMinVelocity
        {
            get { return mParticleStartMinVelocity; }
            set { mParticleStartMinVelocity = value; }
        }


        public Vector2 ParticleStartMaxVelocity
        {
            get { return mParticleStartMaxVelocity; }
            set { mParticleStartMaxVelocity = value; }
        }


        public float ParticleMinLifeTime
        {
            get { return mParticleMinLifeTime; }
            set { mParticleMinLifeTime = value; }
        }

        public float ParticleMaxLifeTime
        {
            get { return mParticleMaxLifeTime; }
            set { mParticleMaxLifeTime = value; }
        }
        int mMaxSimultaneousParticles = 20;
        
        public int MaxSimultaneousParticles
        {
            get { return mMaxSimultaneousParticles; }
            set { mMaxSimultaneousParticles = value; }
        }

        public int CurrentSimultaneousParticles
        {
            get { return mCurrentSimultaneousParticles; }
            set { mCurrentSimultaneousParticles = value; }
        }

        float mParticleStartRadius;
        Vector2 mParticleStartMinVelocity;
        Vector2 mParticleStartMaxVelocity;

        float mParticleMinLifeTime;
        float mParticleMaxLifeTime;


        // particles per sec
        float mParticlesPerSec = 10;

        Random mRand = new Random();

        Texture2D mTexture;

        /// <summary>
        /// Decremented by this emitter's particles as they expire.
        /// </summary>
        int mCurrentSimultaneousParticles;

        /// <summary>
        /// Manager whose pool receives every spawn; it must be set before Update spawns.
        /// </summary>
        ParticleManager2D mManager;

        public float ParticlesPerSec
        {
            get { return mParticlesPerSec; }
            set { mParticlesPerSec = value; }
        }
        float mStartAlpha = 0.1f;
        float mMidAlpha = 0.7f;
        float mEndAlpha;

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

        /// <summary>
        /// Clearing this pauses spawning without touching live particles; the saved fraction is
        /// kept and counts again once spawning resumes.
        /// </summary>
        bool mIsAlive = true;

        public bool IsAlive
        {
            get { return mIsAlive; }
            set { mIsAlive = value; }
        }

        /// <summary>
        /// Used as start, mid and end scale of every spawn; not a constructor parameter, so 0.2
        /// unless assigned.
        /// </summary>
        float mScale = 0.2f;

        public float Scale
        {
            get { return mScale; }
            set { mScale = value; }
        }

        public ParticleEmitter2D(ParticleManager2D manager, Texture2D texture, Vector2 position, float particleStartRadius, Vector2 particleMinStartVelocity, Vector2 particleMaxStartVelocity, float particleMinLifeTime, float particleMaxLifeTime, int maxSimultaneousParticles, float particlesPerSec, float startAlpha, float midAlpha, float endAlpha)
        {
            this.mManager = manager;
            this.mTexture = texture;
            this.mPosition = position;
            this.mParticleStartRadius = particleStartRadius;
            this.mParticleStartMinVelocity = particleMinStartVelocity;
            this.mParticleStartMaxVelocity = particleMaxStartVelocity;
            this.mParticleMinLifeTime = particleMinLifeTime;
            this.mParticleMaxLifeTime = particleMaxLifeTime;
            this.mMaxSimultaneousParticles = maxSimultaneousParticles;
            this.mParticlesPerSec = particlesPerSec;
            this.mStartAlpha = startAlpha;
            this.mMidAlpha = midAlpha;
            this.mEndAlpha = endAlpha;
        }

        /// <summary>
        /// Fraction of a particle carried between calls. Example: 25 per second with 0.1 s frames
        /// gives 2.5, so two spawn and 0.5 carries; the next frame totals 3.0 and spawns three.
        /// </summary>
        float savedParticleCount = 0;

        public void Update(float elapsedGameTimeInSec)
        {
            if (!mIsAlive)
            {
                return;
            }

            // determine how many particles should be generated dependent on 
            // ParticlesPerSec and elapsedGameTimeInSec
            float particles = mParticlesPerSec * elapsedGameTimeInSec;

            particles += savedParticleCount;

            // When the running total is under one, it is saved and the call ends without spawning.
            if (particles < 1)
            {
                savedParticleCount = particles;
                particles = 0;
                return;
            }
            else
            {
                // The whole part is spawned now and the fraction is carried on.
                if (particles >= 1)
                {
                    savedParticleCount = particles - (float)Math.Floor(particles);
                    particles = (float)Math.Floor(particles);
                }
            }

            for (int i = 0; i < particles; i++)
            {
                Vector2 pos = Vector2.Zero;
                Vector2 velo = Vector2.Zero;
                // Positions come from a square of side ParticleStartRadius; both ends are
                // truncated to int and Random.Next drops the upper one, so centre 50 and radius 4
                // give 48 to 51.
                pos.X = mRand.Next((int)(this.mPosition.X - (this.mParticleStartRadius / 2)), (int)(this.mPosition.X + (this.mParticleStartRadius / 2)));
                pos.Y = mRand.Next((int)(this.mPosition.Y - (this.mParticleStartRadius / 2)), (int)(this.mPosition.Y + (this.mParticleStartRadius / 2)));

                // Adding one keeps the max velocity reachable: min 1 and max 3 give Next(1, 4), so
                // 1, 2 or 3. Bounds are truncated first, so a range of 0.2 to 0.8 always yields 0.
                velo.X = mRand.Next((int)this.mParticleStartMinVelocity.X, (int)this.mParticleStartMaxVelocity.X + 1);
                velo.Y = mRand.Next((int)this.mParticleStartMinVelocity.Y, (int)this.mParticleStartMaxVelocity.Y + 1);

                // A null return, when the pool has no free slot, is ignored, so that spawn is
                // lost.
                mManager.AddParticle(pos, velo, this.mTexture, mParticleMaxLifeTime, this, mStartAlpha, mMidAlpha, mEndAlpha, mScale);
            }
        }

        /// <summary>
        /// Same effect as assigning Position a new vector.
        /// </summary>
        public void SetPosition(float x, float y)
        {
            this.mPosition.X = x;
            this.mPosition.Y = y;
        }
    }
}
