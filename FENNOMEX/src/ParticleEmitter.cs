using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RendaTro;

/// <summary>
/// Sprite particle emitter with a fixed pool of particles sized once at construction.
/// </summary>
public sealed class ParticleEmitter
{
    private Particle[] particles;
    private List<Texture2D> textures;

    private float minLifetime;
    private float maxLifetime;
    private Vector2 position;
    private Vector2 velocity;
    private Vector2 acceleration;
    private Vector2 targetOffset;
    private Rectangle bounds;
    private Rectangle sourceArea;
    private int maxParticles;

    private float speed = 3f;
    private float elapsed;
    private float minScale = 0.8f;
    private float maxScale = 1.4f;
    private float fadeRate = 0.2f;

    private BlendState blendState = BlendState.NonPremultiplied;
    private Color tint = Color.White;

    /// <summary>
    /// Pool entry; isAlive marks whether the slot is in use, so slots are reused rather than
    /// reallocated.
    /// </summary>
    private sealed class Particle
    {
        public Vector2 position;
        public Vector2 velocity;
        public Vector2 acceleration;
        public Vector2 target;
        private Color baseColor;
        public Color fadeColor;
        public float rotation;
        public bool isAlive;
        public Texture2D sprite;
        public float age;
        public float maxAge;
        public float startScale;
        public float endScale;
    }

    /// <summary>
    /// minLife and maxLife bound each particle's lifetime; count fixes the pool size and must not
    /// be negative; area and source are stored as given.
    /// </summary>
    public ParticleEmitter(List<Texture2D> textureList, float minLife, float maxLife, float fade, int count, Vector2 startPosition, Vector2 startVelocity, Vector2 offset, Vector2 startAcceleration, Rectangle area, Rectangle source)
    {
        textures = textureList;
        minLifetime = minLife;
        maxLifetime = maxLife;
        fadeRate = fade;
        maxParticles = count;
        position = startPosition;
        velocity = startVelocity;
        acceleration = startAcceleration;
        targetOffset = offset;
        bounds = area;
        sourceArea = source;
        // Every slot is filled with a dead particle so the pool has no null entries.
        particles = new Particle[maxParticles];
        for (int i = 0; i < maxParticles; i++)
        {
            particles[i] = new Particle();
            particles[i].isAlive = false;
        }
    }

    /// <summary>
    /// Ages, accelerates and moves the live particles; a particle dies at its maximum age or when
    /// it leaves bounds. Dead slots come back one at a time, one per spawn interval (the longest
    /// lifetime spread over the pool), so the pool fills gradually instead of all at once.
    /// </summary>
    public void Update(float elapsedSeconds)
    {
        float spawnInterval = maxLifetime / maxParticles;
        elapsed += elapsedSeconds;
        for (int i = 0; i < maxParticles; i++)
        {
            Particle p = particles[i];
            if (!p.isAlive)
            {
                if (elapsed >= spawnInterval)
                {
                    elapsed -= spawnInterval;
                    Spawn(p);
                }
                continue;
            }
            p.age += elapsedSeconds;
            if (p.age >= p.maxAge || !bounds.Contains((int)p.position.X, (int)p.position.Y))
            {
                p.isAlive = false;
                continue;
            }
            p.velocity += p.acceleration * elapsedSeconds;
            p.position += p.velocity * speed * elapsedSeconds;
            p.target += p.velocity * speed * elapsedSeconds;
            // Fades in over the first 1 / fadeRate seconds and out over the last ones: with fade
            // 2 a particle is fully visible from 0.5 s after its spawn until 0.5 s before its end.
            float alpha = MathHelper.Clamp(Math.Min(p.age, p.maxAge - p.age) * fadeRate, 0f, 1f);
            p.fadeColor = tint;
            p.fadeColor.A = (byte)(tint.A * alpha);
        }
        // Time is not banked while every slot is busy, so several deaths do not respawn at once.
        if (elapsed > spawnInterval)
        {
            elapsed = spawnInterval;
        }
    }

    /// <summary>
    /// Draws the live particles with the emitter's own Begin and End, so the caller's batch must be
    /// closed. Each particle slides from its position towards its target over its life while its
    /// scale goes from startScale to endScale. elapsedSeconds is not used; Update advances the
    /// particles.
    /// </summary>
    public void Draw(float elapsedSeconds, SpriteBatch batch)
    {
        batch.Begin(SpriteSortMode.Deferred, blendState);
        for (int i = 0; i < maxParticles; i++)
        {
            Particle p = particles[i];
            if (!p.isAlive)
            {
                continue;
            }
            float lifeFraction = p.age / p.maxAge;
            Vector2 drawPosition = Vector2.Lerp(p.position, p.target, lifeFraction);
            Vector2 origin = new Vector2(p.sprite.Width / 2f, p.sprite.Height / 2f);
            float scale = MathHelper.Lerp(p.startScale, p.endScale, lifeFraction);
            batch.Draw(p.sprite, drawPosition, null, p.fadeColor, p.rotation, origin, scale, SpriteEffects.None, 0f);
        }
        batch.End();
    }

    /// <summary>
    /// Revives a dead slot somewhere in sourceArea (shifted by the start position) with the
    /// emitter's velocity and acceleration, a random sprite, rotation, lifetime and scales; it
    /// starts transparent and fades in through Update.
    /// </summary>
    private void Spawn(Particle p)
    {
        p.position = GameUtilities.RandomPosInBounds(sourceArea) + position;
        p.velocity = velocity;
        p.acceleration = acceleration;
        p.target = p.position + targetOffset;
        p.sprite = textures[GameUtilities.Rand.Next(0, textures.Count)];
        p.rotation = GameUtilities.RandomFloat(0f, MathHelper.TwoPi);
        p.age = 0f;
        p.maxAge = GameUtilities.RandomFloat(minLifetime, maxLifetime);
        p.startScale = GameUtilities.RandomFloat(minScale, maxScale);
        p.endScale = GameUtilities.RandomFloat(minScale, maxScale);
        p.fadeColor = Color.Transparent;
        p.isAlive = true;
    }
}
