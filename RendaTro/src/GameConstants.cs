/*
 * Game-wide explosion damage and range, kept as public static fields that any code can change.
 */
using RendaTro.Engine2D;
using Microsoft.Xna.Framework;
using RendaTro.Engine2D.ParticleEngine;

namespace RendaTro
{
    public static class GameConstants
    {
        public static float ExploDamage = 40;
        public static float ExploDamageRange = 15;
    }
}
