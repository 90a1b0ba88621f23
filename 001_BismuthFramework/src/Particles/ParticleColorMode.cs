namespace Bismuth.Framework.Particles
{
    /// <summary>
    /// Type of coloring of a particle's sprite.
    /// </summary>
    public enum ParticleColorMode
    {
        /// <summary>
        /// The particle's color is animated over its life.
        /// </summary>
        Animated,

        /// <summary>
        /// The particle is given a random color all throughout its life.
        /// </summary>
        Random
    }
}
