namespace Bismuth.Framework.TileMapFramework
{
    /// <summary>
    /// How a coordinate is rounded to a tile.
    /// </summary>
    public enum RoundMode
    {
        Floor,
        Ceiling,
        /// <summary>
        /// As Floor, but a coordinate exactly on a tile boundary belongs to the tile before it.
        /// </summary>
        Positive
    }
}
