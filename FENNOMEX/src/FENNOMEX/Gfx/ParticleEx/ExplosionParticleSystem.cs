using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENNOMEX.Gfx.ParticleEx
{
    /// <summary>
    /// Custom particle system for creating fire, frozen and poison explosion effects.
    /// Its particles are added by FastSplash's AddNewParticle, under this system's own settings.
    /// </summary>
    public class ExplosionParticleSystem : FastSplashParticleSystem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ExplosionParticleSystem(MainGame game)
            : base(game) { }

        /// <summary>
        /// Set up the constant values that will be used to draw
        /// this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            // The explosion sheet's asset name is not in this source (the other systems read
            // theirs from the string table by id), so TextureName stays unset here.

            // Explosions come in bursts of up to 30 particles, so this system holds more than
            // the splash systems.
            settings.MaxParticles = 200;
            // Cells: fire explosion 0, frozen 0.125, poison 0.25.
            settings.SpawnRate = 0.125f;
            settings.Lifetime = TimeSpan.FromSeconds(2);

            settings.MinSpeed = 1;
            settings.MaxSpeed = -1;
            settings.MinRotation = 1;
            settings.MaxRotation = 0.1f;
            settings.MinSize = 0.9f;
            // The cloud rises slowly while it grows and fades.
            settings.Gravity = new Vector3(0, 1, 0);

            settings.Damping = 0.25f;
            settings.MinEndSize = -1f;
            settings.MaxEndSize = 1f;
            settings.EmitAreaLeft = 8;
            settings.EmitAreaRight = 12;
            settings.EmitAreaTop = 20;
            settings.EmitAreaBottom = 30;
            settings.Blend = BlendState.Additive;
        }

        /// <summary>
        /// Add explosion particle, standing still, to the collection.
        /// </summary>
        public void AddNewExplosionParticle(Vector3 position)
        {
            AddNewParticle(position, Vector3.Zero, 0);
        }

        /// <summary>
        /// Add explosion particle to the collection.
        /// </summary>
        public void AddNewExplosionParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, 0);
        }

        /// <summary>
        /// Add frozen explosion particle to the collection.
        /// </summary>
        public void AddNewFrozenExplosionParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate);
        }

        /// <summary>
        /// Add poison explosion particle to the collection.
        /// </summary>
        public void AddNewPoisonExplosionParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 2);
        }
    }
}
