/*
 * Holds one particle emitter's tunable values as public fields with defaults: spawn and lifetime
 * limits, ranges for motion, size and color, emit area extents and a blend state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

/// <summary>
/// settings for a particle emitter
/// </summary>
public sealed class ParticleSettings
{
    public string TextureName;

    public float SpawnRate = 1f;

    public TimeSpan Lifetime = TimeSpan.FromSeconds(1.0);

    public int MaxParticles = 100;

    public float EmitterScale = 1f;

    public float MinRotation;

    public float MaxRotation;

    public float MinSpeed;

    public float MaxSpeed;

    public float MinSize;

    public float MinEndSize;

    public float MaxEndSize;

    public Vector3 Gravity = Vector3.Zero;

    public float Damping = 1.0f;

    public Color EndColor = Color.White;

    public Color StartColor = Color.White;

    public float EmitAreaLeft = 100.0f;
    
    public float EmitAreaRight = 100.0f;

    public float EmitAreaTop = 100.0f;

    public float EmitAreaBottom = 100.0f;

    /// <summary>
    /// Non-premultiplied blending expects textures whose color is stored with straight alpha, not
    /// premultiplied.
    /// </summary>
    public BlendState Blend = BlendState.NonPremultiplied;
}
