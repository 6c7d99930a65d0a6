/*
 * Lays out one particle vertex and builds the static VertexDeclaration that tells the graphics
 * device where each field sits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System;
using System.Runtime.CompilerServices;

/// <summary>
/// custom vertex structure
/// </summary>
public struct ParticleVertex
{
    public Short2 PackedTexCoord;

    public Vector3 Position;

    public Vector3 Velocity;

    public Color Color;

    public float BirthTime;

    public float TextureOffset;

    public static readonly VertexDeclaration Declaration;

    static ParticleVertex()
    {
        // Offsets follow the field order and sizes (Short2 is 4 bytes, Vector3 12, Color 4, float
        // 4), giving 0, 4, 16, 28, 32, 36 and a 40-byte stride. Reordering or retyping a field
        // needs matching changes here.
        VertexElement[] numArray = new VertexElement[6];
        numArray[0] = new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 0);
        numArray[1] = new VertexElement(4, VertexElementFormat.Vector3, VertexElementUsage.Position, 1);
        // Velocity reaches the shader under the Normal usage, while the packed texture coordinate
        // and the position share the Position usage with indices 0 and 1.
        numArray[2] = new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0);
        numArray[3] = new VertexElement(28, VertexElementFormat.Color, VertexElementUsage.Color, 0);
        // Birth time and texture offset are passed as texture coordinates 0 and 1.
        numArray[4] = new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0);
        numArray[5] = new VertexElement(36, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1);
        ParticleVertex.Declaration = new VertexDeclaration(numArray);
    }
}
