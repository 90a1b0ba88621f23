namespace Bismuth.Framework.Physics
{
    /// <summary>
    /// Which bodies a link moves to restore its distance.
    /// </summary>
    public enum InfluenceMode
    {
        /// <summary>
        /// Both bodies move, shared by inverse mass.
        /// </summary>
        Both,
        /// <summary>
        /// Only A moves; B is the anchor.
        /// </summary>
        OneWayToA,
        /// <summary>
        /// Only B moves; A is the anchor.
        /// </summary>
        OneWayToB,
        /// <summary>
        /// Both bodies move, shared by inverse mass, as with Both.
        /// </summary>
        Mixed
    }
}
