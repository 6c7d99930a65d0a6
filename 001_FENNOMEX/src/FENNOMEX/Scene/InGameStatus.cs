using System.Collections.Concurrent;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FENNOMEX.Scene
{
    /// <summary>
    /// Phases of a round in play order.
    /// </summary>
    public enum InGameStatus
    {
        BuildStatus,
        PrepareStatus,
        FightStatus,
        SummaryStatus
    }
}
