namespace Bismuth.Framework.Particles
{
    /// <summary>
    /// Type of method signature to use when getting a value for initial velocity.
    /// </summary>
    public enum InitialVelocityType
    {
        /// <summary>
        /// Total speed in a random direction (radians).
        /// </summary>
        Angle,

        /// <summary>
        /// Total speed in a direction away from the center of the explosion.
        /// </summary>
        AwayFromCenter
    }
}
