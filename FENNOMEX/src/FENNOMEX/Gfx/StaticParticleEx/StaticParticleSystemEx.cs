using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENNOMEX.Gfx.StaticParticleEx
{
    /// <summary>
    /// Particles that stay where they are put: flat quads on the ground (the scene's splatter
    /// marks), drawn in one call like QuadBatch's quads and faded out over their lifetime. When
    /// the ring is full the oldest one is replaced.
    /// </summary>
    public class StaticParticleSystemEx
    {
        MainGame game;

        Effect effect;
        EffectParameter viewProjectionParameter;

        SpriteVertex[] vertices;
        float[] lights;
        float[] birthTimes;
        DynamicVertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        /// <summary>
        /// Corners in the order of QuadBatch's texture coordinates.
        /// </summary>
        static readonly Vector2[] corners = { new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1), new Vector2(-1, -1) };

        float quadWidth;
        float frameStep;
        float lifetime;
        int capacity;
        int count;
        int nextIndex;
        float currentTime;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StaticParticleSystemEx(MainGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Builds a ring of capacity quads of the given width. frameStep is the width of one
        /// sheet cell in texture units (0.125 for eight cells), as in QuadBatch.
        /// </summary>
        public void Initialize(Texture2D texture, float width, Effect shaderEffect, TimeSpan particleLifetime, int maxParticles, float step)
        {
            quadWidth = width;
            frameStep = step;
            lifetime = (float)particleLifetime.TotalSeconds;
            capacity = maxParticles;

            // Cloned so this system keeps its own texture and camera apart from the source effect.
            effect = shaderEffect.Clone();
            EffectParameterCollection parameters = effect.Parameters;
            parameters["Texture"].SetValue(texture);
            parameters["TextureWidthToAlphaConverter"].SetValue(frameStep);
            parameters["UserColor"].SetValue(Color.White.ToVector3());
            viewProjectionParameter = parameters["ViewProjectionMatrix"];

            vertices = new SpriteVertex[capacity * 4];
            lights = new float[capacity];
            birthTimes = new float[capacity];

            indexBuffer = new IndexBuffer(game.GraphicsDevice, typeof(short), capacity * 6, BufferUsage.WriteOnly);
            indexBuffer.SetData(QuadBatch.QuadIndices(capacity));

            vertexBuffer = new DynamicVertexBuffer(game.GraphicsDevice, SpriteVertex.Declaration, capacity * 4, BufferUsage.WriteOnly);
        }

        /// <summary>
        /// Lays a quad flat at position, turned by rotation (radians) about the vertical axis,
        /// showing sheet cell frame at brightness light.
        /// </summary>
        public void AddParticle(Vector3 position, float light, int frame, float rotation)
        {
            int slot = nextIndex;
            nextIndex = (nextIndex + 1) % capacity;
            if (count < capacity)
            {
                count++;
            }

            float half = 0.5f * quadWidth;
            float cos = (float)Math.Cos(rotation);
            float sin = (float)Math.Sin(rotation);
            for (int j = 0; j < 4; j++)
            {
                float x = corners[j].X * half;
                float z = corners[j].Y * half;
                vertices[slot * 4 + j].Position = new Vector3(position.X + x * cos - z * sin, position.Y, position.Z + x * sin + z * cos);
                vertices[slot * 4 + j].TextureCoordinate = corners[j];
                vertices[slot * 4 + j].Opacity = light;
                vertices[slot * 4 + j].Frame = frame * frameStep;
            }

            lights[slot] = light;
            birthTimes[slot] = currentTime;
        }

        /// <summary>
        /// Fades every particle from its brightness to nothing over the lifetime.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < count; i++)
            {
                float fade = 1f - (currentTime - birthTimes[i]) / lifetime;
                float opacity = fade > 0f ? lights[i] * fade : 0f;
                for (int j = 0; j < 4; j++)
                {
                    vertices[i * 4 + j].Opacity = opacity;
                }
            }
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            viewProjectionParameter.SetValue(view * projection);
        }

        public void Draw(GameTime gameTime)
        {
            if (count == 0)
            {
                return;
            }

            GraphicsDevice graphics = game.GraphicsDevice;

            vertexBuffer.SetData(vertices, 0, count * 4, SetDataOptions.Discard);

            graphics.BlendState = BlendState.NonPremultiplied;
            // Depth is read but not written, so overlapping marks don't hide each other.
            graphics.DepthStencilState = DepthStencilState.DepthRead;
            graphics.SetVertexBuffer(vertexBuffer);
            graphics.Indices = indexBuffer;

            effect.CurrentTechnique.Passes[0].Apply();
            graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, count * 2);

            graphics.DepthStencilState = DepthStencilState.Default;
        }
    }
}
