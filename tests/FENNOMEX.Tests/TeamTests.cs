/*
 * Tests Team's binary save and load through a MemoryStream, its search for the nearest living
 * player, and MakeClone. Players and guns come from the PlayerTests helpers. The assertions cover
 * cash, brains, each player's guns, ammo, health, position, character and controller.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using RendaTro.GameModel;
using Xunit;

namespace FENNOMEX.Tests
{
    public class TeamTests
    {
        [Fact]
        public void SaveAndLoadRoundTripKeepsCashAndPlayers()
        {
            Player a = PlayerTests.NewPlayer(0);
            a.AddNewGun(PlayerTests.NewGun(Player.GunIds.Ak, AmmoType.Rifle, 120));
            a.CurrentHealth = 42f;
            a.Position = new Vector3(10f, 0f, -20f);
            a.Cash_Total = 300;
            Player b = PlayerTests.NewPlayer(2);
            // Cash is 150 and Brains 25, as the loaded team must reproduce.
            Team team = new Team(new List<Player> { a, b }, 150, 25, false, true);
            MemoryStream ms = new MemoryStream();
            team.WriteToBinaryStream(new BinaryWriter(ms));

            // Writing left the stream at its end, so it is rewound before reading.
            ms.Position = 0;
            Team loaded = Team.ReadFromBinaryStream(new BinaryReader(ms));

            // Reading stops exactly where writing ended, so ReadFromBinaryStream consumes every
            // byte WriteToBinaryStream produced.
            Assert.Equal(ms.Length, ms.Position);
            Assert.Equal(new[] { 150, 25, 2 }, new[] { loaded.Cash, loaded.Brains, loaded.Players.Count });
            Player la = loaded.Players[0];
            // The filled Ak slot comes back holding its gun id, while the never-filled Uzi slot
            // stays null.
            Assert.Equal((int)Player.GunIds.Ak, la.Guns[(int)Player.GunIds.Ak].GunId);
            Assert.Null(la.Guns[(int)Player.GunIds.Uzi]);
            Assert.Equal(a.AmmoCounts, la.AmmoCounts);
            Assert.Equal(42f, la.CurrentHealth);
            Assert.Equal(a.Position, la.Position);
            Assert.Equal(300, la.Cash_Total);
            Assert.Equal(3, la.CharacterType.Id);
            // The second player keeps controller 2, not the 0 of the first.
            Assert.Equal(2, loaded.Players[1].ControllerId);
        }

        [Fact]
        public void NearestLivingPlayerSkipsTheDeadAndIsNullWhenAllAreDead()
        {
            Player near = PlayerTests.NewPlayer(0);
            Player middle = PlayerTests.NewPlayer(1);
            Player far = PlayerTests.NewPlayer(2);
            near.Position = new Vector3(1f, 0f, 0f);
            middle.Position = new Vector3(20f, 0f, 0f);
            far.Position = new Vector3(-50f, 0f, 0f);
            // The list starts with the farthest player, so the search cannot simply return the
            // first entry.
            Team team = new Team(new List<Player> { far, near, middle }, 0, 0, false, false);

            // From the origin the distances are 1, 20 and 50, the last measured along negative x.
            Assert.Same(near, team.GetNearestPlayerAlive(Vector3.Zero));
            // Health 0 counts as dead, so the next nearest, at 20, is chosen.
            near.CurrentHealth = 0f;
            Assert.Same(middle, team.GetNearestPlayerAlive(Vector3.Zero));
            middle.CurrentHealth = 0f;
            far.CurrentHealth = 0f;
            // With everyone dead there is no player to return, and the team as a whole reports
            // IsDead.
            Assert.Null(team.GetNearestPlayerAlive(Vector3.Zero));
            Assert.True(team.IsDead);
        }

        [Fact]
        public void CloneKeepsGunsAmmoAndHealthButSharesNothing()
        {
            Player p = PlayerTests.NewPlayer();
            p.AddNewGun(PlayerTests.NewGun(Player.GunIds.Pump, AmmoType.Shotgun, 30));
            p.CurrentHealth = 60f;
            Team team = new Team(new List<Player> { p }, 10, 0, false, false);

            Team clone = team.MakeClone();
            Player c = clone.Players[0];
            // Changing the clone's ammo and health leaves the original's 30 and 60 intact, so each
            // cloned player has its own ammo array and health.
            c.AmmoCounts[(int)AmmoType.Shotgun] = 0;
            c.CurrentHealth = 1f;

            Assert.NotSame(p, c);
            Assert.Equal(10, clone.Cash);
            // The Pump's GunType is compared with Equal, not Same, so only equal values are
            // required.
            Assert.Equal(p.Guns[(int)Player.GunIds.Pump].GunType, c.Guns[(int)Player.GunIds.Pump].GunType);
            Assert.Equal(30, p.AmmoCounts[(int)AmmoType.Shotgun]);
            Assert.Equal(60f, p.CurrentHealth);
        }
    }
}
