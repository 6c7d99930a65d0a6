using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENNOMEX.Gfx.ParticleEx
{
    /// <summary>
    /// Custom particle system for creating short smoke, fire and poison effects.
    /// </summary>
    public class ShortSmokeFirePosionParticleSystem : ParticleEffectBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ShortSmokeFirePosionParticleSystem(MainGame game)
            : base(game)
        { }

        /// <summary>
        /// Base drift of 0.15 upward. Each call copies it, since Vector3 is a value type.
        /// </summary>
        private static Vector3 m_velocity = new Vector3(0, 0.15f, 0);

        /// <summary>
        /// Set up the constant values that will be used to draw
        /// this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = LocalizedText.GetString(184322159);

            // 250 slots with one always kept empty allow at most 249 live particles. This needs a
            // vertex array of at least 1000 entries.
            settings.MaxParticles = 250;
            settings.SpawnRate = 0.125f;
            settings.Lifetime = TimeSpan.FromSeconds(5);

            settings.MinSpeed = 1;
            settings.MaxSpeed = -1;
            settings.MinRotation = 1;
            settings.MaxRotation = 0.5f;
            settings.MinSize = 1.0f;
            // The +Z gravity component makes particles drift along Z while they rise over their
            // five seconds.
            settings.Gravity = new Vector3(0, 1, 1);

            settings.Damping = 0.25f;
            settings.MinEndSize = -0.1f;
            settings.MaxEndSize = 0.1f;
            settings.EmitAreaLeft = 6;
            settings.EmitAreaRight = 7;
            settings.EmitAreaTop = 10;
            settings.EmitAreaBottom = 11;
        }


        /// <summary>
        /// Add smoke particle to the collection.
        /// </summary>
        public void AddNewSmokeParticle(Vector3 position)
        {
            // Offset is the cell index times 0.125. Smoke takes 0, fire 0.125, small mini fire
            // 0.25, mini bio 0.375, impact 0.5, muzzle 0.625, purple exhalation 0.75 and bio
            // hazard 0.875.
            AddNewParticle(position, 0);
        }

        /// <summary>
        /// Add fire particle to the collection.
        /// </summary>
        public void AddNewFireParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate);
        }
        
        /// <summary>
        /// Add small mini fire particle to the collection.
        /// </summary>
        public void AddNewSmallMiniFireParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 2);
        }
        
        /// <summary>
        /// Add small mini bio particle to the collection.
        /// </summary>
        public void AddNewSmallMiniBioParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 3);
        }
        
        /// <summary>
        /// Add small impact particle to the collection.
        /// </summary>
        public void AddNewSmallImpactParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 4);
        }

        /// <summary>
        /// Add small muzzle particle to the collection.
        /// </summary>
        public void AddNewSmallMuzzleParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 5);
        }

        /// <summary>
        /// Add purple exhalation particle to the collection.
        /// </summary>
        public void AddNewPurpleExhalationParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 6);
        }

        /// <summary>
        /// Add purple bio hazard particle to the collection.
        /// </summary>
        public void AddNewPurpleBioHazardParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 7);
        }

        /// <summary>
        /// Add drifting smoke particle to the collection.
        /// </summary>
        public void AddNewDriftingSmokeParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, 0);
        }

        /// <summary>
        /// Add fire particle, shot out with the given velocity, to the collection.
        /// </summary>
        public void ShootOutNewFireExplosionParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate);
        }

        /// <summary>
        /// Add a new particle, starting from the base drift, to the collection.
        /// </summary>
        public void AddNewParticle(Vector3 position, float textureOffset)
        {
            AddNewParticle(position, m_velocity, textureOffset);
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

            // The ring wraps at MaxParticles. When the next slot would reach instanceCount, the
            // particle is dropped.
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
            // The radius lies in [-1, 1) and the vertical push in [0.5, 1.0), both added after
            // EmitterScale. At scale 1 the Y velocity ends between 0.65 and 1.15.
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
