using BugCarz.Actors;
using Bismuth.Framework.Physics;
using Bismuth.Framework.Physics.Collision;

namespace BugCarz.Collision
{
    /// <summary>
    /// Maintains a collection of collision spaces for use by related physically active objects organised by type.
    /// </summary>
    public class CollisionManager
    {
        /// <summary>
        /// Private setter: the instance made in the constructor is the one every caller of this
        /// manager shares.
        /// </summary>
        public BorderCollisionSpace BorderCollisionSpace { get; private set; }
        public CircleCollisionSpace BugCarCollisionSpace { get; private set; }
        
        public CollisionManager()
        {
            BorderCollisionSpace = new BorderCollisionSpace();
        }
    }
}
