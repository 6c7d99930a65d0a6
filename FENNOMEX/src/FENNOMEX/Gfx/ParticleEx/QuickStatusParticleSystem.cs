using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENNOMEX.Gfx.ParticleEx
{
    /// <summary>
    /// Custom particle system for creating quick status effects.
    /// </summary>
    public class QuickStatusParticleSystem : ParticleEffectBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public QuickStatusParticleSystem(MainGame game)
            : base(game)
        { }

        /// <summary>
        /// Every icon starts from this 0.15 upward drift. The copy taken per call leaves the static
        /// unchanged.
        /// </summary>
        private static Vector3 m_velocity = new Vector3(0, 0.15f, 0);


        /// <summary>
        /// Set up the constant values that will be used to draw
        /// this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = LocalizedText.GetString(184325332);

            // 200 slots with one always kept empty allow at most 199 live icons, each lasting two
            // seconds.
            settings.MaxParticles = 200;
            settings.SpawnRate = 0.125f;
            settings.Lifetime = TimeSpan.FromSeconds(2);

            settings.MinSpeed = 1;
            settings.MaxSpeed = -1;
            settings.MinRotation = 1;
            // MaxRotation and MinSize bound the vertical push in AddNewParticle to [0.5, 1.0).
            // Icons therefore always rise, faster than the green clouds' [0.1, 0.9).
            settings.MaxRotation = 0.5f;
            settings.MinSize = 1.0f;
            settings.Gravity = new Vector3(0, 1, 0);

            settings.Damping = 0.25f;
            settings.MinEndSize = -0.1f;
            settings.MaxEndSize = 0.1f;
            settings.EmitAreaLeft = 6;
            settings.EmitAreaRight = 7;
            settings.EmitAreaTop = 10;
            settings.EmitAreaBottom = 11;
        }


        /// <summary>
        /// Add dollar particle to the collection.
        /// </summary>
        public void AddNewDollarParticle(Vector3 position)
        {
            // Offset is the cell index times 0.125. Disoriented takes 0, dollar 0.125, health
            // 0.25, iq 0.375, attention 0.5, electrical 0.625, ammo 0.75 and frozen 0.875, one
            // cell each.
            AddNewParticle(position, settings.SpawnRate);
        }

        /// <summary>
        /// Add iq particle to the collection.
        /// </summary>
        public void AddNewIqParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 3);
        }

        /// <summary>
        /// Add attention particle to the collection.
        /// </summary>
        public void AddNewAttentionParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 4);
        }
        
        /// <summary>
        /// Add electrical particle to the collection.
        /// </summary>
        public void AddNewElectricalParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 5);
        }
        
        /// <summary>
        /// Add ammo particle to the collection.
        /// </summary>
        public void AddNewAmmoParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 6);
        }

        /// <summary>
        /// Add health particle to the collection.
        /// </summary>
        public void AddNewHealthParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 2);
        }

        /// <summary>
        /// Add disoriented particle to the collection.
        /// </summary>
        public void AddNewDisorientedParticle(Vector3 position)
        {
            AddNewParticle(position, 0);
        }

        /// <summary>
        /// Add frozen particle to the collection.
        /// </summary>
        public void AddNewFrozenParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 7);
        }


        /// <summary>
        /// Add a new particle to the collection.
        /// </summary>
        public void AddNewParticle(Vector3 position, float textureOffset)
        {
            Vector3 velocity = m_velocity;
            
            // Figure out where in the circular queue to allocate the new
            // particle.
            int nextFreeParticle = primitiveCount + 1;

            // The ring wraps at MaxParticles. A full ring drops the new icon without overwriting.
            if (nextFreeParticle >= settings.MaxParticles)
                nextFreeParticle = 0;

            // If there are no free particles, we just have to give up.
            if (nextFreeParticle == instanceCount)
                return;     // Particle list is full

            // Adjust the input velocity based on how fast the particle system
            // wants it to move.
            velocity *= settings.EmitterScale;

            // Randomize the direction the particle will move.
            float radius = MathHelper.Lerp(settings.MaxSpeed, settings.MinRotation,
                (float)random.NextDouble());
            // The random radius lies in [-1, 1), added after EmitterScale so the spread is not
            // scaled. At scale 1 the Y velocity ends between 0.65 and 1.15.
            double angle = random.NextDouble() * MathHelper.TwoPi;
            velocity.X += radius * (float)Math.Cos(angle);
            velocity.Z += radius * (float)Math.Sin(angle);
            velocity.Y += MathHelper.Lerp(settings.MaxRotation, settings.MinSize,
                (float)random.NextDouble());

            // Randomize the particle color.
            Color color = new Color((byte)random.Next(255), 
                (byte)random.Next(255), (byte)random.Next(255), 
                (byte)random.Next(255));

            // Fill in the particle vertex structure.
            for (int i = 0; i < 4; i++)
            {
                // Four identical vertices per particle at slot * 4, so the array needs at least
                // 800 entries here.
                vertices[primitiveCount * 4 + i].Position = position;
                vertices[primitiveCount * 4 + i].Velocity = velocity;

                vertices[primitiveCount * 4 + i].Color = color;
                vertices[primitiveCount * 4 + i].BirthTime = alpha;

                vertices[primitiveCount * 4 + i].TextureOffset = textureOffset;
            }

            // Advance only after the current slot is written.
            primitiveCount = nextFreeParticle;
        }
    }
}
