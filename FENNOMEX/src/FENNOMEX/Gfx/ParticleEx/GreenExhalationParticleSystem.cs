using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENNOMEX.Gfx.ParticleEx
{
    /// <summary>
    /// Custom particle system for creating poison smoke and bubbles.
    /// </summary>
    public class GreenExhalationParticleSystem : ParticleEffectBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GreenExhalationParticleSystem(MainGame game)
            : base(game)
        { }

        /// <summary>
        /// Every particle starts from this 0.55 upward drift. Vector3 is a value type, so the copy
        /// taken in AddNewParticle leaves this static untouched.
        /// </summary>
        private static Vector3 m_velocity = new Vector3(0.0f, 0.55f, 0.0f);


        /// <summary>
        /// Set up the constant values that will be used to draw
        /// this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = LocalizedText.GetString(184346719);

            settings.MaxParticles = 150;
            settings.SpawnRate = 0.125f;
            // Six seconds is the longest lifetime among these systems. With 150 slots and one
            // always kept empty, at most 149 clouds are alive at once.
            settings.Lifetime = TimeSpan.FromSeconds(6.0f);

            settings.MinSpeed = 1;
            settings.MaxSpeed = -1;
            settings.MinRotation = 1;
            settings.MaxRotation = 0.1f;
            settings.MinSize = 0.9f;
            // Positive Y gravity makes the smoke rise instead of fall.
            settings.Gravity = new Vector3(0, 1, 0);

            settings.Damping = 1.25f;
            settings.MinEndSize = -0.1f;
            settings.MaxEndSize = 0.1f;
            settings.EmitAreaLeft = 6;
            settings.EmitAreaRight = 7;
            settings.EmitAreaTop = 10;
            settings.EmitAreaBottom = 11;
        }


        /// <summary>
        /// Add a atomic poison circle 1 particle to the collection.
        /// </summary>
        public void AddNewAtomicParticle(Vector3 position)
        {
            // Offset is the cell index times 0.125. Green poison takes 0, atomic 0.125, yellow
            // 0.25, health 0.375, purple 0.5, red 0.625, blue 0.75 and green bubbles 0.875. Each
            // cell is used by exactly one method.
            AddNewParticle(position, settings.SpawnRate);
        }

        /// <summary>
        /// Add a plain green poison cloud particle to the collection.
        /// </summary>
        public void AddNewGreenPoisonParticle(Vector3 position)
        {
            AddNewParticle(position, 0);
        }
        
        /// <summary>
        /// Add yellow bubbles particle to the collection.
        /// </summary>
        public void AddNewYellowBubblesParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 2);
        }

        /// <summary>
        /// Add purple bubbles particle to the collection.
        /// </summary>
        public void AddNewPurpleBubblesParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 4);
        }

        /// <summary>
        /// Add red bubbles particle to the collection.
        /// </summary>
        public void AddNewRedBubblesParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 5);
        }

        /// <summary>
        /// Add blue bubbles particle to the collection.
        /// </summary>
        public void AddNewBlueBubblesParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 6);
        }

        /// <summary>
        /// Add plain green bubbles particle to the collection.
        /// </summary>
        public void AddNewGreenBubblesParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 7);
        }
        
        /// <summary>
        /// Add green health bubbles particle to the collection.
        /// </summary>
        public void AddNewGreenHealthBubblesParticle(Vector3 position)
        {
            AddNewParticle(position, settings.SpawnRate * 3);
        }


        /// <summary>
        /// Add a new particle to the collection.
        /// </summary>
        public void AddNewParticle(Vector3 position, float textureOffset)
        {
            // Callers supply only a position, so every particle begins with the same base drift
            // before randomizing.
            Vector3 velocity = m_velocity;
            
            // Figure out where in the circular queue to allocate the new
            // particle.
            int nextFreeParticle = primitiveCount + 1;

            // The ring wraps at MaxParticles. When full, the particle is dropped silently rather
            // than replacing the oldest.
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
            // The random radius lies in [-1, 1) and the vertical push in [0.1, 0.9), both added
            // after EmitterScale. At scale 1 the base Y of 0.55 ends between 0.65 and 1.45.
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
                // Four identical vertices per particle at slot * 4, so the array must hold at
                // least 600 entries for 150 slots.
                vertices[primitiveCount * 4 + i].Position = position;
                vertices[primitiveCount * 4 + i].Velocity = velocity;

                vertices[primitiveCount * 4 + i].Color = color;
                vertices[primitiveCount * 4 + i].BirthTime = alpha;

                vertices[primitiveCount * 4 + i].TextureOffset = textureOffset;
            }

            // Advance only after the current slot is written, or the next add would land on the
            // wrong quad.
            primitiveCount = nextFreeParticle;
        }
    }
}
