/*
 * Exercises ParticleManager2D, a pool with a fixed number of slots. AddParticle returns null once
 * every slot is taken. Update ages particles and frees those that have outlived their life, and
 * cleared slots are only counted as free after the next Update. The other two tests read a
 * particle's position and alpha at fixed times in its life.
 */
using Microsoft.Xna.Framework;
using RendaTro.Engine2D.ParticleEngine;
using Xunit;

namespace FENNOMEX.Tests
{
    public class ParticleTests
    {
        static Particle2D Add(ParticleManager2D pool)
        {
            // Every particle gets the same arguments, so each test's outcome depends only on the
            // time passed to Update.
            return pool.AddParticle(Vector2.Zero, new Vector2(1f, -2f), null, 2f, null, 0f, 1f, 0f, 1f);
        }

        [Fact]
        public void PoolHandsOutFreeSlotsUntilFullAndReusesExpiredOrClearedOnes()
        {
            ParticleManager2D pool = new ParticleManager2D(2);

            Assert.NotNull(Add(pool));
            Assert.NotNull(Add(pool));
            Assert.Null(Add(pool));

            // 2.5 seconds outlast both particles, so both slots become free for reuse.
            pool.Update(2.5f);
            Assert.NotNull(Add(pool));
            Assert.NotNull(Add(pool));
            Assert.Null(Add(pool));

            // UsedParticles is read only after an Update, since that is where the cleared slots
            // get released.
            pool.ClearParticles();
            pool.Update(0.1f);
            Assert.Equal(0, pool.UsedParticles);
            Assert.NotNull(Add(pool));
        }

        [Fact]
        public void ParticleMovesAndFadesTowardsItsMidAlphaInTheFirstHalfOfItsLife()
        {
            ParticleManager2D pool = new ParticleManager2D(1);
            Particle2D p = Add(pool);

            pool.Update(0.5f);

            Assert.Equal(1, pool.UsedParticles);
            // After 0.5 seconds the position equals the velocity (1, -2) itself, so a single
            // Update moves a particle by its whole velocity rather than by velocity times elapsed
            // time.
            Assert.Equal(new Vector2(1f, -2f), p.Pos);
            Assert.Equal(0.5f, p.CurrentAlpha, 3);
        }

        [Fact]
        public void ParticleFadesFromItsMidAlphaToItsEndAlphaOverTheSecondHalfOfItsLife()
        {
            ParticleManager2D pool = new ParticleManager2D(1);
            Particle2D p = Add(pool);

            pool.Update(1.5f);

            // Alpha is 0.5 both at 0.5 s and at 1.5 s, each halfway through its half of the fade.
            Assert.Equal(0.5f, p.CurrentAlpha, 3);
        }
    }
}
