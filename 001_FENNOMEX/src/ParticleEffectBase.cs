using System;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Base for particle effects that draw from a vertex array through a dynamic vertex buffer and an
/// index buffer with a shader Effect.
/// </summary>
public abstract class ParticleEffectBase
{
    private Effect effect;
    private EffectParameter viewParameter;
    private EffectParameter projectionParameter;
    private EffectParameter textureParameter;
    private EffectParameter alphaParameter;

    protected ParticleVertex[] vertices;
    private DynamicVertexBuffer vertexBuffer;
    private IndexBuffer indexBuffer;

    protected ParticleSettings settings = new ParticleSettings();
    protected int vertexCount;
    protected int indexCount;
    protected int primitiveCount;
    protected int instanceCount;
    protected Texture2D texture;
    protected float alpha;
    private int currentIndex;
    protected MainGame game;

    /// <summary>
    /// Called by derived classes to fill in their particle settings.
    /// </summary>
    protected abstract void InitializeSettings(ParticleSettings particleSettings);

    protected ParticleEffectBase(MainGame mainGame)
    {
        game = mainGame;
    }

    /// <summary>
    /// Shared by all effects; Random is not thread-safe, so use it only from the game thread.
    /// </summary>
    protected static Random random = new Random();
}
