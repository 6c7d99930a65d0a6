/*
 * Owns a fixed pool of Particle objects created up front and the list of ParticleEmitter objects
 * that fill it. Update first lets every emitter spawn through AddParticle, then updates each live
 * particle, so particles spawned this frame already age once. AddParticle reuses the first dead
 * slot found by a linear scan and resets its fields; when none is free it returns null and
 * allocates no particle.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.Engine2D.ParticleEngine
{
    public class ParticleManager
    {
        /// <summary>
        /// The 100 is initial capacity, not a limit; null entries are allowed and skipped by
        /// Update.
        /// </summary>
        List<ParticleEmitter> mParticleEmitter;

        public List<ParticleEmitter> ParticleEmitterList
        {
            get { return mParticleEmitter; }
        }

        int mMaxParticles;
        public int MaxParticles
        {
            get { return mMaxParticles; }
        }

        int mUsedParticles;
        public int UsedParticles
        {
            get { return mUsedParticles; }
        }

        /// <summary>
        /// Every slot is created in the constructor and only reused afterwards; a slot is free
        /// while mIsAlive is false.
        /// </summary>
        public Particle[] Particles;

        public ParticleManager(int maxParticles)
        {
            mUsedParticles = 0;

            this.mMaxParticles = maxParticles;

            mParticleEmitter = new List<ParticleEmitter>(100);

            Particles = new Particle[this.mMaxParticles];
            for (int i = 0; i < maxParticles; i++)
            {
                Particles[i] = new Particle();
            }
        }

        public void Update(float elapseTimeInSec)
        {
            for (int i = 0; i < mParticleEmitter.Count; i++)
            {
                if (mParticleEmitter[i] != null)
                {
                    mParticleEmitter[i].Update(elapseTimeInSec);
                }
            }

            mUsedParticles = 0;
            for (int i = 0; i < mMaxParticles; i++)
            {
                if (Particles[i].mIsAlive)
                {
                    Particles[i].Update(elapseTimeInSec);
                    // Counted after Update, so a particle that dies during this call still counts
                    // toward this frame's total.
                    mUsedParticles++;
                }
            }
        }

        /// <summary>
        /// Returns the lowest dead index, or -1 when every slot is alive; each spawn pays a scan
        /// from the start.
        /// </summary>
        private int FindFirstFreeParticleIndex()
        {
            for (int i = 0; i < mMaxParticles; i++)
            {
                if (!Particles[i].mIsAlive)
                {
                    return i;
                }
            }
            return -1;
        }

        public Particle AddParticle(Vector3 pos, Vector3 velo, Texture2D texture, float maxLifeTime, ParticleEmitter emitter, float startAlpha, float midAlpha, float endAlpha, float scale)
        {
            int freeIndex = FindFirstFreeParticleIndex();

            if (freeIndex > -1)
            {
                Particle retParticle = Particles[freeIndex];
                retParticle.mStartAlpha = startAlpha;
                retParticle.mMidAlpha = midAlpha;
                retParticle.mEndAlpha = endAlpha;
                retParticle.mPos = pos;
                retParticle.mVelo = velo;
                // Each spawn allocates a new one-element frame array, so GetCurrentTexture always
                // shows this texture.
                retParticle.mTexture = new Texture2D[] { texture };
                retParticle.mMaxLifeTime = maxLifeTime;
                retParticle.mLifeTime = 0;
                retParticle.mParticleEmitter = emitter;
                retParticle.mIsAlive = true;
                retParticle.mScale = scale;
                retParticle.mScaleStart = scale;
                retParticle.mScaleMid = scale;
                retParticle.mScaleEnd = scale;
                // Cleared because a reused slot may still have gravity set from its last use.
                retParticle.mIsEarthGravity = false;

                return retParticle;
            }

            return null;
        }
        
    }
}
