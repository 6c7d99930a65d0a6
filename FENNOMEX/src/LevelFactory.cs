using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RendaTro.GameModel;
using FENNOMEX.Scene;

/// <summary>
/// Builds the Level a game starts on. This source holds no map layouts, so the map is laid out
/// here from the tile types GameAssets has loaded: landscape tiles everywhere, the 3x3 house of
/// MapTile.House tiles on the top rows in the middle of the farm (MansionRect), and the enemy
/// spawn areas along the east, west and south edges. Tile (x, y) lies at world
/// (-x * TileSize, 0, -y * TileSize), so every ...Real rectangle is its tile rectangle mirrored
/// into negative world coordinates.
/// </summary>
public static class LevelFactory
{
    private const int MapWidth = 48;
    private const int MapHeight = 48;

    /// <summary>
    /// A new level on the given difficulty with a fresh map of the given area. The device and the
    /// content manager are not used, because the map is built from already loaded tile types.
    /// </summary>
    public static Level CreateLevel(LevelDifficulty difficulty, AreaType area, GraphicsDevice device, ContentManager content)
    {
        Level level = new Level();
        level.LevelDifficulty = difficulty;
        // A new game gets a new id, so nothing recorded for another game is appended to it.
        level.ThisGamesGuid = Guid.NewGuid();
        CreateMap(level, area);
        return level;
    }

    /// <summary>
    /// The level a saved game is loaded into. InGameScene reads the difficulty, the map and the
    /// counters from the save file over it, so it starts as a plain Normal level of the first
    /// area.
    /// </summary>
    public static Level CreateLevel(GraphicsDevice device, ContentManager content)
    {
        return CreateLevel(LevelDifficulty.Normal, 0, device, content);
    }

    /// <summary>
    /// Gives the level a new map of the area. Every per-tile array is allocated the way
    /// GameMap.ReadFromBinaryStream does; each cell gets a random landscape tile (ids 0 to 4)
    /// through ExplosionEffects.PlaceMapTile, which also sets its charges, owner, scale and hit
    /// box; then the house tiles go in the same way, and the house, farm and spawn areas are set.
    /// </summary>
    private static void CreateMap(Level level, AreaType area)
    {
        GameMap map = new GameMap();
        map.AreaType = area;
        map.WidthInTiles = MapWidth;
        map.HeightInTiles = MapHeight;

        map.MapTiles = new MapTileType[MapWidth, MapHeight];
        map.MapTilesCharges = new float[MapWidth, MapHeight];
        map.MapTilesCash = new int[MapWidth, MapHeight];
        map.MapTileTriggerCooldownTimer = new float[MapWidth, MapHeight];
        map.MapTilesTriggerCounter = new int[MapWidth, MapHeight];
        map.LightValues = new float[MapWidth, MapHeight];
        map.IsBurningTime = new float[MapWidth, MapHeight];
        map.SpawnCount = new int[MapWidth, MapHeight];
        map.SpawnTimer = new float[MapWidth, MapHeight];
        map.MapTileDirection = new Direction6[MapWidth, MapHeight];
        map.ReplaceMapTileIds = new int[MapWidth, MapHeight];
        map.BuildByPlayerIndex = new int[MapWidth, MapHeight];
        map.CurrentCleanUpTime = new float[MapWidth, MapHeight];
        map.TurretMuzzleFlashTimer = new float[MapWidth, MapHeight];
        map.Marks = new int[MapWidth, MapHeight];
        map.MarksTimer = new float[MapWidth, MapHeight];
        map.BulletHitBox = new BoundingBox[MapWidth, MapHeight];
        map.TranslationMat = new Matrix[MapWidth, MapHeight];
        map.ScaleMats = new Matrix[MapWidth, MapHeight];

        // PlaceMapTile works on level.GameMap, so the map is attached before the tiles go in.
        level.GameMap = map;
        for (int x = 0; x < MapWidth; x++)
        {
            for (int y = 0; y < MapHeight; y++)
            {
                map.TranslationMat[x, y] = Matrix.CreateTranslation(-x * GameMap.TileSize, 0f, -y * GameMap.TileSize);
                ExplosionEffects.PlaceMapTile(x, y, GameAssets.GetRandomTile().Id, level, 0);
            }
        }

        // The house covers rows 0 to 2, where Enemy and CalculateDirFromHouse look for it; its
        // centre column is House00Pos.X + 1. The farm is the band the house lights, cut to the map:
        // 8 tiles left to 10 tiles right of House00Pos and rows 0 to 7.
        map.House00Pos = new Point(MapWidth / 2 - 1, 0);
        map.HouseRect = new Rectangle(map.House00Pos.X, map.House00Pos.Y, 3, 3);
        map.HouseRectReal = ToRealRect(map.HouseRect);
        for (int x = map.HouseRect.Left; x < map.HouseRect.Right; x++)
            for (int y = map.HouseRect.Top; y < map.HouseRect.Bottom; y++)
                ExplosionEffects.PlaceMapTile(x, y, (int)MapTile.House, level, 0);
        map.MansionRect = new Rectangle(map.House00Pos.X - 8, map.House00Pos.Y, 19, 8);
        map.MansionRectReal = ToRealRect(map.MansionRect);
        map.FlagPos = new Point(map.House00Pos.X + 1, map.House00Pos.Y + 1);
        map.FlagRealPos = new Vector3(-map.FlagPos.X * GameMap.TileSize, 0f, -map.FlagPos.Y * GameMap.TileSize);
        // The players start below the house's centre, one row clear of it.
        map.StartPos = new Point(map.House00Pos.X + 1, map.HouseRect.Bottom + 1);

        map.PlayerSafeRectTile = new Rectangle(1, 1, MapWidth - 2, MapHeight - 2);
        map.PlayerSafeRectReal = ToRealRect(map.PlayerSafeRectTile);
        map.EnemySafeRectTile = new Rectangle(0, 0, MapWidth, MapHeight);
        map.EnemySafeRectReal = ToRealRect(map.EnemySafeRectTile);

        // Spawn areas stay at least one tile inside the far edges, so a position on a rectangle's
        // outer border still converts to a tile on the map. East lies at low tile X because tile X
        // runs towards negative world X.
        map.EastSpawnRectTile = new Rectangle(1, 12, 6, MapHeight - 22);
        map.WestSpawnRectTile = new Rectangle(MapWidth - 7, 12, 6, MapHeight - 22);
        map.SouthEastSpawnRectTile = new Rectangle(1, MapHeight - 10, 8, 8);
        map.SouthWestSpawnRectTile = new Rectangle(MapWidth - 9, MapHeight - 10, 8, 8);
        map.SouthSpawnRectTile = new Rectangle(9, MapHeight - 8, MapWidth - 18, 6);
        map.EastSpawnRectReal = ToRealRect(map.EastSpawnRectTile);
        map.WestSpawnRectReal = ToRealRect(map.WestSpawnRectTile);
        map.SouthEastSpawnRectReal = ToRealRect(map.SouthEastSpawnRectTile);
        map.SouthWestSpawnRectReal = ToRealRect(map.SouthWestSpawnRectTile);
        map.SouthSpawnRectReal = ToRealRect(map.SouthSpawnRectTile);
    }

    /// <summary>
    /// World rectangle over a tile rectangle: tiles x to x + w - 1 cover world X from
    /// -(x + w) * TileSize to -x * TileSize, and likewise for Y and world Z.
    /// </summary>
    private static Rectangle ToRealRect(Rectangle tiles)
    {
        int size = (int)GameMap.TileSize;
        return new Rectangle(-tiles.Right * size, -tiles.Bottom * size, tiles.Width * size, tiles.Height * size);
    }
}
