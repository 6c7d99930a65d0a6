using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
    /// <summary>
    /// A spawn event that is running: it counts down to its next wave and counts the waves it has
    /// sent, until it has sent the event's WaveCount.
    /// </summary>
    public class ActiveSpawn
    {
        public SpawnEvent ItemEvent;
        /// <summary>
        /// Seconds left to the next wave; ticks down while fighting.
        /// </summary>
        public float Countdown;
        /// <summary>
        /// Waves sent so far.
        /// </summary>
        public int RepeatCount;

        public ActiveSpawn(SpawnEvent itemEvent, float countdown, int repeatCount)
        {
            ItemEvent = itemEvent;
            Countdown = countdown;
            RepeatCount = repeatCount;
        }
    }
}
