/*
 * Builds a static batch of upright textured quads, one per world position, into GPU vertex and
 * index buffers. It draws them in a single indexed call using its own copy of a shader effect.
 * Build must run before SetTransform, Draw or Release, because it creates the cloned effect, the
 * buffers and the cached parameter handles they use.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class QuadBatch
{
	public short[] Indices;
	public Texture2D Texture;
	public Effect ShaderEffect;

	private EffectParameter firstEffectParameter;
	private EffectParameter secondEffectParameter;
	private EffectParameter TintEffectParameter;

	MainGame parent;

	protected SpriteVertex[] Vertices;
	private VertexBuffer vertexBuffer;
	private IndexBuffer indexBuffer;
	private BlendState blendState;

	public float QuadWidth = 10.0f;
	public Vector3 Tint = Color.White.ToVector3();
	protected float Scale = 1.0f;

	public QuadBatch(MainGame game)
	{

		parent = game;

	}

	/// <summary>
	/// The indices of the given number of quads, four vertices each; the particle systems draw
	/// their quads with the same list.
	/// </summary>
	public static short[] QuadIndices(int quads)
	{
		// Two triangles per quad over its four vertices, (0,1,2) and (0,2,3); quad 1 yields
		// 4,5,6,4,6,7. The short cast keeps indices correct only up to 8192 quads, whose last
		// vertex is 32767.
		short[] indices = new short[quads * 6];

		for (int i = 0; i < quads; i++)
		{
			indices[i * 6 + 0] = (short)(i * 4 + 0);
			indices[i * 6 + 1] = (short)(i * 4 + 1);
			indices[i * 6 + 2] = (short)(i * 4 + 2);
			indices[i * 6 + 3] = (short)(i * 4 + 0);
			indices[i * 6 + 4] = (short)(i * 4 + 2);
			indices[i * 6 + 5] = (short)(i * 4 + 3);
		}

		return indices;
	}

	public void Build(Texture2D texture, Single quadWidth, Vector3[] worldPositions, int[] frames, Effect effect, float scale)
	{
		blendState = BlendState.NonPremultiplied;

		// Cloning gives this batch its own parameter values, so setting texture, tint or matrices
		// here does not change the source effect.
		ShaderEffect = effect.Clone();
		var effectParameters = ShaderEffect.Parameters;
		firstEffectParameter = effectParameters[LocalizedText.byx(184334583)];
		secondEffectParameter = effectParameters[LocalizedText.byx(184334530)];
		TintEffectParameter = effectParameters["UserColor"];

		effectParameters["Texture"].SetValue (texture);
		effectParameters["TextureWidthToAlphaConverter"].SetValue (scale);
		Scale = scale;

		QuadWidth = quadWidth;

		Indices = QuadIndices(worldPositions.Length);

		indexBuffer = new IndexBuffer(parent.GraphicsDevice, typeof(short), worldPositions.Length * 6, BufferUsage.WriteOnly);
		indexBuffer.SetData(Indices);

		Texture = texture;

		vertexBuffer = new VertexBuffer(parent.GraphicsDevice, SpriteVertex.Declaration, worldPositions.Length * 4, BufferUsage.WriteOnly);

		// Create texture coordinates:
		var vertexTextureCoordinates = new[]
                                             {
                                                 new Vector2(-1, 1),
                                                 new Vector2(1, 1),
                                                 new Vector2(1, -1),
                                                 new Vector2(-1, -1)
                                             };
		// Each quad is quadWidth wide, centered on its position, and twice quadWidth tall, rising
		// from it. With width 10 the corners sit at x -5 and +5 and y 0 and 20, and z stays at the
		// position's depth.
		var vertexOffsets = new[]
                                  {
                                      new Vector3(-0.5f * QuadWidth, 0.0f, 0),
                                      new Vector3(0.5f * QuadWidth, 0.0f, 0),
                                      new Vector3(0.5f * QuadWidth, 0.5f * QuadWidth * 4.0f, 0),
                                      new Vector3(-0.5f * QuadWidth, 0.5f * QuadWidth * 4.0f, 0),
                                  }; 

		// Create vertices:
		Vertices = new SpriteVertex[worldPositions.Length * 4];
		for (int i = 0; i < worldPositions.Length; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				Vertices[i * 4 + j].TextureCoordinate = vertexTextureCoordinates[j];
				Vertices[i * 4 + j].Position = new Vector3(vertexOffsets[j].X + worldPositions[i].X, vertexOffsets[j].Y + worldPositions[i].Y, worldPositions[i].Z);
				Vertices[i * 4 + j].Opacity = 1.0f;
				// frames needs at least one entry per position. Each frame number is scaled by the
				// same value sent to the shader as TextureWidthToAlphaConverter.
				Vertices[i * 4 + j].Frame = frames[i] * Scale;
			}
		}

		vertexBuffer.SetData(Vertices);
	}

	public void Update(GameTime gameTime)
	{

	}

	public void Draw(GameTime gameTime)
	{
		TintEffectParameter.SetValue(Tint);

		var graphics = parent.GraphicsDevice;

		graphics.BlendState = blendState;

		// Depth is tested but not written, so solid geometry hides the quads while the quads do
		// not hide each other. The default depth state is restored after the draw; the blend state
		// is not.
		graphics.DepthStencilState = DepthStencilState.DepthRead;

		graphics.SetVertexBuffer(vertexBuffer);
		graphics.Indices = indexBuffer;

		ShaderEffect.CurrentTechnique.Passes[0].Apply();
		// With four vertices per quad, Vertices.Length / 2 is the triangle count, two per quad.
		graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList,
		0, 0, Vertices.Length, 0, Vertices.Length / 2);

		graphics.DepthStencilState = DepthStencilState.Default;
	}

	public void SetTransform(Matrix worldMatrix, Matrix viewProjectionMatrix)
	{
		ShaderEffect.Parameters["ViewProjectionMatrix"].SetValue(Matrix.Identity * worldMatrix * viewProjectionMatrix);
	}

	public void Release()
	{
		vertexBuffer.Dispose();
		indexBuffer.Dispose();
	}
}
