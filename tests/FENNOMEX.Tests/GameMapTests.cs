/*
 * Tests GameMap's per-tile queries, the safe-position search, cloning and binary save and load.
 * NewMap makes a map of one tile type and allocates every per-tile array at width by height. Save
 * writes a map to bytes, and the tests compare those bytes to check clones and round trips.
 */
using System.IO;
using Microsoft.Xna.Framework;
using RendaTro;
using RendaTro.GameModel;
using Xunit;

namespace FENNOMEX.Tests
{
    public class GameMapTests
    {
        static GameMap NewMap(int w, int h, MapTileType ground)
        {
            // MapTiles is indexed [x, y], with x running over the width.
            GameMap m = new GameMap { WidthInTiles = w, HeightInTiles = h };
            m.MapTiles = new MapTileType[w, h];
            for (int x = 0; x < w; x++)
                for (int y = 0; y < h; y++)
                    m.MapTiles[x, y] = ground;
            m.MapTilesCharges = new float[w, h]; m.MapTilesCash = new int[w, h]; m.BuildByPlayerIndex = new int[w, h];
            m.MapTileDirection = new Direction6[w, h]; m.ReplaceMapTileIds = new int[w, h]; m.SpawnCount = new int[w, h];
            m.Marks = new int[w, h]; m.MarksTimer = new float[w, h]; m.BulletHitBox = new BoundingBox[w, h];
            m.MapTilesTriggerCounter = new int[w, h]; m.LightValues = new float[w, h]; m.SpawnTimer = new float[w, h];
            m.TurretMuzzleFlashTimer = new float[w, h]; m.IsBurningTime = new float[w, h];
            m.MapTileTriggerCooldownTimer = new float[w, h]; m.CurrentCleanUpTime = new float[w, h];
            return m;
        }

        static byte[] Save(GameMap map)
        {
            MemoryStream ms = new MemoryStream();
            map.WriteToBinaryStream(new BinaryWriter(ms));
            return ms.ToArray();
        }

        [Fact]
        public void BlockValueCountsOffMapAsBlockedFlagsHouseTilesAndLetsJumpsPassOverJumpables()
        {
            GameMap map = NewMap(4, 1, new MapTileType { Id = 1, BlockValue = 0f });
            // Both tiles block fully. The asserts show that id 3000 sets the house flag and id
            // 3011 does not.
            map.MapTiles[1, 0] = new MapTileType { Id = 3000, BlockValue = 1f };
            map.MapTiles[2, 0] = new MapTileType { Id = 3011, BlockValue = 1f };
            map.MapTiles[3, 0] = new MapTileType { Id = 10, BlockValue = 0.5f, IsOverJumpable = true };
            bool house = false;

            Assert.Equal(1f, map.GetBlockValueAt(1, 0, false, ref house));
            Assert.True(house);
            // The ref flag goes from true back to false here, so each call sets it afresh rather
            // than only ever setting it to true.
            Assert.Equal(1f, map.GetBlockValueAt(2, 0, false, ref house));
            Assert.False(house);
            // x = 4 is one past the last column of a width-4 map. Off-map positions, on either
            // axis, count as fully blocked.
            Assert.Equal(1f, map.GetBlockValueAt(4, 0, false, ref house));
            Assert.Equal(1f, map.GetBlockValueAt(0, -1, false));
            Assert.Equal(0f, map.GetBlockValueAt(0, 0, false));
            Assert.Equal(0.5f, map.GetBlockValueAt(3, 0, false));
            // Passing true for jumping makes an over-jumpable tile cost nothing. Without it the
            // tile's own 0.5 applies.
            Assert.Equal(0f, map.GetBlockValueAt(3, 0, true));
        }

        [Fact]
        public void DamageValueVariesByTenPercentAndIsZeroOffMapOrWhenJumpingOver()
        {
            GameMap map = NewMap(1, 1, new MapTileType { Damage = 5f, IsOverJumpable = true });

            // Damage 5 may vary by 10% either way, so any result from 4.5 to 5.5 passes.
            Assert.InRange(map.GetDamageValueAt(0, 0, false), 4.5f, 5.5f);
            Assert.Equal(0f, map.GetDamageValueAt(0, 0, true));
            // x = 1 is off a 1 × 1 map, so there is no damage.
            Assert.Equal(0f, map.GetDamageValueAt(1, 0, false));
        }

        [Fact]
        public void PlayerSafePositionIsClampedAndMovedToAnOpenTileOutsideRowAndColumnZero()
        {
            // Every tile blocks except (0,1) and (3,2).
            GameMap map = NewMap(6, 6, new MapTileType { BlockValue = 1f });
            map.MapTiles[0, 1] = new MapTileType();
            map.MapTiles[3, 2] = new MapTileType();

            // (9,-4) is first clamped to (5,0), which blocks. The search then passes over the open
            // (0,1) and ends at (3,2).
            Assert.Equal(new Point(3, 2), map.CheckChangePlayerSafePosition(new Point(9, -4)));
            // A position that is already open is returned unchanged, even in column zero.
            Assert.Equal(new Point(0, 1), map.CheckChangePlayerSafePosition(new Point(0, 1)));
        }

        [Fact]
        public void CloneHasItsOwnCopyOfTheBulletHitBoxesAndCanBeSaved()
        {
            GameMap map = NewMap(2, 2, new MapTileType());
            map.BulletHitBox[1, 0] = new BoundingBox(Vector3.One, new Vector3(2f));

            GameMap clone = map.MakeClone();

            // The clone must not share the hit-box array, so changing one map's boxes leaves the
            // other's alone. Its contents and saved bytes still match.
            Assert.NotSame(map.BulletHitBox, clone.BulletHitBox);
            Assert.Equal(map.BulletHitBox[1, 0], clone.BulletHitBox[1, 0]);
            Assert.Equal(Save(map), Save(clone));
        }

        [Fact]
        public void SaveAndLoadRoundTripKeepsTheMap()
        {
            GameMap map = NewMap(3, 2, new MapTileType { Id = 7 });
            // Values are set across several arrays and fields so that the round trip covers each
            // of them.
            map.AreaType = (AreaType)2;
            map.MapTiles[2, 1] = new MapTileType { Id = 3001 };
            map.MapTilesCharges[1, 0] = 2.5f;
            map.MapTileDirection[1, 1] = Direction6.DownLeft;
            map.SpawnCount[1, 0] = 4;
            map.MarksTimer[0, 1] = 1.5f;
            map.BulletHitBox[2, 0] = new BoundingBox(new Vector3(1f, 2f, 3f), new Vector3(4f, 5f, 6f));
            map.MapTilesTriggerCounter[0, 1] = 9;
            map.SouthSpawnRectReal = new Rectangle(1, 2, 3, 4);
            map.FlagRealPos = new Vector3(-5f, 0f, 7f);
            map.MansionRectReal = new Rectangle(8, 9, 10, 11);
            byte[] saved = Save(map);

            MemoryStream ms = new MemoryStream(saved);
            GameMap loaded = GameMap.ReadFromBinaryStream(new BinaryReader(ms));

            // Position equal to Length shows the reader used every written byte and no more.
            Assert.Equal(ms.Length, ms.Position);
            // Saving the loaded map again gives the same bytes, which checks all fields at once.
            // The asserts after it also check a few values directly.
            Assert.Equal(saved, Save(loaded));
            Assert.Equal(3001, loaded.MapTiles[2, 1].Id);
            Assert.Equal(map.BulletHitBox[2, 0], loaded.BulletHitBox[2, 0]);
            Assert.Equal(map.MansionRectReal, loaded.MansionRectReal);
        }
    }
}
