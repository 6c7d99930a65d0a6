/*
 * Reads a Sprite back from compiled content, taking its fields from the stream in one fixed order.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RendaTro.Engine2D.SpriteEngine;

namespace RendaTro.Engine2D.SpriteEngine
{
    public class SpriteReader : ContentTypeReader<Sprite>
    {

        protected override Sprite Read(ContentReader input, Sprite existingInstance)
        {
            Sprite s = new Sprite();

            // Each read consumes the next value in the stream, so this order must match the order
            // in which the asset was written.
            s.SpriteWidth = input.ReadInt32();
            s.AnimationCount = input.ReadInt32();
            s.AnimationTime = input.ReadSingle();
            s.Texture = input.ReadObject<Texture2D>();
            return s;
        }
    }
}
