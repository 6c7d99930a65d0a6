using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENNOMEX.Gfx.ParticleEx
{
    /// <summary>
    /// Custom particle system for creating comic letters (Boom, Yeah, Blaw, WTF, Ahh and ...) over the action.
    /// Its particles are added by FastSplash's AddNewParticle, under this system's own settings.
    /// </summary>
    public class ComicLettersParticleSystem : FastSplashParticleSystem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ComicLettersParticleSystem(MainGame game)
            : base(game) { }

        /// <summary>
        /// Set up the constant values that will be used to draw
        /// this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            // The letter sheet's asset name is not in this source (the other systems read theirs
            // from the string table by id), so TextureName stays unset here.

            settings.MaxParticles = 100;
            // Cells: Boom 0, Yeah 0.125, Blaw 0.25, WTF 0.375, Ahh 0.5, "..." 0.625.
            settings.SpawnRate = 0.125f;
            settings.Lifetime = TimeSpan.FromSeconds(2);

            settings.MinSpeed = 0;
            settings.MaxSpeed = -0.2f;
            settings.MinRotation = 0.2f;
            settings.MaxRotation = 0.5f;
            settings.MinSize = 1.0f;
            // Letters float up and do not spin, so they stay readable.
            settings.Gravity = new Vector3(0, 1, 0);

            settings.Damping = 0.25f;
            settings.MinEndSize = 0;
            settings.MaxEndSize = 0;
            settings.EmitAreaLeft = 10;
            settings.EmitAreaRight = 10;
            settings.EmitAreaTop = 14;
            settings.EmitAreaBottom = 14;
        }

        /// <summary>
        /// Add Boom letter particle to the collection.
        /// </summary>
        public void AddNewBoomParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, 0);
        }

        /// <summary>
        /// Add Yeah letter particle to the collection.
        /// </summary>
        public void AddNewYeahParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate);
        }

        /// <summary>
        /// Add Blaw letter particle to the collection.
        /// </summary>
        public void AddNewBlawParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 2);
        }

        /// <summary>
        /// Add WTF letter particle to the collection.
        /// </summary>
        public void AddNewWTFParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 3);
        }

        /// <summary>
        /// Add Ahh letter particle to the collection.
        /// </summary>
        public void AddNewAhhParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 4);
        }

        /// <summary>
        /// Add "..." (point point point) letter particle to the collection.
        /// </summary>
        public void AddNewPointPointPointParticle(Vector3 position,
            Vector3 velocity)
        {
            AddNewParticle(position, velocity, settings.SpawnRate * 5);
        }
    }
}
