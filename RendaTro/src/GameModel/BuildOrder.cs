/*
 * Records one build request: the ordering player, a world position, a timer value and a build type
 * index, all set by the constructor.
 */
using Microsoft.Xna.Framework;


namespace RendaTro.GameModel
{
    public class BuildOrder
    {
        public BuildOrder(
            Player orderedBy,
            Vector3 pos,
            float timer,
            int buildTypeIndexId
            )
        {
            OrderedBy = orderedBy;
            Position = pos;
            Timer = timer;
            BuildTypeIndexId = buildTypeIndexId;
        }


        /// <summary>
        /// These fields are public and writable, so code holding an order can change them after
        /// construction.
        /// </summary>
        public Vector3 Position;
        public float Timer;
        public int BuildTypeIndexId;
        public Player OrderedBy;
    }
}
