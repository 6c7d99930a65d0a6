/*
 * Spawns particles into a ParticleManager at a steady rate: each Update turns ParticlesPerSec
 * times elapsed seconds into a count, spawns the whole part and carries the fraction to the next
 * call. Each spawn gets a random integer position in a cube of side ParticleStartRadius around
 * Position and a random integer velocity between the min and max vectors, both bounds included. It
 * is then handed to the manager with this emitter's texture, max lifetime, alpha keyframes and
 * scale. Particles lower CurrentSimultaneousParticles when they die, and clearing IsAlive stops
 * spawning.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.Engine2D.ParticleEngine
{
    public class ParticleEmitter
    {

        /// <summary>
        /// Spawn centre; SetPosition changes only X and Y, so Z keeps the value from the
        /// constructor or the Position property.
        /// </summary>
        Vector3 mPosition; 

        public Texture2D Texture
        {
            get { return mTexture; }
            set { mTexture = value; }
        }


        public Vector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }


        public float ParticleStartRadius
        {
            get { return mParticleStartRadius; }
            set { mParticleStartRadius = value; }
        }


        public Vector3 ParticleStartMinVelocity
        {
            get { return mParticleStartMinVelocity; }
            set { mParticleStartMinVelocity = value; }
        }


        public Vector3 ParticleStartMaxVelocity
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
        Vector3 mParticleStartMinVelocity;
        Vector3 mParticleStartMaxVelocity;

        float mParticleMinLifeTime;
        float mParticleMaxLifeTime;


        // particles per sec
        float mParticlesPerSec = 10;

        Random mRand = new Random();

        Texture2D mTexture;

        /// <summary>
        /// Lowered by each of this emitter's particles when it expires.
        /// </summary>
        int mCurrentSimultaneousParticles;

        /// <summary>
        /// Pool that receives the spawns; it must be non-null once Update spawns anything.
        /// </summary>
        ParticleManager mManager;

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
        /// While false, Update returns at once, so nothing spawns and no fraction builds up;
        /// particles already alive keep running in the manager.
        /// </summary>
        bool mIsAlive = true;

        public bool IsAlive
        {
            get { return mIsAlive; }
            set { mIsAlive = value; }
        }

        /// <summary>
        /// Passed as every spawn's start, mid and end scale; the constructor does not set it, so it
        /// stays 0.2 unless Scale is assigned.
        /// </summary>
        float mScale = 0.2f;

        public float Scale
        {
            get { return mScale; }
            set { mScale = value; }
        }

        /// <summary>
        /// Copies every setting as given with no range checks; bad velocity bounds only show up
        /// when Update calls Random.Next.
        /// </summary>
        public ParticleEmitter(ParticleManager manager, Texture2D texture, Vector3 position, float particleStartRadius, Vector3 particleMinStartVelocity, Vector3 particleMaxStartVelocity, float particleMinLifeTime, float particleMaxLifeTime, int maxSimultaneousParticles, float particlesPerSec, float startAlpha, float midAlpha, float endAlpha)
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
        /// Fraction of a particle left over from earlier calls. Example: at 10 per second and 0.016
        /// s frames each call adds 0.16, so the sixth call reaches 0.96 and the seventh 1.12,
        /// spawning one and keeping 0.12.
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

            // Below one particle nothing spawns; the running total is saved so slow rates still
            // emit across several frames.
            if (particles < 1)
            {
                savedParticleCount = particles;
                particles = 0;
                return;
            }
            else
            {
                // The whole part spawns and the fraction is kept.
                if (particles >= 1)
                {
                    savedParticleCount = particles - (float)Math.Floor(particles);
                    particles = (float)Math.Floor(particles);
                }
            }

            // particles holds a whole number here, so the loop runs exactly that many times; a
            // long frame can spawn many at once.
            for (int i = 0; i < particles; i++)
            {
                Vector3 pos = Vector3.Zero;
                Vector3 velo = Vector3.Zero;
                // Random.Next excludes its upper bound and both float bounds are truncated to int:
                // centre 100 and radius 10 give Next(95, 105), so 95 to 104; radius 0 gives
                // Next(100, 100), which returns 100.
                pos.X = mRand.Next((int)(this.mPosition.X - (this.mParticleStartRadius / 2)), (int)(this.mPosition.X + (this.mParticleStartRadius / 2)));
                pos.Y = mRand.Next((int)(this.mPosition.Y - (this.mParticleStartRadius / 2)), (int)(this.mPosition.Y + (this.mParticleStartRadius / 2)));
                pos.Z = mRand.Next((int)(this.mPosition.Z - (this.mParticleStartRadius / 2)), (int)(this.mPosition.Z + (this.mParticleStartRadius / 2)));

                // The +1 keeps the max reachable: min -2 and max 2 give Next(-2, 3), so -2 to 2. A
                // min above max + 1 makes Random.Next throw ArgumentOutOfRangeException.
                velo.X = mRand.Next((int)this.mParticleStartMinVelocity.X, (int)this.mParticleStartMaxVelocity.X + 1);
                velo.Y = mRand.Next((int)this.mParticleStartMinVelocity.Y, (int)this.mParticleStartMaxVelocity.Y + 1);
                velo.Z = mRand.Next((int)this.mParticleStartMinVelocity.Z, (int)this.mParticleStartMaxVelocity.Z + 1);

                // The returned particle is discarded; when the pool is full AddParticle returns
                // null and that spawn is lost, while the saved fraction stays as computed.
                mManager.AddParticle(pos, velo, this.mTexture, mParticleMaxLifeTime, this, mStartAlpha, mMidAlpha, mEndAlpha, mScale);
            }
        }

        public void SetPosition(float x, float y)
        {
            this.mPosition.X = x;
            this.mPosition.Y = y;
        }
    }
}
