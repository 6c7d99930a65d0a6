using RendaTro.GameModel;

namespace FENNOMEX.Scene
{
    /// <summary>
    /// Names the scene compares enemy categories with (EnemyClass.ToString()).
    /// </summary>
    public static class Defines
    {
        /// <summary>
        /// The categories below the zombies: critters and statics, which never attack map tiles,
        /// take the larger share of poison and fire damage.
        /// </summary>
        public const string EnemyCategoryBelow = nameof(EnemyClass.Critter);
        public const string EnemyCategoryBelow2 = nameof(EnemyClass.Static);
    }
}
