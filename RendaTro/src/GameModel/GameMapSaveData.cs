/*
 * Holds a map's size in tiles and its tile and vegetation ids as strings, all in plain public
 * fields.
 */
using System.Xml.Serialization;


namespace RendaTro.GameModel
{
    public struct GameMapSaveData
    {
        public int mWidthInTiles;
        public int mHeightInTiles;
        public int mWidthInTilesM1;
        public int mHeightInTilesM1;

        public string VegetationIds;
        public string VegetationFrontIds;
        public string VegetationBackIds;
        public string MapTileIds;
    }
}
