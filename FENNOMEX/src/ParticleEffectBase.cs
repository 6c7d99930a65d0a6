using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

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
    /// Fills in the settings, builds the queue of MaxParticles quads (four vertices and six
    /// indices each) and loads the texture and the particle effect.
    /// </summary>
    public void Setup()
    {
        InitializeSettings(settings);

        vertexCount = settings.MaxParticles * 4;
        indexCount = settings.MaxParticles * 6;

        // The four vertices of a quad carry the same particle data and differ only in their
        // corner, which the shader uses to spread them apart on screen.
        vertices = new ParticleVertex[vertexCount];
        for (int i = 0; i < settings.MaxParticles; i++)
        {
            vertices[i * 4 + 0].PackedTexCoord = new Short2(-1, -1);
            vertices[i * 4 + 1].PackedTexCoord = new Short2(1, -1);
            vertices[i * 4 + 2].PackedTexCoord = new Short2(1, 1);
            vertices[i * 4 + 3].PackedTexCoord = new Short2(-1, 1);
        }

        GraphicsDevice device = game.GraphicsDevice;
        vertexBuffer = new DynamicVertexBuffer(device, ParticleVertex.Declaration, vertexCount, BufferUsage.WriteOnly);

        indexBuffer = new IndexBuffer(device, typeof(short), indexCount, BufferUsage.WriteOnly);
        indexBuffer.SetData(QuadBatch.QuadIndices(settings.MaxParticles));

        // A system whose settings name no texture draws without one.
        if (settings.TextureName != null)
        {
            texture = game.Content.Load<Texture2D>(settings.TextureName);
        }

        // No system names an effect: they all draw with the scene's particle effect, the asset
        // InGameScene loads as ParticleEffect, each on its own copy.
        effect = game.Content.Load<Effect>(LocalizedText.GetString(184331111)).Clone();
        EffectParameterCollection parameters = effect.Parameters;
        viewParameter = parameters["View"];
        projectionParameter = parameters["Projection"];
        textureParameter = parameters["Texture"];
        alphaParameter = parameters["CurrentTime"];
        textureParameter.SetValue(texture);

        // ParticleSettings' names are shifted against their use (see the AddNewParticle
        // methods): Damping is the end velocity, MinSpeed the lifetime randomness,
        // MinEndSize/MaxEndSize the rotation speeds and the EmitArea pairs the start and end sizes.
        parameters["Duration"].SetValue((float)settings.Lifetime.TotalSeconds);
        parameters["DurationRandomness"].SetValue(settings.MinSpeed);
        parameters["Gravity"].SetValue(settings.Gravity);
        parameters["EndVelocity"].SetValue(settings.Damping);
        parameters["MinColor"].SetValue(settings.StartColor.ToVector4());
        parameters["MaxColor"].SetValue(settings.EndColor.ToVector4());
        parameters["RotateSpeed"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));
        parameters["StartSize"].SetValue(new Vector2(settings.EmitAreaLeft, settings.EmitAreaRight));
        parameters["EndSize"].SetValue(new Vector2(settings.EmitAreaTop, settings.EmitAreaBottom));
    }

    /// <summary>
    /// Advances the clock and retires the particles that have outlived their lifetime. The queue
    /// runs from currentIndex (oldest live particle) to primitiveCount (next free slot); retired
    /// slots from instanceCount on are reused one frame later, after their last draw.
    /// </summary>
    public void Update(GameTime gameTime)
    {
        alpha += (float)gameTime.ElapsedGameTime.TotalSeconds;

        instanceCount = currentIndex;

        float lifetime = (float)settings.Lifetime.TotalSeconds;
        while (currentIndex != primitiveCount)
        {
            if (alpha - vertices[currentIndex * 4].BirthTime < lifetime)
            {
                break;
            }

            currentIndex++;
            if (currentIndex >= settings.MaxParticles)
            {
                currentIndex = 0;
            }
        }

        // With nothing alive the clock restarts, so it never grows large enough to lose precision.
        if (currentIndex == primitiveCount)
        {
            alpha = 0;
        }
    }

    public void SetCamera(Matrix view, Matrix projection)
    {
        viewParameter.SetValue(view);
        projectionParameter.SetValue(projection);
    }

    /// <summary>
    /// Draws the live particles; the shader moves each one from its birth time, velocity and the
    /// system's gravity.
    /// </summary>
    public void Draw(GameTime gameTime)
    {
        if (currentIndex == primitiveCount)
        {
            return;
        }

        GraphicsDevice device = game.GraphicsDevice;

        vertexBuffer.SetData(vertices, 0, vertexCount, SetDataOptions.Discard);

        effect.Parameters["ViewportScale"].SetValue(new Vector2(0.5f / device.Viewport.AspectRatio, -0.5f));
        alphaParameter.SetValue(alpha);

        device.BlendState = settings.Blend;
        // Particles test against the scene's depth but do not write it.
        device.DepthStencilState = DepthStencilState.DepthRead;
        device.SetVertexBuffer(vertexBuffer);
        device.Indices = indexBuffer;

        foreach (EffectPass pass in effect.CurrentTechnique.Passes)
        {
            pass.Apply();

            if (currentIndex < primitiveCount)
            {
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, currentIndex * 6, (primitiveCount - currentIndex) * 2);
            }
            else
            {
                // The live part wraps around the end of the queue: draw the tail, then the head.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, currentIndex * 6, (settings.MaxParticles - currentIndex) * 2);
                if (primitiveCount > 0)
                {
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, primitiveCount * 2);
                }
            }
        }

        device.DepthStencilState = DepthStencilState.Default;
    }

    /// <summary>
    /// Shared by all effects; Random is not thread-safe, so use it only from the game thread.
    /// </summary>
    protected static Random random = new Random();
}
