/*
 * Keeps a preallocated pool of Particle2D slots and the ParticleEmitter2D list that feeds it.
 * Update lets each emitter spawn first and then updates and counts every live particle, so fresh
 * spawns age in the same frame. AddParticle takes the first dead slot, rewrites all of its
 * settings and returns it, or returns null when the pool is full. ClearParticles kills every
 * particle at once.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.Engine2D.ParticleEngine
{
    public class ParticleManager2D
    {
        /// <summary>
        /// Emitters are updated each frame in list order; the 100 is starting capacity only.
        /// </summary>
        List<ParticleEmitter2D> mParticleEmitter;

        public List<ParticleEmitter2D> ParticleEmitterList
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
        /// Preallocated slots reused in place; IsAlive marks which are in use.
        /// </summary>
        public Particle2D[] Particles;

        public ParticleManager2D(int maxParticles)
        {
            mUsedParticles = 0;

            this.mMaxParticles = maxParticles;

            mParticleEmitter = new List<ParticleEmitter2D>(100);

            Particles = new Particle2D[this.mMaxParticles];
            for (int i = 0; i < maxParticles; i++)
            {
                Particles[i] = new Particle2D();
            }
        }

        public void Update(float elapseTimeInSec)
        {
            for (int i = 0; i < mParticleEmitter.Count; i++)
            {
                if (mParticleEmitter[i] != null)
                {
                    // Emitters run first, so particles they add are aged by this same elapsed time
                    // in the loop below.
                    mParticleEmitter[i].Update(elapseTimeInSec);
                }
            }

            // Reset and recounted every call; the count includes particles that expire during this
            // update.
            mUsedParticles = 0;
            for (int i = 0; i < mMaxParticles; i++)
            {
                if (Particles[i].IsAlive)
                {
                    Particles[i].Update(elapseTimeInSec);
                    mUsedParticles++;
                }
            }
        }

        /// <summary>
        /// Scans from index 0, so low slots are refilled first; -1 means the pool is full.
        /// </summary>
        private int FindFirstFreeParticleIndex()
        {
            for (int i = 0; i < mMaxParticles; i++)
            {
                if (!Particles[i].IsAlive)
                {
                    return i;
                }
            }
            return -1;
        }

        public Particle2D AddParticle(Vector2 pos, Vector2 velo, Texture2D texture, float maxLifeTime, ParticleEmitter2D emitter, float startAlpha, float midAlpha, float endAlpha, float scale)
        {
            int freeIndex = FindFirstFreeParticleIndex();

            if (freeIndex > -1)
            {
                Particle2D retParticle = Particles[freeIndex];
                retParticle.StartAlpha = startAlpha;
                retParticle.MidAlpha = midAlpha;
                retParticle.EndAlpha = endAlpha;
                retParticle.Pos = pos;
                retParticle.Velo = velo;
                retParticle.Texture = texture;
                retParticle.MaxLifeTime = maxLifeTime;
                retParticle.LifeTime = 0;
                retParticle.ParticleEmitter = emitter;
                retParticle.IsAlive = true;
                retParticle.Scale = scale;
                retParticle.ScaleStart = scale;
                retParticle.ScaleMid = scale;
                retParticle.ScaleEnd = scale;
                retParticle.IsEarthGravity = false;

                return retParticle;
            }

            return null;
        }

        /// <summary>
        /// Marks every live particle dead without calling Update, so the emitters'
        /// CurrentSimultaneousParticles counts are not lowered for them.
        /// </summary>
        public void ClearParticles()
        {
            for (int i = 0; i < mMaxParticles; i++)
            {
                if (Particles[i].IsAlive)
                {
                    Particles[i].IsAlive = false;
                }
            }
        }
    }
}
