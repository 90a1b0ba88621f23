using Bismuth.Framework.Mathematics;

namespace Bismuth.Framework.Physics
{
    /// <summary>
    /// The shape of a body, in the body's local space.
    /// </summary>
    public interface IShape
    {
        /// <summary>
        /// The box that holds the shape, centred on the body's position.
        /// </summary>
        BoundingBox2D BoundingBox { get; }

        /// <summary>
        /// The moment of inertia of the shape for the given mass.
        /// </summary>
        float ComputeMomentOfInertia(float mass);
    }
}
