using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RendaTro;

namespace FENNOMEX.Gfx.ParticleEx
{
    /// <summary>
    /// Custom particle system for creating slomo splatter effects.
    /// </summary>
    public class SlowSplatterParticleSystem : ParticleEffectBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SlowSplatterParticleSystem(MainGame game)
            : base(game) { }

        /// <summary>
        /// Base launch of 1.5 upward, used only by the position-only overloads.
        /// </summary>
        private static Vector3 m_velocity = new Vector3(0, 1.5f, 0);
        /// <summary>
        /// This static scratch vector is shared by every instance and overwritten on each call. It
        /// carries nothing between calls, so each method assigns it before adding jitter.
        /// </summary>
        private static Vector3 m_velocity_update;

        /// <summary>
        /// Set up the constant values that will be used to draw
        /// this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = LocalizedText.GetString(184347708);

            settings.MaxParticles = 100;
            settings.SpawnRate = 0.125f;
            settings.Lifetime = TimeSpan.FromSeconds(4.0f);

            settings.MinSpeed = 1;
            settings.MaxSpeed = -1;
            settings.MinRotation = 1;
            // MaxRotation and MinSize bound the vertical push in AddNewParticle to [1.5, 2.5).
            settings.MaxRotation = 1.5f;
            settings.MinSize = 2.5f;
            // Gravity of -28, against a launch of a few units upward, makes the splatter arc and
            // fall well within its four-second lifetime.
            settings.Gravity = new Vector3(0, -28, 0);

            settings.Damping = 1.25f;
            settings.MinEndSize = -0.1f;
            settings.MaxEndSize = 0.1f;
            settings.EmitAreaLeft = 7;
            settings.EmitAreaRight = 8;
            settings.EmitAreaTop = 15;
            settings.EmitAreaBottom = 16;
        }

        /// <summary>
        /// Add big splatter particle to the collection.
        /// </summary>
        public void AddNewBigSplatterParticle(Vector3 position)
        {
            // Position-only overloads add jitter of up to 1 either way on X and Z and 0 to 1 on Y,
            // so base Y is about 1.5 to 2.5 before AddNewParticle.
            m_velocity_update = m_velocity;
            m_velocity_update.X += GameUtilities.RandomFloat(-1, 1);
            m_velocity_update.Y += GameUtilities.RandomFloat(0, 1);
            m_velocity_update.Z += GameUtilities.RandomFloat(-1, 1);

            // Offset is a random cell index times 0.125. Big draws from range (0, 3), small from
            // (3, 5) and remains from (6, 8), while poison always uses cell 5, which is 0.625.
            AddNewParticle(position, m_velocity_update, 
                GameUtilities.Rand.Next(0, 3) * settings.SpawnRate);
        }
        
        /// <summary>
        /// Add small splatter particle to the collection.
        /// </summary>
        public void AddNewSmallSplatterParticle(Vector3 position)
        {
            m_velocity_update = m_velocity;
            m_velocity_update.X += GameUtilities.RandomFloat(-1, 1);
            m_velocity_update.Y += GameUtilities.RandomFloat(0, 1);
            m_velocity_update.Z += GameUtilities.RandomFloat(-1, 1);

            AddNewParticle(position, m_velocity_update, 
                GameUtilities.Rand.Next(3, 5) * settings.SpawnRate);
        }
        
        /// <summary>
        /// Add poison splatter particle to the collection.
        /// </summary>
        public void AddNewPoisonSplatterParticle(Vector3 position)
        {
            m_velocity_update = m_velocity;
            m_velocity_update.X += GameUtilities.RandomFloat(-1, 1);
            m_velocity_update.Y += GameUtilities.RandomFloat(0, 1);
            m_velocity_update.Z += GameUtilities.RandomFloat(-1, 1);
            
            AddNewParticle(position, m_velocity_update, 5 * settings.SpawnRate);
        }

        /// <summary>
        /// Add big splatter particle to the collection.
        /// </summary>
        public void AddNewBigSplatterParticle(Vector3 position, 
            Vector3 velocity)
        {
            // Velocity overloads keep the caller's X nearly intact with only 0.1 of jitter either
            // way. Z still gets up to 1 either way and Y gets 0 to 1.
            m_velocity_update = velocity;
            m_velocity_update.X += GameUtilities.RandomFloat(-0.1f, 0.1f);
            m_velocity_update.Y += GameUtilities.RandomFloat(0, 1);
            m_velocity_update.Z += GameUtilities.RandomFloat(-1, 1);

            AddNewParticle(position, m_velocity_update, 
                GameUtilities.Rand.Next(0, 3) * settings.SpawnRate);
        }
        
        /// <summary>
        /// Add small splatter particle to the collection.
        /// </summary>
        public void AddNewSmallSplatterParticle(Vector3 position, 
            Vector3 velocity)
        {
            m_velocity_update = velocity;
            m_velocity_update.X += GameUtilities.RandomFloat(-0.1f, 0.1f);
            m_velocity_update.Y += GameUtilities.RandomFloat(0, 1);
            m_velocity_update.Z += GameUtilities.RandomFloat(-1, 1);

            AddNewParticle(position, m_velocity_update, 
                GameUtilities.Rand.Next(3, 5) * settings.SpawnRate);
        }
        
        /// <summary>
        /// Add remains splatter particle to the collection.
        /// </summary>
        public void AddNewRemainsSplatterParticle(Vector3 position)
        {
            m_velocity_update = m_velocity;
            m_velocity_update.X += GameUtilities.RandomFloat(-1, 1);
            m_velocity_update.Y += GameUtilities.RandomFloat(0, 1);
            m_velocity_update.Z += GameUtilities.RandomFloat(-1, 1);

            AddNewParticle(position, m_velocity_update, 
                GameUtilities.Rand.Next(6, 8) * settings.SpawnRate);
        }
        
        /// <summary>
        /// Add a new particle to the collection.
        /// </summary>
        public void AddNewParticle(Vector3 position, Vector3 velocity, 
            float textureOffset)
        {
            // Figure out where in the circular queue to allocate the new
            // particle.
            int nextFreeParticle = primitiveCount + 1;

            // The ring wraps at 100. One slot always stays empty, so at most 99 splatters are live
            // and extra adds are dropped.
            if (nextFreeParticle >= settings.MaxParticles)
                nextFreeParticle = 0;

            // If there are no free particles, we just have to give up.
            if (nextFreeParticle == instanceCount)
                return; // Particle list is full

            // Adjust the input velocity based on how fast the particle system
            // wants it to move.
            velocity *= settings.EmitterScale;

            // Randomize the direction the particle will move.
            float radius = MathHelper.Lerp(settings.MaxSpeed, 
                settings.MinRotation, (float)random.NextDouble());
            // This spread is added after EmitterScale: radius in [-1, 1) and vertical push in
            // [1.5, 2.5). For example, a base Y of 2.0 at scale 1 ends between 3.5 and 4.5.
            double angle = random.NextDouble() * MathHelper.TwoPi;
            velocity.X += radius * (float)Math.Cos(angle);
            velocity.Z += radius * (float)Math.Sin(angle);
            velocity.Y += MathHelper.Lerp(settings.MaxRotation, 
                settings.MinSize, (float)random.NextDouble());

            // Randomize the particle color.
            Color color = new Color((byte)random.Next(255),
                (byte)random.Next(255), (byte)random.Next(255),
                (byte)random.Next(255));

            // Fill in the particle vertex structure.
            for (int i = 0; i < 4; i++)
            {
                // Four identical vertices per particle at slot * 4, so at least 400 entries are
                // needed.
                vertices[primitiveCount * 4 + i].Position = position;
                vertices[primitiveCount * 4 + i].Velocity = velocity;

                vertices[primitiveCount * 4 + i].Color = color;
                vertices[primitiveCount * 4 + i].BirthTime = alpha;

                vertices[primitiveCount * 4 + i].TextureOffset = textureOffset;
            }

            // Advance only after the current slot's vertices are written.
            primitiveCount = nextFreeParticle;
        }
    }
}
