namespace Bismuth.Framework.TileMapFramework
{
    /// <summary>
    /// The axes along which a tile map repeats.
    /// </summary>
    public enum LoopMode
    {
        None,
        Horizontally,
        Vertically,
        Both
    }
}
