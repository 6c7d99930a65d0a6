/*
 * Tests Player's health rules, power-ups, pressure damage, gun slots, ammo limits and weapon
 * switching. NewPlayer builds a player with 100 maximum health on the given controller. NewGun
 * builds a gun whose gun id and type id both come from a GunIds value; TeamTests reuses both
 * helpers. Each test drives the public setters and methods, then asserts on health, ammo counts,
 * the current gun and how many events fired.
 */
using Microsoft.Xna.Framework;
using RendaTro.GameModel;
using Xunit;

namespace FENNOMEX.Tests
{
    public class PlayerTests
    {
        internal static Player NewPlayer(int controllerId = 0)
        {
            return new Player(new CharacterType { Id = 3, MaxHealth = 100 }, controllerId, true);
        }

        internal static Gun NewGun(Player.GunIds slot, AmmoType ammo, int startAmmo)
        {
            // The gun id is the slot number, which the tests rely on when they read Guns at a
            // GunIds index.
            return new Gun((int)slot, new GunType { Id = (int)slot, AmmoType = ammo, StartAmmo = startAmmo, SpawnBulletsTime = 1f });
        }

        [Fact]
        public void DamageLowersHealthAndDeathIsSignalledOnce()
        {
            Player p = NewPlayer();
            int deaths = 0;
            p.OnDead += (s, d) => deaths++;

            p.CurrentHealth -= 30;
            Assert.Equal(70f, p.CurrentHealth);
            Assert.False(p.IsDead);

            // 70 minus 90 clamps to 0 rather than going negative. A further hit after death does
            // not raise OnDead again.
            p.CurrentHealth -= 90;
            Assert.Equal(0f, p.CurrentHealth);
            p.CurrentHealth -= 10;
            Assert.True(p.IsDead);
            Assert.Equal(1, deaths);
        }

        [Fact]
        public void HealingIsCappedAndLowHealthIsSignalledOnceOnEnteringTheLowQuarter()
        {
            Player p = NewPlayer();
            int low = 0;
            p.OnLowHealth += (s, d) => low++;

            // Setting 150 is capped at the 100 maximum.
            p.CurrentHealth = 150;
            Assert.Equal(100f, p.CurrentHealth);
            // 20 is below a quarter of 100 (25), so OnLowHealth fires here. 15 and 10 stay inside
            // the low quarter and fire nothing more.
            p.CurrentHealth = 20;
            p.CurrentHealth = 15;
            p.CurrentHealth = 10;
            Assert.Equal(1, low);

            // Rising to 60 leaves the low quarter, so dropping to 5 enters it again and fires a
            // second time.
            p.CurrentHealth = 60;
            p.CurrentHealth = 5;
            Assert.Equal(2, low);
        }

        [Fact]
        public void OnlyOnePowerUpRunsAndPowerUpsOrImmunityShieldFromDamage()
        {
            Player mini = NewPlayer();
            // While the mini power-up runs, the explo power-up is refused.
            Assert.True(mini.DoPowerUpMini());
            Assert.False(mini.DoPowerUpExplo());
            // A drop from 100 to 80 under the mini power-up ends at 95: only 5 of the 20 points, a
            // quarter, get through.
            mini.CurrentHealth = 80;
            Assert.Equal(95f, mini.CurrentHealth);

            Player explo = NewPlayer();
            // The explo power-up, and likewise a positive ImmunityTimer, turns a drop to 10 into
            // no change at all.
            explo.DoPowerUpExplo();
            explo.CurrentHealth = 10;
            Assert.Equal(100f, explo.CurrentHealth);

            Player immune = NewPlayer();
            immune.ImmunityTimer = 1f;
            immune.CurrentHealth = 10;
            Assert.Equal(100f, immune.CurrentHealth);
        }

        [Fact]
        public void PressureDamageFallsOffWithDistanceAndSparesTheExploPowerUp()
        {
            Player p = NewPlayer();
            Player explo = NewPlayer();
            explo.DoPowerUpExplo();
            // The blast sits 5 units from the player along z.
            Vector3 blast = p.DrawPosition + new Vector3(0f, 0f, 5f);

            // At that distance the ordinary player loses 30 of 100 health, while the explo player
            // loses nothing.
            p.ApplyPressureForceFrom(blast, 40f, 20f, true);
            explo.ApplyPressureForceFrom(blast, 40f, 20f, true);

            Assert.Equal(70f, p.CurrentHealth);
            Assert.Equal(100f, explo.CurrentHealth);
        }

        [Fact]
        public void AddNewGunFillsItsSlotOnceWithStartAmmoUpToTheCarryLimit()
        {
            Player p = NewPlayer();
            Gun uzi = NewGun(Player.GunIds.Uzi, AmmoType.Pistol, 600);

            // A second gun for an already filled slot is refused. The Uzi's 600 start ammo is held
            // to a Pistol count of 500, and the Pitchfork's 50 start ammo leaves the Grenade count
            // at 0.
            Assert.True(p.AddNewGun(uzi));
            Assert.False(p.AddNewGun(NewGun(Player.GunIds.Uzi, AmmoType.Pistol, 600)));
            Assert.True(p.AddNewGun(NewGun(Player.GunIds.Pitchfork, AmmoType.Grenade, 50)));

            Assert.Same(uzi, p.Guns[(int)Player.GunIds.Uzi]);
            Assert.Equal(500, p.AmmoCounts[(int)AmmoType.Pistol]);
            Assert.Equal(0, p.AmmoCounts[(int)AmmoType.Grenade]);
        }

        [Fact]
        public void AmmoPacksFeedOnlyOwnedGunsAndStopAtTheCarryLimits()
        {
            Player p = NewPlayer();
            p.AddNewGun(NewGun(Player.GunIds.Ak, AmmoType.Rifle, 0));
            p.AddNewGun(NewGun(Player.GunIds.Pump, AmmoType.Shotgun, 0));

            // Only the two owned guns' ammo types gain anything: 20 and 40 end up in two slots and
            // every other count stays 0.
            p.AddSmallAmmoPack();
            p.AddFuelPack();
            Assert.Equal(new[] { 0, 20, 40, 0, 0, 0, 0 }, p.AmmoCounts);

            // Four big packs push Shotgun to a ceiling of 150. Rifle reaches 360 and can still
            // take more, as CanBuyAmmoType shows below.
            for (int i = 0; i < 4; i++)
            {
                p.AddBigAmmoPack();
            }
            Assert.Equal(150, p.AmmoCounts[(int)AmmoType.Shotgun]);
            Assert.Equal(360, p.AmmoCounts[(int)AmmoType.Rifle]);

            bool full = false;
            // At its cap a type cannot be bought and full is set. With room left, buying is
            // allowed and full is false. Pistol is refused because no owned gun uses it.
            Assert.False(p.CanBuyAmmoType(AmmoType.Shotgun, ref full));
            Assert.True(full);
            Assert.True(p.CanBuyAmmoType(AmmoType.Rifle, ref full));
            Assert.False(full);
            Assert.False(p.CanBuyAmmoType(AmmoType.Pistol, ref full));
        }

        [Fact]
        public void WeaponSwitchingCyclesOwnedGunsSkipsEmptyOnesBackwardsAndWaitsForTheBurst()
        {
            Player p = NewPlayer();
            Gun fork = NewGun(Player.GunIds.Pitchfork, AmmoType.Pistol, 0);
            Gun uzi = NewGun(Player.GunIds.Uzi, AmmoType.Pistol, 100);
            Gun pump = NewGun(Player.GunIds.Pump, AmmoType.Shotgun, 0);
            p.AddNewGun(fork);
            p.AddNewGun(uzi);
            p.AddNewGun(pump);
            int changes = 0;
            p.OnGunChanged += (s, d) => changes++;

            // SetDefaultGun chooses the Uzi from the three guns.
            p.SetDefaultGun();
            Assert.Same(uzi, p.CurrentGun);
            // Going forward steps onto the Pump even though it has no shotgun ammo, then on to the
            // Pitchfork. Going back from the Pitchfork lands on the Uzi.
            Assert.True(p.NextWeapon());
            Assert.Same(pump, p.CurrentGun);
            Assert.True(p.NextWeapon());
            Assert.Same(fork, p.CurrentGun);
            Assert.True(p.PreviousWeapon());
            Assert.Same(uzi, p.CurrentGun);

            // While IsFireGun is set, NextWeapon refuses the switch and the Uzi stays current.
            p.IsFireGun = true;
            Assert.False(p.NextWeapon());
            Assert.Same(uzi, p.CurrentGun);

            // With its pistol ammo gone, the Uzi can be left, and the switch also clears
            // IsFireGun.
            p.AmmoCounts[(int)AmmoType.Pistol] = 0;
            Assert.True(p.NextWeapon());
            Assert.False(p.IsFireGun);
            // Five events fired: SetDefaultGun, three successful switches and the final switch.
            // The refused switch raised none.
            Assert.Equal(5, changes);
        }
    }
}
