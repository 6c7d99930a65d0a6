using System.Linq;

namespace RendaTro
{
    /// <summary>
    /// Using the delegate type mechanism steming from .net
    /// Common way to pas information between classes, like event listener but easier.
    /// </summary>
    public delegate void GameEvent(object sender, object data);
    public enum EnemyAction
    {
        Stand = 0,
        FollowPlayer,
        MoveN,
        MoveS,
        MoveW,
        MoveE,
        GoToHouse,
        FollowEnemy,
        /// <summary>
        /// Pinned to 9, so 8 is unused and StandAndHurtAnyoneInRange is 10. Keep the numbers stable
        /// if they are stored.
        /// </summary>
        AttackTile = 9,
        StandAndHurtAnyoneInRange,

        // FENNOMEX's names for the same actions.
        PlayerAttackNormal = FollowPlayer,          // bites its PrimaryTarget
        PlayerAttackHandSlot = StandAndHurtAnyoneInRange, // hurts every player in reach
        PlayerAttackTile = AttackTile,              // with IsAttackTileNear
        AttackHouseBase = GoToHouse,                // with IsHouseNear
        Attacking = GoToHouse,                      // bursts against the house when it dies there
        Bored = Stand,                              // what a given-up tile attack falls back to
    }
}
