/*
 * Drives Enemy through damage, pressure, target choice and damage textures. NewEnemy places each
 * enemy at the origin on a Normal level, with the map's tile size, an empty enemy list and a fixed
 * Vector3. The asserts show a fresh enemy starts with 100 health.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RendaTro;
using RendaTro.GameModel;
using Xunit;

namespace FENNOMEX.Tests
{
    public class EnemyTests
    {
        static Enemy NewEnemy(EnemyType type)
        {
            Level level = new Level { LevelDifficulty = LevelDifficulty.Normal };
            return new Enemy(type, Vector3.Zero, level, GameMap.TileSize, new List<Enemy>(), new Vector3(100f, 0f, 100f));
        }

        static Enemy NewEnemy()
        {
            return NewEnemy(new EnemyType { Category = EnemyClass.Normal });
        }

        [Fact]
        public void DamageKillsOnceAndCreditsTheFirstKiller()
        {
            Enemy e = NewEnemy();
            Player first = PlayerTests.NewPlayer(0);
            Player second = PlayerTests.NewPlayer(1);
            int dying = 0;
            // The counter shows how many times OnDying fires.
            e.OnDying += (s, d) => dying++;

            e.DoDamage(40f, first);
            Assert.Equal(60f, e.CurrentHealth);
            Assert.False(e.IsDying);

            // In all 40 + 70 = 110 damage is dealt against 100 health, which kills the enemy.
            e.DoDamage(70f, first);
            // A later kill by another player must neither replace KilledByPlayer nor fire OnDying
            // a second time.
            e.DoDamageKill(second);
            Assert.True(e.IsDying);
            Assert.Same(first, e.KilledByPlayer);
            Assert.Equal(1, dying);
        }

        [Theory]
        [InlineData(5f, 150)]
        [InlineData(10f, 100)]
        [InlineData(30f, 0)]
        public void PressureDamageFallsOffWithDistanceAndNeverHeals(float distance, int damage)
        {
            Enemy e = NewEnemy();
            // The high health keeps the full 200 damage from being capped by the health left.
            e.SetHealth(1000);

            // The data rows fit a linear falloff of 200 × (1 - distance / 20). Distance 5 gives
            // 150 and distance 10 gives 100. Distance 30 would give -100, and the asserts expect
            // 0, not a heal.
            e.ApplyPressureForceFrom(200f, 20f, e.DrawPosition + new Vector3(0f, 0f, distance), null);

            Assert.Equal(1000f - damage, e.CurrentHealth);
        }

        [Fact]
        public void StaticAndDiggingEnemiesIgnorePressure()
        {
            Enemy still = NewEnemy(new EnemyType { Category = EnemyClass.Static });
            // A non-zero DiggingOutOfEarthTime is enough to make pressure do nothing.
            Enemy digging = NewEnemy(new EnemyType { Category = EnemyClass.Normal, DiggingOutOfEarthTime = 3f });

            still.ApplyPressureForceFrom(200f, 20f, still.DrawPosition, null);
            digging.ApplyPressureForceFrom(200f, 20f, digging.DrawPosition, null);

            Assert.Equal(100f, still.CurrentHealth);
            Assert.Equal(100f, digging.CurrentHealth);
        }

        [Fact]
        public void FollowPlayerIsRefusedByStaticEnemiesAndTurnedToTheHouseByHouseAttackers()
        {
            Player p = PlayerTests.NewPlayer();
            Enemy walker = NewEnemy();
            Enemy still = NewEnemy(new EnemyType { Category = EnemyClass.Static });
            Enemy raider = NewEnemy();
            // Setting this flag turns a follow-player order into GoToHouse.
            raider.IWillAttackOnlyHouse = true;

            walker.TriggerFollowPlayer(p);
            still.TriggerFollowPlayer(p);
            raider.TriggerFollowPlayer(p);

            Assert.Equal(EnemyAction.FollowPlayer, walker.CurrentAction);
            Assert.Same(p, walker.PrimaryTarget);
            Assert.Equal(EnemyAction.Stand, still.CurrentAction);
            Assert.Equal(EnemyAction.GoToHouse, raider.CurrentAction);
        }

        [Theory]
        [InlineData(95, -1)]
        [InlineData(85, 0)]
        [InlineData(50, 4)]
        [InlineData(0, 8)]
        public void DamageTextureFollowsHealthPercent(int health, int textureId)
        {
            Enemy e = NewEnemy();
            // With 100 maximum health, health here equals percent. 95 gives no texture (-1), 85
            // gives texture 0, 50 gives 4 and 0 gives 8.
            e.SetHealth(health);

            Assert.Equal(textureId, e.GetCurrentDamageTextureId());
        }
    }
}
