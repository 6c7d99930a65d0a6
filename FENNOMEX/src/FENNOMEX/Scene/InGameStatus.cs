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
        SummaryStatus,

        /// <summary>
        /// Other names of the build phase: the build countdown (CountdownStatus), the set-up
        /// between fights (SetupStatus, IntroStatus) and the running game in which the build
        /// cursor is shown (Game, GameRunningStatus).
        /// </summary>
        CountdownStatus = BuildStatus,
        SetupStatus = BuildStatus,
        IntroStatus = BuildStatus,
        Game = BuildStatus,
        GameRunningStatus = BuildStatus,

        /// <summary>
        /// The fight phase is the night.
        /// </summary>
        NightStatus = FightStatus
    }
}
