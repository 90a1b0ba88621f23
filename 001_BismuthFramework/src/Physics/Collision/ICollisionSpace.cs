namespace Bismuth.Framework.Physics.Collision
{
	/// <summary>
	/// Raised before a collision is resolved; setting Cancel skips it.
	/// </summary>
	public delegate void CollidingEventHandler(object sender, CollidingEventArgs e);

	/// <summary>
	/// Raised once a collision has been found.
	/// </summary>
	public delegate void CollisionEventHandler(object sender, CollisionEventArgs e);

	/// <summary>
	/// A set of things a body can collide with. The simulator calls it for each body that lists it.
	/// </summary>
	public interface ICollisionSpace
	{
		/// <summary>
		/// Finds and resolves the collisions of the body with this space.
		/// </summary>
		void DoCollisions(Body body);
	}
}
