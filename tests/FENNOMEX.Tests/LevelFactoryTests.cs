using System.Collections.Generic;
using FENNOMEX.Scene;
using Microsoft.Xna.Framework;
using RendaTro.GameModel;
using Xunit;

namespace FENNOMEX.Tests
{
    public class LevelFactoryTests
    {
        [Fact]
        public void ANewGamesMapHasTheHouseOnItsTopRowsAndAFarmTheSceneCanWalk()
        {
            // The content archive's tile types, as far as a new map uses them: landscape 0 to 4
            // and the house.
            Dictionary<int, MapTileType> loaded = GameAssets.MapTileTypesById;
            GameAssets.MapTileTypesById = new Dictionary<int, MapTileType>();
            foreach (int id in new[] { 0, 1, 2, 3, 4, (int)MapTile.House })
                GameAssets.MapTileTypesById[id] = new MapTileType { Id = id };
            try
            {
                // The main menu's new game.
                GameMap map = LevelFactory.CreateLevel(LevelDifficulty.Normal, (AreaType)0, null, null).GameMap;

                // Enemy sends an enemy to the house in its three columns below row 3.
                Assert.Equal(0, map.House00Pos.Y);
                bool byHouse = false;
                for (int x = map.House00Pos.X; x < map.House00Pos.X + 3; x++)
                    for (int y = 0; y < 4; y++)
                    {
                        map.GetBlockValueAt(x, y, false, ref byHouse);
                        Assert.Equal(y < 3, byHouse);
                    }
                Assert.Equal(new Rectangle(map.House00Pos.X, 0, 3, 3), map.HouseRect);

                // The repair and clean-up loops walk MansionRect to its Right and Bottom.
                Rectangle farm = map.MansionRect;
                Assert.True(farm.Top >= 0 && farm.Left >= 0 && farm.Right < map.WidthInTiles && farm.Bottom < map.HeightInTiles);
                Assert.True(farm.Contains(map.HouseRect) && map.StartPos.Y >= map.HouseRect.Bottom);
            }
            finally
            {
                GameAssets.MapTileTypesById = loaded;
            }
        }
    }
}
