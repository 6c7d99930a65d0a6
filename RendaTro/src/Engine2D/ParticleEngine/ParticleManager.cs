/*
 * Keeps a fixed pool of particle objects allocated up front and recycles them rather than creating
 * new ones. Each frame, Update runs every non-null emitter, then advances every live particle and
 * kills those on a tile whose light value is below 0.2. It also records the lowest slot that was
 * already free. The AddParticle overloads start their search for a dead slot from that hint, turn
 * the world position into a map tile and fill every particle field. Once a search finds no slot,
 * further adds return null until the next Update.
 */
using System.Collections.Generic;
using RendaTro.GameModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RendaTro.Engine2D.ParticleEngine
{
    public class ParticleManager
    {
        #region Private Decleration

        private List<ParticleEmitter> mParticleEmitter;

        public List<ParticleEmitter> ParticleEmitterList
        {
            get { return mParticleEmitter; }
        }

        public int mMaxParticles;
        public int mUsedParticles;

        public Particle[] Particles;

        /// <summary>
        /// The search hint: the first slot found dead by the last Update, moved forward by each
        /// slot search. Searches never look below it, and if Update finds no dead slot it keeps its
        /// old value.
        /// </summary>
        public int mFirstFreeIndex;

        public GameMap mGameMap;

        /// <summary>
        /// Running total of particles killed by light culling; nothing here resets it.
        /// </summary>
        public int mRemovedPart;
        /// <summary>
        /// Set when a slot search runs off the end of the pool; while set, every AddParticle
        /// returns null at once, and only Update clears it.
        /// </summary>
        public bool mIsFull;
        #endregion

        public ParticleManager(int maxParticles, GameMap gameMap)
        {
            mGameMap = gameMap;
            mUsedParticles = 0;
            mMaxParticles = maxParticles;
            mParticleEmitter = new List<ParticleEmitter>(10);

            Particles = new Particle[mMaxParticles];

            // Every slot gets its object now, so adds only overwrite fields and never allocate.
            for (int i = 0; i < maxParticles; i++)
            {
                Particles[i] = new Particle();
            }
        }

        public void Update(float elapseTimeInSec)
        {
            mIsFull = false;
            mUsedParticles = 0;
            bool gotFirstFreeFlag = false;
            // Emitters run before the scan, so particles they add this frame are already alive
            // when the scan reaches them and are advanced and counted in the same frame.
            for (int i = 0; i < mParticleEmitter.Count; i++)
            {
                if (mParticleEmitter[i] != null)
                {
                    mParticleEmitter[i].Update(elapseTimeInSec);
                }
            }

            for (int i = 0; i < mMaxParticles; i++)
            {
                Particle particle = Particles[i];
                if (particle.mIsAlive)
                {
                    particle.Update(elapseTimeInSec);
                    mUsedParticles++;
                    // A particle is culled right after its own update and taken back out of the
                    // count. Its slot does not become this frame's hint, since only slots that
                    // were already dead reach the branch below.
                    if(mGameMap.LightValues[particle.XTile, particle.YTile] < 0.2f)
                    {
                        particle.mIsAlive = false;
                        mRemovedPart++;
                        mUsedParticles--;
                    }
                }
                else if (!gotFirstFreeFlag)
                {
                    // Only the first dead slot is kept: with slots 0 and 1 alive and 2 dead, the
                    // hint becomes 2.
                    mFirstFreeIndex = i;
                    gotFirstFreeFlag = true;
                }
            }
        }

        private int FindFirstFreeParticleIndex()
        {
            // The scan does not wrap round, so slots freed below the hint stay unused until the
            // next Update.
            for (int i = mFirstFreeIndex; i < mMaxParticles; i++)
            {
                if (!Particles[i].mIsAlive)
                {
                    // If the caller then rejects the position, this slot is still dead and the
                    // next search returns it again.
                    mFirstFreeIndex = i;
                    return i;
                }
            }
            mIsFull = true;
            return -1;
        }

        public Particle AddParticle(Vector3 pos, Vector3 velo,
            Texture2D texture, float maxLifeTime,
            ParticleEmitter emitter, float startAlpha, float midAlpha,
            float endAlpha, float scale)
        {
            if (mIsFull)
                return null;

            // The single texture is wrapped in a one-element array and handed to the array
            // overload, so both share one slot search and setup.
            return AddParticle(pos, velo, new Texture2D[] { texture }, maxLifeTime, emitter, startAlpha, midAlpha, endAlpha, scale);
        }

        public Particle AddParticle(Vector3 pos, Vector3 velo,
            Texture2D[] texture, float maxLifeTime, ParticleEmitter emitter,
            float startAlpha, float midAlpha, float endAlpha, float scale)
        {
            if (mIsFull)
                return null;

            int newIndex = FindFirstFreeParticleIndex();
            if (newIndex > -1)
            {
                // The position is negated and divided by 10, and the cast truncates: pos (-35, y,
                // -120) gives tile (3, 12). Y is ignored.
                int newXTile = (int)(-pos.X / 10f);
                int newYTile = (int)(-pos.Z / 10f);

                // Off-map positions are rejected before the slot is written, so it stays free.
                if (!mGameMap.IsInsideMapBounds(newXTile, newYTile))
                    return null;

                Particle p = Particles[newIndex];

                // Every field is overwritten, including lifetime and earth gravity, because the
                // slot may still hold a previous particle's values.
                p.mStartAlpha = startAlpha;
                p.mMidAlpha = midAlpha;
                p.mEndAlpha = endAlpha;
                p.mPos = pos;
                p.mVelo = velo;
                p.mTexture = texture;
                p.mMaxLifeTime = maxLifeTime;
                p.mLifeTime = 0.0f;
                p.mParticleEmitter = emitter;
                p.mIsAlive = true;
                p.mScale = scale;
                p.mScaleStart = scale;
                p.mScaleMid = scale;
                p.mScaleEnd = scale;
                p.mIsEarthGravity = false;
                p.XTile = newXTile;
                p.YTile = newYTile;
                return Particles[newIndex];
            }
            return null;
        }


        /// <summary>
        /// Same as the overload above but with separate start, mid and end scales; the current
        /// scale starts at scaleStart.
        /// </summary>
        public Particle AddParticle(Vector3 pos, Vector3 velo,
            Texture2D[] texture, float maxLifeTime, ParticleEmitter emitter,
            float startAlpha, float midAlpha, float endAlpha, float scaleStart, float scaleMid, float scaleEnd)
        {
            if (mIsFull)
                return null;

            int newIndex = FindFirstFreeParticleIndex();
            if (newIndex > -1)
            {
                int newXTile = (int)(-pos.X / 10f);
                int newYTile = (int)(-pos.Z / 10f);

                if (!mGameMap.IsInsideMapBounds(newXTile, newYTile))
                    return null;

                Particle p = Particles[newIndex];

                p.mStartAlpha = startAlpha;
                p.mMidAlpha = midAlpha;
                p.mEndAlpha = endAlpha;
                p.mPos = pos;
                p.mVelo = velo;
                p.mTexture = texture;
                p.mMaxLifeTime = maxLifeTime;
                p.mLifeTime = 0.0f;
                p.mParticleEmitter = emitter;
                p.mIsAlive = true;
                p.mScale = scaleStart;
                p.mScaleStart = scaleStart;
                p.mScaleMid = scaleMid;
                p.mScaleEnd = scaleEnd;
                p.mIsEarthGravity = false;
                p.XTile = newXTile;
                p.YTile = newYTile;
                return Particles[newIndex];
            }
            return null;
        }

        public Particle AddParticle(Vector3 pos, Vector3 velo,
          Texture2D texture, float maxLifeTime, ParticleEmitter emitter,
          float startAlpha, float midAlpha, float endAlpha, float scaleStart, float scaleMid, float scaleEnd)
        {
            if (mIsFull)
                return null;

            int newIndex = FindFirstFreeParticleIndex();
            if (newIndex > -1)
            {
                int newXTile = (int)(-pos.X / 10f);
                int newYTile = (int)(-pos.Z / 10f);

                if (!mGameMap.IsInsideMapBounds(newXTile, newYTile))
                    return null;

                Particle p = Particles[newIndex];

                p.mStartAlpha = startAlpha;
                p.mMidAlpha = midAlpha;
                p.mEndAlpha = endAlpha;
                p.mPos = pos;
                p.mVelo = velo;
                // This overload wraps the texture itself rather than delegating.
                p.mTexture = new Texture2D[]{texture};
                p.mMaxLifeTime = maxLifeTime;
                p.mLifeTime = 0.0f;
                p.mParticleEmitter = emitter;
                p.mIsAlive = true;
                p.mScale = scaleStart;
                p.mScaleStart = scaleStart;
                p.mScaleMid = scaleMid;
                p.mScaleEnd = scaleEnd;
                p.mIsEarthGravity = false;
                p.XTile = newXTile;
                p.YTile = newYTile;
                return Particles[newIndex];
            }
            return null;
        }
        /// <summary>
        /// The hint, the full flag and the counts keep their values until the next Update rescans
        /// the pool.
        /// </summary>
        public void StopAll()
        {
            for (int i = 0; i < mMaxParticles; i++)
            {
                Particles[i].mIsAlive = false;
            }
        }
    }
}
