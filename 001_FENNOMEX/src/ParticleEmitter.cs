using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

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
}
