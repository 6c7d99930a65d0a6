namespace FENNOMEX.Scene
{
    /// <summary>
    /// Map tile ids the scene tests by name.
    /// </summary>
    public enum MapTile
    {
        /// <summary>
        /// The house's own tile; GameMap counts ids 3000 to 3010 as house tiles.
        /// </summary>
        House = 3000
    }
}
