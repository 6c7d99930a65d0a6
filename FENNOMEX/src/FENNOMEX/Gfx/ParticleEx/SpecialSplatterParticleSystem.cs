using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RendaTro;

namespace FENNOMEX.Gfx.ParticleEx
{
    /// <summary>
    /// Custom particle system for creating chunk splatter effects.
    /// </summary>
    public class SpecialSplatterParticleSystem : ParticleEffectBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SpecialSplatterParticleSystem(MainGame game)
            : base(game) { }

        /// <summary>
        /// Base launch of 3 upward. Each call copies it into the scratch vector, leaving the static
        /// intact.
        /// </summary>
        private static Vector3 m_velocity = new Vector3(0, 3, 0);
        /// <summary>
        /// This static scratch vector is shared by all instances and overwritten on every call, so
        /// it holds no state between calls.
        /// </summary>
        private static Vector3 m_velocity_update;

        /// <summary>
        /// Set up the constant values that will be used to draw
        /// this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = LocalizedText.GetString(184335321);

            settings.MaxParticles = 100;
            settings.Lifetime = TimeSpan.FromSeconds(5.0f);

            settings.MinSpeed = 1;
            // SpawnRate 1/16 makes the cell step 0.0625, half the 0.125 step used by the other
            // systems.
            settings.SpawnRate = (1 / 16f);
            // MaxSpeed 1 and MinRotation 2 give a horizontal radius in [1, 2). Unlike the other
            // systems, every chunk is pushed outward at least one unit.
            settings.MaxSpeed = 1;
            settings.MinRotation = 2;
            // MaxRotation 0 and MinSize 2 give a vertical push in [0, 2).
            settings.MaxRotation = 0;
            settings.MinSize = 2;
            settings.Damping = 3;
            settings.Gravity = new Vector3(0, -28, 0);

            // Only this system sets start and end colours and non-premultiplied blending. The
            // others keep whatever ParticleSettings defaults to.
            settings.StartColor = Color.DarkGray;
            settings.EndColor = Color.Gray;
            settings.MinEndSize = -3.6f;
            settings.MaxEndSize = 3.6f;
            settings.EmitAreaLeft = 8;
            settings.EmitAreaRight = 8;
            settings.EmitAreaTop = 8;
            settings.EmitAreaBottom = 8;
            settings.Blend = BlendState.NonPremultiplied;
        }


        /// <summary>
        /// Add special splatter particle to the collection.
        /// </summary>
        public void AddSpecialSplatterParticle(Vector3 position, int no)
        {
            // Jitter is up to 2 either way on X and Z and 0 to 4 on Y, so base Y is roughly 3 to 7
            // before AddNewParticle adds its own spread.
            m_velocity_update = m_velocity;
            m_velocity_update.X += GameUtilities.RandomFloat(-2, 2);
            m_velocity_update.Y += GameUtilities.RandomFloat(0, 4);
            m_velocity_update.Z += GameUtilities.RandomFloat(-2, 2);

            // The caller's no picks the cell, giving offset = no * 0.0625. For example, no = 4
            // gives 0.25, and 0 gives the first cell.
            AddNewParticle(position, m_velocity_update, settings.SpawnRate * no);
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

            // The ring wraps at 100. A full ring drops the chunk, and one slot always stays empty.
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
                // Four identical vertices per particle at slot * 4.
                vertices[primitiveCount * 4 + i].Position = position;
                vertices[primitiveCount * 4 + i].Velocity = velocity;

                vertices[primitiveCount * 4 + i].Color = color;
                vertices[primitiveCount * 4 + i].BirthTime = alpha;

                vertices[primitiveCount * 4 + i].TextureOffset = textureOffset;
            }

            // Advance only after writing the current slot.
            primitiveCount = nextFreeParticle;
        }
        
    }
}
