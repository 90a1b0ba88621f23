namespace Bismuth.Framework.TileMapFramework
{
    /// <summary>
    /// Whether a tile stops bodies.
    /// </summary>
    public enum TileType
    {
        /// <summary>
        /// Empty; bodies pass through.
        /// </summary>
        Vacuum,
        /// <summary>
        /// Solid; bodies are stopped at its edges.
        /// </summary>
        Solid
    }
}
