using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENNOMEX.Gfx.ParticleEx
{
    /// <summary>
    /// Custom particle system for creating quick splash effects.
    /// </summary>
    public class FastSplashParticleSystem : ParticleEffectBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FastSplashParticleSystem(MainGame game)
            : base(game) { }

        /// <summary>
        /// Set up the constant values that will be used to draw
        /// this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            // The texture name is looked up in the localized string table by numeric key, so that
            // key must resolve to a loadable texture asset.
            settings.TextureName = LocalizedText.GetString(184335292);

            settings.MaxParticles = 100;
            // SpawnRate also sets the texture offset step for the Add methods below. 0.125 gives
            // eight cells, with offsets from 0 to 0.875.
            settings.SpawnRate = 0.125f;
            settings.Lifetime = TimeSpan.FromSeconds(1);

            settings.MinSpeed = 1;
            settings.MaxSpeed = -1;
            settings.MinRotation = 1;
            settings.MaxRotation = 0.1f;
            settings.MinSize = 0.9f;
            // Negative Y gravity pulls the splash back down within its one-second lifetime.
            settings.Gravity = new Vector3(0, -6, 0);

            settings.Damping = 2.25f;
            settings.MinEndSize = -0.1f;
            settings.MaxEndSize = 0.1f;
            settings.EmitAreaLeft = 6;
            settings.EmitAreaRight = 7;
            settings.EmitAreaTop = 10;
            settings.EmitAreaBottom = 11;
        }

        /// <summary>
        /// Add small splat explode particle to the collection.
        /// </summary>
        public void AddNewSmallSplashParticle(Vector3 position,
            Vector3 velocity)
        {
            // Offset is the cell index times SpawnRate. Small splash takes 0, cartridge 0.125,
            // standard small 0.25, medium 0.375, ground 0.5, yeti 0.625, dragon 0.75 and cobra
            // bullet 0.875, one cell each.
            AddNewParticle(position, velocity, 0);
        }

        /// <summary>
        /// Add cartridge explode particle to the collection.
        /// </summary>
        public void AddNewCartridgeSplashParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate);
        }
        
        /// <summary>
        /// Add standard small splash particle to the collection.
        /// </summary>
        public void AddNewStandardSplashSmallParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 2);
        }
        
        /// <summary>
        /// Add standard medium splash particle to the collection.
        /// </summary>
        public void AddNewStandardSplashMediumParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 3);
        }

        /// <summary>
        /// Add ground particle to the collection.
        /// </summary>
        public void AddNewGroundParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 4);
        }

        /// <summary>
        /// Add yeti particle to the collection.
        /// </summary>
        public void AddNewYetiParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 5);
        }

        /// <summary>
        /// Add dragon particle to the collection.
        /// </summary>
        public void AddNewDragonParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 6);
        }
        
        /// <summary>
        /// Add CobraBullet particle to the collection.
        /// </summary>
        public void AddNewCobraBulletParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 7);
        }

        /// <summary>
        /// Add a new particle to the collection.
        /// </summary>
        public void AddNewParticle(Vector3 position, 
            Vector3 velocity, float textureOffset)
        {
            // Figure out where in the circular queue to allocate the new
            // particle.
            int nextFreeParticle = primitiveCount + 1;

            // The ring wraps at MaxParticles. An add is refused when the next slot would equal
            // instanceCount, so one slot always stays empty and at most 99 of the 100 particles
            // are live. A full ring drops the new particle and never overwrites the oldest.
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
            // With MaxSpeed -1 and MinRotation 1 the radius above lies in [-1, 1). A negative
            // radius only reverses the direction. This spread is added after EmitterScale, so it
            // is never scaled.
            double angle = random.NextDouble() * MathHelper.TwoPi;
            velocity.X += radius * (float)Math.Cos(angle);
            velocity.Z += radius * (float)Math.Sin(angle);
            // The vertical push is Lerp(0.1, 0.9), so it is always upward.
            velocity.Y += MathHelper.Lerp(settings.MaxRotation, 
                settings.MinSize, (float)random.NextDouble());

            // Randomize the particle color.
            Color color = new Color((byte)random.Next(255),
                (byte)random.Next(255), (byte)random.Next(255),
                (byte)random.Next(255));

            // Fill in the particle vertex structure.
            for (int i = 0; i < 4; i++)
            {
                // All four vertices of the quad get identical data at slot * 4, so the vertex
                // array needs at least MaxParticles * 4 entries, 400 here.
                vertices[primitiveCount * 4 + i].Position = position;
                vertices[primitiveCount * 4 + i].Velocity = velocity;

                vertices[primitiveCount * 4 + i].Color = color;
                vertices[primitiveCount * 4 + i].BirthTime = alpha;

                vertices[primitiveCount * 4 + i].TextureOffset = textureOffset;
            }

            // Advance only after the current slot's vertices are written. Moving this earlier
            // would fill the wrong quad.
            primitiveCount = nextFreeParticle;
        }
    }
}
