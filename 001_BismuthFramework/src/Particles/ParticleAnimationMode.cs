namespace Bismuth.Framework.Particles
{
    /// <summary>
    /// Type of animation of a particle's sprite.
    /// </summary>
    public enum ParticleAnimationMode
    {
        /// <summary>
        /// Particle's animation over its life.
        /// </summary>
        Animated,

        /// <summary>
        /// Same as Animated, but starts from a random frame.
        /// </summary>
        AnimatedWithRandomStartFrame,

        /// <summary>
        /// Same as Animated, but set duration is the duration of the entire animation (instead of the duration of each frame).
        /// </summary>
        AnimatedOverDuration,

        /// <summary>
        /// Particles will be assigned a random frame.
        /// </summary>
        RandomFrame
    }
}
