/*
 * Defines a vertex carrying a position, texture coordinates and four extra floats, for drawing
 * with XNA graphics. The VertexElements array gives each field's byte offset, format and shader
 * usage; Declaration is built from that array and handed to the graphics device through
 * IVertexType, so the field order, the offsets and Stride have to agree.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
///     Vertex with position, texture coordinates and four extra parameters.
/// </summary>
public struct PositionTextureVertex : IVertexType
{
    /// <summary>
    ///     Position
    /// </summary>
    public Vector3 Position;

    /// <summary>
    ///     Texture coordinates
    /// </summary>
    public Vector2 TextureCoordinates;

    /// <summary>
    /// The four floats sit after position (12 bytes) and texture coordinates (8 bytes), at offsets
    /// 20, 24, 28 and 32, which gives 36 bytes in all. The shader sees parameter0 as Color 0,
    /// parameter1 as Position 1, and parameter2 and parameter3 as TextureCoordinate 1 and 2.
    /// </summary>
    public float parameter0;
    public float parameter1;
    public float parameter2;
    public float parameter3;

    /// <summary>
    /// Size of the vertex in bytes
    /// </summary>
    public static int Stride = 36;

    /// <summary>
    /// Memory layout of the vertex.
    /// </summary>
    public static
        VertexElement[] VertexElements = new[]
                                         {
                                             new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position,
                                                               0),
                                             new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate,
                                                               0),
                                             new VertexElement(20, VertexElementFormat.Single, VertexElementUsage.Color,
                                                               0),
                                             new VertexElement(24, VertexElementFormat.Single, VertexElementUsage.Position,
                                                               1),
                                             new VertexElement(28, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate,
                                                               1),
                                             new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate,
                                                               2),
                                         };

    /// <summary>
    /// VertexElements is declared above, so its static initializer runs first and the array is
    /// filled when this declaration is built.
    /// </summary>
    public static VertexDeclaration Declaration = new VertexDeclaration(VertexElements);

    /// <summary>
    ///     Gets this vertex data declaration.
    /// </summary>
    VertexDeclaration IVertexType.VertexDeclaration
    {
        // Every vertex returns the same shared static declaration.
        get { return Declaration; }
    }
}
